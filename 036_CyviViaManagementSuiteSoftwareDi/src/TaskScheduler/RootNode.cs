/*
 * Builds and drives the root of the scheduled-task tree. It shows the current user's own task
 * group first, then one group per team, then the public and all-task groups, and it turns dropped
 * or pasted items into new tasks. The constructor stores the instance in a static field and
 * creates the shared TaskTable, so the static helpers (RefreshAll, ExpandTree, DoDragDrop and the
 * rest) work only after one RootNode has been built. A drop goes through DragDrop, which creates
 * the tasks, files the first one into the selected custom group, refreshes the tree from cache and
 * selects that task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Tools.Scripts;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class RootNode : BaseWinUIGroup
	{
        /// <summary>
        /// Name of the drag format that carries a task configuration as a MemoryStream;
        /// GetDragDropEffects and DragDrop both test for it before looking at dragged nodes.
        /// </summary>
        public const string CustomDataFormsFormat = "LDWM_TASK_CFG_DATA";

        /// <summary>
        /// Set by the constructor; every static helper forwards to this instance, so they throw
        /// until a RootNode exists.
        /// </summary>
        protected static RootNode _rootNode = null;

        /// <summary>
        /// Shared task table for the current console user, replaced by RefreshAll when it reloads
        /// from the database.
        /// </summary>
        protected static TaskTable _taskTable;
        public static TaskTable TaskTable
        {
            get
            {
                return _taskTable;
            }
        }

        /// <summary>
        /// Returning false keeps children in the order OnShowTreeNodes adds them.
        /// </summary>
        public override bool SortChildren
        {
            get
            {
                return false;
            }
        }

        #region constructor
        public RootNode(string name) : base(name, 0)
		{
            _taskTable = new TaskTable(Global.ConnectionString, ((TreeListNode)Global.MainForm.User).ID);
            _rootNode = this;
		}
        #endregion constructor

        /// <summary>
        /// Must be paired with EndUpdate, as it suspends redraw of both the tree and the list.
        /// </summary>
        public void BeginUpdate()
        {
            TreeView.BeginUpdate();
            ListView.BeginUpdate();
        }

        public void EndUpdate()
        {
            TreeView.EndUpdate();
            ListView.EndUpdate();
        }

        public override bool CanImport
        {
            get
            {
                return true;
            }
        }

        protected override void OnInitializeColumns(WinConsoleListView listView)
        {
            listView.Columns.Add("Name", L10n.GetString("ColumnHeader.Name"), 200);
            listView.Columns.Add("SourceCore", L10n.GetString("ColumnHeader.SourceCore"), 100);
            listView.Columns.Add("Revision", Resources.GetString("ColumnHeader.Revision"), 45);
            listView.Columns.Add("SyncEnabledAsString", Resources.GetString("ColumnHeader.SyncEnabled"), 80);
        }

        protected override void OnShowTreeNodes()
        {
            // The user's own group is added first, so ExpandTreeUsingTask, which takes the first
            // MyTasksGroup holding the task, prefers it over a team group holding the same task.
            this.Nodes.Add(new MyTasksGroup(((TreeListNode)Global.MainForm.User).ID));
            List<DBConsoleUser> teams = Global.MainForm.NTUser.Teams;
            foreach (DBConsoleUser team in teams)
            {
                // One MyTasksGroup per team, keyed by the team's console user id.
                MyTasksGroup node = new MyTasksGroup(team.ConsoleUser_Idn);
                Nodes.Add(node);
            }
			this.Nodes.Add(new PublicTasksGroup());
			this.Nodes.Add(new AllTasksGroup());
        }

        /// <summary>
        /// Refreshes all Tasks, reloading data from the database unless fromCache is set.
        /// </summary>
    	public static void RefreshAll(bool fromCache)
        {
            TreeRefresh refresh = null;
            try
            {
                // TreeRefresh brackets the rebuild; the finally block ends it even when reloading
                // throws.
                refresh = new TreeRefresh(_rootNode.TreeView, _rootNode);
                refresh.BeginRefresh();
                // With fromCache false, a new TaskTable is built and its caches are reset before
                // the tree refresh; with true, the existing table is reused as is.
                if( !fromCache )
                {
                        _taskTable = new TaskTable(Global.ConnectionString, ((TreeListNode)Global.MainForm.User).ID);
                        _taskTable.ResetCaches();
                }
                _rootNode.Refresh();
            }
            finally
            {
                if(refresh != null)
                {
                    refresh.EndRefresh();
                }
            }
        }

        public static void ExpandTree(int taskId, Type type)
        {
            _rootNode.ExpandTreeUsingTask(taskId, type);
        }

        public static void ExpandTree(int taskId)
        {
            _rootNode.ExpandTreeUsingTask(taskId);
        }

        public static void ExpandTreeToGroup(int groupId)
        {
            _rootNode.ExpandTreeUsingGroup(groupId);
        }

        public static void AssignToSelectedGroup(Task task)
        {
            _rootNode.AssignTaskToGroup(task);
        }

        public void AssignTaskToGroup(Task task)
        {
			// Only a selected custom group assigns anything; any other selection leaves the task
			// untouched.
			if (TreeView.SelectedNode is CustomGroupsGroup)
			{
				CustomGroupsGroup customGroup = (CustomGroupsGroup)TreeView.SelectedNode;

				// The commit happens only when the group changes, and moving the task also makes
				// the group's console user its owner.
				if( task.UserGroupId != customGroup.GroupIdn )
				{
					task.UserGroupId = customGroup.GroupIdn;
					task.OwnerId = customGroup.ConsoleUserIdn;
					task.Commit();
				}
			}
        }

        public void ExpandTreeUsingTask(Int32 taskid)
        {
            // Defaults to searching the MyTasksGroup children.
            ExpandTreeUsingTask(taskid, typeof(MyTasksGroup));
        }

        public void ExpandTreeUsingTask(Int32 taskid, Type type)
        {
            string fullyQualifiedPath = "";
            Expand();
			foreach (TreeListNode n in this.Nodes)
			{
                // Exact type comparison: subclasses of the given type are not searched, and the
                // search stops at the first group that holds the task.
                if (n.GetType() == type)
                {
                    TaskNode foundNode = ((TaskGroup)n).FindTaskNode(taskid);
                    if (foundNode != null)
                    {
                        fullyQualifiedPath = foundNode.FullyQualifiedPath;
                        break;
                    }
                }
			}
            if (fullyQualifiedPath != "")
            {
				// The path is resolved again from the root to select the node; if nothing is
				// found, the selection stays null and nothing is scrolled into view.
				TreeView.SelectedNode = FindFullyQualifiedChild(fullyQualifiedPath, true);
				if( TreeView.SelectedNode != null)
					TreeView.SelectedNode.EnsureVisible();
            }
        }

        public void ExpandTreeUsingGroup(Int32 groupId)
        {
            string fullyQualifiedPath = "";
			foreach (TreeListNode n in Nodes)
			{
                // Unlike the task lookup, any TaskGroup subclass is searched here, in tree order,
                // and the first group node with the id wins.
                if (n is TaskGroup)
                {
                    CustomGroupsGroup foundNode = ((TaskGroup)n).FindGroupNode(groupId);
                    if (foundNode != null)
                    {
                        fullyQualifiedPath = foundNode.FullyQualifiedPath;
                        break;
                    }
                }
			}
            if (fullyQualifiedPath != "")
            {
				TreeView.SelectedNode = FindFullyQualifiedChild(fullyQualifiedPath, true);
				if( TreeView.SelectedNode != null)
					TreeView.SelectedNode.EnsureVisible();
            }
        }

        /// <summary>
        /// Static entry points for drag and drop handled outside this node; both need a constructed
        /// root.
        /// </summary>
        public static void DoDragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
            _rootNode.DragDrop(e, nodes);
        }
        public static DragDropEffects DoGetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            return _rootNode.GetDragDropEffects(e, nodes);
        }
        /// <summary>
        /// Creates tasks from one of three sources, checked in order: a MemoryStream in the custom
        /// format, Script nodes, or task-config nodes. The type of the first node decides which
        /// node branch runs, and every new task gets the owner from GetOwnerId.
        /// </summary>
        protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
        {
			try
			{
				ArrayList newTasks = new ArrayList();
				int ownerId = GetOwnerId();

				if (e != null && e.Data.GetDataPresent(CustomDataFormsFormat))
				{//we've got a Custom Data Forms XML memory stream to turn into a task
					object data = e.Data.GetData(CustomDataFormsFormat);	// Get the data 
					// Custom-format data that is not a MemoryStream is ignored, and no task is
					// made.
					if (data is MemoryStream) 
					{
                        Task newTask = Task.Create((data as MemoryStream), Global.ConnectionString, ownerId);
                        newTasks.Add(newTask.Id);
					}
				}
				else if( nodes != null && nodes.Count > 0)
				{
					if (nodes[0] is Script)
					{
						foreach(object node in nodes)
						{
							// Null or non-script entries are skipped; ScheduleCustomScript returns
							// the new task's id, which joins the ids from Task.Create in the same
							// list.
							if( node != null && node is Script )
								newTasks.Add(_taskTable.ScheduleCustomScript((node as Script).Name, ownerId));
						}
					}
					else if (nodes[0] is ITaskConfigNode)
					{
						// Each node is cast to ITaskConfigNode, so a non-config item in the
						// collection throws and ends in the error dialog below, after the earlier
						// tasks were already created.
						foreach(ITaskConfigNode node in nodes)
						{
							int taskConfigId = node.TaskConfigId;
							string taskName = node.TaskName;
							Task newTask = Task.Create(taskName, taskConfigId, Global.ConnectionString, ownerId);
							newTasks.Add(newTask.Id);
						}
					}
				}

				// Only the first created task is filed into the selected custom group and selected
				// in the tree; dropping three scripts, for example, creates three tasks but
				// assigns and selects just the first.
				if( newTasks.Count > 0 )
				{
                    Task task = new Task((int)newTasks[0], Global.ConnectionString, ownerId);
					AssignTaskToGroup(task);
					// Cached refresh: the task table is not rebuilt here.
					RefreshAll(true);
					ExpandTreeUsingTask((int)newTasks[0]);
				}
			}
			catch (WarningException warning)
			{
				// A WarningException is shown as a warning box titled with the scheduled tasks
				// tab; any other exception goes to the error form, so nothing propagates to the
				// drag source.
				MessageBox.Show(warning.Message, L10n.GetString("Tab.ScheduledTasks"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
            catch (Exception exception)
            {
            	ErrorForm.ShowError(exception, exception.Message);
            }
        }

        /// <summary>
        /// A little nasty function to get the appropriate owner.
        /// Will use the owner of the first selected node, or the current user if
        /// none is selected.
        /// </summary>
        public int GetOwnerId()
        {
            int ownerId = ((TreeListNode)Global.MainForm.User).ID;
            if (SelectedNodes.Count > 0)
            {
                try
                {
                    ownerId = SelectedNodes[0].ExportableItem.OwnerID.Value;
                }
                catch
                {
                    //The selected node will not always be something that has an owner Id
                    //in that case use the current users
                }
            }
            return ownerId;
        }

        /// <summary>
        /// Determines if the NodeCollection is a valid drop from the WinConsole
        /// </summary>
        public static bool IsValidWinConsoleDrop(TreeListNodeCollection nodes)
        {
            if (nodes != null && nodes.Count > 0)
            {
                // Only the first node is checked, matching how DragDrop picks its branch.
                if(nodes[0] is Script || nodes[0] is ITaskConfigNode)
                    return true;
            }
            return false;
        }
        protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
        {
            // CheckAutoExpand runs on every drag-over, before the effect is chosen.
            CheckAutoExpand();
            if (e != null && e.Data.GetDataPresent(CustomDataFormsFormat))
                return DragDropEffects.Copy;
            if (IsValidWinConsoleDrop(nodes))
                return DragDropEffects.Copy;
            else
                return DragDropEffects.None;
        }

        public override bool CanAcceptPaste
        {
            get
            {
                return true;
            }
        }
        protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
        {
            // Paste reuses the drop logic with no event args, so only the node branches can create
            // tasks.
            DragDrop(null, nodes);
        }
	}
}
