using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>One language of the stored patch sources settings.</summary>
    public class PatchLangSetting
    {
        [XmlAttribute] public string Prefix;
        [XmlAttribute] public string LanguageName;
        [XmlAttribute] public bool Enabled;

        public PatchLangSetting() { }

        public PatchLangSetting(PatchLanguage lang)
        {
            Prefix = lang.Prefix;
            LanguageName = lang.LanguageName;
            Enabled = lang.Enabled;
        }
    }

    /// <summary>One content source of the stored patch sources settings.</summary>
    public class PatchSourceSetting
    {
        [XmlAttribute] public string Description;
        [XmlAttribute] public string URL;
        [XmlAttribute] public bool Enabled;

        public PatchSourceSetting() { }

        public PatchSourceSetting(PatchSource source)
        {
            Description = source.Description;
            URL = source.URL;
            Enabled = source.Enabled;
        }
    }
}
