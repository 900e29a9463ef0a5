/*
 * Builds the tree nodes for scheduled tasks and their sub-groups, either for one owner
 * (MyTasksGroup) or for everyone (AllTasksGroup), each on a root group fetched with
 * ECustomGroup.GetRoot. When a node is shown, it adds its sub-group nodes first and then its task
 * nodes sorted with TaskCompare, and the list view gets the task columns defined here.
 * Drag-and-drop and paste first ask GetDragDropEffects for None, Copy or Move. DragDrop then
 * changes task owner and group, or moves or duplicates groups, and reloads the whole tree through
 * RootNode. Deletion goes through OnDeleteChildren, where a static counter makes only the
 * outermost call refresh the tree.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using System.Windows.Forms;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.WinConsole.Dialogs;
using CyviVia.ManagementSuite.WinConsole.Users;
using CyviVia.ManagementSuite.UserManagement.Business;
using System.Collections.Generic;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	/// <summary>
	/// Shared base of the two root task nodes; _eGroup is the root group passed in by the subclass
	/// constructor, and subclasses override ConsoleUserIdn, GroupType and the context menu.
	/// </summary>
	public abstract class FilteredTasksGroup : TaskGroup
	{
		public FilteredTasksGroup(CyviVia.ManagementSuite.Data.ECustomGroup group, int imageIndex) :base(group, imageIndex)
		{
			
		}

        public override bool CanSearch
        {
            get { return true; }
        }

		public override bool CanExport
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
                // Info is offered only when a root group exists and reports itself saveable.
                return ( _eGroup != null && _eGroup.IsSaveable );
			}
		}

		public override bool CanImport
		{
			get
			{
				return true;
			}
		}

		public override Exportable ExportableItem
		{
			get
			{
				// With a group, the group itself is exported; otherwise a container named after
				// the node text and owned by ConsoleUserIdn gathers the export items of the direct
				// children, skipping children that return null.
				if ( _eGroup != null )
				{
					return _eGroup;
				}
				else
				{
					ExportableContainer export = new ExportableContainer( Text, ConsoleUserIdn, new string[] { "ETask" } );
				
					foreach ( TreeListNode node in Nodes )
					{
						Exportable item = node.ExportableItem;
						if ( item != null )
						{
							export.Items.Add( item );
						}
					}

					return export;
				}
			}
		}

		protected void HandleCreateNewTask(Object sender, System.EventArgs e)
		{
			// Opens task creation for the root group's owner, so _eGroup must be set.
			TaskSchedulerForm.CreateNewSWDTask(_eGroup.OwnerIDAsInt);
		}

		protected override DragDropEffects GetDragDropEffects( DragEventArgs e, TreeListNodeCollection nodes )
		{
            CheckAutoExpand();

			bool copy = false;

			if ( e != null )
			{
				// In Windows Forms, bit 8 of KeyState is the Ctrl key, so holding Ctrl asks for a
				// copy.
				copy = (e.KeyState & 8) != 0;
			}
            // An owner id that is set but zero or below refuses every drop; a null owner id passes
            // on to the checks below.
            if (_eGroup.OwnerID != null && _eGroup.OwnerID <= 0)
			    return DragDropEffects.None;

            if (!HasRight || nodes == null)
            {
                return DragDropEffects.None;
            }

            // Walks from this node up to the root; if any dragged node is this node or one of its
            // ancestors, the drop would put a group inside itself, so it is refused.
            TreeListNode ancestor = this;
            while (ancestor != null)
            {
                foreach (TreeListNode otherNode in nodes)
                {
                    if (otherNode == ancestor)
                        return DragDropEffects.None;
                }
                ancestor = ancestor.Parent;
            }

			// Only the first dragged node decides between a task drop and a group drop. Ctrl, or
			// any dragged node without rights, gives Copy. Dropping onto the nodes' current parent
			// also copies, since a move there would change nothing. Every other case moves.
			if ( IsTaskNodeDrop( nodes ) || IsGroupNodeDrop( nodes ) )
			{
                if (copy || !AllNodesHaveRight(nodes))
				{
                    return DragDropEffects.Copy;
				}
				else if ( nodes[0].Parent == this )
				{
					return DragDropEffects.Copy;
				}
				else
				{
					return DragDropEffects.Move;
				}
			}

            // Nodes that are neither tasks nor groups are left to the root node's own handling.
            return RootNode.DoGetDragDropEffects(e, nodes);
		}

        /// <summary>
        /// Returns true for an empty collection, because the loop never runs.
        /// </summary>
        bool AllNodesHaveRight(TreeListNodeCollection nodes)
        {
            foreach (TreeListNode node in nodes)
                if (!node.HasRight)
                    return false;
            return true;
        }

		protected override void OnShowTreeNodes()
		{
			// Groups are added before tasks, so sub-groups always sit above the task nodes.
			AddGroups( RootNode.TaskTable );

			ArrayList tasks = new ArrayList( GetTasks() );
			
			// With no tasks the method returns early, so ShowListItems is not called here even
			// when this node is selected.
			if ( tasks.Count == 0 )
			{
				return;
			}
			
			TaskCompare compareTasks = new TaskCompare();
			tasks.Sort( compareTasks );
			
			foreach ( TaskSummary summary in tasks )
			{
				Nodes.Add( new TaskNode( summary ) );
			}

            if (IsSelected)
            {
                ShowListItems();
            }
        }

        /// <summary>
        /// Inserts before the first child whose text compares greater; equal texts order by
        /// ascending task id. Example: children "A"(id 5), "B". Adding "A"(id 3) meets an equal
        /// text with a larger id at index 0 and goes first. Adding "A"(id 7) passes index 0 and is
        /// inserted before "B". If no child compares greater, the count is unchanged and the node
        /// is appended.
        /// </summary>
        protected void AddSorted(TaskNode taskNode)
        {
            int origCount = Nodes.Count;
            for (int i = 0; i < Nodes.Count; i++)
            {
                int comp = String.Compare(Nodes[i].Text, taskNode.Text);
                if (comp == 0 && ((TaskNode) Nodes[i]).TaskSummary.Id > taskNode.TaskSummary.Id) comp = 1;

                if (comp > 0)
                {
                    Nodes.Insert(i, taskNode);
                    break;
                }
            }
            if (origCount == Nodes.Count)
            {
                Nodes.Add(taskNode);
            }
        }
		
		public override string[] SupportedToolBarButtons
		{
			get
			{
				// Only Delete and Rename are offered, each when this node allows it.
				ArrayList supported = new ArrayList();
				
				if (CanDelete)
				{
					supported.Add(L10n.GetString("ToolBar.Delete"));
				}
				if(CanRename)
				{
					supported.Add(L10n.GetString("ToolBar.Rename"));
				}

				return (string[])supported.ToArray(typeof(string));
			}
		}
		
		/// <summary>
		/// Checks Text and Name of direct children only. On a clash it raises the index, formats
		/// the second-name template with it and rescans from the first child. Example: if the
		/// default name and the index-1 name are both taken, the index-2 name is returned.
		/// </summary>
		public string GetUniqueGroupName()
		{
			bool foundUniqueName = false;
			
			string name = L10n.GetString("Task.Group.Name");
			int index = 0;

			while(!foundUniqueName)
			{
				foundUniqueName = true;
				
				foreach( TreeListNode node in Nodes)
				{
					if(node.Text == name || node.Name == name)
					{
						foundUniqueName = false;
						++index;
						name = String.Format( L10n.GetString("Task.Group.SecondName"), index );
						break;
					}
				}
			}

			return name;
		}

		/// <summary>
		/// Recursively copies a group tree. The new group takes the source's runtime type and name
		/// under parentId for the given user, and is made unique and saved first so its ID exists
		/// before any children are attached. Sub-groups are duplicated under that ID, tasks are
		/// copied one by one, and the new group's ID is returned.
		/// </summary>
		protected int DuplicateGroup( CustomGroupsGroup group, GroupMemberType groupType, int parentId, int consoleUserIdn )
		{
			
			ECustomGroup newGroup = ECustomGroup.New(group._eGroup.GetType(), group._eGroup.Name, consoleUserIdn);
			newGroup.parentID = parentId;
			newGroup.MakeNameUnique();
			newGroup.SaveToDB();

			int newGroupIdn = newGroup.ID;

			foreach (TreeListNode node in group.Nodes)
			{
				if (node is CustomGroupsGroup)
				{
					((CustomGroupsGroup)node).DuplicateGroup((CustomGroupsGroup)node, groupType, newGroupIdn, consoleUserIdn);
				}
				else if (node is TaskNode)
				{
					ChangeTaskOwnerAndGroup(new TreeListNodeCollection( node ), consoleUserIdn, newGroupIdn, true);
				}
			}

			return newGroupIdn;
		}
		/// <summary>
		/// AllTasksGroup loads every task at summary level and narrows them with
		/// DBConsoleUser.GetMineAndPublic unless the user holds the checked right. Other nodes load
		/// only the owner's ungrouped tasks, since grouped ones appear under their group nodes.
		/// </summary>
		protected virtual TaskSummary[] GetTasks()
		{
			List<ETask> tasks;
			if (this is AllTasksGroup)
			{
				List<Exportable> allTasks=ETask.EnumerateInDB(typeof(ETask),DBLoadSaveLevel.Summary);

				if (!ResolutionFactory.CheckRights(default(DALSALORRights)))
					allTasks = DBConsoleUser.GetMineAndPublic(allTasks);
				tasks = new List<ETask>();
				foreach (ETask task in allTasks)
					tasks.Add(task);
			}
			else
				tasks = ETask.GetUngroupedTasks(_eGroup.OwnerIDAsInt, DBLoadSaveLevel.Summary);
			
			List<TaskSummary> summaries = new List<TaskSummary>();
			
			foreach (ETask task in tasks)
			{
				TaskSummary summary = new TaskSummary(task);
				summaries.Add(summary);
			}

            return summaries.ToArray();
			
		}

		protected virtual void AddGroups( TaskTable table)
		{
			// AllTasksGroup shows no groups. Otherwise each sub-group is cast to ETaskUserGroup by
			// the foreach, so any other kind of group throws InvalidCastException.
			if (this is AllTasksGroup)
				return;
            List<ECustomGroup> groups = _eGroup.FindSubGroups();
        
			foreach ( ETaskUserGroup group in groups )
			{
				Nodes.Add( new CustomGroupsGroup( group ) );
			}
		}

		public virtual int ConsoleUserIdn
		{
			get
			{
				// Base owner id is 0; MyTasksGroup returns its root group's owner instead.
				return 0;
			}
		}

		public virtual int GroupIdn
		{
			get
			{
                return _eGroup != null ? _eGroup.ID : 0;
			}
		}

		public virtual GroupMemberType GroupType
		{
            get { return GroupMemberType.GroupTasks; }
		}

		public virtual Type BaseType
		{
			get
			{
				// Type handed to RootNode.ExpandTree after a task drop.
				return typeof(MyTasksGroup);
			}
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			listView.Columns.Add( "Name", L10n.GetString("ColumnHeader.Name"), 200 );
			listView.Columns.Add( "Date", "SortDate", L10n.GetString("ColumnHeader.Date"), 125 );
			listView.Columns.Add( "Status", L10n.GetString("ColumnHeader.TargetStatus"), 175 );
			listView.Columns.Add( "PackageName", L10n.GetString("ColumnHeader.PackageName"), 175 );
			listView.Columns.Add( "DeliveryMethodName", L10n.GetString("ColumnHeader.DeliveryMethodName"), 175 );
			listView.Columns.Add( "DeliveryMethodType", L10n.GetString("ColumnHeader.DeliveryMethodType"), 175 );
			listView.Columns.Add( "Owner", L10n.GetString("ColumnHeader.Owner"), 200 );
            listView.Columns.Add("ScopeUser", L10n.GetString("ColumnHeader.ScopeUser"), 200);
            listView.Columns.Add("Id", L10n.GetString("ColumnHeader.TaskId"), 100);
			listView.Columns.Add("LastSavedBy", L10n.GetString("ColumnHeader.LastSavedBy"), 200 );
			listView.Columns.Add( "LastSavedDateAsString", "LastSavedDate", L10n.GetString("ColumnHeader.LastSavedDate"), 150 );
			listView.Columns.Add( "SourceCore", L10n.GetString("ColumnHeader.SourceCore"), 100 );
			listView.Columns.Add("Revision", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.Revision"), 45);
			listView.Columns.Add("SyncEnabledAsString", CyviVia.ManagementSuite.WinConsole.Resources.GetString("ColumnHeader.SyncEnabled"), 80);
		}

		public override bool SortChildren
		{
			get
			{
				// We'll sort items our way
				return false;
			}
		}

		/// <summary>
		/// The base delete throws CustomGroupNotEmptyException for a non-empty group; the error is
		/// shown and the tree reloaded so nodes match the database again.
		/// </summary>
		public override void HandleDelete(TreeListNodeCollection nodes)
		{
			try
			{
				base.HandleDelete(nodes);
			}
			catch(CustomGroupNotEmptyException)
			{
				MessageBox.Show( String.Format( L10n.GetString( "Error.Group.Delete.NotEmpty" ), 255), L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				RootNode.RefreshAll( true );
			}
		}

		/// <summary>
		/// Static, so it is shared by every node; it counts OnDeleteChildren calls currently
		/// running.
		/// </summary>
		static int _inMiddleOfDelete = 0;

		/// <summary>
		/// A task that is already gone is ignored. Any other failure shows a warning and clears
		/// refresh. For groups, refresh takes the result of each group's own OnDelete, so the last
		/// group deleted decides. The counter is decremented in finally so a thrown exception
		/// cannot leave it raised. Only the outermost call reloads the tree and then returns true.
		/// </summary>
		protected override bool OnDeleteChildren(TreeListNodeCollection nodes)
		{
			bool refresh = true;
			try
			{
				++_inMiddleOfDelete;

				foreach(TreeListNode node in nodes)
				{
					if (node is TaskNode)
					{
						TaskNode task = (TaskNode)node;

						try
						{
							task.Task.Delete();
						}
						catch(TaskNotFoundException)
						{
						}
						catch(Exception e)
						{
							refresh = false;
							TaskNode.WarningMessage( e );
						}
					}
					else if( node is CustomGroupsGroup )
					{
						if ( node.CanDelete )
						{
							refresh = node.OnDelete();
						}
					}
				}
			}
			finally
			{
				--_inMiddleOfDelete;
			}

			if (CanRefreshAfterDelete())
			{
				refresh = true;
				RootNode.RefreshAll( true );
			}

			return refresh;
		}

		protected virtual bool CanRefreshAfterDelete()
		{
			return _inMiddleOfDelete == 0;
		}

		public override bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
		{
			// Yes is the default button; the message shows SelectedNodesCount, not the count of
			// the passed nodes.
			return DialogResult.Yes == MessageBox.Show( string.Format(L10n.GetString( "Message.AskRemoveMultipleMember" ), SelectedNodesCount ), L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
		}

		/// <summary>
		/// Copying creates a new task for the owner and group. Moving sets the owner, clamps a
		/// negative group id to 0, makes the name unique and commits. Returns the ID of the first
		/// task handled, or 0 when the nodes are not tasks. Example: groupIdn -1 on a move stores
		/// group 0.
		/// </summary>
		protected int ChangeTaskOwnerAndGroup( TreeListNodeCollection nodes, int ownerIdn, int groupIdn, bool makeCopy)
		{
			int firstId = 0;

			if ( IsTaskNodeDrop( nodes ) )
			{
				foreach(TaskNode task in nodes)
				{
					if(makeCopy)
					{
						ETask newTask = task.Task._eTask.Copy(ownerIdn, groupIdn, false);
						if(firstId <= 0)
							firstId = newTask.ID;
					}
					else
					{
						task.OwnerId = ownerIdn;

						task.Task._eTask.userGroupId = Math.Max(0,groupIdn);
						task.Task._eTask.MakeNameUnique();
						task.Commit();

						if(firstId <= 0)
							firstId = task.Task.Id;
					}
				}
			}

			return firstId;
		}

		protected bool MakeTasksPublic( TreeListNodeCollection nodes )
		{
			bool madeTasksPublic = false;

			// Returns true for any task drop, even when no task was changed.
			if ( IsTaskNodeDrop( nodes ) )
			{
				foreach(TaskNode task in nodes)
				{
					if ( task.Task.OwnerId != 1 )
					{
						task.UserGroupId = 0;
						task.Commit();
					}
				}

				madeTasksPublic = true;
			}

			return madeTasksPublic;
		}

		protected bool IsTaskNodeDrop (TreeListNodeCollection nodes)
		{
			// Only the first node is checked, so a mixed selection is classed by its first node.
			return ( nodes != null && nodes.Count > 0 && nodes[0] is TaskNode );
		}

		protected bool IsGroupNodeDrop (TreeListNodeCollection nodes)
		{
			return ( nodes != null && nodes.Count > 0 && nodes[0] is CustomGroupsGroup );
		}

		protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
		{
			// A paste passes no event, so the cut flag comes from TreeListNode._cutting; a real
			// drag uses the chosen effect instead.
			bool cut = TreeListNode._cutting;
			
			if ( e != null )
			{
				cut = e.Effect == DragDropEffects.Move;}

			if ( IsTaskNodeDrop( nodes ) )
			{
                // The root group maps to group 0, so tasks dropped on the root become ungrouped.
                int n = _eGroup.ID;
                if (_eGroup is ERootTasksGroup)
                    n = 0;
				int newFirstTaskId = ChangeTaskOwnerAndGroup( nodes, _eGroup.OwnerIDAsInt, n, !cut );
				
				RootNode.RefreshAll( true );
				RootNode.ExpandTree(newFirstTaskId, BaseType);
			}
			else if ( IsGroupNodeDrop( nodes ) )
			{
				// Starts as the first dragged group's ID. Each copy replaces it with the new
				// group's ID, so the tree opens at the last copy; a move keeps the first dragged
				// group.
				int groupId = ((CustomGroupsGroup)nodes[0]).GroupIdn;
						
				try
				{				
					foreach(CustomGroupsGroup group in nodes)
					{
						// A group dropped on itself is skipped.
						if(GroupIdn != group.GroupIdn)
						{
							if(cut)
								MoveGroup(group, ref groupId);
							else
								CopyGroup( group, ref groupId );
						}
					}
				}
				catch( CustomGroupDuplicateException )
				{
					MessageBox.Show( String.Format( L10n.GetString( "Error.Group.Move.DuplicateName" ), 255), L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				catch( CustomGroupNotEmptyException )
				{
					MessageBox.Show( String.Format( L10n.GetString( "Error.Group.Move.NotEmpty" ), 255), L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error );
				}
				
				RootNode.RefreshAll( true );

				if(cut)
				{
					RootNode.ExpandTreeToGroup( groupId );
				}
				else
				{
					RootNode.ExpandTreeToGroup( groupId);
				}
			}
			else
			{
				TreeView.SelectedNode = this;
				RootNode.DoDragDrop(e, nodes);
			}

		}

		protected void MoveGroup(CustomGroupsGroup customGroup, ref int groupId)
		{
			// Reparents the dragged group under this node's group.
			customGroup._eGroup.SetParent(_eGroup);
		}

		protected bool CopyGroup(CustomGroupsGroup customGroup, ref int groupId)
		{
            // On a root node the copy becomes a top-level group (parent 0) owned by the root's
            // owner; OwnerID.Value throws if that owner is null.
            var groupIdn = GroupIdn;
            var consoleUserIdn = ConsoleUserIdn;
            if (_eGroup is ERootTasksGroup)
            {
                groupIdn = 0;
                consoleUserIdn = _eGroup.OwnerID.Value;
            }

                groupId = DuplicateGroup(customGroup, GroupType, groupIdn, consoleUserIdn);
				
				// Reports success when the duplicate received a positive ID.
				return groupId > 0;
		}

		/// <summary>
		/// Shows the warning only when the nodes hold at least one task; returns true when there
		/// are none or the user confirms with OK.
		/// </summary>
		protected bool AskToMoveNodes( TreeListNodeCollection nodes )
		{
			bool ok = true;
			ArrayList taskList = GetTaskList( nodes );

			if ( taskList.Count > 0 )
			{
				MoveTaskWarning warning = new MoveTaskWarning( taskList );
				if ( DialogResult.OK != warning.ShowDialog() )
				{
					ok = false;
				}
			}
			return ok;
		}

		/// <summary>
		/// Collects [task text, parent text] pairs. For a non-task node it recurses into its
		/// children, so tasks nested at any depth are listed; each task node must have a parent.
		/// </summary>
		protected ArrayList GetTaskList(TreeListNodeCollection nodes)
		{
			ArrayList taskList = new ArrayList();
			foreach( TreeListNode node in nodes)
			{
				if( node is TaskNode )
				{
					taskList.Add(new string[] {node.Text, node.Parent.Text});
				}
				else
				{
					foreach( TreeListNode child in node.Nodes)
					{
						taskList.AddRange( GetTaskList( new TreeListNodeCollection ( child ) ) );
					}
				}
			}
			
			return taskList;
		}
		
	}

	/// <summary>
	/// Root node of one owner's tasks; the parameterless constructor uses the signed-in user.
	/// </summary>
	public class MyTasksGroup : FilteredTasksGroup
	{
        static ERootTasksGroup CreateFakeMyTasksRootGroup(int ownerID)
        {
            return (ERootTasksGroup) ECustomGroup.GetRoot(GroupMemberType.GroupMyTasksRoot, ownerID);
        }

        public MyTasksGroup() : this(Global.MainForm.User.ID) { }

        /// <summary>
        /// Normal usage should be just MyTasksGroup() which defaults to current user number
        /// </summary>
        public MyTasksGroup(int ownerID) : base(CreateFakeMyTasksRootGroup(ownerID), ImageIndexes.MyPackages) { }


        public override int ConsoleUserIdn
        {
            get
            {
                return _eGroup.OwnerIDAsInt;
            }
        }

        public override GroupMemberType GroupType
        {
            get { return GroupMemberType.GroupTasks; }
        }

		protected override bool CanItemPaste
		{
			get
			{
				return true;
			}
		}
		
		public override bool CanAcceptPaste
		{
			get
			{
				// We don't need the arg event args because 
				// we making a call to see if we can paste
				// the cut nodes not a drag-drop move
				return GetDragDropEffects( null, TreeListNode.CutCopyNodes ) != DragDropEffects.None;
			}
        }

        protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            // Only task and group drops go to the shared handling; anything else selects this node
            // and is passed to the root.
            if (IsTaskNodeDrop(nodes) || IsGroupNodeDrop(nodes))
            {
                base.DragDrop(e, nodes);
            }
            else
            {
                TreeView.SelectedNode = this;
                RootNode.DoDragDrop(e, nodes);
            }
			
		}

		protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
		{
			// Reuses the drop path with no event, so the cut flag is read from
			// TreeListNode._cutting rather than from the cutting argument.
			DragDrop( null, nodes);
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			// The new-task item appears only when RightsHelper allows it; its flag also needs the
			// create-modify right and no PatchOnly mode.
			if ( RightsHelper.CanCreateSWDTask() )
			{
				menu.Add( "@" + L10n.GetString( "ToolTip.NewSoftwareDistributionTask" ) + "...", new EventHandler( HandleCreateNewTask ), false, Global.MainForm.NTUser.CheckRights( DALSALORRights.Create_Modify_Scheduled_Tasks ) && !Global.PatchOnly );
			}
			menu.Add( "@" + L10n.GetString("ToolTip.AddNewGroup") + "...", new EventHandler(HandleCreateNewGroup), false );
			base.OnShowContextMenu (menu);
		}

        /// <summary>
        /// The group is created with a unique name, appended without sorting, selected, and opened
        /// for renaming.
        /// </summary>
        void HandleCreateNewGroup(Object sender, System.EventArgs e)
        {
            var entry = (ETaskUserGroup)_eGroup.NewGroup(GetUniqueGroupName());
            var newGroup = new CustomGroupsGroup(entry);
            Nodes.Add( newGroup );
            TreeView.SelectedNode = newGroup;
            newGroup.BeginEdit();
        }
	}
	
	/// <summary>
	/// Root node over every user's tasks, fetched with owner -1; it shows no groups and offers no
	/// export, import or core sync.
	/// </summary>
	public class AllTasksGroup : FilteredTasksGroup
	{
        static ERootTasksGroup CreateFakeAllTasksRootGroup()
        {
            return (ERootTasksGroup)ECustomGroup.GetRoot(GroupMemberType.GroupMyTasksRoot, -1);
        }
			
        public AllTasksGroup() : base(CreateFakeAllTasksRootGroup(), ImageIndexes.Tasks) { }

		public override bool CanExport
		{
			get
			{
				return false;
			}
		}

		public override bool CanImport
		{
			get
			{
				return false;
			}
		}

		public override bool CanCoreSync
		{
			get
			{
				return false;
			}
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			base.OnShowContextMenu (menu);
		}
	}
}
