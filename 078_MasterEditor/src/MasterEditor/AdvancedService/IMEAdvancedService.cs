#pragma warning disable 1591

namespace MasterEditor.AdvancedService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AdvancedService.IMEAdvancedService")]
    public interface IMEAdvancedService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEAdvancedService/GetPayloadList", ReplyAction="http://tempuri.org/IMEAdvancedService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEAdvancedService/GetPayload", ReplyAction="http://tempuri.org/IMEAdvancedService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.AdvancedService.AdvancedPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEAdvancedService/UpdatePayload", ReplyAction="http://tempuri.org/IMEAdvancedService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.AdvancedService.AdvancedPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEAdvancedService/RemovePayload", ReplyAction="http://tempuri.org/IMEAdvancedService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
