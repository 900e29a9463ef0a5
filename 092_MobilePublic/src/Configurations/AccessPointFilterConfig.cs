/*
 * Defines a device configuration that carries one collection of allowed access points and one of
 * denied access points. Its DeviceConfig overrides just return the class constants, so the type
 * name, the single-per-policy flag and the ThinkSlate target are fixed for the class rather than
 * chosen per instance.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations {
	[DataContract]
	public class AccessPointFilterConfig : DeviceConfig {
		public const string ConfigName = "ConfigType_AccessPointFilter";
		/// <summary>
		/// Returned by MultipleOfThisTypeAllowedPerPolicy. It is false here, whereas every Wi-Fi
		/// configuration returns true.
		/// </summary>
		public const bool MultipleAllowedPerPolicy = false;
		public const DeviceConfigInfo.PayloadSource.TargetDevice TargetedDevice = DeviceConfigInfo.PayloadSource.TargetDevice.ThinkSlate;

		[DataMember, GlobalizedProperty("AccessPointFilterConfig_AllowedAccessPoints_Name", Description = "AccessPointFilterConfig_AllowedAccessPoints_Desc", Table = "DeviceConfigProperties")]
		public AccessPointFilterCollection AllowedAccessPoints { get; set; }
		[DataMember, GlobalizedProperty("AccessPointFilterConfig_DeniedAccessPoints_Name", Description = "AccessPointFilterConfig_DeniedAccessPoints_Desc", Table = "DeviceConfigProperties")]
		public AccessPointFilterCollection DeniedAccessPoints { get; set; }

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
