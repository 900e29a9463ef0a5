/*
 * Solaris page built on NixCBA; it only assigns CurrentHelpID and creates an empty component
 * container that Dispose releases.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	public class SolarisCba : NixCBA
	{
		System.ComponentModel.IContainer components;
		public SolarisCba()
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
