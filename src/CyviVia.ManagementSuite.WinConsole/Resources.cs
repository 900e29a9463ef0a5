using System.Resources;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>The console's own strings (Strings.resx), looked up by key.</summary>
    public static class Resources
    {
        private static readonly ResourceManager _strings = new ResourceManager("CyviVia.ManagementSuite.WinConsole.Strings", typeof(Resources).Assembly);

        public static string GetString(string key)
        {
            return _strings.GetString(key);
        }

        /// <summary>"@text" is shown as written; a key shows its string, or itself when it has none.</summary>
        internal static string GetMenuText(string name)
        {
            if (string.IsNullOrEmpty(name) || name[0] == '@')
                return name == null ? "" : name.Substring(name.Length > 0 ? 1 : 0);
            return GetString(name) ?? name;
        }
    }
}
