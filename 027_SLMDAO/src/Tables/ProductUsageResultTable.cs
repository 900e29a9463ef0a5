/*
 * Names the SLM_ProductUsageResult table, which holds launch count, minutes used and last use per
 * Product_Idn and Computer_Idn. UsageResultType tells which source a row came from, so sums over
 * usage should filter on it.
 */
namespace SLM.DAO.Tables
{
    public class ProductUsageResultTable
    {
        public ProductUsageResultTable() { }

        public static readonly string TableName = "SLM_ProductUsageResult";
        public static readonly string ProductUsageResult_Idn = "SLM_ProductUsageResult_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string Computer_Idn = "Computer_Idn";
        /// <summary>
        /// LaunchCount, MinutesUsed and LastUsed are per product and computer, and TimeStamp is a
        /// separate column.
        /// </summary>
        public static readonly string LaunchCount = "LaunchCount";
        public static readonly string MinutesUsed = "MinutesUsed";
        public static readonly string LastUsed = "LastUsed";
        public static readonly string TimeStamp = "TimeStamp";

        /// <summary>
        /// this is DATA for legacy SCM metering data.
        /// this is DATA_STG1 for Audit.
        /// this is DATA_DB for database.
        /// </summary>
        public static readonly string UsageResultType = "UsageResultType";

    }
}
