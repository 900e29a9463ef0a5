/*
 * Records device-control events reported by managed computers and reads them back for reports. An
 * event enters either from an agent's XML action, through the constructor that parses its
 * pipe-separated status and is then saved, or from a database row through Fill. The static methods
 * run their own queries, each on a fresh connection that is disposed when the call ends.
 * GetBlockedDevices joins events to computers and can narrow them to scopes. The Purge overloads
 * delete history by computer, by cutoff day, or both, and PurgeAll clears the whole table.
 */
using System;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.Reporting;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class DeviceControlAction
	{ 
		/// <summary>
		/// Starts at -1 so that Save inserts a new row; a positive value means the row already
		/// exists and Save updates it.
		/// </summary>
		public int ID = -1;
		public int DeviceControlAction_Idn { get { return this.ID; } set { ID = value; } }
		public int Computer_Idn;
		public string ComputerName;
		public string Description;
		public string HardwareID; 
		public string DeviceClass;
		public string Service;
		public string Enumerator;
		public string DeviceID;
		public string VendorID;
		public string VolumeSerial;
		public SecurityActionCode ActionCode;
		public DateTime ActionDate;
		public SecurityActionType ActionType;
		public string UserName;
		public string ConfigGUID;

		/// <summary>
		/// Builds an event from an agent XML action. Status is split on '|': part 0 is always the
		/// hardware ID. For VIGMODE_ALERT_DEVICE_BLOCKED, parts 1 to 5 are class, service,
		/// enumerator, vendor ID and device ID, in that order. For any other code, part 1 is the
		/// volume serial. If status is null or has too few parts, the exception is caught, and
		/// fields assigned before the failing index keep their values.
		/// </summary>
		public DeviceControlAction(int computer_idn, XML.Action action)
		{
			this.Computer_Idn = computer_idn;
			this.Description = action.name;
			this.ActionCode = (SecurityActionCode)action.code;
			this.ActionType = (SecurityActionType)action.type;
			this.UserName = action.user;
			this.ConfigGUID = action.configguid;
			try
			{
				using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
				{
					// A positive date is a time_t value from the agent. Zero or negative falls
					// back to the database server's current date, so the event still gets a
					// timestamp.
					if (action.date > 0)
					{
						this.ActionDate = Database.Database.TimeTToDateTime(action.date);
					}
					else
					{
						this.ActionDate = database.GetDate();
					}               
				}
				string[] parts = action.status.Split(new char[]{'|'});
				this.HardwareID = parts[0];
				if (this.ActionCode == SecurityActionCode.VIGMODE_ALERT_DEVICE_BLOCKED)
				{
					this.DeviceClass = parts[1];
					this.Service = parts[2];
					this.Enumerator = parts[3];
					this.VendorID = parts[4];
					this.DeviceID = parts[5];
				}
				else
				{
					this.VolumeSerial = parts[1];
				}
			}
			catch
			{
			}
		}
        /// <summary>
        /// Throws when Fill returns false, so a null row or a conversion failure never yields a
        /// half-built object; GetBlockedDevices catches this and skips the row.
        /// </summary>
        public DeviceControlAction(DataRow row)
        {
            if (!this.Fill(row))
            {
                throw new Exception("DeviceControlAction constructor for DataRow cannot fill record for " + row);                
            }
        }

        /// <summary>
        /// Sets only the fields whose column is in the row's table, so partial selects such as the
        /// Columns list still fill. Fields without a column keep their current values. Any
        /// conversion error is logged, and the method returns false instead of throwing.
        /// </summary>
        public virtual bool Fill(DataRow row)
        {				
            try 
            {	
                if (row == null)
                {
                    return false;
                }
                if (row.Table.Columns.Contains("DeviceControlAction_Idn"))
                {
                    this.DeviceControlAction_Idn = Convert.ToInt32(row["DeviceControlAction_Idn"]);
                }
                if (row.Table.Columns.Contains("Computer_Idn"))
                {
                    this.Computer_Idn = Convert.ToInt32(row["Computer_Idn"]);
                }
                if (row.Table.Columns.Contains("Description"))
                {
                    this.Description = GlobalBiz.GetOptionalRowStringValue(row, "Description");
                }
                if (row.Table.Columns.Contains("HardwareID"))
                {
                    this.HardwareID = GlobalBiz.GetOptionalRowStringValue(row, "HardwareID");
                }
                if (row.Table.Columns.Contains("DeviceClass"))
                {
                    this.DeviceClass = GlobalBiz.GetOptionalRowStringValue(row, "DeviceClass");
                }
                if (row.Table.Columns.Contains("Service"))
                {
                    this.Service = GlobalBiz.GetOptionalRowStringValue(row, "Service");
                }
                if (row.Table.Columns.Contains("Enumerator"))
                {
                    this.Enumerator = GlobalBiz.GetOptionalRowStringValue(row, "Enumerator");
                }
                if (row.Table.Columns.Contains("DeviceID"))
                {
                    this.DeviceID = GlobalBiz.GetOptionalRowStringValue(row, "DeviceID");
                }
                if (row.Table.Columns.Contains("VendorID"))
                {
                    this.VendorID = GlobalBiz.GetOptionalRowStringValue(row, "VendorID");
                }
                if (row.Table.Columns.Contains("VolumeSerial"))
                {
                    this.VolumeSerial = GlobalBiz.GetOptionalRowStringValue(row, "VolumeSerial");
                }
                if (row.Table.Columns.Contains("ActionCode"))
                {
                    this.ActionCode = (SecurityActionCode)Convert.ToInt32(row["ActionCode"]);
                }
                if (row.Table.Columns.Contains("ActionDate"))
                {
                    // The date is read as a string and then parsed with Convert.ToDateTime, so it
                    // depends on the string form that GetOptionalRowStringValue returns.
                    this.ActionDate = Convert.ToDateTime(GlobalBiz.GetOptionalRowStringValue(row, "ActionDate"));
                }
                if (row.Table.Columns.Contains("ActionType"))
                {
                    this.ActionType = (SecurityActionType)GlobalBiz.GetOptionalRowIntValue(row, "ActionType", 0);
                }
                if (row.Table.Columns.Contains("UserName"))
                {
                    this.UserName = GlobalBiz.GetOptionalRowStringValue(row, "UserName");
                }
                if (row.Table.Columns.Contains("ConfigGUID"))
                {
                    this.ConfigGUID = GlobalBiz.GetOptionalRowStringValue(row, "ConfigGUID");
                }
                // DisplayName comes from the joined computer table (alias c), not from
                // DeviceControlAction.
                if (row.Table.Columns.Contains("DisplayName"))
                {
                    this.ComputerName = GlobalBiz.GetOptionalRowStringValue(row, "DisplayName");
                }
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("DeviceControlAction.Fill Exception: " + e.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Opens and disposes its own connection. Use the overload that takes a database to share a
        /// connection with other work.
        /// </summary>
        public bool Save()
        {
            try
            {
                using(CyviViaDatabase database = DB.GetFresh())
                {
                    return this.Save(database);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("DeviceControlAction.Save: " + e.ToString());
                return false;
            }
        }

        /// <summary>
        /// ID &lt;= 0 inserts all fourteen columns and stores the new identity in ID. Otherwise the
        /// same columns are updated in the row with that ID. Any database error is logged and
        /// returns false.
        /// </summary>
        public bool Save(CyviViaDatabase database)
        {
            try 
            {
                if (this.ID <= 0)
                {
                    this.ID = database.ExecuteInsertP("DeviceControlAction", 
                        new string[]{"Computer_Idn","Description","HardwareID","Service",
                        "DeviceClass","Enumerator", "VendorID", "DeviceID", "VolumeSerial", "ActionCode",
                        "ActionDate", "ActionType", "UserName", "ConfigGUID"},
                        this.Computer_Idn, this.Description, this.HardwareID, this.Service,
                        this.DeviceClass, this.Enumerator, this.VendorID, this.DeviceID, this.VolumeSerial, this.ActionCode,
                        this.ActionDate, this.ActionType, this.UserName, this.ConfigGUID
                        );
                }
                else
                {
                    database.ExecuteUpdateP("DeviceControlAction", 
                        new string[]{"Computer_Idn","Description","HardwareID","Service",
                        "DeviceClass","Enumerator", "VendorID", "DeviceID", "VolumeSerial", "ActionCode",
                        "ActionDate", "ActionType", "UserName", "ConfigGUID"},
                        new object[]{this.Computer_Idn, this.Description, this.HardwareID, this.Service,
                        this.DeviceClass, this.Enumerator, this.VendorID, this.DeviceID, this.VolumeSerial, this.ActionCode,
                        this.ActionDate, this.ActionType, this.UserName, this.ConfigGUID},
                        this.ID
                        );
                }
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("DeviceControlAction.Save: " + e.ToString());
                return false;
            }
        }

        #region Static Methods
        /// <summary>
        /// Select list for queries that alias DeviceControlAction as dca and computer as c. Fill
        /// maps c.DisplayName to ComputerName.
        /// </summary>
        public static string Columns
        {
            get
            {
                return "dca.DeviceControlAction_Idn, dca.Computer_Idn, dca.Description, dca.HardwareID, dca.DeviceClass, dca.Service, dca.Enumerator, dca.DeviceID, dca.VendorID, dca.VolumeSerial," +
                    " dca.ActionDate, dca.UserName, dca.ActionCode, dca.ConfigGuid, c.DisplayName";
            }
        }

        /// <summary>
        /// Keeps only the comma-separated entries that parse as integers and rebuilds them from the
        /// parsed values. For example, " 3, x ,7" becomes "3,7". If nothing parses, it returns "-1"
        /// so the IN clause is never empty.
        /// </summary>
        private static string SanitizeIdList(string list)
        {
            ArrayList ids = new ArrayList();
            foreach (string part in list.Split(','))
            {
                int id;
                if (int.TryParse(part.Trim(), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            return ids.Count > 0 ? string.Join(",", (string[])ids.ToArray(typeof(string))) : "-1";
        }

        /// <summary>
        /// Returns a list of DeviceControlAction objects with the given code, newest first. Scoping
        /// applies only when parameters is not null and both ScopeFilter and ScopeList are
        /// non-blank; it adds ScopeComputer to the FROM list, joins it on Computer_Idn and filters
        /// Scope_Idn by the sanitized list.
        /// </summary>
        public static ArrayList GetBlockedDevices(SecurityActionCode code, ReportParameters parameters)
        {
            using(CyviViaDatabase database = DB.GetFresh())
            {  
                bool scoped = false;
                string scopeList = "";
                if (parameters != null)
                {
                    scoped = (parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != string.Empty && parameters.ScopeList != null && parameters.ScopeList.Trim() != string.Empty);
                    scopeList = scoped ? SanitizeIdList(parameters.ScopeList.Trim()) : "";
                }
                // Columns is concatenated before string.Format runs, so it must contain no braces.
                // Placeholders: {0} is the numeric action code, {1} the extra table, {2} the join
                // and {3} the scope IN filter; the last three are empty when the query is not
                // scoped.
                string sql = string.Format("SELECT DISTINCT " + DeviceControlAction.Columns + 
                                            " FROM DeviceControlAction dca, computer c {1}" +
                                            "WHERE dca.computer_idn = c.computer_idn AND dca.ActionCode = {0} {2} {3} ORDER BY dca.ActionDate desc",
                                            (int)code, (scoped ? ", ScopeComputer sc " : ""), (scoped ? "and c.Computer_Idn = sc.Computer_Idn " : ""), (scoped ? String.Format("and sc.Scope_Idn in ({0})", scopeList) : ""));
                DataTable table = database.ExecuteDataTable(sql);    
                ArrayList actions = new ArrayList();     
                foreach(DataRow row in table.Rows)
                {
                    try
                    {
                        DeviceControlAction action = new DeviceControlAction(row);
                        actions.Add(action);
                    }
                    catch (Exception e)
                    {
                        RollingLog.Log(e.ToString());
                    }
                } 
                return actions;
            }
        }

        /// <summary>
        /// Builds the event from the XML action and saves it on the caller's connection. Exceptions
        /// are logged with their message only.
        /// </summary>
        public static bool AddDeviceControlAction(CyviViaDatabase database, int computer_idn, XML.Action action)
        {
            try 
            {
                DeviceControlAction ignoreAction = new DeviceControlAction(computer_idn, action);                
                return ignoreAction.Save(database);
            }
            catch (Exception e)
            {
                RollingLog.Log("AddDeviceControlAction failed: " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Deletes every event for one computer, whatever its date.
        /// </summary>
        public static void Purge(int computer_idn)
        {
            try
            {
                CyviViaDatabase database = null; 				
				using (database = DB.GetFresh())
				{
                    RollingLog.Log("Deleting all Device Control activity for computer idn: {0}", computer_idn);
					database.ExecuteNonQuery(String.Format("DELETE from DeviceControlAction where Computer_Idn = {0}", computer_idn));
				}
            }
            catch (Exception e)
            {
                RollingLog.Log("Purge failed: " + e.ToString());
            }
        }

        public static void Purge(int computer_idn, DateTime cutOffDate)
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
                {
                    // Drops the time of day, so rows from the cutoff day are kept. A cutoff at
                    // 14:30 becomes midnight of that same day, and only rows before that midnight
                    // are deleted.
                    DateTime cutoffDateTime = new DateTime(cutOffDate.Year, cutOffDate.Month, cutOffDate.Day);
                    database.ExecuteNonQueryP(
                        string.Format("DELETE from DeviceControlAction WHERE Computer_Idn = ? AND ActionDate < {0}", database.PrepToString(cutoffDateTime)),
                        -1,
                        computer_idn
                    );
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Purge failed: " + e.ToString());
            }
        }

        /// <summary>
        /// Deletes every event for every computer.
        /// </summary>
        public static void PurgeAll()
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
				{
					database.ExecuteNonQuery("DELETE from DeviceControlAction");
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PurgeAll failed: " + e.ToString());
            }
        }

        public static void Purge(DateTime cutOffDate)
        {
            try
            {
                CyviViaDatabase database = null;
                using (database = DB.GetFresh())
				{
                    // Same midnight truncation as the per-computer overload, here applied across
                    // all computers.
                    DateTime cutoffDateTime = new DateTime(cutOffDate.Year, cutOffDate.Month, cutOffDate.Day);
                    RollingLog.Log("Purging all Device Control activity before: {0}", cutoffDateTime);
                    database.ExecuteNonQueryP("DELETE from DeviceControlAction WHERE ActionDate < ?", cutoffDateTime);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Purge failed: " + e.ToString());
            }
        }
        #endregion
	}
}
