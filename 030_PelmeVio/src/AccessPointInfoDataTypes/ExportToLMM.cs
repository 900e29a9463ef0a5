/*
 * Exports nearby-access-point samples. One identifier is resolved from the first sample and the
 * ID-policy settings. Each sample whose GetAccessPoints call reported ErrorCode 0 then becomes one
 * inventory message with one row per AccessPoint and is posted. Every sample gets one status
 * entry, and any exception is logged with code 101 and rethrown.
 */
using System;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml.Serialization;

namespace PelmeVio.AccessPointInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Log our data. Create a request 
        /// </summary>
        public static void LogAccessPointInfo(Sample[] logData)
        {
            // A null array, which ReadAccessPointInfo returns after logging a parse failure, is
            // skipped. An empty array is skipped as well.
            if (logData != null && logData.Length > 0)
            {
                string uuid = logData[0].DeviceID;
                // Check the common settings file to see what the policy is for computing the deviceID
                //      SYVENOR - DeriveDeviceIdFromOemId
                //              SYVENOR-DeriveDeviceIdFromAltId
                //If Both True - err, may just do from OemID
                try
                {
                    // The OEM flag wins when both flags are true. An OEM flag that is set while
                    // OEMID is empty keeps DeviceID without trying AlternateID. Unparseable flag
                    // text falls to the catch and DeviceID.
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

                // A null GetAccessPoints, a null Results array or a failed post ends the loop
                // here. Earlier samples stay posted and later ones are neither posted nor logged.
                try
                {
                    foreach (Sample s in logData)
                    {
                        // Check the results of dataset before uploading
                        if (s.GetAccessPoints.ErrorCode == 0)
                        {
                            // The success entry follows the post, so it is written only when
                            // HttpPostEvent returned normally.
                            SaveInformation(s, uuid);
                            Exporting.LogStatus(uuid, "Information", "100", "Success AccessPointInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            Exporting.LogStatus(uuid, "Warning", "101", "AccessPointInfo Sampling error", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Exporting.LogException(e, uuid, "Warning", "101", "Log Data Missing AccessPointInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    throw;
                }
            }
        }
        /// <summary>
        /// Builds one message per sample with one resource/row pair per access point. Example: five
        /// access points give five rows sharing the same DeviceId and Sample time, while an empty
        /// Results array still posts a message with an empty data element.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {
            StringBuilder message = new StringBuilder();
            message.Append("<?xml version=\"1.0\" ?>");
            message.Append("<message>");
            message.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            message.Append("<subject>Mobile Device Access Points</subject>");
            message.Append("<from>");
            message.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            message.Append("<key name=\"mobile.deviceid\" value=\"" + SecurityElement.Escape(uuid) + "\" />");
            message.Append("</resource>");
            message.Append("</from>");
            message.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            message.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            message.Append("<body>");
            message.Append("<inventory>");
            message.Append("<dataClass guid=\"37a4ffa4-61f1-4f50-80d5-7a150eb30004\" >");
            message.Append("<data>");
            foreach (AccessPoint sampleMember in sample.GetAccessPoints.Results)
            {
                message.Append("<resource partialUpdate=\"false\" >");
                message.Append("<row DeviceId=\"" + SecurityElement.Escape(uuid) + "\" ");
                // The row's time attribute is the device's SampleTime, not the send time used in
                // the header.
                message.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                message.Append("MacAddr=\"" + SecurityElement.Escape(sampleMember.MacAddress) + "\" ");
                // SSID, MAC, network type and operating mode start as "" in AccessPoint, so an
                // element missing from the input gives an empty, escaped attribute here rather
                // than a null.
                message.Append("Ssid=\"" + SecurityElement.Escape(sampleMember.SSID) + "\" ");
                // WepRequired is a bool, so Convert.ToString writes True or False.
                message.Append("Wep =\"" + Convert.ToString(sampleMember.WepRequired) + "\" ");
                message.Append("Rssi=\"" + Convert.ToString(sampleMember.RSSI) + "\" ");
                message.Append("Signal=\"" + Convert.ToString(sampleMember.SignalStrength) + "\" ");
                message.Append("NetType=\"" + SecurityElement.Escape(sampleMember.NetworkType) + "\" ");
                // Frequency is a double and is formatted with the invariant culture, so 2.5
                // stays "2.5" under any culture. Rssi, Signal and Channel are ints
                // and come out as plain digits.
                message.Append("Freq=\"" + Convert.ToString(sampleMember.Frequency, CultureInfo.InvariantCulture) + "\" ");
                message.Append("Channel=\"" + Convert.ToString(sampleMember.Channel) + "\" ");
                message.Append("OpMode=\"" + SecurityElement.Escape(sampleMember.OperatingMode) + "\" ");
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
