/*
 * The parent page of the replicator's settings and schedule pages: the replicator's stored
 * replication behavior as a list of its names and values.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class SettingsOverviewPanel : PanelObject
    {
        private readonly ListView listSettings = new ListView();

        public SettingsOverviewPanel()
        {
            Name = "Settings";
            listSettings.Dock = DockStyle.Fill;
            listSettings.View = View.Details;
            listSettings.Columns.Add("Setting", 160);
            listSettings.Columns.Add("Value", 160);
            Controls.Add(listSettings);
        }

        internal void LoadSettings(ReplicationBehavior rb)
        {
            listSettings.Items.Clear();
            foreach (ReplicationBehavior.NameValuePair pair in rb.values)
                listSettings.Items.Add(new ListViewItem(new string[] { pair.Name, pair.Val }));
        }
    }
}
