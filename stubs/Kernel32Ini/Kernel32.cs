// Stand-in for kernel32's GetPrivateProfileString and GetPrivateProfileInt: the same arguments and
// answers, read from the INI file with managed code. Section and key names match without regard to
// case; a missing file, section or key gives the default.
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Kernel32Ini
{
    public static class Kernel32
    {
        private static string Find(string section, string key, string filePath)
        {
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                return null;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = String.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (inSection && eq > 0 && String.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    string value = line.Substring(eq + 1).Trim();
                    if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                        value = value.Substring(1, value.Length - 2);
                    return value;
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the value (or def) into retVal, cut to size - 1 characters, and returns its length.
        /// </summary>
        public static uint GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, uint size, string filePath)
        {
            string value = Find(section, key, filePath) ?? def ?? String.Empty;
            if (size == 0)
                return 0;
            if (value.Length > size - 1)
                value = value.Substring(0, (int)size - 1);
            retVal.Length = 0;
            retVal.Append(value);
            return (uint)value.Length;
        }

        public static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath)
        {
            return (int)GetPrivateProfileString(section, key, def, retVal, (uint)Math.Max(size, 0), filePath);
        }

        /// <summary>
        /// The leading digits of the value as a number, 0 when it has none, or def when absent.
        /// </summary>
        public static int GetPrivateProfileInt(string section, string key, int def, string filePath)
        {
            string value = Find(section, key, filePath);
            if (value == null)
                return def;
            int end = 0;
            if (end < value.Length && (value[end] == '-' || value[end] == '+'))
                end++;
            while (end < value.Length && Char.IsDigit(value[end]))
                end++;
            int result;
            return Int32.TryParse(value.Substring(0, end), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out result) ? result : 0;
        }
    }
}
