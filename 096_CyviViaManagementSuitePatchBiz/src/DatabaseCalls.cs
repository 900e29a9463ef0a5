/*
 * The data layer calls this library makes in forms CyviVia.ManagementSuite.Database writes under
 * other signatures: each hands on to the written one.
 */
using System.Collections;

namespace CyviVia.ManagementSuite.PatchBiz
{
    internal static class DatabaseCalls
    {
        /// <summary>The values of parms fill the ? markers in order; timeout is in seconds.</summary>
        public static int ExecuteNonQuery(this Database.Database db, string sql, int timeout, ArrayList parms)
        {
            return db.ExecuteNonQueryP(sql, timeout, parms.ToArray());
        }

        /// <summary>The text as a quoted SQL string literal.</summary>
        public static string PrepToString(this Database.Database db, string value)
        {
            return "'" + (value ?? "").Replace("'", "''") + "'";
        }
    }
}
