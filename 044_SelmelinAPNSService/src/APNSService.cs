/*
 * Hosts two worker threads as a Windows service. OnStart builds a push worker and a FeedbackWorker
 * from application settings, converts their intervals from minutes to seconds, marks them started
 * and launches each on its own thread. OnStop clears each worker's ServiceStarted flag, which the
 * workers poll to end their loops, and waits for its thread. The constructor makes sure the event
 * source exists before it binds the shared EventLog, which every worker gets for error entries.
 * The static Log sends service messages to NLog.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

using NLog;

namespace Selmelin.APNSService
{
    /// <summary>
    /// Service that provides the ability to send messages to iOS devices
    /// </summary>
    public partial class APNSService : ServiceBase
    {
        /// <summary>
        /// Different log levels currently supported.
        /// </summary>
        enum LogType { NONE, ERROR, WARNING, INFORMATION, DEBUG }

        #region Private Vars

        /// <summary>
        /// Event source registered under the Application log and used for every worker's event log
        /// entries.
        /// </summary>
        private const string ELSourceName = "APNSService";
        private System.ComponentModel.IContainer components;
        private EventLog m_ServiceLog = new EventLog();
        /// <summary>
        /// Thread i runs the ExecuteTask of m_arrWorkers[i]; OnStop relies on the two arrays lining
        /// up by index.
        /// </summary>
        private Thread[] m_workerThreads;
        private Worker[] m_arrWorkers;

        public static NLog.Logger m_logger;
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Initialize
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Service1";
        }
        #endregion

        #region Constructor
        // The constructor
        public APNSService()
        {

            // The source is checked before it is assigned on the next line, so the EventLog refers
            // to a registered source when workers write to it.
            this.CheckEventSource();
            m_ServiceLog.Source = ELSourceName;
            this.InitializeComponent();
        }
        #endregion

        #region CheckEventSource
        // Checks to see if the event source exists, if not creates it.
        private void CheckEventSource()
        {
            // Exceptions are swallowed, for example when the account lacks rights to query or
            // create event sources, so a source problem never stops the service from being
            // constructed.
            try
            {
                // Create the source, if it does not already exist.
                if (!EventLog.SourceExists(ELSourceName))
                {
                    EventLog.CreateEventSource(ELSourceName, "Application");
                    Thread.Sleep(5000);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Creates the class logger on first call and keeps it in the static field for all later
        /// calls.
        /// </summary>
        public static void Log(LogLevel level, string message)
        {
            if (APNSService.m_logger == null)
                APNSService.m_logger = NLog.LogManager.GetCurrentClassLogger();

            APNSService.m_logger.Log(level, message);
        }

        #region OnStart
        /// <summary>
        /// Called when the service is started, starts up the various workers.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            Log(LogLevel.Debug, "APNSService OnStart");
            // Create workers
            m_arrWorkers = new Worker[2];
            // Create threads
            m_workerThreads = new Thread[2];
            //Set up APNSWorker.
            NewPushWorker pushWorker = new NewPushWorker(0, m_ServiceLog);
            // Settings hold minutes while Worker.Interval is in seconds, so an
            // APNSReconnectInterval of 15 becomes 900.
            pushWorker.Interval = Selmelin.APNSService.Properties.Settings.Default.APNSReconnectInterval * 60;
            pushWorker.APNSAuthCertThumbPrint = Selmelin.APNSService.Properties.Settings.Default.APNSAuthCertThumbPrint;
            pushWorker.APNSHost = Selmelin.APNSService.Properties.Settings.Default.APNSHost;
            pushWorker.APNSPort = Selmelin.APNSService.Properties.Settings.Default.APNSPort;
            pushWorker.APNSQueue = Selmelin.APNSService.Properties.Settings.Default.APNSQueue;
            Log(LogLevel.Debug, "MSMQ Name: " + pushWorker.APNSQueue);
            m_arrWorkers[0] = pushWorker;
            //Setup the FeedbackWorker.
            FeedbackWorker feedBackWorker = new FeedbackWorker(1, m_ServiceLog);
            // A FeedbackInterval of 1440 becomes 86400 seconds, so feedback is fetched about once
            // a day.
            feedBackWorker.Interval = Selmelin.APNSService.Properties.Settings.Default.FeedbackInterval * 60;
            feedBackWorker.APNSAuthCertThumbPrint = Selmelin.APNSService.Properties.Settings.Default.APNSAuthCertThumbPrint;
            feedBackWorker.APNSFeedbackHost = Selmelin.APNSService.Properties.Settings.Default.APNSFeedbackHost;
            feedBackWorker.APNSFeedbackPort = Selmelin.APNSService.Properties.Settings.Default.APNSFeedbackPort;
            feedBackWorker.FeedbackPath = Selmelin.APNSService.Properties.Settings.Default.FeedbackPath;
            m_arrWorkers[1] = feedBackWorker;

            // Add worker to threads array and start thread...
            Log(LogLevel.Debug, "Create threads");
            for (int i = 0; i < m_arrWorkers.Length; i++)
            {
                if (m_arrWorkers[i] != null)
                {
                    // The flag must be true before the thread starts, otherwise the worker's while
                    // loop would exit at once.
                    m_arrWorkers[i].ServiceStarted = true;
                    // Start thread - it will call its Worker.ExecuteTask function...
                    ThreadStart t = new ThreadStart(m_arrWorkers[i].ExecuteTask);
                    // Threads are only created here and started in the next loop, so every worker
                    // is configured before any of them runs.
                    m_workerThreads[i] = new Thread(t);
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
            Log (LogLevel.Debug, "Leaving OnStart");
        }
        #endregion

        #region OnStop
        /// <summary>
        /// Called when the service is stopped
        /// </summary>
        protected override void OnStop()
        {
            Log(LogLevel.Debug, "APNSService OnStop");
            // This is how we "request" that the Service shutdown.  All stay-alive 
            // threads watch these flags...
            for (int i = 0; i < m_arrWorkers.Length; i++)
            {
                if (m_arrWorkers[i] != null)
                {
                    Log(LogLevel.Trace, "Flagging servicestarted=false for worker #" + i.ToString());
                    // Clearing the flag lets the worker leave its loop; the feedback worker
                    // notices within about a second of its sleep.
                    m_arrWorkers[i].ServiceStarted = false;
                    // Waits up to two minutes for each worker in turn, so stopping can take up to
                    // four minutes before OnStop returns. A worker still busy after its wait is
                    // left running.
                    m_workerThreads[i].Join(new TimeSpan(0, 2, 0));
                }
            }
            Log(LogLevel.Debug, "Leaving OnStop");
        }
        #endregion
    }
}
