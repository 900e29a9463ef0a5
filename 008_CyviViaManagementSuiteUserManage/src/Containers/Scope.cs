/*
 * Typed record for a scope row: its key, parent scope and directory keys, a name, description,
 * numeric type, and two text fields Bnf and Lastresolution. PopulateFromRow reads every column as
 * required, ToString returns the name, and the compare methods give ready-made tests for list
 * searches such as FindAll.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	[Serializable]
	public class Scope : Container
	{
		private int _parentscopeIdn;
		private int _directoryIdn;
		private string _name = "";
		private string _description = "";
		/// <summary>
		/// New instances start at 0, the value TypeCompare accepts.
		/// </summary>
		private int _scopetype = 0;
		private string _bnf = "";
		private string _lastresolution = "";

		public int ParentscopeIdn
		{
			get
			{
				return _parentscopeIdn;
			}
			set
			{
				_parentscopeIdn = value;
			}
		}
			
		public int DirectoryIdn
		{
			get
			{
				return _directoryIdn;
			}
			set
			{
				_directoryIdn = value;
			}
		}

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

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}

		public int Scopetype 
		{
			get
			{
				return _scopetype;
			}
			set
			{
				_scopetype = value;
			}
		}

		public string Bnf 
		{
			get
			{
				return _bnf;
			}
			set
			{
				_bnf = value;
			}
		}

		public string Lastresolution 
		{
			get
			{
				return _lastresolution;
			}
			set
			{
				_lastresolution = value;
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

			Scope theCast = obj as Scope;
			if (theCast == null)
			{
				return false;
			}

			// Idn and all seven fields must match; strings compare by value with ==, so an empty
			// string and null differ.
			if (Idn == theCast.Idn
				&& (_parentscopeIdn == theCast._parentscopeIdn)
				&& (_directoryIdn == theCast._directoryIdn)
				&& (_name == theCast._name)
				&& (_description == theCast._description)
				&& (_scopetype == theCast._scopetype)
				&& (_bnf == theCast._bnf)
				&& (_lastresolution == theCast._lastresolution)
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

				// Every int column is read with GetIntFromRow, so a DBNull in any of them,
				// including PARENTSCOPE_IDN, throws a wrapped exception and no Scope is returned.
				ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "SCOPE_IDN"));
				ph.SetPropertyValue<int>("ParentscopeIdn", Utils.GetIntFromRow(row, "PARENTSCOPE_IDN"));
				ph.SetPropertyValue<int>("DirectoryIdn", Utils.GetIntFromRow(row, "DIRECTORY_IDN"));
				ph.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));
				ph.SetPropertyValue<string>("Description", Utils.GetStringFromRow(row, "DESCRIPTION"));
				ph.SetPropertyValue<int>("Scopetype", Utils.GetIntFromRow(row, "SCOPETYPE"));
				ph.SetPropertyValue<string>("Bnf", Utils.GetStringFromRow(row, "BNF"));
				ph.SetPropertyValue<string>("Lastresolution", Utils.GetStringFromRow(row, "LASTRESOLUTION"));
				return ph; ;
			}

			return default(T);
		}

		// Implementing these methods. We ought to consider overriding
		// these in the common base class for Container, but this
		// will need some work to support the properties of the base class.

		public override string ToString()
		{
			// Returns null if Name was set to null; StringCompare relies on this value.
			return this.Name;
		}

		/// <summary>
		/// StringCompare - returns value comparison (Name == Value.Name)
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool StringCompare(Scope value)
		{
			string s1 = this.ToString();
			string s2 = value.ToString();
			// CompareTo is culture-aware and case-sensitive, so "Admin" and "admin" differ; a null
			// Name on this side throws, and a null on the other side compares as not equal.
			if (s1.CompareTo(s2) == 0)
			{
				return true;
			}

			return false;
		}

		public bool IdnCompare(Scope value)
		{
			// Compares keys only, so two Scope objects with the same Idn match even if their other
			// fields differ.
			return (value.Idn == this.Idn) ? true : false;
		}

		/// <summary>
		/// Being static with one Scope argument, it can be passed directly as a
		/// Predicate&lt;Scope&gt;, e.g. list.FindAll(Scope.TypeCompare).
		/// </summary>
		public static bool TypeCompare(Scope value)
		{
			// scopetype of 0 == container
			return (value.Scopetype == 0) ? true : false;
		}

	}
}
