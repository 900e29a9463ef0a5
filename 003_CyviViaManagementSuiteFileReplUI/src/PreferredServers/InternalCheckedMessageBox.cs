/*
 * A modal dialog that shows a message, a caption and a "don't show again" checkbox. It can only be
 * created through GetInstance, and the caller reads IsChecked after the dialog closes to learn the
 * user's choice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	/// <summary>
	///  Show a message and a checkbox dialog.
	/// </summary>
	internal partial class InternalCheckedMessageBox : Form
	{
		/// <summary>
		///  Flag to indicate whether the checkbox has been checked.
		/// </summary>
		public bool IsChecked { get { return this.checkBoxDontShow.Checked; } }

		/// <summary>
		/// Private, so every instance comes from GetInstance; InitializeComponent has to run before
		/// Initialize sets the label text.
		/// </summary>
		private InternalCheckedMessageBox(string message, string caption)
		{
			InitializeComponent();
			this.Initialize(message, caption);
		}

		/// <summary>
		///  Get an instance.
		/// </summary>
		/// <param name="message">Message to be shown in the dialog.</param>
		/// <param name="caption">Title of the dialog.</param>
		/// <returns>An instance.</returns>
		public static InternalCheckedMessageBox GetInstance(string message, string caption)
		{
			return new InternalCheckedMessageBox(message, caption);
		}

		/// <summary>
		///  Initialize the dialog.
		/// </summary>
		/// <param name="message">Message to be shown in the dialog.</param>
		/// <param name="caption">Title of the dialog.</param>
		private void Initialize(string message, string caption)
		{
			this.labelMessage.Text = message;
			this.Text = caption;
		}

		/// <summary>
		/// Setting DialogResult on a modal form closes it, and ShowDialog returns OK.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.OK;
		}

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox checkBoxDontShow;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.PictureBox warningPictureBox;

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// buttonOK is also the AcceptButton, so pressing Enter closes the dialog the same way.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InternalCheckedMessageBox));
			this.checkBoxDontShow = new System.Windows.Forms.CheckBox();
			this.labelMessage = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.warningPictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// checkBoxDontShow
			// 
			resources.ApplyResources(this.checkBoxDontShow, "checkBoxDontShow");
			this.checkBoxDontShow.Name = "checkBoxDontShow";
			this.checkBoxDontShow.UseVisualStyleBackColor = true;
			// 
			// labelMessage
			// 
			resources.ApplyResources(this.labelMessage, "labelMessage");
			this.labelMessage.Name = "labelMessage";
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// warningPictureBox
			// 
			resources.ApplyResources(this.warningPictureBox, "warningPictureBox");
			this.warningPictureBox.Name = "warningPictureBox";
			this.warningPictureBox.TabStop = false;
			// 
			// InternalCheckedMessageBox
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.warningPictureBox);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.checkBoxDontShow);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InternalCheckedMessageBox";
			this.ShowIcon = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			((System.ComponentModel.ISupportInitialize)(this.warningPictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
