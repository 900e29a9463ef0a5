/*
 * Creates a job that resets replicators to default replication behaviour. On OK, the chosen radio
 * button decides which replicators are added as targets. The task name, template arguments and the
 * scheduled/policy choices then go to CreateSimpleVulscanJob with the ChangeSettings template. If
 * creation does not report success, the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CyviVia.ManagementSuite.PatchManagement;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
	public class ApplySettingsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        private GroupBox groupBoxTaskType;
		private CheckBox checkBoxScheduledJob;
        private CheckBox checkBoxPolicy;
        private TextBox TaskName;
        private Label labelTaskName;
        private Button buttonHelp;
        private Button buttonCancel;
        private Button buttonOk;
        private GroupBox groupBox1;
        private RadioButton radioButtonAllOutOfDate;
        private RadioButton radioButtonNotReporting;
        private RadioButton radioButtonNoTargets;

		public ApplySettingsForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		private void buttonOk_Click(object sender, System.EventArgs e)
		{			
			// Command-line arguments passed to the job template; they are the same for every
			// target choice.
			string templateArguments = @"/changebehaviors /replicationbehavior=default";

            List<int> additionalItemsToScan = new List<int>();
            // The no-targets choice leaves the list empty. The other two choices filter all
            // replicators by their SettingsApplied text.
            if (radioButtonAllOutOfDate.Checked || radioButtonNotReporting.Checked)
            {
                List<ComputerWithNoGroupMenuOptions> replicatorList = ReplicatorsNode.GetAllReplicators();

                foreach (ComputerWithNoGroupMenuOptions replNode in replicatorList)
                {
                    if (radioButtonAllOutOfDate.Checked)
                    {
                        // This takes every replicator whose status is not the Yes string, so it
                        // also includes the not-reporting ones that the next branch selects alone.
                        if (Strings.SettingsApplied_Yes != replNode.SettingsApplied)
                            additionalItemsToScan.Add(replNode.ID);
                    }
                    else if (radioButtonNotReporting.Checked)
                    {
                        if (Strings.SettingsApplied_NoNotReported == replNode.SettingsApplied)
                            additionalItemsToScan.Add(replNode.ID);
                    }
                }
            }

            int results = ScheduleVulnerabilityScan.CreateSimpleVulscanJob(this.TaskName.Text, templateArguments,
				this.checkBoxScheduledJob.Checked, this.checkBoxPolicy.Checked,"ApplyReplication", "ChangeSettings.template", false, additionalItemsToScan);
			// A positive result lets the OK button's DialogResult close the form.
			if(results > 0)
			{
				return;
			}

			// Resetting DialogResult to None cancels the close that the OK button would trigger,
			// so the user can change the inputs and retry.
			this.DialogResult = DialogResult.None;			
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			CyviVia.ManagementSuite.WinConsole.Help.HelpApi.Help.ShowHelp(CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.id_App_ApplySettingsDialog);	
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
			base.Dispose(disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplySettingsForm));
            this.groupBoxTaskType = new System.Windows.Forms.GroupBox();
            this.checkBoxScheduledJob = new System.Windows.Forms.CheckBox();
            this.checkBoxPolicy = new System.Windows.Forms.CheckBox();
            this.TaskName = new System.Windows.Forms.TextBox();
            this.labelTaskName = new System.Windows.Forms.Label();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.radioButtonAllOutOfDate = new System.Windows.Forms.RadioButton();
            this.radioButtonNotReporting = new System.Windows.Forms.RadioButton();
            this.radioButtonNoTargets = new System.Windows.Forms.RadioButton();
            this.groupBoxTaskType.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxTaskType
            // 
            this.groupBoxTaskType.Controls.Add(this.checkBoxScheduledJob);
            this.groupBoxTaskType.Controls.Add(this.checkBoxPolicy);
            resources.ApplyResources(this.groupBoxTaskType, "groupBoxTaskType");
            this.groupBoxTaskType.Name = "groupBoxTaskType";
            this.groupBoxTaskType.TabStop = false;
            // 
            // checkBoxScheduledJob
            // 
            resources.ApplyResources(this.checkBoxScheduledJob, "checkBoxScheduledJob");
            this.checkBoxScheduledJob.Name = "checkBoxScheduledJob";
            // 
            // checkBoxPolicy
            // 
            resources.ApplyResources(this.checkBoxPolicy, "checkBoxPolicy");
            this.checkBoxPolicy.Name = "checkBoxPolicy";
            // 
            // TaskName
            // 
            resources.ApplyResources(this.TaskName, "TaskName");
            this.TaskName.Name = "TaskName";
            // 
            // labelTaskName
            // 
            resources.ApplyResources(this.labelTaskName, "labelTaskName");
            this.labelTaskName.Name = "labelTaskName";
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.radioButtonNoTargets);
            this.groupBox1.Controls.Add(this.radioButtonNotReporting);
            this.groupBox1.Controls.Add(this.radioButtonAllOutOfDate);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // radioButtonAllOutOfDate
            // 
            resources.ApplyResources(this.radioButtonAllOutOfDate, "radioButtonAllOutOfDate");
            this.radioButtonAllOutOfDate.Name = "radioButtonAllOutOfDate";
            this.radioButtonAllOutOfDate.UseVisualStyleBackColor = true;
            // 
            // radioButtonNotReporting
            // 
            resources.ApplyResources(this.radioButtonNotReporting, "radioButtonNotReporting");
            this.radioButtonNotReporting.Name = "radioButtonNotReporting";
            this.radioButtonNotReporting.UseVisualStyleBackColor = true;
            // 
            // radioButtonNoTargets
            // 
            resources.ApplyResources(this.radioButtonNoTargets, "radioButtonNoTargets");
            this.radioButtonNoTargets.Checked = true;
            this.radioButtonNoTargets.Name = "radioButtonNoTargets";
            this.radioButtonNoTargets.TabStop = true;
            this.radioButtonNoTargets.UseVisualStyleBackColor = true;
            // 
            // ApplySettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBoxTaskType);
            this.Controls.Add(this.TaskName);
            this.Controls.Add(this.labelTaskName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ApplySettingsForm";
            this.groupBoxTaskType.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
