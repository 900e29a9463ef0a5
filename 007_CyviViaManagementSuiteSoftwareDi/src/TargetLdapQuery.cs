/*
 * Represents an LDAP query used as a task target, with Id returning the query ID. AddToTask
 * records it against the task as an LdapQuery. DeleteFromTask removes it through a Task loaded
 * with the console user ID kept from the constructor.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for TargetLdapQuery.
	/// </summary>
	public class TargetLdapQuery : TargetLdapObject
	{
		protected int _consoleUserIdn;
		
		public TargetLdapQuery(String connectionString, int consoleUserIdn, CyviVia.ManagementSuite.Database.MACHINE_DATA machineData, bool bHasLog, int queryId, string queryName)
			: base(connectionString, machineData, bHasLog, queryId, queryName)
		{
			_consoleUserIdn = consoleUserIdn;
			_queryId = queryId;
			_queryName = queryName;
		}
		
		public override void DeleteFromTask()
		{
			Task task = new Task(this.TaskId, _taskTable.ConnectionString, _consoleUserIdn);
			task.RemoveQuery(this.TypeOfSource, Id);
		}

		public override void AddToTask(int taskId)
		{
			_taskTable.SetTaskQueryIdn(taskId, Id, CyviVia.ManagementSuite.Data.ETask.QueryType.LdapQuery);
		}

		public override Int32 Id
		{
			get{return _queryId;}
		}

		public override string QueryName
		{
			get{return _queryName;}
		}

		public override int ImageIndex
		{
			// ImageIndex defers to LdapImageIndex, so both report the LDAP query image, and
			// overriding LdapImageIndex also changes this value.
			get{return LdapImageIndex;}
		}

		public override int LdapImageIndex
		{
			get{return Images.LdapQueryIcon;}
		}

		public override Target.TargetType TypeOfTarget
		{
			get { return Target.TargetType.LdapQuery; }
		}

	}
}
