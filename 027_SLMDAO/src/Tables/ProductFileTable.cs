/*
 * Names the ProductFile map table used by ProductFileDAO, whose rows join a product to a file. The
 * DAO sets Include to 1 or 0 and writes IsMainExe as 1 in bulk inserts.
 */
namespace SLM.DAO.Tables
{
    public class ProductFileTable
    {
        public ProductFileTable() { }

        public static readonly string TableName = "ProductFile";
        public static readonly string ProductFile_Idn = "ProductFile_Idn";
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string FileInfo_Idn = "FileInfo_Idn";
        /// <summary>
        /// IncludeProductFile stores 1 or 0 here, and bulk main exe inserts store 0.
        /// </summary>
        public static readonly string Include = "Include";

        /// <summary>
        /// For each product, only one file in the map table can be checked as main exe.
        /// </summary>
        public static readonly string IsMainExe = "IsMainExe";
    }
}
