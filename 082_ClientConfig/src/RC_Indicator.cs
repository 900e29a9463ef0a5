/*
 * Moves the remote control indicator, tray, driver and lock settings between this panel's controls
 * and the IndicatorDataObject held by the ClientCfgPanelManager. OnLoad copies the data object
 * into the checkboxes and radio buttons, then works out which dependent controls are enabled. OnOk
 * copies the control states back. Click and CheckedChanged handlers keep the session/always
 * choices and the balloon option enabled only while their parent checkbox is checked. They also
 * keep the blank-driver option usable only while the mirror-driver option is checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using PanelManager;
using CyviVia.ManagementSuite.WinConsole.Help;
namespace ClientConfig
{
	/// <summary>
	/// Settings panel for the remote control indicator.
	/// </summary>
	public class RC_Indicator : ClientConfigPanelObject
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.RadioButton radioButtonFloatingSession;
		private System.Windows.Forms.RadioButton radioButtonFloatingAlways;
		private System.Windows.Forms.RadioButton radioButtonSystemSession;
		private System.Windows.Forms.RadioButton radioButtonSystemAlways;
		private System.Windows.Forms.CheckBox checkBoxFloatingDesktop;
		private System.Windows.Forms.CheckBox checkBoxSystemTray;
		private System.Windows.Forms.Label TreeList;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.CheckBox checkBoxInstallMirrorDriver;
		private System.Windows.Forms.CheckBox checkBoxInstallBlankDriver;
		private System.Windows.Forms.CheckBox checkBoxLockMachine;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox checkBoxSysTrayBalloonNotify;
		private System.ComponentModel.IContainer components;

		public RC_Indicator()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.tagName			= "RC_Indicator";
			this.component			= ComponentType.remoteControl;
			// The panel is used only when neither license check returns true.
			this.UsePanel			= !IsLicenseInventoryOnly() && !IsLicensePatchOnly();

		}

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
			try
			{
				// A null PanelManager, or one that is not a ClientCfgPanelManager, makes this line
				// throw; the catch turns that into a false return with nothing written.
				IndicatorDataObject indicatorDO = ((ClientCfgPanelManager)PanelManager).indicatorDataObject;
				indicatorDO.Pm					= (ClientCfgPanelManager)PanelManager;
				indicatorDO.Component			= this.component;
				
				// The radio states are stored even when their parent checkbox is unchecked,
				// because a disabled radio button keeps its Checked value.
				indicatorDO.FloatingDesktop		= checkBoxFloatingDesktop.Checked;
				indicatorDO.FloatingSession		= radioButtonFloatingSession.Checked;
				indicatorDO.FloatingAlways		= radioButtonFloatingAlways.Checked;
				
				indicatorDO.SystemTray			= checkBoxSystemTray.Checked;
				indicatorDO.SystemSession		= radioButtonSystemSession.Checked;
				indicatorDO.SystemAlways		= radioButtonSystemAlways.Checked;
				indicatorDO.SysTrayBalloonNotify= checkBoxSysTrayBalloonNotify.Checked;

				indicatorDO.InstallMirrorDriver = checkBoxInstallMirrorDriver.Checked;
				// The blank driver is stored as true only together with the mirror driver; for
				// example, mirror unchecked and blank checked is saved as false.
				indicatorDO.InstallBlankDriver	= (checkBoxInstallMirrorDriver.Checked) ? checkBoxInstallBlankDriver.Checked : false; 

				indicatorDO.LockMachine			= checkBoxLockMachine.Checked;

				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		public override bool OnLoad()
		{
			bool retValue		= false;

			// Without a manager no control is touched and the load reports failure.
			if( PanelManager != null)
			{
				try
				{
					IndicatorDataObject indicatorDO				= ((ClientCfgPanelManager)PanelManager).indicatorDataObject;

					checkBoxFloatingDesktop.Checked				= indicatorDO.FloatingDesktop;
					radioButtonFloatingSession.Checked			= indicatorDO.FloatingSession;
					radioButtonFloatingAlways.Checked			= indicatorDO.FloatingAlways;
					
					checkBoxSystemTray.Checked					= indicatorDO.SystemTray;
					radioButtonSystemSession.Checked			= indicatorDO.SystemSession;
					radioButtonSystemAlways.Checked				= indicatorDO.SystemAlways;
					checkBoxSysTrayBalloonNotify.Checked		= indicatorDO.SysTrayBalloonNotify;

					// These calls are needed because setting Checked in code does not raise the
					// Click events that normally update the enabled states.
					this.EnabledFloatingDesktop();
					this.EnabledSystemTray();
					
					checkBoxInstallMirrorDriver.Checked			= indicatorDO.InstallMirrorDriver;
					// If mirror is false and the stored blank value is true, the checkbox loads as
					// false.
					checkBoxInstallBlankDriver.Checked			= (checkBoxInstallMirrorDriver.Checked) ? indicatorDO.InstallBlankDriver : false;
					checkBoxInstallBlankDriver.Enabled			= checkBoxInstallMirrorDriver.Checked;
					checkBoxLockMachine.Checked					= indicatorDO.LockMachine;

					retValue									= true;
				}
				catch(Exception)
				{
					retValue									= false;
				}
			}
			else
			{
				retValue										= false;
			}
			return retValue;
		}

		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get
			{
				return HelpIDs.RemoteControlIndicator;
			}
		}

		public override string TreeNodeName
		{
			get {
				// Looks up "TreeList.Text", the same resource key that supplies the TreeList
				// label's text, creating a new ResourceManager on every read.
				System.Resources.ResourceManager myRM = new System.Resources.ResourceManager(typeof(RC_Indicator));
				return myRM.GetString("TreeList.Text");
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RC_Indicator));
			this.panel2 = new System.Windows.Forms.Panel();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.checkBoxSysTrayBalloonNotify = new System.Windows.Forms.CheckBox();
			this.checkBoxSystemTray = new System.Windows.Forms.CheckBox();
			this.radioButtonSystemAlways = new System.Windows.Forms.RadioButton();
			this.radioButtonSystemSession = new System.Windows.Forms.RadioButton();
			this.panel5 = new System.Windows.Forms.Panel();
			this.checkBoxFloatingDesktop = new System.Windows.Forms.CheckBox();
			this.radioButtonFloatingAlways = new System.Windows.Forms.RadioButton();
			this.radioButtonFloatingSession = new System.Windows.Forms.RadioButton();
			this.TreeList = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.checkBoxInstallMirrorDriver = new System.Windows.Forms.CheckBox();
			this.checkBoxInstallBlankDriver = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxLockMachine = new System.Windows.Forms.CheckBox();
			this.panel2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel4.SuspendLayout();
			this.panel5.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.richTextBox1);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			this.helpProvider1.SetShowHelp(this.panel2, ((bool)(resources.GetObject("panel2.ShowHelp"))));
			// 
			// richTextBox1
			// 
			this.richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.Cursor = System.Windows.Forms.Cursors.Default;
			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			this.helpProvider1.SetShowHelp(this.richTextBox1, ((bool)(resources.GetObject("richTextBox1.ShowHelp"))));
			this.richTextBox1.TabStop = false;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.panel4);
			this.groupBox1.Controls.Add(this.panel5);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.helpProvider1.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
			this.groupBox1.TabStop = false;
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.checkBoxSysTrayBalloonNotify);
			this.panel4.Controls.Add(this.checkBoxSystemTray);
			this.panel4.Controls.Add(this.radioButtonSystemAlways);
			this.panel4.Controls.Add(this.radioButtonSystemSession);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Name = "panel4";
			this.helpProvider1.SetShowHelp(this.panel4, ((bool)(resources.GetObject("panel4.ShowHelp"))));
			// 
			// checkBoxSysTrayBalloonNotify
			// 
			resources.ApplyResources(this.checkBoxSysTrayBalloonNotify, "checkBoxSysTrayBalloonNotify");
			this.checkBoxSysTrayBalloonNotify.Name = "checkBoxSysTrayBalloonNotify";
			this.checkBoxSysTrayBalloonNotify.UseVisualStyleBackColor = true;
			// 
			// checkBoxSystemTray
			// 
			this.checkBoxSystemTray.Checked = true;
			this.checkBoxSystemTray.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxSystemTray, "checkBoxSystemTray");
			this.checkBoxSystemTray.Name = "checkBoxSystemTray";
			this.helpProvider1.SetShowHelp(this.checkBoxSystemTray, ((bool)(resources.GetObject("checkBoxSystemTray.ShowHelp"))));
			this.checkBoxSystemTray.Click += new System.EventHandler(this.checkBoxSystemTray_Click);
			// 
			// radioButtonSystemAlways
			// 
			this.radioButtonSystemAlways.Checked = true;
			resources.ApplyResources(this.radioButtonSystemAlways, "radioButtonSystemAlways");
			this.radioButtonSystemAlways.Name = "radioButtonSystemAlways";
			this.helpProvider1.SetShowHelp(this.radioButtonSystemAlways, ((bool)(resources.GetObject("radioButtonSystemAlways.ShowHelp"))));
			this.radioButtonSystemAlways.TabStop = true;
			// 
			// radioButtonSystemSession
			// 
			resources.ApplyResources(this.radioButtonSystemSession, "radioButtonSystemSession");
			this.radioButtonSystemSession.Name = "radioButtonSystemSession";
			this.helpProvider1.SetShowHelp(this.radioButtonSystemSession, ((bool)(resources.GetObject("radioButtonSystemSession.ShowHelp"))));
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.checkBoxFloatingDesktop);
			this.panel5.Controls.Add(this.radioButtonFloatingAlways);
			this.panel5.Controls.Add(this.radioButtonFloatingSession);
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Name = "panel5";
			this.helpProvider1.SetShowHelp(this.panel5, ((bool)(resources.GetObject("panel5.ShowHelp"))));
			// 
			// checkBoxFloatingDesktop
			// 
			this.checkBoxFloatingDesktop.Checked = true;
			this.checkBoxFloatingDesktop.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxFloatingDesktop, "checkBoxFloatingDesktop");
			this.checkBoxFloatingDesktop.Name = "checkBoxFloatingDesktop";
			this.helpProvider1.SetShowHelp(this.checkBoxFloatingDesktop, ((bool)(resources.GetObject("checkBoxFloatingDesktop.ShowHelp"))));
			this.checkBoxFloatingDesktop.Click += new System.EventHandler(this.checkBoxFloatingDesktop_Click);
			// 
			// radioButtonFloatingAlways
			// 
			resources.ApplyResources(this.radioButtonFloatingAlways, "radioButtonFloatingAlways");
			this.radioButtonFloatingAlways.Name = "radioButtonFloatingAlways";
			this.helpProvider1.SetShowHelp(this.radioButtonFloatingAlways, ((bool)(resources.GetObject("radioButtonFloatingAlways.ShowHelp"))));
			// 
			// radioButtonFloatingSession
			// 
			this.radioButtonFloatingSession.Checked = true;
			resources.ApplyResources(this.radioButtonFloatingSession, "radioButtonFloatingSession");
			this.radioButtonFloatingSession.Name = "radioButtonFloatingSession";
			this.helpProvider1.SetShowHelp(this.radioButtonFloatingSession, ((bool)(resources.GetObject("radioButtonFloatingSession.ShowHelp"))));
			this.radioButtonFloatingSession.TabStop = true;
			// 
			// TreeList
			// 
			resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			this.helpProvider1.SetShowHelp(this.TreeList, ((bool)(resources.GetObject("TreeList.ShowHelp"))));
			// 
			// checkBoxInstallMirrorDriver
			// 
			resources.ApplyResources(this.checkBoxInstallMirrorDriver, "checkBoxInstallMirrorDriver");
			this.checkBoxInstallMirrorDriver.Name = "checkBoxInstallMirrorDriver";
			this.helpProvider1.SetShowHelp(this.checkBoxInstallMirrorDriver, ((bool)(resources.GetObject("checkBoxInstallMirrorDriver.ShowHelp"))));
			this.checkBoxInstallMirrorDriver.CheckedChanged += new System.EventHandler(this.checkBoxInstallMirrorDriver_CheckedChanged);
			// 
			// checkBoxInstallBlankDriver
			// 
			resources.ApplyResources(this.checkBoxInstallBlankDriver, "checkBoxInstallBlankDriver");
			this.checkBoxInstallBlankDriver.Name = "checkBoxInstallBlankDriver";
			this.helpProvider1.SetShowHelp(this.checkBoxInstallBlankDriver, ((bool)(resources.GetObject("checkBoxInstallBlankDriver.ShowHelp"))));
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.checkBoxLockMachine);
			this.groupBox2.Controls.Add(this.checkBoxInstallMirrorDriver);
			this.groupBox2.Controls.Add(this.checkBoxInstallBlankDriver);
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.helpProvider1.SetShowHelp(this.groupBox2, ((bool)(resources.GetObject("groupBox2.ShowHelp"))));
			this.groupBox2.TabStop = false;
			// 
			// checkBoxLockMachine
			// 
			resources.ApplyResources(this.checkBoxLockMachine, "checkBoxLockMachine");
			this.checkBoxLockMachine.Name = "checkBoxLockMachine";
			this.helpProvider1.SetShowHelp(this.checkBoxLockMachine, ((bool)(resources.GetObject("checkBoxLockMachine.ShowHelp"))));
			// 
			// RC_Indicator
			// 
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.TreeList);
			this.Name = "RC_Indicator";
			this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			resources.ApplyResources(this, "$this");
			this.panel2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void checkBoxFloatingDesktop_Click(object sender, System.EventArgs e)
		{
			this.EnabledFloatingDesktop();
		}

		private void checkBoxSystemTray_Click(object sender, System.EventArgs e)
		{
			this.EnabledSystemTray();
		}

		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			this.Help();
		}

		private void EnabledFloatingDesktop()
		{
			// Both radio buttons follow the checkbox, so an unchecked floating option leaves its
			// session/always choice visible but locked.
			radioButtonFloatingSession.Enabled	= checkBoxFloatingDesktop.Checked;
			radioButtonFloatingAlways.Enabled	= checkBoxFloatingDesktop.Checked;
		}

		private void EnabledSystemTray()
		{
			radioButtonSystemSession.Enabled			= checkBoxSystemTray.Checked;
			radioButtonSystemAlways.Enabled				= checkBoxSystemTray.Checked;
			checkBoxSysTrayBalloonNotify.Enabled		= checkBoxSystemTray.Checked;
		}

		private void checkBoxInstallMirrorDriver_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking the mirror driver also clears the blank driver, so a disabled blank
			// option can never stay checked.
			checkBoxInstallBlankDriver.Enabled	= checkBoxInstallMirrorDriver.Checked;
			if(!checkBoxInstallMirrorDriver.Checked)
			{
				checkBoxInstallBlankDriver.Checked = false;
			}
		}

		/// <summary>
		/// Setting this in code does not raise Click, so the session/always radios keep their old
		/// enabled state until EnabledFloatingDesktop runs.
		/// </summary>
		public bool FloatingDesktop
		{
			set
			{
				checkBoxFloatingDesktop.Checked		= value;
			}
			get
			{
				return checkBoxFloatingDesktop.Checked;
			}
		}
		/// <summary>
		/// Assigning true here unchecks the other radio in the same panel; assigning false can
		/// leave neither option selected.
		/// </summary>
		public bool FloatingSession
		{
			set
			{
				radioButtonFloatingSession.Checked	= value;
			}
			get
			{
				return radioButtonFloatingSession.Checked;
			}
		}
		public bool FloatingAlways
		{
			set
			{
				radioButtonFloatingAlways.Checked	= value;
			}
			get
			{
				return radioButtonFloatingAlways.Checked;
			}
		}
		/// <summary>
		/// As with FloatingDesktop, this setter does not refresh the enabled state of the radios or
		/// the balloon option.
		/// </summary>
		public bool SystemTray
		{
			set
			{
				checkBoxSystemTray.Checked				= value;
			}
			get
			{
				return checkBoxSystemTray.Checked;
			}
		}
		public bool SystemSession
		{
			set
			{
				radioButtonSystemSession.Checked		= value;
			}
			get
			{
				return radioButtonSystemSession.Checked;
			}
		}
		public bool SystemAlways
		{
			set
			{
				radioButtonSystemAlways.Checked			= value;
			}
			get
			{
				return radioButtonSystemAlways.Checked;
			}
		}
		/// <summary>
		/// Setting this to true while the mirror driver is unchecked leaves a checked but disabled
		/// box, and OnOk then saves it as false.
		/// </summary>
		public bool InstallBlankDriver
		{
			set
			{
				checkBoxInstallBlankDriver.Checked		= value;
			}
			get
			{
				return checkBoxInstallBlankDriver.Checked;
			}
		}

		/// <summary>
		/// Unlike the other setters, a change here raises CheckedChanged, so the blank option's
		/// enabled and checked state follow.
		/// </summary>
		public bool InstallMirrorDriver
		{
			set
			{
				checkBoxInstallMirrorDriver.Checked		= value;
			}
			get
			{
				return checkBoxInstallMirrorDriver.Checked;
			}
		}
	}
}
