/*
 * One alert ruleset an agent configuration sends to its agents: its name, Guid, internal name (the
 * ruleset file's name in ldlogon/alertrules) and date, as the AlertRulesets table holds them. Two
 * items are equal when their internal names are.
 */
namespace CyviVia.ManagementSuite.AlertBiz
{
	public class EventConfigItem
	{
		private readonly string _configName;
		private readonly string _guid;
		private readonly string _configInternalName;
		private readonly string _date;

		public EventConfigItem(string configName, string guid, string configInternalName, string date)
		{
			_configName = configName;
			_guid = guid;
			_configInternalName = configInternalName;
			_date = date;
		}

		public string ConfigName { get { return _configName; } }
		public string Guid { get { return _guid; } }
		public string ConfigInternalName { get { return _configInternalName; } }
		public string Date { get { return _date; } }

		public override bool Equals(object obj)
		{
			EventConfigItem other = obj as EventConfigItem;
			return other != null && string.Equals(other._configInternalName, _configInternalName, System.StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return (_configInternalName ?? "").ToLowerInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return _configName;
		}
	}
}
