using System.Windows.Forms;

namespace ConsoleWizards
{
    /// <summary>One wizard page: a script name box (and, for a script's commands, a text box) with OK and Cancel.</summary>
    public static class WizardDialog
    {
        /// <summary>Shows the page modally; on OK the name holds what was typed.</summary>
        public static bool Run(string title, ref string name)
        {
            string commands = null;
            return Run(title, ref name, ref commands);
        }

        /// <summary>As above; commands, when not null, is asked for too, one command a line.</summary>
        public static bool Run(string title, ref string name, ref string commands)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = title;
                dialog.Name = "WizardDialog";
                TextBox box = new TextBox();
                box.Name = "scriptName";
                box.Text = name ?? "";
                box.Dock = DockStyle.Top;
                TextBox lines = new TextBox();
                lines.Name = "commands";
                lines.Multiline = true;
                lines.AcceptsReturn = true;
                lines.Text = commands ?? "";
                lines.Dock = DockStyle.Fill;
                Button ok = new Button();
                ok.Text = "OK";
                ok.DialogResult = DialogResult.OK;
                ok.Dock = DockStyle.Bottom;
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                cancel.Dock = DockStyle.Bottom;
                if (commands != null)
                    dialog.Controls.Add(lines);
                dialog.Controls.AddRange(new Control[] { box, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                name = box.Text;
                if (commands != null)
                    commands = lines.Text;
                return true;
            }
        }
    }
}
