/*
 * Runs as a long-lived worker loop that, once per configured interval, connects to the APNS
 * feedback gateway over TLS. It authenticates with a client certificate from the local machine's
 * personal store, reads every feedback record until the server closes the connection, and writes
 * one small text file per record into the feedback folder. The service sets host, port,
 * thumbprint, folder and Interval before it starts the thread, and it clears ServiceStarted to
 * stop it; the loop polls that flag about once a second. Each record becomes a FeedbackElement,
 * which turns the raw timestamp and token bytes into a UTC time and a Base64 string.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

using NLog;

namespace Selmelin.APNSService
{
    internal class FeedbackWorker : Worker
    {
        /// <summary>
        /// Thumbprint as configured. ExecuteTask strips non-word characters from it before
        /// searching the store, so spaces pasted in with it do no harm.
        /// </summary>
        public string m_APNSAuthCertThumbPrint = "";
        public string m_APNSFeedbackHost = "";
        public int m_APNSFeedbackPort = 2196;
        public string m_FeedbackPath = "";
        /// <summary>
        /// Created lazily by Log on first use.
        /// </summary>
        public NLog.Logger m_logger;

        public string APNSAuthCertThumbPrint
        {
            get { return m_APNSAuthCertThumbPrint; }
            set { m_APNSAuthCertThumbPrint = value; }
        }

        public string APNSFeedbackHost
        {
            get { return m_APNSFeedbackHost; }
            set { m_APNSFeedbackHost = value; }
        }

        public int APNSFeedbackPort
        {
            get { return m_APNSFeedbackPort; }
            set { m_APNSFeedbackPort = value; }
        }

        public string FeedbackPath
        {
            get { return m_FeedbackPath; }
            set { m_FeedbackPath = value; }
        }

        /// <summary>
		/// Queries the Feedback gateway to get feedback, if any device tokens are returned they were 
        /// not reachable on the previous APNS registered push.  If feedback occurs, we need to write
        /// the device token to a file that will be processed later to "untag" devices so pushes are 
        /// not sent to them anymore.
		/// </summary>
        public FeedbackWorker(int id, EventLog serviceEventLog) : base(id, serviceEventLog)
        {

        }

        /// <summary>
        /// All logging in the worker goes through here; the logger is obtained the first time a
        /// message is written.
        /// </summary>
        public void Log(LogLevel level, string message)
        {
            if (m_logger == null)
                m_logger = NLog.LogManager.GetCurrentClassLogger();

            m_logger.Log(level, message);
        }

        /// <summary>
        /// Runs on its own thread until ServiceStarted becomes false. On each pass it performs a
        /// feedback check if Interval seconds have passed since the last one, then sleeps about a
        /// minute.
        /// </summary>
        public override void ExecuteTask()
        {
            Log(LogLevel.Debug, "Feedback thread starting");
            Log(LogLevel.Trace, "Interval is every " + m_interval + " seconds.");
            // otherwise we'll get the feedback as soon as this fires up
            Log(LogLevel.Trace, "Setting lastrun to NOW, first feedback will be in " + (m_interval / 60) + " minutes");
            // Starting the clock at startup delays the first check by a full interval. With
            // FeedbackInterval 1440 minutes, Interval is 86400 seconds, so the first check happens
            // roughly a day after start.
            DateTime lastrun = DateTime.UtcNow;
            while (m_serviceStarted)
            {
                DateTime currentTime = DateTime.UtcNow;
                // The loop sleeps about 60 seconds between passes, so a check can run up to a
                // minute later than the exact interval.
                if (currentTime.Subtract(lastrun).TotalSeconds >= m_interval)
                {
                    Log(LogLevel.Debug, "Feedback: thread starting check to APNS for feedback.");
                    // Create the feedback list
                    List<FeedbackElement> feedbacks = new List<FeedbackElement>();
                    // Connection, TLS and read errors land in the catch below. The feedback list
                    // is declared outside this try, so records added before an error are still
                    // written by the file section that follows.
                    try
                    {
                        #region Cert Retrieval

                        Log(LogLevel.Trace, "Getting cert from store");
                        // The client certificate, with the private key needed for the handshake,
                        // is looked up in the local machine's personal (My) store.
                        X509Store store = new X509Store(
                                  StoreName.My,
                                  StoreLocation.LocalMachine);
                        store.Open(OpenFlags.ReadOnly);

                        // Read the thumbprint and strip non-printable chars
                        string cleanedThumbPrint = Regex.Replace(m_APNSAuthCertThumbPrint, @"[\W]", "");
                        // Example: a configured value of "ab cd:12" becomes "abcd12", and the
                        // mismatch is logged as a warning before the cleaned value is used.
                        if (!cleanedThumbPrint.Equals(m_APNSAuthCertThumbPrint))
                        {
                            Log(LogLevel.Warn,
                                "Thumbprint in configuration file (" + m_APNSAuthCertThumbPrint + ") contains non-alphanumeric characters.  Stripping and using (" + cleanedThumbPrint + ")");
                        }
                        // Passing false for validOnly returns a matching certificate even when it
                        // is expired or its chain does not verify.
                        X509CertificateCollection certificates =
                            store.Certificates.Find(
                              X509FindType.FindByThumbprint,
                              cleanedThumbPrint, false);
                        store.Close();

                        #endregion

                        #region SSLStream retrieval

                        // With no match, the else branch returns from ExecuteTask, which ends the
                        // feedback thread for the rest of the service run.
                        if (certificates.Count > 0)
                        {
                            Log(LogLevel.Trace, "Cert collection contains " + certificates.Count + " certs");
                            // The constructor resolves the host and connects; a failure throws
                            // into the outer catch.
                            TcpClient client = new TcpClient(m_APNSFeedbackHost, m_APNSFeedbackPort);
                            SslStream ssl = null;
                            try
                            {
                            Log(LogLevel.Trace, "Client created");
                            // Passing false for leaveInnerStreamOpen means closing the SslStream
                            // also closes the underlying network stream.
                            ssl = new SslStream(client.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                            Log(LogLevel.Trace, "SSL Stream created");
                            // Passing the certificate collection supplies the client certificate
                            // the gateway asks for. SslProtocols.Default allows SSL 3.0 and TLS
                            // 1.0 here, and a server certificate rejected by
                            // ValidateServerCertificate makes this throw AuthenticationException.
                            ssl.AuthenticateAsClient(m_APNSFeedbackHost, certificates, SslProtocols.Default, false);
                            Log(LogLevel.Trace, "SSL Authenticated Client");

                            #endregion
                            #region Reading feedback from APNS

                            // Each feedback record is a 4-byte big-endian timestamp, then a 2-byte
                            // big-endian token length, then the token bytes. buf0 and buf1 hold
                            // the first two fields and are reused for every record.
                            byte[] buf0 = new byte[4];
                            byte[] buf1 = new byte[2];

                            // read the first tuple
                            Log(LogLevel.Trace, "Read first tuple");
                            // Read returns 0 once the server closes the connection; in that case
                            // no record is parsed and the loop is skipped.
                            int iRead = ReadFully(ssl, buf0, 4);
                            // The loop keeps going only while every read returns data. A zero-byte
                            // read of the length or the token leaves iRead at 0 and ends it.
                            while (iRead > 0)
                            {
                                try
                                {
                                    Log(LogLevel.Trace, "First tuple: " + BitConverter.ToString(buf0));
                                }
                                catch
                                {
                                }
                                // read the second tuple
                                Log(LogLevel.Trace, "Read second tuple");
                                iRead = ReadFully(ssl, buf1, 2);
                                if (iRead > 0)
                                {
                                    try
                                    {
                                        Log(LogLevel.Trace, "Second tuple: " + BitConverter.ToString(buf1));
                                    }
                                    catch
                                    {
                                    }
                                    int iLength = 0;

                                    // The gateway sends big-endian values, while BitConverter
                                    // reads in machine order, so on little-endian machines both
                                    // buffers are reversed first. Example: length bytes 00 20
                                    // become 20 00, which ToInt16 reads as 32.
                                    if (BitConverter.IsLittleEndian)
                                    {
                                        Array.Reverse(buf0);
                                        Array.Reverse(buf1);
                                    }

                                    iLength = BitConverter.ToInt16(buf1, 0);
                                    // The token buffer is sized exactly from the length field, so
                                    // the next Read asks for just that many bytes and the
                                    // following record starts right after it.
                                    byte[] buf2 = new byte[iLength];
                                    // read the third tuple using length identifer from tuple two
                                    Log(LogLevel.Trace, "Read third tuple");
                                    iRead = ReadFully(ssl, buf2, iLength);
                                    if (iRead > 0)
                                    {
                                        try
                                        {
                                            Log(LogLevel.Trace, "Third tuple: " + BitConverter.ToString(buf2));
                                        }
                                        catch
                                        {
                                        }
                                        // FeedbackElement turns the bytes into a DateTime and a
                                        // Base64 string at once and keeps no reference to the
                                        // buffers, so clearing them below leaves stored records
                                        // intact.
                                        FeedbackElement fb =
                                            new FeedbackElement(buf0, buf2);
                                        Log(LogLevel.Debug, "adding feedback");
                                        feedbacks.Add(fb);
                                        Log(LogLevel.Trace, "---");

                                        Array.Clear(buf0, 0, buf0.Length);
                                        Array.Clear(buf1, 0, buf1.Length);
                                        Array.Clear(buf2, 0, buf2.Length);

                                        // read the next tuple, and loop...
                                        Log(LogLevel.Trace, "Read first tuple");
                                        // Reading the next timestamp here drives the outer while;
                                        // once the server closes the stream this returns 0 and
                                        // reading ends.
                                        iRead = ReadFully(ssl, buf0, 4);
                                    }
                                    else
                                    {
                                        Log(LogLevel.Debug, "third tuple read returned no bytes read");
                                    }
                                }
                                else
                                {
                                    Log(LogLevel.Debug, "second tuple read returned no bytes read");
                                }
                            }
                            Log(LogLevel.Debug, "Finished reading feedback from APNS");
                            
                            #endregion

                            if (ssl != null)
                            {
                                Log(LogLevel.Trace, "SSL Close");
                                // This also closes the network stream, because
                                // leaveInnerStreamOpen was false.
                                ssl.Close(); // disconnect
                            }
                            }
                            finally
                            {
                                if (ssl != null)
                                    ssl.Close();
                                client.Close();
                            }
                        }
                        else
                        {
                            Log(LogLevel.Error, "Feedback: Configuration error: Can't find cert with thumbprint [" + cleanedThumbPrint + "] in StoreName.MY StoreLocation.LocalMachine - can't retrieve feedback");
                            m_serviceEventLog.WriteEntry("Configuration error: Can't find cert with thumbprint [" + cleanedThumbPrint + "] in StoreName.MY StoreLocation.LocalMachine - can't retrieve feedback", EventLogEntryType.Error);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors go both to NLog and to the Windows Application event log through
                        // the EventLog the service shares with every worker.
                        Log(LogLevel.Error, "Feedback: Exception: " + ex.Message + " :: " + ex.StackTrace.ToString());
                        m_serviceEventLog.WriteEntry("Error! " + ex.Message, EventLogEntryType.Error);
                    }
                    #region write feedback files
                    try
                    {
                        if (feedbacks != null && feedbacks.Count > 0)
                        {
                            // If the folder is missing, this check's records are only logged as an
                            // error and dropped; they are not kept for the next pass.
                            if (System.IO.Directory.Exists(m_FeedbackPath))
                            {
                                // Write a Feedback file per device returned
                                string timestring = string.Format("{0}\\{1}", new Object[]{m_FeedbackPath, 
                                                                                           DateTime.Now.ToString("s").Replace(":", "")});
                                // All files from one check share a prefix made of the folder and
                                // the local time in sortable format with colons removed
                                // (yyyy-MM-ddTHHmmss). A three-digit counter tells them apart: the
                                // first record becomes prefix_Device000 and the second
                                // prefix_Device001, while a 1001st record would get the wider
                                // Device1000.
                                int iCounter = 0;
                                foreach (FeedbackElement fb in feedbacks)
                                {
                                    Log(LogLevel.Info, "Feedback: received for device with token: " + fb.DeviceToken);

                                    string fbpath = string.Format("{0}_Device{1:000}", new Object[]{timestring,
                                                                                              iCounter});
                                    iCounter++;
                                    Log(LogLevel.Debug, "Feedback file: " + fbpath);
                                    // Each file holds two lines: the Base64 device token and the
                                    // timestamp formatted with the current culture. Passing false
                                    // for append overwrites any file with the same name.
                                    using (System.IO.StreamWriter sw = new StreamWriter(fbpath, false))
                                    {
                                        sw.WriteLine(fb.DeviceToken);
                                        sw.WriteLine(fb.Timestamp.ToString());
                                        sw.Flush();
                                        sw.Close();
                                    }
                                }
                            }
                            else
                            {
                                Log(LogLevel.Error, "Feedback path [" + m_FeedbackPath + "] doesn't exist!");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log(LogLevel.Error, "Exception(2): " + ex.Message + " :: " + ex.StackTrace.ToString());
                        m_serviceEventLog.WriteEntry("Error! (2) " + ex.Message, EventLogEntryType.Error);
                    }
                    #endregion
                    // This is set after both sections, so the next interval counts from the end of
                    // this check whether it succeeded or failed.
                    lastrun = DateTime.UtcNow;
                }
                // Sleeping for a minute just so we can be responsive to a shutdown.
                if (m_serviceStarted)
                {
                    // Sleeping in one-second steps lets a stop request be noticed within about a
                    // second instead of after the full minute.
                    int counter = 0;
                    while ((m_serviceStarted) && (counter < 60))
                    {
                        counter++;
                        Thread.Sleep(new TimeSpan(0, 0, 1));
                    }
                }
            }
            Log(LogLevel.Debug, "Feedback thread stopping");
            // Aborting the current thread raises ThreadAbortException, which ends the thread here,
            // and OnStop's Join then returns.
            Thread.CurrentThread.Abort();
        }

        /// <summary>
        /// Reads exactly count bytes into buffer; returns count, or 0 if the stream ends first.
        /// </summary>
        private static int ReadFully(Stream stream, byte[] buffer, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = stream.Read(buffer, total, count - total);
                if (n <= 0)
                    break;
                total += n;
            }
            return total == count ? total : 0;
        }

        /// <summary>
        /// Validates the server certificate
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="certificate">The certificate</param>
        /// <param name="chain">The chain</param>
        /// <param name="sslPolicyErrors">Any SSL Policy Errors</param>
        /// <returns>True if valid, false otherwise.</returns>
        static private bool ValidateServerCertificate(object sender,
                                              X509Certificate certificate,
                                              X509Chain chain,
                                              SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the gateway's certificate only when the chain, name and availability checks
            // reported no error; any other value makes AuthenticateAsClient fail.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
