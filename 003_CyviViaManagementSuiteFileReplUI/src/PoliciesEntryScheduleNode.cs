/*
 * Provides tree list nodes for maintenance window schedules. Each SinglePolicyEntryScheduleNode
 * wraps one LocalSchedulerMaintenanceSettings and passes its scheduler item fields through as
 * column values. The node opens the schedule properties window when asked and sorts by the number
 * after the underscore in its text. The parameterless constructor leaves Setting unset, so Setting
 * must be assigned before any column property is read.
 */
using System;
using System.Collections.Generic;
using WinConsole = CyviVia.ManagementSuite.WinConsole;
using Data = CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class PoliciesEntryScheduleNode : WinConsole.TreeListNode
	    {
	        public PoliciesEntryScheduleNode()
            {
	        }
        }

    public class SinglePolicyEntryScheduleNode : WinConsole.TreeListNode, System.IComparable
        {
            LocalSchedulerMaintenanceSettings _setting;
            internal GetAssociatedPreferredServersDelegate GetAssociatedPreferredServers;

            public LocalSchedulerMaintenanceSettings Setting
            {
                get { return _setting; }
                set { _setting = value; }
            }
            /// <summary>
            /// Reads and writes go straight to Setting, so the node keeps no separate server list.
            /// </summary>
            public List<int> SelectedPreferredServerIDs
            {
                get { return Setting.SelectedPreferredServerIDs; }
                set { Setting.SelectedPreferredServerIDs = value; }
            }
            public int Range
            {
                get { return Setting.Range; }
            }

            public string Description
            {
                get { return Setting.LSItem.Description; }
            }
            public WinConsole.Tools.Scripts.LocalSchedulerListItem LSItem
            {
                get { return Setting.LSItem; }
                set { Setting.LSItem = value; }
            }
            public DateTime StartTime
            {
                get { return LSItem.StartTime; }
            }
            public string RepeatAfter
            {
                get { return LSItem.FrequencyAsString; }
            }
            /// <summary>
            /// Joins the start and end hours with " : ", so hours 8 and 17 give "8 : 17".
            /// </summary>
            public string TimeRange
            {
                get { return LSItem.HourOfDayStart + " : " + LSItem.HourOfDayEnd;}
            }

            public string WeeklyBetween
            {
                get { return LSItem.DayOfWeekAsString; }
            }
            public string MonthlyBetween
            {
                get { return LSItem.DayOfMonthAsString; }
            }
            public string MaintenanceWindow
            {
                get 
                {
                    return Setting.FormattedStringShort;
                }
            }

            public override bool CanSearch
            {                
                get { return true;}
            }

            public override bool CanProperties
            {
                get { return true; }
            }
            protected override bool CanItemPaste
            {
                get { return false; }
            }
            public override bool CanDelete
            {
                get { return true; }
            }
            /// <summary>
            /// The schedule lives only in its page's list, which OK saves: it can go at once.
            /// </summary>
            public override bool OnDelete()
            {
                return true;
            }
            /// <summary>
            /// After the properties window returns, the row is redrawn and reselected so edits to
            /// the setting show at once.
            /// </summary>
            protected override void OnProperties()
            {
                PoliciesEntry_Schedule.ShowScheduledPropertiesWindow(this);
                ListView.UpdateItem(this);
                ListView.SelectItem(this, true);
            }
            public SinglePolicyEntryScheduleNode(LocalSchedulerMaintenanceSettings setting, GetAssociatedPreferredServersDelegate getAssociatedPreferredServersDelegate, string name)
            {
                GetAssociatedPreferredServers = getAssociatedPreferredServersDelegate;
                Setting = setting;
                // Text and Tag get the same name, and CompareTo sorts on Text.
                Tag = Text = name; 
            }
            public SinglePolicyEntryScheduleNode()
            {
            }

            /// <summary>
            /// Sorts numerically on the piece after the first underscore. "Schedule_10" against
            /// "Schedule_2" gives 10 - 2 = 8, so 10 follows 2, where string order would put it
            /// first. Text with no underscore or a non-numeric piece counts as 0. obj must be a
            /// SinglePolicyEntryScheduleNode or the cast throws.
            /// </summary>
            public int CompareTo(object obj)
            {
                string[] splitA = Text.Split(new char[] { '_' });
                int A = 0;
                if (splitA.Length >= 2)
                {
                    int.TryParse(splitA[1], out A);
                }
                string[] splitB = ((SinglePolicyEntryScheduleNode)(obj)).Text.Split(new char[] { '_' }); ;
                int B = 0;
                if (splitB.Length >= 2)
                {
                    int.TryParse(splitB[1], out B);
                }
                return A - B;
            }
        }
}
