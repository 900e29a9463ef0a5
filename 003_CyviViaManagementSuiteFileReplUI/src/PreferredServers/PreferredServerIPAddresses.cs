/*
 * Lets the user build the list of IP address ranges for a preferred server. A range typed into the
 * two address controls is validated. If it overlaps rows already in the list, the user can choose
 * to merge those rows into it, and it is then stored as a row whose text is the start and whose
 * second column is the end. IPAddresses reads those rows back as IPAddressRange objects or
 * replaces them all at once. The Add and Remove buttons are enabled only while both fields hold
 * text or a row is selected, and OnLoad and OnOk accept with no further work.
 */
namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using CyviVia.ManagementSuite.SoftwareDistribution.Business;
    using CyviVia.ManagementSuite.WinConsole.Help;

    public partial class PreferredServerIPAddresses
    {
        /// <summary>
        /// The IP address ranges shown in the list.
        /// </summary>
        public List<IPAddressRange> IPAddresses
        {
            // Builds a new list on every read, so changing the returned list never changes the
            // view; SubItems[1] is the end column.
            get
            {
                List<IPAddressRange> ranges = new List<IPAddressRange>();
                foreach (ListViewItem item in ipAddressListView.Items)
                {
                    ranges.Add(new IPAddressRange(item.Text, item.SubItems[1].Text));
                }
                return ranges;
            }
            set
            {
                ipAddressListView.Items.Clear();
                // A disabled list stays empty and the value is ignored; when the list is enabled,
                // a null value makes the foreach throw.
                if (!ipAddressListView.Enabled)
                    return;

                foreach (IPAddressRange range in value)
                {
                    ListViewItem item = new ListViewItem(new string[] { range.Start, range.End });
                    ipAddressListView.Items.Add(item);
                }
            }
        }

        public PreferredServerIPAddresses()
        {
            InitializeComponent();
        }

        #region PanelObject stuff

        public override bool OnLoad()
        {
            return true;
        }

        public override bool OnOk()
        {
            return true;
        }

        public override string TreeNodeName
        {
            get { return CyviVia.ManagementSuite.FileReplBiz.Strings.PreferredServer_IPAddressNodeName; }
        }

        public override HelpIDs HelpID
        {
            get { return HelpIDs.HelpID_PreferredServerIPAddresses; }
        }

        #endregion

        #region Event Handlers

        private void addIpAddressButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Any exception from building, validating or merging the range is caught below and
                // shown, and the list is left without the new row.
                IPAddressRange newRange = new IPAddressRange(startingIpAddressControl.Text, endingIpAddressControl.Text);
                newRange.Validate();

                // askUser makes the merge question appear at most once per click, and mergeRanges
                // carries that single answer to every later overlapping row.
                bool askUser = true;
                bool mergeRanges = false;
                foreach (ListViewItem item in ipAddressListView.Items)
                {
                    IPAddressRange existingRange = new IPAddressRange(item.Text, item.SubItems[1].Text);
                    // Each row is rebuilt as a range from its two column texts so it can be
                    // compared with the candidate.
                    if (newRange.Overlaps(existingRange))
                    {
                        // Ask only once whether overlapping ranges should be merged.
                        if (askUser)
                        {
                            askUser = false;
                            string message = CyviVia.ManagementSuite.FileReplBiz.Strings.PSErrorIPAddressesOverlap;
                            string caption = CyviVia.ManagementSuite.FileReplBiz.Strings.PSMessageAddIPAddressRange;
                            if (DialogResult.Yes == MessageBox.Show(message, caption, MessageBoxButtons.YesNo))
                                mergeRanges = true;
                        }

                        if (mergeRanges)
                        {
                            // The merged result replaces newRange, so later rows are tested
                            // against the widened range and can also be absorbed.
                            newRange = newRange.Merge(existingRange);
                            ipAddressListView.Items.Remove(item);
                        }
                    }
                }

                // If the user declined to merge, the overlapping rows stay and the new range is
                // still added beside them.
                ListViewItem newItem = new ListViewItem(new string[] { newRange.Start, newRange.End });
                ipAddressListView.Items.Add(newItem);
                startingIpAddressControl.Text = "";
                endingIpAddressControl.Text = "";
                // Add stays disabled until both fields are filled again.
                addIpAddressButton.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CyviVia.ManagementSuite.FileReplBiz.Strings.PSMessageAddIPAddressRange, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Only the Text of both controls decides the result; the field index and text passed in
        /// are not consulted.
        /// </summary>
        private void ipAddressFieldChangedEvent(int field, string text)
        {
            if (string.IsNullOrEmpty(startingIpAddressControl.Text) || string.IsNullOrEmpty(endingIpAddressControl.Text))
            {
                addIpAddressButton.Enabled = false;
                return;
            }
            addIpAddressButton.Enabled = true;
        }

        private void removeIpAddress_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in ipAddressListView.SelectedItems)
            {
                ipAddressListView.Items.Remove(item);
            }
        }

        private void ipAddressListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete reuses the Remove handler, and Handled keeps the key from being processed
            // further.
            if (e.KeyCode == Keys.Delete)
            {
                removeIpAddress_Click(sender, e);
                e.Handled = true;
            }
        }

        private void ipAddressListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Remove is enabled only while at least one row is selected.
            if (ipAddressListView.SelectedItems == null || ipAddressListView.SelectedItems.Count == 0)
            {
                removeIpAddress.Enabled = false;
                return;
            }
            removeIpAddress.Enabled = true;
        }

        #endregion
    }
}
