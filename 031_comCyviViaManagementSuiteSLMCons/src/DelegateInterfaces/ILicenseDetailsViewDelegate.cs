/*
 * Declares the calls a license details view makes to its controller. Add and edit both take the
 * license by ref, so the controller may substitute another ILicense instance, and each reports
 * success as a bool. ShouldRecalculate reports whether license figures need recomputing after a
 * change.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface ILicenseDetailsViewDelegate
    {
        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Edits a license based on the user input
         * @param license: License model
         * @returns: trus or false based on result on success or failure of editing the license
         * */
        bool EditLicense(ref Console.Model.ILicense license);


        /**
         * Adds the license based on user input
         * @param license: License model
         * @returns: true on success
         * */
        bool AddLicense(ref Console.Model.ILicense license);


        /**
         * Notifies the controller that the license calculation has been changed so perform a recalculation
         * @returns: true on if we should recalculate or false
         * */
        bool ShouldRecalculate();
    }
}
