/*
 * Pairs a unit of time (days, weeks, months or years) with its localized display label. The label
 * is picked from the resource strings by a switch on Type, and values outside the enum give an
 * empty label.
 */
using CyviVia.ManagementSuite.Controls.Resources;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class SearchDate
    {
        public enum DateType
        {
            Days,
            Weeks,
            Months,
            Years
        }

        public SearchDate(DateType type)
        {
            Type = type;
        }

        public DateType Type { get; set; }

        /// <summary>
        /// The label is worked out again on each read, so changing Type after construction also
        /// changes DisplayName.
        /// </summary>
        public string DisplayName
        {
            get
            {
                switch (Type)
                {
                    case DateType.Days:
                        return ObdeNorStrings.SEARCHDATE_DAYS;
                    case DateType.Weeks:
                        return ObdeNorStrings.SEARCHDATE_WEEKS;
                    case DateType.Months:
                        return ObdeNorStrings.SEARCHDATE_MONTHS;
                    case DateType.Years:
                        return ObdeNorStrings.SEARCHDATE_YEARS;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
