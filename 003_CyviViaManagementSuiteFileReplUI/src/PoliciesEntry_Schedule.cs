/*
 * Shows and edits the replication schedules of a policy entry or replicator, and converts them to
 * and from indexed name-value pairs. LoadSettings reads each schedule from a ReplicationBehavior
 * into a SinglePolicyEntryScheduleNode, keeps the nodes in a static list bound to the list view,
 * and then saves a snapshot. SaveSettings walks the list view's rows, sorts them and writes each
 * one under keys suffixed with CurrentIndex, followed by a count. SomethingChanged serializes the
 * current rows and compares them with that snapshot. New and edited schedules go through a
 * MaintenanceWindow dialog, and the target servers a schedule can cover depend on which panel
 * manager hosts the panel.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;

//CyviVia Management classes
using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.WinConsole.Help;
using CyviVia.ManagementSuite.FileReplUI.PreferredServers;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;

namespace CyviVia.ManagementSuite.FileReplUI
{
    /// <summary>
    /// Panel holding the replication schedules of a policy entry.
    /// </summary>
    public class PoliciesEntry_Schedule : PreferredServerCustomPanelObject
    {
        #region Members and Properties

        /// <summary>
        /// True only when exactly one row is selected; a null SelectedItems collection counts as no
        /// selection.
        /// </summary>
        private bool IsSingleItemSelected
        {
            get
            {
                return !(currentScheduledItems.SelectedItems == null
                    || currentScheduledItems.SelectedItems.Count != 1);
            }
        }

        /// <summary>
        /// When the selection is not exactly one row, returns a new empty node instead of null;
        /// otherwise casts the selected row's tree node, which gives null if that node is of
        /// another type.
        /// </summary>
        private SinglePolicyEntryScheduleNode SelectedNodeData
        {
            get
            {
                if (!IsSingleItemSelected)
                {
                    return new SinglePolicyEntryScheduleNode();
                }

                return (currentScheduledItems.SelectedItems[0]
                    as WinConsoleListViewItem).TreeNode
                    as SinglePolicyEntryScheduleNode;
            }
        }

        /// <summary>
        /// Created on first read; OnLoad attaches it to the list view as its selected tree node.
        /// </summary>
        private PoliciesEntryScheduleNode _dummyParent;
        public PoliciesEntryScheduleNode DummyParent
        {
            get { if (_dummyParent == null) { _dummyParent = new PoliciesEntryScheduleNode(); } return _dummyParent; }
            set { _dummyParent = value; }
        }

        /// <summary>
        /// Static, so every instance of this panel shares one list; setting it to null makes the
        /// getter build a fresh empty list on the next read.
        /// </summary>
        private static ArrayList _scheduledItems;

        private static ArrayList ScheduledItems
        {
            get { if (_scheduledItems == null) { _scheduledItems = new ArrayList(); } return _scheduledItems; }
            set { _scheduledItems = value; }
        }

        /// <summary>
        /// Shared cursor read by IndexedString, so it must be set before each item's keys are
        /// built; for example, index 2 turns "StartTime" into "StartTime_2".
        /// </summary>
        private int _currentIndex;
        /// <summary>
        /// used to provide an index to settings when they are pulled from the database
        /// so that there are unique names within the namevaluepair database for all
        /// setting items.
        /// </summary>
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set { _currentIndex = value; }
        }
        /// <summary>
        /// Filled by SaveSettings at the end of LoadSettings; SomethingChanged compares against it,
        /// so LoadSettings has to run first.
        /// </summary>
        private CyviVia.ManagementSuite.SoftwareDistribution.Business.ReplicationBehavior _lastLoadedSettings;

        /// <summary>
        /// Bound to GetAssociatedPreferredServers in the constructor and handed to every schedule
        /// node, so the nodes can ask this panel which servers are available.
        /// </summary>
        internal GetAssociatedPreferredServersDelegate _getAssociatedPreferredServersDelegate;

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public PoliciesEntry_Schedule()
        {
            InitializeComponent();
            _getAssociatedPreferredServersDelegate
                = new GetAssociatedPreferredServersDelegate(this.GetAssociatedPreferredServers);
        }

        public override HelpIDs HelpID
        {
            get
            {
                return HelpIDs.PolicyEntry_Schedule;
            }
        }

        #region OnLoad

        /// <summary>
        /// Adds five columns on every call, so it is expected to run once per panel.
        /// </summary>
        public override bool OnLoad()
        {
            DummyParent.ListView = currentScheduledItems;
            currentScheduledItems.SelectedTreeNode = DummyParent;
            this.AddColumns();
            return true;
        }

        internal void AddColumns()
        {
            currentScheduledItems.Columns.Add("StartTime", Strings.ColumnHeader_StartTime, 135);
            currentScheduledItems.Columns.Add("RepeatAfter", Strings.ColumnHeader_RepeatAfter, 120);
            currentScheduledItems.Columns.Add("WeeklyBetween", Strings.ColumnHeader_WeeklyBetween, 130);
            currentScheduledItems.Columns.Add("MonthlyBetween", Strings.ColumnHeader_MonthlyBetween, 70);
            currentScheduledItems.Columns.Add("MaintenanceWindow", Strings.ColumnHeader_MaintenanceWindow, 100);

        }
        /// <summary>
        /// Read schedule settings
        /// </summary>
        /// <param name="rb"></param>
        internal void LoadSettings(ReplicationBehavior rb)
        {
            // Drops schedules from any earlier load before the stored items are read.
            ScheduledItems = null;
            // The count key decides how many indexed item groups are read; a count of zero leaves
            // the list empty.
            int sitem_count = rb.GetIntValue("ScheduledItemsCount");
            for (int sitem_index = 0; sitem_index < sitem_count; sitem_index++)
            {
                this.CurrentIndex = sitem_index;
                LocalSchedulerMaintenanceSettings settings
                    = new LocalSchedulerMaintenanceSettings();

                // Turns on the frequency and start-time options and turns off the bandwidth,
                // IP-change and time-of-day triggers before the stored values are applied.
                EnableOptions(settings, true);
                try
                {
                    // The start time is stored as time_t seconds; if reading or converting it
                    // throws, the current time is used instead.
                    settings.LSItem.StartTime
                        = Database.Database.TimeTToDateTime(rb.GetIntValue(this.IndexedString("StartTime"), 0));
                }
                catch
                {
                    settings.LSItem.StartTime = DateTime.Now;
                }

                // The stored integer is cast to the enum without a range check.
                settings.LSItem.FrequencyType
                    = (LocalSchedulerCommandForm.FrequencyTypeEnum)rb.GetIntValue(this.IndexedString("FrequencyType"));

                settings.LSItem.FrequencyValue
                    = rb.GetIntValue(this.IndexedString("FrequencyValue"));

                settings.LSItem.DayOfWeekEnabled
                    = rb.GetBool(this.IndexedString("DayOfWeekEnabled"));

                settings.LSItem.DayOfWeekStart
                    = rb.GetIntValue(this.IndexedString("DayOfWeekStart"));

                settings.LSItem.DayOfWeekEnd
                    = rb.GetIntValue(this.IndexedString("DayOfWeekEnd"));

                settings.LSItem.DayOfMonthEnabled
                    = rb.GetBool(this.IndexedString("DayOfMonthEnabled"));

                settings.LSItem.DayOfMonthStart
                    = rb.GetIntValue(this.IndexedString("DayOfMonthStart"));

                settings.LSItem.DayOfMonthEnd
                    = rb.GetIntValue(this.IndexedString("DayOfMonthEnd"));

                // The value stored under "Duration" becomes the settings' Range.
                settings.Range
                    = rb.GetIntValue(this.IndexedString("Duration"));

                settings.SelectedPreferredServerIDs = new List<int>();
                // Targets holds comma-separated server IDs, and entries that don't parse are
                // skipped, so "3,x,7" gives [3, 7]; a missing or empty value leaves the list
                // empty, which the selection handler shows as all servers.
                string targets = rb.GetValue(this.IndexedString("Targets"));
                if (!string.IsNullOrEmpty(targets))
                {
                    string[] targetsStrArray = targets.Split(',');
                    int targetInt;
                    foreach (string targetStr in targetsStrArray)
                    {
                        if (int.TryParse(targetStr, out targetInt))
                        {
                            settings.SelectedPreferredServerIDs.Add(targetInt);
                        }
                    }
                }

                ScheduledItems.Add(new SinglePolicyEntryScheduleNode(settings,
                    this._getAssociatedPreferredServersDelegate,
                    this.ScheduleNameFormatter(settings.LSItem.StartTime.ToString())));
            }
            // Binding the list view to the static list fills its Items, which SaveSettings reads
            // below.
            currentScheduledItems.DataSource = ScheduledItems;
            currentScheduledItems.SelectFirstListItem();
            //Save a copy to compare later.
            this._lastLoadedSettings = new ReplicationBehavior();
            // The snapshot is written from the list view rows just bound, so it matches what
            // SomethingChanged serializes when nothing has been edited.
            SaveSettings(this._lastLoadedSettings);
        }

        internal bool SomethingChanged
        {
            get
            {
                // Serializes the current rows into a scratch object; any nonzero result from the
                // comparison counts as a change.
                ReplicationBehavior currentSetting = new ReplicationBehavior();
                SaveSettings(currentSetting);
                return (0 != _lastLoadedSettings.CompareNameValuePairs(currentSetting)) ? true : false;
            }
        }

        /// <summary>
        /// Write schedule settings
        /// </summary>
        /// <param name="rb"></param>
        internal void SaveSettings(ReplicationBehavior rb)
        {
            // Sorting with the nodes' own comparison makes the written indices independent of how
            // the user has sorted the list view's columns.
            List<SinglePolicyEntryScheduleNode> sortingList = new List<SinglePolicyEntryScheduleNode>();
            foreach (WinConsoleListViewItem item in currentScheduledItems.Items)
            {
                sortingList.Add(item.TreeNode as SinglePolicyEntryScheduleNode);
            }
            sortingList.Sort();
            for (int i = 0; i < sortingList.Count; i++)
            {
                this.CurrentIndex = i;
                SinglePolicyEntryScheduleNode node = sortingList[i];
                // Stored as time_t seconds in string form, which LoadSettings reads back with
                // GetIntValue.
                rb.SetPair(IndexedString("StartTime"), Database.Database.DateTimeToTimeT(node.LSItem.StartTime).ToString());
                rb.SetPair(IndexedString("FrequencyType"), Convert.ToInt32(node.LSItem.FrequencyType));
                rb.SetPair(IndexedString("FrequencyValue"), node.LSItem.FrequencyValue);
                rb.SetPair(IndexedString("DayOfWeekEnabled"), node.LSItem.DayOfWeekEnabled);
                rb.SetPair(IndexedString("DayOfWeekStart"), node.LSItem.DayOfWeekStart);
                rb.SetPair(IndexedString("DayOfWeekEnd"), node.LSItem.DayOfWeekEnd);
                rb.SetPair(IndexedString("DayOfMonthEnabled"), node.LSItem.DayOfMonthEnabled);
                rb.SetPair(IndexedString("DayOfMonthStart"), node.LSItem.DayOfMonthStart);
                rb.SetPair(IndexedString("DayOfMonthEnd"), node.LSItem.DayOfMonthEnd);
                rb.SetPair(IndexedString("Duration"), node.Range);

                string targetsStr = "";
                foreach (int preferredServerID in node.SelectedPreferredServerIDs)
                {
                    // IDs of zero or below stand for the server being edited; under a
                    // PreferredServerPanelManager they are replaced by its current ID, and under
                    // any other manager they are dropped. For example, [0, 5] with a current ID of
                    // 9 writes "9,5".
                    int preferredServerIDResolved = preferredServerID;
                    if (0 >= preferredServerIDResolved)
                    {
                        if (this.PanelManager is PreferredServerPanelManager)
                        {
                            preferredServerIDResolved = ((PreferredServerPanelManager)this.PanelManager).CurrentPreferredServer.ID;
                        }
                        else
                        {
                            continue;
                        }
                    }

                    targetsStr += preferredServerIDResolved.ToString() + ",";
                }

                // The trailing comma is trimmed, so an empty ID list writes an empty string.
                rb.SetPair(IndexedString("Targets"), targetsStr.TrimEnd(','));
            }

            // The list view's row count equals the number of indexed groups written above, so
            // LoadSettings reads exactly those groups.
            rb.SetPair("ScheduledItemsCount", currentScheduledItems.Items.Count);
        }

        /// <summary>
        /// List
        /// </summary>
        /// <returns></returns>
        internal List<IndividualPreferredServerNode> GetAssociatedPreferredServers()
        {
            // Under a ReplicatorPanelManager, returns the nodes in its targets panel's included
            // list. Under a PreferredServerPanelManager, returns the current server followed by
            // the replicator's other servers. Under any other manager, or with no manager, the
            // list is empty.
            List<IndividualPreferredServerNode> returnList
                = new List<IndividualPreferredServerNode>();

            int? replicatorIdn = 0;
            if (null == this.PanelManager)
            {
                return returnList;
            }

            if (this.PanelManager is ReplicatorPanelManager)
            {
                WinConsoleListView includedServersListView
                    = ((ReplicatorPanelManager)this.PanelManager).TargetsPanel.includedServers;

                foreach (WinConsoleListViewItem item in includedServersListView.Items)
                {
                    returnList.Add(item.TreeNode as IndividualPreferredServerNode);
                }
            }
            else if (this.PanelManager is PreferredServerPanelManager)
            {
                int currentID = ((PreferredServerPanelManager)this.PanelManager).CurrentPreferredServer.ID;
                IndividualPreferredServerNode currentPSNode = null;
                // A server not yet saved (ID zero or below) is represented by a temporary node
                // built from the credentials' server name; if that name is empty, no current node
                // is added.
                if (0 >= currentID)
                {
                    string currentName = ((PreferredServerPanelManager)this.PanelManager).PSCredentials.ServerName;
                    if (!string.IsNullOrEmpty(currentName))
                    {
                        currentPSNode = new IndividualPreferredServerNode(
                            new PreferredServer(currentName, "", 0, null, null));
                    }
                }
                else
                {
                    currentPSNode
                        = new IndividualPreferredServerNode(
                            CyviVia.ManagementSuite.Data.Exportable.LoadFromDB(typeof(PreferredServer), currentID)
                            as PreferredServer);
                }

                if (null != currentPSNode)
                {
                    returnList.Add(currentPSNode);
                }

                replicatorIdn = ((PreferredServerPanelManager)this.PanelManager).PSReplicatorPanel.replicatorIdn;
                // With no replicator ID, or one of zero or below, only the current server is
                // returned.
                if (null == replicatorIdn || 0 >= replicatorIdn.Value)
                {
                    return returnList;
                }

                List<PreferredServer> preferredServerList
                    = PreferredServer.GetAllForReplicator(replicatorIdn.Value, DBLoadSaveLevel.OnlyChildren);

                // Skips the replicator's copy of the current server, by ID, so that server is not
                // listed twice.
                foreach (PreferredServer ps in preferredServerList)
                {
                    //The same PS could be currently in the list and on the targets panel.
                    if (null == currentPSNode || ps.ID != currentPSNode.ID)
                    {
                        returnList.Add(new IndividualPreferredServerNode(ps));
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Truncates to the whole hour, so 14:37:12 becomes 14:00:00, and formats the result with
        /// the current culture; returns an empty string if this throws.
        /// </summary>
        private string ConvertToRealStartTime(DateTime startTime)
        {
            try
            {
                DateTime now
                    = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, 0, 0);

                return now.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// A null setting is ignored.
        /// </summary>
        private void EnableOptions(LocalSchedulerMaintenanceSettings setting, bool bEnable)
        {
            if (setting == null)
                return;

            setting.LSItem.FrequencyEnabled = bEnable;
            setting.LSItem.BandwidthEnabled = false;
            setting.LSItem.IPAddressChangedEnabled = false;
            setting.LSItem.StartTimeEnabled = bEnable;
            setting.LSItem.TimeOfDayEnabled = false;
        }

        #region Indexed XML Strings
        /// <summary>
        /// Appends the shared CurrentIndex, so callers must set that index for the item being read
        /// or written.
        /// </summary>
        private string IndexedString(string key)
        {
            return string.Format("{0}_{1}", key, this.CurrentIndex.ToString());
        }
        /// <summary>
        /// Appends the current row count, which is the index the next appended item would take.
        /// </summary>
        private string IndexedStringWithValue(string key)
        {
            return string.Format("{0}_{1}", key, this.currentScheduledItems.Items.Count.ToString());
        }
        #endregion

        /// <summary>
        /// Inserts the date as argument 0 of the localized schedule-name format.
        /// </summary>
        private string ScheduleNameFormatter(string date)
        {
            return string.Format(Strings.Message_ScheduleWithStartTime, date);
        }

        public override string TreeNodeName
        {
            get
            {
                return Strings.TreeNode_FileReplicationSchedule;
            }
        }

        /// <summary>
        /// Only a replicator host checks for an empty schedule list; answering No returns to this
        /// panel and returns false, which blocks the OK.
        /// </summary>
        public override bool OnOk()
        {
            bool returnStatus = true;
            if (this.PanelManager is ReplicatorPanelManager)
            {
                if (this.currentScheduledItems.Items.Count == 0)
                {
                    if (DialogResult.Yes
                        != MessageBox.Show(
                                Strings.Message_NoSchedulesForReplicator,
                                Strings.Title,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Exclamation))
                    {
                        ((this.PanelManager as ReplicatorPanelManager).Dialog).SelectPanel(this);
                        returnStatus = false;
                    }
                }
            }

            return returnStatus;
        }
        #endregion

        #region Schedule window methods
        /// <summary>
        /// Adds the node to both the static list and the list view so the two stay aligned, then
        /// selects it; a null node is ignored.
        /// </summary>
        private void AddSettings(SinglePolicyEntryScheduleNode node)
        {
            if (node == null)
                return;

            ScheduledItems.Add(node);
            currentScheduledItems.AddItem(node);
            currentScheduledItems.SelectItem(node, true);
        }

        /// <summary>
        /// Builds a new list item from the dialog's fields, replaces the node's LSItem with it, and
        /// then lets the window apply its own settings.
        /// </summary>
        private static void UpdateSettings(MaintenanceWindow window)
        {
            LocalSchedulerListItem item = new LocalSchedulerListItem("", "");

            LocalSchedulerConfigWizard.SaveItemParameters(window, ref item);

            window.Node.LSItem = item;
            window.UpdateSettings();
        }

        /// <summary>
        /// Shows the maintenance window property dialog.
        /// </summary>
        /// <param name="node">The schedule node to show.</param>
        public static DialogResult ShowScheduledPropertiesWindow(SinglePolicyEntryScheduleNode node)
        {
            // This method writes the dialog's values back to the node only when the result is OK.
            MaintenanceWindow mainWindow = new MaintenanceWindow(node);

            DialogResult dlgResult = mainWindow.ShowDialog();
            if (dlgResult == DialogResult.OK)
            {
                UpdateSettings(mainWindow);
            }

            return dlgResult;
        }
        #endregion // Schedule window methods

        #region Default event handlers

        /// <summary>
        /// A new schedule starts as weekly with its options enabled, and it is added to the list
        /// only if the dialog returns OK.
        /// </summary>
        private void toolStripButtonNew_Click(object sender, EventArgs e)
        {
            LocalSchedulerMaintenanceSettings settings = new LocalSchedulerMaintenanceSettings();
            settings.LSItem.FrequencyType = LocalSchedulerCommandForm.FrequencyTypeEnum.Weekly;

            SinglePolicyEntryScheduleNode node = new SinglePolicyEntryScheduleNode(settings,
                this._getAssociatedPreferredServersDelegate,
                this.ScheduleNameFormatter(settings.LSItem.StartTime.ToString()));

            EnableOptions(settings, true);
            if (ShowScheduledPropertiesWindow(node) == DialogResult.OK)
            {
                AddSettings(node);
            }
        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            // Deletion is handed to the list view's own delete command.
            currentScheduledItems.ExecuteCommand("MenuItem.Delete");
        }

        private void toolStripButtonProperties_Click(object sender, EventArgs e)
        {
            if (!this.IsSingleItemSelected)
            {
                return;
            }

            // Opens the selected node's properties.
            this.SelectedNodeData.Properties();
        }
        #endregion

        private void currentScheduledItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first so that having no row or several rows selected leaves the box blank.
            this.textBoxPreferredServers.Text = "";
            if (!this.IsSingleItemSelected)
            {
                return;
            }

            // An empty ID list means the schedule covers all servers.
            if (this.SelectedNodeData.SelectedPreferredServerIDs.Count == 0)
            {
                this.textBoxPreferredServers.Text = Strings.SelectedJobAllServers;
                return;
            }

            string text = "";
            // Lists the names of associated servers whose IDs are selected, in the order of the
            // associated list; selected IDs with no matching server are left out.
            foreach (IndividualPreferredServerNode node
                in this.SelectedNodeData.GetAssociatedPreferredServers())
            {
                foreach (int ID in this.SelectedNodeData.SelectedPreferredServerIDs)
                {
                    if (node.ID == ID)
                    {
                        text += node.Name + ", ";
                    }
                }
            }

            // Removes the trailing ", " left by the loop.
            this.textBoxPreferredServers.Text = text.TrimEnd(',', ' ');
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelSchedulePrompt;
        private System.Windows.Forms.ToolStrip toolStripSchedule;
        private System.Windows.Forms.ToolStripButton toolStripButtonNew;
        private System.Windows.Forms.ToolStripButton toolStripButtonProperties;
        private System.Windows.Forms.ToolStripButton toolStripButtonDelete;
        private CyviVia.ManagementSuite.WinConsole.WinConsoleListView currentScheduledItems;
        private System.Windows.Forms.Label labelPreferredServersBySchedule;
        private System.Windows.Forms.Label labelPolicyEntrySettingsTitle;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxPreferredServers;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the toolbar and list view and wires their click and selection events; the list
        /// view allows only single selection, so the handlers above only ever see zero or one
        /// selected row.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PoliciesEntry_Schedule));
            this.labelSchedulePrompt = new System.Windows.Forms.Label();
            this.toolStripSchedule = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonNew = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonProperties = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.currentScheduledItems = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
            this.labelPreferredServersBySchedule = new System.Windows.Forms.Label();
            this.labelPolicyEntrySettingsTitle = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxPreferredServers = new System.Windows.Forms.TextBox();
            this.toolStripSchedule.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelSchedulePrompt
            // 
            resources.ApplyResources(this.labelSchedulePrompt, "labelSchedulePrompt");
            this.labelSchedulePrompt.Name = "labelSchedulePrompt";
            // 
            // toolStripSchedule
            // 
            resources.ApplyResources(this.toolStripSchedule, "toolStripSchedule");
            this.toolStripSchedule.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.toolStripButtonNew,
                this.toolStripButtonProperties,
                this.toolStripButtonDelete});
            this.toolStripSchedule.Name = "toolStripSchedule";
            // 
            // toolStripButtonNew
            // 
            this.toolStripButtonNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonNew, "toolStripButtonNew");
            this.toolStripButtonNew.Name = "toolStripButtonNew";
            this.toolStripButtonNew.Click += new System.EventHandler(this.toolStripButtonNew_Click);
            // 
            // toolStripButtonProperties
            // 
            this.toolStripButtonProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonProperties, "toolStripButtonProperties");
            this.toolStripButtonProperties.Name = "toolStripButtonProperties";
            this.toolStripButtonProperties.Click += new System.EventHandler(this.toolStripButtonProperties_Click);
            // 
            // toolStripButtonDelete
            // 
            this.toolStripButtonDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.toolStripButtonDelete, "toolStripButtonDelete");
            this.toolStripButtonDelete.Name = "toolStripButtonDelete";
            this.toolStripButtonDelete.Click += new System.EventHandler(this.toolStripButtonDelete_Click);
            // 
            // currentScheduledItems
            // 
            this.currentScheduledItems.AcceptsKeyboardInput = true;
            this.currentScheduledItems.AllowDrop = true;
            resources.ApplyResources(this.currentScheduledItems, "currentScheduledItems");
            this.currentScheduledItems.CanDiscover = false;
            this.currentScheduledItems.CanKeyboardPaste = true;
            this.currentScheduledItems.ColumnSorting = true;
            this.currentScheduledItems.DataMember = null;
            this.currentScheduledItems.DataSource = null;
            this.currentScheduledItems.DoSearch = false;
            this.currentScheduledItems.FullRowSelect = true;
            this.currentScheduledItems.HeaderImageList = null;
            this.currentScheduledItems.HideContextMenu = false;
            this.currentScheduledItems.HideSelection = false;
            this.currentScheduledItems.LabelEdit = true;
            this.currentScheduledItems.MultiSelect = false;
            this.currentScheduledItems.Name = "currentScheduledItems";
            this.currentScheduledItems.SearchColumn = 0;
            this.currentScheduledItems.SearchCriteria = null;
            this.currentScheduledItems.ShowAllOnEmptySearch = true;
            this.currentScheduledItems.ShowAllOnEmptySearchEnabled = false;
            this.currentScheduledItems.SortAscending = true;
            this.currentScheduledItems.SortColumn = 0;
            this.currentScheduledItems.SortColumnColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.currentScheduledItems.TreeView = null;
            this.currentScheduledItems.UseCompatibleStateImageBehavior = false;
            this.currentScheduledItems.View = System.Windows.Forms.View.Details;
            this.currentScheduledItems.SelectedIndexChanged += new System.EventHandler(this.currentScheduledItems_SelectedIndexChanged);
            // 
            // labelPreferredServersBySchedule
            // 
            resources.ApplyResources(this.labelPreferredServersBySchedule, "labelPreferredServersBySchedule");
            this.labelPreferredServersBySchedule.Name = "labelPreferredServersBySchedule";
            // 
            // labelPolicyEntrySettingsTitle
            // 
            resources.ApplyResources(this.labelPolicyEntrySettingsTitle, "labelPolicyEntrySettingsTitle");
            this.labelPolicyEntrySettingsTitle.Name = "labelPolicyEntrySettingsTitle";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxPreferredServers);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxPreferredServers
            // 
            this.textBoxPreferredServers.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.textBoxPreferredServers, "textBoxPreferredServers");
            this.textBoxPreferredServers.Name = "textBoxPreferredServers";
            this.textBoxPreferredServers.ReadOnly = true;
            // 
            // PoliciesEntry_Schedule
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.labelPolicyEntrySettingsTitle);
            this.Controls.Add(this.labelPreferredServersBySchedule);
            this.Controls.Add(this.currentScheduledItems);
            this.Controls.Add(this.toolStripSchedule);
            this.Controls.Add(this.labelSchedulePrompt);
            this.Name = "PoliciesEntry_Schedule";
            this.toolStripSchedule.ResumeLayout(false);
            this.toolStripSchedule.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    } // class PoliciesEntry_Schedule
} // namespace
