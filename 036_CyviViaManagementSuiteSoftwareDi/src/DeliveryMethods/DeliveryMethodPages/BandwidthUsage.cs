/*
 * Builds a bandwidth settings page whose bandwidth control is placed in OnLoad and filled from
 * the delivery-method manager. On OK, the control's LAN, WAN and peer-only download values are
 * copied back to that manager. A warning exception raised while storing is shown to the user,
 * while any other failure is only traced, and both make OnOk return false.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class BandwidthUsage : PanelObject
	{
		/// <summary>
		/// Made with the page, as the multicast page may set EnabledPeerDownloadOnly before this
		/// page loads; OnLoad puts it in the host panel.
		/// </summary>
		private CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthUsageControl bandwithControl = new CyviVia.WinForms.Control.BandwidthUsageControlLib.BandwidthUsageControl();
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Panel panelBandwidthControl;

		public BandwidthUsage() : base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		public bool EnabledPeerDownloadOnly
		{
			// Forwards straight to the control.
			set { bandwithControl.EnabledPeerDownloadOnly = value; }
		}

		public override bool OnOk()
		{
			try
			{
				// If the manager is not a DeliveryMethodManager, nothing is stored, yet OnOk still
				// returns true.
				if ((bandwithControl != null) && (PanelManager as DeliveryMethodManager != null))
				{
					(PanelManager as DeliveryMethodManager).AllowedBandwidthLAN = bandwithControl.BandwidthLAN;
					(PanelManager as DeliveryMethodManager).AllowedBandwidthWAN = bandwithControl.BandwidthWAN;
					(PanelManager as DeliveryMethodManager).OnlyDownloadFromPeer = bandwithControl.DownloadFromPeerOnly;
				}
				return true;
			}
			catch(CyviVia.ManagementSuite.SoftwareDistribution.Business.WarningException e)
			{
				// Warnings are meant for the user, so they appear in a message box under the
				// localized delivery-methods caption.
				System.Windows.Forms.MessageBox.Show(e.Message, L10n.GetString("Tab.DeliveryMethods"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception storing "+this.ToString()+" options " + e.Message);
				return false;
			}
		}
		public override bool OnLoad()
		{
			try
			{
				// Adding the control to the designer panel gives it that panel's position and size
				// on the page.
				panelBandwidthControl.Controls.Add(bandwithControl);
				
				DeliveryMethodManager methodManager = PanelManager as DeliveryMethodManager;
				// Stored values are copied in only when the manager's Id is positive; otherwise
				// the control keeps its own initial values.
				if( (bandwithControl != null) && ( methodManager != null) && (methodManager.Id > 0))
				{
					bandwithControl.BandwidthWAN = methodManager.AllowedBandwidthWAN;
					bandwithControl.BandwidthLAN = methodManager.AllowedBandwidthLAN;
					bandwithControl.DownloadFromPeerOnly = methodManager.OnlyDownloadFromPeer;
				}
				return true;
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine("Exception loading "+this.ToString()+" options " + e.Message);
				return false;
			}
		}
		public override HelpIDs HelpID
		{
			get { return HelpIDs.ControlTaskDialogsBandwidth; }
		}

		public override string TreeNodeName
		{
			get { return L10n.GetString("DeliveryPages.BandwidthUsage"); }
		}

		#region Component Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelBandwidthControl = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// panelBandwidthControl
			// 
			this.panelBandwidthControl.Location = new System.Drawing.Point(3, 3);
			this.panelBandwidthControl.Name = "panelBandwidthControl";
			this.panelBandwidthControl.Size = new System.Drawing.Size(486, 368);
			this.panelBandwidthControl.TabIndex = 0;
			this.panelBandwidthControl.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// BandwidthUsage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelBandwidthControl);
			this.Name = "BandwidthUsage";
			this.Size = new System.Drawing.Size(489, 374);
			this.ResumeLayout(false);

		}
		#endregion				

	}
}
