/*
 * Watches folders for arriving files and starts the matching handler program, behind a COM
 * interface. InitializeQueue reads the verbose-logging setting and loads handler rows into
 * _queueEntries. Each CheckQueue call then scans each entry's folder, which lies under this
 * assembly's directory. When matching files are present and the entry's delay has passed, it
 * starts the handler unless that program is already running. Entries are structs, so each is
 * copied out, changed and written back. ShutdownQueue drops the entries, so CheckQueue does
 * nothing until the queue is initialized again.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using Win32 = CyviVia.ManagementSuite.SoftwareDistribution.Business.Win32;
using SoftwareDistributionData = CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.Data;

using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	[ ComVisible( true )]
    [ GuidAttribute( "2DF919CF-4A09-4b87-A2FE-BE3993C386CE" ) ]
    [ClassInterface(ClassInterfaceType.None)]
	public class SchedulerDirectoryQueue : ISchedulerDirectoryQueue
	{
        /// <summary>
        /// Holds one handler row plus the time its current delay began; silent 0 means the handler
        /// gets an interactive desktop.
        /// </summary>
        public struct QueueEntry
        {
            public string name;
            public string executable;
            public string parameters;
            public string relativePath;
            public string searchFilter;
            public int processingDelay;
            public DateTime processingDelayStartTime;
            public int silent;
        }

        protected ArrayList _queueEntries;
        protected string _assemblyPath;
        protected bool _bVerboseLogging;
        /// <summary>
        /// Sentinel meaning that no delay is running.
        /// </summary>
        protected DateTime EmptyDateTime = new DateTime(1900,5,20);

        protected bool IsEmptyDateTime( DateTime dateTimeValue )
        {
            // Only the year is compared, so any date in 1900 counts as empty.
            return dateTimeValue.Year == EmptyDateTime.Year;
        }
 

		protected void LoadSchedulerQueueEntries( string connectionString )
		{
			//
			//	Get a connection to the database, load the queue table, and get the path of the system to prepare the items
			//
			//	Load the paths, and search intervals
			//

			// Get the path of this assembly
			string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
			assemblyLocation = new Uri( assemblyLocation ).LocalPath;
			assemblyLocation = assemblyLocation.Replace( '/', Path.DirectorySeparatorChar ); 

			int nLastSlash = assemblyLocation.LastIndexOf( Path.DirectorySeparatorChar );
			// Keeps the folder part, which is the base for both handler programs and watched
			// paths.
			assemblyLocation = assemblyLocation.Substring( 0, nLastSlash );
			_assemblyPath = assemblyLocation;

            DiagnosticLog("Assembly path : " + _assemblyPath );

            SoftwareDistributionData.SchedulerDirectoryQueueTable schedulerQueue = 
                new SoftwareDistributionData.SchedulerDirectoryQueueTable(connectionString);
            DataTable dataTable = schedulerQueue.GetQueueHandlers();
            // With no rows the list is dropped and the method returns.
            if (null==dataTable || null==dataTable.Rows || 0==dataTable.Rows.Count)
            {
                _queueEntries = null;
                return;
            }
            _queueEntries = new ArrayList();
            foreach (DataRow row in dataTable.Rows)
            {
                // define queueEntry to the structure
                QueueEntry queueEntry = new QueueEntry();
                // The delay must start out as not running; the default DateTime would not match
                // the sentinel's year.
                queueEntry.processingDelayStartTime = EmptyDateTime;// init the type

                SoftwareDistributionData.SchedulerDirectoryQueueTable.QueueEntryFromRow(row,
                    ref queueEntry.name,
                    ref queueEntry.executable,
                    ref queueEntry.parameters,
                    ref queueEntry.relativePath,
                    ref queueEntry.searchFilter,
                    ref queueEntry.processingDelay,
                    ref queueEntry.silent);
                _queueEntries.Add(queueEntry);

                DiagnosticLog("Queue entry : " + queueEntry.name + ", executable : " + queueEntry.executable + ", path and filter : " + queueEntry.relativePath + "\\" + queueEntry.searchFilter);
            }
		}


		/// <summary>
		/// Compares full paths case-insensitively against each process's main module. Processes
		/// whose module cannot be read throw and are skipped.
		/// </summary>
		protected bool IsApplicationRunning( string fullpath )
		{
			Process [] processes = Process.GetProcesses();
			if (null==processes)
			{
				return false;
			}

			foreach( Process process in processes )
			{
				try
				{
					if ( fullpath.ToLower() == process.MainModule.FileName.ToLower() )
					{
						return true;
					}
				}
				catch( Exception ) { }// Just means this isn't actually a process
			}
			return false;
		}

		/// <summary>
		/// For example, with a delay of 30, the first poll that sees files records the time and
		/// returns false. A poll 10 seconds later still returns false. One 35 seconds later returns
		/// true and resets the start time, so the next batch waits again.
		/// </summary>
		protected bool HasProcessingDelayBeenReached(ref QueueEntry entry )
		{
			if ( 0 == entry.processingDelay )
			{
				return true; // There is no processing delay
			}

			if ( IsEmptyDateTime(entry.processingDelayStartTime ) )
			{
				entry.processingDelayStartTime = DateTime.Now;
				return false; // We're waiting for the processing delay to be reached
			}

			TimeSpan timedelta = DateTime.Now.Subtract( entry.processingDelayStartTime );
			if( timedelta.TotalSeconds < entry.processingDelay )
			{
				return false;// Processing Delay not reached
			}

			entry.processingDelayStartTime = EmptyDateTime;	// set it back to being a null time.
			return true; // The processing delay has been reached and the file(s) will be processed
		}

		/// <summary>
		/// Takes the entry by ref so the delay start time changed here reaches the caller, which
		/// writes the copy back to the list.
		/// </summary>
		protected void StartProcessingIfNeeded(ref QueueEntry entry)
		{
			DiagnosticLog("Entries found, starting processing if needed.");
			if (!HasProcessingDelayBeenReached(ref entry))
			{
				DiagnosticLog("The processing delay has not been reached, processing will not be started for " + entry.name + ".");
				return;
			}

			string fullpath=Path.Combine( _assemblyPath, entry.executable );
			if ( IsApplicationRunning( fullpath ) )
			{
				DiagnosticLog("The processing application is already running, and will not be started again");
				return;
			}

			// The path is quoted so directories with spaces survive; the stored parameters follow
			// unquoted.
			string commandLine = string.Format("\"{0}\" {1}", fullpath, entry.parameters );
			DiagnosticLog("Starting directory queue processing application : " + commandLine );

            if (0 == entry.silent)
            {
                Win32.CreateDesktopInteractProcessNoWait( commandLine );
            }
            else
            {
                Win32.CreateDetachedProcessNoWait( commandLine );
            }

		}

		/// <summary>
		/// A missing folder is skipped quietly, and the other entries are still checked.
		/// </summary>
		protected void CheckQueueEntries()
		{
			if (null==_queueEntries)
			{
				return;
			}
			for (int entryIndex = 0 ; entryIndex < _queueEntries.Count ; entryIndex++ )
			{
				QueueEntry entry = (QueueEntry) _queueEntries[ entryIndex ];
				string findPath = Path.Combine( _assemblyPath, entry.relativePath );
				
				try
				{
					DiagnosticLog("Checking " + findPath + ", for files " + entry.searchFilter);

					string[] filepaths = Directory.GetFiles(findPath, entry.searchFilter );
				
					if (null != filepaths && 0!=filepaths.Length)
					{
						StartProcessingIfNeeded(ref entry);
					}
					else
					{
						DiagnosticLog("No entries found in the directory");
						// An empty folder resets the delay, so files arriving later wait the full
						// delay again.
						entry.processingDelayStartTime = EmptyDateTime; // clear out the time since it isn't being processed
					}
					// Needed because QueueEntry is a value type: without this, changes to the
					// delay start time would be lost.
					_queueEntries[entryIndex] = entry;	// save the changes made by the processing
				}
				catch( DirectoryNotFoundException ) // The directory does not exist
				{ }

			}
		}
/// <summary>
/// Others defaults to 0 delay
/// </summary>
		[MTAThread]
		public bool SetQueueHandler( string connectionString, string name, string executable, string parameters, string relativePath, string searchFilter )
		{
			return SetQueueHandlerWithDelay( connectionString, name, executable, parameters, relativePath, searchFilter, 0 );
		}

		/// <summary>
		/// Stores the handler through SchedulerDirectoryQueueTable; any exception is swallowed and
		/// reported as false.
		/// </summary>
		[MTAThread]
		public bool SetQueueHandlerWithDelay( string connectionString, string name, string executable, string parameters, string relativePath, string searchFilter, int processingDelay )
		{
			try
			{
                SoftwareDistributionData.SchedulerDirectoryQueueTable sddqt = 
                    new SoftwareDistributionData.SchedulerDirectoryQueueTable(connectionString);
				sddqt.SetQueueHandler( name, 
					executable, parameters, relativePath, searchFilter, processingDelay );
				return true;
			}
			catch{ return false;}
		}

		/// <summary>
		/// Any exception while removing is swallowed and reported as false.
		/// </summary>
		[MTAThread]
		public bool RemoveQueueHandler( string connectionString, string name )
		{
			try
			{
                SoftwareDistributionData.SchedulerDirectoryQueueTable sddqt = 
                    new SoftwareDistributionData.SchedulerDirectoryQueueTable(connectionString);
				sddqt.RemoveQueueHandler( name );
				return true;
			}
			catch{ return false;}
		}

		/// <summary>
		/// Verbose logging must be read first, because DiagnosticLog checks that flag. Entries are
		/// loaded only at this point, so later handler changes are seen only after a new
		/// initialize.
		/// </summary>
		[MTAThread]
		public bool InitializeQueue( string connectionString )
		{
			try
			{
				_bVerboseLogging = Settings.IsVerboseLoggingEnabled(connectionString);
				DiagnosticLog("Scheduler directory queue is being initialized");

				LoadSchedulerQueueEntries( connectionString );
				return true;
			}
			catch( Exception e ) 
			{ 
				DiagnosticLog("Exception initializing queue : " + e.ToString());
				return false; 
			}
		}

		/// <summary>
		/// Exceptions are logged, not passed on, so the caller's polling loop keeps running.
		/// </summary>
		[MTAThread]
		public void CheckQueue()
		{
			try
			{
				CheckQueueEntries();
			}
			catch( Exception e ) 
			{ 
				DiagnosticLog("Exception checking the queue : " + e.ToString());
			}
		}

		[MTAThread]
		public void ShutdownQueue()
		{
			_queueEntries = null;
		}

		/// <summary>
		/// Writes only when verbose logging was on at initialize time.
		/// </summary>
		protected void DiagnosticLog( string message )
		{
			if( _bVerboseLogging )
			{
                CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(message);
			}
		}

	}
}
