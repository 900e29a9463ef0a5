using CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
    partial class MaintenanceWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (true == disposing)
            {
                if (null != components)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaintenanceWindow));
            this.groupBoxMaintenanceWindow = new System.Windows.Forms.GroupBox();
            this.radioButtonEndAfter = new System.Windows.Forms.RadioButton();
            this.radioButtonRunUntilFinish = new System.Windows.Forms.RadioButton();
            this.comboBoxInterval = new System.Windows.Forms.ComboBox();
            this.numericUpDownTimeFrame = new System.Windows.Forms.NumericUpDown();
            this.groupBoxPreferredServers = new System.Windows.Forms.GroupBox();
            this.radioButtonSelectedServers = new System.Windows.Forms.RadioButton();
            this.radioButtonAllServers = new System.Windows.Forms.RadioButton();
            this.listViewCheckedServers = new System.Windows.Forms.ListView();
            this.columnHeaderServerName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.buttonUncheckAll = new System.Windows.Forms.Button();
            this.buttonCheckAll = new System.Windows.Forms.Button();
            this.labelRecurrenceInterval = new System.Windows.Forms.Label();
            this.labelFileReplTitle = new System.Windows.Forms.Label();
            this.groupBoxMaintenanceWindow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeFrame)).BeginInit();
            this.groupBoxPreferredServers.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMaintenanceWindow
            // 
            this.groupBoxMaintenanceWindow.Controls.Add(this.radioButtonEndAfter);
            this.groupBoxMaintenanceWindow.Controls.Add(this.radioButtonRunUntilFinish);
            this.groupBoxMaintenanceWindow.Controls.Add(this.comboBoxInterval);
            this.groupBoxMaintenanceWindow.Controls.Add(this.numericUpDownTimeFrame);
            resources.ApplyResources(this.groupBoxMaintenanceWindow, "groupBoxMaintenanceWindow");
            this.groupBoxMaintenanceWindow.Name = "groupBoxMaintenanceWindow";
            this.groupBoxMaintenanceWindow.TabStop = false;
            // 
            // radioButtonEndAfter
            // 
            resources.ApplyResources(this.radioButtonEndAfter, "radioButtonEndAfter");
            this.radioButtonEndAfter.Name = "radioButtonEndAfter";
            this.radioButtonEndAfter.TabStop = true;
            this.radioButtonEndAfter.UseVisualStyleBackColor = true;
            this.radioButtonEndAfter.CheckedChanged += new System.EventHandler(this.radioButtonEndAfter_CheckedChanged);
            // 
            // radioButtonRunUntilFinish
            // 
            resources.ApplyResources(this.radioButtonRunUntilFinish, "radioButtonRunUntilFinish");
            this.radioButtonRunUntilFinish.Name = "radioButtonRunUntilFinish";
            this.radioButtonRunUntilFinish.TabStop = true;
            this.radioButtonRunUntilFinish.UseVisualStyleBackColor = true;
            this.radioButtonRunUntilFinish.CheckedChanged += new System.EventHandler(this.radioButtonRunUntilFinish_CheckedChanged);
            // 
            // comboBoxInterval
            // 
            this.comboBoxInterval.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterval.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInterval, "comboBoxInterval");
            this.comboBoxInterval.Name = "comboBoxInterval";
            this.comboBoxInterval.SelectedIndexChanged += new System.EventHandler(this.comboBoxInterval_SelectedIndexChanged);
            // 
            // numericUpDownTimeFrame
            // 
            resources.ApplyResources(this.numericUpDownTimeFrame, "numericUpDownTimeFrame");
            this.numericUpDownTimeFrame.Name = "numericUpDownTimeFrame";
            this.numericUpDownTimeFrame.ValueChanged += new System.EventHandler(this.numericUpDownTimeFrame_ValueChanged);
            // 
            // groupBoxPreferredServers
            // 
            this.groupBoxPreferredServers.Controls.Add(this.radioButtonSelectedServers);
            this.groupBoxPreferredServers.Controls.Add(this.radioButtonAllServers);
            this.groupBoxPreferredServers.Controls.Add(this.listViewCheckedServers);
            this.groupBoxPreferredServers.Controls.Add(this.buttonUncheckAll);
            this.groupBoxPreferredServers.Controls.Add(this.buttonCheckAll);
            resources.ApplyResources(this.groupBoxPreferredServers, "groupBoxPreferredServers");
            this.groupBoxPreferredServers.Name = "groupBoxPreferredServers";
            this.groupBoxPreferredServers.TabStop = false;
            // 
            // radioButtonSelectedServers
            // 
            resources.ApplyResources(this.radioButtonSelectedServers, "radioButtonSelectedServers");
            this.radioButtonSelectedServers.Name = "radioButtonSelectedServers";
            this.radioButtonSelectedServers.TabStop = true;
            this.radioButtonSelectedServers.UseVisualStyleBackColor = true;
            this.radioButtonSelectedServers.CheckedChanged += new System.EventHandler(this.radioButtonSelectedServers_CheckedChanged);
            // 
            // radioButtonAllServers
            // 
            resources.ApplyResources(this.radioButtonAllServers, "radioButtonAllServers");
            this.radioButtonAllServers.Name = "radioButtonAllServers";
            this.radioButtonAllServers.TabStop = true;
            this.radioButtonAllServers.UseVisualStyleBackColor = true;
            this.radioButtonAllServers.CheckedChanged += new System.EventHandler(this.radioButtonAllServers_CheckedChanged);
            // 
            // listViewCheckedServers
            // 
            this.listViewCheckedServers.CheckBoxes = true;
            this.listViewCheckedServers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderServerName,
            this.columnHeaderDescription});
            this.listViewCheckedServers.HideSelection = false;
            resources.ApplyResources(this.listViewCheckedServers, "listViewCheckedServers");
            this.listViewCheckedServers.MultiSelect = false;
            this.listViewCheckedServers.Name = "listViewCheckedServers";
            this.listViewCheckedServers.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.listViewCheckedServers.UseCompatibleStateImageBehavior = false;
            this.listViewCheckedServers.View = System.Windows.Forms.View.Details;
            this.listViewCheckedServers.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewCheckedServers_ItemChecked);
            // 
            // columnHeaderServerName
            // 
            resources.ApplyResources(this.columnHeaderServerName, "columnHeaderServerName");
            // 
            // columnHeaderDescription
            // 
            resources.ApplyResources(this.columnHeaderDescription, "columnHeaderDescription");
            // 
            // buttonUncheckAll
            // 
            resources.ApplyResources(this.buttonUncheckAll, "buttonUncheckAll");
            this.buttonUncheckAll.Name = "buttonUncheckAll";
            this.buttonUncheckAll.UseVisualStyleBackColor = true;
            this.buttonUncheckAll.Click += new System.EventHandler(this.buttonUncheckAll_Click);
            // 
            // buttonCheckAll
            // 
            resources.ApplyResources(this.buttonCheckAll, "buttonCheckAll");
            this.buttonCheckAll.Name = "buttonCheckAll";
            this.buttonCheckAll.UseVisualStyleBackColor = true;
            this.buttonCheckAll.Click += new System.EventHandler(this.buttonCheckAll_Click);
            // 
            // labelRecurrenceInterval
            // 
            resources.ApplyResources(this.labelRecurrenceInterval, "labelRecurrenceInterval");
            this.labelRecurrenceInterval.Name = "labelRecurrenceInterval";
            // 
            // labelFileReplTitle
            // 
            resources.ApplyResources(this.labelFileReplTitle, "labelFileReplTitle");
            this.labelFileReplTitle.Name = "labelFileReplTitle";
            // 
            // MaintenanceWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelFileReplTitle);
            this.Controls.Add(this.labelRecurrenceInterval);
            this.Controls.Add(this.groupBoxPreferredServers);
            this.Controls.Add(this.groupBoxMaintenanceWindow);
            this.Name = "MaintenanceWindow";
            this.Controls.SetChildIndex(this.groupBoxMaintenanceWindow, 0);
            this.Controls.SetChildIndex(this.groupBoxPreferredServers, 0);
            this.Controls.SetChildIndex(this.labelRecurrenceInterval, 0);
            this.Controls.SetChildIndex(this.labelFileReplTitle, 0);
            this.groupBoxMaintenanceWindow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTimeFrame)).EndInit();
            this.groupBoxPreferredServers.ResumeLayout(false);
            this.groupBoxPreferredServers.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxMaintenanceWindow;
        internal System.Windows.Forms.NumericUpDown numericUpDownTimeFrame;
        internal System.Windows.Forms.ComboBox comboBoxInterval;
        private System.Windows.Forms.GroupBox groupBoxPreferredServers;
        private System.Windows.Forms.Button buttonUncheckAll;
        private System.Windows.Forms.Button buttonCheckAll;
        private System.Windows.Forms.RadioButton radioButtonRunUntilFinish;
        private System.Windows.Forms.RadioButton radioButtonEndAfter;
        private System.Windows.Forms.ListView listViewCheckedServers;
        private System.Windows.Forms.ColumnHeader columnHeaderServerName;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.Label labelRecurrenceInterval;
        private System.Windows.Forms.Label labelFileReplTitle;
        internal System.Windows.Forms.RadioButton radioButtonSelectedServers;
        internal System.Windows.Forms.RadioButton radioButtonAllServers;
    }
}
