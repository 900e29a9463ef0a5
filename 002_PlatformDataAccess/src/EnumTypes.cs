/*
 * Both enums number their members from zero in declaration order, so reordering members changes
 * their numeric values.
 */
namespace PlatformDataAccess
{
    public enum AthenaPlatformType
    {
        None,

        WindowsMobile_WindowsCE,
        Symbian,
        Blackberry,
        iOS,
        Android,
        WebOS,
        WindowsPhone,
        Windows,
    }

    public enum AthenaCommandType
    {
        FORCE_CHECKIN,
        GET_INVENTORY,
        LOCK,
        REMOVE_PASSCODE,
        UNMANAGE,
        UPDATE_POLICIES,
        WIPE,
        RESET_PASSCODE,
        UNMANAGE_AND_PUSH,
        RESET_AGENT,
        DELETE_ALL_COMMANDS,

        // Android agent command names, sent by name.
        policy_wipe,
        policy_lock,
        policy,
        collector,
        updater,
        unmanage,
    }
}
