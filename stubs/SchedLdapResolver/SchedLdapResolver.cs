/*
 * Stand-in for the scheduler's directory-target resolver, schedldapresolver.exe, which 038 starts with a task id
 * after it republishes an upgraded policy task. It resolves the task's directory targets that name a device's
 * directory location (the core's own TaskMachineResolutionFormat query) to those devices: each is recorded as
 * resolved for its directory object and targeted by the task as a directory object's device. Exit code 0, or 1
 * for a missing or bad task id.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;

namespace SchedLdapResolver
{
	public static class Program
	{
		// 007's SourceType.LDAPObject: a task machine reached through a directory object.
		private const int LdapObjectSource = 100;

		public static int Main(string[] args)
		{
			int taskId;
			if (args.Length < 1 || !int.TryParse(args[0], out taskId))
				return 1;
			CyviViaDatabase database = CyviViaDatabase.Get();
			TaskMachineResolution resolution = new TaskMachineResolution();
			DataTable targets = database.ExecuteDataTableP(string.Format(TasksSql.TaskMachineResolutionFormat, ""), taskId, taskId);
			foreach (DataRow row in targets.Rows)
			{
				int directoryObject = Convert.ToInt32(row["APM_POLICY_USERS_IDN"]);
				int computer = Convert.ToInt32(row["Computer_Idn"]);
				if (resolution.InsertResolvedMachine(database, directoryObject, computer, taskId))
					TaskMachine.AddComputersToTask(database, taskId, new int[] { computer }, LdapObjectSource, directoryObject);
			}
			Console.WriteLine("task {0}: {1} device(s) resolved", taskId, targets.Rows.Count);
			return 0;
		}
	}
}
