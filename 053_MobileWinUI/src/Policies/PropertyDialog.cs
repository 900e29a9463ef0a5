/*
 * A modal OK/Cancel dialog editing one object in a property grid; the small editors of the
 * configuration grid (proxy, certificate location, access point) are built on it.
 */
using System.Windows.Forms;

namespace Mobile.WinUI.Policies
{
    public class PropertyDialog : Form
    {
        protected readonly PropertyGrid Grid = new PropertyGrid();

        public PropertyDialog(string titleId)
        {
            Framework.IMobileServices services = Framework.MobileServices.GetInstance();
            Text = services.GetLocalizedString(titleId);
            Width = 420;
            Height = 320;
            StartPosition = FormStartPosition.CenterParent;
            Grid.Dock = DockStyle.Fill;
            Grid.ToolbarVisible = false;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 34;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            Button cancel = new Button();
            cancel.Text = services.GetLocalizedString("Button_Cancel");
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Text = services.GetLocalizedString("Button_OK");
            ok.DialogResult = DialogResult.OK;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(Grid);
            Controls.Add(buttons);
        }
    }
}
