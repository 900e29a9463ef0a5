/*
 * Package operation for batch packages. Construction and marshaling come from
 * RemoteOperationPackageBase, and only the type string "SWD.Package.Batch" is set here. The
 * protected constructor leaves GetInstance as the way to build one.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    public class RemoteOperationBatPackage : RemoteOperationPackageBase
    {
        public static RemoteOperation GetInstance(Package pkg, string coreServer, string connectionString)
		{
			return new RemoteOperationBatPackage( pkg, coreServer, connectionString );
		}

        protected RemoteOperationBatPackage(Package pkg, string coreServer, string connectionString) : base(pkg, coreServer, connectionString)
		{
		}

		public override string Type
		{
			get
			{
				return "SWD.Package.Batch";
			}
		}
    }
}
