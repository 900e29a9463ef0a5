/*
 * Modal dialog that shows a message and the full text of an exception, and can save both to a text
 * file. The layout is loaded from resources. When the form loads, Localization replaces the
 * captions with L10n strings and fills the two read-only text boxes from the constructor
 * arguments. ShowError is the usual entry point and blocks until the dialog closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors
{
	public class ErrorForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		
		protected System.Exception _exception;

		private System.Windows.Forms.TextBox errorTextBox;
		private System.Windows.Forms.TextBox exceptionTextBox;
		private System.Windows.Forms.Label fatalErrorLabel;
		private System.Windows.Forms.Label exceptionTextLabel;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.Button okButton;

		protected string _msg;

		/// <summary>
		/// ex must not be null, since Localization calls ToString on it when the form loads.
		/// </summary>
		public ErrorForm(System.Exception ex, string msg)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_exception = ex;
			_msg = msg;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ErrorForm));
			this.errorTextBox = new System.Windows.Forms.TextBox();
			this.exceptionTextBox = new System.Windows.Forms.TextBox();
			this.fatalErrorLabel = new System.Windows.Forms.Label();
			this.exceptionTextLabel = new System.Windows.Forms.Label();
			this.exportButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// errorTextBox
			// 
			this.errorTextBox.AccessibleDescription = resources.GetString("errorTextBox.AccessibleDescription");
			this.errorTextBox.AccessibleName = resources.GetString("errorTextBox.AccessibleName");
			this.errorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("errorTextBox.Anchor")));
			this.errorTextBox.AutoSize = ((bool)(resources.GetObject("errorTextBox.AutoSize")));
			this.errorTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("errorTextBox.BackgroundImage")));
			this.errorTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("errorTextBox.Dock")));
			this.errorTextBox.Enabled = ((bool)(resources.GetObject("errorTextBox.Enabled")));
			this.errorTextBox.Font = ((System.Drawing.Font)(resources.GetObject("errorTextBox.Font")));
			this.errorTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("errorTextBox.ImeMode")));
			this.errorTextBox.Location = ((System.Drawing.Point)(resources.GetObject("errorTextBox.Location")));
			this.errorTextBox.MaxLength = ((int)(resources.GetObject("errorTextBox.MaxLength")));
			this.errorTextBox.Multiline = ((bool)(resources.GetObject("errorTextBox.Multiline")));
			this.errorTextBox.Name = "errorTextBox";
			this.errorTextBox.PasswordChar = ((char)(resources.GetObject("errorTextBox.PasswordChar")));
			this.errorTextBox.ReadOnly = true;
			this.errorTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("errorTextBox.RightToLeft")));
			this.errorTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("errorTextBox.ScrollBars")));
			this.errorTextBox.Size = ((System.Drawing.Size)(resources.GetObject("errorTextBox.Size")));
			this.errorTextBox.TabIndex = ((int)(resources.GetObject("errorTextBox.TabIndex")));
			this.errorTextBox.Text = resources.GetString("errorTextBox.Text");
			this.errorTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("errorTextBox.TextAlign")));
			this.errorTextBox.Visible = ((bool)(resources.GetObject("errorTextBox.Visible")));
			this.errorTextBox.WordWrap = ((bool)(resources.GetObject("errorTextBox.WordWrap")));
			// 
			// exceptionTextBox
			// 
			this.exceptionTextBox.AccessibleDescription = resources.GetString("exceptionTextBox.AccessibleDescription");
			this.exceptionTextBox.AccessibleName = resources.GetString("exceptionTextBox.AccessibleName");
			this.exceptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("exceptionTextBox.Anchor")));
			this.exceptionTextBox.AutoSize = ((bool)(resources.GetObject("exceptionTextBox.AutoSize")));
			this.exceptionTextBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("exceptionTextBox.BackgroundImage")));
			this.exceptionTextBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("exceptionTextBox.Dock")));
			this.exceptionTextBox.Enabled = ((bool)(resources.GetObject("exceptionTextBox.Enabled")));
			this.exceptionTextBox.Font = ((System.Drawing.Font)(resources.GetObject("exceptionTextBox.Font")));
			this.exceptionTextBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("exceptionTextBox.ImeMode")));
			this.exceptionTextBox.Location = ((System.Drawing.Point)(resources.GetObject("exceptionTextBox.Location")));
			this.exceptionTextBox.MaxLength = ((int)(resources.GetObject("exceptionTextBox.MaxLength")));
			this.exceptionTextBox.Multiline = ((bool)(resources.GetObject("exceptionTextBox.Multiline")));
			this.exceptionTextBox.Name = "exceptionTextBox";
			this.exceptionTextBox.PasswordChar = ((char)(resources.GetObject("exceptionTextBox.PasswordChar")));
			this.exceptionTextBox.ReadOnly = true;
			this.exceptionTextBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("exceptionTextBox.RightToLeft")));
			this.exceptionTextBox.ScrollBars = ((System.Windows.Forms.ScrollBars)(resources.GetObject("exceptionTextBox.ScrollBars")));
			this.exceptionTextBox.Size = ((System.Drawing.Size)(resources.GetObject("exceptionTextBox.Size")));
			this.exceptionTextBox.TabIndex = ((int)(resources.GetObject("exceptionTextBox.TabIndex")));
			this.exceptionTextBox.Text = resources.GetString("exceptionTextBox.Text");
			this.exceptionTextBox.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("exceptionTextBox.TextAlign")));
			this.exceptionTextBox.Visible = ((bool)(resources.GetObject("exceptionTextBox.Visible")));
			this.exceptionTextBox.WordWrap = ((bool)(resources.GetObject("exceptionTextBox.WordWrap")));
			// 
			// fatalErrorLabel
			// 
			this.fatalErrorLabel.AccessibleDescription = resources.GetString("fatalErrorLabel.AccessibleDescription");
			this.fatalErrorLabel.AccessibleName = resources.GetString("fatalErrorLabel.AccessibleName");
			this.fatalErrorLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("fatalErrorLabel.Anchor")));
			this.fatalErrorLabel.AutoSize = ((bool)(resources.GetObject("fatalErrorLabel.AutoSize")));
			this.fatalErrorLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("fatalErrorLabel.Dock")));
			this.fatalErrorLabel.Enabled = ((bool)(resources.GetObject("fatalErrorLabel.Enabled")));
			this.fatalErrorLabel.Font = ((System.Drawing.Font)(resources.GetObject("fatalErrorLabel.Font")));
			this.fatalErrorLabel.Image = ((System.Drawing.Image)(resources.GetObject("fatalErrorLabel.Image")));
			this.fatalErrorLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("fatalErrorLabel.ImageAlign")));
			this.fatalErrorLabel.ImageIndex = ((int)(resources.GetObject("fatalErrorLabel.ImageIndex")));
			this.fatalErrorLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("fatalErrorLabel.ImeMode")));
			this.fatalErrorLabel.Location = ((System.Drawing.Point)(resources.GetObject("fatalErrorLabel.Location")));
			this.fatalErrorLabel.Name = "fatalErrorLabel";
			this.fatalErrorLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("fatalErrorLabel.RightToLeft")));
			this.fatalErrorLabel.Size = ((System.Drawing.Size)(resources.GetObject("fatalErrorLabel.Size")));
			this.fatalErrorLabel.TabIndex = ((int)(resources.GetObject("fatalErrorLabel.TabIndex")));
			this.fatalErrorLabel.Text = resources.GetString("fatalErrorLabel.Text");
			this.fatalErrorLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("fatalErrorLabel.TextAlign")));
			this.fatalErrorLabel.Visible = ((bool)(resources.GetObject("fatalErrorLabel.Visible")));
			// 
			// exceptionTextLabel
			// 
			this.exceptionTextLabel.AccessibleDescription = resources.GetString("exceptionTextLabel.AccessibleDescription");
			this.exceptionTextLabel.AccessibleName = resources.GetString("exceptionTextLabel.AccessibleName");
			this.exceptionTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("exceptionTextLabel.Anchor")));
			this.exceptionTextLabel.AutoSize = ((bool)(resources.GetObject("exceptionTextLabel.AutoSize")));
			this.exceptionTextLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("exceptionTextLabel.Dock")));
			this.exceptionTextLabel.Enabled = ((bool)(resources.GetObject("exceptionTextLabel.Enabled")));
			this.exceptionTextLabel.Font = ((System.Drawing.Font)(resources.GetObject("exceptionTextLabel.Font")));
			this.exceptionTextLabel.Image = ((System.Drawing.Image)(resources.GetObject("exceptionTextLabel.Image")));
			this.exceptionTextLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("exceptionTextLabel.ImageAlign")));
			this.exceptionTextLabel.ImageIndex = ((int)(resources.GetObject("exceptionTextLabel.ImageIndex")));
			this.exceptionTextLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("exceptionTextLabel.ImeMode")));
			this.exceptionTextLabel.Location = ((System.Drawing.Point)(resources.GetObject("exceptionTextLabel.Location")));
			this.exceptionTextLabel.Name = "exceptionTextLabel";
			this.exceptionTextLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("exceptionTextLabel.RightToLeft")));
			this.exceptionTextLabel.Size = ((System.Drawing.Size)(resources.GetObject("exceptionTextLabel.Size")));
			this.exceptionTextLabel.TabIndex = ((int)(resources.GetObject("exceptionTextLabel.TabIndex")));
			this.exceptionTextLabel.Text = resources.GetString("exceptionTextLabel.Text");
			this.exceptionTextLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("exceptionTextLabel.TextAlign")));
			this.exceptionTextLabel.Visible = ((bool)(resources.GetObject("exceptionTextLabel.Visible")));
			// 
			// exportButton
			// 
			this.exportButton.AccessibleDescription = resources.GetString("exportButton.AccessibleDescription");
			this.exportButton.AccessibleName = resources.GetString("exportButton.AccessibleName");
			this.exportButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("exportButton.Anchor")));
			this.exportButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("exportButton.BackgroundImage")));
			this.exportButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("exportButton.Dock")));
			this.exportButton.Enabled = ((bool)(resources.GetObject("exportButton.Enabled")));
			this.exportButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("exportButton.FlatStyle")));
			this.exportButton.Font = ((System.Drawing.Font)(resources.GetObject("exportButton.Font")));
			this.exportButton.Image = ((System.Drawing.Image)(resources.GetObject("exportButton.Image")));
			this.exportButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("exportButton.ImageAlign")));
			this.exportButton.ImageIndex = ((int)(resources.GetObject("exportButton.ImageIndex")));
			this.exportButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("exportButton.ImeMode")));
			this.exportButton.Location = ((System.Drawing.Point)(resources.GetObject("exportButton.Location")));
			this.exportButton.Name = "exportButton";
			this.exportButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("exportButton.RightToLeft")));
			this.exportButton.Size = ((System.Drawing.Size)(resources.GetObject("exportButton.Size")));
			this.exportButton.TabIndex = ((int)(resources.GetObject("exportButton.TabIndex")));
			this.exportButton.Text = resources.GetString("exportButton.Text");
			this.exportButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("exportButton.TextAlign")));
			this.exportButton.Visible = ((bool)(resources.GetObject("exportButton.Visible")));
			this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
			// 
			// okButton
			// 
			this.okButton.AccessibleDescription = resources.GetString("okButton.AccessibleDescription");
			this.okButton.AccessibleName = resources.GetString("okButton.AccessibleName");
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("okButton.Anchor")));
			this.okButton.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("okButton.BackgroundImage")));
			this.okButton.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("okButton.Dock")));
			this.okButton.Enabled = ((bool)(resources.GetObject("okButton.Enabled")));
			this.okButton.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("okButton.FlatStyle")));
			this.okButton.Font = ((System.Drawing.Font)(resources.GetObject("okButton.Font")));
			this.okButton.Image = ((System.Drawing.Image)(resources.GetObject("okButton.Image")));
			this.okButton.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("okButton.ImageAlign")));
			this.okButton.ImageIndex = ((int)(resources.GetObject("okButton.ImageIndex")));
			this.okButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("okButton.ImeMode")));
			this.okButton.Location = ((System.Drawing.Point)(resources.GetObject("okButton.Location")));
			this.okButton.Name = "okButton";
			this.okButton.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("okButton.RightToLeft")));
			this.okButton.Size = ((System.Drawing.Size)(resources.GetObject("okButton.Size")));
			this.okButton.TabIndex = ((int)(resources.GetObject("okButton.TabIndex")));
			this.okButton.Text = resources.GetString("okButton.Text");
			this.okButton.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("okButton.TextAlign")));
			this.okButton.Visible = ((bool)(resources.GetObject("okButton.Visible")));
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// ErrorForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.exceptionTextLabel);
			this.Controls.Add(this.fatalErrorLabel);
			this.Controls.Add(this.exceptionTextBox);
			this.Controls.Add(this.errorTextBox);
			this.Controls.Add(this.exportButton);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "ErrorForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.ShowInTaskbar = false;
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.Load += new System.EventHandler(this.ErrorForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs from the Load handler, after InitializeComponent, so these texts replace the ones
		/// loaded from resources.
		/// </summary>
		protected void Localization()
		{
			this.fatalErrorLabel.Text = L10n.GetString("Label.FatalErrorOccurred");
			this.exceptionTextLabel.Text = L10n.GetString("Label.ExceptionText");
			this.Text = L10n.GetString("ErrorDialog.Title");
			this.errorTextBox.Text = _msg;
			this.exceptionTextBox.Text = _exception.ToString();
			this.exportButton.Text = L10n.GetString("Button.ExportToFile");
			this.okButton.Text = L10n.GetString("Button.OK");
		}
		
		public static void ShowError(Exception ex, string msg)
		{
			using(ErrorForm form = new ErrorForm(ex, msg))
			{
				form.ShowDialog();
			}
		}

		private void ErrorForm_Load(object sender, System.EventArgs e)
		{
			Localization();
		}

		private void exportButton_Click(object sender, System.EventArgs e)
		{
			using(SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = L10n.GetString("Error.ExportFileFilter");
				if(saveFileDialog.ShowDialog(this) == DialogResult.OK)
				{
					try
					{
						// Writes the time, the current core, the message and the exception text, with
						// blank lines between them. Any failure to create or write the file is
						// swallowed, and the user is not told.
						using(StreamWriter writer = File.CreateText(saveFileDialog.FileName))
						{
							writer.WriteLine("Time: {0}", DateTime.Now.ToString());
							writer.WriteLine("Core: {0}", WinConsole.Global.MainForm.CurrentCore);
							writer.WriteLine("");
							writer.WriteLine("{0}", this._msg.ToString());
							writer.WriteLine("");
							writer.WriteLine("{0}", this._exception.ToString());
							writer.Close();
						}
					}
					catch(Exception){}
				}
			}

		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form closes it.
			this.DialogResult = DialogResult.OK;
		}

	}
}
