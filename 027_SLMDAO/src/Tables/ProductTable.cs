/*
 * Names the Product table and its columns, such as title, publisher, version parts, GUID and
 * flags. The ProductFile queries filter on several of them: DataSourceType in
 * ResetAllEsidAppFileMaps, FileMatching in GetProductFilesForWholeMatchingAllProducts, DALSALORProduct
 * and DataSourceType in GetAllADPMap, and a null Manufacturer_Idn in
 * GetAllProductFilesWithoutManufacturer.
 */
using System;

namespace SLM.DAO.Tables
{
    public class ProductTable
    {
        public ProductTable() { }
        public static readonly string TableName = "Product";
        /// <summary>
        /// Product_Idn is the key that ProductFile, ProductHash, ProductComputer and the usage
        /// tables share by name.
        /// </summary>
        public static readonly string Product_Idn = "Product_Idn";
        public static readonly string Title = "Title";
        public static readonly string Version = "Version";
        public static readonly string Publisher = "Publisher";
        public static readonly string Action = "Action";
        /// <summary>
        /// GetProductFilesForWholeMatchingAllProducts compares this column with its
        /// flagProductMatching argument.
        /// </summary>
        public static readonly string FileMatching = "FileMatching";
        public static readonly string Discovered = "Discovered";

        public static readonly string ProductGUID = "ProductGUID";
        /// <summary>
        /// GetAllADPMap accepts a product when this column equals either of its first two
        /// arguments.
        /// </summary>
        public static readonly string DALSALORProduct = "DALSALORProduct";
        /// <summary>
        /// A null value here is what GetAllProductFilesWithoutManufacturer looks for.
        /// </summary>
        public static readonly string Manufacturer_Idn = "Manufacturer_Idn";

        //The following two fields are used for bundle managament products
        public static readonly string EsidSuiteName = "EsidSuiteName";
        
        public static readonly string LicenseSuite_Idn = "LicenseSuite_Idn";

        /// <summary>
        /// As in FileInfo, a version is split into four number columns.
        /// </summary>
        public static readonly string VersionMajor = "VersionMajor";
        public static readonly string VersionMinor = "VersionMinor";
        public static readonly string VersionMaint = "VersionMaint";
        public static readonly string VersionBuild = "VersionBuild";

        public static readonly string MainExe = "MainExe";

        public static readonly string OS = "OS";

        // Values stored in there are enums from SLMConstants
        public static readonly string DataSourceType = "DataSourceType";

        /// <summary>
        /// Original product_idn, used for ESID App.
        /// </summary>
        public static readonly string OriginalID = "OriginalID";

        /// <summary>
        /// Original Manufacture_Idn, used to cache Manufacture info in cmdb.
        /// </summary>
        public static readonly string Orig_Manufacturer_Idn = "Orig_Manufacturer_Idn";
    }
}
