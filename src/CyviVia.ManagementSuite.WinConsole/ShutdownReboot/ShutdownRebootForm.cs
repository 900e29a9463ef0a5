/*
 * Sends an agent command (shut down, reboot, agent control, a server-side script, the content
 * replicator's replicate and change-settings commands) to a computer. The agents and the
 * remote-execution service that carries the command are not here: the command is logged with its
 * computer and command line, and the last one sent is kept.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.WinConsole.ShutdownReboot
{
    public enum CommandType
    {
        Shutdown,
        Reboot,
        AgentControl,
        SERVERSIDESCRIPT,
        Replicate,
        ChangeSettings
    }

}

namespace CyviVia.ManagementSuite.WinConsole
{
    using CyviVia.ManagementSuite.WinConsole.ShutdownReboot;

    public static class ShutdownRebootForm
    {
        /// <summary>The computer, command and command line of the last command sent.</summary>
        public static string LastCommand { get; private set; }

        public static void Go(Computer computer, CommandType command, IWin32Window owner, string commandLine)
        {
            LastCommand = string.Format("{0} {1} {2}", computer.Text, command, commandLine);
            RollingLog.Log("Agent command for {0} (id {1}): {2} {3}", computer.Text, computer.ID, command, commandLine);
        }
    }
}
