/*
 * Reads and changes the ProductFile map that links product rows to FileInfo rows, and builds each
 * SQL string with string.Format from the column-name constants in the Tables classes. Table and
 * column names are spliced into the text, while most values go in as positional "?" arguments to
 * _database in the order the placeholders appear. BulkInsertMultiMainExeFile cuts a list into
 * chunks and sends one INSERT ... SELECT ... UNION ALL statement per chunk. IncludeProductFile
 * calls ProductFileExists before it updates. Only ResetAllEsidAppFileMaps catches exceptions;
 * every other method lets database errors reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyviVia.DataServices;
using SLM.DAO;
using SLM.DAO.Tables;
using SLM.Interface;
using System.Data;

namespace SLM.DAO
{
    /// <summary>
    /// Every query below runs through the _database member, and each method is one self-contained
    /// statement, so callers may use them in any order.
    /// </summary>
    public class ProductFileDAO : BaseDAO
    {
        /// <summary>
        /// Delete the product-file maps of the products with the given data source type.
        /// </summary>        
        public bool ResetAllEsidAppFileMaps(int productDataSourceTypeForEsidApp) {
            // isSuccess starts true and only the catch block clears it, so true means the delete
            // did not throw, even when no rows matched.
            bool isSuccess = true;
            try
            {
                // The subquery picks the Product_Idn values whose DataSourceType equals the
                // argument, so maps of products with other data source types stay in place.
                string query = "delete from {0} where {1} in (select {2} from {3} where {4} = ?)";
                string queryWithReplacements = string.Format(query, ProductFileTable.TableName, ProductFileTable.Product_Idn, ProductTable.Product_Idn, ProductTable.TableName, ProductTable.DataSourceType);
                _database.ExecuteNonQuery(queryWithReplacements, productDataSourceTypeForEsidApp);
            }
            catch (Exception e)
            {
                // Only the exception message is logged, and the caller gets false in place of the
                // exception.
                SLMLog.ErrLog("ProductFileDAO.ResetAllEsidAppFileMaps " + e.Message);
                isSuccess = false;
            }
            return isSuccess;
        }

        public DataTable GetAllAppFileMaps()
        {
            DataTable dt = new DataTable();
            // The placeholder numbers do not follow text order: {0} is the table and {1} to {3}
            // are the three selected columns.
            string sql = "select {1}, {2}, {3} from {0}";
            string sqlWithReplacements = string.Format(sql, ProductFileTable.TableName, ProductFileTable.ProductFile_Idn, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn);            
            return _database.ExecuteDataTable(sqlWithReplacements);
        }

        public void BulkInsertMultiMainExeFile(List<KeyValuePair<int, int>> mutiMainExeList)
        {
            // A null or empty list returns before any SQL is built, so nothing is sent to the
            // database.
            if (mutiMainExeList == null || mutiMainExeList.Count == 0)
            {
                return;
            }

            int maxNum = 100;//unions a maximum of 100 select statements
            // With 250 pairs, start takes the values 0, 100 and 200, and the third call inserts
            // the last 50 pairs.
            for (int start = 0; start < mutiMainExeList.Count; start += maxNum)
            {
                BulkInsertMultiMainExeFile(mutiMainExeList, start, maxNum);
            }
        }

        /// <summary>
        /// Each pair's Key goes to Product_Idn and its Value to FileInfo_Idn, and every row gets
        /// IsMainExe 1 and Include 0.
        /// </summary>
        public void BulkInsertMultiMainExeFile(List<KeyValuePair<int, int>> mutiMainExeList, int start, int maxNum)
        {
            string sql = "Insert into {0} ({1}, {2}, {3}, {4}) ";            
            string sqlWithReplacements = string.Format(sql, ProductFileTable.TableName, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn, ProductFileTable.IsMainExe, ProductFileTable.Include);            
            
            //store the sql statement in builder.
            StringBuilder sqlBuilder = new StringBuilder(sqlWithReplacements, maxNum * 32);
            // Oracle needs "from dual" for a SELECT with no table, and the constants 1 and 0 line
            // up with IsMainExe and Include in the column list.
            string valuesFormat = "select {0}, {1}, 1, 0" + (_database.IsOracle ? " from dual" : "");            
            // The loop stops at the chunk end or the list end, whichever comes first; with start
            // 200, maxNum 100 and 250 pairs, i runs from 200 to 249.
            for (int i = start; i < start + maxNum && i < mutiMainExeList.Count; i++)
            {
                // The separator goes only between selects, so the first select follows the column
                // list directly; UNION ALL keeps repeated pairs as separate rows.
                if (i != start)
                {
                    sqlBuilder.Append(" union all ");
                }
                sqlBuilder.AppendFormat(valuesFormat, mutiMainExeList[i].Key, mutiMainExeList[i].Value);
            }
            // The integers are formatted into the text rather than passed as arguments, and if
            // this call throws, the outer loop sends no further chunks.
            _database.ExecuteNonQuery(sqlBuilder.ToString());
        }

        public bool AddProductFile(int productIdn, int fileIdn)
        {
            string[] cols = { ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn };
            object[] vals = { productIdn, fileIdn };
            // Only the product and file columns are given, and the result is true when
            // ExecuteInsert returns a count above zero.
            return _database.ExecuteInsert(ProductFileTable.TableName, cols, vals) > 0;
        }

        public bool DeleteProductFile(int productIdn, int fileIdn)
        {
            string sql = string.Format(
                "delete from {0} where {1} = ? and {2} = ?",
                ProductFileTable.TableName, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn);
            _database.ExecuteNonQuery(sql, productIdn, fileIdn);
            // The result is always true, whether or not any row matched the pair.
            return true;
        }

        public void DeleteProductFile(int[] ids)
        {
            _database.ExecuteDelete(ProductFileTable.TableName, ids);
        }

        public bool IncludeProductFile(int productIdn, int fileIdn, bool include)
        {
            // A missing pair gives false without an update, so true means the row existed when it
            // was checked.
            if (!ProductFileExists(productIdn, fileIdn))
                return false;

            string update = string.Format(
                "update {0} set {1} = ? where {2} = ? and {3} = ?",
                ProductFileTable.TableName, ProductFileTable.Include, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn);
            // The bool is stored as 1 or 0 in Include, and the arguments fill the three "?" in the
            // order Include, product, file.
            _database.ExecuteNonQuery(update, include ? 1 : 0, productIdn, fileIdn);

            return true;
        }

        public DataTable GetProductFiles(int productIdn)
        {
            // This joins FileInfo to ProductFile on FileInfo_Idn for one product and returns every
            // column of both tables, so FileInfo_Idn appears twice in each row.
            string sql = "select {0}.*, {1}.* from {0}, {1} where {0}.{2} = {1}.{3} and {1}.{4} = ?";
            string sqlWithReplacements = string.Format(
                sql, FileInfoTable.TableName, ProductFileTable.TableName, FileInfoTable.FileInfo_Idn,
                ProductFileTable.FileInfo_Idn, ProductFileTable.Product_Idn);
            DataTable dt = _database.ExecuteDataTable(sqlWithReplacements, productIdn);
            return dt;
        }

        internal bool ProductFileExists(int productIdn, int fileIdn)
        {
            string sql = string.Format(
                "select * from {0} where {1} = ? and {2} = ?",
                ProductFileTable.TableName, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn);
            // A non-null row from ExecuteRow counts as existing; any number of matching rows gives
            // the same answer.
            return _database.ExecuteRow(sql, productIdn, fileIdn) != null;
        }

        public DataTable GetProductFilesForWholeMatchingAllProducts(int flagProductMatching)
        {
            // Only ProductFile columns come back, for products whose FileMatching equals the flag,
            // sorted by Product_Idn so that rows of one product sit together.
            string sql = "select {0}.* from {0},{2} where {0}.{1} = {2}.{3} and {2}.{4} = ? order by {0}.{1}";
            string sqlWithReplacements = string.Format(
                sql, ProductFileTable.TableName, ProductFileTable.Product_Idn,
                ProductTable.TableName, ProductTable.Product_Idn, ProductTable.FileMatching);
            DataTable dt = _database.ExecuteDataTable(sqlWithReplacements, flagProductMatching);
            return dt;
        }

        public int GetProductFileID(int dbAppIdn, int dbFileIdn)
        {
            string sql = "select {1} from {0} where {2} = ? and {3} = ?";
            string sqlWithReplacements = string.Format(
                sql, ProductFileTable.TableName, ProductFileTable.ProductFile_Idn,
                ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn);
            // The raw scalar from ExecuteScalar is converted by BaseDAO.OptionalInt before it is
            // returned.
            return BaseDAO.OptionalInt(_database.ExecuteScalar(sqlWithReplacements, dbAppIdn, dbFileIdn));
        }

        public DataTable GetAllADPMap(int ADPType, int matchedADPType, int dataSourceType)
        {
            // {7} is DALSALORProduct, so a product matches when DALSALORProduct equals either ADPType or
            // matchedADPType and DataSourceType equals dataSourceType. Each row holds product,
            // file and map ids, the file name and size, and the product GUID and title.
            string sql = "select pf.{3}, pf.{4}, pf.{5}, f.{10}, f.{11}, p.{12}, p.{13} from {0} p, {1} pf, {2} f where (p.{7} = ? or p.{7} = ?) and p.{8} = ? and p.{6} = pf.{3} and pf.{4} = f.{9}";
            string sqlWithReplacements = string.Format(
                sql, 
                ProductTable.TableName, ProductFileTable.TableName, FileInfoTable.TableName, ProductFileTable.Product_Idn, ProductFileTable.FileInfo_Idn, ProductFileTable.ProductFile_Idn, 
                ProductTable.Product_Idn, ProductTable.DALSALORProduct, ProductTable.DataSourceType, FileInfoTable.FileInfo_Idn, FileInfoTable.FileName, FileInfoTable.FileSize, ProductTable.ProductGUID, ProductTable.Title);
            return _database.ExecuteDataTable(sqlWithReplacements, ADPType, matchedADPType, dataSourceType);
        }

        //Delete the map between product and file which the products in the productIdList
        public void DeleteProductFileByProducts(int[] productIdList)
        {
            // The ids are written into the IN list by BaseDAO.GetContactSqlString rather than
            // passed as arguments, and all maps of every listed product go in one statement.
            string query = string.Format("delete from {0} where {1} in ({2})", ProductFileTable.TableName, ProductFileTable.Product_Idn, BaseDAO.GetContactSqlString(productIdList));
            _database.ExecuteNonQuery(query);
        }

        public DataTable GetAllProductFilesWithoutManufacturer()
        {
            // Products with a null Manufacturer_Idn are joined through the map to FileInfo, giving
            // one row per mapped file with the product id and the file name.
            string sql = "select p.{4}, f.{8} from {0} p, {1} pf, {2} f where p.{3} is null and p.{4} = pf.{5} and pf.{6} = f.{7}";
            string sqlWithReplacements = string.Format(
                sql,
                ProductTable.TableName, ProductFileTable.TableName, FileInfoTable.TableName, 
                ProductTable.Manufacturer_Idn, ProductTable.Product_Idn, ProductFileTable.Product_Idn,
                ProductFileTable.FileInfo_Idn, FileInfoTable.FileInfo_Idn, FileInfoTable.FileName);
            return _database.ExecuteDataTable(sqlWithReplacements);
        }

        public DataTable GetAllMainExe() {

            // Only rows flagged IsMainExe = 1 come back, as map id and product id pairs.
            string sql = "select {1}, {2} from {0} where {3} = 1";
            string sqlWithReplacements = string.Format(sql, ProductFileTable.TableName, 
                ProductFileTable.ProductFile_Idn, ProductFileTable.Product_Idn, ProductFileTable.IsMainExe);

            return _database.ExecuteDataTable(sqlWithReplacements);
        }

    }
}
