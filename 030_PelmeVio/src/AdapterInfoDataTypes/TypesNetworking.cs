/*
 * Defines the XML shape read by ReadAdapterInfo. A Sample carries identifiers, a time and three
 * method results, each deriving from NetworkingMethod. Each namespace declares its own Sample and
 * NetworkingMethod, so the adapter and access-point types stay separate even though the names
 * repeat. XmlSerializer maps each public field to a same-named child element.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.AdapterInfoDataTypes
{
    /// <summary>
    /// Every method result shares MethodName, ErrorCode and ErrorMessage. For GetAdapters,
    /// LogAdapterInfo treats ErrorCode 0 as success.
    /// </summary>
    [Serializable()]
    public abstract class NetworkingMethod
    {
        public string MethodName;
        public int ErrorCode;
        public string ErrorMessage;
    }

    /// <summary>
    /// Holds one adapter's settings and counters. The exporter turns one Adapter into one row.
    /// </summary>
    [Serializable()]
    public class Adapter
    {
        public string Name;
        public string Description;
        public string MacAddress;
        public int Index;
        public string Type;
        public bool DhcpEnabled;
        public string IpAddress;
        public string SubnetMask;
        public string DefaultGateway;
        public string DhcpServer;
        public bool UsesWins;
        public string PrimaryWinsServer;
        public string SecondaryWinsServer;
        /// <summary>
        /// XmlSerializer expects xsd:dateTime text for these two fields; any other text fails the
        /// whole deserialization, so ReadAdapterInfo returns null.
        /// </summary>
        public DateTime LeaseObtained;
        public DateTime LeaseExpires;
        public bool AutoConfigEnabled;
        public bool AutoConfigActive;
        public string PrimaryDnsServer;
        public string SecondaryDnsServer;
        public int MaximumTransmitUnit;
        /// <summary>
        /// This value is sent as the NetSpeed attribute of the adapter row.
        /// </summary>
        public int TransmitRate;
        public int BytesReceived;
        public int UnicastPacketsReceived;
        public int NonUnicastPacketsReceived;
        public int ReceivedPacketsDiscardedNoErrors;
        public int ReceivedPacketsDiscardedErrors;
        public int ReceivedPacketsDiscardedUnknownProtocol;
        public int BytesSent;
        public int UnicastPacketsSent;
        public int NonUnicastPacketsSent;
        public int SentPacketsDiscardedNoErrors;
        public int SentPacketsDiscardedErrors;

        /// <summary>
        /// The numeric WLAN_ fields below default to 0 when their element is absent. The exporter
        /// writes them for every adapter, wired ones included.
        /// </summary>
        public bool IsWLAN;
        public bool WLAN_Associated;
        public int WLAN_RSSI;
        public int WLAN_SignalStrength;
        public double WLAN_Frequency;
        public int WLAN_Channel;
        public int WLAN_AntennaCount;
        public int WLAN_RxAntennaSelected;
        public int WLAN_TxAntennaSelected;
        public int WLAN_TransmittedFragmentCount;
        public int WLAN_MulticastTransmittedFrameCount;
        public int WLAN_FailedCount;
        public int WLAN_RetryCount;
        public int WLAN_MultipleRetryCount;
        public int WLAN_RtsSuccessCount;
        public int WLAN_RtsFailureCount;
        public int WLAN_AckFailureCount;
        public int WLAN_FrameDuplicateCount;
        public int WLAN_ReceivedFragmentCount;
        public int WLAN_MulticastReceivedFrameCount;
        public int WLAN_FcsErrorCount;
        /// <summary>
        /// The WLAN_ strings start as "", so an absent element gives an empty escaped attribute in
        /// the adapter row instead of a null.
        /// </summary>
        public string WLAN_AuthenticationMode = "";
        public string WLAN_EncryptionMode = "";
        public string WLAN_ApMacAddress = "";
        public string WLAN_SSID = "";
        public string WLAN_NetworkType = "";
        public string WLAN_OperatingMode = "";
        public string WLAN_PowerMode = "";
    }

    [Serializable()]
    public class GetAdaptersMethod : NetworkingMethod
    {
        public Adapter[] Results;
    }

    /// <summary>
    /// Every field is an int. A missing element leaves it 0, and non-integer text makes the whole
    /// ReadAdapterInfo call fail and return null.
    /// </summary>
    [Serializable()]
    public class AdapterDetails
    {
        public int S24_ORD_STAT_TX_BEACON;
        public int S24_ORD_STAT_TX_TOTAL_BYTES;
        public int S24_ORD_STAT_TX_RETRIES;
        public int S24_ORD_STAT_TX_RETRIES1;
        public int S24_ORD_STAT_TX_RETRIES2;
        public int S24_ORD_STAT_TX_FAILURES;
        public int S24_ORD_STAT_TX_ERR_ACK_CRC;
        public int S24_ORD_STAT_TX_RETRY_THRESHOLD;
        public int S24_ORD_STAT_RX_HOST;
        public int S24_ORD_STAT_RX_BEACON;
        public int S24_ORD_STAT_RX_TOTAL_BYTES;
        public int S24_ORD_STAT_RX_ERR_CRC;
        public int S24_ORD_STAT_RX_ERR_CRC1;
        public int S24_ORD_STAT_RX_ERR_CRC2;
        public int S24_ORD_STAT_RX_BAD_SSID;
        public int S24_ORD_STAT_RX_BAD_STATION_ID;
        public int S24_ORD_STAT_PERCENT_MISSED_BEACONS;
        public int S24_ORD_STAT_PERCENT_RETRIES;
        public int S24_ORD_STAT_PERCENT_CRC_ERRORS;
        public int S24_ORD_STAT_AP_ASSOCIATIONS;
        public int S24_ORD_STAT_RSSI_PEAK;
        public int S24_ORD_STAT_ASSOC_CAUSE2;
        public int S24_ORD_STAT_POWER_MODE;
        public int S24_ORD_STAT_COUNTRY_CODE;
        public int S24_ORD_STAT_BEACON_INTERVAL;
        public int S24_ORD_STAT_DTIM_PERIOD;
        public int S24_ORD_ASSOC_TABLE_COUNT;
    }

    /// <summary>
    /// Mixes string and int fields. As with AdapterDetails, a non-integer value in an int field
    /// fails deserialization of the entire array.
    /// </summary>
    [Serializable()]
    public class AdapterInfo
    {
        public string AdapterIpAddress;
        public string AdapterMacAddress;
        public string AdapterBssId;
        public string AdapterEssId;
        public string AdapterFirmwareVersion;
        public int AntennaDiversity;
        public string AssociatedApBssId;
        public string AssociatedApMacAddress;
        public int AssociationStatus;
        public int CardType;
        public int ChannelId;
        public string PreferredBssId;
        public string MandatoryBssId;
        public int RadioLinkSpeed;
        public int PercentMissedBeacons;
        public int PercentTxRetries;
        public int PercentRxCrcErrors;
        public int RxRssi;
        public string DevMfgInfoModel;
        public string DevMfgInfoFirmwareVersion;
        public string DevMfgInfoSerialNumber;
        public int MediaConfigDriverMajor;
        public int MediaConfigDriverMinor;
        public string CountryCodeText;
    }

    /// <summary>
    /// Results here is a single object, not an array as in GetAdaptersMethod.
    /// </summary>
    [Serializable()]
    public class GetAdapterInfoMethod : NetworkingMethod
    {
        public AdapterInfo Results;
    }

    /// <summary>
    /// Results is a single AdapterDetails object, not an array.
    /// </summary>
    [Serializable()]
    public class GetAdapterDetailsMethod : NetworkingMethod
    {
        public AdapterDetails Results;
    }

    /// <summary>
    /// Carries three method results, but only GetAdapters' ErrorCode and Results decide what
    /// LogAdapterInfo sends. Its identifiers feed the device-ID policy, and its IP, MAC and group
    /// go with the post.
    /// </summary>
    [Serializable()]
    public class Sample
    {
        public string DeviceID;
        public string OEMID;
        public string AlternateID;
        public string MacAddress;
        public string IpAddress;
        public string GroupName;
        public DateTime SampleTime;
        public GetAdaptersMethod GetAdapters;
        public GetAdapterInfoMethod GetAdapterInfo;
        public GetAdapterDetailsMethod GetAdapterDetails;
    }
}
