/*
 * Reports one mobile device to an inventory core server as a plain-text scan over HTTP.
 * WriteToInventory reads the core server name from the registry, builds the upload URL and hands
 * off to WriteDeviceToInventory. That method has InventoryScan turn the device into "name = value"
 * lines, prefixes the bom bytes, and POSTs the result. The nested class and the upload code share
 * only the UnixEpoch field, which the scan uses to turn dates into epoch seconds. No upload is
 * attempted when no core server name is found.
 */
using System;
using System.IO;
using System.Net;
using Microsoft.Win32;      
using System.Text; 
using Mobile.Public;
using System.Reflection;
using System.Resources;


namespace Mobile.Business
{
    public class DeviceWriter
    {
        #region InventoryScan
        /// <summary>
        /// Builds the scan text for one device; ToString returns the full text, rebuilt on every
        /// call.
        /// </summary>
        public class InventoryScan
        {
            private Device _device;
            private string _handlerName;
            private string _handlerVersion;

            /// <summary>
            /// The device is required and is used on every scan line; null handler name or version
            /// are replaced by fixed placeholder text, so later lines never receive a null version.
            /// </summary>
            public InventoryScan(Device device, string handlerName, string handlerVersion)
            {
                if (device == null)
                {
                    throw new ApplicationException("Device must be specified for inventory scan");
                }

                _device = device;

                _handlerName = handlerName;
                _handlerVersion = handlerVersion;

                if (_handlerName == null)
                {
                    _handlerName = "unknown Mobile Scanner";
                }

                if (_handlerVersion == null)
                {
                    _handlerVersion = "unknown";
                }
            }

            public override string ToString()
            {
                return GetInventoryDataforDevice();
            }

            /// <summary>
            /// Subtracts the shared UnixEpoch and truncates to whole seconds; for example,
            /// 2000-01-01 00:00:00 gives 946684800.
            /// </summary>
            private long GetSecondsSinceUNIXEpochTime(DateTime time)
            {
                long seconds = -1;

                seconds = (int)(time - UnixEpoch).TotalSeconds;

                return seconds;
            }

            private long GetSecondsSinceUNIXEpochTime()
            {
                return GetSecondsSinceUNIXEpochTime(GetNow());
            }

            /// <summary>
            /// Protected virtual, so a derived class can supply a fixed clock and get a repeatable
            /// "Last Hardware Scan Date".
            /// </summary>
            protected virtual DateTime GetNow()
            {
                return DateTime.UtcNow;
            }

            /// <summary>
            /// Writes one line in the form "bnf = value" ending in CR LF, for example "Model =
            /// X\r\n"; a null value produces a line with nothing after the equals sign.
            /// </summary>
            protected virtual void AppendBnf(StringBuilder accum, string bnf, string value)
            {
                accum.AppendFormat("{0} = {1}\r\n", bnf, value);
            }

            /// <summary>
            /// A null date writes no line at all, so the key is missing from the scan rather than
            /// present with an empty value.
            /// </summary>
            private void AppendBnfDateTime(StringBuilder accum, string bnf, DateTime? value)
            {
                if (value != null)
                {
                    AppendBnf(accum, bnf, GetSecondsSinceUNIXEpochTime(value.Value).ToString());
                }
            }

            /// <summary>
            /// Looks up a resource named after the enum's full type name, an underscore and the
            /// value name; when the resource is missing it falls back to the plain enum value name.
            /// A new ResourceManager is built on each call.
            /// </summary>
            private string ReturnLocalizedString(Enum enumerator)
            {
                ResourceManager manager = new ResourceManager("Mobile.Business.Properties.Resources", Assembly.GetExecutingAssembly());
                string enumString = string.Format("{0}_{1}", enumerator.GetType(), enumerator.ToString());

                string message = manager.GetString(enumString);

                if (message == null)
                {
                    return enumerator.ToString();
                }
                else
                {
                    return message;
                }
            }

            /// <summary>
            /// Fields are emitted in a fixed order, one line each; only the date fields can be left
            /// out, and only when they are null.
            /// </summary>
            private string GetInventoryDataforDevice()
            {

                StringBuilder accum = new StringBuilder();

                AppendBnf(accum, "Device ID", _device.DeviceID);
                AppendBnf(accum, "Primary Owner", _device.SMTPAddress);
                AppendBnf(accum, "Device Name", _device.DeviceID);
                AppendBnf(accum, "Scan Type", "Agentless Mobile");
                AppendBnf(accum, "Type", _device.Type.ToString("G"));
                AppendBnf(accum, "Model", _device.Model);
                AppendBnf(accum, "CyviVia Management - Inventory - Scanner - Version", _handlerVersion);
                AppendBnf(accum, "CyviVia Management - Inventory - Scanner - Type", "Agentless Mobile");
                AppendBnf(accum, "CyviVia Management - Managed by Management Suite", "0");
                AppendBnf(accum, "CyviVia Management - Real-time Inventory and Monitoring Status", "0");
                // Uses the current time from GetNow, not a value on the device, so each ToString
                // call stamps the moment the scan text is built.
                AppendBnf(accum, "Last Hardware Scan Date", GetSecondsSinceUNIXEpochTime().ToString());
                AppendBnf(accum, "OS - Name", ReturnLocalizedString(_device.OperatingSystem));
                AppendBnf(accum, "OS - Version", _device.OperatingSystemVersion);
                AppendBnf(accum, "Mobile Device Attributes - IMEI", _device.IMEI);
                AppendBnf(accum, "Mobile Device Attributes - Mobile Identity", _device.Identity);
                AppendBnf(accum, "Mobile Device Attributes - Device ID", _device.DeviceID);
                AppendBnf(accum, "Mobile Device Attributes - Protocol", _device.Protocol);
                AppendBnf(accum, "Mobile Device Attributes - SMTP Address", _device.SMTPAddress);
                AppendBnf(accum, "Mobile Device Attributes - Model", _device.Model);
                AppendBnf(accum, "Mobile Device Attributes - Model (Original)", _device.RawModel);
                AppendBnf(accum, "Mobile Device Attributes - Type (Original)", _device.RawType);
                AppendBnf(accum, "Mobile Device Attributes - Operating System (Original)", _device.RawOS);
                AppendBnf(accum, "Mobile Device Attributes - Operating System Version", _device.OperatingSystemVersion);
                AppendBnf(accum, "Mobile Device Attributes - Operating System Language", _device.OperatingSystemLanguage);
                AppendBnf(accum, "Mobile Device Attributes - Friendly Name", _device.FriendlyName);
                AppendBnf(accum, "Mobile Device Attributes - Phone Number", PhoneNumber.GetStandardPhoneNumber(_device.PhoneNumber));
                AppendBnfDateTime(accum, "Mobile Device Attributes - First Sync Time", _device.FirstSyncTime);
                AppendBnfDateTime(accum, "Mobile Device Attributes - Last Sync Attempt Time", _device.LastSyncAttemptTime);
                AppendBnfDateTime(accum, "Mobile Device Attributes - Last Sync Time", _device.LastSyncTime);
                AppendBnfDateTime(accum, "Mobile Device Attributes - Wipe Sent Time", _device.WipeSentTime);
                AppendBnfDateTime(accum, "Mobile Device Attributes - Wipe Request Time", _device.WipeRequestTime);
                AppendBnfDateTime(accum, "Mobile Device Attributes - Wipe Acknowledge Time", _device.WipeAckTime);
                AppendBnf(accum, "Mobile Device Attributes - Last Ping Heartbeat", _device.LastPingHeartbeat.ToString());
                AppendBnf(accum, "Mobile Device Attributes - Server Type", _device.ServerType); 
                AppendBnf(accum, "Mobile Device Attributes - Management Server", _device.ManagmentServer);
                AppendBnf(accum, "Mobile Device Attributes - Wipe State", ReturnLocalizedString(_device.WipeState));
                AppendBnf(accum, "Mobile Device Attributes - Ownership", ReturnLocalizedString(_device.Ownership));
                AppendBnf(accum, "Mobile Device Attributes - Mobile Carrier", _device.Carrier);
                AppendBnf(accum, "Mobile Device Attributes - SIM ID", _device.SimID);

                return accum.ToString();
            }            
        }
        #endregion

        #region private statics

        /// <summary>
        /// Midnight 1 January 1970 with no DateTimeKind, used as the zero point for every
        /// epoch-seconds value in the scan.
        /// </summary>
        private static DateTime UnixEpoch = new DateTime(1970, 1, 1);

        /// <summary>
        /// Returns "" when the registry key does not exist, and null when the key exists but the
        /// CoreServer value is absent or is not a string; the key is closed even if the read
        /// throws.
        /// </summary>
        private static string GetCoreServerName()
        {
            string retVal = "";

            RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\Cyvivia\\ManagementSuite");

            if (regKey != null)
            {
                try
                {
                    retVal = regKey.GetValue("CoreServer") as string;
                }
                finally
                {
                    regKey.Close();
                }
            }

            return retVal;
        }
        #endregion

        #region statics

        /// <summary>
        /// Returns false without any network call when the core server name is null or empty;
        /// otherwise the result comes from the upload.
        /// </summary>
        public static bool WriteToInventory(Device device, string HandlerName, string HandlerVersion)
        {
            string coreMachineName = GetCoreServerName();
            bool worked = false;

            if (coreMachineName != null && coreMachineName != "")
            {
                // The core name goes into the URL as given, so it may be a host name or an
                // address, and plain http is always used.
                string url = @"http://" + coreMachineName + @"/incomingdata/postcgi.exe?prefix=ldscan\&suffix=.scn";

                worked = WriteDeviceToInventory(device, url, HandlerName, HandlerVersion);
            }
            return worked;
        }

        /// <summary>
        /// Returns false only if no request or request stream is obtained; exceptions from the
        /// request, the stream or the response are not caught and pass to the caller.
        /// </summary>
        private static bool WriteDeviceToInventory(Device device, string coreURL, string HandlerName, string HandlerVersion)
        {
            bool succeeded = false;
            WebRequest webRequest = System.Net.WebRequest.Create(coreURL);

            if (webRequest != null)
            {
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";

                DeviceWriter.InventoryScan scan = new DeviceWriter.InventoryScan(device, HandlerName, HandlerVersion);

                string temp = scan.ToString();

                // The three bom bytes are copied in front of the UTF-8 encoded scan text, so the
                // body is three bytes longer than the encoded text.
                byte[] bom = new byte[] { 0xEF, 0xBB, 0xBF };
                byte[] content = Encoding.UTF8.GetBytes(temp);
                byte[] postData = new byte[bom.Length + content.Length];
                Buffer.BlockCopy(bom, 0, postData, 0, bom.Length);
                Buffer.BlockCopy(content, 0, postData, bom.Length, content.Length);

                // ContentLength must be set to the full body length, bom included, before the
                // request stream is opened.
                webRequest.ContentLength = postData.Length;
                Stream newStream = webRequest.GetRequestStream();

                if (newStream != null)
                {
                    try
                    {
                        newStream.Write(postData, 0, postData.Length);
                        newStream.Close();

                        // Writing and closing the request stream comes first; GetResponse is what
                        // actually completes the exchange with the server.
                        WebResponse response = webRequest.GetResponse();

                        if (response != null)
                        {
                            try
                            {
                                // The status code only decides whether the response body is read
                                // to its end and discarded.
                                if ((((HttpWebResponse)response).StatusCode == HttpStatusCode.OK) ||
                                    (((HttpWebResponse)response).StatusCode == HttpStatusCode.Accepted))
                                {
                                    newStream = response.GetResponseStream();

                                    if (newStream != null)
                                    {
                                        StreamReader sr = new StreamReader(newStream);

                                        if (sr != null)
                                        {
                                            sr.ReadToEnd();
                                            sr.Close();
                                        }
                                    }
                                }
                                // Set as soon as a response object exists, whichever status it
                                // carries.
                                succeeded = true;
                            }
                            finally
                            {
                                response.Close();
                            }
                        }
                    }
                    finally
                    {
                        // By this point newStream may be the response stream rather than the
                        // request stream; closing an already closed stream does no harm.
                        newStream.Close();
                    }
                }
            }

            return succeeded;
        }
        #endregion
    }
}
