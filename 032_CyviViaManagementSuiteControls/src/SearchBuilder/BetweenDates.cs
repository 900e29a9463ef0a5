using System;
using CyviVia.ManagementSuite.Controls.SearchBuilder;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    /// <summary>
    /// Object used to hold 2 days that have an "in between" ConditionType
    /// </summary>
    public class BetweenDates
    {

        /// <summary>
        /// Gets/Sets the FirstDate - represents the ealiest date
        /// </summary>
        public DateTime FirstDate { get; set; }

        /// <summary>
        /// Gets/Sets the LastDate - represents the latest date
        /// </summary>
        public DateTime LastDate { get; set; }
    }
}
