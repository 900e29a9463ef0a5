/*
 * Wraps registry entry, detect script and product registry key data in classes shaped for
 * XmlSerializer. The registry wrappers keep no data of their own: each property reads and writes
 * the wrapped object, and Clone copies that object before wrapping it. Each class also offers a
 * comparison that tells whether two copies differ.
 */
using System;

using System.Xml;
using System.Xml.Serialization;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
    #region VA_RegistryXML
    public class VA_RegistryXML
    {
        /// <summary>
        /// The wrapped entry that every property below reads and writes; excluded from XML so only
        /// its fields appear.
        /// </summary>
        [XmlIgnore]
        public VA_Registry _r;

        public string Key
        {
            get{return _r.Key;}
            set{_r.Key = value;}
        }
        public string Name
        {
            get{return _r.Name;}
            set{_r.Name = value;}
        }
        /// <summary>
        /// The serialized Value is escaped on write and unescaped on read through XmlHelper, while
        /// code uses Value directly.
        /// </summary>
        [XmlElement("Value")]
        public string ValueEncoded
        {
            get { return XmlHelper.EscapeText(Value); }
            set { Value = XmlHelper.UnescapeText(value); }
        }
        [XmlIgnore]
        public string Value
        {
            get { return _r.Value; }
            set { _r.Value = value; }
        }
        public string CommandID
        {
            get{return _r.CommandID;}
            set{_r.CommandID = value;}
        }


        /// <summary>
        /// Returns 0 only when all four fields are equal and -1 otherwise, including for null; it
        /// never returns a positive value, so it works as an equality test, not an ordering.
        /// </summary>
        public int Compare(VA_RegistryXML r)
        {
            if( r == null )
                return -1;

            if( Key != r.Key )
                return -1;
            if( Name != r.Name )
                return -1;
            if( Value != r.Value )
                return -1;
            if( CommandID != r.CommandID )
                return -1;

            return 0;
        }

        /// <summary>
        /// Parameterless constructor that XmlSerializer needs; it gives the properties a fresh
        /// entry to write into.
        /// </summary>
        public VA_RegistryXML()
        {
            _r = new VA_Registry();
        }

        public VA_RegistryXML(VA_Registry r)
        {
            _r = r;
        }
        
        /// <summary>
        /// Clones the wrapped entry, so the copy does not share _r with this one.
        /// </summary>
        public VA_RegistryXML Clone()
        {
            VA_Registry r = (VA_Registry) _r.Clone();
            VA_RegistryXML rx = new VA_RegistryXML(r);
            return rx;
        }
    }
    #endregion
    #region ScriptXML
    public class ScriptXML
    {
        /// <summary>
        /// DetectScript is ignored by XML and serialized through this property; null stays null in
        /// both directions.
        /// </summary>
        [XmlElement("DetectScript")]
        public string DetectScriptXmlEncoded
        {
            get { return DetectScript == null ? null : RemoveWhitespace(DetectScript); }
            set { if(value == null) { DetectScript = null; } else { DetectScript = RestoreWhitespace(value); } }
        }
        [XmlIgnore]
        public string DetectScript = "";

        [XmlElement("DetectScriptDescription")]
        public string DetectScriptDescriptionXmlEncoded
        {
            get { return DetectScriptDescription == null ? null : RemoveWhitespace(DetectScriptDescription); }
            set { if (value == null) { DetectScriptDescription = null; } else { DetectScriptDescription = RestoreWhitespace(value); } }
        }
        [XmlIgnore]
        public string DetectScriptDescription = "";

        /// <summary>
        /// Returns its input unchanged, so on write the text goes out as is.
        /// </summary>
        public static string RemoveWhitespace(string originalString)
        {
            return originalString;
        }

        /// <summary>
        /// Turns [LF], [CR] and [TAB] into control characters, then, only when no CRLF pair exists,
        /// widens each LF to CRLF: "a[LF]b" becomes "a\r\nb", while "a[CR][LF]b[LF]c" keeps its
        /// lone LF.
        /// </summary>
        public static string RestoreWhitespace(string originalString)
        {
            originalString = originalString.Replace("[LF]", "\n").Replace("[CR]", "\r").Replace("[TAB]", "\t");

            if (originalString.IndexOf("\r\n") < 0)
                originalString = originalString.Replace("\n", "\r\n");

            return originalString;
        }

        public object Clone()
        {
            ScriptXML x = new ScriptXML();
            x.DetectScriptDescription = DetectScriptDescription;
            x.DetectScript = DetectScript;
            return x;
        }

        /// <summary>
        /// A script change outranks a description change: a differing script returns ScanDifference
        /// even if the descriptions differ too.
        /// </summary>
        public Difference Compare(ScriptXML otherGuy)
        {
            if (otherGuy.DetectScript != this.DetectScript)
            {
                return Difference.ScanDifference;						
            }
            if (otherGuy.DetectScriptDescription != this.DetectScriptDescription)
            {
                return Difference.MinorDifference;						
            }
            return Difference.NoDifference;
        }
    }
    #endregion
    #region PatchProductRegXML
    public class PatchProductRegXML
    {
        [XmlIgnore]
        public PatchProductRegkey _r;

        public string regkey
        {
            get { return _r.regkey; }
            set { _r.regkey = value; }
        }
        public string regname
        {
            get { return _r.regname; }
            set { _r.regname = value; }
        }
        public string minVersion
        {
            get { return _r.minVersion; }
            set { _r.minVersion = value; }
        }
        public string maxVersion
        {
            get { return _r.maxVersion; }
            set { _r.maxVersion = value; }
        }
        /// <summary>
        /// True for null or when any of the four fields differs; the reverse sense of
        /// VA_RegistryXML.Compare, where 0 means equal.
        /// </summary>
        public bool HasChanged(PatchProductRegXML r)
        {
            if (r == null)
                return true;
            if (regkey != r.regkey)
                return true;
            if (regname != r.regname)
                return true;
            if (minVersion != r.minVersion)
                return true;
            if (maxVersion != r.maxVersion)
                return true;
            return false;
        }

        public PatchProductRegXML()
        {
            _r = new PatchProductRegkey();
        }

        public PatchProductRegXML(PatchProductRegkey r)
        {
            _r = r;
        }

        public PatchProductRegXML Clone()
        {
            PatchProductRegkey r = (PatchProductRegkey)_r.Clone();
            PatchProductRegXML rx = new PatchProductRegXML(r);
            return rx;
        }
    }
    #endregion
}
