/*
 * Holds one scheduled task in a COM-visible struct and converts it to and from database rows.
 * InitFromDataRow fills the fields from a row, turning DBNull into 0 or "" and date columns into
 * time_t integers. Columns and Values give matching name and value arrays for writing a row, with
 * the time_t fields turned back into DateTime values. The Has...Target properties decode which
 * kind of target queryIdn refers to.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{

	[ComVisible(true), 
	Guid("79C0C430-B8A4-4ae9-A12F-CC97AD600FDA")]
	public struct TASK_DATA
	{
		public int taskid;
		[MarshalAs(UnmanagedType.BStr)] public string taskName;
		public int cfgid;
		public STATUS taskStatus;
		public bool wakeMachines;
		/// <summary>
		/// Times are time_t integers; the nullable getters below read 0 as no value.
		/// </summary>
		public int timeNextStart;
		public int timeLastModified;
		public int timeLastStart;
		public int timeLastEnd;
		public int lastStatus;
		public uint weekFlags;
		public uint dayFlags;
		public int maxRetries;
		public int timesTried;
		public int taskType;
		[MarshalAs(UnmanagedType.BStr)] public string clsid;
		public int consoleuserid;
		public int packageid;
		public int deliverymethodid;
		public int rescheduleType;
		public int userGroupId;
		public int commonGroupId;
		public int queryIdn;
        public int queryType;
        public int isPublic;
        [MarshalAs(UnmanagedType.BStr)] public string remoteObjHash;
        [MarshalAs(UnmanagedType.BStr)] public string remoteObjName;
		public int timeLastRestartAll;
		/// <summary>
		/// Values writes lastSavedBy and sourceCore, but InitFromDataRow doesn't set them, so they
		/// keep whatever was assigned before.
		/// </summary>
		public string lastSavedBy;
		public string sourceCore;
		public int alwaysRun;
		public string groupTag;		
		public string notes;		
		public int revision;
		public int syncenabled;
		public int autostart;
		public int scopeuser_idn;

		[ComVisible(false)]
		private int GetIntValue(object val)
		{
			// DBNull reads as 0. Other values go through Convert.ToInt32, which throws on
			// non-numeric text and so ends in InitFromDataRow's catch.
			if (val == DBNull.Value)
				return 0;
			return Convert.ToInt32(val);
		}

		[ComVisible(false)]
		private string GetStringValue(object val)
		{
			// DBNull reads as the empty string; other values are converted and trimmed.
			if (val == DBNull.Value)
				return "";
			return Convert.ToString(val).Trim();
		}

		[ComVisible(false)]
		private int GetDatetimeValue(object val)
		{
			// A null column becomes whatever Database.DateTimeToTimeT returns for
			// DateTime.MinValue. The getters below treat that as no time only if it is 0.
			if (val == DBNull.Value)
				return Database.DateTimeToTimeT(DateTime.MinValue);
			return Database.DateTimeToTimeT(Convert.ToDateTime(val));
		}

		/// <summary>
		/// Requires a non-null row with every mandatory column. A missing column or a DBNull task
		/// id throws, is logged with the task id read so far, and is rethrown to the caller.
		/// </summary>
		[ComVisible(false)]
		public void InitFromDataRow(DataRow row)
		{
			if (row == null)
				throw new System.ArgumentException();
			try
			{
				// LD_TASK_IDN is converted without the DBNull guard, so a null key fails the whole
				// row.
				taskid				= Convert.ToInt32(row["LD_TASK_IDN"]);
				taskName			= GetStringValue(row["TASK_NAME"]).Trim();
				cfgid				= GetIntValue(row["LD_TASK_CONFIG_IDN"]);
				taskStatus			= (STATUS) GetIntValue(row["TASK_STATUS"]);
				// Any nonzero value means true.
				wakeMachines		= !( GetIntValue(row["TASK_WAKE_MACHINES"])==0 );
				timeNextStart		= GetDatetimeValue(row["NEXT_START"]);
				timeLastModified	= GetDatetimeValue(row["LAST_MODIFIED"]);
				timeLastStart		= GetDatetimeValue(row["LAST_START"]);
				timeLastEnd			= GetDatetimeValue(row["LAST_END"]);
				lastStatus			= GetIntValue(row["LAST_STATUS"]);
				// Both flag sets are read as signed ints and cast to uint without a check, so -1
				// becomes 0xFFFFFFFF.
				weekFlags			= (uint) GetIntValue(row["DAY_WEEK_FLAGS"]);
				dayFlags			= (uint) GetIntValue(row["DAY_MONTH_FLAGS"]);
				maxRetries			= GetIntValue(row["MAX_RETRIES"]);
				timesTried			= GetIntValue(row["TIMES_TRIED"]);
				consoleuserid		= GetIntValue(row["CONSOLEUSER_IDN"]);
				scopeuser_idn		= GetIntValue(row["SCOPEUSER_IDN"]);
				deliverymethodid	= GetIntValue(row["DELIVERYMETHOD_IDN"]);
				packageid			= GetIntValue(row["PACKAGE_IDN"]);
				rescheduleType		= GetIntValue(row["RESCHEDULE_TYPE"]);
				queryIdn			= GetIntValue(row["QUERY_IDN"]);
                queryType 			= GetIntValue(row["QUERY_TYPE"]);
                isPublic 			= GetIntValue(row["ISPUBLIC"]);
				userGroupId 		= GetIntValue(row["USER_CUSTOMGROUP_IDN"]);
				commonGroupId		= GetIntValue(row["COMMON_CUSTOMGROUP_IDN"]);
				remoteObjHash		= GetStringValue(row["REMOTE_OBJECT_HASH"]).Trim();
				remoteObjName		= GetStringValue(row["REMOTE_OBJECT_NAME"]).Trim();
				alwaysRun			= GetIntValue(row["ALWAYS_RUN"]);
				groupTag			= GetStringValue(row["GroupTag"]).Trim();
				notes				= GetStringValue(row["notes"]).Trim();
				revision			= GetIntValue(row["revision"]);
				syncenabled			= GetIntValue(row["syncenabled"]);
				autostart			= GetIntValue(row["autostart"]);
				
				// LAST_RESCHEDULE_TIMET already holds a time_t, so it is read as an int. When it
				// is null the field keeps its prior value.
				if (DBNull.Value != row["LAST_RESCHEDULE_TIMET"] )
				{
					timeLastRestartAll = GetIntValue(row["LAST_RESCHEDULE_TIMET"]);
				}
				//optional cols
				try
				{
					// SCRIPTTYPE and EXE_CLSID may be absent, and the error is swallowed. Both sit
					// in one try, so a missing SCRIPTTYPE also leaves clsid unset.
					taskType = GetIntValue(row["SCRIPTTYPE"]);
					clsid = row["EXE_CLSID"].ToString().Trim();
				}
				catch{}
			}
			catch (Exception e)
			{
                RollingLog.Log("GetTaskDataFromRow failed for taskid " + taskid + ".  Error: " + e.ToString());
				throw e;	//we are sent a messed up datarow - let caller handle
			}
		}
        [ComVisible(false)]
        public enum QueryType
        {
            None = 0,
            LdapQuery = 2,
            DbQuery = 1,
            DeviceGroup = 3,
        }
        [ComVisible(false)]
        public bool HasDbQueryTarget
        {
            get
            {
                // A target needs both a positive queryIdn and the matching type. For example,
                // queryIdn 7 with queryType 1 is a database query target, while queryIdn 0 is no
                // target whatever the type.
                return queryIdn > 0 && queryType == (int)QueryType.DbQuery;
            }
        }
        [ComVisible(false)]
        public bool HasLdapQueryTarget
        {
            get
            {
                return queryIdn > 0 && queryType == (int)QueryType.LdapQuery;
            }
        }
        [ComVisible(false)]
        public bool HasDeviceGroupTarget
        {
            get
            {
                return queryIdn > 0 && queryType == (int)QueryType.DeviceGroup;
            }
        }
        /// <summary>
        /// Names for writing a row, in the same order as Values(); both have 33 entries.
        /// LD_TASK_IDN, taskType, clsid and timeLastRestartAll appear in neither, so this pair
        /// doesn't write them.
        /// </summary>
        public static string[] Columns
        {
            get
            {
                return new string[33] {
                    "TASK_NAME",
                    "LD_TASK_CONFIG_IDN",
                    "TASK_STATUS",
                    "TASK_WAKE_MACHINES",
                    "NEXT_START",
                    "LAST_MODIFIED",
                    "LAST_START",
                    "LAST_END",
                    "LAST_STATUS",
                    "DAY_WEEK_FLAGS",
                    "DAY_MONTH_FLAGS",
                    "MAX_RETRIES",
                    "TIMES_TRIED",
                    "CONSOLEUSER_IDN",
                    "DELIVERYMETHOD_IDN",
                    "PACKAGE_IDN",
                    "RESCHEDULE_TYPE",
                    "QUERY_IDN",
                    "QUERY_TYPE",
                    "ISPUBLIC",
                    "USER_CUSTOMGROUP_IDN",
                    "COMMON_CUSTOMGROUP_IDN",
                    "REMOTE_OBJECT_HASH",
                    "REMOTE_OBJECT_NAME",
                    "LastSavedBy",
                    "SourceCore",
                    "ALWAYS_RUN",
					"GroupTag",
                    "Notes",
                    "Revision",
                    "SyncEnabled",
                    "AutoStart",
                    "ScopeUser_Idn",
                };
            }
        }
        public object[] Values()
        {
            // Time fields go out as DateTime through the getters below, and weekFlags and dayFlags
            // as uint. Reorder these only together with Columns.
            return new object[33] {
                taskName,
                cfgid,
                (int)taskStatus,
                wakeMachines,
                NextStart,
                LastModified,
                LastStart,
                LastEnd,
                lastStatus,
                weekFlags,
                dayFlags,
                maxRetries,
                timesTried,
                consoleuserid,
                deliverymethodid,
                packageid,
                rescheduleType,
                queryIdn,
                queryType,
                isPublic,
                userGroupId,
                commonGroupId,
                remoteObjHash,
                remoteObjName,
                lastSavedBy,
                sourceCore,
                alwaysRun,
                groupTag,
                notes,
                revision,
                syncenabled,
                autostart,
                scopeuser_idn,
            };
        }
		// our dB has timet support
        DateTime? NextStart
		{
			get
			{
				// A time_t of 0 becomes null, so an unset time is written as a database null;
				// LastStart and LastEnd do the same.
				return timeNextStart == 0 ? null : new DateTime?(Database.TimeTToDateTime(timeNextStart));
			}
		}
		DateTime LastModified
		{
			get
			{
				// Always converted, even when 0, so LAST_MODIFIED is never written as null.
				return Database.TimeTToDateTime(timeLastModified);
			}
		}
		DateTime? LastStart
		{
			get
			{
				return timeLastStart == 0 ? null : new DateTime?(Database.TimeTToDateTime(timeLastStart));
			}
		}
		DateTime? LastEnd
		{
			get
			{
				return timeLastEnd == 0 ? null : new DateTime?(Database.TimeTToDateTime(timeLastEnd));
			}
		}

		[ComVisible( false )]
		public enum RescheduleType
		{
			/// <summary>
			/// These are the numbers stored in RESCHEDULE_TYPE; rescheduleType holds them as a
			/// plain int.
			/// </summary>
			Failed = 0,
			OffBusyCanceled = 1,
			All = 2,
			FailedRetrying = 3,
			None = 4
		}
	}
}
