/*
 * Stores task configurations: one LD_TASK_CONFIG row per configuration, naming its scheduled
 * executable (LD_SCHEDULE_EXE), the configuration name and its parameter bytes.
 */
using System;
using System.Data;

namespace CyviVia.ManagementSuite.Database.Tasks
{
    public class TaskConfiguration
    {
        private static readonly string[] Columns = new string[] { "LD_SCHEDULE_EXE_IDN", "CFG_NAME", "CFG_PARAMS" };

        private static object[] Values(TASK_CFG_DATA cfgData)
        {
            return new object[] { cfgData.exeid, cfgData.szCfgName, cfgData.sParams };
        }

        public static int AddTaskConfiguration(CyviViaDatabase database, TASK_CFG_DATA cfgData)
        {
            return database.ExecuteInsertP("LD_TASK_CONFIG", Columns, Values(cfgData));
        }

        public static void ModifyTaskConfiguration(CyviViaDatabase database, TASK_CFG_DATA cfgData)
        {
            database.ExecuteUpdateP("LD_TASK_CONFIG", Columns, Values(cfgData), cfgData.cfgid);
        }

        public static bool FindTaskConfiguration(CyviViaDatabase database, int cfgId, out TASK_CFG_DATA cfgData)
        {
            cfgData = new TASK_CFG_DATA();
            return FillTaskConfigDataFromRow(database.ExecuteRow("LD_TASK_CONFIG", cfgId), ref cfgData);
        }

        /// <summary>
        /// The id of the configuration of that name under the named executable, or 0.
        /// </summary>
        public static int FindTaskConfigurationByName(CyviViaDatabase database, string name, string scheduleExeName)
        {
            return database.ExecuteScalarP("SELECT c.LD_TASK_CONFIG_IDN FROM LD_TASK_CONFIG c, LD_SCHEDULE_EXE e WHERE c.LD_SCHEDULE_EXE_IDN = e.LD_SCHEDULE_EXE_IDN AND c.CFG_NAME = ? AND e.EXE_NAME = ?", name, scheduleExeName);
        }

        public static bool FillTaskConfigDataFromRow(DataRow row, ref TASK_CFG_DATA cfgData)
        {
            if (row == null)
            {
                return false;
            }

            cfgData.cfgid = Convert.ToInt32(row["LD_TASK_CONFIG_IDN"]);
            cfgData.exeid = Convert.ToInt32(row["LD_SCHEDULE_EXE_IDN"]);
            cfgData.szCfgName = Convert.ToString(row["CFG_NAME"]).Trim();
            cfgData.sParams = row["CFG_PARAMS"] as byte[];
            return true;
        }

        /// <summary>
        /// The configuration of the task, or 0.
        /// </summary>
        public static int GetFromTask(CyviViaDatabase database, int taskId)
        {
            return database.ExecuteScalarP("SELECT LD_TASK_CONFIG_IDN FROM LD_TASK WHERE LD_TASK_IDN = ?", taskId);
        }

        public static void Delete(CyviViaDatabase database, int cfgId)
        {
            database.ExecuteDelete("LD_TASK_CONFIG", cfgId);
        }
    }
}
