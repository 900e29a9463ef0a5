#pragma warning disable 1591

namespace MasterEditor.PasscodeService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PasscodeService.IMEPasscodeService")]
    public interface IMEPasscodeService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEPasscodeService/GetPayloadList", ReplyAction="http://tempuri.org/IMEPasscodeService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEPasscodeService/GetPayload", ReplyAction="http://tempuri.org/IMEPasscodeService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        MasterEditor.PasscodeService.PasscodePayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEPasscodeService/UpdatePayload", ReplyAction="http://tempuri.org/IMEPasscodeService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(MasterEditor.PasscodeService.PasscodePayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEPasscodeService/RemovePayload", ReplyAction="http://tempuri.org/IMEPasscodeService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
