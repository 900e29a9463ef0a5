/*
 * Asks the agent to show a task's result and carries the task and package names. The constructor
 * builds the whole XML payload once, and Marshal returns that cached string on every call.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This handles display of the agent's task results.
    /// </summary>
    internal class RemoteOperationDisplayTaskResult : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(int deliveryMethodId, string taskName, string packageName)
        {
            return new RemoteOperationDisplayTaskResult(deliveryMethodId, taskName, packageName);
        }

        protected RemoteOperationDisplayTaskResult(int deliveryMethodId, string taskName, string packageName)
        {
			_deliveryMethodId = deliveryMethodId;
			// The two elements sit directly inside Properties with no separating newlines.
			// XmlConversion escapes the names, so "A & B" is written as "A &amp; B".
			_marshaledData = "<Properties>";
			_marshaledData += XmlConversion.ConvertToXml("TASK_Name", taskName);
			_marshaledData += XmlConversion.ConvertToXml("PACKAGE_Name", packageName);
			_marshaledData += "</Properties>";
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // Delivery method 12 gives "Task.DisplayResult.12", so there is one per delivery
                // method.
                return Type + "." + _deliveryMethodId;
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

        public override string Type
        {
            get
            {
                return "Task.DisplayResult";
            }
        }

        #endregion

		private int _deliveryMethodId;
		private string _marshaledData = "";
    }
}
