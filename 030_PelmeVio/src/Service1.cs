/*
 * Runs the queue-driven device registration service. Once started, it opens an inbound and an
 * in-process MSMQ queue and hands each inbound message to one of a fixed pool of
 * BackgroundWorkers. The message label then routes the message to an iOS or Android parser and
 * registration call. A message that cannot be read, has an unknown label, or fails registration is
 * re-sent to the in-process queue with its AppSpecific counter raised by one. A separate timer
 * pulls one message under the retry limit from that queue on each tick and runs it through the
 * same ProcessMessage path. OnStart must run before the start timer's handler, because it creates
 * both timers that handler uses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Messaging;
using System.IO;
using System.Threading;
using System.Timers;
using System.Reflection;
using PelmeVio.iOSAthenaInfoDataTypes;
using PelmeVio.AndroidAthenaInfoDataTypes;
using VistaDB.Provider;

using System.Data.Sql;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Data.OleDb;
using System.Web;
using SolraNor;
using EvdeVio;

namespace PelmeVio
{
    /// <summary>
    /// The service name set in InitializeComponent, the event source name and the installer's
    /// ServiceName are the same string literal and must stay identical.
    /// </summary>
    public class Service1 : ServiceBase
    {
        /// <summary>
        /// Carries the queue and the pending receive's IAsyncResult to a worker thread, so
        /// bgw_DoWork can call EndReceive there rather than in the receive callback.
        /// </summary>
        internal class WorkerObjectArgs
        {
            private MessageQueue m_queue;
            private IAsyncResult m_asyncResult;

            public WorkerObjectArgs(MessageQueue queue, IAsyncResult asyncresult)
            {
                m_queue = queue;
                m_asyncResult = asyncresult;
            }

            public MessageQueue Queue
            {
                get { return m_queue; }
            }

            public IAsyncResult AsyncResult
            {
                get { return m_asyncResult; }
            }
        }


        /// <summary>
        /// The numeric order matters: WriteLog writes an entry only when the configured level is at
        /// least the entry's level, so each higher value includes all lower ones.
        /// </summary>
        public enum LogType
        {
            NONE = 0,
            ERROR = 1,
            WARNING = 2,
            INFORMATION = 3,
            DEBUG = 4
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Public static map from the first to the second field of each iOSDeviceType.txt line,
        /// filled by LoadIosDeviceTypes in the constructor.
        /// </summary>
        public static Dictionary<string, string> openWith = new Dictionary<string, string>();
        /// <summary>
        /// Number of workers created by InitializeWorkerList, so at most this many inbound messages
        /// are processed at once; retries run on the timer thread outside this pool.
        /// </summary>
        private int m_threadcount;

        /// <summary>
        /// Static so the static WriteLog can read it; it stays ERROR until ReadSettings parses a
        /// valid EventLogLevel.
        /// </summary>
        private static LogType m_EventLogLevel = LogType.ERROR;

        public string m_protocol = "http";

        /// <summary>
        /// Static so WriteLog can be called without an instance; its Source is set in the
        /// constructor.
        /// </summary>
        private static EventLog m_ServiceLog = new EventLog();

        private string m_inboundMessageQueuePath = String.Empty;
        private string m_inprocessMessageQueuePath = String.Empty;
        private string m_deadLetterMessageQueuePath = String.Empty;

        /// <summary>
        /// Messages whose AppSpecific counter has reached this value are no longer taken from the
        /// in-process queue.
        /// </summary>
        private int m_retrycount = 1;
        /// <summary>
        /// Milliseconds between in-process queue checks after the first one.
        /// </summary>
        private int m_retrywaittime = 15000;

        private string m_connectionString = String.Empty;

        private MessageQueue m_inMSMQ;
        private MessageQueue m_procMSMQ;

        /// <summary>
        /// Retries opening the queues every five seconds until InitializeThreads succeeds.
        /// </summary>
        System.Timers.Timer ThreadStartTimer;
        /// <summary>
        /// Created disabled in OnStart and enabled by InitializeThreads once both queues are open.
        /// </summary>
        System.Timers.Timer InProcessQueueCheckTimer;

        private List<BackgroundWorker> m_workerList = new List<BackgroundWorker>();

        /// <summary>
        /// Order matters here. The event source must exist and m_ServiceLog.Source must be set
        /// before WriteLog is called. ReadSettings must also run before the first WriteLog, so the
        /// configured EventLogLevel filters the initial entries.
        /// </summary>
        public Service1()
        {
            CheckEventSource();
            InitializeComponent();
            m_ServiceLog.Source = "CyviVia Mobile Management Service";
            ReadSettings();

            LoadIosDeviceTypes();

            WriteLog(LogType.INFORMATION, "Initializing.", EventLogEntryType.Information, 1);

            WriteLog(LogType.DEBUG, "Using settings file: " + CommonSettings.SettingsFileName, EventLogEntryType.Information, 2);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "CyviVia Mobile Management Service";
        }

        /// <summary>
        /// The five-second pause is taken only on a run that has to create the source in the
        /// Application log.
        /// </summary>
        private void CheckEventSource()
        {
            if (!EventLog.SourceExists("CyviVia Mobile Management Service"))
            {
                EventLog.CreateEventSource("CyviVia Mobile Management Service", "Application");
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// Called from both the constructor and OnStart. Both calls see the same values, since
        /// CommonSettings caches its file once per process.
        /// </summary>
        private void ReadSettings()
        {

            m_inboundMessageQueuePath = CommonSettings.GetSetting("InboundMessageQueuePath");
            m_inprocessMessageQueuePath = CommonSettings.GetSetting("InProcessMessageQueuePath");

            try
            {
                m_threadcount = 10;
                // GetSetting returns an empty string for a missing key, and Convert.ToInt32 throws
                // on an empty string, so the default assigned just before stays in place. For
                // example, no NumberOfMonitoringThreads entry gives 10 workers, while "0" or "-2"
                // gives 1.
                m_threadcount = Convert.ToInt32(CommonSettings.GetSetting("NumberOfMonitoringThreads"));
                if (m_threadcount <= 0)
                {
                    m_threadcount = 1;
                }
            }
            catch { }

            try
            {
                m_retrycount = 3;
                // The same pattern applies here: a missing or non-numeric MessageRetryCount keeps
                // the default of 3.
                m_retrycount = Convert.ToInt32(CommonSettings.GetSetting("MessageRetryCount"));
                if (m_retrycount <= 0)
                {
                    m_retrycount = 3;
                }
            }
            catch { }

            try
            {
                m_retrywaittime = 15000;
                // A missing, non-numeric or non-positive MessageRetryWait gives 15000 ms.
                m_retrywaittime = Convert.ToInt32(CommonSettings.GetSetting("MessageRetryWait"));
                if (m_retrywaittime <= 0)
                {
                    m_retrywaittime = 15000;
                }
            }
            catch { }

            try
            {
                m_protocol = "http";
                m_protocol = CommonSettings.GetSetting("Protocol");
            }
            catch
            {
                m_protocol = "http";
            }

            //1 error, 2 warning, 3 information (error and warning and information), 4 debug
            string logLevel = CommonSettings.GetSetting("EventLogLevel");
            if (logLevel != null && logLevel.Length > 0)
            {
                try
                {
                    int loginttype;
                    // Values below 1 turn logging off and values above 4 mean DEBUG, so "7" logs
                    // everything. A non-numeric value makes int.Parse throw and keeps the current
                    // level.
                    loginttype = int.Parse(logLevel);
                    if (loginttype <= 0) { m_EventLogLevel = LogType.NONE; }
                    else if (loginttype == 1) { m_EventLogLevel = LogType.ERROR; }
                    else if (loginttype == 2) { m_EventLogLevel = LogType.WARNING; }
                    else if (loginttype == 3) { m_EventLogLevel = LogType.INFORMATION; }
                    else { m_EventLogLevel = LogType.DEBUG; }
                }
                catch
                {
                    //ignore
                }
            }
        }

        /// <summary>
        /// For example, with EventLogLevel 2 (WARNING), ERROR and WARNING calls are written while
        /// INFORMATION and DEBUG calls are dropped; with NONE nothing is written. The entry type
        /// and eventID pass through unchanged.
        /// </summary>
        public static void WriteLog(LogType level, string message, EventLogEntryType type, int eventID)
        {
            if ((int)m_EventLogLevel >= (int)level)
            {
                m_ServiceLog.WriteEntry("CyviVia Mobile Management Service : " + message, type, eventID);
            }
        }

        /// <summary>
        /// OnStart only sets things up and returns. The queues are opened later on the
        /// ThreadStartTimer thread, five seconds after start.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            ReadSettings();
            if (m_threadcount <= 0)
            {
                WriteLog(LogType.ERROR, "Invalid or Missing Entry for NumberOfMonitoringThreads in ServiceSettings.config file, service disabled.", EventLogEntryType.Error, 2);
                throw new Exception("Invalid or Missing Entry for NumberOfMonitoringThreads in ServiceSettings.config file, service disabled.");
            }

            // Workers must exist before the first receive completes, since inmsmq_ReceiveCompleted
            // waits for a free one.
            InitializeWorkerList();

            ThreadStartTimer = new System.Timers.Timer();
            ThreadStartTimer.Elapsed += new ElapsedEventHandler(InitializeThreads);
            ThreadStartTimer.Interval = 5000; //5 seconds
            ThreadStartTimer.Enabled = true;

            InProcessQueueCheckTimer = new System.Timers.Timer();
            InProcessQueueCheckTimer.Elapsed += new ElapsedEventHandler(InProcessQueueCheckTimer_Elapsed);
            InProcessQueueCheckTimer.Interval = 10000; //10 seconds

        }

        /// <summary>
        /// Reads iOSDeviceType.txt from the assembly's folder, one "key|value" pair per line. Lines
        /// without a '|' are skipped, and anything after a second '|' is ignored. A duplicate key
        /// makes Dictionary.Add throw, which ends the read at that line, so later lines are not
        /// loaded. That error and a missing file are reported through Exporting.LogExceptionOnly,
        /// and construction still continues.
        /// </summary>
        private void LoadIosDeviceTypes()
        {
            string iosFile;
            string assembly = Assembly.GetExecutingAssembly().Location;
            assembly = Path.GetDirectoryName(assembly);
            iosFile = assembly + @"\iOSDeviceType.txt";

            try
            {
                string line;
                if (File.Exists(iosFile))
                {
                    using (StreamReader reader = new StreamReader(iosFile))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            line = line.Trim();
                            string[] myArray = line.Split('|');
                            if (myArray.Length > 1)
                            {
                                openWith.Add(myArray[0], myArray[1]);
                            }
                        }
                    }
                }
                else throw new Exception("iOSDeviceType file not found");
            }
            catch (Exception ex)
            {
                Exporting.LogExceptionOnly(ex, "", "Error", "105", "iOSInfo GetIosDeviceType error: " + iosFile, "", "", "iOSINFO");
            }
        }

        /// <summary>
        /// Each tick retries at most one message: the first one, in queue order, whose retry
        /// counter is below m_retrycount. With m_retrycount 3, a message that arrived with counter
        /// 0 and keeps failing is retried at counters 1 and 2. It then stays in the queue at 3 and
        /// is only logged at DEBUG on later ticks.
        /// </summary>
        void InProcessQueueCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // The first tick comes 10 seconds after the timer is enabled; every later tick comes
            // m_retrywaittime after the previous one.
            InProcessQueueCheckTimer.Interval = m_retrywaittime;

            if (m_procMSMQ != null)
            {
                try
                {
                    WriteLog(LogType.DEBUG, "Checking for messages in Inprocess queue", EventLogEntryType.Information, 2000);
                    Message msg = null;
                    m_procMSMQ.MessageReadPropertyFilter.Priority = true;
                    m_procMSMQ.MessageReadPropertyFilter.AppSpecific = true;

                    // The enumerator only peeks, so messages over the limit stay in the queue;
                    // only the chosen message is removed, by ReceiveById.
                    MessageEnumerator enumer = QueueReceive.GetMessageEnumerator2(m_procMSMQ);
                    String MessageId = "";
                    bool ok = false;

                    while (enumer.MoveNext())
                    {
                        try
                        {
                            // If a message's AppSpecific cannot be read, the error is logged and
                            // the scan moves on to the next message.
                            if (enumer.Current.AppSpecific < m_retrycount)
                            {
                                MessageId = enumer.Current.Id;
                                ok = true;
                                break;
                            }
                            else
                            {
                                WriteLog(LogType.DEBUG, "Found expired message: " + enumer.Current.Label, EventLogEntryType.Information, 2000);
                            }
                        }
                        catch (Exception exp)
                        {
                            WriteLog(LogType.ERROR, "Exception enumerating inprocess queue: " + exp.Message, EventLogEntryType.Error, 99);
                        }
                    }
                    enumer.Dispose();

                    if (MessageId.Length > 0)
                    {
                        if (ok)
                        {
                            // ReceiveById waits up to five seconds. If another reader has taken
                            // the message meanwhile, it throws and the tick ends in the outer
                            // catch.
                            msg = m_procMSMQ.ReceiveById(MessageId, (new TimeSpan(0, 0, 5)));
                        }
                    }
                    if (msg != null)
                    {
                        WriteLog(LogType.INFORMATION, "Re-processing message: " + msg.Label, EventLogEntryType.Information, 2001);
                        // ProcessMessage runs on this timer thread. A new failure sends a fresh
                        // copy back to the queue with the counter one higher.
                        this.ProcessMessage(msg);
                    }
                }
                catch (Exception exp)
                {
                    WriteLog(LogType.ERROR, "Exception in InProcessQueueCheckTimer: " + exp.Message, EventLogEntryType.Error, 98);
                }
            }
            else
            {
                WriteLog(LogType.WARNING, "Inprocess queue is null in InProcessQueueCheckTimer", EventLogEntryType.Warning, 199);
            }
        }

        /// <summary>
        /// CancelAsync only sets a cancellation flag, which bgw_DoWork does not check, so a running
        /// worker finishes its message. The list is then refilled with m_threadcount new idle
        /// workers.
        /// </summary>
        private void InitializeWorkerList()
        {
            //cancel any running threads...
            if (m_workerList.Count > 0)
            {
                for (int i = 0; i < m_workerList.Count; i++)
                {
                    m_workerList[i].CancelAsync();
                }

                m_workerList.Clear();
            }

            for (int i = 0; i < m_threadcount; i++)
            {
                BackgroundWorker bgw = new BackgroundWorker();
                bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
                m_workerList.Add(bgw);
            }
        }

        /// <summary>
        /// EndReceive on the worker thread completes the asynchronous receive and yields the
        /// message; ProcessMessage then disposes it.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            WorkerObjectArgs arguments = e.Argument as WorkerObjectArgs;
            Message msg = null;
            msg = arguments.Queue.EndReceive(arguments.AsyncResult);
            ProcessMessage(msg);
        }

        /// <summary>
        /// Reads the body as a string and picks a parser and registration call by substrings of the
        /// upper-cased label. Any false return, exception or unknown label counts as a failure.
        /// Failures are handled by re-sending the message, so no processing error reaches the
        /// caller.
        /// </summary>
        public void ProcessMessage(Message msg)
        {
            WriteLog(LogType.DEBUG, "Processing message: " + msg.Label, EventLogEntryType.Information, 1001);
            bool msgProcessed = false;
            bool ok = true;
            StreamReader Reader;
            MemoryStream objstream = new MemoryStream();
            Reader = new StreamReader(objstream);
            string inboundMessage = String.Empty;

            try
            {
                // With String as the only target type, the body must be an XML-serialized string;
                // any other body throws and the message goes straight to the failure path.
                msg.Formatter = new XmlMessageFormatter(new Type[] { typeof(System.String) });
                inboundMessage = (String)msg.Body;

            }
            catch (Exception exp)
            {
                WriteLog(LogType.ERROR, "Failure to extract queue data - " + msg.Label + "\n\n" + exp.Message, EventLogEntryType.FailureAudit, 7);
                ok = false;
            }

            msgProcessed = false;
            if (ok)
            {
                //Data retrieved from the message queue need to be validated by their type (based on messages)
                WriteLog(LogType.DEBUG, "Extracted message from queue: " + msg.Label, EventLogEntryType.Information, 1001);

                // Labels are matched by substring and the first matching branch wins. "IOSENROLL"
                // reaches the first branch and "IOSTOKENUPDATE" the second. Only a label
                // containing none of those but containing "IOS-" reaches the third, and likewise
                // "ANDROIDENROLL" is caught before "ANDROID-".
                string messageType = msg.Label.ToUpperInvariant();

                // Starts as success; each branch clears it when RegisterDevice returns false.
                msgProcessed = true;

                try
                {
                    if (messageType.Contains("IOSINFO") || messageType.Contains("IOSENROLL") || messageType.Contains("IOSRESET"))
                    {
                        WriteLog(LogType.DEBUG, "iOS Agent Inventory Data: " + inboundMessage, EventLogEntryType.Information, 1001);
                        // If ReadFileInfo returns another object type, the cast throws and the
                        // catch below records a failure.
                        iOSAthenaDeviceRecord obj = (iOSAthenaDeviceRecord)iOSAthenaInfoDataTypes.ReadSerialized.ReadFileInfo(inboundMessage);
                        WriteLog(LogType.DEBUG, "iOS Agent Inventory Data Read Successfully: " + inboundMessage, EventLogEntryType.Information, 1001);
                        // The upper-cased label is passed on as the message type.
                        if (!iOSAthenaInfoDataTypes.ExportToLMM.RegisterDevice(obj, messageType))
                        {
                            msgProcessed = false;
                        }
                        WriteLog(LogType.DEBUG, "iOS Agent Inventory Data Processed Successfully: " + Reader, EventLogEntryType.Information, 1001);
                    }
                    else if (messageType.Contains("IOSTOKENUPDATE"))
                    {
                        WriteLog(LogType.DEBUG, "iOS MDM Agent Token Update: " + msg.Label, EventLogEntryType.Information, 1001);
                        iOSAthenaDeviceRecord obj = (iOSAthenaDeviceRecord)iOSAthenaInfoDataTypes.ReadSerialized.ReadFileInfo(inboundMessage);
                        WriteLog(LogType.DEBUG, "iOS MDM Agent Token Update Read Successfully: " + msg.Label, EventLogEntryType.Information, 1001);
                        if (!iOSAthenaInfoDataTypes.ExportToLMM.RegisterDevice(obj, messageType))
                        {
                            msgProcessed = false;
                        }
                        WriteLog(LogType.DEBUG, "iOS MDM Agent Token Update Processed Successfully: " + Reader, EventLogEntryType.Information, 1001);
                    }
                    else if (messageType.Contains("IOS-"))
                    {
                        iOSAthenaDeviceRecord obj = (iOSAthenaDeviceRecord)iOSAthenaInfoDataTypes.ReadSerialized.ReadFileInfo(inboundMessage);		//Parse to determine what type of data is within the message
                        if (!iOSAthenaInfoDataTypes.ExportToLMM.RegisterDevice(obj, messageType))
                        {
                            msgProcessed = false;
                        }

                    }
                    else if (messageType.Contains("ANDROIDENROLL") || messageType.Contains("ANDROIDREGISTER"))
                    {
                        WriteLog(LogType.DEBUG, "Android Agent Inventory Data: " + inboundMessage, EventLogEntryType.Information, 1001);
                        AndroidAthenaDeviceRecord obj = (AndroidAthenaDeviceRecord)AndroidAthenaInfoDataTypes.ReadSerialized.ReadFileInfo(inboundMessage);
                        WriteLog(LogType.DEBUG, "Android Agent Inventory Data Read Successfully: " + inboundMessage, EventLogEntryType.Information, 1001);
                        if (!AndroidAthenaInfoDataTypes.ExportToLMM.RegisterDevice(obj, messageType))
                        {
                            msgProcessed = false;
                        }
                        WriteLog(LogType.DEBUG, "Android Agent Inventory Data Processed Successfully: " + Reader, EventLogEntryType.Information, 1001);
                    }
                    else if (messageType.Contains("ANDROID-"))
                    {
                        AndroidAthenaDeviceRecord obj = (AndroidAthenaDeviceRecord)AndroidAthenaInfoDataTypes.ReadSerialized.ReadFileInfo(inboundMessage);		//Parse to determine what type of data is within the message
                        if (!AndroidAthenaInfoDataTypes.ExportToLMM.RegisterDevice(obj, messageType))
                        {
                            msgProcessed = false;
                        }

                    }
                    else
                    {
                        // Unknown labels count as failures, so they are also re-queued and retried
                        // up to the limit.
                        msgProcessed = false;
                    }
                }
                catch (Exception exp)
                {
                    msgProcessed = false;
                    WriteLog(LogType.ERROR, "Failure to process file - " + msg.Label + "\n\nException: " + exp.Message, EventLogEntryType.FailureAudit, 6);
                }
            }

            // The original message has already been removed from its queue, so this copy is what
            // remains for a retry; a failed Send is only logged.
            if (!msgProcessed)
            {
                WriteLog(LogType.WARNING, "Failed processing: " + msg.Label, EventLogEntryType.FailureAudit, 123);
                int ctr = 0;
                try
                {
                    // The retry count travels in AppSpecific; if it cannot be read, the count
                    // restarts at 0.
                    ctr = msg.AppSpecific;
                }
                catch (Exception exp)
                {
                    WriteLog(LogType.WARNING, "msg.AppSpecific not set, exception:" + exp.Message, EventLogEntryType.FailureAudit, 12);
                }

                Message failedmsg = new Message();
                failedmsg.Formatter = new XmlMessageFormatter();
                // The copy reuses the original body stream, label and priority with the counter
                // one higher: a message read at counter 2 is re-sent at 3.
                failedmsg.BodyStream = msg.BodyStream;
                failedmsg.Label = msg.Label;
                failedmsg.Priority = msg.Priority;
                failedmsg.AppSpecific = (ctr + 1);
                try
                {
                    WriteLog(LogType.INFORMATION, "Inserting message (" + failedmsg.Label + ") into Inprocess queue (" + failedmsg.AppSpecific + ")", EventLogEntryType.Information, 1111);
                    m_procMSMQ.Send(failedmsg);
                }
                catch (Exception exp)
                {
                    WriteLog(LogType.ERROR, "Unable to write message to retry into InProcess Queue...\n\n" + exp.Message, EventLogEntryType.Error, 54);
                }
                failedmsg.Dispose();
                failedmsg = null;
            }

            if (msg != null)
            {
                msg.Dispose();
                msg = null;
            }
        }




        /// <summary>
        /// Returns the first idle worker in list order, or null when all of them are busy.
        /// </summary>
        private BackgroundWorker FindAvailableBGW()
        {
            BackgroundWorker res = null;

            for (int i = 0; i < m_workerList.Count; i++)
            {
                if (!m_workerList[i].IsBusy)
                {
                    res = m_workerList[i];
                    break;
                }
            }

            return res;
        }

        /// <summary>
        /// Each timer is disabled and disposed to stop new ticks; the null checks cover a stop
        /// before OnStart created them.
        /// </summary>
        protected override void OnStop()
        {
            if (InProcessQueueCheckTimer != null)
            {
                InProcessQueueCheckTimer.Enabled = false;
                InProcessQueueCheckTimer.Dispose();
                InProcessQueueCheckTimer = null;
            }

            if (ThreadStartTimer != null)
            {
                ThreadStartTimer.Enabled = false;
                ThreadStartTimer.Dispose();
                ThreadStartTimer = null;
            }
        }

        /// <summary>
        /// Disables its own timer first so ticks do not overlap while it works. Each early return
        /// re-enables the timer, so opening the queues is retried every five seconds. After success
        /// the timer stays off.
        /// </summary>
        private void InitializeThreads(object sender, ElapsedEventArgs e)
        {

            ThreadStartTimer.Enabled = false;

            if (m_inboundMessageQueuePath.Length > 0)
            {
                // Paths beginning with "formatname" in any case skip the existence check, because
                // MessageQueue.Exists accepts path names, not format names.
                if (!m_inboundMessageQueuePath.ToLower().StartsWith(@"formatname"))
                {
                    if (!QueueReceive.Exists(m_inboundMessageQueuePath))
                    {
                        WriteLog(LogType.ERROR, "InboundMessageQueuePath - Queue does not exist: " + m_inboundMessageQueuePath + ", service disabled.", EventLogEntryType.Error, 2);
                        ThreadStartTimer.Enabled = true;
                        return;
                    }
                }
            }
            else
            {
                WriteLog(LogType.ERROR, "No Entry for InboundMessageQueuePath in ServiceSettings.config file, service disabled.", EventLogEntryType.Error, 3);
                ThreadStartTimer.Enabled = true;
                return;
            }


            if (m_inprocessMessageQueuePath.Length > 0)
            {
                if (!m_inprocessMessageQueuePath.ToLower().StartsWith(@"formatname"))
                {
                    if (!QueueReceive.Exists(m_inprocessMessageQueuePath))
                    {
                        WriteLog(LogType.ERROR, "InProcessMessageQueuePath - Queue does not exist: " + m_inprocessMessageQueuePath + ", service disabled.", EventLogEntryType.Error, 2);
                        ThreadStartTimer.Enabled = true;
                        return;
                    }
                }
            }
            else
            {
                WriteLog(LogType.ERROR, "No Entry for InProcessMessageQueuePath in ServiceSettings.config file, service disabled", EventLogEntryType.Error, 3);
                ThreadStartTimer.Enabled = true;
                return;
            }


            try
            {
                // Both queues are opened for sending and receiving: ProcessMessage writes failed
                // messages to the in-process queue, and the retry timer reads from it.
                if (m_inMSMQ != null) { m_inMSMQ.Dispose(); }
                if (m_procMSMQ != null) { m_procMSMQ.Dispose(); }
                m_inMSMQ = new MessageQueue(m_inboundMessageQueuePath, QueueAccessMode.SendAndReceive);
                m_inMSMQ.MessageReadPropertyFilter.AppSpecific = true;
                m_inMSMQ.MessageReadPropertyFilter.Priority = true;

                m_procMSMQ = new MessageQueue(m_inprocessMessageQueuePath, QueueAccessMode.SendAndReceive);
                m_procMSMQ.MessageReadPropertyFilter.AppSpecific = true;
                m_procMSMQ.MessageReadPropertyFilter.Priority = true;
            }
            catch
            {
                WriteLog(LogType.ERROR, "Error opening message queues. - Service is disabled ...", EventLogEntryType.Error, 3);
                ThreadStartTimer.Enabled = true;
                return;
            }

            if (!QueueReceive.CanRead(m_inMSMQ))
            {
                WriteLog(LogType.ERROR, "Queue cannot be read: " + m_inboundMessageQueuePath + " - Service is disabled ...", EventLogEntryType.Error, 3);
                ThreadStartTimer.Enabled = true;
                return;
            }
            if (!QueueReceive.CanRead(m_procMSMQ))
            {
                WriteLog(LogType.ERROR, "Queue cannot be read: " + m_inprocessMessageQueuePath + " - Service is disabled ...", EventLogEntryType.Error, 3);
                ThreadStartTimer.Enabled = true;
                return;
            }

            // The retry timer starts only now that m_procMSMQ is open; its handler logs a warning
            // while that queue is null.
            InProcessQueueCheckTimer.Enabled = true;

            m_inMSMQ.MessageReadPropertyFilter.Priority = true;
            m_inMSMQ.MessageReadPropertyFilter.AppSpecific = true;
            m_inMSMQ.ReceiveCompleted += new ReceiveCompletedEventHandler(inmsmq_ReceiveCompleted);
            // Only one receive is pending at a time, because the completion handler starts the
            // next BeginReceive after handing this one to a worker.
            QueueReceive.BeginReceive(m_inMSMQ, inmsmq_ReceiveCompleted);
        }

        /// <summary>
        /// When every worker is busy, this handler polls once a second until one frees up. No new
        /// receive starts in the meantime, so the backlog stays in the inbound queue.
        /// </summary>
        void inmsmq_ReceiveCompleted(object sender, ReceiveCompletedEventArgs e)
        {
            WriteLog(LogType.INFORMATION, "Inbound Queue Receive", EventLogEntryType.SuccessAudit, 4);
            if (e.AsyncResult.IsCompleted)
            {
                BackgroundWorker bgw = null; ;

                while (bgw == null)
                {
                    bgw = FindAvailableBGW();
                    if (bgw == null)
                    {
                        Thread.Sleep(1000);
                    }
                }

                if (bgw != null)
                {
                    // The worker, not this handler, calls EndReceive with this AsyncResult.
                    WorkerObjectArgs warg = new WorkerObjectArgs(sender as MessageQueue, e.AsyncResult);
                    bgw.RunWorkerAsync(warg);
                }
            }
            QueueReceive.BeginReceive(m_inMSMQ, inmsmq_ReceiveCompleted);
        }

    }
}
