/*
 * Defines the catalog of console rights as an enum whose members each carry a serialized path for
 * XmlSerializer and a slash-separated display path. It also defines a two-value enum and a
 * COM-exposed interface for checking and resolving requested rights. The rights' integer values
 * are set explicitly, so their order in the source does not affect them, and their XmlEnum strings
 * decide what text appears in serialized XML. The interface is dual and registered under a fixed
 * GUID. Only its members without ComVisible(false) reach COM clients, and its Obsolete flag makes
 * every use of the interface raise a compiler warning.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.UserManagement.Common;
using CyviVia.ManagementSuite.UserManagement.Common.Containers;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    /// <summary>
    /// No values are given, so Amp is 0 and FakeAmp is 1, and adding a member before either would
    /// shift its value.
    /// </summary>
    public enum ResolutionType
    {
        Amp,
        FakeAmp
    }

    /// <summary>
    /// XmlSerializer writes and reads each member as its XmlEnum text, not its C# name; for
    /// example, AgentConfigView is written as "AgentConfig/View". Renaming a member therefore
    /// leaves the XML unchanged, while editing an XmlEnum string changes what is written and which
    /// stored text can be read back. Text matching no XmlEnum string makes deserialization fail
    /// rather than yield Unknown. The Description path is the display form read through
    /// System.ComponentModel; it starts with the product segment that the XmlEnum text leaves out.
    /// Each XmlEnum string should stay distinct so that a piece of text maps back to one member.
    /// </summary>
    public enum DALSALORRights
    {
        /// <summary>
        /// Values run from 0 to 103 with none repeated. Giving a new member a number already in use
        /// would make two names share one integer.
        /// </summary>
        [XmlEnum("Administrator"), Description("CyviVia Management Suite/Administrator")]
        Administrator = 0,
        [XmlEnum("AgentConfig/View"), Description("CyviVia Management Suite/Agent configuration/View")]
        AgentConfigView = 1,
        [XmlEnum("AgentConfig/Edit"), Description("CyviVia Management Suite/Agent configuration/Edit")]
        AgentConfigEdit = 2,
        [XmlEnum("AgentConfig/Deploy"), Description("CyviVia Management Suite/Agent configuration/Deploy")]
        AgentConfigDeploy = 3,
        [XmlEnum("AgentConfig/EditPublic"), Description("CyviVia Management Suite/Agent configuration/Edit Public")]
        AgentConfigEditPublic = 4,
        /// <summary>
        /// Member indentation varies below but has no effect; only the explicit number sets each
        /// value.
        /// </summary>
        [XmlEnum("Alerting/View"), Description("CyviVia Management Suite/Alerting/View")]
            AlertingView = 5,
        [XmlEnum("Alerting/Edit"), Description("CyviVia Management Suite/Alerting/Edit")]
            AlertingEdit = 6,
        [XmlEnum("Alerting/Deploy"), Description("CyviVia Management Suite/Alerting/Deploy")]
            AlertingDeploy = 7,
        [XmlEnum("BasicWebConsole/View"), Description("CyviVia Management Suite/Basic web console/View")]
            BasicWebConsoleView = 8,
        [XmlEnum("CoreSynchronization/View"), Description("CyviVia Management Suite/Core synchronization/View")]
            CoreSynchronizationView = 9,
        [XmlEnum("CoreSynchronization/Edit"), Description("CyviVia Management Suite/Core synchronization/Edit")]
            CoreSynchronizationEdit = 10,
        [XmlEnum("CustomDataForms/View"), Description("CyviVia Management Suite/Custom data forms/View")]
            CustomDataFormsView = 11,
        [XmlEnum("CustomDataForms/Edit"), Description("CyviVia Management Suite/Custom data forms/Edit")]
            CustomDataFormsEdit = 12,
        [XmlEnum("CustomDataForms/Deploy"), Description("CyviVia Management Suite/Custom data forms/Deploy")]
            CustomDataFormsDeploy = 13,
        /// <summary>
        /// Paths are not fixed in depth. This one has three segments under DeviceManagement, and
        /// the display text words the middle segment differently from the serialized text.
        /// </summary>
        [XmlEnum("DeviceManagement/AddDeleteDevices/Edit"), Description("CyviVia Management Suite/Device management/Add or delete devices/Edit")]
            AddDeleteDevicesEdit = 14,
        /// <summary>
        /// The member name and the serialized segment are spelled differently, so code that looks a
        /// right up by its stored text must use the XmlEnum string, not the member name.
        /// </summary>
        [XmlEnum("DeviceManagement/ManagePublicDeviceGroups/EditPublic"), Description("CyviVia Management Suite/Device management/Manage public device groups/Edit Public")]
            ManagedPublicDeviceGroupsEditPublic = 15,
        [XmlEnum("DeviceManagement/UnmanagedDeviceDiscovery/View"), Description("CyviVia Management Suite/Device management/Unmanaged device discovery/View")]
            UnmanagedDeviceDiscoveryView = 16,
        [XmlEnum("DeviceManagement/UnmanagedDeviceDiscovery/Edit"), Description("CyviVia Management Suite/Device management/Unmanaged device discovery/Edit")]
            UnmanagedDeviceDiscoveryEdit = 17,
        [XmlEnum("DeviceManagement/UnmanagedDeviceDiscovery/Deploy"), Description("CyviVia Management Suite/Device management/Unmanaged device discovery/Deploy")]
            UnmanagedDeviceDiscoveryDeploy = 18,
        [XmlEnum("DeviceManagement/DeviceMonitoring/View"), Description("CyviVia Management Suite/Device management/Device monitoring/View")]
            DeviceMonitoringView = 19,
        [XmlEnum("DeviceManagement/DeviceMonitoring/Edit"), Description("CyviVia Management Suite/Device management/Device monitoring/Edit")]
            DeviceMonitoringEdit = 20,
        [XmlEnum("DeviceManagement/ManageLocalUsersAndGroups/Edit"), Description("CyviVia Management Suite/Device management/Manage local users and groups/Edit")]
            ManageLocalUsersAndGroupsEdit = 21,
        [XmlEnum("DeviceManagement/DevicePowerControl/Edit"), Description("CyviVia Management Suite/Device management/Device power control/Edit")]
            DevicePowerControlEdit = 22,
        /// <summary>
        /// The serialized segment and the display segment need not match. XML carries
        /// "Handheld/View", while users see the Description path.
        /// </summary>
        [XmlEnum("Handheld/View"), Description("CyviVia Management Suite/Thin Client/View")]
            HandheldView = 23,
        [XmlEnum("Handheld/Edit"), Description("CyviVia Management Suite/Thin Client/Edit")]
            HandheldEdit = 24,
        [XmlEnum("Handheld/Deploy"), Description("CyviVia Management Suite/Thin Client/Deploy")]
            HandheldDeploy = 25,
        /// <summary>
        /// The lowercase "management" in these names and strings is matched exactly, so stored text
        /// has to use the same casing.
        /// </summary>
        [XmlEnum("Linkmanagement/View"), Description("CyviVia Management Suite/Link management/View")]
            LinkmanagementView = 26,
        [XmlEnum("Linkmanagement/Edit"), Description("CyviVia Management Suite/Link management/Edit")]
            LinkmanagementEdit = 27,
        [XmlEnum("Linkmanagement/Deploy"), Description("CyviVia Management Suite/Link management/Deploy")]
            LinkmanagementDeploy = 28,
        [XmlEnum("OSDeployment/View"), Description("CyviVia Management Suite/OS deployment - Provisioning/View")]
            OSDeploymentView = 29,
        [XmlEnum("OSDeployment/Edit"), Description("CyviVia Management Suite/OS deployment - Provisioning/Edit")]
            OSDeploymentEdit = 30,
        [XmlEnum("OSDeployment/Deploy"), Description("CyviVia Management Suite/OS deployment - Provisioning/Deploy")]
            OSDeploymentDeploy = 31,
        [XmlEnum("OSDeployment/EditPublic"), Description("CyviVia Management Suite/OS deployment - Provisioning/Edit Public")]
            OSDeploymentEditPublic = 32,
        [XmlEnum("PowerManagement/View"), Description("CyviVia Management Suite/Power management/View")]
            PowerManagementView = 33,
        [XmlEnum("PowerManagement/Edit"), Description("CyviVia Management Suite/Power management/Edit")]
            PowerManagementEdit = 34,
        [XmlEnum("PowerManagement/Deploy"), Description("CyviVia Management Suite/Power management/Deploy")]
            PowerManagementDeploy = 35,
        [XmlEnum("PowerManagement/EditPublic"), Description("CyviVia Management Suite/Power management/Edit Public")]
            PowerManagementEditPublic = 36,
        [XmlEnum("PublicQueryManagement/EditPublic"), Description("CyviVia Management Suite/Public query management/Edit Public")]
            PublicQueryManagementEditPublic = 37,
        [XmlEnum("RefreshScopes/Edit"), Description("CyviVia Management Suite/Refresh Scopes/Edit")]
        RefreshScopesEdit = 38,
        /// <summary>
        /// Edit is numbered before View here, which shows that the explicit numbers, not any action
        /// order, define each value.
        /// </summary>
        [XmlEnum("RemoteControlTools/RemoteControl/Edit"), Description("CyviVia Management Suite/Remote control tools/Remote control/Edit")]
            RemoteControlEdit = 39,
        [XmlEnum("RemoteControlTools/RemoteControl/View"), Description("CyviVia Management Suite/Remote control tools/Remote control/View")]
            RemoteControlView = 40,
        [XmlEnum("RemoteControlTools/ExecutePrograms/Edit"), Description("CyviVia Management Suite/Remote control tools/Execute programs/Edit")]
            ExecuteProgramsEdit = 41,
        [XmlEnum("RemoteControlTools/TransferFiles/Edit"), Description("CyviVia Management Suite/Remote control tools/Transfer files/Edit")]
            TransferFilesEdit = 42,
        [XmlEnum("RemoteControlTools/Chat/Edit"), Description("CyviVia Management Suite/Remote control tools/Chat/Edit")]
            ChatEdit = 43,
        [XmlEnum("RemoteControlTools/Reboot/Edit"), Description("CyviVia Management Suite/Remote control tools/Reboot/Edit")]
            RebootEdit = 44,
        [XmlEnum("Security/PatchAndCompliance/View"), Description("CyviVia Management Suite/Security/Patch and compliance/View")]
            PatchAndComplianceView = 45,
        [XmlEnum("Security/PatchAndCompliance/Edit"), Description("CyviVia Management Suite/Security/Patch and compliance/Edit")]
            PatchAndComplianceEdit = 46,
        [XmlEnum("Security/PatchAndCompliance/Deploy"), Description("CyviVia Management Suite/Security/Patch and compliance/Deploy")]
            PatchAndComplianceDeploy = 47,
        [XmlEnum("Security/PatchAndCompliance/EditPublic"), Description("CyviVia Management Suite/Security/Patch and compliance/Edit Public")]
            PatchAndComplianceEditPublic = 48,
        [XmlEnum("Security/SecurityConfigs/View"), Description("CyviVia Management Suite/Security/Security configurations/View")]
            SecurityConfigsView = 49,
        [XmlEnum("Security/SecurityConfigs/Edit"), Description("CyviVia Management Suite/Security/Security configurations/Edit")]
            SecurityConfigsEdit = 50,
        [XmlEnum("Security/SecurityConfigs/Deploy"), Description("CyviVia Management Suite/Security/Security configurations/Deploy")]
            SecurityConfigsDeploy = 51,
        [XmlEnum("Security/SecurityConfigs/EditPublic"), Description("CyviVia Management Suite/Security/Security configurations/Edit Public")]
            SecurityConfigsEditPublic = 52,
        [XmlEnum("Security/NetworkAccessControl/View"), Description("CyviVia Management Suite/Security/Network access control/View")]
            NetworkAccessControlView = 53,
        [XmlEnum("Security/NetworkAccessControl/Edit"), Description("CyviVia Management Suite/Security/Network access control/Edit")]
            NetworkAccessControlEdit = 54,
        [XmlEnum("SoftwareDistribution/DistributionPackages/View"), Description("CyviVia Management Suite/Software distribution/Distribution packages/View")]
            DistributionPackagesView = 55,
        [XmlEnum("SoftwareDistribution/DistributionPackages/Edit"), Description("CyviVia Management Suite/Software distribution/Distribution packages/Edit")]
            DistributionPackagesEdit = 56,
        [XmlEnum("SoftwareDistribution/DistributionPackages/Deploy"), Description("CyviVia Management Suite/Software distribution/Distribution packages/Deploy")]
            DistributionPackagesDeploy = 57,
        [XmlEnum("SoftwareDistribution/DistributionPackages/EditPublic"), Description("CyviVia Management Suite/Software distribution/Distribution packages/Edit Public")]
            DistributionPackagesEditPublic = 58,
        [XmlEnum("SoftwareDistribution/DeliveryMethods/View"), Description("CyviVia Management Suite/Software distribution/Delivery methods/View")]
            DeliveryMethodsView = 59,
        [XmlEnum("SoftwareDistribution/DeliveryMethods/Edit"), Description("CyviVia Management Suite/Software distribution/Delivery methods/Edit")]
            DeliveryMethodsEdit = 60,
        [XmlEnum("SoftwareDistribution/DeliveryMethods/EditPublic"), Description("CyviVia Management Suite/Software distribution/Delivery methods/Edit Public")]
            DeliveryMethodsEditPublic = 61,
        [XmlEnum("SoftwareDistribution/DirectoryManagement/View"), Description("CyviVia Management Suite/Software distribution/Directory management/View")]
            DirectoryManagementView = 62,
        [XmlEnum("SoftwareDistribution/DirectoryManagement/Edit"), Description("CyviVia Management Suite/Software distribution/Directory management/Edit")]
            DirectoryManagementEdit = 63,
        [XmlEnum("SoftwareDistribution/ManageScripts/View"), Description("CyviVia Management Suite/Software distribution/Manage scripts/View")]
            ManageScriptsView = 64,
        [XmlEnum("SoftwareDistribution/ManageScripts/Edit"), Description("CyviVia Management Suite/Software distribution/Manage scripts/Edit")]
            ManageScriptsEdit = 65,
        [XmlEnum("SoftwareDistribution/ManageScripts/Deploy"), Description("CyviVia Management Suite/Software distribution/Manage scripts/Deploy")]
            ManageScriptsDeploy = 66,
        [XmlEnum("SoftwareDistribution/ManageScripts/EditPublic"), Description("CyviVia Management Suite/Software distribution/Manage scripts/Edit Public")]
            ManageScriptsEditPublic = 67,
        /// <summary>
        /// These members use a short prefix in code but serialize under the full
        /// SoftwareLicenseMonitoring path.
        /// </summary>
        [XmlEnum("SoftwareLicenseMonitoring/View"), Description("CyviVia Management Suite/Software license monitoring/View")]
            SLMView = 68,
        [XmlEnum("SoftwareLicenseMonitoring/Edit"), Description("CyviVia Management Suite/Software license monitoring/Edit")]
            SLMEdit = 69,
        [XmlEnum("UserAdministration/View"), Description("CyviVia Management Suite/User administration/View")]
            UserAdministrationView = 70,
        [XmlEnum("Reporting/Report/Read"), Description("CyviVia Management Suite/Reporting/Report/Read")]
            ReportingReportRead = 71,
        [XmlEnum("Reporting/Report/Write"), Description("CyviVia Management Suite/Reporting/Report/Write")]
            ReportingReportWrite = 72,
        [XmlEnum("Reporting/Folder/Read"), Description("CyviVia Management Suite/Reporting/Folder/Read")]
            ReportingFolderRead = 73,
        [XmlEnum("Reporting/Folder/Write"), Description("CyviVia Management Suite/Reporting/Folder/Write")]
            ReportingFolderWrite = 74,
        /// <summary>
        /// This member serializes as "Reporting/Folder/Public" even though its name suggests an
        /// EditPublic action, so the XmlEnum string is the only reliable link to stored data.
        /// </summary>
        [XmlEnum("Reporting/Folder/Public"), Description("CyviVia Management Suite/Reporting/Folder/Public")]
            ReportingEditPublic = 75,
        [XmlEnum("Reporting/Folder/Deploy"), Description("CyviVia Management Suite/Reporting/Folder/Deploy")]
            ReportingDeploy = 76,
        [XmlEnum("vPro/Edit"), Description("CyviVia Management Suite/vPro/Edit")]
            vPro = 77,
        [XmlEnum("Reporting/Designer/Edit"), Description("CyviVia Management Suite/Reporting/Designer/Edit")]
            ReportDesignerEdit = 78,
        /// <summary>
        /// HPM Rights are a little different in format, but keep the same path layout.
        /// </summary>
        [XmlEnum("ThinkVantage/HardwarePasswordManager/DeviceProperties/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Device Properties/View")]
            HPMDevicePropertiesView = 79,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/DeviceEmergencyAdminPassword/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Device Emergency Admin Password/View")]
            HPMAdminPasswordView = 80,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/DeviceBIOSHDDPassword/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Device BIOS HDD Password/View")]
            HPMBIOSHDDPasswordView = 81,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/InternetAccountGroups/Edit"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Internet Account Groups/Edit")]
            HPMInternetAccountGroupsEdit = 82,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/EnrolledUsers/Edit"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Enrolled Users/Edit")]
            HPMEnrolledUsersEdit = 83,
        /// <summary>
        /// This group reaches five segments under its root, the deepest paths in the enum.
        /// </summary>
        [XmlEnum("ThinkVantage/HardwarePasswordManager/RemoteActions/Maintenance/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Remote Actions/Maintenance/View")]
            HPMRemoteActionMaintenanceView = 84,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/RemoteActions/Maintenance/Deploy"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Remote Actions/Maintenance/Deploy")]
            HPMRemoteActionMaintenanceDeploy = 85,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/RemoteActions/Management/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Remote Actions/Management/View")]
            HPMRemoteActionManagementView = 86,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/RemoteActions/Management/Deploy"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Remote Actions/Management/Deploy")]
            HPMRemoteActionManagementDeploy = 87,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/PolicySettings/View"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Policy Settings/View")]
            HPMPolicySettingsView = 88,
        [XmlEnum("ThinkVantage/HardwarePasswordManager/PolicySettings/Edit"), Description("CyviVia Management Suite/ThinkVantage/Hardware Password Manager/Policy Settings/Edit")]
            HPMPolicySettingsEdit = 89,
        [XmlEnum("ThinkVantage/TVT/Deploy"), Description("CyviVia Management Suite/ThinkVantage/TVT/Deploy")]
            TVTDeploy = 90,
        [XmlEnum("ContentReplication/View"), Description("CyviVia Management Suite/ContentReplication/View")]
            ContentReplicationView = 91,
        [XmlEnum("ContentReplication/Edit"), Description("CyviVia Management Suite/ContentReplication/Edit")]
            ContentReplicationEdit = 92,
        // The names 003 (content replication) checks rights by: the console administrator, and
        // the content replication rights (viewing; editing servers, sources, replicators and jobs).
            DALSALOR_ADMINISTER_CONSOLE = Administrator,
            SD_FILE_REPL_CONFIG_RO = ContentReplicationView,
            SD_FILE_REPL_GLOBAL_EDIT = ContentReplicationEdit,
            ViewUpdate = ContentReplicationEdit,
            RIGHT_SETTYP = ContentReplicationEdit,
            DLLAdministration = ContentReplicationEdit,
            DefinitionsConsoleMachineSettings = ContentReplicationEdit,
            FileReplicationCanWrite = ContentReplicationEdit,
            FileReplSchedule = ContentReplicationEdit,
            FileReplEdit = ContentReplicationEdit,
        /// <summary>
        /// Both the serialized and the display strings must be matched character for character as
        /// written.
        /// </summary>
        [XmlEnum("MobileManagment/View"), Description("CyviVia Management Suite/Mobile Managment/View")]
            MobileView = 93,
        [XmlEnum("MobileManagment/Edit"), Description("CyviVia Management Suite/Mobile Managment/Edit")]
            MobileEdit = 94,
        [XmlEnum("MobileManagment/Deploy"), Description("CyviVia Management Suite/Mobile Managment/Deploy")]
            MobileDeploy = 95,
        [XmlEnum("MobileManagment/EditPublic"), Description("CyviVia Management Suite/Mobile Managment/Edit Public")]
            MobileEditPublic = 96,
        /// <summary>
        /// Unknown is 97 and is not the highest value. Code that treats Unknown as the last member,
        /// or 97 as an upper bound, would miss 98.
        /// </summary>
        [XmlEnum("Unknown"), Description("CyviVia Management Suite/Unknown")]
            Unknown = 97,
        /// <summary>
        /// This Deploy right sits after Unknown and far from its Edit sibling at 21. Appending new
        /// members with new numbers at the end leaves every earlier value unchanged.
        /// </summary>
        [XmlEnum("DeviceManagement/ManageLocalUsersAndGroups/Deploy"), Description("CyviVia Management Suite/Device management/Manage local users and groups/Deploy")]
            ManageLocalUsersAndGroupsDeploy = 98,
        [XmlEnum("RightsManager"), Description("CyviVia Management Suite/Rights manager")]
            RightsManager = 99,
        [XmlEnum("VulnerabilityPolicies/AdministratorManages"), Description("CyviVia Management Suite/Vulnerability policies/Administrator manages")]
            VulnerabilityPolicies_AdministratorManages = 100,
        [XmlEnum("VulnerabilityPolicies/OwnerManages"), Description("CyviVia Management Suite/Vulnerability policies/Owner manages")]
            VulnerabilityPolicies_OwnerManages = 101,
        [XmlEnum("SecurityPolicies/AdministratorManages"), Description("CyviVia Management Suite/Security policies/Administrator manages")]
            SecPolicyAdminMgsPol = 102,
        [XmlEnum("SecurityPolicies/OwnerManages"), Description("CyviVia Management Suite/Security policies/Owner manages")]
            SecPolicyOwnerMgsPol = 103,
        // The names 007's behaviors check rights by (aliases after the rights they stand for): the
        // agent behaviors go with agent configuration, the security behaviors with security
        // configuration; a public behavior (ExecuteGlobalScript) needs the public-edit right.
            RBA_Admin = Administrator,
            RBA_LDAgentBehavior_Manager = AgentConfigEdit,
            RBA_LDAgentBehavior_ExecuteGlobalScript = AgentConfigEditPublic,
            RBA_TMserverBehavior_Manager = SecurityConfigsEdit,
            RBA_TMserverBehavior_ExecuteGlobalScript = SecurityConfigsEditPublic,
        // The names 082's agent configuration pages check rights by.
            MODIFY_AGENT_CONFIG = AgentConfigEdit,
            MANAGE_PATCH_BEHAVIORS = PatchAndComplianceEdit,
            ViewEndpointFirewallRules = SecurityConfigsView,
            ControlEndpointsFirewall = SecurityConfigsEdit,
            PowerManagementAssign = PowerManagementDeploy,
            ClientCustomDataManage = CustomDataFormsEdit,
        // The names 036's software distribution tools check rights by.
            ADMINISTRATOR = Administrator,
            EDIT_PRIVATE_PACKAGE = DistributionPackagesEdit,
            EDIT_PUBLIC_PACKAGE = DistributionPackagesEditPublic,
            DEPLOY_PUBLISHED_PACKAGE = DistributionPackagesDeploy,
            EDIT_PRIVATE_DELIVERY_METHODS = DeliveryMethodsEdit,
            EDIT_PUBLIC_DELIVERY_METHODS = DeliveryMethodsEditPublic,
            EDIT_PUBLIC_PATCH_AND_COMPLIANCE = PatchAndComplianceEditPublic,
            DEPLOY_PATCH_AND_COMPLIANCE = PatchAndComplianceDeploy,
            EDIT_PUBLIC_SECURITY_CONFIGURATIONS = SecurityConfigsEditPublic,
            DEPLOY_SECURITY_CONFIGURATIONS = SecurityConfigsDeploy,
            EDIT_PUBLIC_MANAGE_SCRIPTS = ManageScriptsEditPublic,
            DEPLOY_MANAGE_SCRIPTS = ManageScriptsDeploy,
            DEPLOY_CUSTOM_DATA = CustomDataFormsDeploy,
            DEPLOY_FORM = CustomDataFormsDeploy,
            DEPLOY_AGENT_SETTINGS = AgentConfigDeploy,
            EDIT_PUBLIC_AGENT_CONFIG_SETTINGS = AgentConfigEditPublic,
            DEPLOY_POWER_MANAGEMENT = PowerManagementDeploy,
            DEPLOY_LINKS = LinkmanagementDeploy,
            DEPLOY_UDD_STATE = UnmanagedDeviceDiscoveryDeploy,
            LOCAL_ADMIN_MANAGE_LOCAL_USER = ManageLocalUsersAndGroupsEdit,
        // The name 013's core services check remote execution by.
            Inventory_Agent_ExecuteRemoteCommands = ExecuteProgramsEdit,
        // 036's names: the rights of its package, delivery method and task tools and of the
        // tasks other tools schedule there.
            RESTORE_PACKAGE_PUBLIC = DistributionPackagesEditPublic,
            SoftwareTasksCreate = DistributionPackagesDeploy,
            SoftwareTasksCopy = DistributionPackagesDeploy,
            Create_Modify_Scheduled_Tasks = DistributionPackagesDeploy,
            SoftwareTasksPublicCreateManage = DistributionPackagesEditPublic,
            PrivateQueryNew = PublicQueryManagementEditPublic,
            AgentConfiguration = AgentConfigView,
            AGENT_ALERTING_UI = AlertingEdit,
            EDIT_PUBLIC_CUSTOM_DATA = CustomDataFormsEdit,
            EDIT_GLOBAL_POWER_MANAGEMENT_SCHEMES = PowerManagementEditPublic,
            CREATE_REPORT_SCHEDULES = ReportingDeploy,
            DEPLOY_INVENTORY = HandheldDeploy,
            VulnerabilityScanner_Remediation = PatchAndComplianceDeploy,
            VulnerabilityScanner_ChangeScanOptions = PatchAndComplianceEdit
    }

    /// <summary>
    /// The Guid fixes the interface identity that COM clients bind to, so changing it breaks
    /// clients built against the current identity. Because the interface is dual, clients can call
    /// it through IDispatch by name or through its vtable. Vtable layout follows member order, so
    /// reordering or inserting members changes the slots that early-bound clients expect. The
    /// Rights property is hidden from COM like the other List-typed members.
    /// </summary>
    [Guid("3876C67D-AA0C-4016-91BC-165B27768586"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual), Obsolete("Old amp code")]
    public interface IResolution
    {
        // Methods of IResolution
        [ComVisible(false)]
        List<string> Rights
        { get; set; }
        /// <summary>
        /// This is one of only two members visible to COM. It takes a plain int, while every member
        /// typed with List&lt;T&gt; carries ComVisible(false) because generic types cannot be
        /// exposed through COM.
        /// </summary>
        bool checkOldRights(int right);
        /// <summary>
        /// The three resolveRights overloads differ only in list element type, and C# picks one at
        /// compile time from the argument's declared type. A bare null argument is therefore
        /// ambiguous and needs a cast to compile.
        /// </summary>
        [ComVisible(false)]
        bool resolveRights(List<DALSALORRights> askingRights);
        /// <summary>
        /// This overload takes permission objects rather than enum members or strings. Like its
        /// siblings, it is reachable only from managed callers.
        /// </summary>
        [ComVisible(false)]
        bool resolveRights(List<IPermission> askingRights);
        /// <summary>
        /// This overload takes rights as strings. The shown code does not settle whether they are
        /// XmlEnum texts or Description paths.
        /// </summary>
        [ComVisible(false)]
        bool resolveRights(List<string> askingRights);
        /// <summary>
        /// Returns nodes from System.Xml rather than a typed result. It is hidden from COM, so only
        /// managed code can call it.
        /// </summary>
        [ComVisible(false)]
        XmlNodeList resolveWhoWhat(List<DALSALORRights> rights);
        /// <summary>
        /// This is the other member visible to COM. It returns a single string, which suits both
        /// late-bound and early-bound COM callers.
        /// </summary>
        string listScopes();
    }
}
