/*
 * Provides the console's business objects for software distribution: task lists filtered by the
 * viewing user's access, per-computer task logs, multicast delivery options held inside validated
 * ranges, MD5 hashes of package files, detection of agent executables, a native semaphore handle
 * and localized target type names. Task lists pass from TaskSummaryTable through one shared filter
 * that wraps each row and keeps only the rows the viewer may access. Hasherizer is the common file
 * opener: it redirects a path, then opens it locally, over a share after authenticating, or over
 * HTTP. CyviviaClientExe reuses that opener to scan bytes instead of hashing them.
 * MulticastOptions starts from defaults or a stored row, and Commit or Delete writes it back.
 */
using System;
using System.Net;
using System.Text;
using System.Web;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Xml.XPath;
using System.IO;
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Database.Tasks;
using CyviVia.ManagementSuite.APM.Interfaces;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// TaskSummary wraps a Task_Table row with all the knowledge needed for the outside world.  This
    /// outside world is really the user interface.
    /// </summary>
    public class TaskSummaries
    {
        protected static TaskSummary[] SummariesFromETasks( List<ETask> list, int viewingUserId )
        {
            // A null or empty list returns an empty array before any User is built, so no user
            // lookup happens when there are no rows.
            if (list == null || list.Count == 0 )
                return new TaskSummary[0];

            // The viewing user is built once and shared by every access check in the loop below.
            User viewingUser = new User( viewingUserId );

            ArrayList coll = new ArrayList();
            // Rows keep their incoming order. A row is dropped when CanUserAccessTask says no, so
            // the result can be shorter than the list.
            foreach ( ETask row in list )
            {
                TaskSummary ts = new TaskSummary( row );
                if ( ts.CanUserAccessTask( viewingUser ) )
                    coll.Add( ts );
            }
            // ArrayList.ToArray with the element type produces a typed TaskSummary[] that callers
            // can index directly.
            return (TaskSummary[])coll.ToArray( typeof( TaskSummary ) );
        }

        public static TaskSummary[] GetUserTasks( int consoleUserIdn, int viewingUserId )
        {
            // This overload and the other short overloads below forward null for exeName and
            // Task.ScriptType.Unknown for scriptType, so each listing has one query path.
            return GetUserTasks( consoleUserIdn, viewingUserId, null, Task.ScriptType.Unknown );
        }

        public static TaskSummary[] GetUserTasks( int consoleUserIdn, int viewingUserId, string exeName, Task.ScriptType scriptType )
        {
            // Tasks belonging to the console user. The viewer passed in decides which of them
            // survive the access filter.
            return SummariesFromETasks( TaskSummaryTable.GetUserTasks( consoleUserIdn, exeName, scriptType ), viewingUserId );
        }

        public static TaskSummary[] GetUserAndCommonTasks( int consoleUserIdn, int viewingUserId )
        {
            return GetUserAndCommonTasks( consoleUserIdn, viewingUserId, null, Task.ScriptType.Unknown );
        }

        public static TaskSummary[] GetUserAndCommonTasks( int consoleUserIdn, int viewingUserId, string exeName, Task.ScriptType scriptType )
        {
            // The console user's tasks and the common tasks come back in one query, then go
            // through the same access filter.
            return SummariesFromETasks( TaskSummaryTable.GetUserAndCommonTasks( consoleUserIdn, exeName, scriptType ), viewingUserId );
        }

        public static TaskSummary[] GetAllTasks( int consoleUserIdn, int viewingUserId )
        {
            return GetAllTasks( consoleUserIdn, viewingUserId, null, Task.ScriptType.Unknown );
        }

        public static TaskSummary[] GetAllTasks( int consoleUserIdn, int viewingUserId, string exeName, Task.ScriptType scriptType )
        {
            // The console user's id and the filters go to the table method, whose all-tasks query
            // binds only the filters. The viewing user's id is used only for the access filter.
            return SummariesFromETasks( TaskSummaryTable.GetAllTasks( consoleUserIdn, exeName, scriptType ), viewingUserId );
        }

        public static TaskSummary[] GetAllTasks( int viewingUserIdn )
        {
            // This overload takes no console user or filter arguments. It lists every task row and
            // leaves only the viewing user's access check.
            return SummariesFromETasks( TaskSummaryTable.GetAllTasks(), viewingUserIdn );
        }

        public static TaskSummary[] GetCommonTasks( int viewingUserId )
        {
            return GetCommonTasks( viewingUserId, null, Task.ScriptType.Unknown );
        }

        public static TaskSummary[] GetCommonTasks( int viewingUserId, string exeName, Task.ScriptType scriptType )
        {
            // Common tasks do not depend on a console user, so only the filters reach the table
            // query.
            return SummariesFromETasks( TaskSummaryTable.GetCommonTasks( exeName, scriptType ), viewingUserId);
        }

        public static TaskSummary[] GetAllPolicyTasks( int consoleUserIdn, int viewingUserId )
        {
            return GetAllPolicyTasks( consoleUserIdn, viewingUserId, null, Task.ScriptType.Unknown );
        }

        public static TaskSummary[] GetAllPolicyTasks( int consoleUserIdn, int viewingUserId, string exeName, Task.ScriptType scriptType )
        {
            // The Policy behavior type is passed twice, once cast to int and once as the enum,
            // because the table method takes both forms.
            return SummariesFromETasks( TaskSummaryTable.GetAllPolicyTasks( consoleUserIdn, (int)BehaviorTypeEnum.Policy,
                BehaviorTypeEnum.Policy, exeName, scriptType ), viewingUserId );
        }

        public static TaskSummary GetTaskSummary( int taskId, int viewingUserId )
        {
            // The lookup yields at most the matching row, and it still passes through the access
            // filter.
            TaskSummary[] summaries = SummariesFromETasks( TaskSummaryTable.GetTaskSummary( taskId ), viewingUserId );
            // An empty result covers two cases: the id does not exist, or the viewer may not
            // access the task. Both throw TaskNotFoundException, so callers cannot tell them
            // apart.
            if ( summaries.Length == 0 )
            {
                throw new TaskNotFoundException( taskId );
            }

            return summaries[0];
        }

    }


    /// <summary>
    /// TaskLog wraps the Task_Computer_Logs_Table and is used to retrieve task logs.  This class contains
    /// no knowledge of what a task log really is.  ( Lacking in relation to the rest of this code, but the way
    /// things were before I started working on this. )
    /// </summary>
    [GuidAttribute( "66BBF758-9622-4f9f-80D6-F404B5A78928" ), ClassInterfaceAttribute( ClassInterfaceType.None )]
    [ComVisible( true )]
    public class TaskLog : ITaskMachineLog
    {
        ////////////////
        // Constructors
        ////////////////
        public TaskLog()
        {

        }

        ///////////////////////
        // Public interface
        ///////////////////////
        public bool TaskHasLog( string connectionString, int taskId, int computerId )
        {
            // Each method builds its own Data.TaskLog from the connection string, so this class
            // keeps no connection or state between calls.
            bool result = false;

            // Every failure here is swallowed and reported as false. A database error therefore
            // looks the same as a missing log.
            try
            {  
                Data.TaskLog log = new Data.TaskLog( connectionString );
                log.TaskId = taskId;
                log.ComputerId = computerId;
                result = log.DoesLogExist();
            }
            catch ( Exception )
            {
                // hide this exception - DALSALOR doesn't use the results of this method.
                result = false;
            }

            return result;
        }

        public string ReadLog( string connectionString, int taskId, int computerId )
        {
            // The empty string is returned only if GetLog itself yields it. Any failure is
            // rethrown instead.
            string log = "";
            try
            {
                Data.TaskLog computerLog = new Data.TaskLog( connectionString );
                computerLog.TaskId = taskId;
                computerLog.ComputerId = computerId;
                log = computerLog.GetLog();
            }
            catch ( Exception exception )
            {
                // The original exception goes in as the inner exception, so the cause is kept for
                // logging.
                throw new CannotReadTaskLogException( exception );
            }

            return log;
        }

        [MTAThread]
        public void SaveLog( string connectionString, int taskId, int computerId, string log )
        {
            // TaskId and ComputerId must be set before WriteLog, because they pick the row that
            // receives the log text.
            try
            {
                Data.TaskLog computerLog = new Data.TaskLog( connectionString );
                computerLog.TaskId = taskId;
                computerLog.ComputerId = computerId;
                computerLog.WriteLog( log );
            }
            catch ( Exception exception )
            {
                // Save failures are wrapped in CannotSaveTaskLogException, which keeps the cause
                // but gives callers one exception type to catch.
                throw new CannotSaveTaskLogException( exception );
            }
        }

        public void DeleteLog( string connectionString, int taskId, int computerId )
        {
            try
            {
                // Deletion is keyed by the same task and computer pair as reading and saving.
                Data.TaskLog computerLog = new Data.TaskLog( connectionString );
                computerLog.TaskId = taskId;
                computerLog.ComputerId = computerId;
                computerLog.DeleteLog();
            }
            catch ( Exception exception )
            {
                // Delete failures are wrapped like save failures, with the cause kept as the inner
                // exception.
                throw new CannotDeleteTaskLogException( exception );
            }
        }
    }

    /// <summary>
    /// Loads once, at construction, the set of computers that have a log for one task, then answers
    /// membership questions from memory without going back to the database.
    /// </summary>
    public class TargetLogs
    {
        //////////////////////
        // Protected members
        //////////////////////
        protected int[] _computersWithLogs = new int[0] ;

        ////////////////
        // Constructors
        ////////////////
        public TargetLogs( string connectionString, int taskId )
        {
            Data.TaskLog computerLogs = new Data.TaskLog( connectionString ) ;
            // The query runs only here, so logs written after construction are not seen by this
            // instance.
            DataTable table = computerLogs.GetComputersWithLogsByTaskId( taskId ) ;
            if ( table == null )
                return ;

            // The array is sized to the row count exactly, and each Computer_Idn is copied in row
            // order.
            _computersWithLogs = new int[table.Rows.Count] ;

            int i = 0 ;
            foreach ( DataRow row in table.Rows )
            {
                _computersWithLogs[i] = Convert.ToInt32( row["Computer_Idn"] );
                ++i ;
            }
        }

        ///////////////////
        // Public methods
        ///////////////////
        public bool DoesComputerHaveLog( int computerIdn )
        {
            // Array.BinarySearch gives a reliable answer only on an ascending array. This method
            // therefore relies on the rows arriving sorted by Computer_Idn. A non-negative index
            // means the id was found.
            return Array.BinarySearch( _computersWithLogs, computerIdn ) >= 0 ;
        }
    }

    /// <summary>
    /// Holds one multicast options record in memory. Every numeric setter clamps or checks its
    /// value through IntRange.Validate against a fixed range, and the record goes to and from the
    /// store as a HybridDictionary keyed by column name.
    /// </summary>
    public class MulticastOptions
    {
        //////////////////////
        // Protected members
        //////////////////////
        MulticastTable _multicastTable ;
        /// <summary>
        /// Backing record for all properties. multicastIdn of -1 marks a record not yet stored, and
        /// Commit branches on that value.
        /// </summary>
        MULTICAST_OPTIONS_DATA _options ;

        /////////////////////
        // Public properties
        /////////////////////
        public int Id
        {
            get
            {
                // Read-only from outside. The id changes only through Commit, ClearId, Clear or
                // FromDictionary.
                return _options.multicastIdn ;
            }
        }

        public DOMAIN_DISCOVERY DomainDiscoveryOption
        {
            get
            {
                // Stored as an int and cast to the enum on each read, so stored values outside the
                // enum still come back as a DOMAIN_DISCOVERY value.
                return (DOMAIN_DISCOVERY)_options.DomainDiscoveryOption ;
            }
            set
            {
                _options.DomainDiscoveryOption = (int)value ;
            }
        }

        public int MaxThreads
        {
            get
            {
                return _options.MaxThreads ;
            }
            set
            {
                // A value from the UI is not stored raw. It goes through IntRange.Validate with
                // MaxThreadsRange first.
                _options.MaxThreads = IntRange.Validate( value, MaxThreadsRange );
            }
        }

        /// <summary>
        /// Each range property returns a new IntRange on every read, so a caller cannot change the
        /// limits used by the setter.
        /// </summary>
        public IntRange MaxThreadsRange
        {
            get
            {
                // emulate the effect of the Intel implementation of :
                // multicaster --nlimitnumthreads
                // It was limited by the 256 - 16 threads used by the network card.
                // ( Actually, it was 239 - 15 )
                return new IntRange( 240, 1, 1 );
            }
        }

        public int FailedMachineLimit
        {
            get
            {
                return _options.FailedMachineLimit ;
            }
            set
            {
                // Validated against FailedMachineLimitRange. Clear writes its default of 240 to
                // the field directly, without calling Validate.
                _options.FailedMachineLimit = IntRange.Validate( value, FailedMachineLimitRange );
            }
        }

        public IntRange FailedMachineLimitRange
        {
            get
            {
                // emulating multicaster --nfailedmachinelimit
                return new IntRange( 240, 0, 1 );
            }
        }

        public int DaysInCache
        {
            get
            {
                return _options.DaysInCache ;
            }
            set
            {
                // Validated against DaysInCacheRange. Clear's default of 2 is written directly.
                _options.DaysInCache = IntRange.Validate( value, DaysInCacheRange );
            }
        }

        public IntRange DaysInCacheRange
        {
            get
            {
                // emulating multicaster /daysincache ( --nworkerdaysincache )
                return new IntRange( 3650, 1, 1 ); 
            }
        }

        public int DaysInCacheOnRep
        {
            get
            {
                return _options.DaysInCacheOnRep ;
            }
            set
            {
                // The replica cache period has its own, wider range from DaysInCache's, and its
                // default in Clear is 14.
                _options.DaysInCacheOnRep = IntRange.Validate( value, DaysInCacheOnRepRange );
            }
        }

        public IntRange DaysInCacheOnRepRange
        {
            get
            {
                // emulating multicaster /daysincacheonrep ( --nrepdaysincache )
                return new IntRange( 7300, 1, 1 );
            }
        }

        public int WANMinSleep
        {
            get
            {
                return _options.WANMinSleep;
            }
            set
            {
                // The WAN and local sleep settings all use identical ranges and are validated one
                // by one. No setter compares a minimum with its maximum.
                _options.WANMinSleep = IntRange.Validate( value, WANMinSleepRange );
            }
        }

        public IntRange WANMinSleepRange
        {
            get
            {
                return new IntRange( 2500, 0, 1 ); // match multicaster
            }
        }

        public int WANMaxSleep
        {
            get
            {
                return _options.WANMaxSleep;
            }
            set
            {
                _options.WANMaxSleep = IntRange.Validate( value, WANMaxSleepRange );
            }
        }

        public IntRange WANMaxSleepRange
        {
            get
            {
                return new IntRange( 2500, 0, 1 ); // match multicaster
            }
        }

        public int LocalMinSleep
        {
            get
            {
                return _options.LocalMinSleep;
            }
            set
            {
                _options.LocalMinSleep = IntRange.Validate( value, LocalMinSleepRange );
            }
        }

        public IntRange LocalMinSleepRange
        {
            get
            {
                return new IntRange( 2500, 0, 1 ); // match multicaster
            }
        }

        public int LocalMaxSleep
        {
            get
            {
                return _options.LocalMaxSleep;
            }
            set
            {
                _options.LocalMaxSleep = IntRange.Validate( value, LocalMaxSleepRange );
            }
        }

        public IntRange LocalMaxSleepRange
        {
            get
            {
                return new IntRange( 2500, 0, 1 ); // match multicaster
            }
        }

        public bool MCRepWakeOnLAN
        {
            get
            {
                return _options.MCRepWakeOnLAN ;
            }
            set
            {
                // A plain bool with no range. ToDictionary stores it as 1 or 0.
                _options.MCRepWakeOnLAN = value;
            }
        }

        public int WakeOnLANSleep
        {
            get
            {
                return _options.WakeOnLANSleep;
            }
            set
            {
                // Validated against WakeOnLANSleepRange. Clear writes the default of 120 directly.
                _options.WakeOnLANSleep = IntRange.Validate( value, WakeOnLANSleepRange );
            }
        }

        public IntRange WakeOnLANSleepRange
        {
            get
            {
                // emulating MulticasterConstants.h's machine total sleep time in minutes defines
                // TOTAL_MAX_SLEEP( 3600 )
                return new IntRange( 3600, 0, 1 );
            }
        }

        /////////////////////
        // Internal methods
        /////////////////////
        internal void ClearId()
        {
            // Marks the record as unsaved, so the next Commit inserts a new row instead of
            // modifying the old one.
            _options.multicastIdn = -1 ;
        }

        internal HybridDictionary ToDictionary()
        {
            // The keys here are the store's column names, not the property names. For example,
            // DaysInCacheOnRep is saved under RepDaysInCache, and FromDictionary must use the same
            // keys.
            HybridDictionary dictionary = new HybridDictionary();

            dictionary["MulticastOptions_Idn"] = _options.multicastIdn;
            dictionary["DomainDiscovery"] = (int)this.DomainDiscoveryOption;
            dictionary["MaxThreads"] = this.MaxThreads;
            dictionary["FailedMachineLimit"] = this.FailedMachineLimit;
            dictionary["DaysInCache"] = this.DaysInCache;
            dictionary["RepDaysInCache"] = this.DaysInCacheOnRep;
            dictionary["WANMinSleep"] = this.WANMinSleep;
            dictionary["WANMaxSleep"] = this.WANMaxSleep;
            dictionary["LocalMinSleep"] = this.LocalMinSleep;
            dictionary["LocalMaxSleep"] = this.LocalMaxSleep;
            // The bool becomes 1 for true and 0 for false, because the store keeps this flag as an
            // integer.
            dictionary["MCRepWOL"] = Convert.ToInt32( this.MCRepWakeOnLAN );
            dictionary["WOLSleep"] = this.WakeOnLANSleep;

            return dictionary;
        }

        void FromDictionary( HybridDictionary data )
        {
            // The id is written straight to the field. Every other value goes through its property
            // setter, so loaded data is validated the same way as UI input.
            _options.multicastIdn = Convert.ToInt32( data["MulticastOptions_Idn"] );
            // Convert.ToInt32 turns a null or missing entry into 0, so an absent key becomes 0 and
            // is then validated.
            this.DomainDiscoveryOption = (DOMAIN_DISCOVERY)Convert.ToInt32( data["DomainDiscovery"] );
            this.MaxThreads = Convert.ToInt32( data["MaxThreads"] );
            this.FailedMachineLimit = Convert.ToInt32( data["FailedMachineLimit"] );
            this.DaysInCache = Convert.ToInt32( data["DaysInCache"] );
            this.DaysInCacheOnRep = Convert.ToInt32( data["RepDaysInCache"] );
            this.WANMinSleep = Convert.ToInt32( data["WANMinSleep"] );
            this.WANMaxSleep = Convert.ToInt32( data["WANMaxSleep"] );
            this.LocalMinSleep = Convert.ToInt32( data["LocalMinSleep"] );
            this.LocalMaxSleep = Convert.ToInt32( data["LocalMaxSleep"] );
            // Any nonzero stored integer reads back as true.
            this.MCRepWakeOnLAN = Convert.ToBoolean( Convert.ToInt32( data["MCRepWOL"] ) );
            this.WakeOnLANSleep = Convert.ToInt32( data["WOLSleep"] );
        }

        internal void GetObjectData( ref string connectionString, out HybridDictionary data )
        {
            // Hands back the connection string and a fresh dictionary together, so a caller can
            // rebuild an equal object through the dictionary constructor.
            connectionString = _multicastTable.ConnectionString;
            data = this.ToDictionary();
        }

        void Clear()
        {
            // Resets every field to its default without validation, including setting the id to
            // -1, which makes the record count as unsaved.
            _options.multicastIdn = -1 ;
            _options.DaysInCache = 2 ;
            _options.DaysInCacheOnRep = 14 ;
            _options.DomainDiscoveryOption = 0 ;
            _options.FailedMachineLimit = 240 ;
            _options.LocalMaxSleep = 200 ;
            _options.LocalMinSleep = 1 ;
            _options.MCRepWakeOnLAN = false ;
            _options.WakeOnLANSleep = 120 ;
            _options.WANMaxSleep = 200 ;
            _options.WANMinSleep = 1 ;
            _options.MaxThreads = 5 ;
        }

        void CommonConstructor( string connectionString, int multicastIdn )
        {
            // The table wrapper is created before either branch, because Commit and Delete need it
            // even for a blank object.
            _multicastTable = new MulticastTable( connectionString );

            // The value -1 is the sentinel for a new record, not a real id.
            if ( -1 == multicastIdn )
            {
                // we are to build a blank object, using the defaults
                this.Clear() ;
                return ;
            }

            // we have an Id, so we are fetching
            HybridDictionary data = _multicastTable.Load( multicastIdn );
            // Load returns a dictionary in the same key layout that ToDictionary writes.
            this.FromDictionary( data ) ;
        }

        /////////////////
        // Construction
        /////////////////
        public MulticastOptions( string connectionString )
        {
            this.CommonConstructor( connectionString, -1 ) ;
        }

        public MulticastOptions( string connectionString, int multicastIdn )
        {
            this.CommonConstructor( connectionString, multicastIdn ) ;
        }

        public MulticastOptions( string connectionString, HybridDictionary data )
        {
            // Defaults first, then the supplied dictionary overwrites every field, including the
            // id. Passing data with an id of -1 therefore yields a record that Commit will insert.
            this.CommonConstructor( connectionString, -1 ) ;
            this.FromDictionary( data );
        }

        /////////////////////
        // Public methods
        /////////////////////
        public bool Commit()
        {
            // The dictionary is built before the branch, so insert and modify send the same
            // values.
            HybridDictionary data = this.ToDictionary();

            if ( -1 == _options.multicastIdn )
            {
                // On insert, the new id from Add is stored. An Add result of -1 leaves the record
                // unsaved and raises the friendly error below.
                _options.multicastIdn = _multicastTable.Add( data );
                if ( -1 == _options.multicastIdn )
                {
                    FriendlyExceptionThrower.Throw( new Exception( L10n.GetString( "Exception.MethodCreate" ) ) );
                }
            }
            else
            {
                try
                {
                    // On update, any exception from Modify is replaced with the same localized
                    // error used for a failed insert, so the original cause is not passed on.
                    _multicastTable.Modify( _options.multicastIdn, data );
                }
                catch( Exception )
                {
                    FriendlyExceptionThrower.Throw( new Exception( L10n.GetString( "Exception.MethodCreate" ) ) );
                }
            }

            // Reached only when neither branch raised an error, so true means the row was added or
            // modified.
            return true;
        }

        public bool Delete()
        {
            // When the store reports failure, the fields stay untouched and false is returned.
            if ( !_multicastTable.Delete( _options.multicastIdn ) )
                return false;

            // After a successful delete, Clear restores defaults and sets the id to -1. A later
            // Commit would insert a new row.
            this.Clear(); // match the Business.Multicast object
            return true; 
        } 
    }

    namespace ImportExport
    {
        /// <summary>
        /// Stands in wherever an IPorterProcessCallback is required but progress reports are not
        /// wanted.
        /// </summary>
        public class NullPorterCallback : IPorterProcessCallback
        {
            //////////////////////
            // Public Interface
            //////////////////////
            public static IPorterProcessCallback GetInstance()
            {
                // Each call returns a new instance. The protected constructor keeps outside code
                // on this factory or a subclass.
                return new NullPorterCallback();
            }

            //////////////////////
            // Construction
            //////////////////////
            protected NullPorterCallback()
            {
            }

            ///////////////////////////
            // IPorterProcessCallback
            ///////////////////////////
            public void ReportProgress( string ignoredMessage )
            {
                // do nothing
                return ;
            }
        }
    }

    // wrap up the link between pkginfo.rexe's Hasherizer code, and
    // the code that uses it in package installation.
    // what other code relies on this behavior?
    // 1. StringBuilder RewritePackagingScript( StringBuilder script, int taskId )
    // 2. string CreateScriptMessage()
    // 3. At the end of InstallFiles, after the file list has been written.  This is important in 
    //    understanding what happens with the file list, thereby illuminating how to
    //    alter the files and directories instead of just files content and hashes.
    // So the time when this creation actually happens is either
    // 1. in prepare to send to agent ( done automatically in the packaging editor )
    // 2. Or when the policy is created.
    // pkginfo.rexe's Hasherizer also includes something that automatically writes a file hash list, a
    // different format.  According to the source ( 7.3.1 ), nothing uses this - no other products and certainly
    // not DALSALOR.
    // NOTE
    // It is very important not to modify 7.3.1's hasherize.  It must continue to be able to search the client
    // exe for a pkg header, as well as putting versions of it together.  This latter point should be thought
    // through a little.  It might work for both, but 8.0 should be separate from 6 and 7 overall to
    // prevent changes from crossing over.  After all, there is some overlap in the code.
    // The code is in dalsalor.so/sd/inc/HashObj.h
    public class Hasherizer : IAuthProvider, IDisposable
    {
        /// <summary>
        /// Set by GetReader to the size of the opened source: the file length, or the HTTP
        /// Content-Length, which is -1 when the server does not send one.
        /// </summary>
        long _bytesReaded;
        /// <summary>
        /// Created on first use by the Authenticator property and cleaned up by Dispose.
        /// </summary>
        private UNCAuthentication _authenticator ;

        // Hasherizer
        [DllImport( "./ldlogon/ldredirect.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl )]
        internal static extern int RedirectFilePath( [MarshalAs( UnmanagedType.LPStr )]
                                                    string original,
                                                    System.Text.StringBuilder redirected,
                                                    ref int length,
                                                    IntPtr callback );
        /// <summary>
        /// Construction does no work. Authentication setup waits until a credential is first
        /// needed.
        /// </summary>
        public Hasherizer() {}
        ////////////////////////
        // Private Properties
        ////////////////////////
        private UNCAuthentication Authenticator
        {
            get
            {
                // Lazily creates the authenticator and calls Initialize once, so later
                // GetCredentials calls reuse the same instance.
                if (_authenticator == null)
                {
                    _authenticator = new UNCAuthentication();
                    _authenticator.Initialize();
                }
                return _authenticator;
            }
            set
            {
                _authenticator = value ;
            }
        } 

        ////////////////////////
        // Public Properties
        ////////////////////////
        public long BytesReaded
        {
            get
            {
                return _bytesReaded;
            }
            set
            {
                _bytesReaded = value;
            }
        }

        /////////////////////////////
        // Protected Methods
        /////////////////////////////
        protected Stream GetReader(string fullPath)
        {
            // Two paths open a source. HTTP paths are read from a web response, and all other
            // paths are opened as files, with a second try after authenticating to the share.
            if (PathHelper.IsHTTPPath(fullPath))
            {
                try
                {
                    int found = fullPath.IndexOf('/', 8) + 1; // 8 is arbitrary here.
                    string root = fullPath.Substring(0, found);
                    string rest = fullPath.Substring(found);
                    fullPath = root + System.Web.HttpUtility.UrlPathEncode(rest);

                    ICredentials credentials = null;
                    // This object is passed in as the IAuthProvider, so a server that asks for
                    // credentials is answered by GetHttpAuthCredentils on this object.
                    HttpWebResponse response = HttpAuthWebRequest.Request("GET", fullPath, ref credentials, this);

                    BytesReaded = response.ContentLength;

                    // The caller owns the returned response stream and must close it. Hasherize
                    // and IsCyviviaClientExe both do so.
                    return response.GetResponseStream();
                }
                catch ( WebException webException )
                {
                    throw webException;
                }
            }
            else
            {
                FileStream f = null;
                try
                {
                    // The first attempt uses the current security context with no extra
                    // credentials.
                    f = File.OpenRead(fullPath);
                }
                catch (System.Exception e)
                {
                    // Any open failure triggers one authentication attempt to the path's share.
                    // The open is retried only if that attempt succeeds, and the original
                    // exception is raised otherwise.
                    if (AuthenticateToNetResource(fullPath))
                    {
                        f = File.OpenRead(fullPath);
                    }
                    else
                        throw e;
                }

                // The file length goes into BytesReaded before the stream is returned.
                BytesReaded = f.Length;

                return f;
            }
        }

        ////////////////////////
        // Protected virtual methods
        ////////////////////////
        protected virtual bool GetHttpAuthCredentials(string url, out string username, out string password)
        {
            // Credentials are looked up by server name, not by full URL, so every URL on one
            // server shares the same stored account.
            string serverName = FileList.ServerFromDirectory(url);

            if (Authenticator.GetCredentials(serverName, out username, out password))
                return true;

            // On a miss, both out values are set to empty strings and false is returned, so
            // callers never receive unassigned credentials.
            username = "";
            password = "";
            return false;
        }

        ////////////////////////
        // Private methods
        ////////////////////////
        bool AuthenticateToNetResource(string fullPath)
        {
            string coreName = CyviViaDatabase.Get().CoreName;

            string userName;
            string password;

            // The path must be a UNC path. For "\\srv\share\a.exe", Substring(2) gives
            // "srv\share\a.exe", and cutting at the first backslash leaves "srv".
            string serverName = fullPath.Substring(2);
            serverName = serverName.Substring(0, serverName.IndexOf("\\"));

            if (Authenticator.GetCredentials(serverName, out userName, out password))
            {
                // Authenticates against the file's parent directory, "\\srv\share" in the example,
                // using the credentials stored for that server.
                return Authenticator.Authenticate(fullPath.Substring(0, fullPath.LastIndexOf("\\")), userName, password) ;
            }
            else
                return false ;
        }

        /////////////////////////
        // Internal functions
        /////////////////////////
        protected static string RedirectPathIfNeeded( string fullPath )
        {
            try
            {
                // The native call receives a buffer of 2048 characters and gets the capacity
                // through length by reference.
                int length = 2048;
                System.Text.StringBuilder builder = new System.Text.StringBuilder( length );
                // Only a return of 0 uses the redirected text. Any other return keeps the original
                // path unchanged.
                int fileExisted = RedirectFilePath( fullPath, builder, ref length, IntPtr.Zero );
                if ( 0 != fileExisted )
                    return fullPath;

                string redirected = builder.ToString();
                // A redirect is logged only when the path really changed.
                if ( fullPath != redirected )
                    RollingLog.Log( "Redirected {0} to {1}", fullPath, redirected );

                return redirected;
            }
            catch ( Exception e )
            {
                // Failures in the native call, such as the library not loading, are logged, and
                // hashing goes on with the original path instead of failing.
                RollingLog.Log( "File could not be redirected for hashing, the following exception occurred : " + e.ToString() ) ;
                return fullPath ;
            }
        }

        ////////////////////////
        // Public methods
        ////////////////////////
        public virtual string Hasherize( string fullPath )
        {
            // The single-argument form always tries redirection first.
            return Hasherize( fullPath, true );
        }

        public virtual string Hasherize(string fullPath, bool bRedirect)
        {
            try
            {
                // first redirect the path if possible.
                if ( bRedirect )
                    fullPath = RedirectPathIfNeeded( fullPath );

                // Get our origin stream
                Stream s = GetReader(fullPath);

                System.Security.Cryptography.MD5CryptoServiceProvider provider =
                    new System.Security.Cryptography.MD5CryptoServiceProvider();

                // ComputeHash reads the whole stream, so for an HTTP source the full file crosses
                // the network.
                byte[] hash;
                try
                {
                    hash = provider.ComputeHash(s);
                }
                finally
                {
                    s.Close();
                }

                // The 16-byte MD5 digest is stored as 24 Base64 characters, and that string is
                // what gets compared and saved.
                string base64EncodedHash = Convert.ToBase64String(hash);

                if ( base64EncodedHash == null || base64EncodedHash.Length == 0 )
                    throw new InvalidHashException( fullPath );

                return base64EncodedHash;
            }
            catch ( Exception e )
            {
                // Every failure, whether in redirecting, opening, reading or hashing, is logged
                // and rethrown as HashFailedForFileException with the cause inside.
                RollingLog.Log( "ERROR: failed to get the hash for {0}", fullPath ) ;
                throw new HashFailedForFileException( fullPath, e ) ;
            }
        }

        /// <summary>
        /// overloaded Dispose() method for Hasherizer class.
        /// This is being added to clean up since have moved to using the UNCAuthentication class.
        /// This class implements IDisposable interface because it uses an instance of another 
        /// IDisposable object( UNCAuthentication class).
        /// Originally added to resolve DALSALOR bug 103928
        /// </summary>
        protected void Dispose()
        {
            // _authenticator is set to null only after Cleanup returns. Once cleanup succeeds,
            // later calls from the finalizer or a second Dispose do nothing.
            if (_authenticator != null)
            {
                try
                {
                    _authenticator.Cleanup();
                    _authenticator = null;
                }
                catch { }
            }
        }

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            // Suppressing finalization first means an explicit Dispose is not followed by a second
            // cleanup from the finalizer.
            GC.SuppressFinalize(this);
            Dispose() ;
        }

        /// <summary>
        ///  Preempt garbage collection if it's time to go.
        /// </summary>
        ~Hasherizer()
        {
            // Runs only for instances that were never disposed explicitly.
            Dispose() ;
        }
        #endregion

        #region IAuthProvider Members

        public bool GetHttpAuthCredentils(string url, out string username, out string password)
        {
            // The interface member forwards to the virtual method, so a subclass that overrides
            // GetHttpAuthCredentials also changes HTTP authentication.
            return GetHttpAuthCredentials(url, out username, out password);
        }

        #endregion

    }

    // this code doesn't need to be the best code ever, and doesn't need to be correct all the time ( though 
    // being correct most of the time wouldn't be a bad goal. )
    /// <summary>
    /// <para>Check to see if the current file is a valid exe that can be sent to a DALSALOR Client as an update.</para>
    /// <para>
    ///     The algorithm checks the binary file for the text string [LDMSCLIENTPE], starting at offset 0x17000.
    /// </para>
    /// <para>It checks for that signature within the following 100 K, and only if the file size meets a minimum qualification.</para>
    /// <para>Finally, the string has to be the start of a section header ( inside of a superior executable header. )</para>
    /// </summary>
    class CyviviaClientExe : Hasherizer
    {
        ////////////////////////
        // Private members
        ////////////////////////
        const int _sentinalLength = 14;
        /// <summary>
        /// Filled on first use in SentinalMatched and reused for every later comparison on this
        /// instance.
        /// </summary>
        byte [] _sentinal; 

        ////////////////////////
        // Private funcitons
        ////////////////////////
        protected bool SentinalMatched( byte [] buffer, int red, int offset )
        {
            // The fourteen-byte sentinel is built one character at a time, only once per instance.
            if ( _sentinal == null )
            {
                _sentinal = new byte[_sentinalLength];

                _sentinal[0] = Convert.ToByte( '[' );
                _sentinal[1] = Convert.ToByte( 'L' );
                _sentinal[2] = Convert.ToByte( 'D' );
                _sentinal[3] = Convert.ToByte( 'M' );
                _sentinal[4] = Convert.ToByte( 'S' );
                _sentinal[5] = Convert.ToByte( 'C' );
                _sentinal[6] = Convert.ToByte( 'L' );
                _sentinal[7] = Convert.ToByte( 'I' );
                _sentinal[8] = Convert.ToByte( 'E' );
                _sentinal[9] = Convert.ToByte( 'N' );
                _sentinal[10] = Convert.ToByte( 'T' );
                _sentinal[11] = Convert.ToByte( 'P' );
                _sentinal[12] = Convert.ToByte( 'E' );
                _sentinal[13] = Convert.ToByte( ']' );
            }

            // A match must fit within the bytes actually read, red, not within the buffer's full
            // length.
            if ( offset + _sentinalLength > red )
                return false ;

            // Plain byte-by-byte comparison, stopping at the first mismatch.
            for ( int i = 0; i < _sentinalLength; ++i )
            {
                if ( _sentinal[i] != buffer[offset + i] )
                    return false ;
            }

            return true ;
        }

        protected bool SearchBlock( byte [] buffer, int red )
        {
            // Every offset is tried, not only aligned ones. Offsets near the end of the read fail
            // the length check in SentinalMatched.
            for ( int i = 0; i < red; ++i )
            {
                if ( SentinalMatched( buffer, red, i ) )
                    return true ;
            }
            return false ;
        }

        protected bool SearchForSectionHeader( Stream reader )
        {
            // The same 1024-byte buffer is used for both the skip phase and the search phase.
            byte [] buffer = new byte[1024];
            // chop off part of the file - 90 K or so based on trial and error.
            // The start of a legit section header for the pe executable should start after offset 0x17000
            if ( reader.CanSeek )
            {
                // A seekable stream, meaning a local file, jumps straight to offset 0x17000.
                reader.Seek( 0x17000, SeekOrigin.Begin );
            }
            else
            {
                // An HTTP stream cannot seek, so about 0x17000 bytes (92 reads of 1024) are read
                // and discarded. Reaching the end of the stream first means the file is too short
                // and gives false.
                int skipSize = 0x17000;
                while ( skipSize > 0 )
                {
                    try
                    {
                        int red = reader.Read( buffer, 0, 1024 );
                        if ( red == 0 )
                            return false;

                        skipSize -= red;
                    }
                    catch (Exception e)
                    {
                        // A read error during the skip phase counts as "not a client exe" and is
                        // logged rather than thrown.
                        RollingLog.Log( "Exception determining if EXE is Cyvivia client--searching for start offset: {0}", e.Message );
                        return false;
                    }
                }
            }

            // read another 100 K or so.
            // according to the pe format, the section names start at a multiple of 8.
            int bytes = 0x19000;
            // At most 0x19000 bytes, 100 full reads of 1024, are scanned after the start offset.
            // The count drops by the bytes actually read.
            while ( bytes > 0 )
            {
                try
                {
                    int red = reader.Read( buffer, 0, 1024 );
                    if ( red == 0 )
                        return false ;

                    bytes -= red ;

                    // Each read is searched on its own, and the first hit returns true at once
                    // without reading further.
                    if ( SearchBlock( buffer, red ) )
                        return true ;
                }
                catch (Exception e)
                {
                    // Read errors during the search phase are also logged and turned into false.
                    RollingLog.Log( "Exception determining if EXE is Cyvivia client--searching content: {0}", e.Message );
                    return false;
                }
            }

            return false ;
        }

        ////////////////////////
        // Public member
        ////////////////////////
        public bool IsCyviviaClientExe( string fullPath )
        {
            bool result = false ;
            try
            {
                // The path is redirected the same way as for hashing, so both look at the same
                // file.
                fullPath = Hasherizer.RedirectPathIfNeeded( fullPath );

                // Opens through the inherited GetReader, which brings the share and HTTP
                // authentication with it.
                Stream reader = GetReader( fullPath );
                if ( SearchForSectionHeader( reader ) )
                    result = true;

                // The stream is closed after the search, whether or not the sentinel was found.
                reader.Close() ;
            }
            catch ( Exception e )
            {
                // Errors that escape the search, such as failing to open the file or to seek, are
                // logged and rethrown as CyviviaClientExeException.
                RollingLog.Log( "ERROR: unable to determine if EXE is the cyvivia client {0}", fullPath ) ;
                throw new CyviviaClientExeException( fullPath, e );
            }

            return result ;
        }
    }

    /// <summary>
    /// The cross platform code for queue control does not work well under FreeBSD because FreeBSD doesn't
    /// have shared semaphores.  Writing this out in C++ is a pain, so this layer provides the semaphore under
    /// windows.  I can just avoid using this instead of writing it under FreeBSD, and should have to modify
    /// multicaster 8.0 pre-release =new than r24099 - not quite trunk since being part of branch 8.0 to accomodate
    /// a FreeBSD project.  This sounds drastic, but hold on a little while - this probably isn't the right
    /// approach.  Though, neither is exposing the code that imports it from kernel32 - so we are probably
    /// in the right ballpark here.
    /// </summary>
    public class Win32Semaphore
    {
        ////////////////////////
        // Private members
        ////////////////////////
        long _semaphore;

        ////////////////////////
        // Nested Types
        ////////////////////////
        protected class SemaphoreCreateFailed : ApplicationException
        {
            /// <summary>
            /// Nested and protected, so outside code never sees this exception. GetInstance turns
            /// it into a null result.
            /// </summary>
            public SemaphoreCreateFailed()
                : base( "Failed to create a Seamphore" )
            {}
        }

        ////////////////////////
        // Public construction
        ////////////////////////
        public static Win32Semaphore GetInstance( int slots )
        {
            // The factory returns null instead of throwing when the native create fails, so
            // callers must check for null.
            try
            {
                return new Win32Semaphore( slots );
            }
            catch ( Win32Semaphore.SemaphoreCreateFailed )
            {
                return null ;
            }
        }

        ////////////////////////
        // Protected construction
        ////////////////////////
        protected Win32Semaphore( int slots )
        {
            // The native handle is kept as a long, and 0 means creation failed.
            _semaphore = Win32.SemaphoreCreate( slots );
            if ( 0 == _semaphore )
                throw new SemaphoreCreateFailed();
        }

        ////////////////////////
        // Public interface
        ////////////////////////
        public bool Wait()
        {
            // A native return of 0 is reported as false, and any other value as true.
            int ret = Win32.SemaphoreWait( _semaphore );
            if ( 0 == ret )
                return false;
            return true;
        }

        public void Release()
        {
            Win32.SemaphoreRelease( _semaphore );
        }

        public void Close()
        {
            // The handle is zeroed after closing, so the object no longer holds the closed value.
            Win32.SemaphoreClose( _semaphore );
            _semaphore = 0;
        }
    }

    /// <summary>
    /// The class just wraps up an enumeration for use cases like printing out targets types 
    /// nicely in the task log and chart page.
    /// </summary>
    public class TargetTypes
    {
        ////////////////////////
        // Public statics
        ////////////////////////
        public static string TargetTypeName( TARGET_TYPES type )
        {
            // Maps each target type to its localized label. Any value not listed gets an empty
            // string.
            switch ( type )
            {
                case TARGET_TYPES.CLIPBOARD:
                    return L10n.GetString( "addItemsFromClipboardCheckBox.Text" );
                case TARGET_TYPES.LADP_QUERY:
                    return L10n.GetString( "LDAPQuery" );
                case TARGET_TYPES.QUERY:
                    return L10n.GetString( "Query" );
                case TARGET_TYPES.TARGET_KART:
                    return L10n.GetString( "WebToolBar.AddFromTargetCart" );
                case TARGET_TYPES.LDAP_KART:
                    return L10n.GetString( "WebToolBar.AddFromLDAPCart" );
                default:
                    return "";
            }
        }

        ////////////////////////
        // Private members
        ////////////////////////
        string _name;
        TARGET_TYPES _type ; 

        //////////////////
        // Public members
        //////////////////
        public string Name
        {
            get
            {
                return _name ;
            }
        }
        public TARGET_TYPES Type
        {
            get
            {
                return _type ;
            }
        }

        //////////////////
        // Static members
        //////////////////
        public static TargetTypes [] GetTypes()
        {
            // Fixed order of the five listed types. Each entry resolves its localized name when it
            // is built.
            TargetTypes [] types = new TargetTypes[] {
                new TargetTypes( TARGET_TYPES.CLIPBOARD ),
                new TargetTypes( TARGET_TYPES.LADP_QUERY ),
                new TargetTypes( TARGET_TYPES.QUERY ),
                new TargetTypes( TARGET_TYPES.TARGET_KART ),
                new TargetTypes( TARGET_TYPES.LDAP_KART )
            };
            return types ;
        }

        //////////////////
        // Construction
        //////////////////
        public TargetTypes( TARGET_TYPES type )
        {
            // The name is looked up once, here, so it reflects the localized strings available at
            // construction time.
            _name = TargetTypeName( type );
            _type = type ;
        }
    }
}
