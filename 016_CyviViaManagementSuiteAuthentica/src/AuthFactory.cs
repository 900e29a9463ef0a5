/*
 * Keeps a registry of authentication plugin types, keyed by display name, and creates plugin
 * instances from it on request. The static constructor first registers the three built-in plugins.
 * It then scans a Plugins\Auth folder for DLLs and adds each concrete IAuthPlugin type it finds,
 * skipping any file whose loading throws. Callers ask for a plugin by name or by type, and each
 * request gets a fresh instance. Unless told otherwise, that instance is authenticated with the
 * given credential before it is returned, and a name not in the registry yields null. The registry
 * is filled only during static construction and is only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Security;

using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.Authentication
{
    public static class AuthFactory
    {
        /// <summary>
        /// Registry entry. An embedded entry needs only a non-empty name and a type. An entry
        /// loaded from a DLL also needs the file path and the loaded assembly, or construction
        /// throws.
        /// </summary>
        private class AuthPluginInfo
        {
            private string _name;
            private string _path;
            private Assembly _asm;
            private Type _t;
            private bool _embedded;

            public AuthPluginInfo(string name, string filePath, Assembly asm, Type t, bool embedded)
            {
                // Built-in entries keep no path or assembly, so Path and Asm stay null for them.
                if (embedded && name.Length > 0 && t != null)
                {
                    _embedded = embedded;
                    _name = name;
                    _t = t;
                }
                else if (name.Length > 0 && filePath.Length > 0 && asm != null && t != null)
                {
                    _name = name;
                    _path = filePath;
                    _asm = asm;
                    _t = t;
                }
                else
                    throw new Exception("Invalid plugin: " + name);
            }

            public string Name { get { return _name; } }
            public string Path { get { return _path; } }
            public Assembly Asm { get { return _asm; } }
            public Type PluginType { get { return _t; } }
            public bool Embedded { get { return _embedded; } }
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so a DLL plugin whose display name is already
        /// registered fails inside LoadPlugins and is not added.
        /// </summary>
        private static Dictionary<string, AuthPluginInfo> authPlugins;
        static AuthFactory()
        {
            authPlugins = new Dictionary<string, AuthPluginInfo>();
            // The keys are read from throwaway instances, so each key matches the DisplayName the
            // plugin itself reports.
            string n = new DefaultAuthPlugin().DisplayName;
            string n2 = new DefaultSSOAuthPlugin().DisplayName;
            string n3 = new DefaultUnattendedPlugin().DisplayName;

            authPlugins.Add(n, new AuthPluginInfo(n, "", null, typeof(DefaultAuthPlugin), true));
            authPlugins.Add(n2, new AuthPluginInfo(n2, "", null, typeof(DefaultSSOAuthPlugin), true));
            authPlugins.Add(n3, new AuthPluginInfo(n3, "", null, typeof(DefaultUnattendedPlugin), true));
            string path;
            try
            {
                // If reading DB.SetupPath throws, the working directory is the base instead. For
                // example, a base of C:\App gives C:\App\Plugins\Auth after the next step.
                path = System.IO.Path.Combine(DB.SetupPath, "Plugins");
            }
            catch
            {
                path = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Plugins");
            }
            path = System.IO.Path.Combine(path, "Auth");
            if (Directory.Exists(path))
            {
                DirectoryInfo dirInf = new DirectoryInfo(path);
                FileInfo[] files = dirInf.GetFiles("*.dll");
                if (files != null)
                {
                    foreach (FileInfo file in files)
                    {
                        // A failure in one DLL, including a duplicate display name, abandons that
                        // file's remaining types but still lets the other files load.
                        try
                        {
                            LoadPlugins(file);
                        }
                        catch
                        {
                            //do nothing
                        }
                    }
                }
            }
        }

        public static IAuthPlugin GetAuthPlugin(string authName, ICredential cred)
        {
            return GetAuthPlugin(authName, cred, true);
        }

        /// <summary>
        /// Passing false for authenticate returns a new, unauthenticated instance. Exceptions from
        /// Authenticate reach the caller unchanged.
        /// </summary>
        public static IAuthPlugin GetAuthPlugin(string authName, ICredential cred, bool authenticate)
        {
            if (authPlugins.ContainsKey(authName))
            {
                AuthPluginInfo info = authPlugins[authName];

                IAuthPlugin plugin = (IAuthPlugin)Activator.CreateInstance(info.PluginType);
                if (authenticate)
                    plugin.Authenticate(cred);
                return plugin;
            }
            else
            {
                return null;
            }
        }

        public static IAuthPlugin GetAuthPlugin(Type authPluginType, ICredential cred)
        {
            return GetAuthPlugin(authPluginType, cred, true);
        }

        /// <summary>
        /// The instance is created before the registry check, and membership is judged by the
        /// DisplayName it reports rather than by the type itself.
        /// </summary>
        public static IAuthPlugin GetAuthPlugin(Type authPluginType, ICredential cred, bool authenticate)
        {
            IAuthPlugin plugin = (IAuthPlugin)Activator.CreateInstance(authPluginType);
            if (authPlugins.ContainsKey(plugin.DisplayName))
            {
                if (authenticate)
                    plugin.Authenticate(cred);
                return plugin;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a copy of the keys, so changing the list does not change the registry.
        /// </summary>
        public static List<string> GetAvailableAuthentications()
        {
            return new List<string>(authPlugins.Keys);
        }

        private static void LoadPlugins(FileInfo file)
        {
            // Loading is by full path. GetTypes throws if any type in the assembly cannot be
            // loaded, and the catch in the static constructor absorbs that.
            Assembly asm = Assembly.LoadFile(file.FullName);

            foreach (Type t in asm.GetTypes())
            {
                // Only concrete IAuthPlugin types are taken, and each needs a public parameterless
                // constructor for CreateInstance to succeed.
                if (typeof(IAuthPlugin).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
                {
                    // This instance only supplies DisplayName; later requests create their own
                    // instances from the stored type.
                    IAuthPlugin plugin = (IAuthPlugin)Activator.CreateInstance(t);
                    if (plugin != null)
                        authPlugins.Add(plugin.DisplayName, new AuthPluginInfo(plugin.DisplayName, file.FullName, asm, t, false));
                }
            }
        }

    }
}
