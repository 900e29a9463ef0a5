/*
 * Reads the name of one management-suite query by its id, as a single-column row.
 */
using System;
using System.Data;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    public class QueryDAO: BaseDAO {
        public DataRow GetQueryName(int queryID)
        {
            string strSql = string.Format("select {1} from {0} where {2} = ?", QueryTable.TableName, QueryTable.Name, QueryTable.Query_Idn);
            return _database.ExecuteRow(strSql, new Object[] { queryID });
        }

    }
}
