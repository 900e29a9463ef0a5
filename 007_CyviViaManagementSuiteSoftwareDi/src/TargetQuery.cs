/*
 * Represents a database query used as a task target, where Id is the query ID rather than a
 * computer. AddToTask records the query against the task as a DatabaseQuery. DeleteFromTask
 * removes it through a Task loaded with the console user ID kept from the constructor.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// Summary description for TargetQuery.
    /// </summary>
    public class TargetQuery : TargetMachine
    {
        protected int _consoleUserIdn;
        public TargetQuery(string connectionString, int consoleUserIdn, CyviVia.ManagementSuite.Database.MACHINE_DATA data, bool bHasLog, int queryId, string queryName)
            : base(connectionString, data, bHasLog, queryId, queryName)
        {
            // The same query ID and name also go to the base constructor; these fields back Id and
            // QueryName.
            _queryId = queryId;
            _queryName = queryName;
            _consoleUserIdn = consoleUserIdn;
        }

        public override void DeleteFromTask()
        {
            Task task = new Task(this.TaskId, _taskTable.ConnectionString, _consoleUserIdn);
            task.RemoveQuery(this.TypeOfSource, Id);
        }

        public override Int32 Id
        {
            get
            {
                return _queryId;
            }
        }

        public override string Name
        {
            get
            {
                // A null or empty display name shows the localized unresolved text instead of the
                // base name.
                if (_machineData.szDisplayName == null || _machineData.szDisplayName.Length == 0)
                {
                    return L10n.GetString("MachineName.UnResolved");
                }
                return base.Name;
            }
        }
        public override void AddToTask(int taskId)
        {
            _taskTable.SetTaskQueryIdn(taskId, Id, CyviVia.ManagementSuite.Data.ETask.QueryType.DatabaseQuery);
        }
        public override string QueryName
        {
	        get
	        {
		        return _queryName;
	        }
        }
        public override int ImageIndex
        {
            get
            {
                // Always shows the database query image.
                return Images.DbQueryIcon;
            }
        }

        public override Target.TargetType TypeOfTarget
        {
	        get{return Target.TargetType.DbQuery;}
        }
    }
}
