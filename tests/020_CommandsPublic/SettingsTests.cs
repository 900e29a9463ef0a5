using System;
using System.Collections.Generic;
using Commands.Public;
using Microsoft.Win32;
using Xunit;

namespace Tests.CommandsPublicPart
{
    [Collection("Commands registry")]
    public class SettingsTests
    {
        const string KeyName = @"Software\CyviVia\Commands";

        // A fresh instance through the private constructor reads the key as it is now; the shared
        // instance of Get opened it when the class was first used.
        static ISettings Fresh()
        {
            return (ISettings)Activator.CreateInstance(typeof(Settings), true);
        }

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
        public void ReadsValuesUnderCommandsKeyWithDefaultsForMissingOnes()
        {
            WithKey(key =>
            {
                key.SetValue("ServerURL", "http://core1/CyviVia/Commands/Commands.svc");
                key.SetValue("TimeoutMinutes", 5, RegistryValueKind.DWord);
                key.DeleteValue("PollIntervalMS", false);

                Assert.IsType<Settings>(Settings.Get());
                ISettings settings = Fresh();
                Assert.Equal("http://core1/CyviVia/Commands/Commands.svc", settings.ServerURL);
                Assert.Equal(5, settings.TimeoutMinutes);
                Assert.Equal(600000, settings.PollIntervalMS);
            });
        }

        [Fact]
        public void RaiseCommandProcessedEventsIsStoredAsOneOrZero()
        {
            WithKey(key =>
            {
                ISettings settings = Fresh();
                settings.RaiseCommandProcessedEvents = true;
                Assert.Equal(1, key.GetValue("RaiseCommandProcessedEvents"));
                Assert.True(settings.RaiseCommandProcessedEvents);
                key.SetValue("RaiseCommandProcessedEvents", 7, RegistryValueKind.DWord);
                Assert.True(settings.RaiseCommandProcessedEvents);
                settings.RaiseCommandProcessedEvents = false;
                Assert.False(settings.RaiseCommandProcessedEvents);
            });
        }
    }
}
