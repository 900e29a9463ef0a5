/*
 * Shows the native agent-discovery control in a fixed-size dialog and records each machine it
 * reports in the database. For every AddMachineToDatabase event, a machine record is built from
 * the event fields and written through TaskApi. Successful writes are counted in MachinesAdded,
 * which a caller can read after the dialog closes. The dialog closes itself when the control's
 * CreateWindow event carries an lParam of -1. A static LogInitializer points the rolling log at a
 * file under the setup log folder before the class is first used.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using RollingLog = CyviVia.ManagementSuite.Diagnostics.RollingLog;

namespace CyviVia.ManagementSuite.WinConsole.Tools.AgentDiscovery
{
	/// <summary>
	/// Summary description for AgentDiscoveryForm.
	/// </summary>
	public class AgentDiscoveryForm : System.Windows.Forms.Form
	{
		private AxCBADISCLib.AxCbaDisc axCbaDisc1;
		/// <summary>
		/// Incremented only when UpdateMachineInDb returns a positive result; failures are logged,
		/// not counted.
		/// </summary>
		protected int _machinesAdded;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public int MachinesAdded
		{
			get {
				return _machinesAdded;
			}
		}
		/// <summary>
		/// The window size adds the frame (outer size minus client size) to the control's size; for
		/// example, a 452x458 control with frame differences of 8 and 27 pixels gives a 460x485
		/// window.
		/// </summary>
		public AgentDiscoveryForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// 	Set Size so that ClientSize is the same as the size of the OCX.  The OCX reports it's
			// 	TrueSize as being bigger than the actual pixel region to allow for extenders.
			this.Size = new System.Drawing.Size( this.axCbaDisc1.Size.Width + this.Size.Width - this.ClientRectangle.Width,
				this.axCbaDisc1.Size.Height + this.Size.Height - this.ClientRectangle.Height );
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( AgentDiscoveryForm ) );
			this.axCbaDisc1 = new AxCBADISCLib.AxCbaDisc();
			((System.ComponentModel.ISupportInitialize)(this.axCbaDisc1)).BeginInit();
			this.SuspendLayout();
			// 
			// axCbaDisc1
			// 
			this.axCbaDisc1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axCbaDisc1.Enabled = true;
			this.axCbaDisc1.Location = new System.Drawing.Point(0, 0);
			this.axCbaDisc1.Name = "axCbaDisc1";
			this.axCbaDisc1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axCbaDisc1.OcxState")));
			this.axCbaDisc1.RightToLeft = false;
			this.axCbaDisc1.Size = new System.Drawing.Size(452, 458);
			this.axCbaDisc1.TabIndex = 0;
			this.axCbaDisc1.CreateWindow += new AxCBADISCLib._DCbaDiscEvents_CreateWindowEventHandler(this.axCbaDisc1_CreateWindow);
			this.axCbaDisc1.AddMachineToDatabase += new AxCBADISCLib._DCbaDiscEvents_AddMachineToDatabaseEventHandler(this.axCbaDisc1_AddMachineToDatabase);
			// 
			// AgentDiscoveryForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(452, 458);
			this.Controls.Add(this.axCbaDisc1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AgentDiscoveryForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "CBA Discovery";
			((System.ComponentModel.ISupportInitialize)(this.axCbaDisc1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		public class LogInitializer
		{
			public LogInitializer()
			{
				try
				{
					// For a process at dir\tool.exe, modulePath is dir\tool.exe.log and logName is
					// tool.exe.log; if there is no backslash, LastIndexOf returns -1 and the whole
					// string is kept.
					string modulePath = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + ".log";
					int lastSlash = modulePath.LastIndexOf( "\\" );
					string logName = modulePath.Substring( lastSlash + 1 );
					RollingLog.LogPath = System.IO.Path.Combine( Utility.SetupPath, @"log\" + logName );
				}
				catch( System.Exception e )
				{
					// Catching here keeps a failure out of static initialization, so the form type
					// stays usable and the error is only logged.
					RollingLog.Log( "Unable to set log path " + e.ToString() );
				}
			}
		}
		/// <summary>
		/// The static initializer runs once, before the first use of AgentDiscoveryForm, so the log
		/// path is set before any handler writes to the log.
		/// </summary>
		private static LogInitializer logInitializer = new LogInitializer();

		private void axCbaDisc1_CreateWindow(object sender, AxCBADISCLib._DCbaDiscEvents_CreateWindowEvent e)
		{
			if( e.lParam == -1 )
			{
				// We are done scanning. Close the window.
				this.Close();
			}
		}

		public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
		{
			if( this.axCbaDisc1 != null )
			{
				uint lParam = (uint)msg.LParam;
				uint wParam = (uint)msg.WParam;
                uint hwnd = (uint)msg.HWnd;
                uint m = (uint)msg.Msg;
                // Every message goes to the control here, whether or not Alt is held.
                return 0 != this.axCbaDisc1.AxPreTranslateMessage(hwnd, m, wParam, lParam);
			}
			return false;
		}

		private void axCbaDisc1_AddMachineToDatabase(object sender, AxCBADISCLib._DCbaDiscEvents_AddMachineToDatabaseEvent e)
		{
			TaskApi taskApi = new TaskApi();

            CyviVia.ManagementSuite.Database.MACHINE_DATA machineData = new MACHINE_DATA();
            machineData.szHostName = e.name;
			machineData.szDisplayName = e.name;
			machineData.szDeviceID = e.deviceID;
			machineData.szMACAddress = e.mac;
			machineData.szIP = e.ipAddress;
			machineData.szType = "Computer";
			machineData.szScanType = "Discovered";
			machineData.szInventoryServer = "CBA Discovered";
			machineData.szIPSubnetMask = e.subnetMask;

			// A result of zero or less counts as a failure to add the machine.
			long result = taskApi.UpdateMachineInDb( machineData );
            if (result <= 0)
            {
                RollingLog.Log("CBA Discovery: Failed to add {0} to the database", machineData.szDisplayName);
            }
            else
            {
                _machinesAdded++;
            }
		}
	}
}
