/*
 * Edits one schedule node's replication settings: how long a run may last, or that it runs to the
 * end, and which associated preferred servers take part. The constructor fills the controls from
 * the node. The radio-button handlers keep the enabled state of the controls in step with the
 * user's choices. UpdateSettings turns the controls back into a range in minutes and a list of
 * server IDs on Node.Setting. An empty ID list stands for "all servers", both when the form is
 * loaded and when it is saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.WinConsole;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public partial class MaintenanceWindow : LocalSchedulerCommandForm
    {
        private SinglePolicyEntryScheduleNode _node;
        /// <summary>
        /// The getter creates an empty SinglePolicyEntryScheduleNode on first read if none was set,
        /// so Node is never null when read.
        /// </summary>
        public SinglePolicyEntryScheduleNode Node
        {
            get
            {
                if (_node == null)
                {
                    _node = new SinglePolicyEntryScheduleNode();
                }
                return _node;
            }
            set
            {
                _node = value;
            }
        }

        /// <summary>
        /// Creates the form for the given schedule node.
        /// </summary>
        public MaintenanceWindow(SinglePolicyEntryScheduleNode node)
            :
            base(node.LSItem, false)
        {
            // The controls must exist before InitializeControls fills them, and Node must be set
            // first because InitializeControls reads the range and server IDs from it.
            InitializeComponent();
            this.Node = node;
            InitializeControls();
        }

         //Finally all ready to update the schedule object.
        internal void UpdateSettings()
        {
            int nInitialValue = 1;

            // The combo indexes follow the order in which InitializeControls adds the items, so
            // the case numbers must change with that list.
            switch (comboBoxInterval.SelectedIndex)
            {
                case 1:     // hours
                    {
                        nInitialValue = 60;
                        break;
                    }
                case 2:     // days
                    {
                        nInitialValue = 60 * 24;
                        break;
                    }
                case 0:     // minutes
                default:
                    break;
            }

            // Run-until-finish is stored as a range of 0 whatever the spinner shows. For example,
            // 3 with Hours gives 3 * 60 = 180 minutes, but 0 when run-until-finish is checked.
            if (radioButtonRunUntilFinish.Checked)
            {
                nInitialValue = 0;
            }

            Node.Setting.Range = Convert.ToInt32(numericUpDownTimeFrame.Value) * nInitialValue;
            Node.Setting.SelectedPreferredServerIDs = GetSelectedServerIDs();
        }

        void InitializeControls()
        {
            comboBoxInterval.Items.AddRange(new object[]
            {
                Strings.ScheduleSpinner_Minutes, // 0
                Strings.ScheduleSpinner_Hours, // 1
                Strings.ScheduleSpinner_Days // 2
            });

            // Picks the largest unit that divides the stored minutes evenly. 2880 shows as 2 Days,
            // 120 as 2 Hours and 90 as 90 Minutes. A range of 0 lands in the Days branch with a
            // value of 0.
            if (Node.Range % 1440 == 0)
            {
                comboBoxInterval.SelectedIndex = 2;
                numericUpDownTimeFrame.Value = Node.Range / 1440;
            }
            else if (Node.Range % 60 == 0)
            {
                comboBoxInterval.SelectedIndex = 1;
                numericUpDownTimeFrame.Value = Node.Range / 60;
            }
            else
            {
                comboBoxInterval.SelectedIndex = 0;
                numericUpDownTimeFrame.Value = Node.Range;
            }

            // if no preferred servers are selected on the panel, select "All" and disable the check boxes.
            if (Node.SelectedPreferredServerIDs.Count == 0)
            {
                // Setting either radio button raises its CheckedChanged event, which calls
                // EnableDisableControls before the list is filled.
                radioButtonAllServers.Checked = true;
            }
            else
            {
                radioButtonSelectedServers.Checked = true;
            }

            AddAssociatedPreferredServers();
            
            // Runs after the list is filled so that the final EnableDisableControls call sees the
            // real item count for the check-all buttons.
            AdjustControlPositions();

            EnableDisableControls();
        }

        /// <summary>
        /// Associated preferred servers group box is enabled or disabled?
        /// </summary>
        void EnableDisableControls()
        {
            bool enableSelectedServers = radioButtonSelectedServers.Checked;

            listViewCheckedServers.Enabled = enableSelectedServers;
            // Check All and Uncheck All are enabled only in selected-servers mode and only when
            // the list has at least one server.
            bool enableAllRemove = enableSelectedServers && (listViewCheckedServers.Items.Count > 0);
            buttonCheckAll.Enabled = enableAllRemove;
            buttonUncheckAll.Enabled = enableAllRemove;

            // The duration radio buttons are derived from the spinner value until one is chosen,
            // when the form loads. A value of 0 means run until finish. Both server radio buttons
            // call this method too, so once chosen the duration choice is kept as it is.
            bool bHaltAfterInterval = radioButtonEndAfter.Checked || (!radioButtonRunUntilFinish.Checked && numericUpDownTimeFrame.Value != 0);
            radioButtonEndAfter.Checked = bHaltAfterInterval;
            radioButtonRunUntilFinish.Checked = !bHaltAfterInterval;
        }

        void AddAssociatedPreferredServers()
        {

            foreach (IndividualPreferredServerNode idps in Node.GetAssociatedPreferredServers())
            {
                string[] strArray =
                {
                    idps.Name,
                    idps.Description,
                    idps.Replicator
                };


                ListViewItem listViewItem = new ListViewItem(strArray);
                listViewItem.Tag = idps;

                // An item is checked only if its ID is among the node's saved selected IDs. The
                // loop stops at the first match.
                foreach (int id in Node.SelectedPreferredServerIDs)
                {
                    if (id == idps.ID)
                    {
                        listViewItem.Checked = true;
                        break;
                    }
                }

                listViewCheckedServers.Items.Add(listViewItem);
            }
        }

        /// <summary>
        /// Adjust all the control positions.
        /// </summary>
        void AdjustControlPositions()
        {
            // Uses the height of one line of text as the unit for the vertical layout. For
            // example, a line height of 13 puts the maintenance group at y = 221 and makes it 78
            // high.
            Size textSize = TextRenderer.MeasureText(groupBoxMaintenanceWindow.Text, this.Font);

            // Sets the form caption through the base class before the controls are placed.
            base.FileReplicationView(Strings.Caption_PreferredServerReplicationSchedule);

            labelFileReplTitle.Location = new Point(16, 0);

            //Recurrence interval text - lines down from the labelFileReplTitle
            labelRecurrenceInterval.Location = new Point(37, (textSize.Height * 7) + 3);

            //Maintenance Window Title - 17 lines from the top
            groupBoxMaintenanceWindow.Location = new Point(groupBoxMaintenanceWindow.Location.X, (textSize.Height * 17));
            groupBoxMaintenanceWindow.Size = new Size(groupBoxMaintenanceWindow.Size.Width, (textSize.Height * 6));

            //Preferred Server - Title
            groupBoxPreferredServers.Location = new Point(groupBoxPreferredServers.Location.X, (textSize.Height * 24));
            groupBoxPreferredServers.Size = new Size(groupBoxPreferredServers.Size.Width, (textSize.Height * 21));
        }

        private void comboBoxInterval_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void numericUpDownTimeFrame_ValueChanged(object sender, EventArgs e)
        {

        }

        private void listViewCheckedServers_ItemChecked(object sender, ItemCheckedEventArgs e)
        {

        }

        #region Check/Uncheck All

        void HandleCheckUncheckAllIDs(bool bAdd)
        {
            foreach (ListViewItem thisItem in listViewCheckedServers.Items)
            {
                // Setting Checked raises ItemChecked for each item.
                thisItem.Checked = bAdd;
            }
        }

        private void buttonCheckAll_Click(object sender, EventArgs e)
        {
            CheckUncheckAll(true);
        }

        private void buttonUncheckAll_Click(object sender, EventArgs e)
        {
            CheckUncheckAll(false);
        }

        /// <summary>
        /// Check/uncheck all IDs.
        /// </summary>
        /// <param name="bCheck"></param>
        void CheckUncheckAll(bool bCheck)
        {
            HandleCheckUncheckAllIDs(bCheck);
        }
        #endregion

        private void radioButtonRunUntilFinish_CheckedChanged(object sender, EventArgs e)
        {
            // this handler only enables or disables the duration controls.
            EnableIntervalControls(false);
        }

        private void radioButtonEndAfter_CheckedChanged(object sender, EventArgs e)
        {
            // this handler only enables or disables the duration controls.
            EnableIntervalControls(true);
        }
        /// <summary>
        /// Turns the spinner and the unit combo on or off together, because they only matter when
        /// the run ends after a set time.
        /// </summary>
        void EnableIntervalControls(bool bEnable)
        {
            numericUpDownTimeFrame.Enabled = bEnable;
            comboBoxInterval.Enabled = bEnable;
        }

        private void radioButtonAllServers_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        private void radioButtonSelectedServers_CheckedChanged(object sender, EventArgs e)
        {
            EnableDisableControls();
        }

        internal List<int> GetSelectedServerIDs()
        {
            List<int> selectedIDs = new List<int>();
            // In all-servers mode the list is empty whatever boxes are checked, which
            // InitializeControls later reads back as all servers.
            if (radioButtonAllServers.Checked)
            {
                return selectedIDs;
            }

            foreach (ListViewItem thisItem in listViewCheckedServers.Items)
            {
                if (thisItem.Checked)
                {
                    // Reads the ID through the node stored in the item's Tag by
                    // AddAssociatedPreferredServers.
                    selectedIDs.Add(((TreeListNode)thisItem.Tag).ID);
                }
            }

            return selectedIDs;
        }
    }
}
