/*
 * Builds parameterized SQL for the product catalog and runs it through the inherited _database
 * helper. It covers inserts, updates and deletes on products, usage files, product-file and
 * product-computer links, group references, suite references and sync markers, plus lookups by id,
 * title, GUID, manufacturer, action and data source type. Table and column names come from the
 * table classes and are spliced in with string.Format, while caller values go in as positional ?
 * parameters. Each parameter array's order must match the order of the ? marks in the text. The
 * only state is the inherited connection and three SQL templates for finding the computers a
 * product is installed on, so no method keeps data between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    /// <summary>
    /// Provides data base operations for Product table
    /// </summary>
    public class ProductDAO : BaseDAO
    {

        /// <summary>
        /// Adds a product
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public int AddProduct(string[] columns, object[] values)
        {
            // The columns and values arrays are paired by index and passed straight to
            // ExecuteInsert on the product table, and the int it returns is handed back unchanged.
            return _database.ExecuteInsert(ProductTable.TableName, columns, values);
        }
        #region [ ProductNeedSync Table]

        /// <summary>
        /// Gets the product need sync
        /// </summary>
        /// <param name="productIdn">The product idn.</param>
        /// <returns></returns>
        public DataRow GetProductNeedSync(int productIdn)
        {
            // Reads the whole sync marker row for one product, with the single ? bound to
            // productIdn.
            string sql = string.Format("select * from {0} " +
                                            " where {1} = ? ", ProductNeedSyncTable.TableName, ProductNeedSyncTable.Product_Idn);
            // Neither UpdateProductNeedSync nor CreateProductNeedSync checks for an existing
            // marker, so this lookup is how a caller can tell which of the two applies.
            return _database.ExecuteRow(sql, new object[] { productIdn });
        }

        /// <summary>
        /// Updates the product need sync.
        /// </summary>
        /// <param name="productIdn">The product idn.</param>
        /// <param name="modifyOrCreateTime">The modify or create time.</param>
        /// <returns></returns>
        public int UpdateProductNeedSync(int productIdn, DateTime modifyOrCreateTime)
        {
            // Only the timestamp column changes. The parameters go in the order time first, then
            // product id, matching the ? in set and the ? in where.
            string sql = string.Format("update {0} " +
                                            "set {1} = ? " +
                                            "where {2} = ? ", ProductNeedSyncTable.TableName, ProductNeedSyncTable.CreateOrUpdateTime, ProductNeedSyncTable.Product_Idn);
            // This never adds a marker: when no row has this product id nothing changes, and
            // CreateProductNeedSync is the way to add one.
            return _database.ExecuteNonQuery(sql, new object[] { modifyOrCreateTime, productIdn });
        }

        /// <summary>
        /// Creates the product need sync.
        /// </summary>
        /// <param name="productIdn">The product idn.</param>
        /// <param name="modifyOrCreateTime">The modify or create time.</param>
        /// <returns></returns>
        public int CreateProductNeedSync(int productIdn, DateTime modifyOrCreateTime)
        {
            // Column and value arrays line up by index: product id first, then the create or
            // update time.
            string[] columns = new string[] { ProductNeedSyncTable.Product_Idn, ProductNeedSyncTable.CreateOrUpdateTime };
            object[] values = new object[] { productIdn, modifyOrCreateTime };

            // No existence check happens here, so calling this for a product that already has a
            // marker adds another row unless the table itself rejects it.
            return _database.ExecuteInsert(ProductNeedSyncTable.TableName, columns, values);
        }

        /// <summary>
        /// Deletes the product need sync.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns></returns>
        public bool DeleteProductNeedSync(int productID)
        {
            // Removes every marker row for the product, whether there are zero, one or several.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProductNeedSyncTable.TableName, ProductNeedSyncTable.Product_Idn);
            _database.ExecuteNonQuery(sql, new object[] { productID });
            // Returns true whenever the statement returns normally, so the result does not tell
            // whether a row was actually deleted.
            return true;
        }

        #endregion
        /// <summary>
        /// Determines whether [is product name available] [the specified product title].
        /// </summary>
        /// <param name="productTitle">The product title.</param>
        /// <param name="productGUID">The product GUID.</param>
        /// <returns>
        /// 	<c>true</c> if [is product name available] [the specified product title]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsProductNameAvailable(string productTitle, string productGUID)
        {
            // The name counts as available only when the title and GUID lookup in
            // GetProduct(string, string) returns null. That means it inherits that method's
            // case-insensitive title match and its handling of an empty GUID.
            return null == this.GetProduct(productTitle, productGUID);
        }

        /// <summary>
        /// Adds user defined usage files to the product usage file table.
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public int AddUserDefinedUsageFiles(string[] columns, object[] values)
        {
            // Uses the same column and value pairing as AddProduct, but against the product usage
            // file table. DeleteUserDefinedUsageFiles and GetUserDefinedUsageFiles clear and read
            // these rows by product id.
            return _database.ExecuteInsert(ProductUsageFileTable.TableName, columns, values);
        }

        /// <summary>
        /// Exists the file info.
        /// </summary>
        /// <param name="FileInfoID">The file info ID.</param>
        /// <returns></returns>
        public bool ExistFileInfo(int FileInfoID)
        {
            // Starts false so each early exit below reports that the file info row does not exist.
            bool result = false;
            // The count is read through a DataTable rather than a scalar, so the checks below look
            // at both the table and its first cell.
            string sql = string.Format("select count(*) from {0} " +
                                            " where {1} = ? ", FileInfoTable.TableName, FileInfoTable.FileInfo_Idn);
            DataTable dt = _database.ExecuteDataTable(sql, new object[] { FileInfoID });
            // A null table or one with no rows is treated as not found rather than raising an
            // error.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return result;
            }

            // The single count cell is converted through OptionalInt before the comparison. For
            // example, a count of 3 gives true and a count of 0 gives false.
            int count = OptionalInt(dt.Rows[0][0]);
            if (count <= 0)
            {
                return result;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Gets a product.
        /// </summary>
        /// <param name="productIdn"></param>
        /// <returns></returns>
        public DataRow GetProduct(int productIdn)
        {
            DataRow dr;
            // The left join keeps the product even when its manufacturer id has no entry in the
            // manufacturer map, and the extra standard manufacturer column is then null. When the
            // product's manufacturer id appears in the map as an original id, the mapped standard
            // id is appended after all product columns.
            string sql = string.Format(
                "select p.*, map.{5} " +
                "from {0} p " +
                "left join {3} map " +
                "on p.{2} = map.{4} " +
                "where {1} = ?",
                ProductTable.TableName,
                ProductTable.Product_Idn,
                ProductTable.Manufacturer_Idn,
                ManufacturerMapTable.TableName,
                ManufacturerMapTable.OriginalManufacturerID,
                ManufacturerMapTable.StandardManufacturerIdn);
            // Only the product id is a parameter; every name in the text above comes from the
            // table constants.
            dr = _database.ExecuteRow(sql, new object[] { productIdn });
            return dr;
        }

        /// <summary>
        /// GetSingleStatusConditionSql
        /// </summary>
        private string GetSingleStatusConditionSql(ref bool needOr, bool statusInclude, int statusFlat)
        {
            // Builds one fragment comparing the action column with a status. The status value is
            // formatted into the text itself rather than bound, so it adds no ? mark and leaves
            // the caller's parameter array unaffected.
            string sqlSubQuery = "";
            // When the status is not included, nothing is added and needOr keeps its value, so a
            // skipped status does not cause a stray leading or on the next one.
            if (statusInclude)
            {
                if (needOr)
                {
                    // An earlier fragment already exists, so this one is joined with or.
                    sqlSubQuery += string.Format(" or {0} = {1}", ProductTable.Action, statusFlat);
                }
                else
                {
                    sqlSubQuery += string.Format(" {0} = {1}", ProductTable.Action, statusFlat);
                }
                // Set through the ref argument so the caller's next call knows a fragment came
                // before it.
                needOr = true;
            }
            return sqlSubQuery;
        }

        /// <summary>
        /// Gets the products for manufacturer idn.
        /// </summary>
        /// <param name="manufacturerIdn">The manufacturer idn.</param>
        /// <param name="includeDiscovered">if set to <c>true</c> [include discovered].</param>
        /// <param name="statusOfDiscovered">The status of discovered.</param>
        /// <param name="includeMonitored">if set to <c>true</c> [include monitored].</param>
        /// <param name="statusOfMonitor">The status of monitor.</param>
        /// <param name="includeIgnored">if set to <c>true</c> [include ignored].</param>
        /// <param name="statusOfIgnore">The status of ignore.</param>
        /// <param name="productTypeADPMatched">Product type for version wildcard in<see cref="TableProductType"/></param>
        /// <returns></returns>
        public DataTable GetProductByManufacturerIdn(int manufacturerIdn, 
            bool includeDiscovered, int statusOfDiscovered,
            bool includeMonitored, int statusOfMonitor,
            bool includeIgnored, int statusOfIgnore,
            int productTypeADPMatched)
        {
            // With no status selected there would be no action filter at all, so the method
            // returns null instead of a table, and callers must handle that null.
            if(!includeDiscovered && !includeMonitored && !includeIgnored)
                return null;

            // The two ? marks take the manufacturer id and the product type to exclude, in that
            // order, matching the array passed at the end.
            string sql = string.Format("select * from {0} " +
                                        "where {1} = ? and {2} <> ? ",
                                        ProductTable.TableName,
                                        ProductTable.Manufacturer_Idn,
                                        ProductTable.DALSALORProduct);
            // needOr is shared by reference across the three calls below, so only the first
            // included status is written without or.
            bool needOr = false;
            string sqlSubCondertions = "";
            // The order is discovered, ignored, monitored. For example, including discovered with
            // status 1, skipping ignored and including monitored with status 3 gives action = 1 or
            // action = 3, so the query gains and ( action = 1 or action = 3).
            sqlSubCondertions += this.GetSingleStatusConditionSql(ref needOr, includeDiscovered, statusOfDiscovered);
            sqlSubCondertions += this.GetSingleStatusConditionSql(ref needOr, includeIgnored, statusOfIgnore);
            sqlSubCondertions += this.GetSingleStatusConditionSql(ref needOr, includeMonitored, statusOfMonitor);

            // After the guard at the top at least one status is included, so this fragment holds
            // at least one comparison by the time it is checked here.
            if (string.Empty != sqlSubCondertions)
            {
                // The base text ends with a space after the second ?, which keeps and from running
                // into it.
                sql += string.Format("and ({0})", sqlSubCondertions);
            }

            // Rows come back sorted by title, then by version.
            sql += string.Format(" order by {0} , {1}", ProductTable.Title, ProductTable.Version);
            return _database.ExecuteDataTable(sql, new object[] { manufacturerIdn, productTypeADPMatched});
        }

        /// <summary>
        /// Gets the products with none zero manufacturer idn.
        /// </summary>
        /// <returns></returns>
        public DataTable GetProductsWithNoneZeroManufacturerIdn(int actionPredefine)
        {
            // Keeps products with a positive manufacturer id whose action differs from
            // actionPredefine. Products with action 2 are kept only when they also appear in the
            // productcomputer table, or have a main exe entry in productfile with at least one row
            // in fileinfoinstance. Every other action passes without that check, and the union
            // merges both sources of product ids.
            string sql = "select * " +
                         "from Product " +
                         "where Manufacturer_idn > 0 and Action <> ? and (" +
                         "Action <> 2 or (Action = 2 and product_idn in " +
                         "(select a.product_idn from product a, productfile c, fileinfoinstance d " +
                         "where a.product_idn = c.product_idn and c.ismainexe = 1 and c.fileinfo_idn = d.fileinfo_idn and a.action = 2 " +
                         "union " +
                         "select distinct product_idn from productcomputer" +
                         ")))";
            // Only actionPredefine is bound; the value 2 is written into the text.
            return _database.ExecuteDataTable(sql, new object[] {actionPredefine});
        }

        /// <summary>
        /// Gets the products with none zero manufacturer idn by action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public DataTable GetProductsWithNoneZeroManufacturerIdnByAction(int action)
        {
            // Uses the same base filter as GetProductsWithNoneZeroManufacturerIdn, but selects one
            // action instead of excluding one.
            string sql = "select * " +
                         "from Product " +
                         "where Manufacturer_idn > 0 and Action = ?";
            // The extra installed-evidence filter applies only when the requested action is 2. For
            // example, action 2 returns only action-2 products found through a main exe instance
            // or a productcomputer row, while action 1 returns every action-1 product with a
            // positive manufacturer id.
            if (action == 2)
            {
                sql += " and product_idn in (select a.product_idn " +
                            "from product a, productfile c, fileinfoinstance d " +
                            "where a.product_idn = c.product_idn and c.ismainexe = 1 and c.fileinfo_idn = d.fileinfo_idn and a.action = 2 " +
                                    "union " +
                            "select distinct product_idn from productcomputer" +
                            ")";
            }
            return _database.ExecuteDataTable(sql, new object[] { action });
        }

        /// <summary>
        /// Get the product idn which is installed by sd task.
        /// </summary>
        /// <returns></returns>
        public DataTable GetInstalledProductIdn()
        {
            // Reads only the product-computer table, using the product id column name from
            // ProductTable. Each product id appears once however many computers list it.
            string sql = string.Format
                            (@"select distinct {0} from {1}",
                              ProductTable.Product_Idn, ProductComputerTable.TableName);

            // The parameter array is empty because the text has no ? marks.
            return _database.ExecuteDataTable(sql, new object[] { });

        }

        /// <summary>
        /// Gets the products from product groups by action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public DataTable GetProductsFromProductGroupsByAction(int action)
        {
            // Inner joins go through the grouping reference table. A product in three groups
            // yields three rows, one per group, and a product in no group is left out.
            string sql = string.Format(
                "select p.*, cg.* from {0} p,{3} cg,{5} pgr " +
                "where p.{2} = ? and p.{1} = pgr.{6} and cg.{4} = pgr.{7}",
                ProductTable.TableName,
                ProductTable.Product_Idn,
                ProductTable.Action,
                CustomGroupTable.TableName,
                CustomGroupTable.CustomGroup_Idn,
                ProdGroupingRefTable.TableName,
                ProdGroupingRefTable.Element_Idn,
                ProdGroupingRefTable.CustomGroup_Idn);
            return _database.ExecuteDataTable(sql, new object[] {action});
        }

        /// <summary>
        /// Gets the products from product groups.
        /// </summary>
        /// <param name="actionPredefine">The action predefine.</param>
        /// <returns></returns>
        public DataTable GetProductsFromProductGroups(int actionPredefine)
        {
            // Uses the same joins as GetProductsFromProductGroupsByAction, but includes every
            // action except actionPredefine.
            string sql = string.Format(
                "select p.*, cg.* from {0} p,{3} cg,{5} pgr " +
                "where p.{2} <> ? and p.{1} = pgr.{6} and cg.{4} = pgr.{7}",
                ProductTable.TableName,
                ProductTable.Product_Idn,
                ProductTable.Action,
                CustomGroupTable.TableName,
                CustomGroupTable.CustomGroup_Idn,
                ProdGroupingRefTable.TableName,
                ProdGroupingRefTable.Element_Idn,
                ProdGroupingRefTable.CustomGroup_Idn);
            return _database.ExecuteDataTable(sql, new object[] {actionPredefine});
        }

        /// <summary>
        /// Gets a product.
        /// </summary>
        /// <param name="productTitle"></param>
        /// <param name="productGUID"></param>
        /// <returns></returns>
        public DataRow GetProduct(string productTitle, string productGUID)
        {
            // The title comparison is case-insensitive because the column is upper-cased in SQL
            // and the argument with ToUpper, so Office and OFFICE match. productTitle must not be
            // null, since ToUpper is called on it.
            string sql = string.Format("select * from {0} where upper({1}) = ?",
                                         ProductTable.TableName, ProductTable.Title);
            string sqlSub = string.Empty;
            // Parameters are collected in a list so the GUID value can follow the title in the
            // same order as the ? marks.
            ArrayList paraList = new ArrayList();
            paraList.Add(productTitle.ToUpper());

            // A null or empty GUID matches rows whose GUID is either the empty string or null, so
            // both stored forms of no GUID are treated alike.
            if (string.IsNullOrEmpty(productGUID))
            {
                sqlSub = string.Format(" and ({0} = ? or {0} is null)", ProductTable.ProductGUID);
                // Bound to the = ? half of the or; the is null half needs no parameter.
                paraList.Add(string.Empty);
            }
            else
            {
                // A given GUID is compared case-insensitively in the same way as the title.
                sqlSub = string.Format(" and upper({0}) = ?", ProductTable.ProductGUID);
                paraList.Add(productGUID.ToUpper());
            }
            sql += sqlSub;

            // ToArray turns the list into the object array the helper expects, in title, GUID
            // order.
            return _database.ExecuteRow(sql, paraList.ToArray());
        }

        /// <summary>
        /// Gets all products for version wildcards.
        /// </summary>
        /// <param name="productTypeVersionWildcard">Product type for version wildcards in <see cref="TableProductType"/></param>
        /// <returns></returns>
        public DataTable GetAllVersionWildcardProducts(int productTypeVersionWildcard)
        {
            // Returns id, title and version for products whose DALSALORProduct column equals the
            // version wildcard type passed in.
            string sql = string.Format("select {0}, {1}, {2} from {3} where {4} = ?",
                                        ProductTable.Product_Idn, ProductTable.Title,
                                        ProductTable.Version, ProductTable.TableName,
                                        ProductTable.DALSALORProduct);

            return _database.ExecuteDataTable(sql, new object[] { productTypeVersionWildcard });
        }

        /// <summary>
        /// Gets all same name version wildcard products except me.
        /// </summary>
        /// <param name="versionWildCardTitle">The version wild card title.</param>
        /// <param name="curVersionWildCardId">The cur version wild card id.</param>
        /// <param name="productTypeVersionWildcard">Product type for version wildcards in <see cref="TableProductType"/></param>
        /// <returns></returns>
        public DataTable GetAllSameNameVersionWildcardProductsExceptMe(string versionWildCardTitle, int curVersionWildCardId, int productTypeVersionWildcard)
        {
            // Matches the exact given title within the wildcard type and leaves out the row with
            // curVersionWildCardId. The three values below follow the order of the ? marks, and an
            // empty result means no other wildcard product shares the title.
            string sql = string.Format("select * from {0} where {1} = ? and {2} = ? and {3} <> ?",
                                        ProductTable.TableName, 
                                        ProductTable.DALSALORProduct,
                                        ProductTable.Title,
                                        ProductTable.Product_Idn);

            return _database.ExecuteDataTable(sql, new object[] { productTypeVersionWildcard, versionWildCardTitle, curVersionWildCardId });
        }

        /// <summary>
        /// Deletes a product by operating the product table.
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public bool DeleteProduct(int productID)
        {
            // Deletes only the product row. Files, computer entries, usage files, grouping
            // references, suite references and sync markers each have their own delete method in
            // this class and are not touched here.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProductTable.TableName, ProductTable.Product_Idn);
            _database.ExecuteNonQuery(sql, new object[]{productID});
            // Like the other delete methods, returns true whenever the statement returns normally,
            // even if no row matched.
            return true;
        }

        /// <summary>
        /// Deletes the user products defined usage files.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns></returns>
        public bool DeleteUserDefinedUsageFiles(int productID)
        {
            // Clears all user defined usage file rows of the product; together with
            // AddUserDefinedUsageFiles this lets the whole set be replaced.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProductUsageFileTable.TableName, ProductUsageFileTable.Product_Idn);
            _database.ExecuteNonQuery(sql, new object[] { productID });
            return true;
        }

        /// <summary>
        /// Deletes a product by operating the product file table.
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public bool DeleteProductFiles(int productID)
        {
            // Removes every product-file link of the product, including the main exe entries that
            // GetEsidAppUsageFiles reads.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProductFileTable.TableName, ProductFileTable.Product_Idn);
            _database.ExecuteNonQuery(sql, new object[] { productID });
            return true;
        }

        /// <summary>
        /// Deletes a product by operating the product computer table.
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public bool DeleteProductComputerEntries(int productID)
        {
            // Removes every product-computer row for the product, which is the table
            // GetInstalledProductIdn and the first computer template read.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProductComputerTable.TableName, ProductComputerTable.Product_Idn);
            _database.ExecuteNonQuery(sql, new object[] { productID });
            return true;
        }

        /// <summary>
        /// Removes all product grouping ref for product.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns></returns>
        public bool RemoveAllProductGroupingRefForProduct(int productID)
        {
            // Grouping references point to the product through Element_Idn, so this removes the
            // product from every custom group at once.
            string sql = string.Format("delete from {0} " +
                                            "where {1} = ?", ProdGroupingRefTable.TableName, ProdGroupingRefTable.Element_Idn);
            _database.ExecuteNonQuery(sql, new object[] { productID });
            return true;
        }

        /// <summary>
        /// Gets the user defined usage files, which are editing or new added.
        /// </summary>
        /// <param name="productID">The product ID.</param>
        /// <returns></returns>
        public DataTable GetUserDefinedUsageFiles(int productID)
        {
            // Returns only the file info ids linked to the product as user defined usage files,
            // one row per link.
            string sql = string.Format("select {2} from {0} " +
                                            " where {1} = ? ", ProductUsageFileTable.TableName, 
                                                                        ProductUsageFileTable.Product_Idn, 
                                                                        ProductUsageFileTable.FileInfo_Idn);
            return _database.ExecuteDataTable(sql, new object[] { productID });
        }

        /// <summary>
        /// Get all the usage files already exist in the system.
        /// </summary>
        /// <param name="productID"></param>
        /// <returns></returns>
        public DataTable GetEsidAppUsageFiles(int productID)
        {
            // Reads file info ids from the product-file table, limited to rows flagged as main
            // exe.
            string sql = string.Format("select {2} from {0} " +
                                            " where {1} = ? and {3} = ?", ProductFileTable.TableName,
                                                                                ProductFileTable.Product_Idn,
                                                                                ProductFileTable.FileInfo_Idn,
                                                                                ProductFileTable.IsMainExe);
            // The flag value 1 is bound as the second parameter, after the product id.
            return _database.ExecuteDataTable(sql, new object[] { productID, 1 }); 
        }

        /// <summary>
        /// Updates product.
        /// </summary>
        /// <param name="productIdn"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public void UpdateProduct(int productIdn, string[] columns, object[] values)
        {
            // The table name, the column and value arrays and the product id are passed to
            // ExecuteUpdate unchanged, so columns and values must line up by index.
            _database.ExecuteUpdate(ProductTable.TableName, columns, values, productIdn);
        }

        /// <summary>
        /// Updates the action.
        /// </summary>
        /// <param name="productIdn">The product idn.</param>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public int UpdateAction(int productIdn, int action)
        {
            // Sets the action of one product with no condition on its current action, unlike the
            // list overload below.
            string sql = string.Format("update {0} " +
                                        "set {1} = ? " +
                                        "where {2} = ?", ProductTable.TableName, ProductTable.Action, ProductTable.Product_Idn);
            // The parameter order is the new action, then the product id.
            return _database.ExecuteNonQuery(sql, new object[] {action, productIdn});
        }

        /// <summary>
        /// Updates the action for multiple products.
        /// </summary>
        /// <param name="productIdList">The product id list.</param>
        /// <param name="targetAction">The target action to change to.</param>
        /// <param name="actionForPredefined">The action for predefined product.</param>
        /// <returns></returns>
        public int UpdateAction(string[] productIdList, int targetAction, int actionForPredefined)
        {
            // A null or empty list returns 0 without touching the database.
            if (productIdList == null || productIdList.Length == 0)
            {
                return 0;
            }
            string productIdClause = string.Empty;
            // Makes room for the target action, one slot per id, and the predefined action at the
            // end.
            object[] paras = new object[productIdList.Length + 2];
            paras[0] = targetAction;
            // Builds one ? per id, separated by commas. For example, ids 5 and 9 give ?,? and the
            // parameters [targetAction, 5, 9, actionForPredefined].
            for (int i = 0; i < productIdList.Length; i++)
            {
                if (i != 0)
                {
                    productIdClause += ",";
                }
                productIdClause += "?";
                // Ids are bound as the strings given, offset by one because slot 0 holds the
                // target action.
                paras[i + 1] = productIdList[i];
            }
            paras[productIdList.Length + 1] = actionForPredefined;

            // The last condition skips products whose current action equals actionForPredefined,
            // so those keep their action even when their id is in the list.
            string sql = string.Format("update {0} " +
                                            "set {1} = ? " +
                                            "where {2} in ({3}) and {1} <> ?", ProductTable.TableName,
                                                                                    ProductTable.Action,
                                                                                    ProductTable.Product_Idn,
                                                                                    productIdClause);
            return _database.ExecuteNonQuery(sql, paras);
        }

        /// <summary>
        /// Gets the product idn according to the Guid.
        /// </summary>
        /// <returns></returns>
        public int GetProductIdnByGuid(String strGuid)
        {
            // Compares the upper-cased GUID column with the upper-cased argument, so the case of
            // either side does not matter.
            string sql = string.Format("select {0} from {1} where upper({2}) = ?",
                                        ProductTable.Product_Idn, ProductTable.TableName, ProductTable.ProductGUID);
            // A null GUID is passed as a null parameter, and in SQL a comparison with null is
            // never true, so no row matches. The scalar result is converted through OptionalInt.
            return OptionalInt(_database.ExecuteScalar(sql, new object[] { strGuid == null ? null : strGuid.ToUpper() }));
        }

        /// <summary>
        /// Gets the DALSALOR suite GUIDS.
        /// </summary>
        /// <param name="productDataSourceType">Type of the product data source.</param>
        /// <returns></returns>
        public DataTable GetDALSALORSuiteGuids(int productDataSourceType)
        {
            // Selects id, GUID and original id of the products that have the given data source
            // type.
            string sql = string.Format("select {1}, {2}, {3} from {0} where upper({4}) = ?",
                                        ProductTable.TableName, ProductTable.Product_Idn,
                                        ProductTable.ProductGUID, ProductTable.OriginalID, ProductTable.DataSourceType);

            return _database.ExecuteDataTable(sql, new object[] {productDataSourceType});
        }

        /// <summary>
        /// Gets the product idn by title and version.
        /// </summary>
        /// <param name="strTitle">The STR title.</param>
        /// <param name="strVersion">The STR version.</param>
        /// <returns></returns>
        public int GetProductIdnByTitleAndVersion(string strTitle, string strVersion)
        {
            // Both title and version are matched case-insensitively, and neither argument may be
            // null because ToUpper is called on each.
            string sql = string.Format("select {0} from {1} where upper({2}) = ? and upper({3}) = ?",
                                        ProductTable.Product_Idn, ProductTable.TableName,
                                        ProductTable.Title, ProductTable.Version);
            return OptionalInt(_database.ExecuteScalar(sql, new object[] { strTitle.ToUpper(), strVersion.ToUpper() }));
        }

        /// <summary>
        /// Gets the esid app product name version.
        /// </summary>
        /// <param name="productDataSourceType">Type of the product data source.</param>
        /// <returns></returns>
        public DataTable GetEsidAppProductNameVersion(int productDataSourceType)
        {
            // Returns id, title and version of every product from one data source type.
            string sql = string.Format("select {1}, {2}, {3} from {0} where {4} = ?",
                                        ProductTable.TableName, ProductTable.Product_Idn,
                                        ProductTable.Title, ProductTable.Version,ProductTable.DataSourceType);

            return _database.ExecuteDataTable(sql, new object[] { productDataSourceType });
        }

        /// <summary>
        /// Gets the esid products.
        /// </summary>
        /// <param name="productDataSourceType">Type of the product data source.</param>
        /// <returns></returns>
        public DataTable GetEsidProducts(int productDataSourceType)
        {
            // Uses the same filter as GetEsidAppProductNameVersion, but returns original id and
            // main exe instead of title and version.
            string sql = string.Format("select {1}, {2}, {3} from {0} where {4} = ?",
                                        ProductTable.TableName, ProductTable.Product_Idn,
                                        ProductTable.OriginalID, ProductTable.MainExe, ProductTable.DataSourceType);

            return _database.ExecuteDataTable(sql, new object[] { productDataSourceType });
        }

        /// <summary>
        /// Delete the products included in the product suite from a source (e.g. DALSALOR Product Descriptor)
        /// </summary>
        /// <param name="ID">The ID of product suite in DB.</param>
        public void DeleteProductSuiteREF(int ID)
        {
            // Removes every child link of the suite at once; the two-argument overload removes a
            // single child.
            string sql = string.Format("delete from {0} where {1} = ?",
                                        ProductSuiteREFTable.TableName, ProductSuiteREFTable.ProductSuite_Idn);

            this._database.ExecuteNonQuery(sql, new object[] { ID });
        }

        /// <summary>
        /// Add product suite REF into DB.
        /// </summary>
        /// <param name="productSuiteID">The Module ID of product suite in DB.</param>
        /// <param name="childProductIdn">The product ID of child product in DB.</param>
        public bool AddProductSuiteREF(int productSuiteID, int childProductIdn)
        {
            // Column and value arrays line up by index: suite id, then child product id.
            string[] column = {ProductSuiteREFTable.ProductSuite_Idn,
                                ProductSuiteREFTable.Product_Idn};
            object[] value = {productSuiteID, childProductIdn};

            // Reports success when ExecuteInsert returns a positive value.
            return _database.ExecuteInsert(ProductSuiteREFTable.TableName, column, value) > 0;
        }

        /// <summary>
        /// Delete a row from Product Suite REF table.
        /// </summary>
        /// <param name="productSuiteID">The Product Suite ID.</param>
        /// <param name="childProductIdn">The ID of the child product.</param>
        public void DeleteProductSuiteREF(int productSuiteID, int childProductIdn)
        {
            // Both ids must match, so the suite's other children stay linked.
            string sql = string.Format("delete from {0} where {1} = ? and {2} = ?",
                                        ProductSuiteREFTable.TableName, ProductSuiteREFTable.ProductSuite_Idn, ProductSuiteREFTable.Product_Idn);

            this._database.ExecuteNonQuery(sql, new object[] { productSuiteID, childProductIdn });
        }

        /// <summary>
        /// Gets the sub product based on Product Suite ID..
        /// </summary>
        /// <param name="productSuiteID">The Product Suite ID.</param>
        /// <returns></returns>
        public DataTable GetSubProductsOfProductSuite(int productSuiteID)
        {
            // Joins products to the suite reference table, returning full product rows for every
            // child linked to the suite. A child linked twice appears twice.
            string sql = string.Format("select a.* from {0} a, {1} b where {2} = ? and a.{3} = b.{4}",
                                        ProductTable.TableName, ProductSuiteREFTable.TableName,
                                        ProductSuiteREFTable.ProductSuite_Idn,
                                        ProductTable.Product_Idn, ProductSuiteREFTable.Product_Idn);

            return this._database.ExecuteDataTable(sql, new object[] { productSuiteID });
        }

        /// <summary>
        /// Gets Product Suite Module ID by product Idn.
        /// </summary>
        /// <param name="productID">The Product ID.</param>
        /// <returns></returns>
        public DataTable GetProductSuiteBySubProductID(int productID)
        {
            // The subquery finds the suite id recorded for this product, and the outer query
            // returns that suite's own product row. The = comparison expects the subquery to yield
            // at most one distinct suite id, and if the product belongs to no suite nothing
            // matches and no rows return.
            string sql = string.Format("select distinct * from {0} " +
                                        " where ({1} = (select distinct {2} from {3} where {4} = ? ))",
                                        ProductTable.TableName,
                                        ProductTable.Product_Idn,
                                        ProductSuiteREFTable.ProductSuite_Idn,
                                        ProductSuiteREFTable.TableName,
                                        ProductSuiteREFTable.Product_Idn);
            return this._database.ExecuteDataTable(sql, new object[] { productID });
        }


        /// <summary>
        /// Gets the sub products of version wildcard product.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="version">The version.</param>
        /// <param name="productTypeForVerserionWildcardProduct">Product type for version wildcards in <see cref="TableProductType"/>.</param>
        /// <returns></returns>
        public DataTable GetSubProductsOfVersionWildcardProduct(string title, string version, int productTypeForVerserionWildcardProduct)
        {
            // Stays empty unless the version is exactly *, so the extra null test below is added
            // only in that case.
            string sqlAddForNull = string.Empty;
            if (version == "*")
            {
                // With version *, products that have no version at all are included alongside
                // those matched by the LIKE.
                sqlAddForNull = string.Format(" or {0} is null", ProductTable.Version);
            }

            // Title and version use LIKE with backslash as the escape character, and slot {4} puts
            // the optional null test inside the version parentheses. The last condition leaves out
            // rows of the given product type, so wildcard products are not listed among their own
            // matches.
            string sql = string.Format("select * from {0} where {1} like ? escape '\\' and ( {2} like ? escape '\\' {4} ) and {3} <> ?",
                                        ProductTable.TableName, 
                                        ProductTable.Title, ProductTable.Version,
                                        ProductTable.DALSALORProduct, sqlAddForNull);

            // Title and version pass through EscapeSpecialChars4SQLLike before binding, and the
            // parameter order is title, version, product type.
            return _database.ExecuteDataTable(sql, new object[] { EscapeSpecialChars4SQLLike(title), 
                                                                    EscapeSpecialChars4SQLLike(version), 
                                                                    productTypeForVerserionWildcardProduct });
        }

        /// <summary>
        /// Gets the covered product IDs of version wildcard product.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="version">The version.</param>
        /// <param name="productType">Product type for version wildcards in <see cref="TableProductType"/>.</param>
        /// <returns></returns>
        public DataTable GetCoveredProductIDsOfVersionWildcardProduct(string title, string version, int productType)
        {
            // Same null handling as GetSubProductsOfVersionWildcardProduct: only the exact version
            // * also accepts a null version.
            string sqlAddForNull = string.Empty;
            if (version == "*")
            {
                sqlAddForNull = string.Format(" or {0} is null", ProductTable.Version);
            }

            // Applies the same LIKE and type filter as GetSubProductsOfVersionWildcardProduct, but
            // returns only product ids. Slot {5} carries the optional null test.
            string sql = string.Format("select {4} from {0} where {1} like ? escape '\\' and ( {2} like ? escape '\\' {5} ) and {3} <> ?",
                                        ProductTable.TableName,
                                        ProductTable.Title, ProductTable.Version,
                                        ProductTable.DALSALORProduct,
                                        ProductTable.Product_Idn, sqlAddForNull);

            // The parameters are escaped and ordered as title, version, product type, matching the
            // three ? marks.
            return _database.ExecuteDataTable(sql, new object[] { EscapeSpecialChars4SQLLike(title), 
                                                                    EscapeSpecialChars4SQLLike(version), 
                                                                    productType });
        }


        /// <summary>
        /// Get sub- product information of version wildcard product
        /// </summary>
        /// <param name="title">title of main exe file</param>
        /// <param name="version">version of main exe file</param>
        /// <param name="productType">Product type for version wildcards in <see cref="TableProductType"/>.</param>
        /// <returns></returns>
        public DataTable GetSubProductsOfVersionWildcardProductEx(string title, string version, int productType)
        {
            // Only the exact version * widens the match to null versions.
            string sqlAddForNull = string.Empty;
            if (version == "*")
            {
                sqlAddForNull = string.Format(" or {0} is null", ProductTable.Version);
            }

            // Applies the same matching rules as the two methods above, but returns id,
            // DALSALORProduct and data source type, so the caller can see each match's type and
            // source.
            string sql = string.Format("select {0}, {1}, {2} from {3} where {4} like ?  escape '\\' and ({5} like ?  escape '\\' {7} ) and {6} <> ?",
                                        ProductTable.Product_Idn, ProductTable.DALSALORProduct, ProductTable.DataSourceType,
                                        ProductTable.TableName,
                                        ProductTable.Title, ProductTable.Version,
                                        ProductTable.DALSALORProduct, sqlAddForNull);

            // The parameter order is title, version, product type, with both strings passed
            // through EscapeSpecialChars4SQLLike.
            return _database.ExecuteDataTable(sql, new object[] { EscapeSpecialChars4SQLLike(title), 
                                                                    EscapeSpecialChars4SQLLike(version), 
                                                                    productType });
        }


        /// <summary>
        /// Gets the product matching flag of custom suite.
        /// </summary>
        /// <param name="productIdn">The product idn.</param>
        /// <returns></returns>
        public DataRow GetProductMatchingFlagOfCustomSuite(int productIdn)
        {
            // Reads only the file matching column of one product, by id.
            string sql = string.Format("select {0} from {1} where {2} = ?",
                                                    ProductTable.FileMatching, ProductTable.TableName, ProductTable.Product_Idn);
            return this._database.ExecuteRow(sql, new object[] { productIdn });
        }


        /// <summary>
        /// Gets the products excluded by action.
        /// </summary>
        /// <param name="actionPredefine">The action predefine.</param>
        /// <param name="actionInvisiable">The action invisiable.</param>
        /// <param name="productTypeVersionWildcard">Product type for verserion wildcards in <see cref="TableProductType"/>.</param>
        /// <returns></returns>
        public DataTable GetProductsExcludedByAction(int actionPredefine, int actionInvisiable, int productTypeVersionWildcard)
        {
            // Leaves out both given actions and the version wildcard type, and returns id, title
            // and version. The parameters follow the three ? marks in that order.
            string sql = string.Format("select {0}, {1}, {2} from {3} where {4} <> ? and {4} <> ? and {5} <> ?",
                                        ProductTable.Product_Idn, ProductTable.Title,
                                        ProductTable.Version, ProductTable.TableName, ProductTable.Action,
                                        ProductTable.DALSALORProduct);
            return this._database.ExecuteDataTable(sql, new object[] { actionPredefine, actionInvisiable, productTypeVersionWildcard });
        }

        /// <summary>
        /// Sets the product action invisible.
        /// </summary>
        /// <param name="products">The products.</param>
        /// <param name="actionInvisible">The action invisible.</param>
        public void SetProductAction2Invisible(List<int> products, int actionInvisible)
        {
            // Expects a non-null list; an empty one returns without running any SQL.
            if (products.Count == 0)
            {
                return;
            }

            string strProductIds = string.Empty;
            // Slot 0 holds the new action and the ids follow it.
            object[] paras = new object[products.Count + 1];
            paras[0] = actionInvisible;
            for(int i=0; i<products.Count; i++)
            {
                if(i!=0)
                {
                    strProductIds += ", ";
                }
                // For example, products [4, 7] give the text " ? ,  ? " and the parameters
                // [actionInvisible, 4, 7].
                strProductIds += " ? ";
                paras[i+1] = products[i];
            }
            // Unlike UpdateAction with a list, no current action is protected here, so every
            // listed product gets the new action.
            string sql = string.Format("update {0} set {1} = ? where {2} in ({3})",
                                        ProductTable.TableName, ProductTable.Action, ProductTable.Product_Idn,
                                        strProductIds);
            this._database.ExecuteNonQuery(sql, paras);
        }

        /// <summary>
        /// Sets the unkown manufacturer.
        /// </summary>
        /// <param name="manufacturerID">The manufacturer ID.</param>
        public void SetUnkownManufacturer(int manufacturerID)
        {
            // Fills in the manufacturer only where it is null; products that already have one,
            // including 0, keep it. The same column fills both {1} slots.
            string sql = string.Format("update {0} set {1} = ? where {1} is null",
                                        ProductTable.TableName, ProductTable.Manufacturer_Idn);
            this._database.ExecuteNonQuery(sql, new object[] { manufacturerID });
        }

        /// <summary>
        /// Gets the max product ID.
        /// </summary>
        /// <returns></returns>
        public int GetMaxProductID()
        {
            string sql = string.Format("select max({1}) from {0}", ProductTable.TableName, ProductTable.Product_Idn);
            // On an empty table max returns null in SQL, and that scalar is then converted through
            // OptionalInt.
            return OptionalInt(this._database.ExecuteScalar(sql, new object[] { }));
        }

        /// <summary>
        /// Gets all product sync.
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllProductSync()
        {
            // Returns the marker id and product id of every sync marker.
            string sql = string.Format("select {1}, {2} from {0}", ProductNeedSyncTable.TableName, ProductNeedSyncTable.SLM_ProductNeedSync_Idn, ProductNeedSyncTable.Product_Idn);
            return this._database.ExecuteDataTable(sql, new object[] { });
        }

        /// <summary>
        /// Gets the products greater then ID.
        /// </summary>
        /// <param name="minID">The min ID.</param>
        /// <returns></returns>
        public DataTable GetProductsGreaterThanID(int minID)
        {
            // The comparison is strictly greater than, so passing the current maximum from
            // GetMaxProductID returns nothing until a higher id exists.
            string sql = string.Format("select {1} from {0} where {1} > ?", ProductTable.TableName, 
                                                                                ProductTable.Product_Idn);
            return this._database.ExecuteDataTable(sql, new object[] { minID });
        }

        /// <summary>
        /// Gets the product without manufactur.
        /// </summary>
        /// <returns></returns>
        public DataTable GetProductWithoutManufactur()
        {
            // Returns id, publisher and title of products whose manufacturer is null, which are
            // the rows SetUnkownManufacturer would fill.
            string sql = string.Format("select {2}, {3}, {4} from {0} where {1} is null",
                                        ProductTable.TableName,
                                        ProductTable.Manufacturer_Idn,
                                        ProductTable.Product_Idn,
                                        ProductTable.Publisher,
                                        ProductTable.Title);

            return this._database.ExecuteDataTable(sql, new object[] { });
        }

        /// <summary>
        /// Gets all main exe's manufacturer.
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllMainExeManufacturer()
        {
            // Inner joins match each product's MainExe id to a file info row and its manufacturer
            // id to a manufacturer row, giving file name, manufacturer id and name. Products
            // missing either match are absent, and a manufacturer with several main exes appears
            // once per file.
            string sql = string.Format("select f.{6}, m.{7}, m.{8} from {0} p, {1} f, {2} m where p.{3} = f.{5} and p.{4} = m.{7}",
                                        ProductTable.TableName,
                                        FileInfoTable.TableName,
                                        ManufacturerTable.TableName,
                                        ProductTable.MainExe,
                                        ProductTable.Manufacturer_Idn,
                                        FileInfoTable.FileInfo_Idn,
                                        FileInfoTable.FileName,
                                        ManufacturerTable.Manufacturer_Idn,
                                        ManufacturerTable.Name);

            // The parameter array is empty because the text has no ? marks.
            return this._database.ExecuteDataTable(sql, new object[] { });
        }

        /// <summary>
        /// Sql template of querying computers after matching inclusive should be 0, 
        /// the file info specified by product_idn should be registered in system
        /// </summary>
        private string Template4ADP = string.Format(@"
				select distinct
					Computer_Idn
				from					
					{0}
				where					
					Product_Idn = ?",
            ProductComputerTable.TableName);


        /// <summary>
        /// Sql template of querying computers after matching inclusive count >=1
        /// </summary>
        private string Template4Any = string.Format(@"
				select distinct
					{0}.Computer_Idn
				from
					{1},
					{2},					
					{0}
				where
					({1}.Product_Idn = ?) and
					({1}.Product_Idn = {2}.Product_Idn) and
					({2}.FileInfo_Idn = {0}.FileInfo_Idn)",
            FileInfoInstanceTable.TableName,
            ProductTable.TableName,
            ProductFileTable.TableName);

        /// <summary>
        /// Sql template of querying computers after matching inclusive == 1
        /// </summary>
        private string Template4All = string.Format(@"
				select
					{0}.Computer_Idn
				from
					ProductFile,
					FileInfo,
					{0}
				where
					ProductFile.Product_Idn = ?
					and (ProductFile.FileInfo_Idn = FileInfo.FileInfo_Idn)
					and (FileInfo.FileInfo_Idn = {0}.FileInfo_Idn)
				group by
					{0}.Computer_Idn
				having
					(count(distinct FileInfo.FileName) = ?)
					and (sum(Include - 1) = 0)",
            FileInfoInstanceTable.TableName);
    }
}
