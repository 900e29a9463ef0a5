/*
 * Turns the pending policy changes stored for one device into a list of queued iOS MDM commands.
 * The public entry point loads the device and its DevicePolicyUpdateInfo through DataAccess. It
 * then emits profile removals, provisioning profile installs and configuration profile installs,
 * each built by a private generator that returns null on failure so the entry point can skip it.
 * Each configuration profile's stored payload blobs are deserialized, have blank account user
 * names filled from the device's UserId, and are normalized and wrapped in one general payload,
 * which may be signed, or signed and encrypted, with certificates from the local machine's
 * personal store. Whenever at least one change command is produced, profile list and provisioning
 * profile list inventory requests are appended.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandQueueAccess;
using NLog;
using SolraNor;
using PlatformDataAccess;
using MasterEditor.Web;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using AdvancedPayload = MasterEditor.Web.AdvancedPayload;
using CalDAVPayload = MasterEditor.Web.CalDAVPayload;
using CardDAVPayload = MasterEditor.Web.CardDAVPayload;
using EASPayload = MasterEditor.Web.EASPayload;
using EmailPayload = MasterEditor.Web.EmailPayload;
using LDAPPayload = MasterEditor.Web.LDAPPayload;
using SCEPPayload = MasterEditor.Web.SCEPPayload;
using PasscodePayload = MasterEditor.Web.PasscodePayload;
using VPNPayload = MasterEditor.Web.VPNPayload;
using WebClipsPayload = MasterEditor.Web.WebClipsPayload;

namespace Selmelin.MDM.Service
{
    /// <summary>
    /// Holds no state between calls apart from the two properties. Every generator logs its own
    /// failures and returns null instead of throwing, so one bad profile does not stop the commands
    /// for the others.
    /// </summary>
    class ProfileEvaluation
    {
        /// <summary>
        /// May stay null: the Log and LogException helpers at the bottom check it and then log
        /// nothing.
        /// </summary>
        public NLog.Logger Logger { get; set; }
        /// <summary>
        /// Source of device records, pending policy updates and the ProvisioningProfiles lookup
        /// keyed by profile UUID. The constructor does not set it, so callers must assign it before
        /// calling either CreateProfileCommandsForDevice overload.
        /// </summary>
        public PlatformDataAccess.PlatformDataAccessClass DataAccess { get; set; }

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="logger"></param>
        public ProfileEvaluation(Logger logger)
        {
            Logger = logger;
        }

        #region Profile Check Methods

        /// <summary>
        /// Generate the commands to install the profile on a specific device.
        /// </summary>
        /// <param name="udid"></param>
        /// <returns></returns>
        public List<iOSCommand> CreateProfileCommandsForDevice(string udid)
        {
            DeviceInfo dInfo = null;
            List<iOSCommand> commands = new List<iOSCommand>();
            // Any failure here is swallowed without logging, including a DataAccess that was never
            // assigned. Callers therefore cannot tell a lookup error from a device with nothing
            // pending: both give an empty list.
            try
            {
                dInfo = DataAccess.GetDeviceByUdId(udid);
                // An unknown udid leaves the list empty rather than throwing.
                if (dInfo != null)
                {
                    commands = CreateProfileCommandsForDevice(dInfo);
                }
            }
            catch
            {
            }

            return commands;
        }

        /// <summary>
        /// Generate the commands to install the profile on a specific device.
        /// </summary>
        /// <param name="dInfo"></param>
        /// <returns></returns>
        public List<iOSCommand> CreateProfileCommandsForDevice(DeviceInfo dInfo)
        {
            // The list is created before the try so that, if a later step throws, the catch logs
            // it and the commands already added are still returned. For example, a failure after
            // the removals were built still returns those removals.
            List<iOSCommand> commands = new List<iOSCommand>();
            Log(LogLevel.Debug, "In CreateProfileCommandsForDevice.");

            try
            {
                #region get profiles that need commands generated
                // Get Profiles to be installed.
                DevicePolicyUpdateInfo dpInfo = DataAccess.GetDevicePolicyUpdates(dInfo);
                // Reads the count of every change list, so a null dpInfo or a null list throws
                // here and the method returns an empty list through the catch below.
                Log(LogLevel.Trace, "    dpInfo: DeviceId[{0}], Sign[{1}], Encrypt[{2}], ProfileInstalls[{3}], ProfileRemovals[{4}], ProvisioningProfileInstalls[{5}], ProvisioningProfileRemovals[{6}] ",
                    dpInfo.DeviceId, dpInfo.Sign, dpInfo.Encrypt, dpInfo.ProfileInstalls.Count, dpInfo.ProfileRemovals.Count, dpInfo.ProvisioningProfileInstalls.Count, dpInfo.ProvisioningProfileRemovals.Count);
                #endregion get profiles that need commands generated

                #region removals
                // Removal commands go into the list before any install. Each removal is keyed by
                // ProfileIdentifier; ProfileUUID only appears in the log line. A null from the
                // generator just drops that one removal.
                foreach (ProfileInfo pInfoRemove in dpInfo.ProfileRemovals)
                {
                    iOSCommand command = GenerateRemoveProfileCommand(dInfo.Udid, pInfoRemove.ProfileIdentifier);
                    if (command != null)
                    {
                        Log(LogLevel.Trace, "    Add ProfileInventory to Removal: {0} : {1} : {2}", dInfo.Udid, pInfoRemove.ProfileDisplayName, pInfoRemove.ProfileUUID);
                        commands.Add(command);
                    }
                }

                foreach (string profileUUID in dpInfo.ProvisioningProfileRemovals)
                {
                    var command = GenerateRemoveProvisionProfile(dInfo.Udid, profileUUID);
                    if (command != null)
                    {
                        commands.Add(command);
                    }
                }

                // Provisioning profile installs are resolved by UUID against
                // DataAccess.ProvisioningProfiles. A UUID missing from that lookup is skipped
                // silently, with no log entry.
                foreach (string profileUUID in dpInfo.ProvisioningProfileInstalls)
                {
                    ProfilePayload pp = null;
                    if (DataAccess.ProvisioningProfiles.TryGetValue(profileUUID, out pp))
                    {
                        var command = GenerateInstallProvisionProfile(dInfo.Udid, pp);
                        if (command != null)
                        {
                            commands.Add(command);
                        }
                    }
                }
                #endregion removals

                #region installs
                // dpInfo, not dInfo, is handed to the install generator. The Udid stamped on each
                // install command and the UserId used to fill blank account names therefore come
                // from dpInfo.
                foreach (ProfileInfo pInfoInstall in dpInfo.ProfileInstalls)
                {
                    iOSCommand command = GenerateInstallProfileCommand(dpInfo, pInfoInstall);
                    if (command != null)
                    {
                        Log(LogLevel.Trace, "  Add ProfileConfig to Install: {0} : {1} : {2}", dInfo.Udid, pInfoInstall.ProfileDisplayName, pInfoInstall.ProfileUUID);
                        commands.Add(command);
                    }
                }
                #endregion

                #region Get Inventories

                // Inventory requests are appended last, and only when at least one change command
                // was produced. A device with no pending changes therefore gets an empty list and
                // no inventory requests.
                if (commands.Count > 0)
                {
                    var command = CreatePROFILELISTInventoryCommandForDevice(dInfo.Udid);
                    if (command != null)
                    {
                        Log(LogLevel.Trace, "    Add Get Inventory ProfileListCommand: {0}", dInfo.Udid);
                        commands.Add(command);
                    }

                    command = CreatePROVISIONINGPROFILELISTInventoryCommandForDevice(dInfo.Udid);
                    if (command != null)
                    {
                        Log(LogLevel.Trace, "    Add Get Inventory ProvisioningProfileListCommand: {0}", dInfo.Udid);
                        commands.Add(command);
                    }
                }

                #endregion
            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "CreateProfileCommandsForDevice: encountered an exception.", exc);
            }


            // Commands are in the list in this order: removals, provisioning profile installs,
            // profile installs, inventory requests. Each command also carries its own Priority
            // value.
            return commands;
        }

        #endregion

        #region private methods

        #region Create Profile Commands
        /// <summary>
        /// Builds a RemoveProfile command from the profile identifier alone. The iOSCommand is
        /// created before the try and replaced by null on failure, so the caller's null check is
        /// what drops a failed removal. CommandId reuses the builder's CommandUUID, so the queue
        /// entry carries the same id that the builder generated.
        /// </summary>
        private iOSCommand GenerateRemoveProfileCommand(string udid, string identifier)
        {
            Log(LogLevel.Debug, "In GenerateRemoveProfileCommand {0} : {1}.", udid, identifier);

            iOSCommand command = new iOSCommand();
            try
            {
                EvdeVio.Command.RemoveProfileCommand command1 = new EvdeVio.Command.RemoveProfileCommand();
                command1.Identifier = identifier;
                
                command.CommandId = command1.CommandUUID;
                command.Command = command1.GetXmlString();
                command.DeviceId = udid;
                command.CommandType = Properties.Resources.CmdType_Policy;
                command.CommandSubType = Properties.Resources.CmdSubType_RemoveProfile;
                command.Priority = (int)Enums.CommandPriorityLevel.RemovePayloads;
                
            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "GenerateRemoveProfileCommand: encountered an exception.", exc);
                command = null;
            }

            return command;
        }


        /// <summary>
        /// Returns one InstallProfile command, or null for no command. Null comes back when no
        /// payload converts, when a required certificate is missing or when signing fails.
        /// Otherwise the command's priority depends on whether the profile is signed.
        /// </summary>
        private iOSCommand GenerateInstallProfileCommand(DeviceInfo dInfo, ProfileInfo profile)
        {
            Log(LogLevel.Debug, "In GenerateInstallProfileCommand: {0} : {1} : {2}", dInfo.Udid, profile.ProfileDisplayName, profile.ProfileIdentifier);

            iOSCommand command = null;
            // Default priority; it is raised to SecureInstallProfiles only on the signed path
            // below.
            int priority = (int)Enums.CommandPriorityLevel.InstallProfiles;

            try
            {
                EvdeVio.Command.InstallProfileCommand command1 = new EvdeVio.Command.InstallProfileCommand();

                // General Payload
                GeneralPayload generalProfile = new GeneralPayload();
                // The general payload takes its UUID, identifier and display text straight from
                // the ProfileInfo. The payloads converted below are nested inside it.
                generalProfile.PayloadUUID = profile.ProfileUUID;
                generalProfile.PayloadIdentifier = profile.ProfileIdentifier;
                generalProfile.PayloadDisplayName = profile.ProfileDisplayName;
                generalProfile.PayloadDescription = profile.ProfileDescription;
                generalProfile.PayloadOrganization = profile.ProfileOrganization;
                // RemovalDisallowed takes precedence over a removal passcode. A profile with both
                // flags set gets DisallowRemoval, and its Passcode is not copied.
                if (profile.RemovalDisallowed)
                {
                    generalProfile.PayloadRemoval = GeneralPayload.RemovalPolicy.DisallowRemoval;
                }
                else if (profile.HasRemovalPasscode)
                {
                    generalProfile.PayloadRemoval = GeneralPayload.RemovalPolicy.RemovalPasscodeAccepted;
                    generalProfile.RemovalPassword = profile.Passcode;
                }
                else
                {
                    generalProfile.PayloadRemoval = GeneralPayload.RemovalPolicy.AlwaysAllowRemoval;
                }

                // Counts only payloads that converted to non-null. A profile whose payloads all
                // fail, or all have unknown types, yields no command instead of an empty profile.
                int countPayload = 0;
                foreach (ProfilePayload payload in profile.Payloads)
                {
                    // Each payload has its own try, so one failed conversion is logged and skipped
                    // while the remaining payloads are still added.
                    try
                    {
                        SolraNor.BasicPayload convertedPayload = ConvertContentDetail(payload, dInfo);
                        if (convertedPayload != null)
                        {
                            Log(LogLevel.Debug, "adding payload for " + payload.PayloadType);
                            generalProfile.AddPayload(convertedPayload);
                            countPayload++;
                        }
                        else
                        {
                            Log(LogLevel.Debug, "payload is null after convertcontentdetail for " + payload.PayloadType);
                        }
                    }
                    catch (Exception exc)
                    {
                        LogException(LogLevel.Error, "GenerateInstallProfileCommand: encountered an exception.", exc);
                    }
                }

                Log(LogLevel.Trace, "        Profile UUID:Identifier {0} : {1}", generalProfile.PayloadUUID, generalProfile.PayloadIdentifier);


                if (countPayload > 0)
                {
                    Log(LogLevel.Trace, "Count: {0}", countPayload);

                    // Cleared by any signing or encryption failure. The command is then never
                    // built and null is returned, so a profile marked Signed is never sent without
                    // its signature.
                    bool addCommand = true;
                    if (profile.Signed)
                    {
                        priority = (int)Enums.CommandPriorityLevel.SecureInstallProfiles;
                        X509Store certStore = null;
                        try
                        {
                            // Certificates are looked up in the local machine's personal (My)
                            // store, opened read-only.
                            certStore = new X509Store(StoreName.My, StoreLocation.LocalMachine);
                            certStore.Open(OpenFlags.ReadOnly);

                            // validOnly is false, so certificates match by thumbprint even when
                            // they are expired or do not chain to a trusted root. Only matches
                            // that also carry a private key are kept for signing.
                            X509Certificate2Collection matchList = certStore.Certificates.Find(X509FindType.FindByThumbprint, profile.SigningCertThumbPrint, false);
                            X509Certificate2Collection pfxCertificateCollection = new X509Certificate2Collection();
                            foreach (X509Certificate2 cert in matchList)
                            {
                                if (cert != null && cert.HasPrivateKey)
                                {
                                    pfxCertificateCollection.Add(cert);
                                }
                            }

                            if (pfxCertificateCollection.Count > 0)
                            {
                                // Duplicate thumbprint matches are not an error. The first
                                // key-bearing match is used and a warning is logged.
                                if (pfxCertificateCollection.Count > 1)
                                {
                                    Log(LogLevel.Warn, "Multiple certificates found for signing cert w/thumbprint {0} using the first one", profile.SigningCertThumbPrint);
                                }
                                var signingCert = pfxCertificateCollection[0];

                                // Encryption is only reached on the signed path. An unsigned
                                // profile goes through SetProfile below, whatever IsEncrypted
                                // says.
                                if (profile.IsEncrypted)
                                {
                                    // Encryption required...
                                    X509Certificate2Collection encryptionCertificateCollection = certStore.Certificates.Find(X509FindType.FindByThumbprint, profile.EncryptionCertThumbPrint, false);
                                    // The encryption lookup above uses the same store and
                                    // thumbprint search but no private-key filter, so any match is
                                    // enough.
                                    if (encryptionCertificateCollection.Count > 0)
                                    {
                                        if (encryptionCertificateCollection.Count > 1)
                                        {
                                            Log(LogLevel.Warn, "Multiple certificates found for encyption cert w/thumbprint {0} using the first one", profile.EncryptionCertThumbPrint);
                                        }
                                        var encyptionCert = encryptionCertificateCollection[0];

                                        Log(LogLevel.Trace, "Signing and Encrypting profile {0}.", profile.ProfileIdentifier);
                                        // An encrypted profile is always signed as well. The
                                        // encryption certificate is passed first and the signing
                                        // certificate second.
                                        command1.SetEncryptedProfile(generalProfile, encyptionCert, signingCert);
                                    }
                                    else
                                    {
                                        addCommand = false;
                                        Log(LogLevel.Error, "Error finding encryption cert in certificate store!  Profile {0} cannot be encrypted and thus won't be sent to the device.", profile.ProfileIdentifier);
                                    }
                                }
                                else
                                {
                                    Log(LogLevel.Trace, "Signing profile {0}.", profile.ProfileIdentifier);
                                    command1.SetSignedProfile(generalProfile, signingCert);
                                }
                            }
                            else
                            {
                                addCommand = false;
                                Log(LogLevel.Error, "Error finding signing cert in certificate store!  Profile {0} cannot be signed and thus won't be sent to the device.", profile.ProfileIdentifier);
                            }
                        }
                        catch (Exception esigning)
                        {
                            // Any exception from the store or from signing drops the command. Only
                            // the message and stack trace are logged.
                            addCommand = false;
                            Log(LogLevel.Error, "Error signing or encrypting command for {0}. Message: {1} StackTrace: {2}",
                                                                    profile.ProfileIdentifier, esigning.Message, esigning.StackTrace.ToString());
                        }
                        finally
                        {
                            if (certStore != null)
                            {
                                certStore.Close();
                            }
                        }
                    }
                    else
                    {
                        // Unsigned profiles keep the normal install priority and are set on the
                        // builder without signing or encryption.
                        priority = (int)Enums.CommandPriorityLevel.InstallProfiles;
                        Log(LogLevel.Trace, "Profile {0} not signed.", profile.ProfileIdentifier);
                        command1.SetProfile(generalProfile);
                    }

                    // The iOSCommand is only created here, after the profile has been set on the
                    // builder, so its XML already holds the signed, encrypted or plain profile.
                    if (addCommand)
                    {
                        command = new iOSCommand();
                        command.DeviceId = dInfo.Udid;
                        command.CommandType = Properties.Resources.CmdType_Policy;
                        command.CommandSubType = Properties.Resources.CmdSubType_InstallProfile;
                        command.Priority = priority;
                        command.CommandId = command1.CommandUUID;
                        command.Command = command1.GetXmlString();
                    }
                }


            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "GenerateInstallProfileCommand: encountered an exception.", exc);
                command = null;
            }

            return command;
        }

        /// <summary>
        /// Turns one stored payload into a builder payload, or returns null for an unknown
        /// PayloadType or any failure. PayloadBlob is deserialized with DataContractSerializer into
        /// the type matching PayloadType, and blank account user names are filled from
        /// dInfo.UserId. The result then goes through OSIiOsPayloadNormalizer, and the stored
        /// PayloadIdentifier is copied onto the converted object.
        /// </summary>
        private SolraNor.BasicPayload ConvertContentDetail(ProfilePayload payload, DeviceInfo dInfo)
        {
            // Get concrete payload objects by payload type
            SolraNor.BasicPayload convertedPayload = null;
            try
            {
                Log(LogLevel.Debug, 
                    payload.PayloadIdentifier + " : " + 
                    payload.PayloadType + " : " + 
                    payload.PayloadUUID);

                // The blob string is written through a StreamWriter, which uses UTF-8 by default.
                // It is flushed so the bytes are in the stream before reading.
                MemoryStream stream = new MemoryStream();
                StreamWriter blobWriter = new StreamWriter(stream);
                blobWriter.Write(payload.PayloadBlob);
                blobWriter.Flush();
                // Rewinds to the start. Without this, ReadObject would begin at the end of what
                // was just written.
                stream.Position = 0;


                // PayloadType is matched exactly and case-sensitively. Anything not listed falls
                // to default and returns null, which the caller logs and skips.
                switch (payload.PayloadType)
                {
                    case "com.apple.apn.managed":
                        DataContractSerializer s2 = new DataContractSerializer(typeof(AdvancedPayload));
                        AdvancedPayload mdmPayload = (AdvancedPayload)s2.ReadObject(stream);
                        SolraNor.AdvancedPayload convertedpayload2 = OSIiOsPayloadNormalizer.ConvertAdvanced(mdmPayload);
                        // Every case copies the stored PayloadIdentifier onto the converted
                        // payload after normalizing. The identifier in the sent profile therefore
                        // matches the stored one, whatever the normalizer set.
                        convertedpayload2.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedpayload2;
                        break;

                    case "com.apple.caldav.account":
                        DataContractSerializer s5 = new DataContractSerializer(typeof(CalDAVPayload));
                        CalDAVPayload mdmCalDavPayload = (CalDAVPayload)s5.ReadObject(stream);

                        // if username wasn't specified use basic username
                        if (String.IsNullOrEmpty(mdmCalDavPayload.CalDAVUsername.Value))
                        {
                            // IsNullOrEmpty treats a null value as blank, so a missing CalDAV name
                            // also gets the UserId. A non-empty name is kept as given.
                            mdmCalDavPayload.CalDAVUsername.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for CalDav profile CalDAVUsername for device {1}", mdmCalDavPayload.CalDAVUsername, dInfo.Udid);
                        }

                        SolraNor.CalDAVPayload convertedPayloadCalDav = OSIiOsPayloadNormalizer.ConvertCalDAV(mdmCalDavPayload);
                        convertedPayloadCalDav.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedPayloadCalDav;
                        break;

                    case "com.apple.carddav.account":
                        DataContractSerializer s6 = new DataContractSerializer(typeof(CardDAVPayload));
                        CardDAVPayload mdmCardDavPayload = (CardDAVPayload)s6.ReadObject(stream);

                        // if username wasn't specified use basic username
                        if (String.IsNullOrEmpty(mdmCardDavPayload.CardDAVUsername.Value))
                        {
                            mdmCardDavPayload.CardDAVUsername.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for CardDav profile CardDAVUsername for device {1}", mdmCardDavPayload.CardDAVUsername, dInfo.Udid);
                        }

                        SolraNor.CardDAVPayload convertedCardDavPayload = OSIiOsPayloadNormalizer.ConvertCardDAV(mdmCardDavPayload);
                        convertedCardDavPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedCardDavPayload;
                        break;

                    // All four certificate payload types share one stored shape and one converter,
                    // ConvertCertificates.
                    case "com.apple.security.pkcs1":
                    case "com.apple.security.pkcs12":
                    case "com.apple.security.root":
                    case "com.apple.security.unknown":
                        DataContractSerializer s8 = new DataContractSerializer(typeof(CredentialsPayload));
                        CredentialsPayload mdmCredPayload = (CredentialsPayload)s8.ReadObject(stream);
                        SolraNor.CertificatePayload convertedCertPayload = OSIiOsPayloadNormalizer.ConvertCertificates(mdmCredPayload);
                        convertedCertPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedCertPayload;
                        break;

                    case "com.apple.eas.account":
                        DataContractSerializer s9 = new DataContractSerializer(typeof(EASPayload));
                        EASPayload mdmEASPayload = (EASPayload)s9.ReadObject(stream);

                        // if username wasn't specified use basic username
                        if (String.IsNullOrEmpty(mdmEASPayload.UserName.Value) || mdmEASPayload.UserName.Value == "\\")
                        {
                            // A bare backslash is treated like a blank name and replaced by UserId
                            // alone, with no domain prefix.
                            mdmEASPayload.UserName.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for EAS profile UserName for device {1}", mdmEASPayload.UserName, dInfo.Udid);
                        }
                        else if (mdmEASPayload.UserName.Value.EndsWith("\\"))
                        {
                            mdmEASPayload.UserName.Value = mdmEASPayload.UserName.Value + dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for EAS profile UserName for device {1}", mdmEASPayload.UserName, dInfo.Udid);
                        }

                        SolraNor.EASPayload convertedEasPayload = OSIiOsPayloadNormalizer.ConvertEAS(mdmEASPayload);
                        convertedEasPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedEasPayload;
                        break;

                    case "com.apple.mail.managed":
                        DataContractSerializer s10 = new DataContractSerializer(typeof(EmailPayload));
                        EmailPayload mdmEmailPayload = (EmailPayload)s10.ReadObject(stream);

                        // if username wasn't specified use basic username
                        if (!mdmEmailPayload.EmailAddress.Value.Contains("@"))
                        {
                            // just a domain was sent, need to add the username.
                            mdmEmailPayload.EmailAddress.Value = String.Format("{0}@{1}", dInfo.UserId, mdmEmailPayload.EmailAddress.Value);
                            mdmEmailPayload.IncomingMailServerUsername.Value = dInfo.UserId;
                            mdmEmailPayload.OutgoingMailServerUsername.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for Email profile EmailAddress for device {1}", mdmEmailPayload.EmailAddress, dInfo.Udid);
                        }

                        SolraNor.EmailPayload convertedEmailPayload = OSIiOsPayloadNormalizer.ConvertEmail(mdmEmailPayload);
                        convertedEmailPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedEmailPayload;
                        break;

                    case "com.apple.ldap.account":
                        DataContractSerializer s11 = new DataContractSerializer(typeof(LDAPPayload));
                        LDAPPayload mdmLDAPPayload = (LDAPPayload)s11.ReadObject(stream);
                        // if username wasn't specified use basic username
                        if (String.IsNullOrEmpty(mdmLDAPPayload.LDAPAccountUsername.Value))
                        {
                            mdmLDAPPayload.LDAPAccountUsername.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for LDAP profile LDAPAccountUsername for device {1}", mdmLDAPPayload.LDAPAccountUsername, dInfo.Udid);
                        }
                        SolraNor.LDAPPayload convertedLdapPayload = OSIiOsPayloadNormalizer.ConvertLDAP(mdmLDAPPayload);
                        convertedLdapPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedLdapPayload;
                        break;

                    case "com.apple.applicationaccess":
                        DataContractSerializer s13 = new DataContractSerializer(typeof(RestrictionsPayload));
                        RestrictionsPayload mdmRestrictionPayload = (RestrictionsPayload)s13.ReadObject(stream);
                        SolraNor.RestrictionPayload convertedRestrictionPayload = OSIiOsPayloadNormalizer.ConvertRestrictions(mdmRestrictionPayload);
                        convertedRestrictionPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedRestrictionPayload;
                        break;

                    case "com.apple.security.scep":
                        DataContractSerializer s14 = new DataContractSerializer(typeof(SCEPPayload));
                        SCEPPayload mdmSCEPPayload = (SCEPPayload)s14.ReadObject(stream);
                        SolraNor.SCEPPayload convertedscepPayload = OSIiOsPayloadNormalizer.ConvertSCEP(mdmSCEPPayload);
                        convertedscepPayload.GetSCEPSettingsPayload();
                        convertedscepPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedscepPayload;
                        break;

                    case "com.apple.passcode.managed":
                        DataContractSerializer s15 = new DataContractSerializer(typeof(PasscodePayload));
                        PasscodePayload mdmpasscodePayload = (PasscodePayload)s15.ReadObject(stream);
                        SolraNor.PasscodePayload convertedpasscodePayload = OSIiOsPayloadNormalizer.ConvertPasscode(mdmpasscodePayload);
                        convertedpasscodePayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedpasscodePayload;
                        break;

                    case "com.apple.subscribedcalendar.account":
                        DataContractSerializer s16 = new DataContractSerializer(typeof(SubscribedCalsPayload));
                        SubscribedCalsPayload mdmSubCalsPayload = (SubscribedCalsPayload)s16.ReadObject(stream);

                        // if username wasn't specified use basic username
                        if (String.IsNullOrEmpty(mdmSubCalsPayload.SubCalAccountUsername.Value))
                        {
                            mdmSubCalsPayload.SubCalAccountUsername.Value = dInfo.UserId;
                            Log(LogLevel.Debug, "Using user {0} for SubscribedCalendars profile SubCalAccountUsername for device {1}", mdmSubCalsPayload.SubCalAccountUsername, dInfo.Udid);
                        }

                        SolraNor.SubscribedCalendarPayload convertedSubscribedCalendars = OSIiOsPayloadNormalizer.ConvertSubscribedCalendars(mdmSubCalsPayload);
                        convertedSubscribedCalendars.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedSubscribedCalendars;
                        break;

                    case "com.apple.vpn.managed":
                        DataContractSerializer s17 = new DataContractSerializer(typeof(VPNPayload));
                        VPNPayload mdmVPNPayload = (VPNPayload)s17.ReadObject(stream);
                        SolraNor.VPNPayload convertedVPNPayload = OSIiOsPayloadNormalizer.ConvertVPN(mdmVPNPayload);
                        convertedVPNPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedVPNPayload;
                        break;

                    case "com.apple.webClip.managed":
                        DataContractSerializer s18 = new DataContractSerializer(typeof(WebClipsPayload));
                        WebClipsPayload mdmWebClipPayload = (WebClipsPayload)s18.ReadObject(stream);
                        SolraNor.WebClipsPayload convertedWebClipPayload = OSIiOsPayloadNormalizer.ConvertWebClips(mdmWebClipPayload);
                        convertedWebClipPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedWebClipPayload;
                        break;

                    case "com.apple.wifi.managed":
                        DataContractSerializer s19 = new DataContractSerializer(typeof(WifiPayload));
                        WifiPayload mdmWifiPayload = (WifiPayload)s19.ReadObject(stream);
                        SolraNor.WiFiPayload convertedWifiPayload = OSIiOsPayloadNormalizer.ConvertWifi(mdmWifiPayload);
                        convertedWifiPayload.PayloadIdentifier = payload.PayloadIdentifier;
                        convertedPayload = convertedWifiPayload;
                        break;

                    // Leaves the result null for this type. Only a warning is logged here, and the
                    // caller logs it again at Debug.
                    default:
                        Log(LogLevel.Warn, "Unknown PayloadType: {0} : {1}", payload.PayloadType, payload.PayloadUUID);
                        break;
                }
            }
            catch (Exception exc)
            {
                // Deserialization and normalization errors land here and are logged with the
                // payload's identifier and UUID. The method then returns null, so the caller skips
                // this payload.
                LogException(LogLevel.Error, "GenerateInstallProfileCommand: encountered an exception on a profile. (" + payload.PayloadIdentifier + ":" + payload.PayloadUUID + ")", exc);
            }

            return convertedPayload;
        }


        private iOSCommand GenerateRemoveProvisionProfile(string udid, string profileUUID)
        {
            Log(LogLevel.Debug, "In GenerateRemoveProvisionProfile {0}.", profileUUID);
            iOSCommand command = null;
            try
            {
                EvdeVio.Command.RemoveProvisioningProfileCommand command1 = new EvdeVio.Command.RemoveProvisioningProfileCommand();
                command1.UUID = profileUUID;
                command = new iOSCommand();
                command.Command = command1.GetXmlString();
                command.CommandId = command1.CommandUUID;
                command.DeviceId = udid;
                command.CommandType = Properties.Resources.CmdType_Policy;
                command.CommandSubType = Properties.Resources.CmdSubType_RemoveProvisionProfile;
                command.Priority = (int)Enums.CommandPriorityLevel.RemovePushProvisionProfiles;
            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "GenerateRemoveProvisionProfile: encountered an exception.", exc);
                command = null;
            }

            return command;
        }

        /// <summary>
        /// Wraps a provisioning profile's raw file contents in an InstallProvisioningProfile
        /// command. It is queued at the InstallCorporateApps priority rather than a profile
        /// priority. It returns null on any failure, so the caller skips it.
        /// </summary>
        private iOSCommand GenerateInstallProvisionProfile(string udid, ProfilePayload pp)
        {
            Log(LogLevel.Debug, "In GenerateInstallProvisionProfile {0}.", pp.PayloadUUID);
            iOSCommand command = null;
            try
            {
                Log(LogLevel.Debug, pp.PayloadDisplayName + " : " + pp.PayloadUUID);

                EvdeVio.Command.InstallProvisioningProfileCommand command1 = new EvdeVio.Command.InstallProvisioningProfileCommand();
                command1.SetProvisioningProfile(pp.ProvisioningProfileFileContents);

                command = new iOSCommand();
                command.DeviceId = udid;
                command.CommandType = Properties.Resources.CmdType_Policy;
                command.CommandSubType = Properties.Resources.CmdSubType_InstallProvisionProfile;
                command.Priority = (int)Enums.CommandPriorityLevel.InstallCorporateApps;
                command.CommandId = command1.CommandUUID;
                command.Command = command1.GetXmlString();
            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "GenerateInstallProvisionProfile: encountered an exception.", exc);
                command = null;
            }

            return command;
        }




        /// <summary>
        /// Requests the device's installed profile list. CommandType is PostPolicyInventory rather
        /// than Policy, which keeps it apart from the change commands it follows. The command
        /// object exists before the try but is nulled on failure, so the caller's null check drops
        /// it.
        /// </summary>
        private iOSCommand CreatePROFILELISTInventoryCommandForDevice(string udid)
        {
            iOSCommand command = new iOSCommand();
            try
            {
                command.DeviceId = udid;
                command.CommandType = Properties.Resources.CmdType_PostPolicyInventory;
                command.CommandSubType = Properties.Resources.CmdSubType_ProfileList;
                command.Priority = (int)Enums.CommandPriorityLevel.InventoryDataProfiles;

                EvdeVio.Command.ProfileListCommand command1 = new EvdeVio.Command.ProfileListCommand();
                command.CommandId = command1.CommandUUID;
                command.Command = command1.GetXmlString();

            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "CreatePROFILELISTInventoryCommandForDevice: encountered an exception.", exc);
                command = null;
            }

            return command;
        }

        /// <summary>
        /// Works like the profile list request but for provisioning profiles, with its own subtype
        /// and inventory priority.
        /// </summary>
        private iOSCommand CreatePROVISIONINGPROFILELISTInventoryCommandForDevice(string udid)
        {
            iOSCommand command = new iOSCommand();
            try
            {
                command.DeviceId = udid;
                command.CommandType = Properties.Resources.CmdType_PostPolicyInventory;
                command.CommandSubType = Properties.Resources.CmdSubType_ProvisioningProfileList;
                command.Priority = (int)Enums.CommandPriorityLevel.InventoryDataProvProfiles;

                EvdeVio.Command.ProvisioningProfileListCommand command1 = new EvdeVio.Command.ProvisioningProfileListCommand();
                command.CommandId = command1.CommandUUID;
                command.Command = command1.GetXmlString();

            }
            catch (Exception exc)
            {
                LogException(LogLevel.Error, "CreatePROVISIONINGPROFILELISTInventoryCommandForDevice: encountered an exception.", exc);
                command = null;
            }

            return command;
        }
        #endregion

        #region Logging methods
        /// <summary>
        /// Passes message and args straight to NLog, so args fill {0}-style placeholders. With no
        /// Logger assigned, every call does nothing.
        /// </summary>
        private void Log(NLog.LogLevel level, string message, params object[] args)
        {
            if (Logger != null)
            {
                Logger.Log(level, message, args);
            }
        }

        /// <summary>
        /// Null-checked like Log, so exceptions are not recorded anywhere when no Logger is set.
        /// </summary>
        private void LogException(NLog.LogLevel level, string message, Exception exception)
        {
            if (Logger != null)
            {
                Logger.LogException(level, message, exception);
            }
        }
        #endregion
        #endregion
    }
}
