/*
 * Describes general device configuration payloads. GeneralDeviceConfigAll pairs a payload's
 * descriptive fields with a details record of type, OS and payload limit. The descriptive fields
 * include the payload content as a string blob and a modification time. Its constructor fills both
 * parts so neither starts null.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public.Configurations {
	[DataContract]
	public class GeneralDeviceConfigAll {
		public GeneralDeviceConfigAll() {
			Info = new GeneralDeviceConfigInfo();
			Details = new GeneralDeviceConfigDetails();
		}

		[DataMember]
		public GeneralDeviceConfigInfo Info { get; set; }
		[DataMember]
		public GeneralDeviceConfigDetails Details { get; set; }
	}

	[DataContract]
	public class GeneralDeviceConfigInfo {
		[DataMember]
		public string PayloadUUID { get; set; }
		[DataMember]
		public string PayloadIdentifier { get; set; }
		[DataMember]
		public string PayloadDisplayName { get; set; }
		[DataMember]
		public string PayloadDescription { get; set; }
		[DataMember]
		public string PayloadOrganization { get; set; }
		[DataMember]
		public string PayloadType { get; set; }
		[DataMember]
		public int PayloadVersion { get; set; }
		[DataMember]
		public string PayloadBlob { get; set; }
		[DataMember]
		public DateTime ModifiedDateTime { get; set; }

		/// <summary>
		/// Used for display, so a payload without a display name shows as null or an empty string.
		/// </summary>
		public override string ToString() {
			return PayloadDisplayName;
		}
	}

	public class GeneralDeviceConfigDetails {
		[DataMember]
		public int Identity { get; set; }
		[DataMember]
		public string PayloadType { get; set; }
		[DataMember]
		public string PayloadOS { get; set; }
		[DataMember]
		public int MaxPayloads { get; set; }
	}
}
