/*
 * Defines the XML shape read by ReadAccessPointInfo. A Sample holds the identifiers, the time and
 * one GetAccessPointsMethod, whose ErrorCode gates export and whose Results become rows.
 */
using System;
using System.Xml.Serialization;

namespace PelmeVio.AccessPointInfoDataTypes
{
    [Serializable()]
    public abstract class NetworkingMethod
    {
        public string MethodName;
        public int ErrorCode;
        public string ErrorMessage;
    }

    [Serializable()]
    public class AccessPoint
    {
        /// <summary>
        /// These string fields start as "", so XmlSerializer leaves them empty rather than null
        /// when the element is absent.
        /// </summary>
        public string MacAddress = "";
        public string SSID = "";
        public bool WepRequired;
        public int RSSI;
        public int SignalStrength;
        public string NetworkType = "";
        public double Frequency;
        public int Channel;
        public string OperatingMode = "";
    }

    [Serializable()]
    public class GetAccessPointsMethod : NetworkingMethod
    {
        public AccessPoint[] Results;
    }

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

        public GetAccessPointsMethod GetAccessPoints;
    }
}
