#pragma warning disable 1591

namespace MasterEditor.WifiService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WifiService.IMEWifiService")]
    public interface IMEWifiService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEWifiService/GetPayloadList", ReplyAction="http://tempuri.org/IMEWifiService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEWifiService/GetPayload", ReplyAction="http://tempuri.org/IMEWifiService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        WifiPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEWifiService/UpdatePayload", ReplyAction="http://tempuri.org/IMEWifiService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(WifiPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEWifiService/RemovePayload", ReplyAction="http://tempuri.org/IMEWifiService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
