/*
 * Maps a ReplicationBehavior's named values onto a settings page of checkboxes, radio buttons, a
 * day spinner and two bandwidth sliders, and writes them back. LoadSettings fills the controls,
 * filling in defaults for zero or absent values, and then saves the resulting control state as a
 * baseline. SomethingChanged saves the current state into a new object and compares it with that
 * baseline, so only user edits count as changes, not the defaults. The sliders are created on
 * first use by their properties and placed on their panels in OnLoad.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;

using CyviVia.WinForms.Control.BandwidthUsageControlLib;

namespace CyviVia.ManagementSuite.FileReplUI
{
	public class PoliciesEntry_Settings : PanelObject
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelPolicyEntrySettingsTitle;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.CheckBox checkBoxLimitFilesCache;
		private System.Windows.Forms.NumericUpDown numericUpDownDays;
		private System.Windows.Forms.Label labelSpinnerDays;
		private System.Windows.Forms.Label labelWhenPushingFiles;
		private System.Windows.Forms.RadioButton radioButtonWAN;
		private System.Windows.Forms.RadioButton radioButtonLAN;
		private System.Windows.Forms.Panel panelWAN;
		private System.Windows.Forms.Panel panelLAN;
		private BandwidthSlider _bandWidthLAN = null;
		private BandwidthSlider _bandWidthWAN = null;
		private System.Windows.Forms.Label labelBandwidthWAN;
		private System.Windows.Forms.Label labelBandwidthLAN;
		private System.Windows.Forms.CheckBox checkBoxAllowPeerToPeer;
		private System.Windows.Forms.CheckBox checkBoxShowProgress;

		/// <summary>
		/// Created on first access, so LoadSettings may set a value before OnLoad places the slider
		/// on its panel.
		/// </summary>
		public BandwidthSlider BandWidthLAN
		{
			get
			{
				if( null == _bandWidthLAN )
					_bandWidthLAN = new CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthSlider();
				return _bandWidthLAN;
			}
		}
		public BandwidthSlider BandWidthWAN
		{
			get
			{
				if( null == _bandWidthWAN )
					_bandWidthWAN = new CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthSlider();
				return _bandWidthWAN;
			}
		}

		public override HelpIDs HelpID
		{ 
			get{ return HelpIDs._PREF_SERVER_SETTINGS; }
		}

		public PoliciesEntry_Settings()
		{
			InitializeComponent();
		}

		public override bool OnLoad()
		{
			// The slider is added to the panel's own Controls so that it takes that panel's place
			// and bounds on the page.
			panelWAN.Controls.Add(BandWidthWAN);	// move the WAN control onto the panel we placed it over
			panelLAN.Controls.Add(BandWidthLAN);	// move the LAN control onto the panel we placed it over
			return true;
		}

		internal void LoadSettings( ReplicationBehavior rb )
		{
			Int32 iIval;
			
			checkBoxAllowPeerToPeer.Checked = rb.GetBool("AllowPeerDownload");

			iIval = rb.GetIntValue("WANBandwidth");
			// A zero is read as unset: WAN defaults to 60 and LAN to 90.
			BandWidthWAN.Value = (iIval!=0)?iIval:60;
			iIval = rb.GetIntValue("LANBandwidth");
			BandWidthLAN.Value = (iIval!=0)?iIval:90;
			
			// Both radio buttons share this page as their container, so checking LAN clears WAN; a
			// stored "UseWAN" value is never read.
			radioButtonWAN.Checked = true; //default
			radioButtonLAN.Checked = rb.GetBool("UseLAN");

			iIval = rb.GetIntValue("DaysInCache");
			// Zero or less means no limit. The spinner shows 30, and the checkbox keeps its
			// unchecked designer state; stored values must fall within the spinner's range of 1 to
			// 365.
			if( iIval <= 0 )
				numericUpDownDays.Value = 30;
			else
			{
				numericUpDownDays.Value = iIval;
				// Checking the box also raises CheckedChanged, which enables the spinner.
				checkBoxLimitFilesCache.Checked = true;
			}

			checkBoxShowProgress.Checked = rb.GetBool("showui");

			UpdateControlsUI();

			// save our settings for future comparison
			_lastLoadedSettings = new ReplicationBehavior();
			// Saving the just-loaded controls captures the defaults as well, so they will not
			// later be flagged as changes.
			SaveSettings(_lastLoadedSettings);
		}

		ReplicationBehavior _lastLoadedSettings;

		internal bool SomethingChanged
		{
			get
			{
				ReplicationBehavior current = new ReplicationBehavior();
				SaveSettings(current);

				// A nonzero compare result means at least one name-value pair differs from the
				// baseline.
				return (0 != current.CompareNameValuePairs( _lastLoadedSettings));
			}
		}

		internal void SaveSettings( ReplicationBehavior rb )
		{
			// These names and types are the ones LoadSettings reads back, so changing one here
			// breaks the round trip.
			rb.SetPair("AllowPeerDownload", checkBoxAllowPeerToPeer.Checked);			// must be bool
			rb.SetPair("WANBandwidth", Convert.ToInt32(BandWidthWAN.Value));
			rb.SetPair("LANBandwidth", Convert.ToInt32(BandWidthLAN.Value));

			rb.SetPair("UseWAN", radioButtonWAN.Checked);						// must be bool
			rb.SetPair("UseLAN", radioButtonLAN.Checked);						// must be bool

			// These values are written as fixed values on every save, whatever the stored behavior
			// held.
			rb.SetPair("AllowUserCancelScan", false);	// hardcode
			rb.SetPair("showui", checkBoxShowProgress.Checked);
			rb.SetPair("AutoCloseTimeout", 60);			// hardcode
			rb.SetPair("TimeShare", 100);				// hardcode

			// With the limit unchecked, no DaysInCache pair is written at all.
			if( checkBoxLimitFilesCache.Checked )
				rb.SetPair("DaysInCache", Convert.ToInt32(numericUpDownDays.Value));
		}

		private void UpdateControlsUI()
		{
			numericUpDownDays.Enabled = checkBoxLimitFilesCache.Checked;
		}

		public override string TreeNodeName
		{
			get{ return FileReplBiz.Strings.TreeNode_ReplicatorSettings; }
		}

		public override bool OnOk() { return true; }

		private void checkBoxPeerDownLoad_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControlsUI();
		}

		private void checkBoxLimitFilesCache_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateControlsUI();
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds only designer-created components; child controls are disposed by
			// the base call.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PoliciesEntry_Settings));
			this.labelPolicyEntrySettingsTitle = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.checkBoxLimitFilesCache = new System.Windows.Forms.CheckBox();
			this.numericUpDownDays = new System.Windows.Forms.NumericUpDown();
			this.labelSpinnerDays = new System.Windows.Forms.Label();
			this.labelWhenPushingFiles = new System.Windows.Forms.Label();
			this.radioButtonWAN = new System.Windows.Forms.RadioButton();
			this.radioButtonLAN = new System.Windows.Forms.RadioButton();
			this.panelWAN = new System.Windows.Forms.Panel();
			this.panelLAN = new System.Windows.Forms.Panel();
			this.labelBandwidthWAN = new System.Windows.Forms.Label();
			this.labelBandwidthLAN = new System.Windows.Forms.Label();
			this.checkBoxAllowPeerToPeer = new System.Windows.Forms.CheckBox();
			this.checkBoxShowProgress = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).BeginInit();
			this.SuspendLayout();
			// 
			// labelPolicyEntrySettingsTitle
			// 
			resources.ApplyResources(this.labelPolicyEntrySettingsTitle, "labelPolicyEntrySettingsTitle");
			this.labelPolicyEntrySettingsTitle.Name = "labelPolicyEntrySettingsTitle";
			// 
			// labelDescription
			// 
			resources.ApplyResources(this.labelDescription, "labelDescription");
			this.labelDescription.Name = "labelDescription";
			// 
			// checkBoxLimitFilesCache
			// 
			resources.ApplyResources(this.checkBoxLimitFilesCache, "checkBoxLimitFilesCache");
			this.checkBoxLimitFilesCache.Name = "checkBoxLimitFilesCache";
			this.checkBoxLimitFilesCache.UseVisualStyleBackColor = true;
			this.checkBoxLimitFilesCache.CheckedChanged += new System.EventHandler(this.checkBoxLimitFilesCache_CheckedChanged);
			// 
			// numericUpDownDays
			// 
			resources.ApplyResources(this.numericUpDownDays, "numericUpDownDays");
			this.numericUpDownDays.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
			this.numericUpDownDays.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownDays.Name = "numericUpDownDays";
			this.numericUpDownDays.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// labelSpinnerDays
			// 
			resources.ApplyResources(this.labelSpinnerDays, "labelSpinnerDays");
			this.labelSpinnerDays.Name = "labelSpinnerDays";
			// 
			// labelWhenPushingFiles
			// 
			resources.ApplyResources(this.labelWhenPushingFiles, "labelWhenPushingFiles");
			this.labelWhenPushingFiles.Name = "labelWhenPushingFiles";
			// 
			// radioButtonWAN
			// 
			resources.ApplyResources(this.radioButtonWAN, "radioButtonWAN");
			this.radioButtonWAN.Name = "radioButtonWAN";
			this.radioButtonWAN.TabStop = true;
			this.radioButtonWAN.UseVisualStyleBackColor = true;
			// 
			// radioButtonLAN
			// 
			resources.ApplyResources(this.radioButtonLAN, "radioButtonLAN");
			this.radioButtonLAN.Name = "radioButtonLAN";
			this.radioButtonLAN.TabStop = true;
			this.radioButtonLAN.UseVisualStyleBackColor = true;
			// 
			// panelWAN
			// 
			resources.ApplyResources(this.panelWAN, "panelWAN");
			this.panelWAN.Name = "panelWAN";
			// 
			// panelLAN
			// 
			resources.ApplyResources(this.panelLAN, "panelLAN");
			this.panelLAN.Name = "panelLAN";
			// 
			// labelBandwidthWAN
			// 
			resources.ApplyResources(this.labelBandwidthWAN, "labelBandwidthWAN");
			this.labelBandwidthWAN.Name = "labelBandwidthWAN";
			// 
			// labelBandwidthLAN
			// 
			resources.ApplyResources(this.labelBandwidthLAN, "labelBandwidthLAN");
			this.labelBandwidthLAN.Name = "labelBandwidthLAN";
			// 
			// checkBoxAllowPeerToPeer
			// 
			resources.ApplyResources(this.checkBoxAllowPeerToPeer, "checkBoxAllowPeerToPeer");
			this.checkBoxAllowPeerToPeer.Name = "checkBoxAllowPeerToPeer";
			this.checkBoxAllowPeerToPeer.UseVisualStyleBackColor = true;
			// 
			// checkBoxShowProgress
			// 
			resources.ApplyResources(this.checkBoxShowProgress, "checkBoxShowProgress");
			this.checkBoxShowProgress.Name = "checkBoxShowProgress";
			this.checkBoxShowProgress.UseVisualStyleBackColor = true;
			// 
			// PoliciesEntry_Settings
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.checkBoxShowProgress);
			this.Controls.Add(this.checkBoxAllowPeerToPeer);
			this.Controls.Add(this.labelBandwidthLAN);
			this.Controls.Add(this.labelBandwidthWAN);
			this.Controls.Add(this.panelLAN);
			this.Controls.Add(this.panelWAN);
			this.Controls.Add(this.radioButtonLAN);
			this.Controls.Add(this.radioButtonWAN);
			this.Controls.Add(this.labelWhenPushingFiles);
			this.Controls.Add(this.labelSpinnerDays);
			this.Controls.Add(this.numericUpDownDays);
			this.Controls.Add(this.checkBoxLimitFilesCache);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelPolicyEntrySettingsTitle);
			this.Name = "PoliciesEntry_Settings";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownDays)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
