/*
 * Hosts a set of settings panels. Each panel is registered once in a dictionary keyed by its ID
 * and added, hidden, to the right-hand grid, while the tree on the left gets one node per usable
 * panel with that ID in the node's Tag. Picking a node shows its panel and hides the one shown
 * before, which is tracked by ID. SelectPanel searches the tree for a panel's node and expands its
 * ancestors. OK, Cancel, Closed and Help go to an optional PanelManager with the whole dictionary,
 * or else straight to the panels.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using CyviVia.ManagementSuite.Controls;
using Telerik.Windows.Controls;

namespace CyviVia.ManagementSuite.Controls
{
    public partial class LDPropertySheet : UserControl
    {
        /// <summary>
        /// Registry of every loaded panel by ID; tree node Tags and _previousSelectedNode are both
        /// keys into it.
        /// </summary>
        private Dictionary<string, PanelObject> _dictionary = new Dictionary<string, PanelObject>();
        /// <summary>
        /// ID of the panel now shown; empty until the first selection, which means there is no
        /// panel to hide.
        /// </summary>
        private String _previousSelectedNode = "";
        protected string _restrictions;
        /// <summary>
        /// Optional handler; when set, onOk, onCancel and onClosed hand it the dictionary instead
        /// of calling the panels themselves.
        /// </summary>
        private PanelManager _panelManager;

        public LDPropertySheet()
        {
            InitializeComponent();
            _previousSelectedNode = string.Empty;
        }

        public PanelManager panelManager
        {
            get { return _panelManager; }
            set { _panelManager = value; }
        }

        /// <summary>
        /// Empties the tree and the registry, so a later LoadPanels call registers panels from
        /// scratch.
        /// </summary>
        public void UnloadPanels()
        {
            _treeview.Items.Clear();
            if (_dictionary != null)
            {
                foreach (PanelObject pnlObject in _dictionary.Values)
                {
                    _panelPresenter.Children.Remove(pnlObject);
                }
                _dictionary.Clear();
            }
            _previousSelectedNode = string.Empty;
        }
        /// <summary>
        /// Builds the tree recursively: a null parent puts nodes at the top level, otherwise under
        /// parent. A panel's children are loaded only when the panel itself is usable, so a skipped
        /// panel leaves out its whole subtree.
        /// </summary>
        public void LoadPanels( RadTreeViewItem parent,List<PanelObject> panelList)
        {
            if (panelList == null || panelList.Count == 0)
            {
                return;
            }

            PanelObject panelOject = null;
            RadTreeViewItem tItem;

            foreach (PanelObject o in panelList)
            {
                // Every non-null panel is registered, even one that gets no node because UsePanel
                // is false.
                panelOject = loadPanelObject(o);

                if (panelOject != null && panelOject.UsePanel )
                {
                    tItem = new RadTreeViewItem();
                    tItem.Header = panelOject.TreeViewItemName;

                    if (tItem != null)
                    {
                        // The Tag holds the ID, which the selection handler uses as the dictionary
                        // key.
                        tItem.Tag = o.ID;

                        addTreeNode(parent, tItem, panelOject.TreeViewItemName);


                        // Keeps a reference to the panel's node; for a repeated ID this is
                        // overwritten with the newest node.
                        panelOject.TreeViewItem = tItem;

                        if (o.ChildPanels != null && o.ChildPanels.Count > 0)
                        {
                            LoadPanels(tItem, o.ChildPanels);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the ID is already registered, the first instance is returned and the object passed in
        /// is never added to the grid. Otherwise the new panel is hidden, added to the presenter
        /// grid and recorded under its ID.
        /// </summary>
        public PanelObject loadPanelObject(PanelObject pnlObject)
        {


            if (pnlObject == null)
            {
                return null;
            }

            if (_dictionary.ContainsKey(pnlObject.ID))
            {
                PanelObject panelOject = _dictionary[pnlObject.ID];

                return panelOject;
            }


            // Hidden first because all panels share one grid cell and only the selected one should
            // show.
            pnlObject.HidePanel();
            _panelPresenter.Children.Add(pnlObject);
            _dictionary.Add(pnlObject.ID, pnlObject);

            return pnlObject;
        }

        public void addTreeNode( RadTreeViewItem parent,RadTreeViewItem node, string name)
        {
            if (parent == null)
            {
                _treeview.Items.Add(node);
            }
            else
            {
                parent.Items.Add(node);
            }
        }

   

        private void _treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (_treeview.SelectedItem != null)
            {
                TreeViewItem tn = (TreeViewItem)_treeview.SelectedItem;
                PanelObject pnlObject = _dictionary[(string)tn.Tag];

                if (pnlObject != null)
                {
                    pnlObject.ShowPanel();

                    if (_previousSelectedNode != string.Empty)
                    {
                        pnlObject = _dictionary[_previousSelectedNode];
                        if (pnlObject != null) pnlObject.HidePanel();
                    }
                    _previousSelectedNode = (string)tn.Tag; //hang onto the current node assuming that we want to view this panel
                }
            }
        }

        /// <summary>
        /// Shows the new node's panel before hiding the previous one. The equality check stops a
        /// panel from being hidden right after it is shown when the same node is reported again.
        /// Example: moving from node "a" to "b" shows b, hides a and stores "b".
        /// </summary>
        private void _treeview_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (_treeview.SelectedItem != null)
            {
                RadTreeViewItem tn = (RadTreeViewItem)_treeview.SelectedItem;
                PanelObject pnlObject = _dictionary[(string)tn.Tag];

                if (pnlObject != null)
                {
                    pnlObject.ShowPanel();

                    if (_previousSelectedNode != string.Empty && _previousSelectedNode != (string)tn.Tag)
                    {
                        pnlObject = _dictionary[_previousSelectedNode];
                        if (pnlObject != null) pnlObject.HidePanel();
                    }
                    _previousSelectedNode = (string)tn.Tag; //hang onto the current node assuming that we want to view this panel
                }
            }
        }

        /// <summary>
        /// Selecting the first top-level node raises SelectionChanged, which shows its panel, so
        /// the sheet opens with that panel visible.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {


            if (_treeview.Items.Count > 0)
            {
                RadTreeViewItem tn;

                tn = (RadTreeViewItem)_treeview.Items[0];
                tn.IsSelected = true;
            }



        }

        /// <summary>
        /// Matches on the tree label and selects the first match in dictionary order. Errors are
        /// swallowed, and an unknown name does nothing.
        /// </summary>
        public void SelectPanelByName(string panelName)
        {
            try
            {
                foreach (PanelObject pnlObject in _dictionary.Values)
                {
                    if (pnlObject.TreeViewItemName == panelName)
                    {
                        SelectPanel(pnlObject);
                        break;
                    }
                }
            }
            catch{}
        }

        /// <summary>
        /// Finds the dictionary key by reference equality, locates the node with that Tag, then
        /// selects and expands it. It then walks up the Parent chain expanding each ancestor so the
        /// selection is visible. The walk stops at the RadTreeView, whose layout is refreshed, or
        /// at any other kind of parent. Any exception is swallowed.
        /// </summary>
        public void SelectPanel(PanelObject panel)
        {
            try
            {
                foreach (string panelKey in _dictionary.Keys)
                {
                    if (panel == _dictionary[panelKey])
                    {
                        RadTreeViewItem selectedNode = GetNodeByConditions(panelKey);

                        if (selectedNode == null)
                        {
                            break;
                        }

                        selectedNode.IsSelected = true;
                        selectedNode.IsExpanded = true;

                        bool done = false;
                        RadTreeViewItem parentNode = selectedNode;
                        while (!done)
                        {
                            if (parentNode.Parent is RadTreeViewItem)
                            {
                                parentNode = (RadTreeViewItem)parentNode.Parent;
                                parentNode.IsExpanded = true;
                            }
                            else if (parentNode.Parent is RadTreeView)
                            {
                                RadTreeView rtv = (RadTreeView)parentNode.Parent;

                                if (rtv != null)
                                {
                                    rtv.UpdateLayout();

                                }
                                done = true;
                            }
                            else
                            {
                                done = true;
                            }
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Checks the first top-level node, then searches depth-first from it. Returns null on an
        /// empty tree or on any exception.
        /// </summary>
        private RadTreeViewItem GetNodeByConditions(string filter)
        {
            try
            {
                RadTreeViewItem root = GetRootNode();
                if (root == null)
                {
                    return null;
                }

                if ((string)root.Tag == filter)
                {
                    return root;
                }

                return GetNodeByConditions(root, filter);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Depth-first search: the first child and its subtree are tried before the next sibling,
        /// and recursing into each sibling walks the rest of that level. Example: with top-level A
        /// (children A1, A2) and B, the order after A is A1, A2, B.
        /// </summary>
        private RadTreeViewItem GetNodeByConditions(RadTreeViewItem tn, string filter)
        {
            if (tn.HasItems)
            {
                RadTreeViewItem tnChild = (RadTreeViewItem)tn.Items[0];
                if (tnChild != null)
                {
                    if ((string)tnChild.Tag == filter)
                    {
                        return tnChild;
                    }

                    RadTreeViewItem tnRes = GetNodeByConditions(tnChild, filter);

                    if (tnRes != null)
                    {
                        return tnRes;
                    }
                }
            }

            RadTreeViewItem tnNext = tn.NextSiblingItem;
            if (tnNext != null)
            {
                if ((string)tnNext.Tag == filter)
                {
                    return tnNext;
                }

                RadTreeViewItem tnRes = GetNodeByConditions(tnNext, filter);
                if (tnRes != null)
                {
                    return tnRes;
                }
            }

            return null;
        }

        /// <summary>
        /// Starts at the first top-level item and climbs ParentItem until it is null; for a
        /// top-level item that is the item itself.
        /// </summary>
        private RadTreeViewItem GetRootNode()
        {
            RadTreeViewItem tn;
            try
            {
                if (_treeview.Items.Count == 0)
                {
                    return null;
                }

                tn = (RadTreeViewItem)_treeview.Items[0];
                while (true)
                {
                    if (tn.ParentItem == null)
                    {
                        return tn;
                    }

                    tn = tn.ParentItem;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Without a manager, every panel's Ok is called, because &amp;= does not short-circuit.
        /// The sheet collapses only when all of them return true. Example: results true, false,
        /// true give false, so the sheet stays open.
        /// </summary>
        public bool onOk()
        {
            bool ret = true;

            if (_panelManager != null)
            {
                ret = _panelManager.OnOk(_dictionary);
            }
            else
            {
                foreach (PanelObject pnlObject in _dictionary.Values)
                {
                    ret &= pnlObject.Ok();
                }
            }

            if (ret)
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }
            
            return ret;
        }

        /// <summary>
        /// Without a manager no panel is consulted, so the result stays true and the sheet
        /// collapses.
        /// </summary>
        public bool onCancel()
        {
            bool ret = true;

            if (_panelManager != null)
            {
                ret = _panelManager.OnCancel(_dictionary);
            }

            if (ret)
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }

            return ret;
        }

        /// <summary>
        /// Notifies the manager, or else every registered panel including those without a tree
        /// node, that the sheet has closed. Visibility is left unchanged.
        /// </summary>
        public void onClosed()
        {
            if (_panelManager != null)
            {
                _panelManager.OnClosed(_dictionary);
            }
            else
            {
                foreach (PanelObject pnlObject in _dictionary.Values)
                {
                    pnlObject.OnClosed();
                }
            }
        }

        /// <summary>
        /// Sends Help to the panel last shown by the selection handler.
        /// </summary>
        public void onHelp()
        {

            PanelObject pnlObject;

            if (_dictionary.TryGetValue(_previousSelectedNode, out pnlObject) && pnlObject != null)
            {
                pnlObject.Help();
            }
        }
    }
}
