/*
 * Declares how a license group view exchanges full license group models with its controller: add
 * by group id, edit an existing model, and set, get or clear the current data.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface ILicenseGroupViewDelegate
    {
        Console.Model.LicenseGroupFull AddLicenseGroup(int groupId);
        Console.Model.LicenseGroupFull EditLicenseGroup(Console.Model.LicenseGroupFull licenseGroup);

        void ClearLicenseGroupData();
        void SetLicenseGroupData(Console.Model.LicenseGroupFull model);
        Console.Model.LicenseGroupFull GetLicenseGroupData();
        Console.Model.LicenseGroupFull LicenseGroup { get; set; }
    }
}
