/*
 * Converts named DALSALORRights values into pairs of a CannedPermissions feature area and a
 * CannedRights level, and exposes each pair as the integer PermissionID and RightID that
 * IPermission callers read. The DALSALORRights constructor does the whole mapping in one switch.
 * DALSALORRightsToDALSALORPermissions applies it to every element of a list, giving one DALSALORPermission per
 * input right in input order. RightsToPermissions wraps that method and retypes its result as
 * IPermission. The fields are public and writable, so a pair can change after construction, and
 * the ID properties always reflect the current field values.
 */
using System.Collections.Generic;
using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.UserManagement.Business
{
    /// <summary>
    /// Unlike GenericPermission, the pair is held as enum values, and the IDs are read-only
    /// properties derived from them by integer casts.
    /// </summary>
    public class DALSALORPermission : IPermission
    {
        /// <summary>
        /// Feature area of the pair; because it is public and mutable, PermissionID changes
        /// whenever it is reassigned.
        /// </summary>
        public CannedPermissions permission;
        /// <summary>
        /// Access level within the feature area; many areas share the same level values, so a right
        /// only has meaning together with permission.
        /// </summary>
        public CannedRights right;

        /// <summary>
        /// Builds a pair whose PermissionID and RightID both return -1.
        /// </summary>
        public DALSALORPermission()
        {
            // Casting an int to an enum never checks membership, so -1 is stored even if no named
            // member has that value.
            permission = (CannedPermissions)(-1);
            right = (CannedRights)(-1);
        }

        /// <summary>
        /// Maps one named right to its pair; the name usually splits into an area and a level
        /// suffix, for example AgentConfigDeploy gives AgentConfiguration with Deploy.
        /// </summary>
        public DALSALORPermission(DALSALORRights ldright)
        {
            // Each mapped case sets both fields together before breaking, so a mapped right never
            // leaves one field set and the other at its default.
            switch (ldright)
            {
                // Administrator is the only right mapped to the ManageRights level.
                case DALSALORRights.Administrator:
                    permission = CannedPermissions.Administrator;
                    right = CannedRights.ManageRights;
                    break;
                // AgentConfiguration is one of the areas that gets all four ordinary levels: View,
                // Edit, Deploy and EditPublic.
                case DALSALORRights.AgentConfigView:
                    permission = CannedPermissions.AgentConfiguration;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.AgentConfigEdit:
                    permission = CannedPermissions.AgentConfiguration;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.AgentConfigDeploy:
                    permission = CannedPermissions.AgentConfiguration;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.AgentConfigEditPublic:
                    permission = CannedPermissions.AgentConfiguration;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.AlertingView:
                    permission = CannedPermissions.Alerting;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.AlertingEdit:
                    permission = CannedPermissions.Alerting;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.AlertingDeploy:
                    permission = CannedPermissions.Alerting;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.BasicWebConsoleView:
                    permission = CannedPermissions.BasicWebConsole;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.CoreSynchronizationView:
                    permission = CannedPermissions.CoreSynchronization;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.CoreSynchronizationEdit:
                    permission = CannedPermissions.CoreSynchronization;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.CustomDataFormsView:
                    permission = CannedPermissions.CustomDataForms;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.CustomDataFormsEdit:
                    permission = CannedPermissions.CustomDataForms;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.CustomDataFormsDeploy:
                    permission = CannedPermissions.CustomDataForms;
                    right = CannedRights.Deploy;
                    break;
                // From here on, several rights map to an area whose name differs from the right's
                // prefix, for example AddDeleteDevicesEdit becomes DeviceManagement with Edit;
                // this switch is the only link between the two names, so renaming a member of
                // either enum means updating these cases.
                case DALSALORRights.AddDeleteDevicesEdit:
                    permission = CannedPermissions.DeviceManagement;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.ManagedPublicDeviceGroupsEditPublic:
                    permission = CannedPermissions.DeviceGroups;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.UnmanagedDeviceDiscoveryView:
                    permission = CannedPermissions.DeviceDiscovery;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.UnmanagedDeviceDiscoveryEdit:
                    permission = CannedPermissions.DeviceDiscovery;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.UnmanagedDeviceDiscoveryDeploy:
                    permission = CannedPermissions.DeviceDiscovery;
                    right = CannedRights.Deploy;
                    break;
                // DeviceMonitoring rights land in the DeviceReporting area.
                case DALSALORRights.DeviceMonitoringView:
                    permission = CannedPermissions.DeviceReporting;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.DeviceMonitoringEdit:
                    permission = CannedPermissions.DeviceReporting;
                    right = CannedRights.Edit;
                    break;
                // Local users and groups rights are grouped under DeviceSecuritySettings, with
                // Edit and Deploy but no View.
                case DALSALORRights.ManageLocalUsersAndGroupsEdit:
                    permission = CannedPermissions.DeviceSecuritySettings;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.ManageLocalUsersAndGroupsDeploy:
                    permission = CannedPermissions.DeviceSecuritySettings;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.DevicePowerControlEdit:
                    permission = CannedPermissions.DevicePowerControl;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.HandheldView:
                    permission = CannedPermissions.HandheldApplication;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.HandheldEdit:
                    permission = CannedPermissions.HandheldApplication;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.HandheldDeploy:
                    permission = CannedPermissions.HandheldApplication;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.LinkmanagementView:
                    permission = CannedPermissions.LinkManagement;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.LinkmanagementEdit:
                    permission = CannedPermissions.LinkManagement;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.LinkmanagementDeploy:
                    permission = CannedPermissions.LinkManagement;
                    right = CannedRights.Deploy;
                    break;
                // All four OSDeployment levels map to the LDInstaller area.
                case DALSALORRights.OSDeploymentView:
                    permission = CannedPermissions.LDInstaller;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.OSDeploymentEdit:
                    permission = CannedPermissions.LDInstaller;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.OSDeploymentDeploy:
                    permission = CannedPermissions.LDInstaller;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.OSDeploymentEditPublic:
                    permission = CannedPermissions.LDInstaller;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.PowerManagementView:
                    permission = CannedPermissions.PowerManagement;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.PowerManagementEdit:
                    permission = CannedPermissions.PowerManagement;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.PowerManagementDeploy:
                    permission = CannedPermissions.PowerManagement;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.PowerManagementEditPublic:
                    permission = CannedPermissions.PowerManagement;
                    right = CannedRights.EditPublic;
                    break;
                // Public query management carries only the EditPublic level.
                case DALSALORRights.PublicQueryManagementEditPublic:
                    permission = CannedPermissions.PublicQueries;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.RefreshScopesEdit:
                    permission = CannedPermissions.ReapplyScopes;
                    right = CannedRights.Edit;
                    break;
                // Edit is listed before View here; the order of case labels has no effect because
                // each label is matched by value.
                case DALSALORRights.RemoteControlEdit:
                    permission = CannedPermissions.RemoteControl;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.RemoteControlView:
                    permission = CannedPermissions.RemoteControl;
                    right = CannedRights.View;
                    break;
                // Each remote action right (execute programs, transfer files, chat, reboot) has
                // its own area and only the Edit level.
                case DALSALORRights.ExecuteProgramsEdit:
                    permission = CannedPermissions.RemoteExecute;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.TransferFilesEdit:
                    permission = CannedPermissions.RemoteFileTransfer;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.ChatEdit:
                    permission = CannedPermissions.RemoteMessaging;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.RebootEdit:
                    permission = CannedPermissions.RemoteReboot;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.PatchAndComplianceView:
                    permission = CannedPermissions.SoftwareBasedPatchManagement;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.PatchAndComplianceEdit:
                    permission = CannedPermissions.SoftwareBasedPatchManagement;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.PatchAndComplianceDeploy:
                    permission = CannedPermissions.SoftwareBasedPatchManagement;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.PatchAndComplianceEditPublic:
                    permission = CannedPermissions.SoftwareBasedPatchManagement;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.SecurityConfigsView:
                    permission = CannedPermissions.SecurityConfiguration;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.SecurityConfigsEdit:
                    permission = CannedPermissions.SecurityConfiguration;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.SecurityConfigsDeploy:
                    permission = CannedPermissions.SecurityConfiguration;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.SecurityConfigsEditPublic:
                    permission = CannedPermissions.SecurityConfiguration;
                    right = CannedRights.EditPublic;
                    break;
                // NetworkAccessControl rights map to the ServiceAccessControl area.
                case DALSALORRights.NetworkAccessControlView:
                    permission = CannedPermissions.ServiceAccessControl;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.NetworkAccessControlEdit:
                    permission = CannedPermissions.ServiceAccessControl;
                    right = CannedRights.Edit;
                    break;
                // DistributionPackages rights map to SoftwareDistribution, while the
                // DeliveryMethods cases below map to SoftwareDistributionPackages; the two similar
                // names are easy to swap when editing.
                case DALSALORRights.DistributionPackagesView:
                    permission = CannedPermissions.SoftwareDistribution;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.DistributionPackagesEdit:
                    permission = CannedPermissions.SoftwareDistribution;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.DistributionPackagesDeploy:
                    permission = CannedPermissions.SoftwareDistribution;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.DistributionPackagesEditPublic:
                    permission = CannedPermissions.SoftwareDistribution;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.DeliveryMethodsView:
                    permission = CannedPermissions.SoftwareDistributionPackages;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.DeliveryMethodsEdit:
                    permission = CannedPermissions.SoftwareDistributionPackages;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.DeliveryMethodsEditPublic:
                    permission = CannedPermissions.SoftwareDistributionPackages;
                    right = CannedRights.EditPublic;
                    break;
                // DirectoryManagement rights map to the ActiveDirectory area.
                case DALSALORRights.DirectoryManagementView:
                    permission = CannedPermissions.ActiveDirectory;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.DirectoryManagementEdit:
                    permission = CannedPermissions.ActiveDirectory;
                    right = CannedRights.Edit;
                    break;
                // ManageScripts rights map to the TaskMacro area, with all four ordinary levels.
                case DALSALORRights.ManageScriptsView:
                    permission = CannedPermissions.TaskMacro;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.ManageScriptsEdit:
                    permission = CannedPermissions.TaskMacro;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.ManageScriptsDeploy:
                    permission = CannedPermissions.TaskMacro;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.ManageScriptsEditPublic:
                    permission = CannedPermissions.TaskMacro;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.SLMView:
                    permission = CannedPermissions.ServiceLevelMonitoring;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.SLMEdit:
                    permission = CannedPermissions.ServiceLevelMonitoring;
                    right = CannedRights.Edit;
                    break;
                // UserAdministration appears only with View in this switch; no other level of that
                // area can be produced from a named right.
                case DALSALORRights.UserAdministrationView:
                    permission = CannedPermissions.UserAdministration;
                    right = CannedRights.View;
                    break;
                // Report read and write become View and Edit, so ReportingReportRead yields
                // Reporting with View.
                case DALSALORRights.ReportingReportRead:
                    permission = CannedPermissions.Reporting;
                    right = CannedRights.View;
                    break;

                case DALSALORRights.ReportingReportWrite:
                    permission = CannedPermissions.Reporting;
                    right = CannedRights.Edit;
                    break;

                case DALSALORRights.ReportingEditPublic:
                    permission = CannedPermissions.Reporting;
                    right = CannedRights.EditPublic;
                    break;
                case DALSALORRights.ReportingDeploy:
                    permission = CannedPermissions.Reporting;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.ReportDesignerEdit:
                    permission = CannedPermissions.ReportDesigner;
                    right = CannedRights.Edit;
                    break;
                // vPro has no level suffix in its name and is mapped to Edit.
                case DALSALORRights.vPro:
                    permission = CannedPermissions.vPro;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.ContentReplicationView:
                    permission = CannedPermissions.ContentReplication;
                    right = CannedRights.View;
                    break;
                case DALSALORRights.ContentReplicationEdit:
                    permission = CannedPermissions.ContentReplication;
                    right = CannedRights.Edit;
                    break;
                // Mobile, like PatchAndCompliance and SecurityConfigs, maps all of View, Edit,
                // Deploy and EditPublic.
                case DALSALORRights.MobileView:
                    permission = CannedPermissions.Mobile;
                    right = CannedRights.View;
                    break;

                case DALSALORRights.MobileEdit:
                    permission = CannedPermissions.Mobile;
                    right = CannedRights.Edit;
                    break;
                case DALSALORRights.MobileDeploy:
                    permission = CannedPermissions.Mobile;
                    right = CannedRights.Deploy;
                    break;
                case DALSALORRights.MobileEditPublic:
                    permission = CannedPermissions.Mobile;
                    right = CannedRights.EditPublic;
                    break;
                // These rights, Unknown, and any value caught by default get no pair: the shared
                // break assigns nothing, so both fields keep the enum default 0 and PermissionID
                // and RightID return 0, not the -1 given by the parameterless constructor.
                case DALSALORRights.ReportingFolderRead:
                case DALSALORRights.ReportingFolderWrite:
                case DALSALORRights.HPMDevicePropertiesView:
                case DALSALORRights.HPMAdminPasswordView:
                case DALSALORRights.HPMBIOSHDDPasswordView:
                case DALSALORRights.HPMInternetAccountGroupsEdit:
                case DALSALORRights.HPMEnrolledUsersEdit:
                case DALSALORRights.HPMRemoteActionMaintenanceView:
                case DALSALORRights.HPMRemoteActionMaintenanceDeploy:
                case DALSALORRights.HPMRemoteActionManagementView:
                case DALSALORRights.HPMRemoteActionManagementDeploy:
                case DALSALORRights.HPMPolicySettingsView:
                case DALSALORRights.HPMPolicySettingsEdit:
                case DALSALORRights.TVTDeploy:
                case DALSALORRights.Unknown:
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Stores the given pair as is, with no check that it matches any DALSALORRights case, so it
        /// can build pairs that no named right produces.
        /// </summary>
        public DALSALORPermission(CannedPermissions permission, CannedRights right)
        {
            this.permission = permission;
            this.right = right;
        }

        /// <summary>
        /// Returns the integer behind the current permission field, for example -1 after the
        /// parameterless constructor.
        /// </summary>
        public int PermissionID
        {
            get
            {
                return (int)permission;
            }
        }

        /// <summary>
        /// Same cast for the level; there is no setter, so changes go through the public right
        /// field.
        /// </summary>
        public int RightID
        {
            get
            {
                return (int)right;
            }
        }

        /// <summary>
        /// Returns a list of IPermission objects based on a list of DALSALORRights objects
        /// </summary>
        public static List<IPermission> RightsToPermissions(List<DALSALORRights> rights)
        {
            // List<DALSALORPermission> cannot be passed where List<IPermission> is expected, but
            // DALSALORPermission[] converts to IEnumerable<IPermission> through array covariance, so
            // the new list holds the same DALSALORPermission objects typed as IPermission.
            List<IPermission> permList = new List<IPermission>(DALSALORRightsToDALSALORPermissions(rights).ToArray());
            return permList;
        }

        /// <summary>
        /// Returns a list of DALSALORPermission objects based on a list of DALSALORRights objects
        /// </summary>
        public static List<DALSALORPermission> DALSALORRightsToDALSALORPermissions(List<DALSALORRights> rights)
        {
            // The result keeps the order and length of rights: duplicates give duplicate entries,
            // unmapped rights still give a 0, 0 entry, and an empty list yields an empty list.
            List<DALSALORPermission> permList = new List<DALSALORPermission>();
            DALSALORPermission permission;
            // A null rights list makes foreach throw NullReferenceException before anything is
            // added.
            foreach (DALSALORRights right in rights)
            {
                // A new object is made for each right, so no two entries share an instance, even
                // for equal rights.
                permission = new DALSALORPermission(right);
                permList.Add(permission);
            }
            return permList;
        }

    }
}
