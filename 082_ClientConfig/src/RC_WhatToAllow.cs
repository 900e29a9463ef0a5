/*
 * Lets an operator choose which remote-control actions a managed computer allows and how its user
 * is asked for permission, moving the choices to and from the panel manager's
 * whatToAllowDataObject. OnLoad fills the controls and the six custom notification fields, and
 * OnOk writes them back. One text box edits one notification at a time: the combo box picks the
 * type, RestoreNotification shows that type's field and SaveNotification stores the box into it.
 * Check-box handlers keep dependent controls enabled only while their parent option is on, and the
 * inactivity timeout caps the permission timeout.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Resources;
using System.Reflection;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for RC_WhatToAllow.
	/// </summary>
	public class RC_WhatToAllow : ClientConfigPanelObject
	{
		// ******************
		// Type declarations

        /// <summary>Custom notification types</summary>
        internal enum CustomNotificationType
        {
            View = 1,
            Chat = 2,
            RemoteExecute = 3,
            FileTransfer = 4,
            Reboot = 5,
            AllPermissions = 6,
        }

        /// <summary>
        /// Combo box entry pairing a CustomNotificationType value with its localized name; ToString
        /// supplies the text the combo box shows, and Type casts the stored int back to the enum.
        /// </summary>
        internal class ComboBoxCustomNotificationType
        {
            /// <summary>CustomNotificationType value</summary>
            private int _id;

            /// <summary>Display name</summary>
            private string _displayName;


            public ComboBoxCustomNotificationType(int id, string displayName)
                : base()
            {
                _id = id;
                _displayName = displayName;
            }

            public CustomNotificationType Type
            {
                get { return (CustomNotificationType)_id; }
            }

            public override string ToString()
            {
                return this._displayName;
            }
        }

        // ***************
        // Constant values

        private const int MAX_TIMEOUT_PERMISSION_IN_SECONDS = 600;

        // *****************
        // Member declaritions

        private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.CheckBox checkBoxAskAll;
		private System.Windows.Forms.CheckBox checkBoxPermission;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.CheckBox checkBoxFileTransfer;
		private System.Windows.Forms.CheckBox checkBoxChat;
		private System.Windows.Forms.CheckBox checkBoxReboot;
		private System.Windows.Forms.CheckBox checkBoxRemoteControl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox checkBoxPermissionRequiredWhenLoggedOn;
		private System.Windows.Forms.CheckBox checkBoxViewOnly;
        private System.Windows.Forms.CheckBox checkBoxDraw;
        private System.Windows.Forms.TextBox tbx_CustomNotification;
        private System.Windows.Forms.CheckBox checkBoxUseCustomNotification;
        private System.Windows.Forms.ComboBox cbx_CustomNotificationType;
        private System.Windows.Forms.Label lbl_RequestPermissionTimeout;
		private System.Windows.Forms.Label lbl_seconds;
		private System.Windows.Forms.NumericUpDown nUD_RequestPermissionTimeout;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown nUD_InactivityTimeout;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxRemoteExecute;
		private System.Windows.Forms.CheckBox checkBoxRemoteExecuteAsAdmin;
		/// <summary>
		/// Hold each type's text while another type is shown in the text box; they start empty and
		/// are replaced from the data object only when custom notifications are on.
		/// </summary>
		private string _customViewNotification;
		private string _customChatNotification;
		private string _customRemoteExecuteNotification;
		private string _customFileTransNotification;
		private string _customRebootNotification;
		private string _customAllPermissionsNotification;



		// *********************
		// Constructors and ... stuff

        public RC_WhatToAllow()
		{
			_customViewNotification = String.Empty;
			_customChatNotification = String.Empty;
			_customRemoteExecuteNotification = String.Empty;
			_customFileTransNotification = String.Empty;
			_customRebootNotification = String.Empty;
			_customAllPermissionsNotification = String.Empty;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			ResourceManager resource = new System.Resources.ResourceManager(typeof(RC_WhatToAllow));

			// do not display panel for inventory-only and patch-only licenses
            UsePanel = !IsLicenseInventoryOnly() && !IsLicensePatchOnly();


			// OnOk copies component into the data object along with the settings.
			this.tagName = "RC_WhatToAllowSettings";
			this.component = ComponentType.ServerComponent;

		}

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RC_WhatToAllow));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.panel1 = new System.Windows.Forms.Panel();
			this.checkBoxRemoteExecuteAsAdmin = new System.Windows.Forms.CheckBox();
			this.checkBoxDraw = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxRemoteControl = new System.Windows.Forms.CheckBox();
			this.TreeList = new System.Windows.Forms.Label();
			this.checkBoxChat = new System.Windows.Forms.CheckBox();
			this.checkBoxReboot = new System.Windows.Forms.CheckBox();
			this.checkBoxFileTransfer = new System.Windows.Forms.CheckBox();
			this.checkBoxRemoteExecute = new System.Windows.Forms.CheckBox();
			this.checkBoxViewOnly = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.nUD_InactivityTimeout = new System.Windows.Forms.NumericUpDown();
			this.lbl_seconds = new System.Windows.Forms.Label();
			this.nUD_RequestPermissionTimeout = new System.Windows.Forms.NumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.lbl_RequestPermissionTimeout = new System.Windows.Forms.Label();
			this.cbx_CustomNotificationType = new System.Windows.Forms.ComboBox();
			this.tbx_CustomNotification = new System.Windows.Forms.TextBox();
			this.checkBoxUseCustomNotification = new System.Windows.Forms.CheckBox();
			this.checkBoxPermissionRequiredWhenLoggedOn = new System.Windows.Forms.CheckBox();
			this.checkBoxAskAll = new System.Windows.Forms.CheckBox();
			this.checkBoxPermission = new System.Windows.Forms.CheckBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nUD_InactivityTimeout)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nUD_RequestPermissionTimeout)).BeginInit();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.checkBoxRemoteExecuteAsAdmin);
			this.panel1.Controls.Add(this.checkBoxDraw);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.checkBoxRemoteControl);
			this.panel1.Controls.Add(this.TreeList);
			this.panel1.Controls.Add(this.checkBoxChat);
			this.panel1.Controls.Add(this.checkBoxReboot);
			this.panel1.Controls.Add(this.checkBoxFileTransfer);
			this.panel1.Controls.Add(this.checkBoxRemoteExecute);
			this.panel1.Controls.Add(this.checkBoxViewOnly);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// checkBoxRemoteExecuteAsAdmin
			// 
			resources.ApplyResources(this.checkBoxRemoteExecuteAsAdmin, "checkBoxRemoteExecuteAsAdmin");
			this.checkBoxRemoteExecuteAsAdmin.Name = "checkBoxRemoteExecuteAsAdmin";
			// 
			// checkBoxDraw
			// 
			this.checkBoxDraw.Checked = true;
			this.checkBoxDraw.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxDraw, "checkBoxDraw");
			this.checkBoxDraw.Name = "checkBoxDraw";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxRemoteControl
			// 
			this.checkBoxRemoteControl.Checked = true;
			this.checkBoxRemoteControl.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxRemoteControl, "checkBoxRemoteControl");
			this.checkBoxRemoteControl.Name = "checkBoxRemoteControl";
			this.checkBoxRemoteControl.CheckedChanged += new System.EventHandler(this.checkBoxRemoteControl_CheckedChanged);
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// checkBoxChat
			// 
			this.checkBoxChat.Checked = true;
			this.checkBoxChat.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxChat, "checkBoxChat");
			this.checkBoxChat.Name = "checkBoxChat";
			// 
			// checkBoxReboot
			// 
			this.checkBoxReboot.Checked = true;
			this.checkBoxReboot.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxReboot, "checkBoxReboot");
			this.checkBoxReboot.Name = "checkBoxReboot";
			// 
			// checkBoxFileTransfer
			// 
			this.checkBoxFileTransfer.Checked = true;
			this.checkBoxFileTransfer.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxFileTransfer, "checkBoxFileTransfer");
			this.checkBoxFileTransfer.Name = "checkBoxFileTransfer";
			// 
			// checkBoxRemoteExecute
			// 
			this.checkBoxRemoteExecute.Checked = true;
			this.checkBoxRemoteExecute.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxRemoteExecute, "checkBoxRemoteExecute");
			this.checkBoxRemoteExecute.Name = "checkBoxRemoteExecute";
			this.checkBoxRemoteExecute.CheckedChanged += new System.EventHandler(this.checkBoxRemoteExecute_CheckedChanged);
			// 
			// checkBoxViewOnly
			// 
			resources.ApplyResources(this.checkBoxViewOnly, "checkBoxViewOnly");
			this.checkBoxViewOnly.Name = "checkBoxViewOnly";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.nUD_InactivityTimeout);
			this.groupBox1.Controls.Add(this.lbl_seconds);
			this.groupBox1.Controls.Add(this.nUD_RequestPermissionTimeout);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.lbl_RequestPermissionTimeout);
			this.groupBox1.Controls.Add(this.cbx_CustomNotificationType);
			this.groupBox1.Controls.Add(this.tbx_CustomNotification);
			this.groupBox1.Controls.Add(this.checkBoxUseCustomNotification);
			this.groupBox1.Controls.Add(this.checkBoxPermissionRequiredWhenLoggedOn);
			this.groupBox1.Controls.Add(this.checkBoxAskAll);
			this.groupBox1.Controls.Add(this.checkBoxPermission);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// nUD_InactivityTimeout
			// 
			resources.ApplyResources(this.nUD_InactivityTimeout, "nUD_InactivityTimeout");
			this.nUD_InactivityTimeout.Maximum = new decimal(new int[] {
            7200,
            0,
            0,
            0});
			this.nUD_InactivityTimeout.Name = "nUD_InactivityTimeout";
			this.nUD_InactivityTimeout.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.nUD_InactivityTimeout.ValueChanged += new System.EventHandler(this.nUD_InactivityTimeout_ValueChanged);
			// 
			// lbl_seconds
			// 
			resources.ApplyResources(this.lbl_seconds, "lbl_seconds");
			this.lbl_seconds.Name = "lbl_seconds";
			// 
			// nUD_RequestPermissionTimeout
			// 
			resources.ApplyResources(this.nUD_RequestPermissionTimeout, "nUD_RequestPermissionTimeout");
			this.nUD_RequestPermissionTimeout.Maximum = new decimal(new int[] {
            600,
            0,
            0,
            0});
			this.nUD_RequestPermissionTimeout.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
			this.nUD_RequestPermissionTimeout.Name = "nUD_RequestPermissionTimeout";
			this.nUD_RequestPermissionTimeout.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// lbl_RequestPermissionTimeout
			// 
			resources.ApplyResources(this.lbl_RequestPermissionTimeout, "lbl_RequestPermissionTimeout");
			this.lbl_RequestPermissionTimeout.Name = "lbl_RequestPermissionTimeout";
			// 
			// cbx_CustomNotificationType
			// 
			this.cbx_CustomNotificationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbx_CustomNotificationType, "cbx_CustomNotificationType");
			this.cbx_CustomNotificationType.FormattingEnabled = true;
			this.cbx_CustomNotificationType.Name = "cbx_CustomNotificationType";
			this.cbx_CustomNotificationType.SelectedIndexChanged += new System.EventHandler(this.cbx_CustomNotificationType_SelectedIndexChanged);
			// 
			// tbx_CustomNotification
			// 
			this.tbx_CustomNotification.AcceptsReturn = true;
			resources.ApplyResources(this.tbx_CustomNotification, "tbx_CustomNotification");
			this.tbx_CustomNotification.Name = "tbx_CustomNotification";
			this.tbx_CustomNotification.Leave += new System.EventHandler(this.tbx_CustomNotification_Leave);
			// 
			// checkBoxUseCustomNotification
			// 
			resources.ApplyResources(this.checkBoxUseCustomNotification, "checkBoxUseCustomNotification");
			this.checkBoxUseCustomNotification.Name = "checkBoxUseCustomNotification";
			this.checkBoxUseCustomNotification.CheckedChanged += new System.EventHandler(this.checkBoxUseCustomNotification_CheckedChanged);
			// 
			// checkBoxPermissionRequiredWhenLoggedOn
			// 
			resources.ApplyResources(this.checkBoxPermissionRequiredWhenLoggedOn, "checkBoxPermissionRequiredWhenLoggedOn");
			this.checkBoxPermissionRequiredWhenLoggedOn.Name = "checkBoxPermissionRequiredWhenLoggedOn";
			// 
			// checkBoxAskAll
			// 
			resources.ApplyResources(this.checkBoxAskAll, "checkBoxAskAll");
			this.checkBoxAskAll.Name = "checkBoxAskAll";
			// 
			// checkBoxPermission
			// 
			resources.ApplyResources(this.checkBoxPermission, "checkBoxPermission");
			this.checkBoxPermission.Name = "checkBoxPermission";
			this.checkBoxPermission.CheckedChanged += new System.EventHandler(this.checkBoxPermission_Click);
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.richTextBox1);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.TabStop = false;

			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panel2);
			this.Name = "RC_WhatToAllow";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.RC_WhatToAllow_Load);
			this.panel1.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nUD_InactivityTimeout)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nUD_RequestPermissionTimeout)).EndInit();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion
        #region Form Actions
		/// <summary>
		/// The designer checks Remote Control by default, so drawing and view-only start enabled;
		/// the permission sub-options start disabled while Permission is unchecked.
		/// </summary>
		private void RC_WhatToAllow_Load(object sender, System.EventArgs e)
		{
			checkBoxDraw.Enabled = checkBoxRemoteControl.Checked;
			checkBoxViewOnly.Enabled = checkBoxRemoteControl.Checked;
			EnablePermissionChildren();
		}

        /// <summary>
        /// Wired to CheckedChanged, so it also runs when OnLoad or the Permission property sets
        /// Checked, not only on clicks.
        /// </summary>
        private void checkBoxPermission_Click(object sender, EventArgs e)
        {
            EnablePermissionChildren();
        }

        private void HelpButton_Click(object sender, System.EventArgs e)
        {
            this.Help();
        }

		/// <summary>
		/// The newly selected type's text replaces the box; the previous type's text must already
		/// be stored, which the Leave handler does when focus moves from the text box to the combo
		/// box.
		/// </summary>
		private void cbx_CustomNotificationType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RestoreNotification();
		}

		/// <summary>
		/// Stores the edited text under whichever type is selected when focus leaves the box.
		/// </summary>
		private void tbx_CustomNotification_Leave(object sender, System.EventArgs e)
		{
			SaveNotification();
		}

		private void checkBoxRemoteControl_CheckedChanged(object sender, System.EventArgs e)
		{
			checkBoxDraw.Enabled = checkBoxRemoteControl.Checked;
			checkBoxViewOnly.Enabled = checkBoxRemoteControl.Checked;
		}

		private void checkBoxRemoteExecute_CheckedChanged(object sender, System.EventArgs e)
		{
			checkBoxRemoteExecuteAsAdmin.Enabled = checkBoxRemoteExecute.Checked;
		}

		private void checkBoxUseCustomNotification_CheckedChanged(object sender, System.EventArgs e)
		{
			cbx_CustomNotificationType.Enabled = checkBoxUseCustomNotification.Checked;
			tbx_CustomNotification.Enabled = checkBoxUseCustomNotification.Checked;
		}

		/// <summary>
		/// Each change recomputes the permission timeout limit, so lowering the inactivity timeout
		/// can also lower the permission timeout's value.
		/// </summary>
		private void nUD_InactivityTimeout_ValueChanged(object sender, System.EventArgs e)
		{
			SetMaxPermissionTimeoutByInactivityTimeout();
		}

        #endregion

		/// <summary>
		/// Derives the permission timeout's upper limit in seconds from the inactivity timeout in
		/// minutes, keeping 30 seconds of margin and never exceeding
		/// MAX_TIMEOUT_PERMISSION_IN_SECONDS.
		/// </summary>
		private void SetMaxPermissionTimeoutByInactivityTimeout()
		{
			// Rounds to whole minutes and writes the result back, e.g. 10.5 becomes 11; if that
			// changes the value, ValueChanged runs this method once more and the second pass finds
			// a whole number.
			int inactivityTimeout = (int)Decimal.Round(this.nUD_InactivityTimeout.Value, MidpointRounding.AwayFromZero);
			this.nUD_InactivityTimeout.Value = (decimal)inactivityTimeout;
			if ((decimal)inactivityTimeout > this.nUD_InactivityTimeout.Maximum)
			{
				inactivityTimeout = (int)this.nUD_InactivityTimeout.Maximum;
			}
			else if ((decimal)inactivityTimeout < this.nUD_InactivityTimeout.Minimum)
			{
				inactivityTimeout = (int)this.nUD_InactivityTimeout.Minimum;
			}

			// A zero inactivity timeout keeps the full 600-second limit instead of computing 0 *
			// 60 - 30 = -30.
			if (inactivityTimeout == 0)
			{
				this.nUD_RequestPermissionTimeout.Maximum = MAX_TIMEOUT_PERMISSION_IN_SECONDS;
				return;
			}

			// Example: 10 minutes gives 570, 11 minutes gives 630 which is capped to 600, 1 minute
			// gives 30; a NumericUpDown lowers its Value when a new Maximum falls below it, so a
			// 60-second permission timeout becomes 30.
			int maxRequestPermissionTimeout = inactivityTimeout * 60 - 30; // 30 seconds less than inactivity timeout [minutes]
			if (maxRequestPermissionTimeout > MAX_TIMEOUT_PERMISSION_IN_SECONDS)
			{
				maxRequestPermissionTimeout = MAX_TIMEOUT_PERMISSION_IN_SECONDS;
			}
			this.nUD_RequestPermissionTimeout.Maximum = maxRequestPermissionTimeout;

		}

        /// <summary>
        /// Sets the enabled state of the check box and numeric up-down controls
        /// depending on the Permission CheckBox.
        /// </summary>
        private void EnablePermissionChildren()
        {
            // Turning Permission off also clears its dependent options, so OnOk never saves them
            // as on; the combo box and text box are disabled directly because clearing an already
            // unchecked box raises no CheckedChanged.
            if (!this.checkBoxPermission.Checked)
            {
                this.checkBoxPermissionRequiredWhenLoggedOn.Checked = false;
                this.checkBoxAskAll.Checked = false;

                this.checkBoxUseCustomNotification.Checked = false;
                this.cbx_CustomNotificationType.Enabled = false;
                this.tbx_CustomNotification.Enabled = false;
            }

            // Re-checking Permission only re-enables these controls; options cleared above stay
            // cleared, and the type combo and text box follow checkBoxUseCustomNotification's own
            // handler.
            this.checkBoxAskAll.Enabled = this.checkBoxPermission.Checked;
            this.checkBoxPermissionRequiredWhenLoggedOn.Enabled = this.checkBoxPermission.Checked;

            this.checkBoxUseCustomNotification.Enabled = this.checkBoxPermission.Checked;

            this.nUD_RequestPermissionTimeout.Enabled = this.checkBoxPermission.Checked;
            this.lbl_RequestPermissionTimeout.Enabled = this.checkBoxPermission.Checked;
            this.lbl_seconds.Enabled = this.checkBoxPermission.Checked;
        }

        /// <summary>Sets the notification text for the selected notification type</summary>
        private void RestoreNotification()
        {
            switch (this.SelectedCustomNotificationType)
            {
                case CustomNotificationType.View:
                    tbx_CustomNotification.Text = this._customViewNotification;
                    break;
                case CustomNotificationType.Chat:
                    tbx_CustomNotification.Text = this._customChatNotification;
                    break;
                case CustomNotificationType.RemoteExecute:
                    tbx_CustomNotification.Text = this._customRemoteExecuteNotification;
                    break;
                case CustomNotificationType.FileTransfer:
                    tbx_CustomNotification.Text = this._customFileTransNotification;
                    break;
                case CustomNotificationType.Reboot:
                    tbx_CustomNotification.Text = this._customRebootNotification;
                    break;
                case CustomNotificationType.AllPermissions:
                    tbx_CustomNotification.Text = this._customAllPermissionsNotification;
                    break;
            }
        }

        /// <summary>Saves the notification text for the selected notification type</summary>
        private void SaveNotification()
        {
            // Uses the same type as RestoreNotification, so with nothing selected the text goes to
            // the View field.
            switch (this.SelectedCustomNotificationType)
            {
                case CustomNotificationType.View:
                    this._customViewNotification = tbx_CustomNotification.Text;
                    break;
                case CustomNotificationType.Chat:
                    this._customChatNotification = tbx_CustomNotification.Text;
                    break;
                case CustomNotificationType.RemoteExecute:
                    this._customRemoteExecuteNotification = tbx_CustomNotification.Text;
                    break;
                case CustomNotificationType.FileTransfer:
                    this._customFileTransNotification = tbx_CustomNotification.Text;
                    break;
                case CustomNotificationType.Reboot:
                    this._customRebootNotification = tbx_CustomNotification.Text;
                    break;
                case CustomNotificationType.AllPermissions:
                    this._customAllPermissionsNotification = tbx_CustomNotification.Text;
                    break;
            }
        }

        /// <summary>Gets/sets the Permission setting</summary>
        public bool Permission
        {
            // Setting it raises CheckedChanged, so EnablePermissionChildren runs and clears the
            // sub-options when set to false.
            get { return checkBoxPermission.Checked; }
            set { checkBoxPermission.Checked = value; }
        }

        /// <summary>Gets/sets the AskAll setting</summary>
        public bool AskAll
        {
            get { return checkBoxAskAll.Checked; }
            set { checkBoxAskAll.Checked = value; }
        }

		public bool GetcheckBoxAskAllStatus()
		{
			// Reports whether AskAll is enabled, which follows the Permission check box, not
			// whether it is checked.
			return checkBoxAskAll.Enabled;
		}

		public bool GetcheckBoxAskAllChecked()
		{
			return checkBoxAskAll.Checked;
		}

        /// <summary>Gets the currently selected notification type</summary>
        /// <remarks>If none is selected then View is returned</remarks>
        internal CustomNotificationType SelectedCustomNotificationType
        {
            get
            {
                // View is also the answer before OnLoad has filled the list.
                if (cbx_CustomNotificationType.SelectedItem == null)
                {
                    return CustomNotificationType.View;
                }
                ComboBoxCustomNotificationType cbxItem = cbx_CustomNotificationType.SelectedItem as ComboBoxCustomNotificationType;
                return cbxItem.Type;
            }
            set
            {
                // If no item has the given type the selection stays as it was; a match raises
                // SelectedIndexChanged, which loads that type's text into the box.
                foreach (ComboBoxCustomNotificationType cbxItem in cbx_CustomNotificationType.Items)
                {
                    if (cbxItem.Type == value)
                    {
                        cbx_CustomNotificationType.SelectedItem = cbxItem;
                        break;
                    }
                }
            }
        }

        public override bool OnOk()
        {
            try
            {
                // Writes into the data object held by the panel manager, after pointing it at that
                // manager and this panel's component type.
                WhatToAllowDataObject dataObj = ((ClientCfgPanelManager)this.PanelManager).whatToAllowDataObject;
                dataObj.Pm = (ClientCfgPanelManager)this.PanelManager;
                dataObj.Component = this.component;

                dataObj.RemoteControl = this.checkBoxRemoteControl.Checked;
                dataObj.Reboot = this.checkBoxReboot.Checked;
                dataObj.Chat = this.checkBoxChat.Checked;
                dataObj.FileTransfer = this.checkBoxFileTransfer.Checked;
                dataObj.RemoteExecute = this.checkBoxRemoteExecute.Checked;
                dataObj.RemoteExecuteAsAdmin = this.checkBoxRemoteExecuteAsAdmin.Checked;
                dataObj.Draw = this.checkBoxDraw.Checked;
                // Permission is saved as 0 when off, 2 when the logged-on option is also checked,
                // otherwise 1.
                if (this.checkBoxPermission.Checked)
                {
                    dataObj.Permission = this.checkBoxPermissionRequiredWhenLoggedOn.Checked
                        ? 2
                        : 1;
                }
                else
                {
                    dataObj.Permission = 0;
                }
                dataObj.AskAll = this.checkBoxAskAll.Checked;
                dataObj.ViewOnly = this.checkBoxViewOnly.Checked;

				// Reapplies the limit before reading, so the saved permission timeout never
				// exceeds what the inactivity timeout allows, e.g. 600 with 10 minutes is saved as
				// 570.
				SetMaxPermissionTimeoutByInactivityTimeout();
                dataObj.RequestPermissionTimeout = Convert.ToInt32(this.nUD_RequestPermissionTimeout.Value);
                // Already rounded to whole minutes above, so the cast drops nothing.
                dataObj.InactivityTimeoutMinutes = (int)this.nUD_InactivityTimeout.Value;


                dataObj.UseCustomNotifiacton = this.checkBoxUseCustomNotification.Checked;

                // When custom notifications are off, the data object's custom texts are left as
                // they were.
                if (dataObj.UseCustomNotifiacton)
                {
                    // Stores the text box under the selected type first, so the text being edited
                    // is included even if Leave has not run.
                    this.SaveNotification();
                    // Single quotes become backticks in every stored text, e.g. Don't becomes
                    // Don`t.
                    dataObj.CustomViewNotification = this._customViewNotification.Replace("'", "`");
                    dataObj.CustomChatNotification = this._customChatNotification.Replace("'", "`");
                    dataObj.CustomRemoteExecuteNotification = this._customRemoteExecuteNotification.Replace("'", "`");
                    dataObj.CustomFileTransNotification = this._customFileTransNotification.Replace("'", "`");
                    dataObj.CustomRebootNotification = this._customRebootNotification.Replace("'", "`");
                    dataObj.CustomAllPermissionsNotification = this._customAllPermissionsNotification.Replace("'", "`");
                }
                return true;
            }
            catch (Exception)
            {
                // Any failure while copying, including a PanelManager that is not a
                // ClientCfgPanelManager, is reported as false instead of thrown.
                return false;
            }
        }

        public override bool OnLoad()
        {
            bool reslt = false;

            // Without a panel manager nothing is loaded and false is returned.
            if (PanelManager != null)
            {
                try
                {
                    WhatToAllowDataObject dataObj = ((ClientCfgPanelManager)this.PanelManager).whatToAllowDataObject;

                    checkBoxRemoteControl.Checked = dataObj.RemoteControl;
                    checkBoxReboot.Checked = dataObj.Reboot;
                    checkBoxChat.Checked = dataObj.Chat;
                    checkBoxFileTransfer.Checked = dataObj.FileTransfer;
                    checkBoxRemoteExecute.Checked = dataObj.RemoteExecute;
                    checkBoxRemoteExecuteAsAdmin.Checked = dataObj.RemoteExecuteAsAdmin;
                    checkBoxDraw.Checked = dataObj.Draw;
                    // Any positive Permission value checks the box; only 2 also checks the
                    // logged-on option.
                    checkBoxPermission.Checked = ((0 < dataObj.Permission) ? true : false);
                    checkBoxPermissionRequiredWhenLoggedOn.Checked = ((2 == dataObj.Permission) ? true : false);
                    checkBoxAskAll.Checked = dataObj.AskAll;
                    checkBoxViewOnly.Checked = dataObj.ViewOnly;

                    // A value outside 5 to the current Maximum throws ArgumentOutOfRangeException,
                    // which the catch below turns into a failed load; the limit call after the
                    // inactivity value may then lower it.
                    this.nUD_RequestPermissionTimeout.Value = dataObj.RequestPermissionTimeout;
                    this.nUD_InactivityTimeout.Value = dataObj.InactivityTimeoutMinutes;
                    this.SetMaxPermissionTimeoutByInactivityTimeout();

                    // custom notifications
                    // load notification type field with resource defined items
                    ResourceManager resource = new System.Resources.ResourceManager("ClientConfig.Resource1",
                        System.Reflection.Assembly.GetExecutingAssembly());
                    // Enum.GetNames lists names in value order, so the combo shows View through
                    // AllPermissions; each name forms a resource key such as
                    // RC.NotificationType_Chat.
                    foreach (string item in Enum.GetNames(typeof(CustomNotificationType)))
                    {
                        int id = (int)Enum.Parse(typeof(CustomNotificationType), item);
                        string resKey = String.Format("RC.NotificationType_{0}", item);
                        string displayName = resource.GetString(resKey);
                        cbx_CustomNotificationType.Items.Add(new ComboBoxCustomNotificationType(id, displayName));
                    }
                    // Selecting View raises SelectedIndexChanged before the fields are loaded, so
                    // the box is set again from the data object once they are.
                    this.SelectedCustomNotificationType = CustomNotificationType.View;

                    checkBoxUseCustomNotification.Checked = dataObj.UseCustomNotifiacton;

                    // Stored texts are read only when custom notifications are on; otherwise the
                    // fields keep their current values.
                    if (checkBoxUseCustomNotification.Checked)
                    {
                        this._customViewNotification = dataObj.CustomViewNotification;
                        this._customChatNotification = dataObj.CustomChatNotification;
                        this._customRemoteExecuteNotification = dataObj.CustomRemoteExecuteNotification;
                        this._customFileTransNotification = dataObj.CustomFileTransNotification;
                        this._customRebootNotification = dataObj.CustomRebootNotification;
                        this._customAllPermissionsNotification = dataObj.CustomAllPermissionsNotification;
                        tbx_CustomNotification.Text = dataObj.CustomViewNotification;
                    }

                    reslt = true;
                }
                catch (Exception)
                {
                    reslt = false; ;
                }
            }
            else
            {
                reslt = false;
            }

            return reslt;
        }

        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get { return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientCfgRemotecontrol; }
        }

        public override string TreeNodeName
        {
            get
            {
                // Reuses the TreeList label's resource text, so the tree node shows the same
                // localized caption as the panel's heading label.
                System.Resources.ResourceManager resource = new System.Resources.ResourceManager(typeof(RC_WhatToAllow));
                return resource.GetString("TreeList.Text");
            }
        }
    }
}
