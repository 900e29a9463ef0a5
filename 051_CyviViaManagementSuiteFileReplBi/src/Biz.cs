/*
 * Turns a behaviour number into a one-section deployment script and writes it to the core's script
 * directory under a timestamped name that never overwrites an existing file. It then registers the
 * script as a task for the given computer IDs. ID is fixed at its first read, so the script and
 * task built by one instance share a timestamp.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.CustomScripts;

namespace CyviVia.ManagementSuite.FileReplBiz
{
    public class Biz
    {
        /// <summary>
        /// The steps run in order, and the task ID comes from ScriptTask.Create; if the script
        /// write failed, an IOException is thrown and no task is created.
        /// </summary>
        public int CreateFileReplTask(int behaviorID, List<int> computers)
        {
            string screptcontent = GenerateScriptContent(behaviorID);
            string scriptname = CreateScript(screptcontent);
            if (string.IsNullOrEmpty(scriptname))
            {
                throw new IOException("The deployment script could not be written.");
            }
            return CreateRealTask(computers, scriptname);
        }

        protected string GenerateScriptContent(int behaviorID)
        {
            StringBuilder content = new StringBuilder();

            content.AppendLine("[MACHINES_WIN]");
            // For behaviorID 5, FileRepl.exe in the client directory is run with
            // ReplicationBehavior_5.xml.
            content.AppendFormat( "REMEXEC1=<qt/>%DALSALOR_CLIENT_DIR%\\FileRepl.exe<qt/> /agentbehavior=ReplicationBehavior_{0}.xml, STATUS", behaviorID );
            return content.ToString();
        }

        protected string CreateScript(string scriptContent)
        {
            string scriptname = string.Empty;
            // Any failure in finding the directory, picking a name or writing returns an empty
            // name instead of throwing.
            try
            {
                string scriptdir = GetScriptDir();
                scriptname = GetUniqScriptName(scriptdir);
                File.AppendAllText(scriptdir + "\\" + scriptname, scriptContent);
            }
            catch
            {
                scriptname = string.Empty;
            }

            return scriptname;
        }
         

        protected virtual string GetScriptDir()
        {
            return EScript.GetScriptDirectory(GetCoreName());
        }

        protected string GetUniqScriptName(string scriptDir)
        {
            string scriptname = string.Empty;
            // Probes FileRepl_<ID>.ini, then FileRepl_<ID>(1).ini, (2) and so on, and returns the
            // first name with no existing file.
            string temp = prefixFileReplScript + ID;
            if (!File.Exists(scriptDir + "\\" + temp + ".ini"))
            {
                scriptname = temp + ".ini";
            }
            else
            {
                int index = 1;
                while (true)
                {
                    string name = temp + "(" + index.ToString() + ")";
                    if (!File.Exists(scriptDir + "\\" + name + ".ini"))
                    {
                        scriptname = name + ".ini";
                        break;
                    }
                    ++index;
                }
            }

            return scriptname;
        }

        string GetCoreName()
        {
            return CyviViaDatabase.Get().CoreName;
        }

        protected int CreateRealTask(List<int> computers, string scriptName)
        {
            // A null or empty list gives an empty string; [12, 40] gives "12,40".
            string machineList = computers == null || 0 == computers.Count ? 
                string.Empty : string.Join(",", computers.Select(x => x.ToString()).ToArray());
            // The task name drops any "(n)" suffix the script file received.
            string taskName = prefixFileReplScript + ID;
            int taskID = ScriptTask.Create(
                taskName, scriptName, GetAdministratorUserId(), machineList);
            return taskID;
        }

        public bool ScheduleTaskToStartNow(int taskID)
        {
            bool result = false;
            // Any exception makes the result false; true means both the modify and the status
            // change completed.
            try
            {
                CyviViaDatabase db = CyviViaDatabase.Get();
                TASK_DATA taskData = Task.Find(db, taskID);
                taskData.taskid = taskID;
                // Next start becomes now as a time_t, and retries, last status and week and day
                // flags are cleared before writing back.
                taskData.timeNextStart = CyviVia.ManagementSuite.Database.Database.DateTimeToTimeT(DateTime.Now);
                taskData.rescheduleType = 2;
                taskData.maxRetries = 0;
                taskData.lastStatus = 0;
                taskData.weekFlags = 0;
                taskData.dayFlags = 0;
                Task.Modify(db, taskData);
                Task.SetTaskStatus(db, taskID, CyviVia.ManagementSuite.Database.STATUS.STATUS_ACTIVE, false, 0); 
                result = true;
            }
            catch
            {
            }
            return result;
        }

        int GetAdministratorUserId()
        {
            return 3;
        }

        string _guid = string.Empty;
        public string ID
        {
            get
            {
                // Second resolution, so instances created in the same second share an ID.
                if (string.Empty == _guid)
                {
                    _guid = System.DateTime.Now.ToString("yyyyMMddHHmmss");
                }
                return _guid;
            }
        }
        const string prefixFileReplScript = "FileRepl_";        
        const string prefixResetTask = "FileRepl_";
    }
}
