/*
 * The callbacks the discovery's scanners and stores raise, and Cancelable, through which a scanner
 * puts its stop routine on the dialog's cancel event (a delegate field handed by reference, so
 * that the routine can take itself off again).
 */
using System;

namespace _DiscDll
{
    public delegate void CancelScanHandler(ref CancelScanHandler theCancelEvent);

    public interface Cancelable
    {
        void AddCancelHandler(ref CancelScanHandler theCancelEvent, CancelScanHandler aHandlerRoutine);
        void RemoveCancelHandler(ref CancelScanHandler theCancelEvent, CancelScanHandler aHandlerRoutine);
    }

    public delegate void ScanOverEventHandler(object sender, EventArgs e, _DiscMainWnd discMainWnd);
    public delegate void SNMPDiscoveryEventHandler(object sender, EventArgs e, SNMPDiscovery snmpDiscovery);
    public delegate void cbadiscoveryEventHandler(object sender, EventArgs e, CBADiscovery cbaDiscovery);
    public delegate void DomainEventHandler(object sender, DomainEventArgs e);
    public delegate void osEventHandler(object sender, EventArgs e, OsDetection osDetection);
    public delegate void dnsEventHandler(object sender, EventArgs e, DnsResolve dnsResolve);
    public delegate void DBOperOverEventHandler(object sender, EventArgs e, UNMANAGEDNODES_DATA unmanaged);
}

namespace NetBIOSUtils
{
    public delegate void ScanFinishedEventHandler(object sender, EventArgs e, CNetBIOSUtils netbios);
}
