/*
 * Creates or updates a named scheduled task that runs discovery through the management suite's
 * task API. ScheduleRecurringDiscovery finds the custom job snapin and adds a task configuration
 * whose parameters are the discovery INI file name. It then creates or reuses a task by name
 * through UpdateTaskByName and attaches the core server machine to it. Snapin and task lookups
 * report failure as an exeid or id of -1, which callers check before going on. GetNow is virtual,
 * so a subclass can replace the clock the epoch helpers read.
 */
using System;
using Mobile.Diagnostics;
using RollingLog = Mobile.Diagnostics.RollingLog;
using CyviVia.DataServices;
using System.Data;
using CyviVia.ManagementSuite.Database;

namespace Mobile.Business.Database
{
	public class Settings
	{
		private const String DiscoverySnapinName = "Mobile Discovery";
		private const String DiscoverySnapinFileName = "Mobile.Discovery.exe";
		static DateTime UnixEpoch = new DateTime(1970, 1, 1);

		/// <summary>
		/// Adds a row to LD_SCHEDULE_EXE naming a snapin and its executable. Returns true only when
		/// the insert reports at least one affected row, and false when no database instance is
		/// available.
		/// </summary>
		protected static bool RegisterTaskSnapin(String exeName, String exeUnc)
		{
			IDatabase db;

			db = DBProvider.GetDatabaseInstance();

			if (db != null)
			{
				try
				{
					String sql = "INSERT INTO LD_SCHEDULE_EXE (EXE_NAME, EXE_UNC) VALUES (?, ?)";
					RollingLog.Log("RegisterTaskSnapin: {0}", sql);
					int rv = db.ExecuteNonQuery(System.Data.CommandType.Text, sql, exeName, exeUnc);
					RollingLog.Log("RegisterTaskSnapin rv = {0}", rv);
					return (rv > 0) ? true : false;
				}
				finally
				{
					IDisposable disposableDb = db as IDisposable;
					if (disposableDb != null)
					{
						disposableDb.Dispose();
					}
				}
			}
			else
			{
				RollingLog.Log("RegisterTaskSnapin could not get a database connnection");
				return false;
			}
		}

		/// <summary>
		/// Finds the Mobile Discovery snapin; if the first lookup fails, it registers the snapin
		/// and searches once more. An exeid of -1 in the result means both lookups failed.
		/// </summary>
		private static SNAPIN_DATA GetDiscoverySnapin(TaskApi taskapi)
		{
			SNAPIN_DATA retData;

			retData = new SNAPIN_DATA();
			retData.exeid = -1;
			RollingLog.Log("GetDiscoverySnapin: calling FindSnaping");
			SNAPIN_DATA data = new SNAPIN_DATA();
			if (taskapi.FindSnapin(DiscoverySnapinName, out data))
			{
				RollingLog.Log("GetDiscoverySnapin: FindSnaping returned true");
				retData = data;
			}
			else
			{
				RollingLog.Log("GetDiscoverySnapin: FindSnaping returned false");
				RollingLog.Log("GetDiscoverySnapin: calling RegisterTaskSnapin");
				RegisterTaskSnapin(DiscoverySnapinName, DiscoverySnapinFileName);
				if (taskapi.FindSnapin(DiscoverySnapinName, out data))
				{
					RollingLog.Log("GetDiscoverySnapin: FindSnaping returned true");
					retData = data;
				}
				else
				{
					RollingLog.Log("GetDiscoverySnapin: FindSnaping still returned false");
				}
			}
			return retData;
		}

		/// <summary>
		/// Unlike GetDiscoverySnapin, this never registers anything: if Execute INI Script is not
		/// found, the returned exeid stays -1.
		/// </summary>
		private static SNAPIN_DATA GetCustJobSnapin(TaskApi taskapi)
		{
			SNAPIN_DATA retData;

			retData = new SNAPIN_DATA();
			retData.exeid = -1;
			RollingLog.Log("GetCustJobSnapin: calling FindSnaping");
			SNAPIN_DATA data = new SNAPIN_DATA();
			if (taskapi.FindSnapin("Execute INI Script", out data))
			{
				RollingLog.Log("GetCustJobSnapin: FindSnaping returned true");
				retData = data;
			}
			else
			{
				RollingLog.Log("GetCustJobSnapin: FindSnaping returned false");
			}
			return retData;
		}

		/// <summary>
		/// Whole seconds between time and UnixEpoch, truncated toward zero; for example, a time
		/// 90.7 seconds after the epoch gives 90.
		/// </summary>
		private long GetSecondsSinceUNIXEpochTime(DateTime time)
		{
			long retValue = -1;
			retValue = (int)(time - UnixEpoch).TotalSeconds;
			return retValue;
		}

		private long GetSecondsSinceUNIXEpochTime()
		{
			return GetSecondsSinceUNIXEpochTime(GetNow());
		}

		protected virtual DateTime GetNow()
		{
			return DateTime.Now.ToUniversalTime();
		}

		/// <summary>
		/// Walks the task list with FindFirstTask, then FindNextTask, and stops at the first task
		/// whose name matches exactly, case included. On no match, taskData is left as a new empty
		/// TASK_DATA.
		/// </summary>
		bool FindTaskByName(String name, out TASK_DATA taskData, TaskApi api)
		{
			TASK_DATA currentTask = new TASK_DATA();
			bool found = false;

			taskData = new TASK_DATA();
			if (api.FindFirstTask(out currentTask))
			{
				RollingLog.Log("FindTaskByName find first found {0}:{1}", currentTask.taskid, currentTask.taskName);
				taskData = new TASK_DATA();
				if (currentTask.taskName == name)
				{
					found = true;
					taskData = currentTask;
				}
				while (!found && api.FindNextTask(out currentTask))
				{
					RollingLog.Log("FindTaskByName find next found {0}:{1}", currentTask.taskid, currentTask.taskName);
					if (currentTask.taskName == name)
					{
						found = true;
						taskData = currentTask;
					}
				}
			}
			else
			{
				RollingLog.Log("FindTaskByName FindFirstTask failed");
			}
			return found;
		}

		/// <summary>
		/// Returns the task id, or -1 if ModifyTask fails. When a task with the name already
		/// exists, only consoleuserid is taken from the argument; the stored task, including its
		/// own cfgid, is otherwise written back unchanged.
		/// </summary>
		int UpdateTaskByName(TASK_DATA taskData, TaskApi api)
		{
			int returnValue = -1;
			TASK_DATA existingTask;
			if (FindTaskByName(taskData.taskName, out existingTask, api))
			{
				existingTask.consoleuserid = taskData.consoleuserid;
				taskData = existingTask;
				if (!api.ModifyTask(taskData))
				{
					RollingLog.Log("UpdateTaskByName failed while modifying task id {0}", taskData.taskid);
				}
				else
				{
					returnValue = taskData.taskid;
				}
			}
			else
			{
				RollingLog.Log("UpdateTaskByName adding task with user id {0}", taskData.consoleuserid);
				// A new task is added, read back by its id, and then modified so that
				// consoleuserid is set on the stored record.
				taskData.taskid = api.AddTask(taskData);
				RollingLog.Log("UpdateTaskByName added task id {0}", taskData.taskid);
				api.FindTask(taskData.taskid, out existingTask);
				RollingLog.Log("UpdateTaskByName got back task with user id {0}", existingTask.consoleuserid);
				RollingLog.Log("UpdateTaskByName modifying task id {0}", taskData.taskid);
				existingTask.consoleuserid = taskData.consoleuserid;
				taskData = existingTask;
				if (!api.ModifyTask(taskData))
				{
					RollingLog.Log("UpdateTaskByName failed while modifying task id {0}", taskData.taskid);
				}
				else
				{
					returnValue = taskData.taskid;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Looks up the inventory object whose display name equals the core server name, and
		/// returns its id, or -1 when the lookup fails.
		/// </summary>
		int findFirstMachine(TaskApi api)
		{
			int returnValue = -1;
			string szCoreServerName;
			api.GetCoreServerName(out szCoreServerName);
			MACHINE_DATA machData;
			machData = new MACHINE_DATA();
			machData.szDisplayName = szCoreServerName;
			int id;
			if (api.FindObjidViaMachineData(machData, out id))
			{
				returnValue = id;
				RollingLog.Log("findFistMachine FindObjidViaMachineData found {0}", returnValue);
			}
			else
			{
				RollingLog.Log("findFistMachine FindObjidViaMachineData failed");
			}
			return returnValue;
		}

		byte[] getDiscoveryParams()
		{
			string ini = "Mobile.Discovery.ini";
			// want UTF-8 no byte-order mark (BOM) on beginning
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			return encoding.GetBytes(ini);
		}

		public int ScheduleRecurringDiscovery(String taskName, int userId )
		{
			int rv = -1;
			TaskApi taskapi = new TaskApi();
			taskapi.UserID = userId;


			TASK_DATA task;
			task = new TASK_DATA();
			TASK_CFG_DATA config;
			config = new TASK_CFG_DATA();
			SNAPIN_DATA discoverySnapin = GetCustJobSnapin(taskapi);
			// A new task configuration is added on every call. cfgid must be positive before any
			// task is touched; otherwise -1 is returned and no task is created or changed.
			if (discoverySnapin.exeid != -1)
			{
				config.exeid = discoverySnapin.exeid;
				config.sParams = getDiscoveryParams();
				config.szCfgName = DiscoverySnapinName;
				int cfgid = taskapi.AddTaskConfiguration(config);
				if (cfgid > 0)
				{
					task.cfgid = cfgid;
					task.taskName = taskName;
					task.consoleuserid = userId;
					rv = UpdateTaskByName(task, taskapi);
					// AddTaskConfiguration apparently can only have one machine
					// so add it to the task...
					if (rv != -1)
					{
						int objid = findFirstMachine(taskapi);
						if (objid != -1)
						{
							taskapi.AddMachineToTaskWithObjid(rv, objid);
						}
					}
				}
			}
			else
			{
				RollingLog.Log("unable to find snapin");
			}
			return rv;
		}
	}

}
