/*
 * Shows four whole-number multicast limits from the DeliveryMethodManager in numeric spinners and
 * writes them back. OnLoad localizes the labels, caches the manager in _manager, and sets each
 * spinner's minimum, maximum and increment from the manager's range before setting its value.
 * ShowPanel uses the cached manager to enable or disable every control. OnOk writes the values
 * back only while multicast is enabled. OnLoad must run before ShowPanel; otherwise _manager is
 * still null and every control stays disabled.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages
{
	/// <summary>
	/// Panel for setting Multicast Delivery Method limits
	/// </summary>
	[System.ComponentModel.DesignerCategory("UserControl")]
	public class MulticastLimits : PanelObject
	{
        private System.Windows.Forms.Label helpLabel;
        private System.Windows.Forms.Label mcThreadLimitLabel;
        /// <summary>
        /// The designer caps both thread spinners at 1500, but OnLoad replaces each spinner's
        /// limits with the manager's ranges, so those caps only matter until a load succeeds.
        /// </summary>
        private System.Windows.Forms.NumericUpDown mcThreadLimitNumericUpDown;
        private System.Windows.Forms.NumericUpDown mcFailedThreadLimitNumericUpDown;
        private System.Windows.Forms.Label mcFailedThreadLimitLabel;
        private System.Windows.Forms.NumericUpDown daysInCacheNumericUpDown;
        private System.Windows.Forms.Label daysInCacheLabel;
        private System.Windows.Forms.NumericUpDown repDaysInCacheNumericUpDown;
        private System.Windows.Forms.Label repDaysInCacheLabel;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set only by OnLoad and read only by ShowPanel; it stays null until a load gets past the
        /// cast.
        /// </summary>
        DeliveryMethodManager _manager = null;
		
        public MulticastLimits()
        {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();		
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The disposing flag is true only on an explicit Dispose call, so the finalizer path
			// never touches the managed components.
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MulticastLimits));
            this.helpLabel = new System.Windows.Forms.Label();
            this.mcThreadLimitLabel = new System.Windows.Forms.Label();
            this.mcThreadLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.mcFailedThreadLimitNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.mcFailedThreadLimitLabel = new System.Windows.Forms.Label();
            this.daysInCacheNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.daysInCacheLabel = new System.Windows.Forms.Label();
            this.repDaysInCacheNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.repDaysInCacheLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.mcThreadLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mcFailedThreadLimitNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.daysInCacheNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repDaysInCacheNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // helpLabel
            // 
            this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.helpLabel, "helpLabel");
            this.helpLabel.Name = "helpLabel";
            // 
            // mcThreadLimitLabel
            // 
            this.mcThreadLimitLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.mcThreadLimitLabel, "mcThreadLimitLabel");
            this.mcThreadLimitLabel.Name = "mcThreadLimitLabel";
            // 
            // mcThreadLimitNumericUpDown
            // 
            resources.ApplyResources(this.mcThreadLimitNumericUpDown, "mcThreadLimitNumericUpDown");
            this.mcThreadLimitNumericUpDown.Maximum = new decimal(new int[] {
            1500,
            0,
            0,
            0});
            this.mcThreadLimitNumericUpDown.Name = "mcThreadLimitNumericUpDown";
            // 
            // mcFailedThreadLimitNumericUpDown
            // 
            resources.ApplyResources(this.mcFailedThreadLimitNumericUpDown, "mcFailedThreadLimitNumericUpDown");
            this.mcFailedThreadLimitNumericUpDown.Maximum = new decimal(new int[] {
            1500,
            0,
            0,
            0});
            this.mcFailedThreadLimitNumericUpDown.Name = "mcFailedThreadLimitNumericUpDown";
            // 
            // mcFailedThreadLimitLabel
            // 
            this.mcFailedThreadLimitLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.mcFailedThreadLimitLabel, "mcFailedThreadLimitLabel");
            this.mcFailedThreadLimitLabel.Name = "mcFailedThreadLimitLabel";
            // 
            // daysInCacheNumericUpDown
            // 
            resources.ApplyResources(this.daysInCacheNumericUpDown, "daysInCacheNumericUpDown");
            this.daysInCacheNumericUpDown.Name = "daysInCacheNumericUpDown";
            // 
            // daysInCacheLabel
            // 
            this.daysInCacheLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.daysInCacheLabel, "daysInCacheLabel");
            this.daysInCacheLabel.Name = "daysInCacheLabel";
            // 
            // repDaysInCacheNumericUpDown
            // 
            resources.ApplyResources(this.repDaysInCacheNumericUpDown, "repDaysInCacheNumericUpDown");
            this.repDaysInCacheNumericUpDown.Name = "repDaysInCacheNumericUpDown";
            // 
            // repDaysInCacheLabel
            // 
            this.repDaysInCacheLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.repDaysInCacheLabel, "repDaysInCacheLabel");
            this.repDaysInCacheLabel.Name = "repDaysInCacheLabel";
            // 
            // MulticastLimits
            // 
            this.Controls.Add(this.repDaysInCacheNumericUpDown);
            this.Controls.Add(this.repDaysInCacheLabel);
            this.Controls.Add(this.daysInCacheNumericUpDown);
            this.Controls.Add(this.daysInCacheLabel);
            this.Controls.Add(this.mcFailedThreadLimitNumericUpDown);
            this.Controls.Add(this.mcFailedThreadLimitLabel);
            this.Controls.Add(this.mcThreadLimitNumericUpDown);
            this.Controls.Add(this.mcThreadLimitLabel);
            this.Controls.Add(this.helpLabel);
            this.Name = "MulticastLimits";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.mcThreadLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mcFailedThreadLimitNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.daysInCacheNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repDaysInCacheNumericUpDown)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion


        /// <summary>
        /// Overwrites the label text that the resources applied with strings looked up by key, and
        /// runs on every load.
        /// </summary>
        protected void LocalizeComponent() 
        {
            mcThreadLimitLabel.Text = L10n.GetString("Label.MCThreadLimit");
            mcFailedThreadLimitLabel.Text = L10n.GetString("Label.MCFailedThreadLimit");
            daysInCacheLabel.Text = L10n.GetString("Label.MCDaysInCache");
            repDaysInCacheLabel.Text = L10n.GetString("Label.RepMCDaysInCache");
            helpLabel.Text = L10n.GetString("HelpLabel.MulticastLimits");
        }

		/// <summary>
		/// Called when the panel is saved.
		/// </summary>
		/// <returns>False if something is terribly wrong, True if everything is OK.</returns>
        public override bool OnOk()
        {
            try
            {
                // If PanelManager is not a DeliveryMethodManager, the cast yields null, the next
                // line throws, and the catch returns false.
                DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
                // When multicast is off, nothing is written and the method still returns true, so
                // the stored limits stay as they were.
                if (manager.MulticastEnabled) 
                {
                    // Convert.ToInt32 rounds a decimal to the nearest integer with ties to even,
                    // so 2.5 becomes 2 and 3.5 becomes 4.
                    manager.Multicast_DaysInCacheOnRep = System.Convert.ToInt32(repDaysInCacheNumericUpDown.Value);
                    manager.Multicast_DaysInCache = System.Convert.ToInt32(daysInCacheNumericUpDown.Value);
                    
                    manager.Multicast_MaxThreads = System.Convert.ToInt32(mcThreadLimitNumericUpDown.Value);
                    manager.Multicast_FailedMachineLimit = System.Convert.ToInt32(mcFailedThreadLimitNumericUpDown.Value);
                    
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the message is traced. The false result leaves it to the caller to refuse
                // the save.
                System.Diagnostics.Trace.WriteLine("Exception storing " + this.ToString() + " options " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Called when the panel is loaded.
        /// </summary>
        /// <returns>False if something is terribly wrong, True if everything is OK.</returns>
        public override bool OnLoad()
        {
            try
            {
                LocalizeComponent();
                DeliveryMethodManager manager = this.PanelManager as DeliveryMethodManager;
                // Cached because ShowPanel has no other route to the manager when it decides
                // whether the controls are enabled.
                _manager = manager;

                // Minimum and Maximum must be set before Value, because NumericUpDown throws
                // ArgumentOutOfRangeException for a value outside its current range. For example,
                // a stored thread count of 2000 would fail against the designer's cap of 1500.
                // That exception reaches the catch, and the remaining spinners are left unloaded.
                repDaysInCacheNumericUpDown.Minimum = manager.Multicast_DaysInCacheOnRepRange.Minimum;
                repDaysInCacheNumericUpDown.Maximum = manager.Multicast_DaysInCacheOnRepRange.Maximum;
                repDaysInCacheNumericUpDown.Increment = manager.Multicast_DaysInCacheOnRepRange.Increment;
                repDaysInCacheNumericUpDown.Value = manager.Multicast_DaysInCacheOnRep;

                daysInCacheNumericUpDown.Minimum = manager.Multicast_DaysInCacheRange.Minimum;
                daysInCacheNumericUpDown.Maximum = manager.Multicast_DaysInCacheRange.Maximum;
                daysInCacheNumericUpDown.Increment = manager.Multicast_DaysInCacheRange.Increment;
                daysInCacheNumericUpDown.Value = manager.Multicast_DaysInCache;

                mcThreadLimitNumericUpDown.Minimum = manager.Multicast_MaxThreadsRange.Minimum;
                mcThreadLimitNumericUpDown.Maximum = manager.Multicast_MaxThreadsRange.Maximum;
                mcThreadLimitNumericUpDown.Increment = manager.Multicast_MaxThreadsRange.Increment;
                mcThreadLimitNumericUpDown.Value = manager.Multicast_MaxThreads;

                mcFailedThreadLimitNumericUpDown.Minimum = manager.Multicast_FailedMachineLimitRange.Minimum;
                mcFailedThreadLimitNumericUpDown.Maximum = manager.Multicast_FailedMachineLimitRange.Maximum;
                mcFailedThreadLimitNumericUpDown.Increment = manager.Multicast_FailedMachineLimitRange.Increment;
                mcFailedThreadLimitNumericUpDown.Value = manager.Multicast_FailedMachineLimit;

                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception loading " + this.ToString() + " options " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gets the HelpID associated with this panel.
        /// </summary>
        public override HelpIDs HelpID
        {
            get
            {
                return HelpIDs.MulticastLimits;
            }
        }

        private void EnableAllControls(bool enable) 
        {
            // Only direct children of the panel are toggled. Here those are all the labels and
            // spinners, so the labels grey out together with the inputs.
            foreach (Control c in this.Controls) 
            {
                c.Enabled = enable;
            }
        }

        /// <summary>
        /// Called when the panel is shown.
        /// </summary>
        public override void ShowPanel()
        {
            // Controls are enabled only when a load has cached a manager and multicast is on;
            // before any load they are all disabled.
            EnableAllControls(_manager != null && _manager.MulticastEnabled);
            this.Show();
        }

		/// <summary>
		/// Gets the name of this panel in the tree.
		/// </summary>
        public override string TreeNodeName
        {
            get
            {
                // The string is looked up on every read, so the tree shows whichever translation
                // L10n returns at that moment.
                return L10n.GetString("DeliveryMethodPages.MulticastLimits");
            }
        }
	}
}
