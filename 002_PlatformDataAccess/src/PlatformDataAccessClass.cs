/*
 * Picks a concrete data-access subclass at type load. For one device, it diffs installed
 * configuration and provisioning profiles against the wanted ones and returns what to install and
 * remove. The subclass supplies device, inventory and configuration lookups through the abstract
 * methods. This base class caches fetched profiles, provisioning payloads and certificates in
 * per-instance dictionaries that persist until Clear. GetDevicePolicyUpdates fills those caches,
 * derives a version UUID for each wanted profile, gathers certificates through
 * GetCertificatePayload, may add a synthesized certificate profile, and finally computes set
 * differences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.Serialization;
using MasterEditor.Web;

namespace PlatformDataAccess
{
    /// <summary>
    /// Subclasses must derive directly from this class for the static constructor to find them.
    /// </summary>
    public abstract class PlatformDataAccessClass
    {
        /// <summary>
        /// Set by the static constructor to an instance of the first matching subclass; stays null
        /// if none is found.
        /// </summary>
        public static PlatformDataAccessClass Instance { get; set; }
        /// <summary>
        /// If never set, NewDataAccessClass passes null to Activator.CreateInstance, which throws
        /// ArgumentNullException.
        /// </summary>
        public static System.Type PlatformDataAccessType { get; set; }

        public static List<Assembly> LoadedAssemblies = new List<Assembly>();

        /// <summary>
        /// Caches keyed by profile identifier, provisioning profile UUID and certificate UUID;
        /// Profiles also holds synthesized certificate profiles under their Certs name.
        /// </summary>
        public Dictionary<string, ProfileInfo> Profiles { get; set; }
        public Dictionary<string, ProfilePayload> ProvisioningProfiles { get; set; }
        public Dictionary<string, ProfilePayload> Certificates { get; set; }

        /// <summary>
        /// Without this, an already cached profile keeps its content and derived UUID even if the
        /// configuration store changes it.
        /// </summary>
        public virtual void Clear()
        {
            Profiles.Clear();
            ProvisioningProfiles.Clear();
            Certificates.Clear();
        }

        public abstract int GetDeviceCount(string siteServerId, int devicetype);
        public abstract List<DeviceInfo> GetDevices(string siteServerId, int devicetype, int start, int count);
        public abstract DeviceInfo GetDeviceByDeviceId(string deviceId);
        public abstract DeviceInfo GetDeviceByUdId(string udId);

        public abstract DeviceInfo GetDeviceByXId(string xId);
        public abstract List<ProfileInfo> GetInventoryProfileList(DeviceInfo dInfo);
        public abstract List<string> GetInventoryProvisionProfiles(DeviceInfo dInfo);
        public abstract List<string> GetConfigurationProfileList(DeviceInfo dInfo);
        public abstract ProfileInfo GetConfigurationProfile(string ProfileIdentifier);
        public abstract List<string> GetConfigurationProvisioningProfileList(DeviceInfo dInfo);
        public abstract ProfilePayload GetConfigurationProvisioningProfile(string ProvisioningProfileUUID);
        public abstract ProfilePayload GetGeneralPayload(string PayloadUUID);

        public abstract int SetDeviceUnmanaged(string deviceid);
        public abstract bool FeedbackDeviceUnmanaged(string token);

        public static PlatformDataAccessClass NewDataAccessClass()
        {
            var acc = System.Activator.CreateInstance(PlatformDataAccessType);
            return (acc as PlatformDataAccessClass);
        }

        public PlatformDataAccessClass()
        {
            Profiles = new System.Collections.Generic.Dictionary<string, ProfileInfo>();
            ProvisioningProfiles = new System.Collections.Generic.Dictionary<string, ProfilePayload>();
            Certificates = new System.Collections.Generic.Dictionary<string, ProfilePayload>();
        }

        /// <summary>
        /// Runs once before any static member is used. It loads each matching DLL in this
        /// assembly's directory and takes the first type whose direct base type is this class; a
        /// type deriving through an intermediate class is not matched. Exceptions for one file are
        /// swallowed and the next file is tried, and any outer failure leaves both properties null.
        /// </summary>
        static PlatformDataAccessClass()
        {
            try
            {
                // Get the Data Access Class.
                // Instantiate the (only) class in the platform data assembly that extends PlatformDataAccessClass
                var asmPath = Assembly.GetExecutingAssembly().Location;
                var exePath = Path.GetDirectoryName(asmPath);
                DirectoryInfo dirInfo = new DirectoryInfo(exePath);
                foreach (FileInfo fInfo in dirInfo.GetFiles("*AthenaPlatformData.dll"))
                {
                    var fullname = fInfo.FullName;
                    try
                    {
                        System.Reflection.Assembly a = Assembly.LoadFile(fullname);
                        if (a != null)
                        {
                            LoadedAssemblies.Add(a);
                            System.Type[] types = a.GetTypes();

                            for (int i = 0; i < types.Length; i++)
                            {
                                if (types[i].BaseType == typeof(PlatformDataAccessClass))
                                {
                                    PlatformDataAccessType = types[i];
                                    var obj = System.Activator.CreateInstance(types[i]);
                                    Instance = (obj as PlatformDataAccessClass);
                                    break;
                                }
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                    // The first file that yields an instance, in GetFiles order, wins.
                    if (Instance != null)
                        break;
                }
            }
            catch
            {
            }
        }

        ///<summary>
        ///to allow logging from code
        ///</summary>
        public static NLog.Logger logger { get; set; }

        protected void Log(NLog.LogLevel level, string message, params object[] args)
        {
            if (logger != null)
                logger.Log(level, message, args);
        }

        protected void LogException(NLog.LogLevel level, string message, System.Exception exception)
        {
            if (logger != null)
                logger.LogException(level, message, exception);
        }

        /// <summary>
        /// A null device is passed straight on, and the overload reads its fields at once, so an
        /// unknown id ends in a NullReferenceException.
        /// </summary>
        public virtual DevicePolicyUpdateInfo GetDevicePolicyUpdates(string deviceId)
        {
            DeviceInfo dInfo = GetDeviceByDeviceId(deviceId);
            return GetDevicePolicyUpdates(dInfo);
        }

        /// <summary>
        /// Only DeviceId, Udid, DeviceType, MdmMagic, MdmToken and UserId are copied into the
        /// result; the other token fields stay null.
        /// </summary>
        public virtual DevicePolicyUpdateInfo GetDevicePolicyUpdates(DeviceInfo dInfo)
        {
            // Certificates for this call only, keyed by certificate UUID, so a certificate shared
            // by several profiles appears once.
            Dictionary<string, ProfilePayload> certs = new Dictionary<string, ProfilePayload>();
            DevicePolicyUpdateInfo bi = new DevicePolicyUpdateInfo();
            bi.DeviceId = dInfo.DeviceId;
            bi.Udid = dInfo.Udid;
            bi.DeviceType = dInfo.DeviceType;
            bi.MdmMagic = dInfo.MdmMagic;
            bi.MdmToken = dInfo.MdmToken;
            bi.UserId = dInfo.UserId;

            List<ProfileInfo> currentprofiles = this.GetInventoryProfileList(dInfo);
            List<string> currentprovisioningprofiles = this.GetInventoryProvisionProfiles(dInfo);

            List<string> conftpids = this.GetConfigurationProfileList(dInfo);
            List<string> conftppids = new List<string>(); 
            
            List<ProfileInfo> conftps = new List<ProfileInfo>();

            // This list is later extended with provisioning payloads embedded in profiles, so it
            // becomes the full wanted set.
            conftppids = this.GetConfigurationProvisioningProfileList(dInfo);
            foreach (string provtpid in conftppids)
            {
                ProfilePayload profpayload = this.GetConfigurationProvisioningProfile(provtpid);
                // A null payload is skipped here but stays in the wanted list, so it still counts
                // toward installs.
                if (profpayload != null && !this.ProvisioningProfiles.ContainsKey(provtpid))
                {
                    // The blob is written with StreamWriter's default UTF-8 encoding, rewound and
                    // read back as ProvisioningProfilePayload; a blob that does not deserialize
                    // throws out of this method.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(ProvisioningProfilePayload));
                    MemoryStream ms = new MemoryStream();
                    StreamWriter sw = new StreamWriter(ms);
                    sw.Write(profpayload.PayloadBlob);
                    sw.Flush();
                    ms.Position = 0;
                    ProvisioningProfilePayload pPayload = (ProvisioningProfilePayload)serializer.ReadObject(ms);
                    profpayload.ProvisioningProfileFileContents = pPayload.FileContents;
                    this.ProvisioningProfiles.Add(provtpid, profpayload);
                }
            }

            // get tp data
            foreach (string tpid in conftpids)
            {
                ProfileInfo tproInfo = null;

                // The UUID is derived only on first sight; later calls reuse the cached object
                // unchanged.
                if (!this.Profiles.ContainsKey(tpid))
                {
                    tproInfo = this.GetConfigurationProfile(tpid);

                    //kluge to allow DevSignAgents delivered to devices, to remain installed
                    if (tproInfo.Payloads.Count == 0)
                        tproInfo.ProfileUUID = string.Empty;
                    else
                    {
                        // The derived UUID acts as a version string built from fixed tags, S if
                        // signed, E if encrypted, the identifier, the payload count, the hash of
                        // the sorted payload identifiers joined by &, and dt. For example, a
                        // signed profile com.x with payloads b and a hashes "a&b" and gives
                        // ...+S++com.x+2+hash+time. Sorting makes payload order irrelevant, and
                        // changed payload contents alone keep the UUID.
                        List<string> pids = tproInfo.Payloads.Select(ip => ip.PayloadIdentifier).ToList();
                        pids.Sort();
                        string spids = string.Join("&", pids.ToArray());
                        int phc = spids.GetHashCode();
                        tproInfo.ProfileUUID = string.Format("Athena+{0}+{1}+{2}+{3}+{4}+{5}+{6}",
                            "LD",
                            tproInfo.Signed ? "S" : string.Empty,
                            tproInfo.IsEncrypted ? "E" : string.Empty,
                            tproInfo.ProfileIdentifier,
                            pids.Count,
                            phc,
                            tproInfo.dt.ToString("yyyy.MM.ddTHH:mm:ssZ"));
                    }
                    // Cached even without payloads; such profiles never enter the wanted list, so
                    // they produce no install.
                    this.Profiles.Add(tpid, tproInfo);
                }
                else
                    tproInfo = this.Profiles[tpid];

                if (tproInfo != null)
                {
                    // Embedded provisioning payloads are handled even when the profile has no
                    // configuration payloads, and they share the cache with directly listed ones.
                    foreach (ProfilePayload pp in tproInfo.ProvisioningPayloads)
                    {
                        if (!this.ProvisioningProfiles.ContainsKey(pp.PayloadUUID))
                        {
                            DataContractSerializer serializer = new DataContractSerializer(typeof(ProvisioningProfilePayload));

                            MemoryStream ms = new MemoryStream();
                            StreamWriter sw = new StreamWriter(ms);
                            sw.Write(pp.PayloadBlob);
                            sw.Flush();
                            ms.Position = 0;
                            ProvisioningProfilePayload pPayload = (ProvisioningProfilePayload)serializer.ReadObject(ms);
                            pp.ProvisioningProfileFileContents = pPayload.FileContents;

                            this.ProvisioningProfiles.Add(pp.PayloadUUID, pp);
                        }

                        if (!conftppids.Contains(pp.PayloadUUID))
                            conftppids.Add(pp.PayloadUUID);
                    }

                    // Only profiles with payloads become wanted, raise Sign or Encrypt, or
                    // contribute certificates.
                    if (tproInfo.Payloads.Count > 0)
                    {
                        conftps.Add(tproInfo);

                        if (tproInfo.Signed)
                            bi.Sign = true;
                        if (tproInfo.IsEncrypted)
                            bi.Encrypt = true;

                        // An empty certificate UUID or a missing payload adds nothing; a found
                        // certificate stamps its thumbprint onto the cached profile.
                        ProfilePayload pp = this.GetCertificatePayload(tproInfo.RootCertUUID);
                        if (pp != null)
                        {
                            tproInfo.RootCertThumbPrint = pp.Thumbprint;
                            certs[tproInfo.RootCertUUID] = pp;
                        }

                        pp = this.GetCertificatePayload(tproInfo.SigningCertUUID);
                        if (pp != null)
                        {
                            tproInfo.SigningCertThumbPrint = pp.Thumbprint;
                            certs[tproInfo.SigningCertUUID] = pp;
                        }

                        pp = this.GetCertificatePayload(tproInfo.EncryptionCertUUID);
                        if (pp != null)
                        {
                            tproInfo.EncryptionCertThumbPrint = pp.Thumbprint;
                            certs[tproInfo.EncryptionCertUUID] = pp;
                        }
                    }
                }
            }

            // compare the list of installed provioning profiles to list of configuration provisioning profiles
            // if there are extras, remove, if there are extra in conf, install
            bi.ProvisioningProfileRemovals = currentprovisioningprofiles.Except<string>(conftppids).ToList();
            // Removals are installed minus wanted, and installs are wanted minus installed,
            // without duplicates; for example, installed {A, B} and wanted {B, C} give removals
            // {A} and installs {C}.
            bi.ProvisioningProfileInstalls = conftppids.Except<string>(currentprovisioningprofiles).ToList();

            // If profiles need to be signed or encrypted, synthesize a profile instance
            // based on the certificates collected from the profiles and deliver that
            if (bi.Sign || bi.Encrypt)
            {
                if(certs.Count > 0)
                {
                    var pCerts = new ProfileInfo();
                    pCerts.Payloads.AddRange(certs.Values);
                    var pids = pCerts.Payloads.Select(ip => ip.PayloadIdentifier).ToList();
                    pids.Sort();
                    string spids = string.Join("&", pids.ToArray());
                    int phc = spids.GetHashCode();
                    // The name identifies the certificate set, so the same set reuses one cached
                    // profile. A different set gets a new identifier, which the identifier-based
                    // diff turns into removing the old profile and installing the new one.
                    string pn = string.Format("Certs{0}", phc);

                    // if we already have this certifictaes profile, we don't need to 
                    // instantiate it - it's already there.  If we don't have one, then
                    // we need to create it
                    if (this.Profiles.ContainsKey(pn))
                    {
                        pCerts = Profiles[pn];
                    }
                    else
                    {
                        pCerts.ProfileIdentifier = pn;
                        pCerts.ProfileDisplayName = string.Format("Signing and Encryption Profile", pn);
                        pCerts.ProfileDescription = string.Format("Profile containing certificates for Profile Signing and Encryption. ID : {0}",
                                                                  phc); 
                        pCerts.ProfileOrganization = string.Format("{0}", "CyviVia Software, Inc.");
                        pCerts.dt = new DateTime(2012, 1, 1);
                        // The hash slot is empty and dt is constant, so this UUID is the same on
                        // every call for the same certificate set.
                        pCerts.ProfileUUID = string.Format("Athena+{0}+{1}+{2}+{3}+{4}+{5}+{6}",
                                                            "LD",
                                                            string.Empty,
                                                            string.Empty,
                                                            pCerts.ProfileIdentifier,
                                                            pids.Count,
                                                            string.Empty,
                                                            pCerts.dt.ToString("yyyy.MM.ddTHH:mm:ssZ"));

                        this.Profiles.Add(pCerts.ProfileIdentifier, pCerts);
                    }

                    // insert it at the front - not that it matters except for log tracing
                    conftps.Insert(0, pCerts);
                }
            }

            // Find profiles in the current list of installed profiles that are not
            // in the list representing the current desired state
            var currentprofiles2 = currentprofiles.Except<ProfileInfo>(conftps, new ProfileInfo.ProfileInfo_IdComparer()).ToList();

            // Find profiles in the list of desired profiles that are not in the list of 
            // current profiles
            var conftps2 = conftps.Except<ProfileInfo>(currentprofiles, new ProfileInfo.ProfileInfo_IdComparer()).ToList();

            // Find profiles in the list of desired state profiles that match by identifier
            // but do not match by UUID (the version identifier)
            var twoalterdprofilestps = conftps.Intersect<ProfileInfo>(currentprofiles, new ProfileInfo.ProfileInfo_AlteredComparer()).ToList();

            // Added this code because the MDM is already removing the profile and pushing out a new one.
            // If we delete the profile and push the new one it won't know how to push it out because it's not installed.
            // For a changed profile, any time we want to remove because we want to push out a new one, we need to make sure
            // we remove it first.
            ProfileInfo[] resultingarray = 
                    (from c in
                        (from ip in currentprofiles
                         join cp in twoalterdprofilestps
                         on ip.ProfileIdentifier equals cp.ProfileIdentifier
                         select new { ip, cp }
                        )
                     where c.ip.Signed && !c.cp.Signed
                     select c.ip
                    ).ToArray<ProfileInfo>();

            // Installed copies of changed profiles that are signed, where the wanted copy is not,
            // are also removed. For example, installed wifi signed as u1 and wanted wifi unsigned
            // as u2 give a removal of u1 and an install of u2, while an unsigned installed copy
            // gives only the install.
            currentprofiles2.AddRange(resultingarray);
            bi.ProfileRemovals = currentprofiles2;


            // Changed profiles, matched with ProfileInfo_AlteredComparer and taken from the wanted
            // side, join the installs; a profile whose UUID equals its installed copy's is in
            // neither list.
            conftps2.AddRange(twoalterdprofilestps);
            bi.ProfileInstalls = conftps2;

            return bi;
        }

        /// <summary>
        /// Returns null for a null or empty UUID or when GetGeneralPayload returns null. Null
        /// results are not cached, so they are looked up again next time.
        /// </summary>
        public ProfilePayload GetCertificatePayload(string CertUUID)
        {
            ProfilePayload ppr = null;

            if (!String.IsNullOrEmpty(CertUUID))
            {
                if (!Certificates.TryGetValue(CertUUID, out ppr))
                {
                    ppr = this.GetGeneralPayload(CertUUID);
                    // need to parse the cert out of the payload blob.
                    if (ppr != null)
                    {
                        // The certificate bytes and password are loaded only to read the
                        // thumbprint. Deserialization or load failures are not caught, so they
                        // abort GetDevicePolicyUpdates and leave nothing cached.
                        DataContractSerializer serializer = new DataContractSerializer(typeof(CredentialsPayload));
                        MemoryStream ms = new MemoryStream();
                        StreamWriter sw = new StreamWriter(ms);
                        sw.Write(ppr.PayloadBlob);
                        sw.Flush();
                        ms.Position = 0;
                        CredentialsPayload cPayload = (CredentialsPayload)serializer.ReadObject(ms);
                        var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(cPayload.Certificate,
                                                                                                        cPayload.Password?.Value);
                        ppr.Thumbprint = cert.Thumbprint;

                        Certificates.Add(CertUUID, ppr);
                    }
                }
            }

            return ppr;
        }
    }
}
