/*
 * Rewrites report dataset SQL and parameter defaults so that queries only return rows for the
 * given comma-separated scope ids. It also checks ad-hoc SQL and builds a default query with
 * resolved parameter values. SetDefaultParameters is the entry point for scoping. It first fills
 * any ScopeComputer "WHERE 1=1" placeholder; failing that, it splits the upper-cased text into
 * SELECT statements and injects a SCOPECOMPUTER join and an IN filter. It then sets the ScopeIDs
 * parameter default. Both steps do nothing when the id list is empty or contains "2".
 * GetDefaultSQL pairs a template query with default parameter values and turns =Today expressions
 * into dates through a replaceable clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DataDynamics.Reports;
using DataDynamics.Reports.Expressions;
using DataDynamics.Reports.ReportObjectModel;
using CyviVia.ReportingServices;


namespace CyviVia.ReportingServices.DataDynamicsReports
{
	public class SqlParser
	{
		//Set the overall default parameter values for a particular report.
		public static void SetDefaultParameters(ReportDefinition reportDefinition, string scopeIds)
		{
			// Both calls get the raw id string, but only the SQL path filters it down to numbers;
			// the parameter default receives it as given.
			AddScopeToSql(reportDefinition.Report.DataSets, scopeIds);

			AddScopeToParameter(reportDefinition.Report.ReportParameters, scopeIds);
		}

		private static void AddScopeToParameter(ReportParameterCollection paramCollection, string scopeIds)
		{
			if (string.IsNullOrEmpty(scopeIds))
				return;

			foreach (string scopeId in scopeIds.Split(','))
			{
				if (scopeId.Trim().Equals("2"))
					return;					
			}

			foreach (ReportParameter param in paramCollection)
			{
				// The name match is exact and case-sensitive, and every other parameter keeps its
				// default.
				if (param.Name == "ScopeIDs")
				{
                    param.DefaultValue.Values.Clear();
                    // The whole list is stored as one string value, e.g. "3,5", not as one value
                    // per id.
                    param.DefaultValue.Values.Add(ExpressionInfo.Parse(scopeIds, ExpressionResultType.String));
				}
			}
		}

		private static void AddScopeToSql(DataSetCollection dsCollection, string scopeIds)
		{
			if (string.IsNullOrEmpty(scopeIds))
				return;

			foreach (string scopeId in scopeIds.Split(','))
			{
				if (scopeId.Trim().Equals("2"))
					return;					
			}

			// For example, "3, 5,x" becomes "3,5", because trimmed entries that parse as integers
			// are kept and all others are dropped.
			scopeIds = SanitizeScopeIds(scopeIds);

			foreach (DataSet ds in dsCollection)
			{
				string newSql = ReplaceScopeWhereClause(scopeIds, ds.Query.CommandText.ToString());

				// If the placeholder path changed the text, the statement-splitting path is
				// skipped for this dataset.
				if (ds.Query.CommandText != newSql)
				{
					ds.Query.CommandText = newSql;
					continue;
				}

				string newCommandSql = string.Empty;
				// Upper-casing lets the plain case-sensitive keyword searches below match any
				// casing; quoted literals and identifiers keep their case.
				string oldCommandSql = Regex.Replace(ds.Query.CommandText.ToString(), @"'[^']*'|""[^""]*""|[^'""]+", m => m.Value[0] == '\'' || m.Value[0] == '"' ? m.Value : m.Value.ToUpper());
				IList<string> oldSelectStatements = GetSelectStatements(new List<string>(), oldCommandSql);
					
				foreach (string oldSelectStatement in oldSelectStatements)
				{
					// Newlines and tabs become spaces so that keywords at line starts or ends
					// still match the space-padded " COMPUTER " and " WHERE " tests.
					string selectStatement = oldSelectStatement.Replace(Environment.NewLine, " ").Replace("\t", " ");

					// Only aliased COMPUTER tables are scoped: "FROM COMPUTER C WHERE" yields
					// alias C and qualifies, while "FROM COMPUTER WHERE" yields "COMPUTER" and is
					// left unchanged.
					if (selectStatement.Contains(" COMPUTER ") && selectStatement.Contains(" WHERE ") && !selectStatement.Contains(" SCOPECOMPUTER ") && GetTableAlias("COMPUTER", selectStatement) != "COMPUTER")
					{
						selectStatement = EnsureScopeComputerTableIsInJoinClause(selectStatement);
						selectStatement = AddScopeWhereClause(scopeIds, selectStatement);
					}

					newCommandSql += selectStatement;
				}
				ds.Query.CommandText = newCommandSql;
			}
		}

		// keep only numeric scope ids so that nothing else reaches the SQL text
		private static string SanitizeScopeIds(string scopeIds)
		{
			List<string> ids = new List<string>();
			foreach (string scopeId in scopeIds.Split(','))
			{
				int id;
				if (int.TryParse(scopeId.Trim(), out id))
					ids.Add(id.ToString());
			}
			return string.Join(",", ids);
		}

		private static string ReplaceScopeWhereClause(string scopeIds, string sql)
		{ 
			// The lazy match runs from ScopeComputer to the first following "WHERE 1=1"; without
			// Singleline both must sit on the same line.
			Regex regEx = new Regex(@"ScopeComputer\b.+?\bWHERE\s+1\s*=\s*1", RegexOptions.IgnoreCase);
			MatchCollection matches = regEx.Matches(sql);
			foreach (Match match in matches)
			{
			string oldText = match.ToString();

			regEx = new Regex(@"\s+");
			string[] sss = regEx.Split(oldText);
			// For "ScopeComputer sc ON ... WHERE 1=1" the second word "sc" is the alias; for
			// "ScopeComputer ON ..." the table name itself is used, giving "WHERE
			// ScopeComputer.Scope_Idn IN (3,5)".
			string tableName = sss[1].ToUpper() == "ON" ? sss[0] : sss[1];

			regEx = new Regex(@"\bWHERE\s+1\s*=\s*1", RegexOptions.IgnoreCase);
			string newText = regEx.Replace(oldText, string.Format("WHERE {0}.Scope_Idn IN ({1})", tableName, scopeIds));

			sql = sql.Replace(oldText, newText);
			}
			return sql;
		}

		private static IList<string> GetSelectStatements(List<string> selects, string sql)
		{
			// The search is case-sensitive and needs the trailing space, which works because the
			// caller upper-cases first. For example, "SELECT A UNION SELECT B" gives "SELECT A
			// UNION " and "SELECT B", and nested "(SELECT " is split the same way.
			int firstIndex = sql.IndexOf("SELECT ");

			// no matching SELECT found, so the text is kept as it is
			if (firstIndex == -1)
			{
				selects.Add(sql);
				return selects;
			}

			int secondIndex = sql.IndexOf("SELECT ", firstIndex+7);

			// is a single SELECT query
			if (secondIndex == -1)
			{
				selects.Add(sql);
			}
			else // is multiple SQL SELECT queries
			{
				selects.Add(sql.Substring(0, secondIndex));
				GetSelectStatements(selects, sql.Substring(secondIndex));
			}
			return selects;
		}

		// An existing WHERE condition: it ends before a clause keyword such as ORDER BY, before a
		// ")" it did not open, before ";" or at the end, outside brackets and quoted strings.
		private const string conditionPattern = @"(?<condition>(?:'[^']*'|\((?<open>)|\)(?<-open>)|[^'()])*?)(?(open)(?!))(?=\s+(?:GROUP\s+BY|HAVING|ORDER\s+BY|UNION|INTERSECT|EXCEPT|MINUS|LIMIT|OFFSET|FETCH|FOR|OPTION)\b|\)|;|$)";

		private static string AddScopeWhereClause(string scopeIds, string sql)
		{
			string tableAlias = GetTableAlias("SCOPECOMPUTER", sql);

			// With alias SCOPECOMPUTER and ids "3,5", "WHERE X=1 OR Y=2" becomes "WHERE
			// SCOPECOMPUTER.SCOPE_IDN = (lowest of the computer's scopes in 3,5) AND (X=1 OR Y=2)",
			// so a computer in both scopes gives one row; string.Replace rewrites every "WHERE " in
			// the statement.
			string scopeWhereClause = string.Format("WHERE {0}.SCOPE_IDN = (SELECT MIN(ONESCOPE.SCOPE_IDN) FROM SCOPECOMPUTER ONESCOPE WHERE ONESCOPE.COMPUTER_IDN = {0}.COMPUTER_IDN AND ONESCOPE.SCOPE_IDN IN ({1})) AND ", tableAlias, scopeIds);

			// The existing condition is bracketed first, so that an OR in it stays under the scope
			// filter.
			sql = Regex.Replace(sql, "WHERE " + conditionPattern, "WHERE (${condition})");

			// assume that any query will have a WHERE clause
			string newSql = sql.Replace("WHERE ", scopeWhereClause);
			return newSql;
		}

		private static string EnsureScopeComputerTableIsInJoinClause(string sql)
		{
			if (sql.Contains(" SCOPECOMPUTER ")) return sql;

			string computerTableAlias = GetTableAlias("COMPUTER", sql);

			// The join goes in front of each " WHERE " and is keyed on the COMPUTER alias, e.g.
			// "... ON SCOPECOMPUTER.COMPUTER_IDN = C.COMPUTER_IDN WHERE ...".
			string scopeComputerJoinClause = string.Format(" LEFT OUTER JOIN SCOPECOMPUTER ON SCOPECOMPUTER.COMPUTER_IDN = {0}.COMPUTER_IDN WHERE ", computerTableAlias);
			// assume that any query will have a WHERE clause
			return sql.Replace(" WHERE ", scopeComputerJoinClause);
		}

		// This method assumes that the provided tableName exists after "FROM"
		// and before any "JOIN" clause.  This will fail for more complex query
		// strings such as "... JOIN (SELECT * FROM COMPUTER ...".
		private static string GetTableAlias(string tableName, string sql)
		{
			// get position of from clause
			int fromIndex = sql.IndexOf(" FROM ");

			// get position of tableName after "from"
			int tableIndex = sql.IndexOf(tableName.ToUpper(), fromIndex);

			// get the rare of sql from the end of tableName
			string post = sql.Substring(tableIndex + tableName.Length).Trim();

			// posts[0] is the candidate alias and the first non-empty word after it decides: for
			// "C WHERE ..." the word WHERE makes "C" the alias.
			string [] posts = post.Split(' ');
			string tableAlias = string.Empty;

			// find first string that's not empty
			for (int i=1; i<posts.Length; i++)
			{
				if (!string.IsNullOrEmpty(posts[i]))
				{
					tableAlias = posts[i];
					break;
				}
			}

			// if not able to find alias then return tableName
			if (string.IsNullOrEmpty(tableAlias)) return tableName;

			// if either sql keyword or comma follows then the first word is the table Alias
			if (tableAlias.Trim().Equals("WHERE") || 
				tableAlias.Trim().Equals("LEFT")  ||
				tableAlias.Trim().Equals("RIGHT") ||
				tableAlias.Trim().Equals("(NOLOCK)") ||
				tableAlias.Trim().Equals("JOIN") ||
				tableAlias.Trim().Equals("ON") ||
				tableAlias.Trim().Equals(",")) 
				return posts[0].Trim();

			// otherwise return tableName
			return tableName;
        }

        /// <summary>
        /// Throws UnauthorizedSqlException unless the text starts with a case-insensitive "select"
        /// and each text after a semicolon starts with one too. For example, "SELECT 1; SELECT 2" passes, while
        /// "SELECT 1; DROP X" fails on " DROP X".
        /// </summary>
        public static void TestAllowedSQL(String strSQL) {
            String strSelectSqlPattern = "^\\s*([sS][eE][lL][eE][cC][tT]).*?(;(.*)|$)";
            // Line breaks are removed because "." in the pattern does not cross them; lines are
            // joined without a space.
            strSQL = strSQL.Replace("\n", "");
            strSQL = strSQL.Replace("\r", "");

            //Check for DataSets
            if (strSQL.Trim().Equals("Dataset", StringComparison.InvariantCultureIgnoreCase)) {
                return;
            }

            while (true) {
                Regex rx = new Regex(strSelectSqlPattern);
                MatchCollection mc = rx.Matches(strSQL);
                if (mc.Count < 1) {
                    //Not A SELECT statement
                    throw new UnauthorizedSqlException(strSQL);
                }

                Match m = mc[0];
                // Group 3 holds everything after the first semicolon that follows the match, and
                // that remainder is checked on the next pass.
                if (m.Groups[3].Length > 0) {
                    //Some extra text is in the statement...
                    //Send only the part with the SqlStatement so it can be checked again
                    strSQL = m.Groups[3].Value;

                } else {
                    //No more, all's good
                    break;
                }
            }
        }


        internal static void LocalizeString(Query query, IReportDataAccess reportDataAccess)
		{
			if (reportDataAccess.Database.IsOracle)
			{
				// An "N'" not preceded by a word character or quote becomes "'", which drops the
				// N prefix from Unicode string literals for Oracle.
				query.CommandText = Regex.Replace(query.CommandText.ToString(), @"(?<![\w'])N'", "'");
			}
		}

        /// <summary>
        /// Holds the query text and the parameter values in the order they are used; Parms is null
        /// when there are none.
        /// </summary>
        public class CDefaultSQL
        {
            private String _SQL;
            private Object[] _Parms;

            public String SQL {
                get { return _SQL;}
                set { _SQL=value;}
            }

            public Object[] Parms {
                get { return _Parms; }
                set { _Parms = value; }
            }
        }


        public static CDefaultSQL GetDefaultSQL(ReportDefinition reportDefinition)
        {
            // The first dataset is the default template, and the loop below replaces it with the
            // first dataset that has query parameters.
            String strTemplateSQL = reportDefinition.Report.DataSets[0].Query.CommandText.Expression.ToString();
            Hashtable hParmExpressions = new Hashtable();
            foreach (ReportParameter reportParm in reportDefinition.Report.ReportParameters)
            {
                if (!reportParm.Hidden && reportParm.DefaultValue.Values.Count > 0) {
                    // Only visible parameters with a default are recorded, each by its first
                    // default value as text, so others are passed as null later.
                    hParmExpressions[reportParm.Name] =  reportParm.DefaultValue.Values[0].ToString();
                }
            }

            List<String> lstParmUsage = new List<String>();
            foreach (DataSet source in reportDefinition.Report.DataSets)
            {
                if (source.Query.QueryParameters.Count > 0)
                {
                    foreach (QueryParameter qp in source.Query.QueryParameters)
                    {
                        // The order of the query parameters here sets the order of the values in
                        // Parms.
                        lstParmUsage.Add(qp.Value.Expression.ToString());
                    }

                    strTemplateSQL = source.Query.CommandText.Expression.ToString();
                    break;
                }
            }


            return GetDefaultSQL(strTemplateSQL, hParmExpressions, lstParmUsage, new CDTNow());
        }

        /// <summary>
        /// Lets the caller supply the current time, so =Today defaults can be resolved against a
        /// fixed date.
        /// </summary>
        public interface IDTNow 
        {
            DateTime Now();
        }

        public class CDTNow : SqlParser.IDTNow
        {
            public DateTime Now() {
                return DateTime.Now;
            }
        }


        public static CDefaultSQL GetDefaultSQL(String strTemplateSQL, Hashtable hParmExpressions, List<String> lstParmUsage, IDTNow timeGetter)
        {
            List<Object> srcParms = new List<Object>();
            // .Date drops the time, so every resolved date is at midnight.
            DateTime today = timeGetter.Now().Date;

            foreach (String pu in lstParmUsage) {
                int ndx = pu.IndexOf("Parameters!");
                if (ndx != 0) {
                    throw new System.Exception("Unexpected header for paramter value: " + pu);
                }

                int baseNdx = pu.IndexOf(".Value");
                if (baseNdx < 0) {
                    throw new System.Exception("Unexpected footer for paramter value: " + pu);
                }

                // For "Parameters!StartDate.Value", ".Value" is at index 20, so the name is
                // Substring(11, 9), which is "StartDate". Names missing from the table add a
                // null value, so Parms keeps one entry per usage.
                String strParmName = pu.Substring(11, baseNdx - 11);
                if (hParmExpressions.ContainsKey(strParmName)) {
                    String strParmValue = hParmExpressions[strParmName].ToString();
                    Object valToPass = null;
                    ndx = strParmValue.IndexOf("=Today");
                    if (ndx == 0) {
                        if (strParmValue == "=Today") {
                            valToPass = today;
                        } else {
                            // "=Today.AddDays(-7)" captures "-7" and gives today minus seven days;
                            // any other text starting with =Today that does not match throws.
                            String pat = @"=Today\.AddDays\((-{0,1}\d+)\)";
                            Regex r = new Regex(pat);
                            MatchCollection mc = r.Matches(strParmValue);
                            if (mc.Count < 1) {
                                throw new System.ArgumentException("Unrecognized parameter value: " + strParmValue);
                            }

                            Match m = mc[0];
                            String daysToAdd = m.Groups[1].Value;
                            int intDaysToAdd = (Int32)Convert.ToInt32( daysToAdd );
                            DateTime dtNow = today;
                            valToPass = dtNow.AddDays(intDaysToAdd);
                        }
                    } else {
                        // Values that do not start with =Today are passed through as strings.
                        valToPass = strParmValue;
                    }
                    srcParms.Add(valToPass);
                } else {
                    srcParms.Add(null);
                }
            }

            Object[] p = null;
            if (srcParms.Count > 0) {
                p = new Object[srcParms.Count];
                for (int i = 0; i < srcParms.Count; i++) {
                    p[i] = srcParms[i];
                }
            }

            CDefaultSQL ret = new CDefaultSQL();
            ret.SQL = strTemplateSQL;
            ret.Parms = p;
            return ret;
        }
    }
}
