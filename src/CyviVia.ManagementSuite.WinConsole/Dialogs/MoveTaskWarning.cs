using System.Collections;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole.Dialogs
{
    /// <summary>
    /// Asks before tasks are moved: lists each task with the group it is in ([task, group] pairs);
    /// OK goes on, Cancel keeps them where they are.
    /// </summary>
    public class MoveTaskWarning : Form
    {
        public MoveTaskWarning(ArrayList tasks)
        {
            Text = Global.ApplicationTitle;
            Width = 480;
            Height = 320;
            StartPosition = FormStartPosition.CenterParent;
            Label label = new Label { Text = "These tasks will be moved:", Dock = DockStyle.Top, Height = 24 };
            ListView list = new ListView { View = View.Details, Dock = DockStyle.Fill, FullRowSelect = true };
            list.Columns.Add("Task", 240);
            list.Columns.Add("Group", 200);
            foreach (string[] task in tasks)
                list.Items.Add(new ListViewItem(task));
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(list);
            Controls.Add(label);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
