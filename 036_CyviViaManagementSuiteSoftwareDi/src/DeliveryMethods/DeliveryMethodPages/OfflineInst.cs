/*
 * Lets an administrator choose between waiting for the core server and installing offline, shown
 * as two radio buttons in one group box so only one stays checked. OnLoad copies the manager's
 * AllowOfflineInstall flag into the offline button, and OnOk writes it back. Each method traces
 * any exception and returns false instead of throwing.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Summary description for OfflineInst.
    /// </summary>
    [System.ComponentModel.DesignerCategory( "UserControl" )]
    public class OfflineInst : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		/// <summary>
		/// Checked by default in InitializeComponent, so it stays selected whenever the loaded flag
		/// is false.
		/// </summary>
		private System.Windows.Forms.RadioButton _waitForCoreBtn;
		/// <summary>
		/// Only this button's Checked state is saved; the wait button is never read.
		/// </summary>
		private System.Windows.Forms.RadioButton _offlineInstBtn;
		private System.Windows.Forms.GroupBox _groupBox;
		private System.Windows.Forms.Label _securityRiskLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OfflineInst));
            this._waitForCoreBtn = new System.Windows.Forms.RadioButton();
            this._offlineInstBtn = new System.Windows.Forms.RadioButton();
            this._groupBox = new System.Windows.Forms.GroupBox();
            this._securityRiskLabel = new System.Windows.Forms.Label();
            this._groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _waitForCoreBtn
            // 
            this._waitForCoreBtn.Checked = true;
            resources.ApplyResources(this._waitForCoreBtn, "_waitForCoreBtn");
            this._waitForCoreBtn.Name = "_waitForCoreBtn";
            this._waitForCoreBtn.TabStop = true;
            this._waitForCoreBtn.UseVisualStyleBackColor = true;
            // 
            // _offlineInstBtn
            // 
            resources.ApplyResources(this._offlineInstBtn, "_offlineInstBtn");
            this._offlineInstBtn.Name = "_offlineInstBtn";
            this._offlineInstBtn.UseVisualStyleBackColor = true;
            // 
            // _groupBox
            // 
            resources.ApplyResources(this._groupBox, "_groupBox");
            this._groupBox.Controls.Add(this._securityRiskLabel);
            this._groupBox.Controls.Add(this._waitForCoreBtn);
            this._groupBox.Controls.Add(this._offlineInstBtn);
            this._groupBox.Name = "_groupBox";
            this._groupBox.TabStop = false;
            // 
            // _securityRiskLabel
            // 
            resources.ApplyResources(this._securityRiskLabel, "_securityRiskLabel");
            this._securityRiskLabel.Name = "_securityRiskLabel";
            // 
            // OfflineInst
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._groupBox);
            this.Name = "OfflineInst";
            this._groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public OfflineInst()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		#region IPanelMethods implementation
		/// <summary>
		/// Called when the Ok button is pressed on this page.  
		/// </summary>
		public override bool OnOk()
		{            
			try
			{
				// If PanelManager is not a DeliveryMethodManager, m is null and the next line
				// throws, which lands in the catch and yields false.
				DeliveryMethodManager m = PanelManager as DeliveryMethodManager;
				m.AllowOfflineInstall = _offlineInstBtn.Checked;
				return true;
			}
			catch (System.Exception e)
			{
                System.Diagnostics.Trace.WriteLine( "Exception storing " + ToString() + " options " + e.Message );
				return false;
			}
		}

		/// <summary>
		/// Called when the edit/view jobsettings panel is created.
		/// </summary>
		public override bool OnLoad()
		{
			try
			{
				DeliveryMethodManager m = PanelManager as DeliveryMethodManager;
				// Setting true unchecks the wait button through the shared group box; setting
				// false leaves the designer default in place.
				_offlineInstBtn.Checked = m.AllowOfflineInstall;
				return true;
			}
			catch (System.Exception e)
			{
                System.Diagnostics.Trace.WriteLine( "Exception loading " + ToString() + " options " + e.Message );
				return false;
			}
    
		}

        /// <summary>
        /// Override
        /// </summary>
        public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
        {
            get {
                return CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.SoftwareDistribution_OfflineInst;
            }
        }

        public override string TreeNodeName
        {
            get 
            {
                // Title of this page in the dialog's tree, read from localized strings by key.
                return CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString( "DeliveryPages.Offline" );}
        }

        #endregion

    }
}
