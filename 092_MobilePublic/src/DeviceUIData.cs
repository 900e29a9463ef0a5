/*
 * Describes one device row for the console as a WCF data contract. It covers identity, OS and
 * type, owner and ownership, mail and phone details, wipe progress, and scan and sync times.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
	public class DeviceUIData
	{
        [DataMember]
		public int Computer_Idn;
        [DataMember]
		public Device.OperatingSystems OS;
        [DataMember]
		public Device.Types Type;
        [DataMember]
        public string DeviceID;
        [DataMember]
        public string Model;
        [DataMember]
		public DateTime LastScanned;
        [DataMember]
		public DateTime FirstSeenOn;
        [DataMember]
		public string Owner;
        [DataMember]
        public DeviceOwnership Ownership;
        [DataMember]
		public string SMTPAddress;
        [DataMember]
        public DeviceWipeState WipeState;
        [DataMember]
        public DateTime WipeReceivedTime;
        [DataMember]
        public DateTime WipeAcknowledgedTime;
        [DataMember]
        public string PhoneNumber;
        [DataMember]
        public DateTime LastSyncTime;
        [DataMember]
        public ServerTypes ServerType;
        [DataMember]
        public string Carrier;
        [DataMember]
        public int ManagedDevice;

        /// <summary>
        /// IsRequired is false, which is also the default. A message without EASID still
        /// deserializes and leaves the field null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string EASID;
	}
}
