using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.WinConsole.Help
{
    /// <summary>
    /// Opens help topics by context number. The compiled help file and its viewer are not here,
    /// so the topic asked for is kept and logged.
    /// </summary>
    public class HelpApi
    {
        private static readonly HelpApi _help = new HelpApi();

        public static HelpApi Help
        {
            get { return _help; }
        }

        public uint LastTopic { get; private set; }

        public void ShowHelp(HelpIDs id)
        {
            ExtShowHelp((uint)id);
        }

        public void ExtShowHelp(uint topic)
        {
            LastTopic = topic;
            RollingLog.Log("Help topic {0} requested; no help viewer here", topic);
        }
    }
}
