/*
 * Declares the calls through which the console reaches a view: setup, showing the user name,
 * warnings for specific conditions, reporting unexpected exceptions or failed operations,
 * switching device-group editing, and marking busy periods.
 */
using System;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface ISlmViewDelegate
    {
        void Initialize();
        void SetConsoleUser(string userName);
        /// <summary>
        /// Each Warn member takes no arguments, so the view alone decides the wording shown for its
        /// condition.
        /// </summary>
        void WarnDuplicateManufacturer();
        void WarnNotEnoughScope();
        void WarnProductNotDeleted();
        void WarnProductGroupNotDeleted();
        void HandleUnexpectedException(Exception e);

        /// <summary>
        /// Use this method to display a dialog indicating that an operation failed.
        /// </summary>
        /// <param name="e">The exception that was raised as a result of the failed action.</param>
        /// <param name="operationKey">The name/key of the failed operation that can be searched for in the log.</param>
        /// <example>WarnActionUnsuccesfull(exc, "AddComputers")</example>
        void WarnActionUnsuccesfull(Exception e, string operationKey);
        void SetCanEditDeviceGroups(bool canEdit);
        void StartWait();
        void EndWait();
    }
}
