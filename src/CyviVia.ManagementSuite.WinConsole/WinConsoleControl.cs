using System.Windows.Forms;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>The console window area a tool is opened in.</summary>
    public class WinConsoleControl : Panel
    {
        public WinConsoleControl()
        {
            Dock = DockStyle.Fill;
        }
    }
}
