/*
 * ApplicationException subclass whose only constructor stores the task id in a public field for
 * handlers to read.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Summary description for TaskNotFoundException.
	/// </summary>
	public class TaskNotFoundException : ApplicationException
	{
		public int TaskId;
		public TaskNotFoundException( int taskId )
		{
			TaskId = taskId;
		}
	}
}
