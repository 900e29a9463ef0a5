/*
 * Combines several Nmap OS class guesses for one host into a single guess. Coalesce groups the
 * guesses by OS family and keeps the group that scores highest under SortableOsclassList's
 * accuracy calculation. Inside that group it finds the best type group and the best vendor group.
 * Whichever of these scores higher can narrow the result if it reaches a threshold derived from
 * the family score. Fields on which the chosen guesses disagree become UNKNOWN.
 */
using System;
using System.Collections.Generic;

namespace _DiscDll.Nmap
{
    public class NmapOsclassFamilyizedResolver : INmapOsclassResolver
    {
        /// <summary>
        /// This field selector lets the same grouping code group guesses by family, type, vendor or
        /// osgen.
        /// </summary>
        protected delegate String OsclassAccessor(NmapOsclass anItem);

        protected NmapOsclassFamilyizedResolver()
        {}

        public static INmapOsclassResolver getInstance()
        {
            return new NmapOsclassFamilyizedResolver();
        }

        /// <summary>
        /// returns BIGGEST gourp, if there more then one gourp with biggest accuracy,
        ///  the biggest gourp which accuracy is closest to 65% is returned.
        /// </summary>
        /// <param name="aList">list for analyzing</param>
        /// <returns>android is linux, linux is linux,:-) </returns>
        public NmapOsclass Coalesce(List<NmapOsclass> aList)
        {
            // Null or empty input gives null, and a single guess is returned unchanged without
            // grouping.
            if (aList == null) return null;
            int listSize = aList.Count;
            if (listSize < 1) return null;
            if (listSize == 1) return aList[0];

            SortableOsclassList shortList;
            int accuracyPercent;
            int totalAccuracy;

            GetBestGroup(aList, new OsclassAccessor(getOsfamily), out shortList, out accuracyPercent, out totalAccuracy);

            // The result accuracy comes from Helpers.Percent applied to the family group's
            // accuracy and listSize * 100.
            int accuracy = Helpers.Percent(accuracyPercent, (listSize * 100));

            // All items in the winning group share one osfamily, so the first item supplies it;
            // type, vendor and osgen start as UNKNOWN.
            NmapOsclass resultOsclass = NmapOsclass.getInstance("UNKNOWN", "UNKNOWN", shortList[0].osfamily, "UNKNOWN", accuracy);

            // This threshold for narrowing is Helpers.Percent applied to 65 times the family
            // accuracy and 10000.
            int TwoThirdthsOfAccuracy=Helpers.Percent((65 * accuracyPercent), 10000);

            int totalAccuracyType;
            SortableOsclassList osshortListType;
            int accuracyPercentType;
            GetBestGroup(shortList, new NmapOsclassFamilyizedResolver.OsclassAccessor(getType), out osshortListType, out accuracyPercentType, out totalAccuracyType);

            int totalAccuracyVendor;
            SortableOsclassList osshortListVendor;
            int accuracyPercentVendor;
            GetBestGroup(shortList, new NmapOsclassFamilyizedResolver.OsclassAccessor(getVendor), out osshortListVendor, out accuracyPercentVendor, out totalAccuracyVendor);
            
            SortableOsclassList referenceShortList = shortList;
            // On a tie between vendor and type accuracy, the type group is preferred. The winner
            // narrows the result only if its accuracy reaches the threshold, and then its accuracy
            // replaces the family accuracy.
            if (accuracyPercentVendor <= accuracyPercentType)
            {
                if (accuracyPercentType >= TwoThirdthsOfAccuracy) // OK, this group diserves its Type!
                {
                    referenceShortList = osshortListType;
                    resultOsclass.type = GetOnlyUnique(osshortListType, new OsclassAccessor(getType));
                    resultOsclass.accuracy = Helpers.Percent((accuracyPercentType), (listSize * 100));
                }
            }
            else
            {
                if (accuracyPercentVendor >= TwoThirdthsOfAccuracy)  // OK, this group diserves its Vendor!
                {
                    referenceShortList = osshortListVendor;
                    resultOsclass.vendor = GetOnlyUnique(osshortListVendor, new OsclassAccessor(getVendor));
                    resultOsclass.accuracy=Helpers.Percent(accuracyPercentVendor, (listSize * 100));
                }
            }
            // Vendor and osgen are always taken from the narrowed list, or from the family group
            // when nothing narrowed, so a vendor set in the branch above is recomputed from that
            // same list.
            resultOsclass.vendor = GetOnlyUnique(referenceShortList, new OsclassAccessor(getVendor));
            resultOsclass.osgen = GetOnlyUnique(referenceShortList, new OsclassAccessor(getOsgen));

            return resultOsclass;
        }

        /// <summary>
        /// Technically, just to hide NmapOsclass internals
        /// </summary>
        /// <param name="anItem">an item where type is reading from</param>
        /// <returns>read type</returns>
        protected static String getType(NmapOsclass anItem)
        {
            return anItem.type;
        }

        /// <summary>
        /// Technically, just to hide NmapOsclass internals
        /// </summary>
        /// <param name="anItem">an item where vendor is reading from</param>
        /// <returns>read vendor</returns>
        protected static String getVendor(NmapOsclass anItem)
        {
            return anItem.vendor;
        }

        /// <summary>
        /// Technically, just to hide NmapOsclass internals
        /// </summary>
        /// <param name="anItem">an item where OSfamily is reading from</param>
        /// <returns>read OSfamily</returns>
        protected static String getOsfamily(NmapOsclass anItem)
        {
            return anItem.osfamily;
        }

        /// <summary>
        /// Technically, just to hide NmapOsclass internals
        /// </summary>
        /// <param name="anItem">an item where OSgen is reading from</param>
        /// <returns>read OSgen</returns>
        protected static String getOsgen(NmapOsclass anItem)
        {
            return anItem.osgen;
        }

                /// <summary>
        /// This pair of methods divide List to different shortLists 
        /// where each shortList has NmapOsclass the same field (vendor, type,..)
        /// Then they analyze how each group is important, and return
        /// the most congregated shortList with its accuracy
        /// </summary>
        /// <param name="aList">List to be analyzed</param>
        /// <param name="get">delegate to specified field</param>
        /// <param name="shortList">the most congregated shortList</param>
        /// <param name="accuracy">the most congregated shortList 's calculated accuracy</param>
        /// <param name="totalAccuracy">all Nmap accuracy</param>
        protected static void GetBestGroup(List<NmapOsclass> aList, OsclassAccessor get, out SortableOsclassList shortList, out int accuracy, out int totalAccuracy)
        {
            // Items are bucketed by the selected field value, while totalAccuracy sums
            // item.accuracy across the whole list.
            totalAccuracy = 0;
            Dictionary<String, SortableOsclassList> hashOsclasses = new Dictionary<string, SortableOsclassList>();

            // divide items by field
            String aType;
            foreach (NmapOsclass item in aList)
            {
                totalAccuracy += item.accuracy;
                aType = get(item);
                if (!hashOsclasses.ContainsKey(aType))
                {
                    hashOsclasses[aType] = new SortableOsclassList();
                }
                hashOsclasses[aType].Add(item);
            }

            shortList = GetBestGroup(hashOsclasses);
            // The chosen group's accuracy is recalculated with the same SortableOsclassList method
            // used to pick it.
            accuracy = SortableOsclassList.CalculateTotalAccuracyForList(shortList);
        }

        /// <summary>
        /// This pair of methods divide List to different shortLists 
        /// where each shortList has NmapOsclass the same field (vendor, type,..)
        /// Then they analyze how each group is important, and return
        /// the most congregated shortList
        /// OSgen is isn't anylized.
        /// </summary>
        /// <param name="aDictionary">dictionary, where aList is already splitted on aLists with equals field</param>
        /// <returns>the most congregated shortList</returns>
        private static SortableOsclassList GetBestGroup(Dictionary<String, SortableOsclassList> aDictionary)
        {
            SortableOsclassList bestShortList = null;
            int highestAccuracy = -1;
            int accuracy = 0;
            foreach (KeyValuePair<String, SortableOsclassList> aListElement in aDictionary)
            {
                SortableOsclassList aShortList = aListElement.Value;
                accuracy = SortableOsclassList.CalculateTotalAccuracyForList(aShortList);
                // Because the comparison is strict, on equal accuracy the group met first in
                // dictionary enumeration wins; an empty dictionary returns null.
                if (accuracy > highestAccuracy)
                {
                    highestAccuracy = accuracy;
                    bestShortList = aShortList;
                }
            }
            // Only the winning group is sorted, using SortableOsclassList's own ordering.
            if (bestShortList!=null) bestShortList.Sort();
            return bestShortList;
        }

        /// <summary>
        /// Checks is each item in aList has the same field
        /// returns this field else "unknown"
        /// </summary>
        /// <param name="aList">List to be analyzed</param>
        /// <param name="get">delegate to specified field</param>
        /// <returns>equal field if exist else "unknown"</returns>
        protected static String GetOnlyUnique(List<NmapOsclass> aList, OsclassAccessor get)
        {
            String returnValue = String.Empty;
            String tmp;
            foreach(NmapOsclass item in aList)
            {
                tmp = get(item);
                // Null or empty values are skipped; the first non-empty value is kept, and any
                // different value yields UNKNOWN at once. For Linux, empty, Linux the result is
                // Linux; for Linux, Windows it is UNKNOWN; if all values are empty it is UNKNOWN.
                if (!String.IsNullOrEmpty(tmp))
                {
                    if (returnValue.Length <= 0)
                    {
                        returnValue = tmp;
                    }
                    else
                        if (returnValue.CompareTo(tmp) != 0)
                        {
                            returnValue = "UNKNOWN";
                            break;
                        }
                }
            }

            if (returnValue.Length <= 0)
                returnValue = "UNKNOWN";

            return returnValue;
        }
    }
}
