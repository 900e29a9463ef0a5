/*
 * Abstract base for every device policy payload. Each subclass reports its type name, whether a
 * policy may hold several of it, and which device it targets. FromTypeAndXml and ToTypeAndXml turn
 * a payload into a type name plus XML text and back, so a stored pair rebuilds the same subclass.
 * The KnownType list lets data contract serialization carry any listed subclass where a
 * DeviceConfig is declared.
 */
using System;
using System.Runtime.Serialization;
using Mobile.Public.Configurations.Wifi;
using Mobile.Public.Configurations.VPN;
using System.Xml.Serialization;
using System.IO;

namespace Mobile.Public.Configurations
{
    [DataContract]
    [KnownType(typeof(EmailServiceConfig))]
    [KnownType(typeof(Ex2007DeviceConnectConfig))]
    [KnownType(typeof(Ex2010DeviceConnectConfig))]
    [KnownType(typeof(RootCertificateConfig))]
    [KnownType(typeof(UserCertificateConfig))]
    [KnownType(typeof(SecurityConfig))]
    [KnownType(typeof(DeviceControlConfig))]
    [KnownType(typeof(PasswordConfig))]
    [KnownType(typeof(OpenNetworkConfig))]
    [KnownType(typeof(W8021xConfig))]
    [KnownType(typeof(WepConfig))]
    [KnownType(typeof(WPA2Config))]
    [KnownType(typeof(AccessPointFilterConfig))]
    [KnownType(typeof(PPTPConfig))]
    [KnownType(typeof(L2TPConfig))]
    [KnownType(typeof(L2TP_IPSecPSKConfig))]
    [KnownType(typeof(L2TP_IPSecCRTConfig))]
    [KnownType(typeof(DomainConfig))]
    [KnownType(typeof(BaseVPNConfig))]
    public abstract class DeviceConfig : GlobalizedObject
    {
        /// <summary>
        /// Must equal that subclass's case string in FromTypeAndXml, or stored payloads of it
        /// cannot be read back.
        /// </summary>
        public abstract string ConfigTypeName();
        public abstract bool MultipleOfThisTypeAllowedPerPolicy();
        public abstract DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice();

        /// <summary>
        /// Picks the concrete type from the name and lets an XmlSerializer for that type parse the
        /// text. For example, "ConfigType_Password" yields a PasswordConfig. An unknown name throws
        /// before any XML is read, and malformed XML makes Deserialize throw
        /// InvalidOperationException.
        /// </summary>
        public static DeviceConfig FromTypeAndXml(string typeName, string configXml)
        {
            Type deviceConfigType;
            switch (typeName)
            {
                case "ConfigType_Domain": deviceConfigType = typeof(DomainConfig); break;
                case "ConfigType_EmailService": deviceConfigType = typeof(EmailServiceConfig); break;
                case "ConfigType_Ex2010": deviceConfigType = typeof(Ex2010DeviceConnectConfig); break;
                case "ConfigType_Ex2007": deviceConfigType = typeof(Ex2007DeviceConnectConfig); break;
                case "ConfigType_RootCertificate": deviceConfigType = typeof(RootCertificateConfig); break;
                case "ConfigType_UserCertificate": deviceConfigType = typeof(UserCertificateConfig); break;
                case "ConfigType_DeviceControl": deviceConfigType = typeof(DeviceControlConfig); break;
                case "ConfigType_Security": deviceConfigType = typeof(SecurityConfig); break;
                case "ConfigType_Password": deviceConfigType = typeof(PasswordConfig); break;
                case "ConfigType_Wifi_OpenNetwork": deviceConfigType = typeof(OpenNetworkConfig); break;
                case "ConfigType_Wifi_8021x": deviceConfigType = typeof(W8021xConfig); break;
                case "ConfigType_Wifi_Wep": deviceConfigType = typeof(WepConfig); break;
                case "ConfigType_Wifi_WPA2": deviceConfigType = typeof(WPA2Config); break;
                case "ConfigType_AccessPointFilter": deviceConfigType = typeof(AccessPointFilterConfig); break;
                case "ConfigType_VPN_PPTP": deviceConfigType = typeof(PPTPConfig); break;
                case "ConfigType_VPN_L2TP": deviceConfigType = typeof(L2TPConfig); break;
                case "ConfigType_VPN_L2TP_IPSecPSK": deviceConfigType = typeof(L2TP_IPSecPSKConfig); break;
                case "ConfigType_VPN_L2TP_IPSecCRT": deviceConfigType = typeof(L2TP_IPSecCRTConfig); break;
                default: throw new Exception(string.Format("Unknown config type {0}", typeName));
            }
            // The serializer must be built for the concrete type, because the XML root element is
            // named after the subclass, not DeviceConfig.
            XmlSerializer serializer = new XmlSerializer(deviceConfigType);
            StringReader stream = new StringReader(configXml);
            DeviceConfig retData = (DeviceConfig)serializer.Deserialize(stream);
            return retData;
        }

        /// <summary>
        /// Fills all four outputs from one config. A null config throws NullReferenceException at
        /// the first call.
        /// </summary>
        public static void ToTypeAndXml(DeviceConfig config, out string typeName, out bool multipleAllowedPerPolicy, out string xml, out DeviceConfigInfo.PayloadSource.TargetDevice targetedDevice)
        {
            typeName = config.ConfigTypeName();
            targetedDevice = config.TargetDevice();
            multipleAllowedPerPolicy = config.MultipleOfThisTypeAllowedPerPolicy();

            // Uses the runtime type, so the subclass's own properties are written to the XML.
            // Public fields such as TargetedDevice are written too, where a subclass declares one.
            Type deviceConfigType = config.GetType();
            XmlSerializer serializer = new XmlSerializer(deviceConfigType);
            StringWriter xmlStream = new StringWriter();
            serializer.Serialize(xmlStream, config);
            xml = xmlStream.ToString();
        }

    }
}
