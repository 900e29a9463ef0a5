/*
 * Loads port-scan XML from a string and hands out its host results one at a time. LoadXml parses
 * the text with DTDs ignored and no resolver, checks that the root element is "nmaprun" and has
 * children, and selects the root's "host" children. GetResultSetsCount and GetNext both depend on
 * a successful LoadXml and throw ApplicationException otherwise. GetNext moves forward only, so
 * reading the hosts again takes another LoadXml.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace _DiscDll.Nmap
{
	/// <summary>
	/// Summary description for NmapReader.
	/// </summary>
	public class NmapReader
    {
        const string nmapRootNodeName = "nmaprun";
        string data;
        XPathDocument doc = null;
        XPathNavigator rootNode = null;
        XPathNodeIterator iterator = null;

        public bool LoadXml(string xmlString)
        {
            if (xmlString == null) return false;
            if (xmlString.Length <= 0) return false;
            // save the data
            this.data = xmlString;

            try
            {
                // Create an XPathDocument from the string
                if ((doc = CreateXPathDocument(xmlString)) != null &&
                   VerifyRoot(doc, nmapRootNodeName, out rootNode))
                {
                    // Only direct "host" children of the root are selected, not deeper matches.
                    iterator = rootNode.Select("host");
                    return true;
                }
            }
            catch (XmlException) { }
            // Clearing doc makes hasDocument false after a failed load, even when an earlier load
            // had set the navigator and iterator.
            doc = null;
            return false;

        }
        public bool hasDocument { get { return doc != null && rootNode != null && iterator != null; } }
        public int GetResultSetsCount()
        {
            if (!hasDocument) { throw new ApplicationException("No document loaded."); }
            if ((rootNode == null) || (iterator == null))
                return 0;
            // This is the number of hosts selected by the last load.
            return iterator.Count;
        }
        public XPathNavigator GetNext()
        {
            if (!hasDocument) { throw new ApplicationException("No document loaded."); }
            // After the last host this returns null, and it keeps returning null until the next
            // load.
            if (iterator.MoveNext())
                return iterator.Current;
            return null;
        }

        protected static XPathDocument CreateXPathDocument(string xmlString)
        {
            StringReader treader = new StringReader(xmlString);
            XmlReaderSettings settings = new XmlReaderSettings();
            // Ignoring DTDs and setting no resolver keep parsing from fetching or expanding
            // external definitions.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XPathDocument ret = new XPathDocument(XmlReader.Create(treader, settings));
            return ret;
        }
        protected static XPathNavigator GetRootElement(XPathDocument doc)
        {
            XPathNavigator nav = doc.CreateNavigator();
            if (nav != null)
            {
                nav.MoveToRoot();
                if (nav.MoveToChild(XPathNodeType.Element))
                    return nav;
            }
            return null;
        }
        protected static bool VerifyRoot(XPathDocument doc, string expectedRootName, out XPathNavigator rootNode)
        {
            rootNode = GetRootElement(doc);
            if (rootNode != null)
            {
                string rootName = rootNode.Name;
                if ((rootName == expectedRootName) && rootNode.HasChildren)
                    return true;
            }
            return false;
        }
	}
}
