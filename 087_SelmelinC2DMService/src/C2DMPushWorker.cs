/*
 * Drains a message queue of C2dmCommand messages and posts each one as a form-encoded request to
 * the C2DM send endpoint. ExecuteTask loads the sender token from the registry, opens the queue,
 * starts the first asynchronous receive and then idles until stopped. The real work happens in
 * pushqueue_ReceiveCompleted, which calls PushMessage and only then starts the next receive, so
 * one message is handled at a time. PushMessage reports through out flags whether to resend and
 * pause, and m_errorWaitBackoffTime carries the pause length across messages. Tokens returned by
 * the server are saved to the registry, and rejected devices have their registration cleared.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Messaging;
using System.Net;
using System.ServiceProcess;
using System.Web;
using Selmelin.C2DMService.Properties;
using Selmelin.CommandClassLibrary;
using Microsoft.Win32;
using NLog;

namespace Selmelin.C2DMService {

    class C2dmPushWorker : Worker {

        /// <summary>
        /// Fallback sender token read in ExecuteTask. A command's own non-empty AuthToken wins for
        /// that request, and UpdateAuthToken replaces this one.
        /// </summary>
        public string AuthToken { get; set; }
        /// <summary>
        /// Must be assigned before ExecuteTask runs, because that is where the queue is opened from
        /// this path.
        /// </summary>
        public string C2dmQueue { get; set; }
        public Logger m_logger = null;

        /// <summary>
        /// Set when setup fails (no token, a queue error or no read permission). It ends
        /// ExecuteTask without stopping the service, so no messages are processed.
        /// </summary>
        private bool m_bInternalStop;
        private MessageQueue m_pushMessageQueue;
        /// <summary>
        /// Length in milliseconds of the next pause. It starts at 10 s, doubles after each pause up
        /// to 15 min, and returns to 10 s after any valid message handled without back-off.
        /// PushMessage may overwrite it from Retry-After or a quota error.
        /// </summary>
        private int m_errorWaitBackoffTime = 10000;
		private String C2DM_URL = Settings.Default.C2DM_URL;

        public C2dmPushWorker(int id, EventLog serviceEventLog) : 
            base(id, serviceEventLog)
        {
            C2dmQueue = String.Empty;
        }

        public void Log(LogLevel level, String message)
        {
            if (m_logger == null)
            {
                m_logger = LogManager.GetCurrentClassLogger();
            }

            // Call logger
            m_logger.Log(level, message);
        }

        public void LogException(LogLevel level, String message, Exception ex)
        {
            if (m_logger == null)
            {
                m_logger = LogManager.GetCurrentClassLogger();
            }

            // Call logger
            m_logger.LogException(level, message, ex);
        }

        /// <summary>
        /// Keeps tokens out of logs: a non-empty token shows as three asterisks and a null or empty
        /// one shows as nothing, so the logs reveal only whether a token was present.
        /// </summary>
        private static String MaskToken(String token)
        {
            return String.IsNullOrEmpty(token) ? String.Empty : "***";
        }

        public override void ExecuteTask()
        {
            Log(LogLevel.Debug, "Start C2dmPushWorker thread");

            // Get AuthToken from RegKey
            try
            {
                Log(LogLevel.Debug, String.Format("AuthTokenRegKey: {0}", Settings.Default.AuthTokenRegKey));
                // OpenSubKey returns null when the subkey is missing; the next call then throws,
                // and the catch below stops the worker.
                RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Settings.Default.AuthTokenRegKey, RegistryKeyPermissionCheck.ReadSubTree);
                // Two-step lookup: the subkey's unnamed default value holds the name of the value
                // that stores the token, so a default of X makes the token come from value X.
                String valueKey = (String)rk.GetValue(String.Empty);
                Log(LogLevel.Debug, String.Format("AuthTokenRegKey: Default: {0}", valueKey));
                this.AuthToken = (String)rk.GetValue(valueKey);

                if (String.IsNullOrEmpty(this.AuthToken))
                {
                    Log(LogLevel.Error, "Null or Empty AuthToken");
                    Log(LogLevel.Info, "Internal STOP");
                    m_bInternalStop = true;
                }
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, "Error getting AuthToken: " + ex.Message);
                Log(LogLevel.Info, "Internal STOP");
                m_bInternalStop = true;
            }

            // Create Message Queue
            if (!m_bInternalStop)
            {
                try
                {
                    Log(LogLevel.Debug, "Creating Message Queue: " + C2dmQueue);
                    m_pushMessageQueue = new MessageQueue(C2dmQueue, QueueAccessMode.SendAndReceive);
                    m_pushMessageQueue.MessageReadPropertyFilter.AppSpecific = true;
                    m_pushMessageQueue.MessageReadPropertyFilter.Priority = true;
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, "Error creating queue: " + ex.Message);
                    Log(LogLevel.Info, "Internal STOP");
                    m_bInternalStop = true;
                }
            }

            // Wait for Signal
            if (!m_bInternalStop)
            {
                // Without read access no receive could ever complete, so the worker stops instead
                // of idling.
                if (!QueueReceive.CanRead(m_pushMessageQueue))
                {
                    Log(LogLevel.Error, "CanRead permission of queue not set.");
                    Log(LogLevel.Info, "Internal Stop");
                    m_bInternalStop = true;
                }
                else
                {
                    m_pushMessageQueue.MessageReadPropertyFilter.Priority = true;
                    m_pushMessageQueue.MessageReadPropertyFilter.AppSpecific = true;
                    // The handler is attached before the first BeginReceive so that receive's
                    // completion cannot be missed.
                    m_pushMessageQueue.ReceiveCompleted +=
                        new ReceiveCompletedEventHandler(pushqueue_ReceiveCompleted);
                    Log(LogLevel.Debug, @"First BeginReceive...");
                    // Only this first receive is started here; every later one is started at the
                    // end of the handler.
                    QueueReceive.BeginReceive(m_pushMessageQueue, pushqueue_ReceiveCompleted);
                }

            }

            // Keeps the thread alive while receives complete on other threads. The flag is polled
            // each second, so ExecuteTask returns about a second after ServiceStarted clears,
            // while a handler already running finishes its message.
            while (m_serviceStarted && !m_bInternalStop)
            {
                System.Threading.Thread.Sleep(new TimeSpan(0 /* Hours */, 0 /* Minutes */, 1 /* Seconds */));
            }

            Log(LogLevel.Debug, "Exiting C2dmPushWorker thread");
        }

        public void pushqueue_ReceiveCompleted(Object sender, ReceiveCompletedEventArgs e)
        {
            Log(LogLevel.Trace, @"ReceiveCompleted Enter");
            Message m = e.Message;
            // bRequeue resends the command and bBackOff pauses before the next receive. bNoQueue
            // marks a skipped invalid command, which neither pauses nor resets the delay.
            bool bRequeue = false;
            bool bBackOff = false;
            bool bNoQueue = false;
            C2dmCommand command = null;
            try
            {
                // The formatter, set to expect C2dmCommand, must be in place before Body is read,
                // because Body deserializes through it.
                m.Formatter = new XmlMessageFormatter(new Type[1] { typeof(C2dmCommand) });
                command = (C2dmCommand)m.Body;
                // All four fields are required. AuthToken is optional because PushMessage falls
                // back to the worker's token.
                if (!String.IsNullOrEmpty(command.DeviceId) &&
                    !String.IsNullOrEmpty(command.DeviceRegistrationId) &&
                    !String.IsNullOrEmpty(command.CollapseKey) &&
                    !String.IsNullOrEmpty(command.Payload))
                {
                    Log(LogLevel.Trace, "deviceId: [" + command.DeviceId + "]");
                    Log(LogLevel.Trace, "deviceRegistrationId: [" + command.DeviceRegistrationId + "]");
                    Log(LogLevel.Trace, "collapseKey: [" + command.CollapseKey + "]");
                    Log(LogLevel.Trace, "payload: [" + command.Payload + "]");
                    Log(LogLevel.Trace, "authTokenText: [" + MaskToken(command.AuthToken) + "]");

                    // Send push message and check for a requeue
                    bRequeue = PushMessage(command, out bRequeue, out bBackOff);
                    // The call's return value is the same requeue flag it sets through its out
                    // parameter, so both assignments agree.
                    if (bRequeue)
                    {
                        try
                        {
                            Log(LogLevel.Warn, "requeuing push message - see previous errors");
                            if (command != null)
                            {
                                // The command goes back into the same queue as a new message and
                                // is received again later; if Send throws, the command is dropped.
                                m_pushMessageQueue.Send(command);
                            }
                        }
                        catch (Exception ex2)
                        {
                            LogException(LogLevel.Error, @"Exception while requeuing message - message most likely lost: ", ex2);
                        }
                    }
                }
                else
                {
                    Log(LogLevel.Warn, "Bad C2dmCommand: Get the next.");
                    Log(LogLevel.Warn, "    deviceId: [" + command.DeviceId + "]");
                    Log(LogLevel.Warn, "    deviceRegistrationId: [" + command.DeviceRegistrationId + "]");
                    Log(LogLevel.Warn, "    collapseKey: [" + command.CollapseKey + "]");
                    Log(LogLevel.Warn, "    payload: [" + command.Payload + "]");
                    Log(LogLevel.Warn, "    authTokenText: [" + MaskToken(command.AuthToken) + "]");
                    bNoQueue = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a failed or timed-out request thrown out of
                // PushMessage, causes a pause but no resend.
                bBackOff = true;
                LogException(LogLevel.Error, "Error in ReceiveCompleted!", ex);
            }

            // Check for back off
            if (!bNoQueue && bBackOff)
            {
                // Hold up background thread - see where we get :)
                try
                {
                    // The pause runs on this callback thread. The next receive is started only
                    // afterwards, so no other message is processed meanwhile.
                    Log(LogLevel.Info, "Pausing processing for " + m_errorWaitBackoffTime + " due to error sending");
                    // Sleeps in 1 s steps and checks ServiceStarted each time, so a stop cuts the
                    // pause short. A delay of 10000 ms gives ten passes, with i from 0 to 9000.
                    for (int i = 0; m_serviceStarted && (m_errorWaitBackoffTime > i); i += 1000)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    // From the default, the pauses run 10, 20, 40, 80, 160, 320 and 640 s; the
                    // next doubling, to 1280 s, is clamped to 900 s.
                    m_errorWaitBackoffTime = m_errorWaitBackoffTime * 2;
                    if (m_errorWaitBackoffTime > 900000)
                    {
                        // Never wait more than 15 minutes between errors
                        m_errorWaitBackoffTime = 900000;
                    }
                }
                catch (Exception ex)
                {
                    Log(LogLevel.Error, "Exception while pausing processing" + ex.Message);
                    Log(LogLevel.Debug, "StackTrace of exception: " + ex.StackTrace.ToString());
                }
            }
            else if (!bNoQueue)
            {
                // Reset backoff delay to normal at this point
                m_errorWaitBackoffTime = 10000;
            }

            // A disposal error is ignored so it can never keep the next receive from being
            // started.
            try
            {
                if (m != null)
                {
                    Log(LogLevel.Trace, "Dispose message");
                    m.Dispose();
                    m = null;
                }
            }
            catch
            {
            }

            // Starting the next receive here keeps exactly one outstanding. Once ServiceStarted is
            // false, none is started and unread messages stay queued.
            if (m_serviceStarted)
            {
                Log(LogLevel.Trace, @"BeginReceive.");
                QueueReceive.BeginReceive(m_pushMessageQueue, pushqueue_ReceiveCompleted);
            }
            else
            {
                Log(LogLevel.Trace, @"Not calling begin receive since service set to stop");
            }
        }

        /// <summary>
        /// Posts one command and turns the reply into flags. Only a 503 reply sets the requeue
        /// flag, while 503 and the quota errors set the back-off flag. Exceptions from the request,
        /// other than a 401, 403 or 503 reply, are not caught here and reach the caller.
        /// </summary>
        private bool PushMessage(C2dmCommand command, out bool bNeedsRequeue, out bool bNeedsBackOff)
        {
            bNeedsRequeue = false;
            bNeedsBackOff = false;
            String responseData = String.Empty;

            // Send a message via C2DM
            var postData = String.Format("registration_id={0}" +
                "&collapse_key={1}" +
                "&data.data={2}",
                HttpUtility.UrlEncode(command.DeviceRegistrationId),
                HttpUtility.UrlEncode(command.CollapseKey),
                HttpUtility.UrlEncode(command.Payload));

            // Fields are URL-encoded, with the payload travelling as data.data; for example, a
            // payload of a b is sent as data.data=a+b.
            WebRequest request = WebRequest.Create(C2DM_URL);
            request.Method = "POST";
            // The 30 s limit bounds both opening the request stream and waiting for the response.
            request.Timeout = 30000;
            // A command that carries its own token uses it. Otherwise the worker's current token
            // is sent, which UpdateAuthToken may have refreshed.
            request.Headers.Add("Authorization",
                String.Format("GoogleLogin auth={0}", String.IsNullOrEmpty(command.AuthToken) ? AuthToken : command.AuthToken));
            request.ContentType = "application/x-www-form-urlencoded";

            using (Stream post = request.GetRequestStream())
            {
                byte[] bytes = Encoding.ASCII.GetBytes(postData);
                post.Write(bytes, 0, bytes.Length);
            }

            Log(LogLevel.Debug, @"==> " + postData);

            WebResponse webResponse;
            try
            {
                webResponse = request.GetResponse();
            }
            catch (WebException ex)
            {
                // A 401, 403 or 503 reply comes as a protocol error; its response is read below
                // like any other, while any other failure still reaches the caller.
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                if (errorResponse == null || !(errorResponse.StatusCode == HttpStatusCode.Unauthorized ||
                    errorResponse.StatusCode == HttpStatusCode.Forbidden ||
                    errorResponse.StatusCode == HttpStatusCode.ServiceUnavailable))
                {
                    throw;
                }
                webResponse = errorResponse;
            }

            using (WebResponse response = webResponse)
            {
                // Check for availble or authentication returns
                HttpStatusCode responseCode = ((HttpWebResponse)response).StatusCode;

                // An authentication failure stops the whole service, not just this message.
                if (responseCode.Equals(HttpStatusCode.Unauthorized) ||
                    responseCode.Equals(HttpStatusCode.Forbidden))
                {
                    // Service aborted due to authentication issues!
                    Log(LogLevel.Error, "Unauthorized - need new token");
                    AbortService();
                }
                else if (responseCode.Equals(HttpStatusCode.ServiceUnavailable))
                {
                    // First set for back off due to service not avialable
                    bNeedsRequeue = true;
                    bNeedsBackOff = true;

                    // Check for a retry-after header with the time to wait before retrying the service
                    String retryAfterValue = ((HttpWebResponse)response).Headers["Retry-After"];
                    // Retry-After is read as whole seconds: a value of 120 sets the next pause to
                    // 120000 ms, while a missing or non-numeric header keeps the current delay.
                    int retryDelay = 10; // Default to 10 sec

                    if (retryAfterValue != null && Int32.TryParse(retryAfterValue, out retryDelay))
                    {
                        m_errorWaitBackoffTime = retryDelay * 1000;
                    }

                    Log(LogLevel.Error, "ServiceUnavailable");
                }
                else if (responseCode.Equals(HttpStatusCode.OK))
                {
                    // Check for the message id or the error return code.
                    // Possible cases: success, error, or not yet registered..
                    using (Stream dataStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(dataStream))
                        {
                            responseData = reader.ReadToEnd();
                            // A reply starting with id= is a success, matched in any case. It sets
                            // no flags, so the delay resets afterwards.
                            if (responseData.StartsWith("id=", StringComparison.OrdinalIgnoreCase))
                            {
                                //The response has been successful.
                                Log(LogLevel.Trace, @"Response: " + responseData);

                            }
                            if (responseData.StartsWith("Error="))
                            {
                                // Take corrective action.
                                Log(LogLevel.Error, @"Response Error: " + responseData);
                                // Adding 6 skips the six characters of Error=, so
                                // Error=NotRegistered gives NotRegistered, which is compared below
                                // in lower case. Codes not listed take no action, and the message
                                // is not resent.
                                String error = responseData.Substring(responseData.IndexOf("Error=") + 6);
                                switch (error.ToLower().Trim())
                                {
                                    // Per-device cases
                                    case "quotaexceeded":
                                        // After this 30-minute pause, the doubling gives 60
                                        // minutes, which the cap cuts to 15.
                                        m_errorWaitBackoffTime = 1800000; // 30 minutes
                                        bNeedsBackOff = true;
                                        break;
                                    case "devicequotaexceeded":
                                        bNeedsBackOff = true;
                                        break;
                                    // Both rejection codes clear the device's stored registration,
                                    // and the message itself is dropped.
                                    case "invalidregistration":
                                        ClearRegistrationId(command.DeviceId);
                                        break;
                                    case "notregistered":
                                        ClearRegistrationId(command.DeviceId);
                                        break;
                                    // Neither this code nor the next sets a flag, so the message
                                    // is dropped and the delay resets.
                                    case "messagetoobig":
                                        // Ignore message - too large payload
                                        break;
                                    case "missingcollapsekey":
                                        // Ignore message - can only occur in development code
                                        break;
                                }
                            }
                        }
                    }
                }

                // Check and update authentication token if necessary
                String authToken = response.Headers["Update-Client-Auth"];
                // The header is checked on every reply, successful or not, and a new token applies
                // to all later sends.
                if (authToken != null)
                {
                    UpdateAuthToken(authToken);
                }
            }

            Log(LogLevel.Debug, @"<== " + responseData);

            return bNeedsRequeue;
        }

        /// <summary>
        /// The in-memory token changes first, so even if the registry write fails, the new token is
        /// used until the service restarts.
        /// </summary>
        private void UpdateAuthToken(String token)
        {
            Log(LogLevel.Debug, "AUTH TOKEN: " + MaskToken(this.AuthToken));
            Log(LogLevel.Debug, "UPDATED AUTH TOKEN: " + MaskToken(token));
            this.AuthToken = token;
            try
            {
                RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.
                    OpenSubKey(Settings.Default.AuthTokenRegKey,
                    RegistryKeyPermissionCheck.ReadWriteSubTree);
                // Same indirection as in ExecuteTask: the default value names the value to
                // overwrite.
                String valueKey = (String)rk.GetValue(String.Empty);
                rk.SetValue(valueKey, this.AuthToken, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                Log(LogLevel.Error, String.Format("Error setting AuthToken RegKey: [ {0} ] {1}",
                    Settings.Default.AuthTokenRegKey, ex.Message));
            }
        }

        /// <summary>
        /// Stop Service
        /// </summary>
        private void AbortService()
        {
            // Stops the service through the service control manager, which runs OnStop and so
            // clears ServiceStarted.
            ServiceController sc = new ServiceController(C2dmService._ServiceName);
            sc.Stop();
        }

        /// <summary>
        /// Clear Device.RegistrationId for supplied device id for C2DM error cases.
        /// </summary>
        /// <param name="deviceid">Device id</param>
        private void ClearRegistrationId(String deviceid)
        {
            // Every failure is swallowed, so clearing a registration can never disturb message
            // handling.
            try
            {
                if (!String.IsNullOrEmpty(deviceid))
                {
                    // Encoding an empty string gives an empty value, so the body is just
                    // registration_id=.
                    string postData = String.Format("registration_id={0}", HttpUtility.UrlEncode(String.Empty));

                    WebRequest request = WebRequest.Create(String.Format("{0}?device_id={1}", Settings.Default.C2DMRegisterURL, deviceid));
                    request.Method = "POST";
                    request.Timeout = 30000;
                    request.ContentType = "application/x-www-form-urlencoded";

                    using (Stream post = request.GetRequestStream())
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(postData);
                        post.Write(bytes, 0, bytes.Length);
                    }
                    // The buffered body goes out only when the response is asked for.
                    request.GetResponse().Close();
                }
            }
            catch
            {
            }
        }
    }
}
