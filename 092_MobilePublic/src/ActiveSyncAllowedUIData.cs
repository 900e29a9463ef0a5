/*
 * Display data for an ActiveSync-allowed command: the common command data, the mailbox's SMTP
 * address, and whether ActiveSync is allowed.
 */
using System.Runtime.Serialization;
using Mobile.Public;

namespace Mobile.Public
{
    [DataContract]
    public class ActiveSyncAllowedUIData
    {
        [DataMember]
        public CommandUIData CommonData;

        public ActiveSyncAllowedUIData()
        { }

        public ActiveSyncAllowedUIData(CommandUIData cmdData, ActiveSyncAllowedData data)
        {
            this.CommonData = cmdData;
            // Reads through data.MailboxInfo, so a null data or MailboxInfo throws
            // NullReferenceException.
            this.DeviceOwner = data.MailboxInfo.SMTPAddress;
            this.Allowed = data.ActiveSyncAllowed;
        }

        [DataMember]
        public string DeviceOwner { get; set; }

        [DataMember]
        public bool Allowed { get; set; }
    }
}
