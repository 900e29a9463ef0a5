#pragma warning disable 1591

namespace MasterEditor.MDMService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MDMService.IMEMDMService")]
    public interface IMEMDMService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEMDMService/GetPayloadList", ReplyAction="http://tempuri.org/IMEMDMService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEMDMService/GetPayload", ReplyAction="http://tempuri.org/IMEMDMService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.MDMService.MDMPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEMDMService/UpdatePayload", ReplyAction="http://tempuri.org/IMEMDMService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.MDMService.MDMPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEMDMService/RemovePayload", ReplyAction="http://tempuri.org/IMEMDMService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
