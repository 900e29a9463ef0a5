/*
 * Turns each system-information sample into a server registration followed by a fixed series of
 * inventory messages. LogSystemInfo picks a display name for each sample and hands the sample to
 * SaveInformation, logging success or failure per batch. SaveInformation first asks the server to
 * create the device resource with a GET whose query carries a small XML fragment. Only if that
 * returns 200 OK does it build eight XML messages in one reused StringBuilder and post them
 * through Exporting.HttpPostEvent. The messages share one header layout and all carry the escaped
 * device id as the sender key.
 */
using System;
using System.Text;
using System.Web;
using System.IO;
using System.Net;
using System.Data;
using System.Security;
using System.Web.Configuration;

namespace PelmeVio.BBSystemInfoDataTypes
{
    /// <summary>
    /// Stateless: every call works only from its arguments and the static Exporting helpers, so
    /// samples leave no state behind between calls.
    /// </summary>
    public static class ExportToLMM
    {
        /// <summary>
        /// A null or empty array returns at once and logs nothing. Otherwise each sample is
        /// exported in array order, and the first exception ends the batch.
        /// </summary>
        public static void LogSystemInfo(SystemInformationSample[] logData)
        {
            // Declared outside the loop so the catch below can report the name chosen for the
            // sample that failed.
            string DeviceName = string.Empty;
            if (logData != null && logData.Length > 0)
            {
                // The first sample's id tags every status and exception logged for the batch, even
                // when later samples carry other ids.
                string sumUuid = logData[0].DeviceId;
                try
                {
                    foreach (SystemInformationSample bodyNode in logData)
                    {
                        // Name priority: OwnerName, then DevicePhone, then a label built from
                        // DevicePin. For example, an empty OwnerName with DevicePhone "Unknown
                        // Number" falls through to the PIN label.
                        if (bodyNode.SampleData.OwnerName == null || bodyNode.SampleData.OwnerName == "")
                        {
                            // "Unknown Number" is treated the same as a missing phone, so that
                            // placeholder never becomes a device name.
                            if (bodyNode.SampleData.DevicePhone == null || bodyNode.SampleData.DevicePhone == "" || bodyNode.SampleData.DevicePhone == "Unknown Number")
                            {
                                DeviceName = "BlackBerry Pin:" + bodyNode.SampleData.DevicePin;
                            }
                            else
                            {
                                DeviceName = bodyNode.SampleData.DevicePhone;
                            }
                        }
                        else
                        {
                            DeviceName = bodyNode.SampleData.OwnerName;
                        }
                        // Registration and posting for this sample must finish before the success
                        // status is logged. A throw from it skips that log and goes to the catch.
                        SaveInformation(bodyNode, sumUuid, DeviceName);
                        Exporting.LogStatus(sumUuid, "Information", "100", "Success BB-SystemInfo", bodyNode.DevicePin, DeviceName, "SYSTEMINFO");
                    }
                }
                catch (Exception serror)
                {
                    // Logged as a warning with code 101 and then rethrown, so the caller still
                    // sees the failure and later samples in the array are not processed.
                    Exporting.LogException(serror, sumUuid, "Warning", "101", "Log Data Missing BB-SystemInfo", logData[0].DevicePin, DeviceName, "SYSTEMINFO");
                    throw;
                }
            }
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, and SecurityElement.Escape replaces
        /// &lt;, &gt;, &amp;, " and ' with entities. The result can go straight inside a
        /// double-quoted XML attribute.
        /// </summary>
        private static string XmlAttr(object value)
        {
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Registration runs first, and its outcome decides whether any inventory is sent. When it
        /// fails, only the failure and the LogServer call happen. The uuid parameter starts as the
        /// batch id and is switched to this sample's own id before posting.
        /// </summary>
        static void SaveInformation(SystemInformationSample sample, string uuid, string deviceName)
        {
            StringBuilder sbdata = new StringBuilder();
            
            string[] version = sample.SampleData.DeviceVersion.Split(new Char[] { '.' });
            // Becomes true only on a 200 OK reply. Any exception or any other status leaves it
            // false, and then no messages are posted.
            bool response = false;
            try
            {
                StringBuilder regUrl = new StringBuilder();
                // Scratch buffer for reading the registration reply in chunks of up to 8192 bytes.
                byte[] buf = new byte[8192];
                
                regUrl.Append(Exporting.GetNsUrl());
                regUrl.Append("/ns/agent/createresource.aspx?xml=");

                // Values are HTML-encoded and then URL-encoded. The HTML step keeps the fragment
                // well-formed as XML, and the URL step keeps it intact as a query value. For
                // example, "&" becomes "&amp;" and is then sent percent-encoded.
                regUrl.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\" name=\"" + HttpUtility.UrlEncode(HttpUtility.HtmlEncode(deviceName)) + "\">");
                regUrl.Append("<key name=\"mobile.deviceid\" value=\"" + HttpUtility.UrlEncode(HttpUtility.HtmlEncode(sample.DeviceId)) + "\" />");
                regUrl.Append("</resource>");

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(regUrl.ToString());
                // KeepAlive is off, so each registration uses its own connection rather than a
                // pooled one.
                req.KeepAlive = false;
                using (HttpWebResponse resweb = (HttpWebResponse)req.GetResponse())
                {
                // HttpWebRequest.GetResponse throws a WebException for error statuses, and those
                // land in the catch. This branch sees only replies that arrive without an
                // exception.
                if (resweb.StatusCode == HttpStatusCode.OK)
                {
                    Stream str = resweb.GetResponseStream();
                    string s = null;
                    int bytread = 0;
                    do
                    {
                        bytread = str.Read(buf, 0, buf.Length);
                        if (bytread != 0)
                        {
                            s = Encoding.ASCII.GetString(buf, 0, bytread);
                            sbdata.Append(s);
                        }
                    }
                    while (bytread > 0);
                    str.Close();
                    response = true;
                }
                else
                {
                    Exception noDevregistered = new Exception(resweb.StatusCode.ToString() + "-" + resweb.StatusDescription);
                    // Logged as error 105 with the full registration URL, which shows exactly what
                    // query was sent.
                    Exporting.LogException(noDevregistered, sample.DeviceId, "Error", "105", "BB-TrackerInfo RegisterDevice error: " + regUrl.ToString(), sample.DevicePin, deviceName, "TRACKERINFO");
                    response = false;
                }
                resweb.Close();
                }
            }
            catch(Exception cdevError)
            {
                // Network and protocol failures are logged as error 102 and do not propagate. The
                // method goes on to LogServer with response still false.
                Exporting.LogException(cdevError, sample.DeviceId, "Error", "102", "BB-TrackerInfo RegisterDevice error:", sample.DevicePin, deviceName, "TRACKERINFO");
                response = false;
            }
            
            // Runs whether or not registration worked, and still with the batch id, because uuid
            // is only reassigned inside the branch below.
            Exporting.LogServer(uuid);
            if (response)
            {
                // Escaped once and reused as the sender key and as the id column in every message
                // below.
                string deviceIdXml = XmlAttr(sample.DeviceId);
                // Failures while building or posting this first message are caught here, so the
                // later messages are still attempted. None of the later messages has such a guard,
                // so a throw from one of them skips the rest and reaches LogSystemInfo.
                try
                {
                    // From here on, every post and status is attributed to this sample's own id
                    // rather than the batch id.
                    uuid = sample.DeviceId;

                    sbdata = new StringBuilder();

                    sbdata.Append("<?xml version=\"1.0\" ?>");
                    sbdata.Append("<message>");
                    sbdata.Append("<to>059c28fd-0494-4909-b04b-737795521e55</to>");
                    sbdata.Append("<subject>Mobile Device</subject>");
                    sbdata.Append("<from>");
                    sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                    sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                    sbdata.Append("</resource>");
                    sbdata.Append("</from>");
                    // The "s" format gives the sortable yyyy-MM-ddTHH:mm:ss pattern from UTC time.
                    // Both dates are taken separately, so they can differ by a tick across a
                    // second boundary.
                    sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                    sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                    sbdata.Append("<body>");
                    sbdata.Append("<inventory>");
                    sbdata.Append("<dataClass guid=\"bfc06bff-75ad-42cc-b56c-f633372a58fc\" >");
                    sbdata.Append("<data>");
                    sbdata.Append("<resource partialUpdate=\"false\" >");
                    sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                    sbdata.Append("Name=\"" + XmlAttr(deviceName) + "\" ");
                    sbdata.Append("Phone=\"" + XmlAttr(sample.SampleData.DevicePhone) + "\" ");
                    sbdata.Append("AltId=\"" + XmlAttr(sample.DevicePin) + "\" ");
                    sbdata.Append("Client=\"" + XmlAttr(sample.SampleData.HostVersion) + "\" ");
                    // Name and Phone pass through XmlAttr, while Created is a formatted date,
                    // which needs no escaping.
                    sbdata.Append("Created=\"" + Convert.ToDateTime(sample.SampleTime).ToString("s") + "\" ");
                    sbdata.Append("/>");
                    sbdata.Append("</resource>");
                    sbdata.Append("</data>");
                    sbdata.Append("</dataClass>");
                    sbdata.Append("</inventory>");
                    sbdata.Append("</body>");
                    sbdata.Append("</message>");
                    Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "BB-TRACKERINFO");
                    Exporting.LogStatus(uuid, "Information", "100", "Success BB-Tracker", Convert.ToString(sample.DevicePin), Convert.ToString(deviceName), "TRACKERINFO");
                }
                catch (Exception trackerError)
                {
                    Exporting.LogException(trackerError, uuid, "Warning", "101", "Log Data Missing BB-Tracker", Convert.ToString(sample.DevicePin), Convert.ToString(deviceName), "TRACKERINFO");
                }

                // Setting Length to 0 empties the builder and keeps its buffer, so each message
                // starts clean without a new allocation. Each message below repeats this reset.
                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>AeX AC Identification</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"c74002b6-c7b9-47bb-a5d6-3031af73bb8d\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                // GetDeviceGuid's result is written unescaped, unlike the other text columns in
                // this row.
                sbdata.Append("<row c0=\"" + Exporting.GetDeviceGuid(uuid) + "\" ");
                sbdata.Append("c1=\"" + XmlAttr(deviceName) + "\" ");
                // The fixed prefix text is outside XmlAttr, and only the model value is escaped.
                sbdata.Append("c3=\"BlackBerry " + XmlAttr(sample.SampleData.DeviceModel) + "\" ");
                sbdata.Append("c4=\"BlackBerry OS\" ");
                sbdata.Append("c5=\"RIM BlackBerry\" ");
                sbdata.Append("c6=\"" + XmlAttr(sample.SampleData.DeviceVersion) + "\" ");
                sbdata.Append("c10=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Columns c11, c12 and c13 carry the major, minor and build parts from the split
                // at the top of the method. They need at least three dot-separated parts.
                sbdata.Append("c11=\"" + XmlAttr(version[0]) + "\" ");
                sbdata.Append("c12=\"" + XmlAttr(version[1]) + "\" ");
                sbdata.Append("c13=\"" + XmlAttr(version[2]) + "\" ");
                sbdata.Append("c21=\"" + deviceIdXml + "\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "SYSTEMINFO");

                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Device Identification</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"b9524514-bb11-4646-84bd-9e15b7d07ba4\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                sbdata.Append("DeviceName=\"" + XmlAttr(deviceName) + "\" ");
                sbdata.Append("DeviceDescription=\"" + XmlAttr(sample.SampleData.OwnerInformation) + "\" ");
                sbdata.Append("OwnerName=\"" + XmlAttr(sample.SampleData.OwnerName) + "\" ");
                sbdata.Append("AlternateId=\"" + XmlAttr(sample.DevicePin) + "\" ");
                sbdata.Append("OEMInfo=\"BlackBerry " + XmlAttr(sample.SampleData.DeviceModel) + "\" ");
                sbdata.Append("PhoneNumber=\"" + XmlAttr(sample.SampleData.DevicePhone) + "\" ");
                // Builds "language (country)" from two separately escaped values. If both are
                // empty, the attribute is just " ()".
                sbdata.Append("LocaleDescription=\"" + XmlAttr(sample.SampleData.LocaleLanguageName) + " (" + XmlAttr(sample.SampleData.LocaleCountryName) + ")" + "\" ");
                sbdata.Append("CurrentTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Written twice: once in sortable form, and once in the local culture's default
                // DateTime format, which may contain characters that need escaping.
                sbdata.Append("CurrentTimeString=\"" + XmlAttr(sample.SampleTime.ToString()) + "\" ");
                sbdata.Append("TimeZone=\"" + XmlAttr(sample.SampleData.TimeZone) + "\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "SYSTEMINFO");

                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Device Operating System</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"4d8d0223-8525-4f2e-aa7d-89c531a7f779\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // The same three version parts as in the identification message, plus the full
                // version string and a fixed platform id of 0.
                sbdata.Append("OsMajorVersion=\"" + XmlAttr(version[0]) + "\" ");
                sbdata.Append("OsMinorVersion=\"" + XmlAttr(version[1]) + "\" ");
                sbdata.Append("OsBuildNumber=\"" + XmlAttr(version[2]) + "\" ");
                sbdata.Append("OsVersionString=\"" + XmlAttr(sample.SampleData.DeviceVersion) + "\" ");
                sbdata.Append("OsPlatformId=\"0\" ");
                sbdata.Append("OsPlatformIdString=\"BlackBerry OS\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "SYSTEMINFO");

                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Device Memory</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"57ebfe2b-42a2-43c9-9dc8-b950c7b7bdd2\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Load is the percentage of flash in use, computed in float and rounded by
                // Convert.ToInt32. For example, 16 MB free of 64 MB total is 25% free, so the load
                // is 75. The next line repeats the same calculation with a "%" suffix.
                sbdata.Append("MemoryLoad=\"" + Convert.ToInt32(100f - (float)sample.SampleData.FlashFree / (float)sample.SampleData.FlashTotal * 100f).ToString() + "\" ");
                sbdata.Append("MemoryLoadString=\"" + Convert.ToInt32(100f - (float)sample.SampleData.FlashFree / (float)sample.SampleData.FlashTotal * 100f).ToString() + "%\" ");
                sbdata.Append("TotalPhysicalMemory=\"" + sample.SampleData.FlashTotal.ToString() + "\" ");
                // Bytes are divided by 1048576 and shown with two decimals. For example, 67108864
                // bytes is "64.00 MB". Physical and total memory both report the flash total.
                sbdata.Append("TotalPhysicalMemoryString=\"" + ((float)sample.SampleData.FlashTotal / (1024 * 1024)).ToString("F2") + " MB\" ");
                sbdata.Append("AvailablePhysicalMemory=\"" + sample.SampleData.FlashFree.ToString() + "\" ");
                sbdata.Append("AvailablePhysicalMemoryString=\"" + ((float)sample.SampleData.FlashFree / (1024 * 1024)).ToString("F2") + " MB\" ");
                sbdata.Append("TotalMemory=\"" + sample.SampleData.FlashTotal.ToString() + "\" ");
                sbdata.Append("TotalMemoryString=\"" + ((float)sample.SampleData.FlashTotal / (1024 * 1024)).ToString("F2") + " MB\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "MEMORYINFO");

                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Device Display</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"26041c0e-3e00-43bb-9290-2a7e08233ee7\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                sbdata.Append("HorizontalResolution=\"" + sample.SampleData.ScreenWidth.ToString() + "\" ");
                sbdata.Append("VerticalResolution=\"" + sample.SampleData.ScreenHeight.ToString() + "\" ");
                // Width, height and color count are written unescaped as their numeric string
                // forms.
                sbdata.Append("DisplayColors=\"" + sample.SampleData.DisplayableColors.ToString() + "\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "SYSTEMINFO");

                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Power</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"484ac88c-0104-42ac-a584-9f04b8979e0f\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Convert.ToInt32 on a bool gives 1 when externally powered and 0 when not. The
                // string column below mirrors this as Online or Offline.
                sbdata.Append("ACLineStatus=\"" + Convert.ToInt32(sample.SampleData.DeviceIsExternallyPowered) + "\" ");
                if (sample.SampleData.DeviceIsExternallyPowered)
                {
                    sbdata.Append("ACLineStatusString=\"Online\" ");
                }
                else
                {
                    sbdata.Append("ACLineStatusString=\"Offline\" ");
                }
                // Each battery value appears twice: raw, and with its unit appended (%, mV, then a
                // degree-Celsius suffix).
                sbdata.Append("BatteryLifePercent=\"" + sample.SampleData.BatteryLevel + "\" ");
                sbdata.Append("BatteryLifePercentString=\"" + sample.SampleData.BatteryLevel.ToString() + "%\" ");
                sbdata.Append("BatteryVoltage=\"" + sample.SampleData.BatteryVoltage + "\" ");
                sbdata.Append("BatteryVoltageString=\"" + sample.SampleData.BatteryVoltage.ToString() + "mV\" ");
                sbdata.Append("BatteryTemperature=\"" + sample.SampleData.BatteryTemperature + "\" ");
                // The suffix is a character reference written outside XmlAttr, so it reaches the
                // XML as a reference rather than being escaped again.
                sbdata.Append("BatteryTemperatureString=\"" + sample.SampleData.BatteryTemperature.ToString() + "&#xb0;C\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "POWERINFO");

                // The last message carries the raw battery flags under its own category tag,
                // BB-POWERINFO.
                sbdata.Length = 0;
                sbdata.Append("<?xml version=\"1.0\" ?>");
                sbdata.Append("<message>");
                sbdata.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
                sbdata.Append("<subject>Mobile Power BlackBerry</subject>");
                sbdata.Append("<from>");
                sbdata.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
                sbdata.Append("<key name=\"mobile.deviceid\" value=\"" + deviceIdXml + "\" />");
                sbdata.Append("</resource>");
                sbdata.Append("</from>");
                sbdata.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
                sbdata.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
                sbdata.Append("<body>");
                sbdata.Append("<inventory>");
                sbdata.Append("<dataClass guid=\"dfa62973-4105-4b2d-9285-4d413bac6fcd\" >");
                sbdata.Append("<data>");
                sbdata.Append("<resource partialUpdate=\"false\" >");
                sbdata.Append("<row DeviceId=\"" + deviceIdXml + "\" ");
                sbdata.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // Bools concatenated into a string render as "True" or "False", not 1 or 0, unlike
                // ACLineStatus above.
                sbdata.Append("BatteryIsCharging=\"" + sample.SampleData.BatteryIsCharging + "\" ");
                sbdata.Append("BatteryIsChargingSlowly=\"" + sample.SampleData.BatteryIsChargingSlowly + "\" ");
                sbdata.Append("BatteryIsChargingFromAC=\"" + sample.SampleData.BatteryIsChargingFromAC + "\" ");
                sbdata.Append("DeviceIsExternallyPowered=\"" + sample.SampleData.DeviceIsExternallyPowered + "\" ");
                sbdata.Append("BatteryIsLow=\"" + sample.SampleData.BatteryIsLow + "\" ");
                sbdata.Append("BatteryIsTooLowForRadio=\"" + sample.SampleData.BatteryIsTooLowForRadio + "\" ");
                sbdata.Append("BatteryIsTooLowForFlash=\"" + sample.SampleData.BatteryIsTooLowForFlash + "\" ");
                sbdata.Append("BatteryIsTooLowForWLAN=\"" + sample.SampleData.BatteryIsTooLowForWLAN + "\" ");
                sbdata.Append("BatteryIsDead=\"" + sample.SampleData.BatteryIsDead + "\" ");
                sbdata.Append("BatteryIsTooHot=\"" + sample.SampleData.BatteryIsTooHot + "\" ");
                sbdata.Append("BatteryIsTooCold=\"" + sample.SampleData.BatteryIsTooCold + "\" ");
                sbdata.Append("BatteryIsReversed=\"" + sample.SampleData.BatteryIsReversed + "\" ");
                sbdata.Append("BatteryIsNotPresent=\"" + sample.SampleData.BatteryIsNotPresent + "\" ");
                sbdata.Append("BatteryIsNotRecognized=\"" + sample.SampleData.BatteryIsNotRecognized + "\" ");
                sbdata.Append("/>");
                sbdata.Append("</resource>");
                sbdata.Append("</data>");
                sbdata.Append("</dataClass>");
                sbdata.Append("</inventory>");
                sbdata.Append("</body>");
                sbdata.Append("</message>");
                Exporting.HttpPostEvent(sbdata.ToString(), uuid, sample.DevicePin, deviceName, "BB-POWERINFO");
            }
        }
    }
}
