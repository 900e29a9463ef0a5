/*
 * Wraps a single XmlDocument so callers can load a file or build one by adding a declaration, a
 * root element, child elements and attributes. Nodes are found by XPath relative to the document
 * element, and the result can be saved to a memory stream.
 */
using System;
using System.Xml;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class XmlFile
	{
		private XmlDocument xmlDoc;
		/// <summary>
		/// Passed to every XPath query in this class.
		/// </summary>
		private XmlNamespaceManager nsmgr; 

		public XmlFile()
		{
			xmlDoc = new XmlDocument(); 
		}

		public void LoadFile(string filename)
		{
			xmlDoc.Load(filename); 
		}

		public void AddDeclaration()
		{
			XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
			xmlDoc.AppendChild(xmldecl); 
		}

		/// <summary>
		/// XmlDocument allows only one document element, so a second call throws.
		/// </summary>
		public XmlElement AddRootElement( string elementName)
		{
			XmlElement root = xmlDoc.CreateElement(elementName);
			xmlDoc.AppendChild(root); 
			return root;
		}

		public XmlElement AddElement(XmlElement baseElem, string elemName) 
		{
			return AddElement(baseElem, elemName, null);
		}

		/// <summary>
		/// The XPath is evaluated from the root. If it matches nothing, node is null and the call
		/// fails when the child is appended.
		/// </summary>
		public XmlElement AddElement(string baseElemXpath, string elemName, string elemText)
		{
			XmlNode node = FindNodeByXPath(baseElemXpath);
			return AddElement((XmlElement)node, elemName, elemText);
		}

		public XmlElement AddElement(XmlElement baseElem, string elemName, string elemText)
		{
			XmlElement newElem = xmlDoc.CreateElement(elemName);

			// Null or empty text produces an empty element with no text node.
			if( !String.IsNullOrEmpty(elemText) )
			{
				XmlText newText = xmlDoc.CreateTextNode(elemText);
				newElem.AppendChild(newText); 
			}

			baseElem.AppendChild(newElem);
			return newElem; 
		}

		public XmlAttribute AddAttribute(string baseElemXpath, string attrName, string attrValue)
		{
			XmlNode node = FindNodeByXPath(baseElemXpath);
			return AddAttribute((XmlElement)node, attrName, attrValue);
		}
		
		public XmlAttribute AddAttribute(XmlElement element, string attrName, string attrValue)
		{
			// Create an attribute and add it to the element
			XmlAttribute attr = xmlDoc.CreateAttribute(attrName); 
			attr.Value = attrValue;	
			element.Attributes.Append(attr); 
			return attr;
		}

		/// <summary>
		/// Needs a loaded or built document element, since root is used directly.
		/// </summary>
		public XmlNodeList FindNodesByXPath(string xpathExpression)
		{
			XmlElement root = xmlDoc.DocumentElement;
			XmlNodeList nodes = root.SelectNodes(xpathExpression, nsmgr); 
			return nodes;
		}

		public XmlNode FindNodeByXPath(string xpathExpression)
		{
			XmlElement root = xmlDoc.DocumentElement;
			XmlNode node = root.SelectSingleNode(xpathExpression, nsmgr); 
			return node; 
		}

        /// <summary>
        /// Copies a node from another document into this one so it can be appended here; deep also
        /// copies its descendants.
        /// </summary>
        public XmlNode ImportNode( XmlNode node, bool deep )
        { 
            return xmlDoc.ImportNode(node, deep); 
        }

		public void Save(System.IO.MemoryStream memStream)
		{
			// The catch rethrows the original exception unchanged.
			try
			{
				xmlDoc.Save(memStream); 
			}
			catch
			{
				throw;
			}
		}
	}
}
