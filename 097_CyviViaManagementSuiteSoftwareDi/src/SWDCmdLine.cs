/*
 * Builds and caches per-version client command lines for the handler's current package. The
 * platform builder is chosen from the package type: Macintosh, Linux, or Windows for any other
 * type. GetCmdLine stores each built line by version; GetPullCmdLine starts from that stored line
 * and adapts it for pull delivery per platform. GetFileDownloadCommand has its own cache and only
 * produces output for Macintosh packages. Because the caches are keyed by version alone,
 * ClearCachedCmdLines must run whenever the handler's package changes, or lines built for the
 * earlier package come back.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class SWDCmdLine
	{
		protected SoftwareDistributionTaskHandler _handler;
		/// <summary>
		/// Version-to-command-line cache filled by GetCmdLine and read back as strings through
		/// Convert.ToString.
		/// </summary>
		protected Hashtable _cmdLineCache;
		/// <summary>
		/// Kept apart from _cmdLineCache so a file download line and a normal line for the same
		/// version never overwrite each other.
		/// </summary>
		protected Hashtable _dwnloadCache;
		protected string _reconnectCmdLineCache = "";

		public SWDCmdLine(SoftwareDistributionTaskHandler handler)
		{
			_handler = handler;
			_cmdLineCache = new Hashtable();
			_dwnloadCache = new Hashtable();
			_reconnectCmdLineCache = "";
		}

		public string GetFileDownloadCommand(SWDVersions version)
		{
			string cmdLine = "";
			// The lock makes the Contains check and the Add a single step; without it two threads
			// could both miss, and the second Hashtable.Add would throw on the duplicate key.
			lock(this)
			{
				if( _dwnloadCache.Contains(version) )
				{
					cmdLine = Convert.ToString(_dwnloadCache[version]);
				} else
				{
					ICmdLine cmdLineBuilder = null;

					switch( _handler.Package.Type )
					{
						case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.MACINTOSH:
							cmdLineBuilder = new MacintoshCmdLine( _handler, version );
							break;
						// Linux and all non-Macintosh types return an empty string without caching
						// it, so each call runs this switch again.
						case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.LINUX:
							return "";
						default:
							return "";
					}
					if( cmdLineBuilder == null)
					{
						_handler.LogMessage("error: failed to obtain a command line builder for " + _handler.Package.Type.ToString());
						return "";
					}

					cmdLine = cmdLineBuilder.BuildFileDownloadCommand();
					_dwnloadCache.Add( version, cmdLine );
                }
			}
			return cmdLine;
		}

		public string GetPullCmdLine( SWDVersions version, int packageId )
		{
			return GetPullCmdLine( version, packageId, false );
		}

		public string GetPullCmdLine( SWDVersions version, int packageId, bool isProv)
		{
			string cmdLine = "";
			lock(this)
			{
				// GetCmdLine takes the same lock again; .NET monitors are reentrant, so the nested
				// lock does not deadlock.
				cmdLine = GetCmdLine( version );

				switch( _handler.Package.Type )
				{
					case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.MACINTOSH:
						// Enum values compare by their numbers. At or above VERSIONx5x2x1x102502b
						// the built line gets a "sdclient " prefix. Below it, the package's own
						// CommandLine is used, except VERSIONx9x0x0x0, which gets an empty string.
						if( version >= CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions.VERSIONx5x2x1x102502b )
						{
							cmdLine = "sdclient " + cmdLine;
						}else
						{
							cmdLine = String.Empty;
							if( version != CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions.VERSIONx9x0x0x0 )
							{	cmdLine = _handler.Package.CommandLine;	}
						}
						break;
					case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.LINUX:
						break; //In linux, the command line is the same...
					default:
						// Every type other than Macintosh and Linux is treated as Windows and
						// handed to WindowsCmdLine.UpdateCmdLineForPull with the package id and
						// provisioning flag.
						cmdLine = WindowsCmdLine.UpdateCmdLineForPull( cmdLine, version, packageId, isProv );
						break;
				}
			}
			return cmdLine;
		}

		[MTAThread]
		public string GetCmdLine( SWDVersions version )
		{
            string cmdLine = "";
			lock(this)
			{
				if( _cmdLineCache.Contains(version) )
				{	cmdLine = Convert.ToString(_cmdLineCache[version]); }
				else
				{
					ICmdLine cmdLineBuilder = null;

					switch( _handler.Package.Type )
					{
						case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.MACINTOSH:
						cmdLineBuilder = new MacintoshCmdLine( _handler, version );
						break;
					case CyviVia.ManagementSuite.SoftwareDistribution.Business.TYPES.LINUX:
						cmdLineBuilder = new LinuxCmdLine( _handler, version );
						break;
					default:
						cmdLineBuilder = new WindowsCmdLine( _handler, version );
						break;
					}
					if( cmdLineBuilder == null)
					{
						_handler.LogMessage("error: failed to obtain a command line builder for " + _handler.Package.Type.ToString());
						return "";
					}

					cmdLine = cmdLineBuilder.BuildCmdLine();
					_cmdLineCache.Add( version, cmdLine );
				}
			}
			return cmdLine;
		}

		/// <summary>
		/// Empties both caches, so the next Get call rebuilds from whatever package the handler
		/// holds at that time.
		/// </summary>
		public void ClearCachedCmdLines()
		{
			lock(this)
			{
				_cmdLineCache.Clear();
				_dwnloadCache.Clear();
				_reconnectCmdLineCache = "";
			}
		}
	}
}
