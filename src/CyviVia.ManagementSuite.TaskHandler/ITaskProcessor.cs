/*
 * What the scheduler's task host does for a handler: its thread pool (DoThreadWork runs the handler's
 * ThreadWorkCallback for a machine, WaitForAllMachines waits for them), agent discovery, remote
 * execution and file transfer through the machine's agent, multicast, the machines' task status and
 * the task log. Remote calls answer 0 on success, else a result code.
 */
using CyviVia.ManagementSuite;

namespace CyviVia.ManagementSuite.TaskHandler
{
	public interface ITaskProcessor
	{
		void ConfigureThreadPool(int threads);

		bool ConfigureCBADiscovery(CBADiscoveryOptions options);

		bool ConfigureMulticast(MulticastOptions options);

		void ConfigureRemoteOperations(int timeoutSeconds, bool enabled);

		void DoThreadWork(ITargetMachine machine);

		void WaitForAllMachines();

		void ResetWaitForAllMachines();

		bool CBADiscovery(ITargetMachine machine);

		string HTTPPing(ITargetMachine machine);

		int RemoteExecute(ITargetMachine machine, string program, string arguments, out int exitCode, out string output);

		int RemoteCopy(ITargetMachine machine, string sourceFile, string targetFile);

		int RemoteGetFile(ITargetMachine machine, string remoteFile, string localFile);

		string GetErrorInfo(ITargetMachine machine);

		bool Multicast(string[] files, ITargetMachine[] machines);

		bool SetMachineStatus(ITargetMachine machine, int status, int retCode);

		void LogMessage(string message);
	}

	/// <summary>
	/// A machine's task states as a handler reports them (the machine statuses of the task tables).
	/// </summary>
	public enum LDTaskStatus
	{
		LDTASK_COMPLETE = 2,
		LDTASK_FAILED = 3,
		LDTASK_ERROR = 3,
		LDTASK_REBOOT = 4
	}
}

namespace CyviVia.ManagementSuite
{
	/// <summary>
	/// How the processor discovers a machine's agent.
	/// </summary>
	public struct CBADiscoveryOptions
	{
		public bool bSetStatusOnFailure;
		public bool bUseNamelookup;
		public bool bUseSubnetBroadcast;
		public bool bUseTCP;
		public bool bUseUDP;
		public int retries;
		public int subnetTimeout;
		public int timeout;
	}

	/// <summary>
	/// How the processor multicasts a task's files.
	/// </summary>
	public struct MulticastOptions
	{
		public string basepath;
		public bool bWakeOnLan;
		public int dwWakeOnLanSleep;
		public int fileTTLSubrep;
		public int fileTTLTarget;
		public int maxFailedTMCthreads;
		public int maxThreads;
		public int bandwidthLAN;
		public int bandwidthWAN;
		public bool useDomainsInRegistry;
		public bool writeDomains;
		public bool useMulticastState;
	}
}
