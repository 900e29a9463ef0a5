/*
 * Creates the scheduled task that runs vaminer.exe, registering its snap-in and configuration on
 * demand, and offers helpers that validate task names and query computers by compliance-scan age
 * or antivirus product. Creation runs in a fixed order: find or register the snap-in to get an
 * executable id, store the XML as the task configuration, then save a task that points at that
 * configuration. Each query opens a fresh database and returns computer ids as an array, which is
 * empty when no table comes back.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Text;
using System.Security.Cryptography;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;


namespace CyviVia.ManagementSuite.PatchBiz.Tasks
{
    public class TaskHelper
    {
        /// <summary>
        /// Bit mask assigned to the task's weekFlags in CreateVaMinerTask, alongside a dayFlags of
        /// zero.
        /// </summary>
        protected const uint EveryDayOfWeek = 0xFF;     // 0-6
        public const int MaxTaskNameLength = 64;
        public const string IllegalChars = "\\/:*?\"<>|";


        public TaskHelper()
        {
        }

        /// <summary>
        /// Create a scheduled task that updates the vulnerability information and return its id
        /// </summary>
        /// <param name="xmlData"></param>
        /// <returns></returns>
        public static int CreateVaMinerTask(string taskNameParam, string xmlData)
        {
            // The configuration must exist first because the task stores its id; if snap-in
            // registration fails, the configuration is saved with exeid 0.
            int cfgid = CreateVaMinerTaskCfg(xmlData);

            ETask task = new ETask();
            task.cfgid = cfgid;
            task.taskName = taskNameParam;
            task.weekFlags = TaskHelper.EveryDayOfWeek;
            task.dayFlags = 0;
            task.lastStatus = 9;  // scheduled
            task.Guid = null;       // generated non-null in Save
            task.ID = -1;       // generated in Save

            task.SaveToDB(false, DBLoadSaveLevel.TableOnly);
            task.taskid = task.ID;     // we may still need the id of the created task

            return task.taskid;
        }

        /// <summary>
        /// Add the task configuration for the task maker (MAKETASK.EXE) and return the configuration id
        /// </summary>
        private static int CreateVaMinerTaskCfg(string xmlData)
        {
            TASK_CFG_DATA cfg = new TASK_CFG_DATA();
            TaskApi taskApi = new TaskApi();

            cfg.exeid = RegisterVaMinerSnapin();
            cfg.sParams = Encoding.UTF8.GetBytes(xmlData);
            cfg.cfgid = 0;	//autogen'd
            cfg.szCfgName = PatchResources.GetString("Patch.UpdateTask");

            return taskApi.AddTaskConfiguration(cfg);
        }

        /// <summary>
        /// Looks up the snap-in by name and registers it only when it is absent, then looks it up
        /// again because registration returns only a bool; returns 0 if any step fails.
        /// </summary>
        public static int RegisterVaMinerSnapin()
        {
            SNAPIN_DATA sdata = new SNAPIN_DATA();
            TaskApi taskApi = new TaskApi();
            if (!taskApi.FindSnapin("Update Vulnerability Information", out sdata))
            {
                if (!taskApi.RegisterTaskSnapin("Update Vulnerability Information", "vaminer.exe", "NO TARGETS"))
                {
                    return 0;
                }

                if (!taskApi.FindSnapin("Update Vulnerability Information", out sdata))
                {
                    return 0;
                }
            }
            return sdata.exeid;
        }



        /// <summary>
        /// Returns an empty string when the name is acceptable, otherwise a localized error
        /// message. The name is trimmed first, so "  " is reported as blank and "a/b" as having
        /// invalid characters; a null name throws.
        /// </summary>
        public static string ValidateTaskName(string taskName)
        {
            string fixedTaskName = taskName.Trim();

            if (fixedTaskName == "")
            {
                return PatchResources.GetString("Task.NameCannotBeBlank");
            }

            int badIndex = fixedTaskName.IndexOfAny(IllegalChars.ToCharArray());
            if (badIndex != -1)
            {
                return string.Format(PatchResources.GetString("Task.InvalidCharacters"), IllegalChars);
            }

            return "";
        }

        /// <summary>
        /// Sets the package's console user and commits it; does nothing when the id matches no task
        /// or the task is not a SoftwareDistributionTask.
        /// </summary>
        public static void FixPackage(string connectionString, int consoleUserId, int taskId)
        {
            CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskTable tt = new CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskTable(connectionString, consoleUserId);
            CyviVia.ManagementSuite.SoftwareDistribution.Business.SoftwareDistributionTask task = tt.GetSoftwareDistributionTask(taskId) as CyviVia.ManagementSuite.SoftwareDistribution.Business.SoftwareDistributionTask;
            if (task == null)
            {
                return;
            }

            task.Package.ConsoleUserIdn = consoleUserId;
            task.Package.Commit();
        }

        /// <summary>
        /// Returns, each at most once, every computer that has a compliance setting above zero and
        /// was never scanned or was last scanned before dateLimit; the date binds to the single ?
        /// placeholder.
        /// </summary>
        public static int[] ComputersNotRecentlyComplianceScanned(DateTime dateLimit)
        {
            using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
            {
                ArrayList paramList = new ArrayList();
                OleDbParameter param = null;

                param = new OleDbParameter("date", OleDbType.DBTimeStamp);
                param.Value = dateLimit;
                paramList.Add(param);

                
                string sql = @"SELECT distinct (bi.COMPUTER_IDN) FROM BehaviorInfo bi, Computer c 
									WHERE bi.ComplianceSettingsID > 0 AND bi.Computer_Idn = c.Computer_Idn AND (c.ComplianceLastScanDate is NULL OR c.ComplianceLastScanDate < ?)";

                DataTable ret = db.ExecuteDataTableWithOleDBParameters(sql, paramList);
                if (ret != null)
                {
                    int[] computerIds = new int[ret.Rows.Count];
                    int count = 0;
                    foreach (DataRow row in ret.Rows)
                    {
                        computerIds[count++] = Convert.ToInt32(row["COMPUTER_IDN"]);
                    }
                    return computerIds;
                }
                return (new int[0]);
            }
        }

        /// <summary>
        /// inScopeClause is appended as SQL text after sc.Scope_Idn and must complete that
        /// condition, e.g. "IN (1,2)"; only the product-name prefix is passed as a parameter.
        /// Without DISTINCT, a computer with several matching rows appears several times.
        /// </summary>
        public static int[] GetComputersWithCyviViaAVScoped(string inScopeClause)
        {
            using (CyviViaDatabase db = CyviViaDatabase.GetFresh())
            {
                ArrayList paramList = new ArrayList();
                paramList.Add("CyviVia%");

                string sql = "";
                if (string.IsNullOrEmpty(inScopeClause))
                {
                    sql = "SELECT COMPUTER_IDN FROM ANTIVIRUS WHERE PRODUCTNAME LIKE ?";
                }
                else
                {
                    sql = string.Format("SELECT av.COMPUTER_IDN FROM ANTIVIRUS av, SCOPECOMPUTER sc WHERE av.PRODUCTNAME LIKE ? AND av.Computer_Idn = sc.Computer_Idn AND sc.Scope_Idn {0}", inScopeClause);
                }

                DataTable ret = db.ExecuteDataTableParameters(sql, paramList);
                if (ret != null)
                {
                    int[] computerIds = new int[ret.Rows.Count];
                    int count = 0;
                    foreach (DataRow row in ret.Rows)
                    {
                        computerIds[count++] = Convert.ToInt32(row["COMPUTER_IDN"]);
                    }
                    return computerIds;
                }
                return (new int[0]);
            }
        }

        /// <summary>
        /// An empty clause selects the query without the scope join.
        /// </summary>
        public static int[] ComputersWithCyviViaAV
        {
            get { return GetComputersWithCyviViaAVScoped(""); }
        }

    }
}
