/*
 * Carries a flattened copy of the user's patch source and language choices that round-trips
 * through XML on its own, apart from the full PatchSources configuration. Extract copies only the
 * enabled languages and the enabled license-filtered sources from a PatchSources, along with the
 * three auto flags. Apply writes them back, switching on exactly the listed entries and switching
 * every other entry off. SerializeToString and DeserializeFromString convert to and from XML text,
 * and the Get methods and OtherSettingsAsString turn the selection into display strings.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    // This class contains the user's selected patch sources settings, flattened for easy xml serialization.
    public class PatchSourcesSettings
    {
        /// <summary>
        /// XmlArrayItem tells XmlSerializer what the untyped ArrayList holds, so the list is
        /// written and read only as PatchLangSetting items under Langs/Lang.
        /// </summary>
        [XmlArray("Langs"), XmlArrayItem("Lang", typeof(PatchLangSetting))]
        public ArrayList Languages;
        [XmlArray("Sources"), XmlArrayItem("Source", typeof(PatchSourceSetting))]
        public ArrayList Sources;
        public bool AutoInclude;
        public bool AutoDownload;
        public bool AutoDownloadDetectedOnly;

        /// <summary>
        /// XmlSerializer requires this parameterless constructor. It leaves both lists null, so the
        /// Get methods and Apply throw on foreach until Extract runs or deserialization fills the
        /// lists.
        /// </summary>
        public PatchSourcesSettings()
        {
        }

        public PatchSourcesSettings(PatchSources sources)
        {
            Extract(sources);
        }

        /// <summary>
        /// Returns the display names of the languages, in stored order.
        /// </summary>
        public string[] GetEnabledLangs()
        {
            ArrayList langs = new ArrayList();
            foreach (PatchLangSetting plang in this.Languages)
            {
                // Languages with prefix INTL are reported even when disabled. A list filled by
                // Extract holds only enabled entries, so this matters only for deserialized data
                // that keeps disabled ones.
                if (plang.Enabled || plang.Prefix == "INTL")
                {
                    langs.Add(plang.LanguageName);
                }
            }
            return (string[])langs.ToArray(typeof (string));
        }
        /// <summary>
        /// Returns the resolved descriptions of the enabled sources, in stored order.
        /// </summary>
        public string[] GetEnabledSources()
        {
            ArrayList langs = new ArrayList();
            foreach (PatchSourceSetting slang in this.Sources)
            {
                if (slang.Enabled)
                {
                    langs.Add(slang.Description);
                }
            }
            return (string[])langs.ToArray(typeof (string));
        }

        /// <summary>
        /// Builds fresh lists on every call and drops any earlier contents. Disabled entries are
        /// left out entirely, so a missing entry means off. Sources come from the license-filtered
        /// VulnerabilityInfoRelativePaths, so unlicensed sources are never recorded.
        /// </summary>
        public void Extract(PatchSources sources)
        {
            Languages = new ArrayList();
            Sources = new ArrayList();

            foreach (PatchLanguage plang in sources.PatchLanguages)
            {
                if (plang.Enabled)
                {
                    Languages.Add(new PatchLangSetting(plang));
                }
            }
            foreach (PatchSource source in sources.VulnerabilityInfoRelativePaths)
            {
                if (source.Enabled)
                {
                    Sources.Add(new PatchSourceSetting(source));
                }
            }
            AutoInclude = sources.AutoInclude;
            AutoDownload = sources.AutoDownload;
            AutoDownloadDetectedOnly = sources.AutoDownloadDetectedOnly;
        }
        
        /// <summary>
        /// Languages are matched by Prefix and sources by resolved Description, with URL as a
        /// second key; any live entry that is not matched is disabled. Example: a stored source
        /// with description A and URL u1 enables a live source now described as B if its URL is u1.
        /// Only license-filtered sources are touched, so sources hidden by license keep their
        /// state.
        /// </summary>
        public void Apply(PatchSources sources)
        {
            Hashtable ysGoHash = new Hashtable();
            
            foreach (PatchLangSetting plang in this.Languages)
            {
                // Indexer assignment lets a later duplicate prefix overwrite an earlier one.
                ysGoHash[plang.Prefix] = plang.Enabled;
            }

            foreach (PatchLanguage plang in sources.PatchLanguages)
            {
                if (ysGoHash.ContainsKey(plang.Prefix))
                {
                    plang.Enabled = (bool)ysGoHash[plang.Prefix];
                }
                else
                {
                    plang.Enabled = false;
                }
            }

            // The same table is reused for sources, and clearing it stops a language prefix from
            // matching a source description.
            ysGoHash.Clear();
            foreach (PatchSourceSetting pss in this.Sources)
            {
                ysGoHash[pss.Description] = pss.Enabled;
                // Empty URLs are not added as keys, so a source without a URL can match only by
                // description.
                if (!String.IsNullOrEmpty(pss.URL))
                {
                    ysGoHash[pss.URL] = pss.Enabled;
                }
            }
            foreach (PatchSource source in sources.VulnerabilityInfoRelativePaths)
            {
                if (ysGoHash.ContainsKey(source.Description))
                {
                    source.Enabled = (bool)ysGoHash[source.Description];
                }
                else if (!String.IsNullOrEmpty(source.URL) && ysGoHash.ContainsKey(source.URL))
                {
                    source.Enabled = (bool)ysGoHash[source.URL];
                }
                else
                {
                    source.Enabled = false;
                }
            }
            sources.AutoInclude = this.AutoInclude;
            sources.AutoDownload = this.AutoDownload;
            sources.AutoDownloadDetectedOnly = this.AutoDownloadDetectedOnly;

        }

        /// <summary>
        /// The XmlTextWriter is closed first so that all output is flushed into the StringWriter
        /// before its text is read.
        /// </summary>
        public string SerializeToString()
        {
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            StringWriter writer = new StringWriter();
            XmlTextWriter xmlwriter = new XmlTextWriter(writer);
            serializer.Serialize(xmlwriter, this);
            xmlwriter.Close();
            writer.Close();
            return writer.ToString();
        }

        /// <summary>
        /// Malformed XML makes Deserialize throw, and this method does not catch it, so the
        /// exception reaches the caller.
        /// </summary>
        public static PatchSourcesSettings DeserializeFromString(string xmlData)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PatchSourcesSettings));
            StringReader reader = new StringReader(xmlData);
            XmlTextReader xmlreader = new XmlTextReader(reader);
            PatchSourcesSettings pss = serializer.Deserialize(xmlreader) as PatchSourcesSettings;
            xmlreader.Close();
            reader.Close();
            return pss;
        }
        /// <summary>
        /// Produces one CRLF-terminated line per notable setting: one line when AutoInclude is off,
        /// then at most one download line, with AutoDownload taking precedence over
        /// AutoDownloadDetectedOnly. Example: AutoInclude false, AutoDownload false and
        /// AutoDownloadDetectedOnly true give two lines. AutoInclude true with both download flags
        /// false gives an empty string.
        /// </summary>
        public string OtherSettingsAsString()
        {
            StringBuilder desc = new StringBuilder();
            if (!this.AutoInclude)
            {
                desc.AppendFormat("{0}\r\n", PatchResources.GetString("Summary.PutDefinitionsInIncluded"));
            }
            if (this.AutoDownload)
            {
                desc.AppendFormat("{0}\r\n", PatchResources.GetString("Summary.DownloadPatchesForAll"));
            }
            else if (this.AutoDownloadDetectedOnly)
            {
                desc.AppendFormat("{0}\r\n", PatchResources.GetString("Summary.DownloadPatchesForDetected"));
            }
            return desc.ToString();
        }
    }
}
