/*
 * Package operation for virtual application packages, built entirely on
 * RemoteOperationPackageBase. The constructor only passes the package, core server and connection
 * string through.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;
    using CyviVia.ManagementSuite.SoftwareDistribution.Data;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using System;

    /// <summary>
    /// This remote operation describes a virtual application package.
    /// </summary>
    public class RemoteOperationVirtualPackage : RemoteOperationPackageBase
    {
        /// <summary>
        /// Initializer.
        /// </summary>
        public static RemoteOperation GetInstance(Package pkg, String coreServer, String connectionString)
        {
            return new RemoteOperationVirtualPackage(pkg, coreServer, connectionString);
        }

        protected RemoteOperationVirtualPackage(Package pkg, String coreServer, String connectionString)
            : base(pkg, coreServer, connectionString)
        {
        }

        #region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Type
        {
            // The type string is all this class adds. The identifier comes from the file path, so
            // it matches an MSI or executable operation for the same path.
            get { return "SWD.Package.Thinstall"; }
        }
        #endregion
    }


}
