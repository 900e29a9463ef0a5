using System;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>
	/// Build apm policy command lines.
	/// </summary>
	public class ApmCommandLine
	{
		public static string GetCommandLine(CyviVia.ManagementSuite.Database.Database database, PolicyData policyInfo, CommandLineGetter cmdLineGetter, ClientVersion version, ref ClientVersion cmdLineVersion)
		{
			bool tryIfVersionSpecificFailed = false; // true if we failed a version-specific command line and
			                                         // are non tryong the "all version" command

			SWDVersions versionOfCommandLine = SWDVersion.VersionFromClientVersion(version);// the version of the chosen cmd line
			SWDVersions originalVersion = versionOfCommandLine;		// remember the original version, in case version-specific file fails

			string commandLine = "";
			int taskId = policyInfo.taskId;
			while( String.IsNullOrEmpty(commandLine) )
			{
				bool isPush = (1 == policyInfo.packageType);
				if ( (SWDVersions.VERSION_8_8_0 == versionOfCommandLine) && (SWDVersions.VERSION_9_0_0 == originalVersion) )
				{
					//try first to get a command line for "no version"
					if ( isPush )
					{
						commandLine = cmdLineGetter.GetCommandLineByVersion(database, taskId, SWDVersions.NO_VERSION);
						if ( !String.IsNullOrEmpty(commandLine) )
							return commandLine;
					}
				}
				if ( SWDVersions.NO_VERSION == versionOfCommandLine )
				{
					// If the original request (4.6 or lower) is for a push there is no valid
					// "all version" command. The "all version" command applies only to pulls.
					if ( isPush )
						return "";
				}

				//first try to get a legacy command line from the new table
				if ( SWDVersions.VERSION_8_8_0 > versionOfCommandLine && !tryIfVersionSpecificFailed )
				{
					tryIfVersionSpecificFailed = true;
					try
					{
						string legacyCommandLine = policyInfo.legacyApmCmdLine;
						if ( !String.IsNullOrEmpty(legacyCommandLine) )
						{
							cmdLineVersion.major = 0;
							cmdLineVersion.minor = 0;
							return legacyCommandLine;
						}
					}
					catch
					{
						// fall back to the version-specific command line
					}
				}
				commandLine = cmdLineGetter.GetCommandLineByVersion(database, taskId, versionOfCommandLine);

				if ( !String.IsNullOrEmpty(commandLine) || SWDVersions.NO_VERSION == versionOfCommandLine )
				{
					break;
				}
				versionOfCommandLine--;
			}

			ClientVersion cmdLineClientVersion = SWDVersion.ClientVersionFromVersion(versionOfCommandLine);
			cmdLineVersion.major = cmdLineClientVersion.major;
			cmdLineVersion.minor = cmdLineClientVersion.minor;
			cmdLineVersion.revision = cmdLineClientVersion.revision;

			return commandLine;
		}
	}
}
