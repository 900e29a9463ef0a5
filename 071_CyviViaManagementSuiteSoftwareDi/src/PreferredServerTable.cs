/*
 * Reads preferred-server names and their IP address ranges, either for all servers, for the
 * servers matching one address, or for one server by name. The constructor keeps nothing, and
 * every query runs on DB.db.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    using System;
    using CyviVia.ManagementSuite.Data;
    using CyviVia.ManagementSuite.Database;
    using System.Data;

    public class PreferredServerTable
    {
        public PreferredServerTable(string connectionString)
        {
        }

        /// <summary>
        /// Gets all Server names and IP address ranges
        /// </summary>
        /// <returns>Returns a datatable with column Name,IPAddressStart, IPAddressEnd</returns>
        public DataTable GetAllNamesAndAddressRanges()
        {
            string sql = SqlLibrary.Get(DB.db, Sql.GetAllPreferredServerNamesAndIPAddressRanges);
            return DB.db.ExecuteDataTable(sql);
        }

        public DataTable GetAllForIpAddress(string ipAddress)
        {
            // The address is bound twice, as the statement expects.
            return DB.db.ExecuteDataTableP(SqlLibrary.Get(DB.db, Sql.GetAllPreferredServersWithIPAddress), ipAddress, ipAddress);
        }

        public DataTable GetDataForSpecificServer(string serverName)
        {
            // The name is upper-cased before binding, so callers may pass it in any case.
            return DB.db.ExecuteDataTableP(SqlLibrary.Get(DB.db, Sql.GetPreferredServerByName), serverName.ToUpper());
        }
    }
}
