/*
 * The report view's delegate as the controller holds it.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
    public interface IViewAsReportViewDelegate
    {
    }
}
