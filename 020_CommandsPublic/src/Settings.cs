/*
 * Exposes command-service settings read from an HKLM registry key, with defaults for values that
 * are absent; Get returns one shared instance, and Set can replace it with any other ISettings.
 */
using ConfigurationHelper;
using Microsoft.Win32;

namespace Commands.Public
{
    public class Settings : ISettings
    {
        private const string _keyName = @"Software\CyviVia\Commands";

        private static ISettings _settings;
        private RegistrySettings _regSettings;

        static Settings()
        {
            _settings = new Settings();
        }

        public static ISettings Get()
        {
            return _settings;
        }

        public static void Set(ISettings settings)
        {
            _settings = settings;
        }

        public string ServerURL
        {
            get
            {
                return _regSettings.GetString("ServerURL", "http://localhost/CyviVia/Commands/Commands.svc");
            }
        }

        public int PollIntervalMS
        {
            get
            {
                // The default is 60*10*1000 = 600000 ms, which is ten minutes.
                return _regSettings.GetInt("PollIntervalMS", 60*10*1000);
            }
        }

        public int TimeoutMinutes
        {
            get
            {
                return _regSettings.GetInt("TimeoutMinutes", 60);
            }
        }

        public bool RaiseCommandProcessedEvents
        {
            // Stored as an integer: any nonzero value reads as true, and the setter writes 1 or 0.
            get { return _regSettings.GetInt("RaiseCommandProcessedEvents", 0) != 0; }
            // Opens the key writable, so the process needs write rights to it.
            set { Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + _keyName, "RaiseCommandProcessedEvents", value ? 1 : 0); }
        }

        public string ProcessedCommandsPipeName
        {
            get { return "CyviVia.Commands.ProcessedCommandsPipeName"; }
        }

        public string ProcessedCommandsEventName
        {
            // These names are fixed and never read from the registry; the Global prefix puts the
            // event in the namespace shared across sessions.
            get { return @"Global\CyviVia.Commands.ProcessedCommandsEventName"; }
        }

        private Settings()
        {
            _regSettings = RegistrySettings.GetHKLMBasedSettings(_keyName);
        }
    }
}
