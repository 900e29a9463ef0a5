/*
 * LaunchPad's link categories, as the console reads them: a link source over the core database
 * (LaunchPad_Category rows) and the list of category names a user may pick as the default.
 */
using System.Collections.Generic;
using System.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace LaunchPad.Link.Data
{
	/// <summary>Where the links are kept.</summary>
	public enum DataContext
	{
		Database
	}

	public class DataLayer
	{
		private DataLayer() { }

		public static DataLayer GetInstance(DataContext context)
		{
			return new DataLayer();
		}

		public CyviViaDatabase Database { get { return DB.db; } }
	}

	public class KeyValueWrapper
	{
		private KeyValueWrapper() { }

		public static KeyValueWrapper GetInstance(DataContext context)
		{
			return new KeyValueWrapper();
		}
	}
}

namespace LaunchPad.Link.Business
{
	using LaunchPad.Link.Data;

	public interface ILinkSource
	{
		List<string> GetCategoryNames();
	}

	public class ConsoleLinkSource : ILinkSource
	{
		private readonly DataLayer _data;

		private ConsoleLinkSource(DataLayer data)
		{
			_data = data;
		}

		public static ConsoleLinkSource GetInstance(DataLayer data, KeyValueWrapper keyValues)
		{
			return new ConsoleLinkSource(data);
		}

		public List<string> GetCategoryNames()
		{
			List<string> names = new List<string>();
			foreach (DataRow row in _data.Database.ExecuteDataTable("SELECT Name FROM LaunchPad_Category ORDER BY Name").Rows)
				names.Add(row["Name"].ToString());
			return names;
		}
	}
}

namespace LaunchPad.Link.Business.Data
{
	public class CategoryUserList
	{
		public List<string> Items = new List<string>();
	}
}

namespace LaunchPad.Link.Business.Helpers
{
	using LaunchPad.Link.Business.Data;

	public static class UserList
	{
		public static CategoryUserList GetCategoryUserList(ILinkSource source)
		{
			CategoryUserList list = new CategoryUserList();
			list.Items.AddRange(source.GetCategoryNames());
			return list;
		}
	}
}
