/*
 * Lets the user choose how a task starts automatically, but only when the task's core sync is
 * enabled; otherwise OnLoad drops the page. Each combo box index stands for an
 * ETask.AutoStartOptions value. InitializeControls selects the task's current value and shows the
 * default option in a read-only box, and OnOk writes the selection back to the task's ETask.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;



namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Summary description for AutoStartOptions.
	/// </summary>
	public class AutoStartOptions : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.ComboBox comboBoxSyncStartTime;
		private System.Windows.Forms.GroupBox groupBoxStartTimeSync;
		private System.Windows.Forms.TextBox textBoxDefaultSyncOption;
		private System.Windows.Forms.Label label1;

		/// <summary>
		/// Both properties read through the panel manager on every call, so they need a
		/// ScheduledTaskPanelManager host.
		/// </summary>
		protected ETask ThisTask { get{ return (this.PanelManager as ScheduledTaskPanelManager).Task._eTask; } }
		protected bool IsAutoStartEnabled { get{ return this.ThisTask.IsCoreSyncEnabled();}}
		
		public AutoStartOptions()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		
		#region Private Methods
		
		protected void LocalizeComponent()
		{
		}
		public override bool OnLoad()
		{
			// Setting UsePanel to false and returning false removes the page and skips setting up
			// its controls.
			if(this.IsAutoStartEnabled == false)
			{
				this.UsePanel = false;
				return false;
			}

			LocalizeComponent();
			InitializeControls();
			return true;
		}
		/// <summary>
		/// Save useful stuff with the ETask object
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				// Math.Max turns an empty selection of -1 into 0, so with nothing chosen the first
				// enum value is saved; if the assignment throws, DoNotStartNow is stored instead.
				this.ThisTask.AutoStartOpts = (ETask.AutoStartOptions) Math.Max(comboBoxSyncStartTime.SelectedIndex, 0);
			}
			catch
			{
				this.ThisTask.AutoStartOpts = ETask.AutoStartOptions.DoNotStartNow;
			}

			return true;
		}
		public override string TreeNodeName
		{
			get{ return L10n.GetString("TaskDialog.AutoStartPage.Title");}
		}
		public override CyviVia.ManagementSuite.WinConsole.Help.HelpIDs HelpID
		{
			get{ return HelpIDs.IDH_ScheduledTasks_AutostartPanel;}
		}

		protected void InitializeControls()
		{
			//let the index match the enumerator containment
			try
			{
				// The combo holds four items, so a stored value outside 0 to 3 throws and the
				// catch falls back to the first item; for example, a stored value of 5 shows item
				// 0.
				comboBoxSyncStartTime.SelectedIndex = (int)this.ThisTask.AutoStartOpts;
			}
			catch
			{
				comboBoxSyncStartTime.SelectedIndex = 0;
			}

			// The default index is floored at 1, so a default of 0 displays item 1, while a
			// default of 2 displays item 2.
			textBoxDefaultSyncOption.Text = comboBoxSyncStartTime.Items[Math.Max(1, (int)ETask.GetDefaultAutoStartOption(true))].ToString();

		}
		#endregion

		#region Component Designer generated code
		
		#region Public Methods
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


		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoStartOptions));
			this.helpLabel = new System.Windows.Forms.Label();
			this.comboBoxSyncStartTime = new System.Windows.Forms.ComboBox();
			this.groupBoxStartTimeSync = new System.Windows.Forms.GroupBox();
			this.textBoxDefaultSyncOption = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxStartTimeSync.SuspendLayout();
			this.SuspendLayout();
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.helpLabel, "helpLabel");
			this.helpLabel.Name = "helpLabel";
			// 
			// comboBoxSyncStartTime
			// 
			this.comboBoxSyncStartTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSyncStartTime.FormattingEnabled = true;
			this.comboBoxSyncStartTime.Items.AddRange(new object[] {
            resources.GetString("comboBoxSyncStartTime.Items"),
            resources.GetString("comboBoxSyncStartTime.Items1"),
            resources.GetString("comboBoxSyncStartTime.Items2"),
            resources.GetString("comboBoxSyncStartTime.Items3")});
			resources.ApplyResources(this.comboBoxSyncStartTime, "comboBoxSyncStartTime");
			this.comboBoxSyncStartTime.Name = "comboBoxSyncStartTime";
			// 
			// groupBoxStartTimeSync
			// 
			this.groupBoxStartTimeSync.Controls.Add(this.textBoxDefaultSyncOption);
			this.groupBoxStartTimeSync.Controls.Add(this.label1);
			this.groupBoxStartTimeSync.Controls.Add(this.comboBoxSyncStartTime);
			resources.ApplyResources(this.groupBoxStartTimeSync, "groupBoxStartTimeSync");
			this.groupBoxStartTimeSync.Name = "groupBoxStartTimeSync";
			this.groupBoxStartTimeSync.TabStop = false;
			// 
			// textBoxDefaultSyncOption
			// 
			resources.ApplyResources(this.textBoxDefaultSyncOption, "textBoxDefaultSyncOption");
			this.textBoxDefaultSyncOption.Name = "textBoxDefaultSyncOption";
			this.textBoxDefaultSyncOption.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// AutoStartOptions
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxStartTimeSync);
			this.Controls.Add(this.helpLabel);
			this.Name = "AutoStartOptions";
			this.groupBoxStartTimeSync.ResumeLayout(false);
			this.groupBoxStartTimeSync.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion


		
	}
}
