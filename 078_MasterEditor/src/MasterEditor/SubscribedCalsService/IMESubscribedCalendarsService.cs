#pragma warning disable 1591

namespace MasterEditor.SubscribedCalsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SubscribedCalsService.IMESubscribedCalendarsService")]
    public interface IMESubscribedCalendarsService {
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMESubscribedCalendarsService/GetPayloadList", ReplyAction="http://tempuri.org/IMESubscribedCalendarsService/GetPayloadListResponse")]
        System.IAsyncResult BeginGetPayloadList(System.AsyncCallback callback, object asyncState);
        
        System.Collections.Generic.Dictionary<string, string> EndGetPayloadList(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMESubscribedCalendarsService/GetPayload", ReplyAction="http://tempuri.org/IMESubscribedCalendarsService/GetPayloadResponse")]
        System.IAsyncResult BeginGetPayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        SubscribedCalsPayload EndGetPayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMESubscribedCalendarsService/UpdatePayload", ReplyAction="http://tempuri.org/IMESubscribedCalendarsService/UpdatePayloadResponse")]
        System.IAsyncResult BeginUpdatePayload(SubscribedCalsPayload bp, System.AsyncCallback callback, object asyncState);
        
        int EndUpdatePayload(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMESubscribedCalendarsService/RemovePayload", ReplyAction="http://tempuri.org/IMESubscribedCalendarsService/RemovePayloadResponse")]
        System.IAsyncResult BeginRemovePayload(string itemGuid, System.AsyncCallback callback, object asyncState);
        
        int EndRemovePayload(System.IAsyncResult result);
    }
}

#pragma warning restore 1591
