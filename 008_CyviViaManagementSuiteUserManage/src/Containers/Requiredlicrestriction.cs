/*
 * Typed record for one licence-restriction link row, holding its own key plus an optional custom
 * group key, an optional permission definition key and a required licence restriction key, filled
 * from a row by PopulateFromRow.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	[Serializable]
	public class Requiredlicrestriction : Container
	{
		private int? _customgroupIdn = null;
		private int? _permissiondefinitionIdn = null;
		private int _licenserestrictionIdn;

		public int? CustomgroupIdn
		{
			get
			{
				return _customgroupIdn;
			}
			set
			{
				_customgroupIdn = value;
			}
		}

		public int? PermissiondefinitionIdn
		{
			get
			{
				return _permissiondefinitionIdn;
			}
			set
			{
				_permissiondefinitionIdn = value;
			}
		}

		public int LicenserestrictionIdn
		{
			get
			{
				return _licenserestrictionIdn;
			}
			set
			{
				_licenserestrictionIdn = value;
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

			Requiredlicrestriction theCast = obj as Requiredlicrestriction;
			if (theCast == null)
			{
				return false;
			}

			// The nullable keys use lifted equality: two nulls match, and null never matches a
			// number.
			if (Idn == theCast.Idn
				&& (_customgroupIdn == theCast._customgroupIdn)
				&& (_permissiondefinitionIdn == theCast._permissiondefinitionIdn)
				&& (_licenserestrictionIdn == theCast._licenserestrictionIdn)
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

				ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "REQUIREDLICRESTRICTION_IDN"));
				// An empty, DBNull or unparsable cell gives null for the nullable keys, while the
				// two non-nullable keys throw a wrapped exception when their cell is empty.
				ph.SetPropertyValue<int?>("CustomgroupIdn", Utils.GetIntOrNullFromRow(row, "CUSTOMGROUP_IDN"));
				ph.SetPropertyValue<int?>("PermissiondefinitionIdn", Utils.GetIntOrNullFromRow(row, "PERMISSIONDEFINITION_IDN"));
				ph.SetPropertyValue<int>("LicenserestrictionIdn", Utils.GetIntFromRow(row, "LICENSERESTRICTION_IDN"));

				return ph; ;
			}

			return default(T);
		}
	}
}
