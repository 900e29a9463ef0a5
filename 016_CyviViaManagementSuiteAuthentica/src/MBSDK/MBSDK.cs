namespace CyviVia.ManagementSuite.Authentication.MBSDK {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.4927")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MBSDKSoap", Namespace="http://cyvivia.com/MBSDKService/MBSDK/")]
    public class MBSDK : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback ScheduleScriptWithContentOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScheduleScriptOperationCompleted;
        
        private System.Threading.SendOrPostCallback ReScheduleTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScanForVulnerabilitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMachineVulnerabilitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ApplyPatchToMachinesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScanAndApplyGroupPatchToMachinesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScanForGroupPatchesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVulIdFromNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListCustomPatchGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateCustomPatchGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddPatchToCustomGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddVulnerabilitiesToCustomGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteCustomPatchGroupOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListDownloadedVulnerabilitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListVulnerabilitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListVulnerabilitiesByCustomFilterOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetVulAutoFixOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetSecurityGroupAutoFixOperationCompleted;
        
        private System.Threading.SendOrPostCallback DownloadPatchesOperationCompleted;
        
        private System.Threading.SendOrPostCallback SchedulePatchOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetAgentBehaviorsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRemoteLogOperationCompleted;

        private System.Threading.SendOrPostCallback ValidateBNFOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetProvisioningTemplatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateProvisioningTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScheduleProvisioningExOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScheduleProvisioningOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServerInfoViewStatusOperationCompleted;

        private System.Threading.SendOrPostCallback WhoAmIOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetRightsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetGroupsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckPermissionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetScopesOperationCompleted;
        
        private System.Threading.SendOrPostCallback CheckUserPermissionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDALSALORVersionOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServerLanguageOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsCyviViaUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback ResolveScopeRightsOperationCompleted;

        private System.Threading.SendOrPostCallback ListMachinesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListQueriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetMachineDataOperationCompleted;

        private System.Threading.SendOrPostCallback GetMachineDataExOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListColumnSetsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListColumnSetColumnsOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetMachineDataOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddComputerExOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddComputerOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteComputerByIPNameOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteComputerByGUIDOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetClientConfigurationsOperationCompleted;
        
        private System.Threading.SendOrPostCallback PushClientToUnmanagedOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDeliveryMethodOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListDistributionPackagesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListDeliveryMethodOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListCustomScriptsOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListTasksSpecifiedOperationCompleted;
        
        private System.Threading.SendOrPostCallback ListSWDTasksOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTaskStatusForMachineOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTaskMachineStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTaskStatusOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddDeviceToScheduledTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveDeviceFromScheduledTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback RemoveQueryFromTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback AddQueryToTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeleteTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback CreateTaskOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetTaskStartTimeOperationCompleted;
        
        private System.Threading.SendOrPostCallback StartTaskNowOperationCompleted;
        
        private System.Threading.SendOrPostCallback ScheduleDistributionOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public MBSDK() {
            this.Url = global::CyviVia.ManagementSuite.Authentication.Properties.Settings.Default.CyviVia_ManagementSuite_Authentication_MBSDK_MBSDK;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event ScheduleScriptWithContentCompletedEventHandler ScheduleScriptWithContentCompleted;
        
        public event ScheduleScriptCompletedEventHandler ScheduleScriptCompleted;
        
        public event ReScheduleTaskCompletedEventHandler ReScheduleTaskCompleted;

        public event ScanForVulnerabilitiesCompletedEventHandler ScanForVulnerabilitiesCompleted;
        
        public event GetMachineVulnerabilitiesCompletedEventHandler GetMachineVulnerabilitiesCompleted;
        
        public event ApplyPatchToMachinesCompletedEventHandler ApplyPatchToMachinesCompleted;
        
        public event ScanAndApplyGroupPatchToMachinesCompletedEventHandler ScanAndApplyGroupPatchToMachinesCompleted;
        
        public event ScanForGroupPatchesCompletedEventHandler ScanForGroupPatchesCompleted;
        
        public event GetVulIdFromNameCompletedEventHandler GetVulIdFromNameCompleted;
        
        public event ListCustomPatchGroupsCompletedEventHandler ListCustomPatchGroupsCompleted;
        
        public event CreateCustomPatchGroupCompletedEventHandler CreateCustomPatchGroupCompleted;
        
        public event AddPatchToCustomGroupCompletedEventHandler AddPatchToCustomGroupCompleted;
        
        public event AddVulnerabilitiesToCustomGroupCompletedEventHandler AddVulnerabilitiesToCustomGroupCompleted;
        
        public event DeleteCustomPatchGroupCompletedEventHandler DeleteCustomPatchGroupCompleted;
        
        public event ListDownloadedVulnerabilitiesCompletedEventHandler ListDownloadedVulnerabilitiesCompleted;
        
        public event ListVulnerabilitiesCompletedEventHandler ListVulnerabilitiesCompleted;
        
        public event ListVulnerabilitiesByCustomFilterCompletedEventHandler ListVulnerabilitiesByCustomFilterCompleted;
        
        public event ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventHandler ListVulnerabilitiesByCustomFilterAndSeverityCompleted;
        
        public event SetVulAutoFixCompletedEventHandler SetVulAutoFixCompleted;
        
        public event SetSecurityGroupAutoFixCompletedEventHandler SetSecurityGroupAutoFixCompleted;
        
        public event DownloadPatchesCompletedEventHandler DownloadPatchesCompleted;
        
        public event SchedulePatchCompletedEventHandler SchedulePatchCompleted;
        
        public event GetAgentBehaviorsCompletedEventHandler GetAgentBehaviorsCompleted;
        
        public event GetRemoteLogCompletedEventHandler GetRemoteLogCompleted;
        
        public event ValidateBNFCompletedEventHandler ValidateBNFCompleted;
        
        public event GetProvisioningTemplatesCompletedEventHandler GetProvisioningTemplatesCompleted;
        
        public event CreateProvisioningTaskCompletedEventHandler CreateProvisioningTaskCompleted;
        
        public event ScheduleProvisioningExCompletedEventHandler ScheduleProvisioningExCompleted;
        
        public event ScheduleProvisioningCompletedEventHandler ScheduleProvisioningCompleted;
        
        public event GetServerInfoViewStatusCompletedEventHandler GetServerInfoViewStatusCompleted;
        
        public event WhoAmICompletedEventHandler WhoAmICompleted;
        
        public event GetRightsCompletedEventHandler GetRightsCompleted;
        
        public event GetGroupsCompletedEventHandler GetGroupsCompleted;
        
        public event GetUserCompletedEventHandler GetUserCompleted;
        
        public event CheckPermissionCompletedEventHandler CheckPermissionCompleted;
        
        public event GetScopesCompletedEventHandler GetScopesCompleted;
        
        public event CheckUserPermissionCompletedEventHandler CheckUserPermissionCompleted;
        
        public event GetVersionCompletedEventHandler GetVersionCompleted;
        
        public event GetDALSALORVersionCompletedEventHandler GetDALSALORVersionCompleted;
        
        public event GetServerLanguageCompletedEventHandler GetServerLanguageCompleted;
        
        public event IsCyviViaUserCompletedEventHandler IsCyviViaUserCompleted;
        
        public event ResolveScopeRightsCompletedEventHandler ResolveScopeRightsCompleted;
        
        public event ListMachinesCompletedEventHandler ListMachinesCompleted;
        
        public event ListQueriesCompletedEventHandler ListQueriesCompleted;
        
        public event GetMachineDataCompletedEventHandler GetMachineDataCompleted;

        public event GetMachineDataExCompletedEventHandler GetMachineDataExCompleted;
        
        public event ListColumnSetsCompletedEventHandler ListColumnSetsCompleted;
        
        public event ListColumnSetColumnsCompletedEventHandler ListColumnSetColumnsCompleted;
        
        public event SetMachineDataCompletedEventHandler SetMachineDataCompleted;
        
        public event AddComputerExCompletedEventHandler AddComputerExCompleted;
        
        public event AddComputerCompletedEventHandler AddComputerCompleted;
        
        public event DeleteComputerByIPNameCompletedEventHandler DeleteComputerByIPNameCompleted;
        
        public event DeleteComputerByGUIDCompletedEventHandler DeleteComputerByGUIDCompleted;
        
        public event GetClientConfigurationsCompletedEventHandler GetClientConfigurationsCompleted;
        
        public event PushClientToUnmanagedCompletedEventHandler PushClientToUnmanagedCompleted;
        
        public event GetDeliveryMethodCompletedEventHandler GetDeliveryMethodCompleted;
        
        public event ListDistributionPackagesCompletedEventHandler ListDistributionPackagesCompleted;
        
        public event ListDeliveryMethodCompletedEventHandler ListDeliveryMethodCompleted;
        
        public event ListCustomScriptsCompletedEventHandler ListCustomScriptsCompleted;
        
        public event ListTasksSpecifiedCompletedEventHandler ListTasksSpecifiedCompleted;
        
        public event ListSWDTasksCompletedEventHandler ListSWDTasksCompleted;
        
        public event GetTaskStatusForMachineCompletedEventHandler GetTaskStatusForMachineCompleted;
        
        public event GetTaskMachineStatusCompletedEventHandler GetTaskMachineStatusCompleted;
        
        public event GetTaskStatusCompletedEventHandler GetTaskStatusCompleted;
        
        public event AddDeviceToScheduledTaskCompletedEventHandler AddDeviceToScheduledTaskCompleted;
        
        public event RemoveDeviceFromScheduledTaskCompletedEventHandler RemoveDeviceFromScheduledTaskCompleted;
        
        public event RemoveQueryFromTaskCompletedEventHandler RemoveQueryFromTaskCompleted;
        
        public event AddQueryToTaskCompletedEventHandler AddQueryToTaskCompleted;
        
        public event DeleteTaskCompletedEventHandler DeleteTaskCompleted;
        
        public event CreateTaskCompletedEventHandler CreateTaskCompleted;
        
        public event SetTaskStartTimeCompletedEventHandler SetTaskStartTimeCompleted;
        
        public event StartTaskNowCompletedEventHandler StartTaskNowCompleted;
        
        public event ScheduleDistributionCompletedEventHandler ScheduleDistributionCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScheduleScriptWithContent", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScheduleScriptWithContent(string TaskName, string ScriptName, string Content, string StartTime, string Recurring, string Targets, string reserved) {
            object[] results = this.Invoke("ScheduleScriptWithContent", new object[] {
                        TaskName,
                        ScriptName,
                        Content,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScheduleScriptWithContentAsync(string TaskName, string ScriptName, string Content, string StartTime, string Recurring, string Targets, string reserved) {
            this.ScheduleScriptWithContentAsync(TaskName, ScriptName, Content, StartTime, Recurring, Targets, reserved, null);
        }
        
        public void ScheduleScriptWithContentAsync(string TaskName, string ScriptName, string Content, string StartTime, string Recurring, string Targets, string reserved, object userState) {
            if ((this.ScheduleScriptWithContentOperationCompleted == null)) {
                this.ScheduleScriptWithContentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScheduleScriptWithContentOperationCompleted);
            }
            this.InvokeAsync("ScheduleScriptWithContent", new object[] {
                        TaskName,
                        ScriptName,
                        Content,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved}, this.ScheduleScriptWithContentOperationCompleted, userState);
        }
        
        private void OnScheduleScriptWithContentOperationCompleted(object arg) {
            if ((this.ScheduleScriptWithContentCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScheduleScriptWithContentCompleted(this, new ScheduleScriptWithContentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScheduleScript", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScheduleScript(string TaskName, string ScriptName, string StartTime, string Recurring, string Targets, string reserved) {
            object[] results = this.Invoke("ScheduleScript", new object[] {
                        TaskName,
                        ScriptName,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScheduleScriptAsync(string TaskName, string ScriptName, string StartTime, string Recurring, string Targets, string reserved) {
            this.ScheduleScriptAsync(TaskName, ScriptName, StartTime, Recurring, Targets, reserved, null);
        }
        
        public void ScheduleScriptAsync(string TaskName, string ScriptName, string StartTime, string Recurring, string Targets, string reserved, object userState) {
            if ((this.ScheduleScriptOperationCompleted == null)) {
                this.ScheduleScriptOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScheduleScriptOperationCompleted);
            }
            this.InvokeAsync("ScheduleScript", new object[] {
                        TaskName,
                        ScriptName,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved}, this.ScheduleScriptOperationCompleted, userState);
        }
        
        private void OnScheduleScriptOperationCompleted(object arg) {
            if ((this.ScheduleScriptCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScheduleScriptCompleted(this, new ScheduleScriptCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ReScheduleTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ReScheduleTask(int TaskID, string StartTime, string Recurring, string rescheduletype, string reserved) {
            object[] results = this.Invoke("ReScheduleTask", new object[] {
                        TaskID,
                        StartTime,
                        Recurring,
                        rescheduletype,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ReScheduleTaskAsync(int TaskID, string StartTime, string Recurring, string rescheduletype, string reserved) {
            this.ReScheduleTaskAsync(TaskID, StartTime, Recurring, rescheduletype, reserved, null);
        }
        
        public void ReScheduleTaskAsync(int TaskID, string StartTime, string Recurring, string rescheduletype, string reserved, object userState) {
            if ((this.ReScheduleTaskOperationCompleted == null)) {
                this.ReScheduleTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnReScheduleTaskOperationCompleted);
            }
            this.InvokeAsync("ReScheduleTask", new object[] {
                        TaskID,
                        StartTime,
                        Recurring,
                        rescheduletype,
                        reserved}, this.ReScheduleTaskOperationCompleted, userState);
        }
        
        private void OnReScheduleTaskOperationCompleted(object arg) {
            if ((this.ReScheduleTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ReScheduleTaskCompleted(this, new ReScheduleTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScanForVulnerabilities", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScanForVulnerabilities(string jobName, string Filter, string reserved) {
            object[] results = this.Invoke("ScanForVulnerabilities", new object[] {
                        jobName,
                        Filter,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScanForVulnerabilitiesAsync(string jobName, string Filter, string reserved) {
            this.ScanForVulnerabilitiesAsync(jobName, Filter, reserved, null);
        }
        
        public void ScanForVulnerabilitiesAsync(string jobName, string Filter, string reserved, object userState) {
            if ((this.ScanForVulnerabilitiesOperationCompleted == null)) {
                this.ScanForVulnerabilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScanForVulnerabilitiesOperationCompleted);
            }
            this.InvokeAsync("ScanForVulnerabilities", new object[] {
                        jobName,
                        Filter,
                        reserved}, this.ScanForVulnerabilitiesOperationCompleted, userState);
        }
        
        private void OnScanForVulnerabilitiesOperationCompleted(object arg) {
            if ((this.ScanForVulnerabilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScanForVulnerabilitiesCompleted(this, new ScanForVulnerabilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetMachineVulnerabilities", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VulnerabilityList GetMachineVulnerabilities(string GUID) {
            object[] results = this.Invoke("GetMachineVulnerabilities", new object[] {
                        GUID});
            return ((VulnerabilityList)(results[0]));
        }
        
        public void GetMachineVulnerabilitiesAsync(string GUID) {
            this.GetMachineVulnerabilitiesAsync(GUID, null);
        }
        
        public void GetMachineVulnerabilitiesAsync(string GUID, object userState) {
            if ((this.GetMachineVulnerabilitiesOperationCompleted == null)) {
                this.GetMachineVulnerabilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMachineVulnerabilitiesOperationCompleted);
            }
            this.InvokeAsync("GetMachineVulnerabilities", new object[] {
                        GUID}, this.GetMachineVulnerabilitiesOperationCompleted, userState);
        }
        
        private void OnGetMachineVulnerabilitiesOperationCompleted(object arg) {
            if ((this.GetMachineVulnerabilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMachineVulnerabilitiesCompleted(this, new GetMachineVulnerabilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ApplyPatchToMachines", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ApplyPatchToMachines(string VulId, string Option, string Filter, string reserved) {
            object[] results = this.Invoke("ApplyPatchToMachines", new object[] {
                        VulId,
                        Option,
                        Filter,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ApplyPatchToMachinesAsync(string VulId, string Option, string Filter, string reserved) {
            this.ApplyPatchToMachinesAsync(VulId, Option, Filter, reserved, null);
        }
        
        public void ApplyPatchToMachinesAsync(string VulId, string Option, string Filter, string reserved, object userState) {
            if ((this.ApplyPatchToMachinesOperationCompleted == null)) {
                this.ApplyPatchToMachinesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnApplyPatchToMachinesOperationCompleted);
            }
            this.InvokeAsync("ApplyPatchToMachines", new object[] {
                        VulId,
                        Option,
                        Filter,
                        reserved}, this.ApplyPatchToMachinesOperationCompleted, userState);
        }
        
        private void OnApplyPatchToMachinesOperationCompleted(object arg) {
            if ((this.ApplyPatchToMachinesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ApplyPatchToMachinesCompleted(this, new ApplyPatchToMachinesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScanAndApplyGroupPatchToMachines", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScanAndApplyGroupPatchToMachines(string JobName, string groupName, string Option, string Filter, string reserved) {
            object[] results = this.Invoke("ScanAndApplyGroupPatchToMachines", new object[] {
                        JobName,
                        groupName,
                        Option,
                        Filter,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScanAndApplyGroupPatchToMachinesAsync(string JobName, string groupName, string Option, string Filter, string reserved) {
            this.ScanAndApplyGroupPatchToMachinesAsync(JobName, groupName, Option, Filter, reserved, null);
        }
        
        public void ScanAndApplyGroupPatchToMachinesAsync(string JobName, string groupName, string Option, string Filter, string reserved, object userState) {
            if ((this.ScanAndApplyGroupPatchToMachinesOperationCompleted == null)) {
                this.ScanAndApplyGroupPatchToMachinesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScanAndApplyGroupPatchToMachinesOperationCompleted);
            }
            this.InvokeAsync("ScanAndApplyGroupPatchToMachines", new object[] {
                        JobName,
                        groupName,
                        Option,
                        Filter,
                        reserved}, this.ScanAndApplyGroupPatchToMachinesOperationCompleted, userState);
        }
        
        private void OnScanAndApplyGroupPatchToMachinesOperationCompleted(object arg) {
            if ((this.ScanAndApplyGroupPatchToMachinesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScanAndApplyGroupPatchToMachinesCompleted(this, new ScanAndApplyGroupPatchToMachinesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScanForGroupPatches", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScanForGroupPatches(string JobName, string groupName, string Filter, string reserved) {
            object[] results = this.Invoke("ScanForGroupPatches", new object[] {
                        JobName,
                        groupName,
                        Filter,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScanForGroupPatchesAsync(string JobName, string groupName, string Filter, string reserved) {
            this.ScanForGroupPatchesAsync(JobName, groupName, Filter, reserved, null);
        }
        
        public void ScanForGroupPatchesAsync(string JobName, string groupName, string Filter, string reserved, object userState) {
            if ((this.ScanForGroupPatchesOperationCompleted == null)) {
                this.ScanForGroupPatchesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScanForGroupPatchesOperationCompleted);
            }
            this.InvokeAsync("ScanForGroupPatches", new object[] {
                        JobName,
                        groupName,
                        Filter,
                        reserved}, this.ScanForGroupPatchesOperationCompleted, userState);
        }
        
        private void OnScanForGroupPatchesOperationCompleted(object arg) {
            if ((this.ScanForGroupPatchesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScanForGroupPatchesCompleted(this, new ScanForGroupPatchesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetVulIdFromName", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int GetVulIdFromName(string Name) {
            object[] results = this.Invoke("GetVulIdFromName", new object[] {
                        Name});
            return ((int)(results[0]));
        }
        
        public void GetVulIdFromNameAsync(string Name) {
            this.GetVulIdFromNameAsync(Name, null);
        }
        
        public void GetVulIdFromNameAsync(string Name, object userState) {
            if ((this.GetVulIdFromNameOperationCompleted == null)) {
                this.GetVulIdFromNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVulIdFromNameOperationCompleted);
            }
            this.InvokeAsync("GetVulIdFromName", new object[] {
                        Name}, this.GetVulIdFromNameOperationCompleted, userState);
        }
        
        private void OnGetVulIdFromNameOperationCompleted(object arg) {
            if ((this.GetVulIdFromNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVulIdFromNameCompleted(this, new GetVulIdFromNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListCustomPatchGroups", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] ListCustomPatchGroups() {
            object[] results = this.Invoke("ListCustomPatchGroups", new object[0]);
            return ((string[])(results[0]));
        }
        
        public void ListCustomPatchGroupsAsync() {
            this.ListCustomPatchGroupsAsync(null);
        }
        
        public void ListCustomPatchGroupsAsync(object userState) {
            if ((this.ListCustomPatchGroupsOperationCompleted == null)) {
                this.ListCustomPatchGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListCustomPatchGroupsOperationCompleted);
            }
            this.InvokeAsync("ListCustomPatchGroups", new object[0], this.ListCustomPatchGroupsOperationCompleted, userState);
        }
        
        private void OnListCustomPatchGroupsOperationCompleted(object arg) {
            if ((this.ListCustomPatchGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListCustomPatchGroupsCompleted(this, new ListCustomPatchGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/CreateCustomPatchGroup", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateCustomPatchGroup(string GroupName) {
            object[] results = this.Invoke("CreateCustomPatchGroup", new object[] {
                        GroupName});
            return ((string)(results[0]));
        }
        
        public void CreateCustomPatchGroupAsync(string GroupName) {
            this.CreateCustomPatchGroupAsync(GroupName, null);
        }
        
        public void CreateCustomPatchGroupAsync(string GroupName, object userState) {
            if ((this.CreateCustomPatchGroupOperationCompleted == null)) {
                this.CreateCustomPatchGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateCustomPatchGroupOperationCompleted);
            }
            this.InvokeAsync("CreateCustomPatchGroup", new object[] {
                        GroupName}, this.CreateCustomPatchGroupOperationCompleted, userState);
        }
        
        private void OnCreateCustomPatchGroupOperationCompleted(object arg) {
            if ((this.CreateCustomPatchGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateCustomPatchGroupCompleted(this, new CreateCustomPatchGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddPatchToCustomGroup", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddPatchToCustomGroup(string GroupName, int PatchId) {
            object[] results = this.Invoke("AddPatchToCustomGroup", new object[] {
                        GroupName,
                        PatchId});
            return ((string)(results[0]));
        }
        
        public void AddPatchToCustomGroupAsync(string GroupName, int PatchId) {
            this.AddPatchToCustomGroupAsync(GroupName, PatchId, null);
        }
        
        public void AddPatchToCustomGroupAsync(string GroupName, int PatchId, object userState) {
            if ((this.AddPatchToCustomGroupOperationCompleted == null)) {
                this.AddPatchToCustomGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddPatchToCustomGroupOperationCompleted);
            }
            this.InvokeAsync("AddPatchToCustomGroup", new object[] {
                        GroupName,
                        PatchId}, this.AddPatchToCustomGroupOperationCompleted, userState);
        }
        
        private void OnAddPatchToCustomGroupOperationCompleted(object arg) {
            if ((this.AddPatchToCustomGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddPatchToCustomGroupCompleted(this, new AddPatchToCustomGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddVulnerabilitiesToCustomGroup", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AddVulnerabilitiesToCustomGroup(string GroupName, string vulIds) {
            object[] results = this.Invoke("AddVulnerabilitiesToCustomGroup", new object[] {
                        GroupName,
                        vulIds});
            return ((string)(results[0]));
        }
        
        public void AddVulnerabilitiesToCustomGroupAsync(string GroupName, string vulIds) {
            this.AddVulnerabilitiesToCustomGroupAsync(GroupName, vulIds, null);
        }
        
        public void AddVulnerabilitiesToCustomGroupAsync(string GroupName, string vulIds, object userState) {
            if ((this.AddVulnerabilitiesToCustomGroupOperationCompleted == null)) {
                this.AddVulnerabilitiesToCustomGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddVulnerabilitiesToCustomGroupOperationCompleted);
            }
            this.InvokeAsync("AddVulnerabilitiesToCustomGroup", new object[] {
                        GroupName,
                        vulIds}, this.AddVulnerabilitiesToCustomGroupOperationCompleted, userState);
        }
        
        private void OnAddVulnerabilitiesToCustomGroupOperationCompleted(object arg) {
            if ((this.AddVulnerabilitiesToCustomGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddVulnerabilitiesToCustomGroupCompleted(this, new AddVulnerabilitiesToCustomGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/DeleteCustomPatchGroup", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeleteCustomPatchGroup(string GroupName) {
            object[] results = this.Invoke("DeleteCustomPatchGroup", new object[] {
                        GroupName});
            return ((string)(results[0]));
        }
        
        public void DeleteCustomPatchGroupAsync(string GroupName) {
            this.DeleteCustomPatchGroupAsync(GroupName, null);
        }
        
        public void DeleteCustomPatchGroupAsync(string GroupName, object userState) {
            if ((this.DeleteCustomPatchGroupOperationCompleted == null)) {
                this.DeleteCustomPatchGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteCustomPatchGroupOperationCompleted);
            }
            this.InvokeAsync("DeleteCustomPatchGroup", new object[] {
                        GroupName}, this.DeleteCustomPatchGroupOperationCompleted, userState);
        }
        
        private void OnDeleteCustomPatchGroupOperationCompleted(object arg) {
            if ((this.DeleteCustomPatchGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteCustomPatchGroupCompleted(this, new DeleteCustomPatchGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListDownloadedVulnerabilities", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VulnerabilityList ListDownloadedVulnerabilities(string Type, string Status, string Severity) {
            object[] results = this.Invoke("ListDownloadedVulnerabilities", new object[] {
                        Type,
                        Status,
                        Severity});
            return ((VulnerabilityList)(results[0]));
        }
        
        public void ListDownloadedVulnerabilitiesAsync(string Type, string Status, string Severity) {
            this.ListDownloadedVulnerabilitiesAsync(Type, Status, Severity, null);
        }
        
        public void ListDownloadedVulnerabilitiesAsync(string Type, string Status, string Severity, object userState) {
            if ((this.ListDownloadedVulnerabilitiesOperationCompleted == null)) {
                this.ListDownloadedVulnerabilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListDownloadedVulnerabilitiesOperationCompleted);
            }
            this.InvokeAsync("ListDownloadedVulnerabilities", new object[] {
                        Type,
                        Status,
                        Severity}, this.ListDownloadedVulnerabilitiesOperationCompleted, userState);
        }
        
        private void OnListDownloadedVulnerabilitiesOperationCompleted(object arg) {
            if ((this.ListDownloadedVulnerabilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListDownloadedVulnerabilitiesCompleted(this, new ListDownloadedVulnerabilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListVulnerabilities", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VulnerabilityList ListVulnerabilities(string Type, string Status) {
            object[] results = this.Invoke("ListVulnerabilities", new object[] {
                        Type,
                        Status});
            return ((VulnerabilityList)(results[0]));
        }
        
        public void ListVulnerabilitiesAsync(string Type, string Status) {
            this.ListVulnerabilitiesAsync(Type, Status, null);
        }
        
        public void ListVulnerabilitiesAsync(string Type, string Status, object userState) {
            if ((this.ListVulnerabilitiesOperationCompleted == null)) {
                this.ListVulnerabilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListVulnerabilitiesOperationCompleted);
            }
            this.InvokeAsync("ListVulnerabilities", new object[] {
                        Type,
                        Status}, this.ListVulnerabilitiesOperationCompleted, userState);
        }
        
        private void OnListVulnerabilitiesOperationCompleted(object arg) {
            if ((this.ListVulnerabilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListVulnerabilitiesCompleted(this, new ListVulnerabilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListVulnerabilitiesByCustomFilter", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VulnerabilityList ListVulnerabilitiesByCustomFilter(string Type, string Status, string currentFilterSQL) {
            object[] results = this.Invoke("ListVulnerabilitiesByCustomFilter", new object[] {
                        Type,
                        Status,
                        currentFilterSQL});
            return ((VulnerabilityList)(results[0]));
        }
        
        public void ListVulnerabilitiesByCustomFilterAsync(string Type, string Status, string currentFilterSQL) {
            this.ListVulnerabilitiesByCustomFilterAsync(Type, Status, currentFilterSQL, null);
        }
        
        public void ListVulnerabilitiesByCustomFilterAsync(string Type, string Status, string currentFilterSQL, object userState) {
            if ((this.ListVulnerabilitiesByCustomFilterOperationCompleted == null)) {
                this.ListVulnerabilitiesByCustomFilterOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListVulnerabilitiesByCustomFilterOperationCompleted);
            }
            this.InvokeAsync("ListVulnerabilitiesByCustomFilter", new object[] {
                        Type,
                        Status,
                        currentFilterSQL}, this.ListVulnerabilitiesByCustomFilterOperationCompleted, userState);
        }
        
        private void OnListVulnerabilitiesByCustomFilterOperationCompleted(object arg) {
            if ((this.ListVulnerabilitiesByCustomFilterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListVulnerabilitiesByCustomFilterCompleted(this, new ListVulnerabilitiesByCustomFilterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListVulnerabilitiesByCustomFilterAndSeverity", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VulnerabilityList ListVulnerabilitiesByCustomFilterAndSeverity(string Type, string Status, string currentFilterSQL, string lowestSeverity) {
            object[] results = this.Invoke("ListVulnerabilitiesByCustomFilterAndSeverity", new object[] {
                        Type,
                        Status,
                        currentFilterSQL,
                        lowestSeverity});
            return ((VulnerabilityList)(results[0]));
        }
        
        public void ListVulnerabilitiesByCustomFilterAndSeverityAsync(string Type, string Status, string currentFilterSQL, string lowestSeverity) {
            this.ListVulnerabilitiesByCustomFilterAndSeverityAsync(Type, Status, currentFilterSQL, lowestSeverity, null);
        }
        
        public void ListVulnerabilitiesByCustomFilterAndSeverityAsync(string Type, string Status, string currentFilterSQL, string lowestSeverity, object userState) {
            if ((this.ListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted == null)) {
                this.ListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted);
            }
            this.InvokeAsync("ListVulnerabilitiesByCustomFilterAndSeverity", new object[] {
                        Type,
                        Status,
                        currentFilterSQL,
                        lowestSeverity}, this.ListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted, userState);
        }
        
        private void OnListVulnerabilitiesByCustomFilterAndSeverityOperationCompleted(object arg) {
            if ((this.ListVulnerabilitiesByCustomFilterAndSeverityCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListVulnerabilitiesByCustomFilterAndSeverityCompleted(this, new ListVulnerabilitiesByCustomFilterAndSeverityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/SetVulAutoFix", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetVulAutoFix(int VulId, bool flag) {
            object[] results = this.Invoke("SetVulAutoFix", new object[] {
                        VulId,
                        flag});
            return ((string)(results[0]));
        }
        
        public void SetVulAutoFixAsync(int VulId, bool flag) {
            this.SetVulAutoFixAsync(VulId, flag, null);
        }
        
        public void SetVulAutoFixAsync(int VulId, bool flag, object userState) {
            if ((this.SetVulAutoFixOperationCompleted == null)) {
                this.SetVulAutoFixOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetVulAutoFixOperationCompleted);
            }
            this.InvokeAsync("SetVulAutoFix", new object[] {
                        VulId,
                        flag}, this.SetVulAutoFixOperationCompleted, userState);
        }
        
        private void OnSetVulAutoFixOperationCompleted(object arg) {
            if ((this.SetVulAutoFixCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetVulAutoFixCompleted(this, new SetVulAutoFixCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/SetSecurityGroupAutoFix", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetSecurityGroupAutoFix(string groupName, bool flag) {
            object[] results = this.Invoke("SetSecurityGroupAutoFix", new object[] {
                        groupName,
                        flag});
            return ((string)(results[0]));
        }
        
        public void SetSecurityGroupAutoFixAsync(string groupName, bool flag) {
            this.SetSecurityGroupAutoFixAsync(groupName, flag, null);
        }
        
        public void SetSecurityGroupAutoFixAsync(string groupName, bool flag, object userState) {
            if ((this.SetSecurityGroupAutoFixOperationCompleted == null)) {
                this.SetSecurityGroupAutoFixOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetSecurityGroupAutoFixOperationCompleted);
            }
            this.InvokeAsync("SetSecurityGroupAutoFix", new object[] {
                        groupName,
                        flag}, this.SetSecurityGroupAutoFixOperationCompleted, userState);
        }
        
        private void OnSetSecurityGroupAutoFixOperationCompleted(object arg) {
            if ((this.SetSecurityGroupAutoFixCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetSecurityGroupAutoFixCompleted(this, new SetSecurityGroupAutoFixCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/DownloadPatches", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DownloadPatches(string groupName) {
            object[] results = this.Invoke("DownloadPatches", new object[] {
                        groupName});
            return ((string)(results[0]));
        }
        
        public void DownloadPatchesAsync(string groupName) {
            this.DownloadPatchesAsync(groupName, null);
        }
        
        public void DownloadPatchesAsync(string groupName, object userState) {
            if ((this.DownloadPatchesOperationCompleted == null)) {
                this.DownloadPatchesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDownloadPatchesOperationCompleted);
            }
            this.InvokeAsync("DownloadPatches", new object[] {
                        groupName}, this.DownloadPatchesOperationCompleted, userState);
        }
        
        private void OnDownloadPatchesOperationCompleted(object arg) {
            if ((this.DownloadPatchesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DownloadPatchesCompleted(this, new DownloadPatchesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/SchedulePatch", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData SchedulePatch(string taskName, string groupName, string deliveryOption, string repairOption, int agentBehavior, string reserved) {
            object[] results = this.Invoke("SchedulePatch", new object[] {
                        taskName,
                        groupName,
                        deliveryOption,
                        repairOption,
                        agentBehavior,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void SchedulePatchAsync(string taskName, string groupName, string deliveryOption, string repairOption, int agentBehavior, string reserved) {
            this.SchedulePatchAsync(taskName, groupName, deliveryOption, repairOption, agentBehavior, reserved, null);
        }
        
        public void SchedulePatchAsync(string taskName, string groupName, string deliveryOption, string repairOption, int agentBehavior, string reserved, object userState) {
            if ((this.SchedulePatchOperationCompleted == null)) {
                this.SchedulePatchOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSchedulePatchOperationCompleted);
            }
            this.InvokeAsync("SchedulePatch", new object[] {
                        taskName,
                        groupName,
                        deliveryOption,
                        repairOption,
                        agentBehavior,
                        reserved}, this.SchedulePatchOperationCompleted, userState);
        }
        
        private void OnSchedulePatchOperationCompleted(object arg) {
            if ((this.SchedulePatchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SchedulePatchCompleted(this, new SchedulePatchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetAgentBehaviors", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public AgentBehaviorsList GetAgentBehaviors(int behaviorType) {
            object[] results = this.Invoke("GetAgentBehaviors", new object[] {
                        behaviorType});
            return ((AgentBehaviorsList)(results[0]));
        }
        
        public void GetAgentBehaviorsAsync(int behaviorType) {
            this.GetAgentBehaviorsAsync(behaviorType, null);
        }
        
        public void GetAgentBehaviorsAsync(int behaviorType, object userState) {
            if ((this.GetAgentBehaviorsOperationCompleted == null)) {
                this.GetAgentBehaviorsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetAgentBehaviorsOperationCompleted);
            }
            this.InvokeAsync("GetAgentBehaviors", new object[] {
                        behaviorType}, this.GetAgentBehaviorsOperationCompleted, userState);
        }
        
        private void OnGetAgentBehaviorsOperationCompleted(object arg) {
            if ((this.GetAgentBehaviorsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetAgentBehaviorsCompleted(this, new GetAgentBehaviorsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetRemoteLog", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public GetRemoteData GetRemoteLog(string GUID, string Type, string Name, string begin, string end, string reserved) {
            object[] results = this.Invoke("GetRemoteLog", new object[] {
                        GUID,
                        Type,
                        Name,
                        begin,
                        end,
                        reserved});
            return ((GetRemoteData)(results[0]));
        }
        
        public void GetRemoteLogAsync(string GUID, string Type, string Name, string begin, string end, string reserved) {
            this.GetRemoteLogAsync(GUID, Type, Name, begin, end, reserved, null);
        }
        
        public void GetRemoteLogAsync(string GUID, string Type, string Name, string begin, string end, string reserved, object userState) {
            if ((this.GetRemoteLogOperationCompleted == null)) {
                this.GetRemoteLogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRemoteLogOperationCompleted);
            }
            this.InvokeAsync("GetRemoteLog", new object[] {
                        GUID,
                        Type,
                        Name,
                        begin,
                        end,
                        reserved}, this.GetRemoteLogOperationCompleted, userState);
        }
        
        private void OnGetRemoteLogOperationCompleted(object arg) {
            if ((this.GetRemoteLogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRemoteLogCompleted(this, new GetRemoteLogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ValidateBNF", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ValidateBNF(string BNFString) {
            object[] results = this.Invoke("ValidateBNF", new object[] {
                        BNFString});
            return ((bool)(results[0]));
        }
        
        public void ValidateBNFAsync(string BNFString) {
            this.ValidateBNFAsync(BNFString, null);
        }
        
        public void ValidateBNFAsync(string BNFString, object userState) {
            if ((this.ValidateBNFOperationCompleted == null)) {
                this.ValidateBNFOperationCompleted = new System.Threading.SendOrPostCallback(this.OnValidateBNFOperationCompleted);
            }
            this.InvokeAsync("ValidateBNF", new object[] {
                        BNFString}, this.ValidateBNFOperationCompleted, userState);
        }
        
        private void OnValidateBNFOperationCompleted(object arg) {
            if ((this.ValidateBNFCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ValidateBNFCompleted(this, new ValidateBNFCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetProvisioningTemplates", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProvisioningTemplateList GetProvisioningTemplates() {
            object[] results = this.Invoke("GetProvisioningTemplates", new object[0]);
            return ((ProvisioningTemplateList)(results[0]));
        }
        
        public void GetProvisioningTemplatesAsync() {
            this.GetProvisioningTemplatesAsync(null);
        }
        
        public void GetProvisioningTemplatesAsync(object userState) {
            if ((this.GetProvisioningTemplatesOperationCompleted == null)) {
                this.GetProvisioningTemplatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetProvisioningTemplatesOperationCompleted);
            }
            this.InvokeAsync("GetProvisioningTemplates", new object[0], this.GetProvisioningTemplatesOperationCompleted, userState);
        }
        
        private void OnGetProvisioningTemplatesOperationCompleted(object arg) {
            if ((this.GetProvisioningTemplatesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetProvisioningTemplatesCompleted(this, new GetProvisioningTemplatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/CreateProvisioningTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData CreateProvisioningTask(string taskName, int templateId, string deliveryMethodName, string @async) {
            object[] results = this.Invoke("CreateProvisioningTask", new object[] {
                        taskName,
                        templateId,
                        deliveryMethodName,
                        @async});
            return ((ScheduledData)(results[0]));
        }
        
        public void CreateProvisioningTaskAsync(string taskName, int templateId, string deliveryMethodName, string @async) {
            this.CreateProvisioningTaskAsync(taskName, templateId, deliveryMethodName, @async, null);
        }
        
        public void CreateProvisioningTaskAsync(string taskName, int templateId, string deliveryMethodName, string @async, object userState) {
            if ((this.CreateProvisioningTaskOperationCompleted == null)) {
                this.CreateProvisioningTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateProvisioningTaskOperationCompleted);
            }
            this.InvokeAsync("CreateProvisioningTask", new object[] {
                        taskName,
                        templateId,
                        deliveryMethodName,
                        @async}, this.CreateProvisioningTaskOperationCompleted, userState);
        }
        
        private void OnCreateProvisioningTaskOperationCompleted(object arg) {
            if ((this.CreateProvisioningTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateProvisioningTaskCompleted(this, new CreateProvisioningTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScheduleProvisioningEx", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScheduleProvisioningEx(string TaskName, int templateID, string StartTime, string Targets, string reserved, string deliveryMethod) {
            object[] results = this.Invoke("ScheduleProvisioningEx", new object[] {
                        TaskName,
                        templateID,
                        StartTime,
                        Targets,
                        reserved,
                        deliveryMethod});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScheduleProvisioningExAsync(string TaskName, int templateID, string StartTime, string Targets, string reserved, string deliveryMethod) {
            this.ScheduleProvisioningExAsync(TaskName, templateID, StartTime, Targets, reserved, deliveryMethod, null);
        }
        
        public void ScheduleProvisioningExAsync(string TaskName, int templateID, string StartTime, string Targets, string reserved, string deliveryMethod, object userState) {
            if ((this.ScheduleProvisioningExOperationCompleted == null)) {
                this.ScheduleProvisioningExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScheduleProvisioningExOperationCompleted);
            }
            this.InvokeAsync("ScheduleProvisioningEx", new object[] {
                        TaskName,
                        templateID,
                        StartTime,
                        Targets,
                        reserved,
                        deliveryMethod}, this.ScheduleProvisioningExOperationCompleted, userState);
        }
        
        private void OnScheduleProvisioningExOperationCompleted(object arg) {
            if ((this.ScheduleProvisioningExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScheduleProvisioningExCompleted(this, new ScheduleProvisioningExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScheduleProvisioning", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScheduleProvisioning(string TaskName, int templateID, string StartTime, string Targets, string reserved) {
            object[] results = this.Invoke("ScheduleProvisioning", new object[] {
                        TaskName,
                        templateID,
                        StartTime,
                        Targets,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScheduleProvisioningAsync(string TaskName, int templateID, string StartTime, string Targets, string reserved) {
            this.ScheduleProvisioningAsync(TaskName, templateID, StartTime, Targets, reserved, null);
        }
        
        public void ScheduleProvisioningAsync(string TaskName, int templateID, string StartTime, string Targets, string reserved, object userState) {
            if ((this.ScheduleProvisioningOperationCompleted == null)) {
                this.ScheduleProvisioningOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScheduleProvisioningOperationCompleted);
            }
            this.InvokeAsync("ScheduleProvisioning", new object[] {
                        TaskName,
                        templateID,
                        StartTime,
                        Targets,
                        reserved}, this.ScheduleProvisioningOperationCompleted, userState);
        }
        
        private void OnScheduleProvisioningOperationCompleted(object arg) {
            if ((this.ScheduleProvisioningCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScheduleProvisioningCompleted(this, new ScheduleProvisioningCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetServerInfoViewStatus", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DatabaseID GetServerInfoViewStatus(string GUID) {
            object[] results = this.Invoke("GetServerInfoViewStatus", new object[] {
                        GUID});
            return ((DatabaseID)(results[0]));
        }
        
        public void GetServerInfoViewStatusAsync(string GUID) {
            this.GetServerInfoViewStatusAsync(GUID, null);
        }
        
        public void GetServerInfoViewStatusAsync(string GUID, object userState) {
            if ((this.GetServerInfoViewStatusOperationCompleted == null)) {
                this.GetServerInfoViewStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServerInfoViewStatusOperationCompleted);
            }
            this.InvokeAsync("GetServerInfoViewStatus", new object[] {
                        GUID}, this.GetServerInfoViewStatusOperationCompleted, userState);
        }
        
        private void OnGetServerInfoViewStatusOperationCompleted(object arg) {
            if ((this.GetServerInfoViewStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServerInfoViewStatusCompleted(this, new GetServerInfoViewStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/WhoAmI", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string WhoAmI() {
            object[] results = this.Invoke("WhoAmI", new object[0]);
            return ((string)(results[0]));
        }
        
        public void WhoAmIAsync() {
            this.WhoAmIAsync(null);
        }
        
        public void WhoAmIAsync(object userState) {
            if ((this.WhoAmIOperationCompleted == null)) {
                this.WhoAmIOperationCompleted = new System.Threading.SendOrPostCallback(this.OnWhoAmIOperationCompleted);
            }
            this.InvokeAsync("WhoAmI", new object[0], this.WhoAmIOperationCompleted, userState);
        }
        
        private void OnWhoAmIOperationCompleted(object arg) {
            if ((this.WhoAmICompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.WhoAmICompleted(this, new WhoAmICompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetRights", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetRights(bool clearCache) {
            object[] results = this.Invoke("GetRights", new object[] {
                        clearCache});
            return ((string[])(results[0]));
        }
        
        public void GetRightsAsync(bool clearCache) {
            this.GetRightsAsync(clearCache, null);
        }
        
        public void GetRightsAsync(bool clearCache, object userState) {
            if ((this.GetRightsOperationCompleted == null)) {
                this.GetRightsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetRightsOperationCompleted);
            }
            this.InvokeAsync("GetRights", new object[] {
                        clearCache}, this.GetRightsOperationCompleted, userState);
        }
        
        private void OnGetRightsOperationCompleted(object arg) {
            if ((this.GetRightsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetRightsCompleted(this, new GetRightsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetGroups", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetGroups() {
            object[] results = this.Invoke("GetGroups", new object[0]);
            return ((string[])(results[0]));
        }
        
        public void GetGroupsAsync() {
            this.GetGroupsAsync(null);
        }
        
        public void GetGroupsAsync(object userState) {
            if ((this.GetGroupsOperationCompleted == null)) {
                this.GetGroupsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetGroupsOperationCompleted);
            }
            this.InvokeAsync("GetGroups", new object[0], this.GetGroupsOperationCompleted, userState);
        }
        
        private void OnGetGroupsOperationCompleted(object arg) {
            if ((this.GetGroupsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetGroupsCompleted(this, new GetGroupsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetUser", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUser() {
            object[] results = this.Invoke("GetUser", new object[0]);
            return ((string)(results[0]));
        }
        
        public void GetUserAsync() {
            this.GetUserAsync(null);
        }
        
        public void GetUserAsync(object userState) {
            if ((this.GetUserOperationCompleted == null)) {
                this.GetUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserOperationCompleted);
            }
            this.InvokeAsync("GetUser", new object[0], this.GetUserOperationCompleted, userState);
        }
        
        private void OnGetUserOperationCompleted(object arg) {
            if ((this.GetUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserCompleted(this, new GetUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/CheckPermission", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckPermission(int permissionId, int rightId) {
            object[] results = this.Invoke("CheckPermission", new object[] {
                        permissionId,
                        rightId});
            return ((bool)(results[0]));
        }
        
        public void CheckPermissionAsync(int permissionId, int rightId) {
            this.CheckPermissionAsync(permissionId, rightId, null);
        }
        
        public void CheckPermissionAsync(int permissionId, int rightId, object userState) {
            if ((this.CheckPermissionOperationCompleted == null)) {
                this.CheckPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckPermissionOperationCompleted);
            }
            this.InvokeAsync("CheckPermission", new object[] {
                        permissionId,
                        rightId}, this.CheckPermissionOperationCompleted, userState);
        }
        
        private void OnCheckPermissionOperationCompleted(object arg) {
            if ((this.CheckPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckPermissionCompleted(this, new CheckPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetScopes", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetScopes(int ConsoleUserIdn) {
            object[] results = this.Invoke("GetScopes", new object[] {
                        ConsoleUserIdn});
            return ((string)(results[0]));
        }
        
        public void GetScopesAsync(int ConsoleUserIdn) {
            this.GetScopesAsync(ConsoleUserIdn, null);
        }
        
        public void GetScopesAsync(int ConsoleUserIdn, object userState) {
            if ((this.GetScopesOperationCompleted == null)) {
                this.GetScopesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetScopesOperationCompleted);
            }
            this.InvokeAsync("GetScopes", new object[] {
                        ConsoleUserIdn}, this.GetScopesOperationCompleted, userState);
        }
        
        private void OnGetScopesOperationCompleted(object arg) {
            if ((this.GetScopesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetScopesCompleted(this, new GetScopesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/CheckUserPermission", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CheckUserPermission(string sid, int permissionId, int rightId) {
            object[] results = this.Invoke("CheckUserPermission", new object[] {
                        sid,
                        permissionId,
                        rightId});
            return ((bool)(results[0]));
        }
        
        public void CheckUserPermissionAsync(string sid, int permissionId, int rightId) {
            this.CheckUserPermissionAsync(sid, permissionId, rightId, null);
        }
        
        public void CheckUserPermissionAsync(string sid, int permissionId, int rightId, object userState) {
            if ((this.CheckUserPermissionOperationCompleted == null)) {
                this.CheckUserPermissionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCheckUserPermissionOperationCompleted);
            }
            this.InvokeAsync("CheckUserPermission", new object[] {
                        sid,
                        permissionId,
                        rightId}, this.CheckUserPermissionOperationCompleted, userState);
        }
        
        private void OnCheckUserPermissionOperationCompleted(object arg) {
            if ((this.CheckUserPermissionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CheckUserPermissionCompleted(this, new CheckUserPermissionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetVersion", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Version GetVersion() {
            object[] results = this.Invoke("GetVersion", new object[0]);
            return ((Version)(results[0]));
        }
        
        public void GetVersionAsync() {
            this.GetVersionAsync(null);
        }
        
        public void GetVersionAsync(object userState) {
            if ((this.GetVersionOperationCompleted == null)) {
                this.GetVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetVersionOperationCompleted);
            }
            this.InvokeAsync("GetVersion", new object[0], this.GetVersionOperationCompleted, userState);
        }
        
        private void OnGetVersionOperationCompleted(object arg) {
            if ((this.GetVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetVersionCompleted(this, new GetVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetDALSALORVersion", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public Version GetDALSALORVersion() {
            object[] results = this.Invoke("GetDALSALORVersion", new object[0]);
            return ((Version)(results[0]));
        }
        
        public void GetDALSALORVersionAsync() {
            this.GetDALSALORVersionAsync(null);
        }
        
        public void GetDALSALORVersionAsync(object userState) {
            if ((this.GetDALSALORVersionOperationCompleted == null)) {
                this.GetDALSALORVersionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDALSALORVersionOperationCompleted);
            }
            this.InvokeAsync("GetDALSALORVersion", new object[0], this.GetDALSALORVersionOperationCompleted, userState);
        }
        
        private void OnGetDALSALORVersionOperationCompleted(object arg) {
            if ((this.GetDALSALORVersionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDALSALORVersionCompleted(this, new GetDALSALORVersionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetServerLanguage", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetServerLanguage() {
            object[] results = this.Invoke("GetServerLanguage", new object[0]);
            return ((string)(results[0]));
        }
        
        public void GetServerLanguageAsync() {
            this.GetServerLanguageAsync(null);
        }
        
        public void GetServerLanguageAsync(object userState) {
            if ((this.GetServerLanguageOperationCompleted == null)) {
                this.GetServerLanguageOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServerLanguageOperationCompleted);
            }
            this.InvokeAsync("GetServerLanguage", new object[0], this.GetServerLanguageOperationCompleted, userState);
        }
        
        private void OnGetServerLanguageOperationCompleted(object arg) {
            if ((this.GetServerLanguageCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServerLanguageCompleted(this, new GetServerLanguageCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/IsCyviViaUser", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IsCyviViaUser() {
            object[] results = this.Invoke("IsCyviViaUser", new object[0]);
            return ((bool)(results[0]));
        }
        
        public void IsCyviViaUserAsync() {
            this.IsCyviViaUserAsync(null);
        }
        
        public void IsCyviViaUserAsync(object userState) {
            if ((this.IsCyviViaUserOperationCompleted == null)) {
                this.IsCyviViaUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsCyviViaUserOperationCompleted);
            }
            this.InvokeAsync("IsCyviViaUser", new object[0], this.IsCyviViaUserOperationCompleted, userState);
        }
        
        private void OnIsCyviViaUserOperationCompleted(object arg) {
            if ((this.IsCyviViaUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsCyviViaUserCompleted(this, new IsCyviViaUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ResolveScopeRights", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool ResolveScopeRights() {
            object[] results = this.Invoke("ResolveScopeRights", new object[0]);
            return ((bool)(results[0]));
        }
        
        public void ResolveScopeRightsAsync() {
            this.ResolveScopeRightsAsync(null);
        }
        
        public void ResolveScopeRightsAsync(object userState) {
            if ((this.ResolveScopeRightsOperationCompleted == null)) {
                this.ResolveScopeRightsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnResolveScopeRightsOperationCompleted);
            }
            this.InvokeAsync("ResolveScopeRights", new object[0], this.ResolveScopeRightsOperationCompleted, userState);
        }
        
        private void OnResolveScopeRightsOperationCompleted(object arg) {
            if ((this.ResolveScopeRightsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ResolveScopeRightsCompleted(this, new ResolveScopeRightsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListMachines", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceList ListMachines(string Filter) {
            object[] results = this.Invoke("ListMachines", new object[] {
                        Filter});
            return ((DeviceList)(results[0]));
        }
        
        public void ListMachinesAsync(string Filter) {
            this.ListMachinesAsync(Filter, null);
        }
        
        public void ListMachinesAsync(string Filter, object userState) {
            if ((this.ListMachinesOperationCompleted == null)) {
                this.ListMachinesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListMachinesOperationCompleted);
            }
            this.InvokeAsync("ListMachines", new object[] {
                        Filter}, this.ListMachinesOperationCompleted, userState);
        }
        
        private void OnListMachinesOperationCompleted(object arg) {
            if ((this.ListMachinesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListMachinesCompleted(this, new ListMachinesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListQueries", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public QueryList ListQueries() {
            object[] results = this.Invoke("ListQueries", new object[0]);
            return ((QueryList)(results[0]));
        }
        
        public void ListQueriesAsync() {
            this.ListQueriesAsync(null);
        }
        
        public void ListQueriesAsync(object userState) {
            if ((this.ListQueriesOperationCompleted == null)) {
                this.ListQueriesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListQueriesOperationCompleted);
            }
            this.InvokeAsync("ListQueries", new object[0], this.ListQueriesOperationCompleted, userState);
        }
        
        private void OnListQueriesOperationCompleted(object arg) {
            if ((this.ListQueriesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListQueriesCompleted(this, new ListQueriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetMachineData", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeviceDataList GetMachineData(string GUID, string ColumnDefXML) {
            object[] results = this.Invoke("GetMachineData", new object[] {
                        GUID,
                        ColumnDefXML});
            return ((DeviceDataList)(results[0]));
        }
        
        public void GetMachineDataAsync(string GUID, string ColumnDefXML) {
            this.GetMachineDataAsync(GUID, ColumnDefXML, null);
        }
        
        public void GetMachineDataAsync(string GUID, string ColumnDefXML, object userState) {
            if ((this.GetMachineDataOperationCompleted == null)) {
                this.GetMachineDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMachineDataOperationCompleted);
            }
            this.InvokeAsync("GetMachineData", new object[] {
                        GUID,
                        ColumnDefXML}, this.GetMachineDataOperationCompleted, userState);
        }
        
        private void OnGetMachineDataOperationCompleted(object arg) {
            if ((this.GetMachineDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMachineDataCompleted(this, new GetMachineDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetMachineDataEx", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode GetMachineDataEx(string GUID, string ColumnDefXML) {
            object[] results = this.Invoke("GetMachineDataEx", new object[] {
                        GUID,
                        ColumnDefXML});
            return ((System.Xml.XmlNode)(results[0]));
        }
        
        public void GetMachineDataExAsync(string GUID, string ColumnDefXML) {
            this.GetMachineDataExAsync(GUID, ColumnDefXML, null);
        }
        
        public void GetMachineDataExAsync(string GUID, string ColumnDefXML, object userState) {
            if ((this.GetMachineDataExOperationCompleted == null)) {
                this.GetMachineDataExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetMachineDataExOperationCompleted);
            }
            this.InvokeAsync("GetMachineDataEx", new object[] {
                        GUID,
                        ColumnDefXML}, this.GetMachineDataExOperationCompleted, userState);
        }
        
        private void OnGetMachineDataExOperationCompleted(object arg) {
            if ((this.GetMachineDataExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetMachineDataExCompleted(this, new GetMachineDataExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListColumnSets", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ColumnSetList ListColumnSets() {
            object[] results = this.Invoke("ListColumnSets", new object[0]);
            return ((ColumnSetList)(results[0]));
        }
        
        public void ListColumnSetsAsync() {
            this.ListColumnSetsAsync(null);
        }
        
        public void ListColumnSetsAsync(object userState) {
            if ((this.ListColumnSetsOperationCompleted == null)) {
                this.ListColumnSetsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListColumnSetsOperationCompleted);
            }
            this.InvokeAsync("ListColumnSets", new object[0], this.ListColumnSetsOperationCompleted, userState);
        }
        
        private void OnListColumnSetsOperationCompleted(object arg) {
            if ((this.ListColumnSetsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListColumnSetsCompleted(this, new ListColumnSetsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListColumnSetColumns", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ColumnSetColumnList ListColumnSetColumns(string columnset) {
            object[] results = this.Invoke("ListColumnSetColumns", new object[] {
                        columnset});
            return ((ColumnSetColumnList)(results[0]));
        }
        
        public void ListColumnSetColumnsAsync(string columnset) {
            this.ListColumnSetColumnsAsync(columnset, null);
        }
        
        public void ListColumnSetColumnsAsync(string columnset, object userState) {
            if ((this.ListColumnSetColumnsOperationCompleted == null)) {
                this.ListColumnSetColumnsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListColumnSetColumnsOperationCompleted);
            }
            this.InvokeAsync("ListColumnSetColumns", new object[] {
                        columnset}, this.ListColumnSetColumnsOperationCompleted, userState);
        }
        
        private void OnListColumnSetColumnsOperationCompleted(object arg) {
            if ((this.ListColumnSetColumnsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListColumnSetColumnsCompleted(this, new ListColumnSetColumnsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/SetMachineData", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetMachineData(string GUID, string FullBnf, string AttrValue) {
            object[] results = this.Invoke("SetMachineData", new object[] {
                        GUID,
                        FullBnf,
                        AttrValue});
            return ((string)(results[0]));
        }
        
        public void SetMachineDataAsync(string GUID, string FullBnf, string AttrValue) {
            this.SetMachineDataAsync(GUID, FullBnf, AttrValue, null);
        }
        
        public void SetMachineDataAsync(string GUID, string FullBnf, string AttrValue, object userState) {
            if ((this.SetMachineDataOperationCompleted == null)) {
                this.SetMachineDataOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetMachineDataOperationCompleted);
            }
            this.InvokeAsync("SetMachineData", new object[] {
                        GUID,
                        FullBnf,
                        AttrValue}, this.SetMachineDataOperationCompleted, userState);
        }
        
        private void OnSetMachineDataOperationCompleted(object arg) {
            if ((this.SetMachineDataCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetMachineDataCompleted(this, new SetMachineDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddComputerEx", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddComputerEx(string deviceName, string type, string ipAddress, string IPName, string macAddress, string assetTag) {
            object[] results = this.Invoke("AddComputerEx", new object[] {
                        deviceName,
                        type,
                        ipAddress,
                        IPName,
                        macAddress,
                        assetTag});
            return ((int)(results[0]));
        }
        
        public void AddComputerExAsync(string deviceName, string type, string ipAddress, string IPName, string macAddress, string assetTag) {
            this.AddComputerExAsync(deviceName, type, ipAddress, IPName, macAddress, assetTag, null);
        }
        
        public void AddComputerExAsync(string deviceName, string type, string ipAddress, string IPName, string macAddress, string assetTag, object userState) {
            if ((this.AddComputerExOperationCompleted == null)) {
                this.AddComputerExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddComputerExOperationCompleted);
            }
            this.InvokeAsync("AddComputerEx", new object[] {
                        deviceName,
                        type,
                        ipAddress,
                        IPName,
                        macAddress,
                        assetTag}, this.AddComputerExOperationCompleted, userState);
        }
        
        private void OnAddComputerExOperationCompleted(object arg) {
            if ((this.AddComputerExCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddComputerExCompleted(this, new AddComputerExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddComputer", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int AddComputer(string deviceName, string type, string ipAddress, string IPName) {
            object[] results = this.Invoke("AddComputer", new object[] {
                        deviceName,
                        type,
                        ipAddress,
                        IPName});
            return ((int)(results[0]));
        }
        
        public void AddComputerAsync(string deviceName, string type, string ipAddress, string IPName) {
            this.AddComputerAsync(deviceName, type, ipAddress, IPName, null);
        }
        
        public void AddComputerAsync(string deviceName, string type, string ipAddress, string IPName, object userState) {
            if ((this.AddComputerOperationCompleted == null)) {
                this.AddComputerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddComputerOperationCompleted);
            }
            this.InvokeAsync("AddComputer", new object[] {
                        deviceName,
                        type,
                        ipAddress,
                        IPName}, this.AddComputerOperationCompleted, userState);
        }
        
        private void OnAddComputerOperationCompleted(object arg) {
            if ((this.AddComputerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddComputerCompleted(this, new AddComputerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/DeleteComputerByIPName", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteComputerByIPName(string ipName) {
            object[] results = this.Invoke("DeleteComputerByIPName", new object[] {
                        ipName});
            return ((int)(results[0]));
        }
        
        public void DeleteComputerByIPNameAsync(string ipName) {
            this.DeleteComputerByIPNameAsync(ipName, null);
        }
        
        public void DeleteComputerByIPNameAsync(string ipName, object userState) {
            if ((this.DeleteComputerByIPNameOperationCompleted == null)) {
                this.DeleteComputerByIPNameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteComputerByIPNameOperationCompleted);
            }
            this.InvokeAsync("DeleteComputerByIPName", new object[] {
                        ipName}, this.DeleteComputerByIPNameOperationCompleted, userState);
        }
        
        private void OnDeleteComputerByIPNameOperationCompleted(object arg) {
            if ((this.DeleteComputerByIPNameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteComputerByIPNameCompleted(this, new DeleteComputerByIPNameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/DeleteComputerByGUID", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int DeleteComputerByGUID(string GUID) {
            object[] results = this.Invoke("DeleteComputerByGUID", new object[] {
                        GUID});
            return ((int)(results[0]));
        }
        
        public void DeleteComputerByGUIDAsync(string GUID) {
            this.DeleteComputerByGUIDAsync(GUID, null);
        }
        
        public void DeleteComputerByGUIDAsync(string GUID, object userState) {
            if ((this.DeleteComputerByGUIDOperationCompleted == null)) {
                this.DeleteComputerByGUIDOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteComputerByGUIDOperationCompleted);
            }
            this.InvokeAsync("DeleteComputerByGUID", new object[] {
                        GUID}, this.DeleteComputerByGUIDOperationCompleted, userState);
        }
        
        private void OnDeleteComputerByGUIDOperationCompleted(object arg) {
            if ((this.DeleteComputerByGUIDCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteComputerByGUIDCompleted(this, new DeleteComputerByGUIDCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetClientConfigurations", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string[] GetClientConfigurations() {
            object[] results = this.Invoke("GetClientConfigurations", new object[0]);
            return ((string[])(results[0]));
        }
        
        public void GetClientConfigurationsAsync() {
            this.GetClientConfigurationsAsync(null);
        }
        
        public void GetClientConfigurationsAsync(object userState) {
            if ((this.GetClientConfigurationsOperationCompleted == null)) {
                this.GetClientConfigurationsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetClientConfigurationsOperationCompleted);
            }
            this.InvokeAsync("GetClientConfigurations", new object[0], this.GetClientConfigurationsOperationCompleted, userState);
        }
        
        private void OnGetClientConfigurationsOperationCompleted(object arg) {
            if ((this.GetClientConfigurationsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetClientConfigurationsCompleted(this, new GetClientConfigurationsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/PushClientToUnmanaged", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int PushClientToUnmanaged(int unmanagedDeviceId, string clientConfigName, string taskName, string reserved) {
            object[] results = this.Invoke("PushClientToUnmanaged", new object[] {
                        unmanagedDeviceId,
                        clientConfigName,
                        taskName,
                        reserved});
            return ((int)(results[0]));
        }
        
        public void PushClientToUnmanagedAsync(int unmanagedDeviceId, string clientConfigName, string taskName, string reserved) {
            this.PushClientToUnmanagedAsync(unmanagedDeviceId, clientConfigName, taskName, reserved, null);
        }
        
        public void PushClientToUnmanagedAsync(int unmanagedDeviceId, string clientConfigName, string taskName, string reserved, object userState) {
            if ((this.PushClientToUnmanagedOperationCompleted == null)) {
                this.PushClientToUnmanagedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPushClientToUnmanagedOperationCompleted);
            }
            this.InvokeAsync("PushClientToUnmanaged", new object[] {
                        unmanagedDeviceId,
                        clientConfigName,
                        taskName,
                        reserved}, this.PushClientToUnmanagedOperationCompleted, userState);
        }
        
        private void OnPushClientToUnmanagedOperationCompleted(object arg) {
            if ((this.PushClientToUnmanagedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PushClientToUnmanagedCompleted(this, new PushClientToUnmanagedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetDeliveryMethod", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public SwdDeliveryMethod GetDeliveryMethod(int taskId) {
            object[] results = this.Invoke("GetDeliveryMethod", new object[] {
                        taskId});
            return ((SwdDeliveryMethod)(results[0]));
        }
        
        public void GetDeliveryMethodAsync(int taskId) {
            this.GetDeliveryMethodAsync(taskId, null);
        }
        
        public void GetDeliveryMethodAsync(int taskId, object userState) {
            if ((this.GetDeliveryMethodOperationCompleted == null)) {
                this.GetDeliveryMethodOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDeliveryMethodOperationCompleted);
            }
            this.InvokeAsync("GetDeliveryMethod", new object[] {
                        taskId}, this.GetDeliveryMethodOperationCompleted, userState);
        }
        
        private void OnGetDeliveryMethodOperationCompleted(object arg) {
            if ((this.GetDeliveryMethodCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDeliveryMethodCompleted(this, new GetDeliveryMethodCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListDistributionPackages", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DistributionPackageList ListDistributionPackages(string PkgType) {
            object[] results = this.Invoke("ListDistributionPackages", new object[] {
                        PkgType});
            return ((DistributionPackageList)(results[0]));
        }
        
        public void ListDistributionPackagesAsync(string PkgType) {
            this.ListDistributionPackagesAsync(PkgType, null);
        }
        
        public void ListDistributionPackagesAsync(string PkgType, object userState) {
            if ((this.ListDistributionPackagesOperationCompleted == null)) {
                this.ListDistributionPackagesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListDistributionPackagesOperationCompleted);
            }
            this.InvokeAsync("ListDistributionPackages", new object[] {
                        PkgType}, this.ListDistributionPackagesOperationCompleted, userState);
        }
        
        private void OnListDistributionPackagesOperationCompleted(object arg) {
            if ((this.ListDistributionPackagesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListDistributionPackagesCompleted(this, new ListDistributionPackagesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListDeliveryMethod", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public DeliveryMethodList ListDeliveryMethod(string DeliveryType) {
            object[] results = this.Invoke("ListDeliveryMethod", new object[] {
                        DeliveryType});
            return ((DeliveryMethodList)(results[0]));
        }
        
        public void ListDeliveryMethodAsync(string DeliveryType) {
            this.ListDeliveryMethodAsync(DeliveryType, null);
        }
        
        public void ListDeliveryMethodAsync(string DeliveryType, object userState) {
            if ((this.ListDeliveryMethodOperationCompleted == null)) {
                this.ListDeliveryMethodOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListDeliveryMethodOperationCompleted);
            }
            this.InvokeAsync("ListDeliveryMethod", new object[] {
                        DeliveryType}, this.ListDeliveryMethodOperationCompleted, userState);
        }
        
        private void OnListDeliveryMethodOperationCompleted(object arg) {
            if ((this.ListDeliveryMethodCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListDeliveryMethodCompleted(this, new ListDeliveryMethodCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListCustomScripts", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScriptList ListCustomScripts() {
            object[] results = this.Invoke("ListCustomScripts", new object[0]);
            return ((ScriptList)(results[0]));
        }
        
        public void ListCustomScriptsAsync() {
            this.ListCustomScriptsAsync(null);
        }
        
        public void ListCustomScriptsAsync(object userState) {
            if ((this.ListCustomScriptsOperationCompleted == null)) {
                this.ListCustomScriptsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListCustomScriptsOperationCompleted);
            }
            this.InvokeAsync("ListCustomScripts", new object[0], this.ListCustomScriptsOperationCompleted, userState);
        }
        
        private void OnListCustomScriptsOperationCompleted(object arg) {
            if ((this.ListCustomScriptsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListCustomScriptsCompleted(this, new ListCustomScriptsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListTasksSpecified", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledTaskList ListTasksSpecified(TaskTypeExternal taskTypes) {
            object[] results = this.Invoke("ListTasksSpecified", new object[] {
                        taskTypes});
            return ((ScheduledTaskList)(results[0]));
        }
        
        public void ListTasksSpecifiedAsync(TaskTypeExternal taskTypes) {
            this.ListTasksSpecifiedAsync(taskTypes, null);
        }
        
        public void ListTasksSpecifiedAsync(TaskTypeExternal taskTypes, object userState) {
            if ((this.ListTasksSpecifiedOperationCompleted == null)) {
                this.ListTasksSpecifiedOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListTasksSpecifiedOperationCompleted);
            }
            this.InvokeAsync("ListTasksSpecified", new object[] {
                        taskTypes}, this.ListTasksSpecifiedOperationCompleted, userState);
        }
        
        private void OnListTasksSpecifiedOperationCompleted(object arg) {
            if ((this.ListTasksSpecifiedCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListTasksSpecifiedCompleted(this, new ListTasksSpecifiedCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ListSWDTasks", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledTaskList ListSWDTasks() {
            object[] results = this.Invoke("ListSWDTasks", new object[0]);
            return ((ScheduledTaskList)(results[0]));
        }
        
        public void ListSWDTasksAsync() {
            this.ListSWDTasksAsync(null);
        }
        
        public void ListSWDTasksAsync(object userState) {
            if ((this.ListSWDTasksOperationCompleted == null)) {
                this.ListSWDTasksOperationCompleted = new System.Threading.SendOrPostCallback(this.OnListSWDTasksOperationCompleted);
            }
            this.InvokeAsync("ListSWDTasks", new object[0], this.ListSWDTasksOperationCompleted, userState);
        }
        
        private void OnListSWDTasksOperationCompleted(object arg) {
            if ((this.ListSWDTasksCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ListSWDTasksCompleted(this, new ListSWDTasksCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetTaskStatusForMachine", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaskMachineDataList GetTaskStatusForMachine(int TaskID, string DeviceID) {
            object[] results = this.Invoke("GetTaskStatusForMachine", new object[] {
                        TaskID,
                        DeviceID});
            return ((TaskMachineDataList)(results[0]));
        }
        
        public void GetTaskStatusForMachineAsync(int TaskID, string DeviceID) {
            this.GetTaskStatusForMachineAsync(TaskID, DeviceID, null);
        }
        
        public void GetTaskStatusForMachineAsync(int TaskID, string DeviceID, object userState) {
            if ((this.GetTaskStatusForMachineOperationCompleted == null)) {
                this.GetTaskStatusForMachineOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTaskStatusForMachineOperationCompleted);
            }
            this.InvokeAsync("GetTaskStatusForMachine", new object[] {
                        TaskID,
                        DeviceID}, this.GetTaskStatusForMachineOperationCompleted, userState);
        }
        
        private void OnGetTaskStatusForMachineOperationCompleted(object arg) {
            if ((this.GetTaskStatusForMachineCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTaskStatusForMachineCompleted(this, new GetTaskStatusForMachineCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetTaskMachineStatus", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public TaskMachineDataList GetTaskMachineStatus(int TaskID) {
            object[] results = this.Invoke("GetTaskMachineStatus", new object[] {
                        TaskID});
            return ((TaskMachineDataList)(results[0]));
        }
        
        public void GetTaskMachineStatusAsync(int TaskID) {
            this.GetTaskMachineStatusAsync(TaskID, null);
        }
        
        public void GetTaskMachineStatusAsync(int TaskID, object userState) {
            if ((this.GetTaskMachineStatusOperationCompleted == null)) {
                this.GetTaskMachineStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTaskMachineStatusOperationCompleted);
            }
            this.InvokeAsync("GetTaskMachineStatus", new object[] {
                        TaskID}, this.GetTaskMachineStatusOperationCompleted, userState);
        }
        
        private void OnGetTaskMachineStatusOperationCompleted(object arg) {
            if ((this.GetTaskMachineStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTaskMachineStatusCompleted(this, new GetTaskMachineStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/GetTaskStatus", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledTask GetTaskStatus(int TaskID) {
            object[] results = this.Invoke("GetTaskStatus", new object[] {
                        TaskID});
            return ((ScheduledTask)(results[0]));
        }
        
        public void GetTaskStatusAsync(int TaskID) {
            this.GetTaskStatusAsync(TaskID, null);
        }
        
        public void GetTaskStatusAsync(int TaskID, object userState) {
            if ((this.GetTaskStatusOperationCompleted == null)) {
                this.GetTaskStatusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTaskStatusOperationCompleted);
            }
            this.InvokeAsync("GetTaskStatus", new object[] {
                        TaskID}, this.GetTaskStatusOperationCompleted, userState);
        }
        
        private void OnGetTaskStatusOperationCompleted(object arg) {
            if ((this.GetTaskStatusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTaskStatusCompleted(this, new GetTaskStatusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddDeviceToScheduledTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AddDeviceToScheduledTask(string taskId, string deviceName) {
            object[] results = this.Invoke("AddDeviceToScheduledTask", new object[] {
                        taskId,
                        deviceName});
            return ((bool)(results[0]));
        }
        
        public void AddDeviceToScheduledTaskAsync(string taskId, string deviceName) {
            this.AddDeviceToScheduledTaskAsync(taskId, deviceName, null);
        }
        
        public void AddDeviceToScheduledTaskAsync(string taskId, string deviceName, object userState) {
            if ((this.AddDeviceToScheduledTaskOperationCompleted == null)) {
                this.AddDeviceToScheduledTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddDeviceToScheduledTaskOperationCompleted);
            }
            this.InvokeAsync("AddDeviceToScheduledTask", new object[] {
                        taskId,
                        deviceName}, this.AddDeviceToScheduledTaskOperationCompleted, userState);
        }
        
        private void OnAddDeviceToScheduledTaskOperationCompleted(object arg) {
            if ((this.AddDeviceToScheduledTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddDeviceToScheduledTaskCompleted(this, new AddDeviceToScheduledTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/RemoveDeviceFromScheduledTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveDeviceFromScheduledTask(int taskId, string deviceName) {
            object[] results = this.Invoke("RemoveDeviceFromScheduledTask", new object[] {
                        taskId,
                        deviceName});
            return ((bool)(results[0]));
        }
        
        public void RemoveDeviceFromScheduledTaskAsync(int taskId, string deviceName) {
            this.RemoveDeviceFromScheduledTaskAsync(taskId, deviceName, null);
        }
        
        public void RemoveDeviceFromScheduledTaskAsync(int taskId, string deviceName, object userState) {
            if ((this.RemoveDeviceFromScheduledTaskOperationCompleted == null)) {
                this.RemoveDeviceFromScheduledTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveDeviceFromScheduledTaskOperationCompleted);
            }
            this.InvokeAsync("RemoveDeviceFromScheduledTask", new object[] {
                        taskId,
                        deviceName}, this.RemoveDeviceFromScheduledTaskOperationCompleted, userState);
        }
        
        private void OnRemoveDeviceFromScheduledTaskOperationCompleted(object arg) {
            if ((this.RemoveDeviceFromScheduledTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveDeviceFromScheduledTaskCompleted(this, new RemoveDeviceFromScheduledTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/RemoveQueryFromTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool RemoveQueryFromTask(int taskId, int queryType, string queryName) {
            object[] results = this.Invoke("RemoveQueryFromTask", new object[] {
                        taskId,
                        queryType,
                        queryName});
            return ((bool)(results[0]));
        }
        
        public void RemoveQueryFromTaskAsync(int taskId, int queryType, string queryName) {
            this.RemoveQueryFromTaskAsync(taskId, queryType, queryName, null);
        }
        
        public void RemoveQueryFromTaskAsync(int taskId, int queryType, string queryName, object userState) {
            if ((this.RemoveQueryFromTaskOperationCompleted == null)) {
                this.RemoveQueryFromTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRemoveQueryFromTaskOperationCompleted);
            }
            this.InvokeAsync("RemoveQueryFromTask", new object[] {
                        taskId,
                        queryType,
                        queryName}, this.RemoveQueryFromTaskOperationCompleted, userState);
        }
        
        private void OnRemoveQueryFromTaskOperationCompleted(object arg) {
            if ((this.RemoveQueryFromTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.RemoveQueryFromTaskCompleted(this, new RemoveQueryFromTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/AddQueryToTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool AddQueryToTask(int taskId, int queryType, string queryName) {
            object[] results = this.Invoke("AddQueryToTask", new object[] {
                        taskId,
                        queryType,
                        queryName});
            return ((bool)(results[0]));
        }
        
        public void AddQueryToTaskAsync(int taskId, int queryType, string queryName) {
            this.AddQueryToTaskAsync(taskId, queryType, queryName, null);
        }
        
        public void AddQueryToTaskAsync(int taskId, int queryType, string queryName, object userState) {
            if ((this.AddQueryToTaskOperationCompleted == null)) {
                this.AddQueryToTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAddQueryToTaskOperationCompleted);
            }
            this.InvokeAsync("AddQueryToTask", new object[] {
                        taskId,
                        queryType,
                        queryName}, this.AddQueryToTaskOperationCompleted, userState);
        }
        
        private void OnAddQueryToTaskOperationCompleted(object arg) {
            if ((this.AddQueryToTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AddQueryToTaskCompleted(this, new AddQueryToTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/DeleteTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool DeleteTask(int taskId) {
            object[] results = this.Invoke("DeleteTask", new object[] {
                        taskId});
            return ((bool)(results[0]));
        }
        
        public void DeleteTaskAsync(int taskId) {
            this.DeleteTaskAsync(taskId, null);
        }
        
        public void DeleteTaskAsync(int taskId, object userState) {
            if ((this.DeleteTaskOperationCompleted == null)) {
                this.DeleteTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeleteTaskOperationCompleted);
            }
            this.InvokeAsync("DeleteTask", new object[] {
                        taskId}, this.DeleteTaskOperationCompleted, userState);
        }
        
        private void OnDeleteTaskOperationCompleted(object arg) {
            if ((this.DeleteTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeleteTaskCompleted(this, new DeleteTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/CreateTask", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData CreateTask(string taskName, string deliveryMethodName, string packageName, bool wakeupMachines, bool commonTask, string @async) {
            object[] results = this.Invoke("CreateTask", new object[] {
                        taskName,
                        deliveryMethodName,
                        packageName,
                        wakeupMachines,
                        commonTask,
                        @async});
            return ((ScheduledData)(results[0]));
        }
        
        public void CreateTaskAsync(string taskName, string deliveryMethodName, string packageName, bool wakeupMachines, bool commonTask, string @async) {
            this.CreateTaskAsync(taskName, deliveryMethodName, packageName, wakeupMachines, commonTask, @async, null);
        }
        
        public void CreateTaskAsync(string taskName, string deliveryMethodName, string packageName, bool wakeupMachines, bool commonTask, string @async, object userState) {
            if ((this.CreateTaskOperationCompleted == null)) {
                this.CreateTaskOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateTaskOperationCompleted);
            }
            this.InvokeAsync("CreateTask", new object[] {
                        taskName,
                        deliveryMethodName,
                        packageName,
                        wakeupMachines,
                        commonTask,
                        @async}, this.CreateTaskOperationCompleted, userState);
        }
        
        private void OnCreateTaskOperationCompleted(object arg) {
            if ((this.CreateTaskCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.CreateTaskCompleted(this, new CreateTaskCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/SetTaskStartTime", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SetTaskStartTime(int taskId, int startYear, int startMonth, int startDay, int startHour, int startMinute, int startSecond, string rescheduleType) {
            object[] results = this.Invoke("SetTaskStartTime", new object[] {
                        taskId,
                        startYear,
                        startMonth,
                        startDay,
                        startHour,
                        startMinute,
                        startSecond,
                        rescheduleType});
            return ((bool)(results[0]));
        }
        
        public void SetTaskStartTimeAsync(int taskId, int startYear, int startMonth, int startDay, int startHour, int startMinute, int startSecond, string rescheduleType) {
            this.SetTaskStartTimeAsync(taskId, startYear, startMonth, startDay, startHour, startMinute, startSecond, rescheduleType, null);
        }
        
        public void SetTaskStartTimeAsync(int taskId, int startYear, int startMonth, int startDay, int startHour, int startMinute, int startSecond, string rescheduleType, object userState) {
            if ((this.SetTaskStartTimeOperationCompleted == null)) {
                this.SetTaskStartTimeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetTaskStartTimeOperationCompleted);
            }
            this.InvokeAsync("SetTaskStartTime", new object[] {
                        taskId,
                        startYear,
                        startMonth,
                        startDay,
                        startHour,
                        startMinute,
                        startSecond,
                        rescheduleType}, this.SetTaskStartTimeOperationCompleted, userState);
        }
        
        private void OnSetTaskStartTimeOperationCompleted(object arg) {
            if ((this.SetTaskStartTimeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetTaskStartTimeCompleted(this, new SetTaskStartTimeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/StartTaskNow", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool StartTaskNow(int taskId, string rescheduleType) {
            object[] results = this.Invoke("StartTaskNow", new object[] {
                        taskId,
                        rescheduleType});
            return ((bool)(results[0]));
        }
        
        public void StartTaskNowAsync(int taskId, string rescheduleType) {
            this.StartTaskNowAsync(taskId, rescheduleType, null);
        }
        
        public void StartTaskNowAsync(int taskId, string rescheduleType, object userState) {
            if ((this.StartTaskNowOperationCompleted == null)) {
                this.StartTaskNowOperationCompleted = new System.Threading.SendOrPostCallback(this.OnStartTaskNowOperationCompleted);
            }
            this.InvokeAsync("StartTaskNow", new object[] {
                        taskId,
                        rescheduleType}, this.StartTaskNowOperationCompleted, userState);
        }
        
        private void OnStartTaskNowOperationCompleted(object arg) {
            if ((this.StartTaskNowCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.StartTaskNowCompleted(this, new StartTaskNowCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://cyvivia.com/MBSDKService/MBSDK/ScheduleDistribution", RequestNamespace="http://cyvivia.com/MBSDKService/MBSDK/", ResponseNamespace="http://cyvivia.com/MBSDKService/MBSDK/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ScheduledData ScheduleDistribution(string TaskName, string PackageName, string DeliveryName, string StartTime, string Recurring, string Targets, string reserved) {
            object[] results = this.Invoke("ScheduleDistribution", new object[] {
                        TaskName,
                        PackageName,
                        DeliveryName,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved});
            return ((ScheduledData)(results[0]));
        }
        
        public void ScheduleDistributionAsync(string TaskName, string PackageName, string DeliveryName, string StartTime, string Recurring, string Targets, string reserved) {
            this.ScheduleDistributionAsync(TaskName, PackageName, DeliveryName, StartTime, Recurring, Targets, reserved, null);
        }
        
        public void ScheduleDistributionAsync(string TaskName, string PackageName, string DeliveryName, string StartTime, string Recurring, string Targets, string reserved, object userState) {
            if ((this.ScheduleDistributionOperationCompleted == null)) {
                this.ScheduleDistributionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnScheduleDistributionOperationCompleted);
            }
            this.InvokeAsync("ScheduleDistribution", new object[] {
                        TaskName,
                        PackageName,
                        DeliveryName,
                        StartTime,
                        Recurring,
                        Targets,
                        reserved}, this.ScheduleDistributionOperationCompleted, userState);
        }
        
        private void OnScheduleDistributionOperationCompleted(object arg) {
            if ((this.ScheduleDistributionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ScheduleDistributionCompleted(this, new ScheduleDistributionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
