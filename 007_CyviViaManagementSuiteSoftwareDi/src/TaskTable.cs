/*
 * Wraps the data-layer TaskTable for one console user and turns task rows into Task objects for
 * the console. Listing runs Get or GetTasksByType, then FillTaskTable, then IsValidFilteredTask,
 * which checks the user's rights for the task's snapin and the requested TaskType. CreateTask then
 * picks SoftwareDistributionTask or a plain Task by comparing the config's exe id with the
 * software distribution snapin's id. The filled _tasks dictionary belongs to each instance and is
 * filled only once, while the task-configuration and snapin caches are static and shared by every
 * instance. Targeting checks keep each task to one kind of target, and ScheduleCustomScript
 * creates a configuration on demand before adding the task.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Web.Services.Protocols;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SmtpEmail;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.APM.Interfaces;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// <p><b>Description</b>
    ///
    /// <ul>
    /// <li>TaskTable is used to retrieve a collection of Task data from the database. The constructor
    /// will set the internal reference of which User will access the TaskTable (i.e. "MyTasks" and "Public Tasks"
    /// are mutually exclusive.
    /// <li>When a getter is called, an internal reference is set to the tasks retrieved from the database.
    /// </ul>
    ///
    /// <p><b>Usage</b> See Calling Module
    /// <ul>
    /// <li>TaskTable = new TaskTable(connectionString, consoleUserIdn)
    /// <li>Tasks = TaskTable.MyTasks
    /// </ul>
    /// </summary>
    public class TaskTable
    {
        /// <summary>
        /// Tasks loaded for this instance, keyed by task id. It stays null until FillTaskTable
        /// runs, and once set it is never reloaded, so later calls with another type, range or
        /// snapin get this same set back.
        /// </summary>
        protected HybridDictionary _tasks;

        /// <summary>
        /// Static, so one task-configuration cache keyed by config id is shared by all instances
        /// whatever their connection string; TaskConfigCache loads it lazily and ResetCaches
        /// replaces it.
        /// </summary>
        private static HybridDictionary _taskConfigCache;
        /// <summary>
        /// Static snapin cache keyed by exe id, shared by all instances; SnapinCache loads it
        /// lazily and ResetCaches replaces it.
        /// </summary>
        private static HybridDictionary _snapinCache;

        /// <summary>
        /// Data-layer object that holds the connection string and console user id; almost every
        /// method here delegates to it.
        /// </summary>
        protected CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable _taskTable = null;

        /// <summary>
        /// Zero means not yet looked up; see PublicUserID and TemplateUserID.
        /// </summary>
        protected int _publicUserId;
        protected int _templateUserId;

        /// <summary>
        /// Counts every task that passed the filter during FillTaskTable, including those outside
        /// the requested range, so it can be larger than the number of entries in _tasks.
        /// </summary>
        protected int _totalEntries;

        /// <summary>
        /// Exe id of the software distribution snapin, looked up once per instance by
        /// IsSoftwareDistribution; zero means not looked up yet.
        /// </summary>
        protected int _softwareDistributionSnapinId = 0;

        /// <summary>
        /// Contructor for TaskTable class
        /// </summary>
        /// <param name="connectionString">the user's directory</param>
        /// <param name="consoleUserIdn">the obj id of the User object who is using the Patch interface</param>
        public TaskTable(string connectionString, int consoleUserIdn)
        {
            try
            {
                _taskTable = new CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable(connectionString);
                _taskTable.ConsoleUserIdn = consoleUserIdn;
            }
            catch (Exception ex)
            {
                // A failure while creating the data-layer table or setting its user is handed to
                // FriendlyExceptionThrower.Throw instead of propagating as raised.
                FriendlyExceptionThrower.Throw(ex);
            }
        }

        /// <summary>
        /// Reload all the caches from the database.
        /// </summary>
        public void ResetCaches()
        {
            // Replaces both static caches at once, for every instance, using this instance's
            // connection string.
            _taskConfigCache = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable.GetTaskConfigurations(_taskTable.ConnectionString);
            _snapinCache = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable.GetSnapins(_taskTable.ConnectionString);
        }

        /// <summary>
        /// Update a task in the cache (remove it and re-add it).
        ///
        /// </summary>
        /// <param name="taskId">Task IDN</param>
        [Obsolete("Tasks are no longer cached, the TaskSummaries methods should be used for getting groups of tasks.", false)]
        public Task RefreshTaskInCache(int taskId)
        {
            // Removing first means AddTaskToCache always builds a fresh Task through CreateTask
            // instead of calling Update on the old one.
            RemoveTaskFromCache(taskId);
            return AddTaskToCache(taskId);
        }

        /// <summary>
        /// Add/update a task in the cache.
        /// </summary>
        /// <param name="taskId">Task IDN</param>
        [Obsolete("Tasks are no longer cached, the TaskSummaries methods should be used for getting groups of tasks.", false)]
        public Task AddTaskToCache(int taskId)
        {
            // An existing entry is refreshed in place with Update; a missing one is loaded from
            // the database through CreateTask(int).
            if (_tasks.Contains(taskId))
            {
                ((Task)_tasks[taskId]).Update();
            }
            else
            {
                _tasks[taskId] = CreateTask(taskId);
            }
            return (Task)_tasks[taskId];
        }

        /// <summary>
        /// Remove a task from the cache.
        /// </summary>
        /// <param name="taskId">Task IDN</param>
        [Obsolete("Tasks are no longer cached, the TaskSummaries methods should be used for getting groups of tasks.", false)]
        public void RemoveTaskFromCache(int taskId)
        {
            if (_tasks.Contains(taskId))
            {
                _tasks.Remove(taskId);
            }
        }

        /// <summary>
        /// Gets TaskConfig collection
        /// </summary>
        public HybridDictionary TaskConfigCache
        {
            get
            {
                //check cache, if null load up new cache
                if (_taskConfigCache == null)
                {
                    // Loaded on first access only; later reads return the same shared dictionary
                    // until ResetCaches replaces it.
                    _taskConfigCache = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable.GetTaskConfigurations(_taskTable.ConnectionString);
                }
                return _taskConfigCache;
            }
        }//end: TaskConfigCache (getter)

        /// <summary>
        /// Gets Snapin collection
        /// </summary>
        public HybridDictionary SnapinCache
        {
            get
            {
                //check cache, if null load up new cache
                if (_snapinCache == null)
                {
                    _snapinCache = CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskTable.GetSnapins(_taskTable.ConnectionString);
                }
                return _snapinCache;
            }
        }//end: SnapinCache (getter)

        /// <summary>
        /// Getter : ConsoleUserIdn
        /// </summary>
        public int ConsoleUserIdn
        {
            get
            {
                return _taskTable.ConsoleUserIdn;
            }
        } //end: ConsoleUserIdn (Getter)

        /// <summary>
        /// Getter : ConnectionString
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _taskTable.ConnectionString;
            }
        } //end: ConnectionString (Getter)

        /// <summary>
        /// Getter : DatabaseDateNow
        /// </summary>
        public DateTime DatabaseDateNow
        {
            get
            {
                return _taskTable.DatabaseDateNow;
            }
        } //end: DatabaseDateNow (Getter)

        /// <summary>
        /// Gets Total number of entries
        /// </summary>
        public int TotalEntries
        {
            get {return _totalEntries;}
        }

        /// <summary>
        /// Removes the non pull tasks from the passed array
        /// </summary>
        /// <param name="tasks">Tasks</param>
        /// <returns>Filtered tasks</returns>
        protected Task[] FilterPullTasks(Task[] tasks)
        {
            ArrayList pullPolicies = new ArrayList();

            foreach (Task task in tasks)
            {
                // Keeps only software distribution tasks whose delivery method is PULL or whose
                // IsPull returns true; any other Task subtype is dropped.
                if (task is SoftwareDistributionTask && (((SoftwareDistributionTask)task).DeliveryMethod.Type == DELIVERY_METHODS.PULL || task.IsPull()))
                {
                    pullPolicies.Add(task);
                }
            }

            return (Task[])pullPolicies.ToArray(typeof(Task));
        }
        /// <summary>
        /// Getter for all policies
        /// </summary>
        public Task[] AllPolicies
        {
            get
            {
                // AllTasks goes through the once-only fill, so the policies are taken from
                // whatever set this instance's first listing call loaded.
                return FilterPullTasks(AllTasks);
            }
        }

        /// <summary>
        /// Reads every task in the database, not the rights-filtered _tasks set, keeps those with
        /// STATUS_ACTIVE and builds each one through CreateTask.
        /// </summary>
        public Task[] AllActivePolicies()
        {
            ArrayList result = new ArrayList();
            System.Collections.Generic.List<Exportable> allTasks = Exportable.EnumerateInDB(typeof(ETask));
            foreach (ETask task in allTasks)
            {
                if (STATUS.STATUS_ACTIVE == task.taskStatus)
                {
                    result.Add(CreateTask(task));
                }
            }
            return (Task[])result.ToArray(typeof(Task));
        }
        /// <summary>
        /// Getter method : MyTasks
        /// </summary>
        public Task[] MyTasks
        {
            get
            {
                return this.Get(TaskType.MyTasks);
            }
        } //end: getMyTasks (Getter)

        /// <summary>
        /// Getter method : AllTasks
        /// </summary>
        public Task[] AllTasks
        {
            get
            {
                return this.Get(TaskType.AllTasks);
            }
        } //end: getAllTasks (Getter)

        /// <summary>
        /// Getter method : PublicTasks
        /// </summary>
        public Task[] PublicTasks
        {
            get
            {
                return this.Get(TaskType.PublicTasks);
            }
        } //end: getPublicTasks (Getter)

        /// <summary>
        /// Getter method : UserTasks
        /// </summary>
        public Task[] UserTasks
        {
            get
            {
                // Uses the same test as MyTasks in IsValidFilteredTask: the task's consoleuserid
                // equals the current user.
                return this.Get(TaskType.UserTasks);
            }
        } //end: getUserTasks (Getter)

        /// <summary>
        /// Getter method : PublicUserID
        /// </summary>
        public int PublicUserID
        {
            get
            {
                // Kept after the first non-zero result; a lookup that returns zero is repeated on
                // every access. TemplateUserID follows the same rule.
                if (_publicUserId == 0)
                {
                    _publicUserId = CyviVia.ManagementSuite.SoftwareDistribution.Data.User.GetPublicUserId();
                }
                return _publicUserId;
            }
        } //end: PublicUserID (Getter)

        /// <summary>
        /// Getter method : TemplateUserID
        /// </summary>
        public int TemplateUserID
        {
            get
            {
                if (_templateUserId == 0)
                {
                    _templateUserId = CyviVia.ManagementSuite.SoftwareDistribution.Data.User.GetTemplateUserId();
                }
                return _templateUserId;
            }
        } //end: TemplateUserID (Getter)

        /// <summary>
        /// Add a dynamic query to a task - this will target the LDAP objects that match the query
        /// </summary>
        /// <param name="taskId">Task ID</param>
        /// <param name="ldapQueryIdToAdd">LDAP query to add to the task</param>
        public void AddLdapQueryToTask(int taskId, int ldapQueryIdToAdd)
        {
            _taskTable.AddLdapQueryToTask(taskId, ldapQueryIdToAdd);
        }

        /// <summary>
        /// Add LDAP objects to a task
        /// </summary>
        /// <param name="sourceTypeSingleTarget">Source type to assign to the LDAP objects: Static task, LDAP query, etc</param>
        /// <param name="taskId">Task to add the objects to</param>
        /// <param name="ldapObjectIdsToAdd">Objects to add to the task</param>
        public void AddLdapObjectsToTask(int sourceTypeSingleTarget, int taskId, int[] ldapObjectIdsToAdd)
        {
            // MACMETHOD_SINGLETARGET and 0 fill the data layer's method and source-id arguments,
            // so these objects are added as single-target entries with source id 0.
            _taskTable.AddLdapObjectsToTask(sourceTypeSingleTarget, taskId, ldapObjectIdsToAdd, (int)MACMETHOD.MACMETHOD_SINGLETARGET, 0);
        }

        /// <summary>
        /// Add the given machines to the task
        /// </summary>
        /// <param name="taskId">The task that we want to update</param>
        /// <param name="objIds">The array of IDs that we are going to add to the task</param>
        public void AddMachinesToTask(int taskId, int[] objIds)
        {
            // Passes MACMETHOD_SINGLETARGET and source id 0; the four-argument overload below
            // passes (int)sourceType and sourceIdn in these positions.
            _taskTable.AddMachinesToTask(taskId, objIds, (int)MACMETHOD.MACMETHOD_SINGLETARGET, 0);
        }

        /// <summary>
        /// Add the given machines to the task
        /// </summary>
        /// <param name="taskId">The task that we want to update</param>
        /// <param name="objIds">The array of IDs that we are going to add to the task</param>
        /// <param name="sourceType">The source type for the machines added</param>
        /// <param name="sourceIdn">The ID of the source (DB query, LDAP object etc)</param>
        public void AddMachinesToTask(int taskId, int[] objIds, SourceType sourceType, int sourceIdn)
        {
            _taskTable.AddMachinesToTask(taskId, objIds, (int)sourceType, sourceIdn);
        }

        /// <summary>
        /// Remove any machines that were resolved from a static target
        /// </summary>
        /// <param name="taskId">The task that we want to update</param>
        public void DeleteNonLdapResolvedMachines(int taskId)
        {
            _taskTable.DeleteNonLdapResolvedMachines(taskId);
        }

        /// <summary>
        /// Find a configuration with the given name and schedule exe name, return its ID.
        /// </summary>
        /// <param name="cfgName">The configuration name</param>
        /// <param name="scheduleExeName">The schedule exe name (The "exe" is a config for something like SWD or Inventory Scan)</param>
        /// <returns>The ID of the <c>TaskConfiguration</c></returns>
        public int FindTaskConfigurationByName(string cfgName, string scheduleExeName)
        {
            return _taskTable.FindTaskConfigurationByName(cfgName, scheduleExeName);
        }

        /// <summary>
        /// Find the task configuration with the given id and return its data in the pass-by-reference param.
        /// </summary>
        ///
        /// <param name="cfgId">The configuration Idn</param>
        /// <param name="cfgData">The configuration data</param>
        /// <returns>true if found</returns>
        public bool FindTaskConfiguration(int cfgId,out TASK_CFG_DATA cfgData)
        {
          // HybridDictionary returns null for a missing key, so a miss falls back to the database;
          // the row found there is not added to the cache.
          if(TaskConfigCache[cfgId]==null)
              return _taskTable.FindTaskConfiguration(cfgId, out cfgData);
          else
          {
            cfgData = (TASK_CFG_DATA)TaskConfigCache[cfgId];
            return true;
          }
        }

        /// <summary>
        /// Add a task configuration with the given data.
        /// </summary>
        /// <param name="data">The configuration data</param>
        /// <returns>the ID of the new task configuration</returns>
        public int AddTaskConfiguration(CyviVia.ManagementSuite.Database.TASK_CFG_DATA data)
        {
          // The new id is put into the shared static cache so later FindTaskConfiguration calls
          // skip the database; an id that is already cached keeps its existing entry.
          int retVal = _taskTable.AddTaskConfiguration(data);

          if(!TaskConfigCache.Contains(retVal))
            TaskConfigCache.Add(retVal, data);

          return retVal;
        }

        /// <summary>
        /// Get a count of any LDAP Objects in the given task
        /// </summary>
        /// <param name="taskId">The task to check</param>
        /// <returns>The number of LDAP Objects in the task</returns>
        public int GetLdapObjectsInTaskCount(int taskId)
        {
            return _taskTable.GetLdapObjectsInTaskCount(taskId);
        }

        /// <summary>
        /// Get a count of any Machines that are in the given state in the given task
        /// </summary>
        /// <param name="taskId">The task to check</param>
        /// <param name="macStatus">The status to check for on the machines</param>
        /// <returns>The number of machines in the task with the given state</returns>
        public int GetMachineCountByStatus(int taskId, MACSTATUS[] macStatus)
        {
            return _taskTable.GetMachineCountByStatus(taskId, macStatus);
        }

        /// <summary>
        /// Get a count of any Machines that are in the given state in the given task
        /// </summary>
        /// <param name="taskId">The task to check</param>
        /// <param name="macStatus">The status to check for on the machines</param>
        /// <returns>The number of machines in the task with the given state</returns>
        public int GetMachineCountByStatus(int taskId, MACSTATUS macStatus)
        {
            // Wraps the single status in a one-element array and uses the array overload.
            return _taskTable.GetMachineCountByStatus(taskId, new MACSTATUS[] {macStatus});
        }

        /// <summary>
        /// Get a count of the machines in the given task
        /// </summary>
        /// <param name="taskId">The task to check</param>
        /// <returns>The number of machines in the task</returns>
        public int GetMachinesInTaskCount(int taskId)
        {
            return _taskTable.GetMachinesInTaskCount(taskId);
        }

        /// <summary>
        /// Remove the given LDAP object from the task.
        /// </summary>
        /// <param name="taskId">The task to remove the object from</param>
        /// <param name="apmPolicyUserId">The LDAP object to remove from the task</param>
        public void RemoveLdapObjectFromTask(int taskId, int apmPolicyUserId)
        {
            _taskTable.RemoveLdapObjectFromTask(taskId, apmPolicyUserId);
        }

        /// <summary>
        /// Get a list of machines pertaining to the given taskId
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns>An Array of machines connected to the taskID</returns>
        /// <exception cref="CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskNotFoundException">Thrown if task not found</exception>
        public MACHINE_DATA[] GetMachines(int taskId)
        {
            try
            {
                return _taskTable.GetMachines(taskId);
            }
            catch (CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskNotFoundException exc)
            {
                // Translates the data-layer TaskNotFoundException into the business-layer one,
                // keeping its task id.
                throw new TaskNotFoundException(exc.TaskId);
            }
        }

        /// <summary>
        /// Get a list of machines pertaining to the given taskId
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns>An Array of machines connected to the taskID</returns>
        /// <exception cref="CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskNotFoundException">Thrown if task not found</exception>
        public MACHINE_DATA[] GetSingleTargetMachines(int taskId)
        {
            try
            {
                return _taskTable.GetSingleTargetMachines(taskId, (int)MACMETHOD.MACMETHOD_SINGLETARGET);
            }
            catch (CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskNotFoundException exc)
            {
                throw new TaskNotFoundException(exc.TaskId);
            }
        }

        /// <summary>
        /// Get the LDAP objects that are targeted by the given task.
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns>An Array of machines connected to the taskID</returns>
        /// <exception cref="CyviVia.ManagementSuite.SoftwareDistribution.Business.TaskNotFoundException">Thrown if task not found</exception>
        public MACHINE_DATA[] GetLdapSingleTargetMachines(int taskId)
        {
            try
            {
                return _taskTable.GetLdapSingleTargetMachines(taskId, (int)MACMETHOD.MACMETHOD_SINGLETARGET);
            }
            catch (CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskNotFoundException exc)
            {
                throw new TaskNotFoundException(exc.TaskId);
            }
        }

        public void FindSnapinWithExeId(int exeId, out CyviVia.ManagementSuite.Database.SNAPIN_DATA snapinData)
        {
            // Same cache-or-database pattern as FindTaskConfiguration: a miss reads the database
            // and leaves the cache unchanged.
            if (SnapinCache[exeId]==null)
            {
                _taskTable.FindSnapinWithExeId(exeId, out snapinData);
            }
            else
            {
                snapinData = (CyviVia.ManagementSuite.Database.SNAPIN_DATA)SnapinCache[exeId];
            }

        }

        /// <summary>
        /// Get the status of the task, based on the state of the machines
        /// </summary>
        /// <param name="taskId">The IDN of the task to check</param>
        /// <returns>The status of the task, based on the state of the machines</returns>
        public STATUS TaskStatusBasedOnMachines(int taskId)
        {
            return _taskTable.TaskStatusBasedOnMachines(taskId);
        }

        /// <summary>
        /// Tell the agent to cancel all machines, possibly update the tasks status based on its machines
        /// </summary>
        /// <param name="taskid">Task idn to cancel</param>
        public void CancelTask(int taskid)
        {
            _taskTable.CancelTask(taskid);
        }


        /// <summary>
        /// Update a task with the given ETask data.
        /// </summary>
        /// <param name="taskData"></param>
        public void ModifyTask(ETask taskData)
        {
            _taskTable.ModifyTask(taskData);
        }

        /// <summary>
        /// Remove machine with given objid from task.
        /// </summary>
        /// <param name="taskid"></param>
        /// <param name="objid"></param>
        public void RemoveMachineFromTaskWithObjid(int taskid, int objid)
        {
            _taskTable.RemoveMachineFromTaskWithObjid(taskid, objid);
        }

        /// <summary>
        ///  Remove all machines from MachineTasks table with given taskId.
        /// </summary>
        /// <param name="taskId"></param>
        public void RemoveMachinesFromTask(int taskId)
        {
            _taskTable.RemoveMachinesFromTask(taskId);
        }

        public int AddTask(ETask taskData)
        {
            return _taskTable.AddTask(taskData);
        }

        /// <summary>
        /// Get the data for a task from the database
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns>The data for the task</returns>
        public ETask FindTask(int taskId)
        {
          try
          {
            return _taskTable.FindTask(taskId);
          }
          catch (CyviVia.ManagementSuite.SoftwareDistribution.Data.TaskNotFoundException)
          {
            // Rethrows as the business-layer exception using the requested id. The CanTarget
            // methods below call _taskTable.FindTask directly, so they receive the data-layer
            // exception instead.
            throw (new TaskNotFoundException(taskId));
          }
        }

        /// <summary>
        /// Find out if there are machines or ldap objects targeted by the given task.
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        private bool HasMachineOrLdapObjectsTargeted(int taskId)
        {
            // Makes two database counts and returns true if their sum is positive. Example: 0
            // machines and 2 LDAP objects give 2 > 0, so the result is true.
            return (GetMachinesInTaskCount(taskId) + GetLdapObjectsInTaskCount(taskId)) > 0;
        }

        /// <summary>
        /// Determines wether or not this task can target a db query or not
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetDbQuery(int taskId)
        {
            // A task may use only one kind of target. A DB query is refused once an LDAP query, a
            // device group, a machine or an LDAP object is present; the next two methods apply the
            // same rule to LDAP queries and device groups.
            ETask taskData = _taskTable.FindTask(taskId);

            if (taskData.HasLdapQueryTarget || taskData.HasDeviceGroupTarget || this.HasMachineOrLdapObjectsTargeted(taskId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines wether or not this task can target a LDAP query or not
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetLdapQuery(int taskId)
        {
            ETask taskData = _taskTable.FindTask(taskId);

            if (taskData.HasDbQueryTarget || taskData.HasDeviceGroupTarget || this.HasMachineOrLdapObjectsTargeted(taskId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines wether or not this task can target a device group or not
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetDeviceGroup(int taskId)
        {
            ETask taskData = _taskTable.FindTask(taskId);

            if (taskData.HasDbQueryTarget || taskData.HasLdapQueryTarget || this.HasMachineOrLdapObjectsTargeted(taskId))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Determines whether or not this task can target machines or ldap objects
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetStaticTargets(int taskId)
        {
            ETask taskData = _taskTable.FindTask(taskId);

            // Static targets are allowed whenever no query or device group is set, whatever
            // machines or LDAP objects are already attached.
            if (taskData.HasDbQueryTarget || taskData.HasLdapQueryTarget || taskData.HasDeviceGroupTarget)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Determines wether or not this task can target machines or not
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetMachines(int taskId)
        {
            ETask taskData = _taskTable.FindTask(taskId);

            if (taskData.HasDbQueryTarget || taskData.HasDeviceGroupTarget || taskData.HasLdapQueryTarget)
            {
                return false;
            }

            // Any LDAP object blocks direct machine targets. Example: 0 LDAP objects and 5
            // machines return true; 1 LDAP object returns false.
            int iNumLdapObjects = _taskTable.GetLdapObjectsInTaskCount(taskId);

            if (iNumLdapObjects > 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Determines wther or not this task can target ldap objects or not
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns> True or FALSE</returns>
        public bool CanTargetLdapObjects(int taskId)
        {
            ETask taskData = _taskTable.FindTask(taskId);

            if (taskData.HasDbQueryTarget || taskData.HasDeviceGroupTarget || taskData.HasLdapQueryTarget)
            {
                return false;
            }
            //check for static machines
            int iNumLdapObjects = _taskTable.GetLdapObjectsInTaskCount(taskId);
            int iNumMachines = _taskTable.GetMachinesInTaskCount(taskId);
            // Machines on their own block LDAP objects, but machines alongside at least one LDAP
            // object do not. Example: 3 machines and 0 LDAP objects return false; 3 machines and 1
            // LDAP object return true.
            if (iNumLdapObjects == 0 && iNumMachines > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete a task using the given ID
        /// </summary>
        /// <param name="id">The ID of the task to delete</param>
        public void DeleteTask(int id)
        {
            // A Task is built from the id so its activity and cancel ability can be checked before
            // anything is deleted.
            Task task = new Task(id, _taskTable.ConnectionString, _taskTable.ConsoleUserIdn);

            // Active tasks are never deleted; the exception type tells the caller whether
            // cancelling first is possible.
            if (task.IsActive())
            {
                if (task.CanCancel)
                {
                    throw(new CantDeleteActiveTask());
                }
                else
                {
                    throw(new CantDeleteActiveTaskNoCancel());
                }
            }

            task.Delete();
        }

        /// <summary>
        /// Get the given task without checking the snapin id, useful for handling multiple snapins.
        /// </summary>
        /// <param name="taskId">The taskId</param>
        /// <returns></returns>
        public Task GetSoftwareDistributionTask(int taskId)
        {
            // Builds a SoftwareDistributionTask without checking the task's snapin, unlike
            // CreateTask.
            return new SoftwareDistributionTask(taskId, ConnectionString, ConsoleUserIdn);
        }

        public bool IsSoftwareDistributionTask(int taskId)
        {
            ETask taskData = FindTask(taskId);
            return IsSoftwareDistribution(taskData.cfgid);
        }

        public bool IsSoftwareDistribution(int taskConfigId)
        {
            TASK_CFG_DATA cfgData;
            // A config that is neither cached nor in the database raises a plain Exception that
            // names the config id.
            if ( !FindTaskConfiguration(taskConfigId, out cfgData) )
                throw new Exception("Could not find task configuration, taskConfigId: " + taskConfigId);

            if ( _softwareDistributionSnapinId == 0 )
            {
                // The snapin is looked up by name once per instance and its exe id kept in
                // _softwareDistributionSnapinId.
                SNAPIN_DATA snapinData = _taskTable.FindSnapin(ScheduleExe.SoftwareDistributionExeName);
                _softwareDistributionSnapinId = snapinData.exeid;
            }

            // Example: if the snapin lookup gave exeid 7, a config with exeid 7 is software
            // distribution and one with exeid 3 is not.
            return cfgData.exeid == _softwareDistributionSnapinId;
        }

        /// <summary>
        /// Get the given task.
        /// </summary>
        /// <param name="taskId">The taskId for the task</param>
        /// <returns></returns>
        public Task GetTask(int taskId)
        {
            return new Task(taskId, ConnectionString, ConsoleUserIdn);
        }

        /// <summary>
        /// Create a task instance, which might be software distribution for custom script or another type.
        /// </summary>
        /// <param name="taskData"></param>
        /// <returns></returns>
        protected Task CreateTask(ETask taskData)
        {
            Task newTask = null;
            // Software distribution configs go through SoftwareDistributionTask.FromTaskData;
            // every other config goes through Task.GetTaskFromData.
            if ( IsSoftwareDistribution(taskData.cfgid) )
                newTask = SoftwareDistributionTask.FromTaskData(taskData, ConnectionString, ConsoleUserIdn);
            else
                newTask = Task.GetTaskFromData(taskData, ConnectionString, ConsoleUserIdn);
            return newTask;
        }

        /// <summary>
        /// Figure out what kind of task this id represents and return that type of Task.
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        protected Task CreateTask(int taskId)
        {
            // Loads the row by id, then uses the ETask overload so the same type choice applies.
            ETask taskData = (ETask)ETask.LoadFromDB(typeof(ETask),taskId);
            return CreateTask(taskData);
        }

        /// <summary>
        /// Run query against the database and store the tasks found in the Tasks hashtable.
        ///
        /// </summary>
        /// <param name="exeName">The name of the snapin</param>
        /// <param name="scriptType">The type of script (desktop monitor, security script etc)</param>
        /// <param name="startIndex">Start of range to pull</param>
        /// <param name="endIndex">End of range to pull</param>
        /// <param name="type">The filter type to use when loading tasks</param>
        /// <param name="user"></param>
        protected void FillTaskTable(string exeName,CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType scriptType,int startIndex, int endIndex, TaskType type, User user)
        {
            // Runs only on the first call for this instance; later calls leave _tasks and
            // _totalEntries as they are, whatever type, range or snapin they pass.
            if(_tasks==null)
            {
                _tasks=new HybridDictionary();
                System.Collections.Generic.List<ETask> tasks = _taskTable.Get(exeName,scriptType);

                // Set up default values if none were specified
                if(startIndex==-1 &&endIndex==-1)
                {
                    // -1 for both indexes means the whole filtered list. endIndex is exclusive,
                    // and tasks.Count is at least the number of filtered positions, so every
                    // position is covered.
                    startIndex = 0;
                    endIndex = tasks.Count;
                }
                // Check range validity
                if(startIndex<0 || endIndex<0 || endIndex<startIndex)
                {
                    // Any other negative index, or an end before the start, throws here.
                    throw(new System.IndexOutOfRangeException());
                }

                // Iterate through the collection, filter the types, and store the
                // requested range
                foreach (CyviVia.ManagementSuite.Data.ETask tdata in tasks)
                {
                    if (IsValidFilteredTask(type,user,tdata))
                    {
                        // Positions count only tasks that passed the filter. Example: startIndex
                        // 10 and endIndex 20 create Task objects for filtered positions 10 to 19,
                        // while _totalEntries still counts every match.
                        if(_totalEntries>=startIndex && _totalEntries<endIndex)
                            _tasks[tdata.taskid]=CreateTask(tdata);

                        _totalEntries++;
                    }
                }
            }

        }

        /// <summary>
        /// Gets an array of tasks who are owned by this user.
        /// </summary>
        /// <param name="consoleUserId">The user id</param>
        /// <returns>an array of tasks owned by the user</returns>
        public Task[] GetUsersTasks(int consoleUserId)
        {
            ArrayList tasks = new ArrayList();
            // Precondition: a listing call must already have filled _tasks; only tasks from that
            // fill are checked against OwnerId.
            foreach (Task task in _tasks.Values)
            {
                if (task.OwnerId == consoleUserId)
                {
                    tasks.Add(task);
                }
            }
            return (Task[]) tasks.ToArray(typeof(Task));
        }

        /// <summary>
        /// Passing -1 and -1 asks FillTaskTable for the whole filtered list.
        /// </summary>
        public Task[] GetTasksByType(TaskType type, string scheduleExeName, CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType scriptType)
        {
            return this.GetTasksByType(type, scheduleExeName, scriptType, -1, -1);
        }

        /// <summary>
        /// Main factory method for tasks.  Gets tasks based on properties, start, and end index;
        /// </summary>
        /// <param name="type">TaskType we want</param>
        /// <param name="scheduleExeName">The name of the snapin</param>
        /// <param name="scriptType">The type of script (desktop monitor, security script etc)</param>
        /// <param name="startIndex">Start of range</param>
        /// <param name="endIndex">End of range</param>
        /// <returns>An array of tasks</returns>
        public Task[] GetTasksByType(TaskType type, string scheduleExeName, CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType scriptType, int startIndex, int endIndex)
        {
            Task[] returnTasks = null;
            try
            {
                // This User, built from the console user id, drives the rights checks in
                // IsValidFilteredTask.
                User user = new User(_taskTable.ConsoleUserIdn);

                FillTaskTable(scheduleExeName, scriptType, startIndex, endIndex, type,user);

                //now populate our array
                ArrayList returnArray = new ArrayList();
                // Copies out everything in _tasks, which after the first fill holds only the
                // requested range.
                foreach (Task tempTask in _tasks.Values)
                {
                    returnArray.Add(tempTask);
                }
                returnTasks = (Task[]) returnArray.ToArray(typeof(Task));

            }
            catch (Exception e)
            {
                // Failures go to FriendlyExceptionThrower.Throw; if that call returns, this method
                // returns null.
                FriendlyExceptionThrower.Throw(e);
            }
            return returnTasks;
        }

        private string GetSnapinNameForTask(ETask tdata)
        {
            TASK_CFG_DATA cfgData;
            if (!FindTaskConfiguration(tdata.cfgid,out cfgData))
            {
                return "";
            }

            SNAPIN_DATA si;
            FindSnapinWithExeId(cfgData.exeid,out si);
            return si.szSnapinName;
        }

        private bool UserHasRightsToThisTask(User user,ETask tdata, string strSnapinName)
        {
            // Admins and the task's owner (OwnerID) can see every task; other users need rights
            // that depend on the snapin that runs the task.
            if (user.HasAdminRights())
                return true;
            else if (_taskTable.ConsoleUserIdn == tdata.OwnerID)
                return true;

            // Software distribution tasks need distribution or distribution configuration rights.
            // The other named snapins accept the rights listed in each branch, and inventory-only
            // rights are accepted for device discovery, custom and patch tasks.
            if (string.Compare(strSnapinName,ScheduleExe.SoftwareDistributionExeName)==0)// Swd task
            {

                return user.HasDistributionOrDistributionConfigurationRight();
            }
            else if (string.Compare(strSnapinName,ScheduleExe.UDDExeName)==0)// UDD/DDT task
            {

                if (user.HasDeviceDiscoveryRights() || user.HasInventoryOnlyRights())
                    return true;
                else
                    return false;

            }
            else if (string.Compare(strSnapinName,ScheduleExe.CustjobExeName)==0)// Custom Task
            {
                return (user.HasOSDRights() || user.HasDistributionOrDistributionConfigurationRight()|| user.HasInventoryOnlyRights() || user.HasPatchRights());
            }
            else if (string.Compare(strSnapinName,ScheduleExe.SecurityAndPatchManagerExeName)==0) // Patch Task
            {
                return (user.HasPatchRights()||user.HasInventoryOnlyRights());
            }
            // Tasks from a snapin that matches none of the names above are visible to every user.
            return true;
        }


        protected bool IsValidFilteredTask(TaskType type, User user,ETask tdata)
        {
            bool returnValue = false;

            // The snapin name is resolved once here and reused for both the rights check and the
            // AllPolicyTasks case.
            string strSnapinName = GetSnapinNameForTask(tdata);

            if (UserHasRightsToThisTask(user,tdata,strSnapinName))
            {
                switch (type)
                {
                    case TaskType.MyTasks:
                        // MyTasks and UserTasks apply the same test: the task's consoleuserid
                        // matches the current user.
                        if (_taskTable.ConsoleUserIdn == tdata.consoleuserid)
                        {
                            returnValue = true;
                        }
                        break;
                    case TaskType.AllTasks:
                        // AllTasks is the union of public tasks and the user's own tasks.
                        if ((System.Convert.ToBoolean(tdata.isPublic)) || (_taskTable.ConsoleUserIdn == tdata.consoleuserid))
                        {
                            returnValue = true;
                        }
                        break;
                    case TaskType.PublicTasks:
                        if (System.Convert.ToBoolean(tdata.isPublic))
                        {
                            returnValue = true;
                        }
                        break;
                    case TaskType.UserTasks:
                        if (_taskTable.ConsoleUserIdn == tdata.consoleuserid)
                        {
                            returnValue = true;
                        }
                        break;
                    case TaskType.AllPolicyTasks:
                        if (string.Compare(strSnapinName, ScheduleExe.SoftwareDistributionExeName) == 0) // Softdist task
                        {
                            // Builds the full task during filtering so its delivery method can be
                            // checked, using the same PULL-or-IsPull rule as FilterPullTasks.
                            Task policyTask = CreateTask(tdata);
                            if (((SoftwareDistributionTask) policyTask).DeliveryMethod.Type == DELIVERY_METHODS.PULL || policyTask.IsPull())
                            {
                                returnValue = true;
                            }
                        }
                        break;
                    // A TaskType not handled above matches nothing, so it yields no tasks.
                    default:
                        break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Get an array of Tasks based on pre-defined constants.
        /// </summary>
        /// <param name="type"><C>TaskType</C> to default to</param>
        /// <returns>an array of tasks</returns>
        protected Task[] Get(TaskType type)
        {
            // Passes an empty snapin name and ScriptType -1 unchanged to the data layer, with no
            // range limit.
            return this.GetTasksByType(type, "", (CyviVia.ManagementSuite.Database.Tasks.Task.ScriptType)(-1));
        }

        protected static byte[] ScriptNameToConfigBytes(string scriptName)
        {
            // Builds the custom script config bytes: the UTF-8 name plus ".ini=", with the
            // trailing '=' overwritten by a zero byte. Example: "abc" gives the 8 bytes of
            // "abc.ini=", with the last byte set to 0 instead of '='.
            byte[] sParams = System.Text.Encoding.UTF8.GetBytes(scriptName + ".ini=");
            sParams[sParams.Length - 1] = 0;
            return sParams;
        }

        public int ScheduleCustomScript(string scriptName, int iOwnerId)
        {
            // An empty name is rejected before any database work.
            if(scriptName.Equals(""))
            {
                throw new InvalidCustomScriptName();
            }

            ETask taskData = new ETask();
            // A result of 0 means no configuration with this name exists yet for the custom job
            // snapin.
            taskData.cfgid = FindTaskConfigurationByName(scriptName, ScheduleExe.CustjobExeName);
	        if( 0 == taskData.cfgid )
            {
                // First make sure the exe has not been deleted.
                int exeId = Data.CustomScripts.SnapinExeId(_taskTable.ConnectionString);
                // The configuration is created only when the custom scripts snapin still has an
                // exe id above 0; otherwise SnapinNotFoundException is thrown.
                if( 0 < exeId )
                {
                    TASK_CFG_DATA cfgData = new TASK_CFG_DATA();
                    cfgData.exeid = exeId;
                    // The new config starts with cfgid 0. The id returned by AddTaskConfiguration
                    // is used for the task, and the config is also placed in the static cache.
                    cfgData.cfgid = 0;
                    cfgData.szCfgName = scriptName;
                    cfgData.sParams = ScriptNameToConfigBytes(scriptName);
                    taskData.cfgid = AddTaskConfiguration(cfgData);
                }
                else
                {
                    throw new SnapinNotFoundException();
                }
            }

            // Stops here if the configuration id is still 0 after the lookup or creation.
            if( 0 == taskData.cfgid )
                throw new Exception();

            taskData.consoleuserid = iOwnerId;
            taskData.taskName = scriptName;
            // New custom script tasks start as STATUS_UNSENT, named after the script and owned by
            // iOwnerId; AddTask returns the new task id.
            taskData.taskStatus = STATUS.STATUS_UNSENT;
            return AddTask(taskData);
	    }

        public int ScheduleCustomScript(string scriptName)
        {
            // The owner defaults to the console user this TaskTable was created for.
            return ScheduleCustomScript( scriptName, _taskTable.ConsoleUserIdn );
        }

        /// <summary>
        /// Get the name of the script used by this task.
        /// </summary>
        /// <param name="taskId">ID of task to consult</param>
        /// <returns>Name of the script, or custom script</returns>
        public string GetTaskScriptName(int taskId)
        {
            ETask taskData = FindTask(taskId);
            // Reads Cfg_Name from the config attached to the found task; a missing task raises the
            // business-layer TaskNotFoundException.
            return taskData.taskConfig.Cfg_Name;
        }

        /// <summary>
        /// Clear the query IDN for the given task ID and Type
        /// </summary>
        /// <param name="taskIdn">The task to remove the target from</param>
        public void ClearTaskQueryIdn(int taskIdn)
        {
            _taskTable.ClearTaskQueryIdn(taskIdn);
        }

        /// <summary>
        /// Save the Device Group query id with the passed task id
        /// </summary>
        /// <param name="taskIdn">The id of the task</param>
        /// <param name="queryIdn">The id of the query associated with device group</param>
        public void SetTaskDeviceGroup(int taskIdn, int queryIdn)
        {
            // Device group, LDAP and DB query targets all go through SetTaskQueryIdn and differ
            // only in the QueryType passed.
            _taskTable.SetTaskQueryIdn(taskIdn, queryIdn, ETask.QueryType.DeviceGroup);
        }

        /// <summary>
        /// Save the Ldap query id with the passed task id
        /// </summary>
        /// <param name="taskIdn">The idn of the task</param>
        /// <param name="queryIdn">The id of the query associated with task</param>
        public void SetTaskLdapQueryIdn(int taskIdn, int queryIdn)
        {
            _taskTable.SetTaskQueryIdn(taskIdn, queryIdn, ETask.QueryType.LDAP);
        }

        /// <summary>
        /// Save the query id with the passed task id
        /// </summary>
        /// <param name="taskIdn">The idn of the task</param>
        /// <param name="queryIdn">The id of the query associated with task</param>
        public void SetTaskDbQueryIdn(int taskIdn, int queryIdn)
        {
            _taskTable.SetTaskQueryIdn(taskIdn, queryIdn, ETask.QueryType.DB);
        }

        /// <summary>
        /// Get the name of the given query
        /// </summary>
        /// <param name="queryIdn">The ID of the query</param>
        /// <returns>The query name</returns>
        public string GetDbQueryName(int queryIdn)
        {
            return _taskTable.GetDbQueryName(queryIdn);
        }

        /// <summary>
        /// Figure out who scheduled this taskId
        /// </summary>
        /// <param name="taskId">The taskId</param>
        /// <returns>the user netname</returns>
        public string GetConsoleUser(int taskId)
        {
            return _taskTable.GetConsoleUser(taskId);
        }

        /// <summary>
        /// Actually delete the machines from the database machine tasks, not just remove the status
        /// </summary>
        /// <param name="taskId">The Task ID</param>
        /// <param name="ids">The IDs of the machines that will be deleted from the task</param>
        public void DeleteMachinesFromTask(int taskId, int[] ids)
        {
            _taskTable.DeleteMachinesFromTask(taskId, ids);
        }

        public void DeleteLdapMachinesFromTask(int taskId, int[] ldapObjectIds, int[] machineIds, int sourceTypeStatusOnly)
        {
            _taskTable.DeleteLdapMachinesFromTask(taskId, ldapObjectIds, machineIds, sourceTypeStatusOnly);
        }

        /// <summary>
        /// Update the owner of the given task.
        /// </summary>
        /// <param name="taskId">The task to update</param>
        /// <param name="consoleUserIdn">The new owner ID of the task</param>
        public void UpdateOwner(int taskId, int consoleUserIdn)
        {
            _taskTable.UpdateOwner(taskId, consoleUserIdn);
        }

        /// <summary>
        /// Dont use this, cancels machines only called from taskexecutor.
        /// </summary>
        /// <param name="taskId"></param>
        public void CancelMachines(int taskId)
        {
            _taskTable.CancelMachines(taskId);
        }

        /// <summary>
        /// Get the name of the given task's config
        /// </summary>
        /// <param name="taskId">The ID of the task</param>
        /// <returns>The name of the config the task uses</returns>
        public string GetTaskConfigName(int taskId)
        {
            return _taskTable.GetTaskConfigName(taskId);
        }
        /// <summary>
        /// Set a group of machines in ths task to a status
        /// </summary>
        /// <param name="taskId">The task to update</param>
        /// <param name="macStatus">The status to set (only if its active)</param>
        /// <param name="retCode">The ret code for the machines</param>
        public void UpdateAllActiveMachines(int taskId, int macStatus, int retCode)
        {
            _taskTable.UpdateAllActiveMachines(taskId, macStatus, retCode);
        }

        /// <summary>
        /// Delete a query associated with a task
        /// </summary>
        /// <param name="taskId">Task id</param>
        /// <param name="type">Type of the query</param>
        /// <param name="queryId">Query id</param>
        public void DeleteTaskQueryMachines(int taskId, int type, int queryId)
        {
            _taskTable.DeleteTaskQueryMachines(taskId, type, queryId);
        }

        /// <summary>
        /// Figures out if this task is for multicast cache only
        /// </summary>
        /// <param name="taskId">The id of the task to target or not.</param>
        /// <returns>True if so, false if not</returns>
        public bool IsTaskForMulticastCacheOnly(int taskId)
        {
            return _taskTable.IsTaskForMulticastCacheOnly(taskId);
        }

        /// <summary>
        /// Both counts come back through out parameters from a single data-layer call.
        /// </summary>
        public void GetTargetCountsBySourceType(int taskId, int sourceType, out int machines, out int ldapObjects)
        {
            _taskTable.GetTargetCountsBySourceType(taskId, sourceType, out machines, out ldapObjects);
        }
    }//end: TaskTable(class)

} //end: CyviVia.ManagementSuite.SoftwareDistribution.Business namespace
