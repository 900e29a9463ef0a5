/*
 * Lists task summaries by joining a base select, one clause chosen by each public method, and
 * optional filters for executable name and script type. The parameters are appended in the same
 * order as the clauses, so positional placeholders line up. The joined statement is loaded at
 * summary level through Exportable, and each result is cast to ETask. Every method uses DB.db.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
    using System;
    using System.Collections.Generic;
    using CyviVia.ManagementSuite.Data;
    using CyviVia.ManagementSuite.Database.Tasks;
    using CyviVia.ManagementSuite.Database;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class TaskSummaryTable
    {
        /// <summary>
        /// Creates the list when given null, so callers can start with no parameters at all.
        /// </summary>
        protected static ArrayList AddParameter(ArrayList parameters, String paramValue)
        {
            if (null == parameters) parameters = new ArrayList();
            parameters.Add(paramValue);
            return (parameters);
        }

        protected static List<ETask> GetTaskSummaries(Sql clauseId, String exeName, Task.ScriptType scriptType,
            ArrayList parameters)
        {
            CyviViaDatabase cyviViaDatabase = DB.db;
            String sql = SqlLibrary.Get(cyviViaDatabase, Sql.TaskSummarySelectBase);
            sql += SqlLibrary.Get(cyviViaDatabase, clauseId);

            // A null or empty name adds neither the clause nor a parameter. Example:
            // GetUserTasks(12, "Software Distribution", UNSET) binds ["12", "Software
            // Distribution"].
            if (null != exeName && "" != exeName)
            {
                sql += SqlLibrary.Get(cyviViaDatabase, Sql.TaskSummaryExeFilterClause);
                parameters = AddParameter(parameters, exeName);
            }

            // A script type of UNSET adds no filter. Any other value adds the clause and its
            // numeric value as text after any exe-name parameter.
            if (((int)Task.ScriptType.UNSET) != (int)scriptType)
            {
                sql += SqlLibrary.Get(cyviViaDatabase, Sql.TaskSummaryScriptTypeClause);
                parameters = AddParameter(parameters, ((int)scriptType).ToString());
            }

            // Guarantees a non-null array for the loader when no clause added a parameter, as in
            // GetCommonTasks with no filters.
            if (null == parameters) parameters = new ArrayList();
            List<Exportable> tasks = Exportable.LoadFromDBWithSQL(typeof(ETask),
                        DBLoadSaveLevel.Summary,
                        sql, parameters.ToArray());

            List<ETask> eTasks = new List<ETask>();
            // The foreach cast throws if the loader returns anything other than ETask.
            foreach (ETask eTask in tasks)
            {
                eTasks.Add(eTask);
            }

            return eTasks;
        }

        public static List<ETask> GetUserTasks(int consoleUserIdn, String exeName, Task.ScriptType scriptType)
        {
            ArrayList parameters = new ArrayList(new String[] { consoleUserIdn.ToString() });
            return GetTaskSummaries(Sql.UserTaskSummaryClause,
                exeName, scriptType, parameters);
        }

        public static List<ETask> GetUserAndCommonTasks(int consoleUserIdn, String exeName, Task.ScriptType scriptType)
        {
            ArrayList parameters = new ArrayList(new String[] { consoleUserIdn.ToString() });
            return GetTaskSummaries(Sql.UserAndCommonTaskSummaryClause,
                exeName, scriptType, parameters);
        }

        public static List<ETask> GetAllTasks(int consoleUserIdn, String exeName, Task.ScriptType scriptType)
        {
            ArrayList parameters = null;
            // The all-tasks clause has no user placeholder, so the console user id is not bound;
            // only the filters add parameters.
            return GetTaskSummaries(Sql.AllTaskSummaryClause,
                exeName, scriptType, parameters);
        }

        public static List<ETask> GetCommonTasks(String exeName, Task.ScriptType scriptType)
        {
            return GetTaskSummaries(Sql.CommonTaskSummaryClause,
                exeName, scriptType, null);
        }

        public static List<ETask> GetAllPolicyTasks(int consoleUserIdn, int pullStatus, BehaviorTypeEnum policyType,
            String exeName, Task.ScriptType scriptType)
        {
            int policyTypeId = (int)policyType;
            // Bound in the order user id, pull status, policy type, ahead of any filter
            // parameters.
            ArrayList parameters = new ArrayList(new String[] { consoleUserIdn.ToString(), 
						pullStatus.ToString(), policyTypeId.ToString() });
            return GetTaskSummaries(Sql.AllPoliciesTaskSummaryClause,
                exeName, scriptType, parameters);
        }

        public static List<ETask> GetTaskSummary(int taskId)
        {
            ArrayList parameters = new ArrayList(new String[] { taskId.ToString() });
            return GetTaskSummaries(Sql.IndividualTaskSummaryClause,
                null, Task.ScriptType.UNSET, parameters);
        }

        public static List<ETask> GetAllTasks()
        {
            return GetTaskSummaries(Sql.AllTaskSummaryClause,
                null, Task.ScriptType.UNSET, new ArrayList());
        }
    }
}
