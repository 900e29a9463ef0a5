/*
 * Reads the spyware threat list from spyware.xml on the core server's ldlogon share and writes
 * each threat into the database as a spyware vulnerability. Go runs the subclass's
 * UpdateSpywareDatabase and GenerateXmls first, then IterateThreats. IterateThreats walks the
 * threat elements, and each one passes through ProcessThreatNode into ImportSpywareVulnerability.
 * That method builds a vulnerability with a single patch and the fixed platform list, then matches
 * it by ID against a cache of all spyware vulnerabilities that is loaded once. The first cached
 * match decides, through a static flag, whether existing entries are updated in place or deleted
 * and recreated. Afterwards, every cached entry not marked saved is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Transactions;
using System.Security.Cryptography.X509Certificates;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Data;


namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    /// <summary>
    /// Summary description for SpywareImporter.
    /// 
    /// </summary>
    public abstract class SpywareImporter
    {
        public const string VERSION = "1.0";        // Defines our version for the XML file, so that we can guarentee it stays in sync with epiupdate.pl

        /// <summary>
        /// When true, every imported entry is set to Enabled before the definition filter sets its
        /// status and autofix.
        /// </summary>
        protected bool _autoInclude;

        protected string _url = "";
        
        public string _spywareTypeDescription = string.Empty;
        /// <summary>
        /// Counts are read from signatures.xml once and kept as strings. Null means not yet read,
        /// and they stay null if reading fails, so the next call tries again.
        /// </summary>
        private string _spywareFamilyCount;
        private string _spywareSignatureCount;

        /// <summary>
        /// Maps Vul_ID to VulnerabilitySaveInfo and is built on first access of
        /// ExistingVulnerabilities. Each entry's saved flag records whether the current import
        /// confirmed it.
        /// </summary>
        Hashtable _existingVulnerabilities;
        private enum NeedPurge
        {
            NOT_DECIDED,
            NEED_PURGE,
            DONOT_PURGE
        }
        private string _coreName;
        /// <summary>
        /// Because this is static, all instances share the decision. IterateThreats resets it
        /// before each run, and the first threat that matches an existing entry settles it for the
        /// rest of the file.
        /// </summary>
        private static NeedPurge _needPurge = NeedPurge.NOT_DECIDED;  // Purge or not to purge for all the signatures

        /// <summary>
        /// Collects the IDs this import wrote, both in a flat list and grouped by severity code.
        /// </summary>
        public VulnerabilityTOC toc = new VulnerabilityTOC();
        private string _message = "";

        /// <summary>
        /// Both counts start null, so the first GetSpywareDefinitionInfo call reads signatures.xml.
        /// </summary>
        public SpywareImporter(bool autoInclude, string url, string spywareDescription)
        {
            _autoInclude = autoInclude;
            _url = url;
            this._spywareFamilyCount = null;
            this._spywareSignatureCount = null;
            _spywareTypeDescription = spywareDescription;
        }

        /// <summary>
        /// Loads spyware vulnerabilities of every status, and does so only once per instance. If
        /// two share a Vul_ID, Hashtable.Add throws; the exception is logged and only the first is
        /// kept. A null or empty result leaves the table empty, so every threat is then imported as
        /// new.
        /// </summary>
        private Hashtable ExistingVulnerabilities
        {
            get
            {
                if (_existingVulnerabilities == null)
                {
                    _existingVulnerabilities = new Hashtable();

                    List<Vulnerability> vulns = Vulnerability.GetVulnerabilities(Vulnerability.Statuses.All, Vulnerability.VulnerabilityType.Spyware, null, 0);
                    if (vulns != null &&
                        vulns.Count > 0)
                    {
                        foreach (Vulnerability v in vulns)
                        {
                            try
                            {
                                _existingVulnerabilities.Add(v.Vul_ID, new VulnerabilitySaveInfo(v));
                            }
                            catch (Exception ex)
                            {
                                RollingLog.Log(ex.ToString());
                            }
                        }                                                
                    }
                }

                return _existingVulnerabilities;
            }
        }

        /// <summary>
        /// The core name is fetched from the database on first use and cached for later path
        /// building.
        /// </summary>
        private string CoreName
        {
            get
            {
                if (_coreName == null)
                {
                    CyviViaDatabase str = CyviVia.ManagementSuite.Data.DB.db;
                    _coreName = str.CoreName;
                }

                return _coreName;
            }
        }

        protected string LDLogonPath
        {
            get
            {
                return CyviVia.ManagementSuite.Data.DB.LDLogonPath;
            }
        }

        /// <summary>
        /// Builds a UNC share path on the core server. For example, a core named CORE1 gives
        /// \\CORE1\ldlogon\spyware\.
        /// </summary>
        protected string SpywarePath
        {
            get
            {
                return string.Format(@"\\{0}\ldlogon\spyware\", CoreName);
            }
        }

        protected string SpyDumpFilePath
        {
            get
            {
                return Path.Combine(SpywarePath, "spyware.xml");
            }
        }

        protected string SignaturesDumpFilePath
        {
            get
            {
                return Path.Combine(SpywarePath, "signatures.xml");
            }
        }

        /// <summary>
        /// Go calls these two in order before IterateThreats, which expects spyware.xml and
        /// signatures.xml to be in SpywarePath by then.
        /// </summary>
        protected abstract bool UpdateSpywareDatabase();
        protected abstract bool GenerateXmls();

        /// <summary>
        /// Holds the failure text after Go returns false, for example when the dump file is missing
        /// or an exception is raised.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }

            set
            {
                _message = value;
            }
        }

        /// <summary>
        /// The &amp;&amp; chain stops at the first step that returns false. Go returns true only
        /// when all three steps succeed.
        /// </summary>
        public bool Go()
        {
            RollingLog.Log("SpywareImporter.Go()...");
            RollingLog.Log("  Using SpywareImporter: [{0}]", this.GetType().Name);
            RollingLog.Log("  SpyDumpFile: {0}", SpyDumpFilePath);
            return ((UpdateSpywareDatabase() && GenerateXmls() && IterateThreats()));
        }

        /// <summary>
        /// Returns false if spyware.xml is missing or if any exception is thrown while reading or
        /// importing. The catch also covers malformed XML.
        /// </summary>
        private bool IterateThreats()
        {
            RollingLog.Log("SpywareImporter.IterateThreats()...");
            ProgressEvent.TriggerEvent(ProgressEventTypes.StepComplete, PatchResources.GetString("Progress.ExtractingSpywareFromDatabase2"));
            try
            {
                RollingLog.Log("  Looking for spyware.xml...");
                if (!File.Exists(SpyDumpFilePath))
                {
                    // if the file doesn't exist, bail out
                    Message = String.Format(PatchResources.GetString("Progress.CantFindSpywareImportFile"), SpyDumpFilePath);
                    RollingLog.Log("  " + Message);
                    ProgressEvent.TriggerEvent(ProgressEventTypes.Error, Message);
                    return false;
                }

                RollingLog.Log("  Looking for signatures.xml...");
                // Returns an empty string if signatures.xml is missing or unreadable. The import
                // still continues in that case.
                string spywareDefinitionInfo = GetSpywareDefinitionInfo(PatchResources.GetString("SpywareDefinitionInformation.UpdateDialog"));

                RollingLog.Log(spywareDefinitionInfo);
                ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, spywareDefinitionInfo);
                
                RollingLog.Log("  Importing spyware.xml...");
                XPathDocument doc = new XPathDocument(SpyDumpFilePath);
                XPathNavigator nav = doc.CreateNavigator();
                // move into the root element
                nav.MoveToRoot();
                nav.MoveToFirstChild();
                // our first actual node is a threats node
                nav.MoveToFirstChild();
                // Resets the shared decision so a previous run's purge choice does not carry over
                // into this file.
                _needPurge = NeedPurge.NOT_DECIDED;
                int count = 0;      // is there a better way to see how many nodes are in a navigator?
                // The do/while handles the node the navigator is on before advancing, and
                // MoveToNext only moves between siblings. The child elements inside each threat
                // are read by ProcessThreatNode, not visited here.
                do
                {
                    ProcessThreatNode(nav);
                    count++;
                } while (nav.MoveToNext());

                RollingLog.Log("  Removing old useless spyware content...");
                ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, PatchResources.GetString("Progress.RemovingOldSpyware"));
                // Removes every cached entry whose saved flag is still false. The flag is set only
                // on the in-place update path, so the outcome depends on the purge decision made
                // during the loop above. A failed removal is reported and the loop continues.
                foreach (VulnerabilitySaveInfo v in ExistingVulnerabilities.Values)
                {
                    if (!v.saved)
                    {
                        // delete this one
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, String.Format(PatchResources.GetString("EventText.DeletingVulnerabilityNoLang"), v.v.Vul_ID));
                        if (!v.v.RemoveFromDB())
                        {
                            ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.FailedToDelete"), v.v.Vul_ID));
                        }
                    }
                }

                RollingLog.Log("SpywareImporter.IterateThreats()...Done.");

                // Reuses the counts cached by the first call instead of reading signatures.xml
                // again.
                spywareDefinitionInfo = GetSpywareDefinitionInfo(PatchResources.GetString("SpywareDefinitionInformation.UpdateDialog.Imported"));

                ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, spywareDefinitionInfo);
                ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, PatchResources.GetString("Progress.DoneImportingSpyware"));
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                RollingLog.Log(ex.ToString());
                RollingLog.Log("SpywareImporter.IterateThreats()...Failed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// sMessage is a format string: {0} receives the family count and {1} the signature count.
        /// Returns an empty string when the file is missing or fails to deserialize, and leaves the
        /// counts null so a later call retries.
        /// </summary>
        private string GetSpywareDefinitionInfo(string sMessage)
        {
            if(this._spywareFamilyCount == null || this._spywareSignatureCount == null)
            {
                //  check if the signatures.xml file exists before attemptin to read in the number of signatures
                if (!File.Exists(SignaturesDumpFilePath))
                {
                    RollingLog.Log(string.Format("GetSpywareDefinitionInfo ERROR: file {0} not found. Cannot display spyware definition information.", SignaturesDumpFilePath));
                    return string.Empty;
                }
                try
                {
                    SignatureXML sig = SignatureXML.Deserialize(SignaturesDumpFilePath);
                    this._spywareFamilyCount = sig.family.ToString();
                    this._spywareSignatureCount = sig.SignaturesCount.ToString();
                }
                catch (Exception ex)
                {
                    RollingLog.Log(ex.ToString());
                    return string.Empty;
                }
            }

            return string.Format(sMessage, _spywareFamilyCount, _spywareSignatureCount);
        }

        /// <summary>
        /// The ID comes from the trimmed ID attribute and also serves as the title. A node with no
        /// attributes at all is reported and skipped. A node with attributes but no ID gets an
        /// empty ID, because GetAttribute returns an empty string for a missing attribute. Missing
        /// child elements become empty strings, and an empty TAC gives severity 6.
        /// </summary>
        private void ProcessThreatNode(XPathNavigator nav)
        {
            string ID = "";

            if (nav.HasAttributes)
            {
                // pull out our attributes
                ID = nav.GetAttribute("ID", "");
                ID = ID.Trim();
            }
            else
            {
                ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.SpywareHasNoID"), nav.LocalName));
                return;
            }

            string vulnerabilityID = ID;
            string title = ID;
            string tac = GetChildNodeValueAsString(nav, "TAC");
            string category = GetChildNodeValueAsString(nav, "Category");
            string description = GetChildNodeValueAsString(nav, "Description");
            ImportSpywareVulnerability(vulnerabilityID, title, EscapeInvalidXMLChars(description), GetSeverityFromTAC(tac), category);
        }

        /// <summary>
        /// Evaluates ./Name/text() relative to the current threat element and returns only the
        /// first text node. For example, &lt;Category&gt;Adware&lt;/Category&gt; yields "Adware"; a
        /// missing element yields an empty string.
        /// </summary>
        private string GetChildNodeValueAsString(XPathNavigator nav, string nodeName)
        {
            XPathExpression expr;
            XPathNodeIterator t;

            expr = nav.Compile(string.Format("./{0}/text()", nodeName));
            t = (XPathNodeIterator)nav.Evaluate(expr);

            if (t != null &&
                t.Count > 0)
            {
                t.MoveNext();
                return t.Current.Value;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Replaces &amp; first so the entities produced by the later replacements are not escaped
        /// a second time. For example, "a&lt;b&amp;c" becomes "a&amp;lt;b&amp;amp;c". Quotes are
        /// left unchanged.
        /// </summary>
        private string EscapeInvalidXMLChars(string data)
        {
            data = data.Replace("&", "&amp;");
            data = data.Replace(">", "&gt;");
            data = data.Replace("<", "&lt;");
            return data;
        }

        /// <summary>
        /// Maps TAC inversely onto severity codes: 3 or less gives 4, 4 to 5 gives 3, 6 to 7 gives
        /// 2, and 8 or more gives 1. For example, TAC "6" gives 2, and "-1" gives 4. A TAC that is
        /// empty or not an integer returns 6 without going through the mapping.
        /// </summary>
        private int GetSeverityFromTAC(string tac)
        {
            int sev = 6;
            try
            {
                sev = Int32.Parse(tac);
            }
            catch (Exception)
            {
                return sev;
            }

            if (sev <= 3)
                sev = 4;
            else if (sev > 3 && sev <= 5)
                sev = 3;
            else if (sev > 5 && sev <= 7)
                sev = 2;
            else if (sev > 7)
                sev = 1;

            return sev;
        }

        /// <summary>
        /// Returns a new array on every read, so a caller changing its copy cannot affect others.
        /// This list is attached to every imported patch and is also the reference that
        /// ComparePlatforms checks stored entries against.
        /// </summary>
        public static  String[] SupportPlatforms
        {
            get
            {
                string[] supported = {
                 "win2k",
                 "winxp",
                 "win2k3",
                 "win2k3-x64",
                 "winvista",
                 "winvista-x64",
                 "win2008",
                 "win2008-x64",
                 "win2008r2-x64",
                 "win7",
                 "win7-x64"
                 };
                return supported;
            }
        }

        /// <summary>
        /// Returns true when the entry's stored platforms match SupportPlatforms in count and every
        /// stored FilePrefix appears in the list. For example, a stored set lacking win7-x64 has 10
        /// items against 11, which returns false and leads to a purge.
        /// </summary>
        private bool ComparePlatforms(Vulnerability oldVul)
        {
            ArrayList oldPlatform = Vulnerability.GetAssociatedPlatforms(oldVul.Vul_ID);

            if (oldPlatform.Count != SupportPlatforms.Length)
            {
                return false;
            }
            bool found;
            foreach (Platform p in oldPlatform)
            {
                found = false;
                foreach (String platform in SupportPlatforms)
                {
                    if (p.FilePrefix == platform)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        private void ImportSpywareVulnerability(string id, string title, string description, int severity, string category)
        {
            VulnerabilityXML vXML = new VulnerabilityXML(new Vulnerability(id, "INTL"));
            // For EPIUpdates we only need one header
            PatchXML pXML = new PatchXML(new Patch(id, "", -1));

            foreach (String p in SupportPlatforms)
            {
                pXML.AssociatedPlatforms.Add(p);
            }

            pXML.Download = "DManual";
            pXML.Silent = "CRSYes";
            pXML.Reboot = "RMaybe";
            // The threat ID is also used as the patch's unique file name.
            pXML.UniqueFilename = id;

            vXML.Title = title;
            vXML.Description = description;
            vXML.Severity = severity;
            vXML.AssociatedPatches.Add(pXML);
            vXML.Type = Vulnerability.VulnerabilityType.Spyware;
            vXML.Category = category;

            // This status is chosen before SetStatusAndAutofixBasedOnDefinitionFilter runs, so
            // that call sees it.
            if (_autoInclude || vXML._v.Alert)
            {
                vXML.Status = Vulnerability.Statuses.Enabled;
            }

            vXML.SetStatusAndAutofixBasedOnDefinitionFilter();

            // Keys are database Vul_IDs, so the match is an exact string comparison against the
            // trimmed XML ID.
            if (ExistingVulnerabilities.Contains((object)id))
            {
                // Update existing entry...
                VulnerabilitySaveInfo vDB = (VulnerabilitySaveInfo)ExistingVulnerabilities[id];

                // Only the first existing match decides the mode. If its platforms equal
                // SupportPlatforms, every later existing entry is updated in place; otherwise
                // every later existing entry is deleted and recreated from the XML.
                if (_needPurge == NeedPurge.NOT_DECIDED)
                {
                    // Check if we have all the Patches and Detections already 
                    if (ComparePlatforms(vDB.v))
                    {
                        // No engine update, update the incremental update only
                        _needPurge = NeedPurge.DONOT_PURGE;
                    }
                    else
                    {
                        RollingLog.Log("  ---- Engine Update: We NEED TO PURGE the old content ----");
                        RollingLog.Log("  Purging old out-of-date spyware content for current engine while updating...");
                        // We found new Engine, need to delete the old content
                        _needPurge = NeedPurge.NEED_PURGE;
                    }
                }

                if (_needPurge == NeedPurge.DONOT_PURGE)
                {
                    bool updated = false;

                    // On the in-place path, a repeated ID within the same file is applied only
                    // once.
                    if (vDB.saved)
                    {
                        // can happen if we get the same entry in the sfdump twice
                        return;
                    }

                    // Marked saved before any change is written, so the cleanup in IterateThreats
                    // keeps this entry even if Save below fails.
                    vDB.saved = true;

                    if (vDB.v.Title != vXML.Title)
                    {
                        updated = true;
                        vDB.v.Title = vXML.Title;
                    }

                    // Descriptions are compared trimmed, so whitespace-only differences don't
                    // count as a change, but the new value is stored untrimmed.
                    if (vDB.v.Description.Trim() != vXML.Description.Trim())
                    {
                        updated = true;
                        vDB.v.Description = vXML.Description;
                    }

                    if (vDB.v.SeverityCode != vXML.Severity)
                    {
                        updated = true;
                        vDB.v.SeverityCode = vXML.Severity;
                    }

                    if (vDB.v.Category != vXML.Category)
                    {
                        updated = true;
                        vDB.v.Category = vXML.Category;
                    }

                    // Only entries with a changed field are saved and recorded in toc. An entry
                    // with no differences is still marked saved and left untouched.
                    if (updated)
                    {
                        ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, String.Format(PatchResources.GetString("Progress.UpdatingEntry"), vDB.v.Vul_ID));
                        toc.NewVulnerabilitiesBySeverity[severity].Add(id);
                        toc.Entries.Add(id);
                        if (!vDB.v.Save())
                        {
                            ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.FailedUpdateSpywareEntry"), vDB.v.Vul_ID));
                            return;
                        }                      
                    }
                }
                else
                {
                    // On the purge path the stored row is removed and rebuilt from the XML, and
                    // saved is never set for it. A failed removal is reported, but the new entry
                    // is still recorded and saved.
                    ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, String.Format(PatchResources.GetString("EventText.DeletingVulnerabilityNoLang"), vDB.v.Vul_ID));
                    if (!vDB.v.RemoveFromDB())
                    {
                        ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.FailedToDelete"), vDB.v.Vul_ID));
                    } 
                    ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, id);
                    toc.NewVulnerabilitiesBySeverity[severity].Add(id);
                    toc.Entries.Add(id);
                    // Group membership is set only when the save succeeds. toc already lists the
                    // ID either way.
                    if (vXML.SaveToDB(-1))
                    {                       
                        vXML.SetGroupMembershipAndDisableReplacedBasedOnDefinitionFilter();
                    }
                }
                // FALL THRU ON BOTH PATHS
            }
            else
            {
                // An ID not in the cache is recorded in toc before saving, so toc lists it even if
                // SaveToDB returns false.
                ProgressEvent.TriggerEvent(ProgressEventTypes.StandardText, id);
                toc.NewVulnerabilitiesBySeverity[severity].Add(id);
                toc.Entries.Add(id);
                if (vXML.SaveToDB(-1))
                {
                    vXML.SetGroupMembershipAndDisableReplacedBasedOnDefinitionFilter();
                }
            }
        }
    }
}
