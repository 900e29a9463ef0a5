/*
 * The first page of the source path sheet: the name, path and description of the source path that
 * the SourcePathPanelManager holds, and the account that reads it. OnOk copies them back; the
 * manager saves the source path.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Strings = CyviVia.ManagementSuite.FileReplBiz.Strings;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class SourcePathGeneralPanel : PanelObject
    {
        private readonly TextBox textBoxName = new TextBox { Name = "textBoxName" };
        private readonly TextBox textBoxPath = new TextBox { Name = "textBoxPath" };
        private readonly TextBox textBoxDescription = new TextBox { Name = "textBoxDescription" };
        private readonly TextBox textBoxUsername = new TextBox { Name = "textBoxUsername" };
        private readonly TextBox textBoxPassword = new TextBox { Name = "textBoxPassword" };

        public SourcePathGeneralPanel()
        {
            Name = "SourcePathGeneralPanel";
            textBoxPassword.UseSystemPasswordChar = true;
            int y = 8;
            foreach (Control[] row in new Control[][] {
                new Control[] { new Label { Text = Strings.ColumnHeader_Name }, textBoxName },
                new Control[] { new Label { Text = Strings.ColumnHeader_SourcePath }, textBoxPath },
                new Control[] { new Label { Text = Strings.ColumnHeader_Description }, textBoxDescription },
                new Control[] { new Label { Text = Strings.ColumnHeader_Username }, textBoxUsername },
                new Control[] { new Label { Text = "Password" }, textBoxPassword } })
            {
                row[0].SetBounds(8, y + 3, 110, 20);
                row[1].SetBounds(120, y, 300, 20);
                Controls.AddRange(row);
                y += 28;
            }
        }

        private FileReplSourcePath SourcePath
        {
            get { return ((SourcePathPanelManager)PanelManager).SourcePath; }
        }

        public override bool OnLoad()
        {
            textBoxName.Text = SourcePath.Name;
            textBoxPath.Text = SourcePath.SourcePath;
            textBoxDescription.Text = SourcePath.Description;
            textBoxUsername.Text = SourcePath.Username;
            textBoxPassword.Text = SourcePath.Password;
            return true;
        }

        public override bool OnOk()
        {
            SourcePath.Name = textBoxName.Text;
            SourcePath.SourcePath = textBoxPath.Text;
            SourcePath.Description = textBoxDescription.Text;
            SourcePath.Username = textBoxUsername.Text;
            SourcePath.Password = textBoxPassword.Text;
            SourcePath.ToCredentials();
            return true;
        }

        public override string TreeNodeName
        {
            get { return Strings.TreeNode_GeneralSettings; }
        }
    }
}
