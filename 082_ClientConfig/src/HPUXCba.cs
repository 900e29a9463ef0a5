/*
 * HP-UX page built on NixCBA; it only assigns the help ID for this tab and creates an empty
 * component container that Dispose releases.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	public class HPUXCba : NixCBA
	{
		System.ComponentModel.IContainer components;
		public HPUXCba()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			CurrentHelpID = HelpIDs.ClientConfig_HPUXCbaTab;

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
