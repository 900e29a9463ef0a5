/*
 * Collects replication targets from the nodes selected in the console tree, and on OK creates a
 * task that runs with /replicate arguments. The constructor sorts each selected node. The
 * replicators node adds every replicator ID, and a single computer node adds its own ID. The
 * preferred servers node, or a single preferred server, adds the server's replicator ID and
 * appends the server ID to a comma-separated list. Each target check box is enabled only when its
 * list has entries. On OK, the replicator IDs and the /targets list are passed only when their
 * boxes are checked, and a failed creation keeps the dialog open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Data;

using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.WinConsole.Tools;


namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Summary description for ReplicateForm.
    /// </summary>
    public partial class ReplicateForm : System.Windows.Forms.Form
    {
        #region Fields and Helpers

        /// <summary>
        /// Duplicates are kept: for example, a replicators node selected together with one of its
        /// computers adds that ID twice.
        /// </summary>
        private List<Int32> targetReplicatorIdns = new List<int>();
        /// <summary>
        /// Each ID is followed by a comma, and the trailing comma is trimmed when the arguments are
        /// built.
        /// </summary>
        private string preferredServers = "";
        private int numPreferredServers = 0;
        private bool shouldWarnAboutTruncatingPreferredServers = false;

        /// <summary>
        /// Helper function for adding a preferred server ID to the target list
        /// </summary>
        /// <param name="s"></param>
        private void AddPreferredServer(IndividualPreferredServerNode s)
        {
            // A server with no replicator ID is skipped entirely and goes into neither list.
            if (s.CurrentPreferredServer.Replicator_Idn != null)
            {
                targetReplicatorIdns.Add((int)s.CurrentPreferredServer.Replicator_Idn);

                // The count is checked before it is incremented, so 101 IDs fit. With 105 servers,
                // the first 101 go into the list, the other 4 only set the warning flag, and all
                // 105 replicator IDs are still added.
                if (numPreferredServers <= 100)
                {
                    preferredServers = preferredServers + s.ID.ToString() + ",";
                    numPreferredServers++;
                }
                else
                {
                    shouldWarnAboutTruncatingPreferredServers = true;
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor method
        /// </summary>
        /// <param name="selectedNodes">a collection of TreeListNode objects which are the major replicators and the minor preferred servers</param>
        public ReplicateForm(TreeListNodeCollection selectedNodes)
        {
            InitializeComponent();

            if (selectedNodes != null && selectedNodes.Count > 0)
            {
                foreach (TreeListNode node in selectedNodes)
                {
                    // Nodes of any other type add nothing.
                    if (node is ReplicatorsNode)
                    {
                        foreach (ComputerWithNoGroupMenuOptions replicatorNode in ReplicatorsNode.GetAllReplicators())
                        {
                            targetReplicatorIdns.Add((int)replicatorNode.ID);
                        }
                    }
                    else if (node is ComputerWithNoGroupMenuOptions)
                    {
                        targetReplicatorIdns.Add((int)node.ID);
                    }
                    else if (node is PreferredServersNode)
                    {
                        foreach (IndividualPreferredServerNode replicatorNode in PreferredServersNode.GetAllPreferredServers())
                        {
                            AddPreferredServer(replicatorNode);
                        }
                    }
                    else if (node is IndividualPreferredServerNode)
                    {
                        AddPreferredServer(node as IndividualPreferredServerNode);
                    }
                }
            }

            checkBoxAddReplicators.Enabled = this.targetReplicatorIdns.Count > 0;
            // A non-empty string means at least one preferred server ID was recorded.
            checkBoxPreferredServers.Enabled = this.preferredServers.Length > 0;
        }
        #endregion

        #region Event Handlers


        /// <summary>
        /// When the OK button is clicked, create a replication task for the chosen targets.
        /// If the task could not be created, the dialog stays open.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            string arguments = @"/replicate /replicationbehavior=default";
            int result;
        
            if(this.checkBoxPreferredServers.Checked){
                // A list of "12,15," becomes /targets="12,15".
                arguments += string.Format(@" /targets=""{0}""", preferredServers.TrimEnd(new char[] { ',' }));
            }
            // The replicator list is passed as null when its box is unchecked.
            result = PatchManagement.ScheduleVulnerabilityScan.CreateSimpleVulscanJob(this.TaskName.Text, arguments,
                this.checkBoxScheduledJob.Checked, this.checkBoxPolicy.Checked,
                "ApplyReplication", "ChangeSettings.template", false, ((this.checkBoxAddReplicators.Checked) ? this.targetReplicatorIdns : null));
            // A result of zero or less sets DialogResult to None, which stops the OK button's
            // preset result from closing the dialog.
            if (result <= 0)
                this.DialogResult = DialogResult.None;

        }

        private void WarningMessage()
        {
            // The warning appears only if servers were dropped, and again each time the preferred
            // servers box is checked.
            if (!this.shouldWarnAboutTruncatingPreferredServers)
                return;

            System.Windows.Forms.MessageBox.Show(
                CyviVia.ManagementSuite.FileReplBiz.Strings.Message_TruncatingTargetList,
                CyviVia.ManagementSuite.FileReplBiz.Strings.Title,
                System.Windows.Forms.MessageBoxButtons.OK,
                System.Windows.Forms.MessageBoxIcon.Warning);
        }

        private void checkBoxPreferredServers_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.checkBoxPreferredServers.Checked)
                WarningMessage();

        }


        /// <summary>
        /// Help button clicked - bring up help file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, System.EventArgs e)
        {
            WinConsole.Help.HelpApi.Help.ShowHelp(HelpIDs.HelpID_FileReplPropertySheets_Replication);
        }

        #endregion
    }
}
