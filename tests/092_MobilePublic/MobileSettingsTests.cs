using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Mobile.Public;
using Xunit;

namespace Tests.MobilePublicPart
{
    [Collection("Mobility registry")]
    public class MobileSettingsTests
    {
        const string KeyName = @"Software\CyviVia\Mobility";

        static void WithKey(Action<RegistryKey> test)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName))
            {
                var saved = new Dictionary<string, object>();
                foreach (string name in key.GetValueNames())
                {
                    saved[name] = key.GetValue(name);
                }
                try
                {
                    test(key);
                }
                finally
                {
                    foreach (string name in key.GetValueNames())
                    {
                        key.DeleteValue(name);
                    }
                    foreach (var pair in saved)
                    {
                        key.SetValue(pair.Key, pair.Value);
                    }
                }
            }
        }

        [Fact]
        public void ReadsMobilityKeyWithDefaultsForMissingValues()
        {
            WithKey(key =>
            {
                key.SetValue("ServerURL", "https://core1/CyviVia/Mobility/MobileWebService.svc");
                key.SetValue("MobilityCallTimeout", 9, RegistryValueKind.DWord);
                key.SetValue("DumpActiveSyncDiscoveryData", 2, RegistryValueKind.DWord);
                key.DeleteValue("CleanupExchangeHandlerTempFiles", false);
                key.DeleteValue("NumberRetriesThumpCommandsService", false);

                Assert.IsType<Settings>(Settings.Get());
                // A fresh instance reads the key as it is now; Get's instance opened it at first use.
                var settings = (ISettings)Activator.CreateInstance(typeof(Settings), true);
                Assert.Equal("https://core1/CyviVia/Mobility/MobileWebService.svc", settings.ServerURL);
                Assert.Equal(9, settings.MobilityCallTimeoutMinutes);
                Assert.True(settings.DumpActiveSyncDiscoveryData);
                Assert.True(settings.CleanupExchangeHandlerTempFiles);
                Assert.Equal(3, settings.NumberRetriesThumpCommandsService);

                settings.ViewRootType = "user";
                Assert.Equal("user", key.GetValue("ViewRootType"));
                Assert.Equal("user", settings.ViewRootType);
            });
        }
    }
}
