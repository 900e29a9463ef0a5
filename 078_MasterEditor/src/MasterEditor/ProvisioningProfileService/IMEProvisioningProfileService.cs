#pragma warning disable 1591

namespace MasterEditor.ProvisioningProfileService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProvisioningProfileService.IMEProvisioningProfileService")]
    public interface IMEProvisioningProfileService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEProvisioningProfileService/GetPayloadList", ReplyAction="http://tempuri.org/IMEProvisioningProfileService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEProvisioningProfileService/GetPayload", ReplyAction="http://tempuri.org/IMEProvisioningProfileService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.ProvisioningProfileService.ProvisioningProfilePayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEProvisioningProfileService/UpdatePayload", ReplyAction="http://tempuri.org/IMEProvisioningProfileService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.ProvisioningProfileService.ProvisioningProfilePayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEProvisioningProfileService/RemovePayload", ReplyAction="http://tempuri.org/IMEProvisioningProfileService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
