/*
 * The dependency manifest of a package for one client version: its dependencies in install order,
 * each with its primary file, hash and the agent command line for that version. Build writes it as a
 * template whose handler macros (task id, core name and address, dependency hashes) are left in
 * place; ProcessTemplatedCabFile writes the file the client downloads, with those macros replaced.
 * Both are plain text in the ini form the agent's manifests use (sections 1, 2, ...); the file is not
 * packed as a cabinet here.
 */
using System;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class PackageManifest
	{
		private readonly string _connectionString;
		private readonly SoftwareDistributionTaskHandler _handler;
		private readonly int _packageId;

		public PackageManifest(string connectionString, SoftwareDistributionTaskHandler handler, int packageId)
		{
			_connectionString = connectionString;
			_handler = handler;
			_packageId = packageId;
		}

		public bool Build(string manifestPath, SWDVersions version)
		{
			try
			{
				Package package = new Package(_connectionString, _packageId);
				StringBuilder manifest = new StringBuilder();
				int section = 1;
				foreach (int dependencyId in package.GetDependenciesInInstallOrder())
				{
					Package dependency = new Package(_connectionString, dependencyId);
					string cmdLine = new WindowsCmdLine(_handler, version, dependency, false).BuildCmdLine();
					manifest.AppendFormat("[{0}]\r\nPACKAGEIDN={1}\r\nNAME={2}\r\nFULLPATH={3}\r\nHASH={4}\r\nCMDLINE={5}\r\n",
						section++, dependency.Id, dependency.Name, dependency.PrimaryFile, dependency.PrimaryFileHash, cmdLine);
				}
				File.WriteAllText(manifestPath, manifest.ToString());
				return true;
			}
			catch (Exception e)
			{
				RollingLog.Log("Failed to build the dependency manifest " + manifestPath + " : " + e.ToString());
				return false;
			}
		}

		public void ProcessTemplatedCabFile(string templateFile, string outputFile, HandlerMacros macros)
		{
			File.WriteAllText(outputFile, macros.Replace(File.ReadAllText(templateFile)));
		}
	}
}
