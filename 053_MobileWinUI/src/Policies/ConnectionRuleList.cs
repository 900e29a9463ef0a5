/*
 * Static helpers that compare and copy the allowed device type lists of ActiveSync device access
 * rules. Every comparison uses case-sensitive string Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.WinUI.Framework;
using Mobile.Public;
using System.Windows.Forms;

namespace Mobile.WinUI.Policies
{
    public class ConnectionRuleList
    {
        /// <summary>
        /// A linear search that returns on the first exact match; a null array or a null element
        /// throws.
        /// </summary>
        public static bool FoundInStrings(String[] strings, String item)
        {
            foreach(String tempStr in strings)
            {
                if(tempStr.Equals(item))
                    return true;
            }
            return false;
        }
        public static bool ListIsEmpyt(ActiveSyncDeviceAccessRuleData data)
        {
            return data.AllowedDeviceTypes.Count() == 0 ? true : false;
        }

        /// <summary>
        /// Only AllowedDeviceTypes is filled on the new object. Every entry equal to type is
        /// dropped, so ["A","B","A"] with type "A" gives ["B"].
        /// </summary>
        public static ActiveSyncDeviceAccessRuleData CloneDataEx(ActiveSyncDeviceAccessRuleData oldData, string type, string model)
        {
            ActiveSyncDeviceAccessRuleData newData = new ActiveSyncDeviceAccessRuleData();
            List<string> typeList = new List<string>();
            foreach(string tempType in oldData.AllowedDeviceTypes)
            {
                if(!tempType.Equals(type))
                    typeList.Add(tempType);
            }

            newData.AllowedDeviceTypes = typeList.ToArray();

            return newData;
        }
        /// <summary>
        /// The count check runs first, so the nested search only has to decide between lists of
        /// equal length.
        /// </summary>
        public static bool IsEqualRuleList(ActiveSyncDeviceAccessRuleData src, ActiveSyncDeviceAccessRuleData dest)
        {
            if(src.AllowedDeviceTypes.Count() != dest.AllowedDeviceTypes.Count())
                return false;

            if(!IsEqualStringList(src.AllowedDeviceTypes, dest.AllowedDeviceTypes))
                return false;

            return true;
        }
        /// <summary>
        /// This checks that each src item occurs as often in dest as in src, so ["A","A","B"] and
        /// ["A","B","B"] compare as unequal. The inner scan over dest continues after a match.
        /// </summary>
        static private bool IsEqualStringList(String[] src, String[] dest)
        {
            foreach(string tempItem in src)
            {
                int found = 0;
                foreach(string tempCopy in dest)
                {
                    if(tempItem.Equals(tempCopy))
                        found++;
                }
                if(found != src.Count(s => tempItem.Equals(s)))
                    return false;
            }
            return true;
        }
    }

}
