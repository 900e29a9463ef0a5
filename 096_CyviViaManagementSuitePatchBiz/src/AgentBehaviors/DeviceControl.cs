/*
 * Holds one device-control policy and turns it into the agent's XML configuration. A policy comes
 * from one of three places: GetNewBehavior, which builds the device and interface tables with
 * nothing blocked; the database, through the base class; or XML, through Deserialize.
 * ReadOptionsFromFile can then fill it from an older INI-style profile. Its readers set the
 * private per-type entries and finally copy them into DeviceTable and InterfaceTable.
 * WriteConfigurationXML walks the public fields and tables in a fixed order and emits the volume,
 * shadow-copy, CD/DVD, device and network sections. After every database save, AfterSave re-saves
 * each endpoint security configuration whose trusted or untrusted slot holds this policy's Guid,
 * and IsInUse finds those same configurations by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using ICSharpCode.SharpZipLib.Zip;


namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    /// <summary>
    /// XmlSerializer reads and writes only the public fields and the BlockWireless property in
    /// Deserialize, so the private per-type entries below are never serialized.
    /// </summary>
    public class DeviceControl : SecurityConfiguration
    {
        /// <summary>
        /// Written by name into the ShadowCopy element's Mode attribute, so renaming a member
        /// changes the XML the agent receives.
        /// </summary>
        public enum ShadowCopyMode
        {
            Off = 0,
            On,
            LogOnly
        }

        /// <summary>
        /// Chooses how ShadowCopyDirMaxSize is written: Percentage appends "%", Megabytes writes
        /// the number as it is, and Gigabytes multiplies it by 1024 first.
        /// </summary>
        public enum UnitsEnum
        {
            Percentage = 0,
            Megabytes,
            Gigabytes
        }

        /// <summary>
        /// Access for removable volumes, written by name into the Removable element.
        /// ReadUsbUISettings compares its imported USB mode against this value to decide whether a
        /// USB exception or a USB interface block is needed.
        /// </summary>
        public VolumeAccess StorageAccess;
        /// <summary>
        /// Adds a Dialog NotifyUser under Volumes carrying VolumeNotificationMessage. The import
        /// sets it only when all volumes are blocked and ShowVolumeMessage is "1".
        /// </summary>
        public bool VolumeNotify;
        /// <summary>
        /// Written as the Encryption MaxFileSize attribute. The import takes it from the
        /// encryptionMB key, which defaults to 0 when absent.
        /// </summary>
        public int EncryptionMaxFileSize;
        public ShadowCopyMode ShadowMode;
        public UnitsEnum ShadowCopyDirMaxSizeUnits;
        /// <summary>
        /// Written as the text of the CdDvd Access element. The import sets ReadOnly from the
        /// read-only USB driver or the rocddvd service, and DenyAll from the cdrom service.
        /// </summary>
        public VolumeAccess CdDvdAccess;
        /// <summary>
        /// Adds Dialog NotifyUser elements carrying DeviceMessage under both Devices and CdDvd.
        /// </summary>
        public bool DeviceNotify;
        /// <summary>
        /// The first ten device types are stored at their DeviceType value. The array has 11 slots
        /// and no wireless entry, so FPReader sits in slot 10, and wireless blocking is emitted
        /// separately at the end of WriteConfigurationXML.
        /// </summary>
        public DeviceEntry[] DeviceTable;
        /// <summary>
        /// One entry per InterfaceType, stored at the index of its value.
        /// </summary>
        public InterfaceEntry[] InterfaceTable;
        /// <summary>
        /// When set, WriteConfigurationXML emits a Network DenyWirelessIfWiredLan element instead
        /// of the plain wireless Exclude, because it is checked before BlockWireless.
        /// </summary>
        public bool BlockWirelessWhenWired;

        /// <summary>
        /// Win32 INI reader: copies the value into lpReturnedString, up to nSize characters, and
        /// uses lpDefault when the key is missing.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern bool GetPrivateProfileString(string lpApplicationName, string
            lpKeyName, StringBuilder lpDefault, StringBuilder lpReturnedString, int nSize, string
            lpFileName);

        /// <summary>
        /// Win32 INI reader that returns iDefault when the key or section is missing.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string lpApplicationName, string
            lpKeyName, int iDefault, string lpFileName);

        /// <summary>
        /// Working copies, one per device type. DeviceEntry is a struct, so DeviceTable holds
        /// copies made by InitializeDeviceTable, and changes made here after that call reach the
        /// table only when it is rebuilt.
        /// </summary>
        private DeviceEntry _usbHub;
        private DeviceEntry _printer;
        private DeviceEntry _scanner;
        private DeviceEntry _winMobile;
        private DeviceEntry _palmOS;
        private DeviceEntry _blackBerry;
        private DeviceEntry _modem;
        private DeviceEntry _floppy;
        private DeviceEntry _keyboard;
        private DeviceEntry _mouse;
        private DeviceEntry _wireless;
        private DeviceEntry _fpReader;

        /// <summary>
        /// Working copies, one per interface type, copied into InterfaceTable by
        /// InitializeInterfaceTable with the same value semantics as the device entries.
        /// </summary>
        private InterfaceEntry _usb;
        private InterfaceEntry _firewire;
        private InterfaceEntry _bluetooth;
        private InterfaceEntry _pcmcia;
        private InterfaceEntry _infrared;
        private InterfaceEntry _serial;
        private InterfaceEntry _parallel;
        private InterfaceEntry _ps2;

        /// <summary>
        /// The AddExclude overload writes these member names lowercased as id values.
        /// StorageExceptions built from Bus_Type.ToString() keep "Bus_Type" as typed, because
        /// AddException writes its parameter unchanged.
        /// </summary>
        public enum VolumeIdentifier
        {
            Hardware_ID = 0,
            Volume_Serial,
            Bus_Type
        }

        /// <summary>
        /// Each name, lowercased by ToString().ToLower(), becomes the id attribute of a generated
        /// Exclude element: Hardware_ID becomes "hardware_id" and Custom becomes "custom". Renaming
        /// a member therefore changes the XML.
        /// </summary>
        public enum DeviceIdentifier
        {
            Hardware_ID = 0,
            Service,
            Class,
            Enumerator,
            Vendor_ID,
            Device_ID,
            Compatible_IDs,
            Vendor_Device_ID,
            Compatible_Devices,
            Custom
        }

        public enum GenericAccess
        {
            Full = 0,
            ReadOnly,
            DenyAll
        }

        /// <summary>
        /// Member names are written verbatim as Access and override values, so their spelling is
        /// part of the XML output.
        /// </summary>
        public enum VolumeAccess
        {
            Full = 0,
            ReadOnly,
            EncryptedOnly,
            DenyAll
        }

        public enum LogEnum
        {
            Never = 0,
            OnDeny,
            Always
        }

        /// <summary>
        /// Its names "Allow" and "Deny" are the override values of imported exceptions and the
        /// first word of their display names.
        /// </summary>
        public enum AllowDenyType
        {
            Allow = 0,
            Deny
        }

        /// <summary>
        /// One id/value pair that becomes a single Exclude element. Pairs with an empty Value are
        /// skipped when written.
        /// </summary>
        public struct Identifier
        {
            public DeviceIdentifier ID;
            public string Value;

            public Identifier(DeviceIdentifier id, string value)
            {
                ID = id;
                Value = value;
            }
        }

        /// <summary>
        /// ANDed into the enableConfiguration argument of WriteConfigurationXML, so false here
        /// writes DCM Mode "Off" even when the caller enables the configuration.
        /// </summary>
        public bool EnableDeviceControl = true;

        #region Volume Storage Restrictions

        /// <summary>
        /// Written as Exception elements under Volumes. The import adds a USB bus-type entry here
        /// when the imported USB mode differs from StorageAccess, and a Full-access PCMCIA entry
        /// for the hdc class.
        /// </summary>
        public List<DeviceException> StorageExceptions = new List<DeviceException>();
        /// <summary>
        /// Text for the volume NotifyUser dialog, written only when VolumeNotify is set. The import
        /// replaces it with the VolumeMessage value.
        /// </summary>
        public string VolumeNotificationMessage = PatchResources.GetString("DeviceControlSettings.DefaultVolumeNotificationMessage");
        /// <summary>
        /// Private, so XmlSerializer never stores it, and every policy writes this same Type
        /// attribute.
        /// </summary>
        private string EncryptionType = "AES256";
        public bool EncryptionPasswordHint = true;
        /// <summary>
        /// Written verbatim into ShadowDir; the environment-style token is not expanded here.
        /// </summary>
        public string ShadowCopyDir = "%System%\\ShadowCopy";
        /// <summary>
        /// Read through ShadowCopyDirMaxSizeUnits: 10 with Gigabytes writes 10240, and with
        /// Percentage writes "10%".
        /// </summary>
        public int ShadowCopyDirMaxSize = 10;
        public int ShadowCopyDirMaxAge = 10;
        /// <summary>
        /// Written as Exception elements under ShadowCopy, after ShadowDirMaxAge.
        /// </summary>
        public List<DeviceException> ShadowCopyExceptions = new List<DeviceException>();

        #endregion

        #region CD/DVD Drive Restrictions

        /// <summary>
        /// Written as Exception elements under CdDvd, after its Access element.
        /// </summary>
        public List<DeviceException> DriveExceptions = new List<DeviceException>();

        #endregion

        #region Device Restrictions

        /// <summary>
        /// Per-type device setting. Blocked adds a deny Exclude for each of the type's identifiers,
        /// and AlwaysAllow adds Excludes with override "Allow". If both are set, both sets are
        /// written.
        /// </summary>
        public struct DeviceEntry
        {
            public DeviceType Type;
            public bool Blocked;
            public bool AlwaysAllow;

            public DeviceEntry(DeviceType type, bool blocked)
            {
                Type = type;
                Blocked = blocked;
                AlwaysAllow = false;
            }

            /// <summary>
            /// Values double as DeviceTable indexes from USBHub through Mouse. WirelessNIC (10) has
            /// no table slot, and FPReader (11) is stored in slot 10.
            /// </summary>
            public enum DeviceType
            {
                USBHub = 0,
                Printer,
                Scanner,
                WinMobile,
                PalmOS,
                BlackBerry,
                Modem,
                Floppy,
                Keyboard,
                Mouse,
                WirelessNIC,
                FPReader
            }
        }

        /// <summary>
        /// Text for the device NotifyUser dialogs under Devices and CdDvd. The import takes it from
        /// the line that follows the msgbox section header.
        /// </summary>
        public string DeviceMessage = PatchResources.GetString("DeviceControlSettings.DefaultDeviceNotificationMessage");

        /// <summary>
        /// User-defined rules written as Exclude elements with exception="true". The import adds
        /// the HardwareID, unrecognised Service, Mfg and Class lines of the USB section here.
        /// </summary>
        public List<DeviceException> AdvancedExceptions = new List<DeviceException>();

        #endregion

        #region Interface Restrictions

        /// <summary>
        /// When Blocked, one Exclude is added per identifier from GetInterfaceIdentifiers. Unlike
        /// DeviceEntry, there is no allow flag.
        /// </summary>
        public struct InterfaceEntry
        {
            public InterfaceType Type;
            public bool Blocked;

            public InterfaceEntry(InterfaceType type, bool blocked)
            {
                Type = type;
                Blocked = blocked;
            }

            public enum InterfaceType
            {
                USB = 0,
                Firewire,
                Bluetooth,
                PCMCIA,
                Infrared,
                Serial,
                Parallel,
                PS2
            }
        }

        #endregion

        /// <summary>
        /// Name is only a display label and is never written to XML. Parameter becomes the id
        /// attribute, Value the value attribute and Access the override attribute; each is left out
        /// when empty.
        /// </summary>
        public struct DeviceException
        {
            public string Name;
            public string Parameter;
            public string Value;
            public string Access;

            public DeviceException(string name, string parameter, string value, string access)
            {
                Name = name;
                Parameter = parameter;
                Value = value;
                Access = access;
            }
        }

        /// <summary>
        /// Reads and writes the private wireless entry, which is not in DeviceTable. Because it is
        /// a public property, it is also how the wireless blocked flag passes through
        /// XmlSerializer.
        /// </summary>
        public bool BlockWireless
        {
            get
            {
                return _wireless.Blocked;
            }
            set
            {
                _wireless.Blocked = value;
            }
        }

        /// <summary>
        /// Sets only the behavior type. The private entries and tables are built by Initialize,
        /// which GetNewBehavior calls; XmlSerializer uses this constructor and fills the public
        /// members from the XML.
        /// </summary>
        public DeviceControl()
            : base()
        {
            this.BehaviorType = BehaviorTypeEnum.DeviceControl;
        }

        /// <summary>
        /// Creates every device and interface entry unblocked, then copies them into the tables. It
        /// must run before the tables are read or written.
        /// </summary>
        private void Initialize()
        {
            _usbHub = new DeviceEntry(DeviceEntry.DeviceType.USBHub, false);
            _printer = new DeviceEntry(DeviceEntry.DeviceType.Printer, false);
            _scanner = new DeviceEntry(DeviceEntry.DeviceType.Scanner, false);
            _winMobile = new DeviceEntry(DeviceEntry.DeviceType.WinMobile, false);
            _palmOS = new DeviceEntry(DeviceEntry.DeviceType.PalmOS, false);
            _blackBerry = new DeviceEntry(DeviceEntry.DeviceType.BlackBerry, false);
            _modem = new DeviceEntry(DeviceEntry.DeviceType.Modem, false);
            _floppy = new DeviceEntry(DeviceEntry.DeviceType.Floppy, false);
            _keyboard = new DeviceEntry(DeviceEntry.DeviceType.Keyboard, false);
            _mouse = new DeviceEntry(DeviceEntry.DeviceType.Mouse, false);
            _wireless = new DeviceEntry(DeviceEntry.DeviceType.WirelessNIC, false);
            _fpReader = new DeviceEntry(DeviceEntry.DeviceType.FPReader, false);

            // The copies are taken now, so the table reflects the entries only as they stand at
            // this point.
            InitializeDeviceTable();

            _usb = new InterfaceEntry(InterfaceEntry.InterfaceType.USB, false);
            _firewire = new InterfaceEntry(InterfaceEntry.InterfaceType.Firewire, false);
            _bluetooth = new InterfaceEntry(InterfaceEntry.InterfaceType.Bluetooth, false);
            _pcmcia = new InterfaceEntry(InterfaceEntry.InterfaceType.PCMCIA, false);
            _infrared = new InterfaceEntry(InterfaceEntry.InterfaceType.Infrared, false);
            _serial = new InterfaceEntry(InterfaceEntry.InterfaceType.Serial, false);
            _parallel = new InterfaceEntry(InterfaceEntry.InterfaceType.Parallel, false);
            _ps2 = new InterfaceEntry(InterfaceEntry.InterfaceType.PS2, false);

            InitializeInterfaceTable();
        }


        /// <summary>
        /// Replaces DeviceTable with fresh copies of the private entries. ReadOptionsFromFile calls
        /// it after importing so that the imported Blocked flags reach the table.
        /// </summary>
        private void InitializeDeviceTable()
        {
            DeviceTable = new DeviceEntry[11];
            DeviceTable[(int)DeviceEntry.DeviceType.USBHub] = _usbHub;
            DeviceTable[(int)DeviceEntry.DeviceType.Printer] = _printer;
            DeviceTable[(int)DeviceEntry.DeviceType.Scanner] = _scanner;
            DeviceTable[(int)DeviceEntry.DeviceType.WinMobile] = _winMobile;
            DeviceTable[(int)DeviceEntry.DeviceType.PalmOS] = _palmOS;
            DeviceTable[(int)DeviceEntry.DeviceType.BlackBerry] = _blackBerry;
            DeviceTable[(int)DeviceEntry.DeviceType.Modem] = _modem;
            DeviceTable[(int)DeviceEntry.DeviceType.Floppy] = _floppy;
            DeviceTable[(int)DeviceEntry.DeviceType.Keyboard] = _keyboard;
            DeviceTable[(int)DeviceEntry.DeviceType.Mouse] = _mouse;
            // FPReader's type value is 11, one past the array, so it goes into the last slot,
            // which is free because wireless is left out.
            DeviceTable[10] = _fpReader;
        }

        /// <summary>
        /// Replaces InterfaceTable with copies of the private interface entries, one per
        /// InterfaceType value from 0 to 7.
        /// </summary>
        private void InitializeInterfaceTable()
        {
            InterfaceTable = new InterfaceEntry[8];
            InterfaceTable[(int)InterfaceEntry.InterfaceType.USB] = _usb;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.Firewire] = _firewire;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.Bluetooth] = _bluetooth;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.PCMCIA] = _pcmcia;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.Infrared] = _infrared;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.Serial] = _serial;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.Parallel] = _parallel;
            InterfaceTable[(int)InterfaceEntry.InterfaceType.PS2] = _ps2;
        }

        /// <summary>
        /// Builds an unblocked policy named from the localized pattern and the next ID from
        /// AgentBehavior. Nothing is saved here.
        /// </summary>
        public static DeviceControl GetNewBehavior()
        {
            DeviceControl NewBehavior = new DeviceControl();
            NewBehavior.Initialize();
            NewBehavior.Name = String.Format(PatchResources.GetString("DeviceControlSettings.DefaultName"), AgentBehavior.GetNextID());

            return NewBehavior;
        }

        /// <summary>
        /// Returns the stored default policy when its Guid resolves. Otherwise it creates a new
        /// policy with no Owner and OwnerID 1 and saves it with Save(true). It does not record the
        /// new Guid as the default; GetBehaviors does that.
        /// </summary>
        public static DeviceControl GetDefaultBehavior()
        {
            DeviceControl DefaultBehavior = null;
            string DefaultBehaviorID = AgentBehavior.GetDefaultBehaviorID(BehaviorTypeEnum.DeviceControl);

            if ((DefaultBehaviorID != null) && (DefaultBehaviorID.Length > 0))
            {
                DefaultBehavior = (DeviceControl)FindWithGuid(BehaviorTypeEnum.DeviceControl, DefaultBehaviorID);

                if (DefaultBehavior != null)
                    return DefaultBehavior;
            }

            DefaultBehavior = GetNewBehavior();
            DefaultBehavior.Owner = null;
            DefaultBehavior.OwnerID = 1;
            DefaultBehavior.Save(true);

            return DefaultBehavior;
        }

        /// <summary>
        /// Returns null instead of throwing when the bytes do not parse. The exception and the
        /// bytes, decoded as ASCII, go to the rolling log.
        /// </summary>
        public static DeviceControl Deserialize(byte[] bytes)
        {
            DeviceControl Behavior = null;

            try
            {
                MemoryStream Stream = new MemoryStream(bytes);
                XmlSerializer XSerializer = new XmlSerializer(typeof(DeviceControl));
                Behavior = XSerializer.Deserialize(Stream) as DeviceControl;
            }
            catch (Exception ex)
            {
                string Xml = Encoding.ASCII.GetString(bytes);
                RollingLog.Log("DeviceControl.Deserialize: {0}\n{1}\n", ex.ToString(), Xml);
                Behavior = null;
            }

            return Behavior;
        }

        /// <summary>
        /// Lists every stored DeviceControl policy. When none exist, it creates and saves a default
        /// and registers its Guid as the default ID, so the returned list always has at least one
        /// entry.
        /// </summary>
        public static ArrayList GetBehaviors()
        {
            ArrayList behaviors = new ArrayList();
            List<Exportable> exportables = EnumerateInDB(typeof(DeviceControl));

            foreach (AgentBehavior behavior in exportables)
            {
                behaviors.Add(behavior);
            }

            if (behaviors.Count == 0)
            {
                DeviceControl ac = PatchBiz.AgentBehaviors.DeviceControl.GetDefaultBehavior();
                AgentBehavior.SetDefaultBehaviorID(BehaviorTypeEnum.DeviceControl, ac.Guid);
                behaviors.Add(ac);
            }

            return behaviors;
        }

        /// <summary>
        /// Runs the base save and only then AfterSave, so dependent endpoint configurations are
        /// re-saved after this policy is stored.
        /// </summary>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);

            AfterSave();
        }

        /// <summary>
        /// Finds the endpoint security configurations that name this policy as trusted or untrusted
        /// device control, and calls SaveAfterPolicyModification on each of them.
        /// </summary>
        private void AfterSave()
        {
            // Nothing is refreshed when _previousExportable is null.
            if (this._previousExportable == null)
                return;

            ArrayList alDevices = PatchBiz.AgentBehaviors.EndpointSecurity.GetBehaviors();
            if (alDevices != null)
            {
                bool bFound;
                ExportableSaveState oldSaveState;
                foreach (PatchBiz.AgentBehaviors.EndpointSecurity ep in alDevices)
                {
                    bFound = false;
                    if (!string.IsNullOrEmpty(ep.TrustedDeviceControlGuid))
                    {
                        if (ep.TrustedDeviceControlGuid == this.Guid)
                            bFound = true;
                    }
                    if (!string.IsNullOrEmpty(ep.UntrustedDeviceControlGuid))
                    {
                        if (ep.UntrustedDeviceControlGuid == this.Guid)
                            bFound = true;
                    }

                    // A configuration that references this policy in both slots is still saved
                    // only once.
                    if (bFound)
                    {
                        // The save state is pushed and reset around the nested save and restored
                        // afterwards, so the surrounding save of this policy keeps its own state.
                        oldSaveState = ExportableSaveState.PushAndResetSaveState();
                        ep.SaveAfterPolicyModification(DB.db);
                        ExportableSaveState.PopSaveState(oldSaveState);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the document in this order: a header with Name, ConfigGUID and Revision; the DCM
        /// mode; Volumes with removable access, encryption, exceptions and notification;
        /// ShadowCopy; CdDvd; Devices with table, interface and advanced Excludes; and optionally
        /// Network. Any exception is logged and the method returns false.
        /// </summary>
        public override bool WriteConfigurationXML(MemoryStream streamMem, bool enableConfiguration)
        {
            try
            {
                // The document says Off when either the caller or EnableDeviceControl disables it.
                if (enableConfiguration)
                    enableConfiguration = EnableDeviceControl;

                XmlFile DevConXmlFile = new XmlFile();
                DevConXmlFile.AddDeclaration();
                XmlElement dcmConfig = DevConXmlFile.AddRootElement("Configuration");
                DevConXmlFile.AddAttribute(dcmConfig, "xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
                DevConXmlFile.AddAttribute(dcmConfig, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                DevConXmlFile.AddAttribute(dcmConfig, "Revision", Revision.ToString());

                DevConXmlFile.AddElement(dcmConfig, "Name", Name);
                DevConXmlFile.AddElement(dcmConfig, "ConfigGUID", Guid);

                XmlElement dcm = DevConXmlFile.AddElement(dcmConfig, "DCM");
                DevConXmlFile.AddAttribute(dcm, "Mode", (enableConfiguration) ? "On" : "Off");

                XmlElement volumes = DevConXmlFile.AddElement(dcmConfig, "Volumes");
                XmlElement removable = DevConXmlFile.AddElement(volumes, "Removable");
                DevConXmlFile.AddAttribute(removable, "Access", StorageAccess.ToString());
                XmlElement unknownVolumes = DevConXmlFile.AddElement(volumes, "UnknownVolumes");
                // These values are fixed and are not taken from policy fields.
                DevConXmlFile.AddAttribute(unknownVolumes, "Access", "removable_policy");
                DevConXmlFile.AddElement(volumes, "Log", "OnDeny");
                // Encryption is nested under Removable, not directly under Volumes.
                XmlElement encryption = DevConXmlFile.AddElement(removable, "Encryption");
                DevConXmlFile.AddAttribute(encryption, "MaxFileSize", EncryptionMaxFileSize.ToString());
                DevConXmlFile.AddAttribute(encryption, "Type", EncryptionType);
                DevConXmlFile.AddAttribute(encryption, "PWHint", (EncryptionPasswordHint == true) ? "true" : "false");
                // Volume exceptions go under Volumes, as siblings of Removable.
                AddDeviceExceptions(DevConXmlFile, volumes, StorageExceptions);

                if (VolumeNotify)
                {
                    XmlElement notifyUser = DevConXmlFile.AddElement(volumes, "NotifyUser", VolumeNotificationMessage);
                    DevConXmlFile.AddAttribute(notifyUser, "Type", "Dialog");
                }

                // The shadow-copy Mode is written by enum name, and UnknownVolumes is always
                // "true".
                XmlElement shadowCopy = DevConXmlFile.AddElement(dcmConfig, "ShadowCopy");
                DevConXmlFile.AddAttribute(shadowCopy, "Mode", ShadowMode.ToString());
                DevConXmlFile.AddElement(shadowCopy, "UnknownVolumes", "true");
                DevConXmlFile.AddElement(shadowCopy, "ShadowDir", ShadowCopyDir);

                // Gigabytes are converted by multiplying by 1024, so 2 becomes "2048". Megabytes
                // writes the number unchanged, and Percentage appends "%", giving "10%" for 10.
                if (ShadowCopyDirMaxSizeUnits == UnitsEnum.Gigabytes)
                    DevConXmlFile.AddElement(shadowCopy, "ShadowDirMaxSize", ((int)(ShadowCopyDirMaxSize * 1024)).ToString());
                else if (ShadowCopyDirMaxSizeUnits == UnitsEnum.Percentage)
                    DevConXmlFile.AddElement(shadowCopy, "ShadowDirMaxSize", ShadowCopyDirMaxSize.ToString() + "%");
                else
                    DevConXmlFile.AddElement(shadowCopy, "ShadowDirMaxSize", ShadowCopyDirMaxSize.ToString());

                DevConXmlFile.AddElement(shadowCopy, "ShadowDirMaxAge", ShadowCopyDirMaxAge.ToString());
                AddDeviceExceptions(DevConXmlFile, shadowCopy, ShadowCopyExceptions);

                XmlElement cdDvd = DevConXmlFile.AddElement(dcmConfig, "CdDvd");
                DevConXmlFile.AddElement(cdDvd, "Access", CdDvdAccess.ToString());
                AddDeviceExceptions(DevConXmlFile, cdDvd, DriveExceptions);

                // Devices default to allow, so only the Exclude elements below restrict anything.
                XmlElement devices = DevConXmlFile.AddElement(dcmConfig, "Devices");
                DevConXmlFile.AddAttribute(devices, "default", "allow");
                // Excludes appear in this order: fixed device types, then blocked interfaces, then
                // advanced exceptions.
                AddDeviceExclusions(DevConXmlFile, devices, DeviceTable);
                AddInterfaceExclusions(DevConXmlFile, devices, InterfaceTable);
                AddDeviceExclusions(DevConXmlFile, devices, AdvancedExceptions);

                // The same DeviceMessage is used for both the Devices and the CdDvd notification.
                if (DeviceNotify)
                {
                    XmlElement notifyUser = DevConXmlFile.AddElement(devices, "NotifyUser", DeviceMessage);
                    DevConXmlFile.AddAttribute(notifyUser, "Type", "Dialog");

                    // cdDvd was created earlier, so this NotifyUser is appended after its
                    // exceptions.
                    XmlElement notifyUser2 = DevConXmlFile.AddElement(cdDvd, "NotifyUser", DeviceMessage);
                    DevConXmlFile.AddAttribute(notifyUser2, "Type", "Dialog");
                }

                //Wireless NICs
                //NOTE: This has to happen last, to take precedence over the other device settings.
                if (BlockWirelessWhenWired)
                {
                    XmlElement network = DevConXmlFile.AddElement(dcmConfig, "Network");
                    DevConXmlFile.AddElement(network, "DenyWirelessIfWiredLan", BlockWirelessWhenWired ? "true" : "false");
                }
                else if (BlockWireless)
                    AddDeviceExclusions(DevConXmlFile, devices, GetDeviceIdentifiers(DeviceEntry.DeviceType.WirelessNIC), null);

                DevConXmlFile.Save(streamMem);

                return true;
            }
            catch (Exception ex)
            {
                RollingLog.Log("WriteHipsBehaviorXML failed: " + ex.ToString());
                string strError = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// Emits Excludes for each table entry: deny Excludes with no override for Blocked, and
        /// override "Allow" Excludes for AlwaysAllow. An entry with neither flag writes nothing.
        /// </summary>
        private void AddDeviceExclusions(XmlFile xmlFile, XmlElement xmlElement, DeviceEntry[] devices)
        {
            if (devices == null)
                return;

            foreach (DeviceEntry entry in devices)
            {
                if (entry.Blocked)
                    AddDeviceExclusions(xmlFile, xmlElement, GetDeviceIdentifiers(entry.Type), null);

                if (entry.AlwaysAllow)
                    AddDeviceExclusions(xmlFile, xmlElement, GetDeviceIdentifiers(entry.Type), AllowDenyType.Allow.ToString());
            }
        }

        /// <summary>
        /// Emits a deny Exclude for each identifier of every blocked interface; a null table writes
        /// nothing.
        /// </summary>
        private void AddInterfaceExclusions(XmlFile xmlFile, XmlElement xmlElement, InterfaceEntry[] interfaces)
        {
            if (interfaces == null)
                return;

            foreach (InterfaceEntry iface in interfaces)
            {
                if (iface.Blocked)
                    AddDeviceExclusions(xmlFile, xmlElement, GetInterfaceIdentifiers(iface.Type), null);
            }
        }

        /// <summary>
        /// Writes one Exclude per identifier that has a non-empty value, with the id taken from the
        /// lowercased DeviceIdentifier name and no exception attribute. A null access leaves out
        /// the override.
        /// </summary>
        private void AddDeviceExclusions(XmlFile xmlFile, XmlElement xmlElement, Identifier[] identifiers, string access)
        {
            if (identifiers == null)
                return;

            foreach (Identifier id in identifiers)
            {
                if (string.IsNullOrEmpty(id.Value))
                    continue;

                // For example, Identifier(Service, "usbprint") becomes an Exclude with
                // id="service" and value="usbprint".
                AddExclude(xmlFile, xmlElement, id.ID.ToString().ToLower(), id.Value, false, access);
            }
        }

        /// <summary>
        /// Writes advanced exceptions as Exclude elements marked exception="true". AddExclude
        /// lowercases Parameter, so "Hardware_ID" gives id="hardware_id".
        /// </summary>
        private void AddDeviceExclusions(XmlFile xmlFile, XmlElement xmlElement, List<DeviceException> exceptions)
        {
            if (exceptions == null)
                return;

            foreach (DeviceException exception in exceptions)
            {
                AddExclude(xmlFile, xmlElement, exception.Parameter, exception.Value, true, exception.Access);
            }
        }

        /// <summary>
        /// Writes Exception elements, not Exclude, for the volume, shadow-copy and CD/DVD sections.
        /// </summary>
        private void AddDeviceExceptions(XmlFile xmlFile, XmlElement xmlElement, List<DeviceException> exceptions)
        {
            if (exceptions == null)
                return;

            foreach (DeviceException exception in exceptions)
            {
                AddException(xmlFile, xmlElement, exception.Parameter, exception.Value, exception.Access);
            }
        }

        /// <summary>
        /// These enum overloads turn the identifier name into a lowercased id and pass it on to the
        /// string-based writers.
        /// </summary>
        private void AddException(XmlFile xmlFile, XmlElement xmlElement, DeviceIdentifier idType, string value,
            string access)
        {
            AddException(xmlFile, xmlElement, idType.ToString().ToLower(), value, access);
        }

        private void AddExclude(XmlFile xmlFile, XmlElement xmlElement, DeviceIdentifier idType, string value,
            string access)
        {
            AddExclude(xmlFile, xmlElement, idType.ToString().ToLower(), value, false, access);
        }

        private void AddExclude(XmlFile xmlFile, XmlElement xmlElement, VolumeIdentifier idType, string value,
            string access)
        {
            AddExclude(xmlFile, xmlElement, idType.ToString().ToLower(), value, false, access);
        }

        /// <summary>
        /// Writes the parameter exactly as given, unlike AddExclude. Each attribute is left out
        /// when its value is null or empty.
        /// </summary>
        private void AddException(XmlFile xmlFile, XmlElement xmlElement, string parameter, string value,
            string access)
        {
            XmlElement exception = xmlFile.AddElement(xmlElement, "Exception");
            if (!String.IsNullOrEmpty(parameter))
                xmlFile.AddAttribute(exception, "id", parameter);

            if (!String.IsNullOrEmpty(value))
                xmlFile.AddAttribute(exception, "value", value);

            if (!String.IsNullOrEmpty(access))
                xmlFile.AddAttribute(exception, "override", access);
        }

        /// <summary>
        /// Like AddException, but it emits an Exclude, lowercases the id, and can add
        /// exception="true" to mark user-defined rules.
        /// </summary>
        private void AddExclude(XmlFile xmlFile, XmlElement xmlElement, string parameter, string value,
            bool isException, string access)
        {
            XmlElement exception = xmlFile.AddElement(xmlElement, "Exclude");

            if (!String.IsNullOrEmpty(parameter))
                xmlFile.AddAttribute(exception, "id", parameter.ToLower());

            if (!String.IsNullOrEmpty(value))
                xmlFile.AddAttribute(exception, "value", value);

            if (isException)
                xmlFile.AddAttribute(exception, "exception", "true");

            if (!String.IsNullOrEmpty(access))
                xmlFile.AddAttribute(exception, "override", access);
        }

        /// <summary>
        /// Maps a device type to the identifiers that match it. Some types need several; Keyboard,
        /// for example, matches by service, class and compatible-device name. Types not listed
        /// return null, which the callers treat as nothing to write.
        /// </summary>
        private Identifier[] GetDeviceIdentifiers(DeviceEntry.DeviceType device)
        {
            switch (device)
            {
                case DeviceEntry.DeviceType.USBHub:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "usbhub")};
                    }

                case DeviceEntry.DeviceType.Printer:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "usbprint")};
                    }

                case DeviceEntry.DeviceType.Scanner:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "usbscan")};
                    }

                case DeviceEntry.DeviceType.WinMobile:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "wceusbsh"),
							new Identifier(DeviceIdentifier.Class, "wceusbs"),
							new Identifier(DeviceIdentifier.Hardware_ID, @"TCPIP\WINDOWS_MOBILE_DEVICE"),
							new Identifier(DeviceIdentifier.Compatible_Devices, "Microsoft ActiveSync")};
                    }

                case DeviceEntry.DeviceType.PalmOS:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "PalmUSBD")};
                    }

                case DeviceEntry.DeviceType.BlackBerry:
                    {
                        return new Identifier[]
							{new Identifier(DeviceIdentifier.Service, "RimUsb"),
							new Identifier(DeviceIdentifier.Vendor_ID, "0fca")};
                    }

                case DeviceEntry.DeviceType.Modem:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "modem")};
                    }

                // The comma-separated names stay in one value attribute, so a single Exclude is
                // written for the whole string.
                case DeviceEntry.DeviceType.Floppy:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "floppy,sfloppy,flpydisk")};
                    }

                case DeviceEntry.DeviceType.Keyboard:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "kbdhid"),
							new Identifier(DeviceIdentifier.Class, "keyboard"),
							new Identifier(DeviceIdentifier.Compatible_Devices, "Keyboard")};
                    }

                case DeviceEntry.DeviceType.Mouse:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "mouhid"),
							new Identifier(DeviceIdentifier.Class, "mouse"),
							new Identifier(DeviceIdentifier.Compatible_Devices, "Mouse")};
                    }

                // Uses the Custom id, so it is written as id="custom".
                case DeviceEntry.DeviceType.WirelessNIC:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Custom, "WirelessNIC")};
                    }

                case DeviceEntry.DeviceType.FPReader:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "usbdpfp"),
							new Identifier(DeviceIdentifier.Class, "Biometric")};
                    }

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Maps an interface type to its identifiers, mostly by Enumerator or Service. Bluetooth is
        /// matched both by enumerator and by class.
        /// </summary>
        private Identifier[] GetInterfaceIdentifiers(InterfaceEntry.InterfaceType device)
        {
            switch (device)
            {
                case InterfaceEntry.InterfaceType.USB:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Enumerator, "USB")};
                    }

                case InterfaceEntry.InterfaceType.Firewire:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Enumerator, "V1394,SBP2")};
                    }

                case InterfaceEntry.InterfaceType.Bluetooth:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Enumerator, "BLUETOOTH"),
							new Identifier(DeviceIdentifier.Class, "BLUETOOTH")};
                    }

                case InterfaceEntry.InterfaceType.PCMCIA:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "pcmcia")};
                    }

                case InterfaceEntry.InterfaceType.Infrared:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Class, "infrared")};
                    }

                case InterfaceEntry.InterfaceType.Serial:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "serial")};
                    }

                case InterfaceEntry.InterfaceType.Parallel:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "parallel,parport")};
                    }

                case InterfaceEntry.InterfaceType.PS2:
                    {
                        return new Identifier[] {
							new Identifier(DeviceIdentifier.Service, "I8042PRT")};
                    }

                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Imports a legacy profile. Name is set first because each reader finds its sections by
        /// appending " - " plus Name to the section title. ReadVolumeSettings runs before
        /// ReadUsbUISettings because the latter compares against the StorageAccess it sets.
        /// ReadOtherSettings runs after it so that it can re-block the fingerprint reader. The
        /// tables are rebuilt last because they hold copies of the entries the readers changed.
        /// </summary>
        public void ReadOptionsFromFile(string path)
        {
            this.Name = Path.GetFileNameWithoutExtension(path);

            ReadVolumeSettings(path);
            ReadUsbUISettings(path);
            ReadNetworkSettings(path);
            ReadPMCIASettings(path);
            ReadOtherSettings(path);
            InitializeDeviceTable();
            InitializeInterfaceTable();
        }

        //Prepare for use as Block All Devices Policy
        private void BlockUSBDevices(bool block)
        {
            // Sets every USB-related device type; the floppy and wireless entries are left
            // unchanged.
            _usbHub.Blocked = block;
            _printer.Blocked = block;
            _scanner.Blocked = block;
            _winMobile.Blocked = block;
            _palmOS.Blocked = block;
            _blackBerry.Blocked = block;
            _modem.Blocked = block;
            _keyboard.Blocked = block;
            _mouse.Blocked = block;
            _fpReader.Blocked = block;
        }

        /// <summary>
        /// Reads the USB classes and read-only sections in one pass, then reads the device message
        /// and a few keys. All USB device types start blocked, and each type whose driver service
        /// appears is unblocked; if no hub or composite-device service appears at all, everything
        /// is unblocked again. The resulting storage mode is then reconciled with StorageAccess.
        /// </summary>
        private void ReadUsbUISettings(string filePath)
        {
            VolumeAccess mode = VolumeAccess.Full;

            // Sections are matched as exact lines, such as "[usbmon Classes - Name]".
            string profileName = " - " + this.Name;
            StringBuilder defaultString = new StringBuilder(100);
            StringBuilder returnedString = new StringBuilder(100);
            int bufferSize = 100;
            bool foundSection = false;
            string inStr;
            string temp = "";
            System.Text.Encoding encoding = System.Text.Encoding.Default;
            StreamReader reader = new StreamReader(filePath, encoding);
            Hashtable usbTable = new Hashtable();

            try
            {

                // csproductPolicyFound records a hub or composite service in the section. hasNonCS
                // turns false when a known device driver is listed, and hasNonStorage turns false
                // when the storage driver is listed.
                bool csproductPolicyFound = false;
                bool hasNonCS = true;
                bool hasNonStorage = true;
                BlockUSBDevices(true);
                while ((inStr = reader.ReadLine()) != null)
                {
                    string action = AllowDenyType.Allow.ToString();
                    if (foundSection)
                    {
                        // A leading '-' turns the line into a Deny rule and is stripped before
                        // matching, so "-Class=x" and "Class=x" share one key and only the first
                        // is used.
                        if (inStr.StartsWith("-"))
                        {
                            action = AllowDenyType.Deny.ToString();
                            inStr = inStr.TrimStart('-');

                        }
                        // Each key line is handled once, with duplicates skipped through usbTable.
                        // DeviceDesc and LocationInformation values are only recorded and never
                        // become rules.
                        if (inStr.StartsWith("DeviceDesc="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            // 11 is the length of "DeviceDesc=", which leaves only the value after
                            // the equals sign.
                            temp = inStr.Substring(11);
                        }
                        else if (inStr.StartsWith("HardwareID="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            temp = inStr.Substring(11);
                            // A hardware ID becomes an advanced exception named like "Deny X",
                            // with the Hardware_ID parameter and Allow or Deny access.
                            AdvancedExceptions.Add(
                                            new DeviceException(action + " " + temp, DeviceIdentifier.Hardware_ID.ToString(),
                                            temp, action));
                        }
                        else if (inStr.StartsWith("Service="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            temp = inStr.Substring(8);

                            // Matching uses StartsWith, so any service name that begins with one
                            // of these prefixes is taken.
                            if (temp.StartsWith("usbhub") || temp.StartsWith("usbccgp") || temp.StartsWith("usbhub20"))
                                csproductPolicyFound = true;
                            else if (temp.StartsWith("rousb"))
                            {
                                // The read-only driver makes both removable storage and CD/DVD
                                // read-only.
                                mode = VolumeAccess.ReadOnly;
                                CdDvdAccess = VolumeAccess.ReadOnly;
                            }
                            else if (temp.StartsWith("encryptionusb"))
                                mode = VolumeAccess.EncryptedOnly;
                            else if (temp.StartsWith("usbprint"))
                            {
                                _printer.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("PalmUSBD"))
                            {
                                _palmOS.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("usbstor"))
                                hasNonStorage = false;
                            else if (temp.StartsWith("hidusb"))
                            {
                                _keyboard.Blocked = false;
                                _mouse.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("usbscan"))
                            {
                                _scanner.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("wceusbsh"))
                            {
                                _winMobile.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("RimUsb"))
                            {
                                _blackBerry.Blocked = false;
                                hasNonCS = false;
                            }
                            else if (temp.StartsWith("TcUsb"))
                            {
                                _fpReader.Blocked = false;
                                hasNonCS = false;
                            }
                            else
                                AdvancedExceptions.Add(
                                            new DeviceException(action + " " + temp, DeviceIdentifier.Service.ToString(),
                                            temp, action));
                        }
                        else if (inStr.StartsWith("Mfg="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            temp = inStr.Substring(4);
                            AdvancedExceptions.Add(
                                            new DeviceException(action + " " + temp, DeviceIdentifier.Vendor_ID.ToString(),
                                            temp, action));
                        }
                        else if (inStr.StartsWith("LocationInformation="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            temp = inStr.Substring(20);
                        }
                        else if (inStr.StartsWith("Class="))
                        {
                            if (usbTable.ContainsKey(inStr))
                                continue;

                            usbTable.Add(inStr, "");
                            temp = inStr.Substring(6);
                            AdvancedExceptions.Add(
                                            new DeviceException(action + " " + temp, DeviceIdentifier.Class.ToString(),
                                            temp, action));
                        }
                    }

                    // The header test runs after the line is processed, so the header itself is
                    // not parsed. The flag is never cleared, so every later line in the file is
                    // read as part of the section.
                    if (inStr == "[usbmon Classes" + profileName + "]" || inStr == "[usbmon Read-Only" + profileName +
                        "]")
                        foundSection = true;
                }

                // A section listing only usbhub leaves both flags true, so mode becomes DenyAll.
                // Adding usbstor makes hasNonStorage false, so the mode set by the service lines
                // is kept and the unlisted device types stay blocked.
                if (csproductPolicyFound && hasNonCS != false && hasNonStorage != false)
                    mode = VolumeAccess.DenyAll;
                else if (!csproductPolicyFound)
                    BlockUSBDevices(false);

                // If StorageAccess is Full and mode is ReadOnly, a USB bus-type exception with
                // ReadOnly access is added. A DenyAll mode instead blocks the USB interface, and
                // equal values add nothing.
                if (mode != this.StorageAccess)
                {
                    if (mode == VolumeAccess.DenyAll)
                        _usb.Blocked = true;
                    else
                        StorageExceptions.Add(
                            new DeviceException("USB access exception", VolumeIdentifier.Bus_Type.ToString(), "USB",
                            mode.ToString()));
                }

                reader.Close();

            }
            catch
            {
            }

            // A second pass takes the first line after the msgbox header as DeviceMessage. Without
            // that header, DeviceMessage keeps its default.
            foundSection = false;
            reader = new StreamReader(filePath, encoding);
            while ((inStr = reader.ReadLine()) != null)
            {
                if (foundSection)
                {
                    DeviceMessage = inStr;
                    break;
                }

                if (inStr == "[usbmon msgbox" + profileName + "]")
                    foundSection = true;
            }
            reader.Close();

            // Only the exact value "1" enables device notification; any other value, or a missing
            // one, leaves DeviceNotify unchanged.
            GetPrivateProfileString("usbmon params" + profileName, "ShowDeviceMessage", defaultString,
                returnedString, bufferSize, filePath);
            temp = returnedString.ToString();

            if (temp.CompareTo("1") == 0)
                DeviceNotify = true;

            // Both keys default to 0, so a missing size writes MaxFileSize 0 and a missing hint
            // turns EncryptionPasswordHint off.
            int encryptionMB = GetPrivateProfileInt("usbmon Read-Only" + profileName, "encryptionMB", 0, filePath);

            int encryptionPWHint = GetPrivateProfileInt("usbmon Read-Only" + profileName, "encryptionPWHint", 0, filePath);

            EncryptionMaxFileSize = encryptionMB;
            EncryptionPasswordHint = (encryptionPWHint == 1) ? true : false;
        }

        /// <summary>
        /// Sets StorageAccess to DenyAll only when the block-all key in the params section is "1",
        /// and only then looks for a volume message. Otherwise StorageAccess keeps its value.
        /// </summary>
        private void ReadVolumeSettings(string filePath)
        {
            StringBuilder defaultString = new StringBuilder(100);
            StringBuilder returnedString = new StringBuilder(100);
            int bufferSize = 100;
            string temp = "";
            string profileName = " - " + this.Name;
            GetPrivateProfileString("usbmon params" + profileName, FirewallConfigurationBlockAll, defaultString,
                returnedString, bufferSize, filePath);

            temp = returnedString.ToString();
            if (temp.CompareTo("1") == 0)
            {
                StorageAccess = VolumeAccess.DenyAll;
                GetPrivateProfileString("usbmon params" + profileName, "ShowVolumeMessage", defaultString, returnedString,
                    bufferSize, filePath);
                temp = returnedString.ToString();
                if (temp.CompareTo("1") == 0)
                {
                    VolumeNotify = true;

                    string inStr = "";
                    bool foundSection = false;
                    System.Text.Encoding encoding = System.Text.Encoding.Default;
                    StreamReader reader = new StreamReader(filePath, encoding);
                    while ((inStr = reader.ReadLine()) != null)
                    {
                        if (foundSection)
                        {
                            if (inStr.StartsWith("VolumeMessage="))
                            {
                                // Strips the 14-character "VolumeMessage=" prefix and then the
                                // last six characters, so "VolumeMessage=Insert key123456" gives
                                // "Insert key". The value needs at least six characters after the
                                // prefix.
                                string resultString = inStr.Substring(14, inStr.Length - 14);
                                resultString = resultString.Remove(resultString.Length - 6, 6);
                                VolumeNotificationMessage = resultString;
                                break;
                            }
                        }

                        // Only VolumeMessage lines after the params header count, and the first
                        // one found ends the scan.
                        if (inStr == "[usbmon params" + profileName + "]")
                            foundSection = true;
                    }

                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Reads the NIC blacklist section by exact line match: the Bluetooth name pattern blocks
        /// the Bluetooth interface, and the wireless type lines set the wireless flags.
        /// </summary>
        private void ReadNetworkSettings(string filePath)
        {
            bool foundSection = false;
            string inStr = "";
            string profileName = " - " + this.Name;

            System.Text.Encoding encoding = System.Text.Encoding.Default;
            StreamReader reader = new StreamReader(filePath, encoding);
            while ((inStr = reader.ReadLine()) != null)
            {
                if (foundSection)
                {

                    if (inStr.CompareTo("name=*Bluetooth*") == 0)
                    {
                        _bluetooth.Blocked = true;
                    }
                    else if (inStr.CompareTo("type=Wireless LAN") == 0)
                    {
                        BlockWireless = true;
                    }
                    else if (inStr.CompareTo("type=Wireless LAN,WiredConnectionExists=true") == 0)
                    {
                        // The wired-connection variant sets both flags, and WriteConfigurationXML
                        // then emits only the Network element, because BlockWirelessWhenWired is
                        // checked first.
                        BlockWireless = true;
                        BlockWirelessWhenWired = true;
                    }
                }

                if (inStr.Equals("[usbmon NIC Blacklist" + profileName + "]"))
                        foundSection = true;
            }
            reader.Close();
        }

        /// <summary>
        /// Any of the three class lines in the pcmcia section blocks the PCMCIA interface; other
        /// lines are ignored.
        /// </summary>
        private void ReadPMCIASettings(string filePath)
        {
            bool foundSection = false;
            string inStr = "";
            string profileName = " - " + this.Name;

            System.Text.Encoding encoding = System.Text.Encoding.Default;
            StreamReader reader = new StreamReader(filePath, encoding);
            while ((inStr = reader.ReadLine()) != null)
            {
                if (foundSection)
                {
                    switch (inStr)
                    {
                        case "Class=net":
                            _pcmcia.Blocked = true;
                            break;
                        case "Class=hdc":
                            // The hdc class also adds a Full-access volume exception for the
                            // PCMCIA bus type, with the id written as "bus_type".
                            this.StorageExceptions.Add(new DeviceException("PCMCIA access exception", "bus_type",
                                "PCMCIA", VolumeAccess.Full.ToString()));
                            _pcmcia.Blocked = true;
                            break;
                        case "Class=junk":
                            _pcmcia.Blocked = true;
                            break;
                    }
                }

                if (inStr == "[usbmon pcmcia" + profileName + "]")
                    foundSection = true;
            }

            reader.Close();
        }

        /// <summary>
        /// Matches exact lines in the "other" and read-only sections, and either blocks the
        /// matching device or interface or sets CD/DVD access.
        /// </summary>
        private void ReadOtherSettings(string filePath)
        {
            bool foundSection = false;
            string inStr = "";
            string profileName = " - " + this.Name;

            System.Text.Encoding encoding = System.Text.Encoding.Default;
            StreamReader reader = new StreamReader(filePath, encoding);
            while ((inStr = reader.ReadLine()) != null)
            {
                if (foundSection)
                {
                    switch (inStr)
                    {
                        case "Service=Modem":
                            _modem.Blocked = true;
                            break;
                        case "Class=Infrared":
                            _infrared.Blocked = true;
                            break;
                        case "Service=Serial":
                            _serial.Blocked = true;
                            break;
                        case "Service=Parport":
                            _parallel.Blocked = true;
                            break;
                        case "Service=fdc":
                            _floppy.Blocked = true;
                            break;
                        // The last matching line wins, so if both cdrom and rocddvd appear, the
                        // later one sets CdDvdAccess.
                        case "Service=cdrom":
                            CdDvdAccess = VolumeAccess.DenyAll;
                            break;
                        case "Service=rocddvd":
                            CdDvdAccess = VolumeAccess.ReadOnly;
                            break;
                        case "Class=1394":
                            _firewire.Blocked = true;
                            break;
                        // This runs after ReadUsbUISettings, so this line blocks the fingerprint
                        // reader even when the USB section unblocked it.
                        case "Service=TcUsb":
                            _fpReader.Blocked = true;
                            break;
                    }
                }

                if (inStr.Equals("[usbmon other" + profileName + "]") || inStr.Equals("[usbmon Read-Only" + profileName + "]"))
                    foundSection = true;
            }

            reader.Close();
        }

        /// <summary>
        /// Adds to configurationNames the name of every endpoint security configuration that uses
        /// this policy in either slot. The list is appended to, not cleared, and a configuration
        /// using the policy in both slots is listed once.
        /// </summary>
        public override bool IsInUse(ref List<string> configurationNames)
        {
            bool inUse = false;
            ArrayList alDevices = PatchBiz.AgentBehaviors.EndpointSecurity.GetBehaviors();
            if (alDevices != null)
            {
                foreach (PatchBiz.AgentBehaviors.EndpointSecurity ep in alDevices)
                {
                    if (!string.IsNullOrEmpty(ep.TrustedDeviceControlGuid) && ep.TrustedDeviceControlGuid == this.Guid)
                    {
                        configurationNames.Add(ep.Name);
                        inUse = true;
                    }
                    else if (!string.IsNullOrEmpty(ep.UntrustedDeviceControlGuid) && ep.UntrustedDeviceControlGuid == this.Guid)
                    {
                        configurationNames.Add(ep.Name);
                        inUse = true;
                    }
                }
            }

            return inUse;
        }
    }
}
