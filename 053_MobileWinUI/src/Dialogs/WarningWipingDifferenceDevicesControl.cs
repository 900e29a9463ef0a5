/*
 * The note the wipe and action dialogs show when the chosen devices sit on different kinds of
 * server, so one action reaches them in different ways.
 */
using System.Windows.Forms;

namespace Mobile.WinUI.Dialogs
{
    public class WarningWipingDifferenceDevicesControl : UserControl
    {
        public WarningWipingDifferenceDevicesControl()
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Text = Framework.MobileServices.GetInstance().GetLocalizedString("Message_WipingDifferentDevices");
            Controls.Add(label);
            Height = 40;
        }
    }
}
