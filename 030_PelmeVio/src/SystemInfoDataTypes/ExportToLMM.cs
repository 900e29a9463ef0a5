/*
 * Turns each successfully sampled device system-information record into five separate inventory
 * XML messages, posts each one through Exporting.HttpPostEvent, and logs a status line per sample.
 * LogSystemInfo first picks one device identifier for the whole batch from settings and the first
 * sample's IDs. It then walks the samples and calls SaveInformation only when the sample's
 * GetSystemInfo call reported error code 0. SaveInformation builds every message by string
 * concatenation in one reused StringBuilder, passes each value through EscapeXml, and uses
 * GetOemName for the manufacturer text. Any exception is logged and rethrown, so a failure stops
 * the remaining samples of that batch.
 */
using System;
using System.Xml.Serialization;
using System.Web;
using System.Text;
using System.Security;
using System.Runtime.ConstrainedExecution;
using System.Configuration.Install;
using VistaDB;
using VistaDB.Provider;

namespace PelmeVio.SystemInfoDataTypes
{
    /// <summary>
    /// Stateless: every call works only on its arguments and on settings read at call time, so
    /// separate batches share nothing here.
    /// </summary>
    public static class ExportToLMM
    {
        /// <summary>
        /// A null or empty array means nothing to export, and the method returns without logging.
        /// The identifier, MAC address, IP address and group name used in every status line are all
        /// read from element 0.
        /// </summary>
        public static void LogSystemInfo(Sample[] logData)
        {
            StringBuilder sb = new StringBuilder();
            if (logData != null && logData.Length > 0)
            {
                // Default identifier, kept whenever neither setting selects another ID or the
                // selected ID is empty.
                string sampledeviceuuid = logData[0].DeviceID;
                try
                {
                    // The OEM setting is checked first and wins over the alternate-ID setting. If
                    // it is true but OEMID is null or empty, DeviceID stays and AlternateID is not
                    // tried. Example: OEM setting "True", OEMID "" and AlternateID "A1" gives
                    // DeviceID, not A1. A setting value Convert.ToBoolean cannot parse throws, and
                    // the catch below turns that into DeviceID.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromOemId")))
                    {
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            sampledeviceuuid = logData[0].OEMID;
                        }
                    }
                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromAltId")))
                    {
                        // The ?? "" turns a null AlternateID into an empty string, so null and
                        // empty are both skipped.
                        if ((logData[0].AlternateID ?? "") != "")
                        {
                            sampledeviceuuid = logData[0].AlternateID;
                        }
                    }
                    else
                    {
                        sampledeviceuuid = logData[0].DeviceID;
                    }
                }
                catch
                {
                    // Any failure while reading or converting the settings falls back to DeviceID
                    // rather than aborting the batch.
                    sampledeviceuuid = logData[0].DeviceID;
                }
                try
                {
                    // Every sample in the batch is posted under the one identifier chosen above,
                    // even if its own DeviceID differs.
                    foreach (Sample sample in logData)
                    {
                        // Only GetSystemInfo's ErrorCode gates the export; with a non-zero code
                        // the sample's Results are never read.
                        if (sample.GetSystemInfo.ErrorCode == 0)
                        {
                            SaveInformation(sample, sampledeviceuuid);
                            // The success line is written only after all five posts in
                            // SaveInformation have returned. It carries element 0's MAC, IP and
                            // group for every sample, while the posts themselves use each sample's
                            // own values.
                            Exporting.LogStatus(sampledeviceuuid, "Information", "100", "Success SystemInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            // Warning code 101; the loop carries on with the next sample.
                            Exporting.LogStatus(sampledeviceuuid, "Warning", "101", "Sampling error SystemInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached when SaveInformation, a post or a status write throws, including
                    // when a sample's GetSystemInfo or Results is null. Samples after the failing
                    // one are not processed.
                    Exporting.LogException(ex, sampledeviceuuid, "Warning", "101", "Log Data Missing SystemInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    // The bare throw passes the original exception and stack to the caller after
                    // it has been logged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Posts five messages in a fixed order: the column-numbered identification row, then the
        /// named identification, operating system, display and processor rows. Each message is
        /// complete and posted before the next is built. If one post throws, the earlier messages
        /// are already sent and the later ones are not. Every message carries uuid both in the from
        /// key and in its row.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {
            string log = string.Empty;
            StringBuilder sb = new StringBuilder();

            sb.Length = 0;
            // Every message repeats the same envelope: a fixed destination in to, a subject naming
            // the data class, the device key in from, and two UTC timestamps.
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>AeX AC Identification</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            // The "s" format gives yyyy-MM-ddTHH:mm:ss with no offset or fraction, so the UTC
            // conversion has to happen before formatting. dateCreated and dateSent each read the
            // clock, so they can differ by a second when a boundary falls between the two calls.
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
            sb.Append("<body>");
            sb.Append("<inventory>");
            
            // AeXAMIdentification
            sb.Append("<dataClass guid=\"c74002b6-c7b9-47bb-a5d6-3031af73bb8d\" >");
            sb.Append("<data>");
            sb.Append("<resource partialUpdate=\"false\" >");
            // This data class uses numbered column attributes rather than names. c0 holds whatever
            // Exporting.GetDeviceGuid returns for uuid, and c21 repeats uuid itself. Only the
            // listed column numbers are sent; the others are skipped.
            sb.Append("<row c0=\"" + EscapeXml(Exporting.GetDeviceGuid(uuid)) + "\" ");
            sb.Append("c1=\"" + EscapeXml(sample.GetSystemInfo.Results.DeviceName) + "\" ");
            // GetOemName is called here and again for the OEMInfo attribute of the next message,
            // so both messages carry the same text.
            sb.Append("c3=\"" + EscapeXml(GetOemName(sample)) + "\" ");
            sb.Append("c4=\"" + EscapeXml(sample.GetSystemInfo.Results.OsPlatformIdString) + "\" ");
            sb.Append("c5=\"" + EscapeXml(sample.GetSystemInfo.Results.PlatformType) + "\" ");
            sb.Append("c6=\"" + EscapeXml(sample.GetSystemInfo.Results.OsVersionString) + "\" ");
            // SampleTime is formatted as stored, with no UTC conversion, unlike the envelope
            // timestamps. The "s" output holds only digits, dashes, colons and T, so it needs no
            // escaping.
            sb.Append("c10=\"" + sample.SampleTime.ToString("s") + "\" ");
            sb.Append("c11=\"" + EscapeXml(sample.GetSystemInfo.Results.OsMajorVersion) + "\" ");
            sb.Append("c12=\"" + EscapeXml(sample.GetSystemInfo.Results.OsMinorVersion) + "\" ");
            sb.Append("c13=\"" + EscapeXml(sample.GetSystemInfo.Results.OsBuildNumber) + "\" ");
            sb.Append("c14=\"" + EscapeXml(sample.GetSystemInfo.Results.LocaleID) + "\" ");
            sb.Append("c21=\"" + EscapeXml(uuid) + "\" ");
            sb.Append("/>"); 
            sb.Append("</resource>");
            sb.Append("</data>");
            sb.Append("</dataClass>");

            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post
            
            // Setting Length to 0 empties the builder but keeps its buffer for the next message;
            // without the reset the new message would be appended to the previous one.
            sb.Length = 0; // Reset the string                
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Device Identification</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
            sb.Append("<body>");
            sb.Append("<inventory>");

            // MobileDeviceIdentification
            sb.Append("<dataClass guid=\"b9524514-bb11-4646-84bd-9e15b7d07ba4\" >");
            sb.Append("<data>");
            sb.Append("<resource partialUpdate=\"false\" >");
            // From here on, rows use named attributes, each starting with DeviceId and
            // SampleDateTime.
            sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
            sb.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            sb.Append("DeviceName=\"" + EscapeXml(sample.GetSystemInfo.Results.DeviceName) + "\" ");
            sb.Append("DeviceDescription=\"" + EscapeXml(sample.GetSystemInfo.Results.DeviceDescription) + "\" ");
            sb.Append("OwnerName=\"" + EscapeXml(sample.GetSystemInfo.Results.OwnerName) + "\" ");
            sb.Append("AlternateId=\"" + EscapeXml(sample.GetSystemInfo.Results.AlternateID) + "\" ");
            sb.Append("OEMInfo=\"" + EscapeXml(GetOemName(sample)) + "\" ");
            sb.Append("PhoneNumber=\"" + EscapeXml(sample.GetSystemInfo.Results.PhoneNumber) + "\" ");
            // IP and MAC come from the Sample itself, not from the results of the GetSystemInfo
            // call.
            sb.Append("IPaddr=\"" + EscapeXml(sample.IpAddress) + "\" ");
            sb.Append("MacAddress=\"" + EscapeXml(sample.MacAddress) + "\" ");
            sb.Append("LocaleId=\"" + EscapeXml(sample.GetSystemInfo.Results.LocaleID) + "\" ");
            sb.Append("LocaleDescription=\"" + EscapeXml(sample.GetSystemInfo.Results.LocaleDescription) + "\" ");
            sb.Append("AnsiCodePage=\"" + EscapeXml(sample.GetSystemInfo.Results.AnsiCodePage) + "\" ");
            sb.Append("OemCodePage=\"" + EscapeXml(sample.GetSystemInfo.Results.OemCodePage) + "\" ");
            // CurrentTime and LastTimeSync are DateTime values formatted with "s" and sent
            // unescaped; their string forms go through EscapeXml like any other string.
            sb.Append("CurrentTime=\"" + sample.GetSystemInfo.Results.CurrentTime.ToString("s") + "\" ");
            sb.Append("CurrentTimeString=\"" + EscapeXml(sample.GetSystemInfo.Results.CurrentTimeString) + "\" ");
            sb.Append("LastSyncTime=\"" + sample.GetSystemInfo.Results.LastTimeSync.ToString("s") + "\" ");
            sb.Append("LastSyncTimeString=\"" + EscapeXml(sample.GetSystemInfo.Results.LastTimeSyncString) + "\" ");
            sb.Append("LicenseeName=\"" + EscapeXml(sample.GetSystemInfo.Results.LicenseeName) + "\" ");
            sb.Append("TimeZone=\"" + EscapeXml(sample.GetSystemInfo.Results.TimeZone) + "\" ");
            sb.Append("/>");
            sb.Append("</resource>");
            sb.Append("</data>");
            sb.Append("</dataClass>");

            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post
            
            sb.Length = 0; // Reset the string                
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Device Operating System</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
            sb.Append("<body>");
            sb.Append("<inventory>");


            // MobileDeviceOperatingSystem
            sb.Append("<dataClass guid=\"4d8d0223-8525-4f2e-aa7d-89c531a7f779\" >");
            sb.Append("<data>");
            sb.Append("<resource partialUpdate=\"false\" >");
            // EscapeXml takes object, so fields such as OsPlatformId are converted with ToString
            // before escaping, whatever their type.
            sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
            sb.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            sb.Append("OsMajorVersion=\"" + EscapeXml(sample.GetSystemInfo.Results.OsMajorVersion) + "\" ");
            sb.Append("OsMinorVersion=\"" + EscapeXml(sample.GetSystemInfo.Results.OsMinorVersion) + "\" ");
            sb.Append("OsBuildNumber=\"" + EscapeXml(sample.GetSystemInfo.Results.OsBuildNumber) + "\" ");
            sb.Append("OsVersionString=\"" + EscapeXml(sample.GetSystemInfo.Results.OsVersionString) + "\" ");
            sb.Append("OsPlatformId=\"" + EscapeXml(sample.GetSystemInfo.Results.OsPlatformId) + "\" ");
            sb.Append("OsPlatformIdString=\"" + EscapeXml(sample.GetSystemInfo.Results.OsPlatformIdString) + "\" ");
            sb.Append("OsCsdVersion=\"" + EscapeXml(sample.GetSystemInfo.Results.OsCsdVersion) + "\" ");
            sb.Append("/>");
            sb.Append("</resource>");
            sb.Append("</data>");
            sb.Append("</dataClass>");

            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post

            sb.Length = 0; // Reset the string                
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Device Display</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
            sb.Append("<body>");
            sb.Append("<inventory>");


            // MobileDeviceDisplay
            sb.Append("<dataClass guid=\"26041c0e-3e00-43bb-9290-2a7e08233ee7\" >");
            sb.Append("<data>");
            sb.Append("<resource partialUpdate=\"false\" >");
            // Display resolution and colour fields, each passed through EscapeXml.
            sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
            sb.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            sb.Append("HorizontalResolution=\"" + EscapeXml(sample.GetSystemInfo.Results.HorizontalResolution) + "\" ");
            sb.Append("VerticalResolution=\"" + EscapeXml(sample.GetSystemInfo.Results.VerticalResolution) + "\" ");
            sb.Append("DisplayColors=\"" + EscapeXml(sample.GetSystemInfo.Results.DisplayColors) + "\" ");
            sb.Append("/>");
            sb.Append("</resource>");
            sb.Append("</data>");
            sb.Append("</dataClass>");

            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post

            sb.Length = 0; // Reset the string                
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            sb.Append("<subject>Mobile Device Processor</subject>");
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + EscapeXml(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>"); //xsd:dateTime
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>"); //xsd:dateTime
            sb.Append("<body>");
            sb.Append("<inventory>");

            // MobileDeviceProcessor
            sb.Append("<dataClass guid=\"b83255e4-1c86-486e-98ac-844475eceb21\" >");
            sb.Append("<data>");
            sb.Append("<resource partialUpdate=\"false\" >");
            // As in every row here, a null field becomes an empty attribute, because EscapeXml
            // returns null and concatenating null adds nothing.
            sb.Append("<row DeviceId=\"" + EscapeXml(uuid) + "\" ");
            sb.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            sb.Append("PlatformType=\"" + EscapeXml(sample.GetSystemInfo.Results.PlatformType) + "\" ");
            sb.Append("ProcessorArchitecture=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorArchitecture) + "\" ");
            sb.Append("ProcessorArchitectureString=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorArchitectureString) + "\" ");
            sb.Append("ProcessorType=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorType) + "\" ");
            sb.Append("ProcessorTypeString=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorTypeString) + "\" ");
            sb.Append("ProcessorLevel=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorLevel) + "\" ");
            sb.Append("ProcessorRevision=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorRevision) + "\" ");
            sb.Append("ProcessorName=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorName) + "\" ");
            sb.Append("ProcessorNameRevision=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorNameRevision) + "\" ");
            sb.Append("ProcessorCore=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorCore) + "\" ");
            sb.Append("ProcessorCoreRevision=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorCoreRevision) + "\" ");
            sb.Append("ProcessorVendor=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorVendor) + "\" ");
            sb.Append("ProcessorCatalogNumber=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorCatalogNumber) + "\" ");
            sb.Append("ProcessorInstructionSet=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorInstructionSet) + "\" ");
            sb.Append("ProcessorInstructionSetString=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorInstructionSetString) + "\" ");
            sb.Append("ProcessorClockSpeed=\"" + EscapeXml(sample.GetSystemInfo.Results.ProcessorClockSpeed) + "\" ");
            sb.Append("/>");
            sb.Append("</resource>");
            sb.Append("</data>");
            sb.Append("</dataClass>");

            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");
            // Last of the five posts; once it returns, LogSystemInfo writes the success line for
            // this sample.
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName); // Send xml fragment via http post
        }

        /// <summary>
        /// Makes a value usable inside a double-quoted attribute by converting it with ToString and
        /// escaping &amp;, &lt;, &gt;, " and '. Example: A&amp;B "x" becomes A&amp;amp;B
        /// &amp;quot;x&amp;quot;.
        /// </summary>
        private static string EscapeXml(object value)
        {
            // Null input returns null, which string concatenation treats as empty, so the
            // attribute is written as "" instead of failing.
            return value == null ? null : SecurityElement.Escape(value.ToString());
        }

        /// <summary>
        /// Returns the manufacturer text for the identification rows. Normally this is OEMInfo
        /// unchanged. For one particular OEMInfo value, it is a fixed prefix plus the data from the
        /// sample's GetValue call, but only when that call is present, succeeded and returned
        /// non-empty data.
        /// </summary>
        private static string GetOemName(Sample sample)
        {
            string oemname = string.Empty;
            // This value is also the result on every path that does not build the prefixed name.
            string oeminfo = sample.GetSystemInfo.Results.OEMInfo;
            // ToUpper uses the current culture, so a value differing from the literal only in
            // letter case still matches.
            if ((oeminfo ?? "").ToUpper() == "INTERMEC 740")
            {
                // All three checks must hold, and && stops before ErrorCode is read on a null
                // GetValue. Appending "" turns a null Data into an empty string, so null counts as
                // empty.
                if (sample.GetValue != null && sample.GetValue.ErrorCode == 0 && (sample.GetValue.Results.Data + "") != "")
                {
                    // Data is appended after the prefix and its trailing space; e.g. Data "X1"
                    // gives the prefix, a space, then X1.
                    oemname = "Intermec " + sample.GetValue.Results.Data;
                }
                else
                {
                    // The GetValue result is absent, failed or empty, so the raw OEMInfo is kept.
                    oemname = oeminfo;
                }
            }
            else
            {
                oemname = oeminfo;
            }
            return oemname;
        }
    }
}
