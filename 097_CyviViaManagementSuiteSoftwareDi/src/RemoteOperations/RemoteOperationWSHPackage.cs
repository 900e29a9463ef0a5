/*
 * Package operation for WSH packages. All construction and marshaling come from
 * RemoteOperationPackageBase, and this class only fixes the type string "SWD.Package.WSH". The
 * constructor is protected, so GetInstance is the way to build one.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    class RemoteOperationWSHPackage : RemoteOperationPackageBase
    {
        public static RemoteOperation GetInstance(Package pkg, string coreServer, string connectionString)
		{
			return new RemoteOperationWSHPackage( pkg, coreServer, connectionString );
		}

        protected RemoteOperationWSHPackage(Package pkg, string coreServer, string connectionString) : base(pkg, coreServer, connectionString)
		{
		}

		public override string Type
		{
			get
			{
				return "SWD.Package.WSH";
			}
		}
    }
}
