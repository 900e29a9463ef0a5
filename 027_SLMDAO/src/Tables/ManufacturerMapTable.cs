/*
 * Names the SLM_ManufacturerMap table, which pairs an original manufacturer id and name with a
 * standard id and name. The field OriginalManufacturerID holds the column name
 * OriginalManufacturerIdn.
 */
namespace SLM.DAO.Tables
{
    public class ManufacturerMapTable
    {
        public ManufacturerMapTable() { }

        public static readonly string TableName = "SLM_ManufacturerMap";
        public static readonly string PKID = "SLM_ManufacturerMap_Idn";
        public static readonly string OriginalManufacturerID = "OriginalManufacturerIdn";
        public static readonly string StandardManufacturerIdn = "StandardManufacturerIdn";
        public static readonly string OriginalName = "OriginalName";
        public static readonly string StandardName = "StandardName";
    }
}
