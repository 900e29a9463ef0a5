/*
 * Pairs the shared command UI data with the allowed device types of a device access rule, for
 * display.
 */
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public {
	[DataContract]
	public class ActiveSyncDeviceAccessRuleUIData {
		[DataMember]
		public CommandUIData CommonData;

		public ActiveSyncDeviceAccessRuleUIData() {
		}

		/// <summary>
		/// Shares the caller's array rather than copying it, and a null data argument throws.
		/// </summary>
		public ActiveSyncDeviceAccessRuleUIData(CommandUIData cmdData, ActiveSyncDeviceAccessRuleData data) {
			CommonData = cmdData;
			this.AllowedDeviceTypes = data.AllowedDeviceTypes;
		}

		[DataMember]
		public string[] AllowedDeviceTypes { get; set; }

	}
}
