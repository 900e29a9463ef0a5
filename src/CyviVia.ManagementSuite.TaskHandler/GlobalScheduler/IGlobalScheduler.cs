/*
 * The global scheduler's side of a task handler: the server core that owns a task asks the handler to
 * marshal the task's work for its targets and hands it on through an IGSProxy (to the core that runs
 * it, or aborted); the client core initializes the handler with that work (the instance data); a
 * provisioning request asks for a task's command lines with another package put in.
 */
namespace CyviVia.ManagementSuite.TaskHandler.GlobalScheduler
{
	public interface IGSProxy
	{
		void RequestRemoteWork(ITargetMachine[] machines, int[] allowedMachineIds, string instanceData, string handlerName, bool bSetPullComplete);

		void Abort();
	}

	public interface IGlobalSchedulerTaskHandlerServer
	{
		void ProcessMachines(IGSProxy proxy, ITaskProcessor processor, string connectionString, int taskId, ITargetMachine[] machines, string content);
	}

	public interface IGlobalSchedulerTaskHandlerClient
	{
		bool Initialize(int taskId, ITaskProcessor processor, string connectionString, ITargetMachine[] machines, string xmlSnippet);
	}

	public interface IGSProvisioning
	{
		string GetProvisioningSnippet(int taskId, int packageId);
	}
}
