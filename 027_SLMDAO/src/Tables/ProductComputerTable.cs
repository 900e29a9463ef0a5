/*
 * Names the ProductComputer table, which links a Computer_Idn to a Product_Idn and a
 * ProductHash_Idn.
 */
namespace SLM.DAO.Tables
{
    public class ProductComputerTable
    {
        public ProductComputerTable() { }

        public static readonly string TableName = "ProductComputer";
        public static readonly string ProductComputer_Idn = "ProductComputer_Idn";
        public static readonly string Computer_Idn = "Computer_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string ProductHash_Idn = "ProductHash_Idn";
    }
}
