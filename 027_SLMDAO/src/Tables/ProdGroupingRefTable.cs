/*
 * Names the SLM_ProductGroupingREF table linking products to custom groups; the field Element_Idn
 * holds the column name Product_Idn, and ComplianceOrder is a separate column.
 */
namespace SLM.DAO.Tables
{
    /// <summary>
    /// Licenses in compliance groups
    /// </summary>
    public class ProdGroupingRefTable
    {
        public static readonly string TableName = "SLM_ProductGroupingREF";
        public static readonly string ProdGroupingREF_IDN = "SLM_ProductGroupingREF_IDN";
        public static readonly string CustomGroup_Idn = "CustomGroup_Idn";
        public static readonly string Element_Idn = "Product_Idn";
        public static readonly string ComplianceOrder = "ComplianceOrder";
        public ProdGroupingRefTable() { }
    }
}
