/*
 * Packages the common command data with one owner's SMTP address and that owner's device IDs,
 * flattened from a DeviceListData for transfer.
 */
using System.ServiceModel;
using System.Runtime.Serialization;
using Mobile.Public;

namespace Mobile.Public
{
    [DataContract]
    public class DeviceListUIData
    {
        [DataMember]
        public CommandUIData CommonData;

        /// <summary>
        /// data.MailboxInfo must be non-null, because its SMTPAddress is read here.
        /// </summary>
        public DeviceListUIData(CommandUIData cmdData, DeviceListData data)
        {
            this.CommonData = cmdData;
            this.DeviceOwner = data.MailboxInfo.SMTPAddress;
            this.DeviceIDs = data.DeviceIDs;
        }

        public DeviceListUIData()
        {
        }

        [DataMember]
        public string DeviceOwner { get; set; }

        [DataMember]
        public string[] DeviceIDs { get; set; }
    }
}
