/*
 * Holds mobile mail-sync device records and reads an array of them back from XML. EASDeviceInfo is
 * a plain property bag whose fields start at String.Empty, DateTime.MinValue, zero or false.
 * ReadSerialized.ReadDeviceInfo fills an array of these records with XmlSerializer from a stream
 * the caller supplies. A read that fails is logged through Exporting.LogEASStatus and reported to
 * the caller as null rather than as an exception.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace PelmeVio.EASDataTypes
{
    /// <summary>
    /// EAS Device Temp Class to hold the data from the RPC query
    /// </summary>
    [Serializable, SoapType("EASDeviceInfo", "urn:OSI-SCCM")]
    public class EASDeviceInfo
    {
        /// <summary>
        /// Every field starts at a non-null default, so a record whose XML omits an element still
        /// reads back with an empty string or DateTime.MinValue. XmlSerializer builds each object
        /// with the parameterless constructor and then sets only the members it finds. A MinValue
        /// date therefore means the element was absent or itself held that value.
        /// </summary>
        private DateTime _FirstSyncTime = DateTime.MinValue;
        private DateTime _LastPolicyUpdateTime = DateTime.MinValue;
        private DateTime _LastPolicyUpdateRequestTime = DateTime.MinValue;
        private DateTime _LastSyncAttemptTime = DateTime.MinValue;
        private DateTime _LastSuccessSync = DateTime.MinValue;
        private string _LastSyncResponseStatus = String.Empty;
        /// <summary>
        /// Zero likewise stands for a missing heartbeat element, as well as a real zero.
        /// </summary>
        private int _LastPingHeartbeat = 0;
        private string _DeviceType = String.Empty;
        private string _DeviceId = String.Empty;
        private string _DeviceUserAgent = String.Empty;
        private DateTime _DeviceWipeSentTime = DateTime.MinValue;
        private DateTime _DeviceWipeRequestTime = DateTime.MinValue;
        private DateTime _DeviceWipeAckTime = DateTime.MinValue;
        private string _DeviceModel = String.Empty;
        private string _DeviceIMEI = String.Empty;
        private string _DeviceOperatorNetwork = String.Empty;
        private string _DeviceFriendlyName = String.Empty;
        private string _DeviceOS = String.Empty;
        private string _DeviceOSAgent = String.Empty;
        private string _DeviceOSLanguage = String.Empty;
        private string _DevicePhoneNumber = String.Empty;
        private string _DeviceIdentity = String.Empty;
        private string _RecoveryPassword = String.Empty;
        private string _MailboxName = String.Empty;
        private string _MailboxDisplayName = String.Empty;
        private string _MailboxIdentity = String.Empty;
        private DateTime _MailboxWhenChanged = DateTime.MinValue;
        private DateTime _MailboxWhenCreated = DateTime.MinValue;
        private string _PrimarySmtpAddress = String.Empty;
        private string _SamAccountName = String.Empty;
        private string _ServerName = String.Empty;
        private string _ActiveSyncMailboxPolicy = String.Empty;
        /// <summary>
        /// Stays false when the element is absent from the XML.
        /// </summary>
        private bool _ActiveSyncMailboxPolicyIsDefaulted = false;
        private string _ExchangeVersion = String.Empty;


        /// <summary>
        /// Each property only reads or writes its backing field, with no checks. A setter or the
        /// deserializer can therefore still store null in a string property despite the empty
        /// defaults.
        /// </summary>
        public DateTime FirstSyncTime
        {
            get { return _FirstSyncTime; }
            set { _FirstSyncTime = value; }
        }
        public DateTime LastPolicyUpdateTime
        {
            get { return _LastPolicyUpdateTime; }
            set { _LastPolicyUpdateTime = value; }
        }
        public DateTime LastPolicyUpdateRequestTime
        {
            get { return _LastPolicyUpdateRequestTime; }
            set { _LastPolicyUpdateRequestTime = value; }
        }
        public DateTime LastSyncAttemptTime
        {
            get { return _LastSyncAttemptTime; }
            set { _LastSyncAttemptTime = value; }
        }
        public DateTime LastSuccessSync
        {
            get { return _LastSuccessSync; }
            set { _LastSuccessSync = value; }
        }
        public string LastSyncResponseStatus
        {
            get { return _LastSyncResponseStatus; }
            set { _LastSyncResponseStatus = value; }
        }
        public int LastPingHeartbeat
        {
            get { return _LastPingHeartbeat; }
            set { _LastPingHeartbeat = value; }
        }
        public string DeviceType
        {
            get { return _DeviceType; }
            set { _DeviceType = value; }
        }
        public string DeviceId
        {
            get { return _DeviceId; }
            set { _DeviceId = value; }
        }
        public string DeviceUserAgent
        {
            get { return _DeviceUserAgent; }
            set { _DeviceUserAgent = value; }
        }
        public DateTime DeviceWipeSentTime
        {
            get { return _DeviceWipeSentTime; }
            set { _DeviceWipeSentTime = value; }
        }
        public DateTime DeviceWipeRequestTime
        {
            get { return _DeviceWipeRequestTime; }
            set { _DeviceWipeRequestTime = value; }
        }
        public DateTime DeviceWipeAckTime
        {
            get { return _DeviceWipeAckTime; }
            set { _DeviceWipeAckTime = value; }
        }
        public string DeviceModel
        {
            get { return _DeviceModel; }
            set { _DeviceModel = value; }
        }
        public string DeviceIMEI
        {
            get { return _DeviceIMEI; }
            set { _DeviceIMEI = value; }
        }
        public string DeviceOperatorNetwork
        {
            get { return _DeviceOperatorNetwork; }
            set { _DeviceOperatorNetwork = value; }
        }
        public string DeviceFriendlyName
        {
            get { return _DeviceFriendlyName; }
            set { _DeviceFriendlyName = value; }
        }
        public string DeviceOS
        {
            get { return _DeviceOS; }
            set { _DeviceOS = value; }
        }
        public string DeviceOSAgent
        {
            get { return _DeviceOSAgent; }
            set { _DeviceOSAgent = value; }
        }
        public string DeviceOSLanguage
        {
            get { return _DeviceOSLanguage; }
            set { _DeviceOSLanguage = value; }
        }
        public string DevicePhoneNumber
        {
            get { return _DevicePhoneNumber; }
            set { _DevicePhoneNumber = value; }
        }
        public string DeviceIdentity
        {
            get { return _DeviceIdentity; }
            set { _DeviceIdentity = value; }
        }
        public string RecoveryPassword
        {
            get { return _RecoveryPassword; }
            set { _RecoveryPassword = value; }
        }
        public string MailboxName
        {
            get { return _MailboxName; }
            set { _MailboxName = value; }
        }
        public string MailboxDisplayName
        {
            get { return _MailboxDisplayName; }
            set { _MailboxDisplayName = value; }
        }
        public string MailboxIdentity
        {
            get { return _MailboxIdentity; }
            set { _MailboxIdentity = value; }
        }
        public DateTime MailboxWhenChanged
        {
            get { return _MailboxWhenChanged; }
            set { _MailboxWhenChanged = value; }
        }
        public DateTime MailboxWhenCreated
        {
            get { return _MailboxWhenCreated; }
            set { _MailboxWhenCreated = value; }
        }
        public string PrimarySmtpAddress
        {
            get { return _PrimarySmtpAddress; }
            set { _PrimarySmtpAddress = value; }
        }
        public string SamAccountName
        {
            get { return _SamAccountName; }
            set { _SamAccountName = value; }
        }
        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName = value; }
        }
        public string ActiveSyncMailboxPolicy
        {
            get { return _ActiveSyncMailboxPolicy; }
            set { _ActiveSyncMailboxPolicy = value; }
        }
        public bool ActiveSyncMailboxPolicyIsDefaulted
        {
            get { return _ActiveSyncMailboxPolicyIsDefaulted; }
            set { _ActiveSyncMailboxPolicyIsDefaulted = value; }
        }
        public string ExchangeVersion
        {
            get { return _ExchangeVersion; }
            set { _ExchangeVersion = value; }
        }
    }
    #region De-serialize objects back from LMM bus message

    /// <summary>
    /// Turns serialized device records back into objects. A plain XmlSerializer ignores the
    /// SoapType attribute on EASDeviceInfo, and Serializable only matters to runtime formatters, so
    /// neither attribute affects this path.
    /// </summary>
    public static class ReadSerialized
    {
        /// <summary>
        /// read the xml data and return the EASDeviceInfo objects
        /// </summary>
        public static object ReadDeviceInfo(Stream filedata)
        {
            // Everything from building the serializer to the cast sits inside the try, so any
            // failure takes the logging path below.
            try
            {
                EASDeviceInfo[] deviceinfo;
                // For an array type, XmlSerializer expects by default a root element named
                // ArrayOfEASDeviceInfo, holding one EASDeviceInfo element per record. Child
                // element names must match the public property names; elements it does not
                // recognise are skipped.
                XmlSerializer xs = new XmlSerializer(typeof(EASDeviceInfo[]));
                // Reads from the stream's current position. This method never rewinds or closes
                // the stream, so disposal stays with the caller. An empty root element yields a
                // zero-length array, not null.
                deviceinfo = (EASDeviceInfo[])xs.Deserialize(filedata);
                // The array goes back typed as object, so the caller must check for null and then
                // cast to EASDeviceInfo[].
                return (deviceinfo);
            }
            catch (Exception ex)
            {
                // Any failure ends here and is logged as a warning, with UNKNOWN in place of the
                // device details because no record was read. Failures include malformed XML, a
                // wrong root element, a null or empty stream, and a date value not in XML date
                // format.
                Exporting.LogEASStatus("UNKNOWN", "Warning", "105", "EASDeviceInfo Sample Extraction error: " + ex.Message, "UNKNOWN", "UNKNOWN", "SYSTEMNFO");
                // Null is the only failure signal the caller gets; the exception is not rethrown,
                // so its type and stack are lost apart from the logged message.
                return (null);
            }
        }
    }
    #endregion
}
