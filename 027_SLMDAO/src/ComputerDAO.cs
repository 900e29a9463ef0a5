/*
 * Reads computers, their installed products and the product matching their operating system, and
 * relinks computers when one product replaces another. Most methods build SQL from the
 * SLM.DAO.Tables constants with string.Format and bind values to ? placeholders through the
 * inherited _database. GetComputersByUserIdn instead opens a fresh connection, runs an inventory
 * Query and disposes the connection when done. UpdateADPComputer runs three statements whose order
 * matters: the relinks come before the delete.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using CyviVia.DataServices;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using SLM.DAO.Tables;

namespace SLM.DAO
{
	/// <summary>
	/// ComputerDAO's summary description.
	/// </summary>
	public class ComputerDAO : BaseDAO
	{
        /// <summary>
        /// Returns whole Computer rows whose DeviceId matches, not just the id.
        /// </summary>
        public DataTable GetComputerID(String deviceID)
        {
            string sql = string.Format(
                "select * from {0} where {1} = ?",
                ComputerTable.TableName, ComputerTable.DeviceId);
            return _database.ExecuteDataTable(sql, new object[] { deviceID });
        }

        public object GetDeviceID(int computerIdn)
        {
            // Placeholders are filled out of order: {0} is the table name, {1} DeviceId and {2}
            // Computer_Idn.
            string sql = string.Format("select {1} from {0} where {2} = ?",
                                        ComputerTable.TableName,
                                        ComputerTable.DeviceId,
                                        ComputerTable.Computer_Idn);
            return _database.ExecuteScalar(sql, new object[] { computerIdn });
        }

        public ArrayList GetAllComputerIdnList()
        {
            ArrayList computerList = new ArrayList();

            string sql = string.Format("select {0} from {1}",
                                        ComputerTable.Computer_Idn,
                                        ComputerTable.TableName);
            DataTable dt = this._database.ExecuteDataTable(sql);
            int computerID;
            foreach (DataRow dr in dt.Rows)
            {
                // Each id passes through OptionalInt before it is boxed into the untyped
                // ArrayList.
                computerID = OptionalInt(dr[ComputerTable.Computer_Idn]);
                computerList.Add(computerID);
            }

            return computerList;
        }

        public DataRow GetOSProduct(int computerID)
        {
            // The join is on text, not ids: a Product row matches when its Title equals the
            // computer's OSType.
            string sql = string.Format(
@"select {0}.* from {0},{1} where {0}.{2} = {1}.{3} and {1}.{4} = ? ",
                ProductTable.TableName, Operating_SystemTable.TableName,
                ProductTable.Title, Operating_SystemTable.OSType,
                Operating_SystemTable.Computer_Idn);
            return _database.ExecuteRow(sql, new object[] { computerID });
        }

        public DataTable GetProductList(int computerIdn, int actionIgnore, int actionRaw)
        {
            // Products whose Action equals either value are dropped; select * returns columns from
            // both tables.
            string sql = string.Format(
                @"select * from {0}, {1} where {0}.{2} = {1}.{3} and {1}.{4} = ? and {0}.{5} <> ? and {0}.{5} <> ?",
                ProductTable.TableName, ProductComputerTable.TableName,
                ProductTable.Product_Idn, ProductComputerTable.Product_Idn,
                ProductComputerTable.Computer_Idn, ProductTable.Action);
            return _database.ExecuteDataTable(sql, new object[] { computerIdn, actionIgnore, actionRaw});
        }

        public DataTable LoadAllProductComputers()
        {
            string sql = string.Format ("select {0}, {1} from {2}",
                ProductComputerTable.Computer_Idn, ProductComputerTable.Product_Idn,
                ProductComputerTable.TableName);
            return _database.ExecuteDataTable(sql);
        }

        public DataTable LoadAllOSProductComputers()
        {
            // Same Title = OSType join as GetOSProduct, run for all computers and ordered by
            // computer id so each computer's rows are adjacent.
            string sql = string.Format ("select p.{0}, os.{1} from {2} p, {3} os where p.{4} = os.{5} order by os.{1} ",
                ProductTable.Product_Idn, Operating_SystemTable.Computer_Idn,
                ProductTable.TableName, Operating_SystemTable.TableName,
                ProductTable.Title, Operating_SystemTable.OSType);
            return _database.ExecuteDataTable(sql);
        }

        public DataTable GetComputers(List<int> computerIDs)
        {
            // The ids are written into the SQL text by GetContactSqlString instead of being bound
            // as parameters.
            string sql = string.Format(
                @"select {1}, {2} from {0} where {1} in ({3})",
                ComputerTable.TableName, ComputerTable.Computer_Idn, ComputerTable.DeviceName,
                GetContactSqlString(computerIDs));
            return _database.ExecuteDataTable(sql);
        }

        public DataTable GetComputersByUserIdn(int userID)
        {
            // Uses its own connection instead of _database; the finally block disposes it even
            // when the query throws.
            CyviViaDatabase ld = CyviViaDatabase.GetFresh();
            try
            {
                SLMLog.DebugLog("ComputerDAO.GetComputersByUserIdn begin:{0}", DateTime.Now);
                ArrayList alDisplay = new ArrayList();
                alDisplay.Add(Bnf.Computer.ID);
                alDisplay.Add(Bnf.Computer.DeviceName);

                // Only computer ID and device name are requested, the query type is Computer, and
                // userID goes both to the constructor and to DoQuery.
                Query query = new Query(ld.ConnectionString, null, userID, null, alDisplay, null, null, null, false, QueryType.Computer);
                query.DoQuery(userID);
                SLMLog.DebugLog("ComputerDAO.GetComputersByUserIdn end:{0}", DateTime.Now);

                // Returns null rather than an empty table when there is no result set, so callers
                // must check for null.
                if ((query.Items == null) || (query.Items.Tables == null))
                {
                    return null;
                }

                return query.Items.Tables[0];
            }
            finally
            {
                if (ld != null)
                    ld.Dispose();
            }
        }

        /// <summary>
        /// Moves product links from oldProductID to newProductID for one hash. The first UPDATE
        /// relinks rows that carry the hash and skips computers that already have the new product,
        /// so no computer gets it twice. The second does the same for rows with no hash and stamps
        /// productHashID on them. The DELETE then removes the old rows still carrying the hash,
        /// which are the ones skipped by the first UPDATE. Example: computer 8 holding only (10,
        /// hash 3) ends with (20, 3), while computer 7 holding (10, 3) and (20) loses its (10, 3)
        /// row.
        /// </summary>
        public void UpdateADPComputer(int oldProductID, int newProductID, int productHashID)
        {
            //  Update with new product
            string sql = "UPDATE ProductComputer SET Product_idn = ? where Product_Idn = ? AND ProductHash_Idn = ? AND Computer_Idn NOT IN (SELECT Computer_Idn from ProductComputer WHERE Product_Idn = ?)";
            _database.ExecuteNonQuery(sql, new object[] { newProductID, oldProductID, productHashID, newProductID });

            //  Update the products in products computer which have no hash yet.
            sql = "UPDATE ProductComputer SET Product_idn = ?, ProductHash_Idn = ? where Product_Idn = ? AND ProductHash_Idn IS NULL AND Computer_Idn NOT IN (SELECT Computer_Idn from ProductComputer WHERE Product_Idn = ?)";
            _database.ExecuteNonQuery(sql, new object[] { newProductID, productHashID, oldProductID, newProductID });

            // Delete all matching old product rows - updated previously
            sql = "DELETE FROM ProductComputer where Product_Idn = ? and ProductHash_Idn = ?";
            _database.ExecuteNonQuery(sql, new object[] { oldProductID, productHashID });
        }

        public DataTable GetAllMatchedADPComputer()
        {
            // Returns the ProductComputer id, product and computer for links whose product appears
            // in ProductHash; without DISTINCT, a product listed in several ProductHash rows
            // repeats each of its links.
            string sql = string.Format(
                @"select pc.{3}, pc.{4}, pc.{5} from {0} ph, {1} pc where ph.{2} = pc.{4}",
                ProductHashTable.TableName, ProductComputerTable.TableName,
                ProductHashTable.Product_Idn, ProductComputerTable.ProductComputer_Idn,
                ProductComputerTable.Product_Idn, ProductComputerTable.Computer_Idn);
            return _database.ExecuteDataTable(sql);
        }
	}
}
