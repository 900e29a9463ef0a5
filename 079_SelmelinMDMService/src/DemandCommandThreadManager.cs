/*
 * Runs one background thread that takes on-demand requests (DemandCommand, DemandCommand_2) off
 * the demand-command queue, one at a time, and hands each to a DemandCommandWorkerThread, waiting
 * for the worker's done event before taking the next. It also opens the queue the workers send
 * Android pushes to. Start, Stop and Stopped are called in that order, as for the other managers.
 */
using System;
using System.Messaging;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using NLog;
using Selmelin.CommandClassLibrary;
using Selmelin.MDM.Service.Properties;

namespace Selmelin.MDM.Service
{
    public class DemandCommandThreadManager
    {
        internal static Logger DemandLogger { get; set; }

        /// <summary>
        /// Shared by every worker for Android pushes.
        /// </summary>
        internal static MessageQueue _mq_C2dmCommand;

        /// <summary>
        /// The two request types the queue carries. Mono's XmlMessageFormatter tries each of its
        /// types where the one before it stopped reading the body, so there it reads only the
        /// first; the body is read here as the type whose root element it holds.
        /// </summary>
        static readonly XmlSerializer[] _RequestSerializers = { new XmlSerializer(typeof(DemandCommand)), new XmlSerializer(typeof(DemandCommand_2)) };

        Thread _DemandInternalThread;
        ManualResetEvent _DemandStopEvent = new ManualResetEvent(false);
        TimeSpan _DemandThreadTimeout;
        string _SiteServerId = string.Empty;
        int _ThreadCount;

        public DemandCommandThreadManager()
        {
            try
            {
                DemandLogger = LogManager.GetCurrentClassLogger();
            }
            catch (Exception)
            {
            }
            _DemandThreadTimeout = Settings.Default.DemandCommandThreadTimeout;
            _mq_C2dmCommand = new MessageQueue(Settings.Default.C2DMQueue);
        }

        void ThreadCallBack()
        {
            MessageQueue requests = new MessageQueue(Settings.Default.DemandCommandQueue);
            while (!_DemandStopEvent.WaitOne(0, false))
            {
                object workitem;
                try
                {
                    workitem = ReadRequest(requests.Receive(TimeSpan.FromSeconds(2)));
                }
                catch (MessageQueueException)
                {
                    // nothing arrived within the timeout
                    continue;
                }
                catch (Exception e)
                {
                    LogException(LogLevel.Error, "DemandCommandThread: receive failed.", e);
                    continue;
                }
                AutoResetEvent done = new AutoResetEvent(false);
                DemandCommandWorkerThread worker = new DemandCommandWorkerThread(++_ThreadCount, done, workitem, _SiteServerId);
                if (worker.Start(workitem))
                    done.WaitOne();
            }
            requests.Close();
            Log(LogLevel.Info, "DemandCommandThread: Stopping.");
        }

        static object ReadRequest(Message message)
        {
            foreach (XmlSerializer serializer in _RequestSerializers)
            {
                message.BodyStream.Position = 0;
                using (XmlReader reader = XmlReader.Create(message.BodyStream))
                    if (serializer.CanDeserialize(reader))
                        return serializer.Deserialize(reader);
            }
            throw new InvalidOperationException("The message body is neither a DemandCommand nor a DemandCommand_2.");
        }

        public bool Start()
        {
            Log(LogLevel.Info, "Service starting DemandCommand thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
            _DemandStopEvent.Reset();
            _DemandInternalThread = new Thread(new ThreadStart(ThreadCallBack));
            _DemandInternalThread.Name = "DemandCommandThreadManagerThread";
            _DemandInternalThread.Start();
            return true;
        }

        public bool Stop()
        {
            Log(LogLevel.Info, "Service stopping DemandCommand thread manager as [{0}].", WindowsIdentity.GetCurrent().Name);
            _DemandStopEvent.Set();
            return true;
        }

        public bool Stopped()
        {
            if (_DemandInternalThread != null && !_DemandInternalThread.Join(_DemandThreadTimeout))
                Log(LogLevel.Error, "Service timeout [{0} ms] waiting for stopped DemandCommand thread manager.", _DemandThreadTimeout.TotalMilliseconds);
            _DemandInternalThread = null;
            _mq_C2dmCommand.Close();
            return true;
        }

        internal static void Log(LogLevel level, string message, params object[] args)
        {
            if (DemandLogger != null)
                DemandLogger.Log(level, message, args);
        }

        internal static void LogException(LogLevel level, string message, Exception exception)
        {
            if (DemandLogger != null)
                DemandLogger.LogException(level, message, exception);
        }
    }
}
