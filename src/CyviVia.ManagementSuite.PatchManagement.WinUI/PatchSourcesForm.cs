/*
 * The download settings of the patch console: which content sources are updated, and the folder
 * patches are downloaded to with the account that reaches it. The page shown first is given by
 * number (0 the sources, 1 the patch location). OK writes the choices into PatchSources.Sources
 * and saves them; Cancel leaves them as they were.
 */
using System;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PatchBiz;

namespace CyviVia.ManagementSuite.PatchManagement
{
	public class PatchSourcesForm : Form
	{
		private readonly TabControl _tabs = new TabControl();
		private readonly CheckedListBox _sources = new CheckedListBox();
		private readonly TextBox _patchDir = new TextBox();
		private readonly TextBox _username = new TextBox();
		private readonly TextBox _password = new TextBox();

		public PatchSourcesForm(int page)
		{
			PatchSources sources = PatchSources.Sources;
			Text = "Download updates";
			Width = 480;
			Height = 360;

			TabPage sourcesPage = new TabPage("Updates");
			_sources.Dock = DockStyle.Fill;
			foreach (PatchSource source in sources.VulnerabilityInfoRelativePaths)
				_sources.Items.Add(source.Description, source.Enabled);
			sourcesPage.Controls.Add(_sources);

			TabPage locationPage = new TabPage("Patch location");
			_patchDir.Text = sources.PatchDir;
			_username.Text = sources.Username;
			_password.Text = sources.Password;
			_password.UseSystemPasswordChar = true;
			AddRow(locationPage, "Patch folder", _patchDir, 0);
			AddRow(locationPage, "User name", _username, 1);
			AddRow(locationPage, "Password", _password, 2);

			_tabs.TabPages.Add(sourcesPage);
			_tabs.TabPages.Add(locationPage);
			_tabs.Dock = DockStyle.Fill;
			if (page >= 0 && page < _tabs.TabPages.Count)
				_tabs.SelectedIndex = page;

			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.Click += delegate { Save(); };
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.Dock = DockStyle.Bottom;
			cancel.DialogResult = DialogResult.Cancel;
			CancelButton = cancel;

			Controls.Add(_tabs);
			Controls.Add(ok);
			Controls.Add(cancel);
		}

		private static void AddRow(TabPage page, string caption, TextBox box, int row)
		{
			Label label = new Label();
			label.Text = caption;
			label.SetBounds(8, 12 + row * 30, 100, 20);
			box.SetBounds(112, 10 + row * 30, 320, 20);
			page.Controls.Add(label);
			page.Controls.Add(box);
		}

		private void Save()
		{
			PatchSources sources = PatchSources.Sources;
			for (int i = 0; i < _sources.Items.Count; i++)
				((PatchSource)sources.VulnerabilityInfoRelativePaths[i]).Enabled = _sources.GetItemChecked(i);
			sources.PatchDir = _patchDir.Text;
			sources.Username = _username.Text;
			sources.Password = _password.Text;
			sources.Serialize();
			DialogResult = DialogResult.OK;
		}
	}
}
