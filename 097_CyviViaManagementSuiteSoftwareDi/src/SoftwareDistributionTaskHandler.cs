using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Data;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.TaskHandler.GlobalScheduler;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler;
using CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations;

using CyviVia.Scheduler.GlobalScheduler.Synchronization;
using CyviVia.Scheduler.Interfaces;
using System.IO;
using System.Net;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
	/// <summary>
	/// Exposed to COM with no generated class interface, so COM callers reach it only through the
	/// interfaces it implements, and the fixed Guid gives the class a stable identity.
	/// </summary>
	[ComVisible(true)] 
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("AADE4449-9843-4f47-B2CB-BF2FDBB3A9C2")]
	public class SoftwareDistributionTaskHandler : ITaskHandler, IGlobalSchedulerTaskHandlerClient, IGlobalSchedulerTaskHandlerServer, IGSProvisioning
	{
		/// <summary>
		/// Filled by BuildPackagesList in InitializeHandler or in the server-side ProcessMachines;
		/// HashPackages, ValidatePackageWithDeliveryMethod and ValidateMachineListForAllPackages
		/// walk it in order, and its last element becomes _lastPackage.
		/// </summary>
		protected ArrayList _packages;
		/// <summary>
		/// LastPackage compares these two by reference, so _currentPackage counts as last only when
		/// it is the same object stored here.
		/// </summary>
		protected Package _lastPackage;
		protected Package _currentPackage;

		/// <summary>
		/// Set by the Initialize paths and by the server-side ProcessMachines, cleared by
		/// Terminate; only LogMessage and VerboseLogMessage check it for null, every other member
		/// calls it directly.
		/// </summary>
		protected ITaskProcessor _processor = null;
		protected SoftwareDistributionTask _task = null;
		protected SWDCmdLine _cmdlines = null;
		protected bool _verbose = false;

		/// <summary>
		/// True only while ProcessVulnerabilityFile is waiting on machines; while it is set, both
		/// callbacks send every machine to dependency detection and not to delivery.
		/// </summary>
		protected bool _processVulScan = false;
		/// <summary>
		/// Holds a bare file name in the local data folder, written by MakeDependencyScanFile;
		/// empty means no detection file exists, and HandleMulticastingDependencies deletes the
		/// file only when this is non-empty.
		/// </summary>
		protected string _vulnerabilityFile = "";

		/// <summary>
		/// Shared by all instances; used here only to fill the connection string the first time it
		/// is read.
		/// </summary>
		private static CyviVia.ManagementSuite.Database.TaskApi api = new CyviVia.ManagementSuite.Database.TaskApi();
		/// <summary>
		/// Used to build the HTTP address of the dependency scan file that ProcessVulnerabilityFile
		/// multicasts.
		/// </summary>
		public static string CoreName()
		{
			return Settings.CoreName(ConnectionString);
		}
		/// <summary>
		/// Gives the prefix of the pull command file names written by MarshalPullCommandLines.
		/// </summary>
		public static string GetCoreFileName()
		{
			return Settings.CoreNameForFileName(ConnectionString);
		}

		/// <summary>
		/// Set while HandleMulticastingDependencies sends dependency packages, so that
		/// MulticastCallback reports success without pushing the main package to those machines.
		/// </summary>
		protected bool _sendingDependantPacakge = false;
		/// <summary>
		/// One PackageMachines entry per dependency package; ProcessVulScan adds machines to it
		/// from per-machine callbacks, which is why it is filled under a lock.
		/// </summary>
		protected ArrayList _packageMachineList = null;

		/// <summary>
		/// COM activation needs a public parameterless constructor; _task and _cmdlines stay null
		/// until an Initialize call, the server-side ProcessMachines or GetProvisioningSnippet
		/// loads the task.
		/// </summary>
		public SoftwareDistributionTaskHandler(){}
		/// <summary>
		/// Used by RepublishPolicyTask: it loads the task and hashes its package before the
		/// command-line builder is created over this handler.
		/// </summary>
		public SoftwareDistributionTaskHandler( int taskId )
		{
			_taskId = taskId;
			_task = new SoftwareDistributionTask( taskId, ConnectionString, 0 );
			_task.Package.Hash();

			_cmdlines = new SWDCmdLine( this );
		}

		public ITaskProcessor Processor
		{
			get
			{
				return _processor;
			}
		}

		public SoftwareDistributionTask Task
		{
			get
			{
				return _task;
			}
		}

		public SWDCmdLine CmdLines
		{
			get
			{
				return _cmdlines;
			}
		}

		protected int _taskId = 0;
		public int TaskId
		{
			get
			{
				return _taskId;
			}
			set
			{
				_taskId = value;
			}
		}

		/// <summary>
		/// Turns the scheduler-side TaskId into the delegated-task id that DelegatedTask.Find and
		/// UpdateDelegatedTask work with.
		/// </summary>
		public int DelegatedInternalTaskId
		{
			get
			{
				return DelegatedTask.TaskIdToDelegatedTaskId( _taskId );
			}
		}

		protected TaskInfo _taskinfo = new TaskInfo();
		public TaskInfo TaskInformation
		{
			get
			{
				return _taskinfo;
			}
			set
			{
				_taskinfo = value;
			}
		}

		/// <summary>
		/// The comparison is by reference, so it is also true when both fields are null, for
		/// example before initialization or after Terminate.
		/// </summary>
		public bool LastPackage
		{
			get
			{
				return (_currentPackage == _lastPackage);
			}
		}
   
		protected bool _bUsesMulticast = false;
		public bool TaskUsesMulticast
		{
			get
			{
				return _bUsesMulticast;
			}
			set
			{
				_bUsesMulticast = value;
			}
		}

		protected PackageMulticastInformation _multicastInfo = null;
		public PackageMulticastInformation MulticastInfo
		{
			get
			{
				return _multicastInfo;
			}
			set
			{
				_multicastInfo = value;
			}
		}

		public Package Package
		{
			get
			{
				return _currentPackage;
			}
		}

		/// <summary>
		/// Static, so every handler in the process shares one value; while it is empty, each read
		/// asks the task API again, and a value set through Initialize is never fetched again.
		/// </summary>
		public static string ConnectionString
		{
			get
			{
				if( _connectionString.Equals("") )
				{
					api.GetConnectionString( out _connectionString );
				}
				return _connectionString;
			}
			set
			{
				_connectionString = value;
			}
		}
		private static string _connectionString = "";

		/// <summary>
		/// Cache for SWDVersionsWithTemplates, built on first use and reused after that.
		/// </summary>
		private static SWDVersions[] templatedVersions = null;

		private bool _bDelegate = false;
		public bool Delegate
		{
			get
			{
				return _bDelegate;
			}
			set
			{
				_bDelegate = value;
			}
		}

		private PushCommandLines _cmdLineInfo = null;
		public PushCommandLines CommandParameters
		{
			get
			{
				return _cmdLineInfo;
			}
			set
			{
				_cmdLineInfo = value;
			}
		}

		private MacintoshFileDownloadCommandLines _macFileDownloads = null;
		public MacintoshFileDownloadCommandLines MacintoshDownloadCommands
		{
			get
			{
				return _macFileDownloads;
			}
			set
			{
				_macFileDownloads = value;
			}
		}

		private TaskFiles _taskFiles = null;
		public TaskFiles Files
		{
			get
			{
				return _taskFiles;
			}
			set
			{
				_taskFiles = value;
			}
		}

		/// <summary>
		/// Per-instance macro set: InitializeTaskProcessor gives it the task id,
		/// ProcessDownloadedFiles adds dependency cab hashes to it, and ReplaceCmdLineMacros
		/// expands push command lines with it.
		/// </summary>
		private HandlerMacros _macros = new HandlerMacros();
		public HandlerMacros Macros
		{
			get
			{
				return _macros;
			}
		}

		/// <summary>
		/// Stays null unless the incoming snippet carried DependencyInformation;
		/// HandleMulticastingDependencies treats null as having no dependencies.
		/// </summary>
		protected DependencyInformation _depentPkgInfo = null;
		protected DependencyInformation DependentPackageInfo
		{
			get
			{
				return _depentPkgInfo;
			}
		}

		/// <summary>
		/// Taken from the snippet's multicast options (maxFailedTMCthreads not zero); when false,
		/// HandlePush skips machines whose multicast failed and does not push to them.
		/// </summary>
		protected bool _processFailedMulticastMachines = false;
		public bool ProcessFailedMulticastMachines
		{
			get
			{
				return _processFailedMulticastMachines;
			}
			set
			{
				_processFailedMulticastMachines = value;
			}
		}

		/// <summary>
		/// Defaults to true and is replaced by bUseTCP from the discovery options in the incoming
		/// snippet.
		/// </summary>
		protected bool _bTCPDiscoveryEnabled = true;
		public bool TCPDiscoveryEnabled
		{
			get
			{
				return _bTCPDiscoveryEnabled;
			}
			set
			{
				_bTCPDiscoveryEnabled = value;
			}
		}

		/// <summary>
		/// Set on the server when the task has more than one package; GetPullCommandLines then
		/// writes an empty line for every client version.
		/// </summary>
		private bool multiplePackages = false;
		protected bool MultiplePackages
		{
			get
			{
				return multiplePackages;
			}
			set
			{
				multiplePackages = value;
			}
		}

		/// <summary>
		/// Turns the fixed unsigned code into a signed int with the same bitwise helper that
		/// WindowsMachineHandler exposes.
		/// </summary>
		protected int InvalidVirtualAppLicense
		{
			get
			{
				return WindowsMachineHandler.BitWiseUintToInt(2376876082u);
			}
		}
		
		public void LogMessage(string message)
		{
			if( null != _processor )
			{
				_processor.LogMessage(message);
			}
		}

		/// <summary>
		/// ANSI Win32 profile reader: it writes into a caller-allocated buffer and returns the
		/// number of characters copied without the terminator, so with an empty default a missing
		/// key returns 0.
		/// </summary>
		[DllImport("kernel32.dll", 
             EntryPoint = "GetPrivateProfileStringA",
             CharSet = CharSet.Ansi)] 
		protected static extern int GetPrivateProfileString( 
			string sectionName, 
			string lpEntryName, 
			string lpDefault, 
			IntPtr lpReturnedString,  
			uint nSize, 
			string lpFileName ); 
        
		/// <summary>
		/// Reads the ini file next to the assembly as plain text, not as an ini file: after
		/// lowercasing, any occurrence of "verbose=true" turns verbose on, so "Verbose=TRUE"
		/// matches but "verbose = true" with spaces does not.
		/// </summary>
		public bool IsVerboseLoggingEnabled()
		{
			string iniFilePath = AssemblyPath.Get() + "\\scheduledtaskhandler.ini";
			if( ! File.Exists(iniFilePath) )
			{
				return false;
			}
			
			StreamReader sr = File.OpenText(iniFilePath);
			if( null == sr )
			{
				return false;
			}
			string fileContents = sr.ReadToEnd().ToLower();
			sr.Close();

			return ( fileContents.IndexOf("verbose=true") >= 0 );
		}

		public void VerboseLogMessage(string message)
		{
			if( true == _verbose && null != _processor)
			{
				_processor.LogMessage(message);
			}
		}

		/// <summary>
		/// A completed status on any package except the last is lowered to partially completed,
		/// which RemoveNonActiveMachines keeps for the next package. In every other case the passed
		/// status is ignored and the status comes from retcode through MacStatusFromRetCode.
		/// </summary>
		public bool SetStatus( ITargetMachine machine, int status, int retcode )
		{
			if( (int)MACSTATUS.MACSTATUS_COMPLETED == status && false == LastPackage )
			{
				status = (int)MACSTATUS.MACSTATUS_PARTIALLY_COMPLETED;
			}
			else
			{
				status = TargetedApmTasks.MacStatusFromRetCode( retcode, TaskId );
			}

			return Processor.SetMachineStatus( machine, status, retcode );
		}

		/// <summary>
		/// Used when no machines remain. Pull tasks always report pulled, and policy-based tasks
		/// report pulled only if the task can be pulled. Otherwise, and for every other method, the
		/// status comes from the task's machine statuses.
		/// </summary>
		protected int DefaultTaskStatus()
		{
			_processor.LogMessage("The tasks does not currently have any machines to process");			
			switch( _task.DeliveryMethod.Type )
			{
				case DELIVERY_METHODS.DELIVERY_METHODS_PULL:
					return (int)STATUS.STATUS_PULLED;
				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
					if( _task.CanTaskBePulled() )
					{
						return (int)STATUS.STATUS_PULLED;
					}
					break;
			}

			return (int)_task.TaskStatusBasedOnMachines();
		}

		/// <summary>
		/// Every package type except OSD and BAT may be multicast. OSD and BAT may be multicast
		/// only with the multicast delivery method or when the downgrade flag is set. For example,
		/// a BAT package with push delivery and no downgrade returns false, and
		/// RequestRemoteWorkForPackage then fails every machine as multicast unnecessary.
		/// </summary>
		protected bool ShouldMulticast( TYPES packageType, DELIVERY_METHODS methodType, bool osDowngrade )
		{
			if( TYPES.TYPES_OSD != packageType && TYPES.TYPES_BAT != packageType )
			{
				return true;
			}
			if( DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST == methodType )
			{
				return true;
			}
			return osDowngrade; // if its a downgrade, it might be something besides windows, so we should cb cast it
		}

		/// <summary>
		/// The manifest is read as an ini file whose sections are numbered "1", "2", ... and each
		/// carry a FULLPATH key. Reading stops at the first missing section, so sections 1, 2 and 3
		/// give three paths, but a file with 1 and 3 only gives one.
		/// </summary>
		protected bool LoadFilesFromPackageManifiest( string filename, out string[] filelist )
		{
			filelist = null;
			string filelistDir = System.IO.Path.Combine(Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly()), "ldlogon\\filelists\\");
			string path = System.IO.Path.Combine(filelistDir, filename);
            if (!System.IO.File.Exists(path))
            {
                _processor.LogMessage("Package manifest file '" + path + "' does not exist, cannot multicast files");
                return false;
            }
            ArrayList fileList = new ArrayList();

	        string keyName = "FULLPATH";
	        uint size = 4096;
	        // One 4096-byte buffer serves every section; the API cuts longer values to fit it.
	        IntPtr hglobal = Marshal.AllocHGlobal((int)size);
	        int retval = 1;
	        while( true )
	        {
		        string sectionName = retval.ToString();
		        int returnedChars = GetPrivateProfileString ( sectionName, keyName, "", hglobal, size, path );
		        if( 0 == returnedChars )
		        {
			        break;
		        }

                // Only the reported count is copied, which leaves out the terminating null, and
                // those bytes are decoded with the system ANSI code page.
                string value = Marshal.PtrToStringAnsi(hglobal, returnedChars);

                fileList.Add( value );
		        retval++;
	        }

	        Marshal.FreeHGlobal( hglobal );

	        filelist = (string[])(fileList.ToArray(typeof(string)));
	        // An empty list counts as failure, which makes HandleMulticast fail all machines.
	        return ( 0 != filelist.Length );
		}

		/// <summary>
		/// With additional files, the whole file list comes from the task manifest and the primary
		/// file is not added on its own; if the manifest cannot be read, every machine is marked
		/// push failed and nothing is multicast.
		/// </summary>
		protected void HandleMulticast( string primaryFile, PackageMulticastInformation mcInfo, ITargetMachine[] machines)
		{
			_processor.LogMessage("Multicasting package files, primary file : " + primaryFile);
			string[] fileList = null;
			if( true == mcInfo.bHasAdditionalFiles )
			{
				if( ! LoadFilesFromPackageManifiest( mcInfo.taskManifestFilename, out fileList ) )
				{
					_processor.LogMessage("Multicast has failed, could not load the files from the task manifest for the package");
					FailAllMachines(machines, ResultCodes.ResultCodes.SWD_RET_FAILED_MULTICAST );
					return;
				}
			}
			else
			{
				fileList=new string[] {primaryFile};
			}

			VerboseLogMessage("multicasting files");

            _processor.Multicast( fileList, machines );
		}

		/// <summary>
		/// Runs during the detection round: each machine is queued as thread work, where
		/// ThreadWorkCallback sees _processVulScan and runs ProcessVulScan. It always returns true.
		/// </summary>
		protected bool HandleDependencyDetection(ITargetMachine[] machines)
		{
			foreach(ITargetMachine machine in machines)
			{
				_processor.DoThreadWork(machine);
			}
			return true;
		}

		/// <summary>
		/// When the task uses multicast and failed machines are not to be processed, a machine
		/// whose multicast failed is marked push failed with its own return code. Every other
		/// machine is queued for ThreadWorkCallback.
		/// </summary>
		protected void HandlePush( ITargetMachine[] machines )
		{
			foreach(ITargetMachine machine in machines)
			{
				if( TaskUsesMulticast && (! ProcessFailedMulticastMachines ) && (! machine.WasMulticastSuccessful() ) )
				{
					VerboseLogMessage("Machine " + machine.Name() + " failed multicast, will not be processed");
					_processor.SetMachineStatus(machine, StatusMessages.INT_STATUS_PUSH_FAILED, machine.RetCode() ); // set failed due to failed multicast
				}
				else
				{
					_processor.DoThreadWork(machine);
				}
			}
		}

		protected PullCommandLines GetPullCommandLines()
		{
			return GetPullCommandLines( false );
		}

		/// <summary>
		/// Builds one entry per client version. If building a version throws, nothing is assigned
		/// for it, so that version has no entry at all, unlike the empty string written for every
		/// version when MultiplePackages is set.
		/// </summary>
		protected PullCommandLines GetPullCommandLines( bool isProv )
		{
			PullCommandLines pullCmdLines = new PullCommandLines();
			foreach( SWDVersions version in Enum.GetValues(typeof(SWDVersions) ) )
			{
				// don't send constructed command lines with multiple packages
				if( true == MultiplePackages )
				{
					pullCmdLines[version] = "";
				}
				else
				{
					try
					{
                        pullCmdLines[version] = CmdLines.GetPullCmdLine(version, Task.Package.Id, isProv);
						
					}
					catch(Exception e)
					{
						VerboseLogMessage("Information: exception occurred building the policy command line for " + version.ToString() + " client, this is expected if the policy is not compatible with that version of the client.");
						VerboseLogMessage( e.ToString() );
					}
				}
			}
			return pullCmdLines;
		}

		/// <summary>
		/// Runs after a policy-based push so that the same task is also made available for pull;
		/// any other method just reports pushed.
		/// </summary>
		protected int HandlePushPull()
		{
			DELIVERY_METHODS type = (DELIVERY_METHODS)_taskinfo.deliveryMethodType;
			switch( type )
			{
				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
				case DELIVERY_METHODS.DELIVERY_METHODS_PULL:
				{
					return HandlePull();
				}
			}
			return (int) STATUS.STATUS_PUSHED;
		}

		#region Republish operations
		// static wrappers for use in wrapped .Net API
		public static bool RebpulishPolicyTask(int taskId)
        {
			// Wrapper that always clears the legacy command line.
			return RepublishPolicyTask( taskId, true );
        }

		/// <summary>
		/// Builds a fresh handler from the task id; the task status is written only when the
		/// republish returns pulled, otherwise it returns false and leaves the status unchanged.
		/// </summary>
		public static bool RepublishPolicyTask(int taskId, bool bClearLegacyCmdLine)
        {
            SoftwareDistributionTaskHandler handler = new SoftwareDistributionTaskHandler(taskId);
            int ret = handler.RepublishPolicy(bClearLegacyCmdLine);
            if ((int)STATUS.STATUS_PULLED != ret)
            {
                return false;
            }

            CyviVia.ManagementSuite.Database.TaskApi tapi = new CyviVia.ManagementSuite.Database.TaskApi();
            tapi.SetTaskStatus(taskId, (CyviVia.ManagementSuite.Database.STATUS)ret);

            return true;
        }

		/// <summary>
		/// Meant to be called once all the pertinent data has been loaded from registry or database.
		/// </summary>
		/// <param name="bClearLegacyCmdLine">Whether or not to clear the legacy command line, it is safe 
		/// to clear the legacy command line if republishing policy when upgrading a client.</param>
		public int RepublishPolicy(bool bClearLegacyCmdLine)
		{
			// A republish covers the task's single package, so current and last are the same
			// object and LastPackage is true.
			_currentPackage = _task.Package;
			_lastPackage = _currentPackage;

            // A fresh TaskFiles collects the pull command file that MarshalPullCommandLines adds;
            // it is committed before ProcessDownloadedFiles reads its entries back.
            Files = new TaskFiles(ConnectionString, _task.Id);

            MarshalPullCommandLines( bClearLegacyCmdLine );

            Files.Commit();

            ProcessDownloadedFiles(_task.Id, Files);

            // Marks the task pulled and writes its policy.
            int status = HandlePull();

            try
            {
                // A sync failure is only logged, so the pull status is still returned.
                new SynchronizeTaskFiles().Synchronize(ConnectionString);   // re-sync because our list is likely to have increased
            }
            catch (Exception e)
            {
                RollingLog.Log("Exception synchronizing files after republishing policy");
                RollingLog.Log(e.ToString());
            }

            return status;
        }

        /// <summary>
        /// Maps each delegated id back to its task id and processes each task once, however many of
        /// its files are in the array; each task's file list is rebuilt from the database.
        /// </summary>
        public static void ProcessDownloadedFiles(string connectionString, TaskFilesInformation[] taskfiles)
        {
            Hashtable alreadyProcessedTasks = new Hashtable();
            foreach (TaskFilesInformation info in taskfiles)
            {
                int taskId = DelegatedTask.DelegatedTaskIdToTaskId( info.delegatedTaskId );
                if(false == alreadyProcessedTasks.ContainsKey( taskId ) )
                {
                    alreadyProcessedTasks[taskId] = true;

                    TaskFiles tf = new TaskFiles(connectionString, taskId);
                    ProcessDownloadedFiles(taskId, tf);
                }
            }
        }

        /// <summary>
        /// Uses a fresh macro set that holds only the task id, not the handler's own Macros.
        /// </summary>
        protected static void ProcessDownloadedFiles(int taskId, TaskFiles taskfiles)
        {
            HandlerMacros macros = new HandlerMacros();
            macros.SetTaskId( taskId );

            ProcessDownloadedFiles(taskId, macros, TaskFilesToTaskFileInfoArray(taskfiles));
        }

        /// <summary>
        /// Returns every version whose numeric value is at least SWD_VERSION_19_9_TO_20, except
        /// SWD_VERSION_NULL; the list is built once and cached in the static field.
        /// </summary>
        protected static SWDVersions[] SWDVersionsWithTemplates
        {
            get
            {
                if (null == templatedVersions)
                {
                    ArrayList vers = new ArrayList();
                    foreach (SWDVersions version in Enum.GetValues(typeof(SWDVersions)))
                    {
                        if ((int)version >= (int)SWDVersions.SWD_VERSION_19_9_TO_20 && version != SWDVersions.SWD_VERSION_NULL)
                        {
                            vers.Add(version);
                        }
                    }
                    templatedVersions = (SWDVersions[])vers.ToArray(typeof(SWDVersions));
                }
                return templatedVersions;
            }
        }

        /// <summary>
        /// Works in two passes over the same files. The first turns templated dependency files into
        /// .cab files and records each cab's hash in macros. The second macro-expands any pull
        /// command files and stores them with the task, so the hashes from the first pass are there
        /// for that expansion.
        /// </summary>
        protected static void ProcessDownloadedFiles(int taskId, HandlerMacros macros, ArrayList arFiles)
        {
            string basePath = Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly());

            using (Hasherizer hasher = new Hasherizer())
            {
                foreach (TaskFileInfo fileInfo in arFiles)
                {
                    // process any contents of the file if nessecary
                    string shortFilename = Path.GetFileName(fileInfo.sourceUri);
                    // The destination folder is added straight onto the assembly path, and only
                    // the file name from the source URI is kept.
                    string localFile = Path.Combine(basePath + fileInfo.destinationPath, shortFilename);

                    RollingLog.Log("Processing download file " + localFile);

                    foreach (SWDVersions v in SWDVersionsWithTemplates)
                    {
                        HandlerMacros.DependencyCabFileHashMacro(v);

                        string fileExtension = HandlerMacros.TemplatedDepFileExtension(v);
                        if (localFile.EndsWith(fileExtension))
                        {
                            RollingLog.Log("Processing templated file " + localFile);
                            // The output sits next to the template, with the templated extension
                            // swapped for .cab.
                            string outputFile = localFile.Replace(fileExtension, ".cab");

                            PackageManifest man = new PackageManifest(ConnectionString, null, 0);
                            man.ProcessTemplatedCabFile(localFile, outputFile, macros);

                            macros.SetDependencyCabHash(v, hasher.Hasherize(outputFile, false));

                            // A file is handled for the first version whose extension it ends with
                            // and for no other.
                            break;
                        }
                    }
                }
            }

            // look for any pull command lines, send those to the database, then replace contents of file with
            // default pull command line
            foreach( TaskFileInfo fileInfo in arFiles )
            {
                string shortFilename = Path.GetFileName(fileInfo.sourceUri);
                string localFile = Path.Combine(basePath + fileInfo.destinationPath, shortFilename);
                // Files with this suffix are the ones MarshalPullCommandLines writes.
                if( localFile.EndsWith( ".pullcmds.xml" ) )
                {
                    StreamReader sr = System.IO.File.OpenText( localFile );
                    string contents = sr.ReadToEnd();
                    sr.Close();

                    PullCommandLines pullCmds = (PullCommandLines)GlobalSchedulerData.ExtractXmlSnippet( contents, typeof(PullCommandLines) );
                    if( null != pullCmds )
                    {
                        PullCommandLines macroedPullCmds = new PullCommandLines();
                        foreach( DictionaryEntry entry in pullCmds )
                        {
                            // Each version's command line is expanded with the task's macros
                            // before the task is made available for pull.
                            macroedPullCmds[entry.Key] = macros.Replace( entry.Value.ToString() );
                        }

                        SoftwareDistributionTask.MakeTaskAvailableForPull(ConnectionString, taskId, (ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines)macroedPullCmds );
                    }
                }
            }
        }

		// this takes the generated pull command lines and stuffs them in the database with the task all ready for remediation
		internal void MarshalPullCommandLines( bool bClearLegacyCmdLine )
		{
			MarshalPullCommandLines( bClearLegacyCmdLine, false );
		}

		/// <summary>
		/// Requires Files to be set. It writes the pull command lines as XML under the assembly's
		/// ldlogon\FileLists folder and registers the file with its hash in Files. For example,
		/// core file name C, task 12 and package 7 give C.12.7.pullcmds.xml with source URI
		/// /ldlogon/FileLists/C.12.7.pullcmds.xml.
		/// </summary>
		internal void MarshalPullCommandLines( bool bClearLegacyCmdLine, bool isProv )
		{
			string snippet = GlobalSchedulerData.BuildXmlSnippet( GetPullCommandLines( isProv ) );
			string pullCmdsFileName = string.Format("{0}.{1}.{2}.pullcmds.xml", GetCoreFileName(), Task.Id, Package.Id); 

            string relativePath = "/ldlogon/FileLists/";

            string root = AssemblyPath.Get();
			string pullCmdsScriptPath = root + relativePath;
			// The call does nothing when the folder already exists.
			Directory.CreateDirectory(pullCmdsScriptPath);
			// build the file
            pullCmdsScriptPath += pullCmdsFileName;
			// CreateText replaces any earlier file with the same name.
			using( StreamWriter scriptWriter = File.CreateText(pullCmdsScriptPath) )
			{
				scriptWriter.Write( snippet );
			}

			// build the hash
			using( Hasherizer hasher = new Hasherizer() )
			{
				string pullCmdsFileHash = hasher.Hasherize( pullCmdsScriptPath, false);

				// put the file in the task
				string sourceUri = relativePath.Replace("\\", "/") + pullCmdsFileName;
				Files.AddFile( sourceUri, relativePath, pullCmdsFileHash);
			}
			// The legacy command-line column is cleared only when the caller asks for it and the
			// server setting allows it.
			if( true == bClearLegacyCmdLine && true == Settings.ClearApmLegacyCmdLines(ConnectionString) )
			{
				string query = "update package set LegacyApmCmdLine = ? where package_idn = ?";
				DatabaseProvider dp = new DatabaseProvider(ConnectionString);
				using ( CyviVia.ManagementSuite.Database.CyviViaDatabase database = dp.Database )
				{
					database.ExecuteNonQueryP( query, null, Package.Id.ToString() );
				}
			}
		}

		/// <summary>
		/// Machines that fail client discovery are skipped; for the others the sync program in the
		/// client folder is run, and its return code and output are not checked.
		/// </summary>
		internal void TickleAllMachines(ITargetMachine[] machines)
		{
			RollingLog.Log("Syncronizing machines");
			foreach(ITargetMachine machine in machines)
			{
				if( ! _processor.CBADiscovery( machine ) )
				{
					continue;
				}
				RollingLog.Log("Tickling " + machine.Name() + " with path " + machine.ClientDir() + "policy.sync.exe");
				int retcode = 0;
				string output = "";
				_processor.RemoteExecute( machine, machine.ClientDir() + "policy.sync.exe", "", out retcode, out output );
			}
		}

		internal int HandlePull()
		{
			return HandlePull( null );
		}
		/// <summary>
		/// The pulled status is written first. For tasks that are not delegated, the SWD
		/// information is turned into a task policy and saved. Machines are prompted only when the
		/// task is set to start now and machines are given. The result is always pulled.
		/// </summary>
		internal int HandlePull( ITargetMachine[] machines )
		{
			GlobalSchedulerServerApi api = new GlobalSchedulerServerApi();
			api.SetTaskStatus( ConnectionString, TaskId, (int)STATUS.STATUS_PULLED );

			if( ! DelegatedTask.IsDelegatedTask( TaskId ) )
			{
				DatabaseProvider dp = new DatabaseProvider(ConnectionString);
				using ( CyviVia.ManagementSuite.Database.CyviViaDatabase database = dp.Database )
				{
					TaskPolicy policy = TaskPolicyInfo.GetTaskPolicyFormSWDInfo( database, TaskId );
					if( null != policy )
					{
						TaskPolicy.SetTaskPolicy( database, policy );
					}
				}
			}

			if (TaskInformation.apmStartNow && null != machines)
			{
				TickleAllMachines( machines );
			}

			return (int)STATUS.STATUS_PULLED;
		}
        #endregion

		/// <summary>
		/// One hasher serves every package and its uninstall package. If any hash fails, every
		/// machine is marked push failed and the exception is rethrown, so the caller's catch
		/// decides what happens next.
		/// </summary>
		protected void HashPackages( ITargetMachine[] machines )
		{
			using( Hasherizer hasher = new Hasherizer() )
			{
				foreach( Package package in _packages )
				{
					try
					{
						VerboseLogMessage("performing hash calculations on package : " + package.Name );
						package.Hash( hasher );
                        if (package.UninstallPackageID != 0)
                        {
                            Package p2 = new Package(ConnectionString, package.UninstallPackageID);
                            VerboseLogMessage("performing hash calculations on uninstall package : " + p2.Name);
                            p2.Hash(hasher);
                        }
					}
					catch(Exception)
					{
						foreach( ITargetMachine machine in machines )
						{
							_processor.SetMachineStatus(machine, StatusMessages.INT_STATUS_PUSH_FAILED, ResultCodes.ResultCodes.SWD_RET_FAILED_MULTICAST );
						}
						throw;
					}
				}
			}
		}

		[MTAThread]
		protected bool InitializeHandler( int taskId, ITaskProcessor processor, ITargetMachine[] machines )
		{
            // Verbose mode and the processor are set before the try so that its catch can log.
            _verbose = IsVerboseLoggingEnabled();
			_processor = processor;
			try
			{		
				VerboseLogMessage("loading distribution task " + taskId.ToString() );
               
                _task = new SoftwareDistributionTask( taskId, ConnectionString, 0 );
                // A task with no package or delivery method fails initialization without a log
                // message.
                if (null == _task.Package || null == _task.DeliveryMethod)
                {
                    return false;
                }
                _packages = _task.BuildPackagesList();
				// An empty package list throws here, and the catch below turns that into a false
				// result.
				_lastPackage = _packages[_packages.Count-1] as Package;

                HashPackages(machines);

                _cmdlines = new SWDCmdLine(this);

            }
            catch (Exception e)
			{
				_processor.LogMessage("exception initializing SWD task : " + e.ToString());
				return false;
			}

			VerboseLogMessage("initializing discovery");
			if( ! InitializeDiscovery() )
			{
				_processor.LogMessage("failed to initialize the discovery options");
				return false;
			}
			// The thread pool never has more threads than machines: MaxDistThreads 20 with 5
			// machines gives 5.
			int threadCount = _task.DeliveryMethod.MaxDistThreads;
			if( machines.Length < threadCount )
			{
				threadCount = machines.Length;
			}
			VerboseLogMessage("configuring thread limit to " + threadCount.ToString() );
			_processor.ConfigureThreadPool( threadCount );

			// Multicast is set up only when the delivery method uses it; otherwise initialization
			// ends after discovery and threads.
			if ( !_task.DeliveryMethod.UseMulticast )
			{
				return true;
			}

			VerboseLogMessage("initializing multicast " + threadCount.ToString() );
			if( ! InitializeMulticast() )
			{
				return false;
			}
			return true;
		}

		protected bool bLicenseChecked = false;
		protected bool bTMCLicensed = false;
		/// <summary>
		/// The license manager is asked only on the first call; the answer is kept in the two
		/// fields and reused afterwards.
		/// </summary>
		public virtual bool IsTMCLicensed()
		{
			if( false == bLicenseChecked )
			{
				bTMCLicensed = false;

				// ask the license manager whether multicast is authorized.
				using ( CyviVia.ManagementSuite.Database.LicenseManager licenseManager = new CyviVia.ManagementSuite.Database.LicenseManager() )
				{
					licenseManager.ConnectionString = ConnectionString;
					bTMCLicensed = licenseManager.TMCIsAuthorized();
				}

				bLicenseChecked = true;
			}
			return bTMCLicensed;
		}

		/// <summary>
		/// For example, 2 days gives 172800 seconds; more than 24855 days does not fit in an int.
		/// </summary>
		protected int GetSecondsFromDays( int days )
		{
			return days * 24 * 60 * 60;
		}

		protected bool InitializeMulticast()
		{
			MulticastOptions options = new MulticastOptions();
			SetMulticastOptions( ref options );

			return _processor.ConfigureMulticast( options );
		}

		/// <summary>
		/// Cache lifetimes are given in days and converted to seconds. Domain discovery DISABLE
		/// reads domains from the registry, ENABLE_SAVE writes the discovered domains, and any
		/// other option does neither. The multicast state flag is set only for the pure multicast
		/// method.
		/// </summary>
		private void SetMulticastOptions( ref MulticastOptions options )
		{
			options.basepath = "";
			options.bWakeOnLan = _task.DeliveryMethod.Multicast_MCRepWakeOnLAN; 
			options.dwWakeOnLanSleep = _task.DeliveryMethod.Multicast_WakeOnLANSleep; 
			options.fileTTLSubrep = GetSecondsFromDays( _task.DeliveryMethod.Multicast_DaysInCacheOnRep );
			options.fileTTLTarget = GetSecondsFromDays( _task.DeliveryMethod.Multicast_DaysInCache );
			options.maxFailedTMCthreads = _task.DeliveryMethod.Multicast_FailedMachineLimit;
			options.maxThreads = _task.DeliveryMethod.Multicast_MaxThreads;

			options.bandwidthLAN = _task.DeliveryMethod.AllowedBandwidthLAN;
			options.bandwidthWAN = _task.DeliveryMethod.AllowedBandwidthWAN;

			options.useDomainsInRegistry = false;
			options.writeDomains = false;
			if( DOMAIN_DISCOVERY.DOMAIN_DISCOVERY_DISABLE == _task.DeliveryMethod.Multicast_DomainDiscoveryOption )
			{
				options.useDomainsInRegistry = true;			
			}
			else if( DOMAIN_DISCOVERY.DOMAIN_DISCOVERY_ENABLE_SAVE == _task.DeliveryMethod.Multicast_DomainDiscoveryOption )
			{
				options.writeDomains = true;
			}

			if( DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST == _task.DeliveryMethod.Type )
			{
				options.useMulticastState = true;
			}
		}

		/// <summary>
		/// Name lookup and subnet broadcast are the reverse of their "disabled" flags. UDP_ONLY and
		/// TCP_ONLY each turn on one protocol, and any other method turns on both.
		/// MarshallDiscoveryOptions sends these same options to the running side.
		/// </summary>
		protected void SetDiscoveryOptions( ref CBADiscoveryOptions discovery )
		{
			discovery.bSetStatusOnFailure = true;
			discovery.bUseNamelookup = ( ! _task.DeliveryMethod.IsDNSWINSLookupDisabled );
			discovery.bUseSubnetBroadcast = ( ! _task.DeliveryMethod.IsSubnetBroadcastDisabled );
			switch( _task.DeliveryMethod.DiscoveryMethod )
			{
				case DiscoveryMethods.UDP_ONLY:
					discovery.bUseTCP = false;
					discovery.bUseUDP = true;
					break;
				case DiscoveryMethods.TCP_ONLY:
					discovery.bUseTCP = true;
					discovery.bUseUDP = false;
					break;
				default:
					discovery.bUseTCP = true;
					discovery.bUseUDP = true;
					break;
			}
			discovery.retries = _task.DeliveryMethod.DiscoveryRetries;
			discovery.subnetTimeout = _task.DeliveryMethod.DiscoverySubnetBroadcastTimeout;
			discovery.timeout = _task.DeliveryMethod.DiscoveryTimeout;
		}

		protected bool InitializeDiscovery()
		{
			CBADiscoveryOptions discovery = new CBADiscoveryOptions();
			SetDiscoveryOptions( ref discovery );

			return _processor.ConfigureCBADiscovery( discovery );
		}

		/// <summary>
		/// Runs the client scanner against the dependency scan file in the client's cache. For each
		/// VulScanResult whose Vul_ID matches a package name, ignoring case, and whose Detected is
		/// TRUE, the machine is added to that package. It returns true even when the remote run
		/// fails, in which case the machine is simply not added.
		/// </summary>
		protected bool ProcessVulScan( ITargetMachine machine )
		{
			int retcode;
			string output;

			System.Xml.XmlDocument dataset = new System.Xml.XmlDocument();

            string vulscan = machine.ClientDir() + "vulscan.exe";
            string arguments = string.Format("/data=\"{0}sdmcache\\ldlogon\\data\\{1}\" /o /nosync /noupdate /showui=false /scan=0", machine.ClientDir(), _vulnerabilityFile);
            if (0 == _processor.RemoteExecute(machine, vulscan, arguments, out retcode, out output) && null != output)
			{
				dataset.LoadXml( output );
				System.Xml.XmlNodeList affectednodes = dataset.GetElementsByTagName("VulScanResult");
				// The lock is needed because this runs from per-machine callbacks that all write
				// to the same package lists.
				lock(_packageMachineList)
				{
					for( int i=0; i<_packageMachineList.Count; i++ )
					{
						// set machines that need the vulnerability
						foreach( System.Xml.XmlNode node in affectednodes )
						{
							string id = Utilities.GetValueFromXML( node, "Vul_ID" );
							if( (id.ToUpper() == ((PackageMachines)_packageMachineList[i]).PackageName.ToUpper()) && ("TRUE" == Utilities.GetValueFromXML( node, "Detected" ).ToUpper() ) )
							{
								((PackageMachines)_packageMachineList[i]).AddMachine( machine );
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns an empty list when there are no machines. Packages that cannot be detected get
		/// every machine at once, and detectable ones start empty until the scans fill them.
		/// </summary>
		protected static ArrayList InitializePackageMachineList( ArrayList packages, ITargetMachine[] machines )
		{
			ArrayList packageMachineList = new ArrayList();
			if( machines.Length != 0 )
			{
				foreach( PackageDependencyOptions option in packages )
				{
					PackageMachines package = new PackageMachines( option.packageName, option.packageIdn );
					if( ! option.IsDetectable )
					{
						package.AddMachines( machines );
					}
					packageMachineList.Add( package );
				}
			}
			return packageMachineList;
		}

		/// <summary>
		/// The flag is set before the multicast so that the callbacks send machines to detection.
		/// After all machines finish, the wait is reset for the multicasts that follow and the flag
		/// is cleared.
		/// </summary>
		protected bool ProcessVulnerabilityFile( ITargetMachine[] machines )
		{
			_processVulScan = true;
			string[] filelist;
			// The file is given to clients as an HTTP address on this server, not as a local path.
			filelist = new string[] { string.Format("http://{0}/ldlogon/data/{1}", CoreName(), _vulnerabilityFile ) };

			if( ! _processor.Multicast(filelist, machines) )
			{
				_processor.LogMessage("Multicast returned error sending detection file for task " + _task.Id.ToString() );
				return false;
			}

			_processor.LogMessage("Sending vulnerability file '" + filelist[0] + "' to clients");
			// wait while vulnerablity files are resolved
			_processor.WaitForAllMachines();
			_processor.ResetWaitForAllMachines();

			_processVulScan = false;

			return true;
		}

        private string LocalPathToData => AssemblyPath.Get() + "\\ldlogon\\data\\";
		/// <summary>
		/// The name is VulFile plus the task id, for example VulFile42.xml; only the name is
		/// returned because the scan arguments and the later delete each add their own folder.
		/// </summary>
		private string MakeDependencyScanFile( string contents )
		{
			var filename = "VulFile" + TaskId.ToString() + ".xml";
			string path = LocalPathToData + filename;
			_processor.LogMessage("building dependancy scan file to '" + path + "'");
			StreamWriter createTarget = System.IO.File.CreateText( path );
			createTarget.Write( contents );
			createTarget.Close();

			return filename;
		}

		/// <summary>
		/// Returns an empty string when the current package has no dependencies or there are no
		/// machines. Otherwise it records, for each dependency, whether it can be detected, its
		/// primary file and its multicast file manifest, plus scan file contents covering all
		/// dependencies. It is serialized with ContainedTypes so the nested options can be read
		/// back.
		/// </summary>
		protected string MarshalDependencyMulticastInformation( int taskId, ITargetMachine[] machines )
		{
			if( ! Package.HasDependencies() || machines.Length == 0 )
			{
				return "";
			}
			DependencyInformation depPkgInfo = new DependencyInformation();
			depPkgInfo.bHasDependencies = true;
			depPkgInfo.arPackageDependencyOptions = new ArrayList();
			depPkgInfo.primaryPackageIdn = Package.Id;

			ArrayList allDeps = Package.GetAllPackageDependencies();
			foreach( int depPackageIdn in allDeps )
			{
				PackageDependencyOptions pkgOptions = new PackageDependencyOptions();

				// need to make a copy of the package
				Package depPackage = new Package( ConnectionString, depPackageIdn );

				// pkgOptions.bIsDetectable
				pkgOptions.IsDetectable = depPackage.IsDetectable();

				// pkgOptions.packageName
				pkgOptions.packageName = depPackage.Name;
			
				// pkgOptions.primaryFile
				pkgOptions.primaryFile = depPackage.PrimaryFile;

				// pkgOptions.packageIdn
				pkgOptions.packageIdn = depPackage.Id;

				// pkgOptions.mcInfo
				pkgOptions.mcInfo = new PackageMulticastInformation();

				// pkgOptions.mcInfo.bHasAdditionalFiles
				// pkgOptions.mcInfo.taskManifestFilename
				if( null != depPackage.AdditionalFiles && 0 != depPackage.AdditionalFiles.Length )
				{
					pkgOptions.mcInfo.bHasAdditionalFiles = true;
					pkgOptions.mcInfo.taskManifestFilename = depPackage.GetManifestName( taskId );
				}
				else
				{
					pkgOptions.mcInfo.bHasAdditionalFiles = false;
					pkgOptions.mcInfo.taskManifestFilename = "";
				}

				depPkgInfo.arPackageDependencyOptions.Add( pkgOptions );
			}

			depPkgInfo.dependencyScanFileContents = VulnerabilityFile.GetDependencyScanFileContents( allDeps, false );

			return GlobalSchedulerData.BuildXmlSnippet( depPkgInfo, DependencyInformation.ContainedTypes );
		}

		/// <summary>
		/// Leaves _depentPkgInfo null when the snippet has no dependency section.
		/// </summary>
		protected void ExtractDependencyMulticastInformation( string xmlSnippet )
		{
			object pkgInfo = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(DependencyInformation), DependencyInformation.ContainedTypes );
			if( null == pkgInfo )
			{
				return;
			}

			_depentPkgInfo = (DependencyInformation)pkgInfo;
		}

		/// <summary>
		/// Dependencies are sent before the main package. First the scan file, if any, decides
		/// which machines need each detectable dependency. Then every dependency other than the
		/// primary package is multicast to its machines, and finally the main package is processed
		/// for all machines.
		/// </summary>
		protected int HandleMulticastingDependencies( DependencyInformation info, ITargetMachine[] machines )
		{
			if( null == info || ! info.bHasDependencies )
			{
				return ProcessMainPackageForMachines( machines );
			}
			_processor.LogMessage("Multicasting vulnerabilities");

			_packageMachineList = InitializePackageMachineList( info.arPackageDependencyOptions, machines );
			_vulnerabilityFile = "";
			if( "" != info.dependencyScanFileContents )
			{
				_vulnerabilityFile = MakeDependencyScanFile( info.dependencyScanFileContents );
				
				_processor.LogMessage("Dependencies include detection rules, detecting which machines need packages");
				if( ! ProcessVulnerabilityFile( machines ) )
				{
					_processor.LogMessage("Error multicasting vulnerability file, task has failed");
					return (int)STATUS.STATUS_ABORTED;
				}
			}

			// While this is set, MulticastCallback returns at once, so machines receiving a
			// dependency are not pushed the main package yet.
			_sendingDependantPacakge = true;
			foreach( PackageMachines packageMachines in _packageMachineList )
			{
				if( packageMachines.PackageIdn != info.primaryPackageIdn )
				{
					ITargetMachine[] targets = packageMachines.Machines;
					if( targets.Length > 0 )
					{
						foreach( PackageDependencyOptions pkgOptions in info.arPackageDependencyOptions )
						{
							if( packageMachines.PackageIdn == pkgOptions.packageIdn )
							{
								HandleMulticast( pkgOptions.primaryFile, pkgOptions.mcInfo, targets );
								break;
							}
						}
					}
				}
			}

			if( "" != _vulnerabilityFile )
			{
				System.IO.File.Delete(LocalPathToData + _vulnerabilityFile);
			}

			_sendingDependantPacakge = false;
			_processor.LogMessage("Dependency multicasting complete, processing main package");
			return ProcessMainPackageForMachines( machines );
		}

		/// <summary>
		/// On the running side _task is never loaded, so the decision comes from the snippet's task
		/// information: policy and pull go to HandlePull, and anything else is aborted. With a
		/// loaded task, a pullable task is pulled and any other gets DefaultTaskStatus.
		/// </summary>
		protected int HandleTaskWithoutTargets()
		{
			if( null == _task )
			{
				DELIVERY_METHODS type = (DELIVERY_METHODS)_taskinfo.deliveryMethodType;
				if( DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED == type || 
					DELIVERY_METHODS.DELIVERY_METHODS_PULL == type)
				{
					return HandlePull();
				}
				return (int)STATUS.STATUS_ABORTED;
			}

			if( _task.CanTaskBePulled() )
			{
				return HandlePull();
			}
			return DefaultTaskStatus();
		}

		/// <summary>
		/// Overridable hook for the status reported after push or multicast delivery.
		/// </summary>
		protected virtual int StatusForProcessedPackage()
		{
			return (int)STATUS.STATUS_PUSHED;
		}

		/// <summary>
		/// Pure multicast sends the files and does not wait. Push and policy-based either multicast
		/// or push, then wait for every machine. Pull returns from HandlePull at once. A
		/// policy-based task then also goes through HandlePushPull, so three pushed machines end up
		/// with the task marked pulled.
		/// </summary>
		protected int ProcessMainPackageForMachines( ITargetMachine[] machines )
		{
			if( machines.Length == 0 )
			{
				return HandleTaskWithoutTargets();
			}
			
			// wait for machines if needed
			bool bHandleWaiting = false;

			switch( (DELIVERY_METHODS)_taskinfo.deliveryMethodType )
			{
				case DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST:
				{
					HandleMulticast( _taskinfo.packagePrimaryFile, MulticastInfo, machines );
					break;
				}
				case DELIVERY_METHODS.DELIVERY_METHODS_PUSH:
				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
					bHandleWaiting = true;
					if ( TaskUsesMulticast )
					{
						HandleMulticast( _taskinfo.packagePrimaryFile, MulticastInfo, machines );
					}
					else
					{
						HandlePush( machines );
					}
					break;
				case DELIVERY_METHODS.DELIVERY_METHODS_PULL:
				{
					return HandlePull( machines );
				}
			}

			if ( bHandleWaiting )
			{
				_processor.WaitForAllMachines();
			}

			if ( (int)DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED == _taskinfo.deliveryMethodType)
			{
				return HandlePushPull();
			}

			return StatusForProcessedPackage();
		}

		/// <summary>
		/// Tasks that use multicast with multicast, push or policy delivery go through dependency
		/// handling first. Any other method with no machines has nothing to send to and becomes a
		/// task without targets. An exception clears bContinue and aborts.
		/// </summary>
		protected int ProcessPackage( ITargetMachine[] validMachines, ref bool bContinue )
		{
            int retVal;
			try
			{
				DELIVERY_METHODS type = (DELIVERY_METHODS)_taskinfo.deliveryMethodType;
				if( DELIVERY_METHODS.DELIVERY_METHODS_PULL == type || validMachines.Length != 0)
				{
					switch( type )
					{
						case DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST:
						case DELIVERY_METHODS.DELIVERY_METHODS_PUSH:
						case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
							if( TaskUsesMulticast )
							{
								retVal = HandleMulticastingDependencies( DependentPackageInfo, validMachines );
							}
							else
							{
								retVal = ProcessMainPackageForMachines( validMachines );
							}
							break;
						case DELIVERY_METHODS.DELIVERY_METHODS_PULL:
						default:
							retVal = ProcessMainPackageForMachines( validMachines );
							break;
					}
				}
				else
				{
					retVal = HandleTaskWithoutTargets();
				}
			}
			catch( Exception e )
			{
				bContinue = false;
				_processor.LogMessage("Exception in processing machines : " + e.ToString()); 
				retVal = (int)STATUS.STATUS_ABORTED;
			}
			return retVal;
		}

		protected void FailAllMachines( ITargetMachine[] machines, int retcode )
		{
			foreach(ITargetMachine machine in machines )
			{
				_processor.SetMachineStatus( machine, StatusMessages.INT_STATUS_PUSH_FAILED, retcode );
			}
		}

		protected ITargetMachine[] TargetMachinesFromArrayList( ArrayList list )
		{
			ITargetMachine[] retVal = new ITargetMachine[ list.Count ];
			for( int i=0; i<list.Count; i++ )
			{
				retVal[i] = (ITargetMachine)list[i];
			}
			return retVal;
		}

		/// <summary>
		/// Keeps only machines that are pending, partially completed or have no targeted task;
		/// completed, failed and other states are dropped.
		/// </summary>
		protected ITargetMachine[] RemoveNonActiveMachines( ITargetMachine[] machines )
		{
			ArrayList list = new ArrayList();
			foreach(ITargetMachine machine in machines)
			{
				if( (int)MACSTATUS.MACSTATUS_PARTIALLY_COMPLETED == machine.Status()
					|| (int)MACSTATUS.MACSTATUS_NO_TARGETED_TASK == machine.Status()
					|| (int)MACSTATUS.MACSTATUS_PENDING == machine.Status())
				{
					list.Add( machine );
				}
			}
			return TargetMachinesFromArrayList( list );
		}

		/// <summary>
		/// Each package narrows the list left by the one before, and the loop stops once none
		/// remain. _currentPackage moves forward so the dependency check reads that package's
		/// dependencies.
		/// </summary>
		protected ITargetMachine[] ValidateMachineListForAllPackages( ITargetMachine[] machines )
		{
			ITargetMachine[] validatedMachines = machines;
			foreach( Package package in _packages )
			{
				if ( 0 >= validatedMachines.Length)
				{
					break;
				}
				
				_currentPackage = package;

				validatedMachines = ValidateMachineList( package, validatedMachines );

				switch( _task.DeliveryMethod.Type )
				{
						// for any method except pull, check var deps for required packages.
						// ppull doesn't have a good way of doing this currently.
					case DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST:
					case DELIVERY_METHODS.DELIVERY_METHODS_PUSH:
					case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
						validatedMachines = ValidateMachineListForDependentPackages( validatedMachines );
						break;
				}
			}
			return validatedMachines;
		}

		/// <summary>
		/// Each dependency's prerequisite query filters the list in turn.
		/// </summary>
		protected ITargetMachine[] ValidateMachineListForDependentPackages( ITargetMachine[] machines )
		{
			foreach(int packageId in this.Package.GetAllPackageDependencies())
			{
				Package varDepPackage = new Package( ConnectionString, packageId );
				machines = ValidateMachineList(varDepPackage, machines);
			}
			return machines;
		}
        
        /// <summary>
        /// Without a prerequisite query the list is returned unchanged. With one, the query runs as
        /// the task owner, and each machine is kept only if a row has its Computer_Idn; the rest
        /// are marked as prerequisite failures. If the query returns no data, every machine fails
        /// and an empty array is returned.
        /// </summary>
        protected ITargetMachine[] ValidateMachineList( Package package, ITargetMachine[] machines )
		{
			ArrayList validatedMachines = new ArrayList();
			ITargetMachine[] outmachines = null;
            				
			// if the package has a prereq query, RUN IT!
			if( package.PrereqQueryId > 0 )
            {
                Query prereqQuery = new Query(ConnectionString, package.PrereqQueryId);
                prereqQuery.DoQuery(_task.OwnerId, new string[] { "Computer.ID" });
                if( null != prereqQuery.Items )
				{
					DataSet results = prereqQuery.Items;
					foreach(ITargetMachine machine in machines)
					{
						// For machine id 105 the filter is "Computer_Idn = 105".
						DataRow[] rows = results.Tables[0].Select(string.Format("Computer_Idn = {0}", machine.Id().ToString()));
						if( rows.Length == 0 )
						{
							_processor.SetMachineStatus(machine, StatusMessages.INT_STATUS_PUSH_FAILED, 
								ResultCodes.ResultCodes.AMT_PREREQ_QUERY_FAILURE); // machine failed prereq query
						}
						else
						{
							validatedMachines.Add( machine );
						}
						results.Tables[0].Select("");
					}
				}
				else
				{
					// couldn't do the query, fail everything
					FailAllMachines(machines, ResultCodes.ResultCodes.AMT_PREREQ_QUERY_FAILURE);
				}
                
                    outmachines = TargetMachinesFromArrayList( validatedMachines );
                
			}
			else
			{
                outmachines = machines;
			}


            return outmachines;
		}


        /// <summary>
        /// A null allowed list lets every machine through. A machine missing from it is marked as a
        /// prerequisite failure. An exception while filtering is logged and gives null.
        /// </summary>
        protected ITargetMachine[] FailNonAllowedMachines(ITargetMachine[] machines, ArrayList allowedMachineIds)
        {
            if (null == allowedMachineIds)
            {
                return machines;
            }

            ITargetMachine[] outmachines = null;

            try
            {
                ArrayList validatedMachines = new ArrayList();
                foreach (ITargetMachine machine in machines)
                {
                    if (!allowedMachineIds.Contains(machine.Id()))
                    {
                        _processor.SetMachineStatus(machine, StatusMessages.INT_STATUS_PUSH_FAILED,
                            ResultCodes.ResultCodes.AMT_PREREQ_QUERY_FAILURE); // machine not in allowed list
                    }
                    else
                    {
                        validatedMachines.Add(machine);
                    }
                }

                outmachines = TargetMachinesFromArrayList(validatedMachines);

            }
            catch (Exception e)
            {
                _processor.LogMessage("Error in FailNonAllowedMachines(). Exception: " + e.ToString());
                outmachines = null;
            }
            return outmachines;
        }


		/// <summary>
		/// Exceptions are only logged when the processor was set before they happened.
		/// </summary>
		[MTAThread]
		public bool Initialize( int taskId, ITaskProcessor processor, ITargetMachine[] machines )
		{
			try
			{
				return InitializeHandler( taskId, processor, machines );
			}
			catch(Exception e)
			{
                if ( null != _processor )
                {
                    _processor.LogMessage("Exception (" + e.ToString() + ") while initializing task handler");
                }
				return false;
			}
		}


		/// <summary>
		/// The processor, connection string and task id are set first because
		/// InitializeTaskProcessor logs, reads the database and downloads through them. For
		/// delegated tasks, the local delegated record then gets the package details taken from the
		/// snippet.
		/// </summary>
		[MTAThread]
		public bool Initialize( int taskId, ITaskProcessor processor, string connectionString, ITargetMachine[] machines, string xmlSnippet )
		{
			_verbose = IsVerboseLoggingEnabled();
			_processor = processor;
			ConnectionString = connectionString;
			TaskId = taskId;
			if( ! InitializeTaskProcessor( taskId, connectionString, machines, xmlSnippet ) )
			{
				return false;
			}

			// if it's a delegated task we need to update the package information.
			if( DelegatedTask.IsDelegatedTask( taskId ) )
			{
				if( ! DelegatedTaskManagement.UpdateDelegatedTask( ConnectionString, 
					TaskInformation.apmFrequency, 
					TaskInformation.apmPeriodicPeriod, 
					TaskInformation.apmType, 
					TaskInformation.packageApmGuid, 
					TaskInformation.packageDescription, 
					TaskInformation.packageName, 
					TaskInformation.packagePrimaryFile, 
					TaskInformation.packagePrimaryFileHash, 
					TaskInformation.packageType, 
					DelegatedInternalTaskId ) )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Drops the task, packages, processor and command-line builder, but keeps the task
		/// information, files, macros and flags.
		/// </summary>
		[MTAThread]
		public void Terminate()
		{
			try
			{
				_cmdlines = null;
				_processor = null;
				_task = null;
				_packages = null;
				_currentPackage = null;
				_lastPackage = null;
			}
			catch(Exception e)
			{
				if( null != _processor )
				{
					_processor.LogMessage("Exception (" + e.ToString() + ") while terminating task handler");
				}
			}
		}

		/// <summary>
		/// Run from source without client downgrade, using a non-UNC path, is accepted only for
		/// LD_TRANSFORM and MSI packages. Any other type aborts the task and all its machines in
		/// the database. Dependencies are checked recursively, and the first failure ends the
		/// check.
		/// </summary>
		private bool ValidatePackageWithRunFromSource( Package package )
		{
			if( ! _task.DeliveryMethod.ClientDowngrade 
				&& _task.DeliveryMethod.RunFromSource 
				&& ! package.IsUNCPath   )
			{
				if( package.Type != TYPES.TYPES_LD_TRANSFORM 
					&& package.Type != TYPES.TYPES_MSI )
				{
					CyviVia.ManagementSuite.Database.TaskApi api = new CyviVia.ManagementSuite.Database.TaskApi();
					api.SetTaskStatus( _task.Id, CyviVia.ManagementSuite.Database.STATUS.STATUS_ABORTED );
					api.SetTaskAllMachinesStatus( _task.Id,  CyviVia.ManagementSuite.Database.MACSTATUS.MACSTATUS_ABORTED, ResultCodes.ResultCodes.SWD_RET_RFS_NOT_PATH, -1 );
					_processor.LogMessage("This package type (" + package.Type.ToString() + ") with HTTP path does support run from source " ); 

					return false;
				}
			}

			ArrayList deps = package.GetAllPackageDependencies();
			foreach( int id in deps )
			{
				if( false == ValidatePackageWithRunFromSource( new Package( package.ConnectionString, id ) ) )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks every package of the task, not only the one being requested.
		/// </summary>
		protected bool ValidatePackageWithDeliveryMethod()
		{
			foreach( Package package in _packages )
			{
				if( false == ValidatePackageWithRunFromSource( package ) )
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Machines that are no longer active are removed first, and an empty result is treated as
		/// a task without targets. An exception inside processing returns aborted; the outer catch
		/// also covers failures while logging.
		/// </summary>
		[MTAThread]
		public int ProcessMachines(ITargetMachine[] machines)
		{
			try
			{
				int retVal =(int)STATUS.STATUS_ABORTED;
				try
				{
					_processor.LogMessage("Processing package ");

					machines = RemoveNonActiveMachines( machines );
					if( machines.Length == 0 )
					{
						return HandleTaskWithoutTargets();
					}

					bool bContinue = true;
					retVal = ProcessPackage( machines, ref bContinue );
				}
				catch(Exception e)
				{
					_processor.LogMessage("Exception occured while processing package");
					_processor.LogMessage(e.ToString());
				}
				return retVal;
			}
			catch(Exception e)
			{
				_processor.LogMessage("Exception processing machines");
				_processor.LogMessage(e.ToString());
				return (int)STATUS.STATUS_ABORTED;
			}
		}

		/// <summary>
		/// Each multicast batch goes one of four ways. During the detection round the machines are
		/// queued for scanning. During dependency sending the batch is accepted as it is. Under
		/// pure multicast nothing more is done. Under push, policy or pull the machines that
		/// received files are pushed.
		/// </summary>
		[MTAThread]
		public bool MulticastCallback(ITargetMachine[] machines, bool bMulticastComplete)
		{
			VerboseLogMessage("multicast callback, complete = " + bMulticastComplete  );

			try
			{
				if ( _processVulScan )
				{
					// thread work will handle updating machines
					return HandleDependencyDetection( machines );
				}
				if ( _sendingDependantPacakge )
				{
					// Return true and let the calling method determine the actual
					// success of the dependent packages during dependency multicasting
					return true;
				}


				DELIVERY_METHODS deliveryType = (DELIVERY_METHODS)_taskinfo.deliveryMethodType;
				if (deliveryType == DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST)
				{
					// multicast delivery method, do nothing.
					return true;
				}
				// push/policy based/pull delivery methods will POST from multicast callback
				HandlePush(machines);
                return true;
			}
			catch(Exception e)
			{
				_processor.LogMessage("Exception in multicast callback : " + e.ToString() );
                return false;
			}
		}

		/// <summary>
		/// Overridable so that a derived handler can supply its own Windows machine handling.
		/// </summary>
		protected virtual WindowsMachineHandler GetWindowsMachineHandler( ITargetMachine machine )
		{
			WindowsMachineHandler handler = new WindowsMachineHandler( this, machine );
			return handler;
		}

		/// <summary>
		/// Values compared with (int)machine.OS() in ThreadWorkCallback; any other value has no
		/// handler and that machine fails.
		/// </summary>
		private const int OsTypeLinux = 2;
		private const int OsTypeMacintosh1 = 3;
		private const int OsTypeMacintosh2 = 18;
		private const int OsTypeWindows1 = 14;
		private const int OsTypeWindows2 = 15;
		private const int OsTypeWindows3 = 16;

		/// <summary>
		/// The detection round takes priority over delivery. Otherwise the machine's OS value picks
		/// the Macintosh, Linux or Windows handler, whose Process result becomes the result here.
		/// An unknown OS, or any exception, gives false.
		/// </summary>
		[MTAThread]
		public bool ThreadWorkCallback( ITargetMachine machine )
		{
			try
			{
				if( _processVulScan )
				{
					return ProcessVulScan( machine );
				}

				VerboseLogMessage("processing machine " + machine.Name() );

				VerboseLogMessage("Package type is " + ((TYPES)_taskinfo.packageType).ToString() );
				VerboseLogMessage("Machine type is " + ((int)machine.OS()).ToString() );
				
				switch( (int)machine.OS() )
				{
					case OsTypeMacintosh1:
					case OsTypeMacintosh2:
					{
						MacintoshMachineHandler mhandler = new MacintoshMachineHandler( this, machine );
						VerboseLogMessage( "Macintosh machine targeted" );
						return mhandler.Process();
					}
					case OsTypeLinux:
					{
						LinuxMachineHandler lhandler = new LinuxMachineHandler( this, machine );
						VerboseLogMessage( "Linux machine targeted" );
						return lhandler.Process();
					}
					case OsTypeWindows1:
					case OsTypeWindows2:
					case OsTypeWindows3:
					{
						WindowsMachineHandler whandler = GetWindowsMachineHandler(machine);
						VerboseLogMessage( "Windows machine targeted" );
						return whandler.Process();
					}
					default:
						VerboseLogMessage("Type of machine is unknown, unable to process machine.");
						_processor.LogMessage("Error, there is not machine handler assigned to packages of type " + ((TYPES)_taskinfo.packageType).ToString());
						return false;
				}
			}
			catch( Exception e )
			{
				_processor.LogMessage("Exception in thread work callback : " + e.ToString());
				return false;
			}
		}

		/// <summary>
		/// Each version's command line is expanded with the handler's macros; return codes are
		/// copied unchanged.
		/// </summary>
		protected PushCommandLines ReplaceCmdLineMacros( PushCommandLines oldCmdLine )
		{
			PushCommandLines newCmdLine = new PushCommandLines();
			foreach( DictionaryEntry entry in oldCmdLine )
			{
				newCmdLine[entry.Key] = Macros.Replace(entry.Value.ToString());
			}
			foreach( DictionaryEntry entry in oldCmdLine.RetCodes )
			{
				newCmdLine.RetCodes[(SWDVersions)entry.Key] = (int)entry.Value;
			}
			return newCmdLine;
		}

		/// <summary>
		/// Every part of the snippet is optional except TaskInfo. Files are downloaded and
		/// processed before the push command lines are expanded, so the dependency cab hashes that
		/// ProcessTaskFiles adds to Macros are in place when ReplaceCmdLineMacros runs.
		/// </summary>
		protected bool InitializeTaskProcessor( int taskId, string connectionString, ITargetMachine[] machines, string xmlSnippet )
		{
			try
			{
				// Marks this handler as running a task handed over from another server.
				Delegate = true; // this constructor is only called as part of TryDoDelegate
				_taskFiles = new TaskFiles( connectionString, taskId );
				TaskInformation = (TaskInfo)GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(TaskInfo) );
				if( null == TaskInformation )
				{
					_processor.LogMessage("Task handler xml does not contain valid task information.");
					return false;
				}
				Macros.SetTaskId( taskId );

				object opts = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(MulticastOptions) );
				if( null != opts )
				{
					// Finding multicast options in the snippet is enough to turn multicast on for
					// this handler.
					TaskUsesMulticast = true;

					// For example, a failed-machine limit of 0 means machines whose multicast
					// failed are not pushed afterwards.
					ProcessFailedMulticastMachines = ( 0 != ((MulticastOptions)opts).maxFailedTMCthreads );

					_processor.ConfigureMulticast( (MulticastOptions)opts );

					MulticastInfo = (PackageMulticastInformation)GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(PackageMulticastInformation) );
				}

				object discoveryOptions = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(CBADiscoveryOptions) );
				if( null != discoveryOptions )
				{
					_processor.ConfigureCBADiscovery( (CBADiscoveryOptions)discoveryOptions );
					TCPDiscoveryEnabled = ((CBADiscoveryOptions)discoveryOptions).bUseTCP;
				}

				object threadOptions = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(ThreadInfo) );
				if( null != threadOptions )
				{
					// As on the other path, the thread count is capped at the number of machines.
					_processor.ConfigureThreadPool( Math.Min(((ThreadInfo)threadOptions).maxDistThreads, machines.Length) );
				}

				ProcessTaskFiles( taskId, xmlSnippet );
			
				object cmdOptions = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(PushCommandLines) );
				if( null != cmdOptions )
				{
					CommandParameters = ReplaceCmdLineMacros((PushCommandLines)cmdOptions);
				}
				
				object macDownloadOptions = GlobalSchedulerData.ExtractXmlSnippet( xmlSnippet, typeof(MacintoshFileDownloadCommandLines) );
				if( null != macDownloadOptions )
				{
					MacintoshDownloadCommands = (MacintoshFileDownloadCommandLines)macDownloadOptions;
				}

				ExtractBnfMacros( xmlSnippet );

				ExtractDependencyMulticastInformation( xmlSnippet );
			}
			catch(Exception e)
			{
				_processor.LogMessage("Exception (" + e.ToString() + ") while initializing task processor");
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the task's BNF macros from the database on the owning server; ExtractBnfMacros
		/// writes them back under this handler's TaskId on the running side.
		/// </summary>
		protected string MarshalBnfMacros()
		{
			BnfMacrosData bnfMacrosData = new BnfMacrosData();
			DatabaseProvider dp = new DatabaseProvider( ConnectionString );
			using ( CyviVia.ManagementSuite.Database.CyviViaDatabase database = dp.Database )
			{
                bnfMacrosData.bnfMacros = CyviVia.ManagementSuite.Database.Tasks.TaskBnfMacros.GetBnfMacros(database, TaskId);
			}
			return GlobalSchedulerData.BuildXmlSnippet( bnfMacrosData );
		}

        protected void ExtractBnfMacros(string xmlSnippet)
        {
            // A snippet without macros leaves the database unchanged.
            BnfMacrosData bnfMacrosData = (BnfMacrosData)GlobalSchedulerData.ExtractXmlSnippet(xmlSnippet, typeof(BnfMacrosData));
            if (null == bnfMacrosData)
            {
                return;
            }
            DatabaseProvider dp = new DatabaseProvider(ConnectionString);
            using (CyviVia.ManagementSuite.Database.CyviViaDatabase database = dp.Database)
            {
                CyviVia.ManagementSuite.Database.Tasks.TaskBnfMacros.SetBnfMacros(database, TaskId, bnfMacrosData.bnfMacros);
            }
        }

		/// <summary>
		/// The package GUID gets a "Marshal_" prefix. On failure an empty string is returned, so
		/// the snippet has no TaskInfo and the running side's InitializeTaskProcessor fails.
		/// </summary>
		protected string MarshallTaskInformation()
		{
			try
			{
				return GlobalSchedulerData.BuildXmlSnippet( new TaskInfo
					{
						apmFrequency = (int)_task.DeliveryMethod.APMFrequency,
						apmPeriodicPeriod = _task.DeliveryMethod.APMPeriodicPeriod,
						apmType = (int)_task.DeliveryMethod.APMType,
						packageApmGuid = "Marshal_" + _task.Package.Guid,
						packageDescription = _task.Package.Description,
						packageName = _task.Package.Name,
						bHasDependencies = _task.Package.HasDependencies(),
						packagePrimaryFile = _task.Package.PrimaryFile,
						packagePrimaryFileHash = _task.Package.PrimaryFileHash,
						packageType = (int)_task.Package.Type,
						deliveryMethodType = (int)_task.DeliveryMethod.Type,
						apmStartNow = _task.DeliveryMethod.APMStartNow
					} );
			}
			catch(Exception e)
			{
				_processor.LogMessage("Failed to add task information to GlobalSchedulerData. Exception: " + e.ToString() );
				return "";
			}
		}

		protected string MarshallDiscoveryOptions()
		{
			CBADiscoveryOptions discovery = new CBADiscoveryOptions();
			SetDiscoveryOptions( ref discovery );
			return GlobalSchedulerData.BuildXmlSnippet( discovery );
		}

		protected string MarshallThreadOptions()
		{
			return GlobalSchedulerData.BuildXmlSnippet(  new ThreadInfo{ maxDistThreads = _task.DeliveryMethod.MaxDistThreads } );
		}

		/// <summary>
		/// Returns nothing when the delivery method does not multicast. Otherwise the options are
		/// followed by the package's multicast information, which names a task-specific manifest
		/// only when the package has additional files.
		/// </summary>
		protected string MarshallMulticastOptions()
		{
			if( ! _task.DeliveryMethod.UseMulticast )
			{
				return "";
			}
			MulticastOptions mcOptions = new MulticastOptions();
			SetMulticastOptions( ref mcOptions );
			string snippet = GlobalSchedulerData.BuildXmlSnippet( mcOptions );

			PackageMulticastInformation mcInfo = new PackageMulticastInformation();
			if( null == Package.AdditionalFiles || 0 == Package.AdditionalFiles.Length )
			{
				mcInfo.bHasAdditionalFiles = false;
				mcInfo.taskManifestFilename = "";
			}
			else
			{
				mcInfo.bHasAdditionalFiles = true;
				mcInfo.taskManifestFilename = Package.GetManifestName( Task.Id );
			}
			snippet += GlobalSchedulerData.BuildXmlSnippet( mcInfo );
			return snippet;
		}

		/// <summary>
		/// Returns 0 on success and a result code chosen by exception type on failure, with
		/// SWD_RET_INVALID_RESP for any type not listed; cmdLine stays empty whenever building
		/// fails.
		/// </summary>
		protected int GetCommandLine( SWDVersions ver, ref string cmdLine )
		{
			cmdLine = "";
			int retval = 0;
			try
			{
				cmdLine = CmdLines.GetCmdLine( ver );
			}
			catch( ClientVersionDoesNotSupportOption )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP;
			}
			catch( PackageNotSupportRunFromSource )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_RFS_NOT_PATH;
			}
			catch( ClientNotSupportRunFromSource )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_RFS_CLIENT_NO_SUPPORT;
			}
			catch( ClientDowngradeNotSupported )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.AMT_CLIENT_NOT_TO_DOWNGRADE;
			}
			catch( ClientDoesntSupportBatchPackages )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.AMT_BAT_RETRIES_NOT_SUPPORTED;
			}
			catch( FailedToBuildDependencyManifest )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.AMT_DEPENDENCY_MANIFEST_FAILURE;
			}
			catch( ClientDoesntSupportMultiplePackages )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.AMT_MULTIPLE_ADDITIONAL_PACKAGES;
			}
			catch( VirtualApplicationNotSupportedException )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP;
			}
			catch( WindowsScriptHostApplicationNotSupportedException )
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP;
			}
			catch
			{
				retval = (int)CyviVia.ManagementSuite.ResultCodes.ResultCodes.SWD_RET_INVALID_RESP;
			}
			return retval;
		}

		/// <summary>
		/// A return code of 0 for any version counts as a usable command line.
		/// </summary>
		private bool AtLeastOneValidCommandLine( PushCommandLines cmdInfo )
		{
			foreach( DictionaryEntry entry in cmdInfo )
			{
				if( 0 == cmdInfo.RetCodes[(SWDVersions)entry.Key] )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Push and policy-based tasks always need push command lines. Other methods need them only
		/// for packages that are not Windows packages, so a multicast task with a Windows package
		/// can go ahead without any.
		/// </summary>
		protected bool PushCommandLinesRequired()
		{
 			switch( Task.DeliveryMethod.Type )
 			{
 				case DELIVERY_METHODS.DELIVERY_METHODS_PUSH:
 				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
 					return true;
 			}
			if( false == DoesPackageSupportRemoteOperaitons() )
			{
				return true;
			}
			return false;
		}

		private bool DoesPackageSupportRemoteOperaitons()
		{
			return ( Task.Package.WindowsPackage ); 
		}

		/// <summary>
		/// Builds every version, storing failures as empty lines with non-zero return codes. The
		/// block is added to the snippet when at least one version works or push lines are not
		/// required; otherwise the snippet is left unchanged and false is returned.
		/// </summary>
		protected bool MarshallCommandLineOptions( ref string snippet )
		{
			PushCommandLines pushCmds = new PushCommandLines();
			foreach( SWDVersions version in Enum.GetValues(typeof( SWDVersions ) ) )
			{
				string cmdLine = "";
				pushCmds.RetCodes[version] = GetCommandLine( version, ref cmdLine );
				pushCmds[version] = cmdLine;
			}
			if( AtLeastOneValidCommandLine( pushCmds ) || ( ! PushCommandLinesRequired() ) )
			{
				snippet = snippet + GlobalSchedulerData.BuildXmlSnippet( pushCmds );
				return true;
			}
			_processor.LogMessage("Failed to build any valid command lines for push, cannot marshal task.");
			return false;
		}

		/// <summary>
		/// Only OSDowngradeNotSupported becomes an empty command; any other exception reaches the
		/// caller.
		/// </summary>
		protected string GetDownloadCommandLine( SWDVersions version )
		{
			try
			{
                return CmdLines.GetFileDownloadCommand(version);
			}
			catch( OSDowngradeNotSupported )
			{
				return "";
			}
		}

		protected string MarshalFileDownloadCommandLines()
		{
			MacintoshFileDownloadCommandLines fileInfo = new MacintoshFileDownloadCommandLines();
			foreach( SWDVersions version in Enum.GetValues(typeof( SWDVersions ) ) )
			{
				fileInfo[version] = GetDownloadCommandLine( version );
			}
			return GlobalSchedulerData.BuildXmlSnippet( fileInfo );
		}

		protected static ArrayList TaskFilesToTaskFileInfoArray( TaskFiles files )
		{
			ArrayList retval = new ArrayList();

			for( int i=0; i<files.Count; ++i )
			{
				TaskFileInfo info = new TaskFileInfo();
				// Each file's URI, destination and hash are filled in place through the ref
				// parameters.
				files.GetFile(i, ref info.sourceUri, ref info.destinationPath, ref info.hash);
				retval.Add( info );
			}
			return retval;
		}

		/// <summary>
		/// The file list is added to the snippet and then committed with the task.
		/// </summary>
		protected void MarshalTaskFiles( ref string xmlSnippetData )
		{
            xmlSnippetData = xmlSnippetData + GlobalSchedulerData.BuildXmlSnippet(TaskFilesToTaskFileInfoArray(Files), new Type[] { typeof(TaskFileInfo) });
            Files.Commit();
		}

		protected void DownloadFile( string hostingCore, string sourceUri, string destinationPath, string hash )
		{
			string root = Utility.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly());
			string shortFilename = Path.GetFileName(sourceUri);
			string localFile = Path.Combine(root + destinationPath, shortFilename);

			if( ! IsPathUnderFolder( localFile, root ) )
			{
				_processor.LogMessage("Destination '" + localFile + "' for file '" + sourceUri + "' is outside of '" + root + "'");
				throw new IOException( "Destination path is outside of " + root );
			}

			Directory.CreateDirectory(root + destinationPath );

			if( null != hostingCore )
			{
				string port = ":" + Settings.GetGlobalSchedulerHttpPort( ConnectionString ).ToString();
				string url = "http://" + hostingCore + port + sourceUri;

				if( File.Exists(localFile) )
				{
					// An earlier copy is deleted before the download.
					File.Delete(localFile);
				}

				WebClient wc = new WebClient();

				wc.DownloadFile( url, localFile );

				using ( Hasherizer hasher = new Hasherizer() )
				{
					string downloadedHash = hasher.Hasherize( localFile, false );
					if( downloadedHash != hash )
					{
						_processor.LogMessage("Hash for file '" + url + "', " + downloadedHash + " did not match expected value " + hash );
						throw new InvalidHashException( url );
					}
				}
			}
		}

		/// <summary>
		/// Both paths are made absolute, and the folder gets a trailing separator so that C:\app2\f
		/// does not count as under C:\app. The comparison ignores case.
		/// </summary>
		private static bool IsPathUnderFolder( string path, string folder )
		{
			string fullFolder = Path.GetFullPath( folder ).TrimEnd( Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar ) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath( path );
			return fullPath.StartsWith( fullFolder, StringComparison.OrdinalIgnoreCase );
		}

		/// <summary>
		/// An empty snippet or one without a file list does nothing. For delegated tasks the files
		/// come from the server that hosts the task; each one is downloaded, checked and added to
		/// Files. Then the templated and pull-command files are processed and the list is
		/// committed.
		/// </summary>
		protected void ProcessTaskFiles( int taskId, string xmlSnippetData )
		{
			if( xmlSnippetData.Length == 0 )
			{
				return; // empty string sometimes
			}

			ArrayList fileList = (ArrayList)GlobalSchedulerData.ExtractXmlSnippet( xmlSnippetData, typeof(ArrayList), new Type[] { typeof(TaskFileInfo) } );
			if( null == fileList )
			{
				return;
			}

			string hostingCore = null;
			if( DelegatedTask.IsDelegatedTask( taskId ) )
			{
				int distTaskId = DelegatedInternalTaskId;

				DelegatedTask taskdata = DelegatedTask.Find( ConnectionString, distTaskId );

				int policyTaskId = 0;
				int dummy1 = 0;
				int dummy2 = 0;
				string dummy3 = "";

				// Only the hosting server name is used from the delegated task data.
				taskdata.GetTaskData( ref distTaskId, ref policyTaskId, ref dummy1, ref hostingCore, ref dummy2, ref dummy3 );
			}

			foreach( TaskFileInfo info in fileList )
			{
				DownloadFile( hostingCore, info.sourceUri, info.destinationPath, info.hash );
				Files.AddFile( info.sourceUri, info.destinationPath, info.hash );
			}
			ProcessDownloadedFiles(TaskId, Macros, fileList );
			Files.Commit();
		}

		/// <summary>
		/// Loads the task with the given package put in its place. It throws unless the task is
		/// schedulable and uses pull or policy-based delivery. It then builds the pull command
		/// lines in provisioning mode and returns the task's stored command lines as XML.
		/// </summary>
		public string GetProvisioningSnippet( int taskId, int packageId )
		{
			DatabaseProvider dp = new DatabaseProvider( ConnectionString );
			using ( CyviVia.ManagementSuite.Database.CyviViaDatabase database = dp.Database )
			{
				CyviVia.ManagementSuite.Data.ETask eTask = CyviVia.ManagementSuite.Data.ETask.Find(taskId);

				eTask.packageid = packageId;

				_task = SoftwareDistributionTask.FromTaskData( eTask, database.ConnectionString, 0 );

				if( ! _task.IsSchedulable() )
				{
					throw new TaskMustHaveTargetsException();
				}

				// this should setup the delivery method correctly
				_task.UpdateDeliveryMethod();

				if( _task.DeliveryMethod.Type != DELIVERY_METHODS.DELIVERY_METHODS_PULL
					&& _task.DeliveryMethod.Type != DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED)
				{
					throw new TaskMustUsePolicy();
				}

				// only one package, force it.
				_task.Package = new Package(database.ConnectionString, packageId);
				_task.Package.Hash();

				if ( null == Files )
				{
					Files = new TaskFiles(ConnectionString, _task.Id);
				}
				_currentPackage = _task.Package;
				if ( null == _cmdlines )
				{
					_cmdlines = new SWDCmdLine(this);
				}

				MarshalPullCommandLines( false, true );

				ProcessDownloadedFiles(_task.Id, Files);

				SoftwareDistribution.Data.ApmCommandLines dl = new SoftwareDistribution.Data.ApmCommandLines();
				SoftwareDistribution.Data.XmlCommandLines cmds = dl.GetCommandLines(database.ConnectionString, taskId );
				return GlobalSchedulerData.BuildXmlSnippet( cmds );
			}
		}



		/// <summary>
		/// Every failure path marks the machines failed and aborts the proxy. Otherwise the snippet
		/// is built in order: multicast, discovery, thread and task information, push command
		/// lines, download commands for BAT packages, pull command lines, files, macros and
		/// dependency data. The whole snippet goes to the proxy.
		/// </summary>
		protected void RequestRemoteWorkForPackage(Package package, ITargetMachine[] machines, IGSProxy proxy, int[] allowedMachineIds )
		{
			_cmdlines = new SWDCmdLine( this );
			_currentPackage = package;

			if( ! ValidatePackageWithDeliveryMethod() )
			{
				FailAllMachines(machines, ResultCodes.ResultCodes.SWD_RET_RFS_NOT_PATH);
				_processor.LogMessage( "The selected package ("+ _currentPackage.Name +") cannot be used with the delivery method (" + _task.DeliveryMethod.Name + ")." );
				proxy.Abort();
				return;
			}

			// marshall delivery method utilies
			string cmdLines;
			cmdLines = "";
			bool bMulticast = false;
			switch( _task.DeliveryMethod.Type )
			{
				case DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST:
					bMulticast = true;
					break;
				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
				case DELIVERY_METHODS.DELIVERY_METHODS_PUSH:
					bMulticast = _task.DeliveryMethod.UseMulticast;
					break;
			}
			// A task that may multicast but has a package type that should not be multicast fails
			// here and is not sent.
			if( bMulticast )
			{
				if( ! ShouldMulticast( package.Type, _task.DeliveryMethod.Type, _task.DeliveryMethod.OSDowngrade ) )
				{
					FailAllMachines(machines, ResultCodes.ResultCodes.SWD_RET_MULTICAST_UNNECESSARY );
					_processor.LogMessage("Multicast method selected, but multicast should not be done");
					proxy.Abort();
					return;
				}
				cmdLines = cmdLines + MarshallMulticastOptions();
			}
			cmdLines = cmdLines + MarshallDiscoveryOptions();
			cmdLines = cmdLines + MarshallThreadOptions();
			cmdLines = cmdLines + MarshallTaskInformation();

			if( ! MarshallCommandLineOptions( ref cmdLines ) )
			{
				foreach(ITargetMachine machine in machines)
				{
					_processor.SetMachineStatus( machine, StatusMessages.INT_STATUS_PUSH_FAILED, ResultCodes.ResultCodes.SWD_RET_INVALID_RESP );
				}
				_processor.LogMessage("Failed to build command lines, aborting task");
				proxy.Abort();
				return;
			}

			// Only BAT packages carry file download command lines.
			if( TYPES.TYPES_BAT == Package.Type )
			{
				cmdLines = cmdLines + MarshalFileDownloadCommandLines();
			}

			// marshall pull information
			bool bSetPullComplete = false;
			switch( Task.DeliveryMethod.Type )
			{
				case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
				case DELIVERY_METHODS.DELIVERY_METHODS_PULL:
				{
					// Pull and policy tasks write their pull command file into Files before
					// MarshalTaskFiles adds it to the snippet, and the proxy is told to mark the
					// pull complete.
					MarshalPullCommandLines( true );
					bSetPullComplete = true;
					break;
				}
				case DELIVERY_METHODS.DELIVERY_METHODS_MULTICAST:
				break;
			}

			// pass us the whole destribution task, we'll make it available for pulling in
			// the response (globalscheduler client)
			MarshalTaskFiles( ref cmdLines );
			// marshall bnf macros
			cmdLines += MarshalBnfMacros();

			// Dependency data comes last and is empty when the package has no dependencies or no
			// machines remain.
			cmdLines += MarshalDependencyMulticastInformation( Task.Id, machines );
			proxy.RequestRemoteWork( machines, allowedMachineIds, cmdLines, "Software Distribution", bSetPullComplete );
		}

		/// <summary>
		/// Runs on the server that owns the task. It loads and hashes the packages, creates the
		/// policy for pull and policy tasks, and fails machines that are not on the task's allowed
		/// list. It then requests remote work once per package, and any exception aborts the proxy.
		/// </summary>
		[MTAThread]
		public void ProcessMachines( IGSProxy proxy, ITaskProcessor processor, string connectionString, int taskId, ITargetMachine[] machines, string content )
		{
            _verbose = IsVerboseLoggingEnabled();
			_processor = processor;
			Delegate = true; // this method is only called at the server
			TaskId = taskId;

			// One TaskFiles collection serves all packages, so files registered for earlier
			// packages are still listed for later ones.
			_taskFiles = new TaskFiles(connectionString, taskId);

			try
			{
				int[] allowedMachineIds = null;

				VerboseLogMessage("loading distribution task (" + taskId.ToString() + ") for global scheduler client.");
				_task = new SoftwareDistributionTask( taskId, connectionString, 0 );
                if (null == _task.Package || null == _task.DeliveryMethod)
                {
                    _processor.LogMessage("The software distribution task was missing a package or delivery method");
                    return;
                }
                _packages = _task.BuildPackagesList();
				_lastPackage = _packages[_packages.Count-1] as Package;
				_currentPackage = _task.Package;

                HashPackages(machines);

                switch(_task.DeliveryMethod.Type )
				{
					case DELIVERY_METHODS.DELIVERY_METHODS_POLICY_BASED:
					case DELIVERY_METHODS.DELIVERY_METHODS_PULL:

						// the policy / PPN gets created here.
						RemoteOperationProxy.GetInstance().HandleTask( _task, connectionString );
						break;
				}

				// remove all machines that are not specifically targeted
				allowedMachineIds = TaskAllowedMachines.GetAllowedMachinesList( ConnectionString, Task.Id );
				if( null != allowedMachineIds )
				{
					machines = FailNonAllowedMachines(machines, new ArrayList(allowedMachineIds));
				}

				// Set before the loop so that pull command lines are left empty for every version
				// when there is more than one package.
				MultiplePackages = ( _packages.Count > 1 );

				foreach( Package package in _packages )
				{
					RequestRemoteWorkForPackage( package, machines, proxy, allowedMachineIds );
				}
			}
			catch(Exception e)
			{
				_processor.LogMessage("Exception in initializing global scheduler client : " + e.ToString()  );
				proxy.Abort();
			}
		}
	}
}
