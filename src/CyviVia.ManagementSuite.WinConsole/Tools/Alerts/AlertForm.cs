using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.AlertBiz;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.WinConsole.Tools.Alerts
{
    /// <summary>
    /// The alerting tool as the agent configuration's Alerting page reaches it by name: the core's alert
    /// rulesets (AlertRulesets rows), which its window lists by name. Its ruleset editor is not in the repo.
    /// </summary>
    public class AlertForm : ToolForm, IEventConfig
    {
        private readonly System.Windows.Forms.ListBox _list = new System.Windows.Forms.ListBox();

        public AlertForm()
        {
            Text = "Alert rulesets";
            _list.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(_list);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            OnRefresh();
            base.OnLoad(e);
        }

        protected override void OnRefresh()
        {
            _list.DataSource = GetEventConfigs();
        }

        public ArrayList GetEventConfigs()
        {
            ArrayList configs = new ArrayList();
            foreach (DataRow row in DB.db.ExecuteDataTable("SELECT RulesetName, Guid, RulesetInternalName, RulesetDate FROM AlertRulesets ORDER BY RulesetName").Rows)
                configs.Add(new EventConfigItem(row["RulesetName"].ToString(), row["Guid"].ToString(), row["RulesetInternalName"].ToString(), row["RulesetDate"].ToString()));
            return configs;
        }
    }
}
