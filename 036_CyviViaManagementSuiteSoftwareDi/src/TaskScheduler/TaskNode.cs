/*
 * Wraps one scheduled task as a console tree node. Its TaskSummary lives in the node's Tag and
 * supplies the name, image and column values. The full Task is loaded from RootNode.TaskTable on
 * first use and then cached. Menu, toolbar, rename, delete and properties handlers act on that
 * Task and then usually call RootNode.RefreshAll so the tree reloads. Dropped or pasted targets go
 * to a TaskNodeDragDrop built around the same Task, after which the node updates the owner, saves
 * the task and reselects itself. An edit-rights lookup made once per node, combined with the
 * task's read-only flag, gates rename, cut, paste, drag and delete.
 */
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Queries;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{   
	public class TaskNode : BaseWinUINode
	{
		protected Task					_task					= null;

        /// <summary>
        /// Null means the rights lookup has not run yet, so RightsHelper is asked at most once per
        /// node. A rights change made later is not seen until a new node is built.
        /// </summary>
        private Nullable<bool> _bRightsCheck = null;
        public bool RightsCheck
        {
            get
            {
                // Passing Task here can itself trigger the lazy task load before the rights lookup
                // runs.
                if (!_bRightsCheck.HasValue)
                    _bRightsCheck = RightsHelper.CanEditScheduledTask(Task);

                return _bRightsCheck.Value;
            }
        }

        protected override void OnUpdateImage()
        {
            // update image to distinguish between scheduled tasks and
            // rollout tasks
            ImageIndex = TaskSummary.ImageIndex;
            // The selected image uses the same index, so the icon does not change when the node is
            // selected.
            SelectedImageIndex = TaskSummary.ImageIndex;
        }

        /// <summary>
        /// Static, so other forms can reuse it: a WarningException gets a plain warning box, and
        /// any other exception goes to ErrorForm with its own message.
        /// </summary>
        public static void WarningMessage(Exception ex)
        {
            if (ex is WarningException)
                MessageBox.Show( ex.Message, L10n.GetString( "ScheduledTaskForm.Title" ), MessageBoxButtons.OK, MessageBoxIcon.Warning );
            else
                ErrorForm.ShowError( ex, ex.Message );
        }

        public void HandleException(Exception ex)
        {
            WarningMessage( ex );
            // Other exception types only show the message and leave the tree as it is.
            if( ex is TaskNotFoundException || ex is DataException )
            {
                // update application's view when task was removed from another console
                RootNode.RefreshAll( true );
            }
        }

        /// <summary>
        /// Handles the context menu event that shows the current status
        /// of the task
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void HandleCurrentStatusClick( object sender, EventArgs e )
        {
            try
            {
                // The status form is opened modeless for this task id, so the console stays usable
                // while it is open.
                TaskStatusForm frm = new TaskStatusForm( this.TaskSummary.Id );
                frm.Show();
            }
            catch( Exception ex )
            {
                HandleException( ex );
            }
        }

        public void Cancel()
        {
            // Nothing changes unless the operator answers Yes. Exceptions from Cancel or Update
            // are not caught here and reach the caller.
            if( DialogResult.Yes == MessageBox.Show( L10n.GetString( "CancelTask.Text" ), 
                L10n.GetString( "ScheduledTaskForm.Title" ), MessageBoxButtons.YesNo, MessageBoxIcon.Question ) )
            {
                // Cancel changes the task's state, and Update writes that state before the tree is
                // reloaded to show it.
                Task.Cancel();
                Task.Update();
                RootNode.RefreshAll( true );
            }
        }

        /// <summary>
        /// Handle cancel click from context menu
        /// this will cancel a task that is active
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">empty EventArgs</param>
        private void HandleCancelClick( object sender, EventArgs e )
        {
            Cancel();
        }

        private void HandleStartNow(object sender, EventArgs e)
        {
            // check if the task have uninstall association in the package.
            if (Task.PushForPackageWithUninstallAssociation())
            {
                //Show warning about the limitation
                string strLimitationMsg = L10n.GetString("Package.UninstallAssoc.LimitationText");
                // OK goes on to start the task, while Cancel returns before anything is started.
                if (MessageBox.Show(strLimitationMsg, "", MessageBoxButtons.OKCancel) == DialogResult.Cancel)
                    return;
            }
            
            //start task
            Task.StartNow( Global.MainForm.CurrentCore );
			// The owner is updated only after the start, and the full refresh then shows the
			// task's new active state.
			Task.UpdateOwner();
            RootNode.RefreshAll( true );
        }

        /// <summary>
        /// Register any additional menu items here
        /// </summary>
        /// <param name="menu"></param>
        protected override void OnShowContextMenu( WinConsoleContextMenu menu )
        {
            // Task can't be started if active
            // or owner doesn't have rights to start tasks
            if( !Task.IsActive() && Task.IsSchedulable() )
            {
                menu.Add( "-" );
                menu.Add( "@" + L10n.GetString( true, "Label.StartNow" ), new EventHandler( HandleStartNow ) );
                menu.Add( "-" );
            }

            // Task can be cancelled if active
            if( Task.CanCancel )
            {
                menu.Add( "-" );
                menu.Add( "@" + L10n.GetString( "ContextMenuItem.Cancel" ), new EventHandler( HandleCancelClick ), false );
                menu.Add( "-" );
            }

            // The status item is offered only when IsCustjob is set, because it opens
            // TaskStatusForm for this task.
            if( Task.IsCustjob )
            {
                menu.Add( "@" + L10n.GetString( "ContextMenuItem.CurrentStatus" ), new EventHandler( HandleCurrentStatusClick ) );
            }
        }

        /// <summary>
        /// No Task is given here, so the Task getter loads it from the task table on first access.
        /// </summary>
        public TaskNode( TaskSummary summary ) : base( summary.Name, summary.ImageIndex )
		{
			TaskSummary = summary;
		}

		/// <summary>
		/// The given task is used as is. Because _task is already set, the getter never reloads it
		/// or copies its _eTask into the summary.
		/// </summary>
		public TaskNode(TaskSummary summary, Task task) : base( summary.Name, summary.ImageIndex )
		{
			TaskSummary = summary;
			_task = task;
		}

		// must commit after updating any child components
		public void Commit()
		{
			Task.Commit();
		}

		/// <summary>
		/// Children are kept in insertion order, so the status groups appear in the order
		/// OnShowTreeNodes adds them.
		/// </summary>
		public override bool SortChildren
		{
			get { return false; }
		}

		public string Name
		{
			get { return TaskSummary.Name; }
		}

		public DateTime SortDate
		{
			get { return TaskSummary.SortDate; }
		}

		public string Date
		{
			get { return TaskSummary.Date; }
		}

		public int Id
		{
			get { return TaskSummary.Id; }
		}

		public string Owner
		{
			get { return TaskSummary.Owner; }
		}

		public string ScopeUser
		{
			get
			{
                // A null or empty scope user is shown as the localized "not set" text instead of a
                // blank cell.
                return string.IsNullOrEmpty(TaskSummary.ScopeUser) ? L10n.GetString("ScopeUser.NotSet") : TaskSummary.ScopeUser;
			}
		}
		
		public int OwnerId
		{
			// These setters only forward to Task, so using them forces the task to load. The
			// change is saved only once the task is updated or committed.
			set { Task.OwnerId = value; }
		}
		public int UserGroupId
		{
			set { Task.UserGroupId = value; }
		}

		public string Status
		{
			get { return TaskSummary.Status; }
		}

		public TaskSummary TaskSummary
		{
			// Returns null if Tag holds anything other than a TaskSummary.
			get { return Tag as TaskSummary; }
			// The setter also sets the node text from value.Name, so value must not be null.
			set { Text = value.Name; Tag = value; }
		}

		public Task Task
		{
			get
			{
				if( _task == null )
				{
					// The task table decides between the software distribution loader and the
					// general one by the summary's id.
					if (RootNode.TaskTable.IsSoftwareDistributionTask(TaskSummary.Id))
						_task = RootNode.TaskTable.GetSoftwareDistributionTask( TaskSummary.Id );
			
					else
						_task = RootNode.TaskTable.GetTask( TaskSummary.Id );

                    // make sure any '_eTask' has been refreshed
                    TaskSummary._eTask = _task._eTask;
				}
				// After the first load, the cached instance is returned until the node is rebuilt.
				return _task;
			}
		}

		public override bool CanEditInfo
		{
			// True only once an _eTask is present, for example after the Task getter has copied it
			// into the summary.
			get { return TaskSummary._eTask != null; }
		}
		
		public string DeliveryMethodName
		{
			get { return TaskSummary.MethodName; }
		}

		public string DeliveryMethodType
		{
			get { return TaskSummary.MethodType; }
		}
		
		public string PackageName
		{
			get { return TaskSummary.PackageName; }
		}

        protected override bool CanItemDrag
        {
            get { return this.HasRight; }
        }

        public override string UniqueQualifier
        {
            get { return TaskSummary.Id.ToString(); }
        }

        public string LastSavedBy
        {
            get { return this.TaskSummary.LastSavedBy; }
        }

        public DateTime LastSavedDate
        {
            // This and the other _eTask-based members read TaskSummary._eTask directly, so _eTask
            // must already be set.
            get { return this.TaskSummary._eTask.LastSavedDate; }
        }

        public string LastSavedDateAsString
        {
            get
            {

                // DateTime.MinValue marks a task that was never saved; it is shown as an empty
                // cell rather than the minimum date text. Other dates are formatted with the
                // current culture.
                if (this.TaskSummary._eTask.LastSavedDate == DateTime.MinValue)
                    return String.Empty;

                else
                    return this.TaskSummary._eTask.LastSavedDate.ToString();

            }
        }


        public string SourceCore
        {
            get { return this.TaskSummary.SourceCore;  }
        }

        public int Revision
        {
            get { return this.TaskSummary._eTask.Revision; }
        }

        public string SyncEnabledAsString
        {
            get { return this.TaskSummary._eTask.SyncEnabledAsString; }
        }

        public override bool CanExport
        {
            get { return true; }
        }

        public override ManagementSuite.Data.Exportable ExportableItem
        {
            get { return TaskSummary._eTask; }
        }

		#region failed/completed/active/all group nodes
		public TreeListNode FailedDevicesGroupNode
		{
			get
			{
				// Returns the first matching child, or null when the children have not been
				// created or the task needs no targets.
				foreach( TreeListNode node in Nodes )
					if( node is FailedDevicesGroup )
						return node;
				return null;
			}
		}

		public TreeListNode AllDevicesGroupNode
		{
			get
			{
				foreach( TreeListNode node in Nodes )
					if( node is AllDevicesGroupNode )
						return node;
				return null;
			}
		}
		#endregion
		protected bool IsPublicTask
		{
			get { return Task._eTask.consoleuserid == 1; }
		}

		protected bool IsUDDTask
		{
			get { return Task.IsUDD; }
		}

		protected override void OnShowTreeNodes()
		{
			// The five status groups exist only for tasks that take targets, and their order here
			// is the order shown because children are not sorted.
			if( TaskSummary.TargetsRequired() )
			{
				Nodes.Add( new AllDevicesGroupNode() );
				Nodes.Add( new ActiveDevicesGroup() );
				Nodes.Add( new PendingDevicesGroup() );
				Nodes.Add( new SuccessfullDevicesGroup() );
				Nodes.Add( new FailedDevicesGroup() );
			}

			// If the node is already selected when its children are built, the list pane is filled
			// at once rather than waiting for reselection.
			if( IsSelected )
			{
				ShowListItems();
			}
		}

        public override bool CanRename
        {
            get { return HasRight; }
        }

        public override bool HasRight
        {
            get
            {
                // set readonly if we have the high secured right but doesn't have the Scheduled Task Ownership right.
                // we need this to handle: High Secured task resource and full permission on the folder
                // hierarchy in user management -> user group scope right.
                if (TaskSummary._eTask.ExportableReadOnly)
                    return false;

                // The cached rights lookup is consulted only when the task is not read-only.
                return this.RightsCheck;
            }
        }

        protected override bool OnRename(string text)
        {

			// Limit is 255 characters: a 256-character name is rejected with an error, and
			// returning false keeps the old text.
			if( text.Length > 255 )
			{
				MessageBox.Show( string.Format(L10n.GetString( "ValidationError.NameIsTooLong" ),255),
					L10n.GetString( "ScheduledTaskForm.Title" ),
					MessageBoxButtons.OK, MessageBoxIcon.Error );
				return false;
			
			}

			
			// The rename is stored through the Task first. If it throws, the summary and node text
			// keep the old name.
			Task.Rename( text );
            TaskSummary.Name = text;
            Text = text;

            return true;
        }

        public override bool CanDelete
        {
            get
            {
                // An active task cannot be deleted whatever the rights.
                if (Task.IsActive())
                    return false;

                return HasRight;
            }
        }

        public override void HandleDelete(TreeListNodeCollection nodes)
		{
			base.HandleDelete( nodes );
			// The whole tree is reloaded after the base deletion, so status groups and other nodes
			// that show this task drop it.
			RootNode.RefreshAll( true );
		}

		public override void OnInfoChanged(bool changedOwner)
		{
			// An owner change reloads the whole tree; any other info change is left to the base
			// handling of this node.
			if( changedOwner )
				RootNode.RefreshAll( true );
			else
				base.OnInfoChanged(changedOwner);
		}

        public override bool OnDelete()
		{
			try
			{
				Task.Delete();
                return true;
			}
			catch( Exception ex )
			{
				// Returning false tells the caller the task was not deleted. HandleException may
				// also refresh the tree when the task is already gone.
				HandleException( ex );
                return false;
			}
		}

        public override bool CanProperties
        {
            get { return true; }
        }

        protected override void OnProperties()
        {
            try
            {
                {
                    if (TaskSummary.Id > 0)
                        RootNode.TaskTable.GetTask(TaskSummary.Id);

                    // The panel manager gets this node and the task's XML file and runs as a modal
                    // dialog.
                    ScheduledTaskPanelManager manager = new ScheduledTaskPanelManager(this, Task.XmlFileName, Global.ConnectionString);

                    manager.ShowDialog();

                    if (manager.ChangesCommitted)
                    {

                        // After a committed edit, a fresh Task is built for the same id and the
                        // current console user, then placed in the selected group before the tree
                        // is reloaded.
                        Task newTask = new Task(Task.Id, Global.ConnectionString, ((TreeListNode)Global.MainForm.User).ID);
                        RootNode.AssignToSelectedGroup(newTask);
                        RootNode.RefreshAll(true);
                    }

                    // Runs whether or not changes were committed.
                    manager.CloseDialog();
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public override string[] SupportedToolBarButtons
        {
            get
            {
                // Refresh is always listed first, and the other buttons follow in a fixed order
                // according to the current rights and task state.
                ArrayList buttons = new ArrayList();
                buttons.Add( L10n.GetString( "ToolBar.Refresh" ) );
                if( CanRename )
                    buttons.Add( L10n.GetString( "ToolBar.Rename" ) );
                if( CanProperties )
                    buttons.Add( L10n.GetString( "ToolBar.Properties" ) );
                // The paste button depends on what is currently on the console clipboard, so the
                // list can change between calls.
                if( CanAcceptPaste )
                    buttons.Add( L10n.GetString( "ToolTip.CopyTargetsFromClipboard" ) );
                if (CanDelete)
                    buttons.Add(L10n.GetString("ToolBar.Delete"));
                if( Task.CanCancel )
                    buttons.Add( L10n.GetString( "ToolBar.Cancel" ) );
                return (string[])buttons.ToArray(typeof(string));
            }
        }

		protected override void DragDrop( DragEventArgs e, TreeListNodeCollection nodes )
		{
			AddDraggedNodes( e, nodes );
		}

		protected override DragDropEffects GetDragDropEffects( DragEventArgs e, TreeListNodeCollection nodes )
		{
			return GetDropEffect( e, nodes );
		}

		public void AddItemsFromClipboard()
		{
			AddDraggedNodes( null, CutCopyNodes );
		}

		/// <summary>
		/// A null e comes from clipboard paste, so only the node collection path can add anything.
		/// TaskNodeDragDrop shows its own errors, and the owner update and save below still run
		/// after a failed add.
		/// </summary>
		public void AddDraggedNodes( DragEventArgs e, TreeListNodeCollection nodes )
		{
			TaskNodeDragDrop dragDrop = new TaskNodeDragDrop( Task );
			dragDrop.AddDraggedNodes( e, nodes );

			UpdateOwner();
			Task.Update();
			TreeView.SelectedNode = this;
			Refresh();
		}

		/// <summary>
		/// UDD tasks refuse every drop before the drag data is inspected.
		/// </summary>
		public DragDropEffects GetDropEffect( DragEventArgs e, TreeListNodeCollection nodes )
		{
			// Nothing can be dropped on a UDD task.
			if( Task.IsUDD )
				 return DragDropEffects.None;

            TaskNodeDragDrop dragDrop = new TaskNodeDragDrop( Task );
            return dragDrop.GetDropEffect( e, nodes );
		}

		public void UpdateOwner()
		{
			Task.UpdateOwner();
		}

		#region Clipboard methods

		public override bool CanAcceptPaste
		{
			get
			{
				// Pasting needs an idle task that takes targets, and clipboard nodes whose kind is
				// a valid target.
				if( Task.IsActive() || !TaskNodeDragDrop.IsValidWinConsoleDrop( Task, CutCopyNodes ) || !Task.TargetsRequired() )
					return false;
				return true;
			}
		}

        protected override bool CanItemPaste
        {
            get
            {
                // Paste and cut need edit rights, while copying a task node is always allowed.
                return this.HasRight;
            }
        }

        public override bool CanItemCopy
        {
            get
            {
                return true;
            }
        }

        public override bool CanItemCut
        {
            get
            {
                return this.HasRight;
            }
        }

        protected override void ItemPaste( bool cutting, TreeListNodeCollection nodes )
        {
            this.AddDraggedNodes( null, nodes );
        }

		#endregion

		protected override void OnInitializeColumns( WinConsoleListView listView )
		{
			// UDD tasks show a single status column; other tasks show name, quantity and
			// percentage per status group.
			if( Task.IsUDD )
			{
				listView.Columns.Add( "Status", L10n.GetString( "ColumnHeader.Status" ), 175 );
			}
			else
			{
				listView.Columns.Add( new string[]{"Text"}, L10n.GetString( "Header.Name" ), 200 );
				listView.Columns.Add( new string[]{"Quantity"}, L10n.GetString( "ColumnHeader.Quantity" ), 100 );
				listView.Columns.Add( new string[]{"Percentage"}, L10n.GetString( "ColumnHeader.Percentage" ), 100 );
			}
		}
	}
}
