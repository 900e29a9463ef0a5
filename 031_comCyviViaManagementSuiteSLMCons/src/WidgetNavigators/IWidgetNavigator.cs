/*
 * Declares a navigator entry with a read-write name and count.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators
{
    public interface IWidgetNavigator
    {
        string Name { get; set; }
        int Count { get; set; }
    }
}
