/*
 * Holds per-group scanned and detected counts, ordered by group name.
 */
using System;
using System.Resources;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class ScanCount : IComparable
    {

        public String GroupName;
        public int ScannedCount = 0;
        public int DetectedCount = 0;

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // The result is negated, so sorting a list puts group names in descending order.
            return -this.GroupName.CompareTo(((ScanCount)obj).GroupName);
        }

        #endregion
    }


}
