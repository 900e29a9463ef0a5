/*
 * Turns each battery sample in a deserialized array into a one-row inventory XML message, posts it
 * and writes one status entry per sample. LogPowerInfo first settles one device identifier from
 * the first sample and two ID-policy settings. It then walks every sample, and only samples whose
 * battery call reported ErrorCode 0 reach SaveInformation, which builds the message as text and
 * passes it to Exporting.HttpPostEvent. Any failure during export is logged and rethrown, which
 * stops the walk.
 */
using System;
using System.Security;
using System.Text;
using System.Xml.Serialization;

namespace PelmeVio.PowerInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Log our data. Create a request 
        /// </summary>
        public static void LogPowerInfo(Sample[] logData)
        {
            // A null or empty array is skipped with no status entry.
            if (logData != null && logData.Length > 0)
            {
                // Only the first sample decides the identifier, and the same uuid is then used for
                // every sample. The DeviceID, OEMID and AlternateID of later samples are never
                // read.
                string uuid = logData[0].DeviceID;
                // Check the common settings file to see what the policy is for computing the deviceID
                //      SYVENOR - DeriveDeviceIdFromOemId
                //              SYVENOR-DeriveDeviceIdFromAltId
                //If Both True - err, may just do from OemID
                try
                {
                    // The OEM-ID flag is tested first, so when both flags are true the OEM ID
                    // wins. Text other than true or false makes Convert.ToBoolean throw
                    // FormatException, and the catch below then falls back to DeviceID.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromOemId")))
                    {
                        // With the OEM flag on but OEMID null or empty, uuid keeps DeviceID and
                        // AlternateID is not tried. Example: both flags true, OEMID "" and
                        // AlternateID "X1" give uuid = DeviceID, not X1.
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            uuid = logData[0].OEMID;
                        }
                    }
                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromAltId")))
                    {
                        if ((logData[0].AlternateID ?? "") != "")
                        {
                            uuid = logData[0].AlternateID;
                        }
                    }
                    else
                    {
                        uuid = logData[0].DeviceID;
                    }
                }
                catch
                {
                    // Some kind of odd config issue
                    uuid = logData[0].DeviceID;
                }
 
                // An exception in the loop is logged once and rethrown. It can come from a null
                // GetBattery or Results, from building the message or from the post. Samples after
                // the failing one are neither posted nor logged, and those already posted stay
                // posted.
                try
                {
                    // Each sample gets exactly one status entry. It is 100 after a successful
                    // post, or 101 when the battery call reported a nonzero ErrorCode and nothing
                    // is sent.
                    foreach (Sample s in logData)
                    {
                        // Check the results of dataset before uploading
                        if (s.GetBattery.ErrorCode == 0)
                        {
                            // SaveInformation returns only after HttpPostEvent returns, so the
                            // success entry below is written only if the post did not throw.
                            SaveInformation(s, uuid);
                            // The MAC, IP and group in every status entry come from the first
                            // sample, while the post itself uses the current sample's own values.
                            Exporting.LogStatus(uuid, "Information", "100", "Success PowerInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "Sampling error PowerInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing PowerInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    throw;
                }
            }
        }

        /// <summary>
        /// Prepares any value for an XML attribute. Convert.ToString turns null into an empty
        /// string and numbers into current-culture text, then SecurityElement.Escape replaces &lt;,
        /// &gt;, &amp;, quote and apostrophe with entities. Example: "A&amp;B" becomes
        /// "A&amp;amp;B".
        /// </summary>
        private static string EscapeValue(object value)
        {
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Builds the message as plain text rather than through XmlSerializer, so element order and
        /// attribute names are exactly as appended below. The uuid resolved by LogPowerInfo fills
        /// both the from key and the row.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {
            StringBuilder message = new StringBuilder();
            message.Append("<?xml version=\"1.0\" ?>");
            message.Append("<message>");
            // The to value and the typeGuid below are the same literals in every exporter; only
            // the subject and the dataClass guid differ per sample kind.
            message.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            message.Append("<subject>Mobile Power</subject>");
            message.Append("<from>");
            message.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            message.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            message.Append("</resource>");
            message.Append("</from>");
            // The "s" pattern gives yyyy-MM-ddTHH:mm:ss with no zone suffix, so the value is UTC
            // even though the text does not say so. dateCreated and dateSent read the clock
            // separately and can differ by a second.
            message.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            message.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            message.Append("<body>");
            message.Append("<inventory>");
            message.Append("<dataClass guid=\"484ac88c-0104-42ac-a584-9f04b8979e0f\" >");
            message.Append("<data>");
            message.Append("<resource partialUpdate=\"false\" >");
            message.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
            // SampleTime is written as deserialized, without the UTC conversion that is applied to
            // the header dates.
            message.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            // Every battery value goes through EscapeValue, so a null string gives an empty
            // attribute. A null Results object throws NullReferenceException here, which
            // LogPowerInfo logs and rethrows.
            message.Append("ACLineStatus=\"" + EscapeValue(sample.GetBattery.Results.ACLineStatus) + "\" ");
            message.Append("ACLineStatusString=\"" + EscapeValue(sample.GetBattery.Results.ACLineStatusString) + "\" ");
            message.Append("BatteryFlag=\"" + EscapeValue(sample.GetBattery.Results.BatteryFlag) + "\" ");
            message.Append("BatteryFlagString=\"" + EscapeValue(sample.GetBattery.Results.BatteryFlagString) + "\" ");
            message.Append("BatteryLifePercent=\"" + EscapeValue(sample.GetBattery.Results.BatteryLifePercent) + "\" ");
            message.Append("BatteryLifePercentString=\"" + EscapeValue(sample.GetBattery.Results.BatteryLifePercentString) + "\" ");
            message.Append("BatteryLifeTime=\"" + EscapeValue(sample.GetBattery.Results.BatteryLifeTime) + "\" ");
            message.Append("BatteryLifeTimeString=\"" + EscapeValue(sample.GetBattery.Results.BatteryLifeTimeString) + "\" ");
            message.Append("BatteryFullLifeTime=\"" + EscapeValue(sample.GetBattery.Results.BatteryFullLifeTime) + "\" ");
            message.Append("BatteryFullLifeTimeString=\"" + EscapeValue(sample.GetBattery.Results.BatteryFullLifeTimeString) + "\" ");
            message.Append("BackupBatteryFlag=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryFlag) + "\" ");
            message.Append("BackupBatteryFlagString=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryFlagString) + "\" ");
            message.Append("BackupBatteryLifePercent=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryLifePercent) + "\" ");
            message.Append("BackupBatteryLifePercentString=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryLifePercentString) + "\" ");
            message.Append("BackupBatteryLifeTime=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryLifeTime) + "\" ");
            message.Append("BackupBatteryLifeTimeString=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryLifeTimeString) + "\" ");
            message.Append("BackupBatteryFullLifeTime=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryFullLifeTime) + "\" ");
            message.Append("BackupBatteryFullLifeTimeString=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryFullLifeTimeString) + "\" ");
            message.Append("BatteryVoltage=\"" + EscapeValue(sample.GetBattery.Results.BatteryVoltage) + "\" ");
            message.Append("BatteryVoltageString=\"" + EscapeValue(sample.GetBattery.Results.BatteryVoltageString) + "\" ");
            message.Append("BatteryCurrent=\"" + EscapeValue(sample.GetBattery.Results.BatteryCurrent) + "\" ");
            message.Append("BatteryCurrentString=\"" + EscapeValue(sample.GetBattery.Results.BatteryCurrentString) + "\" ");
            message.Append("BatteryAverageCurrent=\"" + EscapeValue(sample.GetBattery.Results.BatteryAverageCurrent) + "\" ");
            message.Append("BatteryAverageCurrentString=\"" + EscapeValue(sample.GetBattery.Results.BatteryAverageCurrentString) + "\" ");
            message.Append("BatteryAverageInterval=\"" + EscapeValue(sample.GetBattery.Results.BatteryAverageInterval) + "\" ");
            message.Append("BatteryAverageIntervalString=\"" + EscapeValue(sample.GetBattery.Results.BatteryAverageIntervalString) + "\" ");
            message.Append("BatterymAHourConsumed=\"" + EscapeValue(sample.GetBattery.Results.BatterymAHourConsumed) + "\" ");
            message.Append("BatterymAHourConsumedString=\"" + EscapeValue(sample.GetBattery.Results.BatterymAHourConsumedString) + "\" ");
            message.Append("BatteryTemperature=\"" + EscapeValue(sample.GetBattery.Results.BatteryTemperature) + "\" ");
            message.Append("BatteryTemperatureString=\"" + EscapeValue(sample.GetBattery.Results.BatteryTemperatureString) + "\" ");
            message.Append("BackupBatteryVoltage=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryVoltage) + "\" ");
            message.Append("BackupBatteryVoltageString=\"" + EscapeValue(sample.GetBattery.Results.BackupBatteryVoltageString) + "\" ");
            message.Append("BatteryChemistry=\"" + EscapeValue(sample.GetBattery.Results.BatteryChemistry) + "\" ");
            message.Append("BatteryChemistryString=\"" + EscapeValue(sample.GetBattery.Results.BatteryChemistryString) + "\" ");
            message.Append("/>");
            message.Append("</resource>");
            message.Append("</data>");
            message.Append("</dataClass>");
            message.Append("</inventory>");
            message.Append("</body>");
            message.Append("</message>");

            // we now have xml message string
            // send to LMM via http post

            Exporting.HttpPostEvent(message.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
