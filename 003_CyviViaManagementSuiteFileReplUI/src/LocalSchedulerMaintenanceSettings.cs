/*
 * Holds a maintenance window length in minutes as Range, together with a schedule item and the
 * chosen preferred server ids, and renders the length in the largest whole unit. RangeMultiplier,
 * IntervalString and RangeFormatted all test divisibility by 1440, then 60, so they always agree
 * on the unit. For example, Range 180 gives multiplier 60, formatted value 3 and the hours text.
 */
using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class LocalSchedulerMaintenanceSettings
    {
        public const int INTERVAL_DEFAULT = 2;
        public const int RANGE_DEFAULT = 1;

        /// <summary>
        /// Length in minutes; the setter accepts any value.
        /// </summary>
        private int _range;
        public int Range
        {
            get { return _range; }
            set { _range = value; }
        }

        private LocalSchedulerListItem _lsSettings;
        public LocalSchedulerListItem LSItem
        {
            get
            {
                // Created on first access with two empty strings, which lets the constructor set
                // flags on it directly.
                if (_lsSettings == null) _lsSettings = new LocalSchedulerListItem("", "");
                return _lsSettings;
            }
            set { _lsSettings = value; }
        }
        internal List<int> SelectedPreferredServerIDs = new List<int>();

        public LocalSchedulerMaintenanceSettings()
        {
            // A new instance starts with both day-of-week and day-of-month scheduling turned off.
            LSItem.DayOfWeekEnabled = false;
            LSItem.DayOfMonthEnabled = false;
        }

        public int RangeMultiplier
        {
            get
            {
                // Zero is divisible by 1440, so Range 0 reports days; the formatted strings return
                // empty for 0 before this matters.
                if ((Range % (1440)) == 0) return 1440; //day
                if ((Range % (60)) == 0) return 60; //hour
                return 1; //minutes
            }
        }

        public string IntervalString
        {
            get
            {
                string ret = string.Empty;
                if ((Range % (1440)) == 0)
                {
                    ret = DayString;
                }
                else if ((Range % (60)) == 0)
                {
                    ret = HourString;
                }
                else
                {
                    ret = MinuteString;
                }
                return ret;
            }
        }

        public int RangeFormatted
        {
            // Range 90 is not divisible by 60, so the multiplier is 1 and this yields 90 minutes.
            get { return Range / RangeMultiplier; }
        }

        public string FormattedString
        {
            get
            {
                // Zero gives an empty string rather than a zero-length description.
                if (Range == 0) return "";
                return string.Format(Strings.MaintenanceWindow_FormattedDescription,
                    RangeFormatted,
                    IntervalString);
            }
        }

        public string FormattedStringShort
        {
            get
            {
                if (Range == 0) return "";
                return string.Format("{0} {1}", RangeFormatted, IntervalString);
            }
        }

        private string MinuteString
        {
            // Tests Range itself since the minute multiplier is 1; the hour and day texts test the
            // divided value, so 1440 gives 1 and the singular day.
            get { return Range == 1 ? Strings.ScheduleSpinner_Minute : Strings.ScheduleSpinner_Minutes; }
        }
        private string HourString
        {
            get { return RangeFormatted == 1 ? Strings.ScheduleSpinner_Hour : Strings.ScheduleSpinner_Hours; }
        }

        private string DayString
        {
            get { return RangeFormatted == 1 ? Strings.ScheduleSpinner_Day : Strings.ScheduleSpinner_Days; }
        }
    }
}
