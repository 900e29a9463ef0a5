/*
 * Labels a package remote operation as a PowerShell package. GetInstance passes the package, core
 * server and connection string unchanged to RemoteOperationPackageBase, and only the Type string
 * is overridden here.
 */
using System;
using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;      

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    class RemoteOperationPowerShellPackage : RemoteOperationPackageBase
    {

        public static RemoteOperation GetInstance(Package pkg, string coreServer, string connectionString)
        {
            return new RemoteOperationPowerShellPackage(pkg, coreServer, connectionString);
        }


        protected RemoteOperationPowerShellPackage(Package pkg, string coreServer, string connectionString)
            : base(pkg, coreServer, connectionString)
        {
        }

        public override string Type
        {
            get
            {
                return "SWD.Package.PowerShell";
            }
        }
    }
}
