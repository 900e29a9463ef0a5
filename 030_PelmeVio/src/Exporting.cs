/*
 * Collects the helpers a device-management service uses to move data off the host.
 * WriteDeviceInfoToInventory posts a scan to a collector on the loopback address and returns the
 * reply, while GetCoreServerName and GetLmmUrl turn registry values into a collector URL. The
 * Log*Exception methods share one sequence: an event-log entry when the LogEvent setting is true,
 * then a status call, then SendNotification. LogServer and its variants build site-server XML
 * reports and hand them to HttpPostEvent. The remaining members are stateless converters, and the
 * only shared state is the UnixEpoch field.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Xml;
using PelmeVio;
using Microsoft.Win32;

namespace PelmeVio
{
    public class Exporting
    {
        /// <summary>
        /// Reference point for GetSecondsSinceUNIXEpochTime. It is a writable static field, so
        /// reassigning it shifts every later result.
        /// </summary>
        public static DateTime UnixEpoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Sends deviceInfo as the request body and returns the collector's reply text. It returns
        /// an empty string for any success status other than 200 or 202, or when no body stream is
        /// given. A null deviceInfo throws before any request is made. deviceId, ipAddr, deviceName
        /// and moduleName serve only to label the event-log entry written on failure.
        /// </summary>
        public static string WriteDeviceInfoToInventory(string deviceInfo, string deviceId, string ipAddr, string deviceName, string moduleName)
        {
            string returnstring = string.Empty;
            string url = string.Empty;
            // Fixed endpoint on the local machine. GetLmmUrl builds the same path and query
            // against the core server host, but this method does not call it.
            url = "http://127.0.0.1:9592/incomingdata/postcgi.exe?prefix=ldscan\\&suffix=.scn";

            Service1.WriteLog(Service1.LogType.DEBUG, "iOS Agent In PostCGI: " + url , EventLogEntryType.Information, 1001);

            WebRequest request = WebRequest.Create(url);
            if (request != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";

                // Create POST data and convert it to a byte array.
                string postData = deviceInfo.ToString();
                // Three fixed preamble bytes go in front of the UTF-8 text, and output is sized to
                // hold both. For example, a 10-byte body gives 13 bytes. ContentLength must equal
                // that total, or writing or closing the request stream fails.
                byte[] preamble = new byte[] { 0xEF, 0xBB, 0xBF };
                byte[] postDataBytes = Encoding.UTF8.GetBytes(postData);
                byte[] output = new byte[preamble.Length + postDataBytes.Length];
                System.Buffer.BlockCopy(preamble, 0, output, 0, preamble.Length);
                System.Buffer.BlockCopy(postDataBytes, 0, output, preamble.Length, postDataBytes.Length);
                request.ContentLength = output.Length;

                // Get the request stream.
                Stream dataStream = request.GetRequestStream();
                // GetRequestStream runs before the try. A connection failure raised there
                // therefore propagates without the LogExceptionOnly entry that covers later
                // failures.
                if (dataStream != null)
                {
                    try
                    {
                        // Write the data to the request stream.
                        dataStream.Write(output, 0, output.Length);
                        // Closing the request stream completes the upload and has to happen before
                        // GetResponse. The finally below closes it again, which has no further
                        // effect, or closes the response stream if dataStream was reassigned.
                        dataStream.Close();

                        // Get the response.
                        WebResponse response = request.GetResponse();
                        if (response != null)
                        {
                            // The cast to HttpWebResponse holds because the URL is http. Error
                            // statuses such as 404 or 500 make GetResponse throw a WebException,
                            // which the catch logs and rethrows, so only success codes reach the
                            // status test.
                            try
                            {
                                // Check the status.
                                if (((HttpWebResponse)response).StatusCode == HttpStatusCode.OK || ((HttpWebResponse)response).StatusCode == HttpStatusCode.Accepted )
                                {
                                    // Get the stream containing content returned by the server.
                                    dataStream = response.GetResponseStream();
                                    if (dataStream != null)
                                    {
                                        // Open the stream using a StreamReader for easy access.
                                        StreamReader reader = new StreamReader(dataStream);
                                        if (reader != null)
                                        {
                                            // Read the content.
                                            string responseFromServer = reader.ReadToEnd();

                                            reader.Close();

                                            returnstring = responseFromServer;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Releases the connection whether or not the body was read.
                                response.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Writes an Error entry with event id 102 when LogEvent is on. The bare
                        // throw then keeps the original stack, so the caller still sees the
                        // failure.
                        LogExceptionOnly(ex, deviceId, "Error", "102", "PostCGI: Request error (" + url + ")", deviceName, ipAddr, moduleName);

                        throw;
                    }
                    finally
                    {
                        // At this point dataStream is the response stream if one was opened,
                        // otherwise the request stream that was already closed.
                        dataStream.Close();
                    }
                }

            }
            return returnstring;
        }

        /// <summary>
        /// Posts an event message (the XML reports and statuses built here and in the exports) to
        /// the collector as WriteDeviceInfoToInventory posts a scan, with the same arguments, and
        /// returns the reply; a failed request is logged and rethrown there.
        /// </summary>
        public static string HttpPostEvent(string parameters, string deviceId, string ipAddr, String deviceName, string moduleName)
        {
            return WriteDeviceInfoToInventory(parameters, deviceId, ipAddr, deviceName, moduleName);
        }
        /// <summary>
        /// Counts whole seconds from UnixEpoch; the cast drops the fraction, and the -1 starting
        /// value is always overwritten. For example, a time one day and 30.9 seconds after the
        /// epoch gives 86400 + 30 = 86430. The result passes through int, so it must fit the Int32
        /// range. The subtraction ignores DateTimeKind, so no UTC shift is applied.
        /// </summary>
        public static long GetSecondsSinceUNIXEpochTime(DateTime time)
        {
            long secs = -1;

            secs = (int)(time - UnixEpoch).TotalSeconds;

            return secs;
        }
        /// <summary>
        /// Feeds the local wall-clock time from GetNow straight into the conversion above.
        /// </summary>
        public static long GetSecondsSinceUNIXEpochTime()
        {
            return GetSecondsSinceUNIXEpochTime(Exporting.GetNow());
        }

        public static DateTime GetNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Writes one "name = value" line ending in CRLF. For example, AppendBnf(sb, "Mem", "512")
        /// appends "Mem = 512\r\n".
        /// </summary>
        public static void AppendBnf(StringBuilder accum, string bnf, string value)
        {
            accum.AppendFormat("{0} = {1}\r\n", bnf, value);
        }

        /// <summary>
        /// HTML-encodes device text and encodes line breaks so it stays on one record line.
        /// </summary>
        public static string EncodeText(string value)
        {
            return (System.Web.HttpUtility.HtmlEncode(value) ?? string.Empty).Replace("\r", "&#13;").Replace("\n", "&#10;");
        }

        /// <summary>
        /// A null value adds nothing, so an optional timestamp leaves no line. Otherwise the value
        /// is written as epoch seconds through AppendBnf.
        /// </summary>
        public static void AppendBnfDateTime(StringBuilder accum, string bnf, DateTime? value)
        {
            if (value.HasValue)
            {
                AppendBnf(accum, bnf, GetSecondsSinceUNIXEpochTime(value.Value).ToString());
            }
        }

        /// <summary>
        /// Looks up a key built from the enum's full type name and member name; for example, member
        /// Red of type MyNs.Color gives "MyNs.Color_Red". It falls back to the member name when the
        /// resource has no such entry. Unlike the other helpers this is an instance method, and it
        /// creates a new ResourceManager on every call.
        /// </summary>
        public string ReturnLocalizedString(Enum enumerator)
        {
            ResourceManager rm = new ResourceManager("Mobile.Business.Properties.Resources", Assembly.GetExecutingAssembly());
            string key = string.Format("{0}_{1}", enumerator.GetType(), enumerator);
            string localizedString = rm.GetString(key);
            return ((localizedString == null) ? enumerator.ToString() : localizedString);
        }

        /// <summary>
        /// Reads CoreServer first from the native key, then from the Wow6432Node view that 32-bit
        /// software sees on 64-bit Windows. It returns an empty string, never null, when no name is
        /// found.
        /// </summary>
        public static string GetCoreServerName()
        {
            string machineName = string.Empty;
            string coreServer = string.Empty;

            // Try the native registry key
            try
            {
                // A missing key or value yields null, which leads to the second lookup. If this
                // line throws instead, coreServer keeps its empty starting value, so both the
                // second lookup and the error log below are skipped.
                coreServer = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Intel\\CyviVia\\LDWM", "CoreServer", null);
            }
            catch { }

            // Try the Wow6432Node registry key
            if (coreServer == null)
            {
                try
                {
                    coreServer = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Wow6432Node\\Intel\\CyviVia\\LDWM", "CoreServer", null);
                }
                catch (Exception ex)
                {
                    Service1.WriteLog(Service1.LogType.ERROR, "GetCoreServer() Error: " + ex.Message, EventLogEntryType.Information, 102);
                }
            }

            if (coreServer != null)
            {
                machineName = coreServer;
            }
            else
            {
                // Reached only when both lookups produced null. The entry carries no detail beyond
                // the method name.
                Service1.WriteLog(Service1.LogType.ERROR, "GetCoreServer() Error:", EventLogEntryType.Information, 102);
            }


            return machineName;
        }

        /// <summary>
        /// Builds the collector path and query used by WriteDeviceInfoToInventory, aimed at the
        /// core server host with no port. It falls back to localhost when GetCoreServerName returns
        /// an empty string or anything in the try throws.
        /// </summary>
        public static string GetLmmUrl()
        {
            string url = string.Empty;
            try
            {
                string csName = Exporting.GetCoreServerName();

                if (csName != null && csName != "")
                {
                    url = "http://" + csName + "/incomingdata/postcgi.exe?prefix=ldscan\\&suffix=.scn";
                }
                else
                {
                    url = "http://localhost" + "/incomingdata/postcgi.exe?prefix=ldscan\\&suffix=.scn";
                }
            }
            catch
            {
                url = "http://localhost" + "/incomingdata/postcgi.exe?prefix=ldscan\\&suffix=.scn";
            }

            return url;
        }

        /// <summary>
        /// Divides as decimal so the fraction survives until F0 rounds it to a whole number. For
        /// example, 1887437 bytes is about 1.8 MB and gives "2", and 0 bytes gives "0".
        /// </summary>
        public static string ConvertToMegabytes(ulong bytes)
        {
            return ((decimal)bytes / 1024 / 1024).ToString("F0");
        }

        /// <summary>
        /// Appends sErrMsg as one line to a file named by uuid in the data folder, creating the
        /// file when it does not exist.
        /// </summary>
        public static void WriteLog(string uuid, string sErrMsg)
        {
            string baseDir = Path.GetFullPath(@"C:\data\");
            // GetFullPath resolves ".." segments before the prefix test, so "..\x" lands outside
            // the folder and is rejected. A rooted uuid replaces baseDir inside Path.Combine and
            // fails the same test. The trailing separator on baseDir keeps a sibling such as
            // C:\data2 from passing StartsWith.
            string fullPath = Path.GetFullPath(Path.Combine(baseDir, uuid));
            if (!fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The uuid does not name a file inside the data folder.", "uuid");
            }
            StreamWriter sw = new StreamWriter(fullPath, true);
            sw.WriteLine(sErrMsg);
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Returns the guid attribute of the first resource element in the client-policy reply. It
        /// returns an empty string when GetClientPolicyXML returns null or no such element exists.
        /// </summary>
        public static string GetDeviceGuid(string deviceId)
        {
            string deviceGuid = "";
            XmlDocument clientPoliciesXml = Exporting.GetClientPolicyXML(deviceId);
            if (clientPoliciesXml != null)
            {
                XmlNode node = clientPoliciesXml.SelectSingleNode("//response/resources/resource");
                if (node != null)
                {
                    deviceGuid = node.Attributes["guid"].Value;
                }
            }
            return deviceGuid;
        }

        /// <summary>
        /// A missing value makes GetValue return null, so ToString throws and the empty catch
        /// leaves the empty string. Callers therefore get "" rather than null.
        /// </summary>
        public static string GetServerGuid()
        {
            string serverGuid = "";
            try
            {
                object machineGuKey = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Altiris\Altiris Agent", "MachineGuid", null);
                serverGuid = machineGuKey.ToString();
            }
            catch
            { }

            return serverGuid;
        }
        /// <summary>
        /// Strips braces and double quotes, then escapes &amp; for XML text; for example,
        /// "{a&amp;b}" becomes "a&amp;amp;b". Applying it twice escapes again, turning "&amp;amp;"
        /// into "&amp;amp;amp;".
        /// </summary>
        public static string RemoveQuotes(string quotedString)
        {
            string unquotedString = quotedString.Replace("{", "");
            unquotedString = unquotedString.Replace("}", "");
            unquotedString = unquotedString.Replace("\"", "");
            unquotedString = unquotedString.Replace("&", "&amp;");
            return unquotedString;
        }
        /// <summary>
        /// Same &amp; escaping as RemoveQuotes, without removing braces or quotes.
        /// </summary>
        public static string RemoveAmp(string quotedString)
        {
            string unquotedString = quotedString.Replace("&", "&amp;");
            return unquotedString;
        }
        public static string GetNsUrl()
        {
            string url = string.Empty;
            return url;
        }

        /// <summary>
        /// Requests client policies for deviceId with a GET whose xml query carries one resource
        /// key, with spaces already written as %20. deviceId is inserted as given. Any failure, in
        /// the request or in XML parsing, returns null.
        /// </summary>
        public static XmlDocument GetClientPolicyXML(string deviceId)
        {
            try
            {
                string policyUri = string.Empty;
                policyUri = Exporting.GetNsUrl() + "/ns/agent/GetClientPolicies.aspx";
                StringBuilder sb = new StringBuilder();
                sb.Append(policyUri);
                sb.Append("?xml=<Request><resources><resource%20typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\"><key%20name=\"mobile.deviceid\"%20value=\"");
                sb.Append(deviceId);
                sb.Append("\"/></resource></resources></Request>");

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(sb.ToString());
                request.Method = "GET";
                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                using (Stream resStream = response.GetResponseStream())
                {
                    XmlDocument doc = new XmlDocument();
                    // With XmlResolver set to null, Load does not fetch external DTDs or entities
                    // named in the reply.
                    doc.XmlResolver = null;
                    doc.Load(resStream);
                    return doc;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Logs the exception using Event Logging and the InventoryDb LogStatus
        /// Also sends a notification if one has been set
        /// </summary>
        /// <param name="device"></param>
        /// <param name="type"></param>
        /// <param name="evendid"></param>
        /// <param name="description"></param>
        /// <param name="deviceName"></param>
        /// <param name="ipAddr"></param>
        /// <param name="moduleName"></param>
        public static void LogException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            // Runs three steps in order: an event-log entry when LogEvent is true, then LogStatus,
            // then SendNotification. An exception in the event-log step, such as a non-numeric
            // eventid, stops the later two. Only type "Error", matched case-sensitively, gives an
            // Error entry; any other type gives a Warning.
            EventLog myLog;
            string message = null;

            // Log to event log	
            if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
            {
                // Reached only when LogEvent reads "true" in any letter case. Other non-boolean
                // text makes Convert.ToBoolean throw.
                myLog = new EventLog();
                myLog.Source = "CyviVia Mobile Management Service";
                // Lists device, name, module and IP on separate lines, followed by the description
                // and the exception message.
                message = "Device: " + device + "\r\nName: " + deviceName + "\r\nModule: " + moduleName + "\r\nIP: " + ipAddr + "\r\n" + description + " : " + ex.Message;

                if (type == "Error")
                {
                    // eventid must parse as an integer, and WriteEntry also requires it to fall
                    // between 0 and 65535.
                    myLog.WriteEntry(message, EventLogEntryType.Error, Convert.ToInt32(eventid));
                }
                else
                {
                    myLog.WriteEntry(message, EventLogEntryType.Warning, Convert.ToInt32(eventid));
                }
            }

            // Log error to db
            Exporting.LogStatus(device, type, eventid, description + "-" + ex.Message, deviceName, ipAddr, moduleName);

            // Send email message
            Exporting.SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);

        }

        /// <summary>
        /// Same three steps as LogException, but the status goes to LogiOSStatus together with
        /// altid. altid appears in neither the event-log text nor the e-mail.
        /// </summary>
        public static void LogiOSException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName, string altid)
        {
            EventLog myLog;
            string message = null;

            // Log to event log	
            if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
            {
                myLog = new EventLog();
                myLog.Source = "CyviVia Mobile Management Service";
                message = "Device: " + device + "\r\nName: " + deviceName + "\r\nModule: " + moduleName + "\r\nIP: " + ipAddr + "\r\n" + description + " : " + ex.Message;

                if (type == "Error")
                {
                    myLog.WriteEntry(message, EventLogEntryType.Error, Convert.ToInt32(eventid));
                }
                else
                {
                    myLog.WriteEntry(message, EventLogEntryType.Warning, Convert.ToInt32(eventid));
                }
            }
            // Log error to db
            Exporting.LogiOSStatus(device, type, eventid, description + "-" + ex.Message, deviceName, ipAddr, moduleName, altid);

            // Send email message
            Exporting.SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);

        }
        /// <summary>
        /// Same as LogException, except that the status step calls LogiOSMdmStatus.
        /// </summary>
        public static void LogiOSMdmException(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            EventLog myLog;
            string message = null;

            // Log to event log	
            if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
            {
                myLog = new EventLog();
                myLog.Source = "CyviVia Mobile Management Service";
                message = "Device: " + device + "\r\nName: " + deviceName + "\r\nModule: " + moduleName + "\r\nIP: " + ipAddr + "\r\n" + description + " : " + ex.Message;

                if (type == "Error")
                {
                    myLog.WriteEntry(message, EventLogEntryType.Error, Convert.ToInt32(eventid));
                }
                else
                {
                    myLog.WriteEntry(message, EventLogEntryType.Warning, Convert.ToInt32(eventid));
                }
            }

            // Log error to db
            Exporting.LogiOSMdmStatus(device, type, eventid, description + "-" + ex.Message, deviceName, ipAddr, moduleName);

            // Send email message
            Exporting.SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);

        }
        /// <summary>
        /// Same as LogiOSException, except that the status step calls LogiOSMdm2Status with altid.
        /// </summary>
        public static void LogiOSMdm2Exception(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName, string altid)
        {
            EventLog myLog;
            string message = null;

            // Log to event log	
            if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
            {
                myLog = new EventLog();
                myLog.Source = "CyviVia Mobile Management Service";
                message = "Device: " + device + "\r\nName: " + deviceName + "\r\nModule: " + moduleName + "\r\nIP: " + ipAddr + "\r\n" + description + " : " + ex.Message;

                if (type == "Error")
                {
                    myLog.WriteEntry(message, EventLogEntryType.Error, Convert.ToInt32(eventid));
                }
                else
                {
                    myLog.WriteEntry(message, EventLogEntryType.Warning, Convert.ToInt32(eventid));
                }
            }

            // Log error to db
            Exporting.LogiOSMdm2Status(device, type, eventid, description + "-" + ex.Message, deviceName, ipAddr, moduleName, altid);

            // Send email message
            Exporting.SendNotification(ex.Message, description, device + "<br>" + deviceName + "<br>" + ipAddr);

        }

        /// <summary>
        /// Logs an exception into the Event Log
        /// Does not log the status or sends an SMTP message
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="device"></param>
        /// <param name="type"></param>
        /// <param name="eventid"></param>
        /// <param name="description"></param>
        public static void LogExceptionOnly(Exception ex, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            // Only the event-log step of LogException. WriteDeviceInfoToInventory uses it before
            // rethrowing, so request failures send no e-mail.
            EventLog myLog;
            string message = null;

            // Log to event log	
            if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
            {
                myLog = new EventLog();
                myLog.Source = "CyviVia Mobile Management Service";
                message = "Device: " + device + "\r\nName: " + deviceName + "\r\nModule: " + moduleName + "\r\nIP: " + ipAddr + "\r\n" + description + " : " + ex.Message;

                if (type == "Error")
                {
                    myLog.WriteEntry(message, EventLogEntryType.Error, Convert.ToInt32(eventid));
                }
                else
                {
                    myLog.WriteEntry(message, EventLogEntryType.Warning, Convert.ToInt32(eventid));
                }
            }
        }

        /// <summary>
        /// Send a notification using SMTP
        /// </summary>
        /// <param name="msg"></param>
        public static void SendNotification(string msg, string element, string device)
        {
            // An empty EmailNotify setting turns notifications off. Otherwise the mail goes from
            // that address to one fixed recipient through the host named by SmtpServer. device
            // arrives with <br> separators from the Log*Exception callers and is placed into the
            // HTML view as is.
            try
            {
                if (CommonSettings.GetSetting("EmailNotify") != "")
                {
                    MailAddress from = new MailAddress(CommonSettings.GetSetting("EmailNotify"));
                    MailAddress to = new MailAddress("services@vendor.example");
                    using (MailMessage mail = new MailMessage(from, to))
                    {
                        mail.Subject = "Athena Error";
                        string body = "<strong>Athena Error</strong><br>" + msg + " -> " + element + "<p><strong>Device</strong><br>" + device;
                        AlternateView view = AlternateView.CreateAlternateViewFromString(body, null, "text/html");
                        mail.AlternateViews.Add(view);
                        using (SmtpClient smtp = new SmtpClient(CommonSettings.GetSetting("SmtpServer")))
                        {
                            smtp.Send(mail);
                        }
                    }
                }
            }
            catch
            {
                // Log to event log	
                if (Convert.ToBoolean(CommonSettings.GetSetting("LogEvent")) == true)
                {
                    // Any failure above, such as a malformed address or an unreachable server,
                    // lands here. The Warning entry has no event id and is written only when
                    // LogEvent is true.
                    EventLog myLog = new EventLog();
                    myLog.Source = "CyviVia Mobile Management Service";
                    string message = "Error : SMTP Notification unable to be processed. \r\n" + msg + " -> " + element + " Device: " + device;
                    myLog.WriteEntry(message, EventLogEntryType.Warning);
                }
            }
        }

        /// <summary>
        /// The Log*Status methods post the status of a device (the type, event id and description
        /// their callers log) as an event message through HttpPostEvent, the device keyed as the
        /// site-server reports below key it: by device id, with its iOS or EAS id beside it, or by
        /// its EAS id alone. As those reports do, they swallow every failure, so a status that
        /// cannot be posted never stops the exception logging that calls them.
        /// </summary>
        public static void LogStatus(string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            PostStatus(StatusKey("mobile.deviceid", device), device, type, eventid, description, deviceName, ipAddr, moduleName);
        }
        public static void LogiOSStatus(string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName, string altid)
        {
            PostStatus(StatusKey("mobile.deviceid", device) + StatusKey("mobile.iosid", altid), device, type, eventid, description, deviceName, ipAddr, moduleName);
        }
        public static void LogiOSMdmStatus(string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            PostStatus(StatusKey("mobile.iosid", device), device, type, eventid, description, deviceName, ipAddr, moduleName);
        }
        public static void LogiOSMdm2Status(string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName, string altid)
        {
            PostStatus(StatusKey("mobile.iosid", device) + StatusKey("mobile.easid", altid), device, type, eventid, description, deviceName, ipAddr, moduleName);
        }

        public static void LogEASStatus(string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            PostStatus(StatusKey("mobile.easid", device), device, type, eventid, description, deviceName, ipAddr, moduleName);
        }

        private static string StatusKey(string name, string value)
        {
            return "<key name=\"" + name + "\" value=\"" + System.Security.SecurityElement.Escape(value) + "\" />";
        }

        private static void PostStatus(string keys, string device, string type, string eventid, string description, string deviceName, string ipAddr, string moduleName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<?xml version=\"1.0\" ?>");
                sb.Append("<message>");
                sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sb.Append("<subject>Mobile Device Status</subject>");
                sb.Append("<from>");
                sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">" + keys + "</resource>");
                sb.Append("</from>");
                sb.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sb.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sb.Append("<body>");
                sb.Append("<status type=\"" + System.Security.SecurityElement.Escape(type) + "\" eventId=\"" + System.Security.SecurityElement.Escape(eventid) + "\" ");
                sb.Append("module=\"" + System.Security.SecurityElement.Escape(moduleName) + "\" name=\"" + System.Security.SecurityElement.Escape(deviceName) + "\" ");
                sb.Append("ip=\"" + System.Security.SecurityElement.Escape(ipAddr) + "\">" + System.Security.SecurityElement.Escape(description) + "</status>");
                sb.Append("</body>");
                sb.Append("</message>");

                Exporting.HttpPostEvent(sb.ToString(), device, ipAddr, deviceName, moduleName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Log server site report
        /// </summary>
        /// <param name="device"></param>
        public static void LogServer(string device)
        {
            // Builds an inventory message that identifies the device by a mobile.deviceid key and
            // holds one row with DevType and SvrGuid. It hands the message to HttpPostEvent. Every
            // exception is swallowed, so a device string shorter than two characters, which makes
            // Substring throw, ends the call silently.
            try
            {
                string logResult = string.Empty;

                StringBuilder sb = new StringBuilder();
                sb.Length = 0;
                sb.Append("<?xml version=\"1.0\" ?>");
                sb.Append("<message>");
                sb.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                sb.Append("<subject>Mobile Device Site Server</subject>");
                sb.Append("<from>");
                sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sb.Append("<key name=\"mobile.deviceid\" value=\"" + device + "\" />");
                sb.Append("</resource>");
                sb.Append("</from>");
                // Both timestamps are UTC in the sortable "s" pattern, yyyy-MM-ddTHH:mm:ss. Each
                // is read separately, so the two can differ by a second at a boundary.
                sb.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sb.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sb.Append("<body>");
                sb.Append("<inventory>");
                sb.Append("<dataClass guid=\"d3a73a68-4899-4517-b91d-3e44cf13efe4\" >");
                sb.Append("<data>");
                sb.Append("<resource partialUpdate=\"false\" >");

                // Takes the first two characters of device; for example, "ABC123" gives DevType
                // "AB".
                sb.Append("<row DevType=\"" + device.Substring(0, 2) + "\" ");
                sb.Append("SvrGuid=\"" + Exporting.GetServerGuid() + "\" ");
                sb.Append("/>");

                sb.Append("</resource>");
                sb.Append("</data>");
                sb.Append("</dataClass>");
                sb.Append("</inventory>");
                sb.Append("</body>");
                sb.Append("</message>");

                // Passes device as both the deviceId and ipAddr arguments, with SITESERVERINFO as
                // the module name.
                Exporting.HttpPostEvent(sb.ToString(), device, device, "", "SITESERVERINFO");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same report as LogServer, but the device is keyed as mobile.easid instead of
        /// mobile.deviceid.
        /// </summary>
        public static void LogEasServer(string device)
        {
            try
            {
                string logResult = string.Empty;

                StringBuilder sb = new StringBuilder();
                sb.Length = 0;
                sb.Append("<?xml version=\"1.0\" ?>");
                sb.Append("<message>");
                sb.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                sb.Append("<subject>Mobile Device Site Server</subject>");
                sb.Append("<from>");
                sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sb.Append("<key name=\"mobile.easid\" value=\"" + device + "\" />");
                sb.Append("</resource>");
                sb.Append("</from>");
                sb.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sb.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sb.Append("<body>");
                sb.Append("<inventory>");
                sb.Append("<dataClass guid=\"d3a73a68-4899-4517-b91d-3e44cf13efe4\" >");
                sb.Append("<data>");
                sb.Append("<resource partialUpdate=\"false\" >");

                sb.Append("<row DevType=\"" + device.Substring(0, 2) + "\" ");
                sb.Append("SvrGuid=\"" + Exporting.GetServerGuid() + "\" ");
                sb.Append("/>");

                sb.Append("</resource>");
                sb.Append("</data>");
                sb.Append("</dataClass>");
                sb.Append("</inventory>");
                sb.Append("</body>");
                sb.Append("</message>");

                Exporting.HttpPostEvent(sb.ToString(), device, device, "", "SITESERVERINFO");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same report as LogServer, with a second key, mobile.iosid, carrying altid. altid also
        /// fills the ipAddr position in the HttpPostEvent call.
        /// </summary>
        public static void LogiOServer(string device, string altid)
        {
            try
            {
                string logResult = string.Empty;

                StringBuilder sb = new StringBuilder();
                sb.Length = 0;
                sb.Append("<?xml version=\"1.0\" ?>");
                sb.Append("<message>");
                sb.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                sb.Append("<subject>Mobile Device Site Server</subject>");
                sb.Append("<from>");
                sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sb.Append("<key name=\"mobile.deviceid\" value=\"" + device + "\" />");
                sb.Append("<key name=\"mobile.iosid\" value=\"" + altid + "\" />");
                sb.Append("</resource>");
                sb.Append("</from>");
                sb.Append("<dateCreated>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sb.Append("<dateSent>" + System.DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sb.Append("<body>");
                sb.Append("<inventory>");
                sb.Append("<dataClass guid=\"d3a73a68-4899-4517-b91d-3e44cf13efe4\" >");
                sb.Append("<data>");
                sb.Append("<resource partialUpdate=\"false\" >");

                sb.Append("<row DevType=\"" + device.Substring(0, 2) + "\" ");
                sb.Append("SvrGuid=\"" + Exporting.GetServerGuid() + "\" ");
                sb.Append("/>");

                sb.Append("</resource>");
                sb.Append("</data>");
                sb.Append("</dataClass>");
                sb.Append("</inventory>");
                sb.Append("</body>");
                sb.Append("</message>");

                Exporting.HttpPostEvent(sb.ToString(), device, altid, "", "SITESERVERINFO");
            }
            catch (Exception)
            {
            }
        }

        public static string GetDBConnectionString()
        {
            // Returns the Inventory-SqlConnectionString setting, or null when it is absent or
            // reading it throws. The finally logs the null in both cases, so a read that throws
            // produces two error entries.
            string sqlConnectionString = null;

            try
            {
                try
                {
                    sqlConnectionString = CommonSettings.GetSetting("Inventory-SqlConnectionString");
                }
                catch (Exception)
                {
                    Service1.WriteLog(Service1.LogType.ERROR, "GetDBConnectionString() : Exception.", EventLogEntryType.Error, 102);
                }
            }
            finally
            {
                if (sqlConnectionString == null)
                {
                    Service1.WriteLog(Service1.LogType.ERROR, "GetDBConnectionString() : ConfigurationManager.AppSettings['Inventory-SqlConnectionString'] was not found in Settings.", EventLogEntryType.Error, 102);
                }
            }

            return sqlConnectionString;
        }
    }
}
