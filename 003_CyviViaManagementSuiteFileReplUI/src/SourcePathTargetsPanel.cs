/*
 * Shows every preferred server in one of two list views: servers associated with the source path
 * (included) and all the others (available). OnLoad binds the panel to its SourcePathPanelManager,
 * registers it with the manager, builds the columns and search settings, and fills both lists from
 * the source path's stored associations. A search rebuilds both lists, but it takes list
 * membership from what the included view now holds, so moves the user has not saved are kept. The
 * buttons and double-clicks move selected servers between the lists, and GetIncludedServerIDs
 * reads back the IDs that are included at that moment. OnLoad must run before any search or move,
 * because it sets the manager reference.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using CyviVia.ManagementSuite.PanelObjectInterface;
using CyviVia.ManagementSuite.WinConsole;

using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI
{

    public class SourcePathTargetsPanel : CyviVia.ManagementSuite.PanelObjectInterface.PanelObject
    {
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Button btnAssociate;
        private SearchBar searchBar;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private WinConsoleListView availableServers;
        private WinConsoleListView includedServers;

        /// <summary>
        /// Set only in OnLoad from PanelManager, so LoadPreferredServers cannot run before OnLoad
        /// has been called.
        /// </summary>
        private SourcePathPanelManager pm;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary> 
        /// Designer generated code.
        /// </summary>
        private void InitializeComponent() 
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePathTargetsPanel));
            this.btnRemove = new System.Windows.Forms.Button();
            this.btnAssociate = new System.Windows.Forms.Button();
            this.searchBar = new CyviVia.ManagementSuite.WinConsole.SearchBar();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.availableServers = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
            this.includedServers = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
            this.SuspendLayout();
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // btnAssociate
            // 
            resources.ApplyResources(this.btnAssociate, "btnAssociate");
            this.btnAssociate.Name = "btnAssociate";
            this.btnAssociate.Click += new System.EventHandler(this.btnAssociate_Click);
            // 
            // searchBar
            // 
            resources.ApplyResources(this.searchBar, "searchBar");
            this.searchBar.EnableDateFilterCheckBox = false;
            this.searchBar.EndDatePicker = new System.DateTime(2007, 7, 11, 10, 0, 13, 31);
            this.searchBar.Name = "searchBar";
            this.searchBar.SearchColumnIndex = -1;
            this.searchBar.SearchText = "";
            this.searchBar.StartDatePicker = new System.DateTime(2007, 7, 11, 10, 0, 13, 31);
            this.searchBar.Search += new SearchEventHandler(this.searchBar_Search);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // availableServers
            // 
            this.availableServers.AcceptsKeyboardInput = true;
            this.availableServers.AllowDrop = true;
            resources.ApplyResources(this.availableServers, "availableServers");
            this.availableServers.CanDiscover = false;
            this.availableServers.CanKeyboardPaste = true;
            this.availableServers.ColumnSorting = true;
            this.availableServers.DataMember = null;
            this.availableServers.DataSource = null;
            this.availableServers.DoSearch = false;
            this.availableServers.FullRowSelect = true;
            this.availableServers.HeaderImageList = null;
            this.availableServers.HideContextMenu = false;
            this.availableServers.HideSelection = false;
            this.availableServers.LabelEdit = true;
            this.availableServers.Name = "availableServers";
            this.availableServers.SearchColumn = 0;
            this.availableServers.SearchCriteria = null;
            this.availableServers.ShowAllOnEmptySearch = true;
            this.availableServers.ShowAllOnEmptySearchEnabled = false;
            this.availableServers.SortAscending = true;
            this.availableServers.SortColumn = 0;
            this.availableServers.SortColumnColor = System.Drawing.Color.FromArgb(((System.Byte)(245)), ((System.Byte)(245)), ((System.Byte)(245)));
            this.availableServers.TreeView = null;
            this.availableServers.UseCompatibleStateImageBehavior = false;
            this.availableServers.View = System.Windows.Forms.View.Details;
            this.availableServers.SelectedIndexChanged += new System.EventHandler(this.availableServers_SelectedIndexChanged);
            this.availableServers.DoubleClick += new System.EventHandler(this.availableServers_DoubleClick);
            // 
            // includedServers
            // 
            this.includedServers.AcceptsKeyboardInput = true;
            this.includedServers.AllowDrop = true;
            resources.ApplyResources(this.includedServers, "includedServers");
            this.includedServers.CanDiscover = false;
            this.includedServers.CanKeyboardPaste = true;
            this.includedServers.ColumnSorting = true;
            this.includedServers.DataMember = null;
            this.includedServers.DataSource = null;
            this.includedServers.DoSearch = false;
            this.includedServers.FullRowSelect = true;
            this.includedServers.HeaderImageList = null;
            this.includedServers.HideContextMenu = false;
            this.includedServers.HideSelection = false;
            this.includedServers.LabelEdit = true;
            this.includedServers.Name = "includedServers";
            this.includedServers.SearchColumn = 0;
            this.includedServers.SearchCriteria = null;
            this.includedServers.ShowAllOnEmptySearch = true;
            this.includedServers.ShowAllOnEmptySearchEnabled = false;
            this.includedServers.SortAscending = true;
            this.includedServers.SortColumn = 0;
            this.includedServers.SortColumnColor = System.Drawing.Color.FromArgb(((System.Byte)(245)), ((System.Byte)(245)), ((System.Byte)(245)));
            this.includedServers.TreeView = null;
            this.includedServers.UseCompatibleStateImageBehavior = false;
            this.includedServers.View = System.Windows.Forms.View.Details;
            this.includedServers.SelectedIndexChanged += new System.EventHandler(this.includedServers_SelectedIndexChanged);
            this.includedServers.DoubleClick += new System.EventHandler(this.includedServers_DoubleClick);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAssociate);
            this.Controls.Add(this.searchBar);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.availableServers);
            this.Controls.Add(this.includedServers);
            this.Name = "SourcePathTargetsPanel";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public SourcePathTargetsPanel()
        {
            InitializeComponent();
        }

        public override HelpIDs HelpID
        {
            get { return HelpIDs.Dialog_FileReplPanel_Targets; }
        }

        /// <summary>
        /// This page has nothing to validate, so it never stops the sheet from closing.
        /// </summary>
        public override bool OnOk()
        {
            return true;
        }

        public override bool OnLoad()
        {
            // The cast throws if the panel is hosted by any other manager type; registering the
            // panel lets the manager reach it.
            pm = (SourcePathPanelManager) this.PanelManager;
            pm.TargetsPanel = this;

            Cursor.Current = Cursors.WaitCursor;
            PreferredServersNode.AddColumnsToListView(availableServers, false);
            PreferredServersNode.AddColumnsToListView(includedServers, false);
            // The search bar offers the available list's columns, because only that list is
            // filtered.
            searchBar.SearchColumnItems = availableServers.Columns;
            searchBar.SearchColumnIndex = 0;
            // Searching starts on column 0 with empty criteria, which matches the search bar's
            // initial column index.
            availableServers.DoSearch = true;
            availableServers.SearchColumn = 0;
            availableServers.SearchCriteria = "";
            // True means membership comes from the source path's stored associations and not from
            // the current views.
            this.LoadPreferredServers(true);
            Cursor.Current = Cursors.Default;
            return true;
        }

        #region "PanelObject overrides"
        public override string TreeNodeName
        {
            get
            {
                return Strings.TreeNode_FileReplTargets;
            }
        }

        #endregion

        private void includedServers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Remove works only when something is selected in the included list.
            btnRemove.Enabled = (includedServers.SelectedIndices.Count > 0);

        }

        private void searchBar_Search(object sender, SearchEventArgs e)
        {
            this.availableServers.DoSearch = true;
            // Only the available list gets the search settings; the included list is rebuilt
            // without a filter.
            this.availableServers.SearchColumn = e.SearchColumnIndex;
            this.availableServers.SearchCriteria = e.SearchText;
            // False rebuilds membership from the included view, so a search does not undo moves
            // the user has not saved.
            this.LoadPreferredServers(false);
        }


        /// <summary>
        /// Fetches all preferred servers and splits them by ID. For example, servers 1, 2 and 3
        /// with associated IDs {2} give included [2] and available [1, 3].
        /// </summary>
        private void LoadPreferredServers(Boolean firstTime)
        {
            // The caller's cursor is saved and restored at the end, so a wait cursor set by OnLoad
            // stays in place until OnLoad resets it.
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            ArrayList availablenodes = new ArrayList();
            ArrayList includednodes = new ArrayList();
            List<IndividualPreferredServerNode> servers = PreferredServersNode.GetAllPreferredServers();
            // Used as a set of IDs; the bool values are never read.
            Dictionary<int, bool> associatedServerIDs = null;
            if (firstTime)
            {
                associatedServerIDs = pm.SourcePath.GetAssociatedPreferredServerIDs();
            }
            else
            {
                associatedServerIDs = new Dictionary<int, bool>();
                foreach (WinConsoleListViewItem lvi in includedServers.Items)
                {
                    IndividualPreferredServerNode server = lvi.TreeNode as IndividualPreferredServerNode;
                    // The indexer is used here and not Add, so an ID that appears twice does not
                    // throw.
                    associatedServerIDs[server.ID] = true;
                }
            }
            foreach (IndividualPreferredServerNode individualPreferredServer in servers)
            {
                if (associatedServerIDs.ContainsKey(individualPreferredServer.ID))
                {
                    includednodes.Add(individualPreferredServer);
                }
                else
                {
                    availablenodes.Add(individualPreferredServer);
                }
            }

            // Replacing both data sources rebuilds the two views from the new partition.
            this.availableServers.DataSource = availablenodes;
            this.includedServers.DataSource = includednodes;
            Cursor.Current = cur;
        }

        private void availableServers_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            btnAssociate.Enabled = (availableServers.SelectedIndices.Count > 0);
        }

        private void btnAssociate_Click(object sender, System.EventArgs e)
        {
            // Also guards the double-click path, which can fire with nothing selected.
            if (this.availableServers.SelectedIndices.Count <= 0) return;

            // The first selected position is remembered so that a neighbouring item can be
            // selected after the move.
            int selectedIndex = this.availableServers.SelectedIndices[0];
            ArrayList nodes = new ArrayList();
            // Nodes are copied out first, because removing items from the view while enumerating
            // SelectedItems would change the collection being enumerated.
            foreach (WinConsoleListViewItem item in availableServers.SelectedItems)
            {
                nodes.Add(item.TreeNode as IndividualPreferredServerNode);
            }

            foreach (IndividualPreferredServerNode individualPreferredServerNode in nodes)
            {
                this.availableServers.RemoveItem(individualPreferredServerNode);
                individualPreferredServerNode.ListView = includedServers;
                includedServers.AddItem(individualPreferredServerNode);
            }

            // Clamps the remembered position to the shorter list. For example, with 5 items and
            // index 4 moved, 4 items remain and min(4, 3) = 3 selects the new last item; if the
            // list is now empty the result is -1 and nothing is selected.
            selectedIndex = Math.Min(selectedIndex, availableServers.Items.Count - 1);
            if (selectedIndex >= 0)
            {
                availableServers.Items[selectedIndex].Selected = true;
            }

        }

        private void btnRemove_Click(object sender, System.EventArgs e)
        {
            if (this.includedServers.SelectedIndices.Count <= 0) return;

            // Same reselection approach as btnAssociate_Click, applied to the included list.
            int selectedIndex = this.includedServers.SelectedIndices[0];

            ArrayList nodes = new ArrayList();
            foreach (WinConsoleListViewItem item in includedServers.SelectedItems)
            {
                nodes.Add(item.TreeNode as IndividualPreferredServerNode);
            }

            foreach (IndividualPreferredServerNode individualPreferredServerNode in nodes)
            {
                this.includedServers.RemoveItem(individualPreferredServerNode);
                individualPreferredServerNode.ListView = availableServers;
                availableServers.AddItem(individualPreferredServerNode);
            }

            selectedIndex = Math.Min(selectedIndex, includedServers.Items.Count - 1);
            if (selectedIndex >= 0)
            {
                includedServers.Items[selectedIndex].Selected = true;
            }
        }

        private void availableServers_DoubleClick(object sender, System.EventArgs e)
        {
            // Double-clicking reuses the button handler, including its guard for an empty
            // selection.
            btnAssociate_Click(sender, e);
        }

        private void includedServers_DoubleClick(object sender, System.EventArgs e)
        {
            btnRemove_Click(sender,e);
        }

        internal void SaveTargets()
        {
        }

        /// <summary>
        /// Returns the IDs in the included view's current order, including moves not yet saved; the
        /// result is empty when no server is included.
        /// </summary>
        internal List<int> GetIncludedServerIDs() {
            List<int> includedIDs = new List<int>();
            foreach (WinConsoleListViewItem item in includedServers.Items)
            {
                includedIDs.Add(item.TreeNode.ID);
            }
            return includedIDs;
        }
    }
}
