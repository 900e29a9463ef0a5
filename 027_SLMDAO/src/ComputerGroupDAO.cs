/*
 * Manages computer groups that point either at a custom device group or at a management-suite
 * query, and reads the related query, user, computer and licence tables. Groups are added with a
 * name, a type and one member column, then changed or removed by id. GetComputerGroups joins each
 * group to its source for a display name. GetComputersInDALSALORQuery runs a query through the
 * management-suite query API to list matching computers.
 */
using System;
using System.Data;
using SLM.DAO.Tables;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using System.Linq;

namespace SLM.DAO {
    public class ComputerGroupDAO : BaseDAO {
        #region ComputerGroup CURD
        public DataTable GetComputersInDALSALORQuery(int queryID, int userID) {
            SLMLog.DebugLog("ComputerGroupDAO.GetComputersInDALSALORQuery begin:{0}", DateTime.Now);
            // Uses a fresh database object separate from _database, which finally always disposes,
            // even when DoQuery throws.
            CyviViaDatabase ldDatabase = CyviViaDatabase.GetFresh();
            try {
                CyviVia.ManagementSuite.Queries.Query query = new CyviVia.ManagementSuite.Queries.Query(ldDatabase, queryID);
                // Runs as userID and asks only for computer ID and device name; the first table of
                // the items is returned, or null when none were produced.
                query.DoQuery(userID, new string[] { CyviVia.ManagementSuite.Database.Bnf.Computer.ID, CyviVia.ManagementSuite.Database.Bnf.Computer.DeviceName });
                SLMLog.DebugLog("ComputerGroupDAO.GetComputersInDALSALORQuery end:{0}", DateTime.Now);
                if ( query.Items == null || query.Items.Tables == null ) {
                    return null;
                }
                return query.Items.Tables[0];
            } finally {
                if ( ldDatabase != null ) {
                    ldDatabase.Dispose();
                }
            }
        }

        public DataRow GetComputerGroupByID(int computerGroupID) {
            // {5} appears twice: it is the id column, both selected and compared with
            // computerGroupID.
            string strSql = "select {1}, {2}, {3}, {4}, {5} from {0} where  {5} = ?";
            string strSelect = String.Format(strSql, ComputerGroupTable.TableName,
                                ComputerGroupTable.GroupName, ComputerGroupTable.GroupType, ComputerGroupTable.DeviceGroupId, ComputerGroupTable.QueryId, ComputerGroupTable.SLM_ComputerGroup_Idn);
            return _database.ExecuteRow(strSelect, new object[] { computerGroupID });
        }

        public int AddComputerGroup4Devices(String groupName, int groupType, int groupID) {
            return Add(groupName, groupType, groupID, ComputerGroupTable.DeviceGroupId);
        }

        public int AddComputerGroup4Query(String groupName, int groupType, int groupID) {
            return Add(groupName, groupType, groupID, ComputerGroupTable.QueryId);
        }

        /// <summary>
        /// memberComlumn names the one column that receives groupID, DeviceGroupId or QueryId; the
        /// other column is not written.
        /// </summary>
        private int Add(String groupName, int groupType, int groupID, string memberComlumn) {
            string[] columns = { ComputerGroupTable.GroupName, ComputerGroupTable.GroupType, memberComlumn };
            object[] values = { groupName, groupType, groupID };
            return _database.ExecuteInsert(ComputerGroupTable.TableName, columns, values);
        }

        public void Update(string column, object value, int id) {
            _database.ExecuteUpdate(ComputerGroupTable.TableName, column, value, id);
        }

        public void Delete(int id) {
            _database.ExecuteDelete(ComputerGroupTable.TableName, id);
        }

        public void Update(string[] columns, object[] values, int id) {
            _database.ExecuteUpdate(ComputerGroupTable.TableName, columns, values, id);
        }
        #endregion

        /// <summary>
        /// Type 2 groups join the custom group table through DeviceGroupId, and type 0 groups join
        /// the query table through QueryId; each side adds the source name as DALSALORDeviceFilterName.
        /// Inner joins drop other types and groups whose source row is missing, and union removes
        /// duplicate rows.
        /// </summary>
        public DataTable GetComputerGroups() {
            //Static Group
            string strSql = "(select cmg.*, csg.{5} as {6} from {0} cmg, {1} csg where cmg.{2} = 2 and cmg.{3} = csg.{4})";
            string strDevicGroup = String.Format(strSql, ComputerGroupTable.TableName, CustomGroupTable.TableName,
                                    ComputerGroupTable.GroupType, ComputerGroupTable.DeviceGroupId, CustomGroupTable.CustomGroup_Idn,
                                    CustomGroupTable.Name, ComputerGroupTable.DALSALORDeviceFilterName);
            //Dynamic Group
            string strSql2 = "(select cmg.*, q.{5} as {6} from {0} cmg, {1} q where cmg.{2} = 0 and cmg.{3} = q.{4})";
            string strQuery = String.Format(strSql2, ComputerGroupTable.TableName, QueryTable.TableName,
                                ComputerGroupTable.GroupType, ComputerGroupTable.QueryId, QueryTable.Query_Idn,
                                QueryTable.Name, ComputerGroupTable.DALSALORDeviceFilterName);
            string strSqlAll = strDevicGroup + " union " + strQuery;
            return _database.ExecuteDataTable(strSqlAll);
        }

        public DataTable GetAllQuery() {
            //Only select some certain Queries form DALSALOR, which have the non-null SourceCore
            //This is different to the DALSALOR console, which has extra queries from reflector group, deploy group, license group
            String strSelectQuery = String.Format("select {1}, {2} from {0} where {3} is not null",
                                    QueryTable.TableName, QueryTable.Query_Idn, QueryTable.Name, QueryTable.SourceCore);

            return _database.ExecuteDataTable(strSelectQuery);
        }

        public DataRow GetUser(Int32 userID) {
            String strSql = string.Format("select * from ConsoleUser where ConsoleUser_Idn = ?");
            return _database.ExecuteRow(strSql, new Object[] { userID });
        }

        public DataTable GetAllComputers() {

            String strSelectSql = String.Format("select * from {0}", ComputerTable.TableName);
            return _database.ExecuteDataTable(strSelectSql);
        }

        public DataTable GetComputerGroupsByLicenseGroup(int licenseGroupId) {
            // The inner select collects the licences linked to licenseGroupId through
            // CustomGroup_Idn. The outer select returns each distinct computer group of those
            // licences. Example: licences 4 and 7 both using group 3 give one row, 3.
            string strSql = string.Format("select {0} from {1} where {2} = ?",
                                        LicenseGroupingRefTable.SoftwareLicense_Idn, LicenseGroupingRefTable.TableName, LicenseGroupingRefTable.CustomGroup_Idn);

            string strSelect = "select distinct {0} from {1} where {2} in ({3})";
            String strSelectDALSALORQuery = string.Format(strSelect,
                                        SoftwareLicenseTable.ComputerGroup_Idn, SoftwareLicenseTable.TableName, SoftwareLicenseTable.SoftwareLicense_Idn, strSql);

            return _database.ExecuteDataTable(strSelectDALSALORQuery, new object[] { licenseGroupId });
        }

    }
}
