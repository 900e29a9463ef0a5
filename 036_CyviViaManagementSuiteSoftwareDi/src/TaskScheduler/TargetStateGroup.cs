/*
 * Groups a task's target devices by delivery state under a task node. Each subclass fixes the
 * status it asks the task for, its localized title and icon, and how its count is read. Targets
 * are loaded from the parent TaskNode's task on first use and cached as TargetNode objects;
 * showing the list clears that cache, so every display reloads. Deleting targets runs a bulk
 * delete, updates the owning task node and task, then refreshes the whole tree from cache. The
 * all-devices group also hands drag, drop and paste to its parent task node.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public abstract class TargetStateGroup : TreeListNode
	{
		/// <summary>
		/// Cache of loaded targets; when it is empty, the next Targets read queries the task again.
		/// </summary>
		private ArrayList _targetNodes = new ArrayList();
		public abstract string Quantity
		{
			get;
		}
		private TaskMachineStatus _status;
		/// <summary>
		/// The same image index serves as both the normal and the selected icon, and the status
		/// picks which targets Task.GetTargets returns.
		/// </summary>
		public TargetStateGroup(string resxKeyName, TaskMachineStatus status, int imageIndex) : base(L10n.GetString(resxKeyName), imageIndex, imageIndex)
		{
			_status = status;
		}

		/// <summary>
		/// Empty body: state groups add no child tree nodes, and their targets appear only in the
		/// list.
		/// </summary>
		protected override void OnShowTreeNodes()
		{
		}

		/// <summary>
		/// Removes the first cached node with the target's id, then refreshes the parent task node;
		/// the loop stops right after removing.
		/// </summary>
		public void RemoveTargetFromTargetNodes(Target target)
		{
			foreach (TargetNode node in _targetNodes)
			{
				if (target.Id == node.Target.Id)
				{
					_targetNodes.Remove(node);
					break;
				}
			}
			(Parent as TaskNode).Refresh();
		}

		protected override void OnShowListItems(ArrayList items)
		{
			// Clearing first makes Targets reload from the task, so each display shows current
			// data.
			_targetNodes.Clear();
			items.AddRange(TargetNodes);
		}

		public override string[] SupportedToolBarButtons
		{
			get
			{
				// Export is offered only when targets are cached and exactly one node is selected;
				// otherwise only Refresh is offered.
				if(_targetNodes.Count > 0 && TreeListControl.SelectedNodes != null && TreeListControl.SelectedNodes.Count == 1)
					return new string[]{L10n.GetString("ToolBar.Refresh"), L10n.GetString("ToolBar.ExportToCSV")};
				return new string[]{L10n.GetString("ToolBar.Refresh")};
			}
		}

		/// <summary>
		/// These accessors assume the parent is a TaskNode; any other parent gives null, and
		/// reading Task then throws.
		/// </summary>
		protected Task Task
		{
			get { return TaskNode.Task; }
		}

		protected TaskNode TaskNode
		{
			get { return Parent as TaskNode; }
		}

		protected int TaskId
		{
			get { return Task.Id; }
		}

		/// <summary>
		/// Builds new TargetNode wrappers on each call from Targets; they are separate from the
		/// cached nodes.
		/// </summary>
		public TargetNode[] TargetNodes
		{
			get
			{
				Target[] targets = Targets;
				TargetNode[] nodes = new TargetNode[targets.Length];
				for (int x = 0; x < targets.Length; ++x)
				{
					nodes[x] = new TargetNode(targets[x]);
				}
				return nodes; 
			}
		}

		public Target[] Targets
		{
			get
			{
				ArrayList al = new ArrayList();
				// Only an empty cache triggers a query, so a state with no targets queries again
				// on every read.
				if (_targetNodes.Count == 0)
				{
					foreach (Target target in Task.GetTargets(_status))
					{
						_targetNodes.Add(new TargetNode(target));
					}
				}

				foreach(TargetNode node in _targetNodes)
					al.Add(node.Target);

				return (Target[])al.ToArray(typeof(Target));
			}
		}

		/// <summary>
		/// If any selected target comes from a query or LDAP, that node's own dialog answers for
		/// the whole selection; otherwise the base confirmation is used.
		/// </summary>
		public override bool OnAskDeleteMultiple(TreeListNodeCollection nodes)
		{
			if (nodes != null && nodes.Count > 0 && nodes[0] is TargetNode)
			{
				foreach (TargetNode node in nodes)
				{
					//Ldap nodes have their own delete results dialog
					//so just call the extented Ldap version
					if (node.IsQueryOrLdap())
					{
						return node.AskDelete();
					}
				}
			}
			return base.OnAskDeleteMultiple(nodes);
		}

		public override bool CanDelete
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		/// Deletes only the nodes whose CanDelete allows it, in one bulk call for the current user
		/// and task, then updates the owner, updates the task and refreshes from cache, in that
		/// order.
		/// </summary>
		protected override bool OnDeleteChildren(TreeListNodeCollection nodes)
		{
			try
			{
				TreeView.BeginUpdate();
				ListView.BeginUpdate();

				ArrayList al = new ArrayList();

				foreach( TargetNode node in nodes )
				{
					if( node.CanDelete )
						al.Add(node.Target);
				}

			    Target.BulkDelete(Global.ConnectionString, ((TreeListNode)Global.MainForm.User).ID, Task.Id, (Target[])al.ToArray(typeof(Target)));
				(Parent as TaskNode).UpdateOwner();
				Task.Update();
				
				RootNode.RefreshAll(true);

				return true;
			}
			catch(Exception ex)
			{
				// Any failure shows the error form and returns false; the finally block always
				// resumes drawing of both views.
				ErrorForm.ShowError(ex, ex.Message);
				return false;
			}
			finally
			{
				TreeView.EndUpdate();
				ListView.EndUpdate();
			}
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			listView.Columns.Add(new string[]{"Name"}, L10n.GetString("ColumnHeader.TargetName"), 125);
			listView.Columns.Add(new string[]{"IPAddress"}, L10n.GetString("ColumnHeader.TargetIPAddress"), 100);
			listView.Columns.Add(new string[]{"Status"}, L10n.GetString("ColumnHeader.TargetStatus"), 125);
			listView.Columns.Add(new string[]{"Result"}, L10n.GetString("ColumnHeader.TargetResult"), 125);
			listView.Columns.Add(new string[]{"ReturnCode"}, L10n.GetString("ColumnHeader.TargetReturnCode"), 80);
			listView.Columns.Add(new string[]{"Hostname"}, L10n.GetString("ColumnHeader.TargetHostname"), 255);
			listView.Columns.Add(new string[]{"LdapObjectName"}, L10n.GetString("ColumnHeader.LdapObjectName"), 125);
			listView.Columns.Add(new string[]{"QueryName"}, L10n.GetString("ColumnHeader.QueryName"), 125);
			listView.Columns.Add(new string[]{"CustomMessage"}, L10n.GetString("ColumnHeader.CustomMessage"), 124);
			listView.Columns.Add(new string[]{"LogFile"}, L10n.GetString("ColumnHeader.LogFile"), 100);
		}

		public string Percentage
		{
			get
			{
				// Quantity is a string, so it is parsed back to an int before the task computes
				// the percentage; "5", for example, becomes 5.
				return Task.GetPercentage(Convert.ToInt32(Quantity)).ToString();
			}
		}
	}

	public class ActiveDevicesGroup : TargetStateGroup
	{
		/// <summary>
		/// Each subclass pairs a resource key with the status it lists and its icon index; this one
		/// lists Checked targets.
		/// </summary>
		public ActiveDevicesGroup() : base("TreeNode.ActiveTasks", TaskMachineStatus.Checked, 8)
		{

		}
		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}
		public override bool CanDelete
		{
			get
			{
				return false;
			}
		}
		public override string Quantity
		{
			get
			{
				return Task.ActiveTargetsCount.ToString();
			}
		}
	}

	public class PendingDevicesGroup : TargetStateGroup
	{
		public PendingDevicesGroup() : base("TreeNode.PendingTasks", TaskMachineStatus.Unchecked, 10)
		{

		}
		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}
		public override string Quantity
		{
			get
			{
				return Task.PendingTargetsCount.ToString();
			}
		}
	}

	public class SuccessfullDevicesGroup : TargetStateGroup
	{
		public SuccessfullDevicesGroup() : base("TreeNode.CompletedTasks", TaskMachineStatus.Completed, 1)
		{

		}
		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}
		public override string Quantity
		{
			get
			{
				return Task.CompletedTargetsCount.ToString();
			}
		}
	}

	public class FailedDevicesGroup : TargetStateGroup
	{
		public FailedDevicesGroup() : base("TreeNode.FailedTasks", TaskMachineStatus.Failed, 4)
		{

		}
		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}
		public override string Quantity
		{
			get
			{
				return Task.FailedTargetsCount.ToString();
			}
		}
	}

	public class AllDevicesGroupNode : TargetStateGroup
	{
		/// <summary>
		/// Lists every target regardless of state, counted by AllTargetsCount.
		/// </summary>
		public AllDevicesGroupNode() : base("TreeNode.AllDevices", TaskMachineStatus.All, 13)
		{
		}

		public override string Quantity
		{
			get
			{
				return Task.AllTargetsCount.ToString();
			}
		}

		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Drops onto this group are handled by the parent task node, and paste passes null event
		/// args to the same method.
		/// </summary>
		protected override void DragDrop(DragEventArgs e, TreeListNodeCollection nodes)
		{
			this.TaskNode.AddDraggedNodes(e, nodes);
		}
		protected override DragDropEffects GetDragDropEffects(DragEventArgs e, TreeListNodeCollection nodes)
		{
			return this.TaskNode.GetDropEffect(e, nodes);
		}

		public override bool CanAcceptPaste
		{
			get
			{
				return this.TaskNode.CanAcceptPaste;
			}
		}
		/// <summary>
		/// Item paste is always allowed here, while CanAcceptPaste follows the parent task node.
		/// </summary>
		protected override bool CanItemPaste
		{
			get
			{
				return true;
			}
		}
		protected override void ItemPaste(bool cutting, TreeListNodeCollection nodes)
		{
			this.TaskNode.AddDraggedNodes(null, nodes);
		}
	}
}
