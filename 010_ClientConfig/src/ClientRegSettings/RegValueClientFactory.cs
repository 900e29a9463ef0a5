/*
 * Makes the IRegValueClient of one setting element of a driver's settings file: an integer value
 * when its type attribute names a number (int, integer, dword, number), a string value otherwise,
 * loaded from the element and the stored values.
 */
namespace ClientRegSettings
{
	using System;
	using System.Xml;

	public class RegValueClientFactory
	{
		public static IRegValueClient CreateRegValueClient(XmlNodeList list, XmlNode node)
		{
			XmlNode type = node.Attributes == null ? null : node.Attributes.GetNamedItem("type");
			string name = type == null ? "" : type.InnerText.Trim().ToLowerInvariant();
			IRegValueClient client = name == "int" || name == "integer" || name == "dword" || name == "number"
				? (IRegValueClient)new RegValueInteger()
				: new RegValueString();
			client.Load(list, node);
			return client;
		}
	}
}
