/*
 * Internal position of a package in the order: preliminary, main or final.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.ScheduledTaskFolder
{
    internal enum PackagePostion
    {
        Preliminary,
        Main,
        Final
    }
}
