/*
 * Queues patch maintenance requests as rows of the PatchTask table and later applies them to every
 * computer's scan results. The Schedule methods insert rows through Add and Save. ExecuteTasks
 * takes a settings-based lock, reads the queue through GetTasks, and passes the whole task list to
 * CVResults for each computer. It then updates the vulnerability cache counts and, optionally, the
 * ComputerVulnerability table, and deletes the tasks only when no computer failed. GetTasks keeps
 * a static cached list together with its largest Idn and load time, which lets non-forced callers
 * skip rereading the table. The LastExecutedTasks setting records each run and decides when a run
 * must be forced.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

using System.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>
    /// A PatchTask is a "request" for patch maintenance.
    /// </summary>
    public class PatchTask
    {
        public PatchTaskTypeEnum TaskType;
        /// <summary>
        /// For the Schedule methods, Param1 holds the vulid, Param2 the patch, and Param3 either
        /// null or detectedOnly as "True" or "False".
        /// </summary>
        public string Param1;
        public string Param2;
        public string Param3;
        public string Message;
        /// <summary>
        /// -1 means not yet inserted, which makes Save insert rather than update.
        /// </summary>
        public int PatchTask_Idn = -1;
        public DateTime RequestDate = DateTime.MinValue;

        /// <summary>
        /// The cached list; GetTasks hands out copies of it, so a later reload leaves the list a
        /// caller is holding as it was.
        /// </summary>
        private static List<PatchTask> _patchTasks = new List<PatchTask>();
        private static int _lastRequestIdn = 0;
        /// <summary>
        /// DateTime.MinValue means the table has never been loaded.
        /// </summary>
        private static DateTime _lastGotPatchTasks = DateTime.MinValue;

        protected PatchTask(PatchTaskTypeEnum type, string param1, string param2, string param3, string message)
        {
            TaskType = type;
            Param1 = param1;
            Param2 = param2;
            Param3 = param3;
            Message = message;
        }

        /// <summary>
        /// Project any datarow columns that we need
        /// </summary>
        /// <param name="row"></param>
        protected PatchTask(DataRow row)
        {
            PatchTask_Idn = Convert.ToInt32(row["PatchTask_Idn"]);
            TaskType = (PatchTaskTypeEnum)Convert.ToInt32(row["TaskType"]);
            // A DBNull value converts to an empty string here, so null parameters read back as "".
            Param1 = row["param1"].ToString().Trim();
            Param2 = row["param2"].ToString().Trim();
            Param3 = row["param3"].ToString().Trim();
            Message = row["Message"].ToString().Trim();
            RequestDate = Convert.ToDateTime(row["RequestDate"]);
        }

        /// <summary>
        /// Reads the pending tasks from the database.
        /// </summary>
        public static List<PatchTask> GetTasks()
        {
            return GetTasks(true);
        }

        /// <summary>
        /// Gets the pending tasks, reading them from the database only when needed unless forceReload is set.
        /// </summary>
        public static List<PatchTask> GetTasks(bool forceReload)
        {
            //we don't want to pull alot because all the scans load a patch content file and update a row like 200 times or whatever
            //so don't do here after the first readread - hence the 30 seconds
            if (!forceReload)
            {
                // Within 30 seconds of the last load or check, the cached list is returned without
                // touching the database.
                if (DateTime.Now - _lastGotPatchTasks < new TimeSpan(0, 0, 30))
                    lock (_patchTasks)
                        return new List<PatchTask>(_patchTasks);

                // When the max Idn in the database of the PatchTask table does not
                // change then we don't need to re-read the table's contents into memory because
                // we already know the contents
                if (_lastGotPatchTasks > DateTime.MinValue)
                {
                    // If the cached largest Idn is 42 and the table's maximum is still 42, the
                    // list is kept and the timer restarts. A new task 43 instead falls through to
                    // a full reload.
                    DataRow row = DB.db.ExecuteRow("Select max(PatchTask_Idn) as maxRequestIdn from PatchTask");
                    if (row != null)
                    {
                        int idn = RowHelper.GetInt(row, "maxRequestIdn", 0);
                        if (idn == _lastRequestIdn)
                        {
                            _lastGotPatchTasks = DateTime.Now; //time was wasted in DB hit
                            lock (_patchTasks)
                                return new List<PatchTask>(_patchTasks);
                        }
                    }
                }
            }

            string query = "select * from PatchTask";
            // Clears and refills the shared list under a lock on it, recomputing the largest Idn
            // as rows are read.
            lock (_patchTasks)
            {
                _patchTasks.Clear();
                _lastRequestIdn = 0;
                _lastGotPatchTasks = DateTime.Now;

                DataTable table = DB.db.ExecuteDataTable(query);
                foreach (DataRow row in table.Rows)
                {
                    PatchTask patchTask = new PatchTask(row);
                    _lastRequestIdn = Math.Max(_lastRequestIdn, patchTask.PatchTask_Idn);
                    _patchTasks.Add(patchTask);
                }

                return new List<PatchTask>(_patchTasks);
            }
        }

        /// <summary>
        /// Insert patch management request to the database (PatchTask table)
        /// </summary>
        protected bool Save()
        {
            try
            {
                CyviViaDatabase database = DB.db;
                // Both insert and update write the database's current time, so updating a task
                // also resets its RequestDate.
                DateTime now = database.GetDate();
                if (PatchTask_Idn == -1)
                {
                    PatchTask_Idn = database.ExecuteInsertP
                        ("PatchTask",
                                new string[] { "TaskType", "RequestDate", "Param1", "Param2", "Param3", "Message" },
                                new object[] { (int) TaskType, now, Param1, Param2, Param3, Message });
                }
                else
                {
                    database.ExecuteUpdateP("PatchTask",
                                new string[] { "TaskType", "RequestDate", "Param1", "Param2", "Param3", "Message" },
                                new object[] { (int) TaskType, now, Param1, Param2, Param3, Message },
                                PatchTask_Idn);
                }

                return true;
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Removes a PatchTask from PatchDB
        /// </summary>
        protected bool Delete()
        {
            CyviViaDatabase database = DB.db;
            try
            {
                // Deletes by Idn; a failure is logged and reported as false.
                database.ExecuteDelete("PatchTask", PatchTask_Idn);
                return true;
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
                return false;
            }
        }


        /// <summary>
        /// Adds a PatchTask to PatchDB to mark a patch as being removed
        /// </summary>
        public static void ScheduleRemovePatchDetectedStatus(string vulid, string patch)
        {
            PatchTask.Add(PatchTaskTypeEnum.RemovePatchDetectedStatus, vulid, patch, null,
                string.Format(PatchResources.GetString("PatchTask.RemovePatchDetected"), vulid, patch));
        }

        /// <summary>
        /// Adds a PatchTask to PatchDB to mark patch installation as being cleared
        /// </summary>
        public static void ScheduleClearPatchInstallStatus(string vulid, string patch, bool detectedOnly)
        {
            // The message text gets "where detected only" appended only when detectedOnly is true.
            PatchTask.Add(PatchTaskTypeEnum.RemoveRepairStatus, vulid, patch, detectedOnly.ToString(),
                string.Format(PatchResources.GetString("PatchTask.ClearPatchInstallStatus"), vulid, patch,
                    (detectedOnly ? "where detected only" : "")));
        }


        /// <summary>
        /// Adds a PatchTask to PatchDB to mark a scan as being removed
        /// </summary>
        public static void ScheduleRemoveScanStatus(string vulid, string patch, bool detectedOnly)
        {
            PatchTask.Add(PatchTaskTypeEnum.RemoveScanStatus, vulid, patch, detectedOnly.ToString(),
                string.Format(PatchResources.GetString("PatchTask.RemoveScanStatus"), vulid, patch,
                    (detectedOnly ? "where detected only" : "")));
        }


        /// <summary>
        /// Creates a new PatchTask that will be stored in the PatchDB
        /// </summary>
        protected static bool Add(PatchTaskTypeEnum type, string param1, string param2, string param3, string message)
        {
            // The Schedule methods ignore this result, so a failed insert appears only in the log.
            PatchTask task = new PatchTask(type, param1, param2, param3, message);
            return task.Save();
        }

        /// <summary>
        /// Executes all of the PatchTasks stored in the PatchDB.
        /// </summary>
        public static void ExecuteTasks()
        {
            ExecuteTasks(false);
        }

        public static bool ExecuteTasks(bool force)
        {
            return ExecuteTasks(force, true);
        }

        /// <summary>
        /// Executes all of the PatchTasks stored in the PatchDB.
        /// </summary>
        public static bool ExecuteTasks(bool force, bool updateComputerVulnerabilityTable)
        {
            
            // The path only forms the FileLocker settings key. If the lock is not acquired within
            // 30 seconds, the constructor throws and the catch below returns false.
            string lockPath = String.Format(@"\\{0}\LDMain\log\ExecuteTasksLock.log", PatchSources.Sources.CoreName);
            try
            {
                using (FileLocker fileLocker = new FileLocker(lockPath, 30))
                {
                    // Using blocks dispose in reverse order, so the disabler is disposed before
                    // the lock is released.
                    using (ComputerVulnerabilityIndexDisabler computerVulnerabilityIndexDisabler = new ComputerVulnerabilityIndexDisabler())
                    {                        
                        // Forces a run after more than 24 hours without one when scans have
                        // arrived since.
                        if (ItsBeenLongSinceWeExecutedTasks())
                            force = true;

                        bool hadError = false;

                        CyviViaDatabase database = DB.db;
                        // Written before any work is done, so a run that fails later still counts
                        // as a run for ItsBeenLongSinceWeExecutedTasks.
                        PatchSettings.SetDateValue("LastExecutedTasks", database.GetDate()); //let's move this up so if error doesn't matter

                        // GetTasks() forces a reload, so the list matches the table at this
                        // moment.
                        List<PatchTask> localTasks = PatchTask.GetTasks();
                        // Without force, an empty queue ends the run with success. Both usings
                        // still dispose.
                        if (!force && localTasks.Count == 0)
                        {
                            ProgressEvent.TriggerEvent(ProgressEventTypes.NormalEvent, PatchResources.GetString("Event.AllCVResultsAreUpToDate"));
                            return true;
                        }

                        DateTime startTime = DateTime.Now;
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StatusEvent, string.Format(PatchResources.GetString("Event.Currenttime"), startTime));

                        List<int> computerIdns = CVResults.GetAllComputerIdnsFromCVResults();
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StatusEvent, string.Format(PatchResources.GetString("Event.ExecutingPatchTasks"), computerIdns.Count));

                        VulnerabilityCache.ClearCache();
                        // On failure the method returns before any delete, so every task stays
                        // queued for the next run.
                        if (!VulnerabilityCache.LoadCache())
                        {
                            RollingLog.Log("ExecuteTasks is terminating because unable to load the vulnerability cache");
                            return false;
                        }

                        // Defaults to 90 days. The cutoff is now minus that many days, and it is
                        // used only when daysToKeep is greater than 0.
                        int daysToKeep = PatchSettings.GetIntValue("MaxPublishDaysOldToKeep", 90);
                        DateTime cutoffDate = System.DateTime.Now - new TimeSpan(daysToKeep, 0, 0, 0);

                        if (updateComputerVulnerabilityTable)
                        {
                            RollingLog.Log("Cutoff date for vulnerabilities to move to ComputerVulnerability table: {0}", cutoffDate);
                            computerVulnerabilityIndexDisabler.Disable();
                        }

                        //now do each computer with its tasks
                        int computerCount = 0;
                        foreach (int computerIdn in computerIdns)
                        {
                            // Integer percentage: the 3rd of 8 computers gives 300 / 8 = 37.
                            int done = (++computerCount * 100) / computerIdns.Count;
                            ProgressEvent.TriggerEvent(ProgressEventTypes.ProgressEvent, done.ToString());

                            //find scans and update cvTable
                            CVResults cvResults = CVResults.FindAndUpdate(computerIdn, localTasks);
                            // A failed computer marks the run as errored. All tasks are then kept
                            // and applied again to every computer on the next run.
                            if (cvResults == null)
                            {
                                hadError = true;
                                continue;
                            }

                            cvResults.IncrementVulnerabilityCacheCounts();

                            if (updateComputerVulnerabilityTable && daysToKeep > 0)
                                cvResults.UpdateComputerVulnerabilityTable(cutoffDate);
                        }

                        if (!hadError)
                        {
                            // Deletes only the tasks loaded at the start, so tasks queued during
                            // the run remain for the next one.
                            foreach (PatchTask task in localTasks)
                                task.Delete(); //remove index row
                        }

                        TimeSpan elapsedTime = DateTime.Now - startTime;
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StatusEvent, string.Format(PatchResources.GetString("Event.ElapsedTime"), DateTime.Now, elapsedTime));

                        VulnerabilityCache.SaveScanCounts();

                        // The second elapsed time also includes saving the scan counts.
                        elapsedTime = DateTime.Now - startTime;
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StatusEvent, string.Format(PatchResources.GetString("Event.ElapsedTime"), DateTime.Now, elapsedTime));
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including a lock timeout from FileLocker, is logged and returns
                // false.
                RollingLog.Log(ex.ToString());
                return false;
            }
        }

        public static string LastRunTimeAsString
        {
            get
            {
                DateTime lastExecutedTasks = PatchSettings.GetDateValue("LastExecutedTasks");
                // DateTime.MinValue is taken to mean the tasks have never run.
                if (lastExecutedTasks == DateTime.MinValue)
                    return PatchResources.GetString("Value.NeverRanPatchTasks");
                else
                    return lastExecutedTasks.ToString();
            }
        }

        public static int NumberOfScansProcessedSinceLastPatchTasksWereRun
        {
            get
            {
                DateTime last = DateTime.MinValue;
                // A failure reading the setting is ignored, and last stays at DateTime.MinValue.
                try
                {
                    last = PatchSettings.GetDateValue("LastExecutedTasks");
                }
                catch
                {
                }
                // Earlier dates are clamped to 1970, so a missing setting makes every CVResults
                // row with a later LastScanDate count.
                if (last < new DateTime(1970, 1, 1))
                    last = new DateTime(1970, 1, 1);

                CyviViaDatabase database = DB.db;
                return database.ExecuteScalarP("select count(*) from CVResults where LastScanDate >= ?", 0, last);
            }
        }

        private static bool ItsBeenLongSinceWeExecutedTasks()
        {
            try
            {
                DateTime last = PatchSettings.GetDateValue("LastExecutedTasks");
                // A last run 30 hours ago with at least one scan since gives true. Any exception
                // also gives true, so errors lead to a forced run.
                if (DateTime.Now - last > new TimeSpan(24, 0, 0))
                {
                    if (NumberOfScansProcessedSinceLastPatchTasksWereRun > 0)
                        return true;
                }
            }
            catch
            {
                return true;
            }

            return false;
        }

    }  // end of class PatchTask

}
