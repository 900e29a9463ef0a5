/*
 * Describes one patch language by Prefix and enabled state, resolving its display name from the
 * stored resource ID and falling back to the ID itself when no text is found.
 */
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class PatchLanguage
    {
		public string Prefix;
		[System.Xml.Serialization.XmlElement("LanguageName", typeof(string))]
		public string LanguageNameResourceID;
		public bool Enabled;
		[XmlIgnore]
		public string LanguageName
		{
			get
			{
				string resource = PatchResources.GetStringNoMessage(LanguageNameResourceID);
				if(resource.Length == 0)
				{
					return LanguageNameResourceID;
				}
				return resource;
			}
		}
    }
}
