using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.PackageManager
{
	/// <summary>
	/// Lists the libraries a Linux package's dependencies need and no package provides; OK keeps
	/// the package as saved, Cancel goes back to its properties.
	/// </summary>
	public class MissingLibrariesForm : Form
	{
		private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill };

		public MissingLibrariesForm()
		{
			Text = Global.ApplicationTitle;
			Width = 420;
			Height = 300;
			StartPosition = FormStartPosition.CenterParent;
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			Controls.Add(_list);
			Controls.Add(new Label { Text = "These libraries are missing:", Dock = DockStyle.Top, Height = 24 });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public ArrayList MissingLibraries
		{
			set
			{
				_list.Items.Clear();
				foreach (object library in value)
					_list.Items.Add(library.ToString());
			}
		}

		public string ConnectionString { get; set; }
	}
}
