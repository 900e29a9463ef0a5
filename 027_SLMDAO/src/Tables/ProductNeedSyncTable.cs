/*
 * Names the SLM_ProductNeedSync table, which records a Product_Idn with a CreateOrUpdateTime.
 */
namespace SLM.DAO.Tables
{
    public class ProductNeedSyncTable
    {
        public ProductNeedSyncTable() { }

        public static readonly string TableName = "SLM_ProductNeedSync";
        public static readonly string SLM_ProductNeedSync_Idn = "SLM_ProductNeedSync_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string CreateOrUpdateTime = "CreateOrUpdateTime";
    }
}
