namespace CyviVia.ManagementSuite.PatchBiz
{
    public partial class CVResults
    {
        /// <summary>Which list of computers or definitions a chart item opens.</summary>
        public enum CVDataStatus { Scanned, Found, Applied, Failed_Applying, NotScanned, Included, Excluded, Unassigned, AllItems_Vuln }
    }
}
