#pragma warning disable 1591

namespace MasterEditor.CardDAVService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CardDAVService.IMECardDavService")]
    public interface IMECardDavService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECardDavService/GetPayloadList", ReplyAction="http://tempuri.org/IMECardDavService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECardDavService/GetPayload", ReplyAction="http://tempuri.org/IMECardDavService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.CardDAVService.CardDAVPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECardDavService/UpdatePayload", ReplyAction="http://tempuri.org/IMECardDavService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.CardDAVService.CardDAVPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECardDavService/RemovePayload", ReplyAction="http://tempuri.org/IMECardDavService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
