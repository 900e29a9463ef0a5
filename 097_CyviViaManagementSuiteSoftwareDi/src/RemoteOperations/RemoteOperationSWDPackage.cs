/*
 * Standard package operation that inherits all behavior from RemoteOperationPackageBase and sets
 * only the type string "SWD.Package.CyviVia". It is built through GetInstance because the
 * constructor is protected.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	public class RemoteOperationSWDPackage : RemoteOperationPackageBase
	{
		public static RemoteOperation GetInstance(Package pkg, string coreServer, string connectionString)
		{
			return new RemoteOperationSWDPackage( pkg, coreServer, connectionString );
		}

		protected RemoteOperationSWDPackage(Package pkg, string coreServer, string connectionString) : base(pkg, coreServer, connectionString)
		{
		}

		public override string Type
		{
			get
			{
				return "SWD.Package.CyviVia";
			}
		}
	}
}
