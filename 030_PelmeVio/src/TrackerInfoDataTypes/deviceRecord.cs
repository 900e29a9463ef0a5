/*
 * Holds one device's tracking details as read by ReadFileInfo: identity, network addresses, ports,
 * locale and code pages, up to four network interfaces and ten free user fields. Only values
 * present in the input are set, and the rest keep their defaults.
 */
using System;

namespace PelmeVio.TrackerInfoDataTypes
{
    [Serializable]
    public class deviceRecord
    {
        /// <summary>
        /// Replaced by "UNKNOWN" when absent, as is deviceName.
        /// </summary>
        public string deviceId;
        public string deviceName;
        public string hostName;
        public string hostIpAddress;
        public string ipAddress;
        /// <summary>
        /// Ports, locale and code pages are int, so absent elements leave 0 and non-numeric text
        /// fails the whole read.
        /// </summary>
        public int port;
        public int sslport;
        public string macAddress;
        public string phoneNumber;
        public string mfgModel;
        public string smsId;
        public string alternateId;
        public int localeId;
        public int ansiCodePage;
        public int oemCodePage;
        public string clientVersion;

        public string nic1_type;
        public string nic1_Name;
        public string nic1_Description;
        public string nic1_IpAddress;
        public string nic1_HwAddress;

        public string nic2_type;
        public string nic2_Name;
        public string nic2_Description;
        public string nic2_IpAddress;
        public string nic2_HwAddress;

        public string nic3_type;
        public string nic3_Name;
        public string nic3_Description;
        public string nic3_IpAddress;
        public string nic3_HwAddress;

        public string nic4_type;
        public string nic4_Name;
        public string nic4_Description;
        public string nic4_IpAddress;
        public string nic4_HwAddress;

        /// <summary>
        /// Both timestamps are set to local time at reading and are never taken from the input.
        /// </summary>
        public DateTime createdDateTime;
        public DateTime lastUpdatedDateTime;

        public string userField1;
        public string userField2;
        public string userField3;
        public string userField4;
        public string userField5;
        public string userField6;
        public string userField7;
        public string userField8;
        public string userField9;
        public string userField10;
    }
}
