/*
 * Shows one user-made task folder as a tree node: it loads its own tasks and subfolders, reports
 * the user's rights and handles editing. Tasks are read by this group's ID, and each subfolder
 * becomes another node of this type, so the tree nests to any depth. The rights checks depend on
 * the group's owner ID, where owner 1 marks a public group. Paste goes through the same path as
 * drag and drop, and a folder created from the context menu opens at once for renaming.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.UserManagement.Business;
using Global=CyviVia.ManagementSuite.WinConsole.Global;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public partial class CustomGroupsGroup : FilteredTasksGroup
	{
		private GroupMemberType _groupType;

		override protected TaskSummary[] GetTasks()
		{
            ArrayList taskList = new ArrayList();
		    // Loads every task whose custom-group column holds this group's ID, so only tasks
		    // filed directly in this folder appear; tasks in subfolders come from their own nodes.
		    var tasks = Exportable.LoadFromDBByColumn(new ETask().GetType(), DBLoadSaveLevel.Basic, "USER_CUSTOMGROUP_IDN", this._eGroup.ID);
            foreach(ETask task in tasks)
            {
                TaskSummary taskSummary = new TaskSummary(task);
                taskList.Add(taskSummary);
            }
            return (TaskSummary[])taskList.ToArray(typeof(TaskSummary));
        }

		/// <summary>
		/// Adds one child node per subgroup; each child fills itself the same way, which builds the
		/// tree recursively.
		/// </summary>
		override protected void AddGroups(TaskTable table)
		{
		    int ownerIdn = this._eGroup.OwnerIDAsInt;

            var result = this._eGroup.FindSubGroups(); 
			foreach (ETaskUserGroup eCustomGroup in result)
			{
				this.Nodes.Add(new CustomGroupsGroup(eCustomGroup));
			}
		}

        public string Name
        {
            get
            {
                return this._eGroup.Name;
            }
        }

		public override int ConsoleUserIdn
		{
			get
			{
				return this._eGroup.OwnerIDAsInt;
			}
		}

		override public GroupMemberType GroupType
		{
			get {return _groupType;}
		}

		/// <summary>
		/// A public group (owner 1) needs the public create/manage right; groups owned by anyone
		/// else are always allowed.
		/// </summary>
		public override bool HasRight
		{
			get
			{
				if(this._eGroup.OwnerID == 1)
				{
					return Global.MainForm.NTUser.CheckRights(DALSALORRights.SoftwareTasksPublicCreateManage, default(DALSALORRights));
				}
				return true;
			}
		}

		/// <summary>
		/// Picks the top-level group this folder belongs under: owner 1 gives the public group, an
		/// owner ID above 1 gives the user's own tasks, and any other ID, for example 0, gives all
		/// tasks.
		/// </summary>
		public override System.Type BaseType
		{
			get
			{
				if(this._eGroup.OwnerID == 1)
				{
					return typeof(PublicTasksGroup);
				}
				else if(ConsoleUserIdn > 1)
				{
					return typeof(MyTasksGroup);
				}
				else
				{
					return typeof(AllTasksGroup);
				}
			}
		}

		override protected bool CanItemPaste
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// A read-only group can never be cut, even when the user holds the right.
		/// </summary>
		public override bool CanItemCut
		{
			get
			{
			    if (this._eGroup.ExportableReadOnly)
			    {
			        return false;
			    }
				return this.HasRight;
			}
		}
		public override bool CanItemCopy
		{
			get
			{
			    return Global.MainForm.NTUser.CheckRights(DALSALORRights.SoftwareTasksCopy, default(DALSALORRights));
            }
		}

		/// <summary>
		/// Asks the drop-effect check about the nodes waiting on the clipboard, with no drag event,
		/// so pasting is offered only when dropping them here would be allowed.
		/// </summary>
		public override bool CanAcceptPaste
		{
            get { return GetDragDropEffects(null, CutCopyNodes) != DragDropEffects.None; }
		}
		override protected bool CanItemDrag
		{
			get
			{
				return this.CanItemCopy;
			}
		}

		public override bool CanEditInfo
		{
			get
			{
				return this._eGroup != null;
			}
		}

        public override Exportable ExportableItem
        {
            get
            {
                return this._eGroup;
            }
        }

		public void SetUserId(int userId)
		{
		    this._eGroup.SetOwner(null, userId);
		}

		/// <summary>
		/// Task and group nodes are handled by the base class; any other kind of node is passed to
		/// the root node after this folder is made the selected node, which makes it the drop
		/// target.
		/// </summary>
		override protected void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
		{
			if(IsTaskNodeDrop(nodes) || IsGroupNodeDrop(nodes))
			{
				base.DragDrop(e, nodes);
			}
			else
			{
				this.TreeView.SelectedNode = this;
				RootNode.DoDragDrop(e, nodes);
			}
		}

		/// <summary>
		/// Pasting reuses the drag-drop path with no event arguments, so both follow the same
		/// rules.
		/// </summary>
		override protected void ItemPaste(bool cutting, TreeListNodeCollection nodes)
		{
			this.DragDrop(null, nodes);
		}

        public override bool CanDelete
        {
            get
            {
                if (this._eGroup.ExportableReadOnly)
                {
                    return false;
                }
                return true;
            }
        }

		/// <summary>
		/// Walks the subtree recursively and deletes each task's record; the nodes stay in the
		/// tree.
		/// </summary>
		public void DeleteTasks()
		{
			foreach(TreeListNode node in this.Nodes)
			{
				if(node is TaskNode)
				{
					((TaskNode)node).Task.Delete();
				}
				else if(node is CustomGroupsGroup)
				{
					((CustomGroupsGroup)node).DeleteTasks();
				}
			}
		}

        public override bool OnDelete()
        {
            this._eGroup.Delete();
            return true;
        }

		public override bool OnAskDeleteSingle()
		{
			return DialogResult.Yes == MessageBox.Show(
                string.Format(L10n.GetString("Message.AskRemoveSingleGroup"), this.Text)
				, L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Copies the child nodes into a separate list first, because removing a task node while
		/// looping over Nodes would change the collection during the loop.
		/// </summary>
		public void RemoveTasks()
		{
			ArrayList nodes = new ArrayList();
			foreach(TreeListNode node in this.Nodes)
			{
				nodes.Add(node);
			}

			foreach(TreeListNode node in nodes)
			{
				if (node is TaskNode)
				{
					((TaskNode)node).Remove();
				}
				else if (node is CustomGroupsGroup)
				{
					((CustomGroupsGroup)node).RemoveTasks();
				}
			}
		}

		public override bool CanRename
		{
			get
			{
                if (this._eGroup.ExportableReadOnly)
                {
                    return false;
                }
				return this.HasRight;
			}
		}

        /// <summary>
        /// Names longer than 255 characters are rejected before the database is touched, and false
        /// cancels the edit.
        /// </summary>
        override protected bool OnRename(string text)
        {
            if (text.Length > 255)
            {
                MessageBox.Show(
                    string.Format(L10n.GetString("ValidationError.NameIsTooLong"), 255)
                    , L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }
            try
            {
                CustomGroup.RenameGroup(Global.ConnectionString, this._eGroup.ID, text);
            }
            catch (CustomGroupDuplicateException)
            {
                MessageBox.Show(
                    string.Format(L10n.GetString("Error.Group.Rename.DuplicateName"), 255)
                    , L10n.GetString("ScheduledTaskForm.Title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                RootNode.RefreshAll(true);
                return false;
            }

            this.Text = text;
            this._eGroup.Name = text;
            return true;
        }

		/// <summary>
		/// The new-task item is added only when the user may create tasks, and its last argument
		/// also needs the create right and no patch-only mode; the new-folder item is always added.
		/// </summary>
		override protected void OnShowContextMenu(WinConsoleContextMenu menu)
		{
            if (RightsHelper.CanCreateSWDTask())
            {
                menu.Add("@" + L10n.GetString("ToolTip.NewSoftwareDistributionTask") + "...", new EventHandler(this.HandleCreateNewTask), false
                    , Global.MainForm.NTUser.CheckRights(DALSALORRights.SoftwareTasksCreate) && !Global.PatchOnly);
            }
            menu.Add("@" + L10n.GetString("ToolTip.AddNewGroup") + "...", new EventHandler(this.HandleCreateNewGroup), false);
			base.OnShowContextMenu(menu);
		}

        #region "Event handlers"

        public override void HandleImportClick(object sender, EventArgs e)
        {
            ImportExportForm.Import(Global.MainForm, this._eGroup);
        }

		/// <summary>
		/// The new group gets a generated unique name, and editing starts at once so the user can
		/// rename it through OnRename.
		/// </summary>
		private void HandleCreateNewGroup(object sender, EventArgs e)
		{
		    string name = GetUniqueGroupName();
            var eGroup = (ETaskUserGroup)this._eGroup.NewGroup(name);
            CustomGroupsGroup newNode = new CustomGroupsGroup(eGroup);
            Nodes.Add(newNode);
            
			TreeView.SelectedNode = newNode;
            newNode.BeginEdit();
		}

		#endregion
    }
}
