/*
 * Exposes COM-visible entry points that the global scheduler calls to record task, device, cancel
 * and log state. Each method first asks whether the task id belongs to a delegated task. If it
 * does, the method converts the id to the local delegated id and works through the delegated-task
 * data classes. Otherwise it creates a DatabaseProvider for the connection string and acts through
 * the shared DB.db object. Exceptions are caught and written to the rolling log, so the bool
 * methods return false and the void methods return quietly. SaveTaskMachineLog is the only method
 * without that guard.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using DBTask = CyviVia.ManagementSuite.Database.Tasks.Task;
using SweDataDelegatedTask = CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks.DelegatedTask;
using SweDataDelegatedMachine = CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks.DelegatedMachine;
using SweDataQueue = CyviVia.ManagementSuite.Database;
using SweDataTaskTable = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.GlobalScheduler
{
	/// <summary>
	/// ClassInterfaceType.None exposes no generated class interface, so COM clients reach the class
	/// only through IGlobalSchedulerServerApi. The fixed Guid keeps the class id stable so
	/// registration stays valid.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[GuidAttribute("2ADEB886-FBE9-475d-BF16-094735123C59")]
	[ComVisible(true)]
	public class GlobalSchedulerServerApi : IGlobalSchedulerServerApi
	{
		public bool SetTaskMachineStatus(string connectionString, int taskIdn, int computerIdn, int status, int retcode)
		{
			try
			{
				bool bReturn;
				// The delegated branch returns true as soon as SetStatus returns; an exception
				// from SetStatus instead reaches the catch below and gives false.
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					SweDataDelegatedMachine.SetStatus(connectionString, localTaskIdn, computerIdn, status, retcode, DateTime.Now, "", 0);
					
					return true;
				}

				// The provider object is not kept. Only its construction matters, and it must
				// happen before DB.db is read on the next line.
				new DatabaseProvider(connectionString);
                CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
				bReturn = CyviVia.ManagementSuite.Database.TaskApi.SetTaskMachineStatus( db, taskIdn, computerIdn, status, retcode, -1, 0, DateTime.Now);

				// The whole task is marked successful only when this machine update succeeded, the
				// new status is the success status, and IsTaskMachinesAllSucessfull confirms every
				// machine of the task succeeded.
				if(bReturn && (int)CyviVia.ManagementSuite.Database.STATUS.STATUS_SUCCESSEFUL == status)
				{
					

					if( CyviVia.ManagementSuite.Database.TaskApi.IsTaskMachinesAllSucessfull( db, taskIdn ) )
					{
						CyviVia.ManagementSuite.Database.TaskApi taskApi = new CyviVia.ManagementSuite.Database.TaskApi();
					
						taskApi.SetTaskStatus(taskIdn, CyviVia.ManagementSuite.Database.STATUS.STATUS_SUCCESSEFUL);

					}

				}

				// Returns the machine update result; the task-level status change above does not
				// affect it.
				return bReturn;
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception setting status for task machine : " + exc.ToString());
				return false;
			}
		}


		//
		// Called by the GS when all the task machines should be updated to the specified status.  This function
		// should never change the cancelled task machines...
		//
		//
		public bool UpdateAllWorkingMachines(string connectionString, int taskIdn, int status, int retcode)
		{
			try
			{
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					// Delegated tasks are updated through their own machine table and report true
					// unless an exception is thrown.
					SweDataDelegatedMachine.UpdateAllWorkingMachines(connectionString, localTaskIdn, status, retcode);

					return true;
				}

				new DatabaseProvider(connectionString);
                CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
				// The result of UpdateAllActiveMachines is returned to the scheduler unchanged.
				return CyviVia.ManagementSuite.Database.Tasks.Task.UpdateAllActiveMachines(db, taskIdn, status, retcode );
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception updating all working task machines : " + exc.ToString());
				return false;
			}

		}


		//
		// Call by the GS when a task is ready to run.  This means we need to be able to associate the PXE holding queue
		// with the real queue.
		//
		//
        public bool ResetPXEHoldingQueue(string connectionString, int taskIdn)
		{
			try
			{
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					// The delegated branch resets the holding queue through DelegatedTask and
					// reports true unless it throws.
					SweDataDelegatedTask.ResetPXEHoldingQueue(connectionString, localTaskIdn);

					return true;
				}

				new DatabaseProvider(connectionString);
                CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
                // Non-delegated tasks are reset through TaskApi and return its result.
                return CyviVia.ManagementSuite.Database.TaskApi.ResetPXEHoldingQueueForTask(db, taskIdn);
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception resetting PXE queue for task : " + exc.ToString());
				return false;
			}
		}

        /// <summary>
        /// Unlike the other methods, there is no try/catch here, so an exception from SaveLog
        /// reaches the COM caller.
        /// </summary>
        public void SaveTaskMachineLog(string connectionString, int taskIdn, int computerIdn, string logdata)
        {
            TaskLog log = new TaskLog();
            log.SaveLog(connectionString, taskIdn, computerIdn, logdata);
        }

		public void CancelTask(string connectionString, int taskIdn)
		{
			try
			{
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					// A delegated task is cancelled by setting its status to the queue's canceled
					// value, while a regular task goes through Task.Cancel.
					SweDataDelegatedTask.SetTaskStatus(connectionString, localTaskIdn, (int)SweDataQueue.STATUS.STATUS_CANCELED);

					return;
				}

				new DatabaseProvider(connectionString);
                CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
                CyviVia.ManagementSuite.Database.Tasks.Task.Cancel(db, taskIdn);
			}
			catch(Exception exc)
			{
				// Failures are only logged, so the scheduler cannot tell whether the cancel took
				// effect.
				RollingLog.Log("Exception canceling task : " + exc.ToString());
			}
		}


		public bool IsTaskCanceled(string connectionString, int taskIdn)
		{
			try
			{
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);

					SweDataDelegatedTask delegTask = SweDataDelegatedTask.Find(connectionString, localTaskIdn);
					// For a delegated task, the stored status is compared with the queue's
					// canceled value; any exception from the lookup makes the method return false.
					return ((int)SweDataQueue.STATUS.STATUS_CANCELED == delegTask.Status);
				}

                new DatabaseProvider(connectionString);
                CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
                return CyviVia.ManagementSuite.Database.Tasks.Task.IsTaskCanceled(db, taskIdn);
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception canceling task : " + exc.ToString());
				return false;
			}
		}


        [MTAThreadAttribute ]
		public void SetTaskStatus(string connectionString, int taskIdn, int status)
		{
			try
			{
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					// Both branches use the preserving-cancel status call, one on the
					// delegated-task table and one on the regular task table.
					SweDataDelegatedTask.SetTaskStatusPreservingCancel(connectionString, localTaskIdn, status);

					return;
				}

				SweDataTaskTable.SetTaskStatusPreservingCancel(connectionString, taskIdn, status);
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception setting task status : " + exc.ToString());
			}
		}


        [MTAThreadAttribute ]
		public void SetRemoteOperatoinInfo(string connectionString, int taskIdn, string objectName, string hash)
		{
			try
			{
				
				if (SweDataDelegatedTask.IsDelegatedTask(taskIdn))
				{
					//this is a delegated task, convert to delegated...
					int localTaskIdn = SweDataDelegatedTask.TaskIdToDelegatedTaskId(taskIdn);
					// The delegated call takes objectName before hash, while the ETask call below
					// takes hash before objectName, so the argument order differs between the two
					// branches.
					SweDataDelegatedTask.SetRemoteOperationInfo(connectionString, localTaskIdn, objectName, hash);
					RollingLog.Log("Set remote operation information (" + objectName + ", " + hash + ") for delegated task " + localTaskIdn);
					return;
				}

                CyviVia.ManagementSuite.Data.ETask.SetRemoteOperationInfo(taskIdn, hash, objectName);
                RollingLog.Log("Set remote operation information (" + objectName + ", " + hash + ") for task " + taskIdn);
			}
			catch(Exception exc)
			{
				RollingLog.Log("Exception setting the remote operation name and hash information on task : " + exc.ToString());
			}
		}
	}
}
