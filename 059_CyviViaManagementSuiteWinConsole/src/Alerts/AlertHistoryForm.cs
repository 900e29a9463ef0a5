/*
 * Hosts the native alert-history control in a console tool window laid out from resources, and
 * offers it each keyboard message before Windows Forms processes it.
 */
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Alerts
{
	/// <summary>
	/// Summary description for AlertHistoryForm.
	/// </summary>
	public class AlertHistoryForm : CyviVia.ManagementSuite.WinConsole.Tools.ToolForm
	{
		private AxAlertHistoryLib.AxAlertHistory axAlertHistory1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AlertHistoryForm()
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
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
		{
			if(this.axAlertHistory1 != null)
			{
				// The AxQDTools does not process Keys.Tab correctly by itself.
				if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Alt) != System.Windows.Forms.Keys.Alt)
				{
					// The handle, wParam and lParam are converted through int before uint. A
					// nonzero reply means the control consumed the message. While Alt is held, the
					// message is never offered to the control.
					return 0 != this.axAlertHistory1.AxPreTranslateMessage((uint)((int)msg.HWnd), (uint)msg.Msg, (uint)((int)msg.WParam), (uint)((int)msg.LParam));
				}
			}
			return false;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlertHistoryForm));
			this.axAlertHistory1 = new AxAlertHistoryLib.AxAlertHistory();
			((System.ComponentModel.ISupportInitialize)(this.axAlertHistory1)).BeginInit();
			this.SuspendLayout();
			// 
			// axAlertHistory1
			// 
			this.axAlertHistory1.AccessibleDescription = resources.GetString("axAlertHistory1.AccessibleDescription");
			this.axAlertHistory1.AccessibleName = resources.GetString("axAlertHistory1.AccessibleName");
			this.axAlertHistory1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("axAlertHistory1.Anchor")));
			this.axAlertHistory1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("axAlertHistory1.BackgroundImage")));
			this.axAlertHistory1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("axAlertHistory1.Dock")));
			this.axAlertHistory1.Enabled = ((bool)(resources.GetObject("axAlertHistory1.Enabled")));
			this.axAlertHistory1.Font = ((System.Drawing.Font)(resources.GetObject("axAlertHistory1.Font")));
			this.axAlertHistory1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("axAlertHistory1.ImeMode")));
			this.axAlertHistory1.Location = ((System.Drawing.Point)(resources.GetObject("axAlertHistory1.Location")));
			this.axAlertHistory1.Name = "axAlertHistory1";
			this.axAlertHistory1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axAlertHistory1.OcxState")));
			this.axAlertHistory1.RightToLeft = ((bool)(resources.GetObject("axAlertHistory1.RightToLeft")));
			this.axAlertHistory1.Size = ((System.Drawing.Size)(resources.GetObject("axAlertHistory1.Size")));
			this.axAlertHistory1.TabIndex = ((int)(resources.GetObject("axAlertHistory1.TabIndex")));
			this.axAlertHistory1.Text = resources.GetString("axAlertHistory1.Text");
			this.axAlertHistory1.Visible = ((bool)(resources.GetObject("axAlertHistory1.Visible")));
			// 
			// AlertHistoryForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.axAlertHistory1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "AlertHistoryForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			((System.ComponentModel.ISupportInitialize)(this.axAlertHistory1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
