/*
 * Defines one callback through which a receiver shows a status message along with an integer
 * index.
 */
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    public interface IStatusCallback
    {
        /// <summary>
        /// Displays an informational message
        /// </summary>
        void StatusMessage(string message, int index);
    }
}
