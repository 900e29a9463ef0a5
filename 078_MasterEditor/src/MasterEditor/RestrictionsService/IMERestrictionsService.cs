#pragma warning disable 1591

namespace MasterEditor.RestrictionsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="RestrictionsService.IMERestrictionsService")]
    public interface IMERestrictionsService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMERestrictionsService/GetPayloadList", ReplyAction="http://tempuri.org/IMERestrictionsService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMERestrictionsService/GetPayload", ReplyAction="http://tempuri.org/IMERestrictionsService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.RestrictionsService.RestrictionsPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMERestrictionsService/UpdatePayload", ReplyAction="http://tempuri.org/IMERestrictionsService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.RestrictionsService.RestrictionsPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMERestrictionsService/RemovePayload", ReplyAction="http://tempuri.org/IMERestrictionsService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
