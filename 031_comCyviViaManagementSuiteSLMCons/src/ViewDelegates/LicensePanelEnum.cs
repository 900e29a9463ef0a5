/*
 * Names the two licence panel levels: licence groups and licences.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    public enum LicensePanelEnum
    {
        LicenseGroups,
        Licenses
    }
}
