/*
 * Defines the XML-serializable shape of a network-statistics sample and reads a stored array of
 * such samples. Each Sample holds the device identity fields and a sample time, plus four method
 * records for TCP, UDP, IP and ICMP. Each record pairs a typed result object with the name, error
 * code and message inherited from NetworkingMethod. ReadSerialized deserializes a stream into
 * Sample[] and, on any failure, logs a warning and returns null, so callers have to check for null
 * before use.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using PelmeVio;
using PelmeVio.StatisticInfoDataTypes;

namespace PelmeVio.StatisticInfoDataTypes
{
    /// <summary>
    /// Shared status fields for every Get…StatisticsMethod. XmlSerializer maps these public fields
    /// to elements of the same name.
    /// </summary>
    [Serializable]
    public abstract class NetworkingMethod
    {
        public string MethodName;
        /// <summary>
        /// Each derived record carries its own code beside its Results, so one protocol can report
        /// failure while the others in the same Sample succeed.
        /// </summary>
        public int ErrorCode;
        public string ErrorMessage;
    }

    [Serializable]
    public class TcpStatistics
    {
        public int MinimumTimeout;
        public int MaximumTimeout;
        public int MaximumConnections;
        public int ActiveOpenConnections;
        public int PassiveOpenConnections;
        public int FailedConnectionAttempts;
        public int EstablishedConnectionsReset;
        public int CurrentlyEstablishedConnections;
        public int SegmentsReceived;
        public int SegmentsSent;
        public int SegmentsRetransmitted;
        public int ErrorsReceived;
        public int SegmentsSentWithResetFlag;
        public int CumulativeConnections;
        /// <summary>
        /// Starting as an empty string means a document that lacks this element deserializes to ""
        /// rather than null. The int fields default to zero.
        /// </summary>
        public string TimeoutAlgorithm = "";
    }

    [Serializable]
    public class UdpStatistics
    {
        public int DatagramsReceived;
        public int InvalidPortsReceived;
        public int ErrorsReceived;
        public int DatagramsSent;
        public int ListenerCount;
    }

    [Serializable]
    public class IpStatistics
    {
        public bool ForwardingEnabled;
        public int DefaultTimeToLive;
        public int DatagramsReceived;
        public int HeaderErrorsReceived;
        public int AddressErrorsReceived;
        public int DatagramsForwarded;
        public int UnknownProtocolErrorsReceived;
        public int ReceivedDatagramsDiscarded;
        public int ReceivedDatagramsDelivered;
        public int RequestedDatagramTransmits;
        public int OutgoingDatagramsDiscarded;
        public int TransmittedDatagramsDiscarded;
        public int NoRouteDatagramsDiscarded;
        public int ReassemblyTimeout;
        public int ReassemblyRequired;
        public int ReassemblySuccessful;
        public int ReassemblyFailed;
        public int FragmentationSuccessful;
        public int FragmentationFailed;
        public int FragmentsCreated;
        public int InterfaceCount;
        public int AddressCount;
        public int RouteCount;
    }

    [Serializable]
    public class IcmpStatistics
    {
        public int MessagesReceived;
        public int ErrorsReceived;
        public int DestinationUnreachableReceived;
        public int TimeToLiveExceededReceived;
        public int ParameterProblemReceived;
        public int SourceQuenchReceived;
        public int RedirectReceived;
        public int EchoRequestsReceived;
        public int EchoRepliesReceived;
        public int TimestampRequestsReceived;
        public int TimestampRepliesReceived;
        public int AddressMaskRequestsReceived;
        public int AddressMaskRepliesReceived;
        public int MessagesSent;
        public int ErrorsSent;
        public int DestinationUnreachableSent;
        public int TimeToLiveExceededSent;
        public int ParameterProblemSent;
        public int SourceQuenchSent;
        public int RedirectSent;
        public int EchoRequestsSent;
        public int EchoRepliesSent;
        public int TimestampRequestsSent;
        public int TimestampRepliesSent;
        public int AddressMaskRequestsSent;
        public int AddressMaskRepliesSent;
    }

    [Serializable]
    public class GetTcpStatisticsMethod : NetworkingMethod
    {
        public TcpStatistics Results;
    }

    [Serializable]
    public class GetUdpStatisticsMethod : NetworkingMethod
    {
        public UdpStatistics Results;
    }

    [Serializable]
    public class GetIpStatisticsMethod : NetworkingMethod
    {
        public IpStatistics Results;
    }

    [Serializable]
    public class GetIcmpStatisticsMethod : NetworkingMethod
    {
        public IcmpStatistics Results;
    }

    /// <summary>
    /// The unit stored in the file. SampleTime and the identity strings describe the sample, and
    /// any of the four method fields is null when its element is missing from the XML.
    /// </summary>
    [Serializable]
    public class Sample
    {
        public string DeviceID;
        public string OEMID;
        public string AlternateID;
        public string MacAddress;
        public string IpAddress;
        public string GroupName;
        public DateTime SampleTime;

        public GetTcpStatisticsMethod GetTcpStatistics;
        public GetUdpStatisticsMethod GetUdpStatistics;
        public GetIpStatisticsMethod GetIpStatistics;
        public GetIcmpStatisticsMethod GetIcmpStatistics;
    }

    public static class ReadSerialized
    {
        #region XMLSerializer

        /// <summary>
        /// Declared to return object, so callers cast the result to Sample[]. Any error, whether
        /// unreadable XML or a stream failure, ends in the catch and never reaches the caller as an
        /// exception.
        /// </summary>
        public static object ReadStatisticInfo(Stream filedata)
        {
            try
            {
                Sample[] Entire_Sample;
                // The serializer is built for the array type, so the stream must hold a root array
                // element of Sample items. A single Sample at the root fails to deserialize.
                XmlSerializer statisticSampleSerializer = new XmlSerializer(typeof(Sample[]));

                Entire_Sample = (Sample[])statisticSampleSerializer.Deserialize(filedata);

                return Entire_Sample;
            }
            catch(Exception ex)
            {
                // No sample could be read, so the placeholder identity and NETSTATISTICS group
                // stand in for the device fields. Code 105 separates this failure from the adapter
                // codes 100 and 101.
                Exporting.LogStatus("UNKNOWN", "Warning", "105", "StatisticInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN",
                                    "NETSTATISTICS");

                // Null marks the failure. A valid but empty array is returned as an empty array,
                // so the two cases stay distinct.
                return null;
            }
        }
        #endregion
    }
}
