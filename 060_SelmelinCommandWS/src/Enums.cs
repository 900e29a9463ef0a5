namespace Selmelin.CommandWS
{
    /// <summary>
    /// Enumberation mirror that specifies the set of platform types that
    /// the web server currently supports.
    /// </summary>
    public enum AthenaPlatformType : int
    {
        None = 0,
        WindowsMobile_WindowsCE = 1,
        Symbian = 2,
        Blackberry = 3,
        iOS = 4,
        Android = 5,
        WebOS = 6,
        WindowsPhone = 7,
        Windows = 8
    };

    /// <summary>
    /// Enumberation mirror that specifies the set of command types that
    /// the web server currently supports.
    /// </summary>
    public enum AthenaCommandType : int
    {
        None = 0,
        Wipe = 1,
        Lock = 2,
        ResetPasscode = 3,
        RequestInventory = 4,
        RefreshPolicy = 5,
        UnmanageDevice = 6,
        UnmanageDeviceAndPush = 7,
        ResetAgent = 8,
        ForceCheckIn = 9,
        DeleteAllDeviceCommands = 10
    };

}
