/*
 * Reads and writes user-defined groups and their memberships through the inherited _database, with
 * each group set up for either the products branch or the license branch. The instance's group
 * type decides which member table, reference table and columns the element methods use.
 * Group-level methods work on the custom group table alone, and Rename and SetParentGroup both
 * route through Update. Most methods log failures and return false, -1 or null. AddCustomGroup,
 * GetQueryInGroup and the two product queries have no catch, so their exceptions reach the caller.
 */
using System;
using System.Data;
using CyviVia.DataServices;

using SLM.DAO.Tables;
namespace SLM.DAO
{
    public class CustomGroupingDAO : BaseDAO
    {
        /// <summary>
        /// Set once by a constructor and never changed; it chooses the switch branch in every
        /// element property and is bound as the type parameter in GetRootCustomGroupOfUser and
        /// GetEmptyLicenseGroup.
        /// </summary>
        private int customGroupType;

        private const int LICENSE_GROUP_TYPE = 1200;
        /// <summary>
        /// Each of the five properties below maps customGroupType to a table or column name. The
        /// value 16 selects the product tables and LICENSE_GROUP_TYPE selects the license tables.
        /// Any other type throws, so an instance must be built with one of these two values before
        /// any element method can succeed.
        /// </summary>
        public string ElementTable_TableName
        {
            get
            {
                switch (customGroupType)
                {
                    case 16:
                        return ProductTable.TableName;
                    case LICENSE_GROUP_TYPE:
                        return SoftwareLicenseTable.TableName;
                    default:
                        throw new Exception("Get ElementObjectTable for CustomGroup Error!");
                }
            }
        }

        public string ElementTable_IdnColumnName
        {
            get
            {
                switch (customGroupType)
                {
                    case 16:
                        return ProductTable.Product_Idn;
                    case LICENSE_GROUP_TYPE:
                        return SoftwareLicenseTable.SoftwareLicense_Idn;
                    default:
                        throw new Exception("Get ElementObjectTable for CustomGroup Error!");
                }
            }
        }

        public string GroupRef_TableName
        {
            get
            {
                switch (customGroupType)
                {
                    case 16:
                        return ProdGroupingRefTable.TableName;
                    case LICENSE_GROUP_TYPE:
                        return LicenseGroupingRefTable.TableName;
                    default:
                        throw new Exception("Get ElementObjectTable for CustomGroup Error!");

                }
            }
        }

        public string GroupRef_ColumnName_CustomGroupID
        {
            get
            {
                switch (customGroupType)
                {
                    case 16:
                        return ProdGroupingRefTable.CustomGroup_Idn;
                    case LICENSE_GROUP_TYPE:
                        return LicenseGroupingRefTable.CustomGroup_Idn;
                    default:
                        throw new Exception("Get ElementObjectTable for CustomGroup Error!");

                }
            }
        }

        /// <summary>
        /// Names the member-id column in the reference table, which differs by branch: Element_Idn
        /// for products, SoftwareLicense_Idn for licenses.
        /// </summary>
        public string GroupRef_ColumnName_ElementID
        {
            get
            {
                switch (customGroupType)
                {
                    case 16:
                        return ProdGroupingRefTable.Element_Idn;
                    case LICENSE_GROUP_TYPE:
                        return LicenseGroupingRefTable.SoftwareLicense_Idn;
                    default:
                        throw new Exception("Get ElementObjectTable for CustomGroup Error!");

                }
            }
        }

        public CustomGroupingDAO(int type)
        {
            customGroupType = type;
        }

        /// <summary>
        /// Type -1 makes all five element properties throw. GetElementList, AddElement,
        /// RemoveElement and DeleteAllElements then only log and return null, -1 or false. Methods
        /// that touch only the custom group table still run.
        /// </summary>
        public CustomGroupingDAO()
        {
            customGroupType = -1;
        }

        /// <summary>
        /// 更新组信息
        /// </summary>
        public bool Update(string[] columns, object[] values, int id)
        {
            bool result = false;
            try
            {
                _database.ExecuteUpdate(CustomGroupTable.TableName, columns, values, id);
                result = true;
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.Update exception " + e.ToString());
            }
            return result;
        }

        /// <summary>
        /// 添加CustomGroup
        /// </summary>
        public int AddCustomGroup(string[] columns, object[] values)
        {
            return _database.ExecuteInsert(CustomGroupTable.TableName, columns, values);
        }

        /// <summary>
        /// 重命名
        /// </summary>
        public bool Rename(int id, string newName)
        {
            bool result = false;
            if (id < 0)
            {
                return result;
            }
            DataRow row = GetCustomGroupById(id);
            if (row == null)
            {
                return result;
            }
            string[] cols = { CustomGroupTable.Name };
            object[] vals = { newName };

            return Update(cols, vals, id);
        }

        /// <summary>
        /// 删除组
        /// </summary>
        public bool Delete(int groupID)
        {
            bool result = false;
            if (groupID < 0)
            {
                return result;
            }
            try
            {
                string sql = string.Format("delete from {0} where {1} = ?", CustomGroupTable.TableName,
                                         CustomGroupTable.CustomGroup_Idn);
                _database.ExecuteNonQuery(sql, groupID);
                result = true;
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ComplianceGroupDAO.DeleteComplianceGroup exception " + e.ToString());
            }
            return result;
        }

        /// <summary>
        /// 根据组主键获取组数据
        /// </summary>
        public DataRow GetCustomGroupById(int groupIdn)
        {
            if (groupIdn <= 0)
            {
                return null;
            }
            string sql;
            DataRow row;
            try
            {
                sql = string.Format("select * from {0} where {1} = ?", CustomGroupTable.TableName,
                                    CustomGroupTable.CustomGroup_Idn);
                row = _database.ExecuteRow(sql, groupIdn);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetProductGroupById exception " + e.ToString());
                return null;
            }
            return row;
        }

        /// <summary>
        /// 得到指定用户的根组
        /// </summary>
        public DataRow GetRootCustomGroupOfUser(int consoleUserIdn)
        {
            if (consoleUserIdn < 0)
            {
                return null;
            }
            string sql;
            DataRow row;
            try
            {
                sql = string.Format("select * from {0} where {1} is null and {2} = ? and {3} = ?",
                                     CustomGroupTable.TableName,
                                     CustomGroupTable.ParentCustomGroup_Idn,
                                     CustomGroupTable.Type,
                                     CustomGroupTable.ConsoleUser_Idn);
                row = _database.ExecuteRow(sql, customGroupType, consoleUserIdn);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetRooProductGroupOfUser exception " + e.ToString());
                return null;
            }
            return row;
        }


        /// <summary>
        /// The type comes from the parameter, not from customGroupType. Under SQL null rules a null
        /// parent never satisfies "&lt;&gt; 0", so root groups are left out and only groups with a
        /// non-null, non-zero parent are returned, as id and name columns.
        /// </summary>
        public DataTable GetAllCustomProductGroup(int typeProductGroup)
        {
            string sql;
            DataTable dataTable;
            try
            {
                sql = string.Format("select {1},{2} from {0} where {3} <> 0 and  {4} = ?"
                    , CustomGroupTable.TableName
                    , CustomGroupTable.CustomGroup_Idn
                    , CustomGroupTable.Name
                    , CustomGroupTable.ParentCustomGroup_Idn
                    , CustomGroupTable.Type);

                dataTable = _database.ExecuteDataTable(sql, typeProductGroup);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetChildGroups exception " + e.ToString());
                return null;
            }
            return dataTable;
        }

        /// <summary>
        /// Returns id and name of non-root groups of this instance's type that have no row in the
        /// license reference table. The license reference table is used whatever the type. For type
        /// LICENSE_GROUP_TYPE, a group with parent 5 and no license references is listed; a root
        /// group is not.
        /// </summary>
        public DataTable GetEmptyLicenseGroup()
        {
            string sql;
            DataTable dataTable;
            try
            {
                sql = string.Format("select cg.{1},cg.{2} from {0} cg where {1} not in (select {6} from {5}) and  {3} = ? and {4} is not null"
                    , CustomGroupTable.TableName
                    , CustomGroupTable.CustomGroup_Idn
                    , CustomGroupTable.Name
                    , CustomGroupTable.Type
                    , CustomGroupTable.ParentCustomGroup_Idn
                    , LicenseGroupingRefTable.TableName
                    , LicenseGroupingRefTable.CustomGroup_Idn);

                dataTable = _database.ExecuteDataTable(sql, customGroupType);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetChildGroups exception " + e.ToString());
                return null;
            }
            return dataTable;
        }


        /// <summary>
        /// 获取某组下的直接子组
        /// </summary>
        public DataTable GetChildGroups(int parentGroupID)
        {
            string sql;
            DataTable dataTable;
            try
            {
                sql = string.Format("select * from {0} where {1} = ?",
                                    CustomGroupTable.TableName,
                                    CustomGroupTable.ParentCustomGroup_Idn);
                dataTable = _database.ExecuteDataTable(sql, parentGroupID);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetChildGroups exception " + e.ToString());
                return null;
            }
            return dataTable;
        }

        /// <summary>
        /// Picks member rows through the type-selected tables. For LICENSE_GROUP_TYPE it selects
        /// software license rows whose SoftwareLicense_Idn appears in the license reference table
        /// for groupID. Because it matches with IN, a member referenced twice still appears once.
        /// </summary>
        public DataTable GetElementList(int groupID)
        {
            string sql;
            DataTable dataTable;
            try
            {
                sql = string.Format("select * from {0} where {1} in (select {2} from {3} where {4} = ?)",
                    ElementTable_TableName,
                    ElementTable_IdnColumnName,
                    GroupRef_ColumnName_ElementID,
                    GroupRef_TableName,
                    GroupRef_ColumnName_CustomGroupID);

                dataTable = _database.ExecuteDataTable(sql, groupID);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ProductGroupingDAO.GetProductList() exception " + e.ToString());
                return null;
            }
            return dataTable;
        }

        /// <summary>
        /// 向组引用表中插入一条新纪录
        /// </summary>
        public int AddElement(string[] columns, object[] values)
        {
            try
            {
                return _database.ExecuteInsert(GroupRef_TableName, columns, values);
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("CustomGroupingDAO.AddElement exception :" + e.ToString());
            }
            return -1;
        }

        /// <summary>
        /// 从组中删除某个元素
        /// </summary>
        public bool RemoveElement(int groupID, int elementID)
        {
            bool result = false;
            try
            {
                string sql = string.Format("delete from {0} where {1} = ? and {2} = ?", GroupRef_TableName,
                                           GroupRef_ColumnName_CustomGroupID, GroupRef_ColumnName_ElementID);
                _database.ExecuteNonQuery(sql, groupID, elementID);
                result = true;
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ComplianceGroupDAO.DeleteComplianceGroup exception " + e.ToString());

            }
            return result;
        }


        /// <summary>
        /// 清空该组下的所有元素
        /// </summary>
        public bool DeleteAllElements(int groupID)
        {
            bool result = false;
            try
            {
                string sql = string.Format("delete from {0} where {1} = ?", GroupRef_TableName,
                                           GroupRef_ColumnName_CustomGroupID);
                _database.ExecuteNonQuery(sql, groupID);
                result = true;
            }
            catch (Exception e)
            {
                SLM.Diagnostics.SLMLog.ErrLog("ComplianceGroupDAO.DeleteAllElements exception " + e.ToString());
            }
            return result;
        }


        /// <summary>
        /// 设置childGroupID的父组的ID
        /// </summary>
        public bool SetParentGroup(int parentGroupID, int childGroupID)
        {
            if (parentGroupID <= 0 || childGroupID <= 0)
            {
                return false;
            }
            string[] cols = { CustomGroupTable.ParentCustomGroup_Idn };
            object[] vals = { parentGroupID };

            return Update(cols, vals, childGroupID);
        }

        /// <summary>
        /// 得到组下的查询
        /// </summary>
        public DataTable GetQueryInGroup(int groupID)
        {
            string sql;
            DataTable dataTable;
            sql = string.Format(
                    "select q.{2}, q.{3} " +
                    "from {0} q, {1} cgq " +
                    "where q.{2} = cgq.{4} and cgq.{5} = ?",
                    QueryTable.TableName,
                    CustomGroupQueryTable.TableName,
                    QueryTable.Query_Idn,
                    QueryTable.Name,
                    CustomGroupQueryTable.Member_Idn,
                    CustomGroupQueryTable.CustomGroup_Idn
                    );
            dataTable = _database.ExecuteDataTable(sql, groupID);
            return dataTable;
        }


        /// <summary>
        /// 得到组下的产品
        /// </summary>
        public DataTable GetProductsByProductGroupId(int groupId)
        {
            string sql;
            DataTable dataTable;
            sql = string.Format(
                    "select p.* from {0} p, {1} pgr where p.{2} = pgr.{3} and pgr.{4} = ? order by pgr.{5} asc",
                    ProductTable.TableName,
                    ProdGroupingRefTable.TableName,
                    ProductTable.Product_Idn,
                    ProdGroupingRefTable.Element_Idn,
                    ProdGroupingRefTable.CustomGroup_Idn,
                    ProdGroupingRefTable.ComplianceOrder
                    );
            dataTable = _database.ExecuteDataTable(sql, groupId);
            return dataTable;
        }

        /// <summary>
        /// Same join and ordering as GetProductsByProductGroupId, but it returns only the product
        /// id, DALSALORProduct, DataSourceType and the ComplianceOrder value from the reference row.
        /// Format index {2} and {5} both name Product_Idn.
        /// </summary>
        public DataTable GetProductsOfProductGroup(int groupId)
        {
            string sql;
            DataTable dataTable;
            sql = string.Format(
                    @"select p.{5}, p.{6}, p.{7}, pgr.{8} 
                                         from {0} p, {1} pgr 
                                         where p.{2} = pgr.{3} and pgr.{4} = ?
                                         order by pgr.{8} asc",
                    ProductTable.TableName,
                    ProdGroupingRefTable.TableName,
                    ProductTable.Product_Idn,
                    ProdGroupingRefTable.Element_Idn,
                    ProdGroupingRefTable.CustomGroup_Idn,
                    ProductTable.Product_Idn,
                    ProductTable.DALSALORProduct,
                    ProductTable.DataSourceType,
                    ProdGroupingRefTable.ComplianceOrder
                    );
            dataTable = _database.ExecuteDataTable(sql, groupId);
            return dataTable;
        }



    }



}
