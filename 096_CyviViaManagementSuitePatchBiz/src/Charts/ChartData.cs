/*
 * Runs SQL against the shared DB.db connection and turns the results into DataTables for charts,
 * most of them an ItemName label with an ItemValue count, some with an extra Status, Severity,
 * RowType or index column for drill-down. Day thresholds are read from PatchSettings and turned
 * into cutoff dates; the cutoffs fill the "?" parameters, which are bound by position. Every query
 * adds a scope clause from GetComputerScopeClause (the user's scopes) or GetSingleScopeClause (one
 * filter scope). Most queries also take SQL text from Filter.GetSQL. Queries are written with SQL
 * Server (nolock) hints, which are removed from the text on Oracle before it runs.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.Filters;

namespace CyviVia.ManagementSuite.PatchBiz.Charts
{
	/// <summary>
	/// Static helpers only; everything goes through DB.db and PatchSettings, so results depend on
	/// the current connection and console user.
	/// </summary>
	public class ChartData
	{
		/// <summary>
		/// Days used for the recent-activity window when the stored setting is zero.
		/// </summary>
		private const int DEFAULT_THRESHOLD = 7;
		/// <summary>
		/// Days a pattern file may age before it counts as out of date when the stored setting is
		/// zero.
		/// </summary>
		private const int DEFAULT_PATTERNFILES_THRESHOLD = 3;

		/// <summary>
		/// Scan-recency window in days, stored per console user and falling back to a global value
		/// and then to 7.
		/// </summary>
		public static int RecentVulscanThreshold
		{
			get
			{
				// The per-user key appends the user ID, e.g. user 12 reads
				// "RecentScanThreshold.12"; -1 is passed as the fallback so a missing key fails
				// the positive test.
				int threshold = PatchSettings.GetIntValue(string.Format("RecentScanThreshold.{0}", DBConsoleUser.CurrentUser.ID), -1);
				if(threshold <= 0)
				{
					// Per-user value missing or not positive: read the global key, and use 7 if
					// that is not positive either.
					threshold = PatchSettings.GetIntValue("RecentScanThreshold");

					if(threshold <= 0)
					{
						// nothing found - use default.
						threshold = 7;
					}
				}

				return threshold;
			}
			set
			{
				int threshold = value;
				
				// Zero or negative input is stored as 7, so the getter's fallback chain never sees
				// a bad per-user value written here.
				if(threshold <= 0)
				{
					// bad value - set to default
					threshold = 7;
				}
				// Only the per-user key is written; the global value is never changed by this
				// setter.
				PatchSettings.SetIntValue(string.Format("RecentScanThreshold.{0}", DBConsoleUser.CurrentUser.ID), threshold);
			}
		}

		/// <summary>
		/// Window for recent antivirus activity; only zero is replaced by the default, so a
		/// negative stored value is returned as is.
		/// </summary>
		public static int RecentThreshold
		{
			get
			{
				int threshold = PatchSettings.GetIntValue("RecentActivityThreshold");

				// if the threshold is zero, someone may have set it that way
				// on purpose. if it is missing, the RowHelper will return 0.
				// however, we cannot distinguish between an explicit and implicit
				// zero.
				//
				// we just set it to default if it is zero.
				if (threshold == 0)
					threshold = ChartData.DEFAULT_THRESHOLD;

				return threshold;
			}
			set
			{
				int threshold = value;

				// Same zero-to-default rule as the getter, so storing 0 really stores 7.
				if (threshold == 0)
					threshold = ChartData.DEFAULT_THRESHOLD;

				PatchSettings.SetIntValue("RecentActivityThreshold", threshold);
			}
		}

		/// <summary>
		/// Cutoff for "recent" antivirus history: now minus RecentThreshold days, e.g. with 7 the
		/// cutoff is the same clock time seven days ago.
		/// </summary>
		public static DateTime RecentActivityCutoffDate
		{
			get
			{
				using (DB.GetFresh())
				{
					DateTime now = System.DateTime.Now;
					// Multiplying by -1 turns the positive day count into a step back in time.
					DateTime threshold = now.AddDays(-1 * RecentThreshold);

					return threshold;
				}				
			}
		}

		/// <summary>
		/// Pattern-file age limit in days, global rather than per user; only zero is replaced by
		/// the default of 3.
		/// </summary>
		public static int OutOfDateThreshold
		{
			get
			{
				int threshold = PatchSettings.GetIntValue("PatternFileOutOfDateThreshold");

				// if the threshold is zero, someone may have set it that way
				// on purpose. if it is missing, the RowHelper will return 0.
				// however, we cannot distinguish between an explicit and implicit
				// zero.
				//
				// we just set it to default if it is zero.
				if (threshold == 0)
					threshold = ChartData.DEFAULT_PATTERNFILES_THRESHOLD;

				return threshold;
			}
			set
			{
				int threshold = value;

				if (threshold == 0)
					threshold = ChartData.DEFAULT_PATTERNFILES_THRESHOLD;

				PatchSettings.SetIntValue("PatternFileOutOfDateThreshold", threshold);
			}
		}

		/// <summary>
		/// Oldest pattern-file publish date still counted as up to date: now minus
		/// OutOfDateThreshold days, e.g. 3 days back with the default.
		/// </summary>
		public static DateTime MinimumPatternFileDate
		{
			get
			{
				using (DB.GetFresh())
				{
					DateTime now = System.DateTime.Now;
					DateTime patternThreshold = now.AddDays(-1 * OutOfDateThreshold);

					return patternThreshold;
				}
			}
		}

		#region Antivirus queries

		/// <summary>
		/// Ranks computers by how many distinct infected-file rows they have; the count comes from
		/// a correlated subquery, and the user scope clause is placed inside that subquery on alias
		/// c.
		/// </summary>
		public static DataTable GetTopInfectedComputers(Filter filter)
		{
			string sql = string.Format(@"Select distinct c.Computer_Idn, c.DisplayName as ItemName, c.Computer_Idn,
				(select count(distinct(f.InfectedFiles_Idn)) from InfectedFiles f where f.Computer_Idn = c.Computer_Idn {0}) as ItemValue 
				from Computer c, InfectedFiles f WHERE c.Computer_Idn = f.Computer_Idn order by ItemValue desc",
				GetComputerScopeClause("c"));
			
			// Returns rows sorted by ItemValue descending; callers show the leading rows as the
			// top list.
			DataTable topinfected = DB.db.ExecuteDataTable(sql);

			return topinfected;
		}

		/// <summary>
		/// Counts distinct quarantined files per computer by joining and grouping, with the user
		/// scope limiting the joined computers.
		/// </summary>
		public static DataTable GetTopQuarantiningComputers(Filter filter)
		{
			string sql = string.Format(@"Select distinct c.DisplayName as ItemName, c.Computer_Idn,
				count(distinct(f.QuarantinedFiles_Idn)) as ItemValue 
				from Computer c, QuarantinedFiles f 
				WHERE c.Computer_Idn = f.Computer_Idn 
				{0}
				group by c.DisplayName, c.Computer_Idn
				order by ItemValue desc",
				GetComputerScopeClause("c"));
			DataTable topQuarins = DB.db.ExecuteDataTable(sql);

			return topQuarins;
		}

		/// <summary>
		/// For each virus name, counts how many distinct computers within the user's scopes have an
		/// infected file with that name; the scope clause uses the inner alias f2.
		/// </summary>
		public static DataTable GetTopViruses(Filter filter)
		{
			string sql = string.Format(@"Select f.Virus as ItemName, min(f.InfectedFiles_Idn) as InfectedFiles_Idn,
				(select count(distinct(f2.Computer_Idn)) from InfectedFiles f2 where f2.Virus = f.Virus {0}) as ItemValue 
				from InfectedFiles f group by f.Virus order by ItemValue desc", GetComputerScopeClause("f2"));
			DataTable topviruses = DB.db.ExecuteDataTable(sql);

			return topviruses;
		}

		/// <summary>
		/// Same per-virus computer count as GetTopViruses, read from QuarantinedFiles instead of
		/// InfectedFiles.
		/// </summary>
		public static DataTable GetTopQuarantinedViruses(Filter filter)
		{
			string sql = string.Format(@"Select distinct f.Virus as ItemName, 
				(select count(distinct(f2.Computer_Idn)) from QuarantinedFiles f2 where f2.Virus = f.Virus {0}) as ItemValue 
				from QuarantinedFiles f order by ItemValue desc", GetComputerScopeClause("f2"));
			DataTable topviruses = DB.db.ExecuteDataTable(sql);

			return topviruses;
		}

		/// <summary>
		/// Counts distinct computers per patch value among history rows of type 80 dated after
		/// RecentActivityCutoffDate.
		/// </summary>
		public static DataTable GetMostActiveVirusesRecent(Filter filter)
		{
			string sql = string.Format(@"Select distinct ph.patch as ItemName, 
				count(distinct(ph.Computer_Idn)) as ItemValue
				from Computer c, Patchhistory ph WHERE c.Computer_Idn = ph.Computer_Idn and ph.Type = 80 
                AND ph.ActionDate > ?
				{0}
				group by ph.patch
				order by ItemValue desc",
				GetComputerScopeClause("ph"));

			// The single "?" receives the cutoff date; the scope clause is filtered on the history
			// alias ph.
			DataTable topviruses = DB.db.ExecuteDataTableP(sql, RecentActivityCutoffDate);

			return topviruses;
		}

		/// <summary>
		/// Counts every type 80 history row per computer since the cutoff, not distinct patches, so
		/// repeated events add up.
		/// </summary>
		public static DataTable GetMostAVActiveComputersRecent(Filter filter)
		{
			string sql = string.Format(@"Select distinct c.DisplayName as ItemName, c.Computer_Idn,
			(count (ph.PatchHistory_Idn)) as ItemValue 
			from Computer c, patchhistory ph WHERE c.Computer_Idn = ph.Computer_Idn and ph.Type = 80 
			AND ph.ActionDate > ? 
			{0}
			group by c.DisplayName, c.Computer_Idn
			order by ItemValue desc",
				GetComputerScopeClause("c"));
			
			DataTable actives = DB.db.ExecuteDataTableP(sql, RecentActivityCutoffDate);

			return actives;
		}

		/// <summary>
		/// tableName is used both as the table and as the prefix of its key column, so a table T
		/// must have a T_Idn column; the count is the number of T rows per computer.
		/// </summary>
		public static DataTable GetComputersWithMostPreventions(string tableName, Filter filter)
		{
			string sql = string.Format(@"Select distinct c.DisplayName as ItemName, c.Computer_Idn,
			(count (hi.{1}_Idn)) as ItemValue 
			from Computer c, {1} hi WHERE c.Computer_Idn = hi.Computer_Idn
			{0}
			group by c.DisplayName, c.Computer_Idn
			order by ItemValue desc",
				GetComputerScopeClause("c"), tableName);
			DataTable comps = DB.db.ExecuteDataTable(sql);

			return comps;
		}

		/// <summary>
		/// Groups by Hash and takes min(Application) as one name for each hash, counting distinct
		/// computers that recorded it.
		/// </summary>
		public static DataTable GetMostPreventedApplications(string tableName, Filter filter)
		{
			string sql = string.Format(@"Select distinct hi.Hash, min(hi.Application) as ItemName, 
				count(distinct(hi.Computer_Idn)) as ItemValue
				from {1} hi 
				where hi.Computer_Idn > 0
				{0}
				group by hi.Hash
				order by ItemValue desc",
				GetComputerScopeClause("hi"), tableName);
			// The query text has no "?" placeholder, so the cutoff passed here is not part of the
			// filtering.
			DataTable comps = DB.db.ExecuteDataTableP(sql, RecentActivityCutoffDate);

			// Path.GetFileName keeps only the file name, e.g. a stored path ending in
			// "\bin\app.exe" is shown as "app.exe".
			foreach (DataRow row in comps.Rows)
				row["ItemName"] = Path.GetFileName(RowHelper.GetString(row, "ItemName"));

			return comps;
		}

		/// <summary>
		/// Counts distinct computers per action code among rows of type 81, then adds a readable
		/// ItemName column in code.
		/// </summary>
		public static DataTable GetMostCommonBlockedActions(string tableName, Filter filter)
		{
			string sql = string.Format(@"Select distinct hi.ActionCode, 
				count(distinct(hi.Computer_Idn)) as ItemValue
				from {1} hi 
				where hi.Type = 81
				{0}
				group by hi.ActionCode
				order by ItemValue desc",
				GetComputerScopeClause("hi"), tableName);
			DataTable comps = DB.db.ExecuteDataTableP(sql, RecentActivityCutoffDate);
			// ItemName is added after the query because the label comes from the
			// SecurityActionCode enum, not from the database.
			comps.Columns.Add("ItemName");

			foreach (DataRow row in comps.Rows)
			{
				// A missing ActionCode reads as 0 and is converted like any other code.
				int action = RowHelper.GetInt(row,"ActionCode",0);
				// Any exception from the conversion is swallowed, leaving that row's ItemName
				// empty rather than failing the whole chart.
				try
				{
					row["ItemName"] = SecurityAction.GetActionCodeAsString((SecurityActionCode) action);
				}
				catch
				{/* who cares*/}
			}

			return comps;
		}

		// We don't want these results limited by the filter.
		public static string GetComputerScopeClause(string tableAlias)
		{
			// UserScopeIDs is placed inside IN (...) as it stands; e.g. alias "c" and scopes "3,5"
			// give " AND c.Computer_Idn in (select Computer_Idn from ScopeComputer where Scope_Idn
			// in (3,5))".
			string scopes = DB.db.IDal.UserScopeIDs;
			// No scope list means no restriction at all, so an empty string is returned.
			if (string.IsNullOrEmpty(scopes))
				return "";

			return string.Format(" AND {0}.Computer_Idn in (select Computer_Idn from ScopeComputer where Scope_Idn in ({1}))", tableAlias, scopes);
		}

		/// <summary>
		/// Limits to a single scope: the filter's IncludedScope, or Filter.FirstScopeIdn when there
		/// is no filter.
		/// </summary>
		public static string GetSingleScopeClause(Filter filter, string tableAlias)
		{
            int scope = 0;
			if (filter==null)
			{
                scope = Filter.FirstScopeIdn;
            }
			else
				scope = filter.IncludedScope;

			// Zero or negative scope means no scope restriction.
			if (scope <= 0)
				return "";

			return string.Format(" AND {0}.Computer_Idn in (select Computer_Idn from ScopeComputer where Scope_Idn = {1})", tableAlias, scope);
		}

		/// <summary>
		/// Counts result rows, for queries that return distinct rows instead of a count; a null
		/// table counts as 0.
		/// </summary>
		private static int GetDataTableCount(string sql, object[] parameters)
		{
			DataTable dt = DB.db.ExecuteDataTableP(sql, parameters);
			int count = dt == null ? 0 : dt.Rows.Count;
			return count;
		}

		/// <summary>
		/// Counts distinct computer/product/date rows for the named antivirus product whose PubDate
		/// is at or after MinimumPatternFileDate.
		/// </summary>
		public static int GetPatternFilesUpToDateCount(CyviVia.ManagementSuite.PatchBiz.Filters.Filter filter)
		{
			string sql = string.Format(@"select distinct c.DisplayName, a.ProductName, a.PubDate
                                        from computer c (nolock)
                                        LEFT OUTER JOIN antivirus a (nolock) on c.computer_idn = a.computer_idn
                                        where a.ProductName = ? and a.PubDate >= ? {0}", GetComputerScopeClause("c"));

			// Oracle does not accept the SQL Server (nolock) table hint, so it is stripped from
			// the text.
			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			// Parameters bind in order: product name to the first "?", the minimum date to the
			// second.
			return GetDataTableCount(sql, new object[] { "CyviVia Antivirus", MinimumPatternFileDate });
		}

		/// <summary>
		/// Mirror of the up-to-date query with PubDate before the cutoff, counted by the database
		/// with count(distinct DisplayName) instead of by rows.
		/// </summary>
		public static int GetPatternFilesOutOfDateCount(CyviVia.ManagementSuite.PatchBiz.Filters.Filter filter)
		{
			string sql = string.Format(@"select count(distinct (c.DisplayName))
                                        from computer c (nolock)
                                        LEFT OUTER JOIN antivirus a (nolock) on c.computer_idn = a.computer_idn
                                        where a.ProductName = ? and a.PubDate < ? {0}", GetComputerScopeClause("c"));

			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			return DB.db.ExecuteScalarP(sql, new object[] { "CyviVia Antivirus", MinimumPatternFileDate });
		}

		/// <summary>
		/// Unknown covers computers whose product differs from the named one and, through the LEFT
		/// OUTER JOIN, computers with no antivirus row at all (ProductName is null).
		/// </summary>
		public static int GetPatternFilesUnknownCount(CyviVia.ManagementSuite.PatchBiz.Filters.Filter filter)
		{
			string sql = string.Format(@"select distinct c.DisplayName, a.ProductName, a.PubDate
                                        from computer c (nolock)
                                        LEFT OUTER JOIN antivirus a (nolock) on c.computer_idn = a.computer_idn
                                        where (a.ProductName <> ? or a.ProductName is null) {0}", GetComputerScopeClause("c"));

			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			return GetDataTableCount(sql, new object[] { "CyviVia Antivirus"});
		}

		/// <summary>
		/// Builds the three-slice pattern-file chart; the index column (0 up to date, 1 out of
		/// date, 2 unknown) identifies the slice a user clicks.
		/// </summary>
		public static DataTable GetPatternFilesRootTable(Filter filter)
		{
			// counts of machines by pattern file state
			int upToDateCount	= GetPatternFilesUpToDateCount(filter);
			// Each count runs its own query, so the three values come from separate reads taken
			// one after another.
			int outOfDateCount	= GetPatternFilesOutOfDateCount(filter);
			int unknownCount	= GetPatternFilesUnknownCount(filter);

			// create data table 
			DataTable dt = new DataTable();
			// ItemName	= display text
			// ItemValue= machine count
			// index	= pattern file index
			dt.Columns.Add("ItemName");
			dt.Columns.Add("ItemValue");
			dt.Columns.Add("index");

			// add the Up To Date row
			dt.Rows.Add(new object[]{
										PatchResources.GetString("TreeNode.PatternFileDates.UpToDate"),
										upToDateCount,
										0});

			// add the Out Of Date row
			dt.Rows.Add(new object[]{
										PatchResources.GetString("TreeNode.PatternFileDates.OutOfDate"),
										outOfDateCount,
										1});

			// add the Unknown row
			dt.Rows.Add(new object[]{
										PatchResources.GetString("TreeNode.PatternFileDates.Unknown"),
										unknownCount,
										2});

			return dt;
		}
		#endregion
		
		#region Vulscan Queries

		//chart of scanned, detected, etc.
		public static DataTable GetTrendInfoTable(int vulnerability_Idn)
		{
			// translate column headers 
			string scanned			= PatchResources.GetString("ColumnHeader.Scanned");
			// The localized header strings become column aliases, so the chart legend shows
			// translated names.
			string repaired			= PatchResources.GetString("ColumnHeader.Repaired");
			string notScannedCount	= PatchResources.GetString("ColumnHeader.NotScannedCount");
			string detected			= PatchResources.GetString("ColumnHeader.Detected");
			string repairFailures	= PatchResources.GetString("ColumnHeader.RepairFailures");
			// build the sql statement and execute the query
			string sql				= string.Format(@"select scanned as ""{0}"", detected as ""{1}"", " +
				@"notscannedcount as ""{2}"", repaired as ""{3}"", repairfailures as ""{4}"", " +
				@"logdate as XAxis from patchtrend where vulnerability_idn = ? order by logdate", 
				scanned, detected, notScannedCount, repaired, repairFailures);
			// vulnerability_Idn binds to the single "?".
			DataTable dt			= DB.db.ExecuteDataTableP(sql, vulnerability_Idn);

			return dt;
		}

		//the 'status counts' chart for one vulnerability
		public static DataTable GetVulnerabilityScanStatusTable(int vulnerability_Idn, Filter filter)
		{
            // With no filter the first scope is used, matching GetSingleScopeClause.
            int scopeIDN = Filter.FirstScopeIdn;
            if (filter != null)
				scopeIDN = filter.IncludedScope;

			string columns = "v.scanned, v.detected, v.repaired, v.repairFailures, v.notscannedCount";

			// With a scope, the same columns are read from alias vcs, which the join text from
			// Vulnerability.AddJoinToScopeCounts has to provide.
			if (scopeIDN > 0)
				columns = columns.Replace("v.", "vcs.");

			string sql = string.Format(@"select " + columns + " from vulnerability v (nolock) " +
				"{0} where v.vulnerability_idn = ?", Vulnerability.AddJoinToScopeCounts(scopeIDN));
			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			DataTable rawCounts = DB.db.ExecuteDataTableP(sql, vulnerability_Idn);
			// No matching vulnerability yields null instead of an empty table, so callers must
			// check for null.
			if (rawCounts.Rows.Count < 1)
				return null;

			// Only the first row is read; GetInt with 0 treats a missing or null counter as zero.
			RowHelper countsrow = new RowHelper(rawCounts.Rows[0]);

			DataTable dt = new DataTable();
			dt.Columns.Add("ItemName");
			dt.Columns.Add("ItemValue");
			dt.Columns.Add("Status");

			DataRow row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ColumnHeader.Scanned");
			row["ItemValue"] = countsrow.GetInt("scanned", 0);
			// Status carries the CVDataStatus value of each row so a chart click can open the
			// matching list.
			row["Status"] = (int) CVResults.CVDataStatus.Scanned;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ColumnHeader.Detected");
			row["ItemValue"] = countsrow.GetInt("detected", 0);
			row["Status"] = (int) CVResults.CVDataStatus.Found;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ColumnHeader.Repaired");
			row["ItemValue"] = countsrow.GetInt("repaired", 0);
			row["Status"] = (int) CVResults.CVDataStatus.Applied;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ColumnHeader.RepairFailures");
			row["ItemValue"] = countsrow.GetInt("repairFailures", 0);
			row["Status"] = (int) CVResults.CVDataStatus.Failed_Applying;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ColumnHeader.NotScannedCount");
			row["ItemValue"] = countsrow.GetInt("notscannedCount", 0);
			row["Status"] = (int) CVResults.CVDataStatus.NotScanned;
			dt.Rows.Add(row);

			return dt;
		}

		/// <summary>
		/// Builds the subquery text that lists the vulnerability IDs of a group; positive IDs are
		/// custom groups and the two special enum values select all alert or all compliance
		/// vulnerabilities.
		/// </summary>
		private static string GetVulIdnsInGroupSelectStatement(int groupIdn)
		{
			// BuildGroupInClause is called for every groupIdn, but its result is used only in the
			// positive-ID branch.
			string groupCommaList = CustomVulnerabilityGroup.BuildGroupInClause(groupIdn);

			string select = "";
			// Any groupIdn that is neither positive nor one of the two special values returns an
			// empty string.
			if (groupIdn > 0)
				select = string.Format("Select Member_Idn from CustomGroupVuln where CustomGroup_Idn in ({0})", groupCommaList);
			else if (groupIdn == (int) CustomVulnerabilityGroup.groupEnum.GROUP_ALL_VULNS_ALERT)
				select = "select Vulnerability_Idn from Vulnerability WHERE Alert = 1";
			else if (groupIdn == (int) CustomVulnerabilityGroup.groupEnum.GROUP_ALL_VULNS_COMPLIANCE)
				select = "select Vulnerability_Idn from Vulnerability WHERE Compliance = 1";

			return select;
		}

		//custom group trend info - aggregate all vulnerabilities together
		public static DataTable GetCustomGroupTrendInfoTable(int groupIdn, ChartData.GroupCalcType calcType, string currentFilterSQL, int recentThreshold)
		{
			// translate column headers 
			string scanned			= PatchResources.GetString("ColumnHeader.Scanned");
			string repaired			= PatchResources.GetString("ColumnHeader.Repaired");
			string notScannedCount	= PatchResources.GetString("ColumnHeader.NotScannedCount");
			string detected			= PatchResources.GetString("ColumnHeader.Detected");
			string repairFailures	= PatchResources.GetString("ColumnHeader.RepairFailures");

			// The group subquery is placed at {5}, inside the vulnerability filter, while {6} and
			// {7} add whatever tables and conditions the caller's filter SQL needs.
			string selectStatement	= GetVulIdnsInGroupSelectStatement(groupIdn);

			// build the sql statement and execute the query
			string sql				= string.Format(@"select SUM(pt.scanned) as ""{0}"", SUM(pt.detected) as ""{1}"", " +
				@"SUM(pt.notscannedcount) as ""{2}"", SUM(pt.repaired) as ""{3}"", SUM(pt.repairfailures) as ""{4}"", " +
				@"pt.logdate as XAxis from patchtrend pt (nolock) " + 
				@"WHERE pt.Vulnerability_idn in (Select distinct v.vulnerability_idn from vulnerability v (nolock) {6} where v.Vulnerability_idn in ({5}) {7}) " +
				"AND logDate > ? group by logdate order by logdate", 
				scanned, detected, notScannedCount, repaired, repairFailures, selectStatement, 
				Vulnerability.GetAdditionalTables(currentFilterSQL), currentFilterSQL);

			// Maximums swaps every SUM( for MAX(, e.g. two vulnerabilities scanned by 10 and 4
			// computers on one day give 14 for totals and 10 for maximums.
			if (calcType == ChartData.GroupCalcType.Maximums)
				sql = sql.Replace("SUM(", "MAX(");

			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			// The cutoff is computed here from the recentThreshold argument, not from the stored
			// settings.
			DataTable dt			= DB.db.ExecuteDataTableP(sql, System.DateTime.Now.AddDays(-1 * recentThreshold));

			return dt;
		}

		// the 'status counts' for a custom group chart
		public static DataTable GetCustomGroupStatusTable(int groupIdn, ChartData.GroupCalcType groupCalcType, Filter filter)
		{
			string filtersql = "";
			// Without a filter no filter SQL is added and the first scope is used.
			int scopeIDN = Filter.FirstScopeIdn;
			if (filter != null)
			{
				filtersql = filter.GetSQL();
                scopeIDN = filter.IncludedScope;
			}

			string selectStatement = GetVulIdnsInGroupSelectStatement(groupIdn);
			string columns = "v.scanned, v.detected, v.repaired, v.repairFailures, v.notscannedCount";

			if (scopeIDN > 0)
				columns = columns.Replace("v.", "vcs.");
			
			// Order in the text matters: the scope join and the filter's extra tables must come
			// before WHERE, and the group subquery and filter conditions after it.
			string sql = string.Format(@"select " + columns + " from vulnerability v (nolock) {0} {1} " + 
				"where v.vulnerability_idn in ({2}) {3}", Vulnerability.AddJoinToScopeCounts(scopeIDN),
				Vulnerability.GetAdditionalTables(filtersql), selectStatement, filtersql);
			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			DataTable rawCounts = DB.db.ExecuteDataTable(sql);
			// A group with no matching vulnerabilities yields null rather than a table of zeros.
			if (rawCounts.Rows.Count < 1)
				return null;

			int scanned = 0;
			int detected = 0;
			int repaired = 0;
			int repairFailures = 0;
			int notScannedCount = 0;

			// cycle through the rows
			foreach(DataRow row in rawCounts.Rows)
			{
				RowHelper countsrow = new RowHelper(row);
		
				// Totals adds each vulnerability's counts; Maximums keeps the largest seen, e.g.
				// repaired counts 2, 9, 5 give 16 or 9.
				if (groupCalcType == ChartData.GroupCalcType.Totals)
				{
					// sum the results
					scanned += countsrow.GetInt("scanned", 0);
					detected += countsrow.GetInt("detected", 0);
					repaired += countsrow.GetInt("repaired", 0);
					repairFailures += countsrow.GetInt("repairFailures", 0);
					notScannedCount += countsrow.GetInt("notscannedCount", 0);
				}
				else
				{
					// take the maximum of a bunch of results
					scanned = Math.Max(scanned, countsrow.GetInt("scanned", 0));
					detected = Math.Max(detected, countsrow.GetInt("detected", 0));
					repaired = Math.Max(repaired, countsrow.GetInt("repaired", 0));
					repairFailures = Math.Max(repairFailures, countsrow.GetInt("repairFailures", 0));
					notScannedCount = Math.Max(notScannedCount, countsrow.GetInt("notscannedCount", 0));
				}
			}

			{
				DataTable dt = new DataTable();
				dt.Columns.Add("ItemName");
				dt.Columns.Add("ItemValue");
				dt.Columns.Add("Status");

				{
					DataRow row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.Scanned");
					row["ItemValue"] = scanned;
					row["Status"] = (int) CVResults.CVDataStatus.Scanned;
					dt.Rows.Add(row);

					row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.Detected");
					row["ItemValue"] = detected;
					row["Status"] = (int) CVResults.CVDataStatus.Found;
					dt.Rows.Add(row);

					row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.Repaired");
					row["ItemValue"] = repaired;
					row["Status"] = (int) CVResults.CVDataStatus.Applied;
					dt.Rows.Add(row);

					row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.RepairFailures");
					row["ItemValue"] = repairFailures;
					row["Status"] = (int) CVResults.CVDataStatus.Failed_Applying;
					dt.Rows.Add(row);

					row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.NotScannedCount");
					row["ItemValue"] = notScannedCount;
					row["Status"] = (int) CVResults.CVDataStatus.NotScanned;
					dt.Rows.Add(row);

					// add total, scanned and notscanned for easy retrieval elsewhere
					row = dt.NewRow();
					row["ItemName"] = PatchResources.GetString("ColumnHeader.Total");
					row["ItemValue"] = notScannedCount + scanned;
					dt.Rows.Add(row);

					return dt;
				}
			}
		}

		//the 'counts by type' chart for vulnreports 
		public static DataTable GetVulnerabilitySummaryTable(Vulnerability.VulnerabilityType type, string currentFilterSQL)
		{
			string additionalTables = Vulnerability.GetAdditionalTables(currentFilterSQL);

			// filters need to be very carefully placed so queries will work!
			string sqlIncluded = string.Format(@"select count(distinct(v.vulnerability_idn)) from vulnerability v (nolock) {0}
				WHERE v.Status = ? {1}", additionalTables, 
				currentFilterSQL == null ? "" : currentFilterSQL);

			// When the filter mentions platform, CVResults is joined to tie platform rows to the
			// detecting computer; this is added after the included query is built, so only the
			// detected query gets it.
			string cvJoin = "";
			if (!string.IsNullOrEmpty(currentFilterSQL) && currentFilterSQL.ToLower().Contains("platform."))
			{
				additionalTables += ", CVResults (nolock)";
				cvJoin = " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = cvd.Computer_Idn";
			}

			string sqlDetected = string.Format(@"select count(distinct(cvd.vulnerability_idn)) from CVDetected cvd (nolock), vulnerability v (nolock) {0}
				WHERE cvd.Vulnerability_idn = v.Vulnerability_Idn 
				{1}
				{2}", additionalTables, cvJoin,
				currentFilterSQL == null ? "" : currentFilterSQL);

			// The type condition is appended to the end of both queries, after the filter text.
			if (type != Vulnerability.VulnerabilityType.AllTypes)
			{
				sqlIncluded += string.Format(" AND v.Type = {0}", (int) type);
				sqlDetected	+= string.Format(" AND v.Type = {0}", (int) type);
			}

			if (DB.db.IsOracle)
			{
				sqlIncluded = sqlIncluded.Replace("(nolock)", "");
				sqlDetected = sqlDetected.Replace("(nolock)", "");
			}

			// The same included query runs three times with a different Status bound to its one
			// "?".
			int included	= DB.db.ExecuteScalarP(sqlIncluded, 0, new object[]{1});
			int excluded	= DB.db.ExecuteScalarP(sqlIncluded, 0, new object[]{0});
			int unassigned	= DB.db.ExecuteScalarP(sqlIncluded, 0, new object[]{2});
			int detected	= DB.db.ExecuteScalar(sqlDetected);

			// All items is the sum of the three Status counts, so vulnerabilities with any other
			// Status are not counted.
			int allitems	= included + excluded + unassigned;

			DataTable dt = new DataTable();
			dt.Columns.Add("ItemName");
			dt.Columns.Add("ItemValue");
			dt.Columns.Add("Status");
			DataRow row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("Vulnerability.AllItems");
			row["ItemValue"] = allitems;
			row["Status"] = (int) CVResults.CVDataStatus.AllItems_Vuln;

			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("Vulnerability.Included");
			row["ItemValue"] = included;
			row["Status"] = (int) CVResults.CVDataStatus.Included;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("Vulnerability.Excluded");
			row["ItemValue"] = excluded;
			row["Status"] = (int) CVResults.CVDataStatus.Excluded;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("Vulnerability.Unassigned");
			row["ItemValue"] = unassigned;
			row["Status"] = (int) CVResults.CVDataStatus.Unassigned;
			dt.Rows.Add(row);

			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("Vulnerability.Detected");
			row["ItemValue"] = detected;
			row["Status"] = (int) CVResults.CVDataStatus.Found;
			dt.Rows.Add(row);

			return dt;
		}

		// show list of computers and number of vulnerabilities each has
		public static DataTable GetComputersWithMostVulnerabilities(Vulnerability.VulnerabilityType type, Filter filter)
		{
			string filtersql = "";
			if (filter != null)
				filtersql = filter.GetSQL();

			string sql = "";

			// sql collects the type condition and, when needed, the platform join, all placed at
			// {2}.
			if (type != Vulnerability.VulnerabilityType.AllTypes)
				sql = string.Format(" AND v.Type = {0}", (int) type);

			string additionalTables = Vulnerability.GetAdditionalTables(filtersql);

			// The platform join is added only when the filter text refers to "platform.", because
			// those columns need CVResults to link a platform to the computer.
			if (!string.IsNullOrEmpty(filtersql) && filtersql.ToLower().Contains("platform."))
			{
				additionalTables += ", CVResults (nolock)";
				sql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = cvd.Computer_Idn";
			}

			string getComps		= @"Select distinct c.DisplayName as ItemName, 
			(count (distinct (cvd.CVDetected_Idn))) as ItemValue,
			c.Computer_Idn
			from Computer c (nolock), CVDetected cvd (nolock), Vulnerability v (nolock) 
			{0}
			WHERE c.Computer_Idn = cvd.Computer_Idn AND v.Vulnerability_Idn = cvd.Vulnerability_Idn
			{1}
			{2}
			{3}
			group by c.DisplayName, c.Computer_Idn
			order by ItemValue desc, c.DisplayName";

			// Format slots: {0} extra tables before WHERE, {1} filter text, {2} type and platform
			// conditions, {3} single-scope clause on cvd.
			getComps = string.Format(getComps, additionalTables, filtersql, 
								sql, GetSingleScopeClause(filter, "cvd")); 
			
			if (DB.db.IsOracle)
			{
				getComps = getComps.Replace("(nolock)", "");
			}

			DataTable topComps	= DB.db.ExecuteDataTable(getComps);

			return topComps;
		}

		/// <summary>
		/// Ranks vulnerabilities by how many distinct computers have them detected, built the same
		/// way as GetComputersWithMostVulnerabilities but grouped by Vul_ID.
		/// </summary>
		public static DataTable GetMostDetectedVulnerabilities(Vulnerability.VulnerabilityType type, Filter filter)
		{
			string filtersql = "";
			if (filter != null)
				filtersql = filter.GetSQL();

			string sql = "";

			if (type != Vulnerability.VulnerabilityType.AllTypes)
				sql = string.Format(" AND v.Type = {0}", (int) type);

			string additionalTables = Vulnerability.GetAdditionalTables(filtersql);

			if (!string.IsNullOrEmpty(filtersql) && filtersql.ToLower().Contains("platform."))
			{
				additionalTables += ", CVResults (nolock)";
				sql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = cvd.Computer_Idn";
			}

			string getVuls = @"Select distinct v.Vul_ID as ItemName, v.Vulnerability_Idn,
			(count (distinct (cvd.Computer_idn))) as ItemValue 
			from Computer c (nolock), CVDetected cvd (nolock), Vulnerability v (nolock) 
			{0}
			WHERE c.Computer_Idn = cvd.Computer_Idn AND v.Vulnerability_Idn = cvd.Vulnerability_Idn
			{1}
			{2}
			{3}
			group by v.Vul_ID, v.Vulnerability_Idn
			order by ItemValue desc, v.Vul_ID";

			getVuls = string.Format(getVuls, additionalTables, filtersql == null ? "" : filtersql, 
				sql, GetSingleScopeClause(filter,"cvd"));

			if (DB.db.IsOracle)
			{
				getVuls = getVuls.Replace("(nolock)", "");
			}

			DataTable topVulns	= DB.db.ExecuteDataTable(getVuls);
			return topVulns;
		}

		/// <summary>
		/// Builds one row per severity from 0 to 6, each a count of distinct detected
		/// vulnerabilities of that severity.
		/// </summary>
		public static DataTable GetDetectedDefinitionCountsBySeverity(Vulnerability.VulnerabilityType type,Filter currentFilter)
		{
			string operationSql = "";
			if (type != Vulnerability.VulnerabilityType.AllTypes)
				operationSql = string.Format(" AND v.Type = {0}", (int) type);

			// apply filters to result		
			string currentFilterSQL = (currentFilter != null) ? currentFilter.GetSQL() : "";

			string additionalTables = Vulnerability.GetAdditionalTables(currentFilterSQL);

			if (!string.IsNullOrEmpty(currentFilterSQL) && currentFilterSQL.ToLower().Contains("platform."))
			{
				additionalTables += ", CVResults (nolock)";
				operationSql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = cvd.Computer_Idn";
			}

			string sql = @"select count(distinct(cvd.vulnerability_idn)) from CVDetected cvd (nolock), vulnerability v (nolock) 
				{0}
				WHERE cvd.Vulnerability_Idn = v.Vulnerability_Idn and v.Severity = ? 
				{1}
				{2}
				{3}";
            // The severity "?" is left in the text so the same statement can run once for each
            // severity.
            sql = string.Format(sql, additionalTables, operationSql, (currentFilterSQL == null) ? "" : currentFilterSQL, GetSingleScopeClause(currentFilter,"cvd"));

			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			DataTable dt = new DataTable();
			dt.Columns.Add("ItemName");
			dt.Columns.Add("ItemValue");
			dt.Columns.Add("Severity");

			// run a query for each "Severity"
			for (int i = 0; i <7; i++)
			{
				// A severity gets a row when there is no filter, the filter includes it, or the
				// filter has no severity list at all; other severities produce no row.
				if (currentFilter == null || currentFilter.ContainsSeverity(i) || currentFilter.IncludedSeverities == null  || currentFilter.IncludedSeverities.Count == 0)
				{
					int count = DB.db.ExecuteScalarP(sql, 0, new object[]{i});

					DataRow row = dt.NewRow();
					row["ItemName"] = Vulnerability.SeverityAsString(i);
					row["ItemValue"] = count;
					row["Severity"] = i;
					dt.Rows.Add(row);
				}
			}

			return dt;
		}

		/// <summary>
		/// Ranks computers by distinct history rows since now minus recentThreshold days.
		/// </summary>
		public static DataTable GetMostActiveComputersRecent(
			Vulnerability.VulnerabilityType type, bool failuresOnly,
			Filter filter,int recentThreshold)
		{
			string filtersql = "";
			if (filter != null)
				filtersql = filter.GetSQL();

			string sql = "";

			// For all types only history types below 80 are kept, which leaves out the type 80 and
			// 81 rows read by the antivirus queries.
			if (type != Vulnerability.VulnerabilityType.AllTypes)
				sql = string.Format(" AND ph.Type = {0}", (int) type);
			else
				sql = " AND ph.Type < 80";

			// failuresOnly keeps only history rows whose ActionCode is in this list.
			if (failuresOnly)
				sql += " AND ph.ActionCode in (0,1,3,4,6,8)";

			string additionalTables = "";
			// Any filter needs vulnerability and patch joined, because filter conditions refer to
			// vulnerability columns; the history row is linked through its patch file name.
			if(!string.IsNullOrEmpty(filtersql))
			{
				additionalTables += ", vulnerability v (nolock), Patch p (nolock)";
				sql += " AND ph.Patch = p.UniqueFilename and p.Vulnerability_Idn = v.Vulnerability_Idn";
				
				// Platform filters also need platform, PatchToPlatform and CVResults tables, with
				// CVResults tied to the computer.
				if (filtersql.ToLower().IndexOf("platform.") >= 0)
				{
					additionalTables += ",platform (nolock), PatchToPlatform p2p (nolock), CVResults (nolock)";
					sql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = c.Computer_Idn";
				}
			}

			string getComps = @"Select distinct c.DisplayName as ItemName, c.Computer_Idn,
		(count (distinct(ph.PatchHistory_Idn))) as ItemValue 
		from Computer c (nolock), patchhistory ph (nolock)
		{0}
		WHERE c.Computer_Idn = ph.Computer_Idn
		AND ph.ActionDate > ? 
		{1}
		{2}
		{3}
		group by c.DisplayName, c.Computer_Idn
		order by ItemValue desc";

			getComps = string.Format(getComps, additionalTables, 
                                            filtersql == null ? "" : filtersql, 
                                            sql, 
                                            GetSingleScopeClause(filter,"c"));

			if (DB.db.IsOracle)
			{
				getComps = getComps.Replace("(nolock)", "");
			}

			DateTime now = System.DateTime.Now;
			DateTime threshold = now.AddDays(-1 * recentThreshold);

			// The single "?" receives now minus recentThreshold days.
			DataTable recent = DB.db.ExecuteDataTableP(getComps,threshold);

			return recent;
		}

		/// <summary>
		/// Ranks vulnerabilities by distinct history rows since the cutoff; true adds NOT so the
		/// action-code list is excluded, false keeps only that list, the same list failuresOnly
		/// selects in GetMostActiveComputersRecent.
		/// </summary>
		public static DataTable GetMostActiveDefinitionsRecent(
			Vulnerability.VulnerabilityType type, bool trueForSucceededFalseForFailures,
			Filter filter,int recentThreshold)
		{
			string filtersql = "";
			if (filter != null)
				filtersql = filter.GetSQL();

			string sql = "";

			if (type != Vulnerability.VulnerabilityType.AllTypes)
				sql = string.Format(" AND v.Type = {0}", (int) type);

			sql += string.Format(" AND ph.ActionCode {0} in (0,1,3,4,6,8)", 
				trueForSucceededFalseForFailures ? "NOT" : "");

			string additionalTables = "";
			// Patch and vulnerability are always joined in this query, so only the platform tables
			// depend on the filter.
			if(!string.IsNullOrEmpty(filtersql) && filtersql.ToLower().IndexOf("platform.") >= 0)
			{
				additionalTables = ",platform (nolock), PatchToPlatform p2p (nolock), CVResults (nolock)";
				sql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = c.Computer_Idn";
			}

			string getVuls		= @"Select distinct v.Vul_ID as ItemName, v.Vulnerability_Idn,
			(count (distinct(ph.PatchHistory_Idn))) as ItemValue 
			from Computer c (nolock), patchhistory ph (nolock), vulnerability v (nolock)
			, Patch p (nolock)
			{0}
			WHERE c.Computer_Idn = ph.Computer_Idn AND ph.Patch = p.UniqueFilename and p.Vulnerability_Idn = v.Vulnerability_Idn
			AND ph.ActionDate > ? 
			{1}
			{2}
			{3}
			group by v.Vul_ID, v.Vulnerability_Idn
			order by ItemValue desc";

			getVuls = string.Format(getVuls, additionalTables, filtersql == null ? "" : filtersql, sql,
				GetSingleScopeClause(filter,"c"));

			if (DB.db.IsOracle)
			{
				getVuls = getVuls.Replace("(nolock)", "");
			}

			DateTime now		= System.DateTime.Now;
			DateTime threshold	= now.AddDays(-1 * recentThreshold);
			DataTable recent	= DB.db.ExecuteDataTableP(getVuls,threshold);
			return recent;
		}

		/// <summary>
		/// Counts distinct computers with at least one detected vulnerability marked Compliance =
		/// 1, whatever its detection date.
		/// </summary>
		private static int GetNumberOfOutOfComplianceComputers(
			Vulnerability.VulnerabilityType type, Filter filter)
		{
			string filtersql = "";
			if (filter != null)
				filtersql = filter.GetSQL();

			string sql = "";

			if (type != Vulnerability.VulnerabilityType.AllTypes)
				sql = string.Format(" AND v.Type = {0}", (int) type);

			string additionalTables = Vulnerability.GetAdditionalTables(filtersql);

			if (!string.IsNullOrEmpty(filtersql) && filtersql.ToLower().Contains("platform."))
			{
				additionalTables += ", CVResults (nolock)";
				sql += " AND (CVResults.Platform_Idn = Platform.Platform_Idn OR CVResults.Platform_Idn is null) AND CVResults.Computer_Idn = cvd.Computer_Idn";
			}

			string getComps = @"select count(distinct(cvd.computer_Idn)) from CVDetected cvd (nolock), vulnerability v (nolock) 
				{0}
				WHERE cvd.Vulnerability_Idn = v.Vulnerability_Idn and v.Compliance = 1
				{1}
				{2}
				{3}";
			getComps			= string.Format(getComps, additionalTables, sql, filtersql == null ? "" : filtersql,
				GetSingleScopeClause(filter, "cvd"));

			if (DB.db.IsOracle)
			{
				getComps = getComps.Replace("(nolock)", "");
			}

			int oocount			= DB.db.ExecuteScalar(getComps);
			return oocount;
		}

		/// <summary>
		/// Counts computers with scan results whose scan dates are on or after (true) or before
		/// (false) the cutoff, using the date columns mapped to each type.
		/// </summary>
		private static int GetNumberOfRecentlyScannedComputers(
			Vulnerability.VulnerabilityType type, Filter filter, int recentThreshold, bool recentOrNotRecent)
		{
			string sql = @"select count(distinct(c.computer_idn)) from Computer c (nolock), CVResults cvr (nolock), Platform p (nolock) WHERE 
				cvr.Computer_Idn = c.Computer_Idn AND cvr.Platform_Idn = p.Platform_Idn";

			// filter platforms
			if (filter != null && filter.IncludedPlatforms != null && filter.IncludedPlatforms.Count > 0)
			{
				// Each included platform prefix is quoted by PrepToString and joined with commas;
				// the trailing comma is trimmed before the list closes.
				sql += "\r\nAND p.FilePrefix in (";
				foreach (string plat in filter.IncludedPlatforms)
				{
					sql += DB.db.PrepToString(plat) + ",";
				}
				sql = sql.TrimEnd(',') + ") ";
			}

			// create list of arguments...must have one for each ? in sql
			ArrayList listParams = new ArrayList();

			// filter by type and dates
			bool first = true;
			// Every mapping that matches the type adds one date condition and exactly one cutoff
			// parameter, keeping the "?" count and parameter order in step.
			foreach(DateDictionaryEntry dde in CVResults.dateEntryMappings)
			{
				if (dde.Type == type || type == Vulnerability.VulnerabilityType.AllTypes)
				{
					// Recent: conditions are ORed inside one bracket, e.g. two columns give "AND
					// (A >= ? OR B >= ? )", so any recent scan counts.
					if (recentOrNotRecent)
					{
						if (first)
						{
							sql += "\r\nAND (";
							first = false;
						}
						else
						{
							sql += "\r\nOR ";
						}

						sql += string.Format("{0} >= ?", dde.DBColumnName);
					}
					else
					{
						// Not recent: every matching column must be older; for all types a NULL
						// date also passes, so a computer never scanned for one type still counts.
						sql += "\r\nAND ";

						if (type == Vulnerability.VulnerabilityType.AllTypes)
							sql += string.Format("({0} < ? OR {0} is NULL)", dde.DBColumnName);
						else
							sql += string.Format("{0} < ?", dde.DBColumnName);
					}

					listParams.Add(DateTime.Now.AddDays(-1 * recentThreshold));
				}
			}

			if (recentOrNotRecent)
				sql += " ) ";

			// The scope clause is added after the closing bracket so it does not fall inside the
			// OR group.
			sql += GetSingleScopeClause(filter, "c");

			if (DB.db.IsOracle)
			{
				sql = sql.Replace("(nolock)", "");
			}

			int recents		= DB.db.ExecuteScalarP(sql, listParams.ToArray());
			return recents;
		}

		/// <summary>
		/// Counts computers in scope with no CVResults row; for a specific type only rows with that
		/// type's date set count as scanned.
		/// </summary>
		private static int GetNumberOfNeverScannedComputers(
			Vulnerability.VulnerabilityType type, Filter filter)
		{
			string sql = "";

			if (type != Vulnerability.VulnerabilityType.AllTypes)
			{
				// Only the first mapping for the type is used, because the loop breaks after
				// adding its condition.
				foreach(DateDictionaryEntry dde in CVResults.dateEntryMappings)
				{
					if (dde.Type == type)
					{
						sql += string.Format(" WHERE {0} is not NULL", dde.DBColumnName);
						break;
					}
				}
			}

			string getComps		= string.Format(@"select count(distinct(c.Computer_Idn)) from Computer c (nolock) where c.Computer_idn NOT in (Select Computer_Idn from CVResults{0})", sql);
			// The scope clause follows the NOT IN subquery and applies to the outer computer alias
			// c.
			getComps			+= GetSingleScopeClause(filter, "c");

			if (DB.db.IsOracle)
			{
				getComps = getComps.Replace("(nolock)", "");
			}

			int comps			= DB.db.ExecuteScalar(getComps);

			return comps;
		}

		//the 'scan and compliance summary' chart shown on vulne
		public static DataTable GetScanAndComplianceSummary(
			Vulnerability.VulnerabilityType type, Filter filter, int recentThreshold)
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("ItemName");
			dt.Columns.Add("ItemValue");
			dt.Columns.Add("RowType");

			// number of computers with CVResults and LastScan{n} after the threshold date
			int recent = GetNumberOfRecentlyScannedComputers(type, filter, recentThreshold, true);
			DataRow row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ChartCaption.RecentlyScanned");
			row["ItemValue"] = recent;
			row["RowType"] = (int) ChartData.ScanAndComplianceSummaryRowType.NotRecentlyScanned;

			dt.Rows.Add(row);

			// number of computers with CVResults and LastScan{n} prior to the threshold date
			int notrecent = GetNumberOfRecentlyScannedComputers(type, filter, recentThreshold, false);
			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ChartCaption.NotRecentlyScanned");
			row["ItemValue"] = notrecent;
			row["RowType"] = (int) ChartData.ScanAndComplianceSummaryRowType.NotRecentlyScanned;

			dt.Rows.Add(row);

			// Total reporting reuses recent and adds the not-recent count, e.g. 30 and 12 give 42.
			recent += notrecent;
			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ChartCaption.TotalReporting");
			row["ItemValue"] = recent;
			row["RowType"] = (int) ChartData.ScanAndComplianceSummaryRowType.NotRecentlyScanned;

			dt.Rows.Add(row);

			// number of computers marked "Compliance" in the CVDetected table, 
			// regardless of the detected date.

			int oocount = GetNumberOfOutOfComplianceComputers(type, filter) ;
			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ChartCaption.OutOfCompliance");
			row["ItemValue"] = oocount;
			row["RowType"] = (int) ChartData.ScanAndComplianceSummaryRowType.Compliance;

			dt.Rows.Add(row);

			// number of computers without CVResults at all
			int comps = GetNumberOfNeverScannedComputers(type, filter);
			row = dt.NewRow();
			row["ItemName"] = PatchResources.GetString("ChartCaption.NeverScanned");
			row["ItemValue"] = comps;
			row["RowType"] = (int) ChartData.ScanAndComplianceSummaryRowType.NeverScanned;

			dt.Rows.Add(row);

			return dt;
		}

		#endregion

		/// <summary>
		/// Chooses whether custom-group counts are added up or reduced to their maximum.
		/// </summary>
		public enum GroupCalcType
		{
			Totals = 0,
			Maximums = 1
		}

		/// <summary>
		/// Values stored in the RowType column of the scan and compliance summary.
		/// </summary>
		public enum ScanAndComplianceSummaryRowType : int
		{
			Compliance			= 0,
			NotRecentlyScanned	= 1,
			NeverScanned		= 2
		}
	}
}
