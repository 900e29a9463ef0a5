/*
 * Tree node for all replication sources. Each time its list is shown, it loads every source from
 * the database as a node. It also gives list views their seven columns, offers New on its context
 * menu, and confirms deletes of several sources. The static helpers AddColumnsToListView and
 * GetAllSourcePaths are shared with SourcePathsPanel, so both screens show the same columns and
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.FileReplUI
{
	internal class SourcesNode : TreeListNode
    {
        public SourcesNode()
        {
            Text = Strings.TreeNode_FileReplSources;
            ImageIndex = SelectedImageIndex = 0;
        }

        public override bool SortChildren => false;

        public override bool CanSearch => true;

        internal void HandleNewMenuItemClick(object sender, EventArgs e)
        {
            // Go returns null when the user cancels, and nothing is added.
            CyviVia.ManagementSuite.SoftwareDistribution.Business.FileReplSourcePath sourcePath = SourcePathForm2.Go(null);

            // only add it if the user clicked OK
            if (sourcePath != null)
            {
                SourcePathNode newNode = new SourcePathNode(sourcePath);

                // only update the list view if we are the selected node, otherwise we'll update the list view when the user selects us

                if (TreeView != null && TreeView.SelectedNode == this)
                {
                    if (ListView != null)
                    {
                        ListView.AddItem(newNode);                        
                        ListView.SelectItem(newNode, true);
                    }
                    
                }
            }
        }

        /// <summary>
        /// The column order matters, because SourcePathsPanel searches column 0 as the Name column.
        /// The third argument is the column width.
        /// </summary>
        public static void AddColumnsToListView(WinConsoleListView listView)
        {
            listView.Columns.Add("Name", Strings.ColumnHeader_Name, 220);
            listView.Columns.Add("SourcePath", Strings.ColumnHeader_Path, 240);
            listView.Columns.Add("Username", Strings.ColumnHeader_Username, 140);
            listView.Columns.Add("Description", Strings.ColumnHeader_Description, 240);
            listView.Columns.Add("SourceAgent", Strings.ColumnHeader_Sourceagent, 240);
            listView.Columns.Add("PreferredServerCount", Strings.ColumnHeader_TargetCount, 100);
            listView.Columns.Add("PreferredServers", Strings.ColumnHeader_Targets, 240);
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            if (this.TreeView != null)
            {
                // Uses the tree's images when the node is attached to a tree, so list icons match
                // tree icons.
                listView.SmallImageList = this.TreeView.ImageList;
            }
            AddColumnsToListView(listView);
        }

       
        /// <summary>
        /// Reads all sources through FileReplSourcePath.GetAll and wraps each one in a new
        /// SourcePathNode. The cast throws InvalidCastException if GetAll returns any other
        /// DBSaveable type.
        /// </summary>
        internal static List<SourcePathNode> GetAllSourcePaths()
        {
            List<SourcePathNode> list = new List<SourcePathNode>();

            List<DBSaveable> results = FileReplSourcePath.GetAll();
            foreach (DBSaveable s in results)
            {
                FileReplSourcePath source = (FileReplSourcePath)s;

                SourcePathNode sp = new SourcePathNode(source);

                // add it to the list
                list.Add(sp);
            }

            return list;
        }

        protected override void OnShowListItems(ArrayList items)
        {

            items.AddRange(GetAllSourcePaths());
        }
        
        /// <summary>
        /// Returns true only when the user answers Yes; any other answer stops the deletion.
        /// </summary>
        public override bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
        {
            // Ask them to confirm the deletion
            if(MessageBox.Show(Strings.Message_PromptRemoveMultipleSources, Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                return true;
            }
            
            return false;
        }

        public override bool HasRight
        {
            get
            {
                // Write access to file replication is the only right checked.
                DALSALORRights[] rightsReq = new DALSALORRights[1];
                rightsReq[0] = DALSALORRights.FileReplicationCanWrite;
                return CyviVia.ManagementSuite.UserManagement.Business.ResolutionFactory.CheckRights(rightsReq);
            }
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            // HasRight is passed in, so the New entry follows the user's write right.
            menu.Add("@" + Strings.MenuItem_New, new EventHandler(HandleNewMenuItemClick), false, HasRight);
            menu.Add("-");
        }
    }
}
