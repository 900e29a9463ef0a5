/*
 * Lets the user defer a task, either before download or later, and can be limited to cancelling
 * only. The constructor renders the names, the description and both flags as children of a
 * Properties element. Marshal returns that string unchanged each time.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This remote operation handles the behavior of a task running with user deferral, including the
    /// optional deferral that occurs prior to download.
    /// </summary>
    internal class RemoteOperationUserDeferral : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(string taskName, string packageName,
            string packageDescription, bool isPreDownloadDeferral, bool forCancelOnly)
        {
            return new RemoteOperationUserDeferral(taskName, packageName, packageDescription, isPreDownloadDeferral, forCancelOnly);
        }

        protected RemoteOperationUserDeferral(string taskName, string packageName,
            string packageDescription, bool isPreDownloadDeferral, bool forCancelOnly)
        {
			// The element order is fixed and the flags go through ToString. Pre-download true and
			// cancel-only false give
			// <IsPreDownloadDeferral>True</IsPreDownloadDeferral><ForCancelOnly>False</ForCancelOnly>.
			_marshaledData = "<Properties>";
            _marshaledData += XmlConversion.ConvertToXml("TASK_Name", taskName);
			_marshaledData += XmlConversion.ConvertToXml("PACKAGE_Name", packageName);
			_marshaledData += XmlConversion.ConvertToXml("PACKAGE_Description", packageDescription);
			_marshaledData += XmlConversion.ConvertToXml("IsPreDownloadDeferral", isPreDownloadDeferral);
			_marshaledData += XmlConversion.ConvertToXml("ForCancelOnly", forCancelOnly);
			_marshaledData += "</Properties>";
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "Task.Timing.Deferral.UserDeferral"; }
        }

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            // A pre-download deferral and a later one for the same task share this identifier,
            // whatever their flags or names.
            get
            {
                return Type; // One instance per task.
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
			return _marshaledData;
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            get { return false; }
        }

        #endregion

		private string _marshaledData = "";
    }
}
