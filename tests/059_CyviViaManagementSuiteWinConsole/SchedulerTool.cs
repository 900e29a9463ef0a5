using System.Collections.Generic;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
    /// <summary>
    /// Stands for the scheduled tasks tool of 036 (not in the build yet), under the type name the
    /// console's tools look it up by; it records the tasks it is asked to select.
    /// </summary>
    public class TaskSchedulerForm : ToolForm, IScheduler
    {
        public readonly List<int> Selected = new List<int>();

        public void SelectTask(int taskID)
        {
            Selected.Add(taskID);
        }

        public void SelectAndScheduleTask(int taskID)
        {
            Selected.Add(-taskID);
        }
    }
}
