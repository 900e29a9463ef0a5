/*
 * Declares the fixed lists of built-in groups and built-in permissions as two enumerations with
 * explicit integer values. Both reserve -1 for Unknown and number the real entries upward from 1.
 */
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Common
{
    /// <summary>
    /// Each member has an explicit value, so reordering members does not change them; the defined
    /// entries run from 1 to 7.
    /// </summary>
    public enum CannedGroups
    {
        Unknown = -1,
        Administrator = 1,
        DeviceManagement = 2,
        RemoteControlTools = 3,
        Security = 4,
        SoftwareDistribution = 5,
        Reporting = 6,
        vPro = 7
    };

    /// <summary>
    /// Runs without gaps from 1 to 37; Administrator is 1 here as in CannedGroups, but the two
    /// enumerations are separate types.
    /// </summary>
    public enum CannedPermissions
    {
        Unknown = -1,
        Administrator = 1,
        AddOrDeleteDevices = 2,
        DeviceMonitoring = 3,
        DevicePowerControl = 4,
        ManageLocalUsersAndGroups = 5,
        ManagePublicDeviceGroups = 6,
        UnmanagedDeviceDiscovery = 7,
        Chat = 8,
        ExecutePrograms = 9,
        Reboot = 10, 
        RemoteControl = 11,
        TransferFiles = 12, 
        NetworkAccessControl = 13,
        PatchAndCompliance = 14,
        SecurityConfigurations = 15,
        DeliveryMethods = 16,
        DirectoryManagement = 17,
        DistributionPackages = 18,
        ManageScripts = 19,
        AgentConfiguration = 20,
        Alerting = 21,
        BasicWebConsole = 22,
        CoreSynchronization = 23,
        CustomDataForms = 24,
        ThinClient = 25,
        LinkManagement = 26,
        OSDProvisioning = 27,
        PowerManagement = 28,
        PublicQueryManagement = 29,
        RefreshScopes = 30,
        SoftwareLicenseMonitoring = 31,
        UserAdministration = 32,
        Reports = 33,
        vPro = 34,
        ReportDesigner = 35,
        ContentReplication = 36,
        MobileManagement = 37,

        // The same permissions under the names the business layer's rights map uses.
        DeviceManagement = AddOrDeleteDevices,
        DeviceReporting = DeviceMonitoring,
        DeviceSecuritySettings = ManageLocalUsersAndGroups,
        DeviceGroups = ManagePublicDeviceGroups,
        DeviceDiscovery = UnmanagedDeviceDiscovery,
        RemoteMessaging = Chat,
        RemoteExecute = ExecutePrograms,
        RemoteReboot = Reboot,
        RemoteFileTransfer = TransferFiles,
        ServiceAccessControl = NetworkAccessControl,
        SoftwareBasedPatchManagement = PatchAndCompliance,
        SecurityConfiguration = SecurityConfigurations,
        SoftwareDistributionPackages = DeliveryMethods,
        ActiveDirectory = DirectoryManagement,
        SoftwareDistribution = DistributionPackages,
        TaskMacro = ManageScripts,
        HandheldApplication = ThinClient,
        LDInstaller = OSDProvisioning,
        PublicQueries = PublicQueryManagement,
        ReapplyScopes = RefreshScopes,
        ServiceLevelMonitoring = SoftwareLicenseMonitoring,
        Reporting = Reports,
        Mobile = MobileManagement
    };

    /// <summary>
    /// Ids of the remote control permission definitions that a time restriction takes away.
    /// </summary>
    public enum UMPermissionDefinitionIdn
    {
        CONSOLE_MANAGE_REMOTE_CONTROL = CannedPermissions.RemoteControl,
        CONSOLE_MANAGE_REMOTE_CONTROL_EXCLUDE_USER = 38,
        CONSOLE_MANAGE_REMOTE_CONTROL_INVITE = 39,
        CONSOLE_MANAGE_REMOTE_CONTROL_REPLACE_INVITED_REQUESTER = 40,
        CONSOLE_MANAGE_REMOTE_CONTROL_VIEW_INVITEE_SCREEN = 41
    };
}
