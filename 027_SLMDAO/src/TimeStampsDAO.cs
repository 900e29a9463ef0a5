/*
 * Reads, overwrites and creates timestamp rows keyed by stamp type.
 */
using System;
using System.Data;
using SLM.DAO.Tables;

namespace SLM.DAO {
    public class TimeStampsDAO : BaseDAO {

        public DataRow GetTimeStamp(int type) {
            String strSelect = String.Format("select {0} from {1} where {2} = ?",
                               TimeStampsTable.TimeStamps, TimeStampsTable.TableName, TimeStampsTable.StampType);
            return _database.ExecuteRow(strSelect, new Object[]{type});
        }
        /// <summary>
        /// This is an update only: if no row has this type, nothing changes, so InsertTimeStamp
        /// must create the row first. Values bind as dt, then type, matching the set and where
        /// placeholders.
        /// </summary>
        public void SetTimeStamp(int type, DateTime dt) {
            String strUpdate = String.Format("update {0} set {1} = ? where {2} = ?",
                               TimeStampsTable.TableName, TimeStampsTable.TimeStamps, TimeStampsTable.StampType);
            _database.ExecuteNonQuery(strUpdate, new Object[]{dt, type});
        }

        public int InsertTimeStamp(int type, DateTime dt) {
            string[] columns = { TimeStampsTable.StampType, TimeStampsTable.TimeStamps };
            object[] values = { type, dt };
            return _database.ExecuteInsert(TimeStampsTable.TableName, columns, values);
        }
    }
}
