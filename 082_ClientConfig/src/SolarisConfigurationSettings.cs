/*
 * Solaris page of the Unix agent settings, built on NixConfigurationSettings with its own help ID
 * and defaults. SetDefaults turns off every component option except Vulscan, which it leaves
 * enabled and checked.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	public class SolarisConfigurationSettings : NixConfigurationSettings
	{
		System.ComponentModel.IContainer components;

		public SolarisConfigurationSettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			CurrentHelpID = HelpIDs.ClientConfig_SolarisConfigurationSettingsTab;

		}

		/// <summary>
		/// Remote control, software distribution and monitoring are disabled and unchecked. The
		/// cb64bit box is shown, disabled, only when the EnableMapAgent registry value is true;
		/// otherwise its visibility is left as it was.
		/// </summary>
		protected override void SetDefaults()
		{
			checkBoxRemoteControl.Enabled = false;
			checkBoxRemoteControl.Checked = false;
			checkBoxSoftwareDistribution.Enabled = false;
			checkBoxSoftwareDistribution.Checked = false;
			checkBoxVulscan.Enabled = true;
			checkBoxVulscan.Checked = true;
			checkBoxMonitoring.Enabled = false;
			checkBoxMonitoring.Checked = false;

			// If the 64 enable registry is set, we show enable/disable
			if (MapAgentRegistryCheck.EnableMapAgent.Value
				== true)
			{
				cb64bit.Visible = true;
				cb64bit.Enabled = false;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
	}
}
