/*
 * Wraps one scheduled-task target, kept in Tag, as a tree-list node that sits under a target-state
 * group, which in turn sits under a TaskNode, so many members reach the task through
 * Parent.Parent. The toolbar buttons and context-menu items it offers depend on whether the target
 * has a log, whether the parent task is active and whether the task's failed-devices group is
 * selected. Deleting removes the target from the task, the list view and its group, then refreshes
 * the owner task node. Retry matches the selected list item names to the task's failed-download
 * targets, marks those machines, reschedules the task and commits it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Inventory;
using CyviVia.ManagementSuite.WinConsole.Tools.OSDEnhance;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using System.Collections;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class TargetNode : CyviVia.ManagementSuite.WinConsole.TreeListNode
	{
		public TargetNode(Target target) : base(target.Name, target.ImageIndex, target.ImageIndex)
		{
			Tag = target;
		}
		public override object ListViewData
		{
			get { return Target.ListViewData; }
		}
	
		public override string[] SupportedToolBarButtons
		{
			get	
			{
				ArrayList toolbarButtons = new ArrayList();
				
				toolbarButtons.Add(L10n.GetString("ToolBar.Refresh"));
				
				if (CanDelete)
					toolbarButtons.Add(L10n.GetString("ToolBar.Delete"));

				// An empty LogFile means the target has no log, and the context menu applies the
				// same test.
				if (Target.LogFile != "")
					toolbarButtons.Add(L10n.GetString("ContextMenuItem.ViewLogFile"));
				
				if (IsFailedTaskNodeSelected)
					toolbarButtons.Add(L10n.GetString("ContextMenuItem.RetryTask"));

				return (string[])toolbarButtons.ToArray(typeof(string));
			}
		}

		public Target Target
		{
			get { return Tag as Target; }
		}

		public override bool CanItemCopy
		{
			// A target whose ObjId is zero cannot be copied.
			get { return Target.ObjId != 0; }
		}

		public bool IsStaticMachine()
		{
			return this.Target is TargetMachine;
		}

		public bool IsLdapObject()
		{
			return this.Target is CyviVia.ManagementSuite.SoftwareDistribution.Business.TargetLdapObject;
		}

		/// <summary>
		/// Collects the display text of every selected item in the parent's list view; these names
		/// are later matched against failed targets to find their ids.
		/// </summary>
		public System.Collections.ArrayList GetFailedTaskNodeSelectedItems
		{
			get 
			{
				ArrayList targetNames = new ArrayList();

				foreach( ListViewItem item in this.Parent.ListView.Items)
				{
					if (item.Selected)
						targetNames.Add(item.Text);
				}

				return targetNames;
			}
		}

		public bool IsFailedTaskNodeSelected
		{
			get 
			{
				TaskNode taskNode = GetParentTaskNode();

				if (taskNode != null)
				{
					CyviVia.ManagementSuite.WinConsole.TreeListNode failedDevicesGroupNode = taskNode.FailedDevicesGroupNode;
					// True only when the task has a failed-devices group and that group is the
					// selected node.
					return (failedDevicesGroupNode != null && failedDevicesGroupNode.IsSelected);
				}

				return false;
			}
		}

		private Task GetParentTask()
		{
			return GetParentTaskNode().Task;
		}

		private TaskNode GetParentTaskNode()
		{
			// Expects the grandparent to be the task node; if it is not, the "as" cast yields
			// null.
			return Parent.Parent as TaskNode;
		}

		public override bool CanDelete
		{
			get	
			{
				// A target cannot be deleted while its parent task is active.
				if (GetParentTask().IsActive())
					return false;

				return true;

			}
		}

		public bool AskDelete()
		{
			DialogResult ok = MessageBox.Show(L10n.GetString("Question.DeleteLdapOrQueryObjects"),
				L10n.GetString("Tab.ScheduledTasks"),
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Question);
			return ok == DialogResult.Yes;
		}
		public override bool OnAskDeleteSingle()
		{
			// Query and LDAP sources, and LDAP objects that resolve to more than one user target,
			// get a special confirmation question; all other targets use the base prompt.
			if (IsQueryOrLdap() || MoreThanOneLdapUserResolvedTargets())
				return AskDelete();
			return base.OnAskDeleteSingle ();
		}
		public override bool OnDelete()
		{
			try
			{
				// The target is deleted from the task first, so if that throws, the node stays in
				// the list and the group and the error is shown.
				Target.DeleteFromTask();
				Parent.ListView.RemoveItem(this);
				(Parent as TargetStateGroup).RemoveTargetFromTargetNodes(Target);
				this.GetParentTaskNode().UpdateOwner();
				return true;
			}
			catch(Exception e)
			{
				Errors.ErrorForm.ShowError(e, e.Message);
				return false;
			}
		}

		public bool IsQueryOrLdap()
		{
			if (this.Target.TypeOfSource == (int) TargetTypeOfSource.SourceLDAPGroup ||
				this.Target.TypeOfSource == (int) TargetTypeOfSource.SourceLDAPMachine	  ||
				this.Target.TypeOfSource == (int) TargetTypeOfSource.SourceQuery)
			{
				return true;
			}
			
			return false;
		}
		protected bool MoreThanOneLdapUserResolvedTargets()
		{
			// The type test short-circuits, so the cast and the lookup run only for LDAP objects.
			return this.Target is CyviVia.ManagementSuite.SoftwareDistribution.Business.TargetLdapObject &&
				(this.Target as CyviVia.ManagementSuite.SoftwareDistribution.Business.TargetLdapObject).MoreThanOneLdapUserResolvedTargets(this.Target.TaskId, this.Target.ObjId);
		}

		protected override bool OnBeforeListViewContextMenuClick(WinConsoleMenuItem menuItem, TreeListNodeCollection nodes)
		{
			return base.OnBeforeListViewContextMenuClick (menuItem, nodes);
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{
			base.OnShowContextMenu (menu);

			// do it our way cuz winconsole chokes when you don't:
			if (this.Target.LogFile != "")
				menu.Add("@"+L10n.GetString("ContextMenuItem.ViewLogFile"), new EventHandler(HandleViewLogFile));

			// The task is loaded fresh each time the menu opens, using the current user's node ID,
			// to decide whether to offer provisioning history.
			Task task = new Task(this.Target.TaskId, Global.ConnectionString, ((TreeListNode) Global.MainForm.User).ID);
			if(task.IsServerProvisioning)
				menu.Add("@"+L10n.GetString("ContextMenuItem.ViewTaskHistory"), new EventHandler(HandleViewHistory));

			menu.Add("@"+L10n.GetString("ContextMenuItem.ViewTargetInventory"), new EventHandler(HandleInventoryClick));

			if (IsFailedTaskNodeSelected)
				menu.Add("@"+L10n.GetString("ContextMenuItem.RetryTask"), new EventHandler( HandleRetryTaskClick), true, true);

		}

		public void HandleRetryTaskClick(Object sender, EventArgs e)
		{
			WinconsoleEventArgs wicE = e as WinconsoleEventArgs;
			// The handler returns early unless it has winconsole arguments, is the first handler
			// and has nodes, so the retry runs once per click.
			if (wicE == null || !wicE.bFirstHandler || wicE.Nodes == null)
				return;

			RetryTaskForSelectedFailedMachines();
		}

		public void HandleInventoryClick(Object sender, EventArgs e)
		{
			InventoryForm inventoryForm = new InventoryForm(this.Target.ObjId);
			inventoryForm.Show();
		}

		public void HandleViewHistory(Object sender, EventArgs e)
		{
			IProvisioningFacade sbdFacade = OSDInterfaces.GetProvisioningFacade();
			sbdFacade.DisplayComputerProvisioningHistory(this.Target.TaskId,this.Target.Id);
		}
		
		public void HandleViewLogFile(Object sender, EventArgs e)
		{
			try
			{
				// open log, read the file to a temp file
				TaskLog tLog = new TaskLog();
				// The log text is read by task id and target object id, then written to a
				// temporary .txt file so the shell opens it in the default text viewer.
				string strBuffer = tLog.ReadLog(Global.ConnectionString, this.Target.TaskId, this.Target.ObjId);
				string strTempBase = Path.GetTempFileName();
				string strTempFile = strTempBase + ".txt";
				File.Move(strTempBase, strTempFile);

				// Open the stream and write it out.
				StreamWriter sw = File.CreateText(strTempFile);
			 	sw.Write(strBuffer);
				sw.Close();

				ProcessStartInfo PSInfo = new ProcessStartInfo(strTempFile);
				System.Diagnostics.Process.Start(PSInfo);
			}
			catch(Exception ex)
			{
				Errors.ErrorForm.ShowError(ex, ex.Message);
			}
		}

		public void RetryTaskForSelectedFailedMachines()
		{
			Task task = this.GetParentTask();

			// If the task has no failed targets, there is nothing to retry.
			if (task.FailedTargetsCount <= 0)
				return;

			ArrayList machineIDs = GetFailedMachineIDs(task);

			task.SetMachinesToFailedRetrying(BuildCSVIDList(machineIDs));
			// The machines are marked for retry before rescheduling, and only Commit stores both
			// changes.
			task.SetStartNow(Global.MainForm.CurrentCore, Task.RescheduleType.IncrementScheduleTime);
			task.Commit();
		}

		private ArrayList GetFailedMachineIDs(Task task)
		{
			ArrayList selectedTargetNames = this.GetFailedTaskNodeSelectedItems;
			Target[] targetsWithFailedStatus = task.GetTargets(TaskMachineStatus.TaskMachineStatus_FailedDownload);

			ArrayList selectedTargetIDs = new ArrayList();
			// Matching is by name. For example, with failed targets A (id 7) and B (id 9) and only
			// "B" selected, the result is [9]; if two failed targets share the selected name, both
			// ids are added.
			foreach(Target selectedTargetName in targetsWithFailedStatus)
			{
				foreach( string targetName in selectedTargetNames)
				{
					if (targetName == selectedTargetName.Name)
						selectedTargetIDs.Add(selectedTargetName.Id);
				}
			}

			return selectedTargetIDs;
		}

		private string BuildCSVIDList(ArrayList list)
		{
			// For example, [7, 9] builds "7,9,", and the trailing comma is trimmed to give "7,9";
			// an empty list yields an empty string.
			string csv = string.Empty;
			foreach(object id in list)
				csv += id.ToString() + ",";

			if (csv.Length > 0)
				csv = csv.Substring(0, csv.Length - 1);

			return csv;
		}
	}
}
