// The message types, delegates and event arguments of the MBSDK web service proxy (MBSDK.cs), as the
// service's WSDL names them. The console code reads none of the types' fields, so the data types carry none:
// the serializer skips the elements it has no field for.
namespace CyviVia.ManagementSuite.Authentication.MBSDK {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ScheduledData { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class VulnerabilityList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class AgentBehaviorsList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class GetRemoteData { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ProvisioningTemplateList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class DatabaseID { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class Version { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class DeviceList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class QueryList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class DeviceDataList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ColumnSetList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ColumnSetColumnList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class SwdDeliveryMethod { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class DistributionPackageList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class DeliveryMethodList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ScriptList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ScheduledTaskList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class TaskMachineDataList { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class ScheduledTask { }
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public partial class TaskTypeExternal { }

    public class MBSDKCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        internal MBSDKCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public object Result {
            get {
                this.RaiseExceptionIfNecessary();
                return this.results[0];
            }
        }
    }

    public delegate void ScheduleScriptWithContentCompletedEventHandler(object sender, ScheduleScriptWithContentCompletedEventArgs e);
    public class ScheduleScriptWithContentCompletedEventArgs : MBSDKCompletedEventArgs { internal ScheduleScriptWithContentCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScheduleScriptCompletedEventHandler(object sender, ScheduleScriptCompletedEventArgs e);
    public class ScheduleScriptCompletedEventArgs : MBSDKCompletedEventArgs { internal ScheduleScriptCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ReScheduleTaskCompletedEventHandler(object sender, ReScheduleTaskCompletedEventArgs e);
    public class ReScheduleTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal ReScheduleTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScanForVulnerabilitiesCompletedEventHandler(object sender, ScanForVulnerabilitiesCompletedEventArgs e);
    public class ScanForVulnerabilitiesCompletedEventArgs : MBSDKCompletedEventArgs { internal ScanForVulnerabilitiesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetMachineVulnerabilitiesCompletedEventHandler(object sender, GetMachineVulnerabilitiesCompletedEventArgs e);
    public class GetMachineVulnerabilitiesCompletedEventArgs : MBSDKCompletedEventArgs { internal GetMachineVulnerabilitiesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ApplyPatchToMachinesCompletedEventHandler(object sender, ApplyPatchToMachinesCompletedEventArgs e);
    public class ApplyPatchToMachinesCompletedEventArgs : MBSDKCompletedEventArgs { internal ApplyPatchToMachinesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScanAndApplyGroupPatchToMachinesCompletedEventHandler(object sender, ScanAndApplyGroupPatchToMachinesCompletedEventArgs e);
    public class ScanAndApplyGroupPatchToMachinesCompletedEventArgs : MBSDKCompletedEventArgs { internal ScanAndApplyGroupPatchToMachinesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScanForGroupPatchesCompletedEventHandler(object sender, ScanForGroupPatchesCompletedEventArgs e);
    public class ScanForGroupPatchesCompletedEventArgs : MBSDKCompletedEventArgs { internal ScanForGroupPatchesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetVulIdFromNameCompletedEventHandler(object sender, GetVulIdFromNameCompletedEventArgs e);
    public class GetVulIdFromNameCompletedEventArgs : MBSDKCompletedEventArgs { internal GetVulIdFromNameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListCustomPatchGroupsCompletedEventHandler(object sender, ListCustomPatchGroupsCompletedEventArgs e);
    public class ListCustomPatchGroupsCompletedEventArgs : MBSDKCompletedEventArgs { internal ListCustomPatchGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void CreateCustomPatchGroupCompletedEventHandler(object sender, CreateCustomPatchGroupCompletedEventArgs e);
    public class CreateCustomPatchGroupCompletedEventArgs : MBSDKCompletedEventArgs { internal CreateCustomPatchGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddPatchToCustomGroupCompletedEventHandler(object sender, AddPatchToCustomGroupCompletedEventArgs e);
    public class AddPatchToCustomGroupCompletedEventArgs : MBSDKCompletedEventArgs { internal AddPatchToCustomGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddVulnerabilitiesToCustomGroupCompletedEventHandler(object sender, AddVulnerabilitiesToCustomGroupCompletedEventArgs e);
    public class AddVulnerabilitiesToCustomGroupCompletedEventArgs : MBSDKCompletedEventArgs { internal AddVulnerabilitiesToCustomGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void DeleteCustomPatchGroupCompletedEventHandler(object sender, DeleteCustomPatchGroupCompletedEventArgs e);
    public class DeleteCustomPatchGroupCompletedEventArgs : MBSDKCompletedEventArgs { internal DeleteCustomPatchGroupCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListDownloadedVulnerabilitiesCompletedEventHandler(object sender, ListDownloadedVulnerabilitiesCompletedEventArgs e);
    public class ListDownloadedVulnerabilitiesCompletedEventArgs : MBSDKCompletedEventArgs { internal ListDownloadedVulnerabilitiesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListVulnerabilitiesCompletedEventHandler(object sender, ListVulnerabilitiesCompletedEventArgs e);
    public class ListVulnerabilitiesCompletedEventArgs : MBSDKCompletedEventArgs { internal ListVulnerabilitiesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListVulnerabilitiesByCustomFilterCompletedEventHandler(object sender, ListVulnerabilitiesByCustomFilterCompletedEventArgs e);
    public class ListVulnerabilitiesByCustomFilterCompletedEventArgs : MBSDKCompletedEventArgs { internal ListVulnerabilitiesByCustomFilterCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventHandler(object sender, ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventArgs e);
    public class ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventArgs : MBSDKCompletedEventArgs { internal ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void SetVulAutoFixCompletedEventHandler(object sender, SetVulAutoFixCompletedEventArgs e);
    public class SetVulAutoFixCompletedEventArgs : MBSDKCompletedEventArgs { internal SetVulAutoFixCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void SetSecurityGroupAutoFixCompletedEventHandler(object sender, SetSecurityGroupAutoFixCompletedEventArgs e);
    public class SetSecurityGroupAutoFixCompletedEventArgs : MBSDKCompletedEventArgs { internal SetSecurityGroupAutoFixCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void DownloadPatchesCompletedEventHandler(object sender, DownloadPatchesCompletedEventArgs e);
    public class DownloadPatchesCompletedEventArgs : MBSDKCompletedEventArgs { internal DownloadPatchesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void SchedulePatchCompletedEventHandler(object sender, SchedulePatchCompletedEventArgs e);
    public class SchedulePatchCompletedEventArgs : MBSDKCompletedEventArgs { internal SchedulePatchCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetAgentBehaviorsCompletedEventHandler(object sender, GetAgentBehaviorsCompletedEventArgs e);
    public class GetAgentBehaviorsCompletedEventArgs : MBSDKCompletedEventArgs { internal GetAgentBehaviorsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetRemoteLogCompletedEventHandler(object sender, GetRemoteLogCompletedEventArgs e);
    public class GetRemoteLogCompletedEventArgs : MBSDKCompletedEventArgs { internal GetRemoteLogCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ValidateBNFCompletedEventHandler(object sender, ValidateBNFCompletedEventArgs e);
    public class ValidateBNFCompletedEventArgs : MBSDKCompletedEventArgs { internal ValidateBNFCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetProvisioningTemplatesCompletedEventHandler(object sender, GetProvisioningTemplatesCompletedEventArgs e);
    public class GetProvisioningTemplatesCompletedEventArgs : MBSDKCompletedEventArgs { internal GetProvisioningTemplatesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void CreateProvisioningTaskCompletedEventHandler(object sender, CreateProvisioningTaskCompletedEventArgs e);
    public class CreateProvisioningTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal CreateProvisioningTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScheduleProvisioningExCompletedEventHandler(object sender, ScheduleProvisioningExCompletedEventArgs e);
    public class ScheduleProvisioningExCompletedEventArgs : MBSDKCompletedEventArgs { internal ScheduleProvisioningExCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScheduleProvisioningCompletedEventHandler(object sender, ScheduleProvisioningCompletedEventArgs e);
    public class ScheduleProvisioningCompletedEventArgs : MBSDKCompletedEventArgs { internal ScheduleProvisioningCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetServerInfoViewStatusCompletedEventHandler(object sender, GetServerInfoViewStatusCompletedEventArgs e);
    public class GetServerInfoViewStatusCompletedEventArgs : MBSDKCompletedEventArgs { internal GetServerInfoViewStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void WhoAmICompletedEventHandler(object sender, WhoAmICompletedEventArgs e);
    public class WhoAmICompletedEventArgs : MBSDKCompletedEventArgs { internal WhoAmICompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetRightsCompletedEventHandler(object sender, GetRightsCompletedEventArgs e);
    public class GetRightsCompletedEventArgs : MBSDKCompletedEventArgs { internal GetRightsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetGroupsCompletedEventHandler(object sender, GetGroupsCompletedEventArgs e);
    public class GetGroupsCompletedEventArgs : MBSDKCompletedEventArgs { internal GetGroupsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetUserCompletedEventHandler(object sender, GetUserCompletedEventArgs e);
    public class GetUserCompletedEventArgs : MBSDKCompletedEventArgs { internal GetUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void CheckPermissionCompletedEventHandler(object sender, CheckPermissionCompletedEventArgs e);
    public class CheckPermissionCompletedEventArgs : MBSDKCompletedEventArgs { internal CheckPermissionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetScopesCompletedEventHandler(object sender, GetScopesCompletedEventArgs e);
    public class GetScopesCompletedEventArgs : MBSDKCompletedEventArgs { internal GetScopesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void CheckUserPermissionCompletedEventHandler(object sender, CheckUserPermissionCompletedEventArgs e);
    public class CheckUserPermissionCompletedEventArgs : MBSDKCompletedEventArgs { internal CheckUserPermissionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetVersionCompletedEventHandler(object sender, GetVersionCompletedEventArgs e);
    public class GetVersionCompletedEventArgs : MBSDKCompletedEventArgs { internal GetVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetDALSALORVersionCompletedEventHandler(object sender, GetDALSALORVersionCompletedEventArgs e);
    public class GetDALSALORVersionCompletedEventArgs : MBSDKCompletedEventArgs { internal GetDALSALORVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetServerLanguageCompletedEventHandler(object sender, GetServerLanguageCompletedEventArgs e);
    public class GetServerLanguageCompletedEventArgs : MBSDKCompletedEventArgs { internal GetServerLanguageCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void IsCyviViaUserCompletedEventHandler(object sender, IsCyviViaUserCompletedEventArgs e);
    public class IsCyviViaUserCompletedEventArgs : MBSDKCompletedEventArgs { internal IsCyviViaUserCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ResolveScopeRightsCompletedEventHandler(object sender, ResolveScopeRightsCompletedEventArgs e);
    public class ResolveScopeRightsCompletedEventArgs : MBSDKCompletedEventArgs { internal ResolveScopeRightsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListMachinesCompletedEventHandler(object sender, ListMachinesCompletedEventArgs e);
    public class ListMachinesCompletedEventArgs : MBSDKCompletedEventArgs { internal ListMachinesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListQueriesCompletedEventHandler(object sender, ListQueriesCompletedEventArgs e);
    public class ListQueriesCompletedEventArgs : MBSDKCompletedEventArgs { internal ListQueriesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetMachineDataCompletedEventHandler(object sender, GetMachineDataCompletedEventArgs e);
    public class GetMachineDataCompletedEventArgs : MBSDKCompletedEventArgs { internal GetMachineDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetMachineDataExCompletedEventHandler(object sender, GetMachineDataExCompletedEventArgs e);
    public class GetMachineDataExCompletedEventArgs : MBSDKCompletedEventArgs { internal GetMachineDataExCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListColumnSetsCompletedEventHandler(object sender, ListColumnSetsCompletedEventArgs e);
    public class ListColumnSetsCompletedEventArgs : MBSDKCompletedEventArgs { internal ListColumnSetsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListColumnSetColumnsCompletedEventHandler(object sender, ListColumnSetColumnsCompletedEventArgs e);
    public class ListColumnSetColumnsCompletedEventArgs : MBSDKCompletedEventArgs { internal ListColumnSetColumnsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void SetMachineDataCompletedEventHandler(object sender, SetMachineDataCompletedEventArgs e);
    public class SetMachineDataCompletedEventArgs : MBSDKCompletedEventArgs { internal SetMachineDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddComputerExCompletedEventHandler(object sender, AddComputerExCompletedEventArgs e);
    public class AddComputerExCompletedEventArgs : MBSDKCompletedEventArgs { internal AddComputerExCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddComputerCompletedEventHandler(object sender, AddComputerCompletedEventArgs e);
    public class AddComputerCompletedEventArgs : MBSDKCompletedEventArgs { internal AddComputerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void DeleteComputerByIPNameCompletedEventHandler(object sender, DeleteComputerByIPNameCompletedEventArgs e);
    public class DeleteComputerByIPNameCompletedEventArgs : MBSDKCompletedEventArgs { internal DeleteComputerByIPNameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void DeleteComputerByGUIDCompletedEventHandler(object sender, DeleteComputerByGUIDCompletedEventArgs e);
    public class DeleteComputerByGUIDCompletedEventArgs : MBSDKCompletedEventArgs { internal DeleteComputerByGUIDCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetClientConfigurationsCompletedEventHandler(object sender, GetClientConfigurationsCompletedEventArgs e);
    public class GetClientConfigurationsCompletedEventArgs : MBSDKCompletedEventArgs { internal GetClientConfigurationsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void PushClientToUnmanagedCompletedEventHandler(object sender, PushClientToUnmanagedCompletedEventArgs e);
    public class PushClientToUnmanagedCompletedEventArgs : MBSDKCompletedEventArgs { internal PushClientToUnmanagedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetDeliveryMethodCompletedEventHandler(object sender, GetDeliveryMethodCompletedEventArgs e);
    public class GetDeliveryMethodCompletedEventArgs : MBSDKCompletedEventArgs { internal GetDeliveryMethodCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListDistributionPackagesCompletedEventHandler(object sender, ListDistributionPackagesCompletedEventArgs e);
    public class ListDistributionPackagesCompletedEventArgs : MBSDKCompletedEventArgs { internal ListDistributionPackagesCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListDeliveryMethodCompletedEventHandler(object sender, ListDeliveryMethodCompletedEventArgs e);
    public class ListDeliveryMethodCompletedEventArgs : MBSDKCompletedEventArgs { internal ListDeliveryMethodCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListCustomScriptsCompletedEventHandler(object sender, ListCustomScriptsCompletedEventArgs e);
    public class ListCustomScriptsCompletedEventArgs : MBSDKCompletedEventArgs { internal ListCustomScriptsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListTasksSpecifiedCompletedEventHandler(object sender, ListTasksSpecifiedCompletedEventArgs e);
    public class ListTasksSpecifiedCompletedEventArgs : MBSDKCompletedEventArgs { internal ListTasksSpecifiedCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ListSWDTasksCompletedEventHandler(object sender, ListSWDTasksCompletedEventArgs e);
    public class ListSWDTasksCompletedEventArgs : MBSDKCompletedEventArgs { internal ListSWDTasksCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetTaskStatusForMachineCompletedEventHandler(object sender, GetTaskStatusForMachineCompletedEventArgs e);
    public class GetTaskStatusForMachineCompletedEventArgs : MBSDKCompletedEventArgs { internal GetTaskStatusForMachineCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetTaskMachineStatusCompletedEventHandler(object sender, GetTaskMachineStatusCompletedEventArgs e);
    public class GetTaskMachineStatusCompletedEventArgs : MBSDKCompletedEventArgs { internal GetTaskMachineStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void GetTaskStatusCompletedEventHandler(object sender, GetTaskStatusCompletedEventArgs e);
    public class GetTaskStatusCompletedEventArgs : MBSDKCompletedEventArgs { internal GetTaskStatusCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddDeviceToScheduledTaskCompletedEventHandler(object sender, AddDeviceToScheduledTaskCompletedEventArgs e);
    public class AddDeviceToScheduledTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal AddDeviceToScheduledTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void RemoveDeviceFromScheduledTaskCompletedEventHandler(object sender, RemoveDeviceFromScheduledTaskCompletedEventArgs e);
    public class RemoveDeviceFromScheduledTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal RemoveDeviceFromScheduledTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void RemoveQueryFromTaskCompletedEventHandler(object sender, RemoveQueryFromTaskCompletedEventArgs e);
    public class RemoveQueryFromTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal RemoveQueryFromTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void AddQueryToTaskCompletedEventHandler(object sender, AddQueryToTaskCompletedEventArgs e);
    public class AddQueryToTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal AddQueryToTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void DeleteTaskCompletedEventHandler(object sender, DeleteTaskCompletedEventArgs e);
    public class DeleteTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal DeleteTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void CreateTaskCompletedEventHandler(object sender, CreateTaskCompletedEventArgs e);
    public class CreateTaskCompletedEventArgs : MBSDKCompletedEventArgs { internal CreateTaskCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void SetTaskStartTimeCompletedEventHandler(object sender, SetTaskStartTimeCompletedEventArgs e);
    public class SetTaskStartTimeCompletedEventArgs : MBSDKCompletedEventArgs { internal SetTaskStartTimeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void StartTaskNowCompletedEventHandler(object sender, StartTaskNowCompletedEventArgs e);
    public class StartTaskNowCompletedEventArgs : MBSDKCompletedEventArgs { internal StartTaskNowCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
    public delegate void ScheduleDistributionCompletedEventHandler(object sender, ScheduleDistributionCompletedEventArgs e);
    public class ScheduleDistributionCompletedEventArgs : MBSDKCompletedEventArgs { internal ScheduleDistributionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { } }
}
