/*
 * Manages the links between product suites and their member applications. Links are added one pair
 * at a time, checked for existing pairs, and read back with each suite's data source type. They
 * are removed either by link ids or in bulk for every suite from one data source.
 */
using System;
using System.Data;
using System.Text;
using CyviVia.DataServices;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    public class SuiteAppsDAO : BaseDAO
    {
        public bool DeleteESIDSuiteApps(int sourceType)
        {
            bool result = true;

            try
            {
                // A link is removed when its suite is a product of the given source type; the
                // application side is not checked.
                string sqlCmd = "delete from {0} where {1} in (select {2} from {3} where {4} = ?)";
                string sql = String.Format(sqlCmd,
                    ProductSuiteREFTable.TableName, ProductSuiteREFTable.ProductSuite_Idn,
                    ProductTable.Product_Idn, ProductTable.TableName, ProductTable.DataSourceType);

                _database.ExecuteNonQuery(sql, new object[] { sourceType });
            }
            catch (Exception ex)
            {
                SLMLog.ErrLog("SuiteAppsDAO.ResetAllMaps {0}", ex.Message);
                // Errors are logged and reported as false rather than thrown, so callers must
                // check the result.
                result = false;
            }
            return result;
        }

        public int AddSuiteAppMap(int SuiteIdn, int AppIdn)
        {
            string[] names = new string[] 
            { 
                ProductSuiteREFTable.ProductSuite_Idn,
                ProductSuiteREFTable.Product_Idn
            };
            object[] values = new object[]
            {
                SuiteIdn,
                AppIdn
            };
            return _database.ExecuteInsert(ProductSuiteREFTable.TableName, names, values);
        }

        public int GetIDScarlar(int dbSuiteIdn, int dbAppIdn)
        {
            string sqlCmd = String.Format("select count(*) from {0} where {1} = ? and {2} = ?",
                ProductSuiteREFTable.TableName, ProductSuiteREFTable.ProductSuite_Idn,ProductSuiteREFTable.Product_Idn);
            // Counts the matching suite and application pairs, so any result above 0 means the
            // link exists; a null scalar becomes 0.
            return OptionalInt(_database.ExecuteScalar(sqlCmd, new object[] { dbSuiteIdn, dbAppIdn }));
        }

        public DataTable GetAllProductSuiteMap()
        {
            // The join is on the suite column, so the data source type is the suite's, and rows
            // come grouped by suite.
            string query = "select psr.{1}, psr.{2}, psr.{3}, p.{4} from {0} psr, {5} p where psr.{2} = p.{6} order by psr.{2}";
            string sql = String.Format(query, ProductSuiteREFTable.TableName, ProductSuiteREFTable.ProductSuiteREF_Idn,
                ProductSuiteREFTable.ProductSuite_Idn, ProductSuiteREFTable.Product_Idn, ProductTable.DataSourceType,
                ProductTable.TableName, ProductTable.Product_Idn);
            return base._database.ExecuteDataTable(new StringBuilder(sql).ToString(), new object[] { });
        }

        public void Delete(int[] ids)
            {
            _database.ExecuteDelete(ProductSuiteREFTable.TableName, ids);
            }

    }
}
