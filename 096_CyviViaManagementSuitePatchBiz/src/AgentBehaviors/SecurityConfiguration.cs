/*
 * Stores endpoint security settings as agent behaviors and turns them into XML and zip policy
 * files. The abstract base gives subclasses a file writer, hex helpers and the protection mode
 * values, and each subclass supplies its XML through WriteConfigurationXML. EndpointSecurity keeps
 * GUIDs of device control, HIPS and firewall settings for a trusted and an untrusted location.
 * Saving writes those referenced settings first, records their GUIDs, clears the loaded objects
 * and saves itself. It then reloads them to build zip files at FilePath and FilePathOld. It can
 * also read an older INI profile into IP ranges and device settings.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Reporting;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Security.Cryptography;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    #region SecurityConfiguration class

    public abstract class SecurityConfiguration: AgentBehavior
    {
        /// <summary>
        /// Auto is declared before Automatic but is bound to it, so both equal 4, and Unprotected
        /// is another name for Off (0), so turning 4 or 0 back into a name may give either alias.
        /// </summary>
        public enum ProtectionMode
        {
            Off = 0,
            Learn = 1,
            Log = 2,
            Block = 3,
            Auto = Automatic,
            Automatic = 4,
            Unprotected = Off
        }

        #region SaveToFile

        /// <summary>
        /// Builds the XML in memory first and copies it to path only after WriteConfigurationXML
        /// reports success; returns false when that write fails or when anything throws, in which
        /// case the exception is logged.
        /// </summary>
        protected bool SaveToFile(string path, string memory, bool enableConfiguration)
        {
            try
            {
                // Creates the parent folder when missing so File.Create does not fail on a new
                // path.
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
             
                using(MemoryStream memoryStream = new MemoryStream())
                {
                    using(Stream fileStream = File.Create(path))
                    {
                        if (!WriteConfigurationXML(memoryStream, enableConfiguration))
                            return false;
                        // GetBuffer returns the stream's whole internal array, which can be longer
                        // than the data written, so only Length bytes are copied.
                        byte[] b = memoryStream.GetBuffer();
                        fileStream.Write(b, 0, (int) memoryStream.Length);
                    }
                }                    
                return true;
            }
            catch(Exception e)
            {
                RollingLog.Log("SecurityConfiguration.SaveToFile: " + e.ToString());
                return false;
            }
        }

        #endregion

        public abstract bool IsInUse(ref List<string> configNames);
        /// <summary>
        /// Subclasses write their XML into memStream and return false on failure; SaveToFile and
        /// SaveToZipFile stop without adding that output when it does.
        /// </summary>
        public abstract bool WriteConfigurationXML(MemoryStream memStream, bool enableConfiguration);


        /// <summary>
        /// Renders each byte as two lowercase hex digits in input order, for example bytes 0x0A and
        /// 0xFF give "0aff"; an empty array gives an empty string.
        /// </summary>
        public static string BinToHex(byte[] arrBytes)
        {
            StringBuilder sb = new StringBuilder();
            foreach(byte value in arrBytes)
            {
                sb.Append(value.ToString("x2").ToLower());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the string in 8-digit groups, each parsed as one 32-bit value and spread over four
        /// bytes high byte first, so "0A0B0C0D" gives 0x0A, 0x0B, 0x0C, 0x0D. The array is sized
        /// Length/2 and its bytes are filled only when the length is a multiple of 8; otherwise it
        /// stays all zero.
        /// </summary>
        public static byte[] HexToBin(string strHex)
        {
            byte[] bytes = new byte[strHex.Length/2];
            if (strHex.Length % 8 == 0)
            {
                for (int i = 0; i < strHex.Length; i += 8)
                {
                    string s = strHex.Substring(i, 8);
                    uint x = Convert.ToUInt32(s, 16);
                    for (int j = 0; j < 4; j++)
                    {
                        // Takes the top byte, then shifts left by 8 so the next byte moves up; a
                        // group starting at digit i maps to byte offset i/2.
                        bytes[i / 2 + j] = (byte)((x & 0xff000000) >> 24);
                        x <<= 8;
                    }
                }
            }
            return bytes;
        }
    }

    #endregion

    #region EndpointSecurity class

    public partial class EndpointSecurity : SecurityConfiguration
    {
        /// <summary>
        /// When false, OnSaveToDB clears every untrusted reference before saving and SaveToZipFile
        /// writes only the trusted set, at the zip root.
        /// </summary>
        public bool UseLocationAwareness = false;

        public List<string> CoreHostNames = new List<string>();
        public List<LocationCondition> LocationConditions = new List<LocationCondition>();
        /// <summary>
        /// MD5 of the UTF-8 password, set through AdminPassword; the constructor sets it to the
        /// hash of the empty string, which WriteViguardXML reads as no password.
        /// </summary>
        public byte[] AdminPasswordMD5;
        /// <summary>
        /// Write-only and left out of XML serialization, so only the hash is stored; each
        /// assignment replaces AdminPasswordMD5.
        /// </summary>
        [XmlIgnore]
        public string AdminPassword
        {
            set{AdminPasswordMD5 = ComputeMD5(value);}
        }
        public bool AllowServiceStop = false;
        public bool VerifyCoreServer = false;



        /// <summary>
        /// Each referenced setting has a GUID, which is persisted, and an object loaded on demand;
        /// the save code clears the objects and LoadReferencedItemsFromDB refills them from the
        /// GUIDs when they are needed.
        /// </summary>
        public string TrustedDeviceControlGuid;
        public DeviceControl TrustedDeviceControl = null;

        public string TrustedHIPSGuid;
        public HipsState TrustedHIPS = null;

        public string TrustedCyviViaFirewallGuid;
        public CyviViaFirewall TrustedCyviViaFirewall = null;


        public string UntrustedDeviceControlGuid;
        public DeviceControl UntrustedDeviceControl = null;

        public string UntrustedHIPSGuid;
        public HipsState UntrustedHIPS = null;

        public string UntrustedCyviViaFirewallGuid;
        public CyviViaFirewall UntrustedCyviViaFirewall = null;


        /// <summary>
        /// These flags are passed as enableConfiguration when each referenced setting writes its
        /// files, independent of whether a GUID is set.
        /// </summary>
        public bool UseTrustedDeviceControl = false;
        public bool UseTrustedHIPS = false;
        public bool UseTrustedCyviViaFirewall = false;
        public bool UseUntrustedDeviceControl = false;
        public bool UseUntrustedHIPS = false;
        public bool UseUntrustedCyviViaFirewall = false;

        public bool ShowNotificationAreaIcon = true;
        public bool ViolationPopups = true;
        public bool ShowStartMenuShortcut = true;
       
        /// <summary>
        /// Default bypass key is Ctrl+Shift+Up; WriteViguardXML writes it as the integer from
        /// GetIntValue.
        /// </summary>
        public Hotkey DeviceControlBypassHotkey = new Hotkey(Keys.Shift | Keys.Control, Keys.Up);

        /// <summary>
        /// Assigning the empty password here means AdminPasswordMD5 is not null on a newly built
        /// instance.
        /// </summary>
        public EndpointSecurity():base()
        {
            this.AdminPassword = "";
            this.BehaviorType = BehaviorTypeEnum.IntelligentUpdate;
        }

        /// <summary>
        /// Hashes the candidate the same way as AdminPassword and compares every byte; returns
        /// false when no hash is stored or the lengths differ. An empty candidate matches the
        /// constructor's default.
        /// </summary>
        public bool DoesPasswordMatch(string strPassword)
        {
            
            bool matched = false;
            byte[] computedPasswordMD5 = ComputeMD5(strPassword);

            if (AdminPasswordMD5 != null && 
                computedPasswordMD5.Length == AdminPasswordMD5.Length)
            {
                matched = true;
                for (int i=0; i<computedPasswordMD5.Length; ++i)
                {
                    if (computedPasswordMD5[i] != AdminPasswordMD5[i])
                    {
                        matched = false;
                        break;
                    }
                }
            }
            return matched;
        }

        #region Static methods

        /// <summary>
        /// Win32 INI reader whose character count is read as a bool: a missing key copies the empty
        /// default and returns 0, so it reads as false, and a key with an empty value also reads as
        /// false.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", 
             EntryPoint="GetPrivateProfileString")]
        private static extern bool GetPrivateProfileString(
           string lpApplicationName,
           string lpKeyName,
           System.Text.StringBuilder lpDefault,
           System.Text.StringBuilder lpReturnedString,
           int nSize, string lpFileName);
        
        /// <summary>
        /// Gives the 16-byte MD5 of the UTF-8 bytes, so equal text always yields equal hashes for
        /// DoesPasswordMatch to compare.
        /// </summary>
        private byte[] ComputeMD5(string strSrc)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] bytesSrc = System.Text.Encoding.UTF8.GetBytes(strSrc);
            return md5.ComputeHash(bytesSrc);
        }

        /// <summary>
        /// Makes an unsaved instance named from a resource format and the next behavior ID, with
        /// its trusted references pointing at the current default device control, HIPS and firewall
        /// behaviors; untrusted GUIDs stay null.
        /// </summary>
        public static EndpointSecurity GetNewBehavior()
        {
            EndpointSecurity es = new EndpointSecurity();
            es.Name = String.Format(PatchResources.GetString("EndpointSecurity.SettingsDefaultName"), AgentBehavior.GetNextID());

            // do default settings for the behavior here
            es.TrustedDeviceControlGuid = DeviceControl.GetDefaultBehavior().Guid;
            es.TrustedHIPSGuid = HipsState.GetDefaultBehavior().Guid;
            es.TrustedCyviViaFirewallGuid = CyviViaFirewall.GetDefaultBehavior().Guid;            
            
            return es;
        }

        /// <summary>
        /// Returns the behavior whose GUID is recorded as the IntelligentUpdate default, or creates
        /// and saves a new one with OwnerID 1 when none is recorded or found. This method does not
        /// record the new GUID as the default; GetBehaviors does.
        /// </summary>
        public static EndpointSecurity GetDefaultBehavior()
        {
            EndpointSecurity es = null;
            string guid = AgentBehavior.GetDefaultBehaviorID(BehaviorTypeEnum.IntelligentUpdate);
            if (guid != null && guid.Length > 0)
            {
                es = (EndpointSecurity)AgentBehavior.FindWithGuid(BehaviorTypeEnum.IntelligentUpdate, guid);

                if (es != null) // then we found it
                    return es;
            }

            // make a new one
            es = GetNewBehavior();
			es.Owner = null;
			es.OwnerID = 1;
            es.Save(true);  

            return es;
        }

        /// <summary>
        /// Lists every stored EndpointSecurity; when there are none it gets or creates the default,
        /// records its GUID as the default and returns just that one, so the list returned is never
        /// empty.
        /// </summary>
        public static System.Collections.ArrayList GetBehaviors()
        {
            // grab all from database
            System.Collections.ArrayList behaviors = new System.Collections.ArrayList();

            List<Exportable> bhvrs = EnumerateInDB(typeof(EndpointSecurity));
            foreach(AgentBehavior behavior in bhvrs)
            {
                behaviors.Add(behavior);
            }

            // if we don't have any behaviors, we should create a default behavior
            if (behaviors.Count == 0)
            {
                // make a new one
                EndpointSecurity defBehavior = EndpointSecurity.GetDefaultBehavior();
                // Records the GUID so later GetDefaultBehavior calls find this instance instead of
                // creating another.
                AgentBehavior.SetDefaultBehaviorID(BehaviorTypeEnum.IntelligentUpdate, defBehavior.Guid);
                behaviors.Add(defBehavior);    
            }

            return behaviors;
        }

        #endregion

        #region Save/Load SecurityConfig Referenced Items


        /// <summary>
        /// Drops the loaded objects but keeps the GUIDs, so a later LoadReferencedItemsFromDB can
        /// rebuild them.
        /// </summary>
        private void MakeReferencedItemsNull(){
            this.TrustedDeviceControl = null;
            this.TrustedHIPS = null;
            this.TrustedCyviViaFirewall = null;
            this.UntrustedDeviceControl = null;
            this.UntrustedHIPS = null;
            this.UntrustedCyviViaFirewall = null;
        }
        
        /// <summary>
        /// Loads each referenced setting whose GUID is set and whose object is still null; objects
        /// already present are kept, so in-memory edits are not overwritten by the stored copy.
        /// </summary>
        private void LoadReferencedItemsFromDB(DBLoadSaveLevel whatToLoad)
        {
            if (!String.IsNullOrEmpty(this.TrustedDeviceControlGuid) && this.TrustedDeviceControl==null)
                this.TrustedDeviceControl = (DeviceControl)Exportable.LoadFromDB(typeof(DeviceControl), whatToLoad, this.TrustedDeviceControlGuid);

            if (!String.IsNullOrEmpty(this.TrustedHIPSGuid) && this.TrustedHIPS==null)
                this.TrustedHIPS = (HipsState)Exportable.LoadFromDB(typeof(HipsState), whatToLoad, this.TrustedHIPSGuid);

            if (!String.IsNullOrEmpty(this.TrustedCyviViaFirewallGuid) && this.TrustedCyviViaFirewall==null)
                this.TrustedCyviViaFirewall = (CyviViaFirewall)Exportable.LoadFromDB(typeof(CyviViaFirewall), whatToLoad, this.TrustedCyviViaFirewallGuid);

            if (!String.IsNullOrEmpty(this.UntrustedDeviceControlGuid) && this.UntrustedDeviceControl==null)
                this.UntrustedDeviceControl = (DeviceControl)Exportable.LoadFromDB(typeof(DeviceControl), whatToLoad, this.UntrustedDeviceControlGuid);

            if (!String.IsNullOrEmpty(this.UntrustedHIPSGuid) && this.UntrustedHIPS==null)
                this.UntrustedHIPS = (HipsState)Exportable.LoadFromDB(typeof(HipsState), whatToLoad, this.UntrustedHIPSGuid);


            if (!String.IsNullOrEmpty(this.UntrustedCyviViaFirewallGuid) && this.UntrustedCyviViaFirewall==null)
                this.UntrustedCyviViaFirewall = (CyviViaFirewall)Exportable.LoadFromDB(typeof(CyviViaFirewall), whatToLoad, this.UntrustedCyviViaFirewallGuid);
        }

        /// <summary>
        /// An export outside a database save needs the referenced settings in memory, so they are
        /// reloaded here; during a database save OnSaveToDB handles them itself.
        /// </summary>
        public override void BeforeExport()
        {
            // we want to load any referenced items from the DB
            if (!ExportableSaveState.SavingToDB)
            {
                RollingLog.Log("EndpointSecurity.BeforeExport for '{0}': reloading any referenced items", this.Name);
                
                LoadReferencedItemsFromDB(DBLoadSaveLevel.GUIDsAndItems);
            }
            else
            {
                RollingLog.Log("EndpointSecurity.BeforeExport for '{0}': NOT reloading info", this.Name);
            }

            base.BeforeExport();
        }

        #endregion

        #region SaveToDB stuff

        /// <summary>
        /// Saves the referenced setting only when its sync state differs, so unchanged items are
        /// not rewritten; a null config is skipped.
        /// </summary>
        private void SyncSecurityConfig(SecurityConfiguration config, SyncEnabledEnum syncEnabledState)
        {
            if (config != null && config.SyncEnabled != syncEnabledState)
            {
                config.SyncEnabled = syncEnabledState;
                config.SaveToDB(DBLoadSaveLevel.Database);
            }
        }

        /// <summary>
        /// Saves the referenced setting before the parent so its GUID is known, then writes that
        /// GUID back through configGuid; a null config leaves the stored GUID as it was. With
        /// GuidMapper enabled the child also takes this behavior's owner.
        /// </summary>
        private void SaveSecurityConfig(SecurityConfiguration config, ref string configGuid, 
                              bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            if (config != null)
            {
                if (GuidMapper.Enabled)
                {
                    // we want to set the properties for the referenced GUIDs
                    config.OwnerID = this.OwnerID;
                    config.Owner = this.Owner;
                }
                config.SaveToDB(failIfCoresDontMatch, whatToSave);
                configGuid = config.Guid;
            }
        }

        /// <summary>
        /// Order matters: referenced settings are saved and their GUIDs copied in, sync state is
        /// pushed to them, the objects are cleared so this instance is saved holding only GUIDs,
        /// and AfterSave then reloads them to write the zip files.
        /// </summary>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {   
            // if we aren't using location aware, don't bother saving the others
            if (!UseLocationAwareness)
            {
                // Without location awareness the untrusted set is dropped entirely, so the
                // untrusted GUIDs saved below are null.
                this.UntrustedDeviceControlGuid = null;
                this.UntrustedDeviceControl = null;
                this.UntrustedHIPSGuid = null;
                this.UntrustedHIPS = null;
                this.UntrustedCyviViaFirewallGuid = null;
                this.UntrustedCyviViaFirewall = null;
            }

            // Relies on DBLoadSaveLevel ordering: GUIDs and every higher level also save the
            // referenced settings.
            if (whatToSave >= DBLoadSaveLevel.GUIDs)
            {
                SaveSecurityConfig(this.TrustedDeviceControl, ref this.TrustedDeviceControlGuid, failIfCoresDontMatch, whatToSave);
                SaveSecurityConfig(this.TrustedHIPS, ref this.TrustedHIPSGuid, failIfCoresDontMatch, whatToSave);
                SaveSecurityConfig(this.TrustedCyviViaFirewall, ref this.TrustedCyviViaFirewallGuid, failIfCoresDontMatch, whatToSave);

                SaveSecurityConfig(this.UntrustedDeviceControl, ref this.UntrustedDeviceControlGuid, failIfCoresDontMatch, whatToSave);
                SaveSecurityConfig(this.UntrustedHIPS, ref this.UntrustedHIPSGuid, failIfCoresDontMatch, whatToSave);
                SaveSecurityConfig(this.UntrustedCyviViaFirewall, ref this.UntrustedCyviViaFirewallGuid, failIfCoresDontMatch, whatToSave);
            }

            // We need to propagate the SyncState on all referenced items.
            if(_previousExportable != null
                && this.SyncEnabled != _previousExportable.SyncEnabled 
                && this.SyncEnabled == SyncEnabledEnum.Yes)
            {
                // Runs only when sync was switched to Yes compared with the previously stored
                // state; loading first means items held only by GUID are updated too.
                LoadReferencedItemsFromDB(whatToSave);
                SyncSecurityConfig(this.TrustedDeviceControl, this.SyncEnabled);
                SyncSecurityConfig(this.TrustedHIPS, this.SyncEnabled);
                SyncSecurityConfig(this.TrustedCyviViaFirewall, this.SyncEnabled);

                SyncSecurityConfig(this.UntrustedDeviceControl, this.SyncEnabled);
                SyncSecurityConfig(this.UntrustedHIPS, this.SyncEnabled);
                SyncSecurityConfig(this.UntrustedCyviViaFirewall, this.SyncEnabled);
            }
            // Clears the objects so base.OnSaveToDB sees only the GUIDs.
            MakeReferencedItemsNull();
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
            AfterSave(DB.db);
        }

        /// <summary>
        /// After the base delete, removes the zip files built from both paths; a failed file delete
        /// is swallowed so the database delete still completes.
        /// </summary>
        public override void OnDeleteFromDB()
        {
            base.OnDeleteFromDB();

            string[] fileArray;
            fileArray = new string[] { FilePathZip(FilePath), FilePathZip(FilePathOld) };
            foreach (string file in fileArray)
            {
                if (File.Exists(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Reloads the referenced settings so SaveToZipFile can write them, writes the zip for both
        /// the current and old paths, then clears the objects again.
        /// </summary>
        private void AfterSave(CyviViaDatabase db)
        {
            LoadReferencedItemsFromDB(DBLoadSaveLevel.GUIDsAndItems);
        
            this.SaveToZipFile(db, this.FilePath);
            this.SaveToZipFile(db, this.FilePathOld);

            MakeReferencedItemsNull();
        }

        #endregion

        /// <summary>
        /// Revision is raised before the save and stays raised even if the save fails; a failure is
        /// only logged.
        /// </summary>
        public void SaveAfterPolicyModification(CyviViaDatabase db)
        {
            Revision++;
            try
            {
                base.SaveToDB(false, DBLoadSaveLevel.Database);
            }
            catch(Exception e)
            {
                RollingLog.Log(e.ToString());
            }
        }

        /// <summary>
        /// Builds one zip: EndpointSecurity.xml always; with location awareness also Locations.xml,
        /// the untrusted device control, firewall and HIPS files at the root and the trusted ones
        /// under a Trusted folder; without it the trusted files go to the root. A null reference
        /// falls back to the default behavior of that type. An XML write failure returns without
        /// adding later entries, and exceptions are logged.
        /// </summary>
        public void SaveToZipFile(CyviViaDatabase db, string path)
        {
            try
            {
                using (ZipFile szf = new ZipFile(FilePathZip(path)))
                using (MemoryStream memOurXML = new MemoryStream())
                using (MemoryStream memTrustedDCM = new MemoryStream())
                using (MemoryStream memUntrustedDCM = new MemoryStream())
                {
                    //
                    // First save the endpoint security settings
                    //
                    string folder = "";
                    if (!WriteConfigurationXML(memOurXML, true))
                        return;
                    szf.AddFile(memOurXML, "EndpointSecurity.xml");

                    // Locations.xml is added from memOurXML, the same Locations document already
                    // added as EndpointSecurity.xml.
                    if( UseLocationAwareness )
                    {
                        //
                        // Now write the locations.xml file - that is the what determines the trusted adapter policies
                        // If this file exists, the client is assumed to want to be location aware - only existing if LA enables it
                        //
                        szf.AddFile(memOurXML, "Locations.xml");

                        //
                        // The locations.xml is resulting policy, so for all to work, need to write out
                        // all the submodules (device control, firewall, and hips)
                        //


                        //
                        // Untrusted files
                        //
                        folder = "Trusted";
                        // The folder set just above affects only the trusted files further down;
                        // these untrusted files go to the zip root.
                        if( UntrustedDeviceControl != null )
                        {
                            if (!UntrustedDeviceControl.WriteConfigurationXML(memUntrustedDCM, UseUntrustedDeviceControl)) return;
                        }
                        else
                        {
                            if (!DeviceControl.GetDefaultBehavior().WriteConfigurationXML(memUntrustedDCM, UseUntrustedDeviceControl)) return;
                        }
                        szf.AddFile(memUntrustedDCM, "DCM.xml");

                        if( UntrustedCyviViaFirewall != null )
                        {
                            UntrustedCyviViaFirewall.AddFilesToZip(szf, "", UseUntrustedCyviViaFirewall);
                        }
                        else
                        {
                            CyviViaFirewall.GetDefaultBehavior().AddFilesToZip(szf, "", UseUntrustedCyviViaFirewall);
                        }

                        if( UntrustedHIPS != null )
                        {
                            UntrustedHIPS.AddFilesToZip(szf, "", this, UseUntrustedHIPS);
                        }
                        else
                        {
                            HipsState.GetDefaultBehavior().AddFilesToZip(szf, "", this, UseUntrustedHIPS);
                        }
                        
                    }

                    //
                    // Trusted Files
                    //
                    if( TrustedDeviceControl != null )
                    {
                        if (!TrustedDeviceControl.WriteConfigurationXML(memTrustedDCM, UseTrustedDeviceControl)) return;
                    }
                    else
                    {
                        if (!DeviceControl.GetDefaultBehavior().WriteConfigurationXML(memTrustedDCM, UseTrustedDeviceControl)) return;
                    }
                    // The trusted DCM.xml has its own stream because with location awareness the
                    // untrusted one sits at the root and this one at Trusted\DCM.xml.
                    szf.AddFile(memTrustedDCM, (folder == "" ? "DCM.xml" : folder + "\\DCM.xml"));

                    if( TrustedCyviViaFirewall != null )
                    {
                        TrustedCyviViaFirewall.AddFilesToZip(szf, folder, UseTrustedCyviViaFirewall);
                    }
                    else
                    {
                        CyviViaFirewall.GetDefaultBehavior().AddFilesToZip(szf, folder, UseTrustedCyviViaFirewall);
                    }
                    if( TrustedHIPS != null )
                    {
                        TrustedHIPS.AddFilesToZip(szf, folder, this, UseTrustedHIPS);
                    }
                    else
                    {
                        HipsState.GetDefaultBehavior().AddFilesToZip(szf, folder, this, UseTrustedHIPS);
                    }
                    
                }
            }
            catch(System.Exception e)
            {
                RollingLog.Log("EndpointSecurity.SaveToZipFile failed: " + e.ToString());
            }
        }

        #region XML policy generation

        /// <summary>
        /// Writes a Locations document: a root with schema attributes, Revision and Name, then a
        /// Trusted element holding an optional VerifyCore list of core host names and an Include
        /// list with one Address per location condition, taken from its Value. Returns false after
        /// logging if building or saving throws.
        /// </summary>
        public override bool WriteConfigurationXML(MemoryStream streamMem, bool enableConfiguration)
        {
            bool success = false;

            try
            {
                XmlFile xml = new XmlFile();
                xml.AddDeclaration();
        
                XmlElement el1;


                el1 = xml.AddRootElement("Locations");
                xml.AddAttribute(el1, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                xml.AddAttribute(el1, "xsi:noNamespaceSchemaLocation", "ccm.xsd");
                
                xml.AddAttribute(el1, "Revision", this.Revision.ToString());
                xml.AddElement(el1, "Name", this.Name);

                XmlElement elTrusted = xml.AddElement(el1, "Trusted");


                //
                // Add core verify
                //
                if( VerifyCoreServer )
                {
                    // Only added when VerifyCoreServer is set; an empty CoreHostNames gives an
                    // empty VerifyCore element.
                    XmlElement el4 = xml.AddElement(elTrusted, "VerifyCore");
                    foreach(string strCoreHostName in CoreHostNames)
                    {
                        XmlElement el5 = xml.AddElement(el4, "Core");
                        xml.AddAttribute(el5, "HostName", strCoreHostName);
                    }
                }

                //
                // Add locations
                //

                XmlElement el6 = xml.AddElement(elTrusted, "Include");

                foreach(LocationCondition lc in this.LocationConditions)
                {
                    XmlElement el7 = xml.AddElement(el6, "Address");
                    xml.AddAttribute(el7, "IP", lc.Value);
                }

                xml.Save(streamMem);
                success = true;
            }
            catch(System.Exception e)
            {
                RollingLog.Log("WriteEndpointSecurityXML failed: " + e.ToString());
                string s = e.Message;
            }
            return success;
        }
        
        #endregion

        #region GetViguardXML

        /// <summary>
        /// Builds the agent settings document from the admin password hash, service-stop and
        /// display options and the bypass hotkey, with the other values fixed. On an exception it
        /// logs and returns the document as far as it was built.
        /// </summary>
        private XmlFile WriteViguardXML()
        {
            XmlFile xml = new XmlFile();

            try
            {
                xml.AddDeclaration();                
                XmlElement el1 = xml.AddRootElement("VigCfg");
                XmlElement el2 = xml.AddElement(el1, "Content");
                XmlElement el3 = xml.AddElement(el2, "Admin");

                // Stores the MD5 as 32 lowercase hex digits through BinToHex.
                XmlElement el4 = xml.AddElement(el3, "Password", SecurityConfiguration.BinToHex(AdminPasswordMD5));
                // Enabled is False when the stored hash equals the hash of the empty password.
                xml.AddAttribute(el4, "Enabled", DoesPasswordMatch("") ? "False" : "True"); 
                xml.AddElement(el3, "ProtectFlags", "63");
                xml.AddElement(el3, "PassDelay", "30");
                xml.AddElement(el3, "AllowTempPassword", "True");
                xml.AddElement(el3, "AllowServiceStop", AllowServiceStop ? "True" : "False");

                XmlElement el5 = xml.AddElement(el2, "Misc");
                xml.AddElement(el5, "TargetDirsToAvoid");
                xml.AddElement(el5, "ProcessDirsToAvoid", "%LDAPPDATA%;%LDCLIENT%;%LDSHARED%;%LDMAIN%;%LDCORE%;%LDALM%;%MCAFEE_AV%;%MCAFEE_FRM%;%NOD32_AV%;%TREND_AV%;%TREND_OS%|BypassAll,Inheritable,AllowExecution,ProtectProcess;%TREND_SP%;%CA_AV%|BypassAll,Inheritable,AllowExecution,ProtectProcess;%SYM_AV%;%KINGSOFT_AV%;%KASPERSKY_AV%;%REGST:HKLM\\Software\\Rising\\RAV\\InstallPath%");
                xml.AddElement(el5, "TrayIcon", ShowNotificationAreaIcon ? "True" : "False");                
                xml.AddElement(el5, "ViolationPopups", ViolationPopups ? "True" : "False");
                xml.AddElement(el5, "StartMenuShortcuts", ShowStartMenuShortcut ? "True" : "False");
                xml.AddElement(el5, "BufferWall", "False");
                xml.AddElement(el5, "BypassDcmHotkey", DeviceControlBypassHotkey.GetIntValue().ToString());

                XmlElement el6 = xml.AddElement(el2, "WhiteList");
                xml.AddAttribute(el6, "Mode", "Off");

                XmlElement el7 = xml.AddElement(el6, "FileFilters");
                XmlElement el8 = xml.AddElement(el7, "Filter");

                xml.AddAttribute(el8, "Interpreter", "MSIEXEC.EXE");
                xml.AddAttribute(el8, "FileTypes", "*.MSI");
                
                XmlElement el9 = xml.AddElement(el2, "InitialLearnScan");
                xml.AddElement(el9, "Paths");
                xml.AddElement(el9, "ExeIntervalMs", "150");
                xml.AddElement(el9, "DirIntervalMs", "70");

                XmlElement el11 = xml.AddElement(el2, "HIPS");
                xml.AddAttribute(el11, "Mode", "Off");
                
            }
            catch(System.Exception e)
            {
                RollingLog.Log("GetViguardXML failed: " + e.ToString());
                string s = e.Message;
            }
            return xml;
        }

        #endregion

        #region Import Old Profile

        /// <summary>
        /// Reads an INI profile: the file name without extension becomes Name, then keys RANGE0,
        /// RANGE1 and so on in NETWORKS_ONLY are read in order until one is missing, each added as
        /// an IP range, and device settings follow. Returns false, with only Name set, when RANGE0
        /// is missing.
        /// </summary>
        public bool ReadOptionsFromFile(string path)
        {
            StringBuilder buf = new StringBuilder(1024);
            StringBuilder retbuf = new StringBuilder(1024);            
            string rangevalue;
            int size = 1024;

            string keyname = "RANGE";
            int i = 0;
                
            Name = System.IO.Path.GetFileNameWithoutExtension(path);
            
            if(GetPrivateProfileString("NETWORKS_ONLY",keyname+i.ToString(),buf,retbuf,size,path))
            {
                i++;
                rangevalue = retbuf.ToString();
                AddIpRangetoControl(rangevalue);
                // A gap ends the scan, so with RANGE0, RANGE1 and RANGE3 present only the first
                // two are read.
                while(GetPrivateProfileString("NETWORKS_ONLY",keyname + i.ToString(), buf,retbuf,size,path))
                {
                    rangevalue = retbuf.ToString();
                    AddIpRangetoControl(rangevalue);  
                    i++;
                } 
                SetCheckItems(path);
                return true;
            }
            return false;
        }

        /// <summary>
        /// DEVICECONFIG and CFGONUNLISTED in DEVICES name device control behaviors for the trusted
        /// and untrusted sets; an empty value, "0" or a name Find does not resolve leaves that set
        /// unchanged. PINGCORE set to TRUE turns on core verification with the current core name.
        /// </summary>
        private void SetCheckItems(string filepath)
        {
            string val;
            val = GetValueFromFile("DEVICECONFIG",filepath,"DEVICES");
            if (val.Length > 0 && val != "0")
            {
                DeviceControl behavior = (DeviceControl)AgentBehavior.Find(val, BehaviorTypeEnum.DeviceControl);
                if( behavior != null )
                {
                    UseTrustedDeviceControl = true;
                    TrustedDeviceControlGuid = behavior.Guid;
                }
            }

            val = GetValueFromFile("CFGONUNLISTED",filepath,"DEVICES");
            if (val.Length > 0 && val != "0")
            {
                DeviceControl behavior = (DeviceControl)AgentBehavior.Find(val, BehaviorTypeEnum.DeviceControl);
                if( behavior != null )
                {
                    UseUntrustedDeviceControl = true;
                    UntrustedDeviceControlGuid = behavior.Guid;
                }
            }

            if (GetStateFromFile("PINGCORE",filepath,"DEVICES"))
            {
                VerifyCoreServer = true;
                CoreHostNames.Add(GlobalBiz.CoreName);
            }            
        }

        /// <summary>
        /// Reads up to the 100-character buffer size; a missing key gives an empty string.
        /// </summary>
        private string GetValueFromFile(string szitem, string filepath, string section)
        {
            StringBuilder buff = new StringBuilder(100);
            StringBuilder retbuff = new StringBuilder(100);
            int size=100;

            if(GetPrivateProfileString(section, szitem,buff,retbuff,size,filepath))
            {
                return retbuff.ToString();
            }
            return "";
        }

        /// <summary>
        /// True only when the value is exactly TRUE in upper case; lowercase true or a missing key
        /// give false.
        /// </summary>
        public static bool GetStateFromFile(string szitem, string filepath, string section)
        {
            bool b = false;        
            StringBuilder buff = new StringBuilder(100);
            StringBuilder retbuff = new StringBuilder(100);
            string val = "";
            int size=100;

            if(GetPrivateProfileString(section, szitem,buff,retbuff,size,filepath))
            {
                val = retbuff.ToString();
                if (val.CompareTo("TRUE") == 0)
                {
                    b = true;
                }
            }
            return b;
        }

        /// <summary>
        /// Splits on single spaces and uses the first two items as start and end; a value with no
        /// space throws, and items past the second are ignored.
        /// </summary>
        private void AddIpRangetoControl(string keyvalue)
        {
            char[] splitstr = null;
            string[] items;
            splitstr = " ".ToCharArray();

            items = keyvalue.Split(splitstr);
            LocationConditions.Add(new IPRange(items[0], items[1]));
        }
        #endregion
    }
        
    #endregion
}
