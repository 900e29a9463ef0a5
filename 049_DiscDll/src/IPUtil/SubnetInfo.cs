/********************
 * 
 * SubnetInfo Class
 * 
 *******************/

using System;
using INIReaderAPI;

namespace IPUtil
{
    /// <summary>
    /// SubnetInfo class
    /// 
    /// This class encapsulates the few details of dealing with an IPaddress subnet that are 
    /// important in the discovery process:
    ///     IP Address - IP address of the discover agent itself
    ///     Subnet Mask - standard subnet mask values
    ///     Starting/ending address - range of IP addresses
    ///     
    /// The discovery scan initializes this class once with a starting address and subnet mask,
    /// thereby establishing the whole subnet range to be scanned (not all IP addres in the 
    /// subnet may be addressable, as these are determined by the value of the subnet mask.)
    /// 
    /// The SubnetInfo class also is used for:
    /// * scanning a range of adddressable ip addresses by generating the "next" ip address within
    ///   a specific subnet
    /// * testing if a given IP Address is within a specific subnet
    /// * formatting and unfomatting its contents for streaming
    /// 
    /// </summary>
    public class subnetInfo : Common
    {
        /// <summary>
        /// This is the subnet's lowest (network) address in host byte order. InitializeMinMax sets
        /// it once, from the sample address and the mask.
        /// </summary>
        private long _minIP;    // subnetmask applied to a known subnet ip address 
        /// <summary>
        /// This is the broadcast address in host byte order: the sample address with every host bit
        /// set. GetNextAddress stops before it, and isBroadcastIpAddressOrReservedIP reports it.
        /// </summary>
        private long _maxIP;    // subnetmask applied to a known subnet ip address 

        #region properties - string versions
        /// <summary>
        /// FormatElement packs these dotted-text forms and isEqual compares them, so two objects
        /// count as equal exactly when these strings match.
        /// </summary>
        public string strStartingIP { get { return startingIP.ToString(); } }
        public string strEndingIP { get { return endingIP.ToString(); } }
        public string strSubnetMask { get { return subnetMask.ToString(); } }
        public string strCurrentIP { get { return currentIP.ToString(); } }
        public string strBroadcastAddr { get { return broadcastAddr.ToString(); } }
        #endregion properties - string versions


        #region properties
        // N = netword byte order
        // H = host byte order
        public long lIPAddress { get { return currentIP.AddressN; } }
        public long lSubnetMask { get { return subnetMask.AddressN; } }
        public long lBroadcastAddr { get { return broadcastAddr.AddressN; } }

        // long version of IP Address
        // returns (subnetmask & currentIP) IN HOST BYTE ORDER
        public long MinIpAddrH { get { return _minIP; } }

        // returns (subnetmask & currentIP) IN HOST BYTE ORDER
        public long MaxIpAddrH { get { return _maxIP; } }
        #endregion properties


        // data members

        protected IPv4Address startingIP = new IPv4Address(0);
        protected IPv4Address endingIP = new IPv4Address(0);
        protected IPv4Address subnetMask = new IPv4Address(0);
        protected IPv4Address currentIP = new IPv4Address(0);

        // may be jsut a member, but this pattern allows it to derive from _minIP and _maxIP
        protected IPv4Address broadcastAddr = new IPv4Address(0);



        /// <summary>
        /// Builds the object for a single known address. The mask is validated first, which throws
        /// for a prefix length outside 1 to 32, and the subnet bounds then come from the address
        /// itself. Parse failures reach the caller.
        /// </summary>
        public subnetInfo(string ipaddress, string subnetmask)
        {
            currentIP = IPv4Address.Parse(ipaddress);
            subnetMask = GetAndValidateSubnetMask(subnetmask);

            // The following call initializes both minIP and maxIP;
            // maxIP sets the broadcast address (if the subnetwork were being scanned)
            InitializeMinMax(currentIP, subnetMask);

            // the broadcast address is just the highest (legal) address in the subnetmask join
            broadcastAddr = IPv4Address.GetH(MaxIpAddrH);

            // The scan range collapses to this one address, so isInRange accepts only it.
            this.startingIP = this.endingIP = currentIP;
        }

        public subnetInfo(string startip, string endip, string subnetmask)
        {
            startingIP = IPv4Address.Parse(startip);
            endingIP = IPv4Address.Parse(endip);
            subnetMask = GetAndValidateSubnetMask(subnetmask);

            // throws on failure
            InitializeMinMax(this.startingIP, subnetMask);

            // set empty or unknown values
            this.currentIP = IPv4Address.GetH(0);
            this.broadcastAddr = IPv4Address.GetH(MaxIpAddrH);

            if (startingIP.AddressH > endingIP.AddressH)
                throw new ArgumentOutOfRangeException("Starting IP address and ending IP addresses out of range");

            if (startingIP.AddressH < this.MinIpAddrH)
                throw new ArgumentOutOfRangeException("startingIP", "Starting IP address out of range of defined subnet");

            // For example, a /24 range that asks for an ending address one subnet higher fails
            // here, after the bounds have already been stored.
            if (endingIP.AddressH > this.MaxIpAddrH)
                throw new ArgumentOutOfRangeException("endingIP", "Ending IP address out of range of defined subnet");
        }

        private void InitializeMinMax(IPv4Address sample, IPv4Address mask)
        {
            // Assign HOST byte order conversions

            long lsample = sample.AddressH;
            long lmask = mask.AddressH;

            // minIP -- Label the 0's in the mask according to the sample
            this._minIP = lsample & lmask;

            // maxIP -- label all the 0's in the mast AS 1's (i.e., the unknown parts of the mask)
            this._maxIP = (lsample | (~lmask)) & 0xffffffffL;
        }

        /// <summary>
        /// Create a series of packed string values to be Written
        /// as an element in a larger set
        /// </summary>
        /// <returns></returns>
        public byte[] FormatElement()
        {
            // Four length-prefixed fields go out in a fixed order: current address, mask, start,
            // end. unFormatElement reads them back in that same order, so the two methods must
            // change together.
            byte[] ipaddress = EncodingASCIIGetBytes(this.strCurrentIP);
            byte[] subnetmask = EncodingASCIIGetBytes(this.strSubnetMask);
            byte[] starting = EncodingASCIIGetBytes(this.strStartingIP);
            byte[] ending = EncodingASCIIGetBytes(this.strEndingIP);
            int length = ipaddress.Length + subnetmask.Length + starting.Length + ending.Length;
            byte[] ret = new byte[length];
            int offset = 0;
            ipaddress.CopyTo(ret, offset);
            offset += ipaddress.Length;
            subnetmask.CopyTo(ret, offset);
            offset += subnetmask.Length;
            starting.CopyTo(ret, offset);
            offset += starting.Length;
            ending.CopyTo(ret, offset);
            offset += ending.Length;
            return ret;
        }

        /// <summary>
        /// Reads the four fields starting at offset and leaves offset just past them, so repeated
        /// calls can walk a buffer holding several packed elements. The object is rebuilt through
        /// the range constructor, so the same validation runs and can throw. The current address is
        /// set afterwards because that constructor zeroes it.
        /// </summary>
        public static subnetInfo unFormatElement(byte[] buf, ref int offset)
        {
            string ipaddress = ConvertToString(buf, ref offset);
            string subnetmask = ConvertToString(buf, ref offset);
            string startingip = ConvertToString(buf, ref offset);
            string endingip = ConvertToString(buf, ref offset);

            subnetInfo subnet = new subnetInfo(startingip, endingip, subnetmask);
            subnet.currentIP = IPv4Address.Parse(ipaddress);
            return subnet;
        }

        /// <summary>
        /// if all formatted values are equal, return true
        /// </summary>
        /// <param name="subnet"></param>
        /// <returns></returns>
        public bool isEqual(subnetInfo subnet)
        {
            // Comparison stops at the first field that differs. All four text forms must match for
            // the result to be true.
            if (!isEqual(this.strCurrentIP, subnet.strCurrentIP))
                return false;

            if (!isEqual(this.strSubnetMask, subnet.strSubnetMask))
                return false;

            if (!isEqual(this.strStartingIP, subnet.strStartingIP))
                return false;

            if (!isEqual(this.strEndingIP, subnet.strEndingIP))
                return false;

            return true;
        }

        public bool isSameSubnet(subnetInfo subnet)
        {
            try
            {
                // make sure subnetmasks are equal
                if (isEqual(strSubnetMask, subnet.strSubnetMask) == false)
                    return false;

                long lthis_ipaddr = IPv4Address.ConvertStringIpToLongIpN(strCurrentIP);
                long lthis_mask = IPv4Address.ConvertStringIpToLongIpN(strSubnetMask);
                long other_ipaddr = IPv4Address.ConvertStringIpToLongIpN(subnet.strCurrentIP);
                long other_mask = IPv4Address.ConvertStringIpToLongIpN(subnet.strSubnetMask);

                long this_subnet = lthis_ipaddr & lthis_mask;
                long other_subnet = other_ipaddr & other_mask;
                return this_subnet == other_subnet;
            }
            catch { }
            return false;
        }

        public bool isEqual(string left, string right)
        {
            return IPv4Address.Equals(left, right);
        }


        /************************************
         * 
         * Helper methods
         * 
         ***********************************/

        /// <summary>
        /// resets the ip address to the 
        /// starting address
        /// </summary>
        public void ResetScan()
        {
            // pull back one so that the first address can be inremented
            currentIP.AddressH = 0;
        }

        /// <summary>
        /// The purpose of this method is to
        /// 1) increment the ip address
        /// 2) skip over broadcast addresses
        /// 3) return null if out of range
        /// </summary>
        /// <returns>a string ip address, or null when range is complete</returns>
        public string GetNextAddress()
        {
            // pull back an address so that arithmentic will work properly
            long addressH = currentIP.AddressH;
            // If we are out of range of the starting address, reset to starting address
            if (addressH < startingIP.AddressH)
            {
                // New code to support single IP address scan (where starting and end IP are the same and subnetmask = 255.255.255.255)
                if (subnetMask.AddressH == 4294967295)
                {
                    // An all-ones mask makes the subnet a single address, which equals both
                    // bounds, so that address is returned as it is. The next call increments past
                    // the ending address and gets an empty string.
                    currentIP.AddressH = startingIP.AddressH;
                    return currentIP.ToString();
                }
                // End of modification.
                
                // Start from the starting address
                addressH = startingIP.AddressH;
            }
            else // otherwise increment from the current address
                addressH++;

            // handle subnets smaller than 255.255.255.0
            if (addressH <= _minIP)
                ++addressH;

            // update internal address
            currentIP.AddressH = addressH;
            if (addressH <= endingIP.AddressH && addressH < _maxIP)
                return currentIP.ToString();
            else
                return string.Empty;
        }

        #region broadcastip_checks
        /// <summary>
        /// The result is true only for the network or broadcast address of this subnet. Text that
        /// does not parse gives false.
        /// </summary>
        public bool isBroadcastIpAddressOrReservedIP(string ip)
        {
            IPv4Address address;
            if (IPv4Address.TryParse(ip, out address))
            {
                if (address.AddressH == MinIpAddrH || address.AddressH == MaxIpAddrH)
                    return true;
            }
            return false;
        }
        #endregion broadcastip_checks
        #region isInRange
        /// <summary>
        /// Parse the given ip address if possible, and determine if it's
        /// in the range of the given subnet
        /// </summary>
        /// <param name="strIP"></param>
        /// <returns></returns>
        public bool isInRange(string strIP)
        {
            IPv4Address address;
            if (IPv4Address.TryParse(strIP, out address))
            {
                if (this.MinIpAddrH <= address.AddressH && address.AddressH <= this.MaxIpAddrH
                    && this.startingIP.AddressH <= address.AddressH && address.AddressH <= this.endingIP.AddressH)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion isInRange
        #region CIDR
        private static IPv4Address GetAndValidateSubnetMask(string subnetmask)
        {
            // Parse errors reach the caller, so an unreadable mask fails construction before any
            // bound is computed.
            IPv4Address mask = IPv4Address.Parse(subnetmask);

            int cidr = GetCIDR(mask);
            // A prefix length of 0 would make every address part of the subnet, so only 1 to 32 is
            // kept.
            if (cidr < 1 || cidr > 32)
            {
                throw new ArgumentOutOfRangeException();
            }
            return mask;
        }

        public static int GetCIDR(IPv4Address mask)
        {
            return IPv4Address.GetCIDR(mask);
        }

        /// <summary>
        /// checks the subnetmask ipaddress to see if it's valid
        /// </summary>
        /// <param name="ipaddressmask"></param>
        /// <returns></returns>
        public static bool isValidSubnetMask(string ipaddressmask)
        {
            IPv4Address maskParse;
            if (IPv4Address.TryParse(ipaddressmask, out maskParse))
            {
                try
                {
                    int cidr = GetCIDR(maskParse);
                    // Only prefix lengths 1 to 30 pass here, a narrower rule than the
                    // constructors' 1 to 32: a /31 or /32 mask is reported invalid even though a
                    // subnetInfo can be built from it. A FormatException from GetCIDR also counts
                    // as invalid; other exceptions reach the caller.
                    if (cidr > 0 && cidr <= 30)
                    {
                        return true;
                    }
                }
                catch (System.FormatException)
                {

                }
            }
            return false;
        }
        #endregion CIDR
        #region OPTIMIZED_WITH_CIDR
        /// <summary>
        /// Uses the same arithmetic as InitializeMinMax, but works on strings and does not validate
        /// the mask. Host-order bounds match the ordering used by the range checks in this class.
        /// </summary>
        public static void GetSubnetRangeH(string sampleIP, string subnetMask, out long minIP, out long maxIP)
        {
            // Assign HOST byte order conversions

            long lsample = IPv4Address.ConvertStringIpToLongIpH(sampleIP);
            long lmask = IPv4Address.ConvertStringIpToLongIpH(subnetMask);

            // minIP -- Label the 0's in the mask according to the sample
            minIP = lsample & lmask;

            // maxIP -- label all the 0's in the mast AS 1's (i.e., the unknown parts of the mask)
            maxIP = (lsample | (~lmask)) & 0xffffffffL;
        }
        /// <summary>
        /// AND and OR act on each byte on its own, so network order changes only how the bounds are
        /// stored, not which addresses they name.
        /// </summary>
        public static void GetSubnetRangeN(string sampleIP, string subnetMask, out long minIP, out long maxIP)
        {
            long lsample = IPv4Address.ConvertStringIpToLongIpN(sampleIP);
            long lmask = IPv4Address.ConvertStringIpToLongIpN(subnetMask);
            // minIP -- Label the 0's in the mask according to the sample
            minIP = lsample & lmask;
            // maxIP -- label all the 0's in the mast AS 1's (i.e., the unknown parts of the mask)
            maxIP = (lsample | (~lmask)) & 0xffffffffL;
        }
        /// <summary>
        /// Given a starting ipaddress and a subnetmask, reset the ending ip address
        /// so that it doesn't have any values outside of the given subnet
        /// </summary>
        /// <param name="strStartingIP"></param>
        /// <param name="subnetMask"></param>
        /// <param name="strEndingIP"></param>
        /// <returns></returns>
        public static bool AdjustEndingIP(string startingIP, string subnetMask, ref string endingIP)
        {
            try
            {
                // An empty mask leaves the ending address unchanged and returns false.
                if (subnetMask.Length > 0)
                {
                    long nStartingIP = IPv4Address.ConvertStringIpToLongIpH(startingIP);
                    long nEndingIP = IPv4Address.ConvertStringIpToLongIpH(endingIP);
                    long minIP;
                    long maxIP;
                    GetSubnetRangeH(startingIP, subnetMask, out minIP, out maxIP);

                    if (nEndingIP < nStartingIP || nEndingIP > maxIP)
                    {
                        string strMax = IPv4Address.ConvertLongIpToStringIpH(maxIP);
                        endingIP = strMax;
                        return true;
                    }
                }
            }
            catch { }
            // False means nothing was changed, either because the address already fit or because a
            // conversion threw.
            return false;
        }
        #endregion OPTIMIZED_WITH_CIDR
    }

}
