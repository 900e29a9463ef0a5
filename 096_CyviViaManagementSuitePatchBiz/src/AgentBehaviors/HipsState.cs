/*
 * Holds the settings of a HIPS protection behavior, which XmlSerializer and the database layer
 * persist, and turns them into the files an agent package needs. GetNewBehavior builds new
 * instances with a learning trusted file list, a vendor list read from DigitalSign.xml under
 * HIPSPath, and file wall rules from filewall.xml. GetDefaultBehavior and GetBehaviors fall back
 * to GetNewBehavior when the database holds nothing. The Upgrade* properties have getters that
 * return null, so they never write anything; their setters map elements of an older XML layout
 * onto the current fields. AddFilesToZip merges the referenced trusted file lists and writes five
 * generated streams into a zip. Saving keeps TrustedFileListGuids and LearningListGuid in step
 * with the saved list objects, clears TrustedFileLists, then re-saves the endpoint security
 * configurations that point at this behavior.
 */
using System;
using System.Web;
using System.Text;
using System.Xml;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;             
using System.Runtime.InteropServices;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    public class HipsState : SecurityConfiguration
    {
        public enum ActionToTakeEnum { AlertAndPrompt, SimplyLogInReport, RemoveFromStartup };
        public enum WinTrustEnum { DontCheckForSigned, AllowSigned, AllowSignedFromList };

        /// <summary>
        /// GetVigaurdXML writes the HIPS AutoLearnDays and AutoLogDays attributes only while this
        /// stays Auto.
        /// </summary>
        public SecurityConfiguration.ProtectionMode HipsMode = SecurityConfiguration.ProtectionMode.Auto;
        public bool UseAutoLogDays = false; /* When true, log rules (those in the whitelist) will be automatically turned to blocking if not fired within AutoLogDays days */
        public bool UseAutoLearnDays = true; // when set, this will make HIPS automatically switch to automatic non-blocking mode after specified num of days
        /// <summary>
        /// Written as the HIPS AutoLearnDays attribute when UseAutoLearnDays is true, otherwise
        /// written as "0". UpgradeLearnDays can overwrite it while old XML is read.
        /// </summary>
        public int AutoLearnDays = 3;
        public int AutoLogDays = 3; // should be the same as the above
        /// <summary>
        /// Has no initializer. Any value other than Off makes AddFilesToZip build the PcPassDef as
        /// enabled, and the value also becomes the WhiteList Mode attribute.
        /// </summary>
        public SecurityConfiguration.ProtectionMode WhiteListMode;
        public bool UseWhitelistAutoLearnDays = true;
        public bool UseWhitelistAutoLogDays = false;
        public int WhitelistAutoLearnDays = 3; //set to 3 so that upgrades autoswitch to automatic
        public int WhitelistAutoLogDays = 3;
        public bool LearningMatchAnyList = false;
        public bool BufferWallEnabled = false;
        public WinTrustEnum WinTrust = WinTrustEnum.AllowSignedFromList;
        public ActionToTakeEnum ActionToTake;

        /// <summary>
        /// Each ES* field has an XmlIgnore companion that follows the XmlSerializer XxxSpecified
        /// convention. The element is written only while the companion is true, and the companion
        /// is set to true when the element is read.
        /// </summary>
        [XmlElement("m_arrAdminPasswordMD5")]
        public byte[] ESAdminPasswordMD5;
        [XmlIgnore]
        public bool ESAdminPasswordMD5Specified;
        [XmlElement("AllowServiceStop")]
        public bool ESAllowServiceStop;
        [XmlIgnore]
        public bool ESAllowServiceStopSpecified;
        [XmlElement("ViolationPopups")]
        public bool ESViolationPopups;
        [XmlIgnore]
        public bool ESViolationPopupsSpecified;

        /// <summary>
        /// This GUID list is the persisted reference. TrustedFileLists holds loaded objects and is
        /// filled only by LoadReferencedItemsFromDB or UpgradeCertifiedFiles.
        /// </summary>
        public List<string> TrustedFileListGuids = new List<string>();

        public List<TrustedFileList> TrustedFileLists = new List<TrustedFileList>();

        /// <summary>
        /// OnSaveToDB keeps this equal to one of TrustedFileListGuids, and falls back to the
        /// default trusted file list if it cannot.
        /// </summary>
        public string LearningListGuid = "";

        [XmlIgnore]
        public static string HIPSPath
        {
            // Both the default vendor list and the default file wall rules are read from this
            // folder.
            get { return (GlobalBiz.LDLogon + @"HIPS\").ToString(); }
        }

        public HipsState() { BehaviorType = BehaviorTypeEnum.Hips; }

        /// <summary>
        /// Serialized as VendorList, and passed as-is to DigitalSign.WriteToMem when the package is
        /// built.
        /// </summary>
        [XmlArray("VendorList")]
        public string[] m_arrVendorList = {
			"CYVIVIA *", "Dranenex Huntsville Corporation", "Emerson *", "EVRITRA *", "MICROSOFT *", 
			"SYMANTEC CORPORATION", "MCAFEE, INC.", "ESET, spol. s r.o.", "Computer Associates *", 
			"KASPERSKY *", "ADOBE SYSTEMS*", "MACROMEDIA, INC.", "IDENTIFY SOFTWARE", 
			"Beijing Rising Information Technology Corporation Limited", "Trend Micro, Inc." };

        /// <summary>
        /// The getter copies the array into a new ArrayList on each call, so changes to the
        /// returned list reach the field only when the list is assigned back.
        /// </summary>
        [XmlIgnore]
        public ArrayList VendorList
        {
            get
            {
                ArrayList newList = new ArrayList();

                try
                {
                    if (m_arrVendorList != null)
                    {
                        foreach (string s in m_arrVendorList)
                        {
                            newList.Add( s );
                        }
                    }
                }
                catch( Exception ) {}

                return newList;
            }
            set
            {
                // The value must not be null, and every element must be a string, or the foreach
                // cast throws.
                m_arrVendorList = new string[value.Count];
                uint x = 0;
                foreach (string s in value)
                {
                    m_arrVendorList[x] = s;
                    x++;
                }
            }
        }
        public FileWall Filewall = new FileWall();

        /// <summary>
        /// Gets a behavior which should be used for new implementations.
        /// This is where all the defaults for new HIPS configurations are set-up.
        /// </summary>
        /// <returns></returns>
        public static HipsState GetNewBehavior()
        {
            HipsState newItem = new HipsState();
            // The name comes from a resource format string filled with the next behavior ID.
            newItem.Name = String.Format(PatchResources.GetString("Hips.DefaultName"), AgentBehavior.GetNextID() );
            newItem.LearningListGuid = TrustedFileList.GetDefaultBehavior().Guid;   //by default, learning to this trusted file list (which is initially empty) when hips runs.
            // The learning list is also trusted, which matches the rule OnSaveToDB enforces.
            newItem.TrustedFileListGuids.Add( newItem.LearningListGuid );
            // This list is empty when DigitalSign.xml is missing or cannot be parsed. In that case
            // the field initializer's vendors are kept.
            ArrayList defaultVendorList = GetDefaultVendorListFromFile();
            if (defaultVendorList.Count > 0)
                newItem.VendorList = defaultVendorList;
            newItem.Filewall = GetDefaultFileWallRules();

            return newItem;
        }

        /// <summary>
        /// Get the system default HIPS behavior. Try to find this in our database first.
        /// If we don't have one, create one here, save it to the database, add the guid
        /// for it to the HIPS defaults table and return the new object.
        /// </summary>
        /// <returns></returns>
        public static HipsState GetDefaultBehavior()
        {
            HipsState item = null;
            // A stored GUID whose lookup fails, or that names something other than a HipsState
            // (the as cast yields null), falls through and a fresh default is built.
            string guid = AgentBehavior.GetDefaultBehaviorID(BehaviorTypeEnum.Hips);
            if( !String.IsNullOrEmpty(guid) )
            {
                item = AgentBehavior.FindWithGuid(BehaviorTypeEnum.Hips, guid) as HipsState;
                if (item != null)
                    return item;
            }

            // if we get to here, there is no default value yet
            item = GetNewBehavior();
            item.Owner = null;  //must do: you can't set member values to null in the constructor because they don't exist there, so set it to null here to override what is set in the constructor
            item.OwnerID = 1;   //must do: override what is set in the constructor
            item.Save(true);    

            return item ;
        }

        public static ArrayList GetBehaviors() 
        {
            ArrayList newList = new ArrayList();

            // The foreach casts each item to AgentBehavior, so a non-behavior entry would throw.
            List<Exportable> items = Exportable.EnumerateInDB(typeof(HipsState));
            foreach (AgentBehavior item in items)
            {
                newList.Add(item);
            }

            // With an empty table, a default is created and its GUID is registered, so the next
            // call finds it through GetDefaultBehaviorID.
            if (newList.Count == 0)
            {
                HipsState item = GetDefaultBehavior();
                AgentBehavior.SetDefaultBehaviorID( BehaviorTypeEnum.Hips, item.Guid );
                newList.Add(item);
            }

            return newList;
        }

        /// <summary>
        /// Only "Automatic" and "Learn" change HipsMode; any other value leaves it unchanged.
        /// </summary>
        [XmlElement("Mode")]
        public string UpgradeMode
        {
            get{ return null; }
            set 
            {
                if (value == "Automatic")
                    HipsMode = SecurityConfiguration.ProtectionMode.Auto;
                else if (value == "Learn")
                    HipsMode = SecurityConfiguration.ProtectionMode.Learn;
            }
        }

        [XmlElement("WhiteListLearnDays")]
        public string UpgradeLearnDays
        {
            get { return null; }
            set
            {
                // Empty or "0" keeps the current value, for example 3. A value that TryParse
                // rejects, such as "abc", sets AutoLearnDays to 0, because TryParse assigns 0 on
                // failure. Despite the element name, the value lands in the HIPS setting, not the
                // whitelist one.
                if ((!string.IsNullOrEmpty(value)) && (value != "0"))
                {
                    Int32.TryParse(value, out AutoLearnDays);
                }
            }
        }

        [XmlElement("WhiteListEnabled")]
        public string UpgradeWhiteListEnabled
        {
            get { return null; }
            set 
            {
                // The match is exact and case-sensitive. "true" copies HipsMode as it stands at
                // that moment, so the result depends on whether the Mode element was already
                // applied.
                if (value == "false")
                    WhiteListMode = SecurityConfiguration.ProtectionMode.Off;
                else if (value == "true")
                    WhiteListMode = HipsMode; // don't carry over off/violate here
            }
        }

        [XmlArray("Files")]
        public FileEntry[] UpgradeCertifiedFiles
        {
            get { return null; }
            set
            {
                // The new list is named from this.Name and is only appended to TrustedFileLists.
                // Its GUID reaches TrustedFileListGuids when OnSaveToDB runs at OneLevel or above.
                if (value != null)
                {
                    TrustedFileList newAssignment = TrustedFileList.GetNewBehavior();
                    newAssignment.Name = String.Format(PatchResources.GetString("TrustedFileList.UpgradeName"), this.Name);
                    newAssignment.OwnerID = this.OwnerID;
                    newAssignment.Owner = this.Owner;
                    foreach (FileEntry f in value)
                    {
                        newAssignment.Add(f.UpgradeFileEntry());
                    }
                    TrustedFileLists.Add(newAssignment);
                }
            }
        }
 

        public override void SaveToFile(string path)
        {
        }

		
		/// <summary>
		/// Every exception is logged and swallowed, so a caller cannot tell from the call whether
		/// any files were added.
		/// </summary>
		public void AddFilesToZip(ZipFile zipFile, string folderName, EndpointSecurity securityConfig, bool enableHIPS)
        {
            try
            {
                // For example, "Agent" becomes "Agent\" and is prefixed to each entry name.
                if (!string.IsNullOrEmpty(folderName))
                    folderName = folderName + @"\";

                using (MemoryStream streamMem = new MemoryStream())
                using (MemoryStream streamIdx = new MemoryStream())
                using (MemoryStream digitalSignStreamMem = new MemoryStream())
                using (MemoryStream viguardMem = new MemoryStream())
                using (MemoryStream FileWallStreamMem = new MemoryStream())
                {
                    //Merge the trusted file lists into one list
                    List<TrustedFileList> tflList = new List<TrustedFileList>();
                    TrustedFileList tfl;
                    // Each list larger than the current first list moves to the front; the others
                    // are appended. Sizes 5, 2, 9 give [5], then [5, 2], then [9, 5, 2].
                    foreach (string guid in TrustedFileListGuids)
                    {
                        tfl = AgentBehavior.FindWithGuid(BehaviorTypeEnum.TrustedFileList, guid) as TrustedFileList;
                        if (tflList.Count > 0 && tfl.Files.Count > tflList[0].Files.Count)
                            // insert the bigger lists first, it is more efficient
                            tflList.Insert(0, tfl);
                        else
                            tflList.Add(tfl);                      
                    }
                    // The merge happens in place: the files of the other lists are added into the
                    // first list object, so that object's Files grows.
                    TrustedFileList tflT = tflList[0];
                    for (int i = 1; i < tflList.Count; i++)
                    {
                        foreach (TrustedFile t in tflList[i].Files)
                        {
                            tflT.Add(t);
                        }
                    }

                    // The second argument is true unless WhiteListMode is Off.
                    PcPassDef pcDef = new PcPassDef(tflT.Files, (WhiteListMode != SecurityConfiguration.ProtectionMode.Off));
                    pcDef.WriteToMemory(streamMem);
                    pcDef.WriteIdxToMem(streamIdx);
                    DigitalSign digitalSign = new DigitalSign();
                    digitalSign.WriteToMem(m_arrVendorList, digitalSignStreamMem);
                    // All AddFile calls come after this point. A failure here, turned into an
                    // exception and caught below, leaves the zip untouched.
                    if (!WriteViguardXML(viguardMem, securityConfig, enableHIPS))
                        throw new Exception("WriteViguardXML failed");
                    Filewall.WriteToStream(FileWallStreamMem);
                    // The entry names are the same in both branches; only the folder prefix
                    // differs.
                    if (String.IsNullOrEmpty(folderName))
                    {
                        zipFile.AddFile(streamMem, "remote.def");
                        zipFile.AddFile(streamIdx, "remote.idx");
                        zipFile.AddFile(digitalSignStreamMem, "DigitalSign.xml");
                        zipFile.AddFile(viguardMem, "Viguard.xml");
                        zipFile.AddFile(FileWallStreamMem, "FILEWALL.XML");
                    }
                    else
                    {
                        zipFile.AddFile(streamMem, folderName + "remote.def");
                        zipFile.AddFile(streamIdx, folderName + "remote.idx");
                        zipFile.AddFile(digitalSignStreamMem, folderName + "DigitalSign.xml");
                        zipFile.AddFile(viguardMem, folderName + "Viguard.xml");
                        zipFile.AddFile(FileWallStreamMem, folderName + "FILEWALL.XML");
                    }
                }
            }
            catch (Exception x)
            {
                RollingLog.Log("AddFilesToZip failed: " + x.ToString() );
            }
        }
        public static FileWall GetDefaultFileWallRules()
        {
            // If InstantiateFromFile returns null, for example when filewall.xml is missing, an
            // empty FileWall is used instead.
            FileWall fileWall = FileWall.InstantiateFromFile(HIPSPath + "filewall.xml");
            if (fileWall == null)
                fileWall= new FileWall();
            return fileWall;
        }
        private static ArrayList GetDefaultVendorListFromFile()
        {
            // The Hashtable serves as a set: signer texts A, B, A give two entries. Its
            // enumeration order is not the file's order.
            Hashtable t = new Hashtable();
            XmlDocument xmlDigiSign = new XmlDocument();

            try
            {
                xmlDigiSign.Load(HipsState.HIPSPath + "DigitalSign.xml");
                XmlNodeList xnSigners = xmlDigiSign.SelectNodes("/DigitalSigners/Signer");

                foreach (XmlNode xnSigner in xnSigners)
                {
                    t[xnSigner.InnerText] = null;
                }
            }
            catch { ; }

            IDictionaryEnumerator ide = t.GetEnumerator();
            ArrayList keys = new ArrayList();
            while (ide.MoveNext())
            {
                keys.Add(ide.Key);
            }
            return keys;
        }

        /// <summary>
        /// Returns null on any failure, and logs the exception with the input bytes read as ASCII.
        /// </summary>
        public static HipsState HipsDeserialize(byte[] bytes)
        {
            HipsState state = null;
            try
            {
                MemoryStream ms = new MemoryStream(bytes);
                XmlSerializer xs = new XmlSerializer(typeof(HipsState));

                state = xs.Deserialize(ms) as HipsState;
            }
            catch (Exception ex)
            {
                string temp = Encoding.ASCII.GetString(bytes);
                RollingLog.Log("HipsState.HipsDeserialize: {0}\n{1}\n", ex.ToString(), temp);
                state = null;
            }
            return state;
        }

        protected override void OnDeserializeBehaviorXML()
        {
            base.OnDeserializeBehaviorXML();
            // This fills in default file wall rules when the deserialized XML has no file wall, or
            // one without rules.
            if (Filewall == null || Filewall.Rules==null)
                Filewall = GetDefaultFileWallRules();
        }

        /// <summary>
        /// Failures are logged and rethrown; WriteViguardXML is the caller that turns them into
        /// false.
        /// </summary>
        private XmlFile GetVigaurdXML(EndpointSecurity securityConfig, bool enableHIPS)
        {
            XmlFile newXmlFile = new XmlFile();

            try
            {
                newXmlFile.AddDeclaration();
                XmlElement vigCfg = newXmlFile.AddRootElement("VigCfg");
                newXmlFile.AddElement(vigCfg, "Name", Name);
                newXmlFile.AddElement(vigCfg, "ConfigGUID", Guid);

                XmlElement content = newXmlFile.AddElement(vigCfg, "Content");
                // Admin
                XmlElement admin = newXmlFile.AddElement(content, "Admin");
                // The password element carries the hex form of the config's MD5 bytes. Enabled is
                // "False" when an empty password matches, meaning none is set.
                XmlElement pass = newXmlFile.AddElement(admin, "Password", BinToHex(securityConfig.AdminPasswordMD5));
                newXmlFile.AddAttribute(pass, "Enabled", securityConfig.DoesPasswordMatch("") ? "False" : "True");
                newXmlFile.AddElement(admin, "ProtectFlags", "63");
                newXmlFile.AddElement(admin, "PassDelay", "30");
                newXmlFile.AddElement(admin, "AllowTempPassword", "True");
                newXmlFile.AddElement(admin, "AllowServiceStop", (securityConfig.AllowServiceStop) ? "True" : "False");
                
                // ExeFiles
                XmlElement exeFiles = newXmlFile.AddElement(content, "ExeFiles");
                // Enums are written as their integer positions, for example AllowSignedFromList as
                // "2". Reordering either enum therefore changes the output.
                newXmlFile.AddElement(exeFiles, "OnNewStartupModule", ((int)ActionToTake).ToString());
                newXmlFile.AddElement(exeFiles, "OnSetupProgram", ((int)0).ToString());
                newXmlFile.AddElement(exeFiles, "WinTrustMode", ((int)WinTrust).ToString());

                // Misc
                XmlElement misc = newXmlFile.AddElement(content, "Misc");

                newXmlFile.AddElement(misc, "TargetDirsToAvoid");
                newXmlFile.AddElement(misc, "ProcessDirsToAvoid", @"%LDAPPDATA%;%LDCLIENT%;%LDSHARED%;%LDMAIN%;%LDCORE%;%LDALM%;%MCAFEE_AV%;%MCAFEE_FRM%;%NOD32_AV%;%TREND_AV%;%TREND_OS%|BypassAll,Inheritable,AllowExecution,ProtectProcess;%TREND_SP%;%CA_AV%|BypassAll,Inheritable,AllowExecution,ProtectProcess;%SYM_AV%;%KINGSOFT_AV%;%KASPERSKY_AV%;%REGST:HKLM\Software\Rising\RAV\InstallPath%");
                newXmlFile.AddElement(misc, "TrayIcon", (securityConfig.ShowNotificationAreaIcon) ? "True" : "False");
                newXmlFile.AddElement(misc, "ViolationPopups", (securityConfig.ViolationPopups) ? "True" : "False");
                newXmlFile.AddElement(misc, "StartMenuShortcuts", (securityConfig.ShowStartMenuShortcut) ? "True" : "False");
                newXmlFile.AddElement(misc, "BufferWall", BufferWallEnabled ? "True" : "False");
                newXmlFile.AddElement(misc, "BypassDcmHotkey", (securityConfig.DeviceControlBypassHotkey.GetIntValue()).ToString());
                
                // WhiteList
                XmlElement whiteList = newXmlFile.AddElement(content, "WhiteList");

                // When enableHIPS is false, the output says Off but the stored WhiteListMode is
                // kept. The day attributes below test the stored mode, so they can appear beside
                // Mode="Off".
                newXmlFile.AddAttribute(whiteList, "Mode", enableHIPS ? WhiteListMode.ToString() : SecurityConfiguration.ProtectionMode.Off.ToString());

                if (WhiteListMode == SecurityConfiguration.ProtectionMode.Auto)
                {
                    // For example, Auto with UseWhitelistAutoLearnDays true and 3 days writes
                    // AutoLearnDays="3"; with the flag false it writes "0".
                    newXmlFile.AddAttribute(whiteList, "AutoLearnDays", UseWhitelistAutoLearnDays ? WhitelistAutoLearnDays.ToString() : "0");
                    newXmlFile.AddAttribute(whiteList, "AutoLogDays", UseWhitelistAutoLogDays ? WhitelistAutoLogDays.ToString() : "0");                    
                }

                XmlElement fileFilters = newXmlFile.AddElement(whiteList, "FileFilters");
                XmlElement filter = newXmlFile.AddElement(fileFilters, "Filter");
                newXmlFile.AddAttribute(filter, "Interpreter", "MSIEXEC.EXE");
                newXmlFile.AddAttribute(filter, "FileTypes", "*.MSI");

                // InitialLearnScan
                XmlElement initialLearnScan = newXmlFile.AddElement(content, "InitialLearnScan");
                newXmlFile.AddElement(initialLearnScan, "Paths");
                newXmlFile.AddElement(initialLearnScan, "ExeIntervalMs", "150");
                newXmlFile.AddElement(initialLearnScan, "DirIntervalMs", "70");

                
                // Hips
                XmlElement hips = newXmlFile.AddElement(content, "HIPS");
                // This follows the same rules as the WhiteList element: enableHIPS forces Off in
                // the output, and the day attributes follow the stored HipsMode.
                newXmlFile.AddAttribute(hips, "Mode", enableHIPS ? HipsMode.ToString() : SecurityConfiguration.ProtectionMode.Off.ToString());
                if (HipsMode == SecurityConfiguration.ProtectionMode.Auto)
                {
                    newXmlFile.AddAttribute(hips, "AutoLearnDays", UseAutoLearnDays ? AutoLearnDays.ToString() : "0");
                    newXmlFile.AddAttribute(hips, "AutoLogDays", UseAutoLogDays ? AutoLogDays.ToString() : "0");
                }

            }
            catch (Exception x)
            {
                RollingLog.Log("GetViguardXML failed: " + x.ToString() );
                String exceptionMessage = x.Message;
                throw;
            }

            return newXmlFile;
        }

        /// <summary>
        /// Reports failure as false instead of throwing, so AddFilesToZip raises its own exception.
        /// </summary>
        private bool WriteViguardXML(MemoryStream streamMem, EndpointSecurity securityConfig, bool enableHIPS)
        {
            try
            {
                XmlFile newXmlFile = new XmlFile();
                newXmlFile = GetVigaurdXML(securityConfig, enableHIPS);
                newXmlFile.Save(streamMem);

                return true;
            }
            catch (Exception x)
            {
                RollingLog.Log("WriteViguardXML failed: " + x.ToString() );
                String exceptionMessage = x.Message;

                return false;
            }
        }

        /// <summary>
        /// Rebuilds TrustedFileLists from the GUIDs in the same order, discarding any list objects
        /// held before. A null TrustedFileLists, as left by OnSaveToDB, is replaced.
        /// </summary>
        private void LoadReferencedItemsFromDB(DBLoadSaveLevel whatToLoad)
        {
            if (TrustedFileLists != null)
                TrustedFileLists.Clear();
            else
                TrustedFileLists = new List<TrustedFileList>();

            foreach (string guid in TrustedFileListGuids)
            {
                TrustedFileList newTFL = (TrustedFileList)LoadFromDB(typeof(TrustedFileList), whatToLoad, guid);
                TrustedFileLists.Add(newTFL);
            }
        }

        public override void BeforeExport()
        {
            // A reload clears TrustedFileLists, so it is skipped during a database save to keep
            // the in-memory lists that OnSaveToDB is about to persist.
            if (!ExportableSaveState.SavingToDB)
            {
                RollingLog.Log("HipsState.BeforeExport for '{0}': reloading any referenced items", Name);
                this.LoadReferencedItemsFromDB(DBLoadSaveLevel.AllLevels);
            }
            else
                RollingLog.Log("HipsState.BeforeExport for '{0}': NOT reloading info", Name);
            base.BeforeExport();
        }

        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            // Child lists are saved first, because a save can give an item a new GUID. The
            // references are then rebuilt from item.Guid.
            if (whatToSave >= DBLoadSaveLevel.OneLevel)
            {
                if (TrustedFileLists != null && TrustedFileLists.Count > 0)
                {
                    // keep track of the old info, since we're about to delete all of it
                    string oldLearningListGuid = LearningListGuid;

                    TrustedFileListGuids.Clear();
                    this.LearningListGuid = String.Empty;

                    foreach (TrustedFileList item in TrustedFileLists)
                    {
                        // For example, with lists A and B and learning list B, if saving B yields
                        // B2, then LearningListGuid becomes B2. If no saved list matched the old
                        // learning GUID, the first saved list is used.
                        string guid = item.Guid;    // remember the guid of the old item

                        if (GuidMapper.Enabled)
                        {
                            item.OwnerID = this.OwnerID;
                            item.Owner = this.Owner;
                        }
                        item.SaveToDB(failIfCoresDontMatch, whatToSave);
                        TrustedFileListGuids.Add(item.Guid);

                        // if this is the learning list, fix that too
                        if (oldLearningListGuid == guid)
                            this.LearningListGuid = item.Guid;
                    }

                    // if we didn't have a learning list, choose the first one
                    if (string.IsNullOrEmpty(LearningListGuid))
                        LearningListGuid = TrustedFileListGuids[0];
                }

                // This also covers saves below OneLevel and the case of no loaded lists.
                if (TrustedFileListGuids.Count == 0 || string.IsNullOrEmpty(LearningListGuid))
                {
                    // if we failed, use the default for both, because we NEED learning and trusting lists
                    LearningListGuid = TrustedFileList.GetDefaultBehavior().Guid;
                    TrustedFileListGuids.Add(LearningListGuid);
                }
            }

            // sync settings changed?
            if (_previousExportable != null && this.SyncEnabled != _previousExportable.SyncEnabled)
            {
                if (this.SyncEnabled == SyncEnabledEnum.Yes)
                {
                    this.LoadReferencedItemsFromDB(whatToSave);

                    if (TrustedFileLists != null && TrustedFileLists.Count > 0)
                    {
                        foreach (TrustedFileList item in TrustedFileLists)
                        {
                            if (item.SyncEnabled != this.SyncEnabled)
                            {
                                item.SyncEnabled = this.SyncEnabled;
                                item.SaveToDB(DBLoadSaveLevel.ObjectOnly);
                            }
                        }
                    }
                }
            }

            // From here on the list objects are gone from memory. Code that needs them must call
            // LoadReferencedItemsFromDB, which BeforeExport does when not saving to the database.
            TrustedFileLists = null;
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);

            AfterSave();
        }

        /// <summary>
        /// Do work after saving to DB
        /// </summary>
        private void AfterSave()
        {
            // This is skipped when there is no previous exportable to compare with.
            if (_previousExportable == null)
                return;

            //
            // Re-save any endpoint security configs that reference this behavior
            //

            ArrayList items = EndpointSecurity.GetBehaviors();
            if (items != null)
            {
                bool save;
                ExportableSaveState estate;

                foreach (EndpointSecurity item in items)
                {
                    save = false;
                    // A config that references this behavior as both trusted and untrusted is
                    // still saved only once.
                    if (!string.IsNullOrEmpty(item.TrustedHIPSGuid))
                    {
                        if (item.TrustedHIPSGuid == this.Guid)
                            save = true;
                    }

                    if (!string.IsNullOrEmpty(item.UntrustedHIPSGuid))
                    {
                        if (item.UntrustedHIPSGuid == this.Guid)
                            save = true;
                    }

                    if (save)
                    {
                        // The save state is reset for the nested save and restored afterwards, so
                        // the outer save's state does not leak into the config's save.
                        estate = ExportableSaveState.PushAndResetSaveState();
                        item.SaveAfterPolicyModification(DB.db);
                        ExportableSaveState.PopSaveState(estate);
                    }
                }
            }
        }

        public override bool WriteConfigurationXML(System.IO.MemoryStream streamMem, bool enableConfiguration)
        {
            try
            {
                return true;
            }
            catch (Exception x)
            {
                RollingLog.Log("WriteHipsBehaviorXML failed: " + x.ToString() );
                String exceptionMessage = x.Message;
                return false;
            }
        }

        /// <summary>
        /// Appends the name of each referencing config at most once, because of the else-if, and
        /// returns true if any config matched. The caller's list is not cleared first.
        /// </summary>
        public override bool IsInUse(ref List<string> configurationNames)
        {
            bool result = false;

            ArrayList items = EndpointSecurity.GetBehaviors();
            if (items != null)
            {
                foreach (EndpointSecurity item in items)
                {
                    if (!string.IsNullOrEmpty(item.TrustedHIPSGuid) && item.TrustedHIPSGuid == this.Guid)
                    {
                        configurationNames.Add(item.Name);
                        result = true;
                    }
                    else if (!string.IsNullOrEmpty(item.UntrustedHIPSGuid) && item.UntrustedHIPSGuid == this.Guid)
                    {
                        configurationNames.Add(item.Name);
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
