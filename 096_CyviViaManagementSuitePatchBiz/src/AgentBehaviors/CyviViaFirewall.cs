/*
 * Defines a firewall configuration that is stored in the database as an agent behavior and
 * packaged for agents. Static helpers find or create the default configuration. Instance state
 * holds the mode, learning and logging periods, file-sharing switches, trusted scope addresses,
 * rules and the GUIDs of trusted file lists. OnSaveToDB first saves the in-memory TrustedFileLists
 * and rebuilds the GUID fields from them, then drops the lists, and AfterSave resaves each
 * EndpointSecurity behavior that points here. AddFilesToZip writes Firewall.xml through
 * WriteConfigurationXML, plus .def and .idx files built from the merged trusted files, and
 * FirewallRule turns each rule's limits into a filter expression for that XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Data;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    public class CyviViaFirewall : SecurityConfiguration
    {
        /// <summary>
        /// Every instance, including one built by XmlSerializer, starts with the firewall behavior
        /// type; the other fields take their declared defaults.
        /// </summary>
        public CyviViaFirewall()
        {
            BehaviorType = BehaviorTypeEnum.CyviViaFirewall;
        }

        /// <summary>
        /// Gives a new configuration a numbered default name and links the default trusted file
        /// list as both its learning list and its only trusted list; nothing is saved here.
        /// </summary>
        public static CyviViaFirewall GetNewBehavior()
        {
            CyviViaFirewall fs = new CyviViaFirewall();
            fs.Name = String.Format(PatchResources.GetString("CyviViaFirewallSettings.DefaultName"), AgentBehavior.GetNextID());

            //By default, CyviVia Firewall (both builtins) use the Default Learning advanced list.
            fs.LearningListGuid = TrustedFileList.GetDefaultBehavior().Guid;
            fs.TrustedFileListGuids.Add(fs.LearningListGuid);

            return fs;
        }

        /// <summary>
        /// Returns the behavior recorded as the default if it can still be found. Otherwise it
        /// builds a new one with OwnerID 1 and no Owner and saves it. It does not record the new
        /// GUID as the default; GetBehaviors does that when it creates one.
        /// </summary>
        public static CyviViaFirewall GetDefaultBehavior()
        {
            CyviViaFirewall fs = null;
            string behaviorID = AgentBehavior.GetDefaultBehaviorID(BehaviorTypeEnum.CyviViaFirewall);
            if (!string.IsNullOrEmpty(behaviorID))
            {
                fs = (CyviViaFirewall)AgentBehavior.FindWithGuid(BehaviorTypeEnum.CyviViaFirewall, behaviorID);
                if (fs != null)
                    return fs;
            }

            fs = CyviViaFirewall.GetNewBehavior();
            fs.Owner = null;
            fs.OwnerID = 1;
            fs.Save(true);

            return fs;
        }

        /// <summary>
        /// Lists every stored configuration. When there are none, it creates the default and
        /// records its GUID as the default, so the returned list is never empty.
        /// </summary>
        public static ArrayList GetBehaviors()
        {
            ArrayList retVal = new ArrayList();
            List<Exportable> behaviors = Exportable.EnumerateInDB(typeof(CyviViaFirewall));
            foreach (AgentBehavior agentBehavior in behaviors)
            {
                retVal.Add(agentBehavior);
            }

            if (retVal.Count == 0)
            {
                CyviViaFirewall def = GetDefaultBehavior();
                AgentBehavior.SetDefaultBehaviorID(BehaviorTypeEnum.CyviViaFirewall, def.Guid);
                retVal.Add(def);
            }

            return retVal;
        }

        /// <summary>
        /// When this is false, or the caller passes enableConfiguration false, the XML Mode is
        /// written as Off whatever FirewallMode holds.
        /// </summary>
        public bool EnableCyviViaFirewall = true;
        public ProtectionMode FirewallMode = ProtectionMode.Auto;
        /// <summary>
        /// When a Use flag is false, its day count is written as 0, so 0 in the XML means that
        /// period is not used.
        /// </summary>
        public bool UseAutoLearnDays = true;
        public int AutoLearnDays = 3;
        public bool UseAutoLogDays = false;
        public int AutoLogDays = 3;
        public bool AllowFileSharingTrusted = false;
        public bool AllowFileSharingUntrusted = false;
        public bool LearningMatchAnyList = false;

        /// <summary>
        /// The GUIDs are the lasting link to trusted lists; TrustedFileLists holds loaded or newly
        /// created list objects and is set to null at the end of each save.
        /// </summary>
        public List<string> TrustedFileListGuids = new List<string>();
        public List<TrustedFileList> TrustedFileLists = new List<TrustedFileList>();
        
        /// <summary>
        /// Expected to be one of TrustedFileListGuids; a complete save repoints it to the first
        /// saved list, or to the default list, when it no longer matches.
        /// </summary>
        public string LearningListGuid = "";
        
        /// <summary>
        /// Serialized as a Rules element of Rule items; it has no initializer, so it stays null
        /// until it is set or deserialized.
        /// </summary>
        [XmlArray("Rules"), XmlArrayItem("Rule", typeof(FirewallRule))]
        public ArrayList Rules;

        /// <summary>
        /// Adds a %SUBNET% address entry to the trusted scope in the XML.
        /// </summary>
        public bool TrustClientSubnet = false;

        #region Legacy Upgrade
        /// <summary>
        /// Accepts an older Files element on read only. When it is deserialized with entries, each
        /// FileEntry is converted and added to a new trusted file list named after this
        /// configuration, and that list is appended to TrustedFileLists for the next complete save
        /// to store and link. The getter returns null, so the element is never written back.
        /// </summary>
        [XmlArray("Files")]
        public FileEntry[] UpgradeCertifiedFiles
        {
            get {return null;}
            set
            {
                if (value != null)
                {
                    TrustedFileList list = TrustedFileList.GetNewBehavior();
                    list.Name = String.Format(PatchResources.GetString("TrustedFileList.UpgradeName"), Name);
                    list.OwnerID = OwnerID;
                    list.Owner = Owner;
                    foreach (FileEntry fe in value)
                    {
                        list.Add(fe.UpgradeFileEntry());
                    }
                    TrustedFileLists.Add(list);
                }
            }
        }
        #endregion

        /// <summary>
        /// Each condition's Value is written as the IP of one trusted scope Address.
        /// </summary>
        public List<LocationCondition> TrustedScopeConditions = new List<LocationCondition>();

        /// <summary>
        /// Appends the name of every EndpointSecurity behavior that uses this configuration as its
        /// trusted or untrusted firewall, once per behavior, and returns whether any did; the list
        /// passed in is added to, not cleared.
        /// </summary>
        public override bool IsInUse(ref List<string> configurationNames)
        {
            bool inUse = false;
            ArrayList psCores = EndpointSecurity.GetBehaviors();
            if (psCores != null)
            {
                foreach (EndpointSecurity psCore in psCores)
                {
                    if (!string.IsNullOrEmpty(psCore.TrustedCyviViaFirewallGuid) && (psCore.TrustedCyviViaFirewallGuid == Guid))
                    {
                        configurationNames.Add(psCore.Name);
                        inUse = true;
                    }
                    else if (!string.IsNullOrEmpty(psCore.UntrustedCyviViaFirewallGuid) && (psCore.UntrustedCyviViaFirewallGuid == Guid))
                    {
                        configurationNames.Add(psCore.Name);
                        inUse = true;
                    }
                }
            }

            return inUse;
        }

        /// <summary>
        /// Returns null instead of throwing when the bytes are not a valid serialized
        /// configuration; the error and the bytes read as ASCII are logged.
        /// </summary>
        public static CyviViaFirewall Deserialize(byte[] bytes)
        {
            CyviViaFirewall retVal = null;

            try
            {
                MemoryStream memStream = new MemoryStream(bytes);
                XmlSerializer ser = new XmlSerializer(typeof(CyviViaFirewall));
                retVal = ser.Deserialize(memStream) as CyviViaFirewall;
            }
            catch (Exception ex)
            {
                string xml = System.Text.ASCIIEncoding.ASCII.GetString(bytes);
                RollingLog.Log("CyviViaFirewall.Deserialize: {0}\n{1}\n", ex.ToString(), xml);
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Adds three entries under folderName: Firewall.xml, then Firewall.def and Firewall.idx
        /// built from the files of all linked trusted lists. An empty folderName puts them at the
        /// zip root; otherwise a backslash is appended. Any exception ends the method quietly, so
        /// entries added before it stay in the zip.
        /// </summary>
        public void AddFilesToZip(ZipFile zipFile, string folderName, bool enableConfiguration)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderName))
                    folderName += "\\";
                using (MemoryStream tempStream = new MemoryStream())
                {
                    using (MemoryStream defStream = new MemoryStream())
                    {
                        using (MemoryStream idxStream = new MemoryStream())
                        {
                            if (!WriteConfigurationXML(tempStream, enableConfiguration))
                                return;
                            zipFile.AddFile(tempStream, String.Format("{0}{1}", folderName, "Firewall.xml"));
                            
                            // A list goes in at the front only when it has more files than the
                            // current front, which leaves the largest list at index 0. For
                            // example, counts 5, 9, 3 give 9, 5, 3, and 5, 3, 9 also give 9, 5, 3;
                            // only the front position is ordered.
                            List<TrustedFileList> listsByDescendingFileCount = new List<TrustedFileList>();
                            foreach (string guid in TrustedFileListGuids)
                            {
                                TrustedFileList current = (TrustedFileList)AgentBehavior.FindWithGuid(BehaviorTypeEnum.TrustedFileList, guid);
                                if ((listsByDescendingFileCount.Count > 0) && (current.Files.Count > listsByDescendingFileCount[0].Files.Count))
                                    listsByDescendingFileCount.Insert(0, current);
                                else
                                    listsByDescendingFileCount.Add(current);
                            }

                            // The largest list is the base, and the files of every other list are
                            // added to it one by one; how a repeated file is handled is up to
                            // TrustedFileList.Add.
                            TrustedFileList mergedList = listsByDescendingFileCount[0];
                            for(int i=1; i<listsByDescendingFileCount.Count; i++)
                            {
                                foreach (TrustedFile file in listsByDescendingFileCount[i].Files)
                                    mergedList.Add(file);
                            }

                            // The .def and .idx both come from this one PcPassDef, so they
                            // describe the same merged file set.
                            PcPassDef pcpass2Def = new PcPassDef(mergedList.Files, false);
                            pcpass2Def.WriteToMemory(defStream);
                            zipFile.AddFile(defStream, String.Format("{0}{1}", folderName, "Firewall.def"));

                            pcpass2Def.WriteIdxToMem(idxStream);
                            zipFile.AddFile(idxStream, String.Format("{0}{1}", folderName, "Firewall.idx"));
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Replaces TrustedFileLists with copies loaded by GUID at the given level, in the order of
        /// TrustedFileListGuids.
        /// </summary>
        private void LoadReferencedItemsFromDB(DBLoadSaveLevel whatToLoad)
        {
            if (TrustedFileLists != null)
                TrustedFileLists.Clear();
            else
                TrustedFileLists = new List<TrustedFileList>();
            foreach (string behaviorGuid in TrustedFileListGuids)
                TrustedFileLists.Add((TrustedFileList)LoadFromDB(typeof(TrustedFileList), whatToLoad, behaviorGuid));
        }

        public override void BeforeExport()
        {
            // Saving to DB always calls BeforeExport...but unlike Endpoint Security, there isn't global state to track attributes marked
            // with SaveAttribute.ExportOnly.  So we might already have our referenced items in memory.  We only need to load them
            // if we're exporting, and BeforeExport is the first chance we have.  So we check the state value here before forcing
            // a reload.
            if (!ExportableSaveState.SavingToDB)
            {
                RollingLog.Log("CyviViaFirewall.BeforeExport for '{0}': reloading any referenced items", Name);
                LoadReferencedItemsFromDB(DBLoadSaveLevel.Everything);
            }
            else
            {
                RollingLog.Log("CyviViaFirewall.BeforeExport for '{0}': NOT reloading info", Name);
            }

            //Some also have other referenced objects, in particular, Punchthroughs.  At time of writing, EPS is the only one with those,
            //so we don't actually override or call anywhere to handle that.

            base.BeforeExport();
        }

        /// <summary>
        /// At Complete level or above, in-memory lists are saved before this configuration, and
        /// their Guid is read again after SaveToDB; when GuidMapper is enabled they also take this
        /// configuration's owner. TrustedFileListGuids is rebuilt from the saved Guids.
        /// LearningListGuid follows its list by matching the Guid held before the save.
        /// </summary>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            if ((int)whatToSave >= (int)DBLoadSaveLevel.Complete)
            {
                if ((TrustedFileLists != null) && (TrustedFileLists.Count > 0))
                {
                    string prevLearningListGuid = LearningListGuid;
                    TrustedFileListGuids.Clear();
                    LearningListGuid = string.Empty;
                    foreach (TrustedFileList curItem in TrustedFileLists)
                    {
                        string curItemGuid = curItem.Guid;

                        if (GuidMapper.Enabled)
                        {
                            curItem.OwnerID = OwnerID;
                            curItem.Owner = Owner;
                        }

                        curItem.SaveToDB(failIfCoresDontMatch, whatToSave);
                        TrustedFileListGuids.Add(curItem.Guid);
                        if(prevLearningListGuid == curItemGuid)
                            LearningListGuid = curItem.Guid;
                    }

                    //No longer exists, replace with the first one.
                    if(string.IsNullOrEmpty(LearningListGuid))
                        LearningListGuid = TrustedFileListGuids[0];
                }


                // Reached when no lists were in memory and none are linked, or when no learning
                // list was set. The default trusted file list is appended and becomes the learning
                // list, so a configuration saved at this level always has one.
                if ((TrustedFileListGuids.Count == 0) || string.IsNullOrEmpty(LearningListGuid))
                {
                    //I actually am just going to fall back to the built in default.  One reason is that we won't really
                    //want to allow not having one at all.  Another is because if we truly allow multiple lists, then
                    //this should actually be replaced with something better (This was just cloned from EPS)

                        LearningListGuid = TrustedFileList.GetDefaultBehavior().Guid;//Don't want to keep creating a new one, or else we'll waste amazon of space.
                    TrustedFileListGuids.Add(LearningListGuid);
                }
            }


            // Runs only when SyncEnabled differs from _previousExportable. Turning sync on reloads
            // the linked lists and saves the new flag, attributes only, on each list that differs.
            // Turning it off leaves the lists alone.
            if (_previousExportable != null && SyncEnabled != _previousExportable.SyncEnabled)
            {
                //When we enable sync, we also want to sync our include files.  Normally we don't want to do that, since
                //lots of files could refrenced by lots of different locations.
                if ((SyncEnabled == SyncEnabledEnum.Yes))
                {
                    LoadReferencedItemsFromDB(whatToSave);
                    if (TrustedFileLists != null && TrustedFileLists.Count > 0)
                    {
                        foreach (TrustedFileList curIncludeFile in TrustedFileLists)
                        {
                            if (curIncludeFile.SyncEnabled != SyncEnabled)
                            {
                                curIncludeFile.SyncEnabled = SyncEnabled;
                                curIncludeFile.SaveToDB(DBLoadSaveLevel.AttributesOnly);
                            }
                        }
                    }

                }
            }

            // The lists are dropped before the base save, so it sees no list objects; afterwards
            // LoadReferencedItemsFromDB, through BeforeExport for example, must run before they
            // are used again.
            TrustedFileLists = null;
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
            AfterSave();
        }

        /// <summary>
        /// Does nothing when _previousExportable is null. Each EndpointSecurity behavior using this
        /// configuration as its trusted or untrusted firewall is resaved through
        /// SaveAfterPolicyModification inside a pushed and reset save state, which is popped
        /// afterwards so this save's state comes back.
        /// </summary>
        private void AfterSave()
        {
            if (_previousExportable == null)
                return;

            ArrayList euCores = EndpointSecurity.GetBehaviors();
            if (euCores != null)
            {
                foreach (EndpointSecurity euCore in euCores)
                {
                    bool affectsAgent = false;
                    if (!string.IsNullOrEmpty(euCore.TrustedCyviViaFirewallGuid) && (euCore.TrustedCyviViaFirewallGuid == Guid))
                    {
                        affectsAgent = true;
                    }
                     if (!string.IsNullOrEmpty(euCore.UntrustedCyviViaFirewallGuid) && (euCore.UntrustedCyviViaFirewallGuid == Guid))
                    {
                        affectsAgent = true;
                    }

                    if (affectsAgent)
                    {
                        ExportableSaveState stateSave = ExportableSaveState.PushAndResetSaveState();
                        euCore.SaveAfterPolicyModification(DB.db);
                        ExportableSaveState.PopSaveState(stateSave);
                    }
                }
            }
        }

        //intended to be called from AddFilesToZip
        public override bool WriteConfigurationXML(MemoryStream streamMem, bool enableConfiguration)
        {
            // The caller's flag can only turn the firewall off: the effective value is true only
            // when both it and EnableCyviViaFirewall are true. Otherwise Mode is written as Off,
            // while every other setting is still written.
            if (enableConfiguration)
                enableConfiguration = EnableCyviViaFirewall;

            try
            {
                XmlFile lists = new XmlFile();
                lists.AddDeclaration();
                System.Xml.XmlElement configuration = lists.AddRootElement("Configuration");
                lists.AddAttribute(configuration, "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
                lists.AddAttribute(configuration, "xsi:noNamespaceSchemaLocation", "Firewall.xsd");
                lists.AddAttribute(configuration, "Revision", Revision.ToString());
                lists.AddElement(configuration, "Name", Name);
                lists.AddElement(configuration, "ConfigGUID", Guid);

                System.Xml.XmlElement firewall = lists.AddElement(configuration, "Firewall");
                if (enableConfiguration)
                    lists.AddAttribute(firewall, "Mode", FirewallMode.ToString());
                else
                    lists.AddAttribute(firewall, "Mode", ProtectionMode.Off.ToString());
                lists.AddAttribute(firewall, "AutoLearnDays", UseAutoLearnDays ? AutoLearnDays.ToString() : "0");
                lists.AddAttribute(firewall, "AutoLogDays", UseAutoLogDays ? AutoLogDays.ToString() : "0");

                System.Xml.XmlElement trscope = lists.AddElement(configuration, "TrustedScope");
                // Scope addresses are written in list order, and %SUBNET% comes last when
                // TrustClientSubnet is set.
                foreach (LocationCondition ipr in TrustedScopeConditions)
                {
                    System.Xml.XmlElement address = lists.AddElement(trscope, "Address");
                    lists.AddAttribute(address, "IP", ipr.Value);
                }
                if (TrustClientSubnet)
                {
                    System.Xml.XmlElement address = lists.AddElement(trscope, "Address");
                    lists.AddAttribute(address, "IP", "%SUBNET%");
                }

                System.Xml.XmlElement trusted = lists.AddElement(configuration, "Trusted");
                lists.AddElement(trusted, "AllowFileSharing", AllowFileSharingTrusted ? "True" : "False");
                
                System.Xml.XmlElement untrusted = lists.AddElement(configuration, "Untrusted");
                lists.AddElement(untrusted, "AllowFileSharing", AllowFileSharingUntrusted ? "True" : "False");

                // Each rule writes its own Rule element under Rules; see FirewallRule.WriteToXml.
                System.Xml.XmlElement rules = lists.AddElement(configuration, "Rules");
                if (Rules != null)
                {
                    foreach (FirewallRule rule in Rules)
                        rule.WriteToXml(lists, rules);
                }

                lists.Save(streamMem);
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from a rule, is logged and reported as false; the
                // document reaches the stream only in the last step, lists.Save.
                RollingLog.Log("WriteCyviViaFirewallXML failed: " + ex.ToString());

                return false;
            }
        }
    }


    /// <summary>
    /// One firewall rule; its public fields are what XmlSerializer stores for each Rule item in a
    /// configuration's Rules.
    /// </summary>
    public class FirewallRule
    {
        public enum RuleDirection { In, Out, Both };
        public enum RuleProtocol { TCP, UDP };
        public enum RuleAction { Accept, Drop };

        public string Name;
        public bool Enabled = true;
        public RuleDirection Direction;
        public RuleAction Action;
        public RuleProtocol Protocol;
        public bool AllowBypass;
        public bool BypassOnlyTrusted;

        public bool RestrictLocalPorts;
        public bool RestrictRemotePorts;
        public bool RestrictRemoteAddresses;
        /// <summary>
        /// Port bounds default to 10000; a port range is used only when its lower bound is positive
        /// and not above the upper bound.
        /// </summary>
        public int LowerLocalPortBound = 10000;
        public int UpperLocalPortBound = 10000;
        public int LowerRemotePortBound = 10000;
        public int UpperRemotePortBound = 10000;
        /// <summary>
        /// Joined as lower-upper and passed to IPAddrRange.Ipv4SubnetFromRange when
        /// RestrictRemoteAddresses is set.
        /// </summary>
        public string LowerAddressBound;
        public string UpperAddressBound;

        /// <summary>
        /// Builds an expression from up to three parts joined with " and ". Out counts as connect,
        /// so the local port is matched as src and the remote port as dst; In and Both use the
        /// opposite sides. For example, TCP Out with local port 5000 and remote ports 80-90 gives
        /// "tcp src port 5000 and tcp dst portrange 80-90".
        /// </summary>
        public void WriteToXml(XmlFile xmlFile, System.Xml.XmlElement xmlElement)
        {
            bool isConnect = (Direction == RuleDirection.Out);
            string expression = "";
            if (RestrictLocalPorts)
            {
                string portLogic = PortExpression(isConnect, LowerLocalPortBound, UpperLocalPortBound);
                if (!string.IsNullOrEmpty(portLogic))
                    expression += portLogic;
            }
            if (RestrictRemotePorts)
            {
                string portLogic = PortExpression(!isConnect, LowerRemotePortBound, UpperRemotePortBound);
                if (!string.IsNullOrEmpty(portLogic))
                {
                    if (expression.Length > 0)
                        expression += " and ";
                    expression += portLogic;
                }
            }

            if (RestrictRemoteAddresses)
            {
                if (expression.Length > 0)
                    expression += " and ";
                expression += IPAddrRange.Ipv4SubnetFromRange(String.Format("{0}-{1}", LowerAddressBound, UpperAddressBound), isConnect ? "dst" : "src");
            }

            // The expression becomes the element text, which is empty when no restriction applies
            // or every port range was rejected; Protocol appears only inside the port parts.
            System.Xml.XmlElement rule = xmlFile.AddElement(xmlElement, "Rule", expression);
            xmlFile.AddAttribute(rule, "Direction", Direction.ToString());
            xmlFile.AddAttribute(rule, "Action", Action.ToString());
            xmlFile.AddAttribute(rule, "AllowBypass", AllowBypass ? "True" : "False");
            // RequiredPass names the pass that lets traffic bypass the rule: only the trusted one
            // when BypassOnlyTrusted is set, otherwise the general one as well. For example, an In
            // rule without BypassOnlyTrusted gives AllowTrustedNetListen,AllowNetListen.
            if (AllowBypass)
            {
                string required;
                if (isConnect)
                    required = "AllowTrustedNetConnect";
                else
                    required = "AllowTrustedNetListen";
                if (!BypassOnlyTrusted)
                {
                    if (isConnect)
                        required += ",AllowNetConnect";
                    else
                        required += ",AllowNetListen";
                }

                xmlFile.AddAttribute(rule, "RequiredPass", required);
            }
        }

        /// <summary>
        /// Returns an empty string for an invalid range, meaning a lower bound of 0 or less or one
        /// above the upper bound, and WriteToXml then drops it. Equal bounds give "port N" and
        /// others "portrange L-U", with the protocol in lower case; connect selects src, otherwise
        /// dst.
        /// </summary>
        string PortExpression(bool connect, int lowerPortBound, int upperPortBound)
        {
            string expression = "";
            if (lowerPortBound > 0 && lowerPortBound <= upperPortBound)
            {
                if (lowerPortBound == upperPortBound)
                {
                    expression += string.Format("{0} {1} port {2}", Protocol.ToString().ToLower(), connect ? "src" : "dst", lowerPortBound);
                }
                else
                {
                    expression += string.Format("{0} {1} portrange {2}-{3}", Protocol.ToString().ToLower(), connect ? "src" : "dst", lowerPortBound, upperPortBound);
                }
            }
            return expression;
        }
    }
}
