// The configuration service's client and data contract (MasterEditor.Web.Services).
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/MasterEditor.Web.Services", ClrNamespace = "MasterEditor.ConfigService")]

namespace MasterEditor.ConfigService
{
    public class MEConfigServiceClient : MEServiceClient<IMEConfigService>
    {
        public event EventHandler<GetMEConfigItemsCompletedEventArgs> GetMEConfigItemsCompleted;

        public MEConfigServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress) { }

        public void GetMEConfigItemsAsync()
        {
            InvokeAsync<GetMEConfigItemsCompletedEventArgs>("GetMEConfigItems", new object[0], e => GetMEConfigItemsCompleted?.Invoke(this, e), null);
        }
    }

    public class GetMEConfigItemsCompletedEventArgs : ServiceCompletedEventArgs<MEConfig>
    {
        public GetMEConfigItemsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }

    [DataContract]
    public class MEConfig
    {
        [DataMember] public bool EnableIos { get; set; }
        [DataMember] public bool EnableAndroid { get; set; }
        [DataMember] public ObservableCollection<IOS_FEATURES> DisabledIosFeatures { get; set; }
        [DataMember] public ObservableCollection<ANDROID_FEATURES> DisabledAndroidFeatures { get; set; }
        [DataMember] public string EndpointBaseUriAddress { get; set; }
    }
}
