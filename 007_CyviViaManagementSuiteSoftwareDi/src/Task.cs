/*
 * Wraps one scheduled task row (an ETask held in _eTask) and its TaskTable gateway, so callers
 * edit fields in memory and then persist them with Commit, which validates the name, inserts or
 * modifies the row and wakes the scheduler for run-now tasks. Recurrence is encoded in the
 * weekFlags and dayFlags bit masks that SetRepeatInterval writes and the Daily, Weekly, Monthly
 * and Hourly properties decode. Targets such as machines, directory objects, queries and device
 * groups are written straight to their tables and read back through LoadTargets into a cache that
 * each change clears. Set the start time before the interval, because weekly and monthly masks are
 * derived from it.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.Information;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.Scheduler.GlobalScheduler.Synchronization;
using CyviVia.SWD.Package.Data;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.APM.Interfaces;
using CyviVia.ManagementSuite.RBA;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Tasks sort by Name through IComparable; most snapin-type checks and target counts query the
	/// database on each read rather than caching.
	/// </summary>
	public class Task : CyviVia.ManagementSuite.Database.Tasks.Task, IComparable
	{
		public const int MaxNameLength = 255;

        /// <summary>
        /// Holds every persisted field; Update and GetTaskFromData replace the whole object, so
        /// references to the old ETask taken earlier go stale.
        /// </summary>
        public ETask _eTask = new ETask();
        /// <summary>
        /// Lazy cache for TaskIsForMutilcastCacheOnly: null until the first read, then kept for the
        /// life of the object; Update and ClearTargetCache leave it set.
        /// </summary>
        private bool? _bTaskIsForMutilcastCacheOnly = null;

		/// <summary>
		/// One bit per weekday, Sunday lowest; Weekly is true only when weekFlags equals exactly
		/// one of these values, and GetDayOfWeek produces the same bits.
		/// </summary>
		protected enum DaysOfWeek
		{
			Sunday	= 0x0001,
			Monday	= 0x0002,
			Tuesday	= 0x0004,
			Wednesday	= 0x0008,
			Thursday	= 0x0010,
			Friday	= 0x0020,
			Saturday	= 0x0040,
		}

		/// <summary>
		/// Choices accepted by SetRepeatInterval and SetOptions; None clears both masks and so
		/// makes the task one-off.
		/// </summary>
		public enum Interval
		{
			None = 0,
			Daily,
			Weekly,
			Monthly,
			Hourly,
		}

		/// <summary>
		/// Stored as a plain int in rescheduleType and rescheduleTypeGui; the numbers do not follow
		/// declaration order, with Failed at 0 and None at 4.
		/// </summary>
		public enum RescheduleType
		{
			None = 4,
			OffBusyCanceled = 1,
			Failed = 0,
			All = 2,
			FailedRetrying = 3
			,
			// 037's names.
			RESCHEDULE_ALL = All,
			RESCHEDULE_FAILED = Failed,
			RESCHEDULE_BUSY = OffBusyCanceled,
			// 036's name of the type its reschedule list leaves out.
			NoReschedule = None,
			// 036's names: a repeating task runs on all its devices each time; a retry of the
			// failed devices reschedules those marked failed-retrying.
			IUMtask = All,
			IncrementScheduleTime = FailedRetrying
		}

		/// <summary>
		/// weekFlags value meaning every day; Daily requires weekFlags to equal it exactly with
		/// dayFlags zero.
		/// </summary>
		protected const uint EveryDayOfWeek = 0xFF;
		/// <summary>
		/// weekFlags marker for hourly repetition, above all the weekday bits; Hourly requires it
		/// exactly with dayFlags zero.
		/// </summary>
		protected const uint HourlyInterval = 0x8000;

		/// <summary>
		/// Database gateway built in the constructor; its ConnectionString and ConsoleUserIdn also
		/// seed the query, log, group and APM helpers created elsewhere in the class.
		/// </summary>
		protected TaskTable		_taskTable;
		/// <summary>
		/// Owner id that RestoreOriginalOwner copies back into _eTask, but only when it is
		/// positive.
		/// </summary>
		protected int			_originalOwner;

		/// <summary>
		/// Maps localized interval names to Interval; shared by all instances and built on the
		/// first StringIntervalToEnum call with a non-empty string.
		/// </summary>
		private static Hashtable	_stringIntervalToEnum;

		/// <summary>
		/// Core server passed to NotifySchedulerNow by Commit; only SetStartNow changes it.
		/// </summary>
		protected string			_coreServer = "";

		/// <summary>
		/// Target cache filled by LoadTargets; _loadedTargets says whether it is current, and
		/// ClearTargetCache resets both after target changes and in Update.
		/// </summary>
		protected Target[] _targets;
		protected bool _loadedTargets;

		/// <summary>
		/// Lazily built map from MACSTATUS to its TaskMachineStatus group, used by GetMachineStates
		/// and CanAddTargetWithStatus.
		/// </summary>
		protected Hashtable _machineStatusToState;

		#region *** Object ***

		/// <summary>
		/// Setup shared by all constructors: no database read, status starts as unscheduled and the
		/// owner is the given console user.
		/// </summary>
		protected Task(string connectionString, int consoleUserIdn)
		{
			_taskTable = new TaskTable(connectionString, consoleUserIdn);
			_eTask.consoleuserid = consoleUserIdn;
			_eTask.taskStatus = STATUS.STATUS_UNSCHEDULED;
		}

		/// <summary>
		/// Loads an existing task; Update throws TaskNotFoundException when no row has this id.
		/// </summary>
		public Task(int taskId, string connectionString, int consoleUserIdn) : this(connectionString, consoleUserIdn)
		{
			Id = taskId;
			Update();
		}

		/// <summary>
		/// Creates and immediately inserts a new task: taskid 0 makes Commit take the AddTask path,
		/// so a row exists as soon as the constructor returns, and an empty name throws
		/// InvalidTaskNameException. SetUnscheduled returns at once here because the base
		/// constructor already set that status.
		/// </summary>
		protected Task(int taskCfgId, string taskName, string connectionString, int consoleUserIdn) : this(connectionString, consoleUserIdn)
		{
			_eTask.cfgid = taskCfgId;
			_eTask.taskName = taskName;
			_eTask.taskid = 0;

			SetUnscheduled();

			Commit();
		}

		/// <summary>
		/// Wraps already loaded data without reading the database, so nothing is validated until
		/// Commit and the target cache starts empty.
		/// </summary>
		public static Task GetTaskFromData(ETask taskData, string connectionString, int consoleUserIdn)
		{
			Task task = new Task(connectionString, consoleUserIdn);
			task._eTask = taskData;
			return task;
		}

		/// <summary>
		/// Rereads the row for the current Id and replaces _eTask, dropping unsaved edits; the
		/// target cache is cleared because it was built from the old data.
		/// </summary>
		public virtual void Update()
		{
			ETask task = ETask.Find(Id);
			if (task == null)
			{
				throw new TaskNotFoundException(this.Id);
			}

			_eTask = task;
			ClearTargetCache();
		}
		#endregion

		#region ** File Name Methods **

		/// <summary>
		/// Checks snapin types in a fixed order, so provisioning wins over the later checks; each
		/// check reads the snapin name from the database again.
		/// </summary>
		public virtual string XmlFileName
		{
			get
			{
				if (IsServerProvisioning)
				{
					return "Task.Provisioning.xml";
				}
				else if (IsPublishReport())
				{
					return "Task.PublishReport.xml";
				}
				else if (TargetsRequired())
				{
					return "Task.CustomScript.xml";
				}

				return "Task.CustomScriptNoTargets.xml";
			}
		}

		#endregion

		#region ** Properties **

		/// <summary>
		/// The setter clears the cached deliveryMethod object only when the id really changes, so
		/// assigning the same id keeps the loaded object.
		/// </summary>
		public int DeliveryMethod
		{
			get
			{
				return _eTask.deliverymethodid;
			}
			set
			{
				if (_eTask.deliverymethodid != value)
				{
					_eTask.deliveryMethod = null;
					_eTask.deliverymethodid = value;
				}
			}
		}
		public string Name
		{
			get
			{
				return _eTask.taskName;
			}
			set
			{
				_eTask.taskName = value;
			}
		}
		/// <summary>
		/// Negative stored ids read as 0, so callers testing Id == 0 treat them like an unsaved
		/// task.
		/// </summary>
		public int Id
		{
			get
			{
				return Math.Max(0, _eTask.taskid);
			}
			protected set
			{
				_eTask.taskid = value;
			}
		}

		public int CfgId
		{
			get
			{
				return _eTask.cfgid;
			}
		}
		/// <summary>
		/// Casts through Enum.ToObject, so any stored int is accepted, even one matching no named
		/// value.
		/// </summary>
		public RescheduleType Reschedule
		{
			get
			{
				return (RescheduleType)Enum.ToObject(typeof(RescheduleType), _eTask.rescheduleType);
			}
			set
			{
				_eTask.rescheduleType = (int) Enum.ToObject(typeof(RescheduleType), value);
			}
		}

		/// <summary>
		/// Prefers the separate GUI value unless it is -1; otherwise it falls back to
		/// rescheduleType and shows FailedRetrying as Failed. Example: rescheduleTypeGui -1 and
		/// rescheduleType 3 give Failed (0).
		/// </summary>
		public RescheduleType RescheduleGui
		{
			get
			{
                if (_eTask.rescheduleTypeGui != -1)
                {
                    return (RescheduleType)Enum.ToObject(typeof(RescheduleType), _eTask.rescheduleTypeGui);
                }
                RescheduleType retVal = (RescheduleType)Enum.ToObject(typeof(RescheduleType), _eTask.rescheduleType);
                if (retVal == RescheduleType.FailedRetrying) { return RescheduleType.Failed; }
                return retVal;
			}
		}

		public bool Scheduled
		{
			get
			{
				return !IsUnscheduled();
			}
		}
		public bool WakeupMachines
		{
			get
			{
				return _eTask.wakeMachines;
			}
			set
			{
				_eTask.wakeMachines = value;
			}
		}
		/// <summary>
		/// Recurring tasks report the stored lastStatus and one-off tasks the current taskStatus;
		/// IsCompleted and ImageIndex make the same split.
		/// </summary>
		public string Status
		{
			get
			{
				if (Recurring)
				{
					return Messages.LoadTaskStatus(_eTask.lastStatus);
				}

				return Messages.LoadTaskStatus((int)_eTask.taskStatus);
			}
		}

		public bool IsCompleted
		{
			get
			{
				STATUS status = STATUS.STATUS_ARCHIVED;

				if (Recurring)
				{
					status = (STATUS) _eTask.lastStatus;
				}
				else
				{
					status = _eTask.taskStatus;
				}


				// Any terminal outcome, successful or failed, counts as completed; every other
				// status, including pending and active ones, returns false.
				switch (status)
				{
					case STATUS.STATUS_NOT_FOUND:
					case STATUS.STATUS_PARTIAL_FAILURE:
					case STATUS.STATUS_CANCELED_BY_USER:
					case STATUS.STATUS_NO_NOTIFY_DEVICE:
					case STATUS.STATUS_TIMED_OUT_OFFLINE:
                    case STATUS.STATUS_COMPLETE:
                    case STATUS.STATUS_CORRUPTED:
                    case STATUS.STATUS_FAILED:
						return true;

					default:
						return false;
				}
			}
		}

        /// <summary>
        /// A sortable representation of the Date property
        /// </summary>
        public DateTime SortDate
        {
            get
            {
                // Tasks on hold sort as DateTime.MinValue, so an ascending sort puts them before
                // every dated task.
                if (IsOnHold())
                {
                    return DateTime.MinValue;
                }
                return _eTask.timeNextStart;
            }
        }

		public string Date
		{
			get
			{
				// On-hold tasks show a localized not-specified text instead of their stored next
				// start time.
				if (IsOnHold())
				{
					return L10n.GetString("StartTime.NotSpecified");
				}

				return _eTask.timeNextStart.ToString();
			}
		}

		public string Owner
		{
			get
			{
				// Looks the owner name up through the table on every read, keyed by task id rather
				// than by consoleuserid.
				return _taskTable.GetConsoleUser(_eTask.taskid);
			}
		}

		public int OwnerId
		{
			get
			{
				return _eTask.consoleuserid;
			}
			set
			{
				_eTask.consoleuserid = value;
			}
		}

        public int? ScopeUser_Idn
        {
            get
            {
                return _eTask.ScopeUser_Idn;
            }
            set
            {
                _eTask.ScopeUser_Idn = value;
            }
        }

		public int UserGroupId
		{
			get
			{
				return _eTask.userGroupId;
			}
			set
			{
				_eTask.userGroupId = value;
			}
		}

		public DateTime StartTime
		{
			get
			{
				return _eTask.timeNextStart;
			}
		}


		public bool Daily
		{
			get
			{
				return _eTask.dayFlags == 0 && _eTask.weekFlags == EveryDayOfWeek;
			}
		}

		public bool Hourly
		{
			get
			{
				return _eTask.dayFlags == 0 && _eTask.weekFlags == HourlyInterval;
			}
		}

		public bool Weekly
		{
			get
			{
				if (_eTask.dayFlags == 0)
				{
					// Example: weekFlags 8 (Wednesday) with dayFlags 0 is weekly; 10 (Monday and
					// Wednesday) matches no single value and is not.
					foreach(int iDay in Enum.GetValues(typeof(DaysOfWeek)))
					{
						if (_eTask.weekFlags == iDay)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		public bool Monthly
		{
			get
			{
				// Daily and Weekly both need dayFlags zero, so this reduces to any nonzero
				// day-of-month mask.
				return !Daily && !Weekly	&& _eTask.dayFlags != 0;
			}
		}

		public bool Recurring
		{
			get
			{
				// With both masks zero none of the four holds, which is how Interval.None makes a
				// task one-off.
				return (Hourly || Daily || Monthly || Weekly);
			}
		}

		public bool CanCancel
		{
			get
			{
				// Offered only for software distribution tasks that are still active, pending or
				// pull; the snapin check reads the database.
				return (IsSoftwareDistribution && (IsActive() ||
					IsPending() || IsPull()));
			}
		}

		public static string DefaultName
		{
			get
			{
				return L10n.GetString("Task.Default.Name");
			}
		}

		#endregion

		#region ** Methods **

		public void SetOwner(UserInfo userInfo)
		{
			// Moving ownership away from a nonzero previous owner resets UserGroupId to 0;
			// assigning over owner 0 keeps the group.
			if (this.OwnerId	!= userInfo.ConsoleUserIdn && this.OwnerId != 0)
			{
				this.UserGroupId = 0;
			}

			this.OwnerId = userInfo.ConsoleUserIdn;
		}

		public bool IsOwner(UserInfo userInfo)
		{
			// Compares with the in-memory owner, which differs from the database until Commit
			// runs.
			return _eTask.consoleuserid == userInfo.ConsoleUserIdn;
		}

		public void UpdateOwner()
		{
			int oldOwnerId = _eTask.consoleuserid;

			if (this.OwnerId	!= _taskTable.ConsoleUserIdn && this.OwnerId != 0)
			{
				this.UserGroupId = 0;
			}

			this.OwnerId = _taskTable.ConsoleUserIdn;

			if (oldOwnerId != _eTask.consoleuserid)
			{
				_taskTable.UpdateOwner(_eTask.taskid, _eTask.consoleuserid);
			}
		}

		public void RestoreOriginalOwner()
		{
			// Changes memory only; Commit is needed to persist the restored owner.
			if (_originalOwner > 0)
			{
				_eTask.consoleuserid = _originalOwner;
			}
		}


		public int LastRestartAllTimeT
		{
			get
			{
				return _eTask.timeLastRestartAll;
			}
		}


        private bool TaskIsForMutilcastCacheOnly
        {
            get
            {
                 // The database is asked once; later reads reuse the answer even after targets
                 // change.
                 if (_bTaskIsForMutilcastCacheOnly == null)
                      {
                        _bTaskIsForMutilcastCacheOnly = _taskTable.IsTaskForMulticastCacheOnly(this.Id);
                      }
                 return (bool)_bTaskIsForMutilcastCacheOnly;
	            }
         }


		public MACSTATUS[] GetMachineStates(TaskMachineStatus status)
		{
			ArrayList machinestates = new ArrayList();

			// Built on first use; later calls reuse the same table.
			if (_machineStatusToState == null)
			{
				InitializeMachineStatusToStateTable();
			}

			foreach (MACSTATUS state in _machineStatusToState.Keys)
			{
				// All returns every MACSTATUS that has a group; states missing from the table are
				// never returned, so the count properties below ignore them.
				if (status == TaskMachineStatus.All ||
					(TaskMachineStatus)_machineStatusToState[state] == status)
				{
					machinestates.Add(state);
				}
			}

			return (MACSTATUS[])machinestates.ToArray(typeof(MACSTATUS));
		}

		public int AllTargetsCount
		{
			get
			{
				// Each count property sends a separate database count for the states of one group,
				// so the values are read afresh on every access.
				return _taskTable.GetMachineCountByStatus(Id, GetMachineStates(TaskMachineStatus.All));
			}
		}
		public int ActiveTargetsCount
		{
			get
			{
				return _taskTable.GetMachineCountByStatus(Id, GetMachineStates(TaskMachineStatus.Active));
			}
		}
		public int PendingTargetsCount
		{
			get
			{
				return _taskTable.GetMachineCountByStatus(Id, GetMachineStates(TaskMachineStatus.Waiting));
			}
		}
		public int CompletedTargetsCount
		{
			get
			{
				return _taskTable.GetMachineCountByStatus(Id, GetMachineStates(TaskMachineStatus.Done));
			}
		}
		public int FailedTargetsCount
		{
			get
			{
				return _taskTable.GetMachineCountByStatus(Id, GetMachineStates(TaskMachineStatus.Failed));
			}
		}

		/// <summary>
		/// Percent of all targets, rounded by Convert.ToInt32, which rounds halves to even.
		/// Example: 3 of 8 is 37.5 and gives 38, 1 of 8 is 12.5 and gives 12. A total of zero
		/// returns 0 instead of dividing by zero; the total is read anew from the database.
		/// </summary>
		public int GetPercentage(int partialCount)
		{
			int total = AllTargetsCount;

			if (total <= 0)
			{
				return 0;
			}

			return Convert.ToInt32(((double)partialCount / (double)total) * 100);
		}


		public int CompareTo(object obj)
		{
			// Culture-sensitive name comparison; obj must be a Task, otherwise the cast throws.
			return Name.CompareTo(((Task)obj).Name);
		}

		/// <summary>
		/// Hook run by Commit after validation and before the row is written, so derived classes
		/// can copy their own state into _eTask.
		/// </summary>
		protected virtual void SetTaskData()
		{
		}

		public void Commit()
		{
			try {
				Validate();

				SetTaskData();

				// An ID of zero or less means no row exists yet: AddTask inserts it and its return
				// value becomes taskid, so a second Commit modifies instead of inserting. A
				// missing owner is filled with the table's console user first.
				if (_eTask.ID <= 0)
				{
					if (_eTask.OwnerIDAsInt == 0) { _eTask.OwnerID = _taskTable.ConsoleUserIdn; }
					_eTask.taskid = _taskTable.AddTask(_eTask);
				}
				else
				{
					_taskTable.ModifyTask(_eTask);
				}

				// Only run-now tasks signal the scheduler, using the core server stored by
				// SetStartNow; other statuses send no signal.
				if (_eTask.taskStatus == STATUS.STATUS_DO_NOW)
				{
					NotifySchedulerNow(_coreServer);
				}
			} catch (Exception e) { throw e; }

			// PostCommit runs only after a successful write, because any exception above is
			// rethrown first.
			PostCommit();
		}

		protected virtual void PostCommit()
		{
		}

		/// <summary>
		/// True only for a saved package of the exact EPackage type, not a subclass, delivered by a
		/// non-policy method and with an uninstall package id above zero.
		/// </summary>
		public bool PushForPackageWithUninstallAssociation()
		{
			CyviVia.SWD.Package.Data.EPackage pkg = _eTask.package as CyviVia.SWD.Package.Data.EPackage;

			if (pkg != null) 
			{
				if (pkg.ID > 0 && 
					!_eTask.IsDeliveryMethodPolicyType &&
					pkg.GetType() == (typeof (CyviVia.SWD.Package.Data.EPackage))) //not system package
				{
					return (pkg.uninstallPackageID > 0);
				}
			}

			return false;
		}

        public void StartNow(string coreServer)
        {
            // A GUI choice below zero falls back to 0 (Failed); SetStartNow stores the choice and
            // Commit then persists the task and notifies the scheduler.
            Reschedule = (RescheduleType)(RescheduleGui >= 0 ? RescheduleGui : 0);
            SetStartNow(coreServer, Reschedule);
			Commit();
        }

        /// <summary>
        /// Changes memory only; StartNow or an explicit Commit must follow for the change to reach
        /// the database and the scheduler.
        /// </summary>
        public void SetStartNow(string coreServer, RescheduleType rescheduleType)
		{
			try
			{
				_coreServer					= coreServer;
				_eTask.taskStatus			= STATUS.STATUS_DO_NOW;
				// Start time is taken from the database clock, not the local machine clock.
				_eTask.timeNextStart		= _taskTable.DatabaseDateNow;
				_eTask.rescheduleType		= (int) rescheduleType;
				_eTask.ScopeUser_Idn		= DBConsoleUser.CurrentUser.ID;
			}
			catch(Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		/// <summary>
		/// Marks the task pending at startDate without committing. Call it before SetOptions,
		/// because weekly and monthly masks are derived from StartTime.
		/// </summary>
		public void SetStartTime(DateTime startDate, RescheduleType rescheduleType)
		{
			try
			{

				_eTask.taskStatus			= STATUS.STATUS_PENDING;
				_eTask.timeNextStart		= startDate;
				_eTask.rescheduleType		= (int) rescheduleType;
				_eTask.ScopeUser_Idn		= DBConsoleUser.CurrentUser.ID;

			}
			catch(Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		public void SetRescheduleTypeGUI(RescheduleType rescheduleType)
		{
			try
			{
				// Kept apart from rescheduleType and read by RescheduleGui; -1 there means no GUI
				// choice has been stored.
				_eTask.rescheduleTypeGui = (int)rescheduleType;
			}
			catch (Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		public void SetUnscheduled()
		{
			// An already unscheduled task keeps its lastStatus; otherwise both current and last
			// status become unscheduled, which also changes what Status shows for a recurring
			// task.
			if (IsUnscheduled())
			{
				return;
			}

			_eTask.taskStatus = STATUS.STATUS_UNSCHEDULED;
			_eTask.lastStatus = (int) STATUS.STATUS_UNSCHEDULED;
		}

		public static string GetRescheduleString(RescheduleType rescheduleType)
		{
			switch (rescheduleType)
			{
				case RescheduleType.None:
					return L10n.GetString("Items.AlsoScheduleComputers.None");

				case RescheduleType.All:
					return L10n.GetString("Items.AlsoScheduleComputers.All");

				case RescheduleType.Failed:
					return L10n.GetString("Items.AlsoScheduleComputers.Failed");

				case RescheduleType.OffBusyCanceled:
					return L10n.GetString("Items.AlsoScheduleComputers.OffBusyCanceled");

				case RescheduleType.FailedRetrying:
					return L10n.GetString("Items.AlsoScheduleComputers.FailedRetrying");

				default:
					return "";
			}
		}

		/// <summary>
		/// Index 0 keeps the enum default 0, which is Failed, so the array holds all five values
		/// with Failed first.
		/// </summary>
		public static RescheduleType[] RescheduleTypes
		{
			get
			{
				RescheduleType[] types = new RescheduleType[5];

				// Skip zeroth element;
				types[1] = RescheduleType.None;
				types[2] = RescheduleType.All;
				types[3] = RescheduleType.OffBusyCanceled;
				types[4] = RescheduleType.FailedRetrying;
				return types;
			}
		}

		/// <summary>
		/// Virtual so a derived task can notify differently; Commit calls it only for run-now
		/// tasks.
		/// </summary>
		protected virtual void NotifySchedulerNow(string coreServer)
		{
			Win32.NotifyScheduler(coreServer);
		}

        #region ** Options **

        public int MaxRetriesOnFailedComputers
        {
            get
            {
                return _eTask.maxRetries;
            }
        }

		
		public bool AlwaysRun
		{
			get
			{
                return Convert.ToBoolean(_eTask.alwaysRun);
			}
			set
			{
				_eTask.alwaysRun = Convert.ToInt32(value);
			}
		}

        public string GroupTag
        {
            get
            {
                return _eTask.groupTag;
            }
            set
            {
                _eTask.groupTag = value;
            }
        }

        public void SetOptions(Interval interval, int maxRetriesOnFailedComputers)
        {
            try
            {          
                // The retry count is stored before the masks are derived; exceptions from either
                // step are passed to FriendlyExceptionThrower.Throw.
                _eTask.maxRetries    = maxRetriesOnFailedComputers;
                
                SetRepeatInterval(interval);
            }
            catch(Exception exception)
            {
                FriendlyExceptionThrower.Throw(exception);
            }
        }

		#endregion

		public static Interval StringIntervalToEnum(string interval)
		{
			// An empty string means no repetition and never touches the lookup table.
			if (interval.Length == 0)
			{
				return Interval.None;

			}

			//Initialize the string to enum hash table.
			if (_stringIntervalToEnum == null)
			{
				// Keys are the localized names as read on the first call; the table is not rebuilt
				// afterwards.
				_stringIntervalToEnum = new Hashtable();
				_stringIntervalToEnum[L10n.GetString("Interval.Daily")] = Interval.Daily;
				_stringIntervalToEnum[L10n.GetString("Interval.Weekly")] = Interval.Weekly;
				_stringIntervalToEnum[L10n.GetString("Interval.Monthly")] = Interval.Monthly;
				_stringIntervalToEnum[L10n.GetString("Interval.Hourly")] = Interval.Hourly;
			}

			// Any string that is not one of those localized names throws ArgumentException.
			if (!_stringIntervalToEnum.ContainsKey(interval))
			{
				throw new ArgumentException();
			}

			return (Interval)_stringIntervalToEnum[interval];
		}

		/// <summary>
		/// Maps the .NET DayOfWeek to the same bits as DaysOfWeek. Example: a Wednesday start
		/// returns 8, which Weekly recognises as a single day.
		/// </summary>
		protected uint GetDayOfWeek(DateTime time)
		{
			HybridDictionary dayPairs = new HybridDictionary();
			dayPairs[DayOfWeek.Monday] =    2u;
			dayPairs[DayOfWeek.Tuesday] =	4u;
			dayPairs[DayOfWeek.Wednesday] =	8u;
			dayPairs[DayOfWeek.Thursday] =	16u;
			dayPairs[DayOfWeek.Friday] =	32u;
			dayPairs[DayOfWeek.Saturday] =	64u;
			dayPairs[DayOfWeek.Sunday] =	1u;

			return(uint) dayPairs[time.DayOfWeek];
		}

		protected void SetRepeatInterval(Interval interval)
		{
			try
			{
				// timeLastStart takes the current next start before the masks change.
				_eTask.timeLastStart	= _eTask.timeNextStart;

				if (interval != Interval.None)
				{
					// Recurring is still evaluated on the old masks, so only a task turning from
					// one-off into recurring gets lastStatus pending; an already recurring task
					// keeps its last outcome.
					if (!Recurring)
					{
						_eTask.lastStatus	= (int) STATUS.STATUS_PENDING;
					}
				}

				switch (interval)
				{
					case Interval.None:
						_eTask.weekFlags = 0;
						_eTask.dayFlags = 0;
						break;

					case Interval.Daily:
						_eTask.weekFlags = EveryDayOfWeek;
						_eTask.dayFlags = 0;
						break;

					case Interval.Weekly:
						// Taken from StartTime, so SetStartTime must run first.
						_eTask.weekFlags = GetDayOfWeek(StartTime);
						_eTask.dayFlags = 0;
						break;

					case Interval.Monthly:
						_eTask.weekFlags = 0;
						// One bit per day of the month. Example: day 1 gives 1, day 15 gives 1 <<
						// 14 = 0x4000, day 31 gives 1 << 30.
						_eTask.dayFlags = (uint) (1 << (StartTime.Day - 1));
						break;

					case Interval.Hourly:
						_eTask.weekFlags = HourlyInterval;
						_eTask.dayFlags = 0;
						break;

					default:
						// Reached only by an Interval value cast from an undefined number.
						throw new ArgumentException(String.Format(L10n.GetString("Exception.InvalidInterval"), interval));
				}
			}
			catch(Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		public void Cancel()
		{
			try
			{
				// Cancels in the database only; _eTask keeps its old status until Update rereads
				// it.
				_taskTable.CancelTask(this.Id);
			}
			catch(Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		public void Delete()
		{
			// The row is removed first; a failure to reset the delegated status afterwards is
			// logged and swallowed, so Delete still returns normally.
			_eTask.DeleteFromDB();
			try
			{
				SynchronizeTaskStatus.SetDelegatedTaskStatus(_taskTable.ConnectionString, Id, STATUS.STATUS_UNSCHEDULED);
			}
			catch
			{
				RollingLog.Log("SynchronizeTaskStatus.SetDelegatedTaskStatus has an exception" );
			}
		}


		public void Rename(string newName)
		{
			try
			{
				// Writes straight through ModifyTask, so Validate, SetTaskData and PostCommit from
				// Commit do not run.
				_eTask.taskName = newName;
				_taskTable.ModifyTask(_eTask);
			}
			catch(Exception exception)
			{
				FriendlyExceptionThrower.Throw(exception);
			}
		}

		public void AddUddMachines(int[] unmanagedIds)
		{
			UnmanagedTable uddTable = new UnmanagedTable();
			int[] machineIds;

			// Unmanaged ids are translated to machine ids and then added as single targets;
			// AddMachines throws for an unsaved task.
			uddTable.TranslateUnmanagedIds(unmanagedIds, out machineIds);
			AddMachines(machineIds);
		}

        public void AddTargets(Target[] targets)
        {
            foreach (Target target in targets)
            {
                // Each target writes itself to the task through its own AddToTask with this Id.
                target.AddToTask(Id);
            }
        }

        protected void TargetQuery(int type, int queryId)
        {
            // Unsaved tasks are ignored silently here, unlike AddMachines, which throws.
            if (Id == 0)
            {
                return;
            }

            // prevent duplicates.
            HybridDictionary queries = TargetedQueriesMap();

            // TaskQuery.Key combines type and id, so the same id can be targeted once per query
            // type; the map is reread from the database on each call.
            if (queries.Contains(TaskQuery.Key(type, queryId)))
            {
                return;
            }

            ScheduledQueryTable queryTable = new ScheduledQueryTable(_taskTable.ConnectionString, Id);

            queryTable.AddQuery(type, queryId);
			// Cleared so the next GetTargets includes the new query.
			ClearTargetCache();
        }

        public void TargetLdapQuery(int queryIdn)
        {
            TargetQuery((int)ETask.QueryType.LDAP, queryIdn);
        }

        public void TargetDbQuery(int queryIdn)
        {
            TargetQuery((int)ETask.QueryType.sqlsrv, queryIdn);
        }

        public void TargetDeviceGroup(int deviceGroupIdn)
        {
            TargetQuery((int)ETask.QueryType.devicegroup, deviceGroupIdn);
        }

        internal void RemoveQuery(int type, int queryId)
        {
            if (Id == 0)
            {
                return;
            }

            // Removes the query link and then the machines resolved from it, by the same type and
            // id, before dropping the cache.
            ScheduledQueryTable queryTable = new ScheduledQueryTable(_taskTable.ConnectionString, Id);

            queryTable.RemoveQuery(type, queryId);
            _taskTable.DeleteTaskQueryMachines(Id, type, queryId);
			ClearTargetCache();
        }

        public void RemoveLdapQuery(int queryIdn)
        {
            RemoveQuery((int)ETask.QueryType.LDAP, queryIdn);
        }

        public void RemoveDbQuery(int queryIdn)
        {
            RemoveQuery((int)ETask.QueryType.sqlsrv, queryIdn);
        }

        public void RemoveDeviceGroup(int deviceGroupIdn)
        {
            RemoveQuery((int)ETask.QueryType.devicegroup, deviceGroupIdn);
        }

		public void AddMachines(int[] machinesToAdd)
		{
			AddMachines(machinesToAdd, SourceType.SingleTarget, 0);
		}

		public void AddMachines(int[] machinesToAdd, SourceType sourceType, int sourceIdn)
		{
			if (_eTask.taskid == 0)
			{
				// Machines can only be attached to a saved task.
				throw new InvalidTaskIdException();
			}

			// An empty array writes nothing and keeps the cache.
			if (machinesToAdd.Length == 0)
			{
				return;
			}

			// Plain additions use SourceType.SingleTarget with source id 0; callers that pass a
			// query or group source let LoadTargets label the rows with it.
			_taskTable.AddMachinesToTask(_eTask.taskid, machinesToAdd, sourceType, sourceIdn);
			ClearTargetCache();
		}

		/// <summary>
		/// Adds a list of APM ids to the taskmachine table as ldap objects
		/// </summary>
		/// <param name="ldapObjectIdsToAdd"></param>
		/// <returns>The number added</returns>
		public int AddLdapObjects(int[] ldapObjectIdsToAdd)
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}
			if (ldapObjectIdsToAdd.Length == 0)
			{
				return 0;
			}

			// All ids are written under SourceType.LdapObject; the returned number is the array
			// length.
			_taskTable.AddLdapObjectsToTask((int)SourceType.LdapObject, _eTask.taskid, ldapObjectIdsToAdd);
			ClearTargetCache();

			return ldapObjectIdsToAdd.Length;
		}

		public int AddLdapObjects(MemoryStream stream)
		{
			ApmObject[] objects = ApmObject.RetrieveApmDropData(_taskTable.ConnectionString, _taskTable.ConsoleUserIdn, stream);
			int queryCount = 0;
			// The stream is closed here after reading, so the caller cannot reuse it.
			stream.Close();

			if (objects == null || objects.Length == 0)
			{
				return 0;
			}

			ArrayList ldapObjectIds = new ArrayList();

			foreach(ApmObject apm in objects)
			{
				// Each dropped object is saved before its id is used.
				apm.Commit();
				// Queries become query targets through TargetLdapQuery, which skips duplicates;
				// all other objects are gathered for one bulk add.
				if (apm.IsLdapQuery)
				{
					this.TargetLdapQuery(apm.Id);
					queryCount++;
				}
				else
				{
					ldapObjectIds.Add(apm.Id);
				}
			}

			// The query count is returned only when no plain objects remain; otherwise the plain
			// object count is returned. Example: 2 queries and 3 objects return 3.
			if (ldapObjectIds.Count == 0)
			{
				return queryCount;
			}

			return AddLdapObjects((int[])ldapObjectIds.ToArray(typeof(int)));
		}

		/// <summary>
		/// This method attempts to add an LDAP query to the task.
		/// </summary>
		/// <param name="ldapQueryIdToAdd">The IDN of the query to attempt to add to the task.</param>
        public int AddLdapQuery(int ldapQueryIdToAdd)
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}
			// Zero writes nothing and returns 0.
			if (ldapQueryIdToAdd == 0)
			{
				return 0;
			}

			_taskTable.AddLdapQueryToTask(_eTask.taskid, ldapQueryIdToAdd);
   
			return ldapQueryIdToAdd;
		}

		/// <summary>
		/// A sub-method of AddLdapQuery(MemoryStream stream) that reads APM drop data from a MemoryStream and 
		/// returns the IDN of an ldap query.
		/// </summary>
		/// <param name="stream">The drop stream that contains the APM action.</param>
		/// <returns>The IDN of the LDAP query.</returns>
		private int RetrieveLdapQueryDropData(MemoryStream stream)
		{
			MemoryStreamHelper memory = new MemoryStreamHelper(stream);

			// The first integer of the drop data is skipped; the second is returned as the query
			// id.
			memory.GetInt();

			return memory.GetInt();
		}

		/// <summary>
		/// Takes some APM drop data, reads an APM LDAP query id, 
		/// and sends it on to the AddLdapQuery IN method.  An alternate entry
		/// point for APM drag and drop.
		/// </summary>
		/// <param name="stream">The drop stream that contains the LDAP query id.</param>
		/// <returns>The IDN of the LDAP query, zero if not found.</returns>
        public int AddLdapQuery(MemoryStream stream)
		{
			int ldapQueryId = RetrieveLdapQueryDropData(stream);

			// The stream is closed right after reading, before the id is checked.
			stream.Close();

			return AddLdapQuery(ldapQueryId);
		}

		public void RemoveMachines(int[] machinesToRemove)
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}

			foreach(int objid in machinesToRemove)
			{
				// One database call per object id.
				_taskTable.RemoveMachineFromTaskWithObjid(_eTask.taskid, objid);
			}
		}

		public void DeleteNonLdapResolvedMachines()
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}

			_taskTable.DeleteNonLdapResolvedMachines(this.Id);
		}

		public void RemoveMachinesFromTask()
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}

			_taskTable.RemoveMachinesFromTask(_eTask.taskid);
		}
		public void RemoveLdapObjects(int[] ldapObjectIdsToRemove)
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}

			foreach(int objid in ldapObjectIdsToRemove)
			{
				_taskTable.RemoveLdapObjectFromTask(_eTask.taskid, objid);
			}
		}

		public void RemoveLdapObjects()
		{
			if (_eTask.taskid == 0)
			{
				throw new InvalidTaskIdException();
			}

			MACHINE_DATA[] data = _taskTable.GetMachines(Id);

			foreach(MACHINE_DATA dat in data)
			{
				// Each machine row's apmPolicyUserId is passed as the object id to remove.
				_taskTable.RemoveLdapObjectFromTask(_eTask.taskid, dat.apmPolicyUserId);
			}
		}

		public void ClearTargetCache()
		{
			_loadedTargets = false;
            _targets = null;
		}

        protected string GetQueryName(int queryId, ETask.QueryType queryType)
        {
			// Builds a display name. For database queries and device groups the owner's user name
			// is appended in parentheses unless the owner id is 1; a device group with owner id 0
			// and any unknown type yield an empty string.
			switch (queryType)
			{
				case (ETask.QueryType.sqlsrv):		// DB Queries
                    QueryOwner owner = Query.GetQueryOwnerInfo(queryId);
                    // A null owner gives an empty name.
                    if (owner != null)
                    {
                        if (owner.Owner == 1)
                        {
                            return owner.Name;
                        }
                        return owner.Name + " (" + new User().GetUserById(owner.Owner).UserName + ")";
                    }
                    return string.Empty;

				case (ETask.QueryType.LDAP):			// LDAP queries
					return ApmObject.GetQueryName(_taskTable.ConnectionString, queryId);

				case (ETask.QueryType.devicegroup):	// Device groups
                    Data.CustomGroup group = new Data.CustomGroup(_taskTable.ConnectionString, _taskTable.ConsoleUserIdn, queryId);
                    if (group.UserId == 1)
                    {
                        return group.Name;
                    }
                    else if (group.UserId == 0) 
                    {
                        return "";
                    }
					return group.Name + " (" + new User().GetUserById(group.UserId).UserName + ")";
			}

			return "";
        }

        protected TaskQuery FindQuery(HybridDictionary queries, int type, int id)
        {
            // Looks up by the combined type and id key; returns null when the task does not target
            // that query.
            long key = TaskQuery.Key(type, id);

            if (!queries.Contains(key))
            {
                return null;
            }

            return queries[key] as TaskQuery;
        }

		protected void LoadTargets()
		{
			// Returns at once while the cache is current; ClearTargetCache and Update force a
			// rebuild.
			if (_loadedTargets)
			{
				return;
			}

			TargetLogs logs = new TargetLogs(_taskTable.ConnectionString, Id);
            HybridDictionary queries = TargetedQueriesMap();

            // we need a seperate map because we don't delete the members of this one.
            HybridDictionary unusedQueries = new HybridDictionary();

            foreach (TaskQuery query in queries.Values)
            {
                // unusedQueries starts as a copy of all queries; each query that labels at least
                // one machine is removed from it, leaving those that resolved nothing.
                unusedQueries.Add(query.Key(), query);
            }

			ArrayList targetList = new ArrayList();
			MACHINE_DATA[] entryList = _taskTable.GetMachines(Id);

			foreach (MACHINE_DATA entry in entryList)
			{
				int id = 0;
                string name = "";
                ETask.QueryType type = ETask.QueryType.None;

                // Each machine row carries its source; a row from a targeted query is labelled
                // with that query's id, name and type, otherwise they stay 0, empty and None.
                TaskQuery query = FindQuery(queries, entry.sourceType, entry.sourceId);

                // If no query matches the sourceType, try again with the ldapSourceType.
                if (query == null)
                {
                    query = FindQuery(queries, entry.ldapSourceType, entry.ldapSourceId);
                }

				if (query != null)
				{
					id = query.Id;
					name = query.Name;
					type = (ETask.QueryType)query.Type;

                    if (unusedQueries.Contains(query.Key()))
                    {
                        unusedQueries.Remove(query.Key());
                    }
                }

				Target target = Target.Get(_taskTable.ConnectionString, _taskTable.ConsoleUserIdn, entry, id, name, type, logs.DoesComputerHaveLog(entry.objid));
				// Every machine target gets the same task-wide multicast flag; the query
				// placeholders added below do not.
				target.ForMulticastCacheOnly = this.TaskIsForMutilcastCacheOnly;
				targetList.Add(target);
			}

            // for each unused query, add a machine data element with taskid set.
            foreach (TaskQuery query in unusedQueries.Values)
            {
                // Placeholder rows let a query with no resolved machines still appear in the list,
                // with no log.
                MACHINE_DATA entry = new MACHINE_DATA();

                entry.taskid = Id;
                entry.sourceType = query.Type;
                entry.sourceId = query.Id;
                
                targetList.Add(Target.Get(_taskTable.ConnectionString, _taskTable.ConsoleUserIdn, entry, query.Id, query.Name, (ETask.QueryType)query.Type, false));
            }
            
            _targets = (Target[])targetList.ToArray(typeof(Target));
			// The flag is set only after the array is complete, so an exception above leaves the
			// cache marked as not loaded.
			_loadedTargets = true;
		}

        protected void InitializeMachineStatusToStateTable()
        {
            // Running, file copy and outstanding-event states are active; completed ones are done;
            // errors, not-found and cancellations are failed; pending and retrying are waiting.
            // Other states belong to no group.
            _machineStatusToState = new Hashtable();

            _machineStatusToState[MACSTATUS.MACSTATUS_RUNNING]	= TaskMachineStatus.Active;
            _machineStatusToState[MACSTATUS.MACSTATUS_FILECOPY]	= TaskMachineStatus.Active;
            _machineStatusToState[MACSTATUS.MACSTATUS_MYEVENTOUTSTANDING] = TaskMachineStatus.Active;

            _machineStatusToState[MACSTATUS.MACSTATUS_COMPLETED]	= TaskMachineStatus.Done;
            _machineStatusToState[MACSTATUS.MACSTATUS_COMPLETED_REBOOTED]	= TaskMachineStatus.Done;
						
			_machineStatusToState[MACSTATUS.MACSTATUS_FAILED]	= TaskMachineStatus.Failed;
            _machineStatusToState[MACSTATUS.MACSTATUS_FILENOTFOUND]	= TaskMachineStatus.Failed;
            _machineStatusToState[MACSTATUS.MACSTATUS_NOTFOUND_ONLINE]	= TaskMachineStatus.Failed;
            _machineStatusToState[MACSTATUS.MACSTATUS_SHUTDOWN_WITH_ERROR]	= TaskMachineStatus.Failed;
            _machineStatusToState[MACSTATUS.MACSTATUS_MACHINENOTFOUND_OR_CANCELED]	= TaskMachineStatus.Failed;
            _machineStatusToState[MACSTATUS.MACSTATUS_CANCELED]	= TaskMachineStatus.Failed;

            _machineStatusToState[MACSTATUS.MACSTATUS_PENDING]	= TaskMachineStatus.Waiting;
            _machineStatusToState[MACSTATUS.MACSTATUS_RETRYING] = TaskMachineStatus.Waiting;
        }
    
        public bool CanAddTargetWithStatus(TaskMachineStatus status, int machStatus)
        {
            if (_machineStatusToState == null)
            {
                InitializeMachineStatusToStateTable();
            }

            return _machineStatusToState.ContainsKey((MACSTATUS)machStatus) && (TaskMachineStatus)_machineStatusToState[(MACSTATUS)machStatus] == status;
        }

		public Target[] GetTargets(TaskMachineStatus status)
		{
			ArrayList list = new ArrayList();

			// init the target array.

			if (Id != 0)
			{
				LoadTargets();
			}

			foreach(Target t in _targets ?? new Target[0])
			{
				// All skips the group lookup, so targets in states outside the table appear only
				// in the All list.
				if (status == TaskMachineStatus.All || CanAddTargetWithStatus(status, t.StatusInt))
				{
					list.Add(t);
				}
			}

			return (Target[])list.ToArray(typeof(Target));
		}
        
		public void ClearTaskQueryIdn(int taskIdn) 
        {
			// Uses the task id passed in, not this task's Id.
			_taskTable.ClearTaskQueryIdn(taskIdn);	
		}

		public static string ExportCSV(Target[] targets)
		{
			StringBuilder contents = new StringBuilder();

			// Header first, then one row per target, each ended by CR LF; an empty array gives
			// only the header line.
			contents.AppendFormat("{0}\r\n", Target.CsvHeader);

			foreach (Target t in targets)
			{
				contents.AppendFormat("{0}\r\n", t.CsvRow);
			}

			return contents.ToString();
		}

		public static void ExportCSV(string filePath, Target[] targets)
		{
			StreamWriter streamWriter = File.CreateText(filePath);
			// WriteLine adds one more line break after text that already ends with CR LF;
			// File.CreateText replaces any existing file.
			streamWriter.WriteLine("{0}", ExportCSV(targets));
			streamWriter.Close();
		}


		#region ** Task Configuration Properties **
		public string SnapinName
		{
			get
            {
                CyviVia.ManagementSuite.Database.TASK_CFG_DATA taskConfig;
				// Two lookups on every read: the task configuration by cfgid, then the snapin by
				// that configuration's exe id. A missing configuration throws DataException, and
				// every Is property below repeats both lookups.
				if (!_taskTable.FindTaskConfiguration(_eTask.cfgid, out taskConfig))
				{
					throw new DataException();
				}

				CyviVia.ManagementSuite.Database.SNAPIN_DATA snapInData;
				_taskTable.FindSnapinWithExeId(taskConfig.exeid, out snapInData);

				return snapInData.szSnapinName;
            }
		}

		public bool IsClientConfig
		{
			get
			{
				// Most type checks compare names exactly and case-sensitively; IsCustjob and
				// IsSecurityAndPatchManager ignore case.
				return SnapinName == ScheduleExe.ClientCfgExeName;
			}
		}
		public bool IsAdvanceAgent
		{
			get
			{
				return SnapinName == ScheduleExe.AdvanceAgentExeName;
			}
		}


		public bool IsRestoreClientRecords
		{
			get
			{
				// The configuration name for this task id is compared without regard to case, and
				// only for custom-job tasks.
				string taskName = _taskTable.GetTaskConfigName(Id);
				return this.IsCustjob && taskName.ToUpper() == "Restore Client Records".ToUpper();
			}
		}

		public bool IsCustjob
		{
			get
			{
				return string.Compare(SnapinName, ScheduleExe.CustjobExeName, true) == 0;
			}
		}

        public bool IsSecurityAndPatchManager
        {
            get
            {
                return string.Compare(SnapinName, ScheduleExe.SecurityAndPatchManagerExeName, true) == 0;
            }
        }

		public bool IsSoftwareDistribution
		{
			get
			{
				return SnapinName == ScheduleExe.SoftwareDistributionExeName;
			}
		}

		public bool IsServerProvisioning
		{
			get
			{
				return SnapinName == ScheduleExe.ServerProvisioningExeName;
			}
		}

		public bool IsUDD
		{
			get
			{
				return SnapinName == ScheduleExe.UDDExeName;
			}
		}

		public bool IsVulscan
		{
			get
			{
				return SnapinName == ScheduleExe.PatchExeName;
			}
		}

		public bool IsAlerting
		{
			get
			{
				return SnapinName == ScheduleExe.AlertingExeName;
			}
		}

		public bool IsLinkManagement
		{
			get
			{
				return SnapinName == ScheduleExe.CompositeOperationExeName;
			}
		}

		public bool IsPowerManagement
		{
			get
			{
				// Read once into a local so the five comparisons share one pair of lookups.
				string snapinName = SnapinName;
				return snapinName == ScheduleExe.CollectClientUsageInfoExeName ||
					snapinName == ScheduleExe.DeployPowerPolicyExeName ||
					snapinName == ScheduleExe.DisablePowerManagementExeName ||
					snapinName == ScheduleExe.PWMRemoteWakeupExeName ||
					snapinName == ScheduleExe.PWMTurnonProcessExeName;
			}
		}

		public bool IsReport
		{
			get
			{
				return SnapinName == ScheduleExe.PublishReportExeName;
			}
		}
        public bool IsThinkManagementSMC
        {
            get
            {
                return SnapinName == ScheduleExe.ThinkManagementSMC;
            }
        }
        public bool IsManageLocalUserAndGroup
        {
            get
            {
                return SnapinName == ScheduleExe.ManageLocalUserAndGroup;
            }
        }
		#endregion

		public virtual int TaskStatusBasedOnMachines()
		{
			// Virtual; the base version asks the database to derive a status from the task's
			// machine states.
			return (int)_taskTable.TaskStatusBasedOnMachines(Id);
		}

		#region ** Status Methods **

		public bool IsPending()
		{
			// Each status check passes the current taskStatus, not lastStatus, even for recurring
			// tasks.
			return TaskStatus.IsPending(_eTask.taskStatus);
		}

		public bool IsActive()
		{
			return TaskStatus.IsActive(_eTask.taskStatus);
		}

		public bool IsPull()
		{
			return TaskStatus.IsPull(_eTask.taskStatus);
		}

		public bool IsUnscheduled()
		{
			return TaskStatus.IsUnscheduled(_eTask.taskStatus);
		}

		public bool IsFailed()
		{
			return TaskStatus.IsFailed(_eTask.taskStatus);
		}

		public bool IsSucceeded()
		{
			return TaskStatus.IsSucceeded(_eTask.taskStatus);
		}

		public bool IsDoNow()
		{
			return TaskStatus.IsDoNow(_eTask.taskStatus);
		}

		public bool IsOnHold()
		{
			return TaskStatus.IsTaskOnHold(_eTask.taskStatus);
		}

		public bool IsPublishReport()
		{
			// Compares with a literal name rather than a ScheduleExe constant, case-sensitively.
			if (SnapinName == "PublishReport")
			{
				return true;
			}
			return false;
		}

		public bool TargetsRequired()
		{
			return SchedulerSnapin.TargetsRequired(SnapinName);
		}

		public bool IsSchedulable()
		{
			// Snapins that need no targets are always schedulable; others need a saved task with
			// at least one directory object, machine or targeted query, checked in that order
			// until one is nonzero.
			if (!TargetsRequired())
			{
				return true;
			}

			if (Id <= 0)
			{
				return false;
			}

			if (_taskTable.GetLdapObjectsInTaskCount(Id) > 0 ||
				_taskTable.GetMachinesInTaskCount(Id) > 0 || TargetedQueries().Length > 0)
			{
				return true;
			}

			return false;
		}

		public bool ContainsAPackage
		{
			get
			{
				// A package id of zero or less means no package.
				return (_eTask.packageid > 0);
			}
		}

		#endregion

		private void Validate()
		{
			// Only null and empty names are rejected.
			if (this.Name == null || this.Name.Length == 0)
			{
				throw new InvalidTaskNameException();
			}
		}
		#endregion

		#region ** Constructors **


		/// <summary>
		/// Instantiates a program execution (OnDemand Task) from the
		/// defined Program Configuration template.
		/// </summary>
		/// <param name="taskName">User-Provided Name</param>
		/// <param name="taskCfgId">Key to the Program Configuration Template</param>
		/// <param name="connectionString">Database connection string</param>
		/// <param name="consoleUserIdn">Console user the task belongs to</param>
		/// <returns>An initialized empty task object.</returns>
		public static Task Create(string taskName, int taskCfgId, string connectionString, int consoleUserIdn)
		{
			// The new task is inserted into the database before it is returned.
			return new Task(taskCfgId, taskName, connectionString, consoleUserIdn);
		}

		/// <summary>
		/// Takes some APM drop data in a MemoryStream and 
		/// instantaites a program execution (OnDemand Task)
		/// from the defined Program Configuration template.
		/// </summary>
		/// <param name="stream">The drop stream that contains the APM action.</param>
		/// <param name="connectionString">Database connection string</param>
		/// <param name="consoleUserIdn">Console user the task belongs to</param>
		/// <returns>Usable OnDemand Task object.</returns>
        public static Task Create(MemoryStream stream, string connectionString, int consoleUserIdn)
        {
            MemoryStreamHelper memory = new MemoryStreamHelper(stream);

            // The first integer is skipped; the second is the configuration id.
            memory.GetInt();
            int taskCfgId = memory.GetInt();

            CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable taskTable = new CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable(connectionString);
            taskTable.ConsoleUserIdn = consoleUserIdn;

            CyviVia.ManagementSuite.Database.TASK_CFG_DATA taskConfig;
            // An unknown configuration id returns null instead of throwing, so callers must check
            // the result.
            if (!taskTable.FindTaskConfiguration(taskCfgId, out taskConfig))
            {
                return null;
            }

            // The task takes the configuration's name and is inserted at once.
            return new Task(taskCfgId, taskConfig.szCfgName, connectionString, consoleUserIdn);
        }

		#endregion

        public int ImageIndex
        {
            get
            {
                // Recurring tasks pick their icon from lastStatus, failure checked before success;
                // one-off tasks check failure, success and activity in that order and fall back to
                // the unscheduled icon.
                if (Recurring)
                {
                    if (TaskStatus.IsFailed((STATUS) _eTask.lastStatus))
                    {
                        return 28; //TaskFailedRecurring
                    }
                    else if (TaskStatus.IsSucceeded((STATUS)_eTask.lastStatus))
                    {
                        return 27; //TaskSucceededRecurring
                    }
                    else
                    {
                        return 18; //TaskRecurring
                    }
                }
                if (IsFailed())
                {
                    return 20; //TaskFailed
                }
                if (IsSucceeded())
                {
                    return 19; //TaskSucceeded
                }
                if (IsActive())
                {
                    return 8; //TaskInProgress
                }
                return 5; //TaskUnscheduled
            }
        }

        /// <summary>
        /// Create a Task object from an existing Task. 
        /// This object will return all of it's properties
        /// from the database not the cached data
        /// </summary>
        /// <returns>Task</returns>
        public virtual Task LoadSameTaskFromDb()
        {
            // A fresh instance whose constructor rereads the row, throwing TaskNotFoundException
            // if the task was deleted; this object is left unchanged.
            return new Task(this.Id, _taskTable.ConnectionString, _taskTable.ConsoleUserIdn);

        }

		#region ** Query methods **
		/// <summary>
		/// Sets the LDAP Query Idn. 
		/// </summary>
		/// <param name="queryIdn">The IDN of the LDAP query.</param>
        [Obsolete("Multiple target support results in this replacing SetLdapQueryIdn with the TargetLdapQuery method.", false)]
        public void SetLdapQueryIdn(int queryIdn)
		{
			// Writes memory and database at once, so the query link needs no Commit; the two
			// setters below work the same way.
			_eTask.queryIdn = queryIdn;
			_eTask.queryType = ETask.QueryType.LDAP;

		    _taskTable.SetTaskLdapQueryIdn(Id, queryIdn);
		}

		/// <summary>
		/// This method will set the database query IDN on the TASK 
		/// table of the related ConsoleJobs database.
		/// </summary>
		/// <param name="queryIdn">This is crucial to ConsoleJobs to find the right query</param>
        [Obsolete("Multiple target support results in this replacing SetDbQueryIdn with the TargetDbQuery method.", false)]
        public void SetDbQueryIdn(int queryIdn)
		{
			_eTask.queryIdn = queryIdn;
			_eTask.queryType = ETask.QueryType.sqlsrv;

			_taskTable.SetTaskDbQueryIdn(Id, queryIdn);
		}

		/// <summary>
		/// Sets the device group Idn.
		/// </summary>
        [Obsolete("Multiple target support results in this replacing SetDeviceGroupIdn with the TargetDeviceGroup method.", false)]
        public void SetDeviceGroupIdn(int queryIdn)
		{
			_eTask.queryIdn = queryIdn;
			_eTask.queryType = ETask.QueryType.devicegroup;

			_taskTable.SetTaskDeviceGroup(Id, queryIdn);
		}

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
        public virtual bool CanTargetDeviceGroup { get { return true; } }

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
        public virtual bool CanTargetDbQuery { get { return true; } }

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
        public virtual bool CanTargetLdapQuery { get { return true; } }

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
		public virtual bool CanTargetLdapObjects { get { return true; } }

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
        public virtual bool CanTargetMachines { get { return true; } }

        [Obsolete("Multiple target support results in this always evaluating to true, please discontinue use.", false)]
        public bool CanAddTarget(Target target)
        {
            // Every Can property returns true in this class, so the result is true unless a
            // derived class overrides one.
            switch (target.TypeOfTarget)
            {
                case Target.TargetType.DbQuery:
                    return CanTargetDbQuery;
                case Target.TargetType.DeviceGroup:
                    return CanTargetDeviceGroup;
                case Target.TargetType.LdapQuery:
                    return CanTargetLdapQuery;
                case Target.TargetType.LdapObject:
                    return CanTargetLdapObjects;
                case Target.TargetType.Machine:
                    return CanTargetMachines;
                default:
                    break;
            }

            return true;
        }

        [Obsolete("IsLDAPQueryTargeted is obsolete, use the TargetedLdapQueries method instead.", false)]
        public bool IsLDAPQueryTargeted(int ldapQueryId)
        {
            return null != FindQuery(TargetedQueriesMap(), (int)ETask.QueryType.LDAP, ldapQueryId);
        }

        [Obsolete("IsDbQueryTargeted is obsolete, use the TargetedDbQueries method instead.", false)]
        public bool IsDbQueryTargeted(int queryId)
        {
            return null != FindQuery(TargetedQueriesMap(), (int)ETask.QueryType.sqlsrv, queryId);
        }

        [Obsolete("IsDeviceGroupTargeted is obsolete, use the TargetedDeviceGroups method instead.", false)]
        public bool IsDeviceGroupTargeted(int deviceGroupId)
        {
            return null != FindQuery(TargetedQueriesMap(), (int)ETask.QueryType.devicegroup, deviceGroupId);
        }

		/// <summary>
		/// Gets a list of TaskQuery objects in the correct order for retrieving from the interface.
		/// </summary>
		public TaskQuery[] TargetedQueries()
		{
			// Rows come from the task's query table; each name is resolved by GetQueryName, which
			// can read the database once per row.
			ScheduledQueryTable quertTable = new ScheduledQueryTable(_taskTable.ConnectionString, Id);
			DataTable queries = quertTable.GetQueries();

			// A missing table or no rows gives an empty array, never null.
			if (queries == null || queries.Rows == null || queries.Rows.Count == 0)
			{
				return new TaskQuery[0];
			}

			ArrayList queryIds = new ArrayList();

			foreach (DataRow row in queries.Rows)
			{
				int queryType = Convert.ToInt32(row["Query_Type"]);
				int queryIdn = Convert.ToInt32(row["Query_Idn"]);

				queryIds.Add(new TaskQuery(GetQueryName(queryIdn, (ETask.QueryType)queryType), queryType, queryIdn));
			}

			return (TaskQuery[])queryIds.ToArray(typeof(TaskQuery));
		}

        internal HybridDictionary TargetedQueriesMap()
        {
            TaskQuery[] queries = TargetedQueries();  
            HybridDictionary dict = new HybridDictionary();

            foreach (TaskQuery query in queries)
            {
                // HybridDictionary.Add throws on a repeated key, so rows must be unique by type
                // and id, which TargetQuery enforces when adding.
                dict.Add(query.Key(), query);
            }

            return dict;
        }

		protected TaskQuery[] FilterTargetedQueries(int queryType)
		{
            TaskQuery[] queries = TargetedQueries();
			return FilterTargetedQueries(queries, queryType);
		}

		protected TaskQuery[] FilterTargetedQueries(TaskQuery[] queries, int queryType)
		{
			// The array overload lets a caller that already read TargetedQueries filter it by type
			// without another database round trip.
			ArrayList queryIds = new ArrayList();

			foreach (TaskQuery tq in queries)
			{
				if (queryType == (int) tq.Type)
				{
					queryIds.Add(tq);
				}
			}

			return (TaskQuery[])queryIds.ToArray(typeof(TaskQuery));
		}

		public TaskQuery[] TargetedLdapQueries()
		{
			return FilterTargetedQueries((int) ETask.QueryType.LDAP);
		}

		public TaskQuery[] TargetedLdapQueries(TaskQuery[] queries)
		{
			return FilterTargetedQueries(queries, (int) ETask.QueryType.LDAP);
		}

		public TaskQuery[] TargetedDbQueries()
		{
			return FilterTargetedQueries((int) ETask.QueryType.sqlsrv);
		}

		public TaskQuery[] TargetedDbQueries(TaskQuery[] queries)
		{
			return FilterTargetedQueries(queries, (int) ETask.QueryType.sqlsrv);
		}

		public TaskQuery[] TargetedDeviceGroups()
		{
			return FilterTargetedQueries((int)ETask.QueryType.devicegroup);
		}

		public TaskQuery[] TargetedDeviceGroups(TaskQuery[] queries)
		{
			return FilterTargetedQueries(queries, (int) ETask.QueryType.devicegroup);
		}

        public Target[] GetSingleTargetMachines()
		{
		    // Reads single-target machines directly into TargetMachine objects, bypassing the
		    // cache used by GetTargets; each carries whether the machine has a log.
		    TargetLogs logs = new TargetLogs(_taskTable.ConnectionString, Id);
			ArrayList list = new ArrayList();
            MACHINE_DATA[] entryList = _taskTable.GetSingleTargetMachines(Id);

			foreach (MACHINE_DATA entry in entryList)
			{
                list.Add(new TargetMachine(_taskTable.ConnectionString, entry, logs.DoesComputerHaveLog(entry.objid), 0, null));
			}

			return (Target[])list.ToArray(typeof(Target));
		}

        public Target[] GetLdapSingleTargetMachines()
		{
            // Same as GetSingleTargetMachines but for directory objects, built as
            // TargetLdapObject.
            TargetLogs logs = new TargetLogs(_taskTable.ConnectionString, Id);
            ArrayList list = new ArrayList();
            MACHINE_DATA[] entryList = _taskTable.GetLdapSingleTargetMachines(Id);

			foreach (MACHINE_DATA entry in entryList)
			{
                list.Add(new TargetLdapObject(_taskTable.ConnectionString, entry, logs.DoesComputerHaveLog(entry.objid), 0, null));
			}

			return (Target[])list.ToArray(typeof(Target));
		}
		public void GetTargetStatistics(out int singleMachines, out int singleLdapObjects, out int dbQueries, out int ldapQueries, out int deviceGroups)
		{
            // This could be replaced by an aggregated query, but this
            // method isn't all that important
			_taskTable.GetTargetCountsBySourceType(Id, (int)SourceType.LdapObject, out singleMachines, out singleLdapObjects);
			// Machine and directory-object counts come from one database call split on
			// SourceType.LdapObject; query counts are tallied below by type, and any other query
			// type is not counted.
			dbQueries = 0;
			ldapQueries = 0;
			deviceGroups = 0;
			
			TaskQuery[] queries = TargetedQueries();

			foreach (TaskQuery query in queries)
			{
				if ((int)ETask.QueryType.sqlsrv == query.Type)
				{
					dbQueries ++;
				}
				else if ((int)ETask.QueryType.LDAP == query.Type)
				{
					ldapQueries ++;
				}
				else if ((int)ETask.QueryType.devicegroup == query.Type)
				{
					deviceGroups ++;
				}
			}
		}

		public string GetTargetStatistics()
		{
			int singleMachines;
			int singleLdapObjects;
			int dbQueries;
			int ldapQueries;
			int deviceGroups;

			GetTargetStatistics(out singleMachines, out singleLdapObjects, out dbQueries, out ldapQueries, out deviceGroups);

			// Environment.NewLine is passed as argument 0 so the localized format places its line
			// breaks; the five counts follow as arguments 1 to 5.
			return String.Format(L10n.GetString("Format.CurrentlySelectedTargets"),
                Environment.NewLine, singleMachines, singleLdapObjects, dbQueries, ldapQueries, deviceGroups);
		}

		public void SetMachinesToFailedRetrying(string ids)
		{
			DatabaseProvider provider = new DatabaseProvider(_taskTable.ConnectionString);
			
			CyviViaDatabase cyviViaDatabase =
				provider.Database;

			// ids is passed unchanged to TaskMachine together with this task's Id.
			TaskMachine.SetMachinesToFailedRetrying(cyviViaDatabase, ids, this.Id );
		}
		#endregion
	}
}
