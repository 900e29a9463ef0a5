/*
 * Counts the rows in tableName whose column equals value; the table and column names go into the
 * SQL text unbound.
 */
namespace SLM.DAO
{
    public class DBHelperDAO : BaseDAO
    {
        public int GetDepencyObjectScalar(string tableName, string column, object value)
        { 
            string sql = string.Format("select count(*) from {0} where {1} = ?", tableName, column);
            return OptionalInt(_database.ExecuteScalar(sql, new object[] { value }));
        }
    }
}
