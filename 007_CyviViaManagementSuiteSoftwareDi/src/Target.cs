/*
 * Wraps one task target row as an object that the task view can show, export and remove, and picks
 * the right kind of wrapper for each row. The static factory Get reads a MACHINE_DATA row's source
 * type, LDAP source type and query id, then builds a TargetMachine, TargetLdapObject, TargetQuery,
 * TargetDeviceGroup or TargetLdapQuery. Callers then read the abstract properties directly or
 * through ListViewData and CsvRow. TargetMachine turns raw status and return codes into text,
 * first through the return code mapping cache that all targets share, then through Messages.
 * BulkDelete groups targets by kind: machines and LDAP objects each go to the database in one
 * call, and every other target deletes itself.
 */
using System;
using System.Collections;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.ResultCodes;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	using CyviVia.ManagementSuite.Database;

	/// <summary>
	/// Base for every target kind; the task id given to either constructor is what TaskId returns
	/// unless a subclass overrides it.
	/// </summary>
	public abstract class Target
	{
		private Data.TaskTable _taskTable = null;
		private int      _taskId   = 0;

		/// <summary>
		/// These numeric values are compared with MACHINE_DATA.sourceType and ldapSourceType in Get
		/// and returned as ints by TypeOfSource, so changing one changes which rows map to which
		/// class.
		/// </summary>
		public enum TargetType
		{
			Machine = 4,
			DbQuery = 1,
			LdapQuery = 2,
			DeviceGroup = 3,
			LdapObject = 100,
		};

		public Target( string connectionString, int taskId )
		{
			_taskTable = new Data.TaskTable(connectionString);
			_taskId   = taskId;
		}

		public Target( int taskId, string connectionString, int consoleUserIdn )
		{
			_taskTable = new Data.TaskTable(connectionString);
			_taskTable.ConsoleUserIdn = consoleUserIdn;
			_taskId   = taskId;
		}

		public virtual string   QueryName			{ get { return "";	} } // Virtual because some targets dont have query names
		public virtual string   ObjectName			{ get { return "";	} } // Virtual because some targets dont have object names

		#region Properties
		public abstract string   Name				{ get; }
		public abstract string   Hostname			{ get; }
		public abstract string   IPAddress			{ get; }
		public abstract string   Status				{ get; }
		public abstract int      StatusInt			{ get; }
		public abstract string   Result				{ get; }
		public abstract string   ReturnCode			{ get; }
		public abstract string   LogFile			{ get; }
		public abstract void     DeleteFromTask		();
		public abstract void     AddToTask			( int taskId );
		public abstract int      Id					{ get; }
		public abstract string   Type				{ get; }
		public abstract string   CustomMessage		{ get; }
		public abstract TargetType TypeOfTarget			{ get; }

		public abstract int		 ObjId				{ get; } // for device groups

        /// <summary>
        /// The cache is created once by the static field initializer and shared by every target, so
        /// one refresh through CheckRefreshRTCCache affects all later Result lookups.
        /// </summary>
        protected static ReturnCodeMappingCache RTCMappingsCache
        {
            get { return _rtcMappingsCache;}
        }

        /// <summary>
        /// Calls static method in ReturnCodeMappingCache to determine whether new information
        /// needs to be loaded
        /// </summary>
        public static void CheckRefreshRTCCache()
        {
            // A null cache skips the refresh instead of throwing.
            if(RTCMappingsCache != null)
            {
                RTCMappingsCache.CheckForRTCTemplateChanges();
            }
        }

        public Hashtable ListViewData
        {
            get
            {
                // A new table is built on every read, so each caller gets a snapshot of the
                // current property values. Consumers look values up by these fixed key strings,
                // and only the IP value is transformed, through IpAddressString.Pad.
                Hashtable listViewData = new Hashtable();
                listViewData["Name"]          = Name;
                listViewData["IPAddress"]     = IpAddressString.Pad(IPAddress);
                listViewData["Status"]        = Status;
                listViewData["Result"]        = Result;
                listViewData["ReturnCode"]    = ReturnCode;
                listViewData["Hostname"]      = Hostname;
                listViewData["LdapObjectName"]= ObjectName;
                listViewData["QueryName"]     = QueryName;
				listViewData["CustomMessage"] = CustomMessage;
                listViewData["LogFile"]     = LogFile;
                return listViewData;
            }
        }

		public static string CsvHeader
		{
			get
			{
				string[] columns =
					{L10n.GetString("ColumnHeader.TargetName"),
						L10n.GetString("ColumnHeader.TargetIPAddress"),
						L10n.GetString("ColumnHeader.TargetStatus"),
						L10n.GetString("ColumnHeader.TargetResult"),
						L10n.GetString("ColumnHeader.TargetReturnCode"),
						L10n.GetString("ColumnHeader.TargetHostname"),
						L10n.GetString("ColumnHeader.QueryName"),
						L10n.GetString("ColumnHeader.CustomMessage"),
						L10n.GetString("ColumnHeader.LdapObjectName")
					};

				// Each localized title is wrapped in double quotes and joined with "," between
				// them, so titles Name and IP give "Name","IP".
				return "\"" + String.Join("\",\"", columns) + "\"";
			}
		}

		public virtual string CsvRow
		{
			get
			{
				string delimiter = "\"";

				string join = "\",\"";

				// Uses the same quoting as CsvHeader, so values A, B and C become "A","B","C". A
				// null property becomes an empty field, because String.Join writes null elements
				// as empty strings.
				string[] row =
					{
						Name,
						IPAddress,
						Status,
						Result,
						ReturnCode,
						Hostname,
						QueryName,
						CustomMessage,
						ObjectName
					};

				return delimiter + String.Join( join, row ) + "\"";
			}
		}
		#endregion

		// assumes all of machines in the list exist in database
		private static void BulkDeleteMachines( string connectionString, int consoleUserIdn, int taskId, TargetMachine[] machines )
		{
			// Collects each machine's Id, which is its objid, so the whole set is removed from the
			// task in one DeleteMachinesFromTask call instead of one call per target.
			int[] ids = new int[machines.Length];
			for ( int i = 0; i < machines.Length; i++ )
			{
				ids[i] = machines[i].Id;
			}

			TaskTable table = new TaskTable(connectionString, consoleUserIdn);

			table.DeleteMachinesFromTask(taskId, ids);
		}

		private static void BulkDeleteLdapObjects( string connectionString, int consoleUserIdn, int taskId, TargetLdapObject[] ldapObjects )
		{
			TaskTable table = new TaskTable(connectionString, consoleUserIdn);

			// User ids and machine ids are gathered separately. Every LDAP object adds its Id, but
			// only objects with a positive ObjId add a machine id, so the machine array can be
			// shorter than the user array.
			ArrayList userIds = new ArrayList();
			ArrayList machineIds = new ArrayList();

			foreach(TargetLdapObject ldapObject in ldapObjects)
			{
				userIds.Add(ldapObject.Id);

				if(ldapObject.ObjId > 0)
				{
					machineIds.Add(ldapObject.ObjId);
				}
			}

			// ToArray(typeof(int)) unboxes each ArrayList into a typed int[]; the trailing 5 is
			// passed unchanged to DeleteLdapMachinesFromTask.
			table.DeleteLdapMachinesFromTask(taskId, (int[]) userIds.ToArray(typeof(int)), (int[]) machineIds.ToArray(typeof(int)), 5);
		}

		public static void BulkDelete( string connectionString, int consoleUserIdn, int taskId, Target[] targets )
		{
			ArrayList machines = new ArrayList();
			ArrayList ldapObjects = new ArrayList();
			ArrayList unknowns = new ArrayList();

			// Targets are sorted by the TypeOfTarget they report, not by their runtime class. A
			// target reporting Machine must be a TargetMachine and one reporting LdapObject must
			// be a TargetLdapObject, or the typed ToArray calls below throw InvalidCastException.
			foreach ( Target target in targets )
			{
				switch(target.TypeOfTarget)
				{
					case TargetType.Machine:
						machines.Add(target);
						break;
					case TargetType.LdapObject:
						ldapObjects.Add(target);
						break;
					default:
						unknowns.Add(target);
						break;
				}
			}

			// Each bulk call runs only when its list is non-empty, so an empty targets array
			// touches no database. Queries, device groups and any other kinds are removed one by
			// one in the loop after both bulk calls.
			if(machines.Count > 0)
			{
				BulkDeleteMachines(connectionString, consoleUserIdn, taskId, (TargetMachine[]) machines.ToArray( typeof(TargetMachine)));
			}

			if(ldapObjects.Count > 0)
			{
				BulkDeleteLdapObjects(connectionString, consoleUserIdn, taskId, (TargetLdapObject[]) ldapObjects.ToArray( typeof(TargetLdapObject)));
			}

			foreach(Target target in unknowns)
			{
				target.DeleteFromTask();
			}
		}

		/// <summary>
		/// Default image index for kinds that do not override it; TargetMachine falls back to it
		/// only when neither its mac check nor its unmanaged check applies.
		/// </summary>
		public virtual int        ImageIndex
		{
			get
			{
				return 12;
			}
		}

		/// <summary>
		/// The base getter always returns false and the setter discards the value, so the flag only
		/// sticks on subclasses that override it, as TargetMachine does.
		/// </summary>
		public virtual bool       ForMulticastCacheOnly
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public virtual int        TaskId
		{
			get
			{
				return _taskId;
			}
		}

		public int TypeOfSource
		{
			get
			{
				// LdapObject and any other unlisted kind fall to the default and report Machine,
				// 4.
				switch (this.TypeOfTarget)
				{
					case TargetType.Machine:
						return (int)TargetType.Machine;
					case TargetType.DbQuery:
						return (int)TargetType.DbQuery;
					case TargetType.LdapQuery:
						return (int)TargetType.LdapQuery;
					case TargetType.DeviceGroup:
						return (int)TargetType.DeviceGroup;
					default:
						return (int)TargetType.Machine;
				}
			}
		}

		#region Target factory
		/// <summary>
		/// The order of the checks decides the class. A row whose sourceType is Machine always
		/// becomes a TargetMachine, even if it also carries an LDAP object name. Query-based kinds
		/// also need queryIdn &gt; 0, so a DeviceGroup row with queryIdn 0 matches no branch and
		/// becomes a TargetMachine in the final else.
		/// </summary>
		public static Target Get( string connectionString, int consoleUserIdn, CyviVia.ManagementSuite.Database.MACHINE_DATA data, int queryIdn, string queryName, ETask.QueryType queryType, bool bHasLog )
		{
			// Normal source type
			if ( data.sourceType == (int)TargetType.Machine )
				return new TargetMachine(connectionString, data, bHasLog, queryIdn, queryName);
			else if(data.ldapSourceType == (int)TargetType.Machine && data.apmPolicyUserObjectName != null && data.apmPolicyUserObjectName.Length > 0)
				return new TargetLdapObject(connectionString, data, bHasLog, queryIdn, queryName);
			else if ( data.sourceType == (int)TargetType.DbQuery && queryIdn > 0 )
			{
                Data.TaskTable t = new Data.TaskTable(connectionString);
                t.ConsoleUserIdn = consoleUserIdn;
				return new TargetQuery(connectionString, consoleUserIdn, data, bHasLog, queryIdn, queryName);
			}
			else if ( data.sourceType == (int)TargetType.DeviceGroup && queryIdn > 0 )
			{
				return new TargetDeviceGroup(connectionString, consoleUserIdn, data, bHasLog, queryIdn, queryName);
			}
			else if ( (data.ldapSourceType == (int)TargetType.LdapQuery && queryIdn > 0) ||
					  (data.sourceType     == (int)TargetType.LdapQuery && queryIdn > 0) )
			{
				// Reached when either ldapSourceType or sourceType equals LdapQuery and a positive
				// query id was given.
				return new TargetLdapQuery(connectionString, consoleUserIdn, data, bHasLog, queryIdn, queryName);
			}
			else
            {
				// Fallback for every unmatched row, so Get never returns null.
				return new TargetMachine(connectionString, data, bHasLog, queryIdn, queryName);
            }
		}
		#endregion

        /// <summary>
        /// Set when the Target type is first used, before RTCMappingsCache or CheckRefreshRTCCache
        /// can read it.
        /// </summary>
        private static ReturnCodeMappingCache _rtcMappingsCache = ReturnCodeMappingCache.GetInstance();
    }

	/// <summary>
	/// Target backed by one MACHINE_DATA row captured at construction. Id and ObjId both return its
	/// objid, and every text property reads that copy, so later database changes show only in a
	/// newly built instance.
	/// </summary>
	public class TargetMachine : Target
	{
		protected MACHINE_DATA _machineData;
		/// <summary>
		/// Holds the localized log file column text when the row has a log, otherwise an empty
		/// string; LogFile returns it as is.
		/// </summary>
		protected string       _logfile = "";
		/// <summary>
		/// Separate from the base class's private table; DeleteFromTask and AddToTask both use this
		/// one.
		/// </summary>
		protected Data.TaskTable    _taskTable;
		protected string       _queryName = "";
		/// <summary>
		/// Stays 0 unless a positive query id was passed to the constructor.
		/// </summary>
		protected int          _queryId = 0;

		/// <summary>
		/// Passes machineData.taskid to the base, so TaskId and the task that DeleteFromTask
		/// removes from come from the same row value.
		/// </summary>
		public TargetMachine( string connectionString, MACHINE_DATA machineData, bool bHasLog, int queryId, string queryName ) : base(connectionString, machineData.taskid)
		{
			_taskTable = new Data.TaskTable(connectionString);
			_machineData = machineData;
			if ( bHasLog )
				_logfile = L10n.GetString("ColumnHeader.LogFile");

			if ( queryId > 0 )
				_queryId = queryId;

			if ( queryName != null && queryName.Length > 0 )
				_queryName = queryName;
		}

		#region Target Members
		public override void DeleteFromTask()
		{
			_taskTable.RemoveMachineFromTaskWithObjid(_machineData.taskid, _machineData.objid);
		}

		public override TargetType TypeOfTarget
		{
			get
			{
				return TargetType.Machine;
			}
		}

		public override int ObjId
		{
			get
			{
				return _machineData.objid;
			}
		}

		public override string QueryName
		{
			get
			{
				return _queryName;
			}
		}

		public override string ObjectName
		{
			get
			{
				if(_machineData.apmPolicyUserObjectName == null || _machineData.apmPolicyUserObjectName.Length == 0)
				{
					return "";
				}

				return _machineData.apmPolicyUserObjectName;
			}
		}

		public override void AddToTask(int taskId)
		{
			// Adds this machine's objid to the task passed in, which may differ from the task this
			// target was loaded from.
			_taskTable.AddMachineToTaskWithObjid( taskId, this.Id );
		}

		public override int Id
		{
			get
			{
				return _machineData.objid;
			}
		}

		public override string Name
		{
			get
			{
				return _machineData.szDisplayName;
			}
		}

		public override string Hostname
		{
			get
			{
				return _machineData.szHostName;
			}
		}

		public override string IPAddress
		{
			get
			{
				return _machineData.szIP;
			}
		}

		public override string Result
		{
			get
			{
				string result = String.Empty;
				// Only statuses 2, 3, 5 and 11 have a return code to describe. For these, unless
				// the target is shown for multicast caching only, the cache is asked for a
				// description keyed by task id and the full return code.
				if ( _machineData.iStatus == 2
					|| _machineData.iStatus == 3
					|| _machineData.iStatus == 5
					|| _machineData.iStatus == 11 )
				{
					if (!ForMulticastCacheOnly)
					{
						result = RTCMappingsCache.Description(TaskId, _machineData.iRetCode);
					}
				}

				// use return code mappings to check for readable result text first
				if(result != null && result.Length > 0)
				{
					return result;
				}

				// default to loading data from return code file
				int loadCode = 0;

				// When HasMappingFacility accepts the code, only its low 16 bits go to Messages,
				// so 0x00120064 becomes 0x0064, which is 100; otherwise the full code is passed.
				// This fallback also runs for every status outside the four above, because result
				// is still empty for them.
				if(ReturnCodeTemplateItem.HasMappingFacility(_machineData.iRetCode))
				{
					loadCode = _machineData.iRetCode & 0x0000FFFF;
				} else
				{
					loadCode = _machineData.iRetCode;
				}

				return Messages.LoadMachineResult(loadCode);
			}
		}

		public override string ReturnCode
		{
			get
			{
				// The low 16 bits are cast to short, so they print as signed values: 0x0064 gives
				// "100", while 0xFFFF gives "-1". Statuses other than 2, 3, 5 and 11 show an empty
				// string.
				if ( _machineData.iStatus == 2
					|| _machineData.iStatus == 3
					|| _machineData.iStatus == 5
					|| _machineData.iStatus == 11 )
					return System.Convert.ToString( (short)( _machineData.iRetCode & 0x0000FFFF ) );
				else
					return String.Empty;
			}
		}

		public override string LogFile
		{
			get
			{
				return _logfile;
			}
		}

		/// <summary>
		/// Built lazily for each instance on the first Status read, then reused on later reads.
		/// </summary>
		private System.Collections.Specialized.HybridDictionary _statusStrings = null;
		public override string Status
		{
			get
			{
				if ( _statusStrings == null )
				{
					_statusStrings = new System.Collections.Specialized.HybridDictionary();
					_statusStrings[4]			= L10n.GetString("Status.Active");
					_statusStrings[8]		= L10n.GetString("Status.Cancelled");
					_statusStrings[2]		= L10n.GetString("Status.Done");
					_statusStrings[3]			= L10n.GetString("Status.Failed");
					_statusStrings[5]	= L10n.GetString("Status.FailedDontRetry");

					_statusStrings[6]		= L10n.GetString("Status.Invalid");
					_statusStrings[-1]		= L10n.GetString("Status.NoChange");
					_statusStrings[7]	= L10n.GetString("Status.Unreachable");
					_statusStrings[0]		= L10n.GetString("Status.Waiting");
					_statusStrings[1]		= L10n.GetString("Status.Working");
					_statusStrings[10]		= L10n.GetString("Status.Delayed");
				}

				// A code with no entry, such as 9, makes the HybridDictionary indexer return null,
				// so Status is null for it.
				return _statusStrings[_machineData.iStatus] as string;
			}
		}

		public override int StatusInt
		{
			get
			{
				return _machineData.iStatus;
			}
		}


		public override string Type
		{
			get
			{
				return _machineData.szType;
			}
		}

		public override string CustomMessage
		{
			get
			{
				if(_machineData.customMessage != null)
					return _machineData.customMessage;
				else
					return "";
			}
		}

		public override int ImageIndex
		{
			get
			{
				// The mac check comes first and ignores case, so a mac row gets 14 even when its
				// scan type marks it as unmanaged. Otherwise an unmanaged scan type gives 33, and
				// everything else gets the base value.
				if ( _machineData.szType.ToLower().Equals("mac")) 
				{
					return 14;
				}

				if (CyviVia.ManagementSuite.Database.UnManagedApi.IsUnmanagedMachine(_machineData.szScanType))
				{
					return 33;
				}
				else
				{
					return base.ImageIndex;
				}
			}
		}

		/// <summary>
		/// Whether or not this target machine is to be 
		/// displayed for multicast cacheing purposes only
		/// </summary>
		private bool _bForMulticastCacheOnly =  false;
		/// <summary>
		/// Result reads this flag; when it is true, Result skips the mapping cache and goes
		/// straight to the return code fallback.
		/// </summary>
		public override bool ForMulticastCacheOnly
		{
			get { return _bForMulticastCacheOnly;}
			set { _bForMulticastCacheOnly = value;}
		}

		#endregion
	}
}
