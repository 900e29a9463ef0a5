/*
 * Names the SLM_ProductSuiteREF table, which links a Product_Idn to a ProductSuite_Idn.
 */
namespace SLM.DAO.Tables
{
    public class ProductSuiteREFTable
    {
        public static readonly string TableName = "SLM_ProductSuiteREF";
        public static readonly string ProductSuiteREF_Idn = "SLM_ProductSuiteREF_Idn";
        public static readonly string ProductSuite_Idn = "ProductSuite_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public ProductSuiteREFTable() { }
    }
}
