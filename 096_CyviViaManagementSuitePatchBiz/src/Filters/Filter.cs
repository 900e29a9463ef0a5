/*
 * Describes a vulnerability list filter by name, included platform prefixes, included severities
 * and a scope, and serializes to XML. The same settings are applied in two ways:
 * IncludesVulnerability tests one VulnerabilityXML in memory, while GetSQL and DALScopeFilter
 * produce query fragments for the database. The default scope is the current user's first allowed
 * scope, cached in DB.UserData.
 */
#region

using System.Collections;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.XML;

#endregion

namespace CyviVia.ManagementSuite.PatchBiz.Filters
{
	/// <summary>
	/// Summary description for Filter.
	/// </summary>
	public class Filter
	{
		#region FilterType enum

		public enum FilterType
		{
			Filter,
			AllItems,
			ManageFilters
		}

		#endregion

		public string Name;
		private int? _includedScope;

		/// <summary>
		/// Not serialized, so a filter read from XML keeps the enum's first value, Filter, until
		/// the Type is set.
		/// </summary>
		[XmlIgnore]
		public FilterType Type;

		[XmlArrayItem("id", typeof(string))]
		[XmlArray("IncludedPlatforms")]
		public ArrayList IncludedPlatforms = new ArrayList();

		[XmlArray("Severities"), XmlArrayItem("id", typeof(int))]
		public ArrayList IncludedSeverities = new ArrayList();

		#region Constructors

		public Filter()
		{
		}

		public Filter(string name, FilterType type)
		{
			Name = name;
			Type = type;
		}

		public static Scope2 GetFirstScope()
		{
			// Returns null both for users without scoping and for scoped users who have no allowed
			// scopes.
			if (!Scope2.IsCurrentUserScoped())
				return null;
			var scopes = Scope2.GetUserAllowedScopes();
			if (scopes.Count == 0)
				return null;
			return scopes[0];
		}

		internal static Scope2 FirstScope
		{
			get
			{
				// The check uses ContainsKey rather than a null test, so a null result is cached
				// too and the scope query runs only once per DB.UserData.
				if (!DB.UserData.ContainsKey("_firstScope"))
				{
					DB.UserData["_firstScope"] = GetFirstScope();
				}
				return (Scope2)DB.UserData["_firstScope"];
			}
		}

		internal static int FirstScopeIdn
		{
			get { return (FirstScope == null) ? 0 : FirstScope.ID; }
		}

		internal string DALScopeFilter
		{
			get
			{
				// Scope 0 means no restriction and adds nothing. For scope 7 the fragment is AND
				// "Computer":"Scope"."ID" = 7.
				if (IncludedScope == 0)
					return "";
				return string.Format(@" AND ""Computer"":""Scope"".""ID"" = {0}", IncludedScope);
			}
		}

		public static string AllItemsString
		{
			get { return (FirstScope != null) ? string.Format(PatchResources.GetString("FilterOption.AllItemsScoped"), FirstScope.Name) : PatchResources.GetString("FilterOption.AllItems"); }
		}
		public int IncludedScope
		{
			get
			{
				// On first read this defaults to the first allowed scope's ID, or to 0 when there
				// is none.
				if (!_includedScope.HasValue)
					_includedScope = FirstScopeIdn;
				return _includedScope.Value;
			}
			set
			{
				// Setting 0 does not clear the scope: for a scoped user whose first scope is 7,
				// the stored value becomes 7.
				if (value == 0)
					_includedScope = FirstScopeIdn;
				else
				_includedScope = value;
			}
		}
		#endregion

		#region Standard Methods

		public override string ToString()
		{
			return Name;
		}

		public bool ContainsSeverity(int severity)
		{
			if (IncludedSeverities == null)
			{
				return false;
			}
			foreach (int sev in IncludedSeverities)
			{
				if (sev == severity)
				{
					return true;
				}
			}
			return false;
		}

		public bool ContainsPlatform(string prefix)
		{
			if (IncludedPlatforms == null)
			{
				return false;
			}
			foreach (string name in IncludedPlatforms)
			{
				// The match ignores case, so "WIN7" matches an included "win7".
				if (name.ToLower().Equals(prefix.ToLower()))
				{
					return true;
				}
			}
			return false;
		}

		public bool IncludesVulnerability(VulnerabilityXML vxml)
		{
			// All-items filters accept everything and ignore the platform and severity lists.
			if (Type == FilterType.AllItems)
			{
				return true;
			}

			if (IncludedPlatforms.Count > 0)
			{
				if (!vxml.ContainsPlatform(IncludedPlatforms))
				{
					return false;
				}
			}
			// An empty severity list accepts any severity. With severities {1,3}, a vulnerability
			// of severity 2 is rejected.
			if (IncludedSeverities.Count == 0)
			{
				return true;
			}

			foreach (int sev in IncludedSeverities)
			{
				if (sev == vxml.Severity)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Not a pretty way to do this, but does anyone have time to rewrite everything to use a proper SQL builder? I didn't think so.
		/// </summary>
		/// <returns></returns>
		public string GetSQL()
		{
			var sql = "";
			var db = DB.db;
			// The platform clause relies on the surrounding query using the aliases v, p, p2p and
			// platform. Each prefix goes through db.PrepToString before it is placed in the IN
			// list.
			if (IncludedPlatforms.Count > 0)
			{
				sql += " AND v.Vulnerability_Idn = p.Vulnerability_Idn AND p2p.Patch_Idn = p.Patch_Idn AND p2p.Platform_Idn = platform.Platform_Idn ";
				sql += "AND platform.FilePrefix in (";
				foreach (string prefix in IncludedPlatforms)
				{
					sql += db.PrepToString(prefix) + ",";
				}
				sql = sql.TrimEnd(new[] { ',' }) + ") ";
			}

			if (IncludedSeverities.Count > 0)
			{
				sql += " AND v.Severity in (";
				foreach (int sev in IncludedSeverities)
				{
					sql += sev + ",";
				}
				// Trims the trailing comma, so severities {1,3} yield " AND v.Severity in (1,3) ".
				// When both lists are empty the result is an empty string.
				sql = sql.TrimEnd(new[] { ',' }) + ") ";
			}
			return sql;
		}
		#endregion
	}
}
