/*
 * Static helpers used during discovery and when editing the scan scope. They read the core server
 * name from the registry and turn dotted IPv4 strings into byte-swapped unsigned integers so
 * ranges can be compared numerically. CompareIpRange classifies how two ranges relate, and
 * isAddSubnetEnabled uses that result to reject, widen or replace rows of the scope list view. The
 * remaining helpers normalise discovered machine data: they clear placeholder MAC addresses, trim
 * host names to their first label, set device type and OS text, and choose a subnet mask from
 * known subnets or from the address class.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.DirectoryServices;
using System.Net;
using System.Net.Sockets;
using CyviVia.ManagementSuite.Database;
using INIReaderAPI;
using System.Windows.Forms;

#region ScanController class
namespace _DiscDll
{
    public class ScanController
    {
        /// <summary>
        /// These constant strings is to process the MAC Addrress is  fake or not
        /// </summary>
        public static String fakeMacAddr00 = "000000000000";
        /// <summary>
        /// These are placeholder MAC values; RemoveFakeMacAddress compares them against an
        /// uppercased copy of the address, so lowercase input such as ffffffffffff also matches.
        /// </summary>
        public static String fakeMacAddrFF = "FFFFFFFFFFFF";

        /// <summary>
        /// To read the CoreName from the registry
        /// </summary>
        /// <returns></returns>
        public static string GetCoreName()
        {
            // Returns the CoreServer value from the suite's key under HKLM, or an empty string
            // when either the key or the value is missing.
            using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey("Software\\CyviVia\\ManagementSuite"))
            {
                if (null != subKey)
                {
                    object s = subKey.GetValue("CoreServer");
                    if (null != s) return s.ToString();
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// This method resorts the bytes of the unsignedInt to to external shape
        /// </summary>
        /// <param name="nadd"></param>
        /// <returns></returns>
        public static uint ntoh(uint nadd)         // network to host conversion routine
        {
            uint inaddr = 0;

            // Reverses the four bytes, so 0x0100A8C0 becomes 0xC0A80001; the helpers below apply
            // this to ConvertStringIP2LIP output before any ordering comparison.
            inaddr = ((nadd & 0x000000ff) << 24);
            inaddr = inaddr | ((nadd & 0x0000ff00) << 8);
            inaddr = inaddr | ((nadd & 0x00ff0000) >> 8);
            inaddr = inaddr | ((nadd & 0xff000000) >> 24);
            return inaddr;
        }

        public static uint ConvertStringIP2LIP(string ip)
        {
            try
            {
                return (uint)IPUtil.IPv4Address.ConvertStringIpToLongIpN(ip);
            }
            catch
            { }

            return 0;
        }

        private static void swap_uint(ref uint x, ref uint y)
        {
            uint tmpVal = x;
            x = y;
            y = tmpVal;
        }

        /// <summary>  
        /// Compare A and B  
        /// logic:include
        /// A and B have intersection，partial or complete
        /// B's scope is whole included in A
        /// exclude
        /// A's scope is whole included in B
        /// B is out of A
        /// </summary>  
        /// <param name="startA">start of the first range as A</param>  
        /// <param name="endA">end of the first range as A</param>  
        /// <param name="startB">start of the second range as B</param> 
        /// <param name="endB">end of the second range as B</param> 
        /// <returns>re turn AwithB/AoverB/AoutB/AinB</returns>  
        public static string CompareIpRange(string startA, string endA, string startB, string endB)
        {
            long tmp_ip_A1 = ConvertStringIP2LIP(startA);
            long tmp_ip_A2 = ConvertStringIP2LIP(endA);
            long tmp_ip_B1 = ConvertStringIP2LIP(startB);
            long tmp_ip_B2 = ConvertStringIP2LIP(endB);


            uint ip_A1 = ntoh((uint)tmp_ip_A1);
            uint ip_A2 = ntoh((uint)tmp_ip_A2);
            uint ip_B1 = ntoh((uint)tmp_ip_B1);
            uint ip_B2 = ntoh((uint)tmp_ip_B2);

            // Endpoints given in reverse order are swapped, so each range is normalised to start
            // <= end before it is classified.
            if (ip_A1 > ip_A2)
                swap_uint(ref ip_A1, ref ip_A2);

            if (ip_B1 > ip_B2)
                swap_uint(ref ip_B1, ref ip_B2);

            if (ip_A1 < ip_B1)
            {
                if (ip_A2 < ip_B1)
                    return IPDiffer.A_OUT_B;
                else if (ip_A2 < ip_B2)
                    return IPDiffer.A_WITH_B;
                else
                    return IPDiffer.A_OVER_B;
            }
            else if (ip_A1 == ip_B1)
            {
                // When both ranges share a start: a shorter A is inside B, the same end means
                // equal, and a longer A covers B.
                if (ip_A2 < ip_B2)
                    return IPDiffer.A_IN_B;
                else if (ip_A2 == ip_B2)
                    return IPDiffer.A_EQUAL_B;
                else
                    return IPDiffer.A_OVER_B;
            }
            else
            {
                // When A starts after B: if A starts no later than B's end, it is either fully
                // inside B or runs past B's end (AwithB); otherwise it lies wholly after B.
                if (ip_A1 <= ip_B2)
                {
                    if (ip_A2 <= ip_B2)
                        return IPDiffer.A_IN_B;
                    else
                        return IPDiffer.A_WITH_B;
                }
                else
                    return IPDiffer.A_OUT_B;
            }
        }

        /// <summary>
        /// This method is to process the fake MAC address.Maybe the fake MAC has serval kinds such as "00 00 00 00 00 00","FF FF FF FF FF FF".
        /// When you get a Fake MAC, we will set it as a empty string.
        /// </summary>
        /// <param name="machinfo"></param>
        public static void RemoveFakeMacAddress(ref IPUtil._MachineInfo machinfo)
        {
            // Only a value containing twelve consecutive 0 or F characters is cleared; null or
            // empty values are left as they are.
            if (!String.IsNullOrEmpty(machinfo.strMACAddress))
            {
                string temp = machinfo.strMACAddress.ToUpper();
                if (temp.Contains(fakeMacAddr00) || temp.Contains(fakeMacAddrFF))
                {
                    machinfo.strMACAddress = String.Empty;
                }
            }
        }

        /// <summary>
        /// This mehtod pretreatment the devicename, including the IP check, convt to upper and remove suffix.
        /// strDeviceName will be removed suffix if it is not a IP.
        /// </summary>
        /// <param name="devicename"></param>
        public static string FormatDeviceName(string devicename)
        {
            string guid_from_name = string.Empty;
            try
            {
                // The name is uppercased first. A string that IPAddress.Parse accepts is returned
                // whole, and anything else is cut at its first dot, so host1.corp.local becomes
                // HOST1. A null name throws inside the outer try, and the method then returns an
                // empty string.
                guid_from_name = devicename.ToUpper();
                try
                {
                    System.Net.IPAddress.Parse(guid_from_name);
                }
                catch
                {// not a IP
                    int nPos = devicename.IndexOf('.');
                    if (nPos >= 0)
                        guid_from_name = guid_from_name.Substring(0, nPos);
                }
            }
            catch
            { /* empty string */}

            return guid_from_name;
        }

        /// <summary>
        /// Is allow user add new subnet
        /// If AddSubnet is failed, it will display "the specified subnet has been in ScopeList" dialog himself.
        /// </summary>
        /// <param name="startip"></param>
        /// <param name="mask"></param>
        /// <param name="lvScanningScope"></param>
        /// <returns>if return true, means that you can add subnet, else equal false, vice verse</returns>
        public static bool isAddSubnetEnabled(string startip, string endip, string mask, ref UDDListview lvScanningScope)
        {
            // Each row holds the start IP in Text, the end IP in SubItems[1] and the mask in
            // SubItems[2]. The first conflicting row stops the loop, shows a message and returns
            // false; true comes back only when no row conflicts.
            IPUtil.subnetInfo info = new IPUtil.subnetInfo(startip, endip, mask);
            ListView.ListViewItemCollection items = lvScanningScope.Items;

            for (int i = 0; i < items.Count; i++)
            {
                string tmp_strMask = items[i].SubItems[2].Text;
                IPUtil.subnetInfo temp_info = new IPUtil.subnetInfo(items[i].Text, items[i].SubItems[1].Text, tmp_strMask);
                // isEqual is tested against every row whatever its mask, while the range checks
                // below apply only to rows whose trimmed mask equals the new one.
                if (info.isEqual(temp_info))
                {
                    MessageBox.Show(Resources.GetString("SUBNETEXIST"),
                        Resources.GetString("MSGBOXTITLE"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }

                if (tmp_strMask.Trim() == mask.Trim())
                {
                    string ipRangeDiff = CompareIpRange(startip, endip, items[i].Text, items[i].SubItems[1].Text);
                    if (ipRangeDiff == IPDiffer.A_OUT_B) //A and B have no intersection ipRangeDiff == "AoutB"
                    {
                        continue;
                    }
                    else if (ipRangeDiff == IPDiffer.A_WITH_B) //A and B have intersection, partlly and completely up to IPDiffer definition
                    {
                        MessageBox.Show(Resources.GetString("IPRANGE_OVERLAPPED"),
                            Resources.GetString("MSGBOXTITLE"));

                        uint ip1 = ntoh(ConvertStringIP2LIP(startip));
                        uint ip2 = ntoh(ConvertStringIP2LIP(items[i].Text));
                        items[i].SubItems[0].Text = (ip1 < ip2) ? startip : items[i].Text;

                        ip1 = ntoh(ConvertStringIP2LIP(endip));
                        ip2 = ntoh(ConvertStringIP2LIP(items[i].SubItems[1].Text));
                        items[i].SubItems[1].Text = (ip1 > ip2) ? endip : items[i].SubItems[1].Text;

                        return false;
                    }
                    else if (ipRangeDiff == IPDiffer.A_IN_B) // completely overlap, check again
                    {
                        // The new range already lies within the row (or, in the next branch,
                        // equals it), so the row is left unchanged.
                        MessageBox.Show(Resources.GetString("IPRANGE_IN"),
                            Resources.GetString("MSGBOXTITLE"));
                        return false;
                    }
                    else if (ipRangeDiff == IPDiffer.A_EQUAL_B)  // completely overlap too
                    {
                        MessageBox.Show(Resources.GetString("IPRANGE_EQUAL"),
                            Resources.GetString("MSGBOXTITLE"));
                        return false;
                    }
                    else // must be A_OVER_B
                    {
                        MessageBox.Show(Resources.GetString("IPRANGE_OVER"),
                            Resources.GetString("MSGBOXTITLE"));
                        // The new range covers the existing row, so the row is overwritten with
                        // the new start and end instead of a second row being added.
                        items[i].SubItems[0].Text = startip;
                        items[i].SubItems[1].Text = endip;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// This method is to merge operating system description. It will be based on if a machin is a PC or a printer.
        /// </summary>
        /// <param name="osdescriptionTobeMerged">the OS description to be set on the machine.</param>
        /// <param name="bComp">if it was true, means that this machine is a PC. else it is a printer</param>
        /// <param name="machinfo">the machine that we need to add the OS description</param>
        public static void MergeOSDecription(string osdescriptionTobeMerged, bool bComp, ref IPUtil._MachineInfo machinfo)
        {
            int DeviceTypeId;

            if (bComp)
            {
                // The device type string is always overwritten, but the numeric id is copied only
                // when the group id is positive; otherwise the machine keeps its previous id.
                machinfo.strDeviceType = IPUtil._MachineInfo.strCOMP;
                DeviceTypeId = IPUtil._MachineInfo.groupIdn_Comp;
            }
            else
            {
                machinfo.strDeviceType = IPUtil._MachineInfo.strPRNT;
                DeviceTypeId = IPUtil._MachineInfo.groupIdn_Printer;
            }

            if (DeviceTypeId>0)
            {
               machinfo.nDeviceTypeId= DeviceTypeId;
            }

            // A null or empty description keeps whatever OS text the machine already has.
            if (osdescriptionTobeMerged != null && osdescriptionTobeMerged.Length > 0)
            {
                machinfo.strOSDescr = osdescriptionTobeMerged;
            }
        }

        public static string GuessSubnetMaskByIP(string ip, List<IPUtil.subnetInfo> subnetList)
        {
            if (String.IsNullOrEmpty(ip)) return String.Empty;

            string realMask = String.Empty;

            // Any exception inside the try, such as from a null subnetList or from
            // GetAddressClass, is swallowed and an empty mask is returned.
            try
            {
                //RangeList through subnetinfo, find out that if the specilized ip is in the ScannedList.
                //  if anyone of the list contains the specilized ip or not?
                for (int i = 0; i < subnetList.Count; i++)
                {
                    // Known subnets are searched in list order, and the first one that contains
                    // the IP supplies its mask.
                    IPUtil.subnetInfo temp = subnetList[i];
                    if (temp.isInRange(ip))
                        return temp.strSubnetMask;
                }

                //can't find matching ip in subnetlist, guess it by ip class
                IPUtil.IPv4Address.AddressClass ipclass = IPUtil.IPv4Address.GetAddressClass(ip);

                // As a fallback, the mask is chosen by address class; for example, an address that
                // GetAddressClass reports as class B gets 255.255.0.0. Any other class leaves the
                // result empty.
                if (ipclass == IPUtil.IPv4Address.AddressClass.classA)
                    realMask = "255.0.0.0";
                else if (ipclass == IPUtil.IPv4Address.AddressClass.classB)
                    realMask = "255.255.0.0";
                else if (ipclass == IPUtil.IPv4Address.AddressClass.classC)
                    realMask = "255.255.255.0";
            }
            catch
            { }

            return realMask;
        }

 

    }//end class ScanController
}//end namespace

#endregion
