/*
 * Keeps the rows of the product hash table. A hash is added with its product and original product,
 * its product can later be reassigned, a row can be deleted by its own id, and all rows can be
 * read back at once.
 */
using System;
using CyviVia.DataServices;
using System.Data;
using SLM.DAO.Tables;

namespace SLM.DAO
{
    public class ProductHashDAO : BaseDAO
    {
        public void Add(int esidProductID, string productHash, int oriProductID)
        {
            string[] names = new string[] 
            { 
                ProductHashTable.Product_Idn, 
                ProductHashTable.ProductHash,
                ProductHashTable.Orig_Product_Idn
            };
            object[] values = new object[]
            {
                esidProductID,
                productHash,
                oriProductID
            };
            _database.ExecuteInsert(ProductHashTable.TableName, names, values);
        }

        public void Update(int esidProductID, int productHashID)
        {
            string[] colNames = new string[] 
            { 
                ProductHashTable.Product_Idn 
            };

            object[] values = new object[] 
            { 
                esidProductID
            };

            // Only the product column changes; the hash text and original product stay as
            // inserted, and productHashID selects the row.
            _database.ExecuteUpdate(ProductHashTable.TableName, colNames, values, productHashID);
        }

        public void Delete(int productHashID)
        {
            _database.ExecuteDelete(ProductHashTable.TableName, productHashID);
        }

        /// <summary>
        /// Gets all the product hashes in a data table.
        /// The table holds the product hash idn, the original product idn and the product idn
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllProduchHash()
        {
            string sqlString = "select {1}, {2}, {3} from {0}";
            // Placeholder 0 is the table and 1 to 3 are the columns, so the result columns come as
            // hash id, original product id, then product id.
            string sql = String.Format(sqlString, ProductHashTable.TableName,
                ProductHashTable.ProductHash_Idn, ProductHashTable.Orig_Product_Idn, ProductHashTable.Product_Idn);
            return _database.ExecuteDataTable(sql, new object[] { });
        }      

    } // end class ProductHashDAO
}
