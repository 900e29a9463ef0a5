/*
 * Loads and saves the remote control settings for Mac agents on a console settings page. OnLoad
 * copies the security type and the permission flags from the macRemoteControlDataObject of the
 * MacClientCfgPanelManager into a radio pair and nine check boxes. OnOk copies them back. Both
 * return false on any exception instead of throwing. The data object is shared state, so OnLoad
 * runs before the user edits and OnOk runs after.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig 
{
	public class MacRemoteControl : ClientConfigPanelObject 
	{
		private System.Windows.Forms.ImageList imageList1;	
		private System.Windows.Forms.Label TreeList;
		private System.ComponentModel.IContainer components;
		private GroupBox groupBoxOptions;
		private CheckBox checkBoxOpen;
		private CheckBox checkBoxCopy;
		private CheckBox checkBoxDelete;
		private CheckBox checkBoxRestart;
		private CheckBox checkBoxBlank;
		private CheckBox checkBoxLock;
		private CheckBox checkBoxAlert;
		private CheckBox checkBoxControl;
		private GroupBox groupBox1;
		private RadioButton radioButtonIntegratedSecurity;
		private RadioButton radioButtonLocalTemplate;
		private CheckBox checkBoxPermission;
		private GroupBox groupBoxRCSettings;
		private Label labelRCSettings;
		private Label labelFeatures;
		private RichTextBox richTextBox1;
		
		public MacRemoteControl()
		{
			// 
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
			
			// This overrides the designer state. OnLoad later replaces it with the stored
			// UserControlFilter value whenever a panel manager is set.
			checkBoxPermission.Checked = false;  //MAC doesn't support this feature

			//Only show this panel for full license users
			UsePanel = !IsLicenseInventoryOnly() && !IsLicensePatchOnly();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		public override bool OnOk()
		{
			bool retVal = false;

			try
			{
				MacRemoteControlDataObject macRemoteControlDataObject = ((MacClientCfgPanelManager)PanelManager).macRemoteControlDataObject;
        
				// Any state other than the integrated radio being checked saves
				// DefaultLocalTemplate, and that includes the case where neither radio is checked.
				if( radioButtonIntegratedSecurity.Checked == true )
				{
					macRemoteControlDataObject.SecurityType = RC_AgentSecureDataObject.RemoteControlSecurityType.DefaultIntegratedSecurity;
				}
				else
					macRemoteControlDataObject.SecurityType = RC_AgentSecureDataObject.RemoteControlSecurityType.DefaultLocalTemplate;
        
				macRemoteControlDataObject.UserControlFilter = checkBoxPermission.Checked;
				macRemoteControlDataObject.OpenApplicationsAndFiles = checkBoxOpen.Checked;
				macRemoteControlDataObject.CopyItems = checkBoxCopy.Checked;
				macRemoteControlDataObject.DeleteAndRenameItems = checkBoxDelete.Checked;
				macRemoteControlDataObject.LockKeyboardAndMouse = checkBoxLock.Checked;
				macRemoteControlDataObject.BlankScreen = checkBoxBlank.Checked;
				macRemoteControlDataObject.RestartAndShutDown = checkBoxRestart.Checked;
				macRemoteControlDataObject.ControlAndObserve = checkBoxControl.Checked;
				// The alert value is written even while its box is disabled because the control
				// box is unchecked.
				macRemoteControlDataObject.ShowWhenBeingObserved = checkBoxAlert.Checked;

				retVal = true;
			}
			catch(System.Exception)
			{
				// An exception from the cast, from a null data object or from any setter gives
				// false. Setters that already ran keep the values they wrote.
				retVal = false;
			}

			return retVal;
		}

		public override bool OnLoad()
		{
			bool retVal;

			if( PanelManager != null )
			{
				try
				{
					MacRemoteControlDataObject macRemoteControlDataObject = ((MacClientCfgPanelManager)PanelManager).macRemoteControlDataObject;
					// A SecurityType other than these two defaults leaves both radios unchecked,
					// so a later OnOk saves DefaultLocalTemplate.
					radioButtonIntegratedSecurity.Checked = (macRemoteControlDataObject.SecurityType == RC_AgentSecureDataObject.RemoteControlSecurityType.DefaultIntegratedSecurity)? true : false;
					radioButtonLocalTemplate.Checked = (macRemoteControlDataObject.SecurityType == RC_AgentSecureDataObject.RemoteControlSecurityType.DefaultLocalTemplate)? true : false;

					checkBoxPermission.Checked = macRemoteControlDataObject.UserControlFilter;       
					checkBoxOpen.Checked = macRemoteControlDataObject.OpenApplicationsAndFiles;
					checkBoxCopy.Checked = macRemoteControlDataObject.CopyItems;
					checkBoxDelete.Checked = macRemoteControlDataObject.DeleteAndRenameItems;
					checkBoxLock.Checked = macRemoteControlDataObject.LockKeyboardAndMouse;
					checkBoxBlank.Checked = macRemoteControlDataObject.BlankScreen;
					checkBoxRestart.Checked = macRemoteControlDataObject.RestartAndShutDown;      
					// This fires checkBoxControl_CheckedChanged only when the value changes. For
					// example, loading false over the designer's true disables the alert box,
					// while loading true over true leaves its Enabled state unchanged.
					checkBoxControl.Checked = macRemoteControlDataObject.ControlAndObserve;
					checkBoxAlert.Checked = macRemoteControlDataObject.ShowWhenBeingObserved;

					retVal = true;
				}
				catch(System.Exception)
				{
					retVal = false;
				}
			}
			else
			{
				// The controls keep their designer defaults when there is no panel manager.
				retVal = false;
			}

			return retVal;
		}

		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.ConfigMacRemoteControl; 
			}
		}
		
		public override string TreeNodeName
		{
			get    
			{
				// This reads the same resource key as the TreeList label, so the tree node and the
				// label show the same localized text.
				ResourceManager rm = new ResourceManager(typeof(MacRemoteControl));
				return rm.GetString("TreeList.Text");
			}
    
		} 
        
		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			Help();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MacRemoteControl));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.TreeList = new System.Windows.Forms.Label();
			this.groupBoxOptions = new System.Windows.Forms.GroupBox();
			this.checkBoxControl = new System.Windows.Forms.CheckBox();
			this.checkBoxRestart = new System.Windows.Forms.CheckBox();
			this.checkBoxBlank = new System.Windows.Forms.CheckBox();
			this.checkBoxLock = new System.Windows.Forms.CheckBox();
			this.checkBoxDelete = new System.Windows.Forms.CheckBox();
			this.checkBoxCopy = new System.Windows.Forms.CheckBox();
			this.checkBoxOpen = new System.Windows.Forms.CheckBox();
			this.checkBoxAlert = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonIntegratedSecurity = new System.Windows.Forms.RadioButton();
			this.radioButtonLocalTemplate = new System.Windows.Forms.RadioButton();
			this.checkBoxPermission = new System.Windows.Forms.CheckBox();
			this.groupBoxRCSettings = new System.Windows.Forms.GroupBox();
			this.labelRCSettings = new System.Windows.Forms.Label();
			this.labelFeatures = new System.Windows.Forms.Label();
			this.groupBoxOptions.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBoxRCSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = ((System.Drawing.Size)(resources.GetObject("imageList1.ImageSize")));
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// richTextBox1
			// 
			this.richTextBox1.AccessibleDescription = resources.GetString("richTextBox1.AccessibleDescription");
			this.richTextBox1.AccessibleName = resources.GetString("richTextBox1.AccessibleName");
			this.richTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("richTextBox1.Anchor")));
			this.richTextBox1.AutoSize = ((bool)(resources.GetObject("richTextBox1.AutoSize")));
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("richTextBox1.BackgroundImage")));
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.BulletIndent = ((int)(resources.GetObject("richTextBox1.BulletIndent")));
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			this.richTextBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("richTextBox1.Dock")));
			this.richTextBox1.Enabled = ((bool)(resources.GetObject("richTextBox1.Enabled")));
			this.richTextBox1.Font = ((System.Drawing.Font)(resources.GetObject("richTextBox1.Font")));
			this.richTextBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("richTextBox1.ImeMode")));
			this.richTextBox1.Location = ((System.Drawing.Point)(resources.GetObject("richTextBox1.Location")));
			this.richTextBox1.MaxLength = ((int)(resources.GetObject("richTextBox1.MaxLength")));
			this.richTextBox1.Multiline = ((bool)(resources.GetObject("richTextBox1.Multiline")));
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.richTextBox1.RightMargin = ((int)(resources.GetObject("richTextBox1.RightMargin")));
			this.richTextBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("richTextBox1.RightToLeft")));
			this.richTextBox1.ScrollBars = ((System.Windows.Forms.RichTextBoxScrollBars)(resources.GetObject("richTextBox1.ScrollBars")));
			this.richTextBox1.Size = ((System.Drawing.Size)(resources.GetObject("richTextBox1.Size")));
			this.richTextBox1.TabIndex = ((int)(resources.GetObject("richTextBox1.TabIndex")));
			this.richTextBox1.TabStop = false;
			this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
			this.richTextBox1.Visible = ((bool)(resources.GetObject("richTextBox1.Visible")));
			this.richTextBox1.WordWrap = ((bool)(resources.GetObject("richTextBox1.WordWrap")));
			this.richTextBox1.ZoomFactor = ((float)(resources.GetObject("richTextBox1.ZoomFactor")));
			// 
			// TreeList
			// 
			this.TreeList.AccessibleDescription = resources.GetString("TreeList.AccessibleDescription");
			this.TreeList.AccessibleName = resources.GetString("TreeList.AccessibleName");
			this.TreeList.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TreeList.Anchor")));
			this.TreeList.AutoSize = ((bool)(resources.GetObject("TreeList.AutoSize")));
			this.TreeList.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TreeList.Dock")));
			this.TreeList.Enabled = ((bool)(resources.GetObject("TreeList.Enabled")));
			this.TreeList.Font = ((System.Drawing.Font)(resources.GetObject("TreeList.Font")));
			this.TreeList.Image = ((System.Drawing.Image)(resources.GetObject("TreeList.Image")));
			this.TreeList.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.ImageAlign")));
			this.TreeList.ImageIndex = ((int)(resources.GetObject("TreeList.ImageIndex")));
			this.TreeList.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TreeList.ImeMode")));
			this.TreeList.Location = ((System.Drawing.Point)(resources.GetObject("TreeList.Location")));
			this.TreeList.Name = "TreeList";
			this.TreeList.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TreeList.RightToLeft")));
			this.TreeList.Size = ((System.Drawing.Size)(resources.GetObject("TreeList.Size")));
			this.TreeList.TabIndex = ((int)(resources.GetObject("TreeList.TabIndex")));
			this.TreeList.Text = resources.GetString("TreeList.Text");
			this.TreeList.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("TreeList.TextAlign")));
			this.TreeList.Visible = ((bool)(resources.GetObject("TreeList.Visible")));
			// 
			// groupBoxOptions
			// 
			this.groupBoxOptions.AccessibleDescription = resources.GetString("groupBoxOptions.AccessibleDescription");
			this.groupBoxOptions.AccessibleName = resources.GetString("groupBoxOptions.AccessibleName");
			this.groupBoxOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxOptions.Anchor")));
			this.groupBoxOptions.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxOptions.BackgroundImage")));
			this.groupBoxOptions.Controls.Add(this.checkBoxAlert);
			this.groupBoxOptions.Controls.Add(this.checkBoxControl);
			this.groupBoxOptions.Controls.Add(this.checkBoxRestart);
			this.groupBoxOptions.Controls.Add(this.checkBoxBlank);
			this.groupBoxOptions.Controls.Add(this.checkBoxLock);
			this.groupBoxOptions.Controls.Add(this.checkBoxDelete);
			this.groupBoxOptions.Controls.Add(this.checkBoxCopy);
			this.groupBoxOptions.Controls.Add(this.checkBoxOpen);
			this.groupBoxOptions.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxOptions.Dock")));
			this.groupBoxOptions.Enabled = ((bool)(resources.GetObject("groupBoxOptions.Enabled")));
			this.groupBoxOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxOptions.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxOptions.Font")));
			this.groupBoxOptions.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxOptions.ImeMode")));
			this.groupBoxOptions.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxOptions.Location")));
			this.groupBoxOptions.Name = "groupBoxOptions";
			this.groupBoxOptions.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxOptions.RightToLeft")));
			this.groupBoxOptions.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxOptions.Size")));
			this.groupBoxOptions.TabIndex = ((int)(resources.GetObject("groupBoxOptions.TabIndex")));
			this.groupBoxOptions.TabStop = false;
			this.groupBoxOptions.Text = resources.GetString("groupBoxOptions.Text");
			this.groupBoxOptions.Visible = ((bool)(resources.GetObject("groupBoxOptions.Visible")));
			// 
			// checkBoxAlert
			// 
			this.checkBoxAlert.AccessibleDescription = resources.GetString("checkBoxAlert.AccessibleDescription");
			this.checkBoxAlert.AccessibleName = resources.GetString("checkBoxAlert.AccessibleName");
			this.checkBoxAlert.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxAlert.Anchor")));
			this.checkBoxAlert.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxAlert.Appearance")));
			this.checkBoxAlert.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxAlert.BackgroundImage")));
			this.checkBoxAlert.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAlert.CheckAlign")));
			this.checkBoxAlert.Checked = true;
			this.checkBoxAlert.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAlert.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxAlert.Dock")));
			this.checkBoxAlert.Enabled = ((bool)(resources.GetObject("checkBoxAlert.Enabled")));
			this.checkBoxAlert.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxAlert.FlatStyle")));
			this.checkBoxAlert.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxAlert.Font")));
			this.checkBoxAlert.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxAlert.Image")));
			this.checkBoxAlert.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAlert.ImageAlign")));
			this.checkBoxAlert.ImageIndex = ((int)(resources.GetObject("checkBoxAlert.ImageIndex")));
			this.checkBoxAlert.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxAlert.ImeMode")));
			this.checkBoxAlert.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxAlert.Location")));
			this.checkBoxAlert.Name = "checkBoxAlert";
			this.checkBoxAlert.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxAlert.RightToLeft")));
			this.checkBoxAlert.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxAlert.Size")));
			this.checkBoxAlert.TabIndex = ((int)(resources.GetObject("checkBoxAlert.TabIndex")));
			this.checkBoxAlert.Text = resources.GetString("checkBoxAlert.Text");
			this.checkBoxAlert.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxAlert.TextAlign")));
			this.checkBoxAlert.Visible = ((bool)(resources.GetObject("checkBoxAlert.Visible")));
			// 
			// checkBoxControl
			// 
			this.checkBoxControl.AccessibleDescription = resources.GetString("checkBoxControl.AccessibleDescription");
			this.checkBoxControl.AccessibleName = resources.GetString("checkBoxControl.AccessibleName");
			this.checkBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxControl.Anchor")));
			this.checkBoxControl.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxControl.Appearance")));
			this.checkBoxControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxControl.BackgroundImage")));
			this.checkBoxControl.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxControl.CheckAlign")));
			this.checkBoxControl.Checked = true;
			this.checkBoxControl.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxControl.Dock")));
			this.checkBoxControl.Enabled = ((bool)(resources.GetObject("checkBoxControl.Enabled")));
			this.checkBoxControl.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxControl.FlatStyle")));
			this.checkBoxControl.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxControl.Font")));
			this.checkBoxControl.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxControl.Image")));
			this.checkBoxControl.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxControl.ImageAlign")));
			this.checkBoxControl.ImageIndex = ((int)(resources.GetObject("checkBoxControl.ImageIndex")));
			this.checkBoxControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxControl.ImeMode")));
			this.checkBoxControl.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxControl.Location")));
			this.checkBoxControl.Name = "checkBoxControl";
			this.checkBoxControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxControl.RightToLeft")));
			this.checkBoxControl.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxControl.Size")));
			this.checkBoxControl.TabIndex = ((int)(resources.GetObject("checkBoxControl.TabIndex")));
			this.checkBoxControl.Text = resources.GetString("checkBoxControl.Text");
			this.checkBoxControl.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxControl.TextAlign")));
			this.checkBoxControl.Visible = ((bool)(resources.GetObject("checkBoxControl.Visible")));
			this.checkBoxControl.CheckedChanged += new System.EventHandler(this.checkBoxControl_CheckedChanged);
			// 
			// checkBoxRestart
			// 
			this.checkBoxRestart.AccessibleDescription = resources.GetString("checkBoxRestart.AccessibleDescription");
			this.checkBoxRestart.AccessibleName = resources.GetString("checkBoxRestart.AccessibleName");
			this.checkBoxRestart.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxRestart.Anchor")));
			this.checkBoxRestart.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxRestart.Appearance")));
			this.checkBoxRestart.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxRestart.BackgroundImage")));
			this.checkBoxRestart.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxRestart.CheckAlign")));
			this.checkBoxRestart.Checked = true;
			this.checkBoxRestart.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRestart.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxRestart.Dock")));
			this.checkBoxRestart.Enabled = ((bool)(resources.GetObject("checkBoxRestart.Enabled")));
			this.checkBoxRestart.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxRestart.FlatStyle")));
			this.checkBoxRestart.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxRestart.Font")));
			this.checkBoxRestart.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxRestart.Image")));
			this.checkBoxRestart.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxRestart.ImageAlign")));
			this.checkBoxRestart.ImageIndex = ((int)(resources.GetObject("checkBoxRestart.ImageIndex")));
			this.checkBoxRestart.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxRestart.ImeMode")));
			this.checkBoxRestart.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxRestart.Location")));
			this.checkBoxRestart.Name = "checkBoxRestart";
			this.checkBoxRestart.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxRestart.RightToLeft")));
			this.checkBoxRestart.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxRestart.Size")));
			this.checkBoxRestart.TabIndex = ((int)(resources.GetObject("checkBoxRestart.TabIndex")));
			this.checkBoxRestart.Text = resources.GetString("checkBoxRestart.Text");
			this.checkBoxRestart.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxRestart.TextAlign")));
			this.checkBoxRestart.Visible = ((bool)(resources.GetObject("checkBoxRestart.Visible")));
			// 
			// checkBoxBlank
			// 
			this.checkBoxBlank.AccessibleDescription = resources.GetString("checkBoxBlank.AccessibleDescription");
			this.checkBoxBlank.AccessibleName = resources.GetString("checkBoxBlank.AccessibleName");
			this.checkBoxBlank.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxBlank.Anchor")));
			this.checkBoxBlank.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxBlank.Appearance")));
			this.checkBoxBlank.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxBlank.BackgroundImage")));
			this.checkBoxBlank.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxBlank.CheckAlign")));
			this.checkBoxBlank.Checked = true;
			this.checkBoxBlank.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxBlank.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxBlank.Dock")));
			this.checkBoxBlank.Enabled = ((bool)(resources.GetObject("checkBoxBlank.Enabled")));
			this.checkBoxBlank.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxBlank.FlatStyle")));
			this.checkBoxBlank.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxBlank.Font")));
			this.checkBoxBlank.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxBlank.Image")));
			this.checkBoxBlank.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxBlank.ImageAlign")));
			this.checkBoxBlank.ImageIndex = ((int)(resources.GetObject("checkBoxBlank.ImageIndex")));
			this.checkBoxBlank.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxBlank.ImeMode")));
			this.checkBoxBlank.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxBlank.Location")));
			this.checkBoxBlank.Name = "checkBoxBlank";
			this.checkBoxBlank.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxBlank.RightToLeft")));
			this.checkBoxBlank.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxBlank.Size")));
			this.checkBoxBlank.TabIndex = ((int)(resources.GetObject("checkBoxBlank.TabIndex")));
			this.checkBoxBlank.Text = resources.GetString("checkBoxBlank.Text");
			this.checkBoxBlank.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxBlank.TextAlign")));
			this.checkBoxBlank.Visible = ((bool)(resources.GetObject("checkBoxBlank.Visible")));
			// 
			// checkBoxLock
			// 
			this.checkBoxLock.AccessibleDescription = resources.GetString("checkBoxLock.AccessibleDescription");
			this.checkBoxLock.AccessibleName = resources.GetString("checkBoxLock.AccessibleName");
			this.checkBoxLock.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxLock.Anchor")));
			this.checkBoxLock.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxLock.Appearance")));
			this.checkBoxLock.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxLock.BackgroundImage")));
			this.checkBoxLock.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLock.CheckAlign")));
			this.checkBoxLock.Checked = true;
			this.checkBoxLock.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxLock.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxLock.Dock")));
			this.checkBoxLock.Enabled = ((bool)(resources.GetObject("checkBoxLock.Enabled")));
			this.checkBoxLock.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxLock.FlatStyle")));
			this.checkBoxLock.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxLock.Font")));
			this.checkBoxLock.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxLock.Image")));
			this.checkBoxLock.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLock.ImageAlign")));
			this.checkBoxLock.ImageIndex = ((int)(resources.GetObject("checkBoxLock.ImageIndex")));
			this.checkBoxLock.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxLock.ImeMode")));
			this.checkBoxLock.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxLock.Location")));
			this.checkBoxLock.Name = "checkBoxLock";
			this.checkBoxLock.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxLock.RightToLeft")));
			this.checkBoxLock.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxLock.Size")));
			this.checkBoxLock.TabIndex = ((int)(resources.GetObject("checkBoxLock.TabIndex")));
			this.checkBoxLock.Text = resources.GetString("checkBoxLock.Text");
			this.checkBoxLock.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxLock.TextAlign")));
			this.checkBoxLock.Visible = ((bool)(resources.GetObject("checkBoxLock.Visible")));
			// 
			// checkBoxDelete
			// 
			this.checkBoxDelete.AccessibleDescription = resources.GetString("checkBoxDelete.AccessibleDescription");
			this.checkBoxDelete.AccessibleName = resources.GetString("checkBoxDelete.AccessibleName");
			this.checkBoxDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxDelete.Anchor")));
			this.checkBoxDelete.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxDelete.Appearance")));
			this.checkBoxDelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxDelete.BackgroundImage")));
			this.checkBoxDelete.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxDelete.CheckAlign")));
			this.checkBoxDelete.Checked = true;
			this.checkBoxDelete.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxDelete.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxDelete.Dock")));
			this.checkBoxDelete.Enabled = ((bool)(resources.GetObject("checkBoxDelete.Enabled")));
			this.checkBoxDelete.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxDelete.FlatStyle")));
			this.checkBoxDelete.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxDelete.Font")));
			this.checkBoxDelete.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxDelete.Image")));
			this.checkBoxDelete.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxDelete.ImageAlign")));
			this.checkBoxDelete.ImageIndex = ((int)(resources.GetObject("checkBoxDelete.ImageIndex")));
			this.checkBoxDelete.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxDelete.ImeMode")));
			this.checkBoxDelete.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxDelete.Location")));
			this.checkBoxDelete.Name = "checkBoxDelete";
			this.checkBoxDelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxDelete.RightToLeft")));
			this.checkBoxDelete.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxDelete.Size")));
			this.checkBoxDelete.TabIndex = ((int)(resources.GetObject("checkBoxDelete.TabIndex")));
			this.checkBoxDelete.Text = resources.GetString("checkBoxDelete.Text");
			this.checkBoxDelete.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxDelete.TextAlign")));
			this.checkBoxDelete.Visible = ((bool)(resources.GetObject("checkBoxDelete.Visible")));
			// 
			// checkBoxCopy
			// 
			this.checkBoxCopy.AccessibleDescription = resources.GetString("checkBoxCopy.AccessibleDescription");
			this.checkBoxCopy.AccessibleName = resources.GetString("checkBoxCopy.AccessibleName");
			this.checkBoxCopy.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxCopy.Anchor")));
			this.checkBoxCopy.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxCopy.Appearance")));
			this.checkBoxCopy.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxCopy.BackgroundImage")));
			this.checkBoxCopy.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCopy.CheckAlign")));
			this.checkBoxCopy.Checked = true;
			this.checkBoxCopy.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCopy.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxCopy.Dock")));
			this.checkBoxCopy.Enabled = ((bool)(resources.GetObject("checkBoxCopy.Enabled")));
			this.checkBoxCopy.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxCopy.FlatStyle")));
			this.checkBoxCopy.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxCopy.Font")));
			this.checkBoxCopy.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxCopy.Image")));
			this.checkBoxCopy.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCopy.ImageAlign")));
			this.checkBoxCopy.ImageIndex = ((int)(resources.GetObject("checkBoxCopy.ImageIndex")));
			this.checkBoxCopy.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxCopy.ImeMode")));
			this.checkBoxCopy.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxCopy.Location")));
			this.checkBoxCopy.Name = "checkBoxCopy";
			this.checkBoxCopy.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxCopy.RightToLeft")));
			this.checkBoxCopy.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxCopy.Size")));
			this.checkBoxCopy.TabIndex = ((int)(resources.GetObject("checkBoxCopy.TabIndex")));
			this.checkBoxCopy.Text = resources.GetString("checkBoxCopy.Text");
			this.checkBoxCopy.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxCopy.TextAlign")));
			this.checkBoxCopy.Visible = ((bool)(resources.GetObject("checkBoxCopy.Visible")));
			// 
			// checkBoxOpen
			// 
			this.checkBoxOpen.AccessibleDescription = resources.GetString("checkBoxOpen.AccessibleDescription");
			this.checkBoxOpen.AccessibleName = resources.GetString("checkBoxOpen.AccessibleName");
			this.checkBoxOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxOpen.Anchor")));
			this.checkBoxOpen.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxOpen.Appearance")));
			this.checkBoxOpen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxOpen.BackgroundImage")));
			this.checkBoxOpen.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOpen.CheckAlign")));
			this.checkBoxOpen.Checked = true;
			this.checkBoxOpen.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxOpen.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxOpen.Dock")));
			this.checkBoxOpen.Enabled = ((bool)(resources.GetObject("checkBoxOpen.Enabled")));
			this.checkBoxOpen.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxOpen.FlatStyle")));
			this.checkBoxOpen.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxOpen.Font")));
			this.checkBoxOpen.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxOpen.Image")));
			this.checkBoxOpen.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOpen.ImageAlign")));
			this.checkBoxOpen.ImageIndex = ((int)(resources.GetObject("checkBoxOpen.ImageIndex")));
			this.checkBoxOpen.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxOpen.ImeMode")));
			this.checkBoxOpen.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxOpen.Location")));
			this.checkBoxOpen.Name = "checkBoxOpen";
			this.checkBoxOpen.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxOpen.RightToLeft")));
			this.checkBoxOpen.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxOpen.Size")));
			this.checkBoxOpen.TabIndex = ((int)(resources.GetObject("checkBoxOpen.TabIndex")));
			this.checkBoxOpen.Text = resources.GetString("checkBoxOpen.Text");
			this.checkBoxOpen.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxOpen.TextAlign")));
			this.checkBoxOpen.Visible = ((bool)(resources.GetObject("checkBoxOpen.Visible")));
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
			this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
			this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
			this.groupBox1.Controls.Add(this.radioButtonIntegratedSecurity);
			this.groupBox1.Controls.Add(this.radioButtonLocalTemplate);
			this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
			this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
			this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
			this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
			this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
			this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = resources.GetString("groupBox1.Text");
			this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
			// 
			// radioButtonIntegratedSecurity
			// 
			this.radioButtonIntegratedSecurity.AccessibleDescription = resources.GetString("radioButtonIntegratedSecurity.AccessibleDescription");
			this.radioButtonIntegratedSecurity.AccessibleName = resources.GetString("radioButtonIntegratedSecurity.AccessibleName");
			this.radioButtonIntegratedSecurity.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonIntegratedSecurity.Anchor")));
			this.radioButtonIntegratedSecurity.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonIntegratedSecurity.Appearance")));
			this.radioButtonIntegratedSecurity.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonIntegratedSecurity.BackgroundImage")));
			this.radioButtonIntegratedSecurity.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonIntegratedSecurity.CheckAlign")));
			this.radioButtonIntegratedSecurity.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonIntegratedSecurity.Dock")));
			this.radioButtonIntegratedSecurity.Enabled = ((bool)(resources.GetObject("radioButtonIntegratedSecurity.Enabled")));
			this.radioButtonIntegratedSecurity.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonIntegratedSecurity.FlatStyle")));
			this.radioButtonIntegratedSecurity.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonIntegratedSecurity.Font")));
			this.radioButtonIntegratedSecurity.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonIntegratedSecurity.Image")));
			this.radioButtonIntegratedSecurity.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonIntegratedSecurity.ImageAlign")));
			this.radioButtonIntegratedSecurity.ImageIndex = ((int)(resources.GetObject("radioButtonIntegratedSecurity.ImageIndex")));
			this.radioButtonIntegratedSecurity.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonIntegratedSecurity.ImeMode")));
			this.radioButtonIntegratedSecurity.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonIntegratedSecurity.Location")));
			this.radioButtonIntegratedSecurity.Name = "radioButtonIntegratedSecurity";
			this.radioButtonIntegratedSecurity.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonIntegratedSecurity.RightToLeft")));
			this.radioButtonIntegratedSecurity.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonIntegratedSecurity.Size")));
			this.radioButtonIntegratedSecurity.TabIndex = ((int)(resources.GetObject("radioButtonIntegratedSecurity.TabIndex")));
			this.radioButtonIntegratedSecurity.Text = resources.GetString("radioButtonIntegratedSecurity.Text");
			this.radioButtonIntegratedSecurity.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonIntegratedSecurity.TextAlign")));
			this.radioButtonIntegratedSecurity.Visible = ((bool)(resources.GetObject("radioButtonIntegratedSecurity.Visible")));
			// 
			// radioButtonLocalTemplate
			// 
			this.radioButtonLocalTemplate.AccessibleDescription = resources.GetString("radioButtonLocalTemplate.AccessibleDescription");
			this.radioButtonLocalTemplate.AccessibleName = resources.GetString("radioButtonLocalTemplate.AccessibleName");
			this.radioButtonLocalTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("radioButtonLocalTemplate.Anchor")));
			this.radioButtonLocalTemplate.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("radioButtonLocalTemplate.Appearance")));
			this.radioButtonLocalTemplate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("radioButtonLocalTemplate.BackgroundImage")));
			this.radioButtonLocalTemplate.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonLocalTemplate.CheckAlign")));
			this.radioButtonLocalTemplate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("radioButtonLocalTemplate.Dock")));
			this.radioButtonLocalTemplate.Enabled = ((bool)(resources.GetObject("radioButtonLocalTemplate.Enabled")));
			this.radioButtonLocalTemplate.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("radioButtonLocalTemplate.FlatStyle")));
			this.radioButtonLocalTemplate.Font = ((System.Drawing.Font)(resources.GetObject("radioButtonLocalTemplate.Font")));
			this.radioButtonLocalTemplate.Image = ((System.Drawing.Image)(resources.GetObject("radioButtonLocalTemplate.Image")));
			this.radioButtonLocalTemplate.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonLocalTemplate.ImageAlign")));
			this.radioButtonLocalTemplate.ImageIndex = ((int)(resources.GetObject("radioButtonLocalTemplate.ImageIndex")));
			this.radioButtonLocalTemplate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("radioButtonLocalTemplate.ImeMode")));
			this.radioButtonLocalTemplate.Location = ((System.Drawing.Point)(resources.GetObject("radioButtonLocalTemplate.Location")));
			this.radioButtonLocalTemplate.Name = "radioButtonLocalTemplate";
			this.radioButtonLocalTemplate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("radioButtonLocalTemplate.RightToLeft")));
			this.radioButtonLocalTemplate.Size = ((System.Drawing.Size)(resources.GetObject("radioButtonLocalTemplate.Size")));
			this.radioButtonLocalTemplate.TabIndex = ((int)(resources.GetObject("radioButtonLocalTemplate.TabIndex")));
			this.radioButtonLocalTemplate.Text = resources.GetString("radioButtonLocalTemplate.Text");
			this.radioButtonLocalTemplate.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("radioButtonLocalTemplate.TextAlign")));
			this.radioButtonLocalTemplate.Visible = ((bool)(resources.GetObject("radioButtonLocalTemplate.Visible")));
			// 
			// checkBoxPermission
			// 
			this.checkBoxPermission.AccessibleDescription = resources.GetString("checkBoxPermission.AccessibleDescription");
			this.checkBoxPermission.AccessibleName = resources.GetString("checkBoxPermission.AccessibleName");
			this.checkBoxPermission.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("checkBoxPermission.Anchor")));
			this.checkBoxPermission.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("checkBoxPermission.Appearance")));
			this.checkBoxPermission.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("checkBoxPermission.BackgroundImage")));
			this.checkBoxPermission.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxPermission.CheckAlign")));
			this.checkBoxPermission.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("checkBoxPermission.Dock")));
			this.checkBoxPermission.Enabled = ((bool)(resources.GetObject("checkBoxPermission.Enabled")));
			this.checkBoxPermission.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("checkBoxPermission.FlatStyle")));
			this.checkBoxPermission.Font = ((System.Drawing.Font)(resources.GetObject("checkBoxPermission.Font")));
			this.checkBoxPermission.Image = ((System.Drawing.Image)(resources.GetObject("checkBoxPermission.Image")));
			this.checkBoxPermission.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxPermission.ImageAlign")));
			this.checkBoxPermission.ImageIndex = ((int)(resources.GetObject("checkBoxPermission.ImageIndex")));
			this.checkBoxPermission.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("checkBoxPermission.ImeMode")));
			this.checkBoxPermission.Location = ((System.Drawing.Point)(resources.GetObject("checkBoxPermission.Location")));
			this.checkBoxPermission.Name = "checkBoxPermission";
			this.checkBoxPermission.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("checkBoxPermission.RightToLeft")));
			this.checkBoxPermission.Size = ((System.Drawing.Size)(resources.GetObject("checkBoxPermission.Size")));
			this.checkBoxPermission.TabIndex = ((int)(resources.GetObject("checkBoxPermission.TabIndex")));
			this.checkBoxPermission.Text = resources.GetString("checkBoxPermission.Text");
			this.checkBoxPermission.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("checkBoxPermission.TextAlign")));
			this.checkBoxPermission.Visible = ((bool)(resources.GetObject("checkBoxPermission.Visible")));
			// 
			// groupBoxRCSettings
			// 
			this.groupBoxRCSettings.AccessibleDescription = resources.GetString("groupBoxRCSettings.AccessibleDescription");
			this.groupBoxRCSettings.AccessibleName = resources.GetString("groupBoxRCSettings.AccessibleName");
			this.groupBoxRCSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBoxRCSettings.Anchor")));
			this.groupBoxRCSettings.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBoxRCSettings.BackgroundImage")));
			this.groupBoxRCSettings.Controls.Add(this.checkBoxPermission);
			this.groupBoxRCSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBoxRCSettings.Dock")));
			this.groupBoxRCSettings.Enabled = ((bool)(resources.GetObject("groupBoxRCSettings.Enabled")));
			this.groupBoxRCSettings.Font = ((System.Drawing.Font)(resources.GetObject("groupBoxRCSettings.Font")));
			this.groupBoxRCSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBoxRCSettings.ImeMode")));
			this.groupBoxRCSettings.Location = ((System.Drawing.Point)(resources.GetObject("groupBoxRCSettings.Location")));
			this.groupBoxRCSettings.Name = "groupBoxRCSettings";
			this.groupBoxRCSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBoxRCSettings.RightToLeft")));
			this.groupBoxRCSettings.Size = ((System.Drawing.Size)(resources.GetObject("groupBoxRCSettings.Size")));
			this.groupBoxRCSettings.TabIndex = ((int)(resources.GetObject("groupBoxRCSettings.TabIndex")));
			this.groupBoxRCSettings.TabStop = false;
			this.groupBoxRCSettings.Text = resources.GetString("groupBoxRCSettings.Text");
			this.groupBoxRCSettings.Visible = ((bool)(resources.GetObject("groupBoxRCSettings.Visible")));
			// 
			// labelRCSettings
			// 
			this.labelRCSettings.AccessibleDescription = resources.GetString("labelRCSettings.AccessibleDescription");
			this.labelRCSettings.AccessibleName = resources.GetString("labelRCSettings.AccessibleName");
			this.labelRCSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelRCSettings.Anchor")));
			this.labelRCSettings.AutoSize = ((bool)(resources.GetObject("labelRCSettings.AutoSize")));
			this.labelRCSettings.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelRCSettings.Dock")));
			this.labelRCSettings.Enabled = ((bool)(resources.GetObject("labelRCSettings.Enabled")));
			this.labelRCSettings.Font = ((System.Drawing.Font)(resources.GetObject("labelRCSettings.Font")));
			this.labelRCSettings.Image = ((System.Drawing.Image)(resources.GetObject("labelRCSettings.Image")));
			this.labelRCSettings.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelRCSettings.ImageAlign")));
			this.labelRCSettings.ImageIndex = ((int)(resources.GetObject("labelRCSettings.ImageIndex")));
			this.labelRCSettings.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelRCSettings.ImeMode")));
			this.labelRCSettings.Location = ((System.Drawing.Point)(resources.GetObject("labelRCSettings.Location")));
			this.labelRCSettings.Name = "labelRCSettings";
			this.labelRCSettings.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelRCSettings.RightToLeft")));
			this.labelRCSettings.Size = ((System.Drawing.Size)(resources.GetObject("labelRCSettings.Size")));
			this.labelRCSettings.TabIndex = ((int)(resources.GetObject("labelRCSettings.TabIndex")));
			this.labelRCSettings.Text = resources.GetString("labelRCSettings.Text");
			this.labelRCSettings.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelRCSettings.TextAlign")));
			this.labelRCSettings.Visible = ((bool)(resources.GetObject("labelRCSettings.Visible")));
			// 
			// labelFeatures
			// 
			this.labelFeatures.AccessibleDescription = resources.GetString("labelFeatures.AccessibleDescription");
			this.labelFeatures.AccessibleName = resources.GetString("labelFeatures.AccessibleName");
			this.labelFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelFeatures.Anchor")));
			this.labelFeatures.AutoSize = ((bool)(resources.GetObject("labelFeatures.AutoSize")));
			this.labelFeatures.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelFeatures.Dock")));
			this.labelFeatures.Enabled = ((bool)(resources.GetObject("labelFeatures.Enabled")));
			this.labelFeatures.Font = ((System.Drawing.Font)(resources.GetObject("labelFeatures.Font")));
			this.labelFeatures.Image = ((System.Drawing.Image)(resources.GetObject("labelFeatures.Image")));
			this.labelFeatures.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFeatures.ImageAlign")));
			this.labelFeatures.ImageIndex = ((int)(resources.GetObject("labelFeatures.ImageIndex")));
			this.labelFeatures.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelFeatures.ImeMode")));
			this.labelFeatures.Location = ((System.Drawing.Point)(resources.GetObject("labelFeatures.Location")));
			this.labelFeatures.Name = "labelFeatures";
			this.labelFeatures.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelFeatures.RightToLeft")));
			this.labelFeatures.Size = ((System.Drawing.Size)(resources.GetObject("labelFeatures.Size")));
			this.labelFeatures.TabIndex = ((int)(resources.GetObject("labelFeatures.TabIndex")));
			this.labelFeatures.Text = resources.GetString("labelFeatures.Text");
			this.labelFeatures.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelFeatures.TextAlign")));
			this.labelFeatures.Visible = ((bool)(resources.GetObject("labelFeatures.Visible")));
			// 
			// MacRemoteControl
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.labelFeatures);
			this.Controls.Add(this.labelRCSettings);
			this.Controls.Add(this.groupBoxRCSettings);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBoxOptions);
			this.Controls.Add(this.TreeList);
			this.Controls.Add(this.richTextBox1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "MacRemoteControl";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.groupBoxOptions.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBoxRCSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The alert option is usable only while control is allowed. Its checked state is kept
		/// rather than cleared, so OnOk still saves it.
		/// </summary>
		private void checkBoxControl_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxAlert.Enabled = checkBoxControl.Checked;
		}
	}
}
