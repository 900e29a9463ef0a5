/*
 * Names the SLM_ProductUsageFile table, which pairs a Product_Idn with a FileInfo_Idn apart from
 * ProductFile.
 */
namespace SLM.DAO.Tables
{
    public class ProductUsageFileTable
    {
        public ProductUsageFileTable() { }

        public static readonly string TableName = "SLM_ProductUsageFile";
        public static readonly string ProductUsageFile_Idn = "SLM_ProductUsageFile_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string FileInfo_Idn = "FileInfo_Idn";        
    }
}
