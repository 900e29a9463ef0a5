/*
 * Looks up SQL text by statement identifier for the engine behind a database connection, and
 * builds lists of question-mark placeholders for parameterised queries. Get chooses an
 * engine-specific query set first and falls back to a generic set, so a statement only needs an
 * engine-specific entry where its text must differ.
 */
using System;

namespace CyviVia.SWD.Package.Data
{
    /// <summary>
    /// SqlLibrary is the master library of SQL statements.
    /// Each database type maintains a Sql type and queries
    /// are returned based on the database type and the enumerated
    /// Sql type.
    /// 
    /// If a new SQL statement needs to be added, add it to the Sql
    /// enumerated type then add new types to the corresponding enumerated
    /// compatibility types. All of the types are in one large file to clean up
    /// references and cruft in the code.
    /// </summary>
    public class SqlLibrary
    {
        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private SqlLibrary()
        {
        }

        /// <summary>
        /// OleDb connections read from the Orale set and SqlClient from SqlServer; any other
        /// database type matches no case and leaves sql null, so it goes straight to the generic
        /// set.
        /// </summary>
        public static string Get(CyviVia.ManagementSuite.Database.Database database, Sql sqlIndex)
        {
            string sql = null;
            switch (database.DatabaseType)
            {
                case CyviVia.ManagementSuite.Database.DatabaseType.OleDb:
                    sql = SqlQueries.GetQuery(SqlCompatibility.Orale, sqlIndex);
                    break;
                case CyviVia.ManagementSuite.Database.DatabaseType.SqlClient:
                    sql = SqlQueries.GetQuery(SqlCompatibility.SqlServer, sqlIndex);
                    break;
            }
            // A statement missing from the engine-specific set also falls back to Generic, and if
            // Generic lacks it too an exception is thrown, so callers never receive null.
            if (sql == null)
            {
                sql = SqlQueries.GetQuery(SqlCompatibility.Generic, sqlIndex);
                if (sql == null)
                {
                    throw new SqlNotFoundException();
                }
            }
            return sql;
        }

        /// <summary>
        /// Appends one "?," per count and trims the final comma, so count 3 gives "?,?,?"; a count
        /// of zero or less never enters the loop and returns null.
        /// </summary>
        public static string BuildQuestionMarkStringByNumber(int count)
        {
            string retVal = null;
            while (count > 0)
            {
                retVal += "?,";
                count--;
            }
            if (retVal != null)
            {
                retVal = retVal.TrimEnd(',');
            }

            return retVal;
        }
    }
}
