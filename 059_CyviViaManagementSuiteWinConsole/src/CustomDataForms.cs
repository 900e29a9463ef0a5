/*
 * Hosts a native data-form control inside a console tool window and passes keyboard messages to
 * it. Before each message is pre-translated, the window checks the current user's view, edit and
 * deploy rights through MainForm.NTUser and sends them to the control as 1 or 0 flags. When the
 * control raises RefreshTasklog, the window looks up the task scheduler tool and asks it to select
 * the reported task.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Diagnostics;
using static CyviVia.ManagementSuite.WinConsole.Global;
using CyviVia.ManagementSuite.WinConsole.Users;

namespace CyviVia.ManagementSuite.WinConsole.Tools
{
	/// <summary>
	/// Summary description for CustomDataForms.
	/// </summary>
	public class CustomDataForms : CyviVia.ManagementSuite.WinConsole.Tools.ToolForm
	{
		/// <summary>
		/// The hosted control is created in InitializeComponent, which also wires its
		/// RefreshTasklog event to the handler below.
		/// </summary>
		private AxLDCCFGLib.AxLDccfg axLDccfg1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CustomDataForms()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Looks the scheduler up by its full type name on every event; if that tool is absent or
		/// does not implement IScheduler, the as cast yields null and the event is ignored.
		/// </summary>
		private void RefreshTasklog(object sender, AxLDCCFGLib._DLDccfgEvents_RefreshTasklogEvent e)
		{
            IScheduler scheduler = CyviVia.ManagementSuite.WinConsole.FormMain.GetTool("CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm") as IScheduler;
            if (scheduler != null)
            {
                scheduler.SelectTask(e.taskID);
            }
		}
        /// <summary>
        /// Each argument is a 1 or 0 flag in the order view, edit, deploy; for example, a user
        /// holding only the view right sends (1, 0, 0).
        /// </summary>
        public void AssignRights(int allowView,int allowEdit,int allowDeploy)
        {
            this.axLDccfg1.GetRBAValues(allowView, allowEdit, allowDeploy);
        }

        /// <summary>
        /// Rights are recomputed and pushed to the control on every pre-processed message, so a
        /// change in the user's rights reaches the control at the next message.
        /// </summary>
        public override bool PreProcessMessage(ref Message msg)
        {

            if(this.axLDccfg1 != null)
            {
                int canView = 0;
                int canEdit = 0;
                int canDepoly = 0;
                if (CheckRBARight(DALSALORRights.CustomDataFormsView))
                {
                    canView = 1;
                }
                if (CheckRBARight(DALSALORRights.CustomDataFormsEdit))
                {
                    canEdit = 1;
                }
                if (CheckRBARight(DALSALORRights.CustomDataFormsDeploy))
                {
                    canDepoly = 1;
                }
                // Any exception the control throws while taking the rights is caught, so the
                // message is still offered to the control below.
                try
                {
                    AssignRights(canView, canEdit, canDepoly);
                }
                catch (Exception ex)
                {
                    string s = ex.Message;
                }
                // The AxQDTools does not process Keys.Tab correctly by itself.
                if ((ModifierKeys & Keys.Alt) != Keys.Alt)
                {
                    // A nonzero reply means the control handled the message and normal Windows
                    // Forms processing stops; with Alt held the control is skipped and false is
                    // returned.
                    return 0 != this.axLDccfg1.AxPreTranslateMessage((uint)msg.HWnd, (uint)msg.Msg, (uint)msg.WParam, (uint)msg.LParam);
                }
            }
            return false;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( CustomDataForms ) );
			this.axLDccfg1 = new AxLDCCFGLib.AxLDccfg();
			((System.ComponentModel.ISupportInitialize)(this.axLDccfg1)).BeginInit();
			this.SuspendLayout();
			// 
			// axLDccfg1
			// 
			this.axLDccfg1.AccessibleDescription = resources.GetString("axLDccfg1.AccessibleDescription");
			this.axLDccfg1.AccessibleName = resources.GetString("axLDccfg1.AccessibleName");
			this.axLDccfg1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("axLDccfg1.Anchor")));
			this.axLDccfg1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("axLDccfg1.BackgroundImage")));
			this.axLDccfg1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("axLDccfg1.Dock")));
			this.axLDccfg1.Enabled = ((bool)(resources.GetObject("axLDccfg1.Enabled")));
			this.axLDccfg1.Font = ((System.Drawing.Font)(resources.GetObject("axLDccfg1.Font")));
			this.axLDccfg1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("axLDccfg1.ImeMode")));
			this.axLDccfg1.Location = ((System.Drawing.Point)(resources.GetObject("axLDccfg1.Location")));
			this.axLDccfg1.Name = "axLDccfg1";
			this.axLDccfg1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axLDccfg1.OcxState")));
			this.axLDccfg1.RightToLeft = ((bool)(resources.GetObject("axLDccfg1.RightToLeft")));
			this.axLDccfg1.Size = ((System.Drawing.Size)(resources.GetObject("axLDccfg1.Size")));
			this.axLDccfg1.TabIndex = ((int)(resources.GetObject("axLDccfg1.TabIndex")));
			this.axLDccfg1.Text = resources.GetString("axLDccfg1.Text");
			this.axLDccfg1.Visible = ((bool)(resources.GetObject("axLDccfg1.Visible")));
			this.axLDccfg1.RefreshTasklog += new AxLDCCFGLib._DLDccfgEvents_RefreshTasklogEventHandler(this.RefreshTasklog);
			// 
			// CustomDataForms
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.axLDccfg1);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "CustomDataForms";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			((System.ComponentModel.ISupportInitialize)(this.axLDccfg1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Check for the specified RBA rights
        /// </summary>
        /// <param name="right">DALSALOR right required</param>
        /// <returns>true if user has right, false otherwise</returns>
        private bool CheckRBARight(DALSALORRights right)
        {
            // Wraps the one right in a single-element array because CheckRights takes a set of
            // rights.
            NTUser user = MainForm.NTUser;
            return user.CheckRights(new DALSALORRights[] { right });
        }
	}
}
