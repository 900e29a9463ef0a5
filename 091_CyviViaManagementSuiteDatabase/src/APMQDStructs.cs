/*
 * Declares COM-visible records and the dual IDbApi interface. The structs use sequential layout
 * with strings marshaled as BSTRs, so field order is the order COM clients see. IDbApi sets the
 * current PXE representatives from an int array and lists available and current ones through
 * FindFirst/FindNext pairs that return PxeHoldingQueueServer records. It also creates a database
 * from a connection string, core name, XML file and rollup flag.
 */
using System.Runtime.InteropServices;
using System;

namespace CyviVia.ManagementSuite.Database
{

    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential)]
    public struct BoundAdapterAddress
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string ipAddress;
        [MarshalAs(UnmanagedType.BStr)]
        public string subnetMask;
        [MarshalAs(UnmanagedType.BStr)]
        public string macAddress;
    }


    [ComVisible(true)]
    [Guid("4BE8B9A9-22FD-4579-8031-4C5F6FD9BC8B")]
    [StructLayout(LayoutKind.Sequential)]
    public struct DISCOVERY_DATA
    {
        public int objid;
        public uint dwInfoMask;             // Discovery Flags
        [MarshalAs(UnmanagedType.BStr)]
        public string szDeviceID;
        [MarshalAs(UnmanagedType.BStr)]
        public string szIP;
    }


    [Guid("E0B1661E-45E5-43b8-942B-022BB4334E10")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDbApi
    {
        bool SetCurrentPxeReps(int[] servers);
        void ResetHoldingQueueStatus(int computerIdn);
        bool FindFirstAvailablePxeRep(out PxeHoldingQueueServer hq);
        bool FindNextAvailablePxeRep(out PxeHoldingQueueServer hq);
        bool FindFirstCurrentPxeRep(out PxeHoldingQueueServer hq);
        bool FindNextCurrentPxeRep(out PxeHoldingQueueServer hq);

        void CreateDatabase(string connection, string coreName, string xmlFile, bool isRollup);
    }



}
