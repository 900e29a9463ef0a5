/*
 * Stores intrusion-prevention events that agents report, reads them back for reports, and prunes
 * old ones. RecordActions is the entry point for incoming events: it runs the once-per-day purge,
 * builds one HipsAction per reported action, and saves each through the caller's database. For
 * events seen in learning mode it also adds the file to trusted file lists. The report methods
 * share one scope filter, turn database rows into HipsAction objects through Fill, and fold
 * consecutive rows of the sorted result into counts. The static purge state lives in the process
 * and is also persisted in PatchSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;

using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Reporting;
using DALSALOR = CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// One reported event: which computer, which file (path, hash, size, date, version), and what
	/// action code and type it got. Instances come from an agent message, from explicit values, or
	/// from a database row.
	/// </summary>
	public class HipsAction 
	{
		/// <summary>
		/// BNF column paths for report columns. ColumnsToGetBnf2 lists them in the same order as
		/// the SQL columns in ColumnsToGet2.
		/// </summary>
		public static readonly string ActionTakenBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"Action Taken\"";
		public static readonly string ActionCodeBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"Action Code\"";
		public static readonly string ActionDateBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"Action Date\"";
		public static readonly string ApplicationBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"Application\"";
		public static readonly string MD5HashBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"MD5 Hash\"";
		public static readonly string FileSizeBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"File Size\"";
		public static readonly string FileDateBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"File Date\"";
		public static readonly string FileVersionBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"File Version\"";
		public static readonly string UserNameBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"User name\"";
		public static readonly string ConfigGUIDBnf = "\"Computer\".\"Security\".\"Host Instrusion Prevention\".\"Configuration GUID\"";
		public static readonly string ActionTypeCodeBnf = "\"Computer\".\"Security\".\"Host Intrusion Prevention\".\"Action Type Code\"";

		/// <summary>
		/// Readable form of ActionCode, set by Initialize at the end of every constructor.
		/// </summary>
		public string Text = null;
		public int Computer_Idn;
		public string ActionTaken = null;
		public SecurityActionCode ActionCode;
		public DateTime ActionDate = DateTime.MinValue;
		public string Application = null;
		public string Hash = null;
		public string ComputerDisplayName = null;
		public SecurityActionType Type;
		public long FileSize;
		public DateTime FileDate = DateTime.MinValue;
		public string FileVersion = null;
		public string UserName = null;
		public string ConfigGUID = null;

		/// <summary>
		/// Used only by the aggregating report methods. It holds how many rows were folded into
		/// this one, and it stays 0 on every other instance.
		/// </summary>
		public int NumberOfComputersReporting = 0;
		
		/// <summary>
		/// Process-wide state for DeleteOldHipsActionsOncePerDay. The last-run time is read from
		/// PatchSettings only on the first call in each process.
		/// </summary>
		private static bool _loadedStaticValues = false;
		private static DateTime _lastDeletedOldHipsActions = DateTime.MinValue;

        /// <summary>
        /// Alias for ID. Fill sets it from a loaded row, and Save(database) sets it from the insert
        /// result.
        /// </summary>
        public int HipsAction_Idn
		{
			get { return this.ID; }
			set { this.ID = value; }
		}

		/// <summary>
		/// Stays -1 until the record is loaded or saved. RemoveFromDB with -1 deletes by that id.
		/// </summary>
		public int ID = -1;

		/// <summary>
		/// Public constructor
		/// </summary>
		public HipsAction() 
		{
			Initialize();
		}

		/// <summary>
		/// Builds an event from an agent message. A positive action.date is a time_t value; zero or
		/// less means the database server's current date is used.
		/// </summary>
		public HipsAction(int computer_idn, XML.Action action)
		{
			Computer_Idn = computer_idn;
			ActionTaken = action.name;
			ActionCode = (SecurityActionCode)action.code;
			Type = (SecurityActionType)action.type;
			UserName = action.user;
			ConfigGUID = action.configguid;


			// Every failure in the date lookup or in status parsing is swallowed. Fields already
			// assigned keep their values, and the rest stay at their defaults.
			try
			{
				using (CyviViaDatabase database = DALSALOR.CyviViaDatabase.GetFresh())
				{
					if (action.date > 0)
					{
						ActionDate = DALSALOR.Database.TimeTToDateTime(action.date);
					}
					else
					{
						ActionDate = database.GetDate();
					}
				}
				// The status field holds application|hash|size|file time|version, where the file
				// time is a Windows FILETIME in UTC. For "app.exe|h|2048|t|1.0", Application is
				// "app.exe" and FileSize is 2048. A status with fewer than five parts throws at
				// the first missing index.
				string[] parts = action.status.Split("|".ToCharArray());
				Application = parts[0];
				Hash = parts[1];
                FileSize = Convert.ToInt64(parts[2]);
                FileDate = DateTime.FromFileTimeUtc(Convert.ToInt64(parts[3]));
                FileVersion = parts[4];
			}
			catch
			{
			}
			Initialize();

		}

		/// <summary>
		/// Builds an event from explicit values. UserName and ConfigGUID stay null.
		/// </summary>
		public HipsAction(int computer_idn, string actionTaken, SecurityActionCode actionCode, DateTime actionDate, string application, 
			string hash, SecurityActionType type, 
			long fileSize, DateTime fileDate, string version) 
		{	
			Computer_Idn = computer_idn;
			ActionTaken = actionTaken;
			ActionCode = actionCode;
			ActionDate = actionDate;
			Application = application;
			Hash = hash;
			Type = type;
			FileSize = fileSize;
            try
            {
                FileDate = fileDate;
            } catch
            {
                FileDate = DateTime.MinValue;
            }
			FileVersion = version;
			
			Initialize();
		}

		/// <summary>
		/// Throws when Fill fails, which happens on a null row or on any conversion error during
		/// Fill.
		/// </summary>
		public HipsAction(DataRow row) 
		{
			if (! Fill(row))
			{
				throw new Exception("HipsAction constructor for DataRow cannot fill record for " + row);
			}
			Initialize();
		}

		/// <summary>
		/// Loads one record by id through FindRow. FindRow selects no display name, so
		/// ComputerDisplayName gets whatever the optional-value helper returns for a missing
		/// column.
		/// </summary>
		public HipsAction(int id) 
		{
			DataRow row = FindRow(id);
			if (! Fill(row))
			{
				throw new Exception("HipsAction constructor cannot fill record for id " + id);
			}
			Initialize();
		}

		protected void Initialize()
		{
			Text =  SecurityAction.GetActionCodeAsString(ActionCode);
		}

		/// <summary>
		/// Keeps only the parts that parse as integers and rebuilds them as a comma list. For
		/// example, " 3, x,7" becomes "3,7" and null becomes "". The result is placed straight into
		/// an SQL IN list.
		/// </summary>
		private static string ToIdnList(string list)
		{
			if (list == null)
				return "";
			List<string> idns = new List<string>();
			foreach (string part in list.Split(','))
			{
				int idn;
				if (int.TryParse(part.Trim(), out idn))
					idns.Add(idn.ToString());
			}
			return string.Join(",", idns.ToArray());
		}

		/// <summary>
		/// Returns one entry per file hash. Rows come sorted by hash and then computer, so rows
		/// that share a hash are adjacent.
		/// </summary>
		public static ArrayList GetHipsApplications(ReportParameters parameters)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				// Scope filtering applies only when both ScopeFilter and ScopeList are non-blank.
				// In that case ScopeComputer is joined and restricted to the listed scope ids.
				bool filter = parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != String.Empty &&
					parameters.ScopeList != null && parameters.ScopeList.Trim() != String.Empty;
				string scopelist = ToIdnList(parameters.ScopeList);

				string sql = string.Format(
					"SELECT DISTINCT ha.computer_idn, ha.application, ha.hash, ha.FileVersion, ha.FileSize, ha.FileDate " +
					"FROM HipsAction ha, computer c " +
					"{0}" +
					"WHERE ha.computer_idn = c.computer_idn " +
					"{1} " +
					"{2} " +
					"ORDER BY ha.hash, ha.computer_idn", filter ? ", ScopeComputer sc " : "", // 0
					filter ? "and c.Computer_Idn = sc.Computer_Idn " : "", //1
					filter ? String.Format("and sc.Scope_Idn in ({0})", scopelist) : ""); //2
				DataTable table = database.ExecuteDataTable(sql);
				ArrayList actions = new ArrayList();
				HipsAction lastAction = null;
				int lastComputer_Idn = -1;
				foreach (DataRow row in table.Rows)
				{
					try
					{
						HipsAction action = new HipsAction(row);
						action.NumberOfComputersReporting = 1;
						// A row with the same hash as the current group is folded into the group's
						// first entry. The count grows only when the row's computer differs from
						// the previous row's computer in the group. Rows that fail to load are
						// logged and skipped without ending the group.
						if (lastAction != null && action.Hash == lastAction.Hash)
						{
							if (lastComputer_Idn != action.Computer_Idn) // Don't count up the same computer twice.
								lastAction.NumberOfComputersReporting++;
							lastComputer_Idn = action.Computer_Idn;
							continue;
						}

						lastAction = action;
						lastComputer_Idn = action.Computer_Idn;
						actions.Add(action);
					}
					catch (Exception E)
					{
						RollingLog.Log(E.ToString());
					}
				}
				return actions;
			}
		}

		/// <summary>
		/// Same folding as GetHipsApplications, but grouped by the pair of ActionCode and Type. The
		/// query returns only those two columns plus Computer_Idn, so the other fields stay at
		/// their defaults.
		/// </summary>
		public static ArrayList GetHipsActionCounts(ReportParameters parameters)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				bool filter = parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != String.Empty &&
					parameters.ScopeList != null && parameters.ScopeList.Trim() != String.Empty;
				string scopelist = ToIdnList(parameters.ScopeList);

				string sql = string.Format(
					"SELECT DISTINCT ha.ActionCode, ha.Type, ha.Computer_Idn " +
					"FROM HipsAction ha, computer c " +
					"{0}" +
					"WHERE ha.computer_idn = c.computer_idn " +
					"{1} " +
					"{2} " +
					"ORDER BY ha.ActionCode, ha.Type, ha.computer_idn", filter ? ", ScopeComputer sc " : "", // 0
					filter ? "and c.Computer_Idn = sc.Computer_Idn " : "", //1
					filter ? String.Format("and sc.Scope_Idn in ({0})", scopelist) : ""); //2
				DataTable table = database.ExecuteDataTable(sql);
				ArrayList actions = new ArrayList();
				HipsAction lastAction = null;
				foreach (DataRow row in table.Rows)
				{
					try
					{
						HipsAction action = new HipsAction(row);
						action.NumberOfComputersReporting = 1;
						if (lastAction != null && action.ActionCode == lastAction.ActionCode &&
							action.Type == lastAction.Type)
						{
							if (lastAction.Computer_Idn != action.Computer_Idn) // Don't count up the same computer twice.
								lastAction.NumberOfComputersReporting++;
							continue;
						}

						lastAction = action;
						actions.Add(action);
					}
					catch (Exception E)
					{
						RollingLog.Log(E.ToString());
					}
				}
				return actions;
			}
		}

		/// <summary>
		/// Returns the raw rows for one hash, newest first. When the flag is true, rows are ordered
		/// first by display name and then by action code, which the per-computer reduction in
		/// GetHipsActionsForApplication depends on.
		/// </summary>
		public static DataTable GetHipsActionsForApplicationDataTable(string hash, bool orderByComputerThenActionCode, 
			ReportParameters parameters)
		{
			// Get the actions
			using(CyviViaDatabase database = DB.GetFresh())
			{
				bool filter = parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != String.Empty &&
					parameters.ScopeList != null && parameters.ScopeList.Trim() != String.Empty;
				string scopelist = ToIdnList(parameters.ScopeList);
				string sql = string.Format("SELECT " + ColumnsToGet2 +
					" FROM HipsAction ha, computer c " + 
					"{0}" +
					"WHERE ha.hash = ? and ha.computer_idn = c.computer_idn " +
					"{1} " +
					"{2} " +
					"ORDER BY {3} ha.ActionDate desc",
					filter ? ", ScopeComputer sc " : "", // 0
					filter ? "and c.Computer_Idn = sc.Computer_Idn " : "", //1
					filter ? String.Format("and sc.Scope_Idn in ({0})", scopelist) : "", //2
					orderByComputerThenActionCode ? "c.DisplayName,ha.ActionCode," : ""); //3
				// The hash is passed as a parameter rather than placed into the SQL text.
				return database.ExecuteDataTableP(sql, new object[1]{hash});
			}
		}

		/// <summary>
		/// Despite its name, this overload returns HipsAction objects: every event for the hash,
		/// newest first, with no reduction.
		/// </summary>
		public static ArrayList GetHipsActionsForApplicationDataTable(string hash, ReportParameters parameters)
		{
			return GetHipsActionsForApplication(hash, false, parameters);
		}

		/// <summary>
		/// Keeps only the newest event per action code per computer, in display-name order.
		/// </summary>
		public static ArrayList GetLastHipsActionsForApplicationPerComputer(string hash, ReportParameters parameters)
		{
			return GetHipsActionsForApplication(hash, true, parameters);

		}

		/// <summary>
		/// Relies on the sort order from GetHipsActionsForApplicationDataTable. Within one computer
		/// and action code, the first row is the newest.
		/// </summary>
		private static ArrayList GetHipsActionsForApplication(string hash, bool getLastActionPerActionCodePerComputer, 
			ReportParameters parameters)
		{
			DataTable data = GetHipsActionsForApplicationDataTable(hash, getLastActionPerActionCodePerComputer, parameters);
			if (data == null)
				return null;

			ArrayList actions = new ArrayList();

			HipsAction lastAction = null;
			foreach (DataRow row in data.Rows)
			{
				HipsAction action = null;

				try
				{
					action = new HipsAction(row);

					if (getLastActionPerActionCodePerComputer)
					{
						// A repeat of the previous row's computer and code is dropped. A new code
						// on the same computer is kept, but its display name is blanked so the
						// computer is named only on its first line.
						if (lastAction != null && action.Computer_Idn == lastAction.Computer_Idn)
						{
							if (action.ActionCode == lastAction.ActionCode)
								continue;
							else // Blank out this column so it doesn't appear
								action.ComputerDisplayName = "";
						}
					}
					actions.Add(action);
				}
				catch
				{
				}
				finally
				{
					// This runs even after a continue, so lastAction always tracks the row just
					// read. If loading the row failed, lastAction becomes null and the next row
					// starts a new computer.
					lastAction = action;
				}
			}
            return actions;
		}

		/// <summary>
		/// The enum values are written into the SQL as integers. Results come newest first.
		/// </summary>
		public static DataTable GetHipsActionsForActionTypeDataTable(SecurityActionCode actionCode, SecurityActionType actionType, ReportParameters parameters)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				bool filter = parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != String.Empty &&
					parameters.ScopeList != null && parameters.ScopeList.Trim() != String.Empty;
				string scopelist = ToIdnList(parameters.ScopeList);
				string sql = string.Format("SELECT " + ColumnsToGet2 +
					" FROM HipsAction ha, computer c " + 
					"{0}" +
					"WHERE ha.ActionCode = {1} and ha.Type = {2} and ha.computer_idn = c.computer_idn " +
					"{3} " +
					"{4} " +
					"ORDER BY ha.ActionDate desc",
					filter ? ", ScopeComputer sc " : "", // 0
					(int)actionCode, //1
					(int)actionType, //2
					filter ? "and c.Computer_Idn = sc.Computer_Idn " : "", //3
					filter ? String.Format("and sc.Scope_Idn in ({0})", scopelist) : ""); //4

				return database.ExecuteDataTable(sql);
			}
		}

		/// <summary>
		/// When minDate is MinValue, no date condition is added.
		/// </summary>
		public static DataTable GetHipsActionsDataTable(DateTime minDate, ReportParameters parameters)
		{
			// Get the actions
			using(CyviViaDatabase database = DB.GetFresh())
			{
				bool filter = parameters.ScopeFilter != null && parameters.ScopeFilter.Trim() != String.Empty &&
					parameters.ScopeList != null && parameters.ScopeList.Trim() != String.Empty;
				string scopelist = ToIdnList(parameters.ScopeList);

				string sql = String.Format("SELECT " + ColumnsToGet2 +
					" FROM HipsAction ha, computer c " + 
					"{0}" + 
					"WHERE ha.computer_idn = c.computer_idn " +
					"{1}" + "{2} " + "{3} " +
					"ORDER BY ha.ActionDate desc",
					filter ? ", ScopeComputer sc " : "", // 0
					minDate > DateTime.MinValue? "AND ha.ActionDate > ? " : "", // 1
					filter ? "AND c.Computer_Idn = sc.Computer_Idn " : "", //2
					filter ? String.Format("AND sc.Scope_Idn in ({0})", scopelist) : ""); //3
				
				// The date parameter is added exactly when the "?" placeholder was added above,
				// which keeps the placeholders and the values in step.
				ArrayList objs = new ArrayList();
				if (minDate > DateTime.MinValue)
					objs.Add(minDate);
				return database.ExecuteDataTableP(sql, objs.ToArray());
			}
		}


		/// <summary>
		/// Copies whichever known columns the row has, so the same method serves full rows,
		/// ColumnsToGet2 rows and the narrow report queries. It returns false, after logging, on a
		/// null row or on any conversion error.
		/// </summary>
		public virtual bool Fill(DataRow row)
		{
			try 
			{
				if (row == null)
					return false;

                // Columns that the query did not select are skipped, so those fields keep their
                // current values.
                if (row.Table.Columns.Contains("HipsAction_Idn"))
                    HipsAction_Idn = Convert.ToInt32(row["HipsAction_Idn"]);

				if (row.Table.Columns.Contains("ActionCode"))
					ActionCode = (SecurityActionCode)Convert.ToInt32(row["ActionCode"]);

				if (row.Table.Columns.Contains("Computer_Idn"))
					Computer_Idn = Convert.ToInt32(row["Computer_Idn"]);

				if (row.Table.Columns.Contains("ActionDate"))
					ActionDate = Convert.ToDateTime(GlobalBiz.GetOptionalRowStringValue(row, "ActionDate"));

				if (row.Table.Columns.Contains("ActionTaken"))
					ActionTaken = GlobalBiz.GetOptionalRowStringValue(row, "ActionTaken");

				if (row.Table.Columns.Contains("Type"))
					Type = (SecurityActionType)GlobalBiz.GetOptionalRowIntValue(row, "Type", 0);

				// These four are read without checking that the column exists, and the helper
				// decides what a missing column yields.
				ComputerDisplayName = GlobalBiz.GetOptionalRowStringValue(row, "DisplayName");
				Application = GlobalBiz.GetOptionalRowStringValue(row, "Application");
				Hash = GlobalBiz.GetOptionalRowStringValue(row, "Hash");
				FileVersion = GlobalBiz.GetOptionalRowStringValue(row, "FileVersion");

				// A FileDate that cannot be converted falls back to MinValue instead of failing
				// the whole row.
				if (row.Table.Columns.Contains("FileDate") && row["FileDate"] != System.DBNull.Value)
				{
                    try
                    {
                        FileDate = Convert.ToDateTime(row["FileDate"]);
                    }
                    catch
                    {
                        FileDate = DateTime.MinValue;
                    }
				}

				if (row.Table.Columns.Contains("FileSize") && row["FileSize"] != System.DBNull.Value)
				{
					FileSize = Convert.ToInt64(row["FileSize"]);
				}

				if (row.Table.Columns.Contains("UserName"))
					UserName = GlobalBiz.GetOptionalRowStringValue(row, "UserName");
				if (row.Table.Columns.Contains("ConfigGUID"))
					ConfigGUID = GlobalBiz.GetOptionalRowStringValue(row, "ConfigGUID");

				return true;
			}
			catch (Exception e)
			{
				RollingLog.Log("HipsAction.Fill Exception: " + e);
				return false;
			}
		}

		/// <summary>
		/// Removes this record from the database
		/// </summary>
		public bool RemoveFromDB()
		{
			// Returns false on any database error. Otherwise it returns true, whether or not a row
			// matched.
			try 
			{
				CyviViaDatabase database = null;
				using (database = DB.GetFresh())
				{
					database.ExecuteNonQuery(string.Format("DELETE from HipsAction where HipsAction_Idn = {0}", HipsAction_Idn));
					return true;
				}
			}
			catch   
			{
				return false;
			}
		}

		/// <summary>
		/// Save the value in the table HipsAction
		/// </summary> 
		public bool Save()
		{
            // Opens its own connection. Exceptions from opening or saving are logged and reported
            // as false.
            try
            {
                using (CyviViaDatabase database = DB.GetFresh())
                {
                    return Save(database);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("HipsAction.Save: " + e);
                return false;
            }
		}

		/// <summary>
		/// Save the value in the table HipsAction
		/// </summary> 
		public bool Save(CyviViaDatabase database)
		{
			try 
			{
					// Inserts a new row every time; existing rows are never updated. A FileDate on
					// or before 1970-01-01, such as MinValue after a failed parse, is stored as
					// null. UserName is saved with the other columns.
					HipsAction_Idn = database.ExecuteInsertP("HipsAction",
						new string[12] {"Computer_Idn", "actionTaken", "ActionCode", "ActionDate", "Application", "Hash", 
					"Type", "FileSize", "FileDate", "FileVersion", "UserName", "ConfigGUID"}, 
						new object[12] { Computer_Idn, ActionTaken, ActionCode, ActionDate, Application, Hash, Type, 
						FileSize, FileDate > new DateTime(1970, 1, 1) ? (object)FileDate : (object)null, FileVersion, UserName, ConfigGUID} );
                return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("HipsAction.Save: " + e);
				return false;
			}
		}

		/// <summary>
		/// Deletes all records with an action date within the given range
		/// </summary>
		public static bool DeleteDateRange(DateTime startDate, DateTime endDate)
		{
			try
			{
				using (CyviViaDatabase database = DB.GetFresh())
				{
					// Both ends of the range are inclusive.
					database.ExecuteNonQueryP("Delete from HipsAction where ActionDate >= ? AND ActionDate <= ?",
						new object[] { startDate, endDate });
					return true;
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("HipsAction.DeleteDateRange failed: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns whatever ExecuteRow gives for an id with no match. The HipsAction(int)
		/// constructor then throws if Fill rejects that result.
		/// </summary>
		private DataRow FindRow(int HipsAction_Idn)
		{ 
			using(CyviViaDatabase database = DB.GetFresh())
			{
				DataRow row = database.ExecuteRow(
					string.Format(
					"SELECT " + ColumnsToGet + " FROM HipsAction ha\r\n\t\t\t\t\tWHERE ha.HipsAction_Idn = {0}",  HipsAction_Idn ));
				return row;
			}
		}

		/// <summary>
		/// Column names here match the names Fill looks up.
		/// </summary>
		public static string ColumnsToGet
		{ 
			get
			{
				return "ha.HipsAction_Idn, ha.Computer_Idn, ha.ActionTaken, " +
					"ha.ActionCode, ha.ActionDate, ha.Application, ha.Hash, ha.Type, " +
					"ha.FileSize, ha.FileDate, ha.FileVersion, ha.UserName, ha.ConfigGUID";
			}
		}

		/// <summary>
		/// Adds the computer display name, so the report queries must join computer as c.
		/// </summary>
		public static string ColumnsToGet2
		{ 
			get
			{
				return ColumnsToGet + ", c.displayname";
			}
		}

		/// <summary>
		/// The BNF counterparts of ColumnsToGet2, in the same order.
		/// </summary>
		public static ArrayList ColumnsToGetBnf2
		{ 
			get
			{
				ArrayList columns	= new ArrayList();
				columns.Add("HipsAction_Idn");
				columns.Add(DALSALOR.Bnf.Computer.ID);
				columns.Add(ActionTakenBnf);
				columns.Add(ActionCodeBnf);
				columns.Add(ActionDateBnf);
				columns.Add(ApplicationBnf);
				columns.Add(MD5HashBnf);
				columns.Add(ActionTypeCodeBnf);
				columns.Add(FileSizeBnf);
				columns.Add(FileDateBnf);
				columns.Add(FileVersionBnf);
				columns.Add(UserNameBnf);
				columns.Add(ConfigGUIDBnf);
				columns.Add(DALSALOR.Bnf.Computer.DisplayName);
				return columns;
			}
		}

		/// <summary>
		/// Returns all events for one computer, highest id first.
		/// </summary>
		public static DataTable GetHipsActionRecordsDataTable(int computer_idn)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				string sql = String.Format(
					"SELECT DISTINCT " + ColumnsToGet +
					" FROM HipsAction ha " +
					string.Format(" WHERE ha.Computer_Idn = {0} order by ha.HipsAction_Idn desc", computer_idn), new object[] {});

				return database.ExecuteDataTable(sql);

			}
		}

		/// <summary>
		/// With onlyGetLastActionRecord true, it keeps the newest event for each pair of hash and
		/// action code. With it false, it returns every event in query order and the Hashtable
		/// stays empty.
		/// </summary>
		public static ArrayList GetHipsActionRecords(int computer_idn, bool onlyGetLastActionRecord)
		{
			Hashtable hashCodesAndDates = new Hashtable();

			ArrayList actions = new ArrayList();
			DataTable allRows = GetHipsActionRecordsDataTable(computer_idn);
			if (allRows == null)
				return actions;

			HipsAction previousAction = null;
			foreach (DataRow row in allRows.Rows)
			{
				HipsAction action = new HipsAction(row);
				// Key of the form "hash.code". For example, a file with hash h and action code 3
				// gives "h.3".
				string code = String.Format("{0}.{1}", action.Hash, (int)action.ActionCode);
				if (onlyGetLastActionRecord)
				{
					try
					{
						// A Hashtable returns null for a missing key, so a key seen for the first
						// time leaves previousAction null.
						previousAction = (HipsAction)hashCodesAndDates[code];
					}
					catch { previousAction = null;}

					// An equal date keeps the entry seen earlier, which is the one with the higher
					// id.
					if (previousAction == null || previousAction.ActionDate < action.ActionDate)
						hashCodesAndDates[code] = action;
					else
						continue; // We've already added this action code and newer date.  Go to the next one.
				}
				else
				{
					actions.Add(action);
				}
			}
			// A Hashtable gives its values in no defined order, so the reduced result is
			// unordered.
			actions.AddRange(hashCodesAndDates.Values);
			return actions;
		}

		/// <summary>
		/// Purge the table of all data
		/// WARNING - only meant to be called server side.
		/// </summary>
		/// <param name="computer_idn"></param>
		public static void Purge(int computer_idn)
		{
			try 
			{
				CyviViaDatabase database = null;
				using (database = DB.GetFresh())
				{
					// Deletes every event for one computer. Failures are only logged.
					RollingLog.Log("Deleting all HIPS activity for computer idn: {0}", computer_idn);
					database.ExecuteNonQuery(
						string.Format("DELETE from HipsAction where Computer_Idn = {0}", computer_idn));
				}
			}
			catch(Exception E)
			{
				RollingLog.Log("Purge failed: " + E);
			}
		}

		/// <summary>
		/// Purge the table of all data before a certain date
		/// WARNING - only meant to be called server side.
		/// </summary>
		/// <param name="computer_idn"></param>
		public static void Purge(int computer_idn, DateTime cutOffDate)
		{
			try 
			{
				CyviViaDatabase database = null;
				using (database = DB.GetFresh())
				{
					// The cutoff is cut back to midnight, so events from earlier on the cutoff day
					// are kept. The date is written into the SQL text and the computer id is bound
					// as a parameter.
					DateTime cleanedCutoffdate = new DateTime(cutOffDate.Year, cutOffDate.Month, cutOffDate.Day);
					database.ExecuteNonQueryP(
						string.Format("DELETE from HipsAction WHERE Computer_Idn = ? AND ActionDate < {0}", database.PrepToString(cleanedCutoffdate)),
						-1, 
						new object[]{computer_idn});
				}
			}
			catch(Exception E)
			{
				RollingLog.Log("Purge failed: " + E);
			}
		}

		/// <summary>
		/// Purge the whole table of all finding history
		/// * WARNING - only meant to be called from server environment or tests.
		/// </summary>
		public static void PurgeAll()
		{
			try 
			{
				CyviViaDatabase database = null;
				using (database = DB.GetFresh())
				{
					// Deletes every event for all computers. Failures are only logged.
					database.ExecuteNonQuery(string.Format("DELETE from HipsAction"));
				}
			}
			catch(Exception E)
			{
				RollingLog.Log("PurgeAll failed: " + E);
			}
		}

		/// <summary>
		/// Purge the table of all data before a certain date
		/// WARNING - only meant to be called server side.  Used for cleanup.
		/// </summary>
		/// <param name="cutOffDate"></param>
		public static void Purge(DateTime cutOffDate)
		{
			try 
			{
				CyviViaDatabase database = null;
				using (database = DB.GetFresh())
				{
					// Cut back to midnight. A cutoff of day D at 15:00 deletes events before day D
					// at 00:00.
					DateTime cleanedCutoffdate = new DateTime(cutOffDate.Year, cutOffDate.Month, cutOffDate.Day);
					RollingLog.Log("Purging all HIPS activity before: {0}", cleanedCutoffdate);
					database.ExecuteNonQueryP(string.Format("DELETE from HipsAction WHERE ActionDate < ?"), new object[]{cleanedCutoffdate});
				}
			}
			catch(Exception E)
			{
				RollingLog.Log("Purge failed: " + E);
			}
		}
		
		/// <summary>
		/// Called from RecordActions on every batch. It does work only on the first call of each
		/// local calendar day, and it also purges firewall events with the same cutoff.
		/// </summary>
		public static void DeleteOldHipsActionsOncePerDay()
		{
			try
			{
				// Only the first call in a process reads the saved time. A missing or unparsable
				// value becomes MinValue, which forces a purge.
				if (! _loadedStaticValues)
				{
					_loadedStaticValues = true;
					try
					{
						_lastDeletedOldHipsActions = DateTime.Parse(PatchSettings.GetStringValue("lastDeletedOldHipsActions"));
					}
					catch
					{
						_lastDeletedOldHipsActions = DateTime.MinValue;
					}
				}
				// Compares the calendar day, not the elapsed time. A call at 23:59 and another at
				// 00:01 both purge.
				if (DateTime.Now.DayOfYear != _lastDeletedOldHipsActions.DayOfYear ||
					DateTime.Now.Year != _lastDeletedOldHipsActions.Year)
				{

					// The run is recorded before purging, so a purge that fails is not retried
					// until the next day.
					_lastDeletedOldHipsActions = DateTime.Now;
					PatchSettings.SetStringValue("lastDeletedOldHipsActions", _lastDeletedOldHipsActions.ToString());
					// Keeps HipsActivityDeleteDays days, 14 by default. At day D 15:00 the cutoff
					// is D-14 at 15:00, and Purge cuts that back to midnight.
					DateTime minimumDateToKeep = DateTime.Now - new TimeSpan(PatchSettings.GetIntValue("HipsActivityDeleteDays", 14), 0,0,0);
					Purge(minimumDateToKeep);
					CyviViaFirewallAction.Purge(minimumDateToKeep);
				}
			}
			catch(Exception e)
			{
				RollingLog.Log(e.ToString());
			}
		}

		/// <summary>
		/// checks to see if a certain action means to begin learning mode
		/// </summary>
		/// <param name="currentMode">The current protection mode for this computer</param>
		/// <param name="action">the action tha the client has taken</param>
		/// <returns>true if the action is a learning action</returns>
		public static bool IsLearning(SecurityConfiguration.ProtectionMode currentMode, XML.Action action)
		{
			// True when the action type is HIPS_WHITELIST or HIPS_CERTIFICATION.
			return action.type == (int)SecurityActionType.HIPS_WHITELIST ||
				action.type == (int) SecurityActionType.HIPS_CERTIFICATION;
		}

		

		/// <summary>
		/// Checks to see if a certain action was part of HIPS certification learning
		/// In this case, we get the current mode of HIPS to see if it is learning
		/// </summary>
		/// <param name="hipsConfig">The HIPS configuration for this computer</param>
		/// <param name="action">the action tha the client has taken</param>
		/// <returns>true if the action is part of certification learning</returns>
		public static bool IsCertificationLearning(HipsState hipsConfig, XML.Action action)
		{
			// Requires the configuration's HIPS mode to be other than Unprotected, in addition to
			// a learning action type.
			return hipsConfig.HipsMode != SecurityConfiguration.ProtectionMode.Unprotected &&
				IsLearning(hipsConfig.HipsMode, action);
		}


		/// <summary>
		/// Checks to see if a certain action was part of HIPS WhiteList learning
		/// In this case, we get the current mode of HIPS to see if it is learning
		/// </summary>
		/// <param name="hipsConfig">The HIPS configuration for this computer</param>
		/// <param name="action">the action tha the client has taken</param>
		/// <returns>true if the action is part of whitelist learning</returns>
		public static bool IsWhiteListLearning(HipsState hipsConfig, XML.Action action)
		{
			// Also requires the whitelist mode to be other than Unprotected and the action code to
			// be WhiteListAgentUnknownFile.
			return hipsConfig.WhiteListMode != SecurityConfiguration.ProtectionMode.Unprotected &&
				action.code ==  (int)SecurityActionCode.WhiteListAgentUnknownFile &&
				IsLearning(hipsConfig.WhiteListMode, action);
		}

		/// <summary>
		/// Checks to see if a certain action was part of HIPS certification or WhiteList learning
		/// </summary>
		/// <param name="hipsConfig">The HIPS configuration for this computer</param>
		/// <param name="action">the action tha the client has taken</param>
		/// <returns>true if the action is part of either kind of learning</returns>
		private static bool IsHipsConfigLearning(HipsState hipsConfig, XML.Action action)
		{
			// Decides whether RecordActions passes the event on to UpdateTrustedFiles.
			return IsCertificationLearning(hipsConfig, action) ||
				IsWhiteListLearning(hipsConfig, action);
		}

		/// <summary>
		/// All inserts go through the caller's database. One failing action is logged and the rest
		/// of the batch continues.
		/// </summary>
		public static void RecordActions(CyviViaDatabase database, int computer_idn, List<XML.Action> actions)
		{
			HipsState hipsConfig = null;
			string lastConfigGUID = null;

			DeleteOldHipsActionsOncePerDay();
			foreach (XML.Action action in actions)
			{
				try
				{
					HipsAction hipsAction  = new HipsAction(computer_idn, action);
					hipsAction.Save(database);
					// The HIPS configuration is looked up again only when the GUID changes between
					// consecutive actions. If the first action has a null GUID, no lookup happens
					// and its configuration stays null.
					if (lastConfigGUID != action.configguid)
					{
						lastConfigGUID = action.configguid;
						hipsConfig = (HipsState)AgentBehavior.FindWithGuid(BehaviorTypeEnum.BehaviorTypeHIPS,
							lastConfigGUID);
					}

					// When no configuration is found for the GUID, the event is still stored but
					// is not learned.
					if (hipsConfig != null)
					{
						if (IsHipsConfigLearning(hipsConfig, action))
							UpdateTrustedFiles(hipsConfig, computer_idn, action, hipsAction);
					}
				}
				catch (Exception e)
				{
					RollingLog.Log("RecordActions for HIPS failed: " + e);
				}
			}
		}

		/// <summary>
		/// Adds the file from event ha to trusted file lists on behalf of computer_idn. Each list
		/// that changes is saved.
		/// </summary>
		public static void UpdateTrustedFiles(HipsState hipsConfig, int computer_idn, XML.Action action, HipsAction ha)
		{
			// Rejects an empty or all-zero hash and an application with no file name. Nothing is
			// added in that case.
			if (! IsHashValid(ha.Hash) || ! IsAppValid(ha.Application))
			{
				RollingLog.Log("UpdateTrustedFiles failed: invalid hash or filename");
				return;
			}

			TrustedFileList learningFileList = (TrustedFileList) AgentBehavior.FindWithGuid(
				BehaviorTypeEnum.BehaviorTypeTrustedFileList, hipsConfig.LearningListGuid);


			// Check learning mode - does this hash & app belong to any other trusted file list
			// now in the hips config?
			// If so - we don't need to add it again, just record that we found the file again
			if (hipsConfig.LearningMatchAnyList)
			{
				// With LearningMatchAnyList set, every configured list that already contains the
				// file records it again for this computer. If any list matched, the learning list
				// is left untouched.
				bool added = false;
				foreach (string guid in hipsConfig.TrustedFileListGuids)
				{
					TrustedFileList list = (TrustedFileList) AgentBehavior.FindWithGuid(
						BehaviorTypeEnum.BehaviorTypeTrustedFileList, guid);
					if (list != null && list.Contains(ha))
					{
						list.Add(ha, computer_idn);
						list.Save();
						added = true;
					}
				}
				// If we found it, we are done
				if (added) 
					return;

				// Else add it to the training list as we go
			}

			// The learning list gets the file when no existing list matched, or always when
			// LearningMatchAnyList is off. A learning GUID that finds no list is silently skipped.
			if (learningFileList != null)
			{
				learningFileList.Add(ha, computer_idn);
				learningFileList.Save();
			}
		}

		/// <summary>
		/// Lists each computer that has at least one stored event, with its display name.
		/// </summary>
		internal static DataTable GetHipsComputerIdnsAndNamesTable()
		{
			using (CyviViaDatabase database = DB.GetFresh())
			{
				string strQuery = "select distinct a.computer_idn, c.displayName from HipsAction a, Computer c where c.Computer_Idn = a.Computer_Idn";
                DataTable table = database.ExecuteDataTable(strQuery);
                return table;

			}
		}

		public static bool IsHashValid(string hash)
		{
			if (hash == "" || hash == null)
				return false;

			// Trimming zeros from both ends leaves nothing only if the hash is all zeros, so
			// "0000" is rejected.
			if (hash.Trim(new char[]{'0'}) == "")
				return false;

			return true;
		}

		public static bool IsAppValid(string application)
		{
			// A path ending in a separator, such as "C:\dir\", has an empty file name and is
			// rejected. Path.GetFileName throws on invalid path characters.
			string app = Path.GetFileName(application);
			if (app == "" || app == null)
				return false;

			return true;
		}
	}
}
