/*
 * The console-integration contract between a hosting console and a plug-in tool (031's SLM view):
 * the host asks the controller for its view and hands both one event manager; the members are the
 * ones 031 implements and calls.
 */
using CyviVia.ReportingServices;

namespace CyviVia.ConsoleIntegration
{
    public interface IView
    {
        IController Controller { get; set; }
        consoleEventManager eventManager { get; set; }
        object getView();
    }

    public interface IController
    {
        consoleEventManager eventManager { get; set; }
        object getView();
        object methodCallDelegate(string method, object[] param);
        bool canEdit();
        bool devicesSelected { get; }
        IReportService GetReportService();
    }

    /// <summary>The host's event channel; a plug-in only keeps it and hands it on.</summary>
    public class consoleEventManager
    {
    }
}
