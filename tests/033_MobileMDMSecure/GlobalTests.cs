using System;
using System.IO;
using System.Reflection;
using CyviVia.ManagementSuite.Data;
using Microsoft.Win32;
using Mobile.MDMSecure;
using Xunit;

namespace Tests.MDMSecurePart
{
    public class GlobalTests
    {
        const string Setup = @"SOFTWARE\CyviVia\ManagementSuite\Setup";

        [Fact]
        public void Application_start_turns_on_the_assembly_finder_of_the_install_folder()
        {
            FieldInfo active = typeof(ExportableContainer).GetField("_assemblyFinderActive", BindingFlags.NonPublic | BindingFlags.Static);
            object old;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Setup))
            {
                old = key.GetValue("LdmainPath");
                key.SetValue("LdmainPath", Path.GetDirectoryName(typeof(ExportableContainer).Assembly.Location) + Path.DirectorySeparatorChar);
            }
            try
            {
                typeof(Global).GetMethod("Application_Start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new Global(), new object[] { null, EventArgs.Empty });
            }
            finally
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Setup))
                    if (old == null) key.DeleteValue("LdmainPath"); else key.SetValue("LdmainPath", old);
            }
            Assert.True((bool)active.GetValue(null));
        }
    }
}
