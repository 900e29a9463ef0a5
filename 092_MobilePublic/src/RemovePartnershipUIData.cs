/*
 * Display data for removing a device partnership: owner address, device ID, OS and type, plus the
 * common command data.
 */
using System;
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class RemovePartnershipUIData
    {
        [DataMember]
        public CommandUIData CommonData;

        public RemovePartnershipUIData()
        { }

        /// <summary>
        /// Copies four fields from data.DeviceToRemove, so data and DeviceToRemove must both be
        /// non-null.
        /// </summary>
        public RemovePartnershipUIData(CommandUIData cmdData, RemovePartnershipCommandData data)
        {
            this.CommonData = cmdData;
            this.DeviceOwner = data.DeviceToRemove.SMTPAddress;
            this.DeviceID = data.DeviceToRemove.DeviceID;
            this.DeviceOS = data.DeviceToRemove.OperatingSystem;
            this.DeviceType = data.DeviceToRemove.Type;
        }

        [DataMember]
        public string DeviceOwner { get; set; }

        [DataMember]
        public string DeviceID { get; set; }

        [DataMember]
        public Device.OperatingSystems DeviceOS { get; set; }

        [DataMember]
        public Device.Types DeviceType { get; set; }
    }
}
