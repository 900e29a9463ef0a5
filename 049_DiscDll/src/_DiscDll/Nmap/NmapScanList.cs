/*
 * Collects IPv4 hosts and CIDR subnets as strings, checking each one on Add before storing it. Add
 * runs a fixed chain of checks: not null, at least seven characters, split on '/', at most two
 * parts, a parseable four-part dotted address, then the prefix length; any failure throws and
 * nothing is added. Accepted items stay in insertion order with exact-text duplicates dropped, and
 * ToString gives them back one per line.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace _DiscDll.Nmap
{
    public class NmapScanList
    {
        #region member data
        private List<string> list;
        #endregion

        #region accessors
        public NmapScanList()
        {
            list = new List<string>();
        }

        public int GetCount() { return list.Count; }
        #endregion

        #region public methods
        public void Add(string anItem)
        {
            AssertNotNull(anItem);
            AssertMinimalIPv4Length(anItem);
            string[] array = GetHostOrNetParts(anItem);
            AssertIsHostOrNet(array);
            AssertIsDottedIPv4(array);
            AssertValidCIDR(array);

            // A duplicate is ignored without an error, so GetCount can stay the same after an Add
            // that did not throw.
            if (IsUniqueItem(anItem))
            {
                list.Add(anItem);
            }
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            foreach(string item in list)
            {
                // Each item, the last one included, is followed by a single \n: two items give
                // "a\nb\n", and an empty list gives an empty string.
                builder.AppendFormat("{0}\n", item);
            }

            return builder.ToString(); 
        }
        #endregion

        #region implementation
        private bool IsUniqueItem(string anItem)
        {
            return !list.Contains(anItem);
        }

        private static void AssertValidCIDR(string[] array)
        {
            if (array.Length == 2) 
            {                
                Int32 iMask = Convert.ToInt32(array[1]);
                if (iMask < 0 || iMask > 32 || iMask == 31)
                    throw new FormatException("parameter doesn't appear to be an IPv4 address");
            }
        }

        private static void AssertIsDottedIPv4(string[] array)
        {
            // IPAddress.Parse throws on text it cannot read; because it also accepts forms with
            // fewer parts, such as 1.2.3, the split below requires exactly four dotted parts.
            System.Net.IPAddress ipAddr = System.Net.IPAddress.Parse(array[0]);
            if(ipAddr == null)
                throw new FormatException("parameter doesn't appear to be an IPv4 address");

            string[] arrDottedPattern = array[0].Split(".".ToCharArray());
            if (arrDottedPattern.Length != 4)
                throw new FormatException("parameter doesn't appear to be an IPv4 address");
        }

        private static void AssertIsHostOrNet(string[] array)
        {
            if (array.Length < 0 || array.Length > 2)
                throw new FormatException("parameter doesn't appear to be an IPv4 address");
        }

        private static string[] GetHostOrNetParts(string anItem)
        {
            // With no slash the item yields one host part; with one slash, part 0 is the address
            // and part 1 the prefix.
            string[] ipParts = anItem.Split("/".ToCharArray());
            return ipParts;
        }

        private static void AssertMinimalIPv4Length(string anItem)
        {
            if (anItem.Length < 7)
                throw new FormatException("parameter doesn't appear to be an IPv4 address");
        }

        private static void AssertNotNull(string anItem)
        {
            if (anItem == null)
                throw new ArgumentNullException("anItem");
        }
        #endregion
    }
}
