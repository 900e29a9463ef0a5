/*
 * Marks a field or property as a column of its record's table. The column is the member's name
 * unless one is given; a given column may be a select expression ("t.Address",
 * "x.FULL_PATH as PRIMARY_FILE"), and the row column read back is its alias or last part.
 * ReadOnly columns are read but never written.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace CyviVia.ManagementSuite.Data
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class EColumnAttribute : Attribute
	{
		private string _name;
		private bool _readOnly;
		private MemberInfo _member;

		public EColumnAttribute() { }
		public EColumnAttribute(string name) { _name = name; }
		public EColumnAttribute(bool readOnly) { _readOnly = readOnly; }
		public EColumnAttribute(string name, bool readOnly) { _name = name; _readOnly = readOnly; }

		/// <summary>
		/// The column as written in a select list.
		/// </summary>
		public string Name { get { return _name ?? _member.Name; } }
		public bool ReadOnly { get { return _readOnly; } }
		public string MemberName { get { return _member.Name; } }

		/// <summary>
		/// The column as it comes back in a row.
		/// </summary>
		public string RowColumn
		{
			get
			{
				string name = Name;
				int alias = name.LastIndexOf(" as ", StringComparison.OrdinalIgnoreCase);
				if (alias >= 0)
					return name.Substring(alias + 4).Trim();
				return name.Substring(name.LastIndexOf('.') + 1).Trim();
			}
		}

		/// <summary>
		/// True when Name is a bare column of the record's own table.
		/// </summary>
		public bool IsOwnColumn
		{
			get { return Name.IndexOfAny(new char[] { '.', '(', ' ' }) < 0; }
		}

		public object GetValue(object record)
		{
			FieldInfo field = _member as FieldInfo;
			return field != null ? field.GetValue(record) : ((PropertyInfo)_member).GetValue(record, null);
		}

		/// <summary>
		/// Sets the member from a database value: DBNull gives the type's default, enums and
		/// nullables take the converted underlying value.
		/// </summary>
		public void SetValue(object record, object value)
		{
			FieldInfo field = _member as FieldInfo;
			Type type = field != null ? field.FieldType : ((PropertyInfo)_member).PropertyType;
			object converted = Convert(value, type);
			if (field != null)
				field.SetValue(record, converted);
			else if (((PropertyInfo)_member).CanWrite)
				((PropertyInfo)_member).SetValue(record, converted, null);
		}

		private static object Convert(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value == DBNull.Value)
				return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
			if (target.IsEnum)
				return Enum.ToObject(target, System.Convert.ToInt64(value));
			if (target == typeof(bool) && value is string)
				return ((string)value).Trim() == "1" || String.Compare(((string)value).Trim(), "true", true) == 0;
			if (target == typeof(Guid))
				return new Guid(value.ToString());
			if (target.IsInstanceOfType(value))
				return value;
			return System.Convert.ChangeType(value, target);
		}

		private static readonly Dictionary<Type, List<EColumnAttribute>> _columns = new Dictionary<Type, List<EColumnAttribute>>();

		/// <summary>
		/// The EColumn members of a type, its base types' included, one per column.
		/// </summary>
		public static List<EColumnAttribute> GetColumns(Type type)
		{
			lock (_columns)
			{
				List<EColumnAttribute> list;
				if (_columns.TryGetValue(type, out list))
					return list;
				list = new List<EColumnAttribute>();
				List<string> seen = new List<string>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (MemberInfo member in t.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					{
						if (!(member is FieldInfo) && !(member is PropertyInfo))
							continue;
						EColumnAttribute attribute = (EColumnAttribute)Attribute.GetCustomAttribute(member, typeof(EColumnAttribute), true);
						if (attribute == null || seen.Contains(member.Name))
							continue;
						seen.Add(member.Name);
						EColumnAttribute column = (EColumnAttribute)attribute.MemberwiseClone();
						column._member = member;
						if (!list.Exists(delegate(EColumnAttribute c) { return String.Compare(c.RowColumn, column.RowColumn, true) == 0; }))
							list.Add(column);
					}
				}
				_columns[type] = list;
				return list;
			}
		}
	}
}
