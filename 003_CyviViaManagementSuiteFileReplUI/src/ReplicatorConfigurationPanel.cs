/*
 * The first page of the replicator property sheet: the replicator it is about, or that a new one
 * is being made. Its manager asks it first on OK; it has nothing to refuse.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.PanelObjectInterface;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class ReplicatorConfigurationPanel : PanelObject
    {
        private readonly Label labelReplicator = new Label();

        public ReplicatorConfigurationPanel()
        {
            Name = "Replicator";
            labelReplicator.Dock = DockStyle.Top;
            labelReplicator.Height = 40;
            Controls.Add(labelReplicator);
        }

        public override bool OnLoad()
        {
            ReplicatorPanelManager manager = PanelManager as ReplicatorPanelManager;
            if (manager != null)
                labelReplicator.Text = manager.Replicator == null ? FileReplBiz.Strings.Caption_NewReplicator
                    : string.Format(FileReplBiz.Strings.Caption_ReplicatorStatusForX, manager.Replicator.DisplayName);
            return true;
        }
    }
}
