/*
 * Lets the administrator choose which optional columns the portal's application and history lists
 * show, and in what order. OnLoad reads the shared data object from the panel manager and builds
 * two things: a tree whose Application and History branches hold the columns not yet shown, and
 * one ordered list box per branch holding the columns that are shown. Selecting a tree node
 * decides which list box is visible and becomes _currentListBox, which the Add, Remove, Up and
 * Down handlers all act on. OnOk writes each list's order back to the data object and marks every
 * column still in the tree as unselected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;

namespace ClientConfig
{
	/// <summary>
	/// Summary description for ApmPortalConfig.
	/// </summary>
	public class ApmPortalConfig : CustomClientCfgPanelObject
	{
		/// <summary>
		/// Entry for the two list boxes: the list shows the column's display text through ToString,
		/// while Tag keeps the column's numeric value so it can be saved or turned back into a tree
		/// node.
		/// </summary>
		private class ListItem
		{
			private int _tag = 0;
			private string _text = String.Empty;

			public ListItem( String text, int tag )
			{
				_text = text;
				_tag = tag;
			}

			public int Tag
			{
				get { return _tag; }
			}

			public override string ToString()
			{
				return _text;
			}
		}
		/// <summary>
		/// Tags for the structural tree nodes. They are negative so that AfterSelect can tell them
		/// apart from column nodes, whose tags it treats as columns when they are above zero.
		/// </summary>
		private enum NodeType : int { ROOT = -1, APP = -2, HISTORY = -3 };

		
		/// <summary>
		/// Holds whichever of _appListBox or _histListBox is visible. BuildPortalTree and the
		/// Enable methods set it, and every button handler and UpdateButtonsState read it, so it
		/// must be assigned before any list selection changes.
		/// </summary>
		private System.Windows.Forms.ListBox _currentListBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		
		private System.Windows.Forms.Label _columnConfigLabel;
		private System.Windows.Forms.TreeView _portalColTreeView;
		private System.Windows.Forms.Button _addButton;
		private System.Windows.Forms.Button _removeButton;
		private System.Windows.Forms.Label _availableColLabel;
		private System.Windows.Forms.Label _selectedColLabel;
		private System.Windows.Forms.Button _upButton;
		private System.Windows.Forms.Button _downButton;
		private System.Windows.Forms.ListBox _appListBox;
		private System.Windows.Forms.ListBox _histListBox;

		/// <summary>
		/// Wires the tree, list and button handlers here; the double-click handlers are wired
		/// inside InitializeComponent instead.
		/// </summary>
		public ApmPortalConfig()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_portalColTreeView.AfterSelect += new TreeViewEventHandler( _portalColTreeView_AfterSelect );
			_appListBox.SelectedIndexChanged += new EventHandler( ListBox_SelectedIndexChanged );
			_histListBox.SelectedIndexChanged += new EventHandler( ListBox_SelectedIndexChanged );
			_upButton.Click += new EventHandler( _upButton_Click );
			_downButton.Click += new EventHandler( _downButton_Click );
			_addButton.Click += new EventHandler( _addButton_Click );
			_removeButton.Click += new EventHandler( _removeButton_Click );

			// The panel is used only when the console is not limited to license inventory.
			UsePanel = !IsLicenseInventoryOnly();
			component = ComponentType.ApmPortalConfig;
		}
		
		/// <summary>
		/// Moves the selected column node from its tree branch into the matching list. This relies
		/// on Add being enabled only for column nodes, and on AfterSelect having already made that
		/// node's branch list the current one, so the branch chosen here agrees with the node's
		/// parent.
		/// </summary>
		private void _addButton_Click(object sender, System.EventArgs e)
		{
			if ( _currentListBox == _appListBox )
			{
				TreeNode node = _portalColTreeView.SelectedNode;
				
				ListItem newItem = new ListItem( node.Text, (int)node.Tag );
				// Appending and selecting the new item raises SelectedIndexChanged, which
				// refreshes the move and Remove buttons for it.
				_appListBox.SelectedIndex = _appListBox.Items.Add( newItem );
				
				// Remove the tree node from tree view
				_portalColTreeView.Nodes[0].Nodes[0].Nodes.Remove( node );
				
				_appListBox.Refresh();
				_portalColTreeView.Refresh();
			}
			else	// history list box is the current visible list box
			{
				TreeNode node = _portalColTreeView.SelectedNode;
				
				ListItem newItem = new ListItem( node.Text, (int)node.Tag );
				_histListBox.SelectedIndex = _histListBox.Items.Add( newItem );
				
				// Remove the tree node from tree view
				_portalColTreeView.Nodes[0].Nodes[1].Nodes.Remove( node );
				
				_histListBox.Refresh();
				_portalColTreeView.Refresh();
			}
		}

		/// <summary>
		/// Reverses Add: the selected list item becomes a new node appended at the end of its tree
		/// branch, so a column that goes out and comes back ends up in a different tree position
		/// than it had at load. Nothing happens when no item is selected.
		/// </summary>
		private void _removeButton_Click(object sender, System.EventArgs e)
		{
			if ( _currentListBox == _appListBox )
			{
				ListItem item = (ListItem)_appListBox.SelectedItem;
				
				if ( item == null )
				{
					return;
				}

				// Copying the int tag keeps the node recognisable as a column in AfterSelect and
				// lets the save loops cast it back to a column value.
				TreeNode node = new TreeNode( item.ToString() );
				node.Tag = item.Tag;
				
				_appListBox.Items.Remove( item );
				
				// Add the tree node to tree view
				_portalColTreeView.Nodes[0].Nodes[0].Nodes.Add( node );
				
				_appListBox.Refresh();
				
				_portalColTreeView.Nodes[0].Nodes[0].Expand();
				_portalColTreeView.Refresh();
			}
			else	// history list box is the current visible list box
			{
				ListItem item = (ListItem)_histListBox.SelectedItem;
				
				if ( item == null )
				{
					return;
				}

				TreeNode node = new TreeNode( item.ToString() );
				node.Tag = item.Tag;
				
				_histListBox.Items.Remove( item );
				
				// Add the tree node to tree view
				_portalColTreeView.Nodes[0].Nodes[1].Nodes.Add( node );
				
				_histListBox.Refresh();
				
				_portalColTreeView.Nodes[0].Nodes[1].Expand();
				_portalColTreeView.Refresh();
			}
		}

		/// <summary>
		/// Swaps the selected item with the one below it and keeps it selected. The last item
		/// cannot go lower, and UpdateButtonsState disables this button at index 0 so the first
		/// column keeps its place.
		/// </summary>
		private void _downButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _currentListBox.SelectedIndex;
			
			if ( selectedIndex == _currentListBox.Items.Count - 1 )
			{
				return;
			}

			ListItem currentItem = (ListItem)_currentListBox.SelectedItem;
			ListItem theItemBelow = (ListItem)_currentListBox.Items[selectedIndex+1];
			
			_currentListBox.Items[selectedIndex+1] = currentItem;
			_currentListBox.Items[selectedIndex] = theItemBelow;
			
			// Reselecting raises SelectedIndexChanged, so the button states follow the item to its
			// new position.
			_currentListBox.SelectedIndex = selectedIndex + 1;
		}

		/// <summary>
		/// Swaps the selected item with the one above it. Index 1 is refused so that nothing is
		/// swapped into index 0, the first column, which the save methods skip.
		/// </summary>
		private void _upButton_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = _currentListBox.SelectedIndex;
			
			// The name cannot be moved
			if ( selectedIndex == 1 )
			{
				return;
			}
			
			ListItem currentItem = (ListItem)_currentListBox.SelectedItem;
			ListItem theItemAbove = (ListItem)_currentListBox.Items[selectedIndex-1];
			
			_currentListBox.Items[selectedIndex-1] = currentItem;
			_currentListBox.Items[selectedIndex] = theItemAbove;
			
			_currentListBox.SelectedIndex = selectedIndex - 1;
		}
		
		/// <summary>
		/// Remove is allowed only for a selected item whose column the data object reports as
		/// optional; with no selection it stays off.
		/// </summary>
		private bool CheckEnableRemoveButton()
		{
			ListItem item = (ListItem)_currentListBox.SelectedItem;
		
			if ( item == null )
			{
				return false;
			}
			
			return ApmPortalConfigDataObject.IsOptionalCol( (ApmPortalConfigDataObject.AppHistCols)item.Tag );
		}
		
		/// <summary>
		/// Sets Up and Down from the selected position. For example, with four items: index 0
		/// disables both, index 1 allows only Down, index 3 allows only Up, and index 2 allows
		/// both. With a single item, index 0 matches first and both stay off.
		/// </summary>
		private void UpdateButtonsState()
		{
			int currentSelectedIndex = _currentListBox.SelectedIndex;
			
			if ( currentSelectedIndex <= 0 )
			{
				_upButton.Enabled = false;
				_downButton.Enabled = false;
			}
			else if ( currentSelectedIndex == 1 )	// Name list item can't be moved
			{
				_upButton.Enabled = false;
				_downButton.Enabled = true;
			}
			else if ( currentSelectedIndex == _currentListBox.Items.Count-1 )
			{
				_upButton.Enabled = true;
				_downButton.Enabled = false;
			}
			else
			{
				_upButton.Enabled = true;
				_downButton.Enabled = true;
			}

			// Update the Remove button's State
			_removeButton.Enabled = CheckEnableRemoveButton();
		}
		
		private void ListBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtonsState();
		}

		/// <summary>
		/// The heading is the display-order text followed by the branch name, taken from the same
		/// resource keys as the tree's Application and History nodes.
		/// </summary>
		private void DisplayListLabel( bool bForApp )
		{
			ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
			
			_selectedColLabel.Text = sl.GetString("ApmPortal.DisplayOrderLabel");
			if ( bForApp )
			{
				_selectedColLabel.Text += sl.GetString("ApmPortal.AppTreeApplicationNodeText");
			}
			else
			{
				_selectedColLabel.Text += sl.GetString("ApmPortal.AppTreeHistoryNodeText");
			}
			_selectedColLabel.Refresh();
		}

		/// <summary>
		/// Shows the application list, makes it current, and refreshes the heading and buttons for
		/// its selection; EnableHistListBox does the same for history.
		/// </summary>
		private void EnableAppListBox()
		{
			_appListBox.Visible = true;
			_histListBox.Visible = false;
			_currentListBox = _appListBox;
			DisplayListLabel( true );
			_appListBox.Refresh();
			UpdateButtonsState();
		}
		
		private void EnableHistListBox()
		{
			_appListBox.Visible = false;
			_histListBox.Visible = true;
			_currentListBox = _histListBox;
			DisplayListLabel( false );
			_histListBox.Refresh();
			UpdateButtonsState();
		}
		
		/// <summary>
		/// Tags at or below zero mark the root and branch nodes, which cannot be added. A branch
		/// shows its own list, while the root leaves the current list as it is. A column node
		/// enables Add and shows the list of its parent branch.
		/// </summary>
		private void _portalColTreeView_AfterSelect(object sender, TreeViewEventArgs e)
		{
			TreeNode node = _portalColTreeView.SelectedNode;
			
			if ( (int)node.Tag <= 0 )
			{
				_addButton.Enabled = false;
				
				if ( (NodeType)node.Tag == NodeType.HISTORY )
				{
					EnableHistListBox();
				}
				else if ( (NodeType)node.Tag == NodeType.APP )
				{
					EnableAppListBox();
				}
			}
			else
			{
				_addButton.Enabled = true;
				
				if ( (NodeType)node.Parent.Tag == NodeType.APP )
				{
					EnableAppListBox();
				}
				else
				{
					EnableHistListBox();
				}
			}
		}

		/// <summary>
		/// Adds a node for col under the branch only when the data object does not already show
		/// that column in the branch's list, so a shown column does not also appear in the tree.
		/// </summary>
		private void AddChildNode( TreeNode parentNode, ApmPortalConfigDataObject dataObj, String resrcId, ApmPortalConfigDataObject.AppHistCols col )
		{
			ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
			TreeNode childNode = null;
			bool colSelected = false;
			
			if ( (NodeType)parentNode.Tag == NodeType.APP )
			{
				colSelected = dataObj.IsAppColSelected( col );
			}
			else
			{
				colSelected = dataObj.IsHistColSelected( col );
			}
			
			if ( !colSelected )
			{
				childNode = new TreeNode( sl.GetString(resrcId) );
				childNode.Tag = col;
				parentNode.Nodes.Add( childNode );
			}
		}

		/// <summary>
		/// Offers the six optional columns under one branch, in this fixed order; the branch tag
		/// picks which selection set AddChildNode checks.
		/// </summary>
		private void BuildUnselectedOptionColSubtree( TreeNode parentNode, ApmPortalConfigDataObject dataObj )
		{
			AddChildNode( parentNode, dataObj, "ApmPortal.ColSize", ApmPortalConfigDataObject.AppHistCols.Size );
			AddChildNode( parentNode, dataObj, "ApmPortal.ColType", ApmPortalConfigDataObject.AppHistCols.Type );
			AddChildNode( parentNode, dataObj, "ApmPortal.ColLastRun", ApmPortalConfigDataObject.AppHistCols.LastRun );
			AddChildNode( parentNode, dataObj, "ApmPortal.ColDesc", ApmPortalConfigDataObject.AppHistCols.Desc );
			AddChildNode( parentNode, dataObj, "ApmPortal.ColGroup", ApmPortalConfigDataObject.AppHistCols.Group );
			AddChildNode( parentNode, dataObj, "ApmPortal.ColStatus", ApmPortalConfigDataObject.AppHistCols.Status );
		}

		/// <summary>
		/// Maps a column to the resource key of its display name; values that match no case yield
		/// an empty key. HistColToResourceId gives the same keys for the history list.
		/// </summary>
		private string AppColToResourceId( ApmPortalConfigDataObject.AppHistCols col )
		{
			string tmpResrcId = "ApmPortal.";
			
			switch ( col )
			{
				case ApmPortalConfigDataObject.AppHistCols.Name:
				{
					String resrcId = tmpResrcId + "ColName";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Desc:
				{
					String resrcId = tmpResrcId + "ColDesc";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Group:
				{
					String resrcId = tmpResrcId + "ColGroup";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Status:
				{
					String resrcId = tmpResrcId + "ColStatus";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Size:
				{
					String resrcId = tmpResrcId + "ColSize";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Type:
				{
					String resrcId = tmpResrcId + "ColType";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.LastRun:
				{
					String resrcId = tmpResrcId + "ColLastRun";
					return resrcId;
				}
			}
			return string.Empty;
		}
		
		private string HistColToResourceId( ApmPortalConfigDataObject.AppHistCols col )
		{
			string tmpResrcId = "ApmPortal.";
			
			switch ( col )
			{
				case ApmPortalConfigDataObject.AppHistCols.Name:
				{
					String resrcId = tmpResrcId + "ColName";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Desc:
				{
					String resrcId = tmpResrcId + "ColDesc";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Type:
				{
					String resrcId = tmpResrcId + "ColType";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Group:
				{
					String resrcId = tmpResrcId + "ColGroup";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Status:
				{
					String resrcId = tmpResrcId + "ColStatus";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.LastRun:
				{
					String resrcId = tmpResrcId + "ColLastRun";
					return resrcId;
				}

				case ApmPortalConfigDataObject.AppHistCols.Size:
				{
					String resrcId = tmpResrcId + "ColSize";
					return resrcId;
				}
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Fills the application list in saved order. Orders run from 1 to NumAppCols, and any
		/// order for which GetAppColByOrder returns -1 is skipped, so list positions close up over
		/// gaps. For example, columns at orders 1 and 3 with order 2 returning -1 land at list
		/// indexes 0 and 1.
		/// </summary>
		private void BuildAvailableAppList( ApmPortalConfigDataObject dataObj )
		{
			ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
			ListItem item = null;
			
			for ( int iter = 1; iter <= dataObj.NumAppCols; iter++ )
			{
				ApmPortalConfigDataObject.AppHistCols col = dataObj.GetAppColByOrder(iter);
				
				if ( (int)col != -1 )
				{
					String itemStr = sl.GetString( AppColToResourceId(col) );

					item = new ListItem( itemStr, (int)col );
					_appListBox.Items.Add( item );
				}
			}
			// Setting SelectedIndex raises SelectedIndexChanged, which runs UpdateButtonsState on
			// _currentListBox.
			_appListBox.SelectedIndex = 0;
			_appListBox.SelectionMode = SelectionMode.One;
		}

		private void BuildHistoryList( ApmPortalConfigDataObject dataObj )
		{
			ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
			ListItem item = null;
			
			for ( int iter = 1; iter <= dataObj.NumHisCols; iter++ )
			{
				ApmPortalConfigDataObject.AppHistCols col = dataObj.GetHistColByOrder(iter);
				
				if ( (int)col != -1 )
				{
					String itemStr = sl.GetString( HistColToResourceId(col) );

					item = new ListItem( itemStr, (int)col );
					_histListBox.Items.Add( item );
				}
			}
			_histListBox.SelectedIndex = 0;
			_histListBox.SelectionMode = SelectionMode.One;
		}
		
		/// <summary>
		/// Builds the root with Application and History branches, fills each branch with the
		/// columns not yet shown, fills both lists, and starts with the application list visible.
		/// </summary>
		private void BuildPortalTree( ApmPortalConfigDataObject dataObj )
		{
			ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
			TreeNode rootNode = new TreeNode( sl.GetString("ApmPortal.TreeRootText") );
			rootNode.Tag = NodeType.ROOT;
			
			rootNode.Nodes.Add( new TreeNode( sl.GetString("ApmPortal.AppTreeApplicationNodeText") ) );
			rootNode.Nodes[0].Tag = NodeType.APP;
			BuildUnselectedOptionColSubtree( rootNode.Nodes[0], dataObj );
			
			rootNode.Nodes.Add( new TreeNode( sl.GetString("ApmPortal.AppTreeHistoryNodeText") ) );
			rootNode.Nodes[1].Tag = NodeType.HISTORY;
			BuildUnselectedOptionColSubtree( rootNode.Nodes[1], dataObj );
			
			// Must come before the list builders, because their initial selection triggers
			// UpdateButtonsState through this field.
			_currentListBox = _appListBox;
			BuildAvailableAppList( dataObj );
			BuildHistoryList( dataObj );
			_appListBox.Visible = true;
			_histListBox.Visible = false;
			
			_portalColTreeView.Nodes.Add( rootNode );
			// Selecting the Application branch raises AfterSelect, which shows the application
			// list. Turning HideSelection off keeps the highlight when the tree loses focus.
			_portalColTreeView.SelectedNode = rootNode.Nodes[0];
			_portalColTreeView.HideSelection = false;
			_portalColTreeView.ExpandAll();
			
			// Both buttons are left disabled after the events above. Add turns on once a column
			// node is picked, and Remove once an optional list item is selected.
			_addButton.Enabled = false;
			_removeButton.Enabled = false;
		}
		
		/// <summary>
		/// Saves positions from the application list, where the item at index i gets order i + 1.
		/// Since the first column is skipped at order 1, a list of first column, Size, Type saves
		/// Size as 2 and Type as 3. Every column left in the Application branch is then saved with
		/// -1, the value the load loop skips.
		/// </summary>
		private void SaveAppColOrders( ApmPortalConfigDataObject dataObj )
		{
			// The first column is always name, skip it
			for ( int i = 1; i < _appListBox.Items.Count; i++ )
			{
				ListItem item = (ListItem)_appListBox.Items[i];
				
				dataObj.SaveAvailableAppColOrder( (ApmPortalConfigDataObject.AppHistCols)item.Tag, i+1 );
			}

			for ( int i = 0; i < _portalColTreeView.Nodes[0].Nodes[0].Nodes.Count; i++ )
			{
				dataObj.SaveAvailableAppColOrder( (ApmPortalConfigDataObject.AppHistCols)_portalColTreeView.Nodes[0].Nodes[0].Nodes[i].Tag, -1 );
			}
		}
		
		/// <summary>
		/// Follows the same scheme as SaveAppColOrders, using the history list and the History
		/// branch.
		/// </summary>
		private void SaveHistColOrders( ApmPortalConfigDataObject dataObj )
		{
			// The first column is always name, skip it
			for ( int i = 1; i < _histListBox.Items.Count; i++ )
			{
				ListItem item = (ListItem)_histListBox.Items[i];
				
				dataObj.SaveHistoryColOrder( (ApmPortalConfigDataObject.AppHistCols)item.Tag, i+1 );
			}

			for ( int i = 0; i < _portalColTreeView.Nodes[0].Nodes[1].Nodes.Count; i++ )
			{
				dataObj.SaveHistoryColOrder( (ApmPortalConfigDataObject.AppHistCols)_portalColTreeView.Nodes[0].Nodes[1].Nodes[i].Tag, -1 );
			}
		}
		
		/// <summary>
		/// Saves application orders, then history orders, into the panel manager's shared data
		/// object. Any exception is written with its stack trace to the rolling log, and false is
		/// returned.
		/// </summary>
		public override bool OnOk()
		{
			try
			{
				ApmPortalConfigDataObject dataObj = ((ClientCfgPanelManager)PanelManager).apmPortalConfigDataObject;
				
				SaveAppColOrders( dataObj );
				SaveHistColOrders( dataObj );
				
				return true;
			}
			catch( Exception err )
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log( err.Message );
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log( err.StackTrace );
				return false;
			}
		}

		/// <summary>
		/// Without a panel manager there is no data object, so loading fails at once. Otherwise it
		/// builds the tree and lists, and logs errors and returns false the same way OnOk does.
		/// </summary>
		public override bool OnLoad()
		{
			if ( PanelManager == null )
			{
				return false;
			}
			
			try
			{
				ApmPortalConfigDataObject dataObj = ((ClientCfgPanelManager)PanelManager).apmPortalConfigDataObject;
				BuildPortalTree( dataObj );

				return true;
			}
			catch( Exception err )
			{
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log( err.Message );
				CyviVia.ManagementSuite.Diagnostics.RollingLog.Log( err.StackTrace );
				return false;
			}
		}
		
		public override HelpIDs HelpID
		{
			get
			{
				return HelpIDs.ApmPortalHelpID;
			}
		}
		
		public override string TreeNodeName
		{
			get
			{
				ResourceManager sl = new ResourceManager( "ClientConfig.Resource1", Assembly.GetExecutingAssembly() );
				return sl.GetString( "ApmPortal.TreeRootText" );
			}
		}
		
		public override bool ShouldEnableControl()
		{
			return false;
		}
		
		/// <summary>
		/// Double-click acts as a shortcut only while the matching button is enabled, so it follows
		/// the same rules; the two list handlers below do the same for Remove.
		/// </summary>
		private void _portalColTreeView_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			if ( _addButton.Enabled )
				_addButton_Click( null, null );
		}

		private void _histListBox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( _removeButton.Enabled )
				_removeButton_Click( null, null );
		}

		private void _appListBox_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( _removeButton.Enabled )
				_removeButton_Click( null, null );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApmPortalConfig));
			this._columnConfigLabel = new System.Windows.Forms.Label();
			this._portalColTreeView = new System.Windows.Forms.TreeView();
			this._addButton = new System.Windows.Forms.Button();
			this._removeButton = new System.Windows.Forms.Button();
			this._availableColLabel = new System.Windows.Forms.Label();
			this._selectedColLabel = new System.Windows.Forms.Label();
			this._upButton = new System.Windows.Forms.Button();
			this._downButton = new System.Windows.Forms.Button();
			this._appListBox = new System.Windows.Forms.ListBox();
			this._histListBox = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// _columnConfigLabel
			// 
			resources.ApplyResources(this._columnConfigLabel, "_columnConfigLabel");
			this._columnConfigLabel.Name = "_columnConfigLabel";
			// 
			// _portalColTreeView
			// 
			resources.ApplyResources(this._portalColTreeView, "_portalColTreeView");
			this._portalColTreeView.Name = "_portalColTreeView";
			this._portalColTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this._portalColTreeView_NodeMouseDoubleClick);
			// 
			// _addButton
			// 
			resources.ApplyResources(this._addButton, "_addButton");
			this._addButton.Name = "_addButton";
			this._addButton.UseVisualStyleBackColor = true;
			// 
			// _removeButton
			// 
			resources.ApplyResources(this._removeButton, "_removeButton");
			this._removeButton.Name = "_removeButton";
			this._removeButton.UseVisualStyleBackColor = true;
			// 
			// _availableColLabel
			// 
			resources.ApplyResources(this._availableColLabel, "_availableColLabel");
			this._availableColLabel.Name = "_availableColLabel";
			// 
			// _selectedColLabel
			// 
			resources.ApplyResources(this._selectedColLabel, "_selectedColLabel");
			this._selectedColLabel.Name = "_selectedColLabel";
			// 
			// _upButton
			// 
			resources.ApplyResources(this._upButton, "_upButton");
			this._upButton.Name = "_upButton";
			this._upButton.UseVisualStyleBackColor = true;
			// 
			// _downButton
			// 
			resources.ApplyResources(this._downButton, "_downButton");
			this._downButton.Name = "_downButton";
			this._downButton.UseVisualStyleBackColor = true;
			// 
			// _appListBox
			// 
			this._appListBox.FormattingEnabled = true;
			resources.ApplyResources(this._appListBox, "_appListBox");
			this._appListBox.Name = "_appListBox";
			this._appListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._appListBox_MouseDoubleClick);
			// 
			// _histListBox
			// 
			this._histListBox.FormattingEnabled = true;
			resources.ApplyResources(this._histListBox, "_histListBox");
			this._histListBox.Name = "_histListBox";
			this._histListBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this._histListBox_MouseDoubleClick);
			// 
			// ApmPortalConfig
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._downButton);
			this.Controls.Add(this._upButton);
			this.Controls.Add(this._selectedColLabel);
			this.Controls.Add(this._availableColLabel);
			this.Controls.Add(this._removeButton);
			this.Controls.Add(this._addButton);
			this.Controls.Add(this._portalColTreeView);
			this.Controls.Add(this._columnConfigLabel);
			this.Controls.Add(this._histListBox);
			this.Controls.Add(this._appListBox);
			this.Name = "ApmPortalConfig";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
