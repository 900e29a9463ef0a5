/*
 * Reads and writes software license rows and the tables linked to them: products, manufacturers,
 * computer groups, license groups and compliance results. Every method builds one SQL text, mostly
 * by filling table and column names from the table classes into string.Format slots, and runs it
 * through the inherited _database object. Values are passed as positional '?' parameters, so the
 * order of the arguments must match the order of the '?' marks in the final text. Only
 * SaveLicenses opens its own transaction; the other writes run as single statements. The Remove*
 * methods clear one license's rows from the dependent tables, and RemoveAllUnlicensedProduct must
 * run before RemoveAllLicenseUnitRefForLicense.
 */
using System;
using System.Data;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.Database;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    /// <summary>
    /// Holds no state of its own; every query goes through the _database field it gets from
    /// BaseDAO, so calls share whatever connection and transaction that object holds.
    /// </summary>
    public class SoftwareLicenseDAO : BaseDAO
    {
        /// <summary>
        /// Add a new product license into the data storage(database) according to user input
        /// </summary>
        /// <param name="columns">column names</param>
        /// <param name="values">column values</param>
        /// <returns>Result of the insert</returns>
        public int AddProductLicense(string[] columns, object[] values)
        {
            // columns and values are parallel arrays: values[k] is stored in columns[k]. Unlike
            // SaveLicenses, the values are not passed through PrepDBValues here, so an empty
            // string is passed on as an empty string.
            return _database.ExecuteInsert(SoftwareLicenseTable.TableName, columns, values);
        }

        public DataTable GetAllPriProductManufacturer()
        {
            // Slot map: {0} license table, {1} its primary product column, {2} manufacturer table,
            // {3} manufacturer name, {4} manufacturer id, {5} product table, {6} product id, {7}
            // the product's manufacturer id. The comma joins are inner joins, so a license whose
            // primary product or that product's manufacturer has no matching row is left out.
            string sSql = string.Format(@"select li.{1}, mf.{3} 
                          from 
                          {0} li, {2} mf, {5} prod
                          where 
                          li.{1} = prod.{6} and prod.{7} = mf.{4} ",
                         SoftwareLicenseTable.TableName,
                         SoftwareLicenseTable.PrimaryProductAssociation, 
                         ManufacturerTable.TableName, 
                         ManufacturerTable.Name,
                         ManufacturerTable.Manufacturer_Idn,
                         ProductTable.TableName,
                         ProductTable.Product_Idn,
                         ProductTable.Manufacturer_Idn);

            // Each row pairs a license's primary product id with the manufacturer name. A product
            // linked by several licenses appears once per license.
            return _database.ExecuteDataTable(sSql);
        }

        public bool SaveLicenses(DataTable licenses)
        {
            bool bRetVal = false;

            // The column names are read once from the table schema and reused for every row. This
            // means every row is inserted with the full column set of the DataTable, so its column
            // names must match columns of the license table.
            int columns = licenses.Columns.Count;
            string[] column_names = new string[columns];

            // Iterate the table getting the data out and saving it
            int i = 0;
            foreach (DataColumn column in licenses.Columns)
            {
                column_names[i++] = column.ColumnName;
            }


            // All rows are inserted inside one transaction. Either every row is saved, or an
            // exception in any insert rolls back the rows already inserted in this call.
            _database.BeginTransaction();
            try
            {

                foreach (DataRow row in licenses.Rows)
                {

                    object[] values = new object[column_names.Length];
                    for (int j = 0; j < column_names.Length; j++)
                    {
                        // Reading by name gives DBNull.Value for an empty cell. That is not a
                        // string, so PrepDBValues leaves it as it is.
                        values[j] = row[column_names[j]];
                    }

                    _database.ExecuteInsert(SoftwareLicenseTable.TableName, column_names, PrepDBValues(values));

                }

                // The flag is set before the commit. If CommitTransaction throws, the catch block
                // still sets it back to false.
                bRetVal = true;
                _database.CommitTransaction();
            }
            catch (Exception)
            {
                // The exception is not passed on. The caller only learns of the failure through
                // the false return value. An empty DataTable inserts nothing and still returns
                // true.
                _database.RollbackTransaction();
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Change all empty string to null
        /// </summary>
        /// <param name="values">Array of database values</param>
        /// <returns>The same array with empty strings replaced by null</returns>
        private Object[] PrepDBValues(Object[] values)
        {
            // The array is changed in place and the same reference is returned. The caller's
            // values array therefore also holds nulls afterwards. Example: { "A", "", 5 } becomes
            // { "A", null, 5 }.
            for (int i = 0; i < values.Length; i++)
            {
                // Only the exact empty string is matched. A string of spaces such as " " is kept.
                if (values[i] is string && string.Empty == (string)values[i])
                {
                    values[i] = null;
                }
            }

            return values;
        }

        /// <summary>
        /// Method to get SoftwareLicense by spefific ID
        /// </summary>
        /// <param name="nSoftwareLicenseIdn">SoftwareLicense ID</param>
        /// <returns>One datarow contains the appoint software license</returns>
        public DataRow GetSoftwareLicenseByIdn(int nSoftwareLicenseIdn)
        {
            string sSql = string.Format(@"select * from {0} where {1} = ?", SoftwareLicenseTable.TableName, SoftwareLicenseTable.SoftwareLicense_Idn);
            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = nSoftwareLicenseIdn;
            // The one id fills the single '?' in the where clause.
            return _database.ExecuteRow(sSql, values);
        }

        /// <summary>
        /// Get all the software licene from database with their computer group name
        /// </summary>
        /// <returns>One datatable contains all the software license object from database</returns>
        public DataTable GetAllSoftwareLicense()
        {
            string sSql = string.Empty;

            // The left join keeps licenses whose computer group id matches no group row. For those
            // licenses the group name column is null.
            sSql = string.Format(@"select sl.*, cg.{0} from {1} sl left join {2} cg on sl.{3} = cg.{4}",
                    ComputerGroupTable.GroupName,
                    SoftwareLicenseTable.TableName,
                    ComputerGroupTable.TableName,
                    SoftwareLicenseTable.ComputerGroup_Idn,
                    ComputerGroupTable.SLM_ComputerGroup_Idn);

            return _database.ExecuteDataTable(sSql);
        }

        /// <summary>
        /// Get all the distinct vendor from database
        /// </summary>
        /// <returns>One datatable which has one coloumn, the vendor</returns>
        public DataTable GetAllSoftwareLicenseVendors()
        {
            // The same Reseller column fills both slots. The result is one column of distinct
            // values in sorted order. Licenses with no reseller add a single null row.
            string sSql = string.Format("select distinct({1}) from {0} order by {1}", SoftwareLicenseTable.TableName, SoftwareLicenseTable.Reseller);
            return _database.ExecuteDataTable(sSql);
        }

        /// <summary>
        /// Get all the software licenses whose primary product association is not valid
        /// </summary>
        /// <returns>One datatable which contains the licenses without a valid primary product</returns>
        public DataTable GetSoftwareLicenseWithInvalidPrimaryProduct()
        {
            string sSql = string.Format(@"select * from {0} where {1} <= ?", SoftwareLicenseTable.TableName, SoftwareLicenseTable.PrimaryProductAssociation);
            // The single argument 0 fills the '?'. This returns licenses whose primary product id
            // is zero or negative. A null association fails the comparison and is not returned.
            return _database.ExecuteDataTable(sSql, 0);
        }

        /// <summary>
        /// Get All SoftwareLicense and the product attribut, which the license assoiciate with
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetAllSoftwareLicenseWithProductManufacturerName()
        {
            // Only the computer group join is a left join. The product and manufacturer joins are
            // inner comma joins, so licenses without a matching product and manufacturer are
            // dropped. The manufacturer name is returned under the Name_Alias column name, so it
            // does not clash with another column called Name.
            string sSQL = @"select sl.*, cg.{0}, m.{1}, m.{2} as {3}
                                         from {4} sl left join {5} cg on sl.{6} = cg.{7}, 
                                              {8} p, 
                                              {9} m 
                                         where p.{10} = sl.{11} and p.{12} = m.{1}";

            // Arguments are listed in slot order 0 to 12. Slot {1}, the manufacturer id, is used
            // both in the select list and in the last join condition.
            sSQL = string.Format(
                sSQL,
                ComputerGroupTable.GroupName,
                ManufacturerTable.Manufacturer_Idn,
                ManufacturerTable.Name,
                ManufacturerTable.Name_Alias,
                SoftwareLicenseTable.TableName,
                ComputerGroupTable.TableName,
                SoftwareLicenseTable.ComputerGroup_Idn,
                ComputerGroupTable.SLM_ComputerGroup_Idn,
                ProductTable.TableName,
                ManufacturerTable.TableName,
                ProductTable.Product_Idn,
                SoftwareLicenseTable.PrimaryProductAssociation,
                ProductTable.Manufacturer_Idn
                );

            return _database.ExecuteDataTable(sSQL);

        }

        /// <summary>
        /// Method to get SoftwareLicense by specific serial number
        /// </summary>
        /// <param name="strSoftwareLicenseSerialNumber">SoftwareLicense serial number</param>
        /// <returns>One datarow contains the appoint software license</returns>
        public DataRow GetSoftwareLicense(string strSoftwareLicenseSerialNumber)
        {
            string sSql = string.Format(@"select * from {0} where {1} = ?", SoftwareLicenseTable.TableName, SoftwareLicenseTable.SerialNumber);
            int nIndex = 0;
            object[] values = new object[1];
            // The serial number is bound as a parameter and never placed into the SQL text.
            values[nIndex] = strSoftwareLicenseSerialNumber;
            return _database.ExecuteRow(sSql, values);
        }

        /// <summary>
        /// Handle 'Migrate Data', add a new group type to CustomGroupTypeEnume table
        /// </summary>
        /// <param name="newTypeNumber">new type number</param>
        /// <param name="typeName">new type name</param>
        public void AddNewGroupTypeToCustomGroupTypeEnumTable(int newTypeNumber, string typeName)
        {
            // The two values fill the '?' marks in column order: type number first, then name.
            // GetLicenseGroupType counts rows with the same pair, so it can tell whether such a
            // row already exists.
            string sSql = string.Format(@"insert into {0}({1},{2}) values(?,?)", CustomGroupTypeEnumTable.TableName, CustomGroupTypeEnumTable.Type, CustomGroupTypeEnumTable.Name);
            int nIndex = 0;
            object[] values = new object[2];
            values[nIndex] = newTypeNumber; nIndex++;
            values[nIndex] = typeName;
            _database.ExecuteNonQuery(sSql, values);
        }

        /// <summary>
        /// Handle 'Migrate Data', Migrate License Group to a new type number
        /// </summary>
        /// <param name="newType">new type</param>
        /// <param name="originalType">original type</param>
        /// <param name="rootNodeName">name of the root group</param>
        public void MigrateLicenseGroupToNewTypeNumber(int newType, int originalType, string rootNodeName)
        {
            // Changes the type of the group named rootNodeName, and of groups whose parent is such
            // a group, but only where the type is still originalType. Only one level below the
            // root is reached. Example: root "R" (id 10), child id 11 with parent 10, grandchild
            // with parent 11. All three have originalType, but only 10 and 11 are changed.
            string sSql = string.Format(@"update {0} set {1} = ? 
                  where 
                  {1} = ? 
                  and 
                  (
                    ({2} = ?) 
                    or 
                    (
                        {3} 
                        in 
                        (select {4} from {0} where {2} = ?)
                    ) 
                   )",
                CustomGroupTable.TableName,
                CustomGroupTable.Type,
                CustomGroupTable.Name,
                CustomGroupTable.ParentCustomGroup_Idn,
                CustomGroupTable.CustomGroup_Idn
                );

            // Four '?' marks need four values in this order: new type (set), original type
            // (filter), the root name for the direct match, and the root name again for the
            // subquery.
            int nIndex = 0;
            object[] values = new object[4];
            values[nIndex] = newType; nIndex++;
            values[nIndex] = originalType; nIndex++;
            values[nIndex] = rootNodeName; nIndex++;
            values[nIndex] = rootNodeName;

            _database.ExecuteNonQuery(sSql, values);
        }

        /// <summary>
        /// Get data for list view of License Group
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetSoftwareLicense4LicenseGroup()
        {
            string sSql = string.Empty;

            // The license group link table is inner-joined. A license in three license groups
            // gives three rows, and a license in none gives no rows. The group name is renamed to
            // the AliasGroupName column name so that it is not confused with other name columns.
            // Slot {1}, the custom group id, appears both in the select list and in the join.
            sSql = string.Format(@"select sl.*, cg.{0}, csg.{1}, csg.{2} as {12}
                                         from {3} sl left join {4} cg on sl.{5} = cg.{6}, 
                                              {7} csg, 
                                              {8} lgf
                                         where lgf.{9} = sl.{10} and lgf.{11} = csg.{1}",
                                            ComputerGroupTable.GroupName,
                                            CustomGroupTable.CustomGroup_Idn,
                                            CustomGroupTable.Name,
                                            SoftwareLicenseTable.TableName,
                                            ComputerGroupTable.TableName,
                                            SoftwareLicenseTable.ComputerGroup_Idn,
                                            ComputerGroupTable.SLM_ComputerGroup_Idn,
                                            CustomGroupTable.TableName,
                                            LicenseGroupingRefTable.TableName,
                                            LicenseGroupingRefTable.SoftwareLicense_Idn,
                                            SoftwareLicenseTable.SoftwareLicense_Idn,
                                            LicenseGroupingRefTable.CustomGroup_Idn,
                                            CustomGroupTable.AliasGroupName
                                            );
            return _database.ExecuteDataTable(sSql);
        }

        public DataTable GetComplianceForLicense(int computerGroupIdn, int licenseIdn)
        {
            // The subquery adds up assignments for a product and computer group across all license
            // units, not only this license's unit. distinct then merges the repeated rows this
            // creates when a product has several assignment rows.
            string sql = "select distinct";
            sql += " (select sum(c1.assignments)";
            sql += " from slm_complianceassignment c1";
            sql += " where c.product_idn = c1.product_idn and c.computergroup_idn = c1.computergroup_idn";
            sql += " ) as assignments, u.UnlicensedInstallations, p.*";
            sql += " from product p";
            // The placeholders bind in order: license id here, then the computer group id three
            // times. This matches the argument list passed to ExecuteDataTable.
            sql += " left outer join slm_licenseunit lu on lu.license_idn = ? and lu.computergroup_idn = ?";
            sql += " left outer join slm_complianceassignment c on c.slm_licenseunit_idn = lu.slm_licenseunit_idn and c.computergroup_idn = ? and c.product_idn = p.product_idn";
            sql += " left outer join SLM_UnlicensedProduct u on u.product_idn = p.product_idn and u.computergroup_idn = ? and u.slm_licenseunit_idn = lu.slm_licenseunit_idn";
            // Every product row starts in the result through the outer joins. This filter keeps
            // only products with unlicensed installations or compliance assignments for the
            // license in the group.
            sql += " where unlicensedinstallations is not null or assignments is not null";

            return _database.ExecuteDataTable(sql, licenseIdn, computerGroupIdn, computerGroupIdn, computerGroupIdn);
        }

        public DataTable GetAllComplianceForLicenses(int computerGroupIdn)
        {
            string sql = "select distinct";
            sql += " (select sum(c1.assignments)";
            sql += " from slm_complianceassignment c1";
            sql += " where c.product_idn = c1.product_idn and c.computergroup_idn = c1.computergroup_idn";
            sql += " ) as assignments, lu.license_idn, u.UnlicensedInstallations, p.*";
            sql += " from slm_licenseunit lu";
            // Only products that appear in either compliance table are paired with each license
            // unit. This keeps the pairs from covering the whole product table before the outer
            // joins.
            sql += " join Product p on p.Product_Idn in (select product_idn from SLM_ComplianceAssignment union select product_idn from SLM_UnlicensedProduct)";
            sql += " left outer join slm_complianceassignment c on c.slm_licenseunit_idn = lu.slm_licenseunit_idn and c.computergroup_idn = ? and c.product_idn = p.product_idn";
            sql += " left outer join SLM_UnlicensedProduct u on u.product_idn = p.product_idn and u.computergroup_idn = ? and u.slm_licenseunit_idn = lu.slm_licenseunit_idn";
            // The three computer group parameters bind, in text order, to the assignment join, the
            // unlicensed join and this filter. That is why the same value is passed three times.
            // Rows are ordered by license so rows for one license are next to each other.
            sql += " where lu.computergroup_idn = ? and (unlicensedinstallations is not null or assignments is not null)";
            sql += " order by lu.license_idn";

            return _database.ExecuteDataTable(sql, computerGroupIdn, computerGroupIdn, computerGroupIdn);
        }

        public DataTable GetComplianceForProduct(int computerGroupIdn, int productIdn)
        {
            string sql = "select g.groupname, c.assignments, l.*";
            // Comma join with the assignment table plus a left join to the computer group. A
            // license with no group row still appears, with a null group name.
            sql += " from SLM_ComplianceAssignment c, slm_softwarelicense l left outer join SLM_ComputerGroup g on l.ComputerGroup_Idn = g.slm_computergroup_idn";
            // Parameters in text order: product id, then computer group id. product_idn is
            // unqualified, so it is taken from the assignment table.
            sql += " where product_idn = ? and c.License_Idn = l.SLM_SoftwareLicense_Idn and c.computergroup_idn = ?";

            return _database.ExecuteDataTable(sql, productIdn, computerGroupIdn);
        }

        public DataTable GetAllComplianceForProduct(int computerGroupIdn)
        {
            string sql = "select c.product_idn, g.groupname, c.assignments, l.*";
            sql += " from SLM_ComplianceAssignment c, slm_softwarelicense l left outer join SLM_ComputerGroup g on l.ComputerGroup_Idn = g.slm_computergroup_idn";
            // Same as GetComplianceForProduct but without a product filter. The product id is
            // added as the first column so callers can group the rows by product.
            sql += " where c.License_Idn = l.SLM_SoftwareLicense_Idn and c.computergroup_idn = ?";

            return _database.ExecuteDataTable(sql, computerGroupIdn);
        }

        /// <summary>
        /// Delete SoftwareLicense by id
        /// </summary>
        /// <param name="nSoftwareLicenseIdn">identifier of SoftwareLicense</param>
        /// <returns>True</returns>
        public bool DeleteSoftwareLicense(int nSoftwareLicenseIdn)
        {
            string sSql = string.Format(@"delete from {0} where {1} = ?", SoftwareLicenseTable.TableName, SoftwareLicenseTable.SoftwareLicense_Idn);

            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = nSoftwareLicenseIdn;
            // Only the license row itself is removed. Rows in the grouping, unit, unused,
            // unlicensed and assignment tables are cleared by the Remove* methods that take the
            // same id.
            _database.ExecuteNonQuery(sSql, values);

            // The method returns true whatever the statement affected. Deleting an id that does
            // not exist still gives true.
            return true;
        }

        /// <summary>
        /// Remove all the records from LicenseGroupingRef table according to the license id
        /// </summary>
        /// <param name="licenseID">indentifier of sofeware license</param>
        /// <returns>True</returns>
        public bool RemoveAllLicenseGroupingRefForLicense(int licenseID)
        {
            string sql = string.Format(@"delete from {0} where {1} = ?", LicenseGroupingRefTable.TableName, LicenseGroupingRefTable.SoftwareLicense_Idn);

            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = licenseID;
            // Removes every license group link of this license, so the license no longer shows in
            // GetSoftwareLicense4LicenseGroup.
            _database.ExecuteNonQuery(sql, values);

            return true;
        }

        public bool RemoveAllUnusedLicenseRefForLicense(int licenseID)
        {
            // Clears this license's rows from the unused license table. Like the other Remove*
            // methods, it always returns true.
            string sql = string.Format(@"delete from {0} where {1} = ?", SLM_UnusedLicenseTable.TableName, SLM_UnusedLicenseTable.License_Idn);

            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = licenseID;
            _database.ExecuteNonQuery(sql, values);

            return true;
        }

        public bool RemoveAllLicenseUnitRefForLicense(int licenseID)
        {
            // Deleting this license's units stops RemoveAllUnlicensedProduct from finding them
            // afterwards. RemoveAllUnlicensedProduct must therefore be called first.
            string sql = string.Format(@"delete from {0} where {1} = ?", SLM_LicenseUnitTable.TableName, SLM_LicenseUnitTable.License_Idn);

            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = licenseID;
            _database.ExecuteNonQuery(sql, values);

            return true;
        }

        public bool RemoveAllUnlicensedProduct(int licenseID)
        {
            // Unlicensed product rows carry a license unit id, not a license id. The subquery
            // turns the license id into the ids of its units. Example: license 7 owns units 20 and
            // 21, so rows with unit 20 or 21 are deleted.
            string sql = string.Format(@"delete from {0} 
                                         where {1} 
                                         in
                                         (select {3} from {2} where {4} = ?)",
                                         SLM_UnlicensedProductTable.TableName,
                                         SLM_UnlicensedProductTable.SLM_LicenseUnit_Idn,
                                         SLM_LicenseUnitTable.TableName,
                                         SLM_LicenseUnitTable.SLM_LicenseUnit_Idn,
                                         SLM_LicenseUnitTable.License_Idn);
            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = licenseID;
            _database.ExecuteNonQuery(sql, values);

            return true;
        }

        public bool RemoveAllComplianceAssignmentRefForLicense(int licenseID)
        {
            // Removes assignments by the license id column directly, without going through the
            // units. It does not depend on the order of the other Remove* calls.
            string sql = string.Format(@"delete from {0} where {1} = ?",
                                         SLM_ComplianceAssignmentTable.TableName,
                                         SLM_ComplianceAssignmentTable.License_Idn);
            int nIndex = 0;
            object[] values = new object[1];
            values[nIndex] = licenseID;
            _database.ExecuteNonQuery(sql, values);

            return true;
        }

        public void DeleteComplianceTableData()
        {
            // Four separate statements with no transaction of their own. The license unit table is
            // cleared last, after the tables whose rows refer to license unit ids.
            string sql = "delete SLM_UnusedLicense";
            _database.ExecuteNonQuery(sql);

            sql = "delete SLM_UnlicensedProduct";
            _database.ExecuteNonQuery(sql);

            sql = "delete SLM_ComplianceAssignment";
            _database.ExecuteNonQuery(sql);

            sql = "delete SLM_LicenseUnit";
            _database.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Update SoftwareLicense by id
        /// </summary>
        /// <param name="nSoftwareLicenseIdn">identifier of  SoftwareLicense</param>
        /// <param name="columns">column names</param>
        /// <param name="values">column values</param>
        /// <returns>True</returns>
        public bool UpdateSoftwareLicense(int nSoftwareLicenseIdn, string[] columns, object[] values)
        {
            // The update is keyed on the license id. columns and values are passed unchanged as
            // parallel arrays. The return value is always true.
            _database.ExecuteUpdate(SoftwareLicenseTable.TableName, columns, values, nSoftwareLicenseIdn);

            return true;
        }

        public int UpdateUsedNumberOfSoftwareLicense(int licenseIdn, int used)
        {
            // Only the distributed quantity column is written. Parameters in order: used count
            // first, then license id.
            string sSql = string.Format(@"update {0} set {1} = ? where {2} = ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.QuantityDistributed,
                                        SoftwareLicenseTable.SoftwareLicense_Idn);

            // The value ExecuteNonQuery gives back is returned unchanged, so the caller can see
            // its result, unlike the Remove* methods.
            return _database.ExecuteNonQuery(sSql, used, licenseIdn);
        }

        /// <summary>
        /// Get all the software license with the properties of primary product
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetPrimaryProducts()
        {
            // Inner join on the primary association, so licenses without a matching product are
            // left out. Rows are sorted by product, then by license id, so the licenses of one
            // product are next to each other.
            string strSql = string.Format(@"select * from {0} p, {1} sl where p.{2} = sl.{3} order by sl.{3}, sl.{4}",
                ProductTable.TableName, SoftwareLicenseTable.TableName, ProductTable.Product_Idn, SoftwareLicenseTable.PrimaryProductAssociation, SoftwareLicenseTable.SoftwareLicense_Idn);
            return _database.ExecuteDataTable(strSql);
        }

        /// <summary>
        /// Get all the software license with the properties of secondary product
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetSecondaryProducts()
        {
            // The same query as GetPrimaryProducts, but it joins on the secondary product column.
            string strSql = string.Format(@"select * from {0} p, {1} sl where p.{2} = sl.{3} order by sl.{3}, sl.{4}",
                ProductTable.TableName, SoftwareLicenseTable.TableName, ProductTable.Product_Idn, SoftwareLicenseTable.SecondaryProductAssociation, SoftwareLicenseTable.SoftwareLicense_Idn);
            return _database.ExecuteDataTable(strSql);
        }

        /// <summary>
        /// Get primary product defined in cerain computer group
        /// </summary>
        /// <param name="groupId">computer group idn</param>
        /// <returns>all the software license with the properties of primary product</returns>
        public DataTable GetPrimaryProductsByComputerGroup(int groupId)
        {
            // Slot {0} (product id) is reused in the join, and {12} (product group) twice in the
            // filter. The second argument 0 makes the filter keep licenses with no product group
            // or a product group of zero or less. This is the exact opposite of
            // GetProductGroupsByComputerGroup.
            string strSql = string.Format(
                                        @"select p.{0}, p.{1}, p.{2}, sl.{3}, sl.{4}, sl.{5}, sl.{6}, sl.{7}
                                        from {8} p, {9} sl 
                                        where p.{0} = sl.{10} and sl.{11} = ? and (sl.{12} is null or sl.{12} <= ?)
                                        order by sl.{10}, sl.{6}",
                                        ProductTable.Product_Idn,
                                        ProductTable.DALSALORProduct,
                                        ProductTable.DataSourceType,
                                        SoftwareLicenseTable.Quantity,
                                        SoftwareLicenseTable.LicenseConsumptionMode,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.SoftwareLicense_Idn,
                                        SoftwareLicenseTable.SoftwareLicenseType,
                                        ProductTable.TableName, 
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.PrimaryProductAssociation, 
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        SoftwareLicenseTable.ProductGroup_Idn);

            // Parameters in order: computer group id, then the product group limit 0.
            return _database.ExecuteDataTable(strSql, groupId, 0);
        }

        /// <summary>
        /// Get secondary product defined in cerain computer group
        /// </summary>
        /// <param name="groupId">computer group idn</param>
        /// <returns>all the software license with the properties of secondary product</returns>
        public DataTable GetSecondaryProductsByComputerGroup(int groupId)
        {
            // Mirrors GetPrimaryProductsByComputerGroup with the two associations swapped. The
            // join uses the secondary product, and the primary association is returned as a
            // column.
            string strSql = string.Format(
                                        @"select p.{0}, p.{1}, p.{2}, sl.{3}, sl.{4}, sl.{5}, sl.{6}, sl.{7} 
                                        from {8} p, {9} sl 
                                        where p.{0} = sl.{10} and sl.{11} = ? and (sl.{12} is null or sl.{12} <= ?)
                                        order by sl.{10}, sl.{6}",
                                        ProductTable.Product_Idn,
                                        ProductTable.DALSALORProduct,
                                        ProductTable.DataSourceType,
                                        SoftwareLicenseTable.Quantity,
                                        SoftwareLicenseTable.LicenseConsumptionMode,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.SoftwareLicense_Idn,
                                        SoftwareLicenseTable.SoftwareLicenseType,
                                        ProductTable.TableName,
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        SoftwareLicenseTable.ProductGroup_Idn);
            return _database.ExecuteDataTable(strSql, groupId, 0);
        }

        /// <summary>
        /// Get product group defined in cerain computer group
        /// </summary>
        /// <param name="groupId">computer group idn</param>
        /// <returns>all the software license of the product group</returns>
        public DataTable GetProductGroupsByComputerGroup(int groupId)
        {
            // Keeps only licenses with a product group id above 0. Example: within one group,
            // licenses with a product group of null, 0 and 4 go to the by-product queries for null
            // and 0, and only 4 comes here. Slot {6} is the product group column, in both the
            // select list and the filter.
            string strSql = string.Format(
                                        @"select sl.{0}, sl.{1}, sl.{2}, sl.{3}, sl.{6}
                                         from {4} sl
                                         where sl.{5} = ? and (sl.{6} is not null and sl.{6} > ?)
                                         order by sl.{2}", 
                                        SoftwareLicenseTable.Quantity,
                                        SoftwareLicenseTable.LicenseConsumptionMode,
                                        SoftwareLicenseTable.SoftwareLicense_Idn,
                                        SoftwareLicenseTable.SoftwareLicenseType,
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        SoftwareLicenseTable.ProductGroup_Idn);
            return _database.ExecuteDataTable(strSql, groupId, 0);
        }

        /// <summary>
        /// Update ComputerGroupIdn for no computer group
        /// </summary>
        /// <param name="groupId">original computer group idn</param>
        /// <param name="newComputerGroupId">new computer group idn</param>
        public void UpdateComputerGroup4NoneComputerGroup(int groupId, int newComputerGroupId)
        {
            // ComputerGroup_Idn fills both {1} marks. Both the group and OwnerId are set to the
            // new id for every license whose group is groupId.
            string strSql = string.Format("Update {0} set {1} = ?, {2} = ? where {1} = ? ",
                                            SoftwareLicenseTable.TableName,
                                            SoftwareLicenseTable.ComputerGroup_Idn,
                                            SoftwareLicenseTable.OwnerId);

            // Arguments follow the '?' order: new group id for the group column, the same id for
            // OwnerId, then the old group id in the where clause.
            _database.ExecuteNonQuery(strSql, newComputerGroupId, newComputerGroupId, groupId);
        }

        /// <summary>
        /// Get All Licensed products
        /// </summary>
        /// <returns>a datatable which contain all the license with its computergroup</returns>
        public DataTable GetAllCompliancedLicense()
        {
            // Returns every column of both tables. Licenses with no matching computer group row
            // keep null group columns because of the left join.
            string sSql = string.Format(@"select sl.*, cg.* from {0} sl left join {1} cg on sl.{2} = cg.{3}",
                                        SoftwareLicenseTable.TableName,
                                        ComputerGroupTable.TableName,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        ComputerGroupTable.SLM_ComputerGroup_Idn);
            return _database.ExecuteDataTable(sSql);
        }

        public DataTable GetCompliancedLicenseByComputerGroup(int computerGroupId)
        {
            // The where clause on sl's group id removes the unmatched rows that the left join
            // would otherwise keep. Only licenses in computerGroupId come back.
            string sSql = string.Format(@"select sl.*, cg.* from {0} sl left join {1} cg on sl.{2} = cg.{3} where sl.{2} = ?",
                                        SoftwareLicenseTable.TableName,
                                        ComputerGroupTable.TableName,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        ComputerGroupTable.SLM_ComputerGroup_Idn);
            return _database.ExecuteDataTable(sSql, computerGroupId);
        }        

        public DataTable GetCompliancedLicenseByComputerGroupAndLicenseGroup(int computerGroupId, int licenseGroupId)
        {
            // This text becomes a subquery inside sSql. Its '?' therefore comes after the computer
            // group '?' in the final statement.
            string leftSql = string.Format(@"select {0} from {1} where {2} = ?",
                                            LicenseGroupingRefTable.SoftwareLicense_Idn,
                                             LicenseGroupingRefTable.TableName,
                                             LicenseGroupingRefTable.CustomGroup_Idn);
            string sSql = string.Format(@"select sl.*, cg.* from {0} sl left join {1} cg on sl.{2} = cg.{3} where sl.{2} = ? and sl.{4} in ({5})",
                                        SoftwareLicenseTable.TableName, ComputerGroupTable.TableName,
                                        SoftwareLicenseTable.ComputerGroup_Idn, ComputerGroupTable.SLM_ComputerGroup_Idn,
                                        SoftwareLicenseTable.SoftwareLicense_Idn,leftSql);
            // Parameter order follows the final text: computer group id for the outer filter, then
            // license group id for the embedded subquery.
            return _database.ExecuteDataTable(sSql, computerGroupId, licenseGroupId);
        }


        public DataTable GetNotAssigendLicense(int specialComputerGroupNone)
        {
            string sSql = string.Format(@"select * from {0} where {1} = ?", SoftwareLicenseTable.TableName, SoftwareLicenseTable.ComputerGroup_Idn);
            // The caller passes the id it uses for "no computer group". The query itself treats it
            // as an ordinary group id.
            return _database.ExecuteDataTable(sSql, specialComputerGroupNone);
        }

        /// <summary>
        /// Get secondary product's idn by its primary product's idn
        /// </summary>
        /// <param name="priProductIdn">primary product idn</param>
        /// <param name="currentLicenseIdn">license idn to leave out</param>
        /// <returns>secondary product idn</returns>
        public int GetSecProductIdnByPriProductIdn(int priProductIdn, int currentLicenseIdn)
        {
            // Excludes the current license, so a license being edited does not find itself.
            // Equality on the primary association never matches a null column.
            string sSql = string.Format(@"select {1} from {0} where {2} = ? and {3} <> ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.SoftwareLicense_Idn);

            // The query has no order by. When several other licenses share the primary product, it
            // does not fix which one's secondary product is returned.
            object obj = _database.ExecuteScalar(sSql, priProductIdn, currentLicenseIdn);
            if (obj != null)
            {
                return OptionalInt(obj);
            }

            // -1 is returned when the scalar call returns null.
            return -1;
        }

        public int GetSecProductIdnByPriProductIdnAndComputerGroupIdn(int priProductIdn, int computerIdn, int currentLicenseID)
        {
            // Parameters bind in order: primary product, computer group, license to exclude.
            string sSql = string.Format(@"select {1} from {0} where {2} = ? and {3} = ? and {4} <> ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        SoftwareLicenseTable.SoftwareLicense_Idn);

            object obj = _database.ExecuteScalar(sSql, priProductIdn, computerIdn, currentLicenseID);
            if (obj != null)
            {
                return OptionalInt(obj);
            }

            return -1;
        }

        /// <summary>
        /// Get primary product's idn by its secondary product's idn
        /// </summary>
        /// <param name="secProductIdn">secondary product idn</param>
        /// <param name="currentLicenseID">license idn to leave out</param>
        /// <returns>primary product idn</returns>
        public int GetPriProductIdnBySecProductIdn(int secProductIdn, int currentLicenseID)
        {
            // The mirror of GetSecProductIdnByPriProductIdn: it looks up by secondary product and
            // returns a primary product id, or -1.
            string sSql = string.Format(@"select {1} from {0} where {2} = ? and {3} <> ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.SoftwareLicense_Idn);

            object obj = _database.ExecuteScalar(sSql, secProductIdn, currentLicenseID);
            if (obj != null)
            {
                return OptionalInt(obj);
            }
            return -1;
        }

        /// <summary>
        /// Get primary product's idn by its secondary product's idn within a computer group
        /// </summary>
        /// <param name="secProductIdn">secondary product idn</param>
        /// <param name="computerGroupId">computer group idn</param>
        /// <param name="currentLicenseID">license idn to leave out</param>
        /// <returns>primary product idn</returns>
        public int GetPriProductIdnBySecProductIdnAndComputerGroupIdn(int secProductIdn, int computerGroupId, int currentLicenseID)
        {
            // Same as GetPriProductIdnBySecProductIdn, but limited to one computer group. The
            // arguments follow the three '?' marks in order.
            string sSql = string.Format(@"select {1} from {0} where {2} = ? and {3} = ? and {4} <> ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.ComputerGroup_Idn,
                                        SoftwareLicenseTable.SoftwareLicense_Idn);

            object obj = _database.ExecuteScalar(sSql, secProductIdn, computerGroupId, currentLicenseID);
            if (obj != null)
            {
                return OptionalInt(obj);
            }
            return -1;
        }

        public int GetSoftwareLicense(int priProductIdn, int secProductIdn, int licenseConsumptionMode, int currentLicenseId)
        {
            // Finds another license with the same primary product, secondary product and
            // consumption mode. Example: current license 7, and license 9 has the same three
            // values, so 9 is returned. If only 7 matches, the result is -1. A null secondary
            // association in the table never equals the parameter.
            string sSql = string.Format(@"select {1} from {0} where {2} = ? and {3} = ? and {4} = ? and {1} <> ?",
                                        SoftwareLicenseTable.TableName,
                                        SoftwareLicenseTable.SoftwareLicense_Idn,
                                        SoftwareLicenseTable.PrimaryProductAssociation,
                                        SoftwareLicenseTable.SecondaryProductAssociation,
                                        SoftwareLicenseTable.LicenseConsumptionMode);

            // The four arguments follow the '?' order, and the last one is the license id to
            // exclude.
            object obj = _database.ExecuteScalar(sSql, priProductIdn, secProductIdn, licenseConsumptionMode, currentLicenseId);
            if (obj != null)
            {
                return OptionalInt(obj);
            }

            return -1;
        }
        
        /// <summary>
        /// Get License Group Type count by a specific type and name
        /// </summary>
        /// <param name="grouptype">type for group</param>
        /// <param name="groupEnumName">name for group</param>
        /// <returns>count for these license group type</returns>
        public int GetLicenseGroupType(int grouptype, string groupEnumName)
        {
            // Counts rows with the given type and name, so a result above zero means such a row
            // already exists. count(*) always yields one row, so there is no -1 fallback here.
            string sSql = string.Format(@"select count(*) from {0} where {1} = ? and {2} = ?", CustomGroupTypeEnumTable.TableName, 
                                        CustomGroupTypeEnumTable.Type, CustomGroupTypeEnumTable.Name);
            return OptionalInt(_database.ExecuteScalar(sSql, grouptype, groupEnumName));
        }

    }
}
