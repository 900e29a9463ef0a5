/*
 * Holds shared constants and status values for the discovery engine. These are integer codes for
 * scan stages and scan operations, a status object whose fields feed the progress display, and the
 * string tags that ScanController.CompareIpRange returns to describe how two IP ranges relate.
 */
namespace _DiscDll
{
    /// <summary>
    /// Class to store the scan operation in nodeDiscovery
    /// </summary>
    public class SS_IDX
    {
        /// <summary>
        /// Most stages have two consecutive codes, an even one and the odd one after it, while 14
        /// and 15 are two separate stages; numbers between the listed values are not assigned in
        /// this class.
        /// </summary>
        public const int SS_IDX_SCANNING_NETWORK_0 = 0;
        public const int SS_IDX_SCANNING_NETWORK_1 = 1;
        public const int SS_IDX_NETBIOS_2 = 2;
        public const int SS_IDX_NETBIOS_3 = 3;
        public const int SS_IDX_CBADISCOVERY_4 = 4;
        public const int SS_IDX_CBADISCOVERY_5 = 5;
        public const int SS_IDX_OS_DETECTING_12 = 12;
        public const int SS_IDX_OS_DETECTING_13 = 13;
        public const int SS_IDX_UPDATE_DB_14 = 14;
        public const int SS_IDX_SCAN_COMPLETE_15 = 15;
        public const int SS_IDX_LDAP_18 = 18;
        public const int SS_IDX_LDAP_19 = 19;
        public const int SS_IDX_NT_DOMAIN_20 = 20;
        public const int SS_IDX_NT_DOMAIN_21 = 21;
        public const int SS_IDX_SCANNING_IPMI_22 = 22;
        public const int SS_IDX_SCANNING_IPMI_23 = 23;
        public const int SS_IDX_SCANNING_AMT_26 = 26;
        public const int SS_IDX_SCANNING_AMT_27 = 27;
        public const int SS_IDX_SCANNING_SNMP_28 = 28;
        public const int SS_IDX_SCANNING_SNMP_29 = 29;
        public const int SS_IDX_SCANNING_VH_30 = 30;
        public const int SS_IDX_SCANNING_VH_31 = 31;
    }
    /// <summary>
    /// Class to store the scan operation
    /// </summary>
    public class SCANOPER
    {
        public const int SCANOPER_NONE = 0;
        /// <summary>
        /// FIRST shares the value 1 with PINGSWEEP and LAST is one above UPDATEDB, so a loop from
        /// FIRST while below LAST visits every operation from 1 to 12 exactly once; NONE and DONE
        /// fall outside that span.
        /// </summary>
        public const int SCANOPER_FIRST = 1;
        public const int SCANOPER_PINGSWEEP = 1;
        public const int SCANOPER_NETBIOS = 2;
        public const int SCANOPER_SNMP_FP = 3;
        public const int SCANOPER_NMAP_FP = 4;
        public const int SCANOPER_SNMP = 5;
        public const int SCANOPER_NTDM = 6;
        public const int SCANOPER_LDAP = 7;
        public const int SCANOPER_CBA = 8;
        public const int SCANOPER_IPMI = 9;
        public const int SCANOPER_AMT = 10;
        public const int SCANOPER_VH = 11;
        public const int SCANOPER_UPDATEDB = 12;
        public const int SCANOPER_LAST = 13;
        public const int SCANOPER_DONE = 14;
    }
    /// <summary>
    /// Class to store the status parameter
    /// </summary>
    public class STATUS_para
    {
        /// <summary>
        /// The default progress bar runs from 0 to 100 in steps of 3.
        /// </summary>
        public int nProgressBarMin = 0;
        public int nProgressBarMax = 100;
        public int nProgressBarStep = 3;
        /// <summary>
        /// Counters and the current IP are kept as strings so they can be shown as they are, and
        /// the status text is loaded from resources when the object is created.
        /// </summary>
        public string strCurrentsubnet = "0";
        public string strCurrentScanningIP = "---.---.---.---";
        public string strMachninesfound = "0";
        public string strUnmanagedAdded = "0";
        public string strUnmanagedUpdated = "0";
        public string strNetworkscanstatus = Resources.GetString("scanstatus_0");
        public string strUnmanageable = "0";
    }
    /// <summary>
    /// Class to store the result of comparing 2 range of IP
    /// </summary>
    public class IPDiffer
    {
        /// <summary>
        /// Callers compare CompareIpRange results against these tags with ==, so each tag's text
        /// must stay distinct from the others.
        /// </summary>
        public const string A_WITH_B = "AwithB";
        public const string A_OUT_B = "AoutB";
        public const string A_IN_B = "AinB";
        public const string A_OVER_B = "AoverB";
        public const string A_EQUAL_B = "A=B";
    }
}
