/*
 * Describes one bounded integer registry setting. Load takes its name, description, key, limits
 * and default from a definition node and takes its current value from saved settings. Validate
 * then checks that value against the limits.
 */
using System;

namespace ClientRegSettings
{
    public class RegValueInteger : IRegValueClient
	{
		#region Constructor(s)
		public RegValueInteger()
		{
		}
		#endregion
		#region Properties
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
		}
	
		public string Key
		{
			get
			{
				return _key;
			}
		}

		public string Value
		{
			get
			{
				return _currentValue.ToString();
			}
			set
			{
				_currentValue = Convert.ToInt32(value);
			}
		}

		public int Min
		{
			get
			{
				return _minimum;
			}
		}

		public int Max
		{
			get
			{
				return _maximum;
			}
		}

		public string InternalName
		{
			get
			{
				// Returns the part after the last backslash of the key; for example, "A\B\Timeout"
				// gives "Timeout". A key with no backslash is returned whole.
				return _key.Substring(_key.LastIndexOf('\\') + 1);
			}
		}

		public string Type
		{
			get
			{
				return typeof(int).ToString();
			}
		}
		#endregion

		#region Functions
		public void Load(System.Xml.XmlNodeList list, System.Xml.XmlNode node)
		{
            // A missing definition attribute makes GetNamedItem return null and this line throw.
            // An empty name, description or key is rejected with ArgumentException below.
            _name = node.Attributes.GetNamedItem("name").InnerText;
            _description = node.Attributes.GetNamedItem("description").InnerText;
            _key = node.Attributes.GetNamedItem("key").InnerText;
            _minimum = System.Convert.ToInt32(node.Attributes.GetNamedItem("min").InnerText);
			_maximum = Convert.ToInt32(node.Attributes.GetNamedItem("max").InnerText);
					
			if (_name.Length==0 || _description.Length==0 || _key.Length==0)
				throw new ArgumentException();

			// Each pass assigns the value, so the last node in list decides. With an empty list,
			// the value keeps its previous content.
			foreach(System.Xml.XmlNode n in list)
			{
                System.Xml.XmlAttributeCollection attribList = n.Attributes;
                System.Xml.XmlNode attribNode = attribList.GetNamedItem(InternalName);
                if (attribNode != null)
                {
                    _currentValue = System.Convert.ToInt32(attribNode.Value);
                }
                else
                {
                    _currentValue = System.Convert.ToInt32(node.Attributes.GetNamedItem("default").InnerText);
                }
			}
		}
		public void Validate()
		{
			// The limits are inclusive: with min 1 and max 10, both 1 and 10 pass, while 0 and 11
			// throw.
			if (_minimum > _currentValue || _maximum < _currentValue)
				throw new ArgumentException();
		}
		#endregion

		#region Attribute(s)
		protected string	_name = "";
		protected string	_description = "";
		protected string	_key = "";
		protected int		_minimum = -1;
		protected int		_maximum = -1;
		protected int		_currentValue;
		#endregion
	}
}
