#pragma warning disable 1591

namespace MasterEditor.AndroidPasscodeService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AndroidPasscodeService.IME_AndroidPasscodeService")]
    public interface IME_AndroidPasscodeService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidPasscodeService/GetPayloadList", ReplyAction="http://tempuri.org/IME_AndroidPasscodeService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidPasscodeService/GetPayload", ReplyAction="http://tempuri.org/IME_AndroidPasscodeService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.AndroidPasscodeService.AndroidPasscodePayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidPasscodeService/UpdatePayload", ReplyAction="http://tempuri.org/IME_AndroidPasscodeService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.AndroidPasscodeService.AndroidPasscodePayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IME_AndroidPasscodeService/RemovePayload", ReplyAction="http://tempuri.org/IME_AndroidPasscodeService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
