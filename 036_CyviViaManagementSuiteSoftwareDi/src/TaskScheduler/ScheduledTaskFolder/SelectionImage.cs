/*
 * Picks the image for a selection: web share or user.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
    public enum SelectionImage
    {
        WebShare,
        User
    }
}
