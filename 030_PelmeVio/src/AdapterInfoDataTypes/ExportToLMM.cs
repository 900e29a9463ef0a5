/*
 * Exports network-adapter samples. One identifier is resolved from the first sample and the
 * ID-policy settings. Each sample whose GetAdapters call reported ErrorCode 0 then becomes one
 * inventory message with one row per Adapter and is posted. Every sample gets one status entry,
 * and any exception is logged with code 101 and rethrown. GetAdapterInfo and GetAdapterDetails on
 * the sample play no part in this path.
 */
using System;
using System.Security;
using System.Text;
using System.Xml.Serialization;

namespace PelmeVio.AdapterInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Log our data. Create a request 
        /// </summary>
        public static void LogAdapterInfo(Sample[] logData)
        {
            // A null array, which ReadAdapterInfo returns after logging a parse failure, is
            // skipped. An empty array throws IndexOutOfRangeException before any try block.
            if (logData != null)
            {
                string uuid = logData[0].DeviceID;
                // Check the common settings file to see what the policy is for computing the deviceID
                //      SYVENOR - DeriveDeviceIdFromOemId
                //              SYVENOR-DeriveDeviceIdFromAltId
                //If Both True - err, may just do from OemID
                try
                {
                    // The OEM flag is tested first and wins when both are true. When it is set but
                    // OEMID is empty, DeviceID stays and AlternateID is not tried.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromOemId")))
                    {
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

                // A null GetAdapters, a null Results array or a failed post throws here. The
                // exception is logged and rethrown, which stops the remaining samples.
                try
                {
                    foreach (Sample s in logData)
                    {
                        // Check the results of dataset before uploading
                        if (s.GetAdapters.ErrorCode == 0)
                        {
                            // The success entry is written only after the post returned without
                            // throwing.
                            SaveInformation(s, uuid);
                            Exporting.LogStatus(uuid, "Information", "100", "Success AdapterInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "AdapterInfo Sampling error", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing AdapterInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    throw;
                }
            }
        }

        /// <summary>
        /// Builds one message per sample with a resource/row pair per adapter. Only GetAdapters is
        /// read. An empty Results array still posts a message whose data element is empty.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {
            StringBuilder message = new StringBuilder();
            message.Append("<?xml version=\"1.0\" ?>");
            message.Append("<message>");
            message.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            message.Append("<subject>Mobile Device LAN/WiFi Adapter</subject>");
            message.Append("<from>");
            message.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            message.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            message.Append("</resource>");
            message.Append("</from>");
            message.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            message.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            message.Append("<body>");
            message.Append("<inventory>");
            message.Append("<dataClass guid=\"54a76931-29db-4883-bb4f-b9c63334bc6f\" >");
            message.Append("<data>");
            // Every adapter becomes a row whether or not IsWLAN is set. On a wired adapter the
            // WLAN_ strings default to "" and the numeric WLAN_ fields to 0, so those attributes
            // come out empty or zero.
            foreach (Adapter sampleMember in sample.GetAdapters.Results)
            {
                message.Append("<resource partialUpdate=\"false\" >");
                message.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                message.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
                // IpAddress and MacAddress come from the adapter, not the sample header, so a
                // device with several adapters reports each adapter's own addresses.
                message.Append("IpAddress =\"" + SecurityElement.Escape(sampleMember.IpAddress) + "\" ");
                message.Append("MacAddress=\"" + SecurityElement.Escape(sampleMember.MacAddress) + "\" ");
                message.Append("ApMacAddress=\"" + SecurityElement.Escape(sampleMember.WLAN_ApMacAddress) + "\" ");
                message.Append("Ssid=\"" + SecurityElement.Escape(sampleMember.WLAN_SSID) + "\" ");
                message.Append("EncryptionMode=\"" + SecurityElement.Escape(sampleMember.WLAN_EncryptionMode) + "\" ");
                message.Append("NetMode=\"" + SecurityElement.Escape(sampleMember.WLAN_NetworkType) + "\" ");
                message.Append("OpMode=\"" + SecurityElement.Escape(sampleMember.WLAN_OperatingMode) + "\" ");
                // These numbers are joined with + rather than escaped, which formats them with the
                // current culture. WLAN_Frequency is a double and can carry a decimal comma; the
                // others are ints and give plain digits.
                message.Append("Freq=\"" + sampleMember.WLAN_Frequency + "\" ");
                message.Append("Channel=\"" + sampleMember.WLAN_Channel + "\" ");
                message.Append("Rssi=\"" + sampleMember.WLAN_RSSI + "\" ");
                message.Append("Signal=\"" + sampleMember.WLAN_SignalStrength + "\" ");
                // NetSpeed is the adapter's TransmitRate int.
                message.Append("NetSpeed=\"" + sampleMember.TransmitRate + "\" ");
                // The three percentage attributes are always sent empty.
                message.Append("PercentMissedBeacons=\"" + string.Empty + "\" ");
                message.Append("PercentTxRetries=\"" + string.Empty + "\" ");
                message.Append("PercentRxCrcErrors=\"" + string.Empty + "\" ");
                message.Append("/>");
                message.Append("</resource>");
            }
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
