/*
 * Deploys a package to a Macintosh client by remote execution and records the result as the
 * machine's task status on the shared handler. Process checks that download commands are
 * configured, discovers the client, confirms a Macintosh OS, then asks the client for its version.
 * Older versions get a separate file download before the install command runs. The exit code of
 * each remote call may be replaced by an exitcode tag in its output, and SetMachineStatus maps the
 * call result and exit code to a status value.
 */
using System;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.ResultCodes;
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class MacintoshMachineHandler : MachineHandler
	{		
		public MacintoshMachineHandler(
			SoftwareDistributionTaskHandler handler, 
			ITargetMachine machine           ) : base( handler, machine )
		{ }
		
		/// <summary>
		/// A nonzero call result takes precedence: 1202 gives status 8 and any other value gives 3.
		/// Otherwise a negative exit code gives 3 and zero becomes 1101. The status is then 4 when
		/// the ResultCode's Code is 24591, and 2 in every other case.
		/// </summary>
		[MTAThread]
		protected void SetMachineStatus( CyviVia.ManagementSuite.SoftwareDistribution.Apm.SWDVersions version, 
			int result, int exitcode )
		{
			if ( result != 0 )
			{
				if ( 1202 == result )
				{
					_handler.SetStatus( _machine, 8, result );
				}
				else
				{
					_handler.SetStatus( _machine, 3, result );
				}
				return;
			}
			
			if ( exitcode < 0 ) 
			{
				_handler.SetStatus( _machine, 3, exitcode );
				return;
			}
			
			if ( exitcode == 0 ) 
			{
				exitcode = 1101;
			}
			int status= 2;
			
			if ( ( new ResultCode((uint)exitcode) ).Code == 24591u ) 
			{
				status = 4;
			}
			_handler.SetStatus( _machine, status, exitcode );
		}
		
		/// <summary>
		/// Replaces exitcode with the integer between the first &lt;exitcode&gt; and the next
		/// &lt;/exitcode&gt; in the output, e.g. ok&lt;exitcode&gt;5&lt;/exitcode&gt; gives 5.
		/// Missing tags or non-numeric text leave it unchanged.
		/// </summary>
		protected void UpdateExitCode(ref int exitcode, string appStdOut)
		{
			if (null == appStdOut)
			{
				return;
			}

			int startIndex = appStdOut.IndexOf("<exitcode>");
			if (-1 == startIndex)
			{
				return;
			}

			int endIndex = appStdOut.IndexOf("</exitcode>", startIndex);
			if (-1 == endIndex)
			{
				return;
			}

			int begin = startIndex + "<exitcode>".Length;
			int length = endIndex - begin;

			string retCode = appStdOut.Substring(begin, length);

			try
			{
				exitcode = Convert.ToInt32(retCode);
			}
			catch (System.FormatException)
			{
			}
			catch (System.OverflowException)
			{
			}
		}
		
		/// <summary>
		/// Returns the first line that VersionFromString recognizes, with any trailing carriage
		/// return removed. Parsing with two defaults accepts a line that yields NONE or DALSALOR88.
		/// An unparsed line returns the default both times and so fails both tests.
		/// </summary>
		protected string ExtractVersionStringFromOutput(string fileversion)
		{
			if (null == fileversion)
			{
				return "";
			}		
			string[] versionStrings = fileversion.Split('\n');
			foreach(string version in versionStrings)
			{
				
				string versionStringTrimmed = version.TrimEnd('\r');
				if ( ( SWDVersion.VersionFromString(versionStringTrimmed, SWDVersions.NONE) != SWDVersions.NONE ) 
					|| ( SWDVersions.DALSALOR88 != SWDVersion.VersionFromString(versionStringTrimmed, SWDVersions.DALSALOR88) ) )
				{
					_handler.VerboseLogMessage( "Extracted version string " + versionStringTrimmed + " from application output.");
					return versionStringTrimmed;
				}		
			}
			return "";
		}

		/// <summary>
		/// Tries sdclient -v first, then ldkahuna -v, and falls back to OS9 when neither call
		/// succeeds.
		/// </summary>
		[MTAThread]
		protected SWDVersions GetMacintoshClientVersion()
		{
			int     appRetCode = -1;
			string  appStdOut;
			SWDVersions clientVersion = SWDVersions.OS9;
			
			if ( 0 == _handler.Processor.RemoteExecute( _machine, "sdclient", "-v", out appRetCode, out appStdOut ) )
			{
				string stringFileVersion =  ExtractVersionStringFromOutput( appStdOut );
				if ( 0 == stringFileVersion.Length) // sdclient is OS9, as this is what it returns
				{
					clientVersion = SWDVersions.OS9;
					_handler.VerboseLogMessage( "We are talking with an OS9 system, characterized version as " + SWDVersions.OS9 );
				}
				else
				{
					// A recognized sdclient version below DALSALOR88 is raised to DALSALOR88.
					clientVersion = SWDVersion.VersionFromString(stringFileVersion, SWDVersions.DALSALOR88);	
					if ( clientVersion < SWDVersions.DALSALOR88)
						clientVersion = SWDVersions.DALSALOR88;

					_handler.VerboseLogMessage( "Obtained file version " + appStdOut + " from sdclient, characterized as " + clientVersion.ToString() );
				}
			}
			else if ( 0 == _handler.Processor.RemoteExecute( _machine, "ldkahuna", "-v", out appRetCode, out appStdOut ) )
			{
				clientVersion = SWDVersion.VersionFromString(appStdOut, SWDVersions.OS9);
				_handler.VerboseLogMessage( "ldkahuna file version characterized as " + clientVersion.ToString() + " for " + _machine.Name() );
			}
			else
			{
				// continue as if this is DALSALOR 8, and let cba fail.
				_handler.VerboseLogMessage("could not get file version, assuming DALSALOR 8");
				clientVersion = SWDVersions.OS9;
			}
			return clientVersion;
		}
		/// <summary>
		/// Returns true as soon as one SWDVersions value gives a command lookup without
		/// OSDowngradeNotSupported, and false only when every value throws it.
		/// </summary>
		protected bool AreMachintoshCommandLineAvailable()
		{
			foreach(SWDVersions version in Enum.GetValues(typeof(SWDVersions)))
			{
				try
				{
					string cmd = GetFileDownloadCommandByVersion( version );
					return true;
				}
				catch(OSDowngradeNotSupported)
				{
				}
			}
			
			return false;
		}
		/// <summary>
		/// Returns an empty string, not null, when the handler has no command table or the entry
		/// for this version is null or empty.
		/// </summary>
		protected string GetFileDownloadCommandByVersion(SWDVersions version)
		{
			if(null == _handler.MacintoshDownloadCommands)
			{
				return string.Empty;
			}

			string command = _handler.MacintoshDownloadCommands[version];
			if ((null == command) || (0 == command.Length))
			{
				return string.Empty;
			}

			return command;
		}
		protected bool RemoteFileDownload ( SWDVersions version )
		{
			int     appRetCode = -1;
			string  appStdOut;
			string macfiledownloadcmd="";
			
			try
			{
				macfiledownloadcmd= GetFileDownloadCommandByVersion(version);
			}
			catch(Exception)
			{
				_handler.SetStatus( _machine, 3, 1077 );				
				return false;
			}
			// A client that needs the download step fails with 1077 when this version has no
			// download command, as when getting the command fails.
			if ( 0 == macfiledownloadcmd.Length )
			{
				_handler.SetStatus( _machine, 3, 1077 );
				return false;
			}

			_handler.VerboseLogMessage( _machine.Name() + ", performing remote file download : " + macfiledownloadcmd );
			
			// The download command runs through ldkahuna whatever the version.
			int remoteexecReturn = _handler.Processor.RemoteExecute( _machine, "ldkahuna", macfiledownloadcmd, out appRetCode, out appStdOut );
			UpdateExitCode(ref appRetCode, appStdOut);
			if ( 0 != remoteexecReturn || appRetCode < 0)
			{
				SetMachineStatus(version, remoteexecReturn, appRetCode );
				return false;
			}
			
			// On success, status 4 is set directly with the exit code rather than through
			// SetMachineStatus.
			_handler.SetStatus( _machine, 4, appRetCode );
			return true;
		}
		protected bool RemoteInstall ( SWDVersions version )
		{
			int     appRetCode = -1;
			string  appStdOut;
			string	cmd= "";
			int returnCode = 0;

			// A nonzero code from GetCommandByVersion sets status 3 with that code and still
			// returns true, so Process reports true.
			returnCode = GetCommandByVersion(version, ref cmd);
			if( 0 != returnCode)
			{
				_handler.Processor.LogMessage(string.Format("[{0}] : Cannot be sent the command {1}", _machine.Name(), returnCode));
				_handler.SetStatus( _machine, 3, returnCode );
				return true;
			}
			
			// Macros in the command are expanded for this machine's id before the command is sent.
			DatabaseBnfMacros.ReplaceMacros( CyviViaDatabase.Get(), _machine.Id(), ref cmd );
						
			_handler.VerboseLogMessage( _machine.Name() + ", performing remote execute" );

			//the 3.0 callback command, isn't fully implemented... must use 8.8 code for now
			string exec = "ldgidget";
			// Clients below DALSALOR88 run the command with ldgidget, and all others with
			// sdclient.
			if(version >= SWDVersions.DALSALOR88) exec = "sdclient";

			int remoteexecReturn = _handler.Processor.RemoteExecute( _machine, exec, cmd, out appRetCode, out appStdOut );
			UpdateExitCode(ref appRetCode, appStdOut);
			
			SetMachineStatus(version, remoteexecReturn, appRetCode );
			
			return ( 0 == remoteexecReturn ) && ( 0 <= appRetCode );
		}
		[MTAThread]
		public bool Process()
		{
			if ( !AreMachintoshCommandLineAvailable() )
			{
				_handler.SetStatus( _machine, 3, 1077 );
				return false;
			}
			
			// A discovery failure and a non-Macintosh OS return true, while missing commands and a
			// failed download return false.
			if ( !_handler.Processor.CBADiscovery( _machine ) )
			{
				// couldn't discover existing CyviVia client
				_handler.VerboseLogMessage( _machine.Name() + ", discovery failed" );
				return true;
			}

			if(  TargetOS.MAC != _machine.OS() && TargetOS.MACX86 != _machine.OS()  && TargetOS.MACRM != _machine.OS() )
			{
				_handler.LogMessage(_machine.Name() + "Detected OS type " + _machine.OS().ToString() + " was not Macintosh");
				_handler.SetStatus( _machine, 3, 229392401 );
				return true;
			}
			
			SWDVersions clientVersion = GetMacintoshClientVersion();
			
			// Only versions below DALSALOR88 need the separate download; if it fails, the install
			// is skipped and false is returned.
			if ( SWDVersions.DALSALOR88 > clientVersion && ( !this.RemoteFileDownload( clientVersion ) ) )
				return false;

			return this.RemoteInstall( clientVersion );
		}
	}
}
