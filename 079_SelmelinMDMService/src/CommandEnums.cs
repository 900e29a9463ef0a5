/*
 * Numbers the on-demand worker and the profile evaluation read: the platform and command ids an
 * on-demand request carries (the numbers the demand-command web service sends), and the queue
 * priorities of profile commands (the queue hands out the lowest priority first: realtime
 * commands 10-30 and inventory 41-47 go before these).
 */
namespace Selmelin.MDM.Service
{
    public static class PlatformType
    {
        public enum ePlatformType
        {
            BLACKBERRY = 3,
            APPLE = 4,
            ANDROID = 5,
        }
    }

    public static class DemandCommandType
    {
        public enum eDemandCommandType
        {
            WIPE = 1,
            LOCK = 2,
            REMOVE_PASSCODE = 3,
            INVENTORY = 4,
            POLICY = 5,
            UNMANAGE = 6,
            POKE = 9,
            DELETE_ALL = 10,
            CHANGE_PASSCODE = 11,
        }
    }

    public static class Enums
    {
        public enum CommandPriorityLevel
        {
            RemovePayloads = 50,
            RemovePushProvisionProfiles = 51,
            InstallProfiles = 52,
            SecureInstallProfiles = 53,
            InstallCorporateApps = 54,
            InventoryDataProfiles = 60,
            InventoryDataProvProfiles = 61,
        }
    }
}
