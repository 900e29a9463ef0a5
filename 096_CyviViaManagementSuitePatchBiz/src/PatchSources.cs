/*
 * Holds the process-wide patch content configuration: published source lists, download sites,
 * languages, patch share locations, and proxy and account settings. The Sources property loads it
 * lazily through Deserialize. Deserialize imports a patchsources.xml file from the main directory
 * or reads the PatchSettings store, and merges the local published list when no sites are known.
 * The full source list is what gets saved, while VulnerabilityInfoRelativePaths is a cached
 * license-filtered view rebuilt whenever the full list is reassigned. MergeNewPatchSourcesContent
 * reads a newer published list, keeps the user's Enabled choices and saves through Serialize, and
 * GetPreferredSourceSite probes sites to find one that answers.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
	[XmlInclude(typeof(PatchSource))]
	public class PatchSources
	{
        /// <summary>
        /// Bit flags, combined with OR; for example, Critical | High is 6.
        /// </summary>
        [Flags]
		public enum AlertSeveritiesEnum
		{
			None = 0,
			ServicePack = 1,
			Critical = 2,
			High = 4,
			Medium = 8,
			Low = 16,
			NA = 32
		}

        /// <summary>
        /// Also bit flags; for example, AvQuarantineSucceeded | VirusOutbreak is 136.
        /// </summary>
        [Flags]
        public enum AVAlertMask
        {
            None = 0,
            AvRepairSucceeded = 2,
            AvQuarantineFailed = 4,
            AvQuarantineSucceeded = 8,
            SuspiciousQuarantineFailed = 16,
            SuspiciousQuarantineSucceeded = 32,
            SuspiciousNoActionTaken = 64,
            VirusOutbreak = 128
        }

		/// <summary>
		/// Backing store for Sources. The getter fills it on first read and the setter replaces it,
		/// so every caller of Sources shares one instance.
		/// </summary>
		private static PatchSources _sources;
        /// <summary>
        /// A localized file name is the three-letter language prefix followed by this suffix. With
        /// prefix ENU it equals ENU_PatchSourcesName, which is the fallback used when the localized
        /// file is absent.
        /// </summary>
        private const String PatchSourcesName = "_PatchSources902.xml";
        private const String ENU_PatchSourcesName = "ENU_PatchSources902.xml";
        public static PatchSources Sources
        {
            get
            {
                // First access runs Deserialize, which may read a file, the settings store and the
                // local published list.
                if (_sources == null)
                {
                    _sources = Deserialize();
                }
                return _sources;
            }
            set
            {
                _sources = value;
            }
        }

		private string _corename;
		[XmlIgnore]
		public string CoreName
		{
			get
			{
				// Read from the database once and cached; the property is XmlIgnore, so it never
				// enters the saved XML.
				if(_corename == null)
				{
					CyviViaDatabase db = DB.db;
					_corename = db.CoreName;
				}
				return _corename;
			}
		}

        public string PatchesSrcDir(PatchSource ps)
        {
            if (ps == null)
            {
                ps = this.GetPreferredSourceSite();
                if (ps == null)
                {
                    return "";
                }
            }
            return ps.URL + PatchesSrcRelativePath;
        }
        /// <summary>
        /// The stored value keeps a %corename% placeholder: the getter substitutes the current core
        /// name, and the setter turns every occurrence of the core name back into the placeholder.
        /// Example: with core name CORE1, setting \\CORE1\LDLogon\patch stores
        /// \\%corename%\LDLogon\patch. As a public read/write property it is serialized in expanded
        /// form and converted back through the setter on load.
        /// </summary>
        public string PatchDir
        {
            get
            {
                return _patchesDir.Replace("%corename%", CoreName);
            }
            set
            {
                _patchesDir = value.Replace(CoreName, "%corename%");
            }
        }
        /// <summary>
        /// Uses the same placeholder handling as PatchDir. Serialize also stores the expanded value
        /// separately under the PatchesURL key.
        /// </summary>
        public string PatchesURL
        {
            get
            {
                return _patchesURL.Replace("%corename%", CoreName);
            }
            set
            {
                _patchesURL = value.Replace(CoreName, "%corename%");
            }
        }

        /// <summary>
        /// These defaults apply when no saved settings exist or the saved XML omits an element.
        /// </summary>
        public bool AutoInclude = true;
        public bool AutoDownloadDetectedOnly = true;
        public string PatchesSrcRelativePath = "";
        public string LDAVRelativePath = "";
        public string CVEMoreInfo = "";
        public bool AutoDownload = false;
        public bool GroupPatchesByLangVendor = false;
        public bool DeleteOrphanPatches = false;
        public int MaxPatchAgeToKeep = 0;
        public PatchSources.AlertSeveritiesEnum AlertSeverities;
        private string _patchesDir = @"\\%corename%\LDLogon\patch";
        private string _patchesURL = @"http://%corename%/LDLogon/patch";
        public string Username = "";
        /// <summary>
        /// Kept in memory as plain text and excluded from the XML; PasswordEncoded carries it under
        /// the Password element.
        /// </summary>
        [XmlIgnore]
        public string Password = "";

		[XmlElement("Password", typeof(string))]
		public string PasswordEncoded
		{
			get
			{
                // Writes the Base64 of the UTF-8 bytes, so ab becomes YWI=, and an empty password
                // gives an empty string.
                return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(this.Password));
			}
            set
			{
				// An empty element restores an empty password. Text that is not valid Base64 makes
				// FromBase64String throw, which fails the whole deserialization.
				if (value.Length == 0)
				{
					this.Password = "";
					return;
				}
				byte[] decodedData = Convert.FromBase64String(value);
                this.Password = System.Text.Encoding.UTF8.GetString(decodedData);
			}
		}

        /// <summary>
        /// The proxy properties below are plain wrappers. Their explicit XmlElement names fix the
        /// saved element names independently of the property names, and the port is kept as text
        /// rather than a number.
        /// </summary>
        private bool _UseProxyServer = false;
        [XmlElement("UseProxyServer", typeof(bool))]
        public bool UseProxyServer
        {
            get
            {
                return _UseProxyServer;
            }
            set
            {
                this._UseProxyServer = value;
            }
        }

        private string _ProxyServerAddress = "";
        [XmlElement("ProxyServerAddress", typeof(string))]
        public string ProxyServerAddress
        {
            get
            {
                return _ProxyServerAddress;
            }
            set
            {
                this._ProxyServerAddress = value;
            }
        }

        private string _ProxyServerPort = "";
        [XmlElement("ProxyServerPort", typeof(string))]
        public string ProxyServerPort
        {
            get
            {
                return _ProxyServerPort;
            }
            set
            {
                this._ProxyServerPort = value;
            }
        }

        private int _ProxyServerType = 2;
        [XmlElement("ProxyServerType", typeof(int))]
        public int ProxyServerType
        {
            get
            {
                return _ProxyServerType;
            }
            set
            {
                this._ProxyServerType = value;
            }
        }
        
        private bool _HttpSquidProxy = false;
        [XmlElement("HttpSquidProxy", typeof(bool))]
        public bool HttpSquidProxy
        {
            get
            {
                return _HttpSquidProxy;
            }
            set
            {
                this._HttpSquidProxy = value;
            }
        }

        private bool _RequiresLogin = false;
        [XmlElement("RequiresLogin", typeof(bool))]
        public bool RequiresLogin
        {
            get
            {
                return _RequiresLogin;
            }
            set
            {
                this._RequiresLogin = value;
            }
        }

        private string _ProxyServerUserName = "";
        [XmlElement("ProxyServerUserName", typeof(string))]
        public string ProxyServerUserName
        {
            get
            {
                return _ProxyServerUserName;
            }
            set
            {
                this._ProxyServerUserName = value;
            }
        }

        private string _ProxyServerPassword = "";
        [XmlElement("ProxyServerPassword", typeof(string))]
        public string ProxyServerPassword
        {
            get
            {
                return _ProxyServerPassword;
            }
            set
            {
                this._ProxyServerPassword = value;
            }
        }

        /// <summary>
        /// Searches the license-filtered list of the shared PatchSources.Sources instance with an
        /// exact, case-sensitive URL compare. Returns the first match, or null when there is none.
        /// </summary>
        public PatchSource FindSourceByUrl(string url)
        {
            foreach (PatchSource source in Sources.VulnerabilityInfoRelativePaths)
            {
                if (source.URL == url)
                {
                    return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses an exact Prefix match over the shared instance's languages and returns null when
        /// none matches.
        /// </summary>
        public PatchLanguage FindLanguageByTag(string lang)
        {
            foreach (PatchLanguage l in PatchSources.Sources.PatchLanguages)
            {
                if (l.Prefix == lang)
                {
                    return l;
                }
            }
            return null;
        }

		/// <summary>
		/// The full published list, saved under Sources. Assigning it clears the filtered cache so
		/// that the next read of VulnerabilityInfoRelativePaths filters again. Adding to or
		/// removing from the list in place does not clear the cache.
		/// </summary>
		private ArrayList _vulnerabilityInfoRelativePathsPreLicenseCheck = new ArrayList();
		[XmlArray("Sources"), XmlArrayItem("Source", typeof(PatchSource))]
		public ArrayList VulnerabilityInfoRelativePathsPreLicenseCheck
		{
			get
			{
				return _vulnerabilityInfoRelativePathsPreLicenseCheck;
			}
			set
			{
				_vulnerabilityInfoRelativePathsPreLicenseCheck = value;
				_vulnerabilityInfoRelativePaths = null;
			}
		}
		 
		/// <summary>
		/// Null means the view has not been built yet; it is filled on demand from the full list.
		/// </summary>
		protected ArrayList _vulnerabilityInfoRelativePaths;
		[XmlIgnore]
		public ArrayList VulnerabilityInfoRelativePaths
		{
			get
			{
				if(this._vulnerabilityInfoRelativePaths == null)
				{
					this._vulnerabilityInfoRelativePaths = new ArrayList();
					// Caches authorization per distinct license string, so each license is looked
					// up once per rebuild. Example: sources licensed X, X and none call GetLicense
					// once for X, and if X is not authorized only the third source remains.
					// Sources without a license are always kept, and list order is preserved.
					Hashtable licenseChecked = new Hashtable();
					foreach(PatchSource s in this.VulnerabilityInfoRelativePathsPreLicenseCheck)
					{
						// If a license is specified and the license is not checked yet, validate the license
                        if (s.License != null)
                        {
                            if (!licenseChecked.ContainsKey(s.License))
                            {
                                License license = GlobalBiz.LicenseManager.GetLicense(s.License, GlobalBiz.ProductVersion);
                                licenseChecked[s.License] = license.IsAuthorized;
                            }
                            // If not a valid license, we don't want this source, so continue and don't add it.
                            if (!(bool)licenseChecked[s.License])
                            {
                                continue;
                            }
                        }
                        this._vulnerabilityInfoRelativePaths.Add(s);
					}
				}
				return this._vulnerabilityInfoRelativePaths;
			}
		}

        /// <summary>
        /// Enabled sites are tried first; if none answers, disabled sites are tried, so a disabled
        /// site can still be chosen. Each try does network I/O and raises progress events.
        /// </summary>
        public PatchSource GetPreferredSourceSite()
        {
            PatchSource site = SelectASourceSite(true);
            if (site == null)
            {
                site = SelectASourceSite(false);
            }
            return site;
        }

        // Returns the first site with the given enabled state that answers with the source list, trying each twice.
        protected PatchSource SelectASourceSite(bool enabled)
        {
            // A null or empty site list gives null, which GetPreferredSourceSite passes on.
            if (VulnerabilitySites == null || VulnerabilitySites.Count == 0)
            {
                return null;
            }

            foreach (PatchSource site in VulnerabilitySites)
            {
                if (site.Enabled != enabled)
                {
                    continue;
                }

                ProgressEvent.TriggerEvent(ProgressEventTypes.Status, String.Format(PatchResources.GetString("ProgressEvent.VerifyingSite"), site.Description, site.URL));
                // The probe always requests the ENU list under the site's source path. A site
                // therefore counts as reachable only when that file can be opened, whatever the
                // current language.
                string path = StreamHelper.AddSlash(site.URL + PatchesSrcRelativePath) + ENU_PatchSourcesName;
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    // The stream is opened only to test reachability and is disposed at once. A
                    // null stream means the path could not be opened, and the loop tries once
                    // more.
                    using (Stream s = StreamHelper.GetStreamForPath(path))
                    {
                        if (s != null)
                        {
                            ProgressEvent.TriggerEvent(ProgressEventTypes.Detail, PatchResources.GetString("ProgressEvent.VerifiedSite"));
                            return site;
                        }
                        RollingLog.Log("First attempt failed.");
                    }
                }
                // Reached after both attempts fail; the search then moves to the next site in list
                // order.
                RollingLog.Log(String.Format(PatchResources.GetString("ProgressEvent.SiteVerificationFailed"), StreamHelper.LastError));
            }
            return null;
        }

        /// <summary>
        /// The download sites that SelectASourceSite probes, saved under Sites and kept separate
        /// from the content source list.
        /// </summary>
        [XmlArray("Sites"), XmlArrayItem("Source", typeof(PatchSource))]
        public ArrayList VulnerabilitySites = new ArrayList();
        /// <summary>
        /// Saved under Languages; a merge carries each Enabled flag over by Prefix.
        /// </summary>
        [XmlArray("Languages"), XmlArrayItem("Lang", typeof(PatchLanguage))]
        public ArrayList PatchLanguages = new ArrayList();

        #region New Patch Source Management

        /// <summary>
        /// This is not an ordering: 0 means every field a merge would replace matches, and -1 means
        /// something differs. Lists are compared position by position, so a reordered list counts
        /// as changed. Enabled flags are ignored, so a published list that differs only in default
        /// selections is not merged. Languages are compared by Prefix only, and descriptions by
        /// their resolved display text.
        /// </summary>
        private int CompareTo(PatchSources ps)
        {
            if (this.PatchesSrcRelativePath != ps.PatchesSrcRelativePath || this.CVEMoreInfo != ps.CVEMoreInfo) return -1;
				
            if (this.VulnerabilityInfoRelativePathsPreLicenseCheck.Count != ps.VulnerabilityInfoRelativePathsPreLicenseCheck.Count) return -1;
            for (int idx = 0; idx < this.VulnerabilityInfoRelativePathsPreLicenseCheck.Count; idx++)
            {
                if (((PatchSource)this.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).URL != ((PatchSource)ps.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).URL) return -1;
                if (((PatchSource)this.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).License != ((PatchSource)ps.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).License) return -1;
                if (((PatchSource)this.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).Description != ((PatchSource)ps.VulnerabilityInfoRelativePathsPreLicenseCheck[idx]).Description) return -1;
            }

            if (this.VulnerabilitySites.Count != ps.VulnerabilitySites.Count) return -1;
            for (int idx = 0; idx < this.VulnerabilitySites.Count; idx++)
            {
                if (((PatchSource)this.VulnerabilitySites[idx]).URL != ((PatchSource)ps.VulnerabilitySites[idx]).URL) return -1;
                if (((PatchSource)this.VulnerabilitySites[idx]).Description != ((PatchSource)ps.VulnerabilitySites[idx]).Description) return -1;
            }

            if (this.PatchLanguages.Count != ps.PatchLanguages.Count) return -1;
            for (int idx = 0; idx < this.PatchLanguages.Count; idx++)
            {
                if (((PatchLanguage)this.PatchLanguages[idx]).Prefix != ((PatchLanguage)ps.PatchLanguages[idx]).Prefix) return -1;
            }

            if (this.LDAVRelativePath != ps.LDAVRelativePath) return -1;
            return 0;
        }

        // This function returns false if there is new source content, and true if the content has not changed
        //  if False is returned, each consumer is responsible for making sure patchsources.xml gets updated with the new content.
        public bool MergeNewPatchSourcesContent(PatchSource sourceSite, bool bLocalFile)
        {
            // Declared outside the try so that the catch can close a stream left open when reading
            // or deserializing throws.
            Stream s = null;

            // Returns true only after new content has been merged and saved. A read-only
            // patchsources.xml on the core share, no readable list, an identical list or any
            // exception all give false.
            if (this.IsReadonly)
            {
                return false;
            }

            try
            {
                // The localized list is tried first and the ENU list second, in both the local and
                // the remote case.
                string langPrefix = PatchResources.GetThreeLetterLanguage();
                if (bLocalFile)
                {
                    // Local mode reads the published list from the main directory; if neither file
                    // exists, nothing changes.
                    string localPath = Path.Combine(DB.LDMainPath, langPrefix + PatchSourcesName);
                    if (!File.Exists(localPath))
                    {
                        RollingLog.Log("Couldn't find {0}.  Falling back to English.", localPath);
                        localPath = Path.Combine(DB.LDMainPath, ENU_PatchSourcesName);
                        if (!File.Exists(localPath))
                        {
                            return false;
                        }
                    }
                    s = StreamHelper.GetStreamForPath(localPath);
                }
                else
                {
                    // Remote mode goes through the shared Sources instance, and a null sourceSite
                    // makes PatchesSrcDir probe for the preferred site.
                    s = StreamHelper.GetStreamForPath(StreamHelper.AddSlash(PatchSources.Sources.PatchesSrcDir(sourceSite)) + langPrefix + PatchSourcesName);
                    if (s == null)
                    {
                        s = StreamHelper.GetStreamForPath(StreamHelper.AddSlash(PatchSources.Sources.PatchesSrcDir(sourceSite)) + ENU_PatchSourcesName);
                    }
                }

                if (s == null)
                {
                    return false;
                }

                XmlSerializer sourceSerializer = new XmlSerializer(typeof(PatchSources));
                // Malformed XML throws here and ends in the catch, which returns false.
                PatchSources newPatchSource = (PatchSources)sourceSerializer.Deserialize(s);
                s.Close();
                s = null;

                if (newPatchSource == null)
                {
                    return false;
                }

                // Unchanged content returns before the alert, so the alert is raised only when
                // content differs.
                if (CompareTo(newPatchSource) == 0)
                {
                    return false;
                }

                Alert alert = new Alert("internal.dalsalor.SPM.NewPatchSourceInfo");
                alert.CoreName = this.CoreName;
                alert.RaiseAlert();
                ProgressEvent.TriggerEvent(ProgressEventTypes.Detail, PatchResources.GetString("ProgressEvent.FoundNewPatchSourceInfo"));


                // Don't clobber the current selections; save them.
                Hashtable origSelectionList = new Hashtable();
                // Maps each URL to its current Enabled flag, keeping the first entry per URL.
                // Sources are read before sites, so a URL present in both keeps the source's flag.
                // The map is applied to both new lists, and entries whose URLs were not seen
                // before keep the Enabled value from the published file. Example: if u1 was
                // disabled by the user but is enabled in the new file, it stays disabled.
                foreach (PatchSource source in this.VulnerabilityInfoRelativePathsPreLicenseCheck)
                {
                    if (!origSelectionList.ContainsKey(source.URL))
                    {
                        origSelectionList[source.URL] = source.Enabled;
                    }
                }
                foreach (PatchSource source in this.VulnerabilitySites)
                {
                    if (!origSelectionList.ContainsKey(source.URL))
                    {
                        origSelectionList[source.URL] = source.Enabled;
                    }
                }

                // Update Source Paths
                this.VulnerabilityInfoRelativePathsPreLicenseCheck = newPatchSource.VulnerabilityInfoRelativePathsPreLicenseCheck;
                // Restore the user's original selections.
                foreach (PatchSource source in this.VulnerabilityInfoRelativePathsPreLicenseCheck)
                {
                    // The new list was assigned through the property, which cleared the
                    // license-filtered cache. Flags restored here also appear in the rebuilt view,
                    // because it holds these same objects.
                    if (origSelectionList.ContainsKey(source.URL))
                    {
                        source.Enabled = (bool)origSelectionList[source.URL];
                    }
                }

                // Sites are replaced the same way, and their flags are restored from the same URL
                // map.
                this.VulnerabilitySites = newPatchSource.VulnerabilitySites;
                // Restore the user's original selections.
                foreach (PatchSource source in this.VulnerabilitySites)
                {
                    if (origSelectionList.ContainsKey(source.URL))
                    {
                        source.Enabled = (bool)origSelectionList[source.URL];
                    }
                }

                // Update Language
                origSelectionList.Clear();
                // Languages use the map again after clearing, now keyed by Prefix and keeping the
                // first entry per prefix. New prefixes keep their published Enabled value.
                foreach (PatchLanguage l in this.PatchLanguages)
                {
                    if (!origSelectionList.ContainsKey(l.Prefix))
                    {
                        origSelectionList[l.Prefix] = l.Enabled;
                    }
                }

                this.PatchLanguages = newPatchSource.PatchLanguages;
                // Restore the user's original selections.
                foreach (PatchLanguage l in this.PatchLanguages)
                {
                    if (origSelectionList.ContainsKey(l.Prefix))
                    {
                        l.Enabled = (bool)origSelectionList[l.Prefix];
                    }
                }

                // Update Other items
                this.PatchesSrcRelativePath = newPatchSource.PatchesSrcRelativePath;
                // Only these path fields are taken from the published file; patch directories,
                // proxy, account and auto settings stay as they were.
                this.CVEMoreInfo = newPatchSource.CVEMoreInfo;
                this.LDAVRelativePath = newPatchSource.LDAVRelativePath;

                // Saves the merged result into the settings store before reporting success.
                this.Serialize();

                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("MergeNewPatchSourcesContent Failed: " + e.ToString());
                if (s != null)
                {
                    s.Close();
                }

                return false;
            }
        }

        #endregion

        /// <summary>
        /// A patchsources.xml file in the main directory takes precedence over the settings store.
        /// Once loaded, the file is deleted and its content is saved to the store, so later loads
        /// read the store. If deletion fails, the file stays and is read again next time.
        /// </summary>
        public static PatchSources Deserialize()
        {
            PatchSources sources = new PatchSources();
            try
            {
                // Attempt to load Sources from XML file; if succeeded, ditch the file
                string file = Path.Combine(DB.LDMainPath, "patchsources.xml");
                if (File.Exists(file))
                {
                    using (StreamReader reader = new StreamReader(file))
                    {
                        sources = DeserializeFromString(reader.ReadToEnd());
                    }
                    if (sources != null)
                    try
                    {
                        File.Delete(file);
                        sources.Serialize();
                    }
                    catch
                    {
                        RollingLog.Log("Note: Did not delete {0}.", file);
                    }
                }
                else
                {
                    // Without the file, the store entry written by Serialize is used, and an empty
                    // entry leaves the defaults.
                    string xml = PatchSettings.GetStringValue("patchsources.xml");
                    if (!String.IsNullOrEmpty(xml))
                    {
                        sources = DeserializeFromString(xml);
                    }
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchSources.Deserialize failed: " + e.Message);
            }
            // DeserializeFromString returns null on bad XML, so a fresh default object takes its
            // place.
            if (sources == null)
            {
                sources = new PatchSources();
            }
            // Force a load of the local patchSources if the above did not give us anything.
            if (sources.VulnerabilitySites.Count == 0)
            {
                // With no sites known, the local published list is merged in. Defaults have no
                // sites, so any local list with sites differs under CompareTo and is saved.
                sources.MergeNewPatchSourcesContent(null, true);
            }
            return sources;
        }

        /// <summary>
        /// Logs and returns null on any parse error instead of throwing, so callers must handle
        /// null.
        /// </summary>
        public static PatchSources DeserializeFromString(string xml)
        {
            TextReader reader = new StringReader(xml);
            PatchSources src = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof (PatchSources));
                PatchSources readsrc = null;
                readsrc = (PatchSources)serializer.Deserialize(reader);

                if (readsrc != null)
                {
                    src = readsrc;
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchSources.Deserialize failed: " + e.Message);
            }
            return src;                     
        }

        /// <summary>
        /// Returns the raw text of patchsources.xml on the core's LDMain share, or an empty string
        /// if the file is missing or unreadable. A throwaway instance is created only to obtain the
        /// core name.
        /// </summary>
        public static string GetXML()
        {
            PatchSources sources = new PatchSources();
            string path = String.Format(@"\\{0}\LDMain\patchsources.xml", sources.CoreName);
            string s = "";
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream r = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        StreamReader ss = new StreamReader(r);
                        s = ss.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchSources.Deserialize failed: " + e.Message);
            }
            return s;
        }

        /// <summary>
        /// Reports UTF-8 so that XmlSerializer writes encoding="utf-8" in the XML declaration
        /// instead of utf-16; the result is still an ordinary .NET string.
        /// </summary>
        private class UTF8StringWriter : StringWriter
        {
            public override System.Text.Encoding Encoding
            {
                get
                {
                    return System.Text.Encoding.UTF8;
                }
            }
        }

        /// <summary>
        /// True only when the file exists on the core share and has the ReadOnly attribute; a
        /// missing file counts as writable. While this is true, MergeNewPatchSourcesContent makes
        /// no change.
        /// </summary>
        public bool IsReadonly
        {
            get
            {
                string path = String.Format(@"\\{0}\LDMain\patchsources.xml", CoreName);
                if (File.Exists(path) && ((FileAttributes.ReadOnly & File.GetAttributes(path)) != 0))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Writes the whole object as XML into the settings store under patchsources.xml, then
        /// writes the expanded PatchesURL under its own key. Any exception is logged and returns
        /// false, and if the first write throws, the second is skipped.
        /// </summary>
        public bool Serialize()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PatchSources));
                using (StringWriter writer = new UTF8StringWriter())
                {
                    serializer.Serialize(writer, this);
                    string xml = writer.GetStringBuilder().ToString();
                    PatchSettings.SetStringValue("patchsources.xml", xml);
                }

                PatchSettings.SetStringValue("PatchesURL", PatchesURL);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("PatchSources.Serialize failed: " + e.Message);
            }
            
            return false;
        }


    }
}
