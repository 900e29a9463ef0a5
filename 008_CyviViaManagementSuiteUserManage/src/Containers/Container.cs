/*
 * Base for the record types: each subclass maps one database row to typed properties through
 * PopulateFromRow, and inherits XML round-tripping, property access by name and single-property
 * comparison. PopulateFromTable walks a DataTable and hands each row to the subclass's
 * PopulateFromRow, which writes values through SetPropertyValue by property name. ToXml and
 * FromXml use XmlSerializer for the type argument, and the static list helpers apply them to each
 * element. For the comparison methods, PredicatePropertyName must be set first; the property it
 * names is then read by reflection from both objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Data;
using System.Reflection;
using System.ComponentModel;
using CyviVia.ManagementSuite.UserManagement.Common;

namespace CyviVia.ManagementSuite.UserManagement.Common.Containers
{
	public abstract class Container : IContainer, ICloneable
	{
		/// <summary>
		/// Stays -1 until a value is assigned, for example by PopulateFromRow from the row's key
		/// column; every subclass's Equals compares it.
		/// </summary>
		protected int _idn = -1;
		protected object _tag;
		/// <summary>
		/// Must name a public property of the runtime type before PropertyEquals or
		/// PropertyEqualsForceString is called; MemberwiseClone copies it to clones.
		/// </summary>
		protected string _predicatePropertyName;

		/// <summary>
		/// Implementations ignore this instance's values and return a new T filled from the row, or
		/// default(T) for a null row, so any instance of the concrete type can be used to call it.
		/// </summary>
		public abstract T PopulateFromRow<T>(System.Data.DataRow row) where T : IContainer, new();

		public int Idn
		{
			get
			{
				return _idn;
			}
			set
			{
				_idn = value;
			}
		}

		[XmlIgnoreAttribute()]		// this prevents the serializer from making an  element <Tag> in the XML output
		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		public string PredicatePropertyName
		{
			get
			{
				return _predicatePropertyName;
			}
			set
			{
				_predicatePropertyName = value;
			}
		}

		/// <summary>
		/// Creates a list of T from a list of xml strings.
		/// Requires T to be a child class of IContainer.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xmlList"></param>
		/// <returns></returns>
		public static List<T> FromStringList<T>(List<string> xmlList) where T : Container, new()
		{
			List<T> genericList = new List<T>();
			// This T exists only to reach the instance FromXml; each string becomes its own new
			// object, and an empty input list gives an empty result.
			T item = new T();

			foreach (string xml in xmlList)
			{
				genericList.Add(item.FromXml<T>(xml));
			}

			return genericList;
		}

		/// <summary>
		/// Creates a list of XML strings from a list of objects.  objs must be a list of objects that
		/// include an implementation of IXml in the list item class.
		/// </summary>
		/// <param name="objs"></param>
		/// <returns></returns>
		public static List<string> ToStringList<T>(List<T> objs)
		{
			List<string> xmlList = new List<string>();
			IContainer icc;
			foreach (T item in objs)
			{
				// An item that does not implement IContainer throws InvalidCastException here; T
				// is the type handed to the serializer.
				icc = (IContainer)item;
				xmlList.Add(icc.ToXml<T>());
			}

			return xmlList;
		}

		public List<T> FindAllInList<T>(List<T> list, Predicate<T> pred)
		{
			return list.FindAll(pred);
		}

		public bool PropertyEquals<T>(T value) where T : Container
		{
			// Both checks run before any value is read, so a misspelled name fails with a message
			// naming the property and the runtime type.
			if (_predicatePropertyName.Length == 0) { throw new Exception("PredicatePropertyName value was not set"); }
			if (!PropertyExists<T>(_predicatePropertyName)) { throw new Exception("Property " + _predicatePropertyName + " doesn't exists in Type " + this.GetType().ToString()); }

			Type type1 = GetPropertyType<T>(_predicatePropertyName);

			// ints don't serialize, so we'll string them out
			if (type1 == typeof(int)) { type1 = typeof(string); }

			if (type1 == typeof(string))
			{
				// Example: with PredicatePropertyName "Idn" and both Idn values 7, s1 and s2 are
				// both "7", CompareTo returns 0 and the result is true. A null property value
				// throws here on ToString.
				string s1 = GetPropertyValue<T>(_predicatePropertyName).ToString();
				string s2 = value.GetPropertyValue<T>(_predicatePropertyName).ToString();
				return (s1.CompareTo(s2) == 0) ? true : false;
			}
			else
			{
				object s1 = GetPropertyValue<T>(_predicatePropertyName);
				object s2 = value.GetPropertyValue<T>(_predicatePropertyName);
				return object.Equals(s1, s2);
			}
		}

		public bool PropertyEqualsForceString<T>(T value) where T : Container
		{
			if (_predicatePropertyName.Length == 0) { throw new Exception("PredicatePropertyName value was not set"); }
			if (!PropertyExists<T>(_predicatePropertyName)) { throw new Exception("Property " + _predicatePropertyName + " doesn't exists in Type " + this.GetType().ToString()); }
			// Unlike PropertyEquals, a null on either side returns false instead of throwing, and
			// every property type is compared through its string form, so two int? values of 5
			// match as "5".
			if (this.GetPropertyValue<T>(_predicatePropertyName) == null || value.GetPropertyValue<T>(_predicatePropertyName) == null) return false;
			string s1 = GetPropertyValue<T>(_predicatePropertyName).ToString();
			string s2 = value.GetPropertyValue<T>(_predicatePropertyName).ToString();
			return (s1.CompareTo(s2) == 0) ? true : false;
		}

		public List<T> PopulateFromTable<T>(System.Data.DataTable table) where T : IContainer, new()
		{
			List<T> list = new List<T>();
			if (table != null)
			{
				// Rows are handed on in table order; an exception from any row reader propagates,
				// so no partial list is returned.
				foreach (DataRow row in table.Rows)
				{
					if (row != null)
					{
						list.Add(PopulateFromRow<T>(row));
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Creates an XML string representation from any class implementing IXml.  note:  it is
		/// assumed that the root element is the same as the class name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static string ToXml<T>(IContainer c)
		{
			return c.ToXml<T>();
		}

		/// <summary>
		/// Creates an object of type T that is populated from the XML string.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xml"></param>
		/// <returns></returns>
		public static T FromXmlStatic<T>(string xml)
		{
			// Creating the instance requires T to have a public parameterless constructor; the
			// serializer is then built for its runtime type.
			object genericClassInstance = Activator.CreateInstance(typeof(T));
			XmlSerializer serializer = new XmlSerializer(genericClassInstance.GetType());
			return (T)serializer.Deserialize(new System.IO.StringReader(xml));
		}

		/// <summary>
		/// Creates an XML string representation from any class implementing IXml.  note:  it is
		/// assumed that the root element is the same as the class name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public string ToXml<T>()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// With no declaration, the string can be set as InnerXml of a fragment, as
			// ToXmlFragment does.
			settings.OmitXmlDeclaration = true;

			XmlSerializer serializer = new XmlSerializer(typeof(T));
			System.IO.StringWriter sw = new System.IO.StringWriter();
			// Disposing the writer flushes it, so sw.ToString is read only after the using block;
			// the serializer is built for T, so this must be a T.
			using (XmlWriter xwr = XmlWriter.Create(sw, settings))
			{
				serializer.Serialize(xwr, this);
			}

			return sw.ToString();
		}

		public XmlDocumentFragment ToXmlFragment<T>(XmlDocument doc)
		{
			string xml = ToXml<T>();

			XmlDocumentFragment frag = doc.CreateDocumentFragment();
			frag.InnerXml = xml;
			return frag;
		}

		/// <summary>
		/// Creates an object of type T that is populated from the XML string.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="xml"></param>
		/// <returns></returns>
		public T FromXml<T>(string xml)
		{
			object genericClassInstance = Activator.CreateInstance(typeof(T));
			XmlSerializer serializer = new XmlSerializer(genericClassInstance.GetType());
			return (T)serializer.Deserialize(new System.IO.StringReader(xml));
		}

		public void SetPropertyValue<T>(string propertyName, object value)
		{
			// other versions of this method used to have where T : class constraint.
			// this was removed and should probably never go back in since we're using this
			// in value types.

			Type type = this.GetType();
			// T plays no part; the property is looked up by exact name on the runtime type, and
			// GetProperty returns null for an unknown name, so the call then throws
			// NullReferenceException. The value must be assignable to the property, e.g. an int?
			// for CustomgroupIdn.
			type.GetProperty(propertyName).SetValue(this, value, null);
		}

		public T TypeCast<T>(object obj)
		{
			// The cast is in the T than is why we
			// don't need any constraints.
			return (T)obj;
		}

		public object GetPropertyValue<T>(string propertyName)
		{
			Type type = this.GetType();
			return type.GetProperty(propertyName).GetValue(this, null);
		}

		public bool PropertyExists<T>(string propertyName)
		{
			Type type = this.GetType();
			// Case-sensitive linear scan over public properties; GetPropertyType uses the same
			// scan but throws instead of returning false.
			PropertyInfo[] properties = type.GetProperties();
			foreach (PropertyInfo property in properties)
			{
				if (property.Name == propertyName)
				{
					return true;
				}
			}

			return false;
		}

		public Type GetPropertyType<T>(string propertyName)
		{
			Type type = this.GetType();
			PropertyInfo[] properties = type.GetProperties();
			foreach (PropertyInfo property in properties)
			{
				if (property.Name == propertyName)
				{
					return property.PropertyType;
				}
			}

			throw new Exception("Property " + propertyName + " doesn't exists in Type " + type.ToString());
		}

		public object Clone()
		{
			// Shallow copy: reference fields such as Tag, or a PermissionGroup's Members list, are
			// shared by the original and the clone.
			return this.MemberwiseClone();
		}

		#region Type util functions

		private static bool IsNullableType(Type theType)
		{
			return (theType.IsGenericType && theType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
		}

		#endregion
	}
}
