/*
 * Names the ProductHash table, which stores a ProductHash value per Product_Idn along with an
 * Orig_Product_Idn.
 */
namespace SLM.DAO.Tables
{
    public class ProductHashTable
    {
        public ProductHashTable() {}

        public static readonly string TableName = "ProductHash";
        public static readonly string ProductHash_Idn = "ProductHash_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string ProductHash = "ProductHash";

        /// <summary>
        /// Original product_Idn, used for ESID App.
        /// </summary>
        public static readonly string Orig_Product_Idn = "Orig_Product_Idn";
    }
}
