using System.Windows.Forms;

namespace ConsoleWizards
{
    /// <summary>One wizard page: a script name box with OK and Cancel.</summary>
    public static class WizardDialog
    {
        /// <summary>Shows the page modally; on OK the name holds what was typed.</summary>
        public static bool Run(string title, ref string name)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = title;
                dialog.Name = "WizardDialog";
                TextBox box = new TextBox();
                box.Name = "scriptName";
                box.Text = name ?? "";
                box.Dock = DockStyle.Top;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Dock = DockStyle.Bottom;
                dialog.Controls.AddRange(new Control[] { box, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                name = box.Text;
                return true;
            }
        }
    }
}
