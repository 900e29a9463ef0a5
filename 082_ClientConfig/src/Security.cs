/*
 * Placeholder security panel with no controls: loading and OK always succeed without doing
 * anything, and the panel only supplies its help ID and a tree name read from the assembly's
 * resources.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for Security.
	/// </summary>
	internal class Security : ClientConfigPanelObject
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Security()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		}
		#endregion

		/// <summary>
		/// Nothing is loaded or saved here, so both OnLoad and OnOk report success unconditionally.
		/// </summary>
		public override bool OnLoad()
		{
			return true;
		}


		public override bool OnOk()
		{
			return true;
		}

		public override HelpIDs HelpID
		{
			get { return HelpIDs.SecurityHelpId; }
		}

		public override string TreeNodeName
		{
			get
			{
				// The name shown in the console tree comes from the "Security.Name" key in the
				// same resource set that ApmPortalConfig reads.
				ResourceManager sl = new ResourceManager("ClientConfig.Resource1", Assembly.GetExecutingAssembly());
				return sl.GetString("Security.Name");
			}
		}
	}
}
