#pragma warning disable 1591

namespace MasterEditor.LDAPService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="LDAPService.IMELDAPService")]
    public interface IMELDAPService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMELDAPService/GetPayloadList", ReplyAction="http://tempuri.org/IMELDAPService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMELDAPService/GetPayload", ReplyAction="http://tempuri.org/IMELDAPService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.LDAPService.LDAPPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMELDAPService/UpdatePayload", ReplyAction="http://tempuri.org/IMELDAPService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.LDAPService.LDAPPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMELDAPService/RemovePayload", ReplyAction="http://tempuri.org/IMELDAPService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
