/*
 * Takes push requests from a message queue and writes each one as a binary notification over a TLS
 * stream that authenticates with a client certificate from the local machine store. ExecuteTask
 * finds the certificate, opens the queue, starts the first asynchronous receive and then idles
 * until the service stops. Each receive handler sends one message and then starts the next
 * receive, so messages are handled one at a time. The handler and the timer-driven SocketCheck
 * share the TcpClient/SslStream pair under a mutex. Opening a connection arms the timer, and when
 * the timer fires it closes that connection. A failed send requeues the message and pauses with a
 * doubling backoff.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Threading;
using System.Messaging;
using NLog;
using Selmelin.APNSService;
using System.Text;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using System.Text.RegularExpressions;

namespace Selmelin.APNSService
{
    internal class NewPushWorker : Worker
    {
        /// <summary>
        /// Characters other than letters, digits and underscore are stripped from this value before
        /// the certificate lookup.
        /// </summary>
        public string m_APNSAuthCertThumbPrint = "";
        //just logger for the class
        public Logger m_logger;
        //time in milliseconds to pause after a failed send, doubled on each further failure
        private int m_errorWaitBackoffTime = 10000;
        public string m_APNSHost = "";
        public int m_APNSPort = 2195;
        public string m_APNSQueue = "";

        //apple push notification service tcp client
        private TcpClient m_client = null;
        /// <summary>
        /// Either both this and m_client are null, meaning there is no connection, or both are set;
        /// every close path nulls the pair together.
        /// </summary>
        private SslStream m_ssl = null;
        /// <summary>
        /// Filled once in ExecuteTask and passed as the client certificates on every TLS handshake.
        /// </summary>
        private X509CertificateCollection m_certColl = null;

        //keep track if we are stopping via internal function
        private bool m_bInternalStop = false;

        //timer that makes sure connections get recycled every so often just for load balancing and stuff
        private System.Timers.Timer m_SocketCheckTimer;
        //mutex to hold the SocketCheck function
        private Mutex m_SocketCheckMutex = new Mutex();

        //nonpersistent message queue we use for accepting the messages 
        private MessageQueue m_pushMessageQueue;

        /// <summary>
        /// Id and event log go to the base Worker unchanged; the configuration fields are set
        /// through the properties below.
        /// </summary>
        public NewPushWorker(int id, EventLog serviceEventLog)
            : base(id, serviceEventLog)
        {

        }

        /// <summary>
        /// The logger is created lazily on first use, so Log works before any other setup has run.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            if(m_logger == null)
            {
                m_logger = LogManager.GetCurrentClassLogger();
            }
            m_logger.Log(level, message);
        }

        //main execute thread function
        public override void ExecuteTask()
        {
            Log(LogLevel.Debug, "Start PushWorker thread");

            // The timer is created here but stays disabled; only the receive handler enables it,
            // when it opens a connection.
            m_SocketCheckTimer = new System.Timers.Timer();
            m_SocketCheckTimer.Elapsed += new ElapsedEventHandler(this.SocketCheck);
            // m_interval is in seconds, so a value of 600 gives 600000 ms; this is how long a
            // connection lives before SocketCheck closes it.
            m_SocketCheckTimer.Interval = m_interval * 1000;
            Log(LogLevel.Trace, "Socket connection life set for " + ((double)m_SocketCheckTimer.Interval / 1000) + " seconds.");

            // String needs to be clean to be used with cert find
            string clean = Regex.Replace(m_APNSAuthCertThumbPrint, @"[\W]", "");
            // For example, a configured thumbprint "AB CD" becomes "ABCD" and the mismatch is
            // logged.
            if (!clean.Equals(m_APNSAuthCertThumbPrint))
            {
                Log(LogLevel.Warn, "Thumbprint in configuration file (" + m_APNSAuthCertThumbPrint + ") contains non-alphanumeric characters.  Stripping and using (" + clean + ")");
            }

            // Get the auth certificate used to push to APNS
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // Passing false for validOnly means certificates that fail chain validation, such as
            // expired ones, still match.
            m_certColl = store.Certificates.Find(X509FindType.FindByThumbprint, clean, false);
            store.Close();

            // Check the certificate found
            if (m_certColl.Count > 0)
            {
                Log(LogLevel.Trace, "Found cert for thumbprint " + clean);
            }
            else
            {
                Log(LogLevel.Error, "Configuration error: Can't find cert with thumbprint [" + clean + "] in StoreName.MY StoreLocation.LocalMachine");
                m_serviceEventLog.WriteEntry("Configuration error: Can't find cert with thumbprint [" + clean + "] in StoreName.MY StoreLocation.LocalMachine.  Stopping Push Worker thread.", EventLogEntryType.Error);
                // The method returns without creating the queue or starting a receive, so this
                // worker does nothing until the service restarts.
                return;
            }

            // Create and setup the message queue
            try
            {
                Log(LogLevel.Debug, "Creating Message Queue: " + m_APNSQueue);
                // If this throws, m_bInternalStop skips both loops below and the thread exits at
                // once.
                m_pushMessageQueue = new MessageQueue(m_APNSQueue, QueueAccessMode.SendAndReceive);
                m_pushMessageQueue.MessageReadPropertyFilter.AppSpecific = true;
                m_pushMessageQueue.MessageReadPropertyFilter.Priority = true;
            }
            catch (Exception exception)
            {
                Log(LogLevel.Error, "Error creating queue: " + exception.Message);
                Log(LogLevel.Info, "Internal STOP");
                m_bInternalStop = true;
            }

            // As long as we are initialized
            while (m_bInternalStop == false)
            {
                // Check we have read access
                if (QueueReceive.CanRead(m_pushMessageQueue) == false)
                {
                    // This loop runs at most once: it either stops on missing read permission or
                    // arms the handler and breaks.
                    Log(LogLevel.Error, "CanRead permission of queue not set.");
                    Log(LogLevel.Info, "Internal Stop");
                    m_bInternalStop = true;
                    break;
                }

                m_pushMessageQueue.MessageReadPropertyFilter.Priority = true;
                m_pushMessageQueue.MessageReadPropertyFilter.AppSpecific = true;

                // If we are initialize now set up the interupts on the queue
                m_pushMessageQueue.ReceiveCompleted += new ReceiveCompletedEventHandler(pushqueue_ReceiveCompleted);

                // Kick the queue loop, the receive handler will take over
                Log(LogLevel.Debug, "First BeginReceive...");
                // Only this call starts receiving; after that, each completed receive starts the
                // next one itself.
                QueueReceive.BeginReceive(m_pushMessageQueue, pushqueue_ReceiveCompleted);
                break;
            }

            // Stay here until a global stop is called, reacting to queue calls
            while (m_serviceStarted == true && m_bInternalStop == false)
            {
                // Polling once a second means the thread exits within about a second after
                // m_serviceStarted turns false.
                Thread.Sleep(new TimeSpan(0, 0, 1));
            }
            
            Log(LogLevel.Debug, "Exiting PushWorker thread");
        }

        // Check the status of the connection to APNS, shut it down
        private void SocketCheck(object sender, ElapsedEventArgs e)
        {
            Log(LogLevel.Trace, "Entering SocketCheck - get mutex");
            // Waiting on the mutex keeps the connection from being closed while the handler is
            // connecting or writing.
            m_SocketCheckMutex.WaitOne();

            // The timer stays off until the next connection is opened, so an idle worker does no
            // recycling.
            m_SocketCheckTimer.Enabled = false;

            try
            {
                if (m_ssl != null)
                {
                    Log(LogLevel.Trace, "Flushing and Closing ssl stream");
                    m_ssl.Flush();
                    m_ssl.Close();
                }
                if (m_client != null)
                {
                    Log(LogLevel.Trace, "Closing tcp client");
                    m_client.Close();
                }
            }
            catch (Exception e2)
            {
                Log(LogLevel.Debug, "Error cleaning up in SocketCheck");
                Log(LogLevel.Debug, e2.Message);
                Log(LogLevel.Trace, e2.StackTrace.ToString());
            }
            finally
            {
                // We want to make sure we try to make a new one when we come back around
                m_ssl = null;
                m_client = null;
            }

            Log(LogLevel.Trace, "SocketCheck - release mutex");
            m_SocketCheckMutex.ReleaseMutex();
            Log(LogLevel.Trace, "Exiting SocketCheck");
        }

        public void pushqueue_ReceiveCompleted(Object sender, ReceiveCompletedEventArgs e)
        {
            Log(LogLevel.Trace, "ReceiveCompleted Enter");

            Message message = e.Message;
            // Flag for requeue
            bool bRequeue = false;

            try
            {
                // Read the message body as a string
                message.Formatter = new System.Messaging.XmlMessageFormatter(new Type[1] { typeof(System.String) });

                // The XML formatter set above decodes the body as a string, so the cast works only
                // for string-formatted messages.
                string body = (string)message.Body;
                Log(LogLevel.Trace, "Message Body: [" + body + "]");

                // A body like "PUSH:::u1:::dG9r:::m1" gives four parts. A body with fewer parts
                // throws below, and the outer catch logs it without a requeue, so that message is
                // dropped.
                string[] message_parts = body.Split(new string[] { ":::" },StringSplitOptions.None);

                // Sanity check
                if (message_parts[0] != "PUSH")
                {
                    // A wrong first field is only logged; the message is still parsed and sent.
                    Log(LogLevel.Warn, "Received a non-PUSH message in the queue...");
                }

                string udid = message_parts[1];
                Log(LogLevel.Trace, "UDID: [" + udid + "]");

                string token = message_parts[2];
                Log(LogLevel.Trace, "TOKEN: [" + token + "]");

                string magic = message_parts[3];
                Log(LogLevel.Trace, "MAGIC: [" + magic + "]");


                Log(LogLevel.Trace, "Receive - get mutex");
                m_SocketCheckMutex.WaitOne();
                try
                {
                    // Connected reports the state from the last socket operation, so this catches
                    // a link that dropped during an earlier write.
                    if (m_ssl != null && m_client != null && m_client.Connected == false)
                    {
                        Log(LogLevel.Info, "Found disconnected ssl/client - close and null");
                        try
                        {
                            m_client.Close();
                            m_ssl.Close();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            m_ssl = null;
                            m_client = null;
                        }
                    }

                    // The timer is enabled only on this reconnect path, so each new connection
                    // gets one interval before SocketCheck closes it.
                    if (m_client == null || m_ssl == null)
                    {
                        Log(LogLevel.Trace, "Enable SocketCheck");
                        m_SocketCheckTimer.Enabled = true;

                        Log(LogLevel.Info, "Creating new connection to APNS");
                        Log(LogLevel.Debug, "Host: " + m_APNSHost + " at Port: " + m_APNSPort);
                        m_client = new TcpClient(m_APNSHost, m_APNSPort);

                        // leaveInnerStreamOpen is false, so closing the SslStream also closes the
                        // network stream. The handshake that follows uses the host name for server
                        // name checks and m_certColl as the client certificate.
                        m_ssl = new SslStream(m_client.GetStream(), false,
                                    new RemoteCertificateValidationCallback(ValidateServerCertificate),
                                    null);

                        // Authenticate using the cert we chose foce the Host matches the Host specified.
                        try
                        {
                            m_ssl.AuthenticateAsClient(m_APNSHost, m_certColl, System.Security.Authentication.SslProtocols.Default, false);
                        }
                        catch
                        {
                            try
                            {
                                m_ssl.Close();
                                m_client.Close();
                            }
                            catch
                            {
                            }
                            m_ssl = null;
                            m_client = null;
                            throw;
                        }
                        Log(LogLevel.Trace, "... after AuthenticateAsClient");
                    }

                    if (m_ssl != null )
                    {
                        Log(LogLevel.Trace, "Creating notification and writing. . .");

                        // The token must be base64; a bad token throws FormatException here, which
                        // the inner catch turns into a requeue with backoff. The payload is JSON
                        // with a single "mdm" key holding the magic value.
                        var notif = SimpleNotification.Create(Convert.FromBase64String(token),"{\"mdm\":\"" + magic + "\"}");

                        this.m_ssl.Write(notif);

                        Log(LogLevel.Info,"Successfully wrote notification for " + udid);
                    }

                }
                catch (Exception exception)
                {
                    // Any failure to connect, handshake, decode or write ends up here and marks
                    // the message for requeue.
                    bRequeue = true;
                    Log(LogLevel.Error, "Error in ReceiveCompleted inner catch");
                    Log(LogLevel.Info, exception.Message);
                    Log(LogLevel.Trace, exception.StackTrace.ToString());
                    if (exception.InnerException != null)
                    {
                        Log(LogLevel.Info, "InnerException: " + exception.InnerException.Message);
                        if (exception.InnerException.StackTrace != null)
                        {
                            Log(LogLevel.Trace, "InnerException StackTrace: " + exception.InnerException.StackTrace.ToString());
                        }
                    }
                }
                Log(LogLevel.Trace, "Receive - release mutex");
                // The inner catch takes every exception, so this release always runs on the thread
                // that took the mutex, as a Mutex requires.
                m_SocketCheckMutex.ReleaseMutex();
            }
            catch(Exception exception)
            {
                Log(LogLevel.Error, "Error in ReceiveCompleted!");
                Log(LogLevel.Info, exception.Message);
                Log(LogLevel.Trace, exception.StackTrace.ToString());
            }

            if (bRequeue == true)
            {
                try
                {
                    Log(LogLevel.Warn, "requeuing push message - see previous errors");
                    // The same message is sent back to the queue so it is received again later; if
                    // this fails, the message is lost.
                    m_pushMessageQueue.Send(message);
                }
                catch (Exception exception)
                {
                    Log(LogLevel.Error, "Exception while requeuing message - message most likely lost: " + exception.Message);
                    Log(LogLevel.Debug, "StackTrace of exception: " + exception.StackTrace.ToString());
                }

                try
                {
                    // Pause so we don't spam APNS
                    // This pause uses incremental backoff
                    Log(LogLevel.Info, "Pausing processing for " + m_errorWaitBackoffTime + " due to error sending");
                    // Sleeping in one-second steps lets a service stop cut the pause short; with
                    // the 10000 ms default this is ten sleeps.
                    for (int i = 0; m_serviceStarted && m_errorWaitBackoffTime > i; i += 1000)
                    {
                        Thread.Sleep(1000);
                    }
                    // incremental backoff code - double the pause time for next time and set a max time
                    m_errorWaitBackoffTime *= 2;
                    // The pauses go 10, 20, 40 … 640 seconds; the next doubling gives 1280
                    // seconds, which is capped to 900 seconds.
                    if (m_errorWaitBackoffTime > 900000)
                    {
                        m_errorWaitBackoffTime = 900000;
                    }
                    //end incremental backoff code
                }
                catch (Exception exception)
                {
                    Log(LogLevel.Error, "Exception while pausing processing" + exception.Message);
                    Log(LogLevel.Debug, "StackTrace of exception: " + exception.StackTrace.ToString());
                }
            }
            else
            {
                // This also runs when a malformed message was dropped, since only bRequeue
                // controls the backoff.
                m_errorWaitBackoffTime = 10000;
            }
            try
            {
                if (message != null)
                {
                    Log(LogLevel.Trace, "Dispose message");
                    message.Dispose();
                    message = null;
                }
            }
            catch
            {

            }
            // Receiving continues only while the service runs; after a stop no further
            // BeginReceive is made and the chain ends.
            if (m_serviceStarted == true)
            {
                Log(LogLevel.Trace, "BeginReceive.");
                QueueReceive.BeginReceive(m_pushMessageQueue, pushqueue_ReceiveCompleted);
            }
            else
            {
                Log(LogLevel.Trace, "Not calling begin receive since service set to stop");
            }
        }

        /// <summary>
        /// The server certificate is accepted only when the platform reports no policy errors at
        /// all.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // If all checks out the return as true
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
            {
                return true;
            }

            Log(LogLevel.Debug, "Error in certificate validation: " + sslPolicyErrors.ToString());
            return false;
        }

        /// <summary>
        /// These properties are how the owner sets the configuration before ExecuteTask reads it.
        /// </summary>
        public string APNSAuthCertThumbPrint {get { return m_APNSAuthCertThumbPrint;} set { m_APNSAuthCertThumbPrint = value; }}
        public string APNSHost {get { return m_APNSHost; } set { m_APNSHost = value; } }
        public int APNSPort { get { return m_APNSPort; } set { m_APNSPort = value; } }
        public string APNSQueue { get { return m_APNSQueue; } set { m_APNSQueue = value; } }

    }

    /// <summary>
    /// Builds one frame: command byte 0, a 2-byte big-endian token length, the token, a 2-byte
    /// big-endian payload length, and the UTF-8 payload. For a 32-byte token and a 20-byte payload
    /// the frame is 1+2+32+2+20 = 57 bytes.
    /// </summary>
    static class SimpleNotification
    {
        public static byte[] Create(byte[] deviceToken, string notification)
        {
            var stream = new MemoryStream();

            // Command
            stream.WriteByte(0);

            // Device Token lenght
            stream.Write(ConvertShortToNetworkOrderByte((short)deviceToken.Length), 0, 2);

            // Device Token
            stream.Write(deviceToken, 0, deviceToken.Length);

            // Message
            var message = Encoding.UTF8.GetBytes(notification);

            // Message lenght
            stream.Write(ConvertShortToNetworkOrderByte((short)message.Length), 0, 2);

            // The lengths are cast to short, so they are correct only for values up to 32767
            // bytes.
            stream.Write(message, 0, message.Length);

            return stream.ToArray();
        }

        /// <summary>
        /// HostToNetworkOrder reverses the byte order on little-endian hosts, so 32 (0x0020) comes
        /// out as the bytes 00 20, high byte first.
        /// </summary>
        private static byte[] ConvertShortToNetworkOrderByte(short number)
        {
            return BitConverter.GetBytes(IPAddress.HostToNetworkOrder(number));
        }
    }
}
