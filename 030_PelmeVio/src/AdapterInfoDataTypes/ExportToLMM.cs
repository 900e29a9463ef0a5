/*
 * Exports network-adapter samples. One identifier is resolved from the first sample and the
 * ID-policy settings. Each sample whose GetAdapters call reported ErrorCode 0 then becomes four
 * inventory messages with one row per Adapter, each posted in turn. Every sample gets one status entry,
 * and any exception is logged with code 101 and rethrown. GetAdapterInfo and GetAdapterDetails on
 * the sample play no part in this path.
 */
using System;
using System.Globalization;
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
        /// Turns any value into text that can sit inside a double-quoted XML attribute.
        /// Convert.ToString yields an empty string for null, and SecurityElement.Escape replaces
        /// &amp;, &lt;, &gt;, " and ' with entities, so a name such as a"b cannot end the attribute
        /// early.
        /// </summary>
        private static string XmlAttr(object value)
        {
            return SecurityElement.Escape(Convert.ToString(value));
        }

        /// <summary>
        /// Sends four messages for one sample, in a fixed order: the LAN/WiFi adapter table, all
        /// adapters, a column-coded TCP/IP table, then wireless adapters only, each with a
        /// resource/row pair per adapter and its own HTTP post. Only GetAdapters is read. An empty
        /// Results array still posts messages whose data elements are empty.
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
                // These numbers are joined with + rather than escaped. WLAN_Frequency is a double
                // and is formatted with the invariant culture; the others are ints and give plain
                // digits.
                message.Append("Freq=\"" + sampleMember.WLAN_Frequency.ToString(CultureInfo.InvariantCulture) + "\" ");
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



            //
            // The following inventory messages are built and sent
            // in order to update the server data
            //
            //  Network Adapters             - E0655FAB-10FC-493F-8020-B37F2755CEF4
            //  AeX AC TCPIP                 - 37974FB9-E60E-4027-B72D-19E3F088A6A5
            //  Network WIFI Adapters        - D3621CD2-49CD-4DB4-ACA0-CA723F76613D
            //
            // The message also contains the MMAgent GUID and device's MAC, IP and Group data
            //
            System.Text.StringBuilder sb = new System.Text.StringBuilder();


            //
            // Common Header and Footer sections of Network Adapters message
            //
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            // The header from here to the dataClass element is the same in all three messages.
            // Only the subject and the dataClass GUID change.
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); // MMAgent GUID
            sb.Append("<subject>Mobile Device Network Adapters</subject>"); // My Subject
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">"); // Management Source GUID
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + XmlAttr(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            // DateTime.Now is read separately for dateCreated and dateSent, converted to UTC and
            // written in the sortable yyyy-MM-ddTHH:mm:ss form, so the two values can differ if a
            // second ticks over between the calls.
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"e0655fab-10fc-493f-8020-b37f2755cef4\" >"); // Network Adapters 
            sb.Append("<data>");

            // One resource row per adapter. A sample with no adapters still produces a well-formed
            // message with an empty data element.
            foreach (Adapter adapter in sample.GetAdapters.Results)
            {

                sb.Append("<resource partialUpdate=\"false\" >");
                sb.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                // SampleTime is formatted as it is stored, with no UTC conversion, unlike the
                // header dates.
                sb.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                sb.Append("Adapter=\"" + XmlAttr(adapter.Name) + "\" ");
                sb.Append("Index=\"" + Convert.ToString(adapter.Index) + "\" ");
                sb.Append("Desc=\"" + XmlAttr(adapter.Description) + "\" ");
                sb.Append("MacAddr=\"" + XmlAttr(adapter.MacAddress) + "\" ");
                sb.Append("Type=\"" + XmlAttr(adapter.Type) + "\" ");
                // Numeric and flag fields are written with Convert.ToString and no escaping. Only
                // the text fields pass through XmlAttr.
                sb.Append("DhcpEnb=\"" + Convert.ToString(adapter.DhcpEnabled) + "\" ");
                sb.Append("IpAddr=\"" + XmlAttr(adapter.IpAddress) + "\" ");
                sb.Append("Mask=\"" + XmlAttr(adapter.SubnetMask) + "\" ");
                sb.Append("Gateway=\"" + XmlAttr(adapter.DefaultGateway) + "\" ");
                sb.Append("DhcpSvr=\"" + XmlAttr(adapter.DhcpServer) + "\" ");
                sb.Append("Wins=\"" + Convert.ToString(adapter.UsesWins) + "\" ");
                sb.Append("PriWins=\"" + XmlAttr(adapter.PrimaryWinsServer) + "\" ");
                sb.Append("SecWins=\"" + XmlAttr(adapter.SecondaryWinsServer) + "\" ");
                // The lease times are passed through Convert.ToDateTime before they are formatted,
                // so a value it cannot convert throws and aborts the whole batch in
                // LogAdapterInfo.
                sb.Append("Lease=\"" + Convert.ToDateTime(adapter.LeaseObtained).ToString("s") + "\" ");
                sb.Append("Expires=\"" + Convert.ToDateTime(adapter.LeaseExpires).ToString("s") + "\" ");
                sb.Append("AutoConf=\"" + Convert.ToString(adapter.AutoConfigEnabled) + "\" ");
                sb.Append("ConfAct=\"" + Convert.ToString(adapter.AutoConfigActive) + "\" ");
                sb.Append("PriDns=\"" + XmlAttr(adapter.PrimaryDnsServer) + "\" ");
                sb.Append("SecDns=\"" + XmlAttr(adapter.SecondaryDnsServer) + "\" ");
                sb.Append("TranUnit=\"" + Convert.ToString(adapter.MaximumTransmitUnit) + "\" ");
                sb.Append("Rate=\"" + Convert.ToString(adapter.TransmitRate) + "\" ");
                sb.Append("ByteRecv=\"" + Convert.ToString(adapter.BytesReceived) + "\" ");
                sb.Append("UniRecv=\"" + Convert.ToString(adapter.UnicastPacketsReceived) + "\" ");
                sb.Append("NonUniRc=\"" + Convert.ToString(adapter.NonUnicastPacketsReceived) + "\" ");
                sb.Append("RcNoErr=\"" + Convert.ToString(adapter.ReceivedPacketsDiscardedNoErrors) + "\" ");
                sb.Append("RcErr=\"" + Convert.ToString(adapter.ReceivedPacketsDiscardedErrors) + "\" ");
                sb.Append("RcProt=\"" + Convert.ToString(adapter.ReceivedPacketsDiscardedUnknownProtocol) + "\" ");
                sb.Append("ByteSent=\"" + Convert.ToString(adapter.BytesSent) + "\" ");
                sb.Append("UniSent=\"" + Convert.ToString(adapter.UnicastPacketsSent) + "\" ");
                sb.Append("NonUniSn=\"" + Convert.ToString(adapter.NonUnicastPacketsSent) + "\" ");
                sb.Append("SnNoErr=\"" + Convert.ToString(adapter.SentPacketsDiscardedNoErrors) + "\" ");
                sb.Append("SnErr=\"" + Convert.ToString(adapter.SentPacketsDiscardedErrors) + "\" ");
                sb.Append("Wlan=\"" + Convert.ToString(adapter.IsWLAN) + "\" ");
                sb.Append("/>");
                sb.Append("</resource>");

            }

            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");

            // The first message is posted before the next one is built, so its content is final
            // here.
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);

            // Setting Length to zero empties the builder and keeps its buffer for the next
            // message.
            sb.Length = 0; // Clear the StringBuider

            //
            // Common Header and Footer sections of AeX AC TCPIP message
            //
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); // MMAgent GUID
            sb.Append("<subject>AeX AC TCPIP</subject>"); // My Subject
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">"); // Management Source GUID
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + XmlAttr(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"37974fb9-e60e-4027-b72d-19e3f088a6a5\" >"); // AeX AC TCPIP
            sb.Append("<data>");

            foreach (Adapter adapter in sample.GetAdapters.Results)
            {

                sb.Append("<resource partialUpdate=\"false\" >");
                // This table uses positional column names rather than descriptive ones. The
                // numbers skip c3, c7 to c10 and c15, and no attributes are written for those
                // columns.
                sb.Append("<row c0=\"" + XmlAttr(adapter.MacAddress) + "\" ");
                sb.Append("c1=\"" + XmlAttr(adapter.IpAddress) + "\" ");
                sb.Append("c2=\"" + XmlAttr(adapter.SubnetMask) + "\" ");
                sb.Append("c4=\"" + XmlAttr(adapter.DefaultGateway) + "\" ");
                // Flags here are converted to integers, so a boolean becomes 1 or 0, whereas the
                // first message writes True or False.
                sb.Append("c5=\"" + Convert.ToInt32(adapter.DhcpEnabled) + "\" ");
                // Name, description and index are joined with dashes and escaped as one value. For
                // example, name wlan0, description Radio and index 2 give wlan0-Radio-2.
                sb.Append("c6=\"" + XmlAttr(adapter.Name + "-" + adapter.Description + "-" + adapter.Index) + "\" ");
                sb.Append("c9=\"" + XmlAttr(adapter.Type) + "\" ");
                sb.Append("c11=\"" + Convert.ToInt32(adapter.UsesWins) + "\" ");
                sb.Append("c12=\"" + XmlAttr(adapter.DhcpServer) + "\" ");
                sb.Append("c13=\"" + XmlAttr(adapter.PrimaryDnsServer) + "\" ");
                sb.Append("c14=\"" + XmlAttr(adapter.SecondaryDnsServer) + "\" ");
                sb.Append("c16=\"" + XmlAttr(adapter.PrimaryWinsServer) + "\" ");
                sb.Append("c17=\"" + XmlAttr(adapter.SecondaryWinsServer) + "\" ");
                sb.Append("/>");
                sb.Append("</resource>");
            }

            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");

            // The TCP/IP message is posted with the same identity and routing values as the first
            // message.
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);

            sb.Length = 0; // Clear the StringBuider


            //
            // Common Header and Footer sections of Network WIFI Adapters message
            //
            sb.Append("<?xml version=\"1.0\" ?>");
            sb.Append("<message>");
            sb.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>"); // MMAgent GUID
            sb.Append("<subject>Mobile Device Network WIFI Adapters</subject>"); // My Subject    
            sb.Append("<from>");
            sb.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">"); // Management Source GUID
            sb.Append("<key name=\"mobile.deviceid\" value=\"" + XmlAttr(uuid) + "\" />");
            sb.Append("</resource>");
            sb.Append("</from>");
            sb.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            sb.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            sb.Append("<body>");
            sb.Append("<inventory>");
            sb.Append("<dataClass guid=\"d3621cd2-49cd-4db4-aca0-ca723f76613d\" >"); // Wifi Adapters
            sb.Append("<data>");

            foreach (Adapter adapter in sample.GetAdapters.Results)
            {
                // The string comparison is case-sensitive, so only a value that prints exactly as
                // True (a boolean true or the string "True") selects the adapter.
                if (Convert.ToString(adapter.IsWLAN) == "True")
                {

                    sb.Append("<resource partialUpdate=\"false\" >");

                    sb.Append("<row DeviceId=\"" + XmlAttr(uuid) + "\" ");
                    sb.Append("Sample=\"" + sample.SampleTime.ToString("s") + "\" ");
                    sb.Append("Adapter=\"" + XmlAttr(adapter.Name) + "\" ");
                    sb.Append("Index=\"" + Convert.ToString(adapter.Index) + "\" ");
                    sb.Append("Desc=\"" + XmlAttr(adapter.Description) + "\" ");
                    sb.Append("Wlan=\"" + Convert.ToString(adapter.IsWLAN) + "\" ");
                    sb.Append("Assoc=\"" + Convert.ToString(adapter.WLAN_Associated) + "\" ");
                    // The counters and radio values are passed through Convert.ToInt32, which
                    // throws OverflowException for values beyond the Int32 range. The error then
                    // reaches LogAdapterInfo's catch, after the first two messages are already
                    // posted.
                    sb.Append("Rssi=\"" + Convert.ToInt32(adapter.WLAN_RSSI) + "\" ");
                    sb.Append("Signal=\"" + Convert.ToInt32(adapter.WLAN_SignalStrength) + "\" ");
                    sb.Append("AuthMode=\"" + XmlAttr(adapter.WLAN_AuthenticationMode) + "\" ");
                    sb.Append("EncMode=\"" + XmlAttr(adapter.WLAN_EncryptionMode) + "\" ");
                    sb.Append("ApMac=\"" + XmlAttr(adapter.WLAN_ApMacAddress) + "\" ");
                    sb.Append("Ssid=\"" + XmlAttr(adapter.WLAN_SSID) + "\" ");
                    sb.Append("NetType=\"" + XmlAttr(adapter.WLAN_NetworkType) + "\" ");
                    sb.Append("Freq=\"" + Convert.ToDouble(adapter.WLAN_Frequency).ToString(CultureInfo.InvariantCulture) + "\" ");
                    sb.Append("Channel=\"" + Convert.ToInt32(adapter.WLAN_Channel) + "\" ");
                    sb.Append("OpMode=\"" + XmlAttr(adapter.WLAN_OperatingMode) + "\" ");
                    sb.Append("AntCount=\"" + Convert.ToInt32(adapter.WLAN_AntennaCount) + "\" ");
                    sb.Append("RxAnt=\"" + Convert.ToInt32(adapter.WLAN_RxAntennaSelected) + "\" ");
                    sb.Append("TxAnt=\"" + Convert.ToInt32(adapter.WLAN_TxAntennaSelected) + "\" ");
                    sb.Append("PowerMod=\"" + XmlAttr(adapter.WLAN_PowerMode) + "\" ");
                    sb.Append("TxFrag=\"" + Convert.ToInt32(adapter.WLAN_TransmittedFragmentCount) + "\" ");
                    sb.Append("TxFrmCnt=\"" + Convert.ToInt32(adapter.WLAN_MulticastTransmittedFrameCount) + "\" ");
                    sb.Append("Failed=\"" + Convert.ToInt32(adapter.WLAN_FailedCount) + "\" ");
                    sb.Append("Retry=\"" + Convert.ToInt32(adapter.WLAN_RetryCount) + "\" ");
                    sb.Append("MulRetry=\"" + Convert.ToInt32(adapter.WLAN_MultipleRetryCount) + "\" ");
                    sb.Append("RtsSucc=\"" + Convert.ToInt32(adapter.WLAN_RtsSuccessCount) + "\" ");
                    sb.Append("RtsFail=\"" + Convert.ToInt32(adapter.WLAN_RtsFailureCount) + "\" ");
                    sb.Append("AckFail=\"" + Convert.ToInt32(adapter.WLAN_AckFailureCount) + "\" ");
                    sb.Append("FramDup=\"" + Convert.ToInt32(adapter.WLAN_FrameDuplicateCount) + "\" ");
                    sb.Append("RxFrag=\"" + Convert.ToInt32(adapter.WLAN_ReceivedFragmentCount) + "\" ");
                    sb.Append("RxFrmCnt=\"" + Convert.ToInt32(adapter.WLAN_MulticastReceivedFrameCount) + "\" ");
                    sb.Append("FcsError=\"" + Convert.ToInt32(adapter.WLAN_FcsErrorCount) + "\" ");
                    sb.Append("/>");
                    sb.Append("</resource>");
                }
            }

            sb.Append("</data>");
            sb.Append("</dataClass>");
            sb.Append("</inventory>");
            sb.Append("</body>");
            sb.Append("</message>");

            // This message is posted even when no adapter is wireless, and then it carries an
            // empty data element.
            Exporting.HttpPostEvent(sb.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
