/*
 * Lays out the replication task dialog. It has a task name box, task type check boxes for a
 * scheduled job and a policy, and target check boxes for replicators and preferred servers, plus
 * OK, Cancel and Help buttons. OK carries DialogResult.OK and is the accept button, so the dialog
 * closes after its click handler unless that handler resets DialogResult. Cancel is the cancel
 * button.
 */
namespace CyviVia.ManagementSuite.FileReplUI
{
    partial class ReplicateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only on an explicit dispose and only when it exists.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplicateForm));
            this.groupBoxTaskType = new System.Windows.Forms.GroupBox();
            this.checkBoxScheduledJob = new System.Windows.Forms.CheckBox();
            this.checkBoxPolicy = new System.Windows.Forms.CheckBox();
            this.TaskName = new System.Windows.Forms.TextBox();
            this.labelTaskName = new System.Windows.Forms.Label();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxPreferredServers = new System.Windows.Forms.CheckBox();
            this.checkBoxAddReplicators = new System.Windows.Forms.CheckBox();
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
            this.groupBox1.Controls.Add(this.checkBoxPreferredServers);
            this.groupBox1.Controls.Add(this.checkBoxAddReplicators);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // checkBoxPreferredServers
            // 
            resources.ApplyResources(this.checkBoxPreferredServers, "checkBoxPreferredServers");
            this.checkBoxPreferredServers.Name = "checkBoxPreferredServers";
            this.checkBoxPreferredServers.CheckedChanged += new System.EventHandler(this.checkBoxPreferredServers_CheckedChanged);
            // 
            // checkBoxAddReplicators
            // 
            resources.ApplyResources(this.checkBoxAddReplicators, "checkBoxAddReplicators");
            this.checkBoxAddReplicators.Name = "checkBoxAddReplicators";
            // 
            // ReplicateForm
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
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
            this.Name = "ReplicateForm";
            this.groupBoxTaskType.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxTaskType;
        private System.Windows.Forms.CheckBox checkBoxScheduledJob;
        private System.Windows.Forms.CheckBox checkBoxPolicy;
        /// <summary>
        /// Its text becomes the task name passed when the task is created.
        /// </summary>
        private System.Windows.Forms.TextBox TaskName;
        private System.Windows.Forms.Label labelTaskName;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxAddReplicators;
        /// <summary>
        /// Changing its check state raises the truncation warning handler.
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxPreferredServers;
    }
}
