/*
 * Holds one name and value with an order number, written as XML attributes when serialized with
 * XmlSerializer.
 */
#region

using System;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;

#endregion

namespace CyviVia.SWD.Package.Data
{
	public class OrderedNameValuePair
	{
		[XmlAttribute]
		public UInt32 Order;

		[XmlAttribute]
		public string Name;

		[XmlAttribute]
		public string Value;

		public OrderedNameValuePair (UInt32 order, string name, string value)
		{
			this.Order = order;
			this.Name = name;
			this.Value = value;
		}

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create instances.
		/// </summary>
		public OrderedNameValuePair ()
		{
		}
	}
}
