/*
 * The selectors the group and node stores take: how a condition compares (WHERE equal, LIKE a
 * prefix, MYMODE any column), which tree field a search looks at, which column finds a node, and
 * the operation a node list is handed for. OsDetectionType's flags say how a domain scan finds a
 * computer's OS. OsTypes names the OS text of a device nothing identified.
 */
using System;

namespace _DiscDll
{
    public enum SEL_MODE { WHERE, LIKE, MYMODE }

    public enum SRCH_CON { ID, NAME }

    public enum DGOPER_CONDITIONS { GROUPID }

    public enum DBOPER { DELETE, DELETECHILDTREE }

    public enum UNMANAGEDNODES_CONDITIONS { MACADDRESS, HOSTNAME, IPADDRESS }

    public enum QUERY_INVENTORY_CONDITIONS { MACADDRESS, HOSTNAME }

    [Flags]
    public enum OsDetectionType { None = 0, DomainBased = 1, FingerprintBased = 2 }

    public class OsTypes
    {
        public const string Unknown = "Unknown";
    }

    /// <summary>A row of the unmanaged-node list: its UNMANAGEDNODES_IDN.</summary>
    public class UnmanagedDevice
    {
        public int DbId;
    }
}
