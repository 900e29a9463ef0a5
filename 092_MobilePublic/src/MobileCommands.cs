/*
 * Command contracts for mail-sync device management: wiping a device, removing a device
 * partnership, allowing or blocking sync per mailbox, device-type rules, per-device permission
 * lists and organisation-wide access settings. Most commands carry a Credentials value beside
 * their payload. MailboxData bundles a mailbox address with credentials for the per-mailbox
 * commands. WipedDeviceUIData flattens a wipe command into display fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Mobile.Public {

	// Wipe Device.
	[DataContract]
	public class WipeDeviceCommandData {
		[DataMember]
		public Device DeviceToWipe;
		[DataMember]
		public string NotificationEmailAddress;
		[DataMember]
		public Credentials Creds;

		public WipeDeviceCommandData() {
		}

		/// <summary>
		/// Leaves Creds null, so callers set it separately before sending.
		/// </summary>
		public WipeDeviceCommandData(Device deviceToWipe, string notificationEmailAddress) {
			this.DeviceToWipe = deviceToWipe;
			this.NotificationEmailAddress = notificationEmailAddress;
		}

	}

	// Remove Partnership.
	[DataContract]
	public class RemovePartnershipCommandData {
		[DataMember]
		public Device DeviceToRemove;
		[DataMember]
		public Credentials Creds;
		public RemovePartnershipCommandData() {
		}
		/// <summary>
		/// As with the wipe command, Creds stays null until assigned.
		/// </summary>
		public RemovePartnershipCommandData(Device deviceToRemove) {
			this.DeviceToRemove = deviceToRemove;
		}
	}

	// Mailbox Data Structure.
	[DataContract]
	public class MailboxData {
		[DataMember]
		public string SMTPAddress;
		[DataMember]
		public Credentials Creds;

		public MailboxData() {
		}
		public MailboxData(string smtpAddress, Credentials creds) {
			this.SMTPAddress = smtpAddress;
			this.Creds = creds;
		}
	}

	[DataContract]
	public class ActiveSyncAllowedData {
		[DataMember]
		public MailboxData MailboxInfo;
		[DataMember]
		public bool ActiveSyncAllowed;

		public ActiveSyncAllowedData() {
		}
		public ActiveSyncAllowedData(MailboxData mailboxData, bool allowed) {
			this.MailboxInfo = mailboxData;
			this.ActiveSyncAllowed = allowed;
		}
	}

	[DataContract]
	public class AddToWhiteListData {
		[DataMember]
		public DateTime FirstSyncAfter;
		[DataMember]
		public TimeSpan FirstSyncAfterSpan;
		[DataMember]
		public Credentials Creds;

		public AddToWhiteListData() {
		}
		/// <summary>
		/// FirstSyncAfter and FirstSyncAfterSpan are stored as given, and nothing here relates one
		/// to the other.
		/// </summary>
		public AddToWhiteListData(DateTime firstSyncAfter, TimeSpan firstSyncAfterSpan, Credentials creds) {
			this.FirstSyncAfter = firstSyncAfter;
			this.FirstSyncAfterSpan = firstSyncAfterSpan;
			this.Creds = creds;
		}
	}

	[DataContract]
	public class DeviceListData {
		[DataMember]
		public MailboxData MailboxInfo;
		[DataMember]
		public string[] DeviceIDs;

		public DeviceListData() {
		}
		/// <summary>
		/// Keeps the caller's array reference, so later changes to that array show here.
		/// </summary>
		public DeviceListData(MailboxData mailboxData, string[] deviceIDs) {
			this.MailboxInfo = mailboxData;
			this.DeviceIDs = deviceIDs;
		}
	}

	/// <summary>
	/// The ActiveSyncDeviceTypeAccessDataList is used as a container for storing a list of ActiveSyncDeviceTypeAccessData objects.
	/// </summary>
	[DataContract]
	public class ActiveSyncDeviceTypeAccessDataList {
		/// <summary>
		/// The list starts empty so rules can be added straight away.
		/// </summary>
		public ActiveSyncDeviceTypeAccessDataList() {
			DeviceTypeRules = new List<ActiveSyncDeviceTypeAccessData>();
		}
		[DataMember]
		public List<ActiveSyncDeviceTypeAccessData> DeviceTypeRules { get; set; }
	}


	[DataContract]
	public class ActiveSyncDeviceTypeAccessData {
		[DataMember]
		public int ID { get; set; }
		[DataMember]
		public string Name { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public bool Enabled { get; set; }
		public override string ToString() {
			// base.ToString() is object's, so it yields the type's full name. For example, Name
			// "Tablets", Description null and Enabled true give "Name: Tablets, Description: ,
			// Enabled: True, Base: Mobile.Public.ActiveSyncDeviceTypeAccessData".
			return string.Format("Name: {0}, Description: {1}, Enabled: {2}, Base: {3}", Name, Description, Enabled.ToString(), base.ToString());
		}
	}


	[DataContract]
	public class ActiveSyncDeviceAccessRuleData {
		[DataMember]
		public string[] AllowedDeviceTypes;
		[DataMember]
		public Credentials Creds;
		public ActiveSyncDeviceAccessRuleData() {
			// Starts as an empty array so consumers can enumerate without a null check. The other
			// constructor keeps whatever array is passed, null included.
			this.AllowedDeviceTypes = new string[0];
		}
		public ActiveSyncDeviceAccessRuleData(string[] allowedDeviceTypes) {
			this.AllowedDeviceTypes = allowedDeviceTypes;
		}
	}

	/// <summary>
	/// ActiveSyncDevicePermissionData is the command Data Contract to set device permissions.
	/// </summary>
	[DataContract]
	public class ActiveSyncDevicePermissionData {
		[DataMember]
		public MailboxData MailboxInfo;
		[DataMember]
		public string[] AllowedDeviceIDs;
		[DataMember]
		public string[] DeniedDeviceIDs;

		public ActiveSyncDevicePermissionData() {
			// Both lists default to empty arrays. The three-argument constructor stores its arrays
			// as given and does not check that an ID appears in only one of them.
			this.AllowedDeviceIDs = new string[0];
			this.DeniedDeviceIDs = new string[0];
		}

		public ActiveSyncDevicePermissionData(MailboxData mailboxData, string[] allowedDeviceIDs, string[] deniedDeviceIDs) {
			this.MailboxInfo = mailboxData;
			this.AllowedDeviceIDs = allowedDeviceIDs;
			this.DeniedDeviceIDs = deniedDeviceIDs;
		}
	}

	/// <summary>
	/// ActiveSyncOrganizationSettingsData contains authentication credentials to
    /// query or set organization settings.
	/// </summary>
    [DataContract]
	public class ActiveSyncOrganizationSettingsData {
        /// <summary>
        /// Access starts as Allow when never assigned, since an enum field defaults to zero.
        /// </summary>
        public enum AccessLevel {
            Allow = 0,
            Block = 1,
            OnlyManaged = 2,
            Quarantine = 3,
            AllowSelected = 4,
            // The levels of 077's Exchange 2010 organization settings.
            Quarantine_New_Devices = 5,
            Quarantine_All_Devices = 6,
            Allow_Managed_Devices_New = 7
        }

		[DataMember]
		public Credentials Creds;
        [DataMember]
        public ActiveSyncOrganizationSettingsData.AccessLevel Access;
        [DataMember]
        public string[] MailRecipients;
        [DataMember]
        public string OtaNotificationMailInsert;
        [DataMember]
        public string UserMailInsert;
        [DataMember]
        public string MDMServer;

		public ActiveSyncOrganizationSettingsData() {
            this.MailRecipients = new string[0];
		}

		/// <summary>
		/// Leaves UserMailInsert and MDMServer null, so they must be set directly.
		/// </summary>
		public ActiveSyncOrganizationSettingsData(Credentials creds, ActiveSyncOrganizationSettingsData.AccessLevel access, string[] mailRecipients, string notificationInsert) {
			this.Creds = creds;
			this.Access = access;
            this.MailRecipients = mailRecipients;
            this.OtaNotificationMailInsert = notificationInsert;
		}
	}

	/// <summary>
	/// UI summary of a wipe command: the common command UI data plus the wiped device's owner
	/// address, ID, OS and type.
	/// </summary>
	[DataContract]
	public class WipedDeviceUIData {
		[DataMember]
		public CommandUIData CommonData;

		public WipedDeviceUIData() {
		}

		/// <summary>
		/// Reads four fields from data.DeviceToWipe, which must not be null or the constructor
		/// throws. The notification address and credentials are not carried over.
		/// </summary>
		public WipedDeviceUIData(CommandUIData cmdData, WipeDeviceCommandData data) {
			CommonData = cmdData;
			this.DeviceOwner = data.DeviceToWipe.SMTPAddress;
			this.DeviceID = data.DeviceToWipe.DeviceID;
			this.DeviceOS = data.DeviceToWipe.OperatingSystem;
			this.DeviceType = data.DeviceToWipe.Type;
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
