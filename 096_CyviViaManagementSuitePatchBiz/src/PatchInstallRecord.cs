/*
 * Represents one row of the PatchHistory table, which records an action taken with a patch on a
 * computer, and provides the static queries that read and delete those rows. A record is either
 * built from passed-in values and inserted with Save, or built from a DataRow through Fill, which
 * the list methods use to wrap each row of a DataTable query. Every constructor calls Initialize
 * last, so Text always matches the ActionCode set before it. The per-computer and all-computer
 * lists merge rows that share a PatchHistory_Idn into one record whose Vul_ID lists the IDs with
 * commas. The Purge methods delete by computer, type and cut-off date, and they log failures
 * instead of throwing.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Summary description for PatchInstallRecord.
	/// </summary>
	public class PatchInstallRecord
	{
		/// <summary>
		/// Alias for ID and the key of the PatchHistory row; Fill and Save both write the key
		/// through this property.
		/// </summary>
		public int PatchHistory_Idn
		{
			get { return ID;}
			set { ID = value;}
		}
		/// <summary>
		/// Starts at -1, so a record that has never been read or inserted can be told apart; Save
		/// replaces it with the key returned by the insert.
		/// </summary>
		public int ID = -1;
		/// <summary>
		/// Display text for ActionCode, derived in Initialize and never stored in the table.
		/// </summary>
		public string Text;
		public int Computer_Idn;
		public string Patch;
		public int ActionCode;
		public DateTime ActionDate;
		public string Message;
		/// <summary>
		/// Severity, Language, Vul_ID and DeviceName are only read from queries that join
		/// Vulnerability or Computer; Save never writes them.
		/// </summary>
		public string Severity;
		public string Language;
		public string Vul_ID;
		public string CurrentUser;
		public string DeviceName;
		public int Type;

		public PatchInstallRecord()
		{
			Initialize();
		}

		/// <summary>
		/// Builds a new history entry ready for Save; Initialize runs last so Text matches the
		/// actionCode given here.
		/// </summary>
		public PatchInstallRecord(int computer_idn, string patch, int actionCode, DateTime actionDate, string message, string currentUser, int type)
		{
			Computer_Idn = computer_idn;
			this.Patch = patch;
			ActionCode = actionCode;
			ActionDate = actionDate;
			Message = message;
			Type = type;
			CurrentUser = currentUser;
			Initialize();
		}

		/// <summary>
		/// Throws when Fill returns false, for example on a null row or a required column that
		/// cannot be converted; Fill logs the cause first.
		/// </summary>
		public PatchInstallRecord(DataRow row)
		{
			if(! Fill(row))
			{	
				throw new Exception("PatchInstallRecord constructor for DataRow cannot fill record for " + row);
			}
			Initialize();
		}

		/// <summary>
		/// Loads the row by key through FindRow; if that gives a null row, Fill rejects it and the
		/// constructor throws.
		/// </summary>
		public PatchInstallRecord(int id)
		{
			DataRow row = FindRow(id);
			if(! Fill(row))
			{
				throw new Exception("PatchInstallRecord constructor cannot fill record for id " + id);
			}
			Initialize();
		}

		/// <summary>
		/// Needs ActionCode to be set already, which is why every constructor calls it last.
		/// </summary>
		protected void Initialize()
		{
			Text = Vulnerability.GetActionCodeAsString(ActionCode);
		}

		/// <summary>
		/// Only PatchHistory_Idn, ActionCode and Computer_Idn are read directly, so a missing or
		/// unconvertible value in them raises an exception that is logged and turned into false.
		/// The other columns go through the optional-row helpers, so narrower queries without
		/// Severity, Lang or Vul_ID can still fill a record. A missing Severity is passed to
		/// SeverityAsString as -1.
		/// </summary>
		public virtual bool Fill(DataRow row)
		{
			try
			{
				if(row == null)
					return false;
				PatchHistory_Idn = Convert.ToInt32(row["PatchHistory_Idn"]);
				ActionCode = Convert.ToInt32(row["ActionCode"]);
				Computer_Idn = Convert.ToInt32(row["Computer_Idn"]);
				ActionDate = Convert.ToDateTime(GlobalBiz.GetOptionalRowStringValue(row, "ActionDate"));
				Patch = GlobalBiz.GetOptionalRowStringValue(row, "Patch");
				Type = GlobalBiz.GetOptionalRowIntValue(row, "Type", 0);
				Severity = Vulnerability.SeverityAsString(GlobalBiz.GetOptionalRowIntValue(row, "Severity", -1));
				Language = GlobalBiz.GetOptionalRowStringValue(row, "Lang");
				Message = GlobalBiz.GetOptionalRowStringValue(row, "Message");
				Vul_ID = GlobalBiz.GetOptionalRowStringValue(row, "Vul_ID");
				CurrentUser = GlobalBiz.GetOptionalRowStringValue(row, "CurrentUser");
				DeviceName = CyviVia.ManagementSuite.Data.RowHelper.GetString(row, "DeviceName");
				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("PatchInstallRecord.Fill Exception: " + e.ToString());
			}
			return false;
		}
		/// <summary>
		/// Deletes only this record's row by its key; any exception gives false, and the in-memory
		/// record keeps its ID either way.
		/// </summary>
		public bool RemoveFromDB()
		{
			try
			{
				using(CyviViaDatabase db = DB.GetFresh())
				{
					db.ExecuteNonQuery(String.Format("DELETE from PatchHistory where PatchHistory_Idn = {0}", PatchHistory_Idn));
					return true;
				}
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// Opens its own connection for the insert and disposes it afterwards; use the overload
		/// that takes a database to insert several records on one connection.
		/// </summary>
		public bool Save()
		{
			try
			{
				using(CyviViaDatabase db = DB.GetFresh())
				{
					return Save(db);
				}
			}
			catch(Exception e)
			{
				RollingLog.Log("PatchInstallRecord.Save: " + e.ToString());
				return false;
			}
		}
		
		/// <summary>
		/// Always inserts a new row, even when the record already has an ID, and stores the new key
		/// from ExecuteInsertP in PatchHistory_Idn. Only the seven named columns are written, and
		/// the values follow the same order as the names.
		/// </summary>
		public bool Save(CyviViaDatabase database)
		{	
			try
			{
				PatchHistory_Idn = database.ExecuteInsertP("PatchHistory", new string[] {
						"Computer_Idn", "Patch", "ActionCode", "ActionDate", "Message", "Type", "CurrentUser"
						},
							Computer_Idn, Patch, ActionCode, ActionDate, Message, Type, CurrentUser);
				
				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("PatchInstallRecord.Save: " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Both bounds are inclusive and keep their time of day, unlike the Purge methods, so an
		/// endDate at midnight leaves that day's later entries in place.
		/// </summary>
		public static bool DeleteDateRange(DateTime startDate, DateTime endDate)
		{
			try
			{
				using(CyviViaDatabase db = DB.GetFresh())
				{
					db.ExecuteNonQueryP("Delete from PatchHistory where ActionDate >= ? AND ActionDate <= ?",
										startDate, endDate);
					return true;
				}
			}
			catch(Exception e)
			{
				RollingLog.Log("PatchHistory.DeleteDateRange failed: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Selects only the columns in ColumnsToGet, so the optional-column handling in Fill
		/// supplies the severity, language, vulnerability and device fields.
		/// </summary>
		private DataRow FindRow(int PatchHistory_Idn)
		{
			using(CyviViaDatabase db = DB.GetFresh())
			{
				DataRow row = db.ExecuteRow(String.Format(@"SELECT " + ColumnsToGet + @" FROM PatchHistory ph
					WHERE ph.PatchHistory_Idn = {0}", PatchHistory_Idn));
				return row;
			}
		}

		/// <summary>
		/// Column list for single-record reads, qualified with the ph alias that FindRow's query
		/// declares.
		/// </summary>
		public static string ColumnsToGet
		{
			get { return "ph.PatchHistory_Idn, ph.Computer_Idn, ph.Patch, ph.ActionCode, ph.ActionDate, ph.Message, ph.Type, ph.CurrentUser"; }
		}

		/// <summary>
		/// Lists history for patches of every vulnerability that belongs to the custom groups from
		/// BuildGroupInClause, narrowed by the current filter's scope clause on ph. minDate is
		/// added as a parameter only when it is later than DateTime.MinValue, to match the optional
		/// ActionDate clause, so passing DateTime.MinValue means no date filter.
		/// </summary>
		public static DataTable GetPatchInstallRecordsForGroupDataTable(int groupIdn, DateTime minDate)
		{
			CyviViaDatabase database = DB.db;
			string sql = @"SELECT DISTINCT ph.PatchHistory_Idn, ph.Computer_Idn, c.DeviceName, ph.Patch, ph.ActionCode, ph.ActionDate, ph.Message, ph.Type,
					ph.CurrentUser, v.Severity, v.Lang, v.Vul_ID FROM PatchHistory ph (nolock), Patch p (nolock), Vulnerability v (nolock), Computer c (nolock)
					WHERE v.Vulnerability_Idn in (Select Member_Idn from CustomGroupVuln where CustomGroup_Idn in ("
					+
					CustomVulnerabilityGroup.BuildGroupInClause(groupIdn)
					+
					@"))
AND ph.Patch = p.UniqueFilename AND p.vulnerability_Idn = v.vulnerability_Idn AND ph.Computer_Idn = c.Computer_Idn "
					// Get rid of nolocks for Oracle
					+ CyviVia.ManagementSuite.PatchBiz.Charts.ChartData.GetSingleScopeClause(GlobalBiz.filters.CurrentFilter, "ph")
					+ (minDate > DateTime.MinValue ? "AND ph.ActionDate > ? " : "" )
					+ "ORDER by ph.PatchHistory_Idn"; 
			ArrayList parms = new System.Collections.ArrayList();
			if(minDate > DateTime.MinValue)
			{
				parms.Add(minDate);
			}
			// Strips the (nolock) hints before running the query, on every database.
			sql = sql.Replace("(nolock)", "");
			return database.ExecuteDataTableP(sql, parms.ToArray());
		}

		/// <summary>
		/// Same shape as the group query but for one vulnerability: vulnerabilityIdn fills the
		/// first placeholder and minDate the optional second. Here the hints are only stripped when
		/// the database is Oracle.
		/// </summary>
		public static DataTable GetPatchInstallRecordsForVulDataTable(int vulnerabilityIdn, DateTime minDate)
		{
			CyviViaDatabase database = DB.db;
			string sql = @"SELECT DISTINCT ph.PatchHistory_Idn, ph.Computer_Idn, c.DeviceName, ph.Patch, ph.ActionCode, ph.ActionDate, ph.Message, ph.Type,
					ph.CurrentUser FROM PatchHistory ph (nolock), Patch p (nolock), Vulnerability v (nolock), Computer c (nolock)
					WHERE v.Vulnerability_Idn = ? AND ph.Patch = p.UniqueFilename AND p.vulnerability_Idn = v.vulnerability_Idn AND ph.Computer_Idn = c.Computer_Idn "
					// Get rid of nolocks for Oracle
					+ CyviVia.ManagementSuite.PatchBiz.Charts.ChartData.GetSingleScopeClause(GlobalBiz.filters.CurrentFilter, "ph")
					+ (minDate > DateTime.MinValue ? "AND ph.ActionDate > ? " : "" )
					+ "ORDER by ph.PatchHistory_Idn";
			ArrayList parms = new System.Collections.ArrayList();
			parms.Add(vulnerabilityIdn);
			if(minDate > DateTime.MinValue)
			{
				parms.Add(minDate);
			}
			if(DB.db.IsOracle)
				sql = sql.Replace("(nolock)", "");
			return database.ExecuteDataTableP(sql, parms.ToArray());
		}


		public static ArrayList GetPatchInstallRecordsForGroup(int groupIdn)
		{
			return GetPatchInstallRecordsForGroup(groupIdn, DateTime.MinValue);
		}
        
		/// <summary>
		/// Wraps each row in its own record without merging rows that share a key. A null table
		/// gives an empty list, and a row that Fill cannot read makes the constructor throw out of
		/// this method.
		/// </summary>
		public static ArrayList GetPatchInstallRecordsForGroup(int groupIdn, DateTime minDate)
		{
			ArrayList list = new ArrayList();
			DataTable rows = GetPatchInstallRecordsForGroupDataTable(groupIdn, minDate);
			if(rows == null)
				return list;
			foreach(DataRow row in rows.Rows)
			{
				PatchInstallRecord record = new PatchInstallRecord(row);
				list.Add(record);
			}
			return list;
		}
		public static ArrayList GetPatchInstallRecordsForVul(int vulnerabilityIdn)
		{
			return GetPatchInstallRecordsForVul(vulnerabilityIdn, DateTime.MinValue);
		}

        
		/// <summary>
		/// Same wrapping as the group list: a null table gives an empty list and rows are not
		/// merged.
		/// </summary>
		public static ArrayList GetPatchInstallRecordsForVul(int vulnerabilityIdn, DateTime minDate)
		{
			ArrayList list = new ArrayList();
			DataTable rows = GetPatchInstallRecordsForVulDataTable(vulnerabilityIdn, minDate);
			if(rows == null)
				return list;
			foreach(DataRow row in rows.Rows)
			{
				PatchInstallRecord record = new PatchInstallRecord(row);
				list.Add(record);
			}
			return list;
		}
		/// <summary>
		/// The outer joins keep history entries whose Patch has no match, leaving Severity, Lang
		/// and Vul_ID null. An entry that matches several Patch or Vulnerability rows yields
		/// several rows with the same PatchHistory_Idn. Parameters follow the placeholders:
		/// computer_idn, then the type as int unless it is AllTypes, then minDate if it is later
		/// than DateTime.MinValue. For example, AllTypes with DateTime.MinValue leaves only the
		/// computer condition and one parameter.
		/// </summary>
		public static DataTable GetPatchInstallRecordsDataTable(int computer_idn, Vulnerability.VulnerabilityType type, DateTime minDate)
		{
			CyviViaDatabase database = DB.db;
			string sql = @"SELECT DISTINCT ph.PatchHistory_Idn, ph.Computer_Idn, ph.Patch, ph.ActionCode, ph.ActionDate, ph.Message, ph.Type, ph.CurrentUser, v.Severity, v.Lang, v.Vul_ID FROM PatchHistory ph LEFT OUTER JOIN Patch p (nolock) ON ph.Patch = p.UniqueFilename LEFT OUTER JOIN Vulnerability v (nolock) ON p.vulnerability_Idn = v.vulnerability_Idn WHERE ph.Computer_Idn = ? "
				+ (type == Vulnerability.VulnerabilityType.AllTypes ? "" : "AND ph.Type = ? ")
				+ (minDate > DateTime.MinValue ? "AND ph.ActionDate > ? " : "" )
				+ "ORDER by ph.PatchHistory_Idn";
			ArrayList parms = new System.Collections.ArrayList();
			parms.Add(computer_idn);
			if(type != Vulnerability.VulnerabilityType.AllTypes)
			{
				parms.Add((int)type);
			}
			if(minDate > DateTime.MinValue)
			{
				parms.Add(minDate);
			}
			if(DB.db.IsOracle)
				sql = sql.Replace("(nolock)", "");
			return database.ExecuteDataTableP(sql, parms.ToArray());
		}
		/// <summary>
		/// Same as the per-computer query but across all computers, joined to Computer for
		/// DeviceName. With no computer placeholder the parameters start with the type, and this
		/// query opens and disposes its own connection instead of using DB.db.
		/// </summary>
		public static DataTable GetPatchInstallRecordsDataTable(Vulnerability.VulnerabilityType type, DateTime minDate)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				string sql = @"SELECT DISTINCT c.DeviceName, ph.PatchHistory_Idn, ph.Computer_Idn, ph.Patch, ph.ActionCode, ph.ActionDate, ph.Message, ph.Type, ph.CurrentUser, v.Severity, v.Lang, v.Vul_ID FROM Computer c (nolock), PatchHistory ph (nolock) LEFT OUTER JOIN Patch p (nolock) ON ph.Patch = p.UniqueFilename LEFT OUTER JOIN Vulnerability v (nolock) ON p.vulnerability_Idn = v.vulnerability_Idn WHERE ph.Computer_Idn = c.Computer_Idn "
					+ (type == Vulnerability.VulnerabilityType.AllTypes ? "" : "AND ph.Type = ? ")
					+ (minDate > DateTime.MinValue ? "AND ph.ActionDate > ? " : "" )
					+ "ORDER by ph.PatchHistory_Idn";
				ArrayList parms = new System.Collections.ArrayList();
				if(type != Vulnerability.VulnerabilityType.AllTypes)
				{
					parms.Add((int)type);
				}
				if(minDate > DateTime.MinValue)
				{
					parms.Add(minDate);
				}
				if(DB.db.IsOracle)
					sql = sql.Replace("(nolock)", "");
				return database.ExecuteDataTableP(sql, parms.ToArray());
			}
		}
		public static ArrayList GetPatchInstallRecords(int computer_idn, Vulnerability.VulnerabilityType type)
		{
			return GetPatchInstallRecords(computer_idn, type, DateTime.MinValue);
		}
        
		/// <summary>
		/// Relies on ORDER BY PatchHistory_Idn to keep duplicate keys adjacent, so each later row
		/// with the same key only appends its Vul_ID to the record already listed. For example,
		/// rows (7, V1), (7, V2), (8, V3) give two records, the first with Vul_ID "V1, V2".
		/// </summary>
		public static ArrayList GetPatchInstallRecords(int computer_idn, Vulnerability.VulnerabilityType type, DateTime minDate)
		{
			ArrayList list = new ArrayList();
			DataTable rows = GetPatchInstallRecordsDataTable(computer_idn, type, minDate);
			if(rows == null)
				return list;
			PatchInstallRecord previousRecord = null;
			foreach(DataRow row in rows.Rows)
			{
				PatchInstallRecord record = new PatchInstallRecord(row);
				if(previousRecord != null && record.PatchHistory_Idn == previousRecord.PatchHistory_Idn)
				{
					previousRecord.Vul_ID = previousRecord.Vul_ID + ", " + record.Vul_ID;
				}
				else
				{
					list.Add(record);
					previousRecord = record;
				}
			}
			return list;
		}
		/// <summary>
		/// Merges adjacent rows with the same key exactly as the per-computer overload does.
		/// </summary>
		public static ArrayList GetPatchInstallRecords(Vulnerability.VulnerabilityType type, DateTime minDate)
		{
			ArrayList list = new ArrayList();
			DataTable rows = GetPatchInstallRecordsDataTable(type, minDate);
			if(rows == null)
				return list;
			PatchInstallRecord previousRecord = null;
			foreach(DataRow row in rows.Rows)
			{
				PatchInstallRecord record = new PatchInstallRecord(row);
				if(previousRecord != null && record.PatchHistory_Idn == previousRecord.PatchHistory_Idn)
				{
					previousRecord.Vul_ID = previousRecord.Vul_ID + ", " + record.Vul_ID;
				}
				else
				{
					list.Add(record);
					previousRecord = record;
				}
			}
			return list;
		}
		/// <summary>
		/// AllTypes adds no Type condition, so every entry for the computer is deleted.
		/// </summary>
		public static void Purge(int computer_idn)
		{
			Purge(Vulnerability.VulnerabilityType.AllTypes, computer_idn);
		}
		/// <summary>
		/// Exceptions are logged and swallowed, so callers get no sign of failure.
		/// </summary>
		public static void Purge(Vulnerability.VulnerabilityType type, int computer_idn)
		{
			try
			{
				string sql = String.Format("DELETE from PatchHistory where Computer_Idn = {0}", computer_idn);
				if(type != Vulnerability.VulnerabilityType.AllTypes)
					sql += String.Format(" AND Type = {0}", (int)type);
				DB.db.ExecuteNonQuery(sql);
			}
			catch(Exception e)
			{
				RollingLog.Log("Purge failed: " + e.ToString());
			}
		}
		public static void Purge(int computer_idn, DateTime cutOffDate)
		{
			Purge(Vulnerability.VulnerabilityType.AllTypes, computer_idn, cutOffDate);
		}
		/// <summary>
		/// Drops the time of day, so entries strictly before midnight starting the cut-off day are
		/// deleted. A cut-off at 15:30 keeps everything from that day. The type parameter is added
		/// last because its clause is appended last, keeping parameters in placeholder order.
		/// </summary>
		public static void Purge(Vulnerability.VulnerabilityType type, int computer_idn, DateTime cutOffDate)
		{
			try
			{
				ArrayList parms = new ArrayList();
				DateTime cutOffDateTemp = new DateTime(cutOffDate.Year,cutOffDate.Month,cutOffDate.Day); // kludge to remove time part of datetime object introduced by outlook control
				parms.Add(computer_idn);
				parms.Add(cutOffDateTemp);
				string sql = "DELETE from PatchHistory WHERE Computer_Idn = ? AND ActionDate < ?";
				if(type != Vulnerability.VulnerabilityType.AllTypes)
				{
					sql += " AND Type = ?";
					parms.Add((int)type);
				}
				DB.db.ExecuteNonQueryP(sql, parms.ToArray());
			}
			catch(Exception e)
			{
				RollingLog.Log("Purge failed: " + e.ToString());
			}
		}

		public static void PurgeAll()
		{
			PurgeAll(Vulnerability.VulnerabilityType.AllTypes);
		}
		/// <summary>
		/// With AllTypes the statement has no WHERE clause and empties the whole table.
		/// </summary>
		public static void PurgeAll(Vulnerability.VulnerabilityType type)
		{
			try
			{
				string sql = "DELETE from PatchHistory";
				if(type != Vulnerability.VulnerabilityType.AllTypes)
					sql += String.Format(" WHERE Type = {0}", (int)type);
				DB.db.ExecuteNonQuery(sql);
			}
			catch(Exception e)
			{
				RollingLog.Log("PurgeAll failed: " + e.ToString());
			}
		}
		public static void Purge(DateTime cutOffDate)
		{
			Purge(Vulnerability.VulnerabilityType.AllTypes, cutOffDate);
		}
		/// <summary>
		/// The audit trail purge runs only for AllTypes and sits outside the try, so anything it
		/// throws reaches the caller and the history delete is skipped.
		/// </summary>
		public static void Purge(Vulnerability.VulnerabilityType type, DateTime cutOffDate)
		{
			// Remove from the audit trail as well
			if(type == Vulnerability.VulnerabilityType.AllTypes)
				PatchAuditTrail.Purge(cutOffDate);
			try
			{
				// We have better luck if we remove the time component of the DateTime object introduced by outlook control
				DateTime cutOffDateTemp = new DateTime(cutOffDate.Year,cutOffDate.Month,cutOffDate.Day);
				ArrayList parms = new ArrayList();
				parms.Add(cutOffDateTemp);
				// Uses the same day truncation as the per-computer purge, so entries from the
				// cut-off day itself are kept.
				string sql = "DELETE from PatchHistory WHERE ActionDate < ?";
				if(type != Vulnerability.VulnerabilityType.AllTypes)
				{
					sql += " AND type = ?";
					parms.Add((int)type);
				}
				DB.db.ExecuteNonQueryP(sql, parms.ToArray());
			}
			catch(Exception e)
			{
				RollingLog.Log("Purge failed: " + e.ToString());
			}
		}
	}
}
