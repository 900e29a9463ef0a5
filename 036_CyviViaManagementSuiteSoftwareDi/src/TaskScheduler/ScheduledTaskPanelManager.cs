/*
 * Runs the property-sheet dialog for editing one scheduled task. The constructor loads the sheet
 * layout and picks a working copy of the task. OnLoad enables panels according to the user's
 * rights and builds the name control, and OnApply or OnOk validate and commit. Every panel edits
 * the same working copy returned by Task, so nothing reaches the database until OnApply calls
 * Commit. OnLoad must run before OnApply, TaskName or ValidateName, because it creates the title
 * control they read.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Text;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.ldPropertySheet;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools.CoreSync;
using CyviVia.ManagementSuite.UserManagement.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class ScheduledTaskPanelManager : PanelManager
	{
		private ldPropertySheetDialog _dialog = null;
		private SheetTitleControl _titleCtrl;
		
		protected bool _addItemsFromClipboard = false;
		/// <summary>
		/// Set only after a successful Commit in OnApply, and never cleared, so it stays true even
		/// if a later apply fails.
		/// </summary>
		protected bool _changesCommitted = false;
		/// <summary>
		/// Returned by Task and read by all panels and string properties, while IsPublicTask and
		/// ShowDialog read _taskNode.Task instead.
		/// </summary>
		protected Business.Task _tempTask;
		protected TaskNode _taskNode = null;
		protected SummaryPanel _summaryPanel;
        private SetScheduledTime _setScheduledTimePanel;
        private DistributionPackage _distributionPackagePanel;

        public SetScheduledTime SetScheduledTimePanel
        {
            get { return _setScheduledTimePanel; }
            set { _setScheduledTimePanel = value; }
        }

        public DistributionPackage DistributionPackagePanel
        {
            get { return _distributionPackagePanel; }
            set { _distributionPackagePanel = value; }
        }

		/// <summary>
		/// True only when the node and its task exist and the stored task's OwnerId equals 1;
		/// OnLoad then disables the summary panel's start-time and target buttons.
		/// </summary>
		public bool IsPublicTask 
		{
			get { return 
				  (_taskNode != null) && 
				  (_taskNode.Task != null) && 
				  (_taskNode.Task.OwnerId == 1); }
		}

		public bool AddItemsFromClipboard
		{
			get {return _addItemsFromClipboard;}
			set {_addItemsFromClipboard = value;}
		}

		/// <summary>
		/// Defaults to DateTime.MinValue; nothing in this class reads it, it is only stored for
		/// callers.
		/// </summary>
		private DateTime _taskStartTime = DateTime.MinValue;
		public DateTime TaskStartTime
		{
			get {return _taskStartTime;}
			set {_taskStartTime = value;}
		}

		public bool ChangesCommitted
		{
			get {return _changesCommitted;}
		}

		protected string _connectionString = "";
		public string ConnectionString
		{
			get { return _connectionString; }
		}

		/// <summary>
		/// taskNode and its Task must be non-null, since the task's Id is read at once to choose
		/// between reloading a stored task and editing a new one in place.
		/// </summary>
		public ScheduledTaskPanelManager(TaskNode taskNode, string xmlFileName, string connectionString)
			: base()
		{
			_taskNode = taskNode;
			_connectionString = connectionString;

			if (taskNode.Task.Id > 0)
			{
				// tempTask is the one that all the different 'schedule task' panels will be tweaking
				// instead of overwriting the values that are in the main of the task. This allows them to do an 
				// and be able to compare before and after.
				_tempTask = taskNode.Task.LoadSameTaskFromDb();
			}
			else
			{
				_tempTask = taskNode.Task;	// FYI: This is a new task, not in DB yet.
			}

			_dialog = new ldPropertySheetDialog();
			_dialog.panelManager = this;
			_dialog.Text = L10n.GetString("Title.ScheduleTask");
			// The sheet layout comes from the caller's XML file under
			// resources\SoftwareDistribution in the application's startup folder.
			_dialog.LoadXMLFile(Application.StartupPath + "\\resources\\SoftwareDistribution\\" + xmlFileName);
			_dialog.SheetTitle = L10n.GetString("Label.ScheduledTaskProperties");
			_dialog.SetSheetTitleImage
				(Application.StartupPath + "\\resources\\SoftwareDistribution\\swdHeader696.bmp");
		}

		public DialogResult ShowDialog()
		{
			// Read-only mode is decided when the dialog is shown, from the node's exportable item
			// and whether the stored task is active, not when the manager is built.
			MakeReadOnly.ApplyReadOnlyMode(_dialog, _taskNode.ExportableItem, _taskNode.Task.IsActive());
			return _dialog.ShowDialog();
		}

		public void CloseDialog()
		{
			// After this _dialog is null, so this manager cannot show, close or report through the
			// dialog again.
			_dialog.CloseDialog();
			_dialog = null;
		}

		/// <summary>
		/// Returns false and leaves the dialog open when OnApply fails or the user cancels the
		/// uninstall warning; in the second case the task has already been committed by OnApply.
		/// </summary>
		public bool OnOk(Hashtable hashTable)
		{
			if (!OnApply(hashTable))
			{
				return false;
			}

			if (SoftwareDistributionTask != null)
			{
				if (SelectedPackage != null)
				{
					// The warning applies only to a software distribution task with a package, a
					// delivery method other than custom script, and a package whose
					// uninstallPackageID is above zero.
					if (SoftwareDistributionTask.DeliveryMethod.Type != CyviVia.ManagementSuite.SoftwareDistribution.Business.DELIVERY_METHODS.CUSTOM_SCRIPT)
					{
						if(SoftwareDistributionTask.Package._PackageData.uninstallPackageID > 0)
						{
							string limitationMessage = L10n.GetString("Package.UninstallAssoc.LimitationText");
							if(MessageBox.Show(limitationMessage, "", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
							{
								return(false);
							}
						}
					}
				}
			}

			_dialog.DialogResult = DialogResult.OK;
			_dialog.Close();
			return true;
		}

		public bool OnCancel(Hashtable hashTable)
		{
			_dialog.DialogResult = DialogResult.Cancel;
			_dialog.Close();
			return true;
		}

		/// <summary>
		/// Returns an empty string when the name is valid, otherwise a localized message. Length is
		/// counted in UTF-8 bytes, not characters: 200 characters that each take two bytes make 400
		/// bytes and fail the 255 limit. Empty is tested before whitespace-only so each case gets
		/// its own message.
		/// </summary>
		private string ValidateName()
		{
			int length = Encoding.UTF8.GetByteCount(_titleCtrl.TextBox);
			if (_titleCtrl.TextBox == "")
				return L10n.GetString("ValidationError.NameCannotBeEmpty");
			if(_titleCtrl.TextBox.Trim() == "")
					return L10n.GetString("ValidationError.NameCannotBeOnlyWhitespace");
			if (length > 255)
				return string.Format(L10n.GetString("ValidationError.NameIsTooLong"), 255);
			return "";
		}

		/// <summary>
		/// If a task is active, we don't want any new changes committed to the database.
		/// </summary>
		/// <returns>true if task is active</returns>
		protected bool NotifyIfActiveTask()
		{
			// Tests the working copy, which for a stored task was reloaded from the database when
			// the manager was built.
			if (Task.IsActive())
			{
				MessageBox.Show(L10n.GetString("Information.CannotCommitActiveTask"), _dialog.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Checks run in a fixed order: rights, then active state, then name and panels. A failure
		/// in the first two returns false before any panel is validated. Any exception, including
		/// the one raised for an unrecognized failure, is shown in a message box and turned into
		/// false.
		/// </summary>
		public bool OnApply(Hashtable hashTable)
		{
			try 
			{
				// First check need for edit scheduled task permissions
				if(!RightsHelper.CanDeployScheduledTask(Task) && !RightsHelper.CanEditScheduledTask(Task))
				{
					MessageBox.Show(L10n.GetString("Error.NeedPermisionsEditTask"), 
								_dialog.Text, 
								MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return false;
				}

				// Second check for active task
				if(NotifyIfActiveTask())
					return false;
			
				bool noError = true;
				if(ValidateName() != "")
					noError = false;
				
				_titleCtrl.SetErrorString(ValidateName());
				PanelObject failedPanel = null;
				// Every panel's OnOk runs even after one fails, and only the first failure is
				// kept; Hashtable order is unspecified, so which failure counts as first can vary.
				foreach(PanelObject panel in hashTable.Values)
				{
					if(!panel.OnOk() && failedPanel == null)
						failedPanel = panel;
				}
				if(!(failedPanel == null))
				{					
					_dialog.SelectPanel(failedPanel);
					noError = false;
				}
				if(noError)
				{					
					// The name moves from the title control into the task only here, just before
					// Commit.
					Task.Name = TaskName;
					Task.Commit();
					
					// Clipboard items are added to the node only once the commit has succeeded.
					if(_addItemsFromClipboard)
						_taskNode.AddItemsFromClipboard();
					
					_changesCommitted = true;
				}
				else
				{
					// Put the slap down on common user errors like validation on email address 
					// and mismatched executable extensions
					if ((failedPanel is SmtpConfigure)||
						(failedPanel is EmailRecipients))
					{
						// Bring focus back to offending text control
						if(failedPanel is EmailRecipients)
							(failedPanel as EmailRecipients).SetFocus();
						
						// else we don't know what text control to focus on
						// so we settle for just selecting the tab
					}
						// Then check for everything else
					else 
					{
						// A SetScheduledTime failure with NoErrorMessage set returns false quietly
						// and clears the flag, so the warning shows again next time. Every other
						// failure that reaches this point raises InvalidSoftwareDistributionTask,
						// and so does an invalid name when all panels pass.
						if(failedPanel is SetScheduledTime)
						{
							SetScheduledTime ssTime = failedPanel as SetScheduledTime;
							// Check for dumb no start time warning
							if(ssTime.NoErrorMessage)
							{
								// Check box is checked to ignore warning this time,
								// to next time ask for warning again
								ssTime.NoErrorMessage = false;
								// noError is always false here.
								return noError;
							}
						}

						// Undefined error
						throw new InvalidSoftwareDistributionTask();
					}
				}

				return noError;
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, 
					L10n.GetString("Title.ScheduleTask"), 
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

		public bool OnLoad(Hashtable hashTable)
		{

			// First check for view mode
			bool _viewMode = !RightsHelper.CanEditScheduledTask(Task);
			bool _deployMode = RightsHelper.CanDeployScheduledTask(Task);

			// Target and schedule panels follow the deploy right and every other panel follows the
			// edit right; the summary, schedule and package panels are kept for GetSelectedUserId
			// and the panel properties.
			foreach(PanelObject panel in hashTable.Values)
			{
				if (panel is SummaryPanel)
				{
					_summaryPanel = (SummaryPanel)panel;
				}

				if(panel is TargetMachines || panel is SetScheduledTime)
				{
					if (panel is SetScheduledTime)
					{
						SetScheduledTimePanel = panel as SetScheduledTime;
					}
					panel.Enabled = _deployMode;
				}
				else
					panel.Enabled = !_viewMode;

				if (panel is DistributionPackage)
				{
					DistributionPackagePanel = panel as DistributionPackage;
				}
			}

			// If this is a public task, we will disable changing the start time and targets, since
			// it doesn't really make much sense to create a new condition or let all the machines run it.
			if (_summaryPanel != null && IsPublicTask)
			{
				_summaryPanel.changeStartTimeButton.Enabled = false;
				_summaryPanel.changeSelectedTargetsButton.Enabled = false;
			}

			_titleCtrl = new SheetTitleControl();
			_titleCtrl.Label = L10n.GetString("Label.ScheduledTaskName");
			_titleCtrl.TextBox = _taskNode.Text;
			if (_viewMode)
				_titleCtrl.DisableTaskNameTextBox();

			// This caps characters at 255, but ValidateName still enforces 255 UTF-8 bytes.
			_titleCtrl.MaxTextBoxLength = 255;
	
			// OK stays enabled for a user who can deploy but not edit, matching OnApply, which
			// accepts either right.
			if (_viewMode && !_deployMode)
			{
				_dialog.OkButtonEnable = false;
			}
			_dialog.SetSheetTitleControl(_titleCtrl);
			return true;
		}

		#region Properties

		#region GetStr properties -- makes it easier to bind to the property
		public string DeliveryMethodStr
		{
			get
			{
				try
				{
					// Any exception while building the delivery method from the connection string
					// yields the localized no-method text instead.
					DeliveryMethod temp = new DeliveryMethod(ConnectionString, Task.DeliveryMethod);
					return string.Format("{0} | {1}", 
						DeliveryMethodTypes.MethodTypeName(temp.Type),
						temp.Name);
				}
				catch(Exception)
				{
					return L10n.GetString("NoDeliveryMethodSelected");
				}
			}
		}

		public string PackageStr
		{
			get
			{
				SoftwareDistributionTask task = Task as SoftwareDistributionTask;
				if (task == null || task.Package == null) 
				{
					return L10n.GetString("NoPackageSelected");
				}
				// Gives the package type name and package name joined by " | ".
				return string.Format("{0} | {1}",
					PackageTypes.PackageTypeName(task.Package.Type),
					task.Package.Name);
			}
		}

		public string SelectedTargetsStr
		{
			get
			{
				return Task.GetTargetStatistics();
			}
		}
		#endregion

		public SoftwareDistributionTask SoftwareDistributionTask 
		{
			get 
			{
				return Task as SoftwareDistributionTask;
			}
		}

		/// <summary>
		/// Null when the task is not a software distribution task or has no package.
		/// </summary>
		public Package SelectedPackage
		{
			get 
			{
				if (SoftwareDistributionTask == null || SoftwareDistributionTask.Package == null)
					return null;
				return SoftwareDistributionTask.Package;
			}
		}

		public Business.Task Task
		{
			get 
			{
				return _tempTask;
			}
		}

		public string TaskName
		{
			// Reads the title control created in OnLoad, so it is only usable after OnLoad.
			get {return _titleCtrl.TextBox;}
		}

        public void FocusDistributionPackage()
        {
            _dialog.SelectPanelByName(L10n.GetString("PackageDialog.Title"));
        }

        public void FocusDeliveryMethod()
        {
            _dialog.SelectPanelByName(L10n.GetString("TaskDialog.DeliveryMethodPage.Title"));
        }

        public void FocusTargets()
        {
            _dialog.SelectPanelByName(L10n.GetString("Title.TargetMachines"));
        }

        public void FocusStartTime()
        {
            // Uses the same localization key as the dialog's window text set in the constructor.
            _dialog.SelectPanelByName(L10n.GetString("Title.ScheduleTask"));
        }

		#endregion	// properties
		
		/// <summary>
		/// Gets the currently selected user ID from the summary panel, or defaults to the console user, 
		/// if no summary panel is present
		/// </summary>
		public int GetSelectedUserId()
		{
			// _summaryPanel is set only in OnLoad, so before OnLoad, or when no summary panel
			// exists, the console user's ID is returned.
			if (_summaryPanel == null) {
				return CyviVia.ManagementSuite.WinConsole.Global.MainForm.User.ID;
			}
			else {
				return _summaryPanel.SelectedUserId;
			}
		}
        
	}
}
