#pragma warning disable 1591

namespace MasterEditor.CredentialsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="CredentialsService.IMECredentialsService")]
    public interface IMECredentialsService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetPayloadList", ReplyAction="http://tempuri.org/IMECredentialsService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetPayload", ReplyAction="http://tempuri.org/IMECredentialsService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.CredentialsService.CredentialsPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/UpdatePayload", ReplyAction="http://tempuri.org/IMECredentialsService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.CredentialsService.CredentialsPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/RemovePayload", ReplyAction="http://tempuri.org/IMECredentialsService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetIdentityCertList", ReplyAction="http://tempuri.org/IMECredentialsService/GetIdentityCertListResponse")]
        System.IAsyncResult BeginGetIdentityCertList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetIdentityCertList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetRootCertList", ReplyAction="http://tempuri.org/IMECredentialsService/GetRootCertListResponse")]
        System.IAsyncResult BeginGetRootCertList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetRootCertList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetCredDetails", ReplyAction="http://tempuri.org/IMECredentialsService/GetCredDetailsResponse")]
        System.IAsyncResult BeginGetCredDetails(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.CredentialsService.CertificateDetails EndGetCredDetails(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMECredentialsService/GetDetailsFromByteArr", ReplyAction="http://tempuri.org/IMECredentialsService/GetDetailsFromByteArrResponse")]
        System.IAsyncResult BeginGetDetailsFromByteArr(byte[] rawCertData, string password, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.CredentialsService.CertificateDetails EndGetDetailsFromByteArr(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
