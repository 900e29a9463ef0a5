/*
 * Keeps a user's named vulnerability filters, along with the name of the selected one, and stores
 * them as XML. Lookups find the selected filter by comparing each list item's ToString() with
 * selectedFilterName. The Current* properties fall back to a default Filter or AllItemsString when
 * nothing matches. Deserialize reads a per-user setting first, then a per-user XML file on the
 * core server, and returns an empty Filters if both are missing or anything fails. Serialize
 * writes only to the setting.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz.Filters
{
	public class Filters
	{
		/// <summary>
		/// This is a public field, so XmlSerializer saves and restores it along with the list.
		/// </summary>
		public CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType SelectedType = CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.AllTypes;

		// easier to use with an array
		[XmlArrayItem("Filter",typeof(Filter))]
		[XmlArray("Items")]
		public ArrayList List = new ArrayList();              

		/// <summary>
		/// An empty string means nothing is selected, and GetSelectedIndex returns -1 for it. This
		/// field is also serialized, so the selection persists between sessions.
		/// </summary>
		public string selectedFilterName = "";

		public Filters()
		{
		}

		public string GetCurrentFilterSQL()
		{
			return GetCurrentFilterSQL(selectedFilterName);
		}

		public string CurrentFilterName
		{
			get
			{
				Filter filter = CurrentFilter;
				if( filter == null )
				{
					return Filter.AllItemsString;
				}
				return filter.Name;
			}
		}

		public string CurrentDALScopeFilter
		{
			get
			{
				Filter filter = CurrentFilter;
				if( filter == null )
				{
					// A new Filter is used when nothing matches, so the property returns its
					// default scope filter instead of failing on null.
					filter = new Filter();
				}
				return filter.DALScopeFilter;
			}
		}

		public int CurrentScopeIdn
		{
			get
			{
				Filter filter = CurrentFilter;
				if( filter == null )
				{
					filter = new Filter();
				}
				return filter.IncludedScope;
			}
		}

		public Filter CurrentFilter
		{
			get
			{
				return GetFilter(selectedFilterName);
			}
		}

		public Filter GetFilter(string filterName)
		{
			int index = GetSelectedIndex(filterName);
			if( index < 0 )
			{
				return null;
			}

			// The cast throws InvalidCastException if an item that is not a Filter was ever added
			// to List.
			Filter list = (Filter)List[index];
			return list;
		}

		public string GetCurrentFilterSQL(string filterName)
		{
			Filter filter = GetFilter(filterName);

			if( filter == null )
			{
				return "";
			}

			return filter.GetSQL();
		}

		public int GetSelectedIndex()
		{
			return GetSelectedIndex(selectedFilterName);
		}

		/// <summary>
		/// Determines if the Name is on the list. If it is we return its index.
		/// If we don't find it we return -1.
		/// </summary>
		public int GetSelectedIndex( string name )
		{
			// A null name throws here, so callers must pass a string; an empty string returns -1
			// without scanning.
			if( name.Length == 0 )
			{
				return -1;
			}

			for(int x=0; x < List.Count; x++ )
			{
				// The comparison is ordinal and case-sensitive. If several items have the same
				// text, the first index wins.
				if( List[x].ToString() == name )
				{
					return x;
				}
			}
			return -1;
			
		}

		public static string GetFilterDir()
		{
			using ( CyviViaDatabase database = DB.GetFresh() )
			{
				string core = database.CoreName;
				string user = GlobalBiz.UserName == null ? "unknown" : GlobalBiz.UserName;
				return String.Format(@"\\{0}\ldmain\layouts\{1}", core, user);
			}
		}

		private static string GetFileContents(string filename)
		{
			if( !File.Exists(filename) )
			{
				return null;
			}

			// GetEncoding(0) uses the system default code page, so the file is read as ANSI text.
			using ( StreamReader sr = new StreamReader(filename, System.Text.Encoding.GetEncoding(0)) )
			{
				return sr.ReadToEnd();
			}
		}

		public static string SettingsName
		{
			get
			{
				// A user with ID 7 gets the key "Filters.7", so each console user has their own
				// entry.
				return "Filters." + CyviVia.ManagementSuite.Data.DBConsoleUser.CurrentUser.ID;
			}
		}

		public static Filters Deserialize()
		{
			try
			{
				// Read from DB and fall back to file system if needed
				string text = PatchSettings.GetStringValue(SettingsName);
				// The file is read only when the database setting is empty or missing.
				if( string.IsNullOrEmpty(text) )
				{
					string filename = Path.Combine(GetFilterDir(), "VulnerabilityFilters.xml");
					text = GetFileContents(filename);
				}
				
				if( string.IsNullOrEmpty(text) )
				{
					return new Filters();
				}
				
				return DeserializeFromString(text);
			}
			catch (Exception e)
			{
				// Any failure, including reaching the share, is logged and becomes an empty
				// Filters, so callers never receive null.
				RollingLog.Log("Filters.Deserialize failed: " + e.Message);
				return new Filters();
			}
		}

		public static Filters DeserializeFromString(string text)
		{
			Filters filters = null;
			try
			{
				using (StringReader sr = new StringReader(text))
				{
					XmlSerializer xmlserializer = new XmlSerializer(typeof(Filters));
					filters = (Filters)xmlserializer.Deserialize(sr);
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("Filters .Deserialize failed: " + e.Message);
			}

			// XML that fails to parse is logged above and also ends here, so this method always
			// returns an object.
			if ( null == filters )
			{
				filters = new Filters();
			}

			return filters;
		}

		public void Serialize()
		{
			string text = SerializeToString();
			// If serialization failed, text is null and is passed on unchanged.
			PatchSettings.SetStringValue(SettingsName, text);
		}

		public string SerializeToString()
		{
			try
			{
				XmlSerializer xmlserializer = new XmlSerializer(typeof(Filters));
				// A plain StringWriter reports UTF-16, and XmlSerializer copies the writer's
				// Encoding into the XML declaration. This writer makes the declaration say utf-8
				// instead.
				using (StringWriter writer = new UTF8StringWriter())
				{
					xmlserializer.Serialize(writer, this);
					return writer.GetStringBuilder().ToString();
				}
			}
			catch (Exception e)
			{
				RollingLog.Log("Filters.SerializeToString failed: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// This little class is here just to hack the stupid issue that we always were serializing as ASCII
		/// instead of indicating UTF8
		/// </summary>
		private class UTF8StringWriter : StringWriter
		{
			/// <summary>
			/// Only the declared encoding changes; the resulting string is still an ordinary .NET
			/// string.
			/// </summary>
			public override System.Text.Encoding Encoding
			{
				get { return System.Text.Encoding.UTF8; }
			}
		}
	}
}
