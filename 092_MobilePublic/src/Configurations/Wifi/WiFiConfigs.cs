/*
 * Wi-Fi device configurations for open, raw XML, WEP and WPA2 networks. Each derives from
 * DeviceConfig and answers ConfigTypeName, MultipleOfThisTypeAllowedPerPolicy and TargetDevice
 * from its own members, and every kind allows several instances per policy. The Credentials class
 * declared here is the Wi-Fi one, which WPA2Config uses for user ID, password and certificate
 * choices.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Mobile.Public.Configurations.Wifi {
	[DataContract]
	public class Credentials {
		/// <summary>
		/// Starts with empty strings rather than null, no certificate use, and both certificate
		/// indexes at -1, a value no zero-based position takes.
		/// </summary>
		public Credentials() {
			UserID = "";
			Password = "";
			UseCert = false;
			CACertificateIndex = -1;
			UserCertificateIndex = -1;
		}

		[DataMember]
		public int CACertificateIndex { get; set; }

		[DataMember]
		public int UserCertificateIndex { get; set; }

		[DataMember]
		public string UserID { get; set; }

		[DataMember]
		public string Password { get; set; }

		/// <summary>
		/// UseCert is a separate flag, and the certificate indexes are kept whatever its value.
		/// </summary>
		[DataMember]
		public bool UseCert { get; set; }
	}

	[DataContract]
	public class OpenNetworkConfig : DeviceConfig {
		public const string ConfigName = "ConfigType_Wifi_OpenNetwork";
		/// <summary>
		/// True, so a policy may hold several open networks.
		/// </summary>
		public const bool MultipleAllowedPerPolicy = true;
		/// <summary>
		/// Unlike the other Wi-Fi configs, this is an instance field rather than a constant, and it
		/// is not a data member. It starts as ThinkSlate, the enum's zero value, so a copy built by
		/// DataContractSerializer reports ThinkSlate whatever the sender set.
		/// </summary>
		public DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice;

		[DataMember, GlobalizedProperty("WifiConfig_DisplayName_Name", Description = "WifiConfig_DisplayName_Desc", Table = "DeviceConfigProperties")]
		public string DisplayName { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSID_Name", Description = "WifiConfig_SSID_Desc", Table = "DeviceConfigProperties")]
		public string SSID { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSIDHidden_Name", Description = "WifiConfig_SSIDHidden_Desc", Table = "DeviceConfigProperties")]
		public bool SSIDHidden { get; set; }

		#region DeviceConfig implementation
		public override string ConfigTypeName() {
			return ConfigName;
		}
		public override bool MultipleOfThisTypeAllowedPerPolicy() {
			return MultipleAllowedPerPolicy;
		}
		public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice() {
			// Returns the field, so the result can differ per instance, unlike the constant-backed
			// overrides elsewhere.
			return TargetedDevice;
		}
		#endregion
	}

	[DataContract]
	public class XMLWifiConfig : DeviceConfig {
		public const string ConfigName = "ConfigType_Wifi_XML";
		public const bool MultipleAllowedPerPolicy = true;
		/// <summary>
		/// Fixed at ThinkSlate, so every XML Wi-Fi config reports the same target.
		/// </summary>
		public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

		/// <summary>
		/// The network definition travels as text wrapped in the nested XMLData class.
		/// </summary>
		[DataMember, GlobalizedProperty("WifiConfig_XMLData_Name", Description = "WifiConfig_XMLData_Desc", Table = "DeviceConfigProperties")]
		public XMLData XMLText { get; set; }

		#region DeviceConfig implementation
		public override string ConfigTypeName() {
			return ConfigName;
		}
		public override bool MultipleOfThisTypeAllowedPerPolicy() {
			return MultipleAllowedPerPolicy;
		}
		public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice() {
			return TargetedDevice;
		}
		#endregion

		/// <summary>
		/// Wrapper whose single Data string holds the XML text.
		/// </summary>
		[DataContract]
		public class XMLData {

			[DataMember]
			public string Data { get; set; }
		}

	}

	[DataContract]
	public class WepConfig : DeviceConfig {
		/// <summary>
		/// Constants that the overrides below return unchanged.
		/// </summary>
		public const string ConfigName = "ConfigType_Wifi_Wep";
		public const bool MultipleAllowedPerPolicy = true;
		public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

		[DataMember, GlobalizedProperty("WifiConfig_DisplayName_Name", Description = "WifiConfig_DisplayName_Desc", Table = "DeviceConfigProperties")]
		public string DisplayName { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_Key_Name", Description = "WifiConfig_Key_Desc", Table = "DeviceConfigProperties")]
		[PasswordPropertyText(true)]
		public string WEPKey { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSID_Name", Description = "WifiConfig_SSID_Desc", Table = "DeviceConfigProperties")]
		public string SSID { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSIDHidden_Name", Description = "WifiConfig_SSIDHidden_Desc", Table = "DeviceConfigProperties")]
		public bool SSIDHidden { get; set; }

		#region DeviceConfig implementation
		public override string ConfigTypeName() {
			return ConfigName;
		}
		public override bool MultipleOfThisTypeAllowedPerPolicy() {
			return MultipleAllowedPerPolicy;
		}
		public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice() {
			return TargetedDevice;
		}
		#endregion
	}

	[DataContract]
	public class WPA2Config : DeviceConfig {
		/// <summary>
		/// Same fixed answers as WepConfig: several allowed per policy and a ThinkSlate target.
		/// </summary>
		public const string ConfigName = "ConfigType_Wifi_WPA2";
		public const bool MultipleAllowedPerPolicy = true;
		public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

		[DataMember, GlobalizedProperty("WifiConfig_DisplayName_Name", Description = "WifiConfig_DisplayName_Desc", Table = "DeviceConfigProperties")]
		public string DisplayName { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSID_Name", Description = "WifiConfig_SSID_Desc", Table = "DeviceConfigProperties")]
		public string SSID { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_SSIDHidden_Name", Description = "WifiConfig_SSIDHidden_Desc", Table = "DeviceConfigProperties")]
		public bool SSIDHidden { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_KeyManagementType_Name", Description = "WifiConfig_KeyManagementType_Desc", Table = "DeviceConfigProperties")]
		public KeyManagement KeyManagementType { get; set; }
		[DataMember, GlobalizedProperty("WifiConfig_PreSharedKey_Name", Description = "WifiConfig_PreSharedKey_Desc", Table = "DeviceConfigProperties")]
		public string PreSharedKey { get; set; }

		/// <summary>
		/// Resolves to the Wi-Fi Credentials class above, not the one the mail commands use, since
		/// this namespace declares its own.
		/// </summary>
		[DataMember, GlobalizedProperty("WifiConfig_CredentialsInfo_Name", Description = "WifiConfig_CredentialsInfo_Desc", Table = "DeviceConfigProperties")]
		public Credentials CredentialsInfo { get; set; }

		#region DeviceConfig implementation
		public override string ConfigTypeName() {
			return ConfigName;
		}
		public override bool MultipleOfThisTypeAllowedPerPolicy() {
			return MultipleAllowedPerPolicy;
		}
		public override DeviceConfigInfo.PayloadSource.TargetDevice TargetDevice() {
			return TargetedDevice;
		}
		#endregion
	}
}
