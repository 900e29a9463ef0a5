/*
 * The agent command lines of a Macintosh package for one client version. Clients from 8.8 run the
 * package with their sdclient (the package, its hash, the task and the core) and download it
 * themselves; older clients first download the package's files with ldkahuna and then run it with
 * ldgidget, given the package and its own command line.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class MacintoshCmdLine : ICmdLine
	{
		private readonly SoftwareDistributionTaskHandler _handler;
		private readonly SWDVersions _version;

		public MacintoshCmdLine(SoftwareDistributionTaskHandler handler, SWDVersions version)
		{
			_handler = handler;
			_version = version;
		}

		public string BuildCmdLine()
		{
			Package package = _handler.Package;
			if (_version < SWDVersions.DALSALOR88)
			{
				return ("\"" + package.PrimaryFile + "\" " + package.CommandLine).Trim();
			}
			string taskId = _handler.Delegate ? HandlerMacros.TaskIdMacro : _handler.Task.Id.ToString();
			return "-p \"" + package.PrimaryFile + "\" -hash " + package.PrimaryFileHash + " -taskid " + taskId
				+ " -core \"" + HandlerMacros.CoreNameAndIpAddressMacro + "\"";
		}

		public string BuildFileDownloadCommand()
		{
			if (_version >= SWDVersions.DALSALOR88)
			{
				return "";
			}
			return "-download \"" + _handler.Package.PrimaryFile + "\" -hash " + _handler.Package.PrimaryFileHash;
		}
	}
}
