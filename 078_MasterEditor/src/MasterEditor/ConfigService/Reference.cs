#pragma warning disable 1591

namespace MasterEditor.ConfigService {
    [System.Runtime.Serialization.DataContractAttribute(Name="ANDROID_FEATURES", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web.Services")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum ANDROID_FEATURES {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Passcode = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DeviceOptions = 1,
    }
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ConfigService.IMEConfigService")]
    public interface IMEConfigService {
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IMEConfigService/GetMEConfigItems", ReplyAction="http://tempuri.org/IMEConfigService/GetMEConfigItemsResponse")]
        System.IAsyncResult BeginGetMEConfigItems(System.AsyncCallback callback, object asyncState);
        
        MasterEditor.ConfigService.MEConfig EndGetMEConfigItems(System.IAsyncResult result);
    }
    [System.Runtime.Serialization.DataContractAttribute(Name="IOS_FEATURES", Namespace="http://schemas.datacontract.org/2004/07/MasterEditor.Web.Services")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum IOS_FEATURES {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Advanced = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CalDAV = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CardDAV = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Credentials = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EAS = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Email = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        LDAP = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MDM = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Passcode = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Restrictions = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SCEP = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SubscribedCalendars = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VPN = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebClips = 13,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Wifi = 14,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProvisioningProfiles = 15,
    }
}

#pragma warning restore 1591
