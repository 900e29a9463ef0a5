/*
 * Exposes task and machine completion operations to COM clients through the ITaskCompletion
 * interface. Each call opens a fresh CyviViaDatabase in a using block, so the connection is
 * disposed when the call returns. Most methods create a new TaskApi and forward to its Inner
 * methods. The script-task search instead shares a TaskApi kept by ThreadTaskApi:
 * FindFirstIncompleteScriptTask must run before FindNextIncompleteScriptTask, and the object is
 * released once a search finds nothing. UpdateTaskStatus derives the overall task status from
 * machine counts.
 */
using System;
using System.Data.OleDb;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Windows;


namespace CyviVia.ManagementSuite.Database
{
    /// <summary>
    /// Task API
    /// </summary>
    [ComVisible(true)]
    [Guid("34E1D30F-7D65-4759-8509-CFDC3C48A4CC")]
    [ClassInterface(ClassInterfaceType.None)]    
    public class TaskCompletion : ITaskCompletion
    {
        /// <summary>
        /// Task API methods
        /// </summary>
        private ThreadTaskApi _taskApis = new ThreadTaskApi();                      

        /// <summary>
        /// Default constructor
        /// </summary>
        public TaskCompletion()
        {            
        }
        /// <summary>
        /// called by agent to have the database update the record based on the disc info
        /// </summary>
        /// <param name="discoveryInfo">Discovery data about a node</param>
        /// <param name="errRet">Output parameter for api error code</param>
        /// <returns></returns>
        [MTAThread]
        public int FindAndUpdateMachine(DISCOVERY_DATA discoveryInfo, out int errRet)
        {           
            // All exceptions are caught here, so the COM caller always gets a value: on success
            // errRet is 0, and on failure the result is -1 with errRet holding an error code.
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                try
                {
                    TaskApi taskApi = new TaskApi();
                    errRet = 0;
                    return taskApi.InnerFindAndUpdateMachine(database, discoveryInfo);
                }
                catch (Exception exp)
                {
                    // The full exception is logged first, because the caller receives only a
                    // numeric code.
                    ProcessException(exp);
                    // A reachable database gives 0x02000001, and an unreachable one gives
                    // 0x0200000C.
                    if ( database.CanAccess )
                    {
                        // access ok, something failed though
                        errRet = 0x02000001;    // TASKERROR_DB
                    }
                    else
                    {
                        // couldn't access the database for some reason
                        errRet = 0x0200000C;    // TASKERROR_OLEDB
                    }                    
                    return -1;
                }
            }             
        }
        /// <summary>
        /// Find the first provisioning package/script task that is incomplete
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="taskId"></param>
        /// <returns>true if found or false if not found</returns>
        [MTAThread]
        public bool FindFirstIncompleteScriptTask(int objid, out int taskId)
        {
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                // FindNextIncompleteScriptTask takes no database, so later calls depend on the
                // state this shared TaskApi gathers here.
                if (_taskApis.Get().InnerFindFirstIncompleteScriptTask(database, objid, out taskId))
                {
                    return true;
                }

                // Released only when nothing is found; after a hit the object is kept for the
                // following FindNext calls.
                _taskApis.Release();
                // Out parameters must be assigned before returning; 0 marks "none".
                taskId = 0;                 // Not found
                return false;
            }     
        }

        /// <summary>
        /// Finds the next provisioning package/script task that is incomplete        
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns>true if found or false if not found</returns>
        [MTAThread]
        public bool FindNextIncompleteScriptTask(out int taskId)
        {
            // Must follow a successful FindFirstIncompleteScriptTask on the same ThreadTaskApi.
            if (_taskApis.Get().FindNextIncompleteScriptTask(out taskId))
            {
                return true ;
            }

            // Ends the search, so any new search has to start again with
            // FindFirstIncompleteScriptTask.
            _taskApis.Release();

            taskId = 0;                 // Not found
            return false;            
        }       
        /// <summary>
        /// called by the agent to get information about the task, configuration
        /// </summary>
        /// <param name="taskid">the task id</param>
        /// <param name="objid"></param>
        /// <param name="taskData">Task information (out)</param>
        /// <param name="cfgData">Configuration information (out)</param>
        /// <param name="snapinData">Snapin information (out)</param>
        /// <param name="macData">Machine data (out)</param>
        /// <returns>true if successful else false</returns>
        [MTAThread]
        public bool GetTaskTargetedMachineData(int taskid, int objid, out TASK_DATA taskData, out TASK_CFG_DATA cfgData, out SNAPIN_DATA snapinData, out MACHINE_DATA macData)
        {
            // Chained lookups run task, then its cfgid to the configuration, then its exeid to the
            // snapin, then machine data. The chain stops at the first failure, returns false, and
            // fills the remaining out structs with defaults because C# requires every out
            // parameter to be assigned.
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                TaskApi taskApi = new TaskApi();

                if (!taskApi.InnerFindTask(database, taskid, out taskData))
                {
                    cfgData = new TASK_CFG_DATA();
                    snapinData = new SNAPIN_DATA();
                    macData = new MACHINE_DATA();
                    return false;
                }                

                if (!taskApi.InnerFindTaskConfiguration(database, taskData.cfgid, out cfgData))
                {
                    snapinData = new SNAPIN_DATA();
                    macData = new MACHINE_DATA();
                    return false;
                }
                               
                if ( !taskApi.InnerFindSnapinWithExeId(database, cfgData.exeid, out snapinData))
                {
                    macData = new MACHINE_DATA();
                    return false;
                }

                // The result is that of the last lookup, since the earlier ones have all succeeded
                // by this point.
                return taskApi.InnerGetTaskMachineData(database, taskid, objid, out macData);
            }                    
        }

        /// <summary>
        /// this is called from the task processor when the agent is done doing the file
        /// transfer and needs to update the status, return code for the machine.
        /// It also passes the bWokeUp to true if the machine was asleep when we got the node.
        /// </summary>
        /// <param name="taskid">the task id</param>
        /// <param name="objId"></param>
        /// <param name="status">the task status</param>
        /// <param name="retCode">the exit code from the task being run on the agent</param>
        /// <param name="wokeUp">bool</param>
        /// <returns>true if successful else false</returns>
        [MTAThread]
        public bool SetTaskMachineStatusWithObjid(int taskid, int objId, int status, int retCode, int wokeUp)
        {
            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                TaskApi taskApi = new TaskApi();                
                // Status, return code and wokeUp are passed on unchanged as integers.
                return taskApi.InnerSetTaskMachineStatusWithObjid(database, taskid, objId, status, retCode, wokeUp);
            }                
        }   
        
        /// <summary>
        /// called by agent to set task stuff        
        /// </summary>
        /// <param name="taskid">the task id</param>
        /// <param name="iStatus">the status to set</param>
        /// <returns></returns>
        [MTAThread]
        public bool SetTaskStatus(int taskid, STATUS iStatus)
        {                     
            using( CyviViaDatabase database = CyviViaDatabase.GetFresh() )
            {
                TaskApi taskApi = new TaskApi();
                //no retry delay - UpdateTask - sets the status after completion
                return taskApi.InnerSetTaskStatusWithRetryDelay(database, taskid, iStatus, true, 0);
            }
        }
        
        /// <summary>
        /// updated the status when we want it to   
        /// </summary>
        /// <param name="taskid">the task id</param>
        /// <returns></returns>
        [MTAThread]
        public int UpdateTaskStatus(int taskid)
        {            
            int machines;
            int doneMachines;
            // INVALID is returned when no status write succeeds or when the counts fit none of the
            // cases below.
            STATUS status = STATUS.INVALID;

            using (CyviViaDatabase database = CyviViaDatabase.GetFresh())
            {
                TaskApi taskApi = new TaskApi();

                machines = taskApi.InnerGetMachinesInTaskCount(database, taskid);
                doneMachines = taskApi.InnerGetDoneMachinesInTaskCount(database, taskid);

                // Examples: 5 of 5 machines done gives DONEALL, 2 of 5 gives DONEPARTIAL, and 0 of
                // 5 gives DONENONE. A task with 0 machines counts as all done, and a done count
                // above the total writes nothing and returns INVALID.
                if (machines == doneMachines)
                {                    
                    // all done
                    if (taskApi.InnerSetTaskStatusWithRetryDelay(database, taskid, STATUS.DONEALL, false, 0))
                    {
                        // Recorded only when the write reports success, so the returned value
                        // reflects what was stored.
                        status = STATUS.DONEALL;
                    }
                }
                else if (doneMachines < machines)
                {
                    if (doneMachines > 0)
                    {                       
                        if ( taskApi.InnerSetTaskStatusWithRetryDelay(database, taskid, STATUS.DONEPARTIAL, false, 0) )
                        {
                            status = STATUS.DONEPARTIAL;
                        }
                    }
                    else
                    {                        
                        if (taskApi.InnerSetTaskStatusWithRetryDelay(database, taskid, STATUS.DONENONE, false, 0))
                        {
                            status = STATUS.DONENONE;
                        }                         
                    }                    
                }

                // Values are STATUS's: DONEALL 5, DONEPARTIAL 6, DONENONE 7 and INVALID 13.
                return (int) status;
            }
        }  
      
		/// <summary>
		/// Process a database related exception.
		/// </summary>
		/// <param name="exp"></param>
        protected void ProcessException(Exception exp)
        {
            // Logs the full exception text, including its stack trace, and does not rethrow.
            RollingLog.Log("Exception: {0}\n", exp.ToString());           
        }
    }
}
