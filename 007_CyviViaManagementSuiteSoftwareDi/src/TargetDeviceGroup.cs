/*
 * Represents a device group chosen as a task target, using TargetQuery's constructor with a query
 * id and name. Adding it to a task stores that query id as the task's DeviceGroup query through
 * SetTaskQueryIdn, rather than attaching machines. Its overrides report its own image index and
 * TargetType.DeviceGroup.
 */
using System;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Queries;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Defines a device group target attached to a task.
	/// </summary>
	public class TargetDeviceGroup : TargetQuery
	{
        /// <summary>
		/// Constructor
		/// </summary>
        public TargetDeviceGroup(string connectionString, int consoleUserIdn, MACHINE_DATA data, bool bHasLog, int queryIdn, string queryName) : base(connectionString, consoleUserIdn, data, bHasLog, queryIdn, queryName)
		{
        }

        /// <summary>
        /// Update the relevant columns (taskid and IsLdap) in the database to indicate that we want this 
        /// machine to be a part of this task.  If this Machine is in queue, it will be automatically picked
        /// up by the queuemanagers and installed.
        /// </summary>
        /// <param name="taskId">The taskId to use</param>
		public override void AddToTask(int taskId)
		{
			_taskTable.SetTaskQueryIdn(taskId, Id, ETask.QueryType.DeviceGroup);
		}

		/// <summary>
		/// Image to use for this target, overridden to return the one for this type.
		/// </summary>
		public override int ImageIndex { get { return 24; } }

		/// <summary>
		/// Type of this target, just a straight override.
		/// </summary>
		public override TargetType TypeOfTarget { get { return Target.TargetType.DeviceGroup; } }
	}
}
