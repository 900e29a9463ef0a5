/*
 * Container that groups Evritra and general configuration descriptions, and hosts the enum naming
 * which devices a configuration targets.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Mobile.Public.Configurations;

namespace Mobile.Public.Configurations {
	[DataContract]
	public class DeviceConfigInfo {
		/// <summary>
		/// Both lists start empty so callers can add entries without a null check.
		/// </summary>
		public DeviceConfigInfo() {

			EvritraConfigList = new List<EvritraDeviceConfigInfo>();
			GeneralConfigList = new List<GeneralDeviceConfigInfo>();
		}

		[DataMember]
		public List<EvritraDeviceConfigInfo> EvritraConfigList { get; set; }

		[DataMember]
		public List<GeneralDeviceConfigInfo> GeneralConfigList { get; set; }

		public class PayloadSource {
			public PayloadSource() {
			}
			public enum TargetDevice {
				ThinkSlate,
				General,
				All
			}
		}
	}
}
