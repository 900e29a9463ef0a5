/*
 * A string-typed registry setting built from one setting node of the driver XML. Load reads its
 * name, description and key, then takes its current value from the settings elements or from the
 * node's default. InternalName, the last segment of the key, is the attribute name used in the
 * settings XML. Type reports "System.String", so BuildMsi writes the value as a string.
 */
using System;
using System.Xml;

namespace ClientRegSettings
{
	/// <summary>
	/// Summary description for RegValueString.
	/// </summary>
	public class RegValueString : IRegValueClient
	{
		protected string _name = "";
		protected string _description = "";
		protected string _key = "";
		/// <summary>
		/// Min and Max stay at -1, because nothing in this class assigns them.
		/// </summary>
		protected int _minimum = -1;
		protected int _maximum = -1;		
		protected string _currentValue = "";
		
		public string Name
		{
			get {return _name;}
		}

		public string Description
		{
			get {return _description;}
		}

		public string Key
		{
			get {return _key;}
		}

		public string Value
		{
			get {return _currentValue;}
			set
			{
				_currentValue = value;
			}
		}

		public int Min
		{
			get {return _minimum;}
		}

		public int Max
		{
			get {return _maximum;}
		}

		public string InternalName
		{
			get 
			{
				// For example, a key "A\B\Timeout" gives "Timeout". A key with no backslash gives
				// LastIndexOf -1, so the whole key is returned.
				return _key.Substring(_key.LastIndexOf('\\')+1);
			}
		}

		public string Type
		{
			get
			{
				return typeof(string).ToString();
			}
		}

		public void Load(XmlNodeList list, XmlNode node)
		{
			//
			//Note that name is human-readable, but the InternalName is what needs to match
			//records in the xml file.
			_name = node.Attributes.GetNamedItem("name").InnerText;
			// A missing name, description or key attribute throws a NullReferenceException here,
			// and an empty one throws the ArgumentException below; either way Load fails.
			_description = node.Attributes.GetNamedItem("description").InnerText;
			_key = node.Attributes.GetNamedItem("key").InnerText;

			if (_name.Length == 0 || _description.Length == 0 || _key.Length == 0)
			{
				throw new ArgumentException();
			}

			// Each element overwrites the value, so the last one decides. If the first element
			// holds "x" and a second lacks the attribute, the default wins. If the list is empty,
			// the value stays "".
			foreach (XmlNode child in list)
			{
				XmlAttributeCollection attrs = child.Attributes;
				XmlNode nv = attrs.GetNamedItem(this.InternalName);
				if (nv != null)
				{
					_currentValue = nv.Value;
				}
				else
				{
					//
					//	default
					//
					_currentValue = node.Attributes.GetNamedItem("default").InnerText;
				}
			}
		}

		/// <summary>
		/// Validates the this object to ensure it is still valid.
		/// 
		/// If this object is invalid, it throws an exception.
		/// </summary>
		public void Validate()
		{
			//	Empty
		}


	}
}
