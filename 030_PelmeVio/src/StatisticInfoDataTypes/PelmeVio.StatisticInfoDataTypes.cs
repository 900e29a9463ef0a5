/*
 * Converts a batch of network-statistics samples from one device into inventory messages and posts
 * them over HTTP through CyviViaMMCommon.Exporting. LogStatisticInfo picks one device identifier
 * for the whole batch from the first sample and two settings, then walks the samples in order. A
 * sample is exported only when its TCP, UDP, IP and ICMP results all report ErrorCode 0, and every
 * sample gets a status log either way. SaveInformation builds four separate XML messages per
 * sample, one per protocol, each carrying a single row of counters, and posts them one after
 * another. No state is kept between calls; everything lives in locals.
 */
using CyviViaMMCommon = PelmeVio;
namespace PelmeVio.StatisticInfoDataTypes
{
    using System;
    using System.Xml.Serialization;
    using System.Text;
    using System.Security;

    /// <summary>
    /// Stateless entry point for this namespace; the only public member is LogStatisticInfo, and
    /// SaveInformation is reached only from it.
    /// </summary>
    public static class ExportToLMM
    {
        /// <summary>
        /// Exports every sample in logData and logs one status entry per sample. The identifier,
        /// MAC address, IP address and group name used in the status logs all come from logData[0]
        /// and are applied to every sample, while the posted messages take IP, MAC and group from
        /// each sample itself. Any exception while exporting is logged and rethrown, so samples
        /// after the failing one are not processed.
        /// </summary>
        public static void LogStatisticInfo(global::PelmeVio.StatisticInfoDataTypes.Sample[] logData)
        {
            // With null input the method returns without logging or posting anything.
            if (logData != null && logData.Length > 0)
            {
                // Default identifier, kept if neither setting applies, if the chosen alternative
                // is null or empty, or if reading the settings throws.
                string devicemap = logData[0].DeviceID;
                try
                {
                    // The OEM-ID setting wins over the alternate-ID setting: when both are true
                    // only this branch runs. Example: with this setting true and OEMID "X1",
                    // devicemap becomes "X1"; with OEMID null or "", it stays DeviceID and the
                    // alternate-ID setting is never consulted.
                    if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromOemId")))
                    {
                        // The ?? operator turns a null OEMID into "", so null and empty are
                        // treated alike and both keep the default.
                        if ((logData[0].OEMID ?? "") != "")
                        {
                            devicemap = logData[0].OEMID;
                        }
                    }

                    else if (Convert.ToBoolean(CommonSettings.GetSetting("SYVENOR-DeriveDeviceIdFromAltId")))
                    {
                        // Reached only when the OEM-ID setting is false; the same null-or-empty
                        // rule applies, keeping DeviceID when AlternateID has no value.
                        if ((logData[0].AlternateID ?? "") != "")
                        {
                            devicemap = logData[0].AlternateID;
                        }
                    }

                    else
                    {
                        // Neither setting is true; this repeats the default assigned above, so the
                        // outcome is the same as leaving devicemap untouched.
                        devicemap = logData[0].DeviceID;
                    }
                }
                catch
                {
                    // A setting value that Convert.ToBoolean cannot parse, or a failure inside
                    // CommonSettings.GetSetting, lands here; the export still goes ahead with
                    // DeviceID instead of aborting.
                    devicemap = logData[0].DeviceID;
                }
                try
                {
                    // Samples are handled in array order; one sample's outcome does not affect the
                    // next unless an exception is thrown.
                    foreach (StatisticInfoDataTypes.Sample sample in logData)
                    {
                        // All four protocol results must report ErrorCode 0; if any one failed,
                        // none of the four messages for this sample is posted, because
                        // SaveInformation always sends all four together.
                        if (sample.GetIcmpStatistics.ErrorCode == 0 && sample.GetIpStatistics.ErrorCode == 0 && sample.GetTcpStatistics.ErrorCode == 0 && sample.GetUdpStatistics.ErrorCode == 0)
                        {
                            // Posting comes before the success log, so a throwing post skips the
                            // success entry and goes straight to the catch below.
                            SaveInformation(sample, devicemap);
                            // Logged once per exported sample, not once per message: a batch of
                            // three good samples gives three success entries and twelve posts.
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Information", "100", "Success NetStatistics", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                        else
                        {
                            // The sample is skipped but the loop continues with the next one.
                            CyviViaMMCommon.Exporting.LogStatus(devicemap, "Warning", "101", "Sampling error NetStatistics", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Covers failures in SaveInformation and in reading sample members, for
                    // example a null GetTcpStatistics, which makes the ErrorCode check throw a
                    // NullReferenceException.
                    CyviViaMMCommon.Exporting.LogException(e, devicemap, "Warning", "101", "Log Data Missing NetStatistics", logData[0].MacAddress, logData[0].IpAddress, logData[0].GroupName);
                    // Rethrown after logging so the caller still sees the failure; the remaining
                    // samples in the batch are not processed.
                    throw;
                }

            }
        }

        /// <summary>
        /// Builds and posts four messages for one sample in the fixed order TCP, UDP, IP, ICMP.
        /// uuid is the chosen device identifier; its escaped form goes into the XML and its raw
        /// form to HttpPostEvent. A failure in any post throws out of this method, so later
        /// messages for the sample are not sent while earlier ones are already posted. Every
        /// message uses the same envelope and differs only in subject, dataClass guid and row
        /// attributes.
        /// </summary>
        private static void SaveInformation(StatisticInfoDataTypes.Sample sample, string uuid)
        {

            // One builder is reused for all four messages and cleared between them.
            StringBuilder lmmData = new StringBuilder();
            // SecurityElement.Escape replaces <, >, &, double and single quotes with XML entities,
            // so an identifier such as A&B becomes A&amp;B and cannot break the attribute values
            // it is placed in.
            string deviceId = SecurityElement.Escape(uuid);

            // The message is assembled by plain string concatenation rather than an XML writer, so
            // any text value has to be escaped before it is appended.
            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            // Recipient, resource typeGuid and dataClass guids are fixed literals; the same
            // recipient and typeGuid appear in every exporter here.
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Network TCP Statistic</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            // The device key carries the escaped identifier, the same value written into each
            // row's DeviceId.
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            // Both timestamps come from the current clock converted to UTC and formatted with the
            // sortable "s" pattern yyyy-MM-ddTHH:mm:ss; they are read separately, so they can
            // differ by a second at a boundary.
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            // The dataClass guid is what distinguishes this TCP message from the UDP, IP and ICMP
            // ones, which share the rest of the envelope.
            lmmData.Append("<dataClass guid=\"ca513714-3869-4b5a-b0f2-69e48d15076d\" >");
            lmmData.Append("<data>");
            // partialUpdate is false in every message built here.
            lmmData.Append("<resource partialUpdate=\"false\" >");
            lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
            // SampleTime is formatted as stored, without the UTC conversion applied to dateCreated
            // and dateSent.
            lmmData.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            // Counter values are appended through Convert.ToString without escaping, unlike the
            // identifier.
            lmmData.Append("TcpTimeoutAlgorithm=\"" + Convert.ToString(sample.GetTcpStatistics.Results.TimeoutAlgorithm) + "\" ");
            lmmData.Append("TcpMinimumTimeout=\"" + Convert.ToString(sample.GetTcpStatistics.Results.MinimumTimeout) + "\" ");
            lmmData.Append("TcpMaximumTimeout=\"" + Convert.ToString(sample.GetTcpStatistics.Results.MaximumTimeout) + "\" ");
            lmmData.Append("TcpMaximumConnections=\"" + Convert.ToString(sample.GetTcpStatistics.Results.MaximumConnections) + "\" ");
            lmmData.Append("TcpActiveOpenConnections=\"" + Convert.ToString(sample.GetTcpStatistics.Results.ActiveOpenConnections) + "\" ");
            lmmData.Append("TcpPassiveOpenConnections=\"" + Convert.ToString(sample.GetTcpStatistics.Results.PassiveOpenConnections) + "\" ");
            lmmData.Append("TcpFailedConnectionAttempts=\"" + Convert.ToString(sample.GetTcpStatistics.Results.FailedConnectionAttempts) + "\" ");
            lmmData.Append("TcpEstablishedConnectionsReset=\"" + Convert.ToString(sample.GetTcpStatistics.Results.EstablishedConnectionsReset) + "\" ");
            lmmData.Append("TcpCurrentlyEstablishedConnections=\"" + Convert.ToString(sample.GetTcpStatistics.Results.CurrentlyEstablishedConnections) + "\" ");
            lmmData.Append("TcpSegmentsReceived=\"" + Convert.ToString(sample.GetTcpStatistics.Results.SegmentsReceived) + "\" ");
            lmmData.Append("TcpSegmentsSent=\"" + Convert.ToString(sample.GetTcpStatistics.Results.SegmentsSent) + "\" ");
            lmmData.Append("TcpSegmentsRetransmitted=\"" + Convert.ToString(sample.GetTcpStatistics.Results.SegmentsRetransmitted) + "\" ");
            lmmData.Append("TcpErrorReceived=\"" + Convert.ToString(sample.GetTcpStatistics.Results.ErrorsReceived) + "\" ");
            lmmData.Append("TcpSegmentsSentWithResetFlag=\"" + Convert.ToString(sample.GetTcpStatistics.Results.SegmentsSentWithResetFlag) + "\" ");
            lmmData.Append("TcpCumulativeConnections=\"" + Convert.ToString(sample.GetTcpStatistics.Results.CumulativeConnections) + "\" ");
            // Self-closing row: all counters are attributes on a single element, one row per
            // message.
            lmmData.Append("/>");
            lmmData.Append("</resource>");
            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Posts the TCP message; ToString copies the text out before the builder is cleared
            // below.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);

            // Setting Length to 0 empties the builder, so the UDP message starts from an empty
            // buffer.
            lmmData.Length = 0;
            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Network UDP Statistic</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            // UDP dataClass guid; the rest of the envelope repeats the TCP one.
            lmmData.Append("<dataClass guid=\"6b7d1bbe-908c-48e9-bdaf-3c2a5d543d1b\" >");
            lmmData.Append("<data>");
            lmmData.Append("<resource partialUpdate=\"false\" >");
            lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
            lmmData.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            // Only five UDP counters are sent, all read from GetUdpStatistics.Results.
            lmmData.Append("UdpDatagramsReceived=\"" + Convert.ToString(sample.GetUdpStatistics.Results.DatagramsReceived) + "\" ");
            lmmData.Append("UdpInvalidPortsReceived=\"" + Convert.ToString(sample.GetUdpStatistics.Results.InvalidPortsReceived) + "\" ");
            lmmData.Append("UdpErrorsReceived=\"" + Convert.ToString(sample.GetUdpStatistics.Results.ErrorsReceived) + "\" ");
            lmmData.Append("UdpDatagramsSent=\"" + Convert.ToString(sample.GetUdpStatistics.Results.DatagramsSent) + "\" ");
            lmmData.Append("UdpListenerCount=\"" + Convert.ToString(sample.GetUdpStatistics.Results.ListenerCount) + "\" ");
            lmmData.Append("/>");
            lmmData.Append("</resource>");
            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Second post for this sample; if the TCP post had thrown, this line would not be
            // reached.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);

            // Cleared again before the IP message.
            lmmData.Length = 0;
            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Network IP Statistic</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            // IP dataClass guid.
            lmmData.Append("<dataClass guid=\"29aec8c8-e2d9-42fc-92c5-afe1d2d3a329\" >");
            lmmData.Append("<data>");
            lmmData.Append("<resource partialUpdate=\"false\" >");
            lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
            lmmData.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            // The IP row carries the largest set of attributes here, from the forwarding flag and
            // default TTL through reassembly and fragmentation counts to interface, address and
            // route counts.
            lmmData.Append("IpForwardingEnabled=\"" + Convert.ToString(sample.GetIpStatistics.Results.ForwardingEnabled) + "\" ");
            lmmData.Append("IpDefaultTimeToLive=\"" + Convert.ToString(sample.GetIpStatistics.Results.DefaultTimeToLive) + "\" ");
            lmmData.Append("IpDatagramsReceived=\"" + Convert.ToString(sample.GetIpStatistics.Results.DatagramsReceived) + "\" ");
            lmmData.Append("IpHeaderErrorReceived=\"" + Convert.ToString(sample.GetIpStatistics.Results.HeaderErrorsReceived) + "\" ");
            lmmData.Append("IpAddressErrorsReceived=\"" + Convert.ToString(sample.GetIpStatistics.Results.AddressErrorsReceived) + "\" ");
            lmmData.Append("IpDatagramsForwarded=\"" + Convert.ToString(sample.GetIpStatistics.Results.DatagramsForwarded) + "\" ");
            lmmData.Append("IpUnknownProtocolErrorsReceived=\"" + Convert.ToString(sample.GetIpStatistics.Results.UnknownProtocolErrorsReceived) + "\" ");
            lmmData.Append("IpReceivedDatagramsDiscarded=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReceivedDatagramsDiscarded) + "\" ");
            lmmData.Append("IpReceivedDatagramsDelivered=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReceivedDatagramsDelivered) + "\" ");
            lmmData.Append("IpRequestedDatagramTransmits=\"" + Convert.ToString(sample.GetIpStatistics.Results.RequestedDatagramTransmits) + "\" ");
            lmmData.Append("IpOutgoingDatagramsDiscarded=\"" + Convert.ToString(sample.GetIpStatistics.Results.OutgoingDatagramsDiscarded) + "\" ");
            lmmData.Append("IpTransmittedDatagramsDiscarded=\"" + Convert.ToString(sample.GetIpStatistics.Results.TransmittedDatagramsDiscarded) + "\" ");
            lmmData.Append("IpNoRouteDatagramsDiscarded=\"" + Convert.ToString(sample.GetIpStatistics.Results.NoRouteDatagramsDiscarded) + "\" ");
            lmmData.Append("IpReassemblyTimeout=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReassemblyTimeout) + "\" ");
            lmmData.Append("IpReassemblyRequired=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReassemblyRequired) + "\" ");
            lmmData.Append("IpReassemblySuccessful=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReassemblySuccessful) + "\" ");
            lmmData.Append("IpReassemblyFailed=\"" + Convert.ToString(sample.GetIpStatistics.Results.ReassemblyFailed) + "\" ");
            lmmData.Append("IpFragmentationSucessful=\"" + Convert.ToString(sample.GetIpStatistics.Results.FragmentationSuccessful) + "\" ");
            lmmData.Append("IpFragmentationFailed=\"" + Convert.ToString(sample.GetIpStatistics.Results.FragmentationFailed) + "\" ");
            lmmData.Append("IpFragmentsCreated=\"" + Convert.ToString(sample.GetIpStatistics.Results.FragmentsCreated) + "\" ");
            lmmData.Append("IpInterfaceCount=\"" + Convert.ToString(sample.GetIpStatistics.Results.InterfaceCount) + "\" ");
            lmmData.Append("IpAddressCount=\"" + Convert.ToString(sample.GetIpStatistics.Results.AddressCount) + "\" ");
            lmmData.Append("IpRouteCount=\"" + Convert.ToString(sample.GetIpStatistics.Results.RouteCount) + "\" ");
            lmmData.Append("/>");
            lmmData.Append("</resource>");
            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Third post; the ICMP message is built and sent last.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);

            // Cleared before the ICMP message.
            lmmData.Length = 0;
            lmmData.Append("<?xml version=\"1.0\" ?>");
            lmmData.Append("<message>");
            lmmData.Append("<to>31e0e971-d779-446e-aa2b-8f3861962ea0</to>");
            lmmData.Append("<subject>Mobile Network ICMP Statistic</subject>");
            lmmData.Append("<from>");
            lmmData.Append("<resource typeGuid=\"{d2ba7488-3c95-4ca0-b73f-b0d23e607bd1}\">");
            lmmData.Append("<key name=\"mobile.deviceid\" value=\"" + deviceId + "\" />");
            lmmData.Append("</resource>");
            lmmData.Append("</from>");
            lmmData.Append("<dateCreated>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateCreated>");
            lmmData.Append("<dateSent>" + DateTime.Now.ToUniversalTime().ToString("s") + "</dateSent>");
            lmmData.Append("<body>");
            lmmData.Append("<inventory>");
            // ICMP dataClass guid.
            lmmData.Append("<dataClass guid=\"aad3984f-07f7-4e40-b2fd-8475b1393cff\" >");
            lmmData.Append("<data>");
            lmmData.Append("<resource partialUpdate=\"false\" >");
            lmmData.Append("<row DeviceId=\"" + deviceId + "\" ");
            lmmData.Append("SampleDateTime=\"" + sample.SampleTime.ToString("s") + "\" ");
            // ICMP counters come in received/sent pairs: thirteen received values first, then the
            // matching thirteen sent values.
            lmmData.Append("IcmpMessagesReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.MessagesReceived) + "\" ");
            lmmData.Append("IcmpErrorsReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.ErrorsReceived) + "\" ");
            lmmData.Append("IcmpDestinationUnreachableReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.DestinationUnreachableReceived) + "\" ");
            lmmData.Append("IcmpTimeToLiveExceededReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimeToLiveExceededReceived) + "\" ");
            lmmData.Append("IcmpParameterProblemReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.ParameterProblemReceived) + "\" ");
            lmmData.Append("IcmpSourceQuenchReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.SourceQuenchReceived) + "\" ");
            lmmData.Append("IcmpRedirectReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.RedirectReceived) + "\" ");
            lmmData.Append("IcmpEchoRequestsReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.EchoRequestsReceived) + "\" ");
            lmmData.Append("IcmpEchoRepliesReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.EchoRepliesReceived) + "\" ");
            lmmData.Append("IcmpTimestampRequestsReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimestampRequestsReceived) + "\" ");
            lmmData.Append("IcmpTimestampRepliesReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimestampRepliesReceived) + "\" ");
            lmmData.Append("IcmpAddressMaskRequestsReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.AddressMaskRequestsReceived) + "\" ");
            lmmData.Append("IcmpAddressMaskRepliesReceived=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.AddressMaskRepliesReceived) + "\" ");
            lmmData.Append("IcmpMessagesSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.MessagesSent) + "\" ");
            lmmData.Append("IcmpErrorsSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.ErrorsSent) + "\" ");
            lmmData.Append("IcmpDestinationUnreachableSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.DestinationUnreachableSent) + "\" ");
            lmmData.Append("IcmpTimeToLiveExceededSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimeToLiveExceededSent) + "\" ");
            lmmData.Append("IcmpParameterProblemSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.ParameterProblemSent) + "\" ");
            lmmData.Append("IcmpSourceQuenchSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.SourceQuenchSent) + "\" ");
            lmmData.Append("IcmpRedirectSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.RedirectSent) + "\" ");
            lmmData.Append("IcmpEchoRequestsSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.EchoRequestsSent) + "\" ");
            lmmData.Append("IcmpEchoRepliesSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.EchoRepliesSent) + "\" ");
            lmmData.Append("IcmpTimestampRequestsSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimestampRequestsSent) + "\" ");
            lmmData.Append("IcmpTimestampRepliesSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.TimestampRepliesSent) + "\" ");
            lmmData.Append("IcmpAddressMaskRequestsSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.AddressMaskRequestsSent) + "\" ");
            lmmData.Append("IcmpAddressMaskRepliesSent=\"" + Convert.ToString(sample.GetIcmpStatistics.Results.AddressMaskRepliesSent) + "\" ");

            // Closes the single ICMP row.
            lmmData.Append("/>");
            lmmData.Append("</resource>");
            lmmData.Append("</data>");
            lmmData.Append("</dataClass>");
            lmmData.Append("</inventory>");
            lmmData.Append("</body>");
            lmmData.Append("</message>");
            // Last of the four posts; once it returns the sample is fully exported and
            // LogStatisticInfo logs success.
            CyviViaMMCommon.Exporting.HttpPostEvent(lmmData.ToString(), uuid, sample.IpAddress, sample.MacAddress, sample.GroupName);
        }
    }
}
