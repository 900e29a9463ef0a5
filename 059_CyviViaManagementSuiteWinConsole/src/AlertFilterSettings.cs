/*
 * Implements IAlertFilterSettings by holding a native alert-filter control on a form that is
 * created disabled. DisplaySettingsDialog passes the application name and caption to the control
 * and returns its integer result unchanged.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxAlertFilterLib;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
	/// <summary>
	/// Summary description for AlertFilterSettings.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Form")]
	public class AlertFilterSettings : System.Windows.Forms.Form, IAlertFilterSettings
	{
		private AxAlertFilterLib.AxAlertFilter axAlertFilter1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AlertFilterSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The control exists as soon as the constructor has run, because InitializeComponent
		/// creates it; the integer is returned exactly as the control gives it.
		/// </summary>
		public int DisplaySettingsDialog(string appName, string caption)
		{
			return this.axAlertFilter1.DisplaySettingsDialog(appName, caption);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlertFilterSettings));
			this.axAlertFilter1 = new AxAlertFilterLib.AxAlertFilter();
			((System.ComponentModel.ISupportInitialize)(this.axAlertFilter1)).BeginInit();
			this.SuspendLayout();
			// 
			// axAlertFilter1
			// 
			this.axAlertFilter1.Enabled = true;
			this.axAlertFilter1.Location = new System.Drawing.Point(96, 96);
			this.axAlertFilter1.Name = "axAlertFilter1";
			this.axAlertFilter1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAlertFilter1.OcxState")));
			this.axAlertFilter1.Size = new System.Drawing.Size(100, 50);
			this.axAlertFilter1.TabIndex = 0;
			// 
			// AlertFilterSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.axAlertFilter1);
			this.Enabled = false;
			this.Name = "AlertFilterSettings";
			this.Text = "AlertFilterSettings";
			((System.ComponentModel.ISupportInitialize)(this.axAlertFilter1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
