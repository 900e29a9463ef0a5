/*
 * Hands a software distribution task to the global scheduler's remote-operation proxy: one
 * operation for the task's delivery method, then one per package. Nothing is sent unless every
 * package is a Windows package.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	public class RemoteOperationProxy
	{
		public static RemoteOperationProxy GetInstance()
		{
			return new RemoteOperationProxy();
		}

		protected RemoteOperationProxy()
		{
		}

		/// <summary>
		/// The core name is looked up with system id 0 and shared by every operation built for this
		/// task.
		/// </summary>
		public void HandleTask(Business.SoftwareDistributionTask task, string connectionString)
		{
			if(!AreRemoteOperationsSupported(task))
			{
				return;
			}

			string coreName = Data.TaskTable.CoreNameFromSystemId(0,connectionString);
			Scheduler.GlobalScheduler.Shared.Proxy.GSRemoteOperationProxy gsROProxy =
				Scheduler.GlobalScheduler.Shared.Proxy.GSRemoteOperationProxy.GetInstance(task.Id);
		
			// Handle Policy Task
			gsROProxy.Execute(RemoteOperationDeliveryMethod.GetInstance(task, coreName));

			// Each package operation gets a flag that is true for any delivery method except
			// APMAPI_GETDEPLIST, or when the task is set to always run.
			foreach(Business.Package p in task.BuildPackagesList())
			{
				gsROProxy.Execute(
					RemoteOperationPackageBase.GetInstance(
					p, coreName, connectionString, task,
					IsPortalPolicy(task.DeliveryMethod) ||
					task.AlwaysRun
					));
			}
		}

		/// <summary>
		/// Currently limitations enforced by every MachineHandler type
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		private bool AreRemoteOperationsSupported(Business.SoftwareDistributionTask task)
		{
			// Limit Remote Operations to Windows packages
			foreach(Business.Package p in task.BuildPackagesList())
			{
				// One non-Windows package is enough to block the whole task; an empty package list
				// passes.
				if(!p.WindowsPackage)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Until we can determine relative priority of all policy types. 
		/// Do NOT block all operations based upon Portal or Notify Policy.
		/// </summary>
		/// <param name="deliveryMethod"></param>
		/// <returns></returns>
		private bool IsPortalPolicy(Business.DeliveryMethod deliveryMethod)
		{
			if(CyviVia.ManagementSuite.Database.APMAPI_POLICY_TYPE.APMAPI_GETDEPLIST == deliveryMethod.APMType)
			{	// It's NOT Portal Policy.
				return false;
			}

			return true;
		}
	}
}
