/*
 * Lists the scripts a user may run by asking the core server's web service, passing along the
 * user's HasOSDRights result. It also schedules the inventory scanner as a custom-script task and
 * gives that task a localized name.
 */
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Information;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.Core;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.RBA;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class CustomScripts
	{
		public static ArrayList GetAllScripts(string coreName, string connectionString, int userId)
		{
			ArrayList scriptArray = new ArrayList();

			Core.SoftwareDistribution softwareDistribution = new Core.SoftwareDistribution();
			// The service address is built from coreName, so the call goes to whichever host the
			// caller names.
			softwareDistribution.Url = string.Format("http://{0}/cyvivia/managementsuite/core/core.anonymous/softwaredistribution.asmx", coreName);

			User user = new User(userId);

			// No sorting happens here: scripts are copied into the ArrayList in the order the
			// service returns them.
			string[] scriptArrayUnsorted = softwareDistribution.ListAvailableScripts(userId, user.HasOSDRights());
			foreach(string script in scriptArrayUnsorted)
			{
				scriptArray.Add(script);
			}

			return scriptArray;
		}

		protected const string _inventoryScannerScriptName = "inventoryscanner";

		public static Task ScheduleInventoryScan(string connectionString, int userId)
		{
			TaskTable taskTable = new TaskTable(connectionString, userId);
			int taskId = taskTable.ScheduleCustomScript(_inventoryScannerScriptName);
			// The task is reopened by the id the scheduler returned, and its Name is set before
			// Commit so that the commit includes the new name.
			Task newTask = new Task(taskId, connectionString, userId);
			newTask.Name = L10n.GetString("TaskName.InventoryScan");
			newTask.Commit();
			return newTask;
		}

	}
}
