/*
 * Provides the tree node whose list shows every preferred server stored in the database. It adds
 * servers when one computer is dropped or pasted on it, and exports all of them as one container.
 * List items are rebuilt from the database on each display, and the node shows no child nodes in
 * the tree. The user's rights checked in HasRight decide export, import and the new-server menu
 * item. Export and import are also refused on a rollup database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.FileReplUI
{
    class PreferredServersNode : TreeListNode
	{
		public PreferredServersNode()
		{
			this.Text = Strings.TreeNode_FileReplTargets;
			// The same icon is used whether the node is selected or not.
			this.ImageIndex = this.SelectedImageIndex = (int)FRImagesEnum.preferred_server_folder;
		}

		public override bool SortChildren
        {
			get { return false; }
		}

		public override bool CanSearch
		{
			get { return true; }
		}

		public override bool HasRight
		{
			get
			{
				DALSALORRights[] rightsRequired = new DALSALORRights[2];
				rightsRequired[1] = DALSALORRights.ViewUpdate;
                // Asks ResolutionFactory whether the current user holds the rights in the array.
                // The result gates export, import and the new-server menu item.
                return ResolutionFactory.CheckRights(rightsRequired);
			}
		}

		public override bool CanExport
		{
            get { return this.HasRight && !DB.db.IsRollup; }
		}
		public override bool CanImport
		{
            get { return this.HasRight && !DB.db.IsRollup; }
		}
        public override Exportable ExportableItem
        {
            get
            {
                // Passing true fills the container with every preferred server in the database.
                // The no-children variant returns the same container with no items.
                return GetExportableContainer(true);
            }
        }

        public override Exportable ExportableItemNoChildrenNeeded
        {
            get
            {
                return GetExportableContainer(false);
            }
        }

        protected override void OnShowTreeNodes()
        {
            // Clearing the child nodes keeps the tree level empty, so preferred servers appear
            // only as list items.
            this.Nodes.Clear();
        }

        protected override bool CanItemPaste
        {
            get
            {
                return false;
            }
        }
        public override bool CanAcceptPaste
        {
            get
            {
                if (TreeListNode.CutCopyNodes == null)
                    return false;

                // Builds drag arguments that allow Copy, so a paste passes the same test as a
                // drop: exactly one computer node.
                DragEventArgs dea = new DragEventArgs(null, 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy);

                return (GetDragDropEffects(dea, CutCopyNodes) != DragDropEffects.None);
            }
        }


        protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
        {
            // Need to see if this preferred server already exists.
            Dictionary<string, bool> ignore = new Dictionary<string, bool>();
            // Collects the names already listed so that a computer with the same name is skipped.
            // The Dictionary compares names with its default ordinal comparer, so "SRV01" blocks
            // "SRV01" but not "srv01".
            foreach (TreeListNode node in this.ListItems)
            {
                if (node is IndividualPreferredServerNode)
                {
                    ignore[node.Text] = true;
                }
            }

            foreach (TreeListNode node in nodes)
            {
                if (node is Computer && !ignore.ContainsKey(node.Text))
                {
                    PreferredServer ps = new PreferredServer();

                    ps.Name = node.Text;
                    // Opens the preferred-server panel with a new server named after the computer.
                    // The refresh after each panel reloads the list from the database.
                    FileReplForm.LaunchPreferredServerPanel(ps);
                    this.Refresh();
                }
            }
        }
        protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            ItemPaste(e.Effect == DragDropEffects.Move, nodes);
        }
        protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            // Null input or more than one node is refused. A single node is accepted only if it is
            // a Computer, and only as a copy.
            if (nodes == null || (nodes.Count != 1))
                return DragDropEffects.None;

            if (nodes[0] is Computer)
                return DragDropEffects.Copy;

            return DragDropEffects.None;
        }

        private ExportableContainer GetExportableContainer(bool getChildren)
        {
            Cursor previousCursor = Cursor.Current;
            // The previous cursor is restored before returning, because reading every server from
            // the database can take a while.
            Cursor.Current = Cursors.WaitCursor;

            ExportableContainer exportableContainer = new ExportableContainer(Strings.Filename_PreferredServers, 1, new string[] { "PreferredServer" });

            if (getChildren)
            {
                List<Exportable> preferredServers = Exportable.EnumerateInDB(typeof(PreferredServer));

                foreach (PreferredServer preferredServer in preferredServers)
                {
                    exportableContainer.Items.Add(preferredServer);
                }
            }

            Cursor.Current = previousCursor;
            return exportableContainer;
        }


        /// <summary>
        /// Adds the columns to a list view
        /// </summary>
        /// <param name="listView">The calling listview</param>
        /// <param name="mainView">When flag is set it adds the connect as column</param>
        public static void AddColumnsToListView(WinConsoleListView listView, bool mainView)
        {
            // Columns in order: ServerName, Description, then ConnectAs in the main view,
            // Replicator, then SourcePathCount in the main view. The widths are in pixels.
            listView.Columns.Add("ServerName", Strings.ColumnHeader_ServerName, 200);
            listView.Columns.Add("Description", Strings.ColumnHeader_Description, 200);
            if (mainView)
                listView.Columns.Add("ConnectAs", Strings.ColumnHeader_Username, 200);
            listView.Columns.Add("Replicator", Strings.ColumnHeader_Replicator, 150);
            if (mainView)
                listView.Columns.Add("SourcePathCount", Strings.ColumnHeader_SourcePathCount, 95);

        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            if (this.TreeView != null)
            {
                // Shares the tree's image list so list items can show the same icons as tree
                // nodes.
                listView.SmallImageList = this.TreeView.ImageList;
            }

            AddColumnsToListView(listView, true);
        }

        internal static List<IndividualPreferredServerNode> GetAllPreferredServers()
        {
            List<IndividualPreferredServerNode> preferredServers = new List<IndividualPreferredServerNode>();
            try
            {
                // Any exception is logged and the list built so far is returned, so a failure
                // part-way leaves the earlier servers in the result.
                ArrayList returnedArray = PreferredServer.GetAll(DB.db.ConnectionString);
                foreach (PreferredServer preferredServer in returnedArray)
                {
                    preferredServers.Add(new IndividualPreferredServerNode(preferredServer));
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.Message);
            }

            return preferredServers;
        }

        protected override void OnShowListItems(ArrayList items)
        {
            items.AddRange(GetAllPreferredServers());
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            // The item is shown but enabled only when the user has the rights checked in HasRight.
            menu.Add("@" + Strings.PreferredServer_ContextMenuNewPreferredServer, new EventHandler(HandleNewPreferredServer), true, this.HasRight);
        }

        private void HandleNewPreferredServer(object sender, EventArgs e)
        {
            // Passing null opens the panel with no server filled in, unlike a pasted computer,
            // which supplies a name.
            FileReplForm.LaunchPreferredServerPanel(null); 
            this.Refresh();
        }
    }
}
