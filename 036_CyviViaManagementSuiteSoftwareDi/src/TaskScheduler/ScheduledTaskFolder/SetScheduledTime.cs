/*
 * Backs the scheduling panel for a task: it offers start now, start later, or leave unscheduled,
 * plus an optional repeat interval, a retry count for failed computers, the computers to
 * reschedule, and an always-run flag. OnLoad fills the combos and copies the task's saved schedule
 * into the controls, and ShowPanel re-checks which controls apply each time the panel appears.
 * While the user edits, the radio and picker handlers push the chosen start time into the
 * ScheduledTaskPanelManager's TaskStartTime. DateTime.MinValue marks unscheduled and
 * DateTime.MaxValue marks start now. OnOk then writes the final choice to the Task, after a
 * past-time prompt for start-later.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
	/// <summary>
	/// Custom panel used to schedule a task.
	/// </summary>
	public class SetScheduledTime : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
	{
		private System.Windows.Forms.ComboBox dayWeekMonthCombo;
		private System.Windows.Forms.CheckBox repeatEveryCheckBox;
		private System.Windows.Forms.Label dateLabel;
		private System.Windows.Forms.Label timeLabel;
		private System.Windows.Forms.DateTimePicker timePicker;
		private System.Windows.Forms.DateTimePicker datePicker;
		private System.Windows.Forms.RadioButton startLaterRadioBtn;
		private System.Windows.Forms.RadioButton startNowRadioBtn;
		private System.Windows.Forms.NumericUpDown retryFailedMachinesUpDown;
		private System.Windows.Forms.Label retryFailedMachinesLabel;
		private System.Windows.Forms.Label retryTaskFailedComputersTitleLabel;
		private System.Windows.Forms.Label startTimeTitleLabel;
		private System.Windows.Forms.Label _helpLabel;
		protected DateTime _startTime;
		private RadioButton _unscheduledRadioButton;
		private GroupBox _alsoScheduleComputersGroupBox;
		private ComboBox _alsoScheduleComputersComboBox;
		private CheckBox alwaysRuncheckBox;
		/// <summary>
		/// Stays false until OnLoad finishes, so the picker handlers skip the past-time message
		/// while the load code is still setting the picker values.
		/// </summary>
		private bool _bLoaded;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Private Variables
		/// <summary>
		/// Cached reference to the current DistributionPackagePanel's delivery method (if there is one)
		/// </summary>
		private CyviVia.ManagementSuite.SoftwareDistribution.Business.DeliveryMethod _deliveryMethod;
		/// <summary>
		/// OnOk sets this to true when the user answers No to the past-time prompt, because the
		/// user has already seen a message.
		/// </summary>
		private bool _bNoErrorMessage = false;
		#endregion

		#region Public Properties
		/// <summary>
		/// Is returned false it means Tell the caller NOT to display a dialog message
		/// </summary>
		public bool NoErrorMessage
		{
			get { return (_bNoErrorMessage); }
			set { _bNoErrorMessage = value; }
		}
		#endregion

		#region Private Properties
		/// <summary>
		/// Helper property for type casting
		/// </summary>
		protected ScheduledTaskPanelManager ScheduledTaskPanelManager
		{
			// The as-cast gives null if the manager is of another type, and members below
			// dereference the result without checking it.
			get { return this.PanelManager as ScheduledTaskPanelManager; }
		}

		/// <summary>
		/// Determine if this task wants an Actual package or a Pull notification.
		/// Notify (Pull) - returns true
		/// RealPackage (Push) - returns false
		/// </summary>
		protected bool TaskIsPullable
		{
			get 
			{
				// is there a task?
				if(this.CurrentDeliveryMethod == null)
					return false;
				
				// Both pull types count as pullable; any other delivery type, or no delivery
				// method at all, gives false.
				if(this.CurrentDeliveryMethod.Type == DELIVERY_METHODS.PULL_NOTIFY || this.CurrentDeliveryMethod.Type == DELIVERY_METHODS.PULL_SYNC )
				{
					return true;
				}

				return false;
			}
		}
		
		/// <summary>
		/// Returns a delivery method (null is a valid value)
		/// Lazy fetches the delivery method from the database (if needed)
		/// </summary>
		protected CyviVia.ManagementSuite.SoftwareDistribution.Business.DeliveryMethod CurrentDeliveryMethod
		{
			get 
			{
				// Fetches only for software-distribution tasks, so other tasks always get null. A
				// null cache triggers a new fetch on the next read, first from the task and then
				// from the database by the task's delivery method id.
				if(_deliveryMethod == null && this.ScheduledTaskPanelManager.Task.IsSoftwareDistribution)
				{
					// ask the software distribution task what delivery method it has.
					_deliveryMethod = this.ScheduledTaskPanelManager.SoftwareDistributionTask.DeliveryMethod;

					// if inside the task delivery method is still null, query  the database directly.
					if(_deliveryMethod == null)
						_deliveryMethod = new CyviVia.ManagementSuite.SoftwareDistribution.Business.DeliveryMethod(Global.ConnectionString,Task._eTask.deliverymethodid);
				}
				return _deliveryMethod;
			}
			// ShowPanel uses this setter to replace the cache; setting null makes the next read
			// fetch again.
			set	{ _deliveryMethod = value; }
		}

		/// <summary>
		/// Determine if the task needs a package.
		/// Return true if this task needs a package.
		/// If current delivery method is null then returns false.
		/// </summary>
		protected bool TaskPackageIsRequired
		{
			get
			{
				// is there a task?
				if(this.CurrentDeliveryMethod == null)
					return false;
				
				// if this check isnt done then loading the packages will fail.
				if(this.CurrentDeliveryMethod.APMType == CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.APMAPI_POLICY_TYPE_REQUIRED)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Determine if the task has a package set.
		/// </summary>
		protected bool TaskHasAPackage
		{
			get 
			{ 
				// Without a package panel there is no selection to ask about, so the task counts
				// as having no package.
				if( this.ScheduledTaskPanelManager.DistributionPackagePanel == null)
				{
					return false;
				}

				return this.ScheduledTaskPanelManager.DistributionPackagePanel.PackageSelected;	
			}
		}

		/// <summary>
		/// Helper property for cleaner code
		/// </summary>
		protected CyviVia.ManagementSuite.SoftwareDistribution.Business.Task Task
		{
			get { return (PanelManager as ScheduledTaskPanelManager).Task; }
		}

		/// <summary>
		/// Helper for readability
		/// </summary>
		protected CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.Interval RepeatInterval
		{
			get 
			{
				// An unchecked box means no repeat, whatever the combo shows.
				if (repeatEveryCheckBox.Checked == false)
					return CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.Interval.None;
				
				// The combo holds localized labels, so the enum is worked out from the displayed
				// text, not from an index.
				return CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.StringIntervalToEnum(dayWeekMonthCombo.Text);
			}
		}

		/// <summary>
		/// Helper for readability
		/// </summary>
		protected int MaxRetriesOnFailedComputers
		{
			get 
			{
				// The spinner allows 0 to 10 whole numbers, so the conversion always fits an int;
				// for example, a value of 3 gives 3.
				return Convert.ToInt32(retryFailedMachinesUpDown.Value);
			}
		}
		#endregion

		#region Init Logic
		/// <summary>
		/// Initializes the repeat schedule UI
		/// </summary>
		protected void InitInterval()
		{
			// The checks run in order Hourly, Daily, Weekly, Monthly, and the first true flag
			// wins. Setting Checked raises repeatEveryCheckBox_CheckedChanged, which can also
			// change the reschedule combo.
			dayWeekMonthCombo.Enabled = true;
			repeatEveryCheckBox.Checked = true;
			if(Task.Hourly)
			{
				// On a DropDownList combo, setting Text selects the matching item, so
				// LocalizeComponent must add the items first.
				dayWeekMonthCombo.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Interval.Hourly");
			}
			else if(Task.Daily)
			{
				dayWeekMonthCombo.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Interval.Daily");
			}
			else if(Task.Weekly)
			{
				dayWeekMonthCombo.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Interval.Weekly");
			}
			else if(Task.Monthly)
			{
				dayWeekMonthCombo.Text = CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("Interval.Monthly");
			}
			else
			{
				// A task with none of the repeat flags ends with the box unchecked and the
				// interval combo disabled.
				dayWeekMonthCombo.Enabled = false;
				repeatEveryCheckBox.Checked =false;
			}
		}

		/// <summary>
		/// Sets the schedule time control's values for this task.
		/// </summary>
		protected void InitStartTime()
		{
			//	Defect #2975: use the current time if we need
			//  to schedule the task.
			DateTime startTime;
			// An unscheduled task has no stored time to show, so the pickers start at the current
			// time and TaskStartTime is left alone.
			if(Task.IsUnscheduled())
			{
				startTime = DateTime.Now;
			}
			else
			{
				startTime = Task.StartTime;
				(PanelManager as ScheduledTaskPanelManager).TaskStartTime = startTime;
			}

			datePicker.Value = startTime;
			// This assignment raises timePicker_ValueChanged; _bLoaded is still false here, so no
			// validation message appears.
			timePicker.Value = startTime;
		}

		/// <summary>
		/// Sets the retry failed machines numeric control's value for this task.
		/// </summary>
		protected void InitMaxRetriesOnFailedComputers()
		{
			retryFailedMachinesUpDown.Value = Task.MaxRetriesOnFailedComputers;
		}

		/// <summary>
		/// Set the reschdule type GUI value for this task.
		/// </summary>
		protected void InitRescheduleOnlyFailedComputers()
		{
			CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.RescheduleType type;
			// A repeating task always shows IUMtask, the same type SetScheduleComputersToAll
			// picks; only a one-off task shows its saved RescheduleGui.
			if(Task.Daily || Task.Weekly || Task.Monthly || Task.Hourly)
			{
				//Repeating tasks
				type = CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.RescheduleType.IUMtask;
			}
			else
			{
				//Non-repeating tasks
				type = Task.RescheduleGui;
			}

			// This is a linear search over the wrapped items. If no item matches, for example
			// NoReschedule, which is never added, the current selection stays.
			for(int i=0;i<_alsoScheduleComputersComboBox.Items.Count;i++)
			{
				RescheduleTypeItem item = (RescheduleTypeItem)_alsoScheduleComputersComboBox.Items[i];
				if(item.Reschedule == type)
				{
					_alsoScheduleComputersComboBox.SelectedIndex = i;
					break;
				}
			}
		}
		#endregion

		#region Localization
		protected void LocalizeComponent()
		{
			// The item order here, Hourly to Monthly, is the order shown in the drop-down. Daily
			// is the default until InitInterval overrides it.
			dayWeekMonthCombo.Items.Add(L10n.GetString("Interval.Hourly"));
			dayWeekMonthCombo.Items.Add(L10n.GetString("Interval.Daily"));
			dayWeekMonthCombo.Items.Add(L10n.GetString("Interval.Weekly"));
			dayWeekMonthCombo.Items.Add(L10n.GetString("Interval.Monthly"));
			dayWeekMonthCombo.Text = L10n.GetString("Interval.Daily");
			repeatEveryCheckBox.Text = L10n.GetString("ScheduleTimeDialog.RepeatEveryCheckBox");
			dateLabel.Text = L10n.GetString("ScheduleTimeDialog.DateLabel");
			timeLabel.Text = L10n.GetString("ScheduleTimeDialog.TimeLabel");
			startLaterRadioBtn.Text = L10n.GetString("ScheduleTimeDialog.StartLaterRadioBtn");
			startNowRadioBtn.Text = L10n.GetString("ScheduleTimeDialog.StartNowRadioBtn");
			_unscheduledRadioButton.Text = L10n.GetString("Label.LeaveUnscheduled");
			startTimeTitleLabel.Text = L10n.GetString("ScheduleTimeDialog.StartTimeGroup");
			retryTaskFailedComputersTitleLabel.Text = L10n.GetString("retryFailedMachinesGroupBox.Text");
			retryFailedMachinesLabel.Text = L10n.GetString("retryFailedMachinesLabel.Text");
			_alsoScheduleComputersGroupBox.Text = L10n.GetString("Label.AlsoScheduleComputers");

			// The reschedule combo gets every type in Task.RescheduleTypes order except
			// NoReschedule.
			foreach(Task.RescheduleType rescheduleType in Task.RescheduleTypes)
			{
				if(CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.RescheduleType.NoReschedule == rescheduleType)
				{
					// this one's not selectable in the UI
					continue;
				}
				_alsoScheduleComputersComboBox.Items.Add(new RescheduleTypeItem(rescheduleType));
			}

			_helpLabel.Text = L10n.GetString("Help.SetStartTime");
		}
		#endregion

		public SetScheduledTime()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Picker changes made before OnLoad completes must not validate against the current
			// time.
			_bLoaded = false;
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetScheduledTime));
			this._helpLabel = new System.Windows.Forms.Label();
			this.startTimeTitleLabel = new System.Windows.Forms.Label();
			this.dayWeekMonthCombo = new System.Windows.Forms.ComboBox();
			this.repeatEveryCheckBox = new System.Windows.Forms.CheckBox();
			this.dateLabel = new System.Windows.Forms.Label();
			this.timeLabel = new System.Windows.Forms.Label();
			this.timePicker = new System.Windows.Forms.DateTimePicker();
			this.datePicker = new System.Windows.Forms.DateTimePicker();
			this.startLaterRadioBtn = new System.Windows.Forms.RadioButton();
			this.startNowRadioBtn = new System.Windows.Forms.RadioButton();
			this.retryFailedMachinesUpDown = new System.Windows.Forms.NumericUpDown();
			this.retryFailedMachinesLabel = new System.Windows.Forms.Label();
			this.retryTaskFailedComputersTitleLabel = new System.Windows.Forms.Label();
			this._unscheduledRadioButton = new System.Windows.Forms.RadioButton();
			this._alsoScheduleComputersGroupBox = new System.Windows.Forms.GroupBox();
			this._alsoScheduleComputersComboBox = new System.Windows.Forms.ComboBox();
			this.alwaysRuncheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.retryFailedMachinesUpDown)).BeginInit();
			this._alsoScheduleComputersGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _helpLabel
			// 
			this._helpLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this._helpLabel, "_helpLabel");
			this._helpLabel.Name = "_helpLabel";
			// 
			// startTimeTitleLabel
			// 
			this.startTimeTitleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.startTimeTitleLabel, "startTimeTitleLabel");
			this.startTimeTitleLabel.Name = "startTimeTitleLabel";
			// 
			// dayWeekMonthCombo
			// 
			this.dayWeekMonthCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.dayWeekMonthCombo, "dayWeekMonthCombo");
			this.dayWeekMonthCombo.Name = "dayWeekMonthCombo";
			// 
			// repeatEveryCheckBox
			// 
			resources.ApplyResources(this.repeatEveryCheckBox, "repeatEveryCheckBox");
			this.repeatEveryCheckBox.Name = "repeatEveryCheckBox";
			this.repeatEveryCheckBox.CheckedChanged += new System.EventHandler(this.repeatEveryCheckBox_CheckedChanged);
			// 
			// dateLabel
			// 
			this.dateLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.dateLabel, "dateLabel");
			this.dateLabel.Name = "dateLabel";
			// 
			// timeLabel
			// 
			this.timeLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.timeLabel, "timeLabel");
			this.timeLabel.Name = "timeLabel";
			// 
			// timePicker
			// 
			this.timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			resources.ApplyResources(this.timePicker, "timePicker");
			this.timePicker.MaxDate = new System.DateTime(2150, 12, 31, 0, 0, 0, 0);
			this.timePicker.MinDate = new System.DateTime(1850, 1, 1, 0, 0, 0, 0);
			this.timePicker.Name = "timePicker";
			this.timePicker.ShowUpDown = true;
			this.timePicker.ValueChanged += new System.EventHandler(this.timePicker_ValueChanged);
			// 
			// datePicker
			// 
			this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			resources.ApplyResources(this.datePicker, "datePicker");
			this.datePicker.MaxDate = new System.DateTime(2150, 12, 31, 0, 0, 0, 0);
			this.datePicker.MinDate = new System.DateTime(1850, 1, 1, 0, 0, 0, 0);
			this.datePicker.Name = "datePicker";
			this.datePicker.CloseUp += new System.EventHandler(this.datePicker_CloseUp);
			// 
			// startLaterRadioBtn
			// 
			this.startLaterRadioBtn.Checked = true;
			resources.ApplyResources(this.startLaterRadioBtn, "startLaterRadioBtn");
			this.startLaterRadioBtn.Name = "startLaterRadioBtn";
			this.startLaterRadioBtn.TabStop = true;
			this.startLaterRadioBtn.CheckedChanged += new System.EventHandler(this.startLaterRadioBtn_CheckedChanged);
			// 
			// startNowRadioBtn
			// 
			resources.ApplyResources(this.startNowRadioBtn, "startNowRadioBtn");
			this.startNowRadioBtn.Name = "startNowRadioBtn";
			this.startNowRadioBtn.CheckedChanged += new System.EventHandler(this.startNowRadioBtn_CheckedChanged);
			// 
			// retryFailedMachinesUpDown
			// 
			resources.ApplyResources(this.retryFailedMachinesUpDown, "retryFailedMachinesUpDown");
			this.retryFailedMachinesUpDown.Maximum = new System.Decimal(new int[] {
																					  10,
																					  0,
																					  0,
																					  0});
			this.retryFailedMachinesUpDown.Name = "retryFailedMachinesUpDown";
			// 
			// retryFailedMachinesLabel
			// 
			this.retryFailedMachinesLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.retryFailedMachinesLabel, "retryFailedMachinesLabel");
			this.retryFailedMachinesLabel.Name = "retryFailedMachinesLabel";
			// 
			// retryTaskFailedComputersTitleLabel
			// 
			this.retryTaskFailedComputersTitleLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			resources.ApplyResources(this.retryTaskFailedComputersTitleLabel, "retryTaskFailedComputersTitleLabel");
			this.retryTaskFailedComputersTitleLabel.Name = "retryTaskFailedComputersTitleLabel";
			// 
			// _unscheduledRadioButton
			// 
			resources.ApplyResources(this._unscheduledRadioButton, "_unscheduledRadioButton");
			this._unscheduledRadioButton.Name = "_unscheduledRadioButton";
			this._unscheduledRadioButton.CheckedChanged += new System.EventHandler(this._unscheduledRadioButton_CheckedChanged);
			// 
			// _alsoScheduleComputersGroupBox
			// 
			this._alsoScheduleComputersGroupBox.Controls.Add(this._alsoScheduleComputersComboBox);
			resources.ApplyResources(this._alsoScheduleComputersGroupBox, "_alsoScheduleComputersGroupBox");
			this._alsoScheduleComputersGroupBox.Name = "_alsoScheduleComputersGroupBox";
			this._alsoScheduleComputersGroupBox.TabStop = false;
			// 
			// _alsoScheduleComputersComboBox
			// 
			this._alsoScheduleComputersComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._alsoScheduleComputersComboBox, "_alsoScheduleComputersComboBox");
			this._alsoScheduleComputersComboBox.Name = "_alsoScheduleComputersComboBox";
			// 
			// alwaysRuncheckBox
			// 
			resources.ApplyResources(this.alwaysRuncheckBox, "alwaysRuncheckBox");
			this.alwaysRuncheckBox.Name = "alwaysRuncheckBox";
			this.alwaysRuncheckBox.UseVisualStyleBackColor = true;
			this.alwaysRuncheckBox.CheckedChanged += new System.EventHandler(this.alwaysRuncheckBox_CheckedChanged);
			// 
			// SetScheduledTime
			// 
			this.Controls.Add(this.alwaysRuncheckBox);
			this.Controls.Add(this._alsoScheduleComputersGroupBox);
			this.Controls.Add(this._unscheduledRadioButton);
			this.Controls.Add(this.retryTaskFailedComputersTitleLabel);
			this.Controls.Add(this.retryFailedMachinesUpDown);
			this.Controls.Add(this.retryFailedMachinesLabel);
			this.Controls.Add(this.dayWeekMonthCombo);
			this.Controls.Add(this.repeatEveryCheckBox);
			this.Controls.Add(this.dateLabel);
			this.Controls.Add(this.timeLabel);
			this.Controls.Add(this.timePicker);
			this.Controls.Add(this.datePicker);
			this.Controls.Add(this.startLaterRadioBtn);
			this.Controls.Add(this.startNowRadioBtn);
			this.Controls.Add(this.startTimeTitleLabel);
			this.Controls.Add(this._helpLabel);
			this.Name = "SetScheduledTime";
			resources.ApplyResources(this, "$this");
			((System.ComponentModel.ISupportInitialize)(this.retryFailedMachinesUpDown)).EndInit();
			this._alsoScheduleComputersGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Apply any changes.
		/// </summary>
		public override bool OnOk()
		{
			// Exceptions are rethrown unchanged, so the caller sees the original stack trace.
			try
			{
				DateTime scheduleTime;
				if(startLaterRadioBtn.Checked)
				{
					// The day comes from datePicker and the time of day from timePicker. For
					// example, the picked day with hour 14, minute 30 and second 0 gives 14:30:00
					// on that day.
					scheduleTime = new DateTime(datePicker.Value.Year, datePicker.Value.Month, datePicker.Value.Day, timePicker.Value.Hour, timePicker.Value.Minute, timePicker.Value.Second, timePicker.Value.Millisecond);
				}
				else
				{
					scheduleTime = DateTime.Now;
				}
				// The selection is saved through SetRescheduleTypeGUI before the branch, so it is
				// recorded even when the task ends up unscheduled.
				Task.RescheduleType reschedule = ((RescheduleTypeItem)this._alsoScheduleComputersComboBox.SelectedItem).Reschedule;
				Task.SetRescheduleTypeGUI(reschedule);

				if(startNowRadioBtn.Checked)
				{
					// The start time is not passed here; SetStartNow gets the current core and the
					// reschedule type, and scheduleTime goes unused on this path.
					Task.SetStartNow ( Global.MainForm.CurrentCore, reschedule );
					Task.SetOptions(RepeatInterval, MaxRetriesOnFailedComputers);
				}
				else if(startLaterRadioBtn.Checked)
				{
					// A past or current time asks Yes/No. Only No returns false, with
					// NoErrorMessage set so the caller knows the user was already told.
					if(IsScheduleTimeOk(scheduleTime, false) == false)
					{
						NoErrorMessage = true;
						return false;
					}

					Task.SetStartTime(scheduleTime, reschedule);
					Task.SetOptions(RepeatInterval, MaxRetriesOnFailedComputers);
				}
				else
				{
					// This path never calls SetOptions, so the repeat and retry controls are not
					// written for an unscheduled task.
					Task.SetUnscheduled();
				}

                // This is written on every successful path, from the box's state even when it is
                // hidden or disabled.
                Task.AlwaysRun = this.alwaysRuncheckBox.Checked;
				return true;
			}
			catch(Exception)
			{
                throw;
			}
		}

		/// <summary>
		/// Hides controls for tasks in which retrying failed computers is irrelevant.
		/// </summary>
		private void HideRetryTaskControls()
		{
			// Only visibility changes, so the spinner's value still reaches SetOptions in OnOk.
			retryTaskFailedComputersTitleLabel.Visible = false;
			retryFailedMachinesLabel.Visible = false;
			retryFailedMachinesUpDown.Visible = false;
		}

		/// <summary>
		/// Hides controls irrelevant to tasks without targets.
		/// </summary>
		private void HideControls()
		{
			// The reschedule group is hidden along with the retry controls, leaving just the time
			// and repeat choices.
			_alsoScheduleComputersGroupBox.Visible = false;
			_alsoScheduleComputersComboBox.Visible = false;

			HideRetryTaskControls();
		}

		/// <summary>
		/// Initializes the UI.
		/// </summary>
		public override bool OnLoad()
		{
			try
			{
				// The order matters: the combos must be filled before InitInterval and
				// InitRescheduleOnlyFailedComputers select from them. ChangeRadioStates then
				// matches the pickers to the start-later radio, which is checked by default.
				LocalizeComponent();
				InitInterval();
				InitStartTime();
				InitMaxRetriesOnFailedComputers();
				InitRescheduleOnlyFailedComputers();
				ChangeRadioStates();

				if(Task.IsUnscheduled())
				{
					// Radio buttons in one parent exclude each other, so checking this unchecks
					// start-later. That raises its handler and
					// UpdateRepeatRescheduleRetryControls.
					this._unscheduledRadioButton.Checked = true;
				}

				// A task without targets hides both the reschedule and retry controls. The three
				// named task kinds hide only the retry controls.
				if(!Task.TargetsRequired())
				{
					// Don't show any controls - this is a task type that doesn't have targets.
					HideControls();
				}
				else if(Task.IsSoftwareDistribution || Task.IsClientConfig || Task.IsAdvanceAgent)
				{
					// If we're running Software Distribution, a software policy or
					// client config, always hide this feature for now.
					HideRetryTaskControls();
				}

				// This runs last, so a task that can't be scheduled is forced to unscheduled even
				// if it has a stored time.
				InitScheduledTimeControls();

				// From here on, date and time edits are checked against the current time.
				_bLoaded = true;
				return true;
			}
			catch (Exception)
			{
                throw;
			}
		}

		private void InitScheduledTimeControls()
		{
			// A task that can't be scheduled leaves the unscheduled radio as the only usable
			// choice. These rules are checked again on every ShowPanel.
			if(!Task.IsSchedulable())
			{
				this.startLaterRadioBtn.Enabled = false;
				this.startNowRadioBtn.Enabled = false;
				this._unscheduledRadioButton.Checked = true;
			}
			else
			{
				this.startLaterRadioBtn.Enabled = true;
				this.startNowRadioBtn.Enabled = true;
			}
			
			if(!Task.TargetsRequired())
			{
				// A task without targets has nothing to retry, so the spinner is disabled as well
				// as hidden.
				this.retryFailedMachinesUpDown.Enabled = false;
			}
		}

		/// <summary>
		/// Show the panel.
		/// </summary>
		public override void ShowPanel()
		{
			try
			{
				// refresh delivery method
				if(this.ScheduledTaskPanelManager.Task.IsSoftwareDistribution)
				{
					// This replaces the cached delivery method with the task's current one, so
					// ChangeReapplyState below judges pull and required against fresh data.
					this.CurrentDeliveryMethod = this.ScheduledTaskPanelManager.SoftwareDistributionTask.DeliveryMethod;
				}

				// edit controls
				InitScheduledTimeControls();

				//edit controls
				ChangeReapplyState();
				
				// Show panel
				base.ShowPanel();
			}
			catch( Exception)
			{
                throw;
			}
		}


		/// <summary>
		/// The helpID for this panel.
		/// </summary>
		public override HelpIDs HelpID
		{
			get 
			{
				// Report-publishing tasks get their own help topic; every other task shares the
				// schedule topic.
				if (Task.IsPublishReport())
					return HelpIDs.CV_WinConsole_TaskBar_PanelUI_ScheduleReportPublishing;
				else
					return HelpIDs.CV_WinConsole_TaskBar_PanelUI_SetScheduledTime;
			}
		}
		
		public override string TreeNodeName
		{
			get {return L10n.GetString("Title.ScheduleTask");}
		}

		/// <summary>
		/// Enable or disable the reapply (install and check compliance) checkbox if there is a package.
		/// </summary>
		private void ChangeReapplyState()
		{
			// With no package selected, the always-run box is both hidden and disabled.
			if(this.TaskHasAPackage == false)
			{
				this.alwaysRuncheckBox.Enabled = false;
				this.alwaysRuncheckBox.Visible = false;
				return;
			}
			
			this.alwaysRuncheckBox.Visible = true;

			// is there a pull based, required package?
			bool bEnabled = TaskIsPullable && TaskPackageIsRequired;
			this.alwaysRuncheckBox.Enabled = bEnabled;
			if(bEnabled)
			{
				// Setting Checked raises alwaysRuncheckBox_CheckedChanged, which writes the same
				// value back to the task.
				this.alwaysRuncheckBox.Checked = Task.AlwaysRun;
				if(Task.IsUnscheduled())
				{
					// For example, an unscheduled task that is not active, completed, failed or
					// pending stays editable. A scheduled task is always locked.
					this.alwaysRuncheckBox.Enabled = !(Task.IsActive() || Task.IsCompleted || Task.IsFailed() || Task.IsPending());
				}
				else
				{
					this.alwaysRuncheckBox.Enabled = false;
				}
			}
		}

		private void ChangeRadioStates()
		{
			// The pickers can be edited only while start-later is chosen.
			if(startLaterRadioBtn.Checked){
				timePicker.Enabled = true;
				datePicker.Enabled = true;
			}
			else
			{
				timePicker.Enabled = false;
				datePicker.Enabled = false;
			}
		}

		/// <summary>
		/// Sets the "Also schedule computers" rescheduling type to
		/// be "All computers", so all computers will be scheduled to
		/// recieve the task immediately.  (See the code for
		/// repeatEveryCheckBox_CheckedChanged(...), which disables the
		/// rescheduling combo box because it has no meaning in the
		/// context of a repeating task.)
		/// </summary>
		private void SetScheduleComputersToAll()
		{
			// If no IUMtask item exists, the selection is left unchanged.
			for(int i=0;i<_alsoScheduleComputersComboBox.Items.Count;i++)
			{
				RescheduleTypeItem item = (RescheduleTypeItem)_alsoScheduleComputersComboBox.Items[i];
				if(item.Reschedule == CyviVia.ManagementSuite.SoftwareDistribution.Business.Task.RescheduleType.IUMtask)
				{
					_alsoScheduleComputersComboBox.SelectedIndex = i;
					break;
				}
			}
		}


		/// <summary>
		/// Shows or hides the retry/reschedule UI as appropriate
		/// when we're showing the SetStartTime dialog box.
		/// </summary>
		private void UpdateRepeatRescheduleRetryControls()
		{
			// Unscheduled disables all repeat, reschedule and retry controls. Otherwise a checked
			// repeat box keeps the reschedule combo disabled and forced to IUMtask, and an
			// unchecked one enables it.
			bool enable = !_unscheduledRadioButton.Checked;
			repeatEveryCheckBox.Enabled = enable;
			dayWeekMonthCombo.Enabled = enable && repeatEveryCheckBox.Checked;

			_alsoScheduleComputersGroupBox.Enabled = enable;
			if(repeatEveryCheckBox.Checked)
			{
				// If we're doing a repeating task, set reschedule
				// type back to default.
				_alsoScheduleComputersComboBox.Enabled = false;
				SetScheduleComputersToAll();
			}
			else
			{
				_alsoScheduleComputersComboBox.Enabled = enable;
			}

			retryTaskFailedComputersTitleLabel.Enabled = enable;
			retryFailedMachinesLabel.Enabled = enable;
			retryFailedMachinesUpDown.Enabled = enable;
		}


		#region UI Events
		private void startNowRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			// When the user switches from start-later to start-now, both radios raise
			// CheckedChanged, so this update runs twice without validation.
			UpdateTaskStartTime(false, false);
			ChangeRadioStates();
		}

		private void startLaterRadioBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			UpdateTaskStartTime(false, false);
			ChangeRadioStates();
		}

		/// <summary>
		/// When the user checks this, we should disable the rescheduling
		/// combo box.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void repeatEveryCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// This ties the interval combo to the box directly and does not look at the
			// unscheduled radio.
			dayWeekMonthCombo.Enabled = repeatEveryCheckBox.Checked;
			if(repeatEveryCheckBox.Checked)
			{
				// If we're doing a repeating task, set reschedule
				// type back to default.
				SetScheduleComputersToAll();
			}
			_alsoScheduleComputersComboBox.Enabled = !repeatEveryCheckBox.Checked;
		}

		private void _unscheduledRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Fires both when unscheduled is chosen and when it is left, so the controls are
			// enabled again as soon as another radio is picked.
			UpdateRepeatRescheduleRetryControls();
		}
		#endregion

		/// <summary>
		/// Checks that the schedule time lies in the future; otherwise warns the user
		/// and, when not called from a UI change, asks whether to continue.
		/// </summary>
		/// <param name="dt"></param>
		/// <param name="bFromUIValueChange"></param>
		private bool IsScheduleTimeOk(DateTime dt, bool bFromUIValueChange)
		{
			DateTime now = DateTime.Now;
			// A time equal to now counts as past as well.
			if(dt.CompareTo(now) <= 0)
			{
				if(bFromUIValueChange)
				{
					// After a picker change the user only gets an OK message, and the method still
					// returns true.
					System.Windows.Forms.MessageBox.Show(L10n.GetString("Message.ScheduleTimePast"), Task.Name, System.Windows.Forms.MessageBoxButtons.OK);
				}
				else
				{
					string msg = L10n.GetString("Message.ScheduleTimePast") + "\r\n" +
						L10n.GetString("Message.Contiune");
					// Only OnOk reaches this prompt; answering Yes keeps the past time.
					if(System.Windows.Forms.MessageBox.Show(msg, Task.Name, System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Update the task start time.
		/// </summary>
		/// <param name="bValidateDateTime">If true then validate the date time with a message box.</param>
		/// <param name="bFromUIValueChange">This is from a UI control - not a panel load</param>
		private void UpdateTaskStartTime( bool bValidateDateTime, bool bFromUIValueChange )
		{
			// Before the panel is attached to a manager there is nowhere to store the time, so
			// nothing happens.
			if (PanelManager != null)
			{
				DateTime dtStartValue;
				dtStartValue = new DateTime(datePicker.Value.Year, datePicker.Value.Month
					, datePicker.Value.Day
					, timePicker.Value.Hour
					, timePicker.Value.Minute
					, timePicker.Value.Second
					, timePicker.Value.Millisecond);

				// Only start-later times are validated. A false result returns before
				// TaskStartTime changes, so the previous value stays.
				if (bValidateDateTime && startLaterRadioBtn.Checked)
				{
					if(IsScheduleTimeOk(dtStartValue, bFromUIValueChange) == false)
						return;
				} 

				// Set final start time.
				if(_unscheduledRadioButton.Checked)
				{
					// Set startValue the Unscheduled.
					(PanelManager as ScheduledTaskPanelManager).TaskStartTime = DateTime.MinValue ;
					// Unscheduled stores the MinValue marker and skips the start-now and
					// start-later cases below.
					return;
				}

				// Defect #2165: must use actual current time when doing "Start Now".
				if(startNowRadioBtn.Checked)
				{
					// Set startValue the Special start now.
					(PanelManager as ScheduledTaskPanelManager).TaskStartTime = DateTime.MaxValue ;
				}
				else
				{
					// Set startValue the Start Later TaskStartTimeProperty.
					(PanelManager as ScheduledTaskPanelManager).TaskStartTime =  dtStartValue;
				}
			}
		}

		private void datePicker_CloseUp(object sender, System.EventArgs e)
		{
			// Runs when the calendar drop-down closes. The time is validated only after the load
			// is done.
			UpdateTaskStartTime(_bLoaded, true);
		}

		private void timePicker_ValueChanged(object sender, System.EventArgs e)
		{
			// Fires on each change of the time spinner, including the values set while loading.
			UpdateTaskStartTime(_bLoaded, true);
		}
		private void alwaysRuncheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// The task's flag changes as soon as the box toggles, before OnOk runs.
			Task.AlwaysRun = this.alwaysRuncheckBox.Checked;
		}

		/// <summary>
		/// Wraps a RescheduleType for the combo. The combo shows each item's ToString, and the Init
		/// and SetScheduleComputersToAll loops compare the Reschedule field to find an item.
		/// </summary>
		private struct RescheduleTypeItem
		{
			public Task.RescheduleType Reschedule;
			public RescheduleTypeItem(Task.RescheduleType type)
			{
				this.Reschedule = type;
			}
			public override string ToString()
			{
				// The text shown for each item comes from Task.GetRescheduleString, so the combo
				// displays readable names rather than enum names.
				return Task.GetRescheduleString(Reschedule);
			}
		}
	}
}
