using System;
using System.Data;
using CyviVia.ManagementSuite.Diagnostics;
using IDALLib;

namespace CyviVia.DataServices.Upgrade
{
    /// <summary>
    /// Each instance holds one translator at a time. Log must be assigned before use, because it is
    /// read without a null check.
    /// </summary>
    class TranslateQuery
    {
        public TranslateQuery()
        { }

        private ILog _log;
        public ILog Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// Set by InstantiateIDAL and cleared by FreeIDAL; the translation methods dereference it
        /// directly.
        /// </summary>
        private IDALRecordsetClass _idal = null;

        private IDALRecordsetClass IDAL
        {
            get { return _idal; }
            set { _idal = value; }
        }

        /// <summary>
        /// Returns false when any step throws: the exception is logged, the steps after it are
        /// skipped, and rows already updated keep their new text.
        /// </summary>
        public bool Translate(IOleDbHelper unicodeDB, int legacyLCID, string legacyLanguage)
        {
            bool result = true;
            try
            {
                Log.Info(string.Format("Translating queries: LCID ({0}), LegacyLanguage ({1})", legacyLCID, legacyLanguage));
                InstantiateIDAL(unicodeDB, legacyLCID);
                TranslateSelectFields(unicodeDB, legacyLanguage);
                TranslateFilterStrings(unicodeDB, legacyLanguage);
                TranslateSortFields(unicodeDB, legacyLanguage);
                TranslateScopeBNF(unicodeDB, legacyLanguage);

                // destroy the IDAl instance
                FreeIDAL();
            }
            catch (Exception e)
            {
                Log.Fatal(string.Format("Exception in translating queries: {0}", e.ToString()));
                result = false;
            }
            return result;
        }

        /// <summary>
        /// queryID holds the row being processed so the error log can name it. It stays -1 when the
        /// failure happens before the first row, for example while loading the translator.
        /// </summary>
        public void FixMemoryQueries(IOleDbHelper db)
        {
            int queryID = -1;
            try
            {
                // 3081 matches no case in GetSQLLanguage and Oracle ignores the LCID, so on either
                // database type the translator is loaded with ENU.
                InstantiateIDAL(db, 3081);

                string sql = "SELECT Query_Idn, Filter FROM Query WHERE Filter LIKE ?";
                // The LIKE pattern selects only filters that contain the quoted
                // "Computer"."Memory" path anywhere in their text. Passing it as a parameter means
                // its quotes need no escaping.
                DataTable result = db.ExecuteDataTable(sql, new object[] {"%\"Computer\".\"Memory\"%"});
                foreach (DataRow QueryRow in result.Rows)
                {
                    queryID = Convert.ToInt32(QueryRow["QUERY_IDN"]);
                    string queryFilter = QueryRow["FILTER"].ToString();
                    string filter = GetFixedMemoryFilter(db, queryID, queryFilter);
                    // Each row is written as soon as it is fixed, so an exception midway leaves
                    // earlier rows rewritten and later ones untouched.
                    UpdateQueryData(db, "UPDATE Query SET Filter = ? WHERE Query_Idn = ?", new object[] {filter, queryID});
                }

                // destroy the IDAl instance
                FreeIDAL();
            }
            catch (Exception e)
            {
                Log.Fatal(string.Format("Exception in fixing memory queries. ID: {0}\n{1}", queryID, e.ToString()));
            }
        }

        /// <summary>
        /// Every query filter is translated, with no selection by language or content; a DBNull
        /// FILTER becomes an empty string through ToString before translation.
        /// </summary>
        private void TranslateFilterStrings(IOleDbHelper unicodeDB, string legacyLanguage)
        {
            string sql = @"SELECT QUERY_IDN, FILTER FROM QUERY";
            string updateSql = "UPDATE QUERY SET FILTER = ? WHERE QUERY_IDN = ?";
            DataTable result = unicodeDB.ExecuteDataTable(sql);

            foreach (DataRow QueryRow in result.Rows)
            {
                int queryID = Convert.ToInt32(QueryRow["QUERY_IDN"]);
                string queryFilter = QueryRow["FILTER"].ToString();

                Log.Info(string.Format("Translating the filter for query: {0}", queryID));
                // Unlike the scope step, an exception from the translator here is not caught
                // locally, so it ends the whole translation run in Translate.
                string filter = IDAL.TranslateQueryFilter(unicodeDB.ConnectionString, queryFilter, legacyLanguage, "DEF");

                UpdateQueryData(unicodeDB, updateSql, new object[] {filter, queryID});
            }
        }

        /// <summary>
        /// Translates up to three columns per QUERYFIELDS row. QUALIFIER is included in the UPDATE
        /// only when it holds text, so an empty qualifier is left as stored.
        /// </summary>
        private void TranslateSelectFields(IOleDbHelper unicodeDB, string legacyLanguage)
        {
            string sql = @"SELECT QUERYFIELDS_IDN, DISPNAME, BNFFIELDS, QUALIFIER FROM QUERYFIELDS";

            DataTable result = unicodeDB.ExecuteDataTable(sql);

            string sqlQualifierToken = "";
            foreach (DataRow QueryFieldRow in result.Rows)
            {
                // Reset for each row so a qualifier clause from a previous row never carries into
                // this row's UPDATE.
                sqlQualifierToken = "";
                int queryFieldID = Convert.ToInt32(QueryFieldRow["QUERYFIELDS_IDN"]);
                string dispName = QueryFieldRow["DISPNAME"].ToString();
                string bnfFields = QueryFieldRow["BNFFIELDS"].ToString();
                // DataRow yields DBNull rather than null for an empty column, and DBNull.ToString
                // is empty, so both cases reach the else branch below.
                string qualifier = (QueryFieldRow["QUALIFIER"] == null ? "" : QueryFieldRow["QUALIFIER"].ToString());

                Log.Info(string.Format("Translating the BNFField for queryfieldID: {0}", queryFieldID));
                string bnfField = IDAL.TranslateBNF(unicodeDB.ConnectionString, bnfFields, legacyLanguage, "DEF");

                Log.Info(string.Format("Translating the DispName for queryfieldID: {0}", queryFieldID));
                string dispNameTranslated = IDAL.TranslateDisplayName(unicodeDB.ConnectionString, dispName, legacyLanguage, "DEF");

                // Parameter order must match the placeholders: BNFFIELDS, DISPNAME, then QUALIFIER
                // when present, and the id last. That makes four values with a qualifier and three
                // without.
                object[] parameters = null;
                if (!string.IsNullOrEmpty(qualifier))
                {
                    sqlQualifierToken = ", QUALIFIER = ?";
                    Log.Info(string.Format("Translating the Qualifier for queryfieldID: {0}", queryFieldID));
                    string qualifierTranslated = IDAL.TranslateQueryFilter(unicodeDB.ConnectionString, qualifier, legacyLanguage, "DEF");
                    parameters = new object[] {bnfField, dispNameTranslated, qualifierTranslated, queryFieldID};
                }
                else
                {
                    parameters = new object[] {bnfField, dispNameTranslated, queryFieldID};
                }
                // With a qualifier this yields UPDATE QUERYFIELDS SET BNFFIELDS = ?, DISPNAME = ?,
                // QUALIFIER = ? WHERE QUERYFIELDS_IDN = ?; without one, the QUALIFIER clause is
                // simply absent.
                string sqlUpdate = string.Format(@"UPDATE QUERYFIELDS SET BNFFIELDS = ?, DISPNAME = ?{0} WHERE QUERYFIELDS_IDN = ?", sqlQualifierToken);

                UpdateQueryData(unicodeDB, sqlUpdate, parameters);
            }
        }

        /// <summary>
        /// Sort definitions go through TranslateBNF, the same call used for select fields, rather
        /// than through the filter translator.
        /// </summary>
        private void TranslateSortFields(IOleDbHelper unicodeDB, string legacyLanguage)
        {
            string sql = @"SELECT QUERYSORT_IDN, BNFSORT FROM QUERYSORT";
            string sqlUpdate = "UPDATE QUERYSORT SET BNFSORT = ? WHERE QUERYSORT_IDN = ?";
            DataTable result = unicodeDB.ExecuteDataTable(sql);

            foreach (DataRow QueryFieldRow in result.Rows)
            {
                int querySortID = Convert.ToInt32(QueryFieldRow["QUERYSORT_IDN"]);
                string bnfSort = QueryFieldRow["BNFSORT"].ToString();

                Log.Info(string.Format("Translating the BNFSort for querysortID: {0}", querySortID));
                string bnfSortTranslated = IDAL.TranslateBNF(unicodeDB.ConnectionString, bnfSort, legacyLanguage, "DEF");

                UpdateQueryData(unicodeDB, sqlUpdate, new object[] {bnfSortTranslated, querySortID});
            }
        }

        /// <summary>
        /// Scopes are the only rows where a translation error is tolerated: the error is logged,
        /// the original BNF is written back unchanged, and the loop continues.
        /// </summary>
        private void TranslateScopeBNF(IOleDbHelper unicodeDB, string legacyLanguage)
        {
            string sql = @"SELECT SCOPE_IDN, SCOPETYPE, BNF FROM SCOPE";
            string sqlUpdate = "UPDATE SCOPE SET BNF = ? WHERE SCOPE_IDN = ?";
            DataTable result = unicodeDB.ExecuteDataTable(sql);

            foreach (DataRow QueryFieldRow in result.Rows)
            {
                int scopeID = Convert.ToInt32(QueryFieldRow["SCOPE_IDN"]);
                int scopeType = Convert.ToInt32(QueryFieldRow["SCOPETYPE"]);
                string bnfSort = QueryFieldRow["BNF"].ToString();
                string bnfSortTranslated = "";

                Log.Info(string.Format("Translating the filter for scope: {0}", scopeID));
                try
                {
                    if (4 == scopeType) // the scope type is dynamic, so don't translate the BNF
                    {
                        bnfSortTranslated = bnfSort;
                    }
                    else
                    {
                        bnfSortTranslated = IDAL.TranslateQueryFilter(unicodeDB.ConnectionString, bnfSort, legacyLanguage, "DEF");
                    }
                }
                catch (Exception)
                {
                    Log.Error("Error translating the filter.  Preserving the original filter.");
                    bnfSortTranslated = bnfSort;
                }

                // The row is always written back, even when its text is unchanged, as for type 4
                // scopes or a failed translation.
                UpdateQueryData(unicodeDB, sqlUpdate, new object[] {bnfSortTranslated, scopeID});
            }
        }

        /// <summary>
        /// Delegates to the translator with the database's connection string; queryID is used only
        /// for logging.
        /// </summary>
        private string GetFixedMemoryFilter(IOleDbHelper db, int queryID, string queryFilter)
        {
            Log.Info(string.Format("Fixing the memory filter for query: {0}", queryID));
            return IDAL.GetModifiedMemoryValue(db.ConnectionString, queryFilter);
        }

        /// <summary>
        /// Every statement is executed on its own. On Oracle, each one is followed by an explicit
        /// COMMIT, so every row is committed individually; other databases get no explicit commit
        /// here.
        /// </summary>
        private void UpdateQueryData(IOleDbHelper unicodeDB, string sql, object[] parameters)
        {
            unicodeDB.ExecuteNonQuery(sql, parameters);

            // need to commit sqlUpdate
            if (unicodeDB.IsOracle)
            {
                unicodeDB.ExecuteNonQuery("COMMIT");
            }
        }

        /// <summary>
        /// Creates a fresh translator, replacing any previous one. It loads the language first and
        /// then sets ConnectionString, both taken from the same helper.
        /// </summary>
        private void InstantiateIDAL(IOleDbHelper unicodeDB, int legacyLCID)
        {
            IDAL = new IDALRecordsetClass();
            IDAL.LoadLanguage(unicodeDB.ConnectionString, GetLegacyLanguage(unicodeDB, legacyLCID));
            IDAL.ConnectionString = unicodeDB.ConnectionString;
        }

        /// <summary>
        /// Drops the only reference to the translator, so any later translator call fails until
        /// InstantiateIDAL runs again.
        /// </summary>
        private void FreeIDAL()
        {
            IDAL = null;
        }

        /// <summary>
        /// The database type decides the mapping: Oracle always yields ENU whatever the LCID, while
        /// other databases look the LCID up in a table.
        /// </summary>
        private string GetLegacyLanguage(IOleDbHelper unicodeDB, int legacyLCID)
        {
            string result = "";
            if (unicodeDB.IsOracle)
            {
                result = GetOracleLanguage(legacyLCID);
            }
            else
            {
                result = GetSQLLanguage(legacyLCID);
            }

            return result;
        }

        /// <summary>
        /// The LCID is ignored, so every Oracle database is treated as ENU.
        /// </summary>
        private string GetOracleLanguage(int legacyLCID)
        {
            return "ENU";
        }

        /// <summary>
        /// Several LCIDs share one code; for example, 1031, 2055, 3079, 4103, 5127 and 66567 all
        /// return DEU. Any value not listed, such as 0 or 3081, falls through to ENU.
        /// </summary>
        private string GetSQLLanguage(int legacyLCID)
        {
            string language = "";
            switch (legacyLCID)
            {
                case 1028: language = "CHT"; break;
                case 1031: language = "DEU"; break;
                case 1034: language = "ESP"; break;
                case 1035: language = "ENU"; break;
                case 1036: language = "FRA"; break;
                case 1041: language = "JPN"; break;
                case 1042: language = "KOR"; break;
                case 1046: language = "PTB"; break;
                case 2052: language = "CHS"; break;
                case 2055: language = "DEU"; break;
                case 2058: language = "ESP"; break;
                case 2059: language = "ENU"; break;
                case 2060: language = "FRA"; break;
                case 2070: language = "PTB"; break;
                case 3076: language = "CHT"; break;
                case 3079: language = "DEU"; break;
                case 3082: language = "ESP"; break;
                case 3083: language = "ENU"; break;
                case 3084: language = "FRA"; break;
                case 4100: language = "CHS"; break;
                case 4103: language = "DEU"; break;
                case 4106: language = "ESP"; break;
                case 4107: language = "ENU"; break;
                case 4108: language = "FRA"; break;
                case 5124: language = "CHT"; break;
                case 5127: language = "DEU"; break;
                case 5130: language = "ESP"; break;
                case 5131: language = "ENU"; break;
                case 5132: language = "FRA"; break;
                case 6154: language = "ESP"; break;
                case 6155: language = "ENU"; break;
                case 6156: language = "FRA"; break;
                case 7178: language = "ESP"; break;
                case 8202: language = "ESP"; break;
                case 9226: language = "ESP"; break;
                case 10250: language = "ESP"; break;
                case 11274: language = "ESP"; break;
                case 12298: language = "ESP"; break;
                case 13322: language = "ESP"; break;
                case 14346: language = "ESP"; break;
                case 15370: language = "ESP"; break;
                case 16394: language = "ESP"; break;
                case 17418: language = "ESP"; break;
                case 18442: language = "ESP"; break;
                case 19466: language = "ESP"; break;
                case 20490: language = "ESP"; break;
                case 21514: language = "ESP"; break;
                case 66567: language = "DEU"; break;
                case 133124: language = "CHS"; break;
                case 135172: language = "CHS"; break;
                case 136196: language = "CHT"; break;
                case 197636: language = "CHT"; break;
                case 263185: language = "JPN"; break;
                default: language = "ENU"; break;
            }

            return language;
        }
    }
}
