/*
 * Converts object properties to and from XML elements by reflection, for exporting and importing
 * settings. FillXmlNode reads each named property with InvokeMember and passes its declared type
 * and value to CreateXmlNodeForProperty. That method writes arrays as repeated "Element" children,
 * Hashtables as one child per key, and any other value as text, with null becoming an empty
 * element. InitializeObjectFromXml does the reverse: it walks the child elements, accepts only
 * names in the allowed list, converts each with GetFieldValueFromXmlNode and sets the property,
 * and reports unexpected or missing elements through the callback. MarshalXmlNode turns a node
 * back into a string with one element per line.
 */
using System;
using System.IO;
using System.Xml; 
using System.Text;
using System.Collections;
using System.Reflection;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport
{
	/// <summary>
	/// Summary description for XmlPorterHelper.  This class is used for common xml operations.  
	/// 
	/// 
	/// </summary>
	public class XmlPorterHelper
	{
		// This function will take a name and value and create a XmlNode.  
		// Ex. <Name>Value</Name>
		protected static System.Xml.XmlNode CreateXmlNode(XmlDocument document, string name, string xmlValue)
		{
			// Setting InnerText stores the value as a single text node, so markup characters in a
			// value such as "a<b" are escaped on output instead of becoming child elements.
			XmlElement el = document.CreateElement(name);
			el.InnerText = xmlValue;
			return el;
		}


		/// <summary>
		/// Only Hashtable[] maps to Hashtable, and every other array type is handled as an array of
		/// strings, so its elements are written and read back as plain text.
		/// </summary>
		protected static Type GetArrayElementType(System.Type arrayType)
		{
			if( arrayType==typeof(Hashtable[]) )
			{
				return typeof(Hashtable);
			}
			return typeof(string);
		}



		// This function will create a xml node bases on the properties name, type, value
		public static System.Xml.XmlNode CreateXmlNodeForProperty(XmlDocument document, string propertyName, Type propertyType, Object propValue)
		{
			// Each array item recurses under the name "Element" with the type from
			// GetArrayElementType, so a Hashtable[] becomes Element nodes that each hold one child
			// per key. A null array still yields an empty container element.
			if( propertyType.IsArray)
			{
				// if we have a array then we will created a Xml Node to contain all our array
				// Ex.
				//	<Addresses>
				//    <Element>0x132312</Element>
				//	</Addresses>
				XmlElement toReturn = document.CreateElement(propertyName);
				Array arrayValues = (Array)propValue;
				if( arrayValues!=null )
				{
					foreach(Object elValue in arrayValues)
					{
						toReturn.AppendChild(CreateXmlNodeForProperty(document, XmlPorterNames.ArrayElement, GetArrayElementType(propertyType), elValue));
					}
				}

				return toReturn;
			}
			else if( propertyType==typeof(System.Collections.Hashtable) )
			{
				XmlElement toReturn = document.CreateElement(propertyName);

				// Ex.
				//	<MachineAddresses>
				//    <Idn>0x132312</Idn>
				//    <Name>Mach123</Name>
				//	</MachineAddresses>

				Hashtable hashTable = (Hashtable)propValue;
				// Each key's ToString becomes an element name and each value's ToString becomes
				// its text, so keys must be valid XML names. Child order follows Hashtable
				// enumeration, which has no fixed order.
				if( hashTable!=null )
				foreach( Object obj in hashTable.Keys )
				{
					toReturn.AppendChild(CreateXmlNodeForProperty(document, obj.ToString(), typeof(string), hashTable[obj]));
				}

				return toReturn;
			}
			else
			{
				// Ex.
				//	<PropertyName>PropertyValue</PropertyName>
				return CreateXmlNode(document, propertyName, propValue==null?"":propValue.ToString());
			}
		}




		// This function appends to node the properties and values specified by the type and property array.
		// The properties must be valid xml tags without any spaces
		public static void FillXmlNode(XmlDocument document, ref XmlNode node, Object instance, Type type, string[] properties)
		{
			foreach(string property in properties)
			{
				// DeclaredOnly limits the lookup to properties declared on this exact type, so
				// properties inherited from a base class are not found. Both public and non-public
				// instance properties are read.
				BindingFlags bf = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty;
				// The value is read before the type is checked; GetPropertyType then throws
				// ArgumentException if the name is not a property declared on type.
				Object propValue = type.InvokeMember(property, bf, null, instance, null );
				// add our new node to our node
				node.AppendChild(CreateXmlNodeForProperty(document, property, GetPropertyType(type, property), propValue));
			}
		}

		/// <summary>
		/// Uses case-sensitive ordinal == comparison, so element names must match property names
		/// exactly.
		/// </summary>
		protected static bool IsInArray(string name, ArrayList array)
		{
			foreach(string str in  array)
			{
				if( name==str )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes only the first match. A name listed twice in the required array therefore stays
		/// in the list after one matching element and is reported as missing.
		/// </summary>
		protected static void RemoveFromArray(string name, ref ArrayList array)
		{
			for( int i=0; i<array.Count; i++ )
			{
				if( name==(string)array[i] ) 
				{
					array.RemoveAt(i);
					return;
				}
			}
		}

		



		// This function returns a type of a member of a object
		protected static Type GetPropertyType(Type objectType, string propertyName)
		{
			BindingFlags bf = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			MemberInfo[]  members = objectType.GetMember(propertyName, bf);

			// Only the first member with that name is checked, so a field or method with the name
			// gives ArgumentException rather than a value.
			if( members==null || members.Length == 0 || MemberTypes.Property!=members[0].MemberType)
			{
				throw new ArgumentException (string.Format(L10n.GetString("ImportExport.PropertyNotFound"), propertyName));
			}

			PropertyInfo  info = (PropertyInfo)members[0];
			
			return info.PropertyType;
		}


		// This function will convert the node to a appropriate type
		public static Object GetFieldValueFromXmlNode(XmlNode node, Type propertyType)
		{
			// InnerText of a container joins the text of all its descendants, so strValue is only
			// meaningful for the scalar branches.
			string strValue = node.InnerText;

			// Each child is converted with the element type whatever its name, so the "Element"
			// name written on export is not checked on import.
			if( propertyType.IsArray)
			{
				ArrayList values = new ArrayList();
				foreach(XmlNode arrayNode in node.ChildNodes)
				{
					values.Add(GetFieldValueFromXmlNode(arrayNode, GetArrayElementType(propertyType)));
				}

				return values.ToArray(GetArrayElementType(propertyType));
			}

			if( propertyType==typeof(int) )
			{
				// Convert.ToInt32 throws FormatException for non-numeric text, and for the empty
				// text that a null value exports as.
				return Convert.ToInt32(strValue);
			}
			else if( propertyType==typeof(string) )
			{
				return strValue;
			}
			else if( propertyType==typeof(bool) )
			{
				// Convert.ToBoolean accepts "True" or "False" in any case, which matches what
				// bool.ToString wrote on export.
				return Convert.ToBoolean(strValue);
			}
			else if( propertyType.BaseType==typeof(System.Enum) )
			{
				// Enum values match only by exact member name as written by ToString. Numeric
				// text, or a name in a different case, matches nothing and reaches the throw
				// below.
				Array eValues = System.Enum.GetValues(propertyType);
				foreach(Object eValue in eValues)
				{
					if( strValue==eValue.ToString() )
					{
						return eValue;
					}
				}
				throw new InvalidCastException (string.Format(L10n.GetString("ImportExport.InvalidEnumCast"), node.Name ,strValue));
			}
			else if( propertyType==typeof(Hashtable) )
			{
				Hashtable toReturn = new Hashtable();

				foreach ( XmlNode hashNode in node.ChildNodes )
				{
					// Each child adds a string entry keyed by element name, so duplicate names
					// overwrite, and the last one wins.
					toReturn[hashNode.Name] = hashNode.InnerText;
				}

				return toReturn;
			}
			else
			{
				throw new InvalidCastException (string.Format(L10n.GetString("ImportExport.InvalidCast"), node.Name ,propertyType.ToString()));
			}
		}



		// This function will return the path to the element... used for debugging...
		static protected string BuildXmlPath(XmlNode node)
		{
			// Walks from the node up through its ancestors, prefixing each name, so the result
			// reads root first. A node gets "(n)" only when its previous sibling is missing or has
			// a different name, where n counts all earlier siblings plus one. For example, a third
			// child after siblings named A and B gets "<C>(3)".
			string toReturn="";
			for( ; node!=null; node=node.ParentNode )
			{
				string num="";
				// increment our element count until we get to the n-1 element
				// just need to keep track of the previous nodes to know our count
				XmlNode prevNode = node.PreviousSibling;
				if( prevNode==null || prevNode.Name!=node.Name )
				{
					int elementCount = 1;
					while( prevNode!=null )
					{
						elementCount++;
						prevNode = prevNode.PreviousSibling;
					}
					num = "("+elementCount.ToString()+")";
				}
	
				toReturn = "<"+node.Name+">" + num + toReturn;
			}

			return toReturn;
		}

		// This code will populate a class based on a XmlNode.  
		// <root>
		//   <startAddress>12321312<startAddress>
		// <root>
		// would causes the class the set
		// instance.startAddress = 12321312
		// it will throw exceptions for invalid casts and return false if required arrays are missing
		// there required array will contain all the variables that must be populated in order for it to return sucess
		public static bool InitializeObjectFromXml(XmlNode node, object instance, Type type, string[] properties, string[] required, IPorterProcessCallback callback)
		{
			// make copy of our required place holder
			ArrayList missingProps = new ArrayList(required);
			// missingProps is a copy that shrinks as required elements are found, so the caller's
			// arrays are never modified.
			ArrayList propertiesArray = new ArrayList(properties);
	

			// loop through each child and set the values accordingly
			foreach( XmlNode childNode in node.ChildNodes )
			{
				// An element not in the allowed list is only reported and skipped. It does not
				// make the method return false.
				if( !IsInArray(childNode.Name, propertiesArray) )
				{
					callback.ReportProgress(string.Format(L10n.GetString("ImportExport.UnexpectedElement.Ignoring"), childNode.Name));
				}
				else 
				{
					if( IsInArray(childNode.Name, missingProps) )
					{
						RemoveFromArray(childNode.Name, ref missingProps);
					}
	
					// Elements are converted and set one at a time in document order. A conversion
					// or reflection exception propagates to the caller, leaving earlier properties
					// already set. A repeated element sets its property again, so the last one
					// wins.
					Object fieldValue = GetFieldValueFromXmlNode(childNode, GetPropertyType(type, childNode.Name));
					BindingFlags bf = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty;
					type.InvokeMember(childNode.Name, bf, null, instance, new object[] {fieldValue});
				}
			}

			

			// Missing names are joined with commas, and the trailing comma is trimmed below, e.g.
			// "A,B". They are reported along with the node's path. Properties set above stay set
			// even though false is returned.
			if( missingProps.Count!=0 )
			{
				// if we never removed all missing properties, then we have a badly formated xml
				string missingPropString = "";
				foreach( string missingProp in missingProps )
				{
					missingPropString+=missingProp+",";
				}

                callback.ReportProgress(
                    string.Format(
                        CyviVia.ManagementSuite.SoftwareDistribution.Business.L10n.GetString("ImportExport.RequiredValueMissing"),
                        missingPropString.TrimEnd(new char[] { ',' }),
                        BuildXmlPath(node)));
				return false;
			}

			return true;
		}

		// This function will take a xml node and convert it into a string
		// recursive function.  It will go call Writetml on each chid node
		// this is the pretty format custom code
		private static void WriteNodeToXml(XmlTextWriter writer, XmlNode node)
		{
			// Nodes whose names start with "#" (text, whitespace, CDATA, comments) are written as
			// escaped text of their Value, so comments and CDATA lose their own markup.
			if( node.Name.StartsWith("#") )
			{
				writer.WriteString(node.Value.ToString());
				return;
			}

			// there seems to be a bug with the xmlwriter where im not able to stack writewhitespaces
			// repeated calls result in one newline
			writer.WriteWhitespace("\n");

			// Every element is preceded by a single newline, so each element starts on its own
			// line without indentation and the output begins with a blank line.
			writer.WriteStartElement(node.Name);

			// write out good old attributes
			// Ex. <root attname="attvalue"></root>
			if( node.Attributes != null )
			{
				// Attributes are copied by qualified name and value, one WriteAttributeString per
				// attribute.
				foreach (XmlAttribute att in node.Attributes) 
				{
					writer.WriteAttributeString(att.Name, att.Value);
				}
			}

			if( node.ChildNodes != null )
			{
				foreach( XmlNode childnode in node.ChildNodes )
				{
					WriteNodeToXml(writer, childnode);
				}
			}

			writer.WriteEndElement();
		}



		// This function xml marshalls a xml node
		// Ex. modify schema node
		public static string MarshalXmlNode(XmlNode node)
		{
			// A null node gives an empty string rather than an exception.
			if( node==null )
			{
				return "";
			}

			// save the xml node to a memory
			MemoryStream memStream = new MemoryStream();
			// A null encoding makes XmlTextWriter write UTF-8 and omit the encoding attribute.
			// WriteStartDocument is never called, so no XML declaration is written.
			XmlTextWriter writer = new XmlTextWriter(memStream, null);

			WriteNodeToXml(writer, node);

			// Close flushes buffered output into memStream before ToArray reads it; reading
			// earlier could return truncated XML. ToArray still works on a closed MemoryStream.
			writer.Close();

			return System.Text.Encoding.UTF8.GetString(memStream.ToArray());
		}

		internal class XmlPorterNames
		{
            /// <summary>
            /// This element name is used for every array item on export; on import the array branch
            /// ignores child names.
            /// </summary>
            internal readonly static string ArrayElement = "Element";
		}

	}


}
