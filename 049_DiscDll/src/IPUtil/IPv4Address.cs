/*
 * An IPv4 address kept as a number in host byte order (192.168.0.1 is 0xC0A80001). The network
 * form (AddressN) is the one Windows keeps in memory and on the wire here: the four bytes in
 * order, read as a little-endian number (192.168.0.1 is 0x0100A8C0).
 */
using System;

namespace IPUtil
{
    public class IPv4Address
    {
        public enum AddressClass { classA, classB, classC, classD, classE }

        private long _addressH;

        public IPv4Address(long addressH)
        {
            AddressH = addressH;
        }

        public IPv4Address(string ip)
        {
            _addressH = Parse(ip).AddressH;
        }

        public long AddressH
        {
            get { return _addressH; }
            set { _addressH = value & 0xffffffffL; }
        }

        public long AddressN
        {
            get { return Swap(_addressH); }
        }

        public static IPv4Address GetH(long addressH)
        {
            return new IPv4Address(addressH);
        }

        /// <summary>Four dotted decimal parts of 0 to 255 (leading zeros allowed), else FormatException.</summary>
        public static IPv4Address Parse(string ip)
        {
            IPv4Address address;
            if (!TryParse(ip, out address))
                throw new FormatException("not an IPv4 address: " + ip);
            return address;
        }

        public static bool TryParse(string ip, out IPv4Address address)
        {
            address = null;
            if (ip == null)
                return false;
            string[] parts = ip.Trim().Split('.');
            if (parts.Length != 4)
                return false;
            long value = 0;
            foreach (string part in parts)
            {
                int b;
                if (part.Length == 0 || part.Length > 3 || !int.TryParse(part, System.Globalization.NumberStyles.None, null, out b) || b > 255)
                    return false;
                value = (value << 8) | (uint)b;
            }
            address = new IPv4Address(value);
            return true;
        }

        /// <summary>The prefix length of a mask; FormatException when its one bits are not contiguous.</summary>
        public static int GetCIDR(IPv4Address mask)
        {
            long m = mask.AddressH;
            int cidr = 0;
            while (cidr < 32 && (m & (0x80000000L >> cidr)) != 0)
                cidr++;
            if (((m << cidr) & 0xffffffffL) != 0)
                throw new FormatException("not a subnet mask: " + mask);
            return cidr;
        }

        public static long ConvertStringIpToLongIpH(string ip)
        {
            return Parse(ip).AddressH;
        }

        public static long ConvertStringIpToLongIpN(string ip)
        {
            return Parse(ip).AddressN;
        }

        public static string ConvertLongIpToStringIpH(long addressH)
        {
            return GetH(addressH).ToString();
        }

        public static string ConvertLongIpToStringIpN(long addressN)
        {
            return GetH(Swap(addressN)).ToString();
        }

        /// <summary>The class of the first octet: A below 128, B below 192, C below 224, D below 240, else E.</summary>
        public static AddressClass GetAddressClass(string ip)
        {
            long first = Parse(ip).AddressH >> 24;
            if (first < 128) return AddressClass.classA;
            if (first < 192) return AddressClass.classB;
            if (first < 224) return AddressClass.classC;
            if (first < 240) return AddressClass.classD;
            return AddressClass.classE;
        }

        private static long Swap(long value)
        {
            return ((value & 0xff) << 24) | ((value & 0xff00) << 8) | ((value >> 8) & 0xff00) | ((value >> 24) & 0xff);
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}.{2}.{3}", (_addressH >> 24) & 0xff, (_addressH >> 16) & 0xff, (_addressH >> 8) & 0xff, _addressH & 0xff);
        }
    }
}
