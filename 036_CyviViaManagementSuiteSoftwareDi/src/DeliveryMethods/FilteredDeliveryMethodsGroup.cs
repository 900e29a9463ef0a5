/*
 * Shows one filtered folder of delivery methods in the console tree and list. When expanded, it
 * loads the delivery method types, gives each this folder's filter and console user id, and adds
 * one DeliveryMethodGroup child per type. Paste, drag-drop and export are not done here but handed
 * on to those child groups, picked by method type. Whether New, paste and import are offered
 * depends on the filter and on rights checks, and the list columns depend on whether a console
 * user id is set.
 */
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Help;
using System;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods.DeliveryMethodPages;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{

	/// <summary>
	/// Summary description for FilteredDeliveryMethodsGroup.
	/// </summary>
	public class FilteredDeliveryMethodsGroup : TreeListNode 
	{
		/// <summary>
		/// Defaults to -1, so an unset id makes CanImport return false and OnInitializeColumns add
		/// only the Name column.
		/// </summary>
		private int _consoleUserIdn = -1;
		private SoftwareDistribution.Business.VIEW_FILTERS _filter;
		/// <summary>
		/// Static, so every folder instance shares the array loaded most recently; each
		/// OnShowTreeNodes call replaces it and overwrites the Filter and ConsoleUserIdn on its
		/// elements.
		/// </summary>
		private static SoftwareDistribution.Business.DeliveryMethodTypes[] _methodTypes;

		public FilteredDeliveryMethodsGroup(SoftwareDistribution.Business.VIEW_FILTERS filter, int consoleUserIdn, string nodeName, int imageIndex) : base(nodeName, imageIndex, imageIndex)
		{
			_filter = filter;
			_consoleUserIdn = consoleUserIdn;
		}

		/// <summary>
		/// Retrieves the consoleUser ID that was used to create this folder
		/// </summary>
		public int ConsoleUserId
		{
			get { return _consoleUserIdn; }
		}

		public SoftwareDistribution.Business.VIEW_FILTERS Filter
		{
			get { return _filter; }
		}

		protected override void OnShowTreeNodes()
		{
			// The refresh begins before any group is added and ends only after the counts are
			// refreshed, so all of the work below falls inside it.
			TreeRefresh tf = new TreeRefresh(TreeView, DeliveryMethodsRootNode.RootNode);
			tf.BeginRefresh();
			try
			{

			// Types are read again on every call, using the global connection string.
			_methodTypes = SoftwareDistribution.Business.DeliveryMethodTypes.GetTypes(Global.ConnectionString);

			foreach(SoftwareDistribution.Business.DeliveryMethodTypes methodType in _methodTypes)
			{
				methodType.Filter = Filter;
				methodType.ConsoleUserIdn = ConsoleUserId;
				// Each group wraps a type that already carries this folder's filter and user id.
				DeliveryMethodGroup methodGroup = new DeliveryMethodGroup(methodType);
				Nodes.Add(methodGroup);
			}
			
			// Refresh the counts after populating all of the methods in ShowTreeNodes
			foreach(DeliveryMethodGroup methodGroup in Nodes)
			{
				methodGroup.Refresh();
			}
			
			}
			finally
			{
				tf.EndRefresh();
			}
		}

		/// <summary>
		/// Inserts before the first node whose text sorts after the name, or appends when there is
		/// none, including when Nodes is empty; with Alpha and Gamma present, Beta compares greater
		/// than Alpha and less than Gamma, so it goes in at index 1. An equal name compares as 0,
		/// so a duplicate lands after the existing entry.
		/// </summary>
		protected void AddSorted(SoftwareDistribution.Business.DeliveryMethod methodNode)
		{
			int origCount = Nodes.Count;

			//simple insert sort
			for(int i = 0; i < Nodes.Count; i++)
			{
				if(String.Compare(Nodes[i].Text, methodNode.Name) > 0)
				{
					Nodes.Insert(i, methodNode.Name);
					break;
				}
			}
			
			if(origCount == Nodes.Count)
				Nodes.Add(methodNode.Name);
		}

		public override string[] SupportedToolBarButtons
		{
			get
			{
				// The public folder needs the public-edit right; any other filter needs the
				// general edit right. An empty array offers no New button.
				if(SoftwareDistribution.Business.VIEW_FILTERS.PUBLIC == Filter && RightsHelper.CanEditPublicDeliveryMethod() || 
					(SoftwareDistribution.Business.VIEW_FILTERS.PUBLIC != Filter && RightsHelper.CanEditDeliveryMethod()))
				{
					return new string[]{"New"};
				}
				else
				{
					return new string[]{};
				}
			}
		}

		protected override bool CanItemPaste
		{
			get
			{
				// Pasting is allowed in every folder except the recycle bin.
				return (Filter != SoftwareDistribution.Business.VIEW_FILTERS.RECYCLEBIN);
			}
		}

		public override bool CanImport
		{
			get
			{
				// An id of zero or less never allows import; an id of exactly 1 needs the
				// RESTORE_PACKAGE_PUBLIC right, and any other positive id needs the general edit
				// right.
				if(_consoleUserIdn <= 0)
					return false;

				if(_consoleUserIdn == 1)
					return CyviVia.ManagementSuite.UserManagement.Business.ResolutionFactory.CheckRights(new DALSALORRights[]{DALSALORRights.RESTORE_PACKAGE_PUBLIC});
				else
					return RightsHelper.CanEditDeliveryMethod();
			}
		}

		public override bool CanExport
		{
			get { return false; }
		}

		public override bool CanInfo
		{
			get
			{
				return false;
			}
		}

		public override Exportable ExportableItem
		{
			get 
			{ 
				// The container takes the folder's text and console user id and holds one
				// exportable item per child group.
				ExportableContainer exportableNode = new ExportableContainer(Text, new int?(ConsoleUserId), new string[]{"EDeliveryMethod"});

				foreach(DeliveryMethodGroup methodGroup in Nodes)
				{
					exportableNode.Items.Add(methodGroup.ExportableItem);
				}

				return exportableNode;
			}
		}
		
		public override bool CanAcceptPaste
		{
			get 
			{
				// Paste has no drag event, so null event args are passed and the cut or copied
				// nodes are tested the same way a drop would be.
				return GetDragDropEffects(null, CutCopyNodes) != DragDropEffects.None;
			}
		}

		protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
		{
			// Cut maps to Move and copy maps to Copy, so a paste goes through the same path as a
			// drop.
			DragDropEffects dragEffects = cutting?DragDropEffects.Move:DragDropEffects.Copy;
			AddDraggedNodes(dragEffects, nodes);
		}

		protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
		{
			AddDraggedNodes(e.Effect, nodes);
		}

		protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
		{
			// The DeliveryMethodTypes are the tree nodes instead of this class. So this method
			//  is overriden so that it can use the DeliveryMethodGroups as the nodes that will perform the
			//  drag drop.
			foreach(DeliveryMethodGroup methodGroup in Nodes)
			{
				// The first group, in child order, that reports an effect other than None decides
				// the result.
				DragDropEffects effect = methodGroup.GetDragDropEffectsInternal(e, nodes);
				if(effect != DragDropEffects.None)
					return effect;
			}

			return DragDropEffects.None;
		}
		
		public void AddDraggedNodes(DragDropEffects e, TreeListNodeCollection nodes)
		{
			// The local variable 'tf' is not used; the matching DeliveryMethodGroup
			//  handles the dragged nodes.
			TreeRefresh tf = new TreeRefresh(TreeView, DeliveryMethodsRootNode.RootNode);

			foreach(DeliveryMethodGroup group in Nodes)
			{
				// Only the first node's method type is checked, and all the nodes go to the one
				// matching group; if no group matches, nothing is added.
				if(group.Type == (nodes[0] as DeliveryMethodNode).Method.Type)
				{
					group.AddDraggedNodes(e, nodes);
					break;
				}
			}
		}
		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			listView.Columns.Add(new string[]{"Text"}, Resources.GetString("ColumnHeader.Name"), 150);
			// The ID, owner, save, source, revision and sync columns are added only for a positive
			// console user id.
			if(ConsoleUserId > 0)
			{
				listView.Columns.Add("Guid", Resources.GetString("ColumnHeader.ID"), 125);
				listView.Columns.Add("OwnerName", Resources.GetString("ColumnHeader.Owner"), 180); 
				listView.Columns.Add("LastSavedBy", Resources.GetString("ColumnHeader.LastSavedBy"), 180); 
				listView.Columns.Add("LastSavedDate", Resources.GetString("ColumnHeader.LastSavedDate"), 150);
				listView.Columns.Add("SourceCore", Resources.GetString("ColumnHeader.SourceCore"), 150);
				listView.Columns.Add("Revision", Resources.GetString("ColumnHeader.Revision"), 45);  
				listView.Columns.Add("SyncEnabledAsString", Resources.GetString("ColumnHeader.SyncEnabled"), 80);  
			}
		}
	}
}
