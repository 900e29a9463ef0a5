/*
 * Describes one patch content source or download site, saved by XmlSerializer. Its display
 * description is resolved from a resource ID, and it can test whether its URL's last segment
 * starts with slm.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class PatchSource
    {
        public string URL;
        [System.Xml.Serialization.XmlElement("Description", typeof(string))]
        public string DescriptionResourceID;
        public string License;
        public bool Enabled;
		[XmlIgnore]
		public string Description
		{
			get
			{
				// When the resource lookup yields nothing, the raw ID serves as the description,
				// so unlocalized entries still show text.
				string resource = PatchResources.GetStringNoMessage(DescriptionResourceID);
				if(resource.Length == 0)
				{
					return DescriptionResourceID;
				}
				return resource;
			}
		}
        
        public bool ShowInLDSM;
        public bool ShowInLSM;
        public bool ShowInRollup = true;

        public override string ToString()
		{
			return Description;
		}

        public bool IsSLM
        {
            get
            {
                return URLIsSLM(URL);
            }
        }

        public static bool URLIsSLM(string url)
        {
            // Return true if the last segment of the URL (with or without params) starts with slm
            string[] bits = url.Trim("/\\".ToCharArray()).Split("/\\=".ToCharArray());
            return bits[bits.Length - 1].ToLower().StartsWith("slm");
        }

    }
}
