/*
 * Carries a package's prerequisite to the client: the prerequisite package file to run first and its
 * command line. A package with no prerequisite file has none (GetInstance answers null, and the
 * operation chain leaves it out).
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationPreRequisite : RemoteOperationBase
	{
		public static RemoteOperation GetInstance(Package pkg, string coreServer)
		{
			if (string.IsNullOrEmpty(pkg.PrereqPackageFileString))
			{
				return null;
			}
			return new RemoteOperationPreRequisite(pkg, coreServer);
		}

		private readonly string _core;
		private readonly int _packageId;
		private readonly string _file;
		private readonly string _commandLine;

		protected RemoteOperationPreRequisite(Package pkg, string coreServer)
		{
			_core = coreServer;
			_packageId = pkg.Id;
			_file = pkg.PrereqPackageFileString;
			_commandLine = pkg.PrereqCommandLine ?? "";
		}

		public override string Type
		{
			get { return "SWD.Package.PreRequisite"; }
		}

		public override string Identifier
		{
			get { return "SWD.PreRequisite." + _core + "." + _packageId; }
		}

		public override string Marshal()
		{
			return "\n<prerequisite>\n"
				+ XmlConversion.ConvertToXml("File", _file) + "\n"
				+ XmlConversion.ConvertToXml("CommandLine", _commandLine) + "\n"
				+ "</prerequisite>\n";
		}

		public override bool Optional
		{
			get { return false; }
		}
	}
}
