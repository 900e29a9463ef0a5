/*
 * Typed record for the link between a custom group and one member, filled from a row through
 * PopulateFromRow; Equals requires the link key and both member keys to match.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	[Serializable]
	public class CustomGroupConsoleUser : Container
	{
		private int _customGroupIdn;
		private int _memberIdn;

		public int CustomGroupIdn
		{
			get
			{
				return _customGroupIdn;
			}
			set
			{
				_customGroupIdn = value;
			}
		}

		public int MemberIdn
		{
			get
			{
				return _memberIdn;
			}
			set
			{
				_memberIdn = value;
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

			CustomGroupConsoleUser theCast = obj as CustomGroupConsoleUser;
			if (theCast == null)
			{
				return false;
			}

			// Two link records with the same group and member but different Idn keys are not
			// equal.
			if (Idn == theCast.Idn
				&& (_customGroupIdn == theCast._customGroupIdn)
				&& (_memberIdn == theCast._memberIdn)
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

				// All three keys are required columns: an empty cell makes GetIntFromRow throw,
				// which aborts this row and, through PopulateFromTable, the whole table.
				ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "CUSTOMGROUPCONSOLEUSER_IDN"));
				ph.SetPropertyValue<int>("CustomGroupIdn", Utils.GetIntFromRow(row, "CUSTOMGROUP_IDN"));
				ph.SetPropertyValue<int>("MemberIdn", Utils.GetIntFromRow(row, "MEMBER_IDN"));
				return ph; ;
			}

			return default(T);
		}
	}
}
