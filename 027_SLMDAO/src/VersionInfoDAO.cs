/*
 * Stores, clears and lists component version rows in the EsidVersionInfo table. AddVersionInfo and
 * ClearAll catch any database error, log it and return false instead of throwing, so callers must
 * check the result. ClearAll deletes every row, with no condition. GetVersionInfo reads back
 * component, the four version parts, description and recver.
 */
using System;
using System.Data;

using CyviVia.ManagementSuite.Database;
using SLM.DAO.Tables;

namespace SLM.DAO {
    public class VersionInfoDAO : BaseDAO {               
        public bool AddVersionInfo(string[] columnName, object[] columnValue) {
            bool result = true;
            try {
                _database.ExecuteInsert(EsidVersionInfo.TableName, columnName, columnValue);
            } catch ( Exception ex ) {
                SLMLog.ErrLog("VersionInfoDAO.AddVersionInfo" + ex.Message);
                result = false;
            }
            return result;
        }

        public bool ClearAll() {
            bool bResult = true;
            try {
                string strDelete = String.Format("delete from {0}",EsidVersionInfo.TableName);
                _database.ExecuteNonQuery(strDelete);
            } catch ( Exception ex ) {
                SLMLog.ErrLog("VersionInfoDAO.ClearAll" + ex.Message);
                bResult = false;
            }
            return bResult;
        }

        public DataTable GetVersionInfo() {
            String strSql = "select {1}, {2}, {3}, {4}, {5}, {6}, {7} from {0}";
            string strSelect = String.Format(strSql, EsidVersionInfo.TableName, EsidVersionInfo.Component, EsidVersionInfo.VersionMajor, EsidVersionInfo.VersionMinor, EsidVersionInfo.VersionMaint, EsidVersionInfo.VersionBuild, EsidVersionInfo.Description, EsidVersionInfo.Recver);
            return _database.ExecuteDataTable(strSelect);
        }

    }
}
