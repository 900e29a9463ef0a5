/*
 * Flat description of one configuration type: its identity and name, plus fields matching the
 * three values a DeviceConfig reports for type name, multiplicity and target device.
 */
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations {
	[DataContract]
	public class EvritraDeviceConfigInfo {
		[DataMember]
		public int Identity { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string ConfigType { get; set; }
		[DataMember]
		public bool MultipleOfThisTypeAllowedPerPolicy { get; set; }
		[DataMember]
		public DeviceConfigInfo.PayloadSource.TargetDevice ConfigDevice { get; set; }
	}
}
