/*
 * The texts shown for a task's status (the scheduler's STATUS numbers) and for a device's result
 * code, read from this assembly's Messages resources; a status without a text shows its number.
 */
using System;
using System.Resources;

namespace CyviVia.ManagementSuite.ResultCodes
{
	public class Messages
	{
		private static readonly ResourceManager _resources = new ResourceManager("CyviVia.ManagementSuite.ResultCodes.Messages", typeof(Messages).Assembly);

		public static string LoadTaskStatus(int status)
		{
			return _resources.GetString("TaskStatus." + status) ?? status.ToString();
		}

		public static string LoadMachineResult(int resultCode)
		{
			return String.Format(_resources.GetString("MachineResult"), resultCode);
		}
	}
}
