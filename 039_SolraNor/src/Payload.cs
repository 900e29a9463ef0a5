/*
 * Keeps a payload as an XmlDocument whose root is a property-list dict of alternating key and
 * value elements. Values are read and written by finding a top-level key element and using its
 * next sibling. Typed getters first call CheckKeySet, which throws KeyNotPresent for a missing
 * key. Setters either overwrite an existing value in place or append a new pair, except booleans
 * and nested dicts, which are removed and re-appended because the element itself changes. The XML
 * is the whole state, and it is what serialization, copying and the output helpers read.
 */
using System;

namespace SolraNor
{
	/// <summary>
	/// Thrown by CheckKeySet when a getter asks for a key the dictionary lacks.
	/// </summary>
	[Serializable]
	public class KeyNotPresent : System.Exception, System.Runtime.Serialization.ISerializable
	{
		public KeyNotPresent()
		{
		}
	
		public KeyNotPresent(string message) : base(message)
		{
		}
	
		protected KeyNotPresent(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
	
	/// <summary>
	/// Raised by subclasses when a setting depends on another that is currently off.
	/// </summary>
	[Serializable]
	public class KeyNotValidInCurrentState : System.Exception, System.Runtime.Serialization.ISerializable
	{
		public KeyNotValidInCurrentState()
		{
		}
	
		public KeyNotValidInCurrentState(string message) : base(message)
		{
		}
	
		protected KeyNotValidInCurrentState(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
	
	/// <summary>
	/// Raised when a payload is built from one whose stored type differs from the target class's
	/// constant.
	/// </summary>
	[Serializable]
	public class PayloadTypeMismatch : System.Exception, System.Runtime.Serialization.ISerializable
	{
		public PayloadTypeMismatch()
		{
		}
	
		public PayloadTypeMismatch(string message) : base(message)
		{
		}
	
		protected PayloadTypeMismatch(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
	
	[Serializable]
	public class RegionMismatch : System.Exception, System.Runtime.Serialization.ISerializable
	{
		public RegionMismatch()
		{
		}
	
		public RegionMismatch(string message) : base(message)
		{
		}
	
		protected RegionMismatch(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
		
	[Serializable]
	public abstract class Payload : System.Runtime.Serialization.ISerializable {
		/// <summary>
		/// The only state; every key, nested dicts included, lives in this document.
		/// </summary>
		private System.Xml.XmlDocument xdoc;
		
		#region Constructors
		/// <summary>
		/// An empty string fails to parse, so the fallback below yields an empty dict root.
		/// </summary>
		public Payload() : this(string.Empty) { }

		/// <summary>
		/// Pairs with GetObjectData, which stores the XML under "XML".
		/// </summary>
		public Payload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : this(info.GetString("XML")) { }

		public Payload(string xmlPayloadNode)
		{
			this.xdoc = new System.Xml.XmlDocument();
			// Stops the parser from resolving external resources, such as a DTD, that the input
			// refers to.
			this.xdoc.XmlResolver = null;
			try
			{
				// A whole document is loaded as is; keyed access only works if its root is dict,
				// since every query uses the absolute path /dict.
				this.xdoc.LoadXml(xmlPayloadNode);
			}
			catch(System.Xml.XmlException)
			{
				// Input that is not one well-formed document, such as several sibling key/value
				// elements or an empty string, is wrapped in a new dict root; a malformed fragment
				// makes the InnerXml assignment throw out of the constructor.
				System.Xml.XmlNode node = xdoc.CreateNode(System.Xml.XmlNodeType.Element, "dict", null);
				node.InnerXml = xmlPayloadNode;
				xdoc.AppendChild(node);
			}
		}
		#endregion

		#region ISerializable
		[System.Security.Permissions.SecurityPermissionAttribute (System.Security.Permissions.SecurityAction.Demand, SerializationFormatter=true)]
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) 
		{
			info.AddValue("XML", this.GetXmlString());
		}
		#endregion

		#region Verification Methods
		/// <summary>
		/// Matches only top-level key elements whose text equals key; keys inside nested dicts are
		/// not found.
		/// </summary>
		public bool KeyPresent(string key) { return !(null == this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']")); }

		protected void CheckKeySet(string key) { if (!this.KeyPresent(key)) { throw new SolraNor.KeyNotPresent(key + " not found. Please set it first."); } }
		#endregion

		#region New values/methods
		protected void SetCustomValue(string key, string type, string value)
		{
			this.SetCustomValue(key, type, value, false);
		}
		
		protected void SetCustomValue(string key, string type, string value, bool asXml)
		{
			// Relies on each key element being immediately followed by its value element.
			System.Xml.XmlNode nodeKey = this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']");
			
			if(null != nodeKey)
			{
				// An existing value keeps its element name and only its content changes, so type
				// has no effect for keys already present.
				if(asXml)
				{
					nodeKey.NextSibling.InnerXml = value;
					return;
				}
				
				nodeKey.NextSibling.InnerText = value;
				return;
			}
			// New pairs are appended at the end of the root dict, key first.
			nodeKey = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, "key", null);
			nodeKey.InnerText = key;
			
			System.Xml.XmlNode nodeValue = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, type, null);
			
			if(asXml)
			{
				nodeValue.InnerXml = value;
			}
			else
			{
				nodeValue.InnerText = value;
			}
			
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeKey);
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeValue);
		}
		#endregion new

		#region Getters & Setters for specific types
		protected string GetCustomValue(string key, bool asXml)
		{
			this.CheckKeySet(key);
			
			if(asXml)
			{
				// With asXml the markup inside the value is returned, e.g. a nested dict's
				// children; otherwise the concatenated text.
				return this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']").NextSibling.InnerXml;
			}
			
			return this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']").NextSibling.InnerText;
		}
		
		protected string GetStringValue(string key) { return this.GetCustomValue(key, false); }
		protected void SetStringValue(string key, string value) { this.SetCustomValue(key, "string", value); }


		protected void RemoveValue(string key)
		{
			System.Xml.XmlNode nodeKey = this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']");
			
			if(nodeKey != null)
			{
				// The value goes first because a detached key no longer has a next sibling to
				// find.
				nodeKey.ParentNode.RemoveChild(nodeKey.NextSibling);
				nodeKey.ParentNode.RemoveChild(nodeKey);
			}
		}
			
		protected bool GetBoolValue(string key)
		{
			this.CheckKeySet(key);
			// Property-list booleans are empty elements, so the element name is the value; any
			// element other than true reads as false.
			return this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']").NextSibling.Name.Equals("true") ? true : false;
		}
		protected void SetBoolValue(string key, bool value)
		{
			// Removed and re-created rather than overwritten, because the element name carries the
			// value; the pair moves to the end of the dict.
			this.RemoveValue(key);
			System.Xml.XmlNode nodeKey = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, "key", null);
			nodeKey.InnerText = key;
				
			// bool.ToString gives "True" or "False", lowered to the element names true and false.
			System.Xml.XmlNode nodeValue = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, value.ToString().ToLower(), null);
			
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeKey);
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeValue);
		}

		/// <summary>
		/// Parses the element text, so a value that is not an integer throws FormatException.
		/// </summary>
		protected int GetIntValue(string key) { this.CheckKeySet(key); return Int32.Parse(this.GetStringValue(key)); }
		protected void SetIntValue(string key, int value) { this.SetCustomValue(key, "integer", value.ToString()); }

		protected double GetDoubleValue(string key) { this.CheckKeySet(key); return Double.Parse(this.GetStringValue(key), System.Globalization.CultureInfo.InvariantCulture); }
		protected void SetDoubleValue(string key, double value) { this.SetCustomValue(key, "real", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		
		protected string GetCustomValue(string key) { this.CheckKeySet(key); return this.GetStringValue(key); }
		
		protected SolraNor.Payload.InternalPayload GetInternalPayload(string key) 
		{
			this.CheckKeySet(key);

			// Wraps a copy of the value element, usually a nested dict, in a separate document;
			// edits to it reach this payload only through SetInternalPayload.
			return new SolraNor.Payload.InternalPayload(this.xdoc.DocumentElement.SelectSingleNode("/dict/key[.='" + key + "']").NextSibling.OuterXml);
		}
		
		protected void SetInternalPayload(string key, SolraNor.Payload.InternalPayload value)
		{
			this.RemoveValue(key);
			System.Xml.XmlNode nodeKey = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, "key", null);
			nodeKey.InnerText = key;
				
			// The nested value is always written as a dict holding the inner markup of the given
			// payload's root.
			System.Xml.XmlNode nodeValue = this.xdoc.CreateNode(System.Xml.XmlNodeType.Element, "dict", null);
			
			nodeValue.InnerXml = value.GetInnerXmlString();
			
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeKey);
			this.xdoc.SelectSingleNode ("/dict").AppendChild(nodeValue);
		}
		#endregion
		
		#region Output Methods
		/// <summary>
		/// Returns only the root element's markup, e.g. "&lt;dict&gt;...&lt;/dict&gt;"; the
		/// constructors and serialization parse this string again.
		/// </summary>
		public string GetXmlString() { return this.xdoc.DocumentElement.OuterXml; }
		
		public string GetInnerXmlString() { return this.xdoc.DocumentElement.InnerXml; }

		public System.Collections.Generic.Dictionary<string, string> MakeDictionary()
		{
			System.Collections.Generic.Dictionary<string, string> values = new System.Collections.Generic.Dictionary<string, string>();
			System.Xml.XmlNodeList keyNodes = this.xdoc.SelectNodes("/dict/key");
			
			for(int i = 0; i < keyNodes.Count; i++)
			{
				System.Xml.XmlNode nodeKey = keyNodes[i];
				
				// An empty key element is recorded under its element name "key", with the node's
				// null Value.
				if(!nodeKey.HasChildNodes)
				{
					values.Add(nodeKey.Name, nodeKey.Value);
				}
				else if(nodeKey.NextSibling.Name.Equals("true") || nodeKey.NextSibling.Name.Equals("false"))
				{
					values.Add(nodeKey.InnerText, nodeKey.NextSibling.Name);
				}
				else if(nodeKey.NextSibling.HasChildNodes && nodeKey.NextSibling.FirstChild.HasChildNodes)
				{
					values.Add(nodeKey.InnerText, nodeKey.NextSibling.OuterXml);
				}
				else
				{
					// Scalars such as <integer>5</integer> map to their text, "5". Dictionary.Add
					// throws ArgumentException if the same key text appears twice.
					values.Add(nodeKey.InnerText, nodeKey.NextSibling.InnerText);
				}
			}
			
			return values;
		}

		/// <summary>
		/// Writes the document to memory as tab-indented UTF-8.
		/// </summary>
		protected static string MakeXmlString(System.Xml.XmlDocument doc)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
			settings.Encoding = System.Text.Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.CloseOutput = true;
			
			System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream, settings);
			doc.Save(writer);
			writer.Flush();
			
			string xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
			// Drops the first character, the byte-order mark from Encoding.UTF8's preamble, which
			// GetString keeps as a character.
			return xml.Remove(0, 1);
		}

		/// <summary>
		/// Splits Base64 text into lines of lengthOfLine characters, each on a new CRLF line
		/// indented by numberOfTabs tabs, and ends with one more CRLF plus indent. Example: 6 bytes
		/// encode to 8 characters; with lengthOfLine 4 and one tab the result is CRLF, tab, 4
		/// characters, CRLF, tab, 4 characters, CRLF, tab. Empty data gives only the final CRLF and
		/// indent. lengthOfLine must be above zero for the loop to advance.
		/// </summary>
		protected string MakeBase64(byte[] data, int numberOfTabs, int lengthOfLine)
		{
			string encoded = System.Convert.ToBase64String(data);
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			System.Text.StringBuilder indent = new System.Text.StringBuilder();
			
			for(int i = 0; i < numberOfTabs; i++)
			{
				indent.Append("\t");
			}
			
			for(int position = 0; position < encoded.Length; position += lengthOfLine)
			{
				result.Append("\r\n" + indent.ToString());
				// The last line may be shorter; Math.Min keeps Substring within the string.
				result.Append(encoded.Substring(position, System.Math.Min(lengthOfLine, encoded.Length - position)));
			}
			
			return result.Append("\r\n" + indent.ToString()).ToString();
		}

		/// <summary>
		/// A standalone dict for nested values; it exposes the protected accessors publicly so
		/// payload classes can edit a nested dict obtained with GetInternalPayload before writing
		/// it back.
		/// </summary>
		[Serializable]
		protected class InternalPayload : Payload, System.Runtime.Serialization.ISerializable
		{
			public InternalPayload() : base(string.Empty) {}

			public InternalPayload(string xmlPayloadNode) : base(xmlPayloadNode) {}

			public InternalPayload(Payload payload) : base(payload.GetXmlString()) {}

			public InternalPayload(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt) : this(info.GetString("XML")) {}

            new public void CheckKeySet(string key) { base.CheckKeySet(key); }

			new public void SetCustomValue(string key, string type, string value) { base.SetCustomValue(key, type, value, false); }

            new public void SetCustomValue(string key, string type, string value, bool asXml) { base.SetCustomValue(key, type, value, asXml); }

			new public string GetCustomValue(string key, bool asXml) { return base.GetCustomValue(key, asXml); }

			new public string GetStringValue(string key) { return this.GetCustomValue(key, false); }
			/// <summary>
			/// Goes through the public three-argument SetCustomValue, which passes asXml as false.
			/// </summary>
			new public void SetStringValue(string key, string value) { this.SetCustomValue(key, "string", value); }

			new public void RemoveValue(string key) { base.RemoveValue(key); }

			new public bool GetBoolValue(string key) { return base.GetBoolValue(key); }
			new public void SetBoolValue(string key, bool value) { base.SetBoolValue(key, value); }

			new public int GetIntValue(string key) { return base.GetIntValue(key); }
			new public void SetIntValue(string key, int value) { this.SetCustomValue(key, "integer", value.ToString()); }

			new public void SetDoubleValue(string key, double value) { this.SetCustomValue(key, "real", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
			new public double GetDoubleValue(string key) { return base.GetDoubleValue(key); }

			new public string GetCustomValue(string key) { return base.GetCustomValue(key); }

			new public InternalPayload GetInternalPayload(string key) { return base.GetInternalPayload(key); }
			new public void SetInternalPayload(string key, InternalPayload value) { base.SetInternalPayload(key, value); }
        }
		#endregion
	}
}
