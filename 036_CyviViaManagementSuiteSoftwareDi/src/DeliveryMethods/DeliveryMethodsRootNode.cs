/*
 * Builds and drives the delivery-method branch of the console tree, grouping methods under the
 * user's own group, one group per team, a public group and an all group. OnShowTreeNodes creates
 * these groups, adds them in a fixed order and refreshes them. The selection methods then walk
 * that tree, either by a fully qualified path or by matching the owner ID against each group's
 * ConsoleUserId. They select a tree node and then highlight the matching items in that node's list
 * view. A static reference to the most recently constructed root lets RootNode and RefreshAll
 * reach the branch without an instance.
 */
using System;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	/// <summary>
	/// Summary description for DeliveryMethodsRootNode.
	/// </summary>
	public class DeliveryMethodsRootNode : TreeListNode
	{
		/// <summary>
		/// Returns the most recently constructed instance, or null until a constructor has run.
		/// </summary>
		public static DeliveryMethodsRootNode RootNode
		{
			get
			{
				return _rootNode;
			}
		}

		protected FilteredDeliveryMethodsGroup MyPackagesGroup
		{
			get
			{
				return _myPackages;
			}
			set
			{
				_myPackages = value;
			}
		}

		protected FilteredDeliveryMethodsGroup PublicPackagesGroup
		{
			get
			{
				return _publicPackages;
			}
			set
			{
				_publicPackages = value;
			}
		}

		/// <summary>
		/// Storing the instance in the static field is what RootNode and RefreshAll rely on; each
		/// new root replaces the previous one.
		/// </summary>
		public DeliveryMethodsRootNode(string name) : base(name, 0, 0)
		{
			// Set the reference
			_rootNode = this;
		}

		/// <summary>
		/// Selects a method. Expects that the nodes have already been created for the root node.
		/// </summary>
		public void SelectFullyQualifiedDeliveryMethod(string fullyQualifiedPath, DeliveryMethod method)
		{
			// The path is looked up on the static root, which may not be this instance. If the
			// lookup yields null, the tree selection is cleared and the list step below does
			// nothing.
			this.SelectAndExpandTreeNode(_rootNode.FindFullyQualifiedChild(fullyQualifiedPath, true));
			this.SelectMethodFromListView(method);
		}

		/// <summary>
		/// Selects an item from the tree and expands it.
		/// </summary>
		/// <param name="treeListNode">Node to select in the rootNode's child's tree</param>
		private void SelectAndExpandTreeNode(TreeListNode treeListNode)
		{
			// Assigning null clears the selection, which the null check below depends on.
			base.TreeView.SelectedNode = treeListNode;

			if (this.TreeView.SelectedNode != null)
			{
				this.TreeView.SelectedNode.EnsureVisible();
				this.TreeView.SelectedNode.Expand();
			}
		}

		/// <summary>
		/// Selects the items matching the method's name in the currently displayed list. ASSUMPTIONS: This
		/// function assumes that the TreeView selection contains the currently displayed
		/// list.
		/// </summary>
		/// <param name="method">DeliveryMethod </param>
		private void SelectMethodFromListView(DeliveryMethod method)
		{
			if(this.TreeView.SelectedNode == null)
				return;
			// Every item whose text equals the method name is selected, so duplicate names all end
			// up selected; the last match takes focus and is scrolled into view.
			foreach(ListViewItem item in ((TreeListNode)this.TreeView.SelectedNode).ListView.Items)
			{
				if(method.Name != item.Text)
					continue;
				item.Selected = true;
				item.Focused = true;
				item.EnsureVisible();
			}
		}

		/// <summary>
		/// Finds the delivery method group that corresponds to the input method.
		/// </summary>
		private DeliveryMethodGroup FindDeliveryMethodGroupByType(DELIVERY_METHODS type, FilteredDeliveryMethodsGroup parentNode)
		{
			// A null parent, as when SelectDeliveryMethod finds no matching group, yields null,
			// which then clears the tree selection.
			if(parentNode == null)
				return null;
			DeliveryMethodGroup child;

			// Only direct children are searched, and the first one whose Type matches is returned.
			foreach(DeliveryMethodGroup node in parentNode.Nodes)
			{
				if(type != node.Type)
					continue;
				child = node;
				return child;
			}
			return null;
		}

		private FilteredDeliveryMethodsGroup FindUserPackageGroup(int userId)
		{
			if(AllPackagesGroup == null)
				return null;
			return AllPackagesGroup;
		}

		/// <param name="fullyQualifiedPath">May be null or an empty string if no root group to navigate to</param>
		/// <param name="method">The method to select</param>
		public void SelectDeliveryMethod(string fullyQualifiedPath, DeliveryMethod method)
		{
			// A non-empty path takes precedence; null or empty falls back to choosing a group by
			// owner.
			if(!String.IsNullOrEmpty(fullyQualifiedPath))
			{
				SelectFullyQualifiedDeliveryMethod(fullyQualifiedPath, method);
				return;
			}

			//There is no group to find, select the relevent node based on the member
			FilteredDeliveryMethodsGroup parent = null;
			// The first group in tree order wins if its owner ID equals the method's or is zero or
			// negative. With the order built in OnShowTreeNodes (own, teams, public, all), a
			// method owned by team 42 picks that team's group, and an unmatched owner falls
			// through to the all group with -1.
			foreach(FilteredDeliveryMethodsGroup group in this.Nodes)
			{
				if(group.ConsoleUserId == method.ConsoleUserIdn || group.ConsoleUserId <= 0)
				{
					parent = group;
					break;
				}
			}
			SelectAndExpandTreeNode(this.FindDeliveryMethodGroupByType(method.Type, parent));
			SelectMethodFromListView(method);
		}

		override protected void OnShowTreeNodes()
		{
			TreeRefresh refresher = new TreeRefresh(TreeView, _rootNode);
			refresher.BeginRefresh();
			try
			{

			// Public is built with owner ID 1 and All with -1; the -1 is what lets
			// SelectDeliveryMethod use All as its catch-all. The order of the Nodes.Add calls
			// below sets that search order.
			MyPackagesGroup  = new FilteredDeliveryMethodsGroup(VIEW_FILTERS.MY_METHODS, ((TreeListNode)Global.MainForm.User).ID, L10n.GetString("RootNode.MyDeliveryMethods"), DeliveryMethodImages.ImageIndexFromFilter(VIEW_FILTERS.MY_METHODS));
			PublicPackagesGroup = new FilteredDeliveryMethodsGroup(VIEW_FILTERS.PUBLIC_METHODS, 1, L10n.GetString("RootNode.PublicDeliveryMethods"), DeliveryMethodImages.ImageIndexFromFilter(VIEW_FILTERS.PUBLIC_METHODS));
			AllPackagesGroup = new FilteredDeliveryMethodsGroup(VIEW_FILTERS.ALL_METHODS, -1, L10n.GetString("RootNode.AllDeliveryMethods"), DeliveryMethodImages.ImageIndexFromFilter(VIEW_FILTERS.ALL_METHODS));
			
			//Add the MyPackage Group
			this.Nodes.Add(MyPackagesGroup);
			
			//Add the user's teams
			foreach(ManagementSuite.Data.DBConsoleUser team in Global.MainForm.NTUser.Teams)
			{
				// Team groups reuse the MY_METHODS filter and image but carry the team's ID and a
				// caption formatted with the team name.
				FilteredDeliveryMethodsGroup userTeamGroup = new FilteredDeliveryMethodsGroup(VIEW_FILTERS.MY_METHODS, team.ID, String.Format(L10n.GetString("RootNode.TeamDeliveryMethods"), team.UserName), DeliveryMethodImages.ImageIndexFromFilter(VIEW_FILTERS.MY_METHODS));
				this.Nodes.Add(userTeamGroup);
			}
			
			//Add the public Group
			this.Nodes.Add(PublicPackagesGroup);

			//Add the All package group
			this.Nodes.Add(AllPackagesGroup);

			// Groups are refreshed only once all of them are in the tree, still inside the
			// BeginRefresh/EndRefresh bracket.
			foreach(TreeListNode node in this.Nodes)
				node.Refresh();
			}
			finally
			{
				refresher.EndRefresh();
			}
		}

		public static void RefreshAll()
		{
			// Requires a root node to have been constructed, since it reads the static root
			// directly.
			foreach(FilteredDeliveryMethodsGroup node in _rootNode.Nodes)
			{
				node.Refresh();
			}
		}
		#region Member Variables


		private static DeliveryMethodsRootNode		_rootNode =null;

        private FilteredDeliveryMethodsGroup _myPackages;
        private FilteredDeliveryMethodsGroup _publicPackages;
		protected FilteredDeliveryMethodsGroup AllPackagesGroup;

		#endregion

		public override string[] SupportedToolBarButtons
		{
			get
			{
				// A new array is built on each read; users without edit rights get an empty array,
				// never null, so no New button is offered.
				if(RightsHelper.CanEditDeliveryMethod())
				{
					string [] toolbar = {"New"};
					return toolbar;
				}
				//else, return an empty list
				return new string[0];
			}
		}
	}
}
