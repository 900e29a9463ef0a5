/*
 * Returns a one-column table with the Computer_Idn of each CyviViaTable row whose ClientPath is
 * null.
 */
using CyviVia.DataServices;
using SLM.Interface;
using SLM.DAO.Tables;
using System.Data;

namespace SLM.DAO
{
    public class AgentDAO : BaseDAO
    {
        public DataTable GetUninstalledComputer()
        {
            string query = string.Format("select {1} from {0} where {2} is null"
                , CyviViaTable.TableName, CyviViaTable.Computer_Idn, CyviViaTable.ClientPath);
            DataTable udt = _database.ExecuteDataTable(query);
            return udt;
        }
    }
}
