/*
 * Deploys one package to one Windows machine through the remote agent "sdclient.exe" in the
 * machine's client directory. Process runs the steps in order: discovery and an OS check, then a
 * version probe, then the installer run. After that it waits for a status file for client installs
 * and loops through reboots with reconnects. Last, it turns the result and exit code into a
 * machine status, and on failure copies the client's task log. Every remote call goes through
 * _handler.Processor, and _clientDir is the base path for each remote file.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	public class WindowsMachineHandler : MachineHandler
	{
		/// <summary>
		/// Client install directory from ITargetMachine.ClientDir(); paths are built by plain
		/// concatenation, so it is expected to end with a separator.
		/// </summary>
		protected string	_clientDir;
		[DllImport("kernel32.dll")]
		public static extern uint GetCurrentThreadId();

		protected int _maxRetries = 40;
		protected int _maxSleepMS = 30000;
		/// <summary>
		/// Caches the machine's client directory once, so every remote path in this handler shares
		/// the same base.
		/// </summary>
		public WindowsMachineHandler(SoftwareDistributionTaskHandler handler, ITargetMachine machine) : base(handler, machine)
		{
			_clientDir = machine.ClientDir();
		}
		/// <summary>
		/// Throws when the Code part of the ResultCode built from the return value is 1895, so
		/// callers can stop talking to this client.
		/// </summary>
		protected void CheckForUnauthorizedRequest(int cmdRetCode)
		{
			ResultCode r = new ResultCode((uint)cmdRetCode);
			if (r.Code == 1895)
			{
				throw new UnauthorizedToTalkToClientException(cmdRetCode);
			}
		}
		protected void CheckForCanceledTask(int cmdRetCode)
		{
			if ( 1202 == cmdRetCode )
			{
				throw new TaskCanceledException();
			}
		}

		/// <summary>
		/// Copies fileversion.exe from the local ldlogon folder to the client and runs it with the
		/// quoted sdclient.exe path as its argument, then parses its stdout. A failed copy gives
		/// LDMSSWD_VERSION_NONE, a failed run after a good copy gives LDMSSWD_VERSION_8, and
		/// unparsable output also defaults to version 8. Only the copy failure checks for the
		/// unauthorized code; both failures check for cancellation first, and both throw instead of
		/// returning.
		/// </summary>
		[System.MTAThread]
		protected SWDVersions GetWindowsClientVersion()
		{
			string SrcFile	= AssemblyPath.Get()+"\\ldlogon\\fileversion.exe";
			string TargetFile = _clientDir+"fileversion.exe";
			int commandReturnValue = _handler.Processor.RemoteCopy(_machine, SrcFile, TargetFile);
			if (0 != commandReturnValue)
			{
				CheckForUnauthorizedRequest(commandReturnValue);
				CheckForCanceledTask(commandReturnValue);

				_handler.VerboseLogMessage("remote copy failed for " + _machine.Name() + ", assuming it is DALSALOR 7 or earlier");
				return SWDVersions.LDMSSWD_VERSION_NONE;
			}

			int retVal= -1;
			string stdOut;
			string cmdLine = "\"" + _clientDir + "sdclient.exe\"";
			commandReturnValue = _handler.Processor.RemoteExecute(_machine, TargetFile, cmdLine, out retVal, out stdOut);

			if (0 != commandReturnValue)
			{
				CheckForCanceledTask(commandReturnValue);

				_handler.VerboseLogMessage("could not get file version, but we could file transfer via CBA 8.  assuming DALSALOR 8");
				return SWDVersions.LDMSSWD_VERSION_8;
			}

			SWDVersions v = SWDVersion.VersionFromString(stdOut, SWDVersions.LDMSSWD_VERSION_8);
			_handler.VerboseLogMessage("sdclient file version characterized as " + v.ToString());
			return v;
		}
		public int MaxRetries{
			get{return _maxRetries;}
			set{_maxRetries = value;}
		}
		public int MaxSleepMS{
			get{return _maxSleepMS;}
			set{_maxSleepMS = value;}
		}
		/// <summary>
		/// Waits 40 s, then pings up to MaxRetries times, sleeping MaxSleepMS before each ping;
		/// with the defaults 40 × 30 s this is 40 s plus 20 minutes at most. Any non-empty ping
		/// reply counts as the client being back.
		/// </summary>
		[System.MTAThread]
		protected bool WaitForRebootToComplete()
		{
			_handler.VerboseLogMessage("reconnecting to the client");
			
			Thread.Sleep(40000);
			for(int i = 0;i < MaxRetries;++i)
			{
				Thread.Sleep(MaxSleepMS);
				string s = _handler.Processor.HTTPPing(_machine);
				if(null != s && 0 != s.Length)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Reinterprets the bits without overflow checks, e.g. 2376876069 (0x8DAC4025) becomes
		/// -1918091227 and values below 2^31 pass through unchanged.
		/// </summary>
		public static int BitWiseUintToInt(uint param)
		{
			// Convert to unsigned bytes then just read the bytes as int.
			byte [] data2;
			data2 = BitConverter.GetBytes(param);
			int retVal2 = BitConverter.ToInt32(data2, 0);
			return retVal2;
		}
		protected uint BitWiseIntToUint(int param)
		{
			// Convert to bytes then just read the bytes as uint.
			byte [] data;
			data = BitConverter.GetBytes(param);
			uint retVal = BitConverter.ToUInt32(data, 0);
			return retVal;
		}

		/// <summary>
		/// Reports whether the install triggered a reboot. It first checks the task result's code
		/// for 1896, 1898 or 1225. Only when that result is 0 does it look at the installer exit
		/// code: code 322 in any case, 16420 or 3010 when the code is successful, or the exact
		/// value 0x0DAC402F. Only that last case sets bExpectNoTaskError, which tells the caller to
		/// clear a later reboot-intended exit code.
		/// </summary>
		protected bool DidSystemReboot(int originalResult,
									   int exitcode,
									   ref bool bExpectNoTaskError)
		{
			int REBOOT_REQUIRED					= 322;		// 0x00000142
			int APM_INST_NEW_FILES_INDICATE_RESTART = BitWiseUintToInt(229392431); // 0x0DAC402F

			bExpectNoTaskError = false;

			// Did the task itself indicate a reboot.
			int origResultnCode = BitWiseUintToInt(new ResultCode(BitWiseIntToUint(originalResult)).Code);
			if (1896 == origResultnCode ||
				1898 == origResultnCode ||
				1225 == origResultnCode)
			{
				return true;
			}

			// Other install exit-code/task-status conditions that mean reboot initiated.
			if(0 == originalResult)
			{
				int exitCode = exitcode;

				int exitCodeResult = BitWiseUintToInt(new ResultCode(BitWiseIntToUint(exitCode)).Code);
				if(REBOOT_REQUIRED == exitCodeResult)
				{
					return true;
				}

				if (new ResultCode(BitWiseIntToUint(exitCode)).Successful)
				{
					if (16420 == exitCodeResult ||
						3010 == exitCodeResult )
					{
						return true;
					}

					if(APM_INST_NEW_FILES_INDICATE_RESTART == exitCode)
					{
						bExpectNoTaskError = true;
						return true;
					}
				}
			}

			return false;
		}

		protected string GetReconnectCmdLine()
		{
			return "/taskid="+_handler.TaskId.ToString()+" /reconnect ";
		}


		/// <summary>
		/// Recurses while each reconnect reports another reboot; exitcode and appStdOut are
		/// overwritten by each reconnect run. It returns 1218 if the client never answers pings.
		/// </summary>
		[System.MTAThread]
		protected int HandleRebootIfNeeded(int originalResult, ref int exitcode, ref string appStdOut)
		{
			int EXIT_CODE_REBOOT_INTENDED = BitWiseUintToInt(2376876069); // 0x8DAC4025

			bool bExpectNoTaskError = false;
			if( ! DidSystemReboot(originalResult, exitcode, ref bExpectNoTaskError))
			{
				return originalResult;
			}

			string cmdLine = GetReconnectCmdLine();
			_handler.VerboseLogMessage(_machine.Name()+" client is rebooting");

			_handler.SetStatus(_machine, 4, 1217 ); // Rebooting

			// The status is set before the long blocking wait so the console shows the rebooting
			// state during it.
			if(false == WaitForRebootToComplete())
			{
				return 1218; // Reboot Timeout
			}

			_handler.SetStatus(_machine, 4, 1237); // Rebooted...
			
			// Send reconnect command / wait for install to complete
			int retVal2 = _handler.Processor.RemoteExecute(_machine,
															_clientDir+"sdclient.exe",
															cmdLine,
															out exitcode,
															out appStdOut);

			// A clean reconnect whose exit code has a mapping facility is final, so the reboot
			// check is skipped for it.
			if (0 == retVal2 && ReturnCodeTemplateItem.HasMappingFacility(exitcode))
			{
				return retVal2;
			}

			// Any other outcome may itself be another reboot, so the same check runs again on the
			// reconnect's result.
			retVal2 = HandleRebootIfNeeded(retVal2, ref exitcode, ref appStdOut);

			// We are really re-typing reboot needed.
			if(bExpectNoTaskError && EXIT_CODE_REBOOT_INTENDED == exitcode)
			{
				exitcode = 0;
			}

			return retVal2;
		}
		/// <summary>
		/// Copies sdclient_task&lt;taskid&gt;.log from the client's data folder to a local temp
		/// file and appends its text to this machine's log. The file name holds the task id and the
		/// OS thread id, so concurrent handlers get distinct temp files.
		/// </summary>
		protected void GetAndAppendLogFile()
		{
			_handler.VerboseLogMessage(_machine.Name()+", getting client log file");
			string remoteLogFile = _clientDir + "data\\sdclient_task"+_handler.TaskId.ToString()+".log";
			string tmpLogFile = Path.GetTempPath().TrimEnd(new char[]{'/', '\\'}) + "\\tasklog" + _handler.TaskId.ToString() + "-" + GetCurrentThreadId().ToString() + ".tmp";
			int retCode = _handler.Processor.RemoteGetFile(_machine, remoteLogFile, tmpLogFile);
			if(0 == retCode)
			{
				StreamReader sr = File.OpenText(tmpLogFile);
				string s = sr.ReadToEnd();
				sr.Close();
				File.Delete(tmpLogFile);
				AppendToLog(s);
				_handler.VerboseLogMessage(_machine.Name()+", getting client log file");
			}
			else
			{
				_handler.LogMessage(_machine.Name()+", failed to get the client log file - "+retCode.ToString());
			}
		}
		/// <summary>
		/// Turns the exit code into the form ResultCode uses: 0 becomes 1101, and codes with
		/// Facility 0 are wrapped. For example, 1 or 3010 become ResultCode(0, 3504, 1), 5 becomes
		/// ResultCode(1, 3504, 5), and 1603 becomes ResultCode(1, 0, 1603). Codes that already have
		/// a facility are left as they are.
		/// </summary>
		protected void UpdateExitCode(ref uint exitcode)
		{
			if(0 == exitcode)
			{
				exitcode = 1101;
			}
			else
			{
				ResultCode r = new ResultCode(exitcode);
				if(0 == r.Facility) // not formatted
				{
					// So we have to convert from APM exit codes to our standard ones
					if(1 == exitcode || 3010 == exitcode)		// 0x00000001
					{
						exitcode =  new ResultCode(0, 
											3504,
											1).HRESULT;
					}
					else if( 1000 > exitcode )
					{
						exitcode = new ResultCode(1, 
											3504,
											exitcode).HRESULT;
					}
					else
					{
						exitcode = new ResultCode(1, 0, exitcode).HRESULT;
					}
				}
			}
		}

		/// <summary>
		/// A nonzero transport result takes priority and is stored as the status. Otherwise the
		/// normalized exit code chooses between timed out, failed, or a status mapped by
		/// TargetedApmTasks. Failures fetch the client log only for versions whose enum value is 2
		/// or more; every other path clears the log.
		/// </summary>
		[System.MTAThread]
		protected void SetMachineStatus(SWDVersions version, int result, uint exitcode)
		{
			UpdateExitCode(ref exitcode);
			bool getLog = false;
			if(0 != result)
			{
				getLog = true;
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, result);
			}
			else if(1202 == result)
			{
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_REBOOT, result);
			}
			else if (-1918091249 == BitWiseUintToInt(exitcode))
			{
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_TIMED_OUT, (int)exitcode);
			}
			else
			{
				if(new ResultCode(exitcode).Failed)
				{
					getLog = true;
					_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, (int)exitcode);
				}
				else
				{
					int status = TargetedApmTasks.MacStatusFromRetCode(BitWiseUintToInt(exitcode), _handler.TaskId);
					_handler.SetStatus(_machine, status, (int)exitcode);
				}
			}

			if( 2 <= (int)version)
			{
				if(getLog)
				{
					GetAndAppendLogFile();
				}
				else
				{
					ClearLog();
				}
			}
			else
			{
				ClearLog();
			}
		}
		
		/// <summary>
		/// Keeps ASCII letters and '0' and replaces every other char with its code between
		/// underscores, e.g. "C:\Pr" becomes "C_58__92_Pr".
		/// </summary>
		private string EncodeDir(string dir)
		{
			string s = "";
			foreach(char c in dir)
			{
				if((c >= '0' && c <= '0') ||
					(c >= 'A' && c <= 'Z') ||
					(c >= 'a' && c <= 'z'))
				{
					s += c;
				}
				else
				{
					s += "_";
					s += Convert.ToInt32(c).ToString();
					s += "_";
				}
			}
			return s;

		}
		/// <summary>
		/// Returns false and leaves cmdParams alone when "--CyviviaClientInstall" is absent.
		/// Otherwise it puts "=&lt;encoded dir&gt;" right after the switch; 22 is the switch's
		/// length. Each later Insert at position goes before the earlier ones, giving " --reboot
		/// --respawn --CyviviaClientInstall=..." when " /R " was present. Then three chars of " /R
		/// " (or " /N ") are removed, leaving one space.
		/// </summary>
		private bool ReplaceCyviviaClientCmdLineParams(ref string cmdParams, string targetDir)
		{
			int position = cmdParams.IndexOf("--CyviviaClientInstall", 0);
			if(position >= 0)
			{
				//Modify parm so that its of form ... CyviviaClientInstall=c:_92_program_space_....  ws => _space by replacing
				//the charcaters after the = sign with our encoded version of the setdir parm in xml file
				string cyviviaClientInstallEncodedFilePath = EncodeDir(targetDir);
				cmdParams = cmdParams.Insert(position + 22,"=" + cyviviaClientInstallEncodedFilePath);

				// Add respawn parm.
				cmdParams = cmdParams.Insert(position," --respawn ");

				// Convert the /R  into a --reboot if the option is used
				int numPos = cmdParams.IndexOf(" /R ",0);
				if(numPos >= 0)
				{
					cmdParams = cmdParams.Insert(position," --reboot "); 
					// Replace parm is now off by 10 chars, get new location..
					numPos = cmdParams.IndexOf(" /R ",0);
					cmdParams = cmdParams.Remove(numPos,3);
				}
				else // convert the /N  into a --noreboot if the option is used
				{
					numPos = cmdParams.IndexOf(" /N ",0);
					if(numPos >= 0)
					{
						cmdParams = cmdParams.Insert(position," --noreboot "); 
						// Replace parm is now off by 12 chars, get new location..
						numPos = cmdParams.IndexOf(" /N ",0);
						cmdParams = cmdParams.Remove(numPos,3);
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Polls CyviviaClientInstallStatus.txt in targetDir every 20 s. A first line like "Done
		/// BC2" ends the wait with the hex value parsed, here 3010. A changed first line restarts
		/// the timer, and the loop gives up when the Minutes part of the time since the last change
		/// reaches 5. exitCode stays -1 if "Done" never appears.
		/// </summary>
		private bool WaitForCompletion(ITargetMachine machine, string targetDir, out int exitCode)
		{
			bool bComplete = false;
			string targetStatusFile = targetDir.TrimEnd(new Char[]{'\\', '/'})+"\\CyviviaClientInstallStatus.txt";
			string tempFile = Path.GetTempFileName();
			string linetext = "";

			DateTime startTime = System.DateTime.Now;
			TimeSpan deltaTime;
			exitCode = -1;

			try
			{
			do
			{
				Thread.Sleep(20000);

				int getFileReturn = _handler.Processor.RemoteGetFile(machine, targetStatusFile, tempFile);				
				_handler.VerboseLogMessage(_machine.Name()+" Poll for "+targetStatusFile + " to " + tempFile +" returned "+getFileReturn.ToString());
				if (getFileReturn == 0)
				{
					using (StreamReader sr = new StreamReader(tempFile))
					{
						string currentLine = sr.ReadLine();
						if (currentLine == null)
						{
							currentLine = "";
						}
						_handler.VerboseLogMessage(_machine.Name()+targetStatusFile + " content: " + currentLine);
						if (currentLine.StartsWith("Done"))
						{
							bComplete = true;
							string [] statusMessageTok = currentLine.Split(new Char[] {' '});
							exitCode = Int32.Parse(statusMessageTok[1], System.Globalization.NumberStyles.HexNumber); // convert string of hex number to int
						}
						else
						{
							if (currentLine != linetext) // changed
							{
								startTime = System.DateTime.Now;
								linetext = currentLine;
							}
						}
					}
					File.Delete(tempFile);
				}
				DateTime endTime = System.DateTime.Now;
				deltaTime = endTime.Subtract(startTime);
				_handler.VerboseLogMessage(_machine.Name()+" Done "+bComplete.ToString()+" Delta "+deltaTime.ToString()+" minutes "+deltaTime.Minutes.ToString() +" startime "+startTime.ToString()+" exitcode "+exitCode.ToString());
			}while (!bComplete && (deltaTime.Minutes < 5));
			}
			finally
			{
				File.Delete(tempFile);
			}
			return bComplete;
		}
	


		/// <summary>
		/// Always returns true; every outcome is reported through SetStatus instead. Macros are
		/// expanded before the client-install switch is rewritten, so the inserted encoded path is
		/// never macro-processed.
		/// </summary>
		[System.MTAThread]
		public bool Process()
		{
			ClearLog();

            AppendToLog("Processing package : " + _handler.TaskInformation.packageName + Environment.NewLine);
			if(!_handler.Processor.CBADiscovery(_machine))
			{
				_handler.VerboseLogMessage(_machine.Name()+", discovery failed");
				return true;
			}

			// Windows CE variants pass this check as well as desktop Windows.
			if(TargetOS.Windows != _machine.OS() && TargetOS.WindowsCe != _machine.OS() && TargetOS.WindowsWince != _machine.OS())
			{
				AppendToLog("Discovery response indicates that the machine was of type " + _machine.OS().ToString() + ", the current package can only be sent to a Windows machine." + Environment.NewLine);
				// messaging status RemoteApplyStatus.ConnectFailed might be right, but there isn't distinction between batch and downloaded.  Using this instead.
                _handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, 229392401);
				return true;
			}

			SWDVersions machineVersion;
			try
			{
				machineVersion = GetWindowsClientVersion();
			}
			catch(UnauthorizedToTalkToClientException e)
			{
				_handler.Processor.LogMessage(String.Format("[{0}] : Cannot authenticate to talk to client machine", _machine.Name(), e.ToString()));
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, (int)e.RetCode);
				return true;
			}
			catch (TaskCanceledException)
			{
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, 1202);
				return true;
			}
			
			int retVal2 = -1;
			string appStdOut;
			string binaryCmdLine = "";
			// Asks the base class for the sdclient command line for this agent version; a nonzero
			// value aborts and becomes the machine status.
			int retVal = GetCommandByVersion(machineVersion, ref binaryCmdLine);
			if(0 != retVal)
			{
				_handler.Processor.LogMessage(String.Format("[{0}] : {1}", _machine.Name(), retVal));
				_handler.SetStatus(_machine, (int)DeployMessageStatuses.MACHINE_RESULT, retVal);
				return true;
			}

			DatabaseBnfMacros.ReplaceMacros(CyviViaDatabase.Get(), _machine.Id(), ref binaryCmdLine);
			
			// Detect installer /customparms because we may have to use a different method to determine
			// a successful installation.  We'll use a different (dumb) wait/bombout method.  
			bool bIsCyviviaMsi = ReplaceCyviviaClientCmdLineParams(ref binaryCmdLine, _clientDir);

			_handler.VerboseLogMessage(_machine.Name()+String.Format(", executing {0} {1}", (_clientDir + "sdclient.exe"), binaryCmdLine));
			retVal = _handler.Processor.RemoteExecute(_machine, _clientDir + "sdclient.exe", binaryCmdLine, out retVal2, out appStdOut);

			// This return value is replaced by fixed result and exit values, and no completion
			// wait or reboot handling runs for it.
			if( -2147481750 == retVal)
			{
				retVal = -1918041925;
				retVal2 = 187;
			}
			else	// Other retry/reboot options
			{
				int iCompletionCode = 0;
				// The status file's exit code replaces the agent's exit code only when "Done" was
				// read in time.
				if(bIsCyviviaMsi)
				{	// Specialized Blocking-wait-with-timeout for the client install.
					bool bGotCompletion = WaitForCompletion(_machine,
															 _clientDir,
															 out iCompletionCode);
					if(bGotCompletion)
					{
						retVal2 = iCompletionCode;
					}
				}

				if(2 <= (int)machineVersion)
				{	// Specialized Reboot handler
					retVal = HandleRebootIfNeeded(retVal, ref retVal2, ref appStdOut);
					// Blocking reconnect attempt.
				}

				// A client install whose status file reported 3010 and whose reboot handling ended
				// on the reboot-intended value (-1918091227, the int form of 0x8DAC4025) is
				// recorded as exit code 0.
				if(bIsCyviviaMsi && 
					 0 == retVal && -1918091227 == retVal2 && 
					 3010 == iCompletionCode)
				{
					retVal2 = 0;
				}
			}

			_handler.VerboseLogMessage(_machine.Name()+" remote execution complete, result "+retVal.ToString()+", exitcode "+retVal2.ToString());
			SetMachineStatus(machineVersion, retVal, (uint)retVal2);
			return true;
		}
	}
}
