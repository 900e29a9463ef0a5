/*
 * Hosts the native boot-menu control in a console tool window. During construction it checks the
 * current user's rights and, if the check fails, calls the control with all-zero arguments. After
 * that it passes keyboard messages to the control unless Alt is held.
 */
using static CyviVia.ManagementSuite.WinConsole.Global;
using CyviVia.ManagementSuite.UserManagement.Business;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
	/// <summary>
	/// Summary description for PXEMenuForm.
	/// </summary>
	public class PxeMenuForm : CyviVia.ManagementSuite.WinConsole.Tools.ToolForm
	{
		private AxPXEMENULib.AxPxemenu axPxemenu2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PxeMenuForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if(this.axPxemenu2 != null)
			{
				// CheckRights receives a default-valued right and the boot-menu deploy right; the
				// call on the control runs only when the check returns false.
				if (!Global.MainForm.NTUser.CheckRights( new DALSALORRights[] { default(DALSALORRights), DALSALORRights.OSDeploymentDeploy }))
				// CBBootMenuSetDeployPermission(0, 0, 0)   =  All
				{
					this.axPxemenu2.AxPreTranslateMessage(0, 0, 0, 0);
				}
			}
		}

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

		public override bool PreProcessMessage(ref System.Windows.Forms.Message msg)
		{
			if(this.axPxemenu2 != null)
			{
				// The AxQDTools does not process Keys.Tab correctly by itself.
				if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Alt) != System.Windows.Forms.Keys.Alt)
				{
					// A nonzero reply marks the message as handled; otherwise, and whenever Alt is
					// held, false lets Windows Forms process it.
					return 0 != this.axPxemenu2.AxPreTranslateMessage((uint)msg.HWnd, (uint)msg.Msg, (uint)msg.WParam, (uint)msg.LParam);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( PxeMenuForm ) );
			this.axPxemenu2 = new AxPXEMENULib.AxPxemenu();
			((System.ComponentModel.ISupportInitialize)(this.axPxemenu2)).BeginInit();
			this.SuspendLayout();
			// 
			// axPxemenu2
			// 
			this.axPxemenu2.AccessibleDescription = resources.GetString("axPxemenu2.AccessibleDescription");
			this.axPxemenu2.AccessibleName = resources.GetString("axPxemenu2.AccessibleName");
			this.axPxemenu2.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("axPxemenu2.Anchor")));
			this.axPxemenu2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("axPxemenu2.BackgroundImage")));
			this.axPxemenu2.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("axPxemenu2.Dock")));
			this.axPxemenu2.Enabled = ((bool)(resources.GetObject("axPxemenu2.Enabled")));
			this.axPxemenu2.Font = ((System.Drawing.Font)(resources.GetObject("axPxemenu2.Font")));
			this.axPxemenu2.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("axPxemenu2.ImeMode")));
			this.axPxemenu2.Location = ((System.Drawing.Point)(resources.GetObject("axPxemenu2.Location")));
			this.axPxemenu2.Name = "axPxemenu2";
			this.axPxemenu2.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axPxemenu2.OcxState")));
			this.axPxemenu2.RightToLeft = ((bool)(resources.GetObject("axPxemenu2.RightToLeft")));
			this.axPxemenu2.Size = ((System.Drawing.Size)(resources.GetObject("axPxemenu2.Size")));
			this.axPxemenu2.TabIndex = ((int)(resources.GetObject("axPxemenu2.TabIndex")));
			this.axPxemenu2.Text = resources.GetString("axPxemenu2.Text");
			this.axPxemenu2.Visible = ((bool)(resources.GetObject("axPxemenu2.Visible")));
			// 
			// PxeMenuForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.axPxemenu2);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "PxeMenuForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			((System.ComponentModel.ISupportInitialize)(this.axPxemenu2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
