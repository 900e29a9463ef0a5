/*
 * Typed record for a custom group row, holding a parent link, name, type, console user key,
 * read-only value, last-save details, a GUID string, source, notes, revision and sync value.
 * PopulateFromRow reads each column with the getter that matches its nullability, and Equals
 * compares every field except RoleSource. RoleSource is neither read from the row nor compared, so
 * it holds only what callers assign.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.ComponentModel;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	[Serializable]
	public class CustomGroup : Container
	{
		private int? _parentCustomGroupIdn = null;
		private string _name = "";
		private int _type;
		private int? _consoleuserIdn = null;
		private int? _readonly = null;
		private string _lastsavedby = "";
		/// <summary>
		/// A new instance starts with the current local time; PopulateFromRow replaces it with the
		/// cell value, or with null when LASTSAVEDDATE is DBNull.
		/// </summary>
		private DateTime? _lastsaveddate = DateTime.Now;
		private string _guid = "";
		private string _sourcecore = "";
		private string _notes = "";
		private int _revision;
		private int _syncenabled;
        /// <summary>
        /// Not filled from a row and not part of Equals, so two groups that differ only here
        /// compare equal.
        /// </summary>
        private string _roleSource;

		public int? ParentCustomGroupIdn
		{
			get
			{
				return _parentCustomGroupIdn;
			}
			set
			{
				_parentCustomGroupIdn = value;
			}
		}

		/// <summary>
		/// Virtual, so subclasses can change how the name is read or stored; Equals still compares
		/// the backing field, not the property.
		/// </summary>
		public virtual string Name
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

		public int Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		public int? ConsoleuserIdn
		{
			get
			{
				return _consoleuserIdn;
			}
			set
			{
				_consoleuserIdn = value;
			}
		}

		public int? Readonly
		{
			get
			{
				return _readonly;
			}
			set
			{
				_readonly = value;
			}
		}

		public string Lastsavedby
		{
			get
			{
				return _lastsavedby;
			}
			set
			{
				_lastsavedby = value;
			}
		}

		public DateTime? Lastsaveddate
		{
			get
			{
				return _lastsaveddate;
			}
			set
			{
				_lastsaveddate = value;
			}
		}

		public string Guid
		{
			get
			{
				return _guid;
			}
			set
			{
				_guid = value;
			}
		}

		public string Sourcecore
		{
			get
			{
				return _sourcecore;
			}
			set
			{
				_sourcecore = value;
			}
		}

		public string Notes
		{
			get
			{
				return _notes;
			}
			set
			{
				_notes = value;
			}
		}

		public int Revision
		{
			get
			{
				return _revision;
			}
			set
			{
				_revision = value;
			}
		}

		public int Syncenabled
		{
			get
			{
				return _syncenabled;
			}
			set
			{
				_syncenabled = value;
			}
		}

		public string RoleSource
		{
			get
			{
				return _roleSource;
			}
			set
			{
				_roleSource = value;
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

			CustomGroup theCast = obj as CustomGroup;
			if (theCast == null)
			{
				return false;
			}

			// Nullable fields use lifted equality, so two nulls match; Lastsaveddate must match to
			// the tick.
			if (Idn == theCast.Idn
				&& (_parentCustomGroupIdn == theCast._parentCustomGroupIdn)
				&& (_name == theCast._name)
				&& (_type == theCast._type)
				&& (_consoleuserIdn == theCast._consoleuserIdn)
				&& (_readonly == theCast._readonly)
				&& (_lastsavedby == theCast._lastsavedby)
				&& (_lastsaveddate == theCast._lastsaveddate)
				&& (_guid == theCast._guid)
				&& (_sourcecore == theCast._sourcecore)
				&& (_notes == theCast._notes)
				&& (_revision == theCast.Revision)
				&& (_syncenabled == theCast.Syncenabled)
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

				ph.SetPropertyValue<int>("Idn", Utils.GetIntFromRow(row, "CUSTOMGROUP_IDN"));

				// The three nullable columns go through GetIntOrNullFromRow, so empty or
				// unparsable cells become null rather than failing; TYPE, REVISION and
				// SYNCENABLED, read with GetIntFromRow, must hold numbers.
				ph.SetPropertyValue<int?>("ParentCustomGroupIdn", Utils.GetIntOrNullFromRow(row, "PARENTCUSTOMGROUP_IDN"));
				ph.SetPropertyValue<string>("Name", Utils.GetStringFromRow(row, "NAME"));
				ph.SetPropertyValue<int>("Type", Utils.GetIntFromRow(row, "TYPE"));
				ph.SetPropertyValue<int?>("ConsoleuserIdn", Utils.GetIntOrNullFromRow(row, "CONSOLEUSER_IDN"));
				ph.SetPropertyValue<int?>("Readonly", Utils.GetIntOrNullFromRow(row, "READONLY"));
				ph.SetPropertyValue<string>("Lastsavedby", Utils.GetStringFromRow(row, "LASTSAVEDBY"));
				// LASTSAVEDDATE must hold a DateTime or DBNull; any other stored type throws a
				// wrapped exception.
				ph.SetPropertyValue<DateTime?>("Lastsaveddate", Utils.GetDateTimeFromRow(row, "LASTSAVEDDATE"));

				ph.SetPropertyValue<string>("Guid", Utils.GetStringFromRow(row, "GUID"));

				ph.SetPropertyValue<string>("Sourcecore", Utils.GetStringFromRow(row, "SOURCECORE"));
				ph.SetPropertyValue<string>("Notes", Utils.GetStringFromRow(row, "NOTES"));
				ph.SetPropertyValue<int>("Revision", Utils.GetIntFromRow(row, "REVISION"));
				ph.SetPropertyValue<int>("Syncenabled", Utils.GetIntFromRow(row, "SYNCENABLED"));

				return ph; ;
			}

			return default(T);
		}
	}
}
