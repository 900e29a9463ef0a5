/*
 * Passes iOS settings reads and writes straight to the DevicePolicySettingsDb instance, reading by
 * an integer identity and updating from a whole settings object.
 */
using Mobile.Business.Database;
using Mobile.Public;
using Mobile.Public.IOSSettings;
using Mobile.Diagnostics;

namespace Mobile.Business
{
    public class IOSProfileSettings
    {
        public static iOSSettings GetIOSSettings(int identity)
        {
            return DevicePolicySettingsDb.GetInstance().GetIOSSettings(identity);
        }

        public static void UpdateIOSSettings(iOSSettings settings)
        {
            DevicePolicySettingsDb.GetInstance().UpdateIOSSettings(settings);
        }
    }
}
