/*
 * Splits every replication source into two lists: those assigned to the current preferred server
 * and all the others. OnLoad sets up the columns and search, then LoadSourcePaths fills both lists
 * by checking each source's ID against a key set. The move buttons, double-clicks and Add New
 * change only the two lists. OnOk then rebuilds the server's SourcePaths from whatever the
 * included list holds. The search bar filters only the available list, and it reloads both lists
 * using the included list's current items as the key set, not the saved ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.KeyValue;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
	public class SourcePathsPanel : PreferredServerCustomPanelObject
	{
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList imageList1;

		private WinConsoleListView availableSourcePaths;
		private WinConsoleListView includedSourcePaths;
		public WinConsoleListView IncludedSourcePaths
		{
			get { return includedSourcePaths; }
			set { includedSourcePaths = value; }
		}

		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAssociate;
		private SearchBar searchBar;
		private System.Windows.Forms.Button buttonAddNew;

		/// <summary>
		/// Set in OnLoad. OnOk and LoadSourcePaths read CurrentPreferredServer through it, so they
		/// depend on OnLoad having run first.
		/// </summary>
		private PreferredServerPanelManager pm;

		public SourcePathsPanel()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SourcePathsPanel));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.includedSourcePaths = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
			this.availableSourcePaths = new CyviVia.ManagementSuite.WinConsole.WinConsoleListView();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.searchBar = new CyviVia.ManagementSuite.WinConsole.SearchBar();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAssociate = new System.Windows.Forms.Button();
			this.buttonAddNew = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Fuchsia;
			this.imageList1.Images.SetKeyName(0, "");
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
			// 
			// includedSourcePaths
			// 
			this.includedSourcePaths.AcceptsKeyboardInput = true;
			this.includedSourcePaths.AllowDrop = true;
			resources.ApplyResources(this.includedSourcePaths, "includedSourcePaths");
			this.includedSourcePaths.CanDiscover = false;
			this.includedSourcePaths.CanKeyboardPaste = true;
			this.includedSourcePaths.ColumnSorting = true;
			this.includedSourcePaths.DataMember = null;
			this.includedSourcePaths.DataSource = null;
			this.includedSourcePaths.DoSearch = false;
			this.includedSourcePaths.FullRowSelect = true;
			this.includedSourcePaths.HeaderImageList = null;
			this.includedSourcePaths.HideContextMenu = false;
			this.includedSourcePaths.HideSelection = false;
			this.includedSourcePaths.LabelEdit = true;
			this.includedSourcePaths.Name = "includedSourcePaths";
			this.includedSourcePaths.SearchColumn = 0;
			this.includedSourcePaths.SearchCriteria = null;
			this.includedSourcePaths.ShowAllOnEmptySearch = true;
			this.includedSourcePaths.ShowAllOnEmptySearchEnabled = false;
			this.includedSourcePaths.SortAscending = true;
			this.includedSourcePaths.SortColumn = 0;
			this.includedSourcePaths.SortColumnColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
			this.includedSourcePaths.TreeView = null;
			this.includedSourcePaths.UseCompatibleStateImageBehavior = false;
			this.includedSourcePaths.View = System.Windows.Forms.View.Details;
			this.includedSourcePaths.SelectedIndexChanged += new System.EventHandler(this.includedSourcePaths_SelectedIndexChanged);
			this.includedSourcePaths.DoubleClick += new System.EventHandler(this.includedSourcePaths_DoubleClick);
			// 
			// availableSourcePaths
			// 
			this.availableSourcePaths.AcceptsKeyboardInput = true;
			this.availableSourcePaths.AllowDrop = true;
			resources.ApplyResources(this.availableSourcePaths, "availableSourcePaths");
			this.availableSourcePaths.CanDiscover = false;
			this.availableSourcePaths.CanKeyboardPaste = true;
			this.availableSourcePaths.ColumnSorting = true;
			this.availableSourcePaths.DataMember = null;
			this.availableSourcePaths.DataSource = null;
			this.availableSourcePaths.DoSearch = false;
			this.availableSourcePaths.FullRowSelect = true;
			this.availableSourcePaths.HeaderImageList = null;
			this.availableSourcePaths.HideContextMenu = false;
			this.availableSourcePaths.HideSelection = false;
			this.availableSourcePaths.LabelEdit = true;
			this.availableSourcePaths.Name = "availableSourcePaths";
			this.availableSourcePaths.SearchColumn = 0;
			this.availableSourcePaths.SearchCriteria = null;
			this.availableSourcePaths.ShowAllOnEmptySearch = true;
			this.availableSourcePaths.ShowAllOnEmptySearchEnabled = false;
			this.availableSourcePaths.SortAscending = true;
			this.availableSourcePaths.SortColumn = 0;
			this.availableSourcePaths.SortColumnColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
			this.availableSourcePaths.TreeView = null;
			this.availableSourcePaths.UseCompatibleStateImageBehavior = false;
			this.availableSourcePaths.View = System.Windows.Forms.View.Details;
			this.availableSourcePaths.SelectedIndexChanged += new System.EventHandler(this.availableSourcePaths_SelectedIndexChanged);
			this.availableSourcePaths.DoubleClick += new System.EventHandler(this.availableSourcePaths_DoubleClick);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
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
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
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
			this.searchBar.Search += new CyviVia.ManagementSuite.WinConsole.SearchEventHandler(this.searchBar_Search);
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
			// buttonAddNew
			// 
			resources.ApplyResources(this.buttonAddNew, "buttonAddNew");
			this.buttonAddNew.Name = "buttonAddNew";
			this.buttonAddNew.Click += new System.EventHandler(this.buttonAddNew_Click);
			// 
			// SourcePathsPanel
			// 
			this.Controls.Add(this.buttonAddNew);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnAssociate);
			this.Controls.Add(this.searchBar);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.availableSourcePaths);
			this.Controls.Add(this.includedSourcePaths);
			this.Name = "SourcePathsPanel";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.SourcePathsPanel_Load);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        public override string TreeNodeName => Strings.TreeNode_FileReplSources;

        public override bool OnLoad()
		{
			// The cast throws InvalidCastException unless the panel's manager is a
			// PreferredServerPanelManager.
			pm = (PreferredServerPanelManager)this.PanelManager;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			availableSourcePaths.SmallImageList = FileReplForm.CurrentInstance.treeListControl.ViewImageList;
            includedSourcePaths.SmallImageList = FileReplForm.CurrentInstance.treeListControl.ViewImageList;

            // Both lists get the same column set as the sources tree view, so a node looks the
            // same on either side.
            SourcesNode.AddColumnsToListView(availableSourcePaths);
            SourcesNode.AddColumnsToListView(includedSourcePaths);

            // Only availableSourcePaths is searchable, so the search bar offers that list's
            // columns.
            searchBar.SearchColumnItems = availableSourcePaths.Columns;
			searchBar.SearchColumnIndex = 0;
			availableSourcePaths.DoSearch = true;
			availableSourcePaths.SearchColumn = 0;    // Name column
			availableSourcePaths.SearchCriteria = "";

			// true makes the included set come from the server's saved SourcePaths rather than
			// from the included list, which is still empty here.
			LoadSourcePaths(true);	
		
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			return true;
		}

		public override bool OnOk()
		{
			// rebuild the sourcepaths list
			pm.CurrentPreferredServer.SourcePaths = new List<CyviVia.ManagementSuite.SoftwareDistribution.Business.FileReplSourcePath>();
			// A new list replaces the old one rather than being merged into it. Sources moved out
			// of the included list therefore drop out, and the saved order follows the included
			// list's item order.
			foreach(WinConsoleListViewItem item in includedSourcePaths.Items)
			{
				// Each list item's tree node carries its FileReplSourcePath in _data, which is
				// what gets saved.
				SourcePathNode node = item.TreeNode as SourcePathNode;
				pm.CurrentPreferredServer.SourcePaths.Add(node._data);
			}
			
			return true;
		}

		public bool ValidateInput()
		{
			return true;
		}


        public override HelpIDs HelpID => HelpIDs.id_Pref_Sources;

        private void searchBar_Search(object sender, SearchEventArgs e)
		{
			availableSourcePaths.DoSearch = true;
			availableSourcePaths.SearchColumn = e.SearchColumnIndex;
			availableSourcePaths.SearchCriteria = e.SearchText;
			
			// false keeps the included list's current items, including unsaved moves, as the
			// membership set; with true a search would undo moves not yet confirmed with OK.
			LoadSourcePaths(false);
		}

		/// <summary>
		/// Builds a set of included IDs, then splits the full source list by it. Example: the
		/// server holds IDs 3 and 7 and the sources are 1, 3, 5, 7, so the included list shows 3
		/// and 7 and the available list shows 1 and 5. The dictionary serves as a set, so a
		/// duplicate ID just sets the same key again.
		/// </summary>
		private void LoadSourcePaths(bool firstTime)
		{
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			// Build a dictionary of which sourcepath keys need to be in the included, and which need to be in the available
			Dictionary<int, bool> includedKeys = new Dictionary<int, bool>();
			if(firstTime == true)
			{
				// With no server or no SourcePaths the set stays empty, and every source lands in
				// the available list.
				if(pm.CurrentPreferredServer != null && pm.CurrentPreferredServer.SourcePaths != null)
				{
					foreach(CyviVia.ManagementSuite.SoftwareDistribution.Business.FileReplSourcePath sp in pm.CurrentPreferredServer.SourcePaths)
					{
						includedKeys[sp.ID] = true;
					}
				}
			}
			else
			{
				foreach(WinConsoleListViewItem item in includedSourcePaths.Items)
				{
					includedKeys[item.TreeNode.ID] = true;
				}			
			}

			// Put them into the appropriate available or included lists
			ArrayList availableArray = new ArrayList();
			ArrayList includedArray = new ArrayList();
            // Each call reads the sources afresh, so both lists get new node objects on every
            // load.
            List<SourcePathNode> list = SourcesNode.GetAllSourcePaths();
            SourcesNode rootNode = new SourcesNode();
            SourcesNode availRootNode=new SourcesNode();
            
            includedSourcePaths.SelectedTreeNode=rootNode;
            availableSourcePaths.SelectedTreeNode=availRootNode;
            foreach (SourcePathNode node in list)
			{
				if (includedKeys.ContainsKey(node.ID))
				{
                    includedArray.Add(node);
				}
				else 
				{
					availableArray.Add(node);
				}				
			}

			// show the lists
			availableSourcePaths.DataSource = availableArray;
			includedSourcePaths.DataSource = includedArray;
            // The cursor saved on entry is restored, so the wait cursor set by OnLoad survives
            // this call.
            Cursor.Current = oldCursor;
		}

		private void SourcePathsPanel_Load(object sender, System.EventArgs e)
		{		
		}

		private void availableSourcePaths_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		    // Associate is enabled only while something in the available list is selected.
		    btnAssociate.Enabled = availableSourcePaths.SelectedIndices.Count > 0;
		}

		private void btnAssociate_Click(object sender, System.EventArgs e)
		{
			if(availableSourcePaths.SelectedIndices.Count <= 0)
			{
				return;
			}

			// The first selected index is remembered so selection can move to the item that slides
			// into its place. Example: five items with indices 1 and 2 selected leave three items,
			// and index min(1, 2) = 1 is selected. If every item moved, Count - 1 is -1 and
			// nothing is selected.
			int newAvailableSelectedIndex = availableSourcePaths.SelectedIndices[0];	

			// move them to the other side
			ArrayList paths = new ArrayList();
			foreach(WinConsoleListViewItem item in availableSourcePaths.SelectedItems)
			{
                paths.Add(item.TreeNode as SourcePathNode);
            }

            foreach (SourcePathNode path in paths)
			{
                availableSourcePaths.RemoveItem(path);
            
                // The node's ListView is repointed to the list it is joining before it is added.
                path.ListView = this.includedSourcePaths;
				includedSourcePaths.AddItem(path);
			}
			
			// adjust available selected item appropriately
			newAvailableSelectedIndex  = Math.Min(newAvailableSelectedIndex, availableSourcePaths.Items.Count-1);
			if (newAvailableSelectedIndex  >= 0)
			{
				availableSourcePaths.Items[newAvailableSelectedIndex ].Selected = true;
			}
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			if(includedSourcePaths.SelectedIndices.Count <= 0)
			{
				return;
			}

			// Uses the same index-keeping steps as btnAssociate_Click, with the two lists swapped.
			int newIncludedSelectedIndex = includedSourcePaths.SelectedIndices[0];

            // move them to the other side
			ArrayList paths = new ArrayList();
			foreach(WinConsoleListViewItem item in includedSourcePaths.SelectedItems)
			{
                paths.Add(item.TreeNode as SourcePathNode);
			}

			foreach (SourcePathNode path in paths)
			{
                includedSourcePaths.RemoveItem(path);

                path.ListView = this.availableSourcePaths;
                availableSourcePaths.AddItem(path);
            }

            // adjust included selected item appropriately
            newIncludedSelectedIndex  = Math.Min(newIncludedSelectedIndex, includedSourcePaths.Items.Count-1);
			if (newIncludedSelectedIndex  >= 0)
			{
				includedSourcePaths.Items[newIncludedSelectedIndex ].Selected = true;
			}			
		}

		private void includedSourcePaths_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            btnRemove.Enabled = includedSourcePaths.SelectedIndices.Count > 0;
		}

		private void includedSourcePaths_DoubleClick(object sender, System.EventArgs e)
		{
			// A double-click reuses the button handler, which returns early when nothing is
			// selected.
			btnRemove_Click(sender, e);
		}

		private void availableSourcePaths_DoubleClick(object sender, System.EventArgs e)
		{
			btnAssociate_Click(sender, e);
		}


		private void buttonAddNew_Click(object sender, System.EventArgs e)
		{
            // Go returns null when the dialog is cancelled. A new source goes straight into the
            // included list, but the server's assignment to it takes effect only when OnOk
            // rebuilds SourcePaths.
            CyviVia.ManagementSuite.SoftwareDistribution.Business.FileReplSourcePath sourcePath = SourcePathForm2.Go( null);

            // only add it if the user clicked OK
            if (sourcePath != null)
            {
                SourcePathNode newNode = new SourcePathNode(sourcePath);
                this.includedSourcePaths.AddItem(newNode);
                this.includedSourcePaths.SelectItem(newNode, true);
            }
		}
	}
}
