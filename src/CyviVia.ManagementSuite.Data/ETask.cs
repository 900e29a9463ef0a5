/*
 * A scheduled task: one LD_TASK row with the Exportable columns (its Name is TASK_NAME, its owner
 * CONSOLEUSER_IDN, its ID LD_TASK_IDN). Times are DateTime here (no value: MinValue, stored as
 * NULL). The task's configuration, script, package and delivery method are read on first use.
 * SelectBase is the summary query over the task, its configuration (alias c), its scheduled
 * executable (x) and its script if any (S), to which callers append their conditions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Data
{
	public class ETask : Exportable
	{
		/// <summary>
		/// What queryIdn names (QUERY_TYPE); each caller's name is kept.
		/// </summary>
		public enum QueryType
		{
			None = 0,
			NONE = None,
			DbQuery = 1,
			DB = DbQuery,
			Query = DbQuery,
			DatabaseQuery = DbQuery,
			sqlsrv = DbQuery,
			MACHINE = DbQuery,
			LdapQuery = 2,
			LDAP = LdapQuery,
			Ldap = LdapQuery,
			DeviceGroup = 3,
			devicegroup = DeviceGroup,
			DEVICE = DeviceGroup
		}

		/// <summary>
		/// How a task synchronized from another core starts (AutoStart); UseDefault takes the
		/// core's default.
		/// </summary>
		public enum AutoStartOptions
		{
			UseDefault = 0,
			DoNotStartNow = 1,
			StartNow = 2,
			StartAtScheduledTime = 3
		}

		/// <summary>
		/// The core setting holding the default AutoStartOptions of synchronized tasks.
		/// </summary>
		public const string DefaultAutoStartConfiguration = "DefaultTaskAutoStart";

		[EColumn("LD_TASK_CONFIG_IDN")] public int cfgid;
		[EColumn("TASK_STATUS")] public STATUS taskStatus;
		[EColumn("TASK_WAKE_MACHINES")] public bool wakeMachines;
		[EColumn("NEXT_START")] public DateTime timeNextStart;
		[EColumn("LAST_MODIFIED")] public DateTime timeLastModified;
		[EColumn("LAST_START")] public DateTime timeLastStart;
		[EColumn("LAST_END")] public DateTime timeLastEnd;
		[EColumn("LAST_STATUS")] public int lastStatus;
		[EColumn("DAY_WEEK_FLAGS")] public uint weekFlags;
		[EColumn("DAY_MONTH_FLAGS")] public uint dayFlags;
		[EColumn("MAX_RETRIES")] public int maxRetries;
		[EColumn("TIMES_TRIED")] public int timesTried;
		[EColumn("PACKAGE_IDN")] public int packageid;
		[EColumn("DELIVERYMETHOD_IDN")] public int deliverymethodid;
		[EColumn("RESCHEDULE_TYPE")] public int rescheduleType;
		/// <summary>
		/// The reschedule choice shown in the console; -1 when none was stored.
		/// </summary>
		[EColumn("RESCHEDULE_TYPE_GUI")] public int rescheduleTypeGui = -1;
		[EColumn("QUERY_IDN")] public int queryIdn;
		[EColumn("QUERY_TYPE")] public QueryType queryType;
		[EColumn("ISPUBLIC")] public int isPublic;
		[EColumn("USER_CUSTOMGROUP_IDN")] public int userGroupId;
		[EColumn("COMMON_CUSTOMGROUP_IDN")] public int commonGroupId;
		[EColumn("ALWAYS_RUN")] public int alwaysRun;
		[EColumn("GroupTag")] public string groupTag;
		[EColumn("AutoStart")] public AutoStartOptions AutoStartOpts;
		[EColumn("ScopeUser_Idn")] public int? ScopeUser_Idn;
		/// <summary>
		/// A time_t, as the scheduler stores it.
		/// </summary>
		[EColumn("LAST_RESCHEDULE_TIMET")] public int timeLastRestartAll;
		[EColumn("(SELECT u.UserName FROM ConsoleUser u WHERE u.ConsoleUser_Idn = e.ScopeUser_Idn) as ScopeUser", true)] public string ScopeUser;

		/// <summary>
		/// The script type of the task's script, when the row carries SCRIPTTYPE.
		/// </summary>
		public int taskType;

		private TaskConfiguration _taskConfig;
		private EScript _script;
		private Exportable _package;
		private Exportable _deliveryMethod;

		public ETask()
		{
		}

		public override string TableName
		{
			get { return "LD_TASK"; }
		}

		[EColumn("TASK_NAME")]
		public override string Name
		{
			get { return base.Name; }
			set { base.Name = value; }
		}

		[XmlIgnore]
		public string taskName
		{
			get { return Name; }
			set { Name = value; }
		}

		[XmlIgnore]
		public int taskid
		{
			get { return ID; }
			set { ID = value; }
		}

		[XmlIgnore]
		public int consoleuserid
		{
			get { return OwnerIDAsInt; }
			set { OwnerID = value; }
		}

		#region Targets

		[XmlIgnore]
		public bool HasDbQueryTarget
		{
			get { return queryIdn > 0 && queryType == QueryType.DbQuery; }
		}

		[XmlIgnore]
		public bool HasLdapQueryTarget
		{
			get { return queryIdn > 0 && queryType == QueryType.LdapQuery; }
		}

		[XmlIgnore]
		public bool HasDeviceGroupTarget
		{
			get { return queryIdn > 0 && queryType == QueryType.DeviceGroup; }
		}

		#endregion

		#region Related records

		/// <summary>
		/// The task's configuration and scheduled executable.
		/// </summary>
		public class TaskConfiguration
		{
			public string Cfg_Name;
			public ScheduleExecutable ScheduleExe = new ScheduleExecutable();
		}

		public class ScheduleExecutable
		{
			public string EXE_NAME;
		}

		[XmlIgnore]
		public TaskConfiguration taskConfig
		{
			get
			{
				if (_taskConfig == null)
				{
					DataRow row = DB.db.ExecuteRowP("SELECT c.CFG_NAME, x.EXE_NAME FROM LD_TASK_CONFIG c LEFT OUTER JOIN LD_SCHEDULE_EXE x ON c.LD_SCHEDULE_EXE_IDN = x.LD_SCHEDULE_EXE_IDN WHERE c.LD_TASK_CONFIG_IDN = ?", cfgid);
					_taskConfig = new TaskConfiguration();
					_taskConfig.Cfg_Name = RowHelper.GetString(row, "CFG_NAME");
					_taskConfig.ScheduleExe.EXE_NAME = RowHelper.GetString(row, "EXE_NAME");
				}
				return _taskConfig;
			}
		}

		/// <summary>
		/// The script whose file name is the configuration's name; null for a task without one.
		/// </summary>
		[XmlIgnore]
		public EScript script
		{
			get
			{
				if (_script == null && !String.IsNullOrEmpty(taskConfig.Cfg_Name))
				{
					List<Exportable> scripts = LoadFromDBByColumn(typeof(EScript), DBLoadSaveLevel.Basic, "FileName", taskConfig.Cfg_Name);
					_script = scripts.Count > 0 ? (EScript)scripts[0] : null;
				}
				return _script;
			}
		}

		/// <summary>
		/// The package record (the package data assembly's EPackage), read by packageid on first
		/// use; setting it also sets packageid on save.
		/// </summary>
		[XmlIgnore]
		public Exportable package
		{
			get
			{
				if (_package == null && packageid > 0)
				{
					Type type = ExportableContainer.GetType("CyviVia.SWD.Package.Data", "CyviVia.SWD.Package.Data.EPackage");
					if (type != null)
						_package = LoadFromDB(type, packageid);
				}
				return _package;
			}
			set { _package = value; }
		}

		/// <summary>
		/// The delivery method (an agent behavior), read by deliverymethodid on first use.
		/// </summary>
		[XmlIgnore]
		public Exportable deliveryMethod
		{
			get
			{
				if (_deliveryMethod == null && deliverymethodid > 0)
				{
					BehaviorTypeEnum type = DeliveryMethodType;
					if (type != BehaviorTypeEnum.Unknown)
						_deliveryMethod = LoadFromDB(EAgentBehavior.New(type).GetType(), deliverymethodid);
				}
				return _deliveryMethod;
			}
			set { _deliveryMethod = value; }
		}

		private BehaviorTypeEnum DeliveryMethodType
		{
			get
			{
				EAgentBehavior method = _deliveryMethod as EAgentBehavior;
				if (method != null)
					return method.BehaviorType;
				return (BehaviorTypeEnum)DB.db.ExecuteScalarP("SELECT BehaviorType FROM AgentBehavior WHERE AgentBehavior_Idn = ?", deliverymethodid);
			}
		}

		[XmlIgnore]
		public string PackageName
		{
			get
			{
				return RowHelper.GetString(DB.db.ExecuteRowP("SELECT Name FROM Package WHERE Package_Idn = ?", packageid), "Name");
			}
		}

		[XmlIgnore]
		public string MethodName
		{
			get
			{
				return RowHelper.GetString(DB.db.ExecuteRowP("SELECT Name FROM AgentBehavior WHERE AgentBehavior_Idn = ?", deliverymethodid), "Name");
			}
		}

		/// <summary>
		/// The display name of the delivery method's kind; null for a task without one.
		/// </summary>
		[XmlIgnore]
		public string DeliveryMethodTypeAsString
		{
			get
			{
				if (deliverymethodid <= 0)
					return null;
				return DataResources.GetString("DeliveryMethodType_" + DeliveryMethodType);
			}
		}

		/// <summary>
		/// True for the policy (pull) kinds of delivery method.
		/// </summary>
		[XmlIgnore]
		public bool IsDeliveryMethodPolicyType
		{
			get
			{
				if (deliverymethodid <= 0 && _deliveryMethod == null)
					return false;
				BehaviorTypeEnum type = DeliveryMethodType;
				return type == BehaviorTypeEnum.DM_Pull || type == BehaviorTypeEnum.DM_PushPull;
			}
		}

		#endregion

		#region Load and save

		public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
			base.OnLoadFromDB(rh, whatToLoad);
			taskType = rh.GetInt("SCRIPTTYPE");
		}

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (_package != null && _package.ID > 0)
				packageid = _package.ID;
			if (_deliveryMethod != null && _deliveryMethod.ID > 0)
				deliverymethodid = _deliveryMethod.ID;
			timeLastModified = DateTime.Now;
			base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
		}

		/// <summary>
		/// Saves the task's row (a new task gets its ID).
		/// </summary>
		public void Modify()
		{
			SaveToDB(false, DBLoadSaveLevel.Basic);
		}

		/// <summary>
		/// Saves a copy of the task for another owner and group (group 0: none); unless keepName,
		/// the copy's name is made unique for its owner.
		/// </summary>
		public ETask Copy(int ownerID, int groupID, bool keepName)
		{
			ETask copy = (ETask)ImportFromByteArray(ExportToByteArray(), typeof(ETask));
			copy.ID = -1;
			copy.Guid = null;
			copy.OwnerID = ownerID;
			copy.userGroupId = Math.Max(0, groupID);
			if (!keepName)
				copy.MakeNameUnique();
			copy.SaveToDB(false, DBLoadSaveLevel.Basic);
			return copy;
		}

		public bool IsCoreSyncEnabled()
		{
			return SyncEnabled == SyncEnabledEnum.Yes;
		}

		#endregion

		#region Static

		public static ETask Find(int taskId)
		{
			return (ETask)LoadFromDB(typeof(ETask), DBLoadSaveLevel.Basic, taskId);
		}

		/// <summary>
		/// The owner's tasks that are in no task folder.
		/// </summary>
		public static List<ETask> GetUngroupedTasks(int ownerID, DBLoadSaveLevel whatToLoad)
		{
			return DB.ConvertResultsToType<ETask>(LoadFromDBByFilter(typeof(ETask), whatToLoad,
				"e.ConsoleUser_Idn = ? AND (e.USER_CUSTOMGROUP_IDN IS NULL OR e.USER_CUSTOMGROUP_IDN = 0)", ownerID));
		}

		/// <summary>
		/// Records the object a delegated task came from on the originating core.
		/// </summary>
		public static void SetRemoteOperationInfo(int taskIdn, string hash, string objectName)
		{
			DB.db.ExecuteNonQueryP("UPDATE LD_TASK SET REMOTE_OBJECT_HASH = ?, REMOTE_OBJECT_NAME = ? WHERE LD_TASK_IDN = ?", hash, objectName, taskIdn);
		}

		/// <summary>
		/// The core's default start of tasks synchronized from another core.
		/// </summary>
		public static AutoStartOptions GetDefaultAutoStartOption(bool syncEnabled)
		{
			if (!syncEnabled)
				return AutoStartOptions.DoNotStartNow;
			return (AutoStartOptions)CoreConfiguration.GetIntConfiguration(DefaultAutoStartConfiguration, (int)AutoStartOptions.DoNotStartNow);
		}

		public static string SelectBase
		{
			get
			{
				return "SELECT " + new ETask().EColumnNamesFormatted + ", S.SCRIPTTYPE FROM LD_TASK e, LD_TASK_CONFIG c " +
					"LEFT OUTER JOIN SCRIPT S ON c.CFG_NAME = S.FILENAME, LD_SCHEDULE_EXE x " +
					"WHERE e.LD_TASK_CONFIG_IDN = c.LD_TASK_CONFIG_IDN AND c.LD_SCHEDULE_EXE_IDN = x.LD_SCHEDULE_EXE_IDN";
			}
		}

		#endregion
	}
}
