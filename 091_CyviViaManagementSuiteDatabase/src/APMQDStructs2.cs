/*
 * Declares the EVENT_HEAL record and the IInventoryHistory interface for COM. EVENT_HEAL uses
 * sequential layout with an ANSI character set, so its fields keep their declared order for COM
 * clients. IInventoryHistory starts a listing with FindFirstInventoryChange, which takes a text
 * clause, and continues it with FindNextInventoryChange while that returns true.
 */
using System;
using System.Runtime.InteropServices;

namespace CyviVia.ManagementSuite.Database
{

    [ComVisible(true)]
    [Guid("CF8EB321-61F5-40be-B564-4937A217E3D8")]
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EVENT_HEAL
    {
        public int tag; // tag - 32 bit unsigned integer, specifies event type
        public short length; // length
        public short eventCode; // event code
        public int systemError; // windows 32 bit error
        public int eventTime;  // event log time stamp
        public int aiFailureCode; // failure code
        public string szDeviceId;  // device id
        public string szCommandLine;  // the command line being performed
        public string szPackageName;  // the package name
        public string szPackageSource;  // the package source directory
    }

    [ComVisible(true)]
    [Guid("422C1FBB-2060-47cb-BA4B-C1D743307BE8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IInventoryHistory
    {
        bool FindFirstInventoryChange(string inClause, out INVENTORY_HISTORY_DATA invData);

        bool FindNextInventoryChange(out INVENTORY_HISTORY_DATA invData);
    }
}
