/*
 * Builds the tables behind the patch and security dashboard and its reports, and caches each one
 * under a fixed or parameter-built key. Every cached builder has a getFresh flag: when false it
 * only loads the last saved table through PatchCache, and when true it queries the database, saves
 * the result and returns it. CacheAllData is the one place that calls every builder with getFresh
 * true, so the plain dashboard and report entry points only ever read what that pass stored. The
 * virus helpers build a ten-period table once, then reshape it per view: they drop the total,
 * transpose it into one row per period, or blank it when no antivirus activity exists.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Xml;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Reporting;
using CyviVia.ManagementSuite.PatchBiz;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class Dashboard
	{
		//Don't change these strings.  The code depends on the strings mathing the field names
		private const string OBJ_NAME_COLUMN = "ObjName";
		private const string TOTAL_COUNT_COLUMN = "TotalCount";
		private const string AV_REALTIME_COLUMN = "MaliciousFound_AVRealtimeAndEmail";
		private const string AV_MANUAL_COLUMN = "MaliciousFound_AVManual";
		private const string AV_VIRUS_REPAIR_FAILURE_COLUMN = "MaliciousFound_AVRepairFailure";
		private const string SPYWARE_COLUMN = "MaliciousFound_Spyware";
		private const string BLOCKEDAPP_COLUMN = "MaliciousFound_BlockedApp";

		/// <summary>
		/// Exposes the column-name constants so callers can read the virus tables by name instead
		/// of repeating the literals.
		/// </summary>
		public static string ObjNameColumn
		{
			get { return OBJ_NAME_COLUMN; }
		}
		public static string TotalCountColumn
		{
			get { return TOTAL_COUNT_COLUMN; }
		}
		public static string AVRealtimeColumn
		{
			get { return AV_REALTIME_COLUMN; }
		}
		public static string AVManualColumn
		{
			get { return AV_MANUAL_COLUMN; }
		}
		public static string AVRepairFailureColumn
		{
			get { return AV_VIRUS_REPAIR_FAILURE_COLUMN; }
		}
		public static string SpywareColumn
		{
			get { return SPYWARE_COLUMN; }
		}
		public static string BlockedAppColumn
		{
			get { return BLOCKEDAPP_COLUMN; }
		}

		/// <summary>
		/// Refreshes every cached dashboard table in one pass. PatchTask.ExecuteTasks runs first,
		/// so the queries below see whatever that step writes. The database timeout is raised to
		/// 600 for these queries. Each builder is called with getFresh true only for its side
		/// effect of saving to the cache; the returned table is disposed straight away. A using on
		/// a null result is legal and simply skips Dispose, which matters because several builders
		/// return null.
		/// </summary>
		public static void CacheAllData()
		{
			PatchTask.ExecuteTasks();

			ReportParameters parameters = new ReportParameters("cache");
			using (CyviViaDatabase database = DB.GetFresh())
			{
				database.Timeout = 600;
				using(GetSANSCountsAsTable(database, parameters, null, true));
				using(GetWindowsVulnerabilitiesForLast3Months(database, parameters, null, true));
				// Loops over every PatchReportType, including any that DashboardSeverityLevels
				// does not support; for those it returns null and saves nothing.
				foreach (PatchReportType type in Enum.GetValues(typeof(PatchReportType)))
				{
					using (DataTable dst = DashboardSeverityLevels(database, type, true)) {}
				}
				// Caches every unit and line-graph report pairing, because the dashboard and
				// report readers later load these by a key built from both names.
				foreach (PatchReportUnit unit in Enum.GetValues(typeof(PatchReportUnit)))
				{
					foreach (PatchLineGraphReport report in Enum.GetValues(typeof(PatchLineGraphReport)))
					{
						using (DataTable dst = GetVirusesOverLastXDays(database, unit, report, true)) {}
					}
				}
				using(GetDashboardXPFirewall(database, null, null, true));
				using(GetTop15VulnerabilityDetectionCountsTable(database, null, null, true));
				using(GetVulnerabilitiesByCoreTable(database, null, null, true));
			}
			VulnerabilityCache.ClearCache();
		}

		/// <summary>
		/// Caches the result under "GetTop15VulnerabilityDetectionCounts";
		/// GetTop15VulnerabilityDetectionCounts reads it back and pivots it with
		/// ConvertTopOffenders.
		/// </summary>
		public static DataTable GetTop15VulnerabilityDetectionCountsTable(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			string rsName = "GetTop15VulnerabilityDetectionCounts";
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			Top15Vulids vul = new Top15Vulids(database, 10);
			DataTable results = vul.GetResultsAsTable();
			PatchCache.Save(rsName, results);

			return results;
		}

		/// <summary>
		/// Lays out the shared "canned" shape: column 0 is LabelName, followed by iNumColumns pairs
		/// of Name{i} (string) and Val{i} (int). Pair j therefore sits at column indexes 1 + 2j and
		/// 2 + 2j, which is what the indexed writes in the test and convert methods depend on.
		/// </summary>
		private static void CreateCannedLayout1Columns(DataTable dst, int iNumColumns)
		{
			DataColumn dt = new DataColumn("LabelName");
			dst.Columns.Add(dt);

			for (int i = 0; i < iNumColumns; i++)
			{
				dt = new DataColumn("Name" + i, typeof(string));
				dst.Columns.Add(dt);

				dt = new DataColumn("Val" + i, typeof(int));
				dst.Columns.Add(dt);
			}
		}

		/// <summary>
		/// Returns random sample data in the canned layout: 20 rows, each with ten name/value pairs
		/// and values from 0 to 4999. No database is used.
		/// </summary>
		public static DataTable GetTop10VulnerabilityDetectionCountsTest()
		{
			DataTable dst = new DataTable();
			DataRow row;
			int i = 0;

			CreateCannedLayout1Columns(dst, 10);

			Random rnd = new Random();

			for (i = 0; i < 20; i++)
			{
				row = dst.NewRow();
				row["LabelName"] = "Core " + i.ToString();

				for (int j = 0; j < 10; j++)
				{
					row[1 + (j * 2)] = j.ToString() + " Vulnerability";

					int value = rnd.Next(5000);
					row[2 + (j * 2)] = value;
				}

				dst.Rows.Add(row);
			}

			return dst;
		}

		public static DataTable GetTop15VulnerabilityDetectionCounts(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			DataTable dtable = GetTop15VulnerabilityDetectionCountsTable(database, parameters, reportsXml, false);
			return ConvertTopOffenders(dtable);
		}

		/// <summary>
		/// Pivots rows of (vul_id, coreserver, DetectedCount) into one row per server. The first
		/// pass gives each distinct vul_id a pair index in the order it first appears. The second
		/// pass starts a new output row whenever coreserver differs from the previous source row.
		/// The source therefore has to arrive grouped by server, or one server is split over
		/// several rows. Example: (v1,A,3), (v2,A,5), (v1,B,2) gives row A with Val0=3 and Val1=5,
		/// and row B with Val0=2 and Val1=0.
		/// </summary>
		public static DataTable ConvertTopOffenders(DataTable src)
		{
			DataTable dst = new DataTable();
			DataRow dstonRow = null;
			int i = 0;
			int j = 0;
			Hashtable  columnDesc = new Hashtable();
			ArrayList svr = new ArrayList();

			foreach (DataRow row in src.Rows)
			{
				string rowName = row["vul_id"].ToString();
				// A Hashtable returns null for a missing key, so this test finds the first time
				// each vul_id is seen; duplicates keep their first index.
				if (columnDesc[rowName] == null)
				{
					columnDesc[rowName] = j;
					j++;
					svr.Add(rowName);
				}
			}

			CreateCannedLayout1Columns(dst, j);

			string oldVul = "";

			foreach (DataRow row in src.Rows)
			{
				string vulVal = row["coreserver"].ToString();
				string srcColumnName = row["vul_id"].ToString();
				int dstColumnOffset = (int)columnDesc[srcColumnName];

				if (vulVal != oldVul)
				{
					if (dstonRow != null)
						dst.Rows.Add(dstonRow);

					// Each new row carries every vulnerability name and starts every value at
					// zero, so a server with no detection for a vul_id shows 0 instead of DBNull.
					dstonRow = dst.NewRow();
					dstonRow["LabelName"] = vulVal.ToString();

					oldVul = vulVal;
					i = 0;
					while (i < svr.Count)
					{
						dstonRow["Name" + i] = svr[i];
						dstonRow["Val" + i] = 0;
						i++;
					}
				}
				dstonRow["Val" + dstColumnOffset] = Convert.ToInt32(row["DetectedCount"]);
			}

			// Adds the row still being built, because the loop only adds a row when the next
			// server starts. With an empty source, no row is added and the table has only the
			// LabelName column.
			if (dstonRow != null)
				dst.Rows.Add(dstonRow);

			return dst;
		}

		/// <summary>
		/// Caches under "GetVulnerabilitiesByCore"; GetVulnerabilitiesByCore loads it and reshapes
		/// it with ConvertVulnerabilitiesByCore.
		/// </summary>
		public static DataTable GetVulnerabilitiesByCoreTable(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			string rsName = "GetVulnerabilitiesByCore";
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			VulnerabilitiesByCore vulCore = new VulnerabilitiesByCore(database);

			DataTable results = vulCore.GetResultsAsTable();
			PatchCache.Save(rsName, results);

			return results;
		}

		/// <summary>
		/// Random sample data in the canned layout with four pairs, critical and high scanned and
		/// detected counts, for 20 rows, with values from 0 to 999.
		/// </summary>
		public static DataTable GetVulnerabilitiesByCoreTest()
		{
			DataTable dst = new DataTable();
			DataRow row;
			int i = 0;

			CreateCannedLayout1Columns(dst, 4);

			Random rnd = new Random();

			for (i = 0; i < 20; i++)
			{
				row = dst.NewRow();
				row["LabelName"] = "Core " + i.ToString();

				for (int j = 0; j < 4; j++)
				{
					string strColumnName = "";
					switch (j)
					{
						case 0:
							strColumnName = "Critical Scanned Count";
							break;
						case 1:
							strColumnName = "Critical Detected Count";
							break;
						case 2:
							strColumnName = "High Scanned Count";
							break;
						case 3:
							strColumnName = "High Detected Count";
							break;
					}
					row[1 + (j * 2)] = strColumnName;
					int value = rnd.Next(1000);
					row[2 + (j * 2)] = value;
				}

				dst.Rows.Add(row);
			}

			return dst;
		}

		/// <summary>
		/// Maps each source row into the canned layout. The server name comes from coreserver, and
		/// source columns 1 to 4 are read by position as the four counts. That requires the source
		/// to keep that column order, and each count must convert with Convert.ToInt32.
		/// </summary>
		public static DataTable ConvertVulnerabilitiesByCore(DataTable src)
		{
			DataTable dst = new DataTable();
			DataRow row;
			int i = 0;

			CreateCannedLayout1Columns(dst, 4);

			for (i = 0; i < src.Rows.Count; i++)
			{
				DataRow srcRow = src.Rows[i];

				row = dst.NewRow();
				row["LabelName"] = srcRow["coreserver"];

				for (int j = 0; j < 4; j++)
				{
					string strColumnName = "";
					switch (j)
					{
						case 0:
							strColumnName = "CriticalScannedCount";
							break;
						case 1:
							strColumnName = "CriticalDetectedCount";
							break;
						case 2:
							strColumnName = "HighScannedCount";
							break;
						case 3:
							strColumnName = "HighDetectedCount";
							break;
					}
					row[1 + (j * 2)] = strColumnName;

					int value = Convert.ToInt32(srcRow[j + 1]);
					row[2 + (j * 2)] = value;
				}

				dst.Rows.Add(row);
			}

			return dst;
		}

		public static DataTable GetVulnerabilitiesByCore(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			DataTable dtable = GetVulnerabilitiesByCoreTable(database, parameters, reportsXml, false);
			return ConvertVulnerabilitiesByCore(dtable);
		}

		public static DataTable GetDashboardXPFirewall(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			return GetDashboardXPFirewall(database, parameters, reportsXml, false);
		}

		/// <summary>
		/// Builds a two-row Disabled/Enabled count table from one vulnerability's scan trend. If
		/// that vulnerability cannot be found or nothing was scanned, an empty table is cached and
		/// null is returned.
		/// </summary>
		public static DataTable GetDashboardXPFirewall(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			string rsName = "GetDashboardXPFirewall";
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			bool firewallDisabled = true;

			DataTable dst = new DataTable();

			Vulnerability vul = Vulnerability.Find("ST000015", "INTL");
			if (vul == null || vul.PatchTrendInfo.Scanned == 0)
			{
				PatchCache.Save(rsName, dst);
				return null;
			}

			dst.Columns.Add("Label", typeof(string));
			dst.Columns.Add("Count", typeof(int));

			// The firewall state is read from the custom variables of the associated patches. A
			// value of 0, or a missing variable, keeps firewallDisabled true, so the detected
			// machines are counted as Disabled. Example: Scanned 50 and Detected 12 with state 0
			// gives Disabled 12 and Enabled 38; any other state swaps the two rows.
			string firewallDetectState = GetVulnerabilityCustomVariableValue(vul, "FirewallDetectState");
			if (firewallDetectState != null)
				firewallDisabled = ((Convert.ToInt32(firewallDetectState) == 0)?true:false);

			if(firewallDisabled == true)
			{
				dst.Rows.Add( new object[2] {PatchResources.GetString("Dashboard.Firewall.Disabled"), vul.PatchTrendInfo.Detected });
				dst.Rows.Add( new object[2] {PatchResources.GetString("Dashboard.Firewall.Enabled"), vul.PatchTrendInfo.Scanned - vul.PatchTrendInfo.Detected });
			}
			else
			{
				dst.Rows.Add( new object[2] {PatchResources.GetString("Dashboard.Firewall.Disabled"), vul.PatchTrendInfo.Scanned - vul.PatchTrendInfo.Detected });
				dst.Rows.Add( new object[2] {PatchResources.GetString("Dashboard.Firewall.Enabled"), vul.PatchTrendInfo.Detected });
			}

			PatchCache.Save(rsName, dst);
			return dst;
		}

		/// <summary>
		/// Searches the vulnerability's associated patches in order and returns the value of the
		/// first custom variable whose name matches exactly. It returns null when no patch has one.
		/// </summary>
		public static string GetVulnerabilityCustomVariableValue( Vulnerability vulnerability, string customVariableName )
		{
			ArrayList patches = vulnerability.GetAssociatedPatches();

			foreach ( Patch patch in patches )
			{
				ArrayList customVars = patch.CustomVariables;
				if ( customVars != null )
				{
					foreach ( CyviVia.ManagementSuite.PatchBiz.XML.CustomVariableXML variable in customVars )
					{
						if( variable.Name == customVariableName )
						{
							return variable.Value;
						}
					}
				}
			}

			return null;
		}
		public static DataTable GetSANSCountsAsTable(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			return GetSANSCountsAsTable(database, parameters, reportsXml, false);
		}
		/// <summary>
		/// Produces up to three Title/Percentage rows from GetSANSCounts, taken in the order that
		/// counts.Sort() left them. The percentage is whole-number division: 7 detected of 20
		/// scanned gives 35. When GetSANSCounts returns null, the empty table is still cached.
		/// </summary>
		public static DataTable GetSANSCountsAsTable(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			string rsName = "GetSANSCounts";
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			DataTable tblResult = new DataTable();
			tblResult.Columns.Add("Title", typeof(string));
			tblResult.Columns.Add("Percentage", typeof(int));

			ArrayList scans = GetSANSCounts(database,"%Microsoft");
			if(scans != null)
			{
				// iCount stops the loop after the third scan.
				int iCount=0;
				foreach (ScanCount scan in scans)
				{
					iCount++;
					if(iCount>3)
					 break;
					// ScannedCount is never below 1 because GetSANSCounts clamps it, so this
					// division cannot hit zero.
					int percentage = scan.DetectedCount*100/scan.ScannedCount ;
					tblResult.Rows.Add(new object[2]{string.Format("{0}<br>{1}/{2} ({3}%)",scan.GroupName,scan.DetectedCount,scan.ScannedCount,percentage),percentage});
				}
			}
			PatchCache.Save(rsName, tblResult);
			return tblResult;
		}

		/// <summary>
		/// Finds the parent group named "SANS Top 20", then each of its subgroups that have
		/// vulnerabilities and match the name filter. For each subgroup it stores the highest
		/// Scanned and the highest Detected value among its member vulnerabilities. Any exception
		/// is logged and turned into a null return, like the lookup failures.
		/// </summary>
		public static ArrayList GetSANSCounts(CyviViaDatabase database, string groupNameFilter)
		{
			try
			{
				int sansGroupId=		//Get Top20 SANS Group
					database.ExecuteScalarP(
						"SELECT CustomGroup_Idn from CustomGroup where Name = ?",-1, "SANS Top 20");

				if(sansGroupId<=0)
				{
					RollingLog.Log("Unable to find the group 'SANS Top 20'.  Will not query for SANS sub-groups");
					return null;
				}

				string nameFilter = "";
				// A filter containing "%" is matched with LIKE and any other filter with equality.
				// In both cases the filter itself is bound as the second parameter, after the
				// parent group id.
				if(groupNameFilter.IndexOf("%")>=0)
					nameFilter = string.Format("cg.Name LIKE ?",groupNameFilter);
				else
					nameFilter = string.Format("cg.Name = ?",groupNameFilter);

				string strSQL = string.Format(@"SELECT distinct cgv.CustomGroup_Idn, cg.Name from CustomGroupVuln cgv, CustomGroup cg
															WHERE cg.CustomGroup_idn = cgv.CustomGroup_Idn AND cg.ParentCustomGroup_Idn = ? AND {0}",nameFilter);
				DataTable dtCustomGrp =
					database.ExecuteDataTableP(strSQL,sansGroupId,groupNameFilter);
				if(dtCustomGrp == null)
				{
					RollingLog.Log("GetSANSCounts, failed to get custom group ids and names");
					return null;
				}
				ArrayList counts = new ArrayList();
				foreach(DataRow customGroupRow in dtCustomGrp.Rows)
				{
					int iCustomGroupId = Convert.ToInt32(customGroupRow["CustomGroup_Idn"]);
					string group_name=customGroupRow["Name"].ToString().Trim();

					strSQL=string.Format(@"SELECT max(v.Scanned) as scannedCount
					from vulnerability v (nolock), customgroupvuln cgv (nolock)
					WHERE cgv.customgroup_idn = {0}
					and v.Vulnerability_Idn = cgv.Member_Idn",iCustomGroupId);
					// The SQL Server "(nolock)" hint is stripped for Oracle. The same pattern
					// recurs before every query in this class.
					if(database.IsOracle)
						strSQL = strSQL.Replace("(nolock)","");

					int scannedCount = database.ExecuteScalar(strSQL);
					ScanCount scan= new ScanCount();
					scan.GroupName = group_name;
					// Clamped to at least 1 so that callers can divide by it.
					scan.ScannedCount=Math.Max(1,scannedCount);
					
					strSQL=string.Format(@"SELECT max(v.Detected) as detectedCount
															from vulnerability v (nolock), customgroupvuln cgv (nolock)
															WHERE cgv.CustomGroup_Idn = {0}
															and v.Vulnerability_Idn = cgv.Member_Idn",iCustomGroupId);
					if(database.IsOracle)
						strSQL = strSQL.Replace("(nolock)","");

					scan.DetectedCount = database.ExecuteScalar(strSQL);
					counts.Add(scan);
				}
				// Sorts with ScanCount's own comparison; the caller then relies on this order when
				// it takes the first three.
				counts.Sort();
				return counts;
			}
			catch(Exception e)
			{
				RollingLog.Log(e.ToString());
				return null;
			}
		}

		public static DataTable GetWindowsVulnerabilitiesForLast3Months(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return GetWindowsVulnerabilitiesForLast3Months(database, parameters, reportXml, false);
		}

		/// <summary>
		/// Builds one row each for the current month and the two before it, newest first, with the
		/// month name and the detected/scanned ratio for Microsoft bulletin IDs matching "MS%-%".
		/// Months with nothing published or nothing scanned get a notice title and still add a row.
		/// </summary>
		public static DataTable GetWindowsVulnerabilitiesForLast3Months(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			string rsName = "GetWindowsVulnerabilitiesForLast3Months";
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			DataTable dtResult = new DataTable();
			dtResult.Columns.Add("Title", typeof(string));
			dtResult.Columns.Add("Percentage", typeof(int));

			int validRowCount = 0;
			for (int iMonthOffset = 0; iMonthOffset >= -2; iMonthOffset--)
			{
				string strScannedSql = @"SELECT max(v.Scanned)
							FROM
								Vulnerability V (nolock)
							WHERE
								V.Type = 0 
								AND V.Vul_Id LIKE ?
								AND V.PublishDate >= ? AND V.PublishDate < ?";
				if(database.IsOracle)
					strScannedSql = strScannedSql.Replace("(nolock)","");

				string strDetectedSql = @"SELECT max(v.Detected)
							FROM
								Vulnerability V (nolock)
							WHERE
								V.Type = 0 
								AND V.Vul_Id LIKE ?
								AND V.PublishDate >= ? AND V.PublishDate < ?";
				if(database.IsOracle)
					strDetectedSql = strDetectedSql.Replace("(nolock)","");


				string strPublishedSql = @"SELECT COUNT (DISTINCT (V.Vulnerability_Idn))
							FROM
								Vulnerability V (nolock)
							WHERE
								V.Type = 0 AND V.Status = 1
								AND V.Vul_Id LIKE ? AND V.PublishDate >= ? AND V.PublishDate <= ?";
				if(database.IsOracle)
					strPublishedSql = strPublishedSql.Replace("(nolock)","");

				// Builds the range as the first day of the month through the first day of the next
				// month. The last day is found, then one day is added: for a 30-day month, day 30
				// plus one day gives the 1st of the following month. A start of
				// DateTime.Now.AddMonths keeps month lengths correct across year boundaries.
				DateTime monthDateTime = System.DateTime.Now.AddMonths(iMonthOffset);
				int daysInMonth = DateTime.DaysInMonth(monthDateTime.Year, monthDateTime.Month);
				monthDateTime = new DateTime(monthDateTime.Year, monthDateTime.Month, daysInMonth);
				DateTime dateStartRange = new DateTime(monthDateTime.Year, monthDateTime.Month,1);
				monthDateTime = monthDateTime.AddDays(1);
				string monthName = dateStartRange.ToString("MMMM", CultureInfo.CurrentCulture);

				int detected = database.ExecuteScalarP(strDetectedSql,0,"MS%-%", dateStartRange, monthDateTime);
				int published = database.ExecuteScalarP(strPublishedSql,0,"MS%-%", dateStartRange, monthDateTime);
				int scanned = database.ExecuteScalarP(strScannedSql, 0,"MS%-%", dateStartRange, monthDateTime);
				// A zero scanned count gives percentage 0 instead of a divide-by-zero error.
				int percentage = scanned == 0 ? 0 : (int)Math.Round((decimal)(detected * 100 / scanned));
				string title;
				if (published == 0)
				{
					title = string.Format("{0}<br>{1}", monthName, PatchResources.GetString("Dashboard.WindowsVulnerability.NotPublished"));
				}
				else if (scanned == 0)
				{
					title = string.Format("{0}<br>{1}", monthName, PatchResources.GetString("Dashboard.WindowsVulnerability.NotScanned"));
				}
				else
				{
					title = string.Format("{0}<br>{1}/{2} ({3}%)", monthName, detected, scanned, percentage);
					validRowCount++;
				}

				dtResult.Rows.Add(new object[2]{title,percentage});
			}
			// Nothing is cached when all three months lack data, so the cache keeps its previous
			// contents and callers get null.
			if (validRowCount == 0)
			{
				return null;
			}
			PatchCache.Save(rsName, dtResult);
			return dtResult;
		}

		public static DataTable DashboardSpywareDetected( CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			return DashboardSeverityLevels(database, PatchReportType.Spyware, false);
		}
		public static DataTable DashboardSpywareDetected( CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			return DashboardSeverityLevels(database, PatchReportType.Spyware, getFresh);
		}

		public static DataTable DashboardVulnerabilities(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			return DashboardSeverityLevels(database, PatchReportType.Vulnerability, false);
		}
		public static DataTable DashboardVulnerabilities(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			return DashboardSeverityLevels(database, PatchReportType.Vulnerability, getFresh);
		}

		public static DataTable DashboardSecurityThreats(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml)
		{
			return DashboardSeverityLevels(database, PatchReportType.SecurityThreats, false);
		}
		public static DataTable DashboardSecurityThreats(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportsXml, bool getFresh)
		{
			return DashboardSeverityLevels(database, PatchReportType.SecurityThreats, getFresh);
		}
		/// <summary>
		/// Returns Severity/Percentage/Delta rows for the Critical, High and Medium severities of
		/// one report type. Each percentage is the highest Detected count for that severity divided
		/// by the number of distinct computers in CVResults. The cache key appends the type name,
		/// so each type has its own entry.
		/// </summary>
		public static DataTable DashboardSeverityLevels(CyviViaDatabase database, PatchReportType type, bool getFresh)
		{
			string rsName = "DashboardSeverityLevels" + type.ToString();
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			DataTable dt = new DataTable("Vulnerabilities");

			dt.Columns.Add("Severity");
			dt.Columns.Add("Percentage");
			dt.Columns.Add("Delta");

			// Find total number of machines
			string strSql = "SELECT COUNT (distinct (cv.COMPUTER_IDN)) FROM CVResults cv (nolock)";
			if(database.IsOracle)
				strSql = strSql.Replace("(nolock)","");

			int totalMachines = database.ExecuteScalar(strSql);

			//we need 1 sig computer to see anything ...
			if (totalMachines == 0)
			{
				PatchCache.Save(rsName, dt);
				return dt;
			}

			// This inner query gets the highest Detected count per severity. It is then
			// left-joined from VulSeverity so that a severity with no vulnerabilities still
			// appears, with its count turned into 0 by NVL or Isnull.
			strSql = string.Format(@"SELECT VS.SEVERITY_ID AS SEVERITYID, VS.DISPLAYNAME AS SEVERITY, max(v.Detected) as VulnerabilityCount
					FROM
						VULNERABILITY V (nolock),
						VULSEVERITY VS
					WHERE
						VS.SEVERITY_ID = V.SEVERITY 
						AND V.TYPE = {0} 
						GROUP BY VS.SEVERITY_ID, VS.DISPLAYNAME", Convert.ToInt32(type));

			if(database.IsOracle)
				strSql = strSql.Replace("(nolock)","");

			string where = string.Format("AND VULSEVERITY.SEVERITY_ID IN ({0},{1},{2})",
				Convert.ToInt32(PatchVulSeverity.Critical),
				Convert.ToInt32(PatchVulSeverity.High),
				Convert.ToInt32(PatchVulSeverity.Medium));


			string sql;
			if (database.IsOracle)
			{
				sql = string.Format(@"SELECT VULSEVERITY.SEVERITY_ID, VULSEVERITY.DISPLAYNAME AS SEVERITY, NVL(VULNERABILITYCOUNT,0) AS VULNERABILITYCOUNT
					FROM  
						VULSEVERITY,	
						({0}) 
						WHERE VULSEVERITY.SEVERITY_ID = SEVERITYID(+)
						{1}
						ORDER BY VULSEVERITY.SEVERITY_ID", strSql, where);
			}
			else
			{
				sql = string.Format(@"select VulSeverity.Severity_Id, VulSeverity.DisplayName as Severity, Isnull(VulnerabilityCount,0) as VulnerabilityCount
						From 
							VulSeverity left join
							({0}) as Counts
						on VulSeverity.Severity_Id = Counts.SeverityId
						where 1=1 {1}
						Order by VulSeverity.Severity_Id", strSql, where);
			}

			System.Data.DataTable result = database.ExecuteDataTable(sql);
			if (result == null)
			{
				PatchCache.Save(rsName, dt);
				return dt;
			}
			string strTableName;
			// Chooses the trending table that holds the earlier percentages for this type.
			// Unsupported types are logged and return null before anything is cached.
			switch (type)
			{
				case PatchReportType.Spyware:
					strTableName = "DashboardSpywareTrending";
					break;
				case PatchReportType.Vulnerability:
					strTableName = "DashboardVulsTrending";
					break;
				case PatchReportType.SecurityThreats:
					strTableName = "DashboardThreatsTrending";
					break;
				default:
					RollingLog.Log("Informational:  DashboardSeverityLevels return null for report type {0}.  It is not yet supported.", type);
					return null;
			}

			// The earlier rows are read in IDN order and paired with the current rows by position,
			// not by severity. This depends on both being in the same severity order.
			DataTable dstOldData = database.ExecuteDataTable(
				string.Format("SELECT * FROM {0} ORDER BY {0}_IDN ASC", strTableName));
			IEnumerator oldData = (dstOldData != null) ? dstOldData.Rows.GetEnumerator() : null;

			foreach (DataRow row in result.Rows)
			{
				int vulnerabilityCount = Convert.ToInt32(row["VulnerabilityCount"]);
				// Whole-number division. 3 detections over 400 machines gives 0, but because the
				// count is non-zero the label is "<1%" rather than "0%".
				int percentage = (vulnerabilityCount * 100) / totalMachines;
				DataRow nr = dt.NewRow();
				nr["Severity"] = row["Severity"];

				if (vulnerabilityCount == 0)
					nr["Percentage"] = "0%";
				else if (percentage < 1)
					nr["Percentage"] = "<1%";
				else
					nr["Percentage"] = string.Format("{0}%", percentage);

				if (oldData != null && oldData.MoveNext())
				{
					DataRow previous = oldData.Current as DataRow;
					nr["Delta"] = DeltaPercent(nr["Percentage"].ToString(), previous["Percentage"].ToString());
				}
				else
				{
					nr["Delta"] = (nr["Percentage"].ToString() == "0%") ? "0%" : "100%";
				}

				dt.Rows.Add(nr);
			}

			PatchCache.Save(rsName, dt);
			return dt;
		}

		/// <summary>
		/// Turns a label made by DashboardSeverityLevels back into a number by dropping the
		/// trailing "%"; "&lt;1%" is read as 1.
		/// </summary>
		private static int DecodePercent(string percent)
		{
			if (percent == "<1%")
				return 1;

			return Convert.ToInt32(percent.Substring(0,percent.Length-1));
		}

		/// <summary>
		/// Returns the difference as a signed percent label. For example, "12%" now against "9%"
		/// before gives "3%", and "&lt;1%" against "4%" gives "-3%".
		/// </summary>
		private static string DeltaPercent(string nowPercent, string previousPercent)
		{
			int now = DecodePercent(nowPercent);
			int previous = DecodePercent(previousPercent);

			return string.Format("{0}%", now-previous);
		}

		public static DataTable DashboardTop5Viruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return FormatDashboardTop5Viruses(database, parameters, reportXml, PatchReportUnit.Day, false);
		}
		public static DataTable DashboardTop5Viruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			return FormatDashboardTop5Viruses(database, parameters, reportXml, PatchReportUnit.Day, getFresh);
		}

		public static DataTable DashboardTop5Viruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return FormatDashboardTop5Viruses(database, parameters, reportXml, PatchReportUnit.Week, false);
		}
		public static DataTable DashboardTop5Viruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			return FormatDashboardTop5Viruses(database, parameters, reportXml, PatchReportUnit.Week, getFresh);
		}

		/// <summary>
		/// Gets the top-five virus table for the unit and removes TotalCount, leaving the name
		/// column and the ten period columns for the dashboard chart.
		/// </summary>
		private static DataTable FormatDashboardTop5Viruses(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, PatchReportUnit unit, bool getFresh)
		{
			DataTable table = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.Top5Viruses, getFresh);
			DropTotalCountColumn(ref table);
			return table;
		}

		public static DataTable DashboardAllViruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return FormatDashboardAllViruses(database, parameters, reportXml, PatchReportUnit.Day, false);
		}

		public static DataTable DashboardAllViruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			return FormatDashboardAllViruses(database, parameters, reportXml, PatchReportUnit.Day, getFresh);
		}

		public static DataTable DashboardAllViruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return FormatDashboardAllViruses(database, parameters, reportXml, PatchReportUnit.Week, false);
		}

		public static DataTable DashboardAllViruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			return FormatDashboardAllViruses(database, parameters, reportXml, PatchReportUnit.Week, getFresh);
		}

		/// <summary>
		/// Gets the single-row count of infected computers. When no antivirus history exists in the
		/// window (AVScanned), the rows are cleared but the columns are kept, so the chart receives
		/// an empty table of the usual shape.
		/// </summary>
		private static DataTable FormatDashboardAllViruses(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, PatchReportUnit unit, bool getFresh)
		{
			DataTable table = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.ComputerInfected, getFresh);
			if (table == null || table.Rows.Count == 0)
				return table;

			DropTotalCountColumn(ref table);

			if (!AVScanned(database, unit))
				table.Rows.Clear();

			return table;
		}

		public static DataTable ReportTop5Viruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportTop5Viruses10Days(database, parameters, reportXml, false);
		}
		/// <summary>
		/// Reshapes the top-five table into one row per period through
		/// ChangeTop5ToActiveReportsFormat, which also sets parameters.ChartField.
		/// </summary>
		public static DataTable ReportTop5Viruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			DataTable table = GetVirusesOverLastXDays(database, PatchReportUnit.Day, PatchLineGraphReport.Top5Viruses, getFresh);
			return ChangeTop5ToActiveReportsFormat(table, parameters, database, PatchReportUnit.Day);
		}

		public static DataTable ReportTop5Viruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportTop5Viruses10Weeks(database, parameters, reportXml, false);
		}
		public static DataTable ReportTop5Viruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			DataTable table = GetVirusesOverLastXDays(database, PatchReportUnit.Week, PatchLineGraphReport.Top5Viruses, getFresh);
			return ChangeTop5ToActiveReportsFormat(table, parameters, database, PatchReportUnit.Week);
		}

		public static DataTable ReportAllViruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportAllViruses10Days(database, parameters, reportXml, false);
		}
		/// <summary>
		/// Goes through the dashboard path first, so the TotalCount column has already been dropped
		/// and the AVScanned check already done before the table is turned into Day/Detected rows.
		/// </summary>
		public static DataTable ReportAllViruses10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			DataTable table = DashboardAllViruses10Days(database, parameters, reportXml, getFresh);
			if (table == null || table.Rows.Count == 0)
				return table;
			return ChangeOneRowTableToActiveReportsFormat(table, database, PatchReportUnit.Day);
		}

		public static DataTable ReportAllViruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportAllViruses10Weeks(database, parameters, reportXml, false);
		}
		public static DataTable ReportAllViruses10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			DataTable table = DashboardAllViruses10Weeks(database, parameters, reportXml, getFresh);
			if (table == null || table.Rows.Count == 0)
				return table;
			return ChangeOneRowTableToActiveReportsFormat(table, database, PatchReportUnit.Week);
		}

		/// <summary>
		/// Transposes the virus table: each of up to five source rows becomes an int column named
		/// after its ObjName value, and each of the ten period columns becomes a row led by its
		/// caption. The source must have ObjName at column 0 with the ten period columns right
		/// after it. ChartField becomes the joined names followed by "Day", for example "A,B,Day".
		/// </summary>
		public static DataTable ChangeTop5ToActiveReportsFormat(DataTable table, ReportParameters parameters, CyviViaDatabase database, PatchReportUnit unit)
		{
			if (table == null || table.Rows.Count == 0)
				return table;

			DataTable newTable = new DataTable();

			if (!AVScanned(database, unit))
			{
				newTable.Rows.Clear();
				return newTable;
			}

			string strChartField = string.Empty;
			newTable.Columns.Add("Day", typeof(string));

			for (int iColumn = 0; iColumn < 5 && iColumn < table.Rows.Count; iColumn++)
			{
				string strRow = table.Rows[iColumn][ObjNameColumn].ToString();
				newTable.Columns.Add(strRow, typeof(int));
				strChartField += (strChartField.Length > 0) ? "," + strRow : strRow;
			}

			for (int iRow = 0; iRow < 10; iRow++)
			{
				string strDay = table.Columns[iRow + 1].Caption;
				// The switch matches the number of source rows, so each output row has one cell
				// per added column. With more than five source rows only the day label is filled.
				switch (table.Rows.Count)
				{
					case 1:
						newTable.Rows.Add(new object[2] 
							{
								strDay,
								table.Rows[0][strDay]
							});
						break;
					case 2:
						newTable.Rows.Add(new object[3] 
							{
								strDay,
								table.Rows[0][strDay],
								table.Rows[1][strDay]
							});
						break;
					case 3:
						newTable.Rows.Add(new object[4] 
							{
								strDay,
								table.Rows[0][strDay],
								table.Rows[1][strDay],
								table.Rows[2][strDay]
							});
						break;
					case 4:
						newTable.Rows.Add(new object[5] 
							{
								strDay,
								table.Rows[0][strDay],
								table.Rows[1][strDay],
								table.Rows[2][strDay],
								table.Rows[3][strDay]
							});
						break;
					case 5:
						newTable.Rows.Add(new object[6] 
							{
								strDay,
								table.Rows[0][strDay],
								table.Rows[1][strDay],
								table.Rows[2][strDay],
								table.Rows[3][strDay],
								table.Rows[4][strDay]
							});
						break;
					default:
						newTable.Rows.Add(new object[1] { strDay });
						break;
				}
			}

			strChartField += (strChartField.Length>0) ? ",Day" : "Day";
			parameters.ChartField = strChartField;

			return newTable;
		}

		/// <summary>
		/// Turns the ten period columns of a one-row table into ten Day/Detected rows. With no
		/// source rows every count is 0. The cast to int requires the period columns to hold ints,
		/// as GetVirusesOverLastXDays creates them.
		/// </summary>
		public static DataTable ChangeOneRowTableToActiveReportsFormat(DataTable table, CyviViaDatabase database, PatchReportUnit unit)
		{
			DataTable newTable = new DataTable();

			if (!AVScanned(database, unit))
			{
				newTable.Rows.Clear();
				return newTable;
			}

			newTable.Columns.Add("Day", typeof(string));
			newTable.Columns.Add("Detected", typeof(int));

			for (int iColumn = 1; iColumn <=10; iColumn++)
			{
				string strColumn = table.Columns[iColumn].Caption;
				int count = (table.Rows.Count == 0?0:(int)table.Rows[0][strColumn]);
				newTable.Rows.Add(new object[2] 
				{
					strColumn,
					count
				});
			}

			return newTable;
		}

		/// <summary>
		/// Removes the TotalCount column if it is present and reports whether it was. The table is
		/// changed in place; the ref reference is never replaced.
		/// </summary>
		public static bool DropTotalCountColumn(ref DataTable table)
		{
			bool fRemoved = false;
			for (int iColumn = 0; iColumn < table.Columns.Count; iColumn++)
			{
				if (table.Columns[iColumn].Caption == TotalCountColumn)
				{
					table.Columns.Remove(TotalCountColumn);
					fRemoved = true;
					break;
				}
			}

			return fRemoved;
		}

		/// <summary>
		/// Counts computers for each of ten consecutive day or week periods, starting at
		/// GetVirusTop5StartDate. Each period is the half-open range from startTime to endTime, and
		/// endTime becomes the next start. The result has ObjName, ten int columns captioned with
		/// the start dates, and TotalCount: twelve columns in all, which is the object[12] row
		/// shape. Top5Viruses keeps one row per patch name; every other report sums into one
		/// unnamed row.
		/// </summary>
		public static DataTable GetVirusesOverLastXDays(CyviViaDatabase database, PatchReportUnit unit, PatchLineGraphReport lineGraphReport, bool getFresh)
		{
			string rsName = "GetVirusesOverLastXDays" + unit.ToString() + lineGraphReport.ToString();
			if(!getFresh)
				return PatchCache.Load(database, rsName);

			Hashtable map = new Hashtable();
			DataTable dt = new DataTable();

			int daysToAdd = 1;
			if (PatchReportUnit.Week == unit)
				daysToAdd = 7;

			int maxRows = GetMaxRowCounts(lineGraphReport);
			string strSql = GetBaseSQL(lineGraphReport);
			DateTime startTime = GetVirusTop5StartDate(unit);
			// endTime starts at midnight of the start date, so every period boundary lands on a
			// day boundary.
			DateTime endTime = new DateTime(startTime.Year, startTime.Month, startTime.Day);

			dt.Columns.Add(ObjNameColumn, typeof(string));

			for (int iDay = 0; iDay < 10; iDay++)
			{
				dt.Columns.Add(GetVirusTop5ColumnName(startTime, DateTimeFormatInfo.CurrentInfo.ShortDatePattern), typeof(int));
				endTime = endTime.AddDays(daysToAdd);

				ArrayList param = new ArrayList();
				param.Add(startTime);
				param.Add(endTime);
				if (PatchLineGraphReport.Top5Viruses == lineGraphReport)
				{
					param.Add(startTime);
					param.Add(endTime);
				}

				DataTable results = database.ExecuteDataTableP(strSql, param.ToArray());
				if (results != null)
				{
					string name = string.Empty;
					int count = 0;

					foreach (DataRow row in results.Rows)
					{
						// For reports other than Top5Viruses every row maps to the empty name, so
						// the map has at most one entry.
						name = (PatchLineGraphReport.Top5Viruses != lineGraphReport) ? "" : row["Patch"].ToString().Trim();
						count = Convert.ToInt32(row["VirusCount"]);

						VirusHitCount vhitCount;
						if (map.ContainsKey(name))
						{
							vhitCount = (VirusHitCount)map[name];
						}
						else
						{
							vhitCount = new VirusHitCount(name);
							map[name] = vhitCount;
						}
						vhitCount.CountsList[iDay] = count;
					}
				}

				startTime = endTime;
			}

			dt.Columns.Add(TotalCountColumn, typeof(int));

			// VirusHitCount sorts in descending order of total, so taking the first maxRows keeps
			// the busiest names: five for Top5Viruses, one otherwise.
			ArrayList sortedList = new ArrayList(map.Values);
			sortedList.Sort();

			for (int index = 0; index < maxRows && index < sortedList.Count; index++)
			{
				string strName = ((VirusHitCount)sortedList[index]).Name;
				VirusHitCount vhitCount = (VirusHitCount)map[strName];
				dt.Rows.Add(new object[12]
				{
					strName,
					vhitCount.CountsList[0],
					vhitCount.CountsList[1],
					vhitCount.CountsList[2],
					vhitCount.CountsList[3],
					vhitCount.CountsList[4],
					vhitCount.CountsList[5],
					vhitCount.CountsList[6],
					vhitCount.CountsList[7],
					vhitCount.CountsList[8],
					vhitCount.CountsList[9],
					vhitCount.TotalCount
				});
			}

			PatchCache.Save(rsName, dt);
			return dt;
		}

		/// <summary>
		/// Holds one name's ten period counts. TotalCount is recomputed from CountsList on each
		/// read. CompareTo compares the other object's total against this one's, which reverses the
		/// order so that ArrayList.Sort puts the largest totals first.
		/// </summary>
		private class VirusHitCount :IComparable
		{
			public int TotalCount
			{
				get
				{
					int iTotalCount = 0;
					for (int index = 0; index < 10; index++)
					{
						iTotalCount += CountsList[index];
					}
					return iTotalCount;

				}
			}
			public string Name;
			public int[] CountsList = new int[10];

			public VirusHitCount(string name)
			{
				Name = name;
				for(int index = 0; index < 10; index++)
				{
					CountsList[index] = 0;
				}

			}
			public  int CompareTo(object obj)
			{
				return ((VirusHitCount)obj).TotalCount.CompareTo(TotalCount);
			}
		}

		/// <summary>
		/// Returns how many days dayOfWeek falls after Sunday, from 0 to 6. Saturday takes the
		/// final else branch.
		/// </summary>
		public static int GetDaysFromSunday(DayOfWeek dayOfWeek)
		{
			if (DayOfWeek.Sunday == dayOfWeek)
				return 0;
			else if (DayOfWeek.Monday == dayOfWeek)
				return 1;
			else if (DayOfWeek.Tuesday == dayOfWeek)
				return 2;
			else if (DayOfWeek.Wednesday == dayOfWeek)
				return 3;
			else if (DayOfWeek.Thursday == dayOfWeek)
				return 4;
			else if (DayOfWeek.Friday == dayOfWeek)
				return 5;
			else
				return 6;
		}

		/// <summary>
		/// Start of the ten-period window at midnight. For days it is nine days before today, so
		/// today is the tenth column. For weeks it goes back to the latest Sunday and then 63 more
		/// days, nine weeks, so the current week is the tenth column. Example: on a Wednesday it
		/// goes back 3 days, then 63.
		/// </summary>
		public static DateTime GetVirusTop5StartDate(PatchReportUnit unit)
		{
			DateTime now = DateTime.Now;
			DateTime today = new DateTime(now.Year, DateTime.Now.Month, DateTime.Now.Day);

			if (PatchReportUnit.Day == unit)
				return today.AddDays(-9);

			return today.AddDays(-1 * GetDaysFromSunday(DateTime.Now.DayOfWeek)).AddDays(-63);
		}

		/// <summary>
		/// Formats the start date with the pattern and drops the year when the pattern begins with
		/// "yyyy/" or ends with "/yyyy". It removes the first five or the last five characters
		/// respectively. With "M/d/yyyy" the "/" and the four-digit year at the end are removed;
		/// other patterns are left whole.
		/// </summary>
		public static string GetVirusTop5ColumnName(DateTime startDate, string timeFormat)
		{
			string headerName = startDate.ToString(timeFormat);

			int iIndex = timeFormat.IndexOf("yyyy");
			if (0 == iIndex)
			{
				if (timeFormat.IndexOf("/") == 4)
					headerName = headerName.Substring(5);
			}
			else if (iIndex > 0)
			{
				char[] chDivider = "/".ToCharArray();
				if (timeFormat.IndexOfAny(chDivider, iIndex - 1) == (iIndex - 1))
					headerName = headerName.Substring(0, headerName.Length - 5);
			}
			return headerName;
		}

		/// <summary>
		/// Picks the count query for a line-graph report. Each query has the two date placeholders
		/// for the start (inclusive) and end (exclusive) of one period. An unlisted report gets an
		/// empty string.
		/// </summary>
		public static string GetBaseSQL(PatchLineGraphReport lineGraphReport)
		{
			string strBaseSql = string.Empty;

			if (PatchLineGraphReport.Top5Viruses == lineGraphReport)
			{
				strBaseSql =
					@"SELECT DISTINCT (ph.Patch),
	                            (SELECT COUNT (DISTINCT (ph.Computer_Idn))) as VirusCount
                            FROM 
	                            PatchHistory ph, Computer c
                            WHERE
	                            ph.Computer_Idn = c.Computer_Idn
	                            AND ph.Type = 80
	                            AND ph.ActionDate >= ? AND ph.ActionDate < ?
                            GROUP BY ph.Patch";
			}
			else if (PatchLineGraphReport.ComputerInfected == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph, Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 80
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}
				// Start of Active reports queries ...
			else if (PatchLineGraphReport.AVRealtimeAndEmail == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph,
                                Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 80
								AND ph.ActionCode in (18, 20, 22)
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}
			else if (PatchLineGraphReport.AVManual == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph,
                                Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 80
								AND ph.ActionCode in (11, 13, 15, 16)
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}
			else if (PatchLineGraphReport.Spyware == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph,
                                Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 1
								AND ph.ActionCode in (6,7,8,9)
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}
			else if (PatchLineGraphReport.AVRepairFailure == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph,
                                Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 80
								AND ph.ActionCode in (10, 12, 14, 17, 19, 21)
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}
				// End of Active reports queries ...
			else if (PatchLineGraphReport.BlockedApp == lineGraphReport)
			{
				strBaseSql =
					@"SELECT COUNT (DISTINCT (ph.Computer_Idn)) as VirusCount
							FROM 
								PatchHistory ph,
                                Computer c
						    WHERE
								ph.Computer_Idn = c.Computer_Idn
                                AND ph.Type = 5
								AND ph.ActionDate >= ? AND ph.ActionDate < ?";
			}

			return strBaseSql;
		}
		public static int GetMaxRowCounts(PatchLineGraphReport lineGraphReport)
		{
			int maxRowCounts = 1;

			if (PatchLineGraphReport.Top5Viruses == lineGraphReport)
			{
				maxRowCounts = 5;
			}

			return maxRowCounts;
		}

		/// <summary>
		/// True when at least one type-80 PatchHistory row exists between the window start for this
		/// unit and now. The readers and reports use it to blank their output when no antivirus
		/// activity was recorded.
		/// </summary>
		public static bool AVScanned(CyviViaDatabase database, PatchReportUnit unit)
		{
			bool fScanned = false;
			DateTime startTime = GetVirusTop5StartDate(unit);
			DateTime endTime = DateTime.Now;

			string strSql = "SELECT COUNT (DISTINCT (PatchHistory_Idn)) as PatchHistoryCount FROM PatchHistory ph, Computer c WHERE ph.Computer_Idn = c.Computer_Idn AND ph.Type = 80 AND ph.ActionDate >= ? AND ph.ActionDate <= ?";

			ArrayList paramList = new ArrayList();
			paramList.Add(startTime);
			paramList.Add(endTime);

			DataTable results = database.ExecuteDataTableP(strSql, paramList.ToArray());
			if (results != null && results.Rows.Count > 0)
				fScanned = (Convert.ToInt32(results.Rows[0]["PatchHistoryCount"]) > 0) ? true : false;
			return fScanned;

		}

		/// <summary>
		/// Copies a twelve-column virus table with the ten period columns as decimals. Then, within
		/// each period column, it changes repeated values so that no two rows match. Rows are
		/// walked from the bottom up; a repeat is raised by steps of 0.1 (the decimal with scale
		/// 1), up to 0.4, to the first value not yet used. Example: 5, 5, 5 becomes 5.2, 5.1, 5.
		/// </summary>
		public static DataTable AdjustDuplicates(DataTable oldTable)
		{
			DataTable newTable = new DataTable();
			newTable.Columns.Add(oldTable.Columns[0].Caption);
			for (int iColumn = 1; iColumn < oldTable.Columns.Count; iColumn++)
				newTable.Columns.Add(oldTable.Columns[iColumn].Caption, typeof(decimal));

			foreach (DataRow row in oldTable.Rows)
			{
				newTable.Rows.Add(new object[12]
				{
					row[0],
					row[1],
					row[2],
					row[3],
					row[4],
					row[5],
					row[6],
					row[7],
					row[8],
					row[9],
					row[10],
					row[11]
				});
			}

			ArrayList columns = new ArrayList();

			for (int iColumn = 1; iColumn <= 10; iColumn++)
			{
				columns.Clear();
				for (int iRow = oldTable.Rows.Count - 1; iRow >= 0 ; iRow--)
				{
					decimal item = (decimal)newTable.Rows[iRow][iColumn];
					if (!columns.Contains(item))
						columns.Add(item);
					else
					{
						for (int index= 1; index <5; index++)
						{
							decimal iItem = item + (new decimal(1,0,0,false,1)) * index;
							if (!columns.Contains(iItem))
							{
								columns.Add(iItem);
								newTable.Rows[iRow][iColumn] = iItem;
								break;
							}
						}
					}
				}
			}

			return newTable;
		}

		public static DataTable ReportMaliciousSoftwareFound10Days(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportSecurityActivity(PatchReportUnit.Day, database, parameters, reportXml, false);
		}
		public static DataTable ReportMaliciousSoftwareFound10Weeks(CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml)
		{
			return ReportSecurityActivity(PatchReportUnit.Week, database, parameters, reportXml, false);
		}

		/// <summary>
		/// Builds one row per activity category from single-row period tables. The first source
		/// supplies the column names through InitializeTable. BlockedApp is added only when its
		/// total over the ten periods is above zero. TotalCount is removed before the rows are
		/// transposed by ChangeTop5ToActiveReportsFormat, whose row-count switch gives each
		/// category its own column.
		/// </summary>
		private static DataTable ReportSecurityActivity(PatchReportUnit unit, CyviViaDatabase database, ReportParameters parameters, XmlDocument reportXml, bool getFresh)
		{
			DataTable newTable = new DataTable();

			if (!AVScanned(database, unit))
			{
				newTable.Rows.Clear();
				return newTable;
			}

			DataTable oldTable = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.AVRealtimeAndEmail, getFresh);
			InitializeTable(oldTable, ref newTable);
			InsertRow(oldTable, ref newTable, AVRealtimeColumn);

			oldTable = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.AVManual, getFresh);
			InsertRow(oldTable, ref newTable, AVManualColumn);

			oldTable = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.Spyware, getFresh);
			InsertRow(oldTable, ref newTable, SpywareColumn);

			oldTable = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.AVRepairFailure, getFresh);
			InsertRow(oldTable, ref newTable, AVRepairFailureColumn);

			oldTable = GetVirusesOverLastXDays(database, unit, PatchLineGraphReport.BlockedApp, getFresh);
			if (oldTable != null && oldTable.Rows.Count > 0)
			{
				int totalCount = (int)oldTable.Rows[0][TotalCountColumn];
				if (totalCount > 0)
					InsertRow(oldTable, ref newTable, BlockedAppColumn);
			}

			if (newTable.Rows.Count > 0)
				newTable.Columns.Remove(TotalCountColumn);

			return ChangeTop5ToActiveReportsFormat(newTable, parameters, database, unit);
		}

		/// <summary>
		/// Appends source rows to destTable under the label objName, copying the ten period counts
		/// by caption and then TotalCount. The sources used here have at most one row, because
		/// GetMaxRowCounts gives 1 for these reports, so each call adds one row.
		/// </summary>
		public static void InsertRow(DataTable srcTable, ref DataTable destTable, string objName)
		{
			int[] counts = new int[10];
			for(int indexRow = 0; indexRow < srcTable.Rows.Count; indexRow++)
			{
				int offset = destTable.Rows.Count;
				for(int index = offset; index < offset + srcTable.Rows.Count; index++)
				{
					for(int indexColumn = 0; indexColumn < 10; indexColumn++)
					{
						string columnName = srcTable.Columns[indexColumn + 1].Caption;
						counts[indexColumn] = Convert.ToInt32(srcTable.Rows[indexRow][columnName]);
					}
					int totalCount = Convert.ToInt32(srcTable.Rows[indexRow][TotalCountColumn]);
					destTable.Rows.Add(new object[12]
						{ objName,
							counts[0],
							counts[1],
							counts[2],
							counts[3],
							counts[4],
							counts[5],
							counts[6],
							counts[7],
							counts[8],
							counts[9],
							totalCount
						});
				}
			}
		}

		/// <summary>
		/// Empties destTable and rebuilds its columns using the source captions. The columns get
		/// the DataColumn default type, string, so values added later are stored in that type.
		/// </summary>
		public static void InitializeTable(DataTable srcTable, ref DataTable destTable)
		{
			destTable.Clear();
			destTable.Columns.Clear();
			for(int indexColumn = 0; indexColumn < srcTable.Columns.Count; indexColumn++)
			{
				string strColumnName = srcTable.Columns[indexColumn].Caption;
				destTable.Columns.Add(strColumnName);
			}
		}
	}
}
