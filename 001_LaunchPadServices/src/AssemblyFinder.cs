/*
 * Once per process, reads an install path from the local machine registry, loads a data assembly
 * from it and calls that assembly's static ActivateAssemblyFinder method by reflection. Each
 * missing piece (key, value, empty path, type or method) ends the call quietly. Any exception is
 * swallowed, so callers never see a failure.
 */
using System;
using System.Reflection;
using Microsoft.Win32;

namespace LaunchPad.Services
{
    public class AssemblyFinder
    {
        //Only activate this class a single time
        private static bool _ActivateAssemblyFinder = false;

        public static void ActivateAssemblyFinder()
        {
            if (_ActivateAssemblyFinder == true)
            {
                return;
            }
            // Set before any lookup, so a failed attempt is not repeated on later calls.
            _ActivateAssemblyFinder = true;
            try
            {
                RegistryKey setupKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CyviVia\ManagementSuite\Setup");
                if (null == setupKey)
                {
                    return;
                }
                object defaultValue;
                using (setupKey)
                {
                    defaultValue = setupKey.GetValue("LdmainPath");
                }
                if (null == defaultValue)
                {
                    return;
                }
                string mainPath = defaultValue.ToString();
                if (string.IsNullOrEmpty(mainPath))
                {
                    return;
                }
                // The file name is appended directly, so the stored path must end with a directory
                // separator to resolve.
                Assembly containerAssembly = Assembly.LoadFrom(mainPath + "CyviVia.ManagementSuite.Data.dll");
                if (null == containerAssembly)
                {
                    return;
                }
                Type containerType = containerAssembly.GetType("CyviVia.ManagementSuite.Data.ExportableContainer");
                if (null == containerType)
                {
                    return;
                }
                MethodInfo activateMethod = containerType.GetMethod("ActivateAssemblyFinder", BindingFlags.Public | BindingFlags.Static);
                if (null == activateMethod)
                {
                    return;
                }
                // The method is static, so the first argument to Invoke is ignored. No parameters
                // are passed.
                activateMethod.Invoke(containerAssembly, new object[] { });
            }
            catch (Exception)
            {
                // not finding shared assembly is not major error as this fuctionality is just cleanliness for support libraries.
            }
        }
    }

}
