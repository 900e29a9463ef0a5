/*
 * Names the SLM_LicenseGroupingREF table, which links a CustomGroup_Idn to a SoftwareLicense_Idn;
 * the field called ProdGroupingREF_IDN holds the SLM_LicenseGroupingREF_IDN key column name.
 */
namespace SLM.DAO.Tables
{
    public class LicenseGroupingRefTable
    {

        public LicenseGroupingRefTable() { }

        public static readonly string TableName = "SLM_LicenseGroupingREF";
        public static readonly string ProdGroupingREF_IDN = "SLM_LicenseGroupingREF_IDN";
        public static readonly string CustomGroup_Idn = "CustomGroup_Idn";
        public static readonly string SoftwareLicense_Idn = "SoftwareLicense_Idn";
    }
}
