using System.Windows.Forms;

namespace AxAlertHistoryLib
{
    /// <summary>Alert history (log) control.</summary>
    public class AxAlertHistory : ConsoleActiveX.AxControl
    {
        public AxAlertHistory() : base("Alert history") { }
    }
}

namespace AxAlertFilterLib
{
    /// <summary>Alert filter control; its settings dialog is a plain OK/Cancel window here.</summary>
    public class AxAlertFilter : ConsoleActiveX.AxControl
    {
        public AxAlertFilter() : base("Alert filter") { }

        /// <summary>Shows the dialog modally and answers IDOK (1) or IDCANCEL (2).</summary>
        public int DisplaySettingsDialog(string appName, string caption)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = caption;
                dialog.Name = "AlertFilterSettingsDialog";
                Label label = new Label();
                label.Text = "Alert filter settings: " + appName;
                label.Dock = DockStyle.Top;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Dock = DockStyle.Bottom;
                dialog.Controls.AddRange(new Control[] { label, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                return dialog.ShowDialog() == DialogResult.OK ? 1 : 2;
            }
        }
    }
}
