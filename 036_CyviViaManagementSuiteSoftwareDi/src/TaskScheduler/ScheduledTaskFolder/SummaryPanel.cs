/*
 * Shows a read-only summary of a scheduled task and lets the user pick its owner, reading every
 * value from the ScheduledTaskPanelManager reached by casting PanelManager. OnLoad localizes the
 * text, fills the owner list and the scope box, then hides and moves the rows that do not apply to
 * the task type. ShowPanel refreshes the package, delivery, target and start-time text from the
 * manager each time the panel is shown. The change buttons call the manager's matching Focus
 * methods, and OnOk writes the chosen owner back to the task.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole.Users;
using User = CyviVia.ManagementSuite.SoftwareDistribution.Business.User;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// PanelObject which displays all the parameters for a given task.
	/// </summary>
	public class SummaryPanel : PanelObject
	{
		#region Private Component Members

		private System.Windows.Forms.Label selectedDistributionPackageLabel;
		private System.Windows.Forms.Label selectedDeliveryMethodLabel;
		private System.Windows.Forms.Button changeDistributionPackageButton;
		private System.Windows.Forms.Button changeDeliveryMethodButton;
		public System.Windows.Forms.Button changeSelectedTargetsButton;
		private System.Windows.Forms.Label selectedTargetsLabel;
		private System.Windows.Forms.Label helpLabel;
		private System.Windows.Forms.TextBox currentPackageTextBox;
		private System.Windows.Forms.TextBox currentDeliveryMethodTextBox;
		private System.Windows.Forms.TextBox currentSelectedTargetsTextBox;
		private System.Windows.Forms.Label startTimeLabel;
		private System.Windows.Forms.TextBox startTimeTextBox;
		public System.Windows.Forms.Button changeStartTimeButton;
		private System.Windows.Forms.Label _ownerLabel;
		private System.Windows.Forms.ComboBox _ownerComboBox;
		private System.Windows.Forms.Label labelScope;
		private System.Windows.Forms.TextBox textBoxScopeUser;
		private Label label1;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		#endregion

		public SummaryPanel()
		{
			InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryPanel));
			this.selectedDistributionPackageLabel = new System.Windows.Forms.Label();
			this.selectedDeliveryMethodLabel = new System.Windows.Forms.Label();
			this.selectedTargetsLabel = new System.Windows.Forms.Label();
			this.changeDistributionPackageButton = new System.Windows.Forms.Button();
			this.changeDeliveryMethodButton = new System.Windows.Forms.Button();
			this.changeSelectedTargetsButton = new System.Windows.Forms.Button();
			this.helpLabel = new System.Windows.Forms.Label();
			this.currentPackageTextBox = new System.Windows.Forms.TextBox();
			this.currentDeliveryMethodTextBox = new System.Windows.Forms.TextBox();
			this.currentSelectedTargetsTextBox = new System.Windows.Forms.TextBox();
			this.startTimeLabel = new System.Windows.Forms.Label();
			this.startTimeTextBox = new System.Windows.Forms.TextBox();
			this.changeStartTimeButton = new System.Windows.Forms.Button();
			this._ownerLabel = new System.Windows.Forms.Label();
			this._ownerComboBox = new System.Windows.Forms.ComboBox();
			this.labelScope = new System.Windows.Forms.Label();
			this.textBoxScopeUser = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// selectedDistributionPackageLabel
			// 
			this.selectedDistributionPackageLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.selectedDistributionPackageLabel, "selectedDistributionPackageLabel");
			this.selectedDistributionPackageLabel.Name = "selectedDistributionPackageLabel";
			// 
			// selectedDeliveryMethodLabel
			// 
			this.selectedDeliveryMethodLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.selectedDeliveryMethodLabel, "selectedDeliveryMethodLabel");
			this.selectedDeliveryMethodLabel.Name = "selectedDeliveryMethodLabel";
			// 
			// selectedTargetsLabel
			// 
			this.selectedTargetsLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.selectedTargetsLabel, "selectedTargetsLabel");
			this.selectedTargetsLabel.Name = "selectedTargetsLabel";
			// 
			// changeDistributionPackageButton
			// 
			resources.ApplyResources(this.changeDistributionPackageButton, "changeDistributionPackageButton");
			this.changeDistributionPackageButton.Name = "changeDistributionPackageButton";
			this.changeDistributionPackageButton.Click += new System.EventHandler(this.changeDistributionPackageButton_Click);
			// 
			// changeDeliveryMethodButton
			// 
			resources.ApplyResources(this.changeDeliveryMethodButton, "changeDeliveryMethodButton");
			this.changeDeliveryMethodButton.Name = "changeDeliveryMethodButton";
			this.changeDeliveryMethodButton.Click += new System.EventHandler(this.changeDeliveryMethodButton_Click);
			// 
			// changeSelectedTargetsButton
			// 
			resources.ApplyResources(this.changeSelectedTargetsButton, "changeSelectedTargetsButton");
			this.changeSelectedTargetsButton.Name = "changeSelectedTargetsButton";
			this.changeSelectedTargetsButton.Click += new System.EventHandler(this.changeSelectedTargetsButton_Click);
			// 
			// helpLabel
			// 
			this.helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.helpLabel, "helpLabel");
			this.helpLabel.Name = "helpLabel";
			// 
			// currentPackageTextBox
			// 
			this.currentPackageTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.currentPackageTextBox, "currentPackageTextBox");
			this.currentPackageTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
			this.currentPackageTextBox.Name = "currentPackageTextBox";
			this.currentPackageTextBox.ReadOnly = true;
			// 
			// currentDeliveryMethodTextBox
			// 
			this.currentDeliveryMethodTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.currentDeliveryMethodTextBox, "currentDeliveryMethodTextBox");
			this.currentDeliveryMethodTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
			this.currentDeliveryMethodTextBox.Name = "currentDeliveryMethodTextBox";
			this.currentDeliveryMethodTextBox.ReadOnly = true;
			// 
			// currentSelectedTargetsTextBox
			// 
			this.currentSelectedTargetsTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.currentSelectedTargetsTextBox, "currentSelectedTargetsTextBox");
			this.currentSelectedTargetsTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
			this.currentSelectedTargetsTextBox.Name = "currentSelectedTargetsTextBox";
			this.currentSelectedTargetsTextBox.ReadOnly = true;
			// 
			// startTimeLabel
			// 
			this.startTimeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.startTimeLabel, "startTimeLabel");
			this.startTimeLabel.Name = "startTimeLabel";
			// 
			// startTimeTextBox
			// 
			this.startTimeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.startTimeTextBox, "startTimeTextBox");
			this.startTimeTextBox.ForeColor = System.Drawing.SystemColors.GrayText;
			this.startTimeTextBox.Name = "startTimeTextBox";
			this.startTimeTextBox.ReadOnly = true;
			// 
			// changeStartTimeButton
			// 
			resources.ApplyResources(this.changeStartTimeButton, "changeStartTimeButton");
			this.changeStartTimeButton.Name = "changeStartTimeButton";
			this.changeStartTimeButton.Click += new System.EventHandler(this.changeStartTimeButton_Click);
			// 
			// _ownerLabel
			// 
			this._ownerLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this._ownerLabel, "_ownerLabel");
			this._ownerLabel.Name = "_ownerLabel";
			// 
			// _ownerComboBox
			// 
			this._ownerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._ownerComboBox, "_ownerComboBox");
			this._ownerComboBox.Name = "_ownerComboBox";
			this._ownerComboBox.Sorted = true;
			// 
			// labelScope
			// 
			this.labelScope.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.labelScope, "labelScope");
			this.labelScope.Name = "labelScope";
			// 
			// textBoxScopeUser
			// 
			resources.ApplyResources(this.textBoxScopeUser, "textBoxScopeUser");
			this.textBoxScopeUser.Name = "textBoxScopeUser";
			this.textBoxScopeUser.ReadOnly = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// SummaryPanel
			// 
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxScopeUser);
			this.Controls.Add(this.labelScope);
			this.Controls.Add(this._ownerComboBox);
			this.Controls.Add(this._ownerLabel);
			this.Controls.Add(this.currentSelectedTargetsTextBox);
			this.Controls.Add(this.currentDeliveryMethodTextBox);
			this.Controls.Add(this.currentPackageTextBox);
			this.Controls.Add(this.helpLabel);
			this.Controls.Add(this.changeSelectedTargetsButton);
			this.Controls.Add(this.changeDeliveryMethodButton);
			this.Controls.Add(this.changeDistributionPackageButton);
			this.Controls.Add(this.selectedTargetsLabel);
			this.Controls.Add(this.selectedDeliveryMethodLabel);
			this.Controls.Add(this.selectedDistributionPackageLabel);
			this.Controls.Add(this.startTimeLabel);
			this.Controls.Add(this.startTimeTextBox);
			this.Controls.Add(this.changeStartTimeButton);
			this.Name = "SummaryPanel";
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region Button event handlers
		/// <summary>
		/// Each change button only forwards to the manager; the cast throws InvalidCastException if
		/// the panel is hosted by any other manager type.
		/// </summary>
		private void changeDistributionPackageButton_Click(object sender, EventArgs e)
		{
			((ScheduledTaskPanelManager)PanelManager).FocusDistributionPackage();
		}

		private void changeDeliveryMethodButton_Click(object sender, EventArgs e)
		{
			((ScheduledTaskPanelManager)PanelManager).FocusDeliveryMethod();
		}

		private void changeSelectedTargetsButton_Click(object sender, EventArgs e)
		{
			((ScheduledTaskPanelManager)PanelManager).FocusTargets();
		}

		private void changeStartTimeButton_Click(object sender, EventArgs e)
		{
			((ScheduledTaskPanelManager)PanelManager).FocusStartTime();
		}
		#endregion

		#region Common task accessors
		/// <summary>
		/// Get the user id of the selected owner
		/// </summary>
		public int SelectedUserId
		{
			get
			{
				// If no owner is selected, SelectedItem is null and reading ConsoleUserIdn throws
				// a NullReferenceException.
				return ((UserInfo)_ownerComboBox.SelectedItem).ConsoleUserIdn;
			}
		}
		#endregion

		protected void LocalizeComponent()
		{
			helpLabel.Text = L10n.GetString("SummaryPane.HelpText");
			changeDistributionPackageButton.Text = L10n.GetString("Button.Change");
			changeDeliveryMethodButton.Text = L10n.GetString("Button.Change");
			changeSelectedTargetsButton.Text = L10n.GetString("Button.Change");
			changeStartTimeButton.Text = L10n.GetString("Button.Change");
			selectedDistributionPackageLabel.Text = L10n.GetString("Label.CurrentlySelectedPackage");
			selectedDeliveryMethodLabel.Text = L10n.GetString("Label.CurrentlySelectedDelivery");
			selectedTargetsLabel.Text = L10n.GetString("Label.CurrentlySelectedTargets");
			startTimeLabel.Text = L10n.GetString("SummaryPane.StartTime");
			// This placeholder is replaced by ShowPanel whenever the panel is shown.
			startTimeTextBox.Text = L10n.GetString("SummaryPane.Unscheduled");
			// The colon is appended here rather than taken from the resource string.
			_ownerLabel.Text = L10n.GetString("ColumnHeader.Owner") + ":";
		}

		public override void ShowPanel()
		{
			// Package and delivery text are filled only for software distribution tasks, and
			// server provisioning tasks get only the delivery method; these are the rows
			// HideControls leaves visible.
			if (Task is SoftwareDistributionTask)
			{
				currentPackageTextBox.Text = ((ScheduledTaskPanelManager)PanelManager).PackageStr;
				currentDeliveryMethodTextBox.Text = ((ScheduledTaskPanelManager)PanelManager).DeliveryMethodStr;
			}
			else if (Task.IsServerProvisioning)
				currentDeliveryMethodTextBox.Text = ((ScheduledTaskPanelManager)PanelManager).DeliveryMethodStr;
			currentSelectedTargetsTextBox.Text = ((ScheduledTaskPanelManager)PanelManager).SelectedTargetsStr;
			// DateTime.MinValue and MaxValue are used as markers: MinValue shows the unscheduled
			// text, MaxValue shows the start-now text, and any other time is shown with the
			// current culture's default format.
			if (((ScheduledTaskPanelManager)PanelManager).TaskStartTime == DateTime.MinValue)
			{
				startTimeTextBox.Text = L10n.GetString("SummaryPane.Unscheduled");
			}
			else if (((ScheduledTaskPanelManager)PanelManager).TaskStartTime == DateTime.MaxValue)
			{
				startTimeTextBox.Text = L10n.GetString("Label.StartNow");
			}
			else
			{
				startTimeTextBox.Text = ((ScheduledTaskPanelManager)PanelManager).TaskStartTime.ToString();
			}
			base.ShowPanel();
		}

		public Task Task
		{
			get
			{
				return ((ScheduledTaskPanelManager)PanelManager).Task;
			}
		}

		/// <summary>
		/// Get the list of users that are applicable when the logged on user is assigned as the owner.
		/// </summary>
		protected ArrayList GetTaskUserList(User user)
		{
			// When the owner is already in the list, the list is returned as is.
			ArrayList allUsers = user.GetUsers();
			foreach (UserInfo userInfo in allUsers)
			{
				if (userInfo.ConsoleUserIdn == Task.OwnerId)
					return allUsers;
			}

			// An owner id of 0 is never added. For owner 7 and a list holding users 3 and 5, the
			// result is 7, 3, 5.
			if (Task.OwnerId != 0)
			{
				// The original owner of the task is not in the list, add it
				// as the first entry
				ArrayList trashUser = allUsers;
				// A new list is built, so the list returned by GetUsers is not modified.
				allUsers = new ArrayList();
				allUsers.Add(user.GetUserById(Task.OwnerId));
				allUsers.AddRange(trashUser);
			}
			return allUsers;
		}

		protected void InitScopeTextbox()
		{
			// The null test comes first because a lifted comparison with null gives false, so
			// Value below is only read for a positive id.
			if (Task.ScopeUser_Idn == null || Task.ScopeUser_Idn <= 0)
			{
				textBoxScopeUser.Text = L10n.GetString("ScopeUser.NotSet");
				return; 
			}

            // The scope user is read from the database on each OnLoad.
            DBConsoleUser user = DBConsoleUser.Load(Task.ScopeUser_Idn.Value);
			textBoxScopeUser.Text = user.UserName;    
		}

		protected void InitOwnerComboBox()
		{
            // The user built for the task owner is the source of the list.
            User user = new User(Task.OwnerId);

			_ownerComboBox.Items.Clear();
			int i = 0;
			int taskOwnerIndex = -1;
			foreach (UserInfo currentUser in GetTaskUserList(user))
			{
				_ownerComboBox.Items.Add(currentUser);

				// Save this index to in case this task doesn't have an owner (pre 9.0 tasks)
				if (currentUser.ConsoleUserIdn == Task.OwnerId)
					taskOwnerIndex = i;

				i++;
			}

			// With owner id 0, the index recorded for a user whose id is 0 is used; otherwise the
			// finished item list is searched and the first matching id is selected, a task without
			// an owner showing the console user, as GetSelectedUserId assumes without this page.
			// With no match, nothing stays selected.
			if (Task.OwnerId == 0 && taskOwnerIndex != -1)
			{
				_ownerComboBox.SelectedIndex = taskOwnerIndex;
			}
			else
			{
				int ownerId = Task.OwnerId != 0 ? Task.OwnerId : Global.MainForm.User.ID;
				for (i = 0; i < _ownerComboBox.Items.Count; i++)
				{
					if (ownerId == ((UserInfo)_ownerComboBox.Items[i]).ConsoleUserIdn)
					{
						_ownerComboBox.SelectedIndex = i;
						break;
					}
				}
			} 
			// Only administrators can change the owner, but the list is filled for everyone so the
			// current owner is still shown.
			_ownerComboBox.Enabled = ((TreeListNodeEx)Global.MainForm.User).IsAdmin;
		}
		private void InitCommonTasksCheckBox()
		{
		}

		private void RelocateControlVertical(int distance, Control controlToBeMoved)
		{
			// A negative distance moves the control up.
			controlToBeMoved.Top += distance;
		}

		/// <summary>
		/// Hide controls and move displayed controls to fill the gaps.
		/// Could be nicer to use a table, but this seems to rectify the
		/// problem with minimal fuss.
		/// </summary>
		protected void HideControls()
		{
			// Software distribution tasks keep the full layout.
			if (Task is SoftwareDistributionTask)
				return;

			// package
			// delivery
			Control[] controls = {
									 selectedDistributionPackageLabel, 
									 changeDistributionPackageButton, 
									 currentPackageTextBox, 
									 selectedDeliveryMethodLabel,
									 changeDeliveryMethodButton, 
									 currentDeliveryMethodTextBox
								 };
			foreach (Control controlToBeHidden in controls)
				controlToBeHidden.Visible = false;

			// Calculate the vertical distance between labels to overlay
			int verticalGapSize = selectedDistributionPackageLabel.Top - selectedTargetsLabel.Top;

			if (Task.IsServerProvisioning)
			{
                selectedDeliveryMethodLabel.Visible = true;
                changeDeliveryMethodButton.Visible = true;
                currentDeliveryMethodTextBox.Visible = true;

			    // The delivery row is shown again and moved into the package row's place. The gap
			    // is recomputed from it, so targets and time keep their spacing below delivery:
			    // with package 40 and delivery 70 the gap is -30, and targets move from 100 to 70.
			    verticalGapSize = selectedDistributionPackageLabel.Top - selectedDeliveryMethodLabel.Top;
                RelocateControlVertical(verticalGapSize, selectedDeliveryMethodLabel);
				RelocateControlVertical(verticalGapSize, changeDeliveryMethodButton);
				RelocateControlVertical(verticalGapSize, currentDeliveryMethodTextBox);
			}

			// targets
			// time
			RelocateControlVertical(verticalGapSize, selectedTargetsLabel);
			RelocateControlVertical(verticalGapSize, currentSelectedTargetsTextBox);
			RelocateControlVertical(verticalGapSize, changeSelectedTargetsButton);
			RelocateControlVertical(verticalGapSize, startTimeLabel);
			RelocateControlVertical(verticalGapSize, startTimeTextBox);
			RelocateControlVertical(verticalGapSize, changeStartTimeButton);

			// Make targets labels disappear if this task doesn't care about targets
			if (!Task.TargetsRequired())
			{
				Control[] controlsToHide = {
											   selectedTargetsLabel, 
											   changeSelectedTargetsButton, 
											   currentSelectedTargetsTextBox
										   };
				foreach (Control control in controlsToHide)
					control.Visible = false;

				// Only gap between target labels and time labels now, overlay
				verticalGapSize = selectedTargetsLabel.Top - startTimeLabel.Top; 

				RelocateControlVertical(verticalGapSize, startTimeLabel);
				RelocateControlVertical(verticalGapSize, startTimeTextBox);
				RelocateControlVertical(verticalGapSize, changeStartTimeButton);
			}
		}

		public override bool OnLoad()
		{
			// HideControls runs last because it moves controls relative to their current
			// positions, and each call shifts them again.
			LocalizeComponent();
			InitOwnerComboBox();
			InitScopeTextbox();
			InitCommonTasksCheckBox();
			HideControls();
			return true;
		}

		public override string TreeNodeName
		{
			get
			{
				return L10n.GetString("Title.Summary");
			}
		}

		public override HelpIDs HelpID
		{
			get
			{
				// Publish-report tasks get their own help page; all other tasks share the summary
				// page.
				if (Task.IsPublishReport())
					return HelpIDs.WinCon_WiscwinDLL_WiscwinDLL_SWDScheduler_Publish_rep_Pg_c_HelpID;
				else
					return HelpIDs.WinCon_WiscwinDLL_WiscwinDLL_SWDScheduler_Summary_Pg_2_h_HelpID;
			}
		}

		/// <summary>
		/// The owner is the only value this panel writes back, and it returns true whenever
		/// SetOwner does not throw.
		/// </summary>
		public override bool OnOk()
		{
			((ScheduledTaskPanelManager)PanelManager).Task.SetOwner((UserInfo)_ownerComboBox.SelectedItem);
			return true;
		}
	}
}
