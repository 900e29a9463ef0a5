/*
 * Reads the MapAgent registry value once per process and caches the answer in a static nullable
 * bool. The platform subclasses' SetDefaultValues use it to decide whether Is64bit defaults to
 * true.
 */
namespace ClientConfig
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// Summary description for MapAgentRegistryCheck.
    /// </summary>
    public class MapAgentRegistryCheck
    {
        private static bool? _bEnableMapAgent;

        private static bool Is64Bit
        {
            get
            {
                // Any architecture other than "x86" counts as 64-bit, which selects the registry
                // path under Wow6432Node.
                return Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString() != "x86";
            }
        }

        public static bool? EnableMapAgent
        {
            get
            {
                // Every path through this block assigns a value, so after the first read the
                // result is never null and callers can use .Value.
                if (!_bEnableMapAgent.HasValue)
                {
                    string key;
                    if (Is64Bit)
                    {
                        key = @"SOFTWARE\Wow6432Node\CyviVia\ManagementSuite";
                    }
                    else
                    {
                        key = @"SOFTWARE\CyviVia\ManagementSuite";
                    }
                    RegistryKey msKey = Registry.LocalMachine.OpenSubKey(key);
                    if (msKey != null)
                    {
                        Object obj = msKey.GetValue("MapAgent");
                        if (obj != null)
                        {
                            // A numeric registry value converts to true when non-zero. A missing
                            // key or value gives false.
                            _bEnableMapAgent = Convert.ToBoolean(obj);
                        }
                        else
                        {
                            _bEnableMapAgent = false;
                        }
                        msKey.Close();
                    }
                    else
                    {
                        _bEnableMapAgent = false;
                    }
                }
                return _bEnableMapAgent;
            }
        }
    }
}
