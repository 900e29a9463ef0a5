/*
 * A tree node that stands for one delivery-method type owned by one console user, and whose list
 * pane shows those methods. The constructor ties a DeliveryMethodTypes record to a root custom
 * group, which supplies both the listed members and the info fields. Edit, import, export and
 * paste rights depend on the filter of the parent FilteredDeliveryMethodsGroup. Drag-drop and
 * paste choose an effect in GetDragDropEffectsInternal, and AddDraggedNodes then rehomes and
 * commits each method and refreshes the tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	public class DeliveryMethodGroup : TreeListNode
	{
		#region Properties

		private DeliveryMethodTypes _methods;
		private ECustomGroup _eDummyCustomGroup;

		public DELIVERY_METHODS Type
		{
			get { return _methods.Type; }
		}

		public int ConsoleUserIdn { get { return _methods.ConsoleUserIdn; } }

		public override bool CanImport
		{
			get
			{
				// The Mine filter needs the right to edit delivery methods, and the public one needs the
				// right to edit public ones. Any other filter, including AllUsers, gives false.
				// The unchecked cast throws if the parent is not a FilteredDeliveryMethodsGroup.
				if (((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.Mine)
				{
					return RightsHelper.CanEditDeliveryMethod();
				}
				else if (((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.PUBLIC_METHODS)
				{
					return RightsHelper.CanEditPublicDeliveryMethod();
				}
				else
				{
					return false;
				}
			}
		}

		public string Guid
		{
			get
			{
				if ( !_eDummyCustomGroup.IsSaveable )
				{
					return "";
				}

				return _eDummyCustomGroup.Guid;
			}
		}

		public string OwnerName
		{
			get { return _eDummyCustomGroup.Owner; }
		}


		public string LastSavedBy
		{
			get { return _eDummyCustomGroup.LastSavedBy; }
		}

		public string LastSavedDate
		{
			get
			{
				// DateTime.MinValue marks a group that was never saved, which is shown as null.
				// Any other date uses the current culture's general date/time pattern.
				if( _eDummyCustomGroup.LastSavedDate != DateTime.MinValue ) {
					return _eDummyCustomGroup.LastSavedDate.ToString( "G", CultureInfo.CurrentCulture );
				}
				else {
					return null;
				}
			}
		}

		public string SourceCore
		{
			get { return _eDummyCustomGroup.SourceCore; }
		}

		public int Revision
		{
			get { return _eDummyCustomGroup.Revision; }
		}

		public string SyncEnabledAsString
		{
			get
			{
				return _eDummyCustomGroup.SyncEnabledAsString;
			}
		}

		/// <summary>
		/// This is the same check as CanImport, and it gates export, the New toolbar button and the
		/// New context-menu entry.
		/// </summary>
		private bool HasEditRightOnThisGroup
		{
			get
			{
				return CanImport;
			}
		}

		#endregion

		#region Constructors

		public DeliveryMethodGroup(DeliveryMethodTypes methods) : base( methods.Name, DeliveryMethodImages.ImageIndexFromType( methods.Type ), DeliveryMethodImages.ImageIndexFromType( methods.Type ) )
		{
			_methods = methods;
			// The root group's member type is the method's behavior type offset by 1000, and the
			// group is scoped to this node's console user.
			_eDummyCustomGroup = ECustomGroup.GetRoot( (GroupMemberType)EDeliveryMethod.MapMethodTypeToBehaviorType(_methods.Type) + 1000, _methods.ConsoleUserIdn);
		}

		#endregion

		#region Group overloading

		protected override void OnShowListItems(ArrayList items)
		{
			_eDummyCustomGroup.Members = null;
			System.Collections.Generic.List<Exportable> methods = _eDummyCustomGroup.Members;

			// Under the AllUsers filter, a non-admin sees only what GetMineAndPublic returns,
			// while an admin sees every member.
			if (_methods.Filter == VIEW_FILTERS.AllUsers && !Global.MainForm.User.IsAdmin)
			{
				methods = DBConsoleUser.GetMineAndPublic(methods);
			}

			
			foreach (EDeliveryMethod eMethod in methods)
			{
				DeliveryMethod _method = new DeliveryMethod (eMethod);
				DeliveryMethodNode loopNode = new DeliveryMethodNode ( _method );
				items.Add (loopNode);
			}
		}

		public override bool CanExport
		{
			get
			{
				// Export needs the edit right and is never offered under the AllUsers filter.
				return _methods.Filter != VIEW_FILTERS.AllUsers && HasEditRightOnThisGroup;
			}
		}

		public override bool AllowMultiSelectExport
		{
			get
			{
				return true;
			}
		}

		public override bool CanInfo
		{
			get
			{
				return ((_eDummyCustomGroup != null) && _eDummyCustomGroup.IsSaveable);
			}
		}

		public override bool CanEditInfo
		{
			get
			{
                if (((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.Mine)
				{
					return RightsHelper.CanEditDeliveryMethod();
				}
				else if (((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.PUBLIC_METHODS)
				{
					return RightsHelper.CanEditPublicDeliveryMethod();
				}
				else
				{
					return false;
				}
			}
		}


		public override CyviVia.ManagementSuite.Data.Exportable ExportableItem
		{
			get { return _eDummyCustomGroup; }
		}

		protected override void OnShowTreeNodes()
		{
			if (IsSelected)
				ShowListItems();
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			listView.Columns.Add( new string[] { "Name" }, L10n.GetString("ColumnHeader.Package.Name"), 200 );
			listView.Columns.Add( new string[] { "Description" }, L10n.GetString("ColumnHeader.Package.Description"), 300 );
			listView.Columns.Add( new string[] { "Owner" }, L10n.GetString("ColumnHeader.Owner"), 200 );
			listView.Columns.Add( new string[] { "LastSavedBy" }, L10n.GetString("ColumnHeader.LastSavedBy"), 200 );
			listView.Columns.Add( new string[] { "LastSavedDate" }, L10n.GetString("ColumnHeader.LastSavedDate"), 150 );
			listView.Columns.Add( new string[] { "SourceCore" }, L10n.GetString("ColumnHeader.SourceCore"), 200 );
			listView.Columns.Add( "Revision", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.Revision"), 45 );
			listView.Columns.Add( "SyncEnabledAsString", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.SyncEnabled"), 80 );
		}

		protected override bool OnDeleteChildren(TreeListNodeCollection nodes)
		{
			// Deletion runs inside a refresh of the whole delivery-methods tree. A failed delete
			// is reported through HandleException and its node stays listed, while the remaining
			// nodes are still tried.
			TreeRefresh refresh = new TreeRefresh(TreeView, DeliveryMethodsRootNode.RootNode);
			refresh.BeginRefresh();

			foreach (DeliveryMethodNode loopNode in nodes)
			{
				try 
				{
					loopNode.Method.Delete();
					ListItems.Remove(loopNode);
				} 
				catch(Exception ex) 
				{
					DeliveryMethodForm.HandleException( ex );
				}
			}

			DeliveryMethodsRootNode.RefreshAll();
			refresh.EndRefresh();
			return true;
		}

		public override string[] SupportedToolBarButtons
		{
			get
			{
				if (HasEditRightOnThisGroup) {
					string[] buttons = { "New" };
					return buttons;
				} else {
					return new string[] { };
				}
			}
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			if (HasEditRightOnThisGroup)
			{
				menu.Add("@" + L10n.GetString("ToolBar.NewDeliveryMethod"), new EventHandler(HandleNewDeliveryMethod));
			}
		}

		private void HandleNewDeliveryMethod(object sender, EventArgs e)
		{
			// The owner of the new method is read from the first node in the event args, which
			// must be a DeliveryMethodGroup. The method type comes from this node.
			DeliveryMethodForm.NewDeliveryMethod(Type, ((DeliveryMethodGroup)(((WinconsoleEventArgs)e).Nodes[0])).ConsoleUserIdn);
			Refresh();
		}

		protected override bool CanItemPaste
		{
			get
			{
				return !(((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.AllUsers);
			}
		}

		public override bool CanAcceptPaste
		{
			get
			{
				return CanImport;
			}
		}

		protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
		{
			DragDropEffects effect = cutting ? DragDropEffects.Move : DragDropEffects.Copy;
			AddDraggedNodes(effect, nodes);
		}

		protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
		{
			AddDraggedNodes(e.Effect, nodes);
		}

		protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
		{
			return GetDragDropEffectsInternal(e, nodes);
		}

		internal DragDropEffects GetDragDropEffectsInternal(DragEventArgs e, TreeListNodeCollection nodes)
		{
			bool controlKeyDown = false;
			// KeyState bit 8 is the Ctrl key. A null e counts as no key held.
			if (e != null && ((e.KeyState & 8) == 8))
				controlKeyDown = true;

			if (nodes == null || nodes.Count == 0)
				return DragDropEffects.None;

			if(!(nodes[0] is DeliveryMethodNode)) {
				return DragDropEffects.None;
			}

			// Refusals come first: an empty or non-method selection, the AllUsers view, an owner
			// that no longer exists, a type that differs from this group's (only the first node is
			// compared), and a missing import right.
			if (this.Parent is FilteredDeliveryMethodsGroup && ((FilteredDeliveryMethodsGroup)this.Parent).Filter == VIEW_FILTERS.AllUsers)
				return DragDropEffects.None;

			if (!User.UserExists(ConsoleUserIdn))
				return DragDropEffects.None;

			if (((DeliveryMethodNode) nodes[0]).Method.Type != Type)
				return DragDropEffects.None;

			if (!CanAcceptPaste)
				return DragDropEffects.None;

			// If any dragged method is not editable, Copy is the most that is allowed.
			foreach (DeliveryMethodNode loopNode in nodes)
			{
				if (!loopNode.CanEdit)
					return DragDropEffects.Copy;
			}

			
			// A drop back onto the source group can only copy. Otherwise a plain drag moves and a
			// Ctrl-drag copies. For example, two editable nodes dragged from another Mine group of
			// the same type are moved, or copied if Ctrl is held; a null e gives Copy.
			if (nodes[0].Parent == this)
				return DragDropEffects.Copy;

			if (e != null && !controlKeyDown)
				return DragDropEffects.Move;

			return DragDropEffects.Copy;
		}

		public void AddDraggedNodes(DragDropEffects effect, TreeListNodeCollection nodes)
		{
			TreeRefresh refresh = new TreeRefresh(base.TreeView, DeliveryMethodsRootNode.RootNode);

			foreach (DeliveryMethodNode loopNode in nodes)
			{
				try
				{
					// A copy clears its Guid and sync flag and sets its Id to -1, so it does not
					// carry the source method's identity.
					if (effect == DragDropEffects.Copy)
					{
						loopNode.Method.Id = -1;
						loopNode.Method.Guid = null;
						loopNode.Method.SyncEnabled = 0;
					}

					Nodes.Add(loopNode);

					// Ownership and saving happen only under a FilteredDeliveryMethodsGroup. The
					// public filter assigns console user 1, Mine and Common_grouping assign the
					// parent's ConsoleUserId, and any other filter keeps the current owner.
					if (this.Parent is FilteredDeliveryMethodsGroup)
					{
						FilteredDeliveryMethodsGroup parentFilter = (FilteredDeliveryMethodsGroup)this.Parent;

						if (parentFilter.Filter == VIEW_FILTERS.PUBLIC_METHODS)
						{
							loopNode.Method.ConsoleUserIdn = 1;
						}
						else if (parentFilter.Filter == VIEW_FILTERS.Mine || parentFilter.Filter == VIEW_FILTERS.Common_grouping)
						{
							loopNode.Method.ConsoleUserIdn = ((FilteredDeliveryMethodsGroup)this.Parent).ConsoleUserId;
						}

						// The owner name is re-read from the id just set, and the method name is
						// made unique before Commit writes the method.
						loopNode.Method._eDeliveryMethod.Owner = DeliveryMethod.GetUsernameById(loopNode.Method.ConsoleUserIdn);

						loopNode.Method.MakeNameUnique();

						loopNode.Method.Commit();
					}

				}
				catch (Exception ex)
				{
					DeliveryMethodForm.HandleException( ex );
				}
			}
			// A node that throws is skipped by the catch above. Afterwards this group is selected
			// and the whole delivery-methods tree is refreshed.
			this.TreeView.SelectedNode = (TreeListNode) this;
			refresh.BeginRefresh();
			DeliveryMethodsRootNode.RefreshAll();
			refresh.EndRefresh();
		}
		#endregion
	}
}
