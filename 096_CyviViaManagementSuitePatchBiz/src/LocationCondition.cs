/*
 * Defines network location conditions for agent behaviors: a single IP address or an IP range,
 * both deriving from LocationCondition so they serialize polymorphically. The XmlInclude list also
 * names a Subnet type. Each subclass reports its ConditionType and a display Value. IPRange also
 * validates its ends: IsValidRange parses the start address, then the end address, which is
 * checked against octets the start step stored in shared fields, and finally compares the two
 * addresses when the subnet mask covers all four bytes.
 */
#region using

using System;
using System.Net;
using System.Xml.Serialization;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz
{
    #region ConditionType enum

    /// <summary>
    /// Summary description for Supersedence.
    /// </summary>
    public enum ConditionType
    {
        IPAddress,
        IPRange,
        SubNet,
        /// <summary>
        /// Unknown is the value the base LocationCondition reports.
        /// </summary>
        Unknown,
    }

    #endregion
}

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    #region class
    /// <summary>
    /// XmlInclude lets a member typed as LocationCondition be written and read back as any listed
    /// subclass, with the concrete type recorded in the XML.
    /// </summary>
    [XmlInclude(typeof(Subnet))]
    [XmlInclude(typeof(IPAddress))]
    [XmlInclude(typeof(IPRange))]
    public class LocationCondition
    {
        #region Events Handler

        /// <summary>
        /// The base class reports Unknown and a localized unknown text; the subclasses override
        /// both.
        /// </summary>
        public virtual ConditionType Type
        {
            get { return ConditionType.Unknown; }
        }

        public virtual string Value
        {
            get { return PatchResources.GetString("LocationCondition.Value.Unknown"); }
        }

        #endregion

        #region Helper methods

        protected static uint IPToUInt(string ipAddress)
        {
            uint number = 0;

            string[] sIPAddressParts = ipAddress.Split('.');
            if (sIPAddressParts.Length == 4)
            {
                for (int j = 0; j < 4; j++)
                {
                    number = ((number << 8) | uint.Parse(sIPAddressParts[j]));
                }
            }
            return number;
        }

        /// <summary>
        /// Passes the number's decimal text to System.Net.IPAddress.Parse and returns the formatted
        /// address. Any parse failure returns the exception message instead, so the result is not
        /// always an address.
        /// </summary>
        protected static string LongToIP(long ipAddress)
        {
            try
            {
                // Fully qualified because this namespace declares its own IPAddress class.
                System.Net.IPAddress ipaddr = System.Net.IPAddress.Parse(ipAddress.ToString());
                return ipaddr.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }

    #endregion class

    #region IPAddress

    /// <summary>
    /// Summary description for Supersedence.
    /// </summary>
    public class IPAddress : LocationCondition
    {
        #region Members variables

        private string _address;

        #endregion

        #region Events Handler

        /// <summary>
        /// Serialized as an XML attribute; Value returns the same text unchanged.
        /// </summary>
        [XmlAttribute]
        public string Address
        {
            get { return _address; }
            set { _address = value; }
        }
        #endregion

        #region contructors

        IPAddress()
        {
        }

        /// <summary>
        /// Stores the address text as given, without validation.
        /// </summary>
        public IPAddress(string address)
        {
            _address = address;
        }
        #endregion contructors

        #region Logic methods

        public override ConditionType Type
        {
            get { return ConditionType.IPAddress; }
        }

        public override string Value
        {
            get { return _address; }
        }
        #endregion Logic methods
    }

    #endregion IPAddress

    #region IPRange

    /// <summary>
    /// Summary description for Supersedence.
    /// </summary>
    public class IPRange : LocationCondition
    {
        #region Members variables

        /// <summary>
        /// Number of octets in an IPv4 address, used for every split-length check.
        /// </summary>
        private static readonly int BYTEOFIP = 4;
        /// <summary>
        /// Count of leading octets that must equal startIPaddressOfsubnet exactly; the octet after
        /// them is range-checked. With its initial value 0 the match loop is skipped, and the first
        /// octet is the one range-checked.
        /// </summary>
        private int nByteOfnetwordId = 0;
        private string _start;
        private string _end;
        private string strSubnetmask = "255.255.255.0";
        /// <summary>
        /// Per-position bounds for the range-checked octet: startIPaddressOfsubnet is the lower
        /// bound and endIPaddressOfsubnet the upper bound.
        /// </summary>
        private byte[] startIPaddressOfsubnet = new byte[4];
        private byte[] endIPaddressOfsubnet = new byte[] { 255, 255, 255, 255 };
        /// <summary>
        /// Parsed octets of the start and end addresses checked last. IsValidEndingIP reads
        /// startIPaddressOfsubnetx, so the start must be checked first.
        /// </summary>
        private byte[] startIPaddressOfsubnetx = new byte[4];
        private byte[] endIPaddressOfsubnetx = new byte[4];
        private byte[] startIPaddressOfsubnetxbak = new byte[4];
        private byte[] endIPaddressOfsubnetxbak = new byte[4];
        #endregion

        #region Events Handler

        [XmlAttribute]
        public string StartAddress
        {
            get { return _start; }
            set { _start = value; }
        }

        [XmlAttribute]
        public string EndAddress
        {
            get { return _end; }
            set { _end = value; }
        }

        #endregion

        #region contructors

        IPRange()
        {
        }

        /// <summary>
        /// Supersedence that checks if a IP address is within a range
        /// </summary>
        /// <param name="start">Start of the range</param>
        /// <param name="end">End of the range</param>
        public IPRange(string start, string end)
        {
            // Stores both ends as given; nothing is validated until IsValidRange runs.
            _start = start;
            _end = end;
        }
        #endregion

        #region Logic methods

        public override ConditionType Type
        {
            get { return ConditionType.IPRange; }
        }

        public override string Value
        {
            get { return StartAddress + " - " + EndAddress; }
        }

        /// <summary>
        /// Returns false instead of throwing. A wrong part count, a non-numeric or above-255 octet
        /// rejected by Convert.ToByte, or a failed bound check each raise an exception that the
        /// catch turns into false.
        /// </summary>
        private bool IsValidStartingIP(string startip)
        {
            startip = startip.Trim();
            bool result = true;
            try
            {
                char[] separators = new char[] { '.' };
                string[] stringarray = startip.Split(separators);
                if (stringarray.Length != BYTEOFIP)
                {
                    throw new Exception();
                }
                else
                {
                    // Fills startIPaddressOfsubnetx, which IsValidEndingIP later compares against.
                    startIPaddressOfsubnetx[0] = System.Convert.ToByte(stringarray[0], 10);
                    startIPaddressOfsubnetx[1] = System.Convert.ToByte(stringarray[1], 10);
                    startIPaddressOfsubnetx[2] = System.Convert.ToByte(stringarray[2], 10);
                    startIPaddressOfsubnetx[3] = System.Convert.ToByte(stringarray[3], 10);

                    //Is used later to check if compared with ip and not ip0
                    startIPaddressOfsubnetxbak[0] = System.Convert.ToByte(stringarray[0], 10);
                    startIPaddressOfsubnetxbak[1] = System.Convert.ToByte(stringarray[1], 10);
                    startIPaddressOfsubnetxbak[2] = System.Convert.ToByte(stringarray[2], 10);
                    startIPaddressOfsubnetxbak[3] = System.Convert.ToByte(stringarray[3], 10);

                    int i = 0;
                    // The leading network octets must equal startIPaddressOfsubnet exactly; the
                    // loop leaves i at the first octet to range-check.
                    for (i = 0; i < nByteOfnetwordId; i++)
                    {
                        if (startIPaddressOfsubnetx[i] != startIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                    }
                    // The octet at i must lie between startIPaddressOfsubnet[i] and
                    // endIPaddressOfsubnet[i], both inclusive.
                    if (i < BYTEOFIP)
                    {
                        if (startIPaddressOfsubnetx[i] < startIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                        if (startIPaddressOfsubnetx[i] > endIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Same parsing and bounds as the start check, plus the end's octet at the checked position
        /// must not be below the start's octet at that position.
        /// </summary>
        private bool IsValidEndingIP(string endip)
        {
            endip = endip.Trim();
            bool result = true;
            try
            {
                char[] separators = new char[] { '.' };
                string[] stringarray = endip.Split(separators);
                if (stringarray.Length != BYTEOFIP)
                {
                    throw new Exception();
                }
                else
                {
                    endIPaddressOfsubnetx[0] = System.Convert.ToByte(stringarray[0], 10);
                    endIPaddressOfsubnetx[1] = System.Convert.ToByte(stringarray[1], 10);
                    endIPaddressOfsubnetx[2] = System.Convert.ToByte(stringarray[2], 10);
                    endIPaddressOfsubnetx[3] = System.Convert.ToByte(stringarray[3], 10);

                    //Is used later to check if compared with ip and not ip0
                    endIPaddressOfsubnetxbak[0] = System.Convert.ToByte(stringarray[0], 10);
                    endIPaddressOfsubnetxbak[1] = System.Convert.ToByte(stringarray[1], 10);
                    endIPaddressOfsubnetxbak[2] = System.Convert.ToByte(stringarray[2], 10);
                    endIPaddressOfsubnetxbak[3] = System.Convert.ToByte(stringarray[3], 10);

                    int i = 0;
                    for (i = 0; i < nByteOfnetwordId; i++)
                    {
                        if (endIPaddressOfsubnetx[i] != startIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                    }
                    if (i < BYTEOFIP)
                    {
                        if (endIPaddressOfsubnetx[i] < startIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                        // Uses the start octets stored by IsValidStartingIP. Called alone, this
                        // compares against whatever those fields last held, which is zeros at
                        // first.
                        if (endIPaddressOfsubnetx[i] < startIPaddressOfsubnetx[i])
                        {
                            throw new Exception();
                        }
                        if (endIPaddressOfsubnetx[i] > endIPaddressOfsubnet[i])
                        {
                            throw new Exception();
                        }
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Valid only when both ends pass their checks. The start is checked first because the end
        /// check depends on it.
        /// </summary>
        public bool IsValidRange()
        {
            // A null StartAddress or EndAddress makes Trim throw a NullReferenceException.
            string startip = _start.Trim();
            string endip = _end.Trim();
            bool result = true;
            bool isvalidstartip = false;
            bool isvalidendip = false;
            bool isnotequal = true;
            isvalidstartip = IsValidStartingIP(startip);
            isvalidendip = IsValidEndingIP(endip);
            //if ip0 = ip1 "warning"
            int nOnesofmask = GetSubnetmaskOnes(strSubnetmask) / 8;
            if (nOnesofmask == BYTEOFIP)
            {
                // The value from isEqual becomes the final result when both ends are valid, so
                // with a four-byte mask the range passes only when both ends are the same address.
                isnotequal = isEqual(startip, endip);
            }
            result = ((!isvalidstartip) || (!isvalidendip)) ? false : isnotequal;
            return result;
        }

        private int GetSubnetmaskOnes(string ipaddressmask)
        {
            ipaddressmask = ipaddressmask.Trim();
            int result = 0;
            try
            {
                char[] separators = new char[] { '.' };
                string[] stringarray = ipaddressmask.Split(separators);
                if (stringarray.Length != 4)
                {
                    throw new Exception();
                }
                else
                {
                    uint nresult = 0;
                    uint[] ipa = new uint[4];
                    ipa[0] = System.Convert.ToUInt32(stringarray[0], 10);
                    ipa[1] = System.Convert.ToUInt32(stringarray[1], 10);
                    ipa[2] = System.Convert.ToUInt32(stringarray[2], 10);
                    ipa[3] = System.Convert.ToUInt32(stringarray[3], 10);
                    nresult |= (ipa[0] << 24) & 0xff000000;
                    nresult |= (ipa[1] << 16) & 0x00ff0000;
                    nresult |= (ipa[2] << 8) & 0x0000ff00;
                    nresult |= (ipa[3] & 0x000000ff);
                    // Convert.ToString with base 2 drops leading zeros, so only the digits from
                    // the highest set bit onward are scanned.
                    string binaryformat = System.Convert.ToString((long)nresult, 2);
                    int sizeofbf = binaryformat.Length;
                    bool fromzero = false;
                    int nbits = 0;

                    for (int i = 0; i < sizeofbf; i++)
                    {
                        char schar = binaryformat[i];
                        if (schar == '1')
                        {
                            if (fromzero == true)
                            {
                                throw new Exception();
                            }
                        }
                        if (schar == '1')
                        {
                            result++;
                        }
                        if (schar == '0')
                        {
                            nbits++;
                        }
                    }
                }
            }
            catch
            {
                result = 0;
            }
            return result;
        }

        private bool isEqual(string ipaddress1, string ipaddress2)
        {
            ipaddress1 = ipaddress1.Trim();
            ipaddress2 = ipaddress2.Trim();

            bool result = true;


            char[] separators = new char[] { '.' };
            string[] stringarray1 = ipaddress1.Split(separators);
            string[] stringarray2 = ipaddress2.Split(separators);
            if (stringarray1.Length != BYTEOFIP)
            {
                return false;
            }
            if (stringarray2.Length != BYTEOFIP)
            {
                return false;
            }

            try
            {
                for (int i = 0; i < BYTEOFIP; i++)
                {
                    string s1 = stringarray1[i];
                    string s2 = stringarray2[i];
                    byte b1 = 0;
                    byte b2 = 0;
                    b1 = System.Convert.ToByte(s1, 10);
                    b2 = System.Convert.ToByte(s2, 10);
                    if (b1 != b2)
                    {
                        throw new Exception();
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
        #endregion Logic methods
    }

    #endregion IPRange
}
