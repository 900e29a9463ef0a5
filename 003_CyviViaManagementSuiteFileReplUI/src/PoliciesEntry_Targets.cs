/*
 * The replicator's targets page: the preferred servers this replicator replicates content to
 * (those that name it as their replicator).
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class PoliciesEntry_Targets : PanelObject
    {
        internal WinConsoleListView includedServers = new WinConsoleListView();

        public PoliciesEntry_Targets()
        {
            Name = "Targets";
            includedServers.Dock = DockStyle.Fill;
            includedServers.Columns.Add("ServerName", FileReplBiz.Strings.ColumnHeader_ServerName, 200);
            Controls.Add(includedServers);
        }

        public override bool OnLoad()
        {
            ReplicatorPanelManager manager = PanelManager as ReplicatorPanelManager;
            if (manager != null && manager.Replicator != null)
                foreach (PreferredServer server in PreferredServer.GetAllForReplicator(manager.Replicator.ID, DBLoadSaveLevel.All))
                    includedServers.AddItem(new IndividualPreferredServerNode(server));
            return true;
        }

        /// <summary>The targets are the preferred servers' own choice of replicator: nothing to save here.</summary>
        internal void SaveTargets()
        {
        }
    }
}
