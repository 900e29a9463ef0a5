/*
 * Policy operation that carries a package's detection definition to the client. The identifier
 * joins core server and package id, so core "core1" and package 12 give
 * "PackageDetection.core1.12". Marshal returns whatever the package reports from
 * GetPackageVulnerabilityDefinition, and the operation is never optional.
 */
using System;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationPackageDetection : RemoteOperationBase
	{
		public static RemoteOperation GetInstance(Package pkg, string coreServer)
		{
			return new RemoteOperationPackageDetection( pkg, coreServer );
		}

		private string core = "";
		protected RemoteOperationPackageDetection(Package pkg, string coreServer)
		{
			// Identifier and Marshal both dereference this package, so it must not be null.
			this.pkg = pkg;
			core = coreServer;
		}

		protected Package Pkg
		{
			get
			{
				return pkg;
			}
		}

		protected string Core
		{
			get
			{
				return core;
			}
		}


		public override string Identifier
		{
			get
			{
				return "PackageDetection." + Core + "." + Pkg.Id;
			}
		}

		public override string Marshal()
		{
			return pkg.GetPackageVulnerabilityDefinition();
		}

		public override bool	Optional
		{
			get
			{
				return false;
			}
		}

		public override string Type
		{
			get
			{
				return "SWD.Detection.PackageDetection";
			}
		}

		private Package pkg;
	}
}
