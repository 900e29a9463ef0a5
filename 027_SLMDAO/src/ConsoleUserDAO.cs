/*
 * Finds the lowest console user id whose rights equal adminRights exactly; min() without grouping
 * always yields one row, which holds NULL when no user matches.
 */
using System;
using System.Data;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    public class ConsoleUserDAO: BaseDAO {
        private const int adminRights = 2147483647;
        public DataRow GetAdministratorUserId() {
            String strSql = string.Format("select min({0}) as {0} from {1} where {2} = ?", ConsoleUserTable.ConsoleUser_Idn, ConsoleUserTable.TableName, ConsoleUserTable.Rights);
            return _database.ExecuteRow(strSql, new object[]{adminRights});
        }
    }
}
