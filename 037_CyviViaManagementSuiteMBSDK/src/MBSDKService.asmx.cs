/*
 * Resolves target strings into computer ID lists for tasks, and serves web methods that report
 * packages, delivery methods, custom scripts and scheduled task status. GetTargetType sorts a
 * target string into a saved query, an XML device list or a BNF clause. GetMachinesFromBNF or
 * GetMachinesFromXML then turn it into Computer IDs, which the AddMachines overloads attach either
 * to a Task object or, by task ID, through TaskApi. Most web methods call AuthenticateUser, then
 * CheckPermission with a view right, gather results in an ArrayList and copy them into a typed
 * array with a count. They log and swallow exceptions, so callers get empty or partly filled
 * results instead of a fault.
 */
namespace CyviVia.ManagementSuite.MBSDK {
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Web;
    using System.Web.Services;
    using System.Text;
    using System.Xml;
    using System.Collections.Specialized;



    using CyviVia.ManagementSuite.Database;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using Tasks = CyviVia.ManagementSuite.Database.Tasks;


    public partial class MBSDK : System.Web.Services.WebService {

        /// <summary>
        /// get target type 
        /// </summary>     
        protected int GetTargetType( string targets, CyviViaDatabase _database, out int query_Id )
        {                                    
            // Returns 0 for a saved query (query_Id > 0) and also for an unrecognised string
            // (query_Id 0), so callers must check query_Id to tell these apart; 2 means XML and 1
            // means a BNF clause.
            int targ_type = 0;
            query_Id = 0;

            // The saved-query lookup runs first, so a string that names a query is never
            // classified by its characters.
            query_Id = GetQueryIdn( targets, _database );
            if( query_Id > 0 )
            {
                LogDebug( "GetTargetType returned Query with ID = {0} from {1}", query_Id, targets );
                // targ_type is still 0 here; a query result is shown only through query_Id.
                return targ_type; //0
            }

            // check for MACHINES XML
            if( -1 != targets.IndexOf( "<MACHINES>" ) || -1 != targets.IndexOf( "<DEVICES>" ) )
            {
                LogDebug( "GetTargetType reuturned type as XML" );
                return 2; 
            }
            
            // check for BNF
            if ( -1 != targets.IndexOfAny( new char[] {'=', '>', '<' } )) 
            {
                LogDebug( "GetTargetType reuturned type BNF clause" );
                return 1;
            }
            
            // Upper-casing makes the keyword test case-insensitive. The keywords need a leading
            // space, so "Name like 'A%'" returns 1, but a string that begins with "LIKE" and has
            // no other match returns 0.
            string targets_upper = targets.ToUpper();

            if( -1 != targets_upper.IndexOf( " LIKE" ) || -1 != targets_upper.IndexOf( " EXISTS" ))
            {                
                LogDebug( "GetTargetType reuturned type BNF clause with LIKE or EXISTS statement" );
                targ_type = 1;
            }

            return targ_type;
        }


         
        /// <summary>
        /// Has IDal.GetSQL turn the BNF text into SQL, runs it, and reads the first column of each
        /// row as an int ID. Returns null, never an empty array, when GetSQL gives null or no rows
        /// come back; both AddMachinesFromBNF overloads rely on that null check.
        /// </summary>
        private int[] GetMachinesFromBNF( string targets, CyviViaDatabase _database )
        {
            int[] ret_machines = null; 
            System.Collections.ArrayList obj_list = new System.Collections.ArrayList();

            // get columns and clauses
            object clauses        = new string[] {""};
            // This one-element column list is what GetSQL is asked to select; the loop below reads
            // only dr[0] from each row.
            object clause_columns = new string[] {"Computer.ID"};
            object sorters        = new string[] {""};

            // get the sql and execute it.
            string BNF = _database.IDal.GetSQL( _database.ConnectionString, targets, ref clauses, ref sorters, ref clause_columns, 0 );
            if( BNF != null )
            {
                DataTable ret_DT = _database.ExecuteDataTable( BNF );

                foreach( DataRow dr in ret_DT.Rows )
                {
                    // Convert.ToInt32 throws on a DBNull value, and nothing here catches it, so
                    // the exception reaches the caller.
                    int id_num = Convert.ToInt32( dr[0] );
                    obj_list.Add( id_num );
                }

                if( obj_list.Count > 0 )
                {
                    // ToArray(typeof(int)) builds a real int[] from the boxed values; a plain
                    // ToArray() would return object[], which cannot be cast to int[].
                    ret_machines = (int[]) obj_list.ToArray( typeof( int ));                    
                }
            }

            return ret_machines;
        }

        /// <summary>
        /// Add machines specified by BNF to the task.
        /// </summary>
        protected void AddMachinesFromBNF( Task task, string targets, CyviViaDatabase _database)
        {                        
            // A null list means no computer matched, and the task is left unchanged.
            int[] machine_list = GetMachinesFromBNF( targets, _database );
            if( machine_list != null )
            {                
                task.AddMachines( machine_list );            
            }
        }        

        /// <summary>
        /// Add machines specified by BNF to the task with the given ID.
        /// </summary> 
        protected void AddMachinesFromBNF( int taskID, string targets, CyviViaDatabase _database )
        {
            // Adds the IDs one call at a time through TaskApi by task ID. If one call throws, the
            // machines added by earlier iterations are not undone here.
            int[] machine_list = GetMachinesFromBNF( targets, _database );
            if( machine_list != null )
            {
                TaskApi tapi = new TaskApi();
                for( int i=0; i<machine_list.Length; i++ )
                {
                    tapi.AddMachineToTaskWithObjid( taskID, machine_list[i] );
                }
            }
        }


        /// <summary>
        /// Each child node of the root element is taken as a DeviceId, and every Computer_Idn row
        /// that matches it is collected. A DeviceId listed twice or matched by several rows gives
        /// repeated IDs. The root element's name is not checked here. Returns null when nothing
        /// matches.
        /// </summary>
        private int[] GetMachinesFromXML( string targets, CyviViaDatabase _database )
        {
            int[] ret_machines = null; 
            System.Collections.ArrayList obj_list = new System.Collections.ArrayList();

            //  the actual ids are stored in innerText
            XmlDocument targetsDoc = new XmlDocument();
            // With XmlResolver set to null, the document does not fetch external entities or DTDs
            // while loading the caller-supplied string.
            targetsDoc.XmlResolver = null;
            // With whitespace preserved, any whitespace between device elements becomes a child
            // node too, and each one is looked up below like a device by its text.
            targetsDoc.PreserveWhitespace = true;
            // Malformed XML makes LoadXml throw an XmlException, which reaches the caller.
            targetsDoc.LoadXml(targets );

            XmlNode machines = targetsDoc.DocumentElement; // <MACHINES> or <DEVICES>
            XmlNodeList computers = machines.ChildNodes;            
           
            // do the iteration and get dataset as well
            foreach(XmlNode guid in computers )
            {
                // The DeviceId is passed as a "?" parameter, not spliced into the SQL text.
                DataTable dataset = _database.ExecuteDataTableP( "select Computer_Idn from Computer where DeviceId = ? ", new object[] { guid.InnerText } );

                foreach(DataRow id in dataset.Rows )
                {
                    obj_list.Add( Convert.ToInt32( id[0] ));
                }
            }

            if( obj_list.Count > 0 )
            {
                ret_machines = (int[]) obj_list.ToArray( typeof( int ));                    
            }
             
            return ret_machines;
        }

        /// <summary>
        /// Adds the machines from XML.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="targets">The targets.</param>
        /// <param name="_database">The _database.</param>
        private void AddMachinesFromXML( Task task, string targets, CyviViaDatabase _database )
        {
            // Same null check as the BNF version: no matches leaves the task untouched.
            int[] machine_list = GetMachinesFromXML( targets, _database );
            if( machine_list != null )
            {                
                task.AddMachines( machine_list );              
            }
        }

        /// <summary>
        /// Adds the machines from XML.
        /// </summary>
        /// <param name="taskID">The task ID.</param>
        /// <param name="targets">The targets.</param>
        /// <param name="_database">The _database.</param>
        protected void AddMachinesFromXML(int taskID, string targets, CyviViaDatabase _database)
        {
            // By-ID variant. It adds one machine per TaskApi call, and earlier additions are not
            // undone if a later call throws.
            int[] machine_list = GetMachinesFromXML(targets, _database);
            if (machine_list != null)
            {
                TaskApi tapi = new TaskApi();
                for (int i = 0; i < machine_list.Length; i++)
                {
                    tapi.AddMachineToTaskWithObjid(taskID, machine_list[i]);
                }
            }
        }

        
        // Stores the async parameters passed in reserved (e.g. Report ID, reserved) for the task.

        private void AddTaskToAsync( string reserved, int TaskId, CyviViaDatabase _database )
        {
            //Need to have a transaction since we're doing 2 statements

            string[] reservedArray = reserved.Split( ',' );
            // reserved must hold at least two comma-separated parts, and parts after the second
            // are ignored. With "1234", reservedArray[1] throws inside the try after the delete
            // has run, so the rollback below undoes that delete.
            try 
            {
                // Delete-then-insert runs in one transaction, so the task's async entries are
                // either fully replaced or left as they were.
                _database.BeginTransaction();                                    
                _database.ExecuteNonQueryP(_DeleteAsyncEntries, TaskId);
                _database.ExecuteNonQueryP(_InsertAsyncEntries, TaskId, reservedArray[0], reservedArray[1]);
                _database.CommitTransaction();
            }
            catch 
            {                                
                // The bare throw rethrows after the rollback and keeps the original exception and
                // stack trace.
                _database.RollbackTransaction();
                throw;
            }            
        }

        /// <summary>
        /// Only AuthenticateUser is checked here, with no CheckPermission call, and there is no try
        /// block, so any exception from the lookup reaches the web service caller.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="GetDeliveryMethod will return a SwdDeliveryMethod object describing the software distribution delivery method." )]
        public SwdDeliveryMethod GetDeliveryMethod( int taskId )
        {   
            // ret_deliveryMethod stays null when authentication fails, and then the null-filled
            // struct below is returned.
            DeliveryMethod ret_deliveryMethod = null;
            SwdDeliveryMethod delivery;
            // SwdDeliveryMethod is a struct local; every field must be assigned before it can be
            // returned, so the empty result starts with nulls.
            delivery.DeliveryName = null;
            delivery.DeliveryType = null;
            delivery.DeliveryDescription = null;

            CyviViaDatabase _database;
            if( ( _database = AuthenticateUser()) != null )
            {
                TASK_DATA taskData = Tasks.Task.Find( _database, taskId);

                // The task's stored delivery method ID is resolved to a DeliveryMethod; a null
                // result leaves the returned fields null.
                ret_deliveryMethod = GetDeliveryMethodByID( taskData.deliverymethodid, _database );
            }

            if( ret_deliveryMethod != null )
            {
                delivery.DeliveryName = ret_deliveryMethod.Name;
                // GetDeliveryType turns the method's type value into the string sent to the
                // caller.
                delivery.DeliveryType = GetDeliveryType( ret_deliveryMethod.Type );
                delivery.DeliveryDescription = ret_deliveryMethod.Description;
                
            }

            return delivery;
        }  

        /// <summary>
        /// PkgType is upper-cased before the try, so a null argument throws there and is not
        /// logged. "ALL" and "" load every package; any other value is mapped by GetPkgType to a
        /// single type.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="ListDistributionPackages will return all packages specified by type. The default value is \"ALL\" for all packages. The types are MSI for MSI packages, SWD for CyviVia Software Distribution Packages, EXEC for executable files, BATCH for batch files, and MAC for Macintosh packages" )]               
        public DistributionPackageList ListDistributionPackages( string PkgType )
        {

            string pkg_type = PkgType.ToUpper();
            ArrayList list = new ArrayList();
            try
            {

                CyviViaDatabase _database;
                // Both the login and the software-distribution view right are needed. If either
                // fails, the method returns an empty array with count 0, not an error.
                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.SwdTaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    PackageTypes pkgs;
                    if( pkg_type == "ALL" || pkg_type.Length == 0 )
                    {
                        // The all-types path enumerates LoadAllPackages, while the single-type
                        // path below reads packages by index.
                        pkgs = new PackageTypes( _database.ConnectionString );   
                        foreach( Package pkg in pkgs.LoadAllPackages() )
                        {
                            DistributionPackage ret_pkg;
                            ret_pkg.PackageName = pkg.Name;
                            ret_pkg.PackageDescription = pkg.Description;
                            ret_pkg.PackageType = GetPkgTypeString( pkg.Type );
                            ret_pkg.PackagePrimaryFile = pkg.PrimaryFile;

                            list.Add( ret_pkg );
                        }
                        
                    }
                    else  // we only want one type of package returned
                    {
                        // GetPkgType maps the upper-cased name, such as "MSI" or "EXEC", to the
                        // TYPES value used to filter the package load.
                        TYPES pkgType = GetPkgType( pkg_type );
                        pkgs = new PackageTypes( _database.ConnectionString, pkgType );                        
                        // GetPackageCount is evaluated on every iteration; each index is then
                        // fetched with GetPackageTurbo.
                        for( int i=0; i<pkgs.GetPackageCount(); i++ )
                        {
                          Package pkg = pkgs.GetPackageTurbo(i);
                            DistributionPackage ret_pkg;
                            ret_pkg.PackageName = pkg.Name;
                            ret_pkg.PackageDescription = pkg.Description;
                            ret_pkg.PackageType = GetPkgTypeString( pkg.Type );
                            ret_pkg.PackagePrimaryFile = pkg.PrimaryFile;

                            list.Add( ret_pkg );
                        }
                    }                    
                }
            }
            catch( Exception e )
            {
                // After an exception, packages collected before it are still returned, so the list
                // can be partial.
                Log( "Exception in ListDistributionPackages(), Message = " + e.Message );
            }
            
            list.TrimToSize();
            // The typed array has exactly list.Count elements, so count always matches the array
            // length.
            DistributionPackage[] arrayRet = new DistributionPackage[ list.Count ];            
            for( int i=0; i<list.Count; i++ ) 
            {
                arrayRet[i] = (DistributionPackage) list[i];
            }
                        
            DistributionPackageList ret;
            ret.DistributionPackages = arrayRet;
            ret.count = list.Count;

            // A full garbage collection is forced on every call before returning.
            GC.Collect();
            return ret;
        }

        /// <summary>
        /// This method checks the general task right, not the software-distribution right used by
        /// the package and task listings.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="ListDeliveryMethod will return all delivery methods specified by deliverytype.For all delivery methods set deliverytype to an empty string. The DeliveryType can be PUSH for regular software distribution, PULL for policy  distribution, PUSHANDPULL for both, and MULTICAST for MULTICAST methods.")]
        public DeliveryMethodList ListDeliveryMethod( string DeliveryType)
        {        
            // A null DeliveryType throws at ToUpper, outside the try, so it is not logged.
            string delivery_type = DeliveryType.ToUpper();
            ArrayList list = new ArrayList();
            try
            {
                CyviViaDatabase _database;
                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.TaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ) )
                {
                    ArrayList delivery_method_list = new ArrayList();

                    // do all types
                    if( delivery_type == "ALL" || delivery_type.Length == 0 )
                    {                    
                        // "ALL" or "" walks the DELIVERY_METHODS values 0 through 4, one
                        // DeliveryMethodTypes load each; a value outside that range is never
                        // listed here.
                        for( int i=0; i<5; i++ ) 
                        {
                            DELIVERY_METHODS type = (DELIVERY_METHODS)i;
                          DeliveryMethodTypes dmt = new DeliveryMethodTypes(_database.ConnectionString, type);    
                          ArrayList methods = dmt.GetMethods();
                            foreach( DeliveryMethod method in methods )
                                delivery_method_list.Add( method );
                        }
                    }
                    else
                    {                    
                        // GetDeliveryTypeFromString maps names such as "PUSH" or "MULTICAST" to
                        // one DELIVERY_METHODS value.
                        DELIVERY_METHODS dm = GetDeliveryTypeFromString( delivery_type );
                      DeliveryMethodTypes dmt = new DeliveryMethodTypes(_database.ConnectionString, dm);       
                      ArrayList methods = dmt.GetMethods();
                        foreach( DeliveryMethod method in methods )
                            delivery_method_list.Add( method );
                
                    }


                    // Each DeliveryMethod is flattened into the SwdDeliveryMethod struct, with its
                    // type turned into a string by GetDeliveryType.
                    for( int i=0; i< delivery_method_list.Count; i++ )
                    {
                        DeliveryMethod method = (DeliveryMethod) delivery_method_list[i];

                        SwdDeliveryMethod ret_method;
                        ret_method.DeliveryName = method.Name;
                        ret_method.DeliveryType = GetDeliveryType( method.Type );
                        ret_method.DeliveryDescription = method.Description;

                        list.Add( ret_method );
                    }                                
                }
            }
            catch( Exception e )
            {
                // The message is concatenated into the format string, and DeliveryType fills the
                // {0} slot.
                Log( "Exception in ListDeliveryMethod() with DeliveryType = {0}, Message = "  + e.Message, DeliveryType );
            }

            list.TrimToSize();
            // Copies the boxed structs into a typed array whose length is the returned count.
            SwdDeliveryMethod[] arrayRet = new SwdDeliveryMethod[ list.Count ];
            {
                for( int i=0; i<list.Count; i++ )
                {
                    arrayRet[i] = (SwdDeliveryMethod) list[i];
                }            
            }

            {
                DeliveryMethodList ret;
                ret.DeliveryMethods = arrayRet;
                ret.count = list.Count;

                GC.Collect();
                return ret;
            }
        }     


        /// <summary>
        /// Needs the custom-job view right. Returns an empty list if login or permission fails, or
        /// a partial list if an exception occurs partway.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="ListCustomScripts will return all available scripts to logged-on user. The script type will be CUSTOM or OSD scripts" )]               
        public ScriptList ListCustomScripts()
        {

            ArrayList list = new ArrayList();

            try
            {
                CyviViaDatabase _database;
                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.CustJobRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    // get the scripts - FixScripts makes certain all scripts are in the database
                    // We don't want to use ListScripts because we imply that the scripts doesn't need to have been assigned or anything.
                    // This is so people can create a standalone script and call it multiple time.
                    // It also differentiates between custom scripts and OSD scripts    
                    HybridDictionary scripts = GetFileScripts();
                    // FixScriptsInDb runs on the full script set before filtering, so it also sees
                    // scripts this user will not be shown.
                    FixScriptsInDb( scripts );
                    
                    foreach( string file in scripts.Keys )
                    {
                        // Each script name is checked against the current user's ID; hidden
                        // scripts are skipped, not counted.
                        if( UserShouldSeeScript( file, _database.IDal.UserID ))
                        {
                            Script ret_script;
                            // No separator is inserted between GetLdPath() and "scripts", so the
                            // two strings are joined as they are.
                            string ldmf = GetLdPath() + "scripts\\" + file + ".ini";

                            // The 256-character buffer only receives the value; its contents are
                            // never read, and only the returned length is used.
                            int connect_capacity = 256;
                            StringBuilder connect_value = new StringBuilder( connect_capacity );

                            ret_script.ScriptName = file;                            

                            // GetPrivateProfileString returns the number of characters copied. A
                            // missing OSDPLUG key, or one with an empty value, yields the ""
                            // default and 0, so the script is CUSTOM; any non-empty value makes it
                            // OSD.
                            if( 0 != GetPrivateProfileString( "OWNER", "OSDPLUG", "", connect_value, (uint) connect_value.Capacity, ldmf )) 
                            {                                
                                ret_script.ScriptType = "OSD";
                            }
                            else
                            {                                
                                ret_script.ScriptType = "CUSTOM";
                            }

                            list.Add( ret_script );
                        }
                    }                    
                }
            }
            catch( Exception e )
            {
                Log( "Exception in ListCustomScripts(), Message = " + e.Message );
            }

            list.TrimToSize();
            // The array length equals list.Count, which is returned as count.
            Script[] arrayRet = new Script[ list.Count ];
            {
                for( int i=0; i<list.Count; i++ ) 
                {
                    arrayRet[i] = (Script) list[i];
                }
            }

            {
                ScriptList ret;
                ret.Scripts = arrayRet;
                ret.count = list.Count;

                GC.Collect();
                return ret;
            }
        }          
        /// <summary>
        /// Lists tasks visible to the current user through TaskTable, keeping each one whose kind
        /// matches a flag set in taskTypes, or every task when All is set. Needs the
        /// software-distribution view right; otherwise it returns an empty list.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="ListTasksSpecified will return all scheduled tasks available to the logged on user based on the types passed in.")]                                           
        public ScheduledTaskList ListTasksSpecified( TaskTypeExternal taskTypes )
        {                
            ArrayList list = new ArrayList();
            try
            {
                CyviViaDatabase _database;
                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.SwdTaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    // TaskTable is built for the current user's ID, so AllTasks already holds only
                    // that user's tasks.
                    TaskTable taskTable = new TaskTable(_database.ConnectionString, _database.IDal.UserID);
                    bool shouldAdd;
                    foreach( Task task in taskTable.AllTasks )
                    {
                        // The else-if chain stops at the first matching kind. Any match gives the
                        // same true result, so the order of the tests does not change which tasks
                        // are included.
                        shouldAdd = false;
                        if( taskTypes.All )
                            shouldAdd = true;
                        else if( task.IsSoftwareDistribution && taskTypes.SoftwareDistribution )
                            shouldAdd = true;
                        else if( task.IsAdvanceAgent && taskTypes.AdvancedAgent )
                            shouldAdd = true;
                        else if( task.IsClientConfig && taskTypes.ClientConfig )
                            shouldAdd = true;
                        else if( task.IsCustjob && taskTypes.CustJob )
                            shouldAdd = true;
                        else if( task.IsRestoreClientRecords && taskTypes.RestoreClientRecords )
                            shouldAdd = true;
                        else if( task.IsSecurityAndPatchManager && taskTypes.SecurityAndPatchManager )
                            shouldAdd = true;
                        else if( task.IsServerProvisioning && taskTypes.ServerProvisioning )
                            shouldAdd = true;
                        else if( task.IsUDD && taskTypes.UDD )
                            shouldAdd = true;
                        else if( task.IsVulscan && taskTypes.Vulscan )
                            shouldAdd = true;
                        
                        if( shouldAdd )
                        {
                            // marshal a task back...
                            ScheduledTask ret_task = new ScheduledTask();
                            // new ScheduledTask() zeroes every field, so the script, package and
                            // delivery names stay null for task kinds other than the two handled
                            // below.
                            ret_task.TaskID = task.Id;
                            ret_task.TaskName = task.Name;

                            if( task.IsCustjob )
                            {
                                // Custom-job tasks report only their script name.
                                ret_task.ScriptName = taskTable.GetTaskScriptName( task.Id );
                            }
                            else if( task.IsSoftwareDistribution )
                            {
                                // Software-distribution tasks report their package and delivery
                                // method names through the SoftwareDistributionTask loaded by ID.
                                SoftwareDistributionTask swd_task = (SoftwareDistributionTask)taskTable.GetSoftwareDistributionTask( task.Id );
                                ret_task.PackageName = swd_task.Package.Name;
                                ret_task.DeliveryMethodName = swd_task.DeliveryMethod.Name;
                            }

                            ret_task.Status = task.Status;
                            // GetRecurring derives the recurrence text from the task.
                            ret_task.Recurring = GetRecurring( task );

                            ret_task.StartTime = task.StartTime.ToString();
                            // The target counts come from the Task object's own counters.
                            ret_task.AllTargetCount = task.AllTargetsCount;
                            ret_task.CompletedTargetCount = task.CompletedTargetsCount;
                            ret_task.FailedTargetCount = task.FailedTargetsCount;                                                

                            list.Add( ret_task );                        
                        }
                    }              
                }                
            }
            catch( Exception e )
            {
                // An exception stops the loop; tasks collected before it are still returned.
                Log( "Exception in ListSWDTasks(), Message = " + e.Message );
            }

            list.TrimToSize();
            // Copies the boxed tasks into a typed array sized by list.Count.
            ScheduledTask[] arrayRet = new ScheduledTask[ list.Count ];
            {
                for( int i=0; i<list.Count; i++ ) 
                {
                    arrayRet[i] = (ScheduledTask) list[i];
                }
            }

            {
                ScheduledTaskList ret;
                ret.ScheduledTasks = arrayRet;
                ret.count = list.Count;

                GC.Collect();
                return ret;
            }
        }


        [ WebMethod(EnableSession=true, Description="ListSWDTasks will return all scheduled tasks available to the logged on user.")]                                           
        public ScheduledTaskList ListSWDTasks()
        {
            // A new TaskTypeExternal leaves All false, so only software-distribution and
            // custom-job tasks are returned.
            TaskTypeExternal taskType = new TaskTypeExternal();
            taskType.SoftwareDistribution = true;
            taskType.CustJob = true;
            return ListTasksSpecified( taskType );
        }


        /// <summary>
        /// Builds a ScheduledTask for tasks that are neither software distribution nor custom jobs,
        /// using TaskMachine stats and TaskApi. Status and Recurring stay null. If FindTask throws
        /// after the stats were read, the counts are filled but TaskID stays 0.
        /// </summary>
        private ScheduledTask GetNonSDTaskData( CyviViaDatabase _database, int TaskID )
        {
            // Every field is set first, because the struct must be fully assigned before the catch
            // path can return it.
            ScheduledTask ret;
            ret.ScriptName = null;
            ret.PackageName = null;
            ret.DeliveryMethodName = null;
            ret.Status = null;
            ret.Recurring = null;
            ret.StartTime = null;
            ret.AllTargetCount = 0;
            ret.CompletedTargetCount = 0;
            ret.FailedTargetCount = 0;
            ret.TaskID = 0;
            ret.TaskName = null;

            try 
            {
                int failed = 0;
                int ready = 0;
                int notready = 0;
                Tasks.TaskMachine.GetTaskMachineStats(_database, TaskID, out failed, out ready, out notready);
                // The total is the sum of the three buckets, and ready counts as completed. E.g.
                // failed=2, ready=5, notready=3 gives AllTargetCount 10, CompletedTargetCount 5
                // and FailedTargetCount 2.
                ret.AllTargetCount = failed + ready + notready;
                ret.CompletedTargetCount = ready;
                ret.FailedTargetCount = failed;
                
                TaskApi tapi = new TaskApi();
                TASK_DATA taskdata = new TASK_DATA();
                tapi.FindTask( TaskID, out taskdata );
                ret.TaskID = taskdata.taskid;
                ret.TaskName = taskdata.taskName;
                ret.Recurring = null;
                // StartTime comes from the task's last start time (timeLastStart), converted to a
                // DateTime by Database.TimeTToDateTime, not from a scheduled start.
                ret.StartTime = Database.TimeTToDateTime( taskdata.timeLastStart).ToString();                
            }
            catch( Exception e )
            {
              Log( e.Message );
            }
            return ret;
        }


        /// <summary>
        /// Returns a list of at most one entry for the given device in the task, or an empty list
        /// if any step throws. Status here is the machine's numeric iStatus as text.
        /// </summary>
        private ArrayList GetNonSDMachineList( CyviViaDatabase _database, int TaskID, string DeviceID )
        {
            TaskApi tapi = new TaskApi();
            int ObjId = 0;
            ArrayList ret_list = new ArrayList();

            try
            {
                // The DeviceID is first resolved to the computer object ID that
                // GetTaskMachineDataTurboOnly expects.
                tapi.GetComputerObjid( _database, DeviceID, out ObjId );

                MACHINE_DATA result = new MACHINE_DATA();
                tapi.GetTaskMachineDataTurboOnly( TaskID, ObjId, out result );

                TaskMachineData machinedata;
                machinedata.GUID = result.szDeviceID;
                machinedata.Name = result.szDisplayName;
                machinedata.Status = result.iStatus.ToString();

                ret_list.Add( machinedata );
            }
            catch( Exception e )
            {
              Log( e.Message );
            }
            return ret_list;
        }


        /// <summary>
        /// For software-distribution and custom-job tasks, scans the task's machines for the
        /// device. Other task kinds go through the non-SD helpers. Exceptions go to Trace instead
        /// of Log, and whatever was built before the failure is returned.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="GetTaskStatusForMachine will return the result for a specific machine in the task.")]                                           
        public TaskMachineDataList GetTaskStatusForMachine( int TaskID, string DeviceID )
        {                                    
            ArrayList ret_list = new ArrayList();
            ScheduledTask ret_task;
            // All fields are set up front so the struct can be returned even if authentication,
            // permission or the lookup fails.
            ret_task.PackageName = null;
            ret_task.DeliveryMethodName = null;
            ret_task.ScriptName = null;
            ret_task.Status = null;
            ret_task.Recurring = null;
            ret_task.StartTime = null;
            ret_task.AllTargetCount = 0;
            ret_task.CompletedTargetCount = 0;
            ret_task.FailedTargetCount = 0;
            ret_task.TaskID = 0;
            ret_task.TaskName = null;

            try 
            {            
                CyviViaDatabase _database;

                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.SwdTaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    TaskTable taskTable = new TaskTable(_database.ConnectionString, _database.IDal.UserID);
                    Task task = taskTable.GetTask( TaskID );
                    // Only these two task kinds are read through TaskTable; every other kind
                    // replaces ret_task with GetNonSDTaskData's result.
                    if( task.IsSoftwareDistribution || task.IsCustjob )
                    {
                        ret_task.TaskID = task.Id;
                        ret_task.TaskName = task.Name;
                        ret_task.Status = task.Status; 

                        if( task.IsCustjob )
                        {
                            ret_task.ScriptName = taskTable.GetTaskScriptName( task.Id );
                        }
                        else
                        {
                            SoftwareDistributionTask swd_task = (SoftwareDistributionTask)taskTable.GetSoftwareDistributionTask( task.Id );
                            ret_task.PackageName = swd_task.Package.Name;
                            ret_task.DeliveryMethodName = swd_task.DeliveryMethod.Name;
                        }

                        ret_task.AllTargetCount = task.AllTargetsCount;
                        ret_task.CompletedTargetCount = task.CompletedTargetsCount;
                        ret_task.FailedTargetCount = task.FailedTargetsCount;
                        ret_task.Recurring = GetRecurring( task );
                        ret_task.StartTime = task.StartTime.ToString();

                        // The machine list is walked in order until the first device that matches.
                        foreach( MACHINE_DATA mdata in taskTable.GetMachines( TaskID ))
                        {
                            // String == compares ordinally and is case-sensitive, so a DeviceID
                            // that differs only in letter case matches nothing and gives
                            // DeviceCount 0.
                            if( mdata.szDeviceID == DeviceID )
                            {
                                TargetMachine machine = new TargetMachine( _database.ConnectionString, mdata, false, 0, "" );
                                TaskMachineData machinedata;
                                machinedata.GUID = mdata.szDeviceID;
                                machinedata.Name = mdata.szDisplayName;
                                // Status here is TargetMachine's text, not the numeric status that
                                // the non-SD path returns.
                                machinedata.Status = machine.Status;

                                ret_list.Add( machinedata );
                                // The break keeps at most one entry, even if the device appears
                                // more than once.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // this is a non-sd task -MAC, Patch, or Job tasks, in the old world, etc.
                        ret_task = GetNonSDTaskData( _database, TaskID );
                        // The helper's list fully replaces ret_list, which holds at most one
                        // entry.
                        ret_list = GetNonSDMachineList( _database, TaskID, DeviceID );
                    }
                }
            }                        
            catch( Exception e )
            {
                Trace.WriteLine( e );
            }

            ret_list.TrimToSize();
            // DeviceCount is set from the same count as the array length.
            TaskMachineData[] arrayRet = new TaskMachineData[ ret_list.Count ];
            {
                for( int i=0; i<ret_list.Count; i++ ) 
                {
                    arrayRet[i] = (TaskMachineData) ret_list[i];
                }
            }

            {
                TaskMachineDataList ret;
                ret.DeviceData = arrayRet;
                ret.DeviceCount = ret_list.Count;
                ret.TaskInfo = ret_task;

                GC.Collect();
                return ret;
            }
        }
        
        /// <summary>
        /// Returns every machine in the task with its status. TaskInfo is filled only for
        /// software-distribution and custom-job tasks and stays zeroed for other kinds, while the
        /// machine list is built for every kind.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="GetTaskMachineStatus will return the result for each machine specified in the task.")]                                           
        public TaskMachineDataList GetTaskMachineStatus( int TaskID )
        {                                    
            ArrayList ret_list = new ArrayList();
            ScheduledTask ret_task;
            ret_task.DeliveryMethodName = null;
            ret_task.ScriptName = null;
            ret_task.PackageName = null;
            ret_task.Status = null;
            ret_task.Recurring = null;
            ret_task.StartTime = null;
            ret_task.AllTargetCount = 0;
            ret_task.CompletedTargetCount = 0;
            ret_task.FailedTargetCount = 0;
            ret_task.TaskID = 0;
            ret_task.TaskName = null;

            try 
            {            
                CyviViaDatabase _database;

                // If login or permission fails, the result has no devices and a zeroed TaskInfo.
                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.SwdTaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    TaskTable taskTable = new TaskTable(_database.ConnectionString, _database.IDal.UserID);
                    Task task = (Task)taskTable.GetTask( TaskID );
                    if( task.IsSoftwareDistribution || task.IsCustjob )
                    {
                        ret_task.TaskID = task.Id;
                        ret_task.TaskName = task.Name;
                        ret_task.Status = task.Status; 

                        if( task.IsCustjob )
                        {
                            ret_task.ScriptName = taskTable.GetTaskScriptName( task.Id );
                        }
                        else
                        {
                            SoftwareDistributionTask sd_task = (SoftwareDistributionTask)taskTable.GetSoftwareDistributionTask( task.Id );
                            ret_task.PackageName = sd_task.Package.Name;
                            ret_task.DeliveryMethodName = sd_task.DeliveryMethod.Name;
                        }

                        ret_task.AllTargetCount = task.AllTargetsCount;
                        ret_task.CompletedTargetCount = task.CompletedTargetsCount;
                        ret_task.FailedTargetCount = task.FailedTargetsCount;
                        ret_task.Recurring = GetRecurring( task );
                        ret_task.StartTime = task.StartTime.ToString();
                    }
                    // This loop sits outside the task-kind test, so machines are listed whatever
                    // the task's kind.
                    foreach( MACHINE_DATA mdata in taskTable.GetMachines(TaskID))
                    {
                        // A TargetMachine is built per row only to obtain its Status text.
                        TargetMachine machine = new TargetMachine( _database.ConnectionString, mdata, false, 0, "" );
                        TaskMachineData machinedata;
                        machinedata.GUID = mdata.szDeviceID;
                        machinedata.Name = mdata.szDisplayName;
                        machinedata.Status = machine.Status;

                        ret_list.Add( machinedata );
                    }
                }
            }                        
            catch( Exception e )
            {
                // An exception stops the loop; machines collected before it are still returned.
                Log( "Exception in GetTaskMachineStatus() TaskID = {0}, Message = " + e.Message, TaskID );
            }

            ret_list.TrimToSize();
            TaskMachineData[] arrayRet = new TaskMachineData[ ret_list.Count ];
            {
                for( int i=0; i<ret_list.Count; i++ ) 
                {
                    arrayRet[i] = (TaskMachineData) ret_list[i];
                }
            }

            {
                TaskMachineDataList ret;
                ret.DeviceData = arrayRet;
                ret.DeviceCount = ret_list.Count;
                ret.TaskInfo = ret_task;

                GC.Collect();
                return ret;
            }
        }

        /// <summary>
        /// Returns one task's summary. Software-distribution and custom-job tasks read from
        /// TaskTable, and other kinds fall back to GetNonSDTaskData. Failed authentication or
        /// permission returns the zeroed struct.
        /// </summary>
        [ WebMethod(EnableSession=true, Description="GetTaskStatus will return the task result.")]                                           
        public ScheduledTask GetTaskStatus( int TaskID )
        {   
            ScheduledTask ret_task;
            ret_task.ScriptName = null;
            ret_task.PackageName = null;
            ret_task.DeliveryMethodName = null;
            ret_task.Status = null;
            ret_task.Recurring = null;
            ret_task.StartTime = null;
            ret_task.AllTargetCount = 0;
            ret_task.CompletedTargetCount = 0;
            ret_task.FailedTargetCount = 0;
            ret_task.TaskID = 0;
            ret_task.TaskName = null;

            try 
            {            

                CyviViaDatabase _database;

                if( ( _database = AuthenticateUser()) != null && CheckPermission( (int)RIGHTS.SwdTaskRight, (int)RIGHTS_VALUES.GENERAL_VIEW_RIGHT ))
                {
                    TaskTable taskTable = new TaskTable(_database.ConnectionString, _database.IDal.UserID);
                    Task task = (Task)taskTable.GetTask( TaskID );
                    // The custom-job test comes first, so a task flagged as both reports a script
                    // name and no package.
                    if( task.IsCustjob || task.IsSoftwareDistribution )
                    {
                        ret_task.TaskID = task.Id;
                        ret_task.TaskName = task.Name;
                        ret_task.Status = task.Status;            
                        ret_task.AllTargetCount = task.AllTargetsCount;
                        ret_task.CompletedTargetCount = task.CompletedTargetsCount;
                        ret_task.FailedTargetCount = task.FailedTargetsCount;

                        if( task.IsCustjob )
                        {
                            ret_task.ScriptName = taskTable.GetTaskScriptName( task.Id );
                        }
                        else if( task.IsSoftwareDistribution )
                        {
                            SoftwareDistributionTask sd_task = (SoftwareDistributionTask) taskTable.GetSoftwareDistributionTask( task.Id );
                            ret_task.PackageName = sd_task.Package.Name;
                            ret_task.DeliveryMethodName = sd_task.DeliveryMethod.Name;
                        }

                        ret_task.Recurring = GetRecurring( task );
                        ret_task.StartTime = task.StartTime.ToString();                      
                    }
                    else
                    {
                        // The helper's result replaces every field, including the zeroed defaults
                        // set above.
                        ret_task = GetNonSDTaskData( _database, TaskID );
                    }
                }
            }            
            catch( Exception e )
            {
                // Fields assigned before an exception remain in the returned struct.
                Log( "Exception in GetTaskStatus() TaskID = {0}, Message = " + e.Message, TaskID );           
            }

            GC.Collect();
            return ret_task;
        }

    }
}
