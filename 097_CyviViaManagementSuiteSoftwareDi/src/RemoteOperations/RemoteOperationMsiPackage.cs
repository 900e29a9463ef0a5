/*
 * Package operation for MSI packages. Only the type string is its own. The file details,
 * identifier and XML payload come from RemoteOperationPackageBase, which reads the package once in
 * its constructor.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;
    using CyviVia.ManagementSuite.SoftwareDistribution.Data;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using System;

    /// <summary>
    /// This remote operation describes an MSI package.
    /// </summary>
    public class RemoteOperationMsiPackage : RemoteOperationPackageBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(Package pkg, String coreServer, String connectionString)
        {
            return new RemoteOperationMsiPackage(pkg, coreServer, connectionString);
        }

        protected RemoteOperationMsiPackage(Package pkg, String coreServer, String connectionString)
            : base(pkg, coreServer, connectionString)
        {
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            // This string is all that sets it apart from the other package kinds, since the
            // identifier depends only on the file path.
            get { return "SWD.Package.MSI"; }
        }
        #endregion
    }


}
