/*
 * Two small dialogs of the agent configuration pages. RC_OperatorsGroup asks for the accounts
 * (DOMAIN\name, one a line or separated by semicolons) that may control the machine remotely and
 * answers them as one semicolon-separated string. EditSWDistSettingsDialog lists the software
 * distribution driver's registry settings and edits their values in place; a value its setting
 * rejects (Validate) keeps the dialog open.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ClientRegSettings;

namespace ClientConfig
{
	public class RC_OperatorsGroup : Form
	{
		private readonly TextBox _members = new TextBox();

		public RC_OperatorsGroup()
		{
			Text = "Remote control operators";
			ClientSize = new Size(360, 200);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Label label = new Label();
			label.Text = "Users and groups (DOMAIN\\name), one a line:";
			label.SetBounds(10, 8, 340, 18);
			_members.Multiline = true;
			_members.ScrollBars = ScrollBars.Vertical;
			_members.SetBounds(10, 28, 340, 130);
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(194, 166, 75, 24);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(275, 166, 75, 24);
			Controls.AddRange(new Control[] { label, _members, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>The accounts entered, separated by semicolons.</summary>
		public string OperatorMembers
		{
			get { return String.Join(";", _members.Text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)); }
			set { _members.Text = (value ?? "").Replace(";", Environment.NewLine); }
		}
	}

	public class EditSWDistSettingsDialog : Form
	{
		private readonly DataGridView _grid = new DataGridView();
		private ArrayList _settings = new ArrayList();

		public EditSWDistSettingsDialog()
		{
			Text = "Software distribution settings";
			ClientSize = new Size(520, 300);
			_grid.SetBounds(10, 10, 500, 246);
			_grid.AllowUserToAddRows = false;
			_grid.AllowUserToDeleteRows = false;
			_grid.RowHeadersVisible = false;
			_grid.Columns.Add("Name", "Setting");
			_grid.Columns.Add("Value", "Value");
			_grid.Columns.Add("Description", "Description");
			_grid.Columns[0].ReadOnly = true;
			_grid.Columns[2].ReadOnly = true;
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(354, 266, 75, 24);
			ok.Click += OkClick;
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(435, 266, 75, 24);
			Controls.AddRange(new Control[] { _grid, ok, cancel });
			CancelButton = cancel;
		}

		/// <summary>The settings (IRegValueClient) shown; OK writes the edited values into them.</summary>
		public ArrayList SettingsList
		{
			get { return _settings; }
			set
			{
				_settings = value ?? new ArrayList();
				_grid.Rows.Clear();
				foreach (IRegValueClient setting in _settings)
					_grid.Rows.Add(setting.Name, setting.Value, setting.Description);
			}
		}

		private void OkClick(object sender, EventArgs e)
		{
			_grid.EndEdit();
			for (int i = 0; i < _settings.Count; i++)
			{
				IRegValueClient setting = (IRegValueClient)_settings[i];
				string old = setting.Value;
				setting.Value = Convert.ToString(_grid.Rows[i].Cells[1].Value);
				try
				{
					setting.Validate();
				}
				catch (Exception ex)
				{
					setting.Value = old;
					MessageBox.Show(this, setting.Name + ": " + ex.Message, Text);
					return;
				}
			}
			DialogResult = DialogResult.OK;
		}
	}
}
