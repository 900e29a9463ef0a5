/*
 * Declares a license list view with the selected item's id, the base UI object, filling the grid
 * from license slices, and a request to import licenses.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface ILicenseListViewDelegate
    {
        //************************************************************
        //  Properties
        //************************************************************

        SLM_Base UIbase { get; }

        /**
         * Members needed:
         * 1. int SelectedLicenseListItemId - getter setter for accessing item ID
         * */
        int SelectedLicenseListItemId { get; set; }

        /**
         * Sets the license list for data grid
         * @param slices: List of licenses
         * */
        void SetLicenseList(Console.Slices.LicenseSlice[] slices);

        void ImportLicensesRequested();
    }
}
