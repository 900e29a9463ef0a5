/*
 * Tells the agent it may run the proxy task for one package id. GetInstance stores the id, which
 * is used only in the identifier; the payload is always empty.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    /// <summary>
    /// This remote operation handles  notifing the client that it has can run the proxy task for the specifed PackageID .
    /// </summary>
    internal class RemoteOperationExecuteOnly : RemoteOperationBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(int packageId)
        {
            return new RemoteOperationExecuteOnly(packageId);
        }

		protected RemoteOperationExecuteOnly(int packageId)
        {
			_packageId = packageId;
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Uniquely identifies this delivery method
        /// </summary>
        public override string Identifier
        {
            get
            {
                // Package 12 gives "SWD.ExecuteOnly.Proxy.12", the type plus a dot and the id, so
                // there is one per package.
                return "SWD.ExecuteOnly.Proxy." + _packageId;
            }
        }

        /// <summary>
        /// Marshall state of this object to string
        /// </summary>
        /// <returns>String representation of this delivery method</returns>
        public override string Marshal()
        {
            return "";
        }

        /// <summary>
        /// Returns whether or not this is an optional remote operation
        /// </summary>
        public override bool Optional
        {
            // It is required even though it sends no payload, unlike the placeholder operation.
            get { return false; }
        }

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            get { return "SWD.ExecuteOnly.Proxy"; }
        }

        #endregion

        private int _packageId;
    }
}
