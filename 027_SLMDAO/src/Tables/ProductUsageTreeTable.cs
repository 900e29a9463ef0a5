/*
 * Names the SLM_ProductUsageTree table, in which ParentResult_Idn lets one result row point to
 * another; the field ProductUsageResult_Idn holds the SLM_ProductUsageTree_Idn column name.
 */
namespace SLM.DAO.Tables
{
    public class ProductUsageTreeTable
    {
        public ProductUsageTreeTable() { }

        public static readonly string TableName = "SLM_ProductUsageTree";
        public static readonly string ProductUsageResult_Idn = "SLM_ProductUsageTree_Idn";
        public static readonly string Result_Idn = "Result_Idn";
        public static readonly string ParentResult_Idn = "ParentResult_Idn";
    }
}
