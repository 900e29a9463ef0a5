/*
 * The factory opens the key once and hands it to the private constructor; the typed getters all go
 * through GetValue, which holds the single null-key check.
 */
using Microsoft.Win32;

namespace ConfigurationHelper
{
    public class RegistrySettings
    {
        /// <summary>
        /// Null when OpenSubKey finds no such subkey; otherwise the key is opened read-only.
        /// </summary>
        RegistryKey _key;

        public static RegistrySettings GetHKLMBasedSettings(string subKeyPathFromHKLM)
        {
            return new RegistrySettings(Registry.LocalMachine.OpenSubKey(subKeyPathFromHKLM));
        }

        public string GetString(string valueName, string defaultValue)
        {
            return this.GetValue(valueName, defaultValue) as string;
        }

        public int GetInt(string valueName, int defaultValue)
        {
            // Expects a DWORD value, which comes back boxed as an int.
            return (int)this.GetValue(valueName, defaultValue);
        }

        public object GetValue(string valueName, object defaultValue)
        {
            if(_key == null)
            {
                return defaultValue;
            }

            return _key.GetValue(valueName, defaultValue);
        }

        private RegistrySettings(RegistryKey key)
        {
            _key = key;
        }
    }
}
