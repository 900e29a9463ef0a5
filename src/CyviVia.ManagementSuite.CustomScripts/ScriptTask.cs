/*
 * A custom script task: a task of the custom script snap-in ("Execute INI Script", CustJob.exe)
 * whose configuration names the script file of the core's scripts folder, with the computers it
 * targets. The configuration is the script's own (its name without ".ini"), made on first use as
 * 007's TaskTable.ScheduleCustomScript makes it; the task starts unsent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using ScriptSnapin = CyviVia.ManagementSuite.SoftwareDistribution.Data.CustomScripts;

namespace CyviVia.ManagementSuite.CustomScripts
{
    public class ScriptTask
    {
        /// <summary>
        /// Adds the task and returns its id. machineList holds computer ids separated by commas
        /// (empty: no targets yet).
        /// </summary>
        public static int Create(string taskName, string scriptName, int ownerId, string machineList)
        {
            CyviViaDatabase database = CyviViaDatabase.Get();
            string configName = Path.GetFileNameWithoutExtension(scriptName);
            int cfgId = TaskConfiguration.FindTaskConfigurationByName(database, configName, "Execute INI Script");
            if (cfgId == 0)
            {
                TASK_CFG_DATA cfgData = new TASK_CFG_DATA();
                cfgData.exeid = ScriptSnapin.SnapinExeId(database.ConnectionString);
                cfgData.szCfgName = configName;
                cfgData.sParams = Encoding.UTF8.GetBytes(configName + ".ini\0");
                cfgId = TaskConfiguration.AddTaskConfiguration(database, cfgData);
            }

            TASK_DATA taskData = new TASK_DATA();
            taskData.cfgid = cfgId;
            taskData.taskName = taskName;
            taskData.consoleuserid = ownerId;
            taskData.taskStatus = STATUS.STATUS_UNSENT;
            int taskId = Task.Add(database, taskData);

            List<int> computers = new List<int>();
            foreach (string id in machineList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                computers.Add(int.Parse(id));
            if (computers.Count > 0)
                TaskMachine.AddComputersToTask(database, taskId, computers.ToArray());
            return taskId;
        }
    }
}
