/*
 * Runs the push worker as a Windows service. Main hands a single C2dmService to the service
 * control manager. OnStart builds one C2dmPushWorker, gives it the queue path from settings, marks
 * it started and runs its ExecuteTask on a dedicated thread. OnStop clears that flag and waits for
 * the thread. The static _ServiceName and Log let worker code reach the service name and a lazily
 * created shared logger without holding a reference to the service.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Reflection;
using System.Threading;
using System.Messaging;
using Selmelin.C2DMService.Properties;
using Selmelin.CommandClassLibrary;
using Microsoft.Win32;
using NLog;

namespace Selmelin.C2DMService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new C2dmService()
			};
            ServiceBase.Run(ServicesToRun);

        }
    }

    public partial class C2dmService : ServiceBase
    {
        private enum LogType
        {
            NONE = 0,
            ERROR = 1,
            WARNING = 2,
            INFORMATION = 3,
            DEBUG = 4
        };

        private const string ELSourceName = "C2DMService";

        /// <summary>
        /// Passed to each worker; its Source is set in the constructor only after CheckEventSource
        /// has had a chance to register it.
        /// </summary>
        private EventLog m_ServiceLog = new EventLog();

        /// <summary>
        /// Parallel to m_arrWorkers: the thread at index i runs the worker at index i.
        /// </summary>
        private Thread[] m_workerThreads;
        private Worker[] m_arrWorkers;
        /// <summary>
        /// Static so the worker's AbortService can stop this service by name; it is assigned after
        /// InitializeComponent, which is where ServiceName is set.
        /// </summary>
        public static string _ServiceName { get; set; }
        public static Logger m_logger = null;

        public C2dmService()
        {
            CheckEventSource();
            m_ServiceLog.Source = ELSourceName;

            InitializeComponent();

            _ServiceName = ServiceName;
        }

        // Check to see if the event source exists. If not, create it.
        private void CheckEventSource()
        {
            // Registering a source needs rights the process may lack, so any exception here is
            // swallowed and construction still continues.
            try
            {
                if (!EventLog.SourceExists(ELSourceName))
                {
                    EventLog.CreateEventSource(ELSourceName, "Application");

                    // Wait the source to propagate
                    Thread.Sleep(5000);

                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the logger on first use, so calls made before OnStart still work.
        /// </summary>
        public static void Log(LogLevel level, String message)
        {
            if (m_logger == null)
            {
                m_logger = LogManager.GetCurrentClassLogger();
            }

            // Call logger
            m_logger.Log(level, message);
        }

        protected override void OnStart(string[] args)
        {
            Log(LogLevel.Debug, "C2DMService OnStart");
            Log(LogLevel.Info, String.Format("Version: {0}", Assembly.GetExecutingAssembly().GetName().Version));

            //	populate array of workers
            m_arrWorkers = new Worker[1];
            m_workerThreads = new Thread[1];

            // Thread 1: C2DM push worker
            C2dmPushWorker smsWorker = new C2dmPushWorker(0, m_ServiceLog);
            // Must be assigned before the thread starts, because ExecuteTask opens the queue from
            // this path.
            smsWorker.C2dmQueue = Selmelin.C2DMService.Properties.Settings.Default.C2DMQueue;
            Log(LogLevel.Debug, "MSMQ Name: " + smsWorker.C2dmQueue);
            m_arrWorkers[0] = smsWorker;

            Log(LogLevel.Debug, "Create threads");
            for (int i = 0; i < m_arrWorkers.Length; i++)
            {
                if (m_arrWorkers[i] != null)
                {
                    // Set before Start, because ExecuteTask's idle loop ends as soon as it reads
                    // false.
                    m_arrWorkers[i].ServiceStarted = true;
                    ThreadStart ts = new ThreadStart(m_arrWorkers[i].ExecuteTask);
                    m_workerThreads[i] = new Thread(ts);
                }
                else
                {
                    Log(LogLevel.Error, "Initial workers array is null");
                }
            }

            Log(LogLevel.Debug, "Start threads");
            for (int i = 0; i < m_workerThreads.Length; i++)
            {
                if (m_workerThreads[i] != null)
                {
                    Log(LogLevel.Trace, "Starting worker #" + i.ToString());
                    m_workerThreads[i].Start();
                }
                else
                {
                    Log(LogLevel.Error, "Start - Worker #" + i.ToString() + " is null!");
                }
            }

            Log(LogLevel.Debug, "Leaving OnStart");
        }

        /// <summary>
        /// Signals each worker to stop, then waits up to two minutes for each thread. The worker
        /// polls the flag once a second. After the timeout, OnStop returns whether or not the
        /// thread has ended.
        /// </summary>
        protected override void OnStop()
        {
            Log(LogLevel.Debug, "C2DMService OnStop");
            for (int i = 0; i < m_arrWorkers.Length; i++)
            {
                if (m_arrWorkers[i] != null)
                {
                    Log(LogLevel.Trace, "Flagging servicestarted=false for worker #" + i.ToString());
                    m_arrWorkers[i].ServiceStarted = false;

                    //Wait to allow threads to stop naturally,
                    //give up once timeout occurs
                    m_workerThreads[i].Join(new TimeSpan(0 /* Hours */, 2 /* Minutes */, 0 /* Seconds */));
                }
            }

            Log(LogLevel.Debug, "Leaving OnStop");
        }

    }
}
