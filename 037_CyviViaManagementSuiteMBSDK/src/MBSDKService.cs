/*
 * Lets an authenticated caller with distribution rights create, target, schedule, reschedule and
 * delete scheduled tasks. Each public method follows the same path. AuthenticateUser yields a
 * database handle, and a null handle stops the call. Four CheckPermission calls are then ORed
 * together. Next a Task or SoftwareDistributionTask is built from the handle's connection string
 * and user id, changed, and saved with Commit. Most methods catch every exception, log it, and
 * report failure as false or as a ScheduledData whose TaskID is -1. ScheduleDistribution and
 * DoScheduleScriptWithWakeupOption commit the task, resolve the target kind through GetTargetType,
 * add targets, then set start time and recurrence and commit again; if an exception follows a
 * targeted commit, the task is deleted.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using System.Security;
using System.Security.Principal;
using System.Diagnostics;
using System.ComponentModel;
using System.Net.Security;

using CyviVia.ManagementSuite.Database;
using static CyviVia.ManagementSuite.Database.Bnf;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.MBSDK
{
    public partial class MBSDK : WebService 
    {

        #region "Target and Query Web Methods"

        // Adds a device to a targeted scheduled task
        [WebMethod(EnableSession = true, Description = "AddDeviceToScheduledTask will add the given device name to the given task id")]
        public bool AddDeviceToScheduledTask(string taskId, string deviceName)
        {
            // Any failure, such as a non-numeric taskId or a failed lookup or commit, ends in the
            // catch below, so the caller only ever sees true or false.
            try
            {
                CyviViaDatabase cyviviaDb;
                // A null handle from AuthenticateUser skips everything and returns false without
                // logging.
                if ((cyviviaDb = AuthenticateUser())!=null)
                    {
                        // Passing any one of the four checks is enough; every task-changing method
                        // in this class uses this same set of four.
                        if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                        {
                            // taskId arrives as text here, while the other task methods take an
                            // int; Convert.ToInt32 throws FormatException for text such as "abc",
                            // which is caught and logged, and gives 0 for null.
                            Task task = new Task(Convert.ToInt32(taskId), cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                            // Stays 0 unless deviceName parses as a number or the name lookup
                            // finds a device.
                            int deviceIDN = 0;

                            // A numeric deviceName is used directly as the device id, so "42"
                            // targets device 42 with no lookup; any other text is resolved by
                            // name.
                            if (!Int32.TryParse(deviceName, out deviceIDN))
                            {
                                CyviVia.ManagementSuite.Sdk.Database sdkDatabase = new CyviVia.ManagementSuite.Sdk.Database();
                                // The SDK database object is given the caller's connection string
                                // before the query object is created.
                                sdkDatabase.SetConnectionString(cyviviaDb.ConnectionString);

                                // The search condition is Computer.DeviceName followed by " = "
                                // and deviceName exactly as passed, with nothing added around it.
                                CyviVia.ManagementSuite.Sdk.Query sdkQuery = new CyviVia.ManagementSuite.Sdk.Query();

                                // Get the device idn
                                deviceIDN = sdkQuery.FindComputer(Computer.DeviceName + " = " + deviceName);
                            }

                            // A result of zero or less means no device was found; the task is not
                            // changed and the method falls through to false.
                            if (deviceIDN > 0)
                            {
                                // Schedule it
                                task.AddMachines(new int[] { deviceIDN });
                                // Commit runs right after the change, and true is returned only if
                                // it completes without throwing.
                                task.Commit();
                                return true;
                            }
                        }
                        // Reached both when the permission checks fail and when no device id above
                        // zero was found.
                        Log("User does not have distribution rights");
                    }
            }
            catch (Exception e)
            {
                // The message and stack trace go only to the log; the caller just gets false.
                Log("Exception in AddDeviceToScheduledTask: " + e.Message + "\n\n"+ e.StackTrace);
            }
            return false;
        }

        // Removes a device from a targeted scheduled task
        [WebMethod(EnableSession = true, Description = "RemoveDeviceFromScheduledTask removes a computer from a scheduled task")]
        public bool RemoveDeviceFromScheduledTask(int taskId, string deviceName)
        {
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                    {

                        // Same four-way permission gate as the other task methods.
                        if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                        {
                            // Here the task id is already an int, so no conversion can fail at
                            // this point.
                            Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                            CyviVia.ManagementSuite.Sdk.Database sdkDatabase = new CyviVia.ManagementSuite.Sdk.Database();
                            sdkDatabase.SetConnectionString(cyviviaDb.ConnectionString);

                            CyviVia.ManagementSuite.Sdk.Query sdkQuery = new CyviVia.ManagementSuite.Sdk.Query();
                            // Unlike AddDeviceToScheduledTask, deviceName is always looked up by
                            // name and never read as a numeric id.
                            int deviceIDN = sdkQuery.FindComputer(Computer.DeviceName + " = " + deviceName);
                            // No matching device means nothing is removed and false is returned
                            // without a log entry.
                            if (deviceIDN > 0)
                            {
                                task.RemoveMachines(new int[] { deviceIDN });
                                task.Commit();
                                return true;
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                // Only the message is logged here, without the stack trace.
                Log(e.Message);
            }
            return false;
        }

        // Removes a query from a targeted scheduled task
        [WebMethod(EnableSession = true, Description = "Remove query from task.  queryType is '1' for a database query.")]
        public bool RemoveQueryFromTask(int taskId, int queryType, string queryName)
        {
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                    {

                        if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                        {
                            // The query id is resolved before the task is loaded, and it is passed
                            // on without the above-zero check that AddQueryToTask makes.
                            int queryIdn = GetQueryIdn(queryName, cyviviaDb);
                            Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                            // Only queryType 1 is handled; any other value, for example 2, throws
                            // NotSupportedException, which the catch logs before returning false.
                            switch(queryType)
                            {
                                case 1: // database query
                                    // The removal is committed at once, and true is returned only
                                    // if Commit does not throw.
                                    task.RemoveDbQuery(queryIdn); 
                                    task.Commit();
                                    return true;
                                default:
                                    // The thrown message names the rejected queryType, so it
                                    // appears in the log.
                                    throw new System.NotSupportedException(String.Format("queryType '{0}' is not supported", queryType));
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                Log(e.Message);
            }
            return false;
        }
    
        // Adds a query to a targeted scheduled task
        [WebMethod(EnableSession = true, Description = "Add query to task.  queryType is '1' for a database query.")]
        public bool AddQueryToTask(int taskId,int queryType, string queryName)
        {
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                    {

                        // Same four-way permission gate as the other task methods.
                        if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                        {
                            int queryIdn = GetQueryIdn(queryName, cyviviaDb);
                            // A query id of zero or less means no match; the task is never loaded
                            // and false is returned.
                            if (queryIdn > 0)
                            {
                                // Schedule it
                                Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                                // As in RemoveQueryFromTask, only queryType 1 targets the query,
                                // and other values throw and become false.
                                switch (queryType)
                                {
                                    case 1: // database query
                                        task.TargetDbQuery(queryIdn);
                                        task.Commit();
                                        return true;
                                    default:
                                        throw new System.NotSupportedException(String.Format("queryType '{0}' is not supported", queryType));

                                }
                            }
                        }
                    }
            }
            catch (Exception e)
            {
                // The exception text is passed as a separate argument after the format text.
                Log("AddQueryToTask exception = {0}", e.Message);
            }
            return false;
        }

        // delete a scheduled task
        [WebMethod(EnableSession = true, Description = "Delete a scheduled task")]
        public bool DeleteTask(int taskId)
        {
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                    {
                        // Same four-way permission gate as the other task methods.
                        if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                        {
                            // The task is loaded by id and deleted; true only means Delete
                            // returned without throwing.
                            Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                            // delete it
                            task.Delete();
                            return true;
                        }
                    }
            }
            catch (Exception se)
            {
                // Any exception from loading or deleting is logged, and false is returned.
                Log("Exception in DeleteTask: " + se.Message);
            }
            return false;
        }


        #endregion


        // Adds a task which does not have the typical schedule, query or machine.  This allows users to create their own associations.
        [WebMethod(EnableSession = true, Description = "Create an unscheduled task")]
        public ScheduledData CreateTask(string taskName, string deliveryMethodName, string packageName, bool wakeupMachines, bool commonTask, string async)
        {
            // Set up a default error return
            ScheduledData ret = new ScheduledData();
            // A TaskID of 0 is what the caller receives when authentication or the permission
            // checks fail.
            ret.TaskID = 0;
            ret.ReturnVal = String.Empty;

            // This method has no try/catch, so exceptions from the lookups or Commit propagate out
            // of the web method instead of being logged.
            CyviViaDatabase cyviviaDb;
            if ((cyviviaDb = AuthenticateUser())!=null)
            {
                if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                {
                    // A new distribution task is built from the caller's connection string and
                    // user id; nothing is saved until Commit.
                    SoftwareDistributionTask task = new SoftwareDistributionTask(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                    
                    // get dist method and package ids
                    int deliveryMethodId = GetDeliveryMethodId(deliveryMethodName, cyviviaDb);
                    // Neither id is checked here, while ScheduleDistribution treats 0 as not found
                    // and throws.
                    int packageId = GetPackageId(packageName, cyviviaDb);

                    // set task details
                    task.DeliveryMethod = new DeliveryMethod(cyviviaDb.ConnectionString, deliveryMethodId);
                    task.Package = new Package(cyviviaDb.ConnectionString, packageId);
                    task.WakeupMachines = wakeupMachines;
                    task.Name = taskName;
                    // The task is left without a schedule; SetTaskStartTime, StartTaskNow or
                    // ReScheduleTask can give it a start time later.
                    task.SetUnscheduled();

                    // When commonTask is true, the owner id is the fixed value 1 instead of the
                    // caller's id.
                    if(commonTask)
                    {
                        task.OwnerId = 1;
                    }
                    else
                    {
                        task.OwnerId = cyviviaDb.IDal.UserID;
                    }

                    // Commit runs before task.Id is read, both for AddTaskToAsync and for the
                    // returned TaskID.
                    task.Commit();

                    // A null or empty async skips the async link.
                    if (async != null && async.Length > 0)
                    {
                        AddTaskToAsync(async, task.Id, cyviviaDb);
                    }

                    // TaskID is set only on this path; every other outcome leaves it at 0.
                    ret.TaskID = task.Id;

                }
            }
            return ret;
        }

        // Sets the start time for an Unscheduled task
        [WebMethod(EnableSession = true, Description = "Set the start time for a task")]
        public bool SetTaskStartTime(int taskId, int startYear, int startMonth, int startDay, int startHour, int startMinute, int startSecond, string rescheduleType)
        {
            // Any exception ends in the catch below and becomes false.
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                {
                    // The DateTime constructor throws ArgumentOutOfRangeException for impossible
                    // parts such as month 13, which ends as false. rescheduleType is compared
                    // after ToUpper, so "all", "Failed" and "BUSY" pick their matching type, any
                    // other text uses Task.RescheduleTypes[0], and a null rescheduleType throws
                    // and also ends as false.
                    if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                    {
                        // Get the task
                        Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                        // convert start times to datetime
                        DateTime start = new DateTime(startYear, startMonth, startDay, startHour, startMinute, startSecond);

                        // set start time

                        if (task != null)
                        {
                            // check the rescheduleType
                            if (rescheduleType.ToUpper() == "ALL")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_ALL);
                            else if (rescheduleType.ToUpper() == "FAILED")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_FAILED);
                            else if (rescheduleType.ToUpper() == "BUSY")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_BUSY);
                            else
                                task.SetStartTime(start, Task.RescheduleTypes[0]);

                            // commit and return true
                            task.Commit();
                            // True is returned only after Commit completes.
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log(e.Message);
            }
            return false;
        }

        // Sets the task's start time and start now properties to the current time
        [WebMethod(EnableSession = true, Description = "Schedule a task to start now")]
        public bool StartTaskNow(int taskId, string rescheduleType)
        {
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                {
                    // The start time used is DateTime.Now on the server, in local time.
                    // rescheduleType is matched the same way as in SetTaskStartTime.
                    if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                    {
                        // Get the task
                        Task task = new Task(taskId, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);

                        // convert start times to datetime
                        DateTime start = DateTime.Now;

                        // set start time

                        if (task != null)
                        {
                            // check the rescheduleType
                            if (rescheduleType.ToUpper() == "ALL")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_ALL);
                            else if (rescheduleType.ToUpper() == "FAILED")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_FAILED);
                            else if (rescheduleType.ToUpper() == "BUSY")
                                task.SetStartTime(start, Task.RescheduleType.RESCHEDULE_BUSY);
                            else
                                task.SetStartTime(start, Task.RescheduleTypes[0]);

                            // SetStartNow runs after SetStartTime and always uses
                            // Task.RescheduleTypes[0], whatever rescheduleType was given.
                            task.SetStartNow(cyviviaDb.CoreName, Task.RescheduleTypes[0]);

                            // The scope user on the underlying _eTask is set to the caller before
                            // the final Commit.
                            task._eTask.ScopeUser_Idn = cyviviaDb.IDal.UserID;

                            // commit and return true
                            task.Commit();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log(e.Message);
            }
            return false;
        }


        // Schedules a task, schedules it to recur, adds machines or bnf query as targets and assoc the task with a query
        [WebMethod(EnableSession = true, Description = "ScheduleDistribution will create a scheduled task, add machines or queries as targets and schedule the task. The start time must be in the \"10/31/2005 12:00:00 AM\" format. An empty start time creates an unscheduled job. To start the job immediately use \"start now\" as the start time. Recurring can be \"Day\", \"Week\", \"Month\" or blank for a non-recurring task." +
         "Reserved must be set to empty.")]
        public ScheduledData ScheduleDistribution (
            string TaskName, 
            string PackageName, 
            string DeliveryName, 
            string StartTime, 
            string Recurring, 
            string Targets,
	        string reserved
        )
	    {
            // Set up a default error return
            int taskID = -1;
			// ExitCode and Msg are set only once the scheduling block is reached, so earlier exits
			// return them unset.
			ScheduledData ret = new ScheduledData();

            // Whether or not the task has been added to the database - used to determine if we need to delete the task in an error condition
            bool taskAdded = false;

		    // Exceptions from any step below reach the outer catch, which deletes the task only if
		    // taskAdded was set.
		    try
		    {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
		        {

                    if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
			        {
                        // A package id of 0 is treated as not found and throws before any task
                        // exists, so nothing needs deleting.
                        int packageId = GetPackageId(PackageName, cyviviaDb);

			            if(packageId==0)
                            throw new Exception("Package "+PackageName+" does not exist or is unavailable to current user");

                        int deliveryMethodId = GetDeliveryMethodId(DeliveryName, cyviviaDb);

                        // A delivery method id of 0 is rejected the same way, also before the task
                        // is created.
                        if (deliveryMethodId == 0)
                            throw new Exception("Delivery Methods " + DeliveryName + " does not exist or is unavailable to current user");

                        // The task is always created with wakeup on, owned by the caller,
                        // unscheduled, and committed once before its targets are examined.
                        SoftwareDistributionTask task = new SoftwareDistributionTask(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                        task.DeliveryMethod = new DeliveryMethod(cyviviaDb.ConnectionString, deliveryMethodId);
			            task.Package = new Package(cyviviaDb.ConnectionString, packageId);
			            task.WakeupMachines = true;
			            task.Name = TaskName;
                        task.SetUnscheduled();
                        task.OwnerId = cyviviaDb.IDal.UserID;
                        task.Commit();

                        // The switch below sets at most one of these three flags.
                        bool bIsQuery = false;
                        bool bIsBnfMachines = false;
                        bool bIsXmlMachines= false;

                        int queryId = 0;
                        // Per the case labels, GetTargetType gives 0 for a query, with its id in
                        // queryId, 1 for computer names and 2 for computer names as XML. A query
                        // result with queryId 0, or any other value, leaves all three flags false.
                        switch (GetTargetType(Targets, cyviviaDb, out queryId))
                        {
                            case 0: // Query
                                if (queryId > 0)
                                {
                                    bIsQuery = true;
                                }
                                break;
                            case 1:  // Computer Name
                                bIsBnfMachines = true;
                                break;
                            case 2: // Computer Name XML
                                bIsXmlMachines = true;
                                break;
                        }

                        // If no target kind was recognised, taskID stays -1, the block below is
                        // skipped, and the caller gets TaskID -1.
                        if (bIsQuery || bIsBnfMachines || bIsXmlMachines)
                        {
                            // The second commit runs before task.Id is read; taskAdded marks that
                            // the catch should delete this task if a later step throws.
                            task.Commit();
                            taskID = task.Id;
                            if (taskID != -1)
                            {
                                taskAdded = true;
                            }
                        }

                        // Targets, the async link and scheduling are all applied only when the
                        // task has an id above zero.
                        if (taskID > 0)
                        {
                            if (bIsBnfMachines)
                            {
                                // Targets is passed whole to the helper that matches the type
                                // GetTargetType reported.
                                AddMachinesFromBNF(task, Targets, cyviviaDb);
                            }

                            if (bIsXmlMachines)
                            {
                                AddMachinesFromXML(task, Targets, cyviviaDb);
                            }

                            // Associate query to task
                            if (bIsQuery)
                            {
                                // Schedule it
                                task.TargetDbQuery(queryId);

                            }

				            // A null reserved throws here and goes to the outer catch, which
				            // deletes the task because taskAdded is already set.
				            if ( reserved.Length > 0 )
						        AddTaskToAsync( reserved, task.Id, cyviviaDb );

                            // convert a date a given string
                            DateTimeConverter dtc = (DateTimeConverter)TypeDescriptor.GetConverter(typeof(DateTime));

                            // This inner try catches only FormatException from reading StartTime;
                            // any other exception reaches the outer catch and deletes the task.
                            try
                            {
                                // Convert StartTime to a DateTime object - it will throw an exception if it isn't valid
                                if(StartTime.Length > 0)
                                {
                                    // An empty StartTime skips this block, so the task stays
                                    // unscheduled but still gets its recurrence.
                                    DateTime dt;
                                    // The text is trimmed and upper-cased before the comparison,
                                    // so " Start now " means DateTime.Now; any other text is
                                    // parsed by DateTimeConverter.
                                    if(StartTime.Trim().ToUpper().CompareTo("START NOW") != 0)
                                    {
                                        dt = (DateTime)dtc.ConvertFromString(StartTime);
                                    }
                                    else
                                    {
                                        dt = DateTime.Now;
                                    }
                                    // SetStartNow follows SetStartTime for an explicit time as
                                    // well as for "start now", and the caller becomes the scope
                                    // user.
                                    task.SetStartTime(dt, Task.RescheduleTypes[0]);
                                    task.SetStartNow(cyviviaDb.CoreName, Task.RescheduleTypes[0]);
                                    task._eTask.ScopeUser_Idn = cyviviaDb.IDal.UserID;
                                }

                                // set the recurrance
                                if (Recurring == null)
                                    Recurring = "";
                                // A null Recurring is turned into an empty string before
                                // conversion; the method's description says blank means
                                // non-recurring.
                                task.SetOptions(Task.StringIntervalToEnum(Recurring), 0);
                                task.Commit();
                                // ExitCode 0 marks a task that was both targeted and scheduled.
                                ret.ExitCode = 0;
                                ret.Msg = "Task Created successfully";
                                
                            }
                            catch(FormatException)
                            {
                                // If there is a start time problem (i.e. way ahead of time), schedule it in the future at the next scheduled time
                                task.SetUnscheduled();
                                // After a bad start time the task is committed unscheduled and
                                // kept, and ExitCode 1 tells the caller it exists but will not run
                                // yet.
                                task.Commit();
                                ret.ExitCode = 1;
                                ret.Msg = "Task Created but not scheduled";
                            }
                        }
				    }
			    }
			    // TaskID is -1 here when authentication, permission or targeting did not succeed.
			    ret.TaskID = taskID;
			    ret.ReturnVal = TaskName;
		    }
		    catch(Exception e)
		    {
                // The exception message is joined into the format text, and the five inputs fill
                // the placeholders.
                Log("Exception in ScheduleDistribution() TaskName = {0}, PakageName = {1}, DeliveryName = {2} StartTime = {3}, Recurring = {4}, Message = " + e.Message, TaskName, PackageName ,DeliveryName, StartTime, Recurring);
                // Only tasks committed after targeting are deleted; an exception from the package
                // or delivery lookups leaves taskAdded false.
                if(taskAdded)
                {
                    // if we added the task but encountered some sort of error, delete the task in the database
                    CyviViaDatabase cyviviaDb = AuthenticateUser();
                    // The task is reloaded by id through a fresh handle from AuthenticateUser,
                    // then deleted and committed.
                    TaskTable tbl = new TaskTable(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                    Task task = tbl.GetTask(taskID);
                    task.Delete();
                    task.Commit();
                    Log("Exception in ScheduleDistribution() after task was added. Deleting task = {0}", taskID);
                }
                // TaskID -1 with the exception message in ReturnVal is the failure signal;
                // ExitCode and Msg keep any values set before the exception.
                ret.TaskID = -1;
                ret.ReturnVal = e.Message;
		    }
		    // A full garbage collection is forced before every return that gets this far, as in
		    // the other scheduling methods.
		    GC.Collect();
		    return ret;
	    }


        // ScheduleScriptWithContent - will create a new scheduled job with the provided content and schedule the task
        [WebMethod(EnableSession = true, Description = "ScheduleScriptWithContent will create a script with the content and then scheduled task and add machines or queries as targets. The start time must be in the \"10/31/2005 12:00:00 AM\" format. Recurring can be \"Day\", \"Week\", \"Month\"  for the task you want to recur. Reserved must be set to empty.")]
        public ScheduledData ScheduleScriptWithContent(
            string TaskName, 
            string ScriptName,
	        string Content, 
            string StartTime, 
            string Recurring, 
            string Targets,
	        string reserved
        )
        {
			CyviViaDatabase cyviviaDb;
			// Failed authentication or permissions return an empty ScheduledData before any file
			// is written.
			if ((cyviviaDb = AuthenticateUser()) == null || !(CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2)))
			{
				return new ScheduledData();
			}

			//first create the script
			string scriptsDir = Path.GetFullPath(GetLdPath() + "scripts\\");
			// GetFullPath resolves parts such as "..", so a ScriptName like "..\x" resolves
			// outside scriptsDir and fails the prefix test below.
			string scriptPath = Path.GetFullPath(scriptsDir + ScriptName + ".ini");
			// The prefix comparison ignores case, so a path that differs from scriptsDir only in
			// letter case still passes.
			if (!scriptPath.StartsWith(scriptsDir, StringComparison.OrdinalIgnoreCase))
			{
				// This exception is not caught in this method and leaves the web method as is.
				throw new ArgumentException("Script name must refer to a file inside the scripts folder", "ScriptName");
			}

            // File.Create replaces any existing script of the same name.
            FileStream fs = File.Create(scriptPath);
            // The finally closes the stream even if creating the StreamWriter throws; once the
            // writer is disposed, the extra Close has no further effect.
            try
            {
                // Add some text to the file.
                using (StreamWriter newTask = new StreamWriter(fs))
                {
                    // A StreamWriter built on a stream alone writes UTF-8 without a byte order
                    // mark.
                    newTask.Write(Content);
                }
            }
            finally
            {
                fs.Close();
            }
	        // ScriptName is passed without the ".ini" suffix, and ScheduleScript always asks for
	        // machines to be woken.
	        return ScheduleScript(TaskName, ScriptName, StartTime,Recurring,Targets,reserved); 
        }

        // ScheduleScript - will create a new scheduled task and schedule it as target machines to install
        [WebMethod(EnableSession = true, Description = "ScheduleScript will create a scheduled task and add machines or queries as targets. The start time must be in the \"10/31/2005 12:00:00 AM\" format. Recurring can be \"Day\", \"Week\", \"Month\"  for the task you want to recur. Reserved must be set to empty.")]
        public ScheduledData ScheduleScript(
            string TaskName, 
            string ScriptName,
	        string StartTime, 
            string Recurring, 
            string Targets,
	        string reserved
        )
        {
            // Same as ScheduleScriptWithWakeupOption with wakeup fixed to true.
            return DoScheduleScriptWithWakeupOption(TaskName, ScriptName, StartTime, Recurring, Targets, reserved, true);
            
        }

         // ScheduleScriptWithWakeupOption - will create a new scheduled task and schedule it as target machines to install
        [WebMethod(EnableSession = true, Description = "ScheduleScriptWithWakeupOption will create a scheduled task and add machines or queries as targets. The start time must be in the \"10/31/2005 12:00:00 AM\" format. Recurring can be \"Day\", \"Week\", \"Month\"  for the task you want to recur. Reserved must be set to empty.")]
        public ScheduledData ScheduleScriptWithWakeupOption(
            string TaskName,
            string ScriptName,
            string StartTime,
            string Recurring,
            string Targets,
            string reserved,
            bool wakupMachines
        )
        {
            // The caller's wakeup choice is passed straight through to the shared method.
            return DoScheduleScriptWithWakeupOption(TaskName, ScriptName, StartTime, Recurring, Targets, reserved, wakupMachines);

        }
        

        // ScheduleScriptWithWakeupOption - will create a new scheduled task and schedule it as target machines to install
        public ScheduledData DoScheduleScriptWithWakeupOption(
            string TaskName,
            string ScriptName,
            string StartTime,
            string Recurring,
            string Targets,
            string reserved,
            bool wakupMachines
        )
        {
            // Set up a default error return
            ScheduledData ret = new ScheduledData();

            // task id needs to be initialized here for the catch logic
            int taskID = -1;
            // Set only after a targeted commit; the catch uses it to decide whether to delete the
            // task.
            bool taskAdded = false;
            try
            {
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                {
                    if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                    {
                        // ScheduleCustomScript returns the id that the Task is then loaded with.
                        // An exception before taskAdded is set leaves that task in place.
                        TaskTable tbl = new TaskTable(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                        taskID = tbl.ScheduleCustomScript(ScriptName);

                        Task task = new Task(taskID, cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                        // Wakeup, name and owner are only set on the object here; they are saved
                        // by the first Commit below.
                        task.WakeupMachines = wakupMachines;
                        task.Name = TaskName;
                        task.OwnerId = cyviviaDb.IDal.UserID;
                        

                        // Targeting and scheduling happen only for a non-empty ScriptName;
                        // otherwise ret keeps its defaults and no TaskID is set.
                        bool bIsQuery = false;
                        bool bIsBnfMachines = false;
                        bool bIsXmlMachines= false;

                        // Need to set this depending on what resulted in a targeting
                        if (ScriptName.Length > 0)
                        {
                            int queryId = 0;
                            // The same target-type mapping as in ScheduleDistribution: 0 query, 1
                            // computer names, 2 computer names as XML.
                            switch (GetTargetType(Targets, cyviviaDb, out queryId))
                            {
                                case 0: // Query
                                    if (queryId > 0)
                                    {
                                        bIsQuery = true;
                                    }
                                    break;
                                case 1:  // Computer Name
                                    bIsBnfMachines = true;
                                    break;
                                case 2: // Computer Name XML
                                    bIsXmlMachines = true;
                                    break;
                            }

                            if (bIsQuery || bIsBnfMachines || bIsXmlMachines)
                            {
                                // Commit runs before task.Id is read; an id other than -1 sets
                                // taskAdded.
                                task.Commit();
                                taskID = task.Id;
                                if (taskID != -1)
                                {
                                    taskAdded = true;
                                }
                            }

                            // Targets, the async link and scheduling are applied only for an id
                            // above zero.
                            if (taskID > 0)
                            {
                                if (bIsBnfMachines)
                                {
                                    AddMachinesFromBNF(task, Targets, cyviviaDb);
                                }

                                if (bIsXmlMachines)
                                {
                                    AddMachinesFromXML(task, Targets, cyviviaDb);
                                }

                                // Associate query to task
                                if (bIsQuery)
                                {
                                    // The query id is looked up again by name through GetQueryIdn
                                    // instead of using the one from GetTargetType, and it is
                                    // targeted only if above zero.
                                    int queryIdn = GetQueryIdn(Targets, cyviviaDb);
                                    if (queryIdn > 0)
                                    {
                                       task.TargetDbQuery(queryIdn);
                                    }
                                }

                                // IsNullOrEmpty lets a null reserved pass without error, while
                                // ScheduleDistribution reads its Length directly.
                                if (!String.IsNullOrEmpty(reserved))
                                {
                                    AddTaskToAsync(reserved, taskID, cyviviaDb);
                                }

                                // convert a date a given string
                                DateTimeConverter dtc = (DateTimeConverter)TypeDescriptor.GetConverter(typeof(DateTime));

                                // As in ScheduleDistribution, only FormatException from reading
                                // StartTime is handled here.
                                try
                                {
                                    // Convert StartTime to a DateTime object - it will throw an exception if it isn't valid
                                    if (StartTime.Length > 0)
                                    {
                                        DateTime dt;
                                        // "start now" is matched after trimming and upper-casing;
                                        // other text is parsed by DateTimeConverter.
                                        if(StartTime.Trim().ToUpper().CompareTo("START NOW") != 0)
                                        {
                                            dt = (DateTime)dtc.ConvertFromString(StartTime);
                                        }
                                        else
                                        {
                                            dt = DateTime.Now;
                                        }

                                        // Only SetStartTime is called here; unlike
                                        // ScheduleDistribution, there is no SetStartNow call and
                                        // no scope user is set.
                                        task.SetStartTime(dt, Task.RescheduleTypes[0]);
                                    }

                                    // set the recurrance
                                    if (Recurring == null)
                                        Recurring = "";
                                    // A null Recurring becomes an empty string before conversion.
                                    task.SetOptions(Task.StringIntervalToEnum(Recurring), 0);
                                    task.Commit();
                                    // ExitCode 0 marks a task that was both targeted and
                                    // scheduled.
                                    ret.ExitCode = 0;
                                    ret.Msg = "Task Created successfully";
                                }
                                catch (FormatException)
                                {
                                    // If there is a start time problem (i.e. way ahead of time), schedule it in the future at the next scheduled time
                                    task.SetUnscheduled();
                                    // After a bad start time the task is kept unscheduled, and
                                    // ExitCode 1 reports it.
                                    task.Commit();
                                    ret.ExitCode = 1;
                                    ret.Msg = "Task Created but not scheduled";
                                }
                            }
                            // ReturnVal carries the script name back on every path that reaches
                            // here.
                            ret.TaskID = taskID;
                            ret.ReturnVal = ScriptName;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // The exception message is joined into the format text, and the four inputs fill
                // the placeholders.
                Log("Exception in DoScheduleScriptWithWakeupOption() TaskName = {0}, ScriptName = {1} StartTime = {2}, Recurring = {3}, Message = " + exc.Message, TaskName, ScriptName, StartTime, Recurring);
                if (taskAdded)
                {
                    // if we added the task but encountered some sort of error, delete the task in the database
                    CyviViaDatabase cyviviaDb = AuthenticateUser();
                    // The task is reloaded by id through a fresh handle, then deleted and
                    // committed.
                    TaskTable tbl = new TaskTable(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                    Task task = tbl.GetTask(taskID);
                    task.Delete();
                    task.Commit();
                    Log("Exception in DoScheduleScriptWithWakeupOption() after task was added. Deleting task = {0}", taskID);
                }
                // Failure sets TaskID -1, ReturnVal "Error", ExitCode -1, and the exception
                // message in Msg.
                ret.TaskID = -1;
                ret.ReturnVal = "Error";
                ret.ExitCode = -1;
                ret.Msg = exc.Message;
                
            }
            // A full garbage collection is forced before returning, as in ScheduleDistribution.
            GC.Collect();
            return ret;
        }


	    #region Reschedule setup functionality
	    [WebMethod(EnableSession=true, Description="ReScheduleTask will reschedule a previously created task. If the returned value for TaskID is -1 the reschedule failed. The start time must be in the \"10/31/2005 12:00:00 AM\" format. Recurring can be \"Day\", \"Week\", \"Month\"  for the task you want to recur. Reserved must be set to empty. To reschedule against all devices rescheduletype=ALL to reschedule against fail set rescheduletype=FAILED to reschedule against busy or cancel set rescheduletype=BUSY")]
		public ScheduledData ReScheduleTask(
		    int TaskID, 
		    string StartTime, 
		    string Recurring, 
		    string rescheduletype ,
			string reserved
		    )
		{
            // Set up a default error return
			ScheduledData ret = new ScheduledData();
			// TaskID echoes the input and stays that way on success, as well as when
			// authentication or permission fails.
			ret.TaskID = TaskID;
			ret.ReturnVal = "";
			
			try
			{
                CyviViaDatabase cyviviaDb;
                if ((cyviviaDb = AuthenticateUser())!=null)
                {
                    if ( CheckPermission(18,2) || CheckPermission(19,2) || CheckPermission(14,2) || CheckPermission(27,2))
                    {
                        TaskTable tbl = new TaskTable(cyviviaDb.ConnectionString, cyviviaDb.IDal.UserID);
                        // The existing task is loaded through TaskTable.GetTask instead of the
                        // Task constructor.
                        Task task = tbl.GetTask(TaskID);

                        DateTimeConverter dtc = (DateTimeConverter)TypeDescriptor.GetConverter(typeof(DateTime));
                        DateTime dt;
                        // An empty StartTime means now. A FormatException from parsing is not
                        // handled separately here, so it makes TaskID -1.
                        if (StartTime.Length > 0)
                        {
                            dt = (DateTime)dtc.ConvertFromString(StartTime);
                        }
                        else
                        {
                            dt = DateTime.Now;
                        }
                        // A null or empty Recurring leaves the task's recurrence unchanged.
                        if (Recurring != null && Recurring != string.Empty)
                        {
                            Task.Interval intRecurring = Task.StringIntervalToEnum(Recurring);
                            task.SetOptions(intRecurring, 0);
                        }
                        
                        // rescheduletype is matched after ToUpper, so "all", "FAILED" and "Busy"
                        // pick their types and other text uses Task.RescheduleTypes[0].
                        if (rescheduletype.ToUpper() == "ALL")
                                task.SetStartTime(dt, Task.RescheduleType.RESCHEDULE_ALL);
                        else if (rescheduletype.ToUpper() == "FAILED")
                            task.SetStartTime(dt, Task.RescheduleType.RESCHEDULE_FAILED);
                        else if (rescheduletype.ToUpper() == "BUSY")
                            task.SetStartTime(dt, Task.RescheduleType.RESCHEDULE_BUSY);
                        else
                            task.SetStartTime(dt, Task.RescheduleTypes[0]);
                        
                        // Commit runs before the async link, so an exception from AddTaskToAsync
                        // or a null reserved still gives TaskID -1 even though the new schedule
                        // was already saved.
                        task.Commit();

				        if ( reserved.Length > 0 )
						   AddTaskToAsync( reserved, TaskID, cyviviaDb );
                    }
                }
			}
			catch(Exception e)
			{
                Log("Exception in ReScheduleTask() TaskID = {0}, StartTime = {1}, Recurring = {2}, rescheduletype = {3}, Message = " + e.Message, TaskID, StartTime, Recurring, rescheduletype);
         		// On failure, TaskID -1 replaces the echoed id, and ReturnVal carries the
         		// exception message.
         		ret.TaskID = -1;
				ret.ReturnVal = e.Message;
			}
			// Forces a full garbage collection before returning, as the other scheduling methods
			// do.
			GC.Collect();
			return ret;
		}
        #endregion
		
	}


}
