/*
 * Gives the HPUX variant of the Unix agent settings page its help topic and default options: of
 * the four agent options set here, only checkBoxVulscan stays enabled and checked, while the
 * others are unchecked and disabled. The base class decides when SetDefaults runs.
 */
using System.ComponentModel;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole.Help;

using System.Resources;
using CyviVia.ManagementSuite.Diagnostics;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for HPUXConfigurationSettings.
	/// </summary>
	public class HPUXConfigurationSettings : NixConfigurationSettings
	{
        private System.ComponentModel.IContainer components;

		public HPUXConfigurationSettings()
			: base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Replaces the help topic only after designer setup has run.
			this.CurrentHelpID = CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ClientCfgNixHPUXSettings; 
		}

		protected override void SetDefaults()
		{
			this.checkBoxRemoteControl.Enabled = false;
			this.checkBoxRemoteControl.Checked = false;

			this.checkBoxSoftwareDistribution.Enabled = false;
			this.checkBoxSoftwareDistribution.Checked = false; 

			this.checkBoxVulscan.Enabled = true;
			this.checkBoxVulscan.Checked = true;

			this.checkBoxMonitoring.Enabled = false;
			this.checkBoxMonitoring.Checked = false;

			// Only when the registry check enables the map agent is cb64bit shown, and then it is
			// always disabled; otherwise its visibility is left as the base class set it.
			if (MapAgentRegistryCheck.EnableMapAgent.Value)
			{
				this.cb64bit.Visible = true;		
				this.cb64bit.Enabled = false;
			}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
