/*
 * Carries one software distribution task to one Linux machine and records the outcome on the
 * shared task handler. Process is the entry point. It clears the log, checks that TCP discovery is
 * on, that discovery succeeds and that the OS is Linux based, then asks the client for its
 * version. The version picks the remote program and the command from GetCommandByVersion, which is
 * sent after macro replacement. SetMachineStatus turns the transport result and exit code into a
 * status and decides whether the log is kept or cleared.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.SoftwareDistribution;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.Scheduler.Interfaces;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Queries;
using System.Web;
using System.IO;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	/// <summary>
	/// Processes a software distribution task on a Linux target machine.
	/// </summary>

	public class LinuxMachineHandler : MachineHandler
	{
		/// <summary>
		/// Fixed location of the client binary on the target. It is queried with -V for the version
		/// and is run as the remote program itself for 9.0 and later clients.
		/// </summary>
		const string sdclientPath="/usr/CyviVia/dalsalor/sdclient";	// client path for Linux
		
		[DllImportAttribute("kernel32.dll", EntryPoint="GetCurrentThreadId")]
		public static extern uint GetCurrentThreadId ();

		/// <summary>
		/// Taken from the machine once at construction and used to build the per-task log path for
		/// older clients.
		/// </summary>
		protected string _clientDir;				// client install directory

		/// <summary>
		/// Constructor.
		/// </summary>
		public LinuxMachineHandler (SoftwareDistributionTaskHandler handler, ITargetMachine machine) : base(handler, machine)
		{
			_clientDir = machine.ClientDir();
		}

		/// <summary>
		/// Asks the client for its version again, which costs one more remote execution before any
		/// log file is fetched.
		/// </summary>
		protected void GetAndAppendLogFile()
		{
			_handler.VerboseLogMessage(_machine.Name() + ", getting client log file");
			string remoteFilepath = String.Empty;
			if (GetClientVersion() >= SWDVersions.Version9_0)
			{
				remoteFilepath = "/var/log/cba.log";
				return;
			}
			else
				remoteFilepath = _clientDir + @"data\rpm_task" + _handler.TaskId.ToString() + ".log";

			// Both the task id and the current thread id go into the name, so tasks handled on
			// different threads use different temp files; task 17 on thread 4242 gives
			// "tasklog17-4242.tmp".
			string tempFilename = System.IO.Path.GetTempPath().TrimEnd('/','\\') + "\\tasklog" + _handler.TaskId.ToString() + "-" + GetCurrentThreadId().ToString() + ".tmp";
			// A zero return means the file arrived. It is then read whole and appended. An empty
			// file appends an explanatory line, and a failed fetch appends the remote path
			// instead.
			if (_handler.Processor.RemoteGetFile(_machine, remoteFilepath, tempFilename) == 0)
			{
				string taskResults;
				try
				{
					using (System.IO.StreamReader streamReader = System.IO.File.OpenText(tempFilename))
					{
						taskResults = streamReader.ReadToEnd();
					}
				}
				finally
				{
					System.IO.File.Delete(tempFilename);
				}
				if (taskResults != null && taskResults.Length > 0) 
				{
					AppendToLog(taskResults);
				}
				else
				{
					AppendToLog("Failed to load the log data from the local file (" + tempFilename + ")." + Environment.NewLine);
				}
			}
			else
			{
				AppendToLog("Failed to get the remote log (" + remoteFilepath + ") from the client machine." + Environment.NewLine);
			}
		}
		
		/// <summary>
		/// Runs "sdclient -V" on the target and parses the output. A failed remote call yields
		/// Version8_6, and output that cannot be parsed yields the Version8_5 fallback, so these
		/// two defaults decide which command path unreachable or unknown clients take.
		/// </summary>
		[MTAThread]
		protected SWDVersions GetClientVersion()
		{	int exitcode = -1;
			string stdout;
			SWDVersions workingVersion = SWDVersions.Version8_6;
			if (_handler.Processor.RemoteExecute(_machine , sdclientPath, "-V", out exitcode, out stdout) == 0)
			{
				workingVersion = SWDVersion.VersionFromString(stdout, SWDVersions.Version8_5);
				_handler.VerboseLogMessage("sdclient file version characterized as " + workingVersion.ToString() + " for " + _machine.Name() );
			}
			else
			{
				_handler.VerboseLogMessage("could not get file version, assuming DALSALOR 8.6.1");
			}
			
			return workingVersion;
		}
		
		/// <summary>
		/// Sets the machine status for the application.
		/// </summary>
		/// <param name="result">Result code from the remote operation.</param>
		[MTAThread]
		protected void SetMachineStatus(SWDVersions version, int result, uint exitcode)
		{
			// Cases are checked in order. A result of 1202 gives status 8, any other non-zero
			// result gives status 3 with that result, and a non-zero exit code gives status 3 with
			// a fixed message code. Only zero for both gives status 2. append marks the third
			// case.
			bool append = false;
			// if the remote was blocked from executing return BLOCKED
			if (1202 == result)
			{
				_handler.SetStatus(_machine, 8, result);
			}
			// Verify that remote operation was successful
			else if (result != 0)
			{
				// Set the file status to failure
				_handler.SetStatus(_machine, 3, result);
			}
			// If remote operation returned a non zero exitcode then return a failed status
			else if (0 != exitcode)
			{
				append = true;
				AppendToLog("Remote application returned a non-zero value (" + exitcode.ToString() + ") install was not successful" + Environment.NewLine);
				_handler.SetStatus(_machine, 3, 229392386);
			}
			// Remote operation was successful, set the appropriate file status
			else
			{
				if( exitcode == 0 )
				{
					exitcode = 1101;
				}
				// Set the file progress to successful, the exit code is the message
				_handler.SetStatus(_machine, 2, (int) exitcode);
			}
			// Only a non-zero exit code on an 8.7 or later client keeps the log and adds the
			// client's log. Every other path ends by clearing it; for example, 8.6 with exit code
			// 5 logs the line, sets status 3, then clears.
			if (version >= SWDVersions.Version8_7)
			{
				if (append)
				{
					GetAndAppendLogFile();
					return;
				}
			}
			ClearLog();
		}

		/// <summary>
		/// Replaces exitcode with a number found between exitcode tags, and keeps the incoming
		/// value when either tag is missing or the text is not a number. For
		/// "done&lt;exitcode&gt;42&lt;/exitcode&gt;" the opening tag is at 4, so start is 14; the
		/// closing tag is at 16, so the length is 2 and exitcode becomes 42.
		/// </summary>
		protected void UpdateExitCode (ref int exitcode, string appStdOut)
		{
			// appStdOut can contain <exitcode>42</exitcode>
			int offsetStart = appStdOut.IndexOf("<exitcode>");
			if (-1 == offsetStart) 
			{
				return;
			}
			int offsetEnd = appStdOut.IndexOf("</exitcode>", offsetStart);
			if (-1 == offsetEnd) 
			{
				return;
			}
			int start = offsetStart + "<exitcode>".Length;
			int length = offsetEnd - start;
			string rExitcode = appStdOut.Substring(start, length);
			try
			{
				exitcode = Convert.ToInt32 (rExitcode);
			} 
			catch (System.FormatException)
			{
			}
			catch (System.OverflowException)
			{
			}
		}

		/// <summary>
		/// Always returns true, even on failure or skip; the outcome lives in the status and log.
		/// Each failing check returns at once, so later steps assume earlier ones passed.
		/// </summary>
		[MTAThread]
		// Process
		// This function performs the work necessary to process a task on a target.
		public bool Process ()
		{
			int	result = 0;
			ClearLog();
			AppendToLog("Processing package : " + _handler.TaskInformation.packageName + Environment.NewLine);

			//----------------If CBA discovery fails, abort
			if (!_handler.TCPDiscoveryEnabled)
			{
				AppendToLog("Linux requires using TCP for machine discovery, this machine failed because the delivery method is not configured to use TCP for discovering a machine." + Environment.NewLine);
				_handler.SetStatus(_machine, 3, 229392429);
				return true;
			}
			// Unlike the other early exits, a failed discovery sets no status for the machine.
			if (!_handler.Processor.CBADiscovery(_machine))
			{
				AppendToLog("Discovery failed, machine will not be processed." + Environment.NewLine);
				_handler.VerboseLogMessage(_machine.Name() + ", discovery failed");
				return true;
			}

			if (TargetOS.NIX != _machine.OS() && TargetOS.NIXTHIN != _machine.OS())
			{
				AppendToLog("The machine OS (" + _machine.OS().ToString() + ") was not Linux based." + Environment.NewLine);
				_handler.SetStatus(_machine, 3, 229392401);
				return true;
			}
			int remoteResult = -1;
			string stdout = "";
			string command = "";
			SWDVersions version = GetClientVersion();
			// rpm is the default program. Clients below 9.0 cannot take a task with dependencies,
			// so such a task fails with status 3.
			string remoteCommand = "rpm";
			if (version >= SWDVersions.Version9_0)
				remoteCommand = sdclientPath;
			else if (_handler.TaskInformation.bHasDependencies == true)
			{
				// can't do dependencies on non-CBA-savvy clients... return FAILURE.
				_handler.VerboseLogMessage("The machine OS (" + _machine.OS().ToString() + ") has an older client.");
				_handler.SetStatus(_machine, 3, 229392401);
				return true;
			}
			result = GetCommandByVersion(version, ref command);
			
			if (result != 0)
			{
				_handler.Processor.LogMessage(string.Format("[{0}] : Cannot be sent the command {1}", _machine.Name(), result));

				_handler.SetStatus(_machine, 3, result);
				return true;
			}
			CyviVia.ManagementSuite.SoftwareDistribution.Apm.DatabaseBnfMacros.ReplaceMacros( CyviViaDatabase.Get() , _machine.Id(), ref command);
			_handler.VerboseLogMessage(_machine.Name() + ", performing remote execute");
			result = _handler.Processor.RemoteExecute(_machine, remoteCommand, command, out remoteResult, out stdout);
			if (0 != result)
			{
				string appendStdout = "Error " + result.ToString() + ", performing remote execute." + Environment.NewLine;
				appendStdout += _handler.Processor.GetErrorInfo(_machine) + Environment.NewLine;
				AppendToLog(appendStdout);
			}

			if (stdout != null)
			{
				string stdout_temp = stdout;
				string newstdout = string.Empty;
				// Splitting on both \r and \n leaves an empty entry inside each CRLF pair.
				// Dropping empty entries removes those and blank lines, so "a\r\n\r\nb" becomes
				// "a" and "b", each followed by Environment.NewLine.
				string[] stdList = stdout_temp.Split('\n','\r');
				foreach (string msg in stdList)
				{
					if(msg != string.Empty)
						newstdout = newstdout + msg + Environment.NewLine;
				}
				AppendToLog(newstdout);
			}
			_handler.VerboseLogMessage(_machine.Name() + ", RemoteExecute done: result=" + result.ToString("X") + ", exitcode=" + remoteResult.ToString("x") + "");
			SetMachineStatus(version, result, (uint)remoteResult);

			return true;
		}	   
		
	}	

}
