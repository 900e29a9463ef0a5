using System;
using ConfigurationHelper;
using Microsoft.Win32;
using Xunit;

namespace Tests.ConfigurationHelperPart
{
    public class RegistrySettingsTests
    {
        [Fact]
        public void ReadsTypedValuesAndFallsBackToDefaults()
        {
            string path = @"SOFTWARE\CyviVia\Tests\ConfigurationHelper";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue("Name", "core1");
                key.SetValue("Port", 8321, RegistryValueKind.DWord);
            }
            RegistrySettings settings = RegistrySettings.GetHKLMBasedSettings(path);
            Assert.Equal("core1", settings.GetString("Name", "x"));
            Assert.Equal(8321, settings.GetInt("Port", 1));
            Assert.Equal(7, settings.GetInt("Missing", 7));
            Assert.Equal("d", RegistrySettings.GetHKLMBasedSettings(@"SOFTWARE\CyviVia\Tests\NoSuchKey").GetString("Name", "d"));
        }
    }
}
