/*
 * Adapts the shared Unix inventory panel for HP-UX by giving it the HP-UX help ID; all loading and
 * saving come from the base class.
 */
using System.ComponentModel;
using System.Windows.Forms;


namespace ClientConfig
{
	public class HPUXInventory : NixInventory
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public HPUXInventory() : base()
		{
			InitializeComponent();
			// Set after the base constructor, replacing the default of 0 that HelpID would
			// otherwise return.
			CurrentHelpID = CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.HPUXInventory;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
