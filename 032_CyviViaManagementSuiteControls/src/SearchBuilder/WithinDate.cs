using System;
using CyviVia.ManagementSuite.Controls.SearchBuilder;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    /// <summary>
    /// Object used to store a date that uses an interval to extend it
    /// </summary>
    public class WithinDate
    {
        /// <summary>
        /// Gets/Sets the interval value ( i.e. 5 in 5 Days ago )
        /// </summary>
        public double IntervalValue { get; set; }

        /// <summary>
        /// Gets/Sets the interval type (i.e. Days in 5 Days) 
        /// </summary>
        public SearchDate.DateType IntervalType { get; set; }
    }
}
