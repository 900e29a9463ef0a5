/*
 * On application start, a one-time hook reads an install folder from the local machine registry,
 * loads a data assembly from that folder and invokes a public static activation method inside it.
 * The other application and session events have empty bodies.
 */
namespace Mobile.MDMSecure
{
    using System;
    using System.Web;
    using System.Web.Security;

    public class Global : System.Web.HttpApplication
    {

        protected void Application_Start(object sender, EventArgs e)
        {
            CyviVia.ManagementSuite.AssemblyFinder.ActivateAssemblyFinder();
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}

namespace CyviVia.ManagementSuite
{
    using System;
    using Microsoft.Win32;
    using System.Reflection;

    public class AssemblyFinder
    {
        /// <summary>
        /// Static, so it is shared by every caller in the application domain for the life of the
        /// process.
        /// </summary>
        static bool _ActivateAssemblyFinder;
        public static void ActivateAssemblyFinder()
        {
            // The flag is set before any work and before the try, so a failed attempt still
            // counts. Every later call returns at once without retrying.
            if (_ActivateAssemblyFinder)
                return;
            _ActivateAssemblyFinder = true;

            // Any exception from loading or invoking is swallowed, so application start continues
            // whether or not activation happened.
            try
            {
                // A missing key, value or path ends the method quietly, with nothing loaded.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup");
                if (key == null)
                    return;

                object value;
                // The using block releases the registry key as soon as the value has been read.
                using (key)
                    value = key.GetValue("LdmainPath");
                if (value == null)
                    return;

                // The path is joined to the file name with no separator added, so the registry
                // value must end in one: a value of "D:\App\" yields "D:\App\" followed by the DLL
                // name.
                string path = value.ToString();
                if (string.IsNullOrEmpty(path))
                    return;

                // Load the dll
                Assembly assembly = Assembly.LoadFrom(path + "CyviVia.ManagementSuite.Data.dll");
                if (assembly == null)
                    return;

                // Get the exportable container
                Type type = assembly.GetType("CyviVia.ManagementSuite.Data.ExportableContainer");
                if (type == null)
                    return;

                // Only a public static method with this name is looked up.
                MethodInfo method = type.GetMethod("ActivateAssemblyFinder", BindingFlags.Public | BindingFlags.Static);
                if (method == null)
                    return;

                // The empty argument array matches a parameterless method. For a static method the
                // target argument passed to Invoke is ignored.
                method.Invoke(assembly, new object[] { });
            }
            catch (Exception)
            {
            }
        }
    }
}
