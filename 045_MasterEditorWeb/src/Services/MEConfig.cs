using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace MasterEditor.Web.Services
{
    /// <summary>
    /// holds the available iOS features
    /// </summary>
    public enum IOS_FEATURES
    {
        /// <summary>
        /// IOS advanced features
        /// </summary>
        Advanced,
        /// <summary>
        ///  IOS Cal Dav
        /// </summary>
        CalDAV,
        /// <summary>
        /// IOS Card Dav
        /// </summary>
        CardDAV,
        /// <summary>
        /// IOS Credentials
        /// </summary>
        Credentials,
        /// <summary>
        /// IOS Eas
        /// </summary>
        EAS,
        /// <summary>
        /// IOS mail
        /// </summary>
        Email,
        /// <summary>
        /// IOS LDAP
        /// </summary>
        LDAP,
        /// <summary>
        /// IOS MDM
        /// </summary>
        MDM,
        /// <summary>
        /// IOS passcode
        /// </summary>
        Passcode,
        /// <summary>
        /// IOS restrictions
        /// </summary>
        Restrictions,
        /// <summary>
        /// IOS SCEP
        /// </summary>
        SCEP,
        /// <summary>
        /// IOS subscribed calendars
        /// </summary>
        SubscribedCalendars,
        /// <summary>
        /// IOS VPN
        /// </summary>
        VPN,
        /// <summary>
        /// IOS Web Clips
        /// </summary>
        WebClips,
        /// <summary>
        /// IOS WiFi
        /// </summary>
        Wifi,
        /// <summary>
        /// IOS provisioning Profiles
        /// </summary>
        ProvisioningProfiles
    }

    /// <summary>
    /// enum class that contains the available Android FEATURES
    /// </summary>
    public enum ANDROID_FEATURES
    {
        /// <summary>
        /// Android Passcode service
        /// </summary>
        Passcode
    }

    /// <summary>
    /// Service contract used to retrieve the MasterEditor configuration
    /// </summary>
    [ServiceContract]
    public interface IMEConfigService
    {
        /// <summary>
        /// Retrieves the MasterEditor configuration items
        /// </summary>
        /// <returns>MEConfig object holding the configuration</returns>
        [OperationContract]
        MEConfig GetMEConfigItems();
    }


    /// <summary>
    /// data contract that represents the MasterEditor configuration
    /// </summary>
    [DataContract]
    public class MEConfig
    {
        /// <summary>
        /// whether iOS is enabled
        /// </summary>
        [DataMember]
        public bool EnableIos { get; set; }
        /// <summary>
        /// whether Android is enabled
        /// </summary>
        [DataMember]
        public bool EnableAndroid { get; set; }

        /// <summary>
        /// list of the disabled iOS features
        /// </summary>
        [DataMember]
        public List<IOS_FEATURES> DisabledIosFeatures { get; set; }
        /// <summary>
        /// list of the disabled Android features
        /// </summary>
        [DataMember]
        public List<ANDROID_FEATURES> DisabledAndroidFeatures { get; set; }

        /// <summary>
        /// endpoint base uri address.
        /// </summary>
        [DataMember]
        public string EndpointBaseUriAddress { get; set; }
    }
}
