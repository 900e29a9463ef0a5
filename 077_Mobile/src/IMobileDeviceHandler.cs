[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://CyviVia.com", ConfigurationName="IMobileDeviceHandler")]
public interface IMobileDeviceHandler
{
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/Initialize", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/InitializeResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/InitializeFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    void Initialize();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/Uninitialize", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/UninitializeResponse")]
    void Uninitialize();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/QueryForDevices", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/QueryForDevicesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/QueryForDevicesFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    [return: System.ServiceModel.MessageParameterAttribute(Name="presentDevices")]
    Mobile.Public.Device[] QueryForDevices(Mobile.Public.GetDevicesCommandData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/WipeDevice", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/WipeDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/WipeDeviceFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    Mobile.Public.Device WipeDevice(Mobile.Public.WipeDeviceCommandData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/CancelWipeDevice", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/CancelWipeDeviceResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/CancelWipeDeviceFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    Mobile.Public.Device CancelWipeDevice(Mobile.Public.WipeDeviceCommandData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/RemovePartnership", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/RemovePartnershipResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/RemovePartnershipFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    Mobile.Public.Device RemovePartnership(Mobile.Public.RemovePartnershipCommandData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncPermission", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncPermissionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncPermissionFaultInfoFault" +
        "", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    bool GetMailboxActiveSyncPermission(Mobile.Public.MailboxData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncPermission", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncPermissionResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncPermissionFaultInfoFault" +
        "", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    void SetMailboxActiveSyncPermission(Mobile.Public.MailboxData data, bool allow);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncDeviceWhiteList", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncDeviceWhiteListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/GetMailboxActiveSyncDeviceWhiteListFaultInfoFault", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    string[] GetMailboxActiveSyncDeviceWhiteList(Mobile.Public.MailboxData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncDeviceWhiteList", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncDeviceWhiteListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/SetMailboxActiveSyncDeviceWhiteListFaultInfoFa" +
        "ult", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    void SetMailboxActiveSyncDeviceWhiteList(Mobile.Public.MailboxData data, Mobile.Public.DeviceListData allowedDeviceIDs);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/AddActiveSyncDevicesToWhiteList", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/AddActiveSyncDevicesToWhiteListResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/AddActiveSyncDevicesToWhiteListFaultInfoFau" +
        "lt", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    void AddActiveSyncDevicesToWhiteList(Mobile.Public.AddToWhiteListData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/AllowAllActiveSyncDevices", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/AllowAllActiveSyncDevicesResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/AllowAllActiveSyncDevicesFaultInfoFault" +
        "", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    void AllowAllActiveSyncDevices(Mobile.Public.Credentials creds);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/QueryForUsers", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/QueryForUsersResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/QueryForUsersFaultInfoFault" +
        "", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    [return: System.ServiceModel.MessageParameterAttribute(Name="users")]
    Mobile.Public.User[] QueryForUsers(Mobile.Public.GetUsersCommandData data);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://CyviVia.com/IMobileDeviceHandler/QueryForGroups", ReplyAction="http://CyviVia.com/IMobileDeviceHandler/QueryForGroupsResponse")]
    [System.ServiceModel.FaultContractAttribute(typeof(Mobile.Business.FaultInfo), Action="http://CyviVia.com/IMobileDeviceHandler/QueryForGroupsFaultInfoFault" +
        "", Name="FaultInfo", Namespace="http://schemas.datacontract.org/2004/07/Mobile.Business")]
    [return: System.ServiceModel.MessageParameterAttribute(Name="groups")]
    Mobile.Public.ADEntry[] QueryForGroups(Mobile.Public.GetGroupsCommandData data);
}
