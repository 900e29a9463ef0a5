using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Alerts
{
    /// <summary>
    /// The alerting tool as the agent configuration's Alerting page reaches it by name: the core's alert
    /// rulesets (AlertRulesets rows). Its ruleset editor is not in the repo.
    /// </summary>
    public class AlertForm : ToolForm, IEventConfig
    {
        public ArrayList GetEventConfigs()
        {
            ArrayList configs = new ArrayList();
            foreach (DataRow row in DB.db.ExecuteDataTable("SELECT RulesetName, Guid, RulesetInternalName, RulesetDate FROM AlertRulesets ORDER BY RulesetName").Rows)
                configs.Add(new EventConfigItem(row["RulesetName"].ToString(), row["Guid"].ToString(), row["RulesetInternalName"].ToString(), row["RulesetDate"].ToString()));
            return configs;
        }
    }
}
