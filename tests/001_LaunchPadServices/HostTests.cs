using System;
using System.IO;
using System.Reflection;
using CyviVia.ManagementSuite.Data;
using LaunchPad.Services;
using LaunchPad.Services.Factory;
using Microsoft.Win32;
using Xunit;

namespace Tests.LaunchPadServices
{
    /// <summary>How 001's host gets its service objects and the data layer's assembly finder.</summary>
    public class HostTests
    {
        [Fact]
        public void TheInstanceProviderBuildsBothServicesFromOneContainer()
        {
            Assert.Same(UnityInstanceProvider.GetContainer(), UnityInstanceProvider.GetContainer());
            Assert.IsType<ConsoleService>(new UnityInstanceProvider(typeof(ConsoleService)).GetInstance(null));
            Assert.IsType<ClientService>(new UnityInstanceProvider(typeof(ClientService)).GetInstance(null, null));
        }

        [Fact]
        public void TheAssemblyFinderLoadsTheDataAssemblyOfTheSetupFolder()
        {
            const string Setup = @"SOFTWARE\CyviVia\ManagementSuite\Setup";
            FieldInfo active = typeof(ExportableContainer).GetField("_assemblyFinderActive", BindingFlags.NonPublic | BindingFlags.Static);
            // Both flags hold once per process; the test starts them afresh.
            active.SetValue(null, false);
            typeof(AssemblyFinder).GetField("_ActivateAssemblyFinder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            object old;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Setup))
            {
                old = key.GetValue("LdmainPath");
                key.SetValue("LdmainPath", Path.GetDirectoryName(typeof(ExportableContainer).Assembly.Location) + Path.DirectorySeparatorChar);
            }
            try
            {
                AssemblyFinder.ActivateAssemblyFinder();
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
