/*
 * Defines a plain data holder for one applet: its internal and localized names, its selection and
 * activity flags, and its component type.
 */
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SimpleMsi;


namespace ClientConfig
{
    /// <summary>
    /// There is no constructor or logic, so every field keeps its type's default until a caller
    /// sets it.
    /// </summary>
    public class AppletInfo
    {
        public string Name;
        public string LocalizedName;
        public bool IsSelected;
        public bool IsComponentActive;
        public ComponentType ComponentType;
    }
}
