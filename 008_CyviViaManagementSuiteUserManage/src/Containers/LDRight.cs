/*
 * Typed record for a right with a name and a numeric Id separate from its Idn key, filled from a
 * row by PopulateFromRow and compared on all three values.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	[Serializable]
	public class LDRight : Container
	{
		private string _name = "";
		private int _id;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		public int Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}


		public override int GetHashCode()
		{
			return Idn.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			LDRight theCast = obj as LDRight;
			if (theCast == null)
			{
				return false;
			}

			if (Idn == theCast.Idn 
				&& (_name == theCast._name)
				&& (_id == theCast._id)
				)
			{
				return true;
			}

			return false;
		}

		public override T PopulateFromRow<T>(System.Data.DataRow row)
		{
			if (row != null)
			{
				T ph = default(T);
				if (ph == null)
				{
					ph = new T();
				}

				ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "LDRIGHT_IDN"));
				ph.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));
				ph.SetPropertyValue<int>("Id", Utils.GetIntFromRow(row, "ID"));
				

				return ph; ;
			}

			return default(T);
		}

		public override string ToString()
		{
			// Example: Name "Read", Idn 3 and Id 10 give "LDRight [name=Read, Idn=3, ID=10]"; a
			// null Name leaves nothing after "name=", since concatenation treats null as empty.
			return "LDRight [name=" + Name + ", Idn=" + Idn.ToString() + ", ID=" + Id.ToString() + "]";
		}
	}
}
