/*
 * Solaris inventory panel that takes all of its controls and behavior from NixInventory. It adds
 * only an empty component container and its own help topic.
 */
using System.ComponentModel;
using System.Resources;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for Solaris.
	/// </summary>
	public class SolarisInventory : NixInventory
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public SolarisInventory() : base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Overrides the help topic the base sets up, pointing it at the agent profile
			// inventory page.
			CurrentHelpID = (CyviVia.ManagementSuite.WinConsole.Help.HelpIDs)HelpIDs.AgentProfile_Inventory;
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

		#region Component Designer generated code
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
