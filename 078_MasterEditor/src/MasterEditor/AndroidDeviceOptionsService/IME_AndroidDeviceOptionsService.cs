#pragma warning disable 1591

namespace MasterEditor.AndroidDeviceOptionsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AndroidDeviceOptionsService.IME_AndroidDeviceOptionsService")]
    public interface IME_AndroidDeviceOptionsService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidDeviceOptionsService/GetPayloadList", ReplyAction="http://tempuri.org/IME_AndroidDeviceOptionsService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidDeviceOptionsService/GetPayload", ReplyAction="http://tempuri.org/IME_AndroidDeviceOptionsService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.AndroidDeviceOptionsService.AndroidDeviceOptionsPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidDeviceOptionsService/UpdatePayload", ReplyAction="http://tempuri.org/IME_AndroidDeviceOptionsService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.AndroidDeviceOptionsService.AndroidDeviceOptionsPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidDeviceOptionsService/RemovePayload", ReplyAction="http://tempuri.org/IME_AndroidDeviceOptionsService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
