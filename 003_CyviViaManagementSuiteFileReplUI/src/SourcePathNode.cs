/*
 * A console node for one replication source path, wrapping a FileReplSourcePath that holds its
 * data and does its saving. Most properties forward straight to that object. The names of
 * associated preferred servers are fetched once, joined into a capped display string and cached
 * until an edit clears them. Edit and clone go through SourcePathForm2. Rename and delete call the
 * data object, and the node updates or adds list items after a successful edit or clone.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Biz = CyviVia.ManagementSuite.FileReplBiz;

namespace CyviVia.ManagementSuite.FileReplUI
{
    public class SourcePathNode : TreeListNode
    {
        /// <summary>
        /// Never null: both constructors assign it.
        /// </summary>
        internal FileReplSourcePath _data;

        /// <summary>
        /// Valid only while _preferredServers is non-null; a null _preferredServers marks the cache
        /// as empty.
        /// </summary>
        private int _preferredServerCount = 0;
        private string _preferredServers;

        //Necessary for Paste from winconsole framework to know it can do the 
        //Copy/Paste/Delete move style. We handle this a different way.
        public bool CanPasteSourcePath = false;
        public bool CanCopySourcePath = true;

        public string Name
        {
            get { return _data.Name; }
        }

        public override int ID
        {
            get { return _data.ID; }
            set { _data.ID = value; }
        }

        public string SourcePath
        {
            get { return _data.SourcePath; }
            set { _data.SourcePath = value; }
        }

        public string Username
        {
            get { return _data.Username; }
            set { _data.Username = value; }
        }

        public string Password
        {
            get { return _data.Password; }
            set { _data.Password = value; }
        }
        public string Description
        {
            get { return _data.Description; }
            set { _data.Description = value; }
        }
        public string SourceAgent
        {
            get { return _data.SourceAgentHostName; }
        }

        private void GetPreferredServerInfo()
        {
            // Null means not yet loaded. An empty string is a loaded result with no names, so an
            // empty list is not queried again.
            if (_preferredServers == null)
            {
                _preferredServers = "";
                List<string> names = _data.GetAssociatedPreferredServerNames();
                // Counts every name, even when the display string is cut short.
                _preferredServerCount = names.Count;

                foreach (string name in names)
                {
                    if (_preferredServers.Length > 0)
                        _preferredServers += ", ";

                    // The check comes after the separator and before the next name, so the string
                    // ends ", ..." and can run well past 250. With 100-character names, three
                    // names give 304 characters, then ", ..." is added and the fourth name is
                    // dropped.
                    if (_preferredServers.Length > 250)
                    {
                        _preferredServers += "...";
                        break;
                    }

                    _preferredServers += name;
                }
            }
        }

        private void ClearPreferredServerInfo()
        {
            _preferredServerCount = 0;
            _preferredServers = null;
        }

        public int PreferredServerCount
        {
            get
            {
                GetPreferredServerInfo();
                return _preferredServerCount;
            }
        }

        public string PreferredServers
        {
            get
            {
                GetPreferredServerInfo();
                return _preferredServers;
            }
        }

        public SourcePathNode(FileReplSourcePath data) : this()
        {
            // this() has already created a placeholder data object and set the image; it is
            // replaced here.
            _data = data;
            Text = data.Name;
        }


        public SourcePathNode()
        {
            _data = new FileReplSourcePath();
            ImageIndex = SelectedImageIndex = 8;
        }

        protected override void OnProperties()
        {
            // A null result leaves the node untouched. Otherwise the preferred-server cache is
            // cleared so the next read queries the database again.
            if (SourcePathForm2.Go(_data) != null)
            {
                ClearPreferredServerInfo();
                if (ListView != null)
                    ListView.UpdateItem(this);
            }
        }

        protected void HandleEditMenuItemClick(object sender, EventArgs e)
        {
            OnProperties();
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            if (TreeView != null)
            {
                listView.SmallImageList = TreeView.ImageList;
            }
            // The list view for this node shows a single column keyed "Guid".
            listView.Columns.Add("Guid", Biz.Strings.ColumnHeader_ID, 125);
        }

        public override bool HasRight
        {
            get { return ResolutionFactory.CheckRights(new DALSALORRights[] { DALSALORRights.DefinitionsConsoleMachineSettings }); }
        }

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            // Clone is enabled only when the user holds the machine-settings right.
            menu.Add(Biz.Strings.MenuItem_Clone, HandleClone, false, HasRight);
            base.OnShowContextMenu(menu);
        }

        public override void ShowContextMenu(WinConsoleContextMenu menu)
        {
            base.ShowContextMenu(menu);

            // Only the first Copy item is relabelled.
            foreach (WinConsoleMenuItem item in menu.WinConsoleMenuItems)
            {
                if (item.Name == "MenuItem.Copy")
                {
                    item.Text = Biz.Strings.MenuItem_CopySourcePathSingular;
                    break;
                }
            }

            // Outside a tree view there is no default action.
            if (TreeView == null)
            {
                menu.DefaultItem = null;
            }
        }

        protected override bool ItemCopy()
        {
            return base.ItemCopy();
        }

        private void HandleClone(object sender, EventArgs e)
        {
            // The record is reloaded fully populated instead of copying _data, so the clone
            // carries every field. If the record no longer exists, nothing happens.
            FileReplSourcePath data = DB.LoadWithID<FileReplSourcePath>(DBLoadSaveLevel.FullyPopulated, this._data.ID);
            if (data == null)
                return;
            data.Name = string.Format(Biz.Strings.CopyOf, data.Name);
            // -1 marks the copy as a new record, with its name wrapped in the CopyOf format.
            data.ID = -1;
            FileReplSourcePath newData = SourcePathForm2.Go(data);
            // A node is added only when the form returns saved data and a list view is present.
            // The new item is also selected.
            if (newData != null)
            {
                SourcePathNode newNode = new SourcePathNode(newData);
                if (ListView != null)
                {
                    ListView.AddItem(newNode);
                    ListView.SelectItem(newNode, true);
                }
            }
        }


        public override bool CanItemCopy
        {
            get { return true; }
        }

        public override bool CanProperties
        {
            get
            {
                bool hasRight = HasRight;
                return true;
            }
        }

        public override bool CanDelete
        {
            get
            {
                //We have a can delete that can delete things that are TreeNodes
                //for backwards compatibility. However, we need some way to
                //be sure we aren't in the machine view and can delete something.

                if (TreeView == null)
                    return false;

                bool hasRight = HasRight;
                return hasRight;
            }
            set { base.CanDelete = value; }
        }

        public override bool OnAskDeleteSingle()
        {
            Dictionary<int, bool> preferredServers = _data.GetAssociatedPreferredServerIDs();
            // The prompt shows how many preferred servers are associated with the path.
            if (MessageBox.Show(string.Format(Biz.Strings.Message_PromptRemoveSource, _data.Name, _data.SourcePath, preferredServers.Values.Count), Biz.Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                return false;

            return true;
        }

        public override bool OnDelete()
        {
            // The data record is deleted first. If Delete throws, the base deletion never runs.
            _data.Delete();
            return base.OnDelete ();
        }

        protected override bool OnRename(string text)
        {
            // A false result from Rename rejects the new name.
            return _data.Rename(text);
        }

        public override bool CanRename
        {
            get
            {
                return true;
            }
        }

    }
}
