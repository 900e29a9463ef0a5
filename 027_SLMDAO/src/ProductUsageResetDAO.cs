/*
 * Clears the recorded usage columns of FileInfoInstance rows, either for one file on one computer
 * or for every file on a computer. Failures are reported as a false return value instead of an
 * exception.
 */
using CyviVia.DataServices;
using SLM.DAO.Tables;

namespace SLM.DAO
{
	/// <summary>
	/// ProductUsageResetDAO
	/// </summary>
	public class ProductUsageResetDAO : BaseDAO
	{
        /// <summary>
        /// Shared UPDATE prefix that sets six usage columns to NULL; each overload appends its own
        /// WHERE clause, and running it without one would clear every row in the table.
        /// </summary>
        private string preResetSql = string.Format(
            "UPDATE {0} SET {1} = NULL, {2} = NULL, {3} = NULL, {4} = NULL, {5} = NULL, {6} = NULL ",
            FileInfoInstanceTable.TableName,
            FileInfoInstanceTable.SCM_TotalSessionTime,
            FileInfoInstanceTable.SCM_SessionCount,
            FileInfoInstanceTable.SCM_SessionsDenied,
            FileInfoInstanceTable.SCM_LastUser,
            FileInfoInstanceTable.SCM_LastSessionTime,
            FileInfoInstanceTable.SCM_LastSessionStart);


        public bool ResetUsageCore(int computerID, int fileID)
        {
            // Values bind by position to the two ? marks, so the array must list computerID before
            // fileID to match the WHERE clause.
            string sql = string.Format("{0} WHERE {1} = ? AND {2} = ?", preResetSql, 
                        FileInfoInstanceTable.Computer_Idn, FileInfoInstanceTable.FileInfo_Idn, fileID.ToString());
            bool ret = true;

            try
            {
                _database.ExecuteNonQuery(sql, new object[] { computerID, fileID});
            }
            catch
            {
                // Any exception is swallowed here and surfaces only as false.
                ret = false;
            }

            return ret;
        }

        public bool ResetUsageCore(int computerID)
        {
            string sql = string.Format("{0} WHERE {1} = ?", preResetSql, FileInfoInstanceTable.Computer_Idn);
            bool ret = true;

            try
            {
                _database.ExecuteNonQuery(sql, new object[] { computerID });
            }
            catch
            {
                ret = false;
            }

            return ret;
        }
	}
}
