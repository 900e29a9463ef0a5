/*
 * Package operation for executable packages. Everything except the type string comes from
 * RemoteOperationPackageBase, which resolves the package and builds the identifier and XML.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;
    using CyviVia.ManagementSuite.SoftwareDistribution.Data;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using System;

    /// <summary>
    /// This remote operation describes an executable package.
    /// </summary>
    public class RemoteOperationExePackage : RemoteOperationPackageBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(Package pkg, String coreServer, String connectionString)
        {
            return new RemoteOperationExePackage(pkg, coreServer, connectionString);
        }

        protected RemoteOperationExePackage(Package pkg, String coreServer, String connectionString)
            : base(pkg, coreServer, connectionString)
        {
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            // This string is the only difference from the MSI and virtual package operations. The
            // identifier comes from the file path alone.
            get { return "SWD.Package.Executable"; }
        }
        #endregion
    }


}
