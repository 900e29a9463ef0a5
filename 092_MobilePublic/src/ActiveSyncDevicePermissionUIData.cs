/*
 * Display data listing the device IDs that a mailbox is allowed and denied for ActiveSync,
 * alongside the common command data.
 */
using System.Runtime.Serialization;

namespace Mobile.Public
{
    [DataContract]
    public class ActiveSyncDevicePermissionUIData
    {
        [DataMember]
        public CommandUIData CommonData;

        [DataMember]
        public string SMTPAddress;

        public ActiveSyncDevicePermissionUIData()
        { }

        public ActiveSyncDevicePermissionUIData(CommandUIData cmdData, ActiveSyncDevicePermissionData data)
        {
            this.CommonData = cmdData;
            // MailboxInfo must not be null here. The two ID arrays are taken as given, null
            // included.
            this.SMTPAddress = data.MailboxInfo.SMTPAddress;
            this.AllowedDeviceIDs = data.AllowedDeviceIDs;
            this.DeniedDeviceIDs = data.DeniedDeviceIDs;
        }

        [DataMember]
        public string[] AllowedDeviceIDs { get; set; }

        [DataMember]
        public string[] DeniedDeviceIDs { get; set; }
    }
}
