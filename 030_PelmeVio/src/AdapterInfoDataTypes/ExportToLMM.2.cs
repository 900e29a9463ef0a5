/*
 * Turns adapter samples into inventory messages and posts them to the management server, logging a
 * status for each sample. LogAdapterInfo settles one device identifier from the first sample and a
 * setting, then walks every sample. Samples whose adapter query reported error code zero go to
 * SaveInformation, which builds three XML messages in one reused StringBuilder and posts each one
 * through Exporting before it starts the next. Any other code only logs a warning. An exception
 * anywhere in the loop is logged and rethrown, and messages already posted stay posted.
 */
using System;
using System.Security;
using System.Xml.Serialization;

namespace PelmeVio.AdapterInfoDataTypes
{
    public static class ExportToLMM
    {
        /// <summary>
        /// Entry point for a batch of samples. A null array is ignored without logging. Otherwise
        /// the first element supplies the identity and status fields for the whole batch, so
        /// callers pass at least one sample.
        /// </summary>
        public static void LogAdapterInfo(Sample[] logData)
        {
            if (logData != null)
            {
                // DeviceID is the default and the fallback for every branch below, so an
                // identifier is always set before any message is built.
                String uuid = logData[0].DeviceID;

                //
                //
                // DIAGNOSTIC - Allow partner to choose to generate UUID based devices List from OEM_ID value CR020364
                // 
                try
                {
                    // The OEM setting takes precedence: when it is true, the alternate-ID setting
                    // is never read. For example, both settings true and a non-empty OEMID gives
                    // the OEMID, while both true and a blank OEMID gives DeviceID, not
                    // AlternateID.
                    Boolean deriveDeviceIdFromOemId = Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromOemId"));
                    if (deriveDeviceIdFromOemId)
                    {
                        // Null and empty are treated alike here, so a blank OEMID leaves the
                        // DeviceID in place instead of sending an empty key.
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            uuid = logData[0].OEMID;
                        }
                    }
                    else
                    {
                        // Read only when the OEM setting converts to false. A non-empty
                        // AlternateID replaces DeviceID in the same way.
                        Boolean deriveDeviceIdFromAltId = Convert.ToBoolean(CommonSettings.GetSetting("SYMC-DeriveDeviceIdFromAltId"));
                        if (deriveDeviceIdFromAltId)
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
                }
                catch
                {
                    // If reading a setting or Convert.ToBoolean throws, for example on a value
                    // that is not a boolean string, the choice falls back to DeviceID and
                    // processing continues.
                    uuid = logData[0].DeviceID;
                }
                //
                //

                try
                {

                    // Every sample is posted under the identifier chosen from the first sample,
                    // even when later samples carry different IDs.
                    foreach (Sample sample in logData)
                    {
                        if (sample.GetAdapters.ErrorCode == 0)
                        {
                            SaveInformation(sample, uuid);
                            // The status entry takes MAC, IP and group from the first sample,
                            // while SaveInformation posts with the current sample's own values.
                            Exporting.LogStatus(uuid, "Information", "100", "Success AdapterInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            // A non-zero error code means no messages are sent for this sample,
                            // only the warning.
                            Exporting.LogStatus(uuid, "Warning", "101", "AdaptersInfo Sampling error", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The same code 101 as the sampling warning, but logged with the exception.
                    // Rethrowing stops the remaining samples and hands the failure to the caller.
                    Exporting.LogException(ex, uuid, "Warning", "101", "Log Data Missing AdapterInfo", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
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
        /// Sends three messages for one sample, in a fixed order: all adapters, a column-coded
        /// TCP/IP table, then wireless adapters only. Each has its own HTTP post, so a failure in a
        /// later message leaves the earlier ones already sent. The sample's IP, MAC and group go
        /// with every post.
        /// </summary>
        private static void SaveInformation(Sample sample, string uuid)
        {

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
                    sb.Append("Freq=\"" + Convert.ToDouble(adapter.WLAN_Frequency) + "\" ");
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
