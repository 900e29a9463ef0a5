/*
 * Builds a pcap filter of "net a.b.c.d/n" terms joined by " or " that covers an inclusive IPv4
 * range. The text overload splits on '-' and packs each end into a UInt32, and the numeric
 * overload covers the range with aligned CIDR blocks.
 */
using System;
using System.Net;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    class IPAddrRange
    {
        internal static bool ParseIpv4Address(string str, ref UInt32 address)
        {
            System.Net.IPAddress ipaddr = System.Net.IPAddress.Parse(str);
            Byte[] octets = ipaddr.GetAddressBytes();
            address = (((UInt32)octets[0]) << 24) | (((UInt32)octets[1]) << 16)
                | (((UInt32)octets[2]) << 8) | octets[3];
            return true;
        }

        internal static string Ipv4AddressToStr(UInt32 address)
        {
            return string.Format("{0}.{1}.{2}.{3}", 
                (address & 0xFF000000) >> 24,
                (address & 0x00FF0000) >> 16,
                (address & 0x0000FF00) >> 8,
                (address & 0x000000FF));
        }

        /// <summary>
        /// Create a pcap-style subnet expr from a range of IP addrs
        /// </summary>
        /// <param name="RangeExpr">
        /// Input expression of the form "192.168.0.1 - 192.168.0.2".  Note that 
        /// the spaces are required.
        /// </param>
        /// <param name="Prefix"></param>
        /// <returns></returns>
        public static string Ipv4SubnetFromRange(string RangeExpr, string Prefix)
        {
            UInt32 from = 0;
            UInt32 to = 0;

            string[] args = RangeExpr.Split('-');
            if (args.Length != 2
                || !ParseIpv4Address(args[0], ref from)
                || !ParseIpv4Address(args[1], ref to))
            {
                return "";
            }

            return Ipv4SubnetFromRange(from, to, Prefix);
        }

        public static string Ipv4SubnetFromRange(UInt32 from, UInt32 to, string prefix)
        {
            string filter = "";

            // Prefix lengths are tried shortest first, so the first match is the largest block
            // that starts at from and ends within to.
            for (int i = 0; i <= 32; ++i)
            {
                // C# keeps only five bits of a shift count, so shifting by 32 would give all ones
                // instead of zero.
                UInt32 mask = (UInt32)((i == 0) ? 0 : ~0 << (32 - i));
                if ((from & mask) >= from && ((from & mask) | ~mask) <= to)
                {
                    if (filter != "")
                        filter += " or ";
                    if (prefix != "")
                        filter += prefix + " ";
                    filter += string.Format("net {0}/{1}",
                        Ipv4AddressToStr(from & mask), i);

                    if (((from & mask) | ~mask) == to)
                        break;
                    from = ((from & mask) | ~mask) + 1;
                    // After ++i this restarts at /0 for the next uncovered address.
                    i = -1;
                    continue;
                }
            }

            // The result is empty when from exceeds to, since even /32 fails.
            return filter;
        }
    }
}
