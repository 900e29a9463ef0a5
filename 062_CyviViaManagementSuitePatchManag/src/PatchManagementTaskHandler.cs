/*
 * Runs a scan command line on each target machine through an ITaskProcessor and derives the task's
 * status from the per-machine results. Initialize must run first: it loads the command line from
 * the task's stored configuration and sizes the processor's thread pool. ProcessMachines hands
 * every machine to the processor and waits for all of them. ThreadWorkCallback is the per-machine
 * step, using the command line stored by Initialize.
 */
using System;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.PatchBiz.Tasks;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using Microsoft.Win32;

namespace CyviVia.ManagementSuite.PatchManagement
{
	/// <summary>
	/// Summary description for PatchManagementTaskHander
	/// </summary>
	[Guid("1DB1F5C8-D49A-46A0-8F08-A7E4D54E1CEF")]
	[ClassInterface( ClassInterfaceType.None )]
	[ComVisible( true )]
	public class PatchManagementTaskHandler : ITaskHandler
	{
		private const int MAX_THREADS=  240;
		private const int MIN_THREADS = 1;
		private const int DEFAULT_THREADS = 180;
		static TaskApi taskAPI = new TaskApi();
		static private string     _connectionString = "";

		private int _taskId;
		private ITaskProcessor _processor;
		private string	_strCmdLine;
 
		[ System.MTAThread ]
		public bool Initialize(int taskId, ITaskProcessor processor, ITargetMachine[] machines)
		{
			_processor = processor;
			_processor.ConfigureRemoteOperations( 1200,true );

			_taskId = taskId;

			// The configuration id on the task row selects the settings record read next.
			TASK_DATA taskData = Task.Find( CyviViaDatabase.Get(),_taskId );

			// get the task settings out of the database
			TaskApi objTask = new TaskApi();

			TASK_CFG_DATA ConfigData = default(TASK_CFG_DATA);
			// Without a configuration record the handler cannot build a command line, so
			// initialization fails.
			if( objTask.FindTaskConfiguration( taskData.cfgid, out ConfigData ) == false )
			{
				return false;
			}

			// The stored parameters are UTF-8 bytes that are decoded before they are parsed into
			// settings.
			string strConfig = System.Text.Encoding.UTF8.GetString(ConfigData.sParams);
			
			TaskSettingsBase objTaskSettings = TaskSettings.InterpretTaskSettings( strConfig );
			_strCmdLine = objTaskSettings.GetCommandLine();
			int numThreads = DEFAULT_THREADS;
			RegistryKey rkMSS = null;
			try
			{
				rkMSS = Registry.LocalMachine.OpenSubKey( "Software\\CyviVia\\ManagementSuite", false );
				// Out-of-range values fall back to the default rather than being clamped, and a
				// small job never gets more threads than machines. For example, 300 becomes 180, 0
				// becomes 180, and 180 with 50 machines becomes 50.
				numThreads =  System.Convert.ToInt32(rkMSS.GetValue("PatchThreads", DEFAULT_THREADS));
				if (numThreads > MAX_THREADS)
					numThreads = DEFAULT_THREADS;
				if (numThreads < MIN_THREADS)
					numThreads = DEFAULT_THREADS;
				if (machines.Length < numThreads )
					numThreads = machines.Length;
				// If the key or value is missing or not numeric, the empty catch swallows the
				// exception and this call is skipped.
				_processor.ConfigureThreadPool(numThreads);
			}
			catch
			{
			}
			finally
			{
				if (rkMSS != null)
					rkMSS.Close();
			}

			return true;
		}

		[ System.MTAThread ]
		public void Terminate()
		{
			_processor = null;
		}

		[ System.MTAThread ]
		public int ProcessMachines(ITargetMachine[] machines)
		{

			foreach(ITargetMachine machine in machines)
			{
				_processor.DoThreadWork( machine );
			}

			// The wait must come before the status query so that every machine's SetMachineStatus
			// result is already recorded.
			_processor.WaitForAllMachines();


			TaskStatus taskStatus = Task.GetTaskStatusBasedOnMachines(CyviViaDatabase.Get(),_taskId );

			return((int) taskStatus);
			
		}

		[ System.MTAThread ]
		public bool MulticastCallback(ITargetMachine[] machines, bool bMulticastComplete)
		{
			// do nothing
			return true;
		}

		[ System.MTAThread ]
		public bool ThreadWorkCallback(ITargetMachine machine)
		{
			// A machine that fails discovery is marked as an error and is never sent the remote
			// command.
			if (_processor.CBADiscovery(machine) == false)
			{
				_processor.SetMachineStatus(machine, (int) CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_ERROR, 1234);
				return false;
			}

			//
			// Pick per-platform exe and options strings
			//
			int	exitCode = (int) CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_ERROR;
			int	feedback = 0;
			string	consoleResult = null;
			string	exePath  = "";
			string	options  = "";
			
			switch (machine.OS()) 
			{
				case TargetOS.LDV_OS_LINUX:
				case TargetOS.LDV_OS_LINUX_390:
				case TargetOS.LDV_OS_LINUX_PPC:
				case TargetOS.LDV_OS_LINUX_X86_64:
					exePath	= "/usr/CyviVia/dalsalor/vulscan";
					options = _strCmdLine;
					break;
			
				case TargetOS.LDV_OS_SOLARIS10_SPARC:
				case TargetOS.LDV_OS_SOLARIS10_X86:
				case TargetOS.LDV_OS_SOLARIS_SPARC:
					exePath	= "vulscan.exe";
					options = _strCmdLine;
					break;

				default:
					exePath = "vulscan.exe";
					options = _strCmdLine;
					break;
			}
			//
			// Make sure we know enough to do this.
			//

			if( exePath.Length > 0 )
			{
				// use the thread work to do it
				exitCode = _processor.RemoteExecute(machine,exePath,options,out feedback, out consoleResult);
			}
			else
			{
				exitCode = (int) CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_REBOOT;
			}

			// A nonzero exit code is stored as the machine's detail value.
			if( exitCode != 0 )
			{
				_processor.SetMachineStatus( machine,(int) CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_ERROR,exitCode);
			}
			else
			{
				// On a zero exit, only the sign bit of feedback decides the status: a negative
				// value is marked failed, and 5 is marked complete.
				int status = (int) 	(((feedback & -2147483648)!=0)?CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_FAILED:CyviVia.ManagementSuite.TaskHandler.LDTaskStatus.LDTASK_COMPLETE);

				_processor.SetMachineStatus( machine, status, feedback);
			}
			return (exitCode == 0);
		}

		public static string ConnectionString
		{
			get
			{
				// The string is fetched once and then cached, but a fetch that leaves it empty is
				// retried on the next read.
				if(_connectionString.Equals(""))
					taskAPI.GetConnectionString(out _connectionString);
				return _connectionString;
			}
		}


	}
}
