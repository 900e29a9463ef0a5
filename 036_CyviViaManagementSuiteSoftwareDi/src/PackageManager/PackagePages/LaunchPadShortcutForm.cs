/*
 * The dialog for one launch pad shortcut: its display name, application path, command line and
 * description.
 */
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager.PackagePages
{
	public class LaunchPadShortcutForm : Form, ILaunchPadShortcutForm
	{
		private readonly TextBox _displayName = new TextBox();
		private readonly TextBox _applicationPath = new TextBox();
		private readonly TextBox _commandLine = new TextBox();
		private readonly TextBox _description = new TextBox();

		public LaunchPadShortcutForm()
		{
			Text = "Shortcut";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(400, 170);
			int y = 10;
			foreach (TextBox box in new TextBox[] { _displayName, _applicationPath, _commandLine, _description })
			{
				string label = box == _displayName ? "Display name" : box == _applicationPath ? "Application path" : box == _commandLine ? "Command line" : "Description";
				Controls.Add(new Label { Text = label, Left = 10, Top = y + 3, Width = 110 });
				box.SetBounds(125, y, 265, 20);
				Controls.Add(box);
				y += 28;
			}
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 230, Top = y + 5 };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 315, Top = y + 5, Width = 75 };
			ok.Width = 75;
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string ApplicationPath
		{
			get { return _applicationPath.Text; }
			set { _applicationPath.Text = value; }
		}

		public string Description
		{
			get { return _description.Text; }
			set { _description.Text = value; }
		}

		public string DisplayName
		{
			get { return _displayName.Text; }
			set { _displayName.Text = value; }
		}

		public string CommandLine
		{
			get { return _commandLine.Text; }
			set { _commandLine.Text = value; }
		}
	}
}
