/*
 * Shows scan progress in a fixed-size window whose public labels, progress bar and button are
 * filled in by the owning _DiscMainWnd held in discMainWnd. The Stop button's text doubles as the
 * scanning state: while it equals the STOPSCAN resource string, a click asks discMainWnd to cancel
 * and the window will not close; once the text changes, the same button closes the form. Escape in
 * the button or the read-only name box closes the form, and F1 opens the form's help topic.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;


namespace _DiscDll
{
	/// <summary>
	/// Displays the progress of the scanning.
	/// </summary>
	public class scanstatusForm : System.Windows.Forms.Form {

		public System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label label2;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Set by the owner; while it is null the Stop button does nothing and the close message is
		/// never held back.
		/// </summary>
		public _DiscMainWnd discMainWnd;
		public System.Windows.Forms.Label labelHint;
        protected System.Windows.Forms.Label lblConfigurationNameTitle;
        public System.Windows.Forms.TextBox lblConfigurationName;
		public System.Windows.Forms.Label lblScanningStatusTitle;
		public System.Windows.Forms.Label lblCurrentScanningStatus;
		public System.Windows.Forms.ProgressBar progressBarScanningStatus;
		public System.Windows.Forms.Button btnStopScanning;
		public System.Windows.Forms.Label lblCurrentIPTitle;
		public System.Windows.Forms.Label lblCurrentScanningIP;
		public System.Windows.Forms.Label lblUnmanagedDevicesUpdatedNumber;
		public System.Windows.Forms.Label lblDevicesFoundTitle;
		public System.Windows.Forms.Label lblDevicesFoundNumber;
		public System.Windows.Forms.Label lblUnmanagedDevicesUpdatedTitle;
		public System.Windows.Forms.Label lblUnmanagedDevicesAddedTitle;
		public System.Windows.Forms.Label lblUnmanagedDevicesAddedNumber;
		public System.Windows.Forms.Label lblCurrentSubnetTitle;
		public System.Windows.Forms.Label lblCurrentSubnetString;

		private HelpIDs helpid_scanstatusForm = (HelpIDs)6105;

		public scanstatusForm() {
			InitializeComponent();
		}

		// <summary>
		// Clean up any resources being used.
		// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources =
                    new System.ComponentModel.ComponentResourceManager(typeof(scanstatusForm));
            this.lblScanningStatusTitle = new System.Windows.Forms.Label();
            this.lblCurrentScanningStatus = new System.Windows.Forms.Label();
            this.progressBarScanningStatus = new System.Windows.Forms.ProgressBar();
            this.lblCurrentSubnetTitle = new System.Windows.Forms.Label();
            this.lblCurrentSubnetString = new System.Windows.Forms.Label();
            this.lblDevicesFoundNumber = new System.Windows.Forms.Label();
            this.lblUnmanagedDevicesUpdatedNumber = new System.Windows.Forms.Label();
            this.lblUnmanagedDevicesAddedNumber = new System.Windows.Forms.Label();
            this.lblCurrentScanningIP = new System.Windows.Forms.Label();
            this.lblCurrentIPTitle = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnStopScanning = new System.Windows.Forms.Button();
            this.lblConfigurationNameTitle = new System.Windows.Forms.Label();
            this.lblConfigurationName = new System.Windows.Forms.TextBox();
            this.labelHint = new System.Windows.Forms.Label();
            this.lblUnmanagedDevicesUpdatedTitle = new System.Windows.Forms.Label();
            this.lblUnmanagedDevicesAddedTitle = new System.Windows.Forms.Label();
            this.lblDevicesFoundTitle = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblScanningStatusTitle
            // 
            resources.ApplyResources(this.lblScanningStatusTitle, "lblScanningStatusTitle");
            this.lblScanningStatusTitle.Name = "lblScanningStatusTitle";
            // 
            // lblCurrentScanningStatus
            // 
            resources.ApplyResources(this.lblCurrentScanningStatus, "lblCurrentScanningStatus");
            this.lblCurrentScanningStatus.Name = "lblCurrentScanningStatus";
            // 
            // progressBarScanningStatus
            // 
            resources.ApplyResources(this.progressBarScanningStatus, "progressBarScanningStatus");
            this.progressBarScanningStatus.Name = "progressBarScanningStatus";
            // 
            // lblCurrentSubnetTitle
            // 
            resources.ApplyResources(this.lblCurrentSubnetTitle, "lblCurrentSubnetTitle");
            this.lblCurrentSubnetTitle.Name = "lblCurrentSubnetTitle";
            // 
            // lblCurrentSubnetString
            // 
            resources.ApplyResources(this.lblCurrentSubnetString, "lblCurrentSubnetString");
            this.lblCurrentSubnetString.Name = "lblCurrentSubnetString";
            // 
            // lblDevicesFoundNumber
            // 
            resources.ApplyResources(this.lblDevicesFoundNumber, "lblDevicesFoundNumber");
            this.lblDevicesFoundNumber.Name = "lblDevicesFoundNumber";
            // 
            // lblUnmanagedDevicesUpdatedNumber
            // 
            resources.ApplyResources(this.lblUnmanagedDevicesUpdatedNumber, "lblUnmanagedDevicesUpdatedNumber");
            this.lblUnmanagedDevicesUpdatedNumber.Name = "lblUnmanagedDevicesUpdatedNumber";
            // 
            // lblUnmanagedDevicesAddedNumber
            // 
            resources.ApplyResources(this.lblUnmanagedDevicesAddedNumber, "lblUnmanagedDevicesAddedNumber");
            this.lblUnmanagedDevicesAddedNumber.Name = "lblUnmanagedDevicesAddedNumber";
            // 
            // lblCurrentScanningIP
            // 
            resources.ApplyResources(this.lblCurrentScanningIP, "lblCurrentScanningIP");
            this.lblCurrentScanningIP.Name = "lblCurrentScanningIP";
            // 
            // lblCurrentIPTitle
            // 
            resources.ApplyResources(this.lblCurrentIPTitle, "lblCurrentIPTitle");
            this.lblCurrentIPTitle.Name = "lblCurrentIPTitle";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnStopScanning
            // 
            resources.ApplyResources(this.btnStopScanning, "btnStopScanning");
            this.btnStopScanning.Name = "btnStopScanning";
            this.btnStopScanning.Click += new System.EventHandler(this.Cancelscan_Click);
            this.btnStopScanning.KeyUp += new System.Windows.Forms.KeyEventHandler(this.configurationname_KeyUp);
            // 
            // lblConfigurationNameTitle
            // 
            resources.ApplyResources(this.lblConfigurationNameTitle, "lblConfigurationNameTitle");
            this.lblConfigurationNameTitle.Name = "lblConfigurationNameTitle";
            // 
            // lblConfigurationName
            // 
            this.lblConfigurationName.AcceptsReturn = true;
            this.lblConfigurationName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.lblConfigurationName, "lblConfigurationName");
            this.lblConfigurationName.Name = "lblConfigurationName";
            this.lblConfigurationName.ReadOnly = true;
            this.lblConfigurationName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.configurationname_KeyUp);
            // 
            // labelHint
            // 
            resources.ApplyResources(this.labelHint, "labelHint");
            this.labelHint.Name = "labelHint";
            // 
            // lblUnmanagedDevicesUpdatedTitle
            // 
            resources.ApplyResources(this.lblUnmanagedDevicesUpdatedTitle, "lblUnmanagedDevicesUpdatedTitle");
            this.lblUnmanagedDevicesUpdatedTitle.Name = "lblUnmanagedDevicesUpdatedTitle";
            // 
            // lblUnmanagedDevicesAddedTitle
            // 
            resources.ApplyResources(this.lblUnmanagedDevicesAddedTitle, "lblUnmanagedDevicesAddedTitle");
            this.lblUnmanagedDevicesAddedTitle.Name = "lblUnmanagedDevicesAddedTitle";
            // 
            // lblDevicesFoundTitle
            // 
            resources.ApplyResources(this.lblDevicesFoundTitle, "lblDevicesFoundTitle");
            this.lblDevicesFoundTitle.Name = "lblDevicesFoundTitle";
            // 
            // scanstatusForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.lblDevicesFoundTitle);
            this.Controls.Add(this.lblUnmanagedDevicesAddedTitle);
            this.Controls.Add(this.lblUnmanagedDevicesUpdatedTitle);
            this.Controls.Add(this.lblConfigurationName);
            this.Controls.Add(this.lblConfigurationNameTitle);
            this.Controls.Add(this.btnStopScanning);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblCurrentIPTitle);
            this.Controls.Add(this.lblScanningStatusTitle);
            this.Controls.Add(this.lblCurrentScanningStatus);
            this.Controls.Add(this.progressBarScanningStatus);
            this.Controls.Add(this.lblCurrentSubnetTitle);
            this.Controls.Add(this.lblCurrentSubnetString);
            this.Controls.Add(this.lblDevicesFoundNumber);
            this.Controls.Add(this.lblUnmanagedDevicesUpdatedNumber);
            this.Controls.Add(this.lblUnmanagedDevicesAddedNumber);
            this.Controls.Add(this.lblCurrentScanningIP);
            this.Controls.Add(this.labelHint);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "scanstatusForm";
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.scanstatusForm_HelpRequested);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		private void CloseForm_Click(object sender, System.EventArgs e) {
			if (discMainWnd == null) {
				this.Close();
			} else {
				if (btnStopScanning.Text == Resources.GetString("STOPSCAN")) {
					this.Focus();
					discMainWnd.CancelScanning();
					this.Close();
				} else {
					this.Close();
				}
			}
		}
		

		protected virtual void Cancelscan_Click(object sender, System.EventArgs e)
		{
			if (discMainWnd == null)
			{
				return;
			}
			// The button text is compared instead of a flag, so whatever relabels the button after
			// the scan also decides whether the next click cancels or closes.
			if (this.btnStopScanning.Text == Resources.GetString("STOPSCAN"))
			{
				// Clearing the selection in the read-only name box and refocusing the button is
				// done both before and after CancelScanning, and any exception from either step is
				// swallowed so the cancel call still runs.
				try 
				{
					//clean up weird highlighting
					this.lblConfigurationName.Select(0,0);
					this.btnStopScanning.Focus();
				}
				catch {}
				discMainWnd.CancelScanning();
				try 
				{
					//clean up weird highlighting
					this.lblConfigurationName.Select(0,0);
					this.btnStopScanning.Focus();
				}
				catch {}
			}
			else
				this.Close();
		}

		// Disables the X button
		protected override void WndProc(ref Message m)
		{
			// While a discMainWnd is attached and the button still reads STOPSCAN, this message
			// returns before base.WndProc sees it, so the form stays open; every other message
			// passes through, and so does this one once scanning has stopped.
			switch (m.Msg)
			{
				case 0x0010:
					if (discMainWnd != null) // If we're wait scanning for whatever reason, don't go anywhere
					{
						if (btnStopScanning.Text == Resources.GetString("STOPSCAN")) // If it's still scanning, don't go anywhere
							return;
					}
					break;
			}
			base.WndProc (ref m);
		}

		private void scanstatusForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// Marking the event handled keeps it from going further; the form's own help id is
			// then handed to the shared launcher.
			hlpevent.Handled = true;
			_DiscMainWnd.LaunchHelp(helpid_scanstatusForm);
		}

		/// <summary>
		/// Switches the current-IP label between two fonts stored in this form's resources under
		/// the keys label10.Font and label3.Font, creating a new ResourceManager on each call.
		/// </summary>
		public void SetLabel10Font(bool bBig)
		{
			System.Resources.ResourceManager resources =
				new System.Resources.ResourceManager(typeof(scanstatusForm));
			if (bBig)
				this.lblCurrentScanningIP.Font = ((System.Drawing.Font)(resources.GetObject("label10.Font")));
			else
				this.lblCurrentScanningIP.Font = ((System.Drawing.Font)(resources.GetObject("label3.Font")));
		}

		/// <summary>
		/// Shared KeyUp handler for the Stop button and the configuration name box, so Escape
		/// closes the form from either control.
		/// </summary>
		private void configurationname_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				Close();
		}
	}
}
