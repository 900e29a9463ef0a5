/*
 * The agent command line of a Linux package for one client version. Clients from 9.0 run it with
 * their sdclient: the package (its primary file), its hash, the task, the core and the package's own
 * command line; older clients run rpm on the package. A delegated task names its task by the task id
 * macro, which the client's core replaces.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class LinuxCmdLine : ICmdLine
	{
		private readonly SoftwareDistributionTaskHandler _handler;
		private readonly SWDVersions _version;

		public LinuxCmdLine(SoftwareDistributionTaskHandler handler, SWDVersions version)
		{
			_handler = handler;
			_version = version;
		}

		public string BuildCmdLine()
		{
			Package package = _handler.Package;
			if (_version < SWDVersions.Version9_0)
			{
				return "-Uvh --replacepkgs \"" + package.PrimaryFile + "\"";
			}
			string taskId = _handler.Delegate ? HandlerMacros.TaskIdMacro : _handler.Task.Id.ToString();
			string cmdLine = "--package=\"" + package.PrimaryFile + "\" --hash=" + package.PrimaryFileHash
				+ " --taskid=" + taskId + " --core=\"" + HandlerMacros.CoreNameAndIpAddressMacro + "\"";
			if (!string.IsNullOrEmpty(package.CommandLine))
			{
				cmdLine += " --cmds=\"" + package.CommandLine.Replace("\"", "\\\"") + "\"";
			}
			return cmdLine;
		}

		public string BuildFileDownloadCommand()
		{
			return "";
		}
	}
}
