/*
 * An alert ruleset (AlertRulesets row): its name, internal name, date and rules (XML). Saving it
 * also writes the file agents download, ldlogon/alertrules/<internal name>.ruleset.xml.
 */
using System;
using System.IO;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.AlertBiz
{
	public class AlertRuleset : Exportable
	{
		[EColumn] public string RulesetName;
		[EColumn] public string RulesetInternalName;
		[EColumn] public string RulesetDate;
		[EColumn] public string RulesetXml;

		public override string TableName { get { return "AlertRulesets"; } }

		protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
		{
			if (String.IsNullOrEmpty(RulesetName))
				RulesetName = Name;
			base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
			if (String.IsNullOrEmpty(RulesetInternalName) || String.IsNullOrEmpty(RulesetXml))
				return;
			string dir = Path.Combine(DB.LDLogonPath, "alertrules");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, RulesetInternalName + ".ruleset.xml"), RulesetXml);
		}
	}
}
