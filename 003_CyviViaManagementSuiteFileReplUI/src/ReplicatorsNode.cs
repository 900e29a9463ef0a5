/*
 * A console tree node listing every computer registered as a replicator; pasting or dropping
 * computers on it opens ReplicatorForm for each, and its context menu adds a New item.
 * GetAllReplicators reads the Guid of AgentBehavior rows of one behavior type, takes the integer
 * after the first underscore, and queries computers in batches of 80 IDs. Paste and drag-drop
 * share ItemPaste, and CanAcceptPaste reuses GetDragDropEffects, so both accept the same nodes.
 * DeviceSelection also calls GetAllReplicators to fill its list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using FileReplBiz = CyviVia.ManagementSuite.FileReplBiz;
namespace CyviVia.ManagementSuite.FileReplUI
{
    class ReplicatorsNode : TreeListNode
    {
        public ReplicatorsNode()
            : base()
        {
            this.Text = CyviVia.ManagementSuite.FileReplBiz.Strings.TreeNode_FileReplPolicies;
            this.SelectedImageIndex = this.ImageIndex = 4;
        }


        /// <summary>
        /// Causes the tree node to be searched.
        /// </summary>
        public override bool CanSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Keeps the child nodes unsorted.
        /// </summary>
        public override bool SortChildren
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Show the list view, toolbar and child nodes
        /// </summary>
        protected override void ShowListItems()
        {
            base.ShowListItems();
        }

        /// <summary>
        /// Any Computer among the nodes allows a copy, even if others are not computers; ItemPaste
        /// then skips the non-computers.
        /// </summary>
        protected override System.Windows.Forms.DragDropEffects GetDragDropEffects(System.Windows.Forms.DragEventArgs e, TreeListNodeCollection nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                if (node is Computer)
                {
                    return System.Windows.Forms.DragDropEffects.Copy;
                }
            }
            return System.Windows.Forms.DragDropEffects.None;
        }

        public override bool CanAcceptPaste
        {
            get
            {
                if (CutCopyNodes == null)
                {
                    return false;
                }

                // The event args are built only to reuse GetDragDropEffects, which reads only the
                // node collection here.
                DragEventArgs e = new DragEventArgs(null, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy);
                return (GetDragDropEffects(e, CutCopyNodes) != DragDropEffects.None);
            }
        }

        public override bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
        {
            // Returns true only when the user answers Yes to the remove prompt.
            if (MessageBox.Show(
                CyviVia.ManagementSuite.FileReplBiz.Strings.Prompt_RemoveReplicators,
                CyviVia.ManagementSuite.FileReplBiz.Strings.Title,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
        {
            // Collects the IDs already listed, so a computer that is already a replicator is
            // skipped and no form opens for it.
            Dictionary<int, bool> dictGoodMachines = new Dictionary<int, bool>();
            foreach (TreeListNode machine in this.ListItems)
            {
                if (machine is Computer)
                {
                    dictGoodMachines[machine.ID] = true;
                }
            }

            int newID = 0;
            foreach (TreeListNode baseNode in nodes)
            {
                if (baseNode is Computer && !dictGoodMachines.ContainsKey(baseNode.ID))
                {
                    ComputerWithNoGroupMenuOptions machine = ComputerWithNoGroupMenuOptions.Load(baseNode.ID);
                    // For a non-Windows computer, Cancel stops all remaining nodes, No skips just
                    // this one, and Yes goes on to the form.
                    if (!machine.IsWindows)
                    {
                        DialogResult result = MessageBox.Show(
                               string.Format(CyviVia.ManagementSuite.FileReplBiz.Strings.Message_NotWindowsReplicator, machine.DisplayName),
                               CyviVia.ManagementSuite.FileReplBiz.Strings.Title,
                               MessageBoxButtons.YesNoCancel,
                               MessageBoxIcon.Warning);
                        if (result == DialogResult.Cancel)
                        {
                            break;
                        }
                        if (result == DialogResult.No)
                        {
                            continue;
                        }
                    }
                    using (ReplicatorForm replForm = new ReplicatorForm(machine))
                    {
                        DialogResult result1 = replForm.ShowDialog();
                        // Closing the form without OK, or without a saved replicator, stops the
                        // remaining nodes; replicators already created stay.
                        if (result1 == DialogResult.OK && replForm._panelManager.Replicator != null)
                        {
                            // Only the last created replicator's ID is kept, so after several
                            // pastes only that one is selected.
                            newID = replForm._panelManager.Replicator.ID;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

            }

            if (newID > 0)
            {
                // Refresh reloads the list, so the new replicator can be found among the items and
                // selected.
                this.Refresh();
                // search for the new replicator in the list.
                foreach (WinConsoleListViewItem item in base.ListView.Items)
                {
                    if (item.TreeNode.ID == newID)
                    {
                        item.Selected = true;
                        item.Focused = true;
                        break;
                    }
                }
            }
        }



        protected override void DragDrop(System.Windows.Forms.DragEventArgs e, TreeListNodeCollection nodes)
        {
            // Drops reuse the paste path; the flag is true only when the drop effect is Move.
            this.ItemPaste(e.Effect == DragDropEffects.Move, nodes);
        }


        /// <summary>
        /// Returns all replicators.  Queries are done in chunks.
        /// </summary>
        /// <returns></returns>
        internal static List<ComputerWithNoGroupMenuOptions> GetAllReplicators()
        {
            Cursor curCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            const int chunkSize = 80;
            List<ComputerWithNoGroupMenuOptions> computers = new List<ComputerWithNoGroupMenuOptions>();
            CyviVia.ManagementSuite.Database.CyviViaDatabase db = CyviVia.ManagementSuite.Data.DB.db;
            // Each returned Guid is expected to hold a replicator token and an integer Idn
            // separated by an underscore.
            System.Data.DataTable dataTable = db.ExecuteDataTableP("Select Guid from AgentBehavior WHERE BehaviorType = ?", false, new object[] {14});

            // Rows are processed 80 at a time; for example, 170 rows give passes starting at 0, 80
            // and 160, holding 80, 80 and 10 rows.
            for (int i = 0; i < dataTable.Rows.Count; i = i + chunkSize)
            {


                string sql = "";
                for (int k = i; k < dataTable.Rows.Count && k < i + chunkSize; k++)
                {
                    // this will bring back any rows will a valid Repliator_idn
                    string data = CyviVia.ManagementSuite.Data.RowHelper.GetString(dataTable.Rows[k], "Guid");
                    // "abc_17" yields 17; a value without an underscore, or whose second token is
                    // not an integer, is left out of the ID list.
                    string[] guids = data.Split('_');
                    int id;
                    if (guids.Length >= 2 // there should be two tokens in the guid, replicator guid_Idn
                        && int.TryParse(guids[1], out id)) // do not include any guids that do not have a int Idn.
                    {
                        sql = sql + id.ToString() + ',';
                    }
                }
                // Removes the trailing comma, so IDs 17 and 42 become "17,42"; a batch with no
                // valid IDs leaves an empty string.
                sql = sql.TrimEnd(',');


                string query = ComputerWithNoGroupMenuOptions.GetSql(sql);

                // A batch for which GetSql returns null adds nothing.
                if (query != null)
                {
                    computers.AddRange(ComputerWithNoGroupMenuOptions.DoQuery(query));
                }
            }

            // The wait cursor set at the start is restored before returning.
            Cursor.Current = curCursor;
            return computers;
        }



        protected override void OnShowListItems(System.Collections.ArrayList items)
        {
            // The list items are rebuilt from the database each time this node shows its items.
            items.AddRange(GetAllReplicators());
        }


        /// <summary>
        /// Uses the same column headers as DeviceSelection, so both lists show computers alike.
        /// </summary>
        protected override void OnInitializeColumns(CyviVia.ManagementSuite.WinConsole.WinConsoleListView listView)
        {
            listView.Columns.Clear();
            foreach (WinConsoleColumnHeader col in ComputerWithNoGroupMenuOptions.GetColumnHeaders())
            {
                listView.Columns.Add(col);
            }

            listView.SmallImageList = CyviVia.ManagementSuite.WinConsole.Global.Bitmaps._imageList;
        }

        internal void HandleNewReplicatorClick(object sender, EventArgs e)
        {
            // A null machine opens the form for a new replicator.
            using (ReplicatorForm replForm = new ReplicatorForm(null))
            {
                DialogResult result = replForm.ShowDialog();
                if (result != DialogResult.OK || replForm._panelManager.Replicator == null)
                {
                    return;
                }

                // The new replicator is added and selected only when this node is selected in the
                // tree, since that is when its items are shown.
                if (TreeView.SelectedNode == this)
                {
                    ListView.AddItem(replForm._panelManager.Replicator);
                    ListView.SelectItem(replForm._panelManager.Replicator, true);
                }
            }
        }

        public override bool HasRight
        {
            get
            {
                // The New menu item is enabled only when this rights check passes.
                return UserManagement.Business.ResolutionFactory.CheckRights(UserManagement.Business.DALSALORRights.DLLAdministration);
            }
        }

        /// <summary>
        /// Adds extra menu items to the context menu.
        /// </summary>
        /// <param name="menu"></param>
        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {                        
                menu.Add("@" + CyviVia.ManagementSuite.FileReplBiz.Strings.MenuItem_New,
                     new EventHandler(HandleNewReplicatorClick),
                     false, HasRight);
            // A separator is placed between the New item and the menu items added by the base
            // class.
            menu.Add("-");
            base.OnShowContextMenu(menu);
        }                            
    }
}
