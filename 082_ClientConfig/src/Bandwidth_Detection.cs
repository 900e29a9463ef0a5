/*
 * Edits the bandwidth detection settings, which are a choice between the ICMP and PDS radio
 * buttons and a LAN threshold in a bounded NumEdit box. OnLoad copies values from the panel
 * manager's bandwidthDetectionDataObject into the controls. ValidatePanel checks the threshold
 * against the box's Min and Max and flags the box through the error provider. OnOk writes the
 * controls back into the same shared data object. OnLoad has to wait until PanelManager is
 * assigned, which happens after construction.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Resources;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for Bandwidth_Detection.
	/// </summary>
	public class Bandwidth_Detection : ClientConfigPanelObject
	{
		/// <summary>
		/// default threshold value.
		/// </summary>
		private const string DefaultThreshold = "262144";
		
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.RichTextBox richTextBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Its Min and Max (28800 and 10485760, set in InitializeComponent) are the bounds that
		/// validateThresholdText enforces and quotes in its message.
		/// </summary>
		private NumEdit textBoxThreshold;
		private System.Windows.Forms.RadioButton radioButtonICMP;
		private System.Windows.Forms.RadioButton radioButtonPDS;
		private System.Windows.Forms.Label TreeList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
				
		public Bandwidth_Detection()
		{
			InitializeComponent();

			base.tagName = "Bandwidth_Detection";

			//Panel doesn't apply to RCOnly Licenses;
			UsePanel = (!IsLicenseRCOnly());
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer components (image list, error provider) are released only on an
			// explicit dispose, while base.Dispose always runs.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/////////////////////////////////////////////////
		// Required ClientConfigTreeObject Overrides
		//
		// These functions provide the specifics about how and what this
		// Panel does.
		/////////////////////////////////////////////////
		/// <summary>
		/// 
		/// </summary>
		public override bool OnOk()
		{
			// The panel writes into the manager-owned data object and stamps it with the current
			// component and the manager before copying values.
			BandwidthDetectionDataObject dataObject = ((ClientCfgPanelManager)PanelManager).bandwidthDetectionDataObject;
			dataObject.Component = base.component;
			dataObject.Pm = (ClientCfgPanelManager)PanelManager;
			
			//write panel data to DataObject
			try
			{	
				dataObject.Icmp = radioButtonICMP.Checked;
				dataObject.Pds = radioButtonPDS.Checked;
				// The text is trimmed first; text that is not a whole number within Int32 throws
				// into the catch, so OnOk returns false after Icmp and Pds have already been
				// written.
				dataObject.LanThreshold = Convert.ToInt32( textBoxThreshold.Text.Trim() );
				
				return true;
			}
			catch(Exception ex)
			{
				return false;
			}
			
		}//OnOk()


		/// <summary>
		///
		/// </summary>
		public override bool OnLoad()
		{
			// Note: PanelManager is set after constructor, so Panels should wait
			// till OnLoad to try and talk to the PM
			if(PanelManager == null)
				return false;

			try
			{

				BandwidthDetectionDataObject dataObject = ((ClientCfgPanelManager)PanelManager).bandwidthDetectionDataObject;
				
				// The stored values override the designer default of ICMP. If both are false,
				// neither button ends up checked. If both are true, checking PDS second
				// auto-unchecks ICMP, so PDS wins.
				radioButtonICMP.Checked = dataObject.Icmp;
				radioButtonPDS.Checked = dataObject.Pds;
				textBoxThreshold.Text = dataObject.LanThreshold.ToString();
			  		
			}
			catch (Exception ex)
			{ 
				return false;
			}
			return true;
		}//OnLoad()


		/// <summary>
		/// 
		/// </summary>
		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.ClientConfig_Bandwidth_Detection_Properties;
			}
		}

		public override String TreeNodeName
		{
			get
			{ 
				// The tree caption and the TreeList label share one localized string from this
				// panel's own resources.
				ResourceManager rm = new ResourceManager(typeof(Bandwidth_Detection)); 
				return rm.GetString("TreeList.Text"); 
			}
		}
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Bandwidth_Detection));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.richTextBox = new System.Windows.Forms.RichTextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxThreshold = new NumEdit();
			this.radioButtonICMP = new System.Windows.Forms.RadioButton();
			this.radioButtonPDS = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.TreeList = new System.Windows.Forms.Label();
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// richTextBox
			//
			this.richTextBox.BackColor = System.Drawing.SystemColors.Control;
			this.richTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox.Cursor = System.Windows.Forms.Cursors.Default;
            resources.ApplyResources(this.richTextBox, "richTextBox");
			this.richTextBox.Name = "richTextBox";
			this.richTextBox.ReadOnly = true;
			this.richTextBox.TabStop = false;
            resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.textBoxThreshold, "textBoxThreshold");
			this.textBoxThreshold.Max = 10485760;
            this.textBoxThreshold.Min = 28800;
			this.textBoxThreshold.Name = "textBoxThreshold";
			this.radioButtonICMP.Checked = true;
            resources.ApplyResources(this.radioButtonICMP, "radioButtonICMP");
			this.radioButtonICMP.Name = "radioButtonICMP";
			this.radioButtonICMP.TabStop = true;
            resources.ApplyResources(this.radioButtonPDS, "radioButtonPDS");
			this.radioButtonPDS.Name = "radioButtonPDS";
            resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
            resources.ApplyResources(this.TreeList, "TreeList");
			this.TreeList.Name = "TreeList";
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// Bandwidth_Detection
			//
            this.Controls.Add(this.TreeList);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.radioButtonPDS);
            this.Controls.Add(this.radioButtonICMP);
            this.Controls.Add(this.textBoxThreshold);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.richTextBox);
            this.Name = "Bandwidth_Detection";
            resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Returns true only when validateThresholdText gives an empty message; that same message
		/// goes to the error provider, so an empty string clears an earlier error icon.
		/// </summary>
		public override bool ValidatePanel(out string errorMsg)
		{
			errorMsg = validateThresholdText( textBoxThreshold );
			//
			// Set the error message and return
			//
			this.errorProvider.SetError(this.textBoxThreshold, errorMsg);

			return (0==errorMsg.Length);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="sender"></param>
		/// <returns></returns>
		private string validateThresholdText(object sender)
		{
			string errorMessage = "";
			
			// make sure threshold number is between min and max.
			NumEdit txt = (NumEdit)sender;
			// A disabled box is never checked and always yields an empty message.
			if (txt.Enabled)
			{
				ResourceManager RM = new ResourceManager("ClientConfig.Resource1",System.Reflection.Assembly.GetExecutingAssembly());
				// The range message is built before any check and is returned for both empty and
				// out-of-range text; e.g. 20000 is below 28800 and returns it, while 262144 passes
				// and returns "".
				errorMessage = String.Format( RM.GetString("EnterIntegerScope"), txt.Min, txt.Max );

				if ((txt == null) || (txt.Text.Trim().Length == 0))
					return errorMessage;
				int threshold;
				if( !int.TryParse(txt.Text, out threshold) || txt.Text.Trim().Length== 0 || threshold < txt.Min || threshold > txt.Max )
					return errorMessage;
			}
			return "";
		} // ValidateText()
		
		private void HelpButton_Click(object sender, System.EventArgs e)
		{
			base.Help();
		}
	}
}
