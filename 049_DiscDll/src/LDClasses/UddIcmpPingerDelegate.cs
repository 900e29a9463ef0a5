/*
 * The answer an IcmpPinger hands its caller: the address pinged, the ping's status and the round
 * trip in milliseconds (IcmpPinger.timedOut when none came back).
 */
using System.Net.NetworkInformation;

namespace CyviVia.LDClasses
{
    public delegate void UddIcmpPingerDelegate(IPUtil.IPv4Address target, IPStatus status, uint roundTripTimeMS);
}
