/*
 * Shows scheduled tasks in a tree with a toolbar of task actions, and keeps the view current with
 * two timers. The constructor builds the tree, shares one cached image list across the tree, tasks
 * and targets, and fills the toolbar. It also decides which buttons are fixed from the user's
 * rights and the edition flags. Every toolbar click goes through one dispatcher that acts on the
 * first selected node and shows any exception in the error dialog. A slow timer reruns
 * RootNode.RefreshAll while the tool has focus, and a faster one refreshes only a selected task
 * that is active or DoNow.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Tools;
using CyviVia.ManagementSuite.WinConsole.Users;
using WarningException = CyviVia.ManagementSuite.SoftwareDistribution.Business.WarningException;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class TaskSchedulerForm : ToolForm, IScheduler
	{
		/// <summary>
		/// Supplies the tree, the list view and the selection that every toolbar action and timer
		/// tick reads; only SelectedNodes[0] is ever used.
		/// </summary>
		private TreeListControl treeListControl;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBar scheduledTasksToolBar;
		/// <summary>
		/// Root of the task tree; SelectTask and the active-task timer bracket their tree work with
		/// its BeginUpdate and EndUpdate.
		/// </summary>
		private RootNode _rootNode;
		private System.Windows.Forms.ImageList treeImageList;
		private System.Windows.Forms.ImageList toolBarImageList;
		private System.Windows.Forms.ToolBarButton refreshBtn;
		private System.Windows.Forms.ToolBarButton deleteBtn;
		private System.Windows.Forms.ToolBarButton renameBtn;
		private System.Windows.Forms.ToolBarButton separator1;
		private System.Windows.Forms.ToolBarButton separator2;
		private System.Windows.Forms.ToolBarButton propertiesBtn;
		private System.Windows.Forms.ToolBarButton exportBtn;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ToolBarButton scheduleScriptBtn;
		private System.Windows.Forms.ToolBarButton createHandHeldBtn;
		private System.Windows.Forms.ToolBarButton _newSoftwareDistributionTaskToolBarButton;
		private System.Windows.Forms.ToolBarButton separator3;
		private System.Windows.Forms.ToolBarButton separator4;
		private System.Windows.Forms.ToolBarButton _copyTargetsFromClipboardToolbarButton;
		private System.Windows.Forms.ToolBarButton _cancelBtn;
		private System.Windows.Forms.ToolBarButton showLogButton;
		private System.Windows.Forms.Timer _activeSelectionTimer;
		private System.Windows.Forms.ToolBarButton _separator5;
		private System.Windows.Forms.ToolBarButton _customDataFormsButton;
		private System.Windows.Forms.ToolBarButton _clientSetupButton;
		private System.Windows.Forms.ToolBarButton _scheduleInventoryScanBtn;
		private System.Windows.Forms.ToolBarButton retryTaskBtn;
		private System.Windows.Forms.ToolBarButton helpBtn;
		private System.Windows.Forms.Timer refreshTimer;

		/// <summary>
		/// Loaded in this order into the shared view list, so each image's index is its position
		/// here, provided no earlier file fails to load.
		/// </summary>
		private static readonly string[] bitmaps = new string[]
		{
			"swdAllScheduledTasks.bmp", "swdcompletedjob.bmp", "refresh.bmp", "swdDeliveryMethods.bmp",
			"swdFailedJob.bmp", "swdScheduleTask.bmp", "swdNewPackage.bmp", "swdNewScheduledJob.bmp",
			"swdActiveJobs.bmp", "swdUnscheduledJob.bmp", "swdPendingJob.bmp", "APMTask.gif",
			"computer.bmp", "AllDevices.bmp", "swdapplepackage.bmp", "taskall.bmp",
			"taskpublic.bmp", "taskuser.bmp", "TaskState.RecurTrue.bmp", "taskstate.completed.bmp",
			"taskstate.failed.bmp", "target.ldaptarget.bmp", "target.ldapquery.bmp", "target.databasequery.bmp",
			"target.devicegroup.bmp", "target.devicegroup.bmp", "taskuser.bmp", "successfulrecurringtask.bmp",
			"failedrecurringtask.bmp", "privategroup.bmp", "group_target.bmp", "APMTask.gif",
			"target.ldaptarget.bmp", "unmanagedcomputer.bmp"
		};

		/// <summary>
		/// Static, so every form instance and every caller of LoadViewImageList shares one list
		/// that is filled once.
		/// </summary>
		private static System.Windows.Forms.ImageList viewImageList = new System.Windows.Forms.ImageList();
		private static System.Windows.Forms.ImageList _taskImageList = null;
		private static System.Windows.Forms.ImageList _targetImageList = null;

		/// <summary>
		/// Native call, Cdecl, with both strings marshalled as ANSI; the caller treats a return of
		/// 0 as "no task created" and ignores taskId in that case.
		/// </summary>
		[DllImport("sdmakini.dll", EntryPoint = "CreateHandHeldTask", CallingConvention = CallingConvention.Cdecl)]
		internal static extern int CreateHandHeldTask(out int taskId,
			[MarshalAs(UnmanagedType.LPStr)] string username,
			[MarshalAs(UnmanagedType.LPStr)] string password);

		/// <summary>
		/// The order matters: InitializeTreeView first attaches the designer's treeImageList, then
		/// InitializeImageList replaces it with the shared view list.
		/// </summary>
		public TaskSchedulerForm()
		{
			InitializeComponent();
			Localization();
			InitializeTreeView();
			InitializeImageList();
			InitializeToolBar();
		}

		public static System.Windows.Forms.ImageList TaskImageList
		{
			get { return _taskImageList; }
			set { _taskImageList = value; }
		}

		public static System.Windows.Forms.ImageList TargetImageList
		{
			get { return _targetImageList; }
			set { _targetImageList = value; }
		}

		/// <summary>
		/// Fills the shared list on the first call and returns it as-is afterwards. A bitmap that
		/// throws is logged and skipped, so every later image moves down one index. If every load
		/// fails the count stays 0, and the next call tries the whole load again.
		/// </summary>
		internal static System.Windows.Forms.ImageList LoadViewImageList()
		{
			if (viewImageList.Images.Count > 0)
			{
				return viewImageList;
			}

			viewImageList.ColorDepth = ColorDepth.Depth32Bit;
			viewImageList.TransparentColor = Color.Fuchsia;
			viewImageList.ImageSize = new Size(18, 18);

			string resourcePath = Application.StartupPath + "\\resources\\softwaredistribution\\";
			foreach (string bitmap in bitmaps)
			{
				// Blank entries are skipped rather than loaded.
				if (bitmap != "")
				{
					try
					{
						using(Bitmap image = new Bitmap(resourcePath + bitmap)) viewImageList.Images.Add(new Bitmap(image));
					}
					catch (Exception ex)
					{
						RollingLog.Log(string.Format("Error loading bitmap {0}, {1}", resourcePath + bitmap, ex.ToString()));
					}
				}
			}
			return viewImageList;
		}

		/// <summary>
		/// Rebuilds the toolbar list from scratch, replacing the designer's 24-bit Magenta settings
		/// with 32-bit and Fuchsia, which has the same RGB value. Images are addressed by position,
		/// so the add order fixes each button's picture. All adds share one try, so the first
		/// missing file stops the rest and leaves the list partly filled.
		/// </summary>
		private void LoadToolbarImageList()
		{
			string resourcePath = Application.StartupPath + "\\resources\\softwaredistribution\\";
			toolBarImageList.ColorDepth = ColorDepth.Depth32Bit;
			toolBarImageList.TransparentColor = Color.Fuchsia;
			toolBarImageList.ImageSize = new Size(18, 18);
			try
			{
				toolBarImageList.Images.Clear();
				using(Bitmap image = new Bitmap(resourcePath + "refresh.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "delete.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "rename.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "Properties.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "exporttocsv.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "schedulecustomscript.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "schedulehandheldtask.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "swdNewPackage.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "paste.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "cancel.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "log.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "agentconfiguration.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "customdataforms.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "schedule scan.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "retry_task.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
				using(Bitmap image = new Bitmap(resourcePath + "help.bmp")) toolBarImageList.Images.Add(new Bitmap(image));
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
			}
		}

		protected void Localization()
		{
			this.Text = L10n.GetString("ScheduledTaskForm.Title");
		}

		/// <summary>
		/// A rollup database always returns false. The single-feature edition flags return true
		/// without looking at the user. Otherwise the current NT user's rights decide.
		/// </summary>
		private bool HasAgentConfigrationRights()
		{
			if (((CyviVia.ManagementSuite.Database.Database)CyviVia.ManagementSuite.Data.DB.db).IsRollup)
			{
				return false;
			}

			if (Global.RemoteControlOnly || Global.RcInvOnly || Global.RcInvSwdOnly || Global.InventoryOnly)
			{
				return true;
			}

			NTUser user = Global.MainForm.NTUser;
			CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights[] rights = new CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights[2];
			rights[0] = CyviVia.ManagementSuite.UserManagement.Business.DALSALORRights.AgentConfiguration;
			return user.CheckRights(rights);
		}

		/// <summary>
		/// Sets the localized tooltips, then copies each tooltip into the button's Tag. The tree
		/// list control receives those Tag strings as its fixed buttons, so tooltips must be set
		/// before the copy. Refresh, inventory scan and help are always fixed. The rest depend on
		/// agent-configuration rights, the edition flags and RightsHelper checks.
		/// </summary>
		protected void InitializeToolBar()
		{
			LoadToolbarImageList();

			refreshBtn.ToolTipText = L10n.GetString("ToolBar.Refresh");
			deleteBtn.ToolTipText = L10n.GetString("ToolBar.Delete");
			propertiesBtn.ToolTipText = L10n.GetString("ToolBar.Properties");
			renameBtn.ToolTipText = L10n.GetString("ToolBar.Rename");
			exportBtn.ToolTipText = L10n.GetString("ToolBar.ExportToCSV");
			scheduleScriptBtn.ToolTipText = L10n.GetString("CustomScripts.Label");
			_customDataFormsButton.ToolTipText = L10n.GetString("ToolTip.CustomDataForms");
			_clientSetupButton.ToolTipText = L10n.GetString("ToolTip.ClientConfig");
			_cancelBtn.ToolTipText = L10n.GetString("ToolBar.Cancel");
			showLogButton.ToolTipText = L10n.GetString("ContextMenuItem.ViewLogFile");
			createHandHeldBtn.ToolTipText = L10n.GetString("ToolBar.HandHeld");
			_newSoftwareDistributionTaskToolBarButton.ToolTipText = L10n.GetString("ToolTip.NewSoftwareDistributionTask");
			_copyTargetsFromClipboardToolbarButton.ToolTipText = L10n.GetString("ToolTip.CopyTargetsFromClipboard");
			_scheduleInventoryScanBtn.ToolTipText = L10n.GetString("ToolTip.ScheduleInventoryScan");
			retryTaskBtn.ToolTipText = L10n.GetString("ContextMenuItem.RetryTask");
			helpBtn.ToolTipText = L10n.GetString("ToolBar.Help");

			// Runs after every tooltip is set, so each Tag holds the localized text that
			// identifies the button in the fixed list.
			foreach (ToolBarButton button in scheduledTasksToolBar.Buttons)
			{
				button.Tag = button.ToolTipText;
			}

			ArrayList fixedButtons = new ArrayList();
			fixedButtons.Add(refreshBtn.Tag);
			fixedButtons.Add(_scheduleInventoryScanBtn.Tag);
			fixedButtons.Add(helpBtn.Tag);

			if (HasAgentConfigrationRights())
			{
				fixedButtons.Add(_clientSetupButton.Tag);
			}

			if (!Global.PatchOnly && !Global.RemoteControlOnly)
			{
				// Inventory-only editions may get only the data-forms button from this block.
				// Other editions may add scripts, data forms, handheld and new-task buttons, each
				// gated by its own right.
				if (Global.InventoryOnly || Global.RcInvOnly)
				{
					if (RightsHelper.CanDeployCustomDataForm())
					{
						fixedButtons.Add(_customDataFormsButton.Tag);
					}
				}
				else
				{
					if (RightsHelper.CanDeployManagedScripts())
					{
						fixedButtons.Add(scheduleScriptBtn.Tag);
					}
					if (RightsHelper.CanDeployCustomDataForm() && !Global.PeregrineOnly)
					{
						fixedButtons.Add(_customDataFormsButton.Tag);
					}
					// The handheld button additionally needs its own deploy right and is excluded
					// by one edition flag; the new-task button needs only task-creation rights.
					if (RightsHelper.CanCreateSWDTask())
					{
						if (!Global.PeregrineOnly && RightsHelper.CanDeployHandHeld())
						{
							fixedButtons.Add(createHandHeldBtn.Tag);
						}
						fixedButtons.Add(_newSoftwareDistributionTaskToolBarButton.Tag);
					}
				}
			}

			treeListControl.FixedToolBarButtons = (string[])fixedButtons.ToArray(typeof(string));
		}

		/// <summary>
		/// Points the tree list and the static TaskImageList and TargetImageList at the same cached
		/// list, so an index into one means the same image in all three.
		/// </summary>
		private void InitializeImageList()
		{
			viewImageList = LoadViewImageList();
			treeListControl.ViewImageList = viewImageList;
			_taskImageList = viewImageList;
			_targetImageList = viewImageList;
		}

		/// <summary>
		/// Resets the tree to a single expanded root node with the localized "scheduled tasks"
		/// caption.
		/// </summary>
		protected void InitializeTreeView()
		{
			treeListControl.ViewImageList = treeImageList;
			treeListControl.TreeView.Nodes.Clear();
			_rootNode = new RootNode(L10n.GetString("RootNode.ScheduledTasks"));
			treeListControl.SetRootTreeNodes(new TreeListNode[] { _rootNode });
			treeListControl.TreeView.ShowPlusMinus = true;
			treeListControl.TreeView.ShowRootLines = true;
			_rootNode.Expand();
		}

		/// <summary>
		/// Periodic full refresh, skipped while focus is outside the tool. The timer is stopped
		/// during the work and restarted in finally, so a slow refresh cannot overlap the next
		/// tick. A vanished task triggers a forced RefreshAll(true). Warnings and other errors are
		/// shown to the user, and the timer then resumes.
		/// </summary>
		private void refreshTimer_Tick(object sender, System.EventArgs e)
		{
			lock (this)
			{
				if (!Content.Control.ContainsFocus)
				{
					return;
				}

				using (new DisposableTreeRefresh(_rootNode))
				{
					bool taskNotFound = false;
					refreshTimer.Stop();
					try
					{
						// false asks for the lighter refresh; the forced form is kept for when a
						// task is no longer found.
						RootNode.RefreshAll(false);
						treeListControl.ListView.ReselectLastSelectedListViewItem();
					}
					catch (TaskNotFoundException)
					{
						taskNotFound = true;
					}
					catch (WarningException warning)
					{
						TaskNode.WarningMessage(warning);
					}
					catch (Exception ex)
					{
						ErrorForm.ShowError(ex, ex.Message);
					}
					finally
					{
						if (taskNotFound)
						{
							RootNode.RefreshAll(true);
						}
						refreshTimer.Start();
					}
				}
			}
		}

		/// <summary>
		/// Console-level refresh uses the same non-forced RootNode.RefreshAll as the timer.
		/// </summary>
		protected override void OnRefresh()
		{
			RootNode.RefreshAll(false);
		}

		/// <summary>
		/// components owns both image lists and both timers, so disposing it also stops the timers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout; the toolbar's Buttons order is the on-screen order, and this method
		/// wires the click dispatcher, both timer Tick handlers and the Load handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskSchedulerForm));
			this.treeListControl = new CyviVia.ManagementSuite.WinConsole.TreeListControl();
			this.scheduledTasksToolBar = new System.Windows.Forms.ToolBar();
			this._newSoftwareDistributionTaskToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.separator3 = new System.Windows.Forms.ToolBarButton();
			this.propertiesBtn = new System.Windows.Forms.ToolBarButton();
			this.separator1 = new System.Windows.Forms.ToolBarButton();
			this.refreshBtn = new System.Windows.Forms.ToolBarButton();
			this.separator2 = new System.Windows.Forms.ToolBarButton();
			this._copyTargetsFromClipboardToolbarButton = new System.Windows.Forms.ToolBarButton();
			this.deleteBtn = new System.Windows.Forms.ToolBarButton();
			this.renameBtn = new System.Windows.Forms.ToolBarButton();
			this.retryTaskBtn = new System.Windows.Forms.ToolBarButton();
			this.separator4 = new System.Windows.Forms.ToolBarButton();
			this.scheduleScriptBtn = new System.Windows.Forms.ToolBarButton();
			this.createHandHeldBtn = new System.Windows.Forms.ToolBarButton();
			this._customDataFormsButton = new System.Windows.Forms.ToolBarButton();
			this._clientSetupButton = new System.Windows.Forms.ToolBarButton();
			this._scheduleInventoryScanBtn = new System.Windows.Forms.ToolBarButton();
			this._separator5 = new System.Windows.Forms.ToolBarButton();
			this.exportBtn = new System.Windows.Forms.ToolBarButton();
			this._cancelBtn = new System.Windows.Forms.ToolBarButton();
			this.showLogButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarImageList = new System.Windows.Forms.ImageList(this.components);
			this.treeImageList = new System.Windows.Forms.ImageList(this.components);
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._activeSelectionTimer = new System.Windows.Forms.Timer(this.components);
			this.helpBtn = new System.Windows.Forms.ToolBarButton();
			this.SuspendLayout();
			// 
			// treeListControl
			// 
			this.treeListControl.CanKeyboardPaste = true;
			resources.ApplyResources(this.treeListControl, "treeListControl");
			this.treeListControl.FixedToolBarButtons = new string[0];
			this.treeListControl.Name = "treeListControl";
			this.treeListControl.ToolBar = this.scheduledTasksToolBar;
			this.treeListControl.ViewImageList = null;
			this.treeListControl.Load += new System.EventHandler(this.treeListControl_Load);
			// 
			// scheduledTasksToolBar
			// 
			resources.ApplyResources(this.scheduledTasksToolBar, "scheduledTasksToolBar");
			this.scheduledTasksToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
				this._newSoftwareDistributionTaskToolBarButton,
				this.separator3,
				this.propertiesBtn,
				this.separator1,
				this.refreshBtn,
				this.separator2,
				this._copyTargetsFromClipboardToolbarButton,
				this.deleteBtn,
				this.renameBtn,
				this.retryTaskBtn,
				this.separator4,
				this.scheduleScriptBtn,
				this.createHandHeldBtn,
				this._customDataFormsButton,
				this._clientSetupButton,
				this._scheduleInventoryScanBtn,
				this._separator5,
				this.exportBtn,
				this._cancelBtn,
				this.showLogButton,
				this.helpBtn});
			this.scheduledTasksToolBar.ImageList = this.toolBarImageList;
			this.scheduledTasksToolBar.Name = "scheduledTasksToolBar";
			this.scheduledTasksToolBar.TabStop = true;
			this.scheduledTasksToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.scheduledTasksToolBar_ButtonClick);
			// 
			// _newSoftwareDistributionTaskToolBarButton
			// 
			resources.ApplyResources(this._newSoftwareDistributionTaskToolBarButton, "_newSoftwareDistributionTaskToolBarButton");
			this._newSoftwareDistributionTaskToolBarButton.Name = "_newSoftwareDistributionTaskToolBarButton";
			// 
			// separator3
			// 
			this.separator3.Name = "separator3";
			this.separator3.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// propertiesBtn
			// 
			resources.ApplyResources(this.propertiesBtn, "propertiesBtn");
			this.propertiesBtn.Name = "propertiesBtn";
			this.propertiesBtn.Tag = "";
			// 
			// separator1
			// 
			this.separator1.Name = "separator1";
			this.separator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// refreshBtn
			// 
			resources.ApplyResources(this.refreshBtn, "refreshBtn");
			this.refreshBtn.Name = "refreshBtn";
			this.refreshBtn.Tag = "";
			// 
			// separator2
			// 
			this.separator2.Name = "separator2";
			this.separator2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// _copyTargetsFromClipboardToolbarButton
			// 
			resources.ApplyResources(this._copyTargetsFromClipboardToolbarButton, "_copyTargetsFromClipboardToolbarButton");
			this._copyTargetsFromClipboardToolbarButton.Name = "_copyTargetsFromClipboardToolbarButton";
			// 
			// deleteBtn
			// 
			resources.ApplyResources(this.deleteBtn, "deleteBtn");
			this.deleteBtn.Name = "deleteBtn";
			this.deleteBtn.Tag = "";
			// 
			// renameBtn
			// 
			resources.ApplyResources(this.renameBtn, "renameBtn");
			this.renameBtn.Name = "renameBtn";
			this.renameBtn.Tag = "";
			// 
			// retryTaskBtn
			// 
			resources.ApplyResources(this.retryTaskBtn, "retryTaskBtn");
			this.retryTaskBtn.Name = "retryTaskBtn";
			// 
			// separator4
			// 
			this.separator4.Name = "separator4";
			this.separator4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// scheduleScriptBtn
			// 
			resources.ApplyResources(this.scheduleScriptBtn, "scheduleScriptBtn");
			this.scheduleScriptBtn.Name = "scheduleScriptBtn";
			// 
			// createHandHeldBtn
			// 
			resources.ApplyResources(this.createHandHeldBtn, "createHandHeldBtn");
			this.createHandHeldBtn.Name = "createHandHeldBtn";
			// 
			// _customDataFormsButton
			// 
			resources.ApplyResources(this._customDataFormsButton, "_customDataFormsButton");
			this._customDataFormsButton.Name = "_customDataFormsButton";
			// 
			// _clientSetupButton
			// 
			resources.ApplyResources(this._clientSetupButton, "_clientSetupButton");
			this._clientSetupButton.Name = "_clientSetupButton";
			// 
			// _scheduleInventoryScanBtn
			// 
			resources.ApplyResources(this._scheduleInventoryScanBtn, "_scheduleInventoryScanBtn");
			this._scheduleInventoryScanBtn.Name = "_scheduleInventoryScanBtn";
			// 
			// _separator5
			// 
			this._separator5.Name = "_separator5";
			this._separator5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// exportBtn
			// 
			resources.ApplyResources(this.exportBtn, "exportBtn");
			this.exportBtn.Name = "exportBtn";
			// 
			// _cancelBtn
			// 
			resources.ApplyResources(this._cancelBtn, "_cancelBtn");
			this._cancelBtn.Name = "_cancelBtn";
			// 
			// showLogButton
			// 
			resources.ApplyResources(this.showLogButton, "showLogButton");
			this.showLogButton.Name = "showLogButton";
			// 
			// toolBarImageList
			// 
			this.toolBarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources(this.toolBarImageList, "toolBarImageList");
			this.toolBarImageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// treeImageList
			// 
			this.treeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.treeImageList, "treeImageList");
			this.treeImageList.TransparentColor = System.Drawing.Color.Magenta;
			// 
			// refreshTimer
			// 
			this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
			// 
			// _activeSelectionTimer
			// 
			this._activeSelectionTimer.Interval = 1;
			this._activeSelectionTimer.Tick += new System.EventHandler(this._activeSelectionTimer_Tick);
			// 
			// helpBtn
			// 
			resources.ApplyResources(this.helpBtn, "helpBtn");
			this.helpBtn.Name = "helpBtn";
			// 
			// TaskSchedulerForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.treeListControl);
			this.Controls.Add(this.scheduledTasksToolBar);
			this.Name = "TaskSchedulerForm";
			this.Load += new System.EventHandler(this.TaskSchedulerForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Acts only when the first selected node is a TargetStateGroup. Returns quietly for no
		/// selection, for another node type, or when the save dialog is cancelled. Otherwise it
		/// writes that group's Targets to the chosen file.
		/// </summary>
		private void ExportToCsv()
		{
			if (treeListControl.SelectedNodes == null || treeListControl.SelectedNodes.Count == 0)
			{
				return;
			}

			TargetStateGroup group = treeListControl.SelectedNodes[0] as TargetStateGroup;
			if (group == null)
			{
				return;
			}

			saveFileDialog.Filter = L10n.GetString("Filter.CVS");
			// FilterIndex is 1-based, so this picks the first filter in the localized filter
			// string.
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				Task.ExportCSV(saveFileDialog.FileName, group.Targets);
			}
		}

		/// <summary>
		/// Passes the signed-in user's name and password to the native creator. On success it wraps
		/// the returned id in a Task, files it under the selected group and selects it in the tree.
		/// </summary>
		private void ScheduleHandHeldTask()
		{
			int taskId = 0;
			if (CreateHandHeldTask(out taskId, Global.MainForm.NTUser.UserName, Global.MainForm.NTUser.Credential.Password) == 0)
			{
				return;
			}

			Task task = new Task(taskId, Global.ConnectionString, Global.MainForm.User.ID);
			RootNode.AssignToSelectedGroup(task);
			SelectTask(taskId);
		}

		/// <summary>
		/// Static helper that builds a task for a package. A positive default delivery method id
		/// commits the task straight away; otherwise the properties dialog opens so the user can
		/// finish it. Only a task whose Id ends up positive gets selected in this tool and expanded
		/// in the tree. The wait cursor is restored at the end.
		/// </summary>
		public static void CreateNewDefaultSWDTask(string strPackageName)
		{
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			SoftwareDistributionTask task = new SoftwareDistributionTask(Global.ConnectionString, Global.MainForm.User.ID);
			// The name joins the package name with the current local time, so two tasks for the
			// same package differ by their time stamp.
			string uniqueName = string.Format(L10n.GetString("PackageNode.CreateUniqueTaskName"), strPackageName, DateTime.Now.ToString());
			DefaultDeliveryMethod defaultMethod = DefaultDeliveryMethod.GetInstance(Global.ConnectionString);

			// A null or empty package name falls back to Task.DefaultName instead of the formatted
			// name.
			task.Name = !string.IsNullOrEmpty(strPackageName) ? uniqueName : Task.DefaultName;
			task.Package = new Package(Global.ConnectionString, strPackageName);

			if (defaultMethod.DefaultDeliveryMethodId > 0)
			{
				task.DeliveryMethod = new DeliveryMethod(Global.ConnectionString, defaultMethod.DefaultDeliveryMethodId);
				try
				{
					task.Commit();
				}
				catch (Exception ex)
				{
					RollingLog.Log("Failed to commit task {0} to the database, error was {1}", task.Name, ex.ToString());
					Cursor.Current = oldCursor;
					ErrorForm.ShowError(ex, ex.Message);
				}
			}
			else
			{
				// No default delivery method is configured, so the user fills in the rest in the
				// properties dialog instead of the task being committed here.
				TaskSummary summary = new TaskSummary(task.Name, Global.MainForm.User.ID);
				TaskNode taskNode = new TaskNode(summary, task);
				taskNode.Properties();
			}

			if (task.Id > 0)
			{
				// The tool is looked up by its full type name; if the lookup gives no IScheduler,
				// only the tree expansion below runs.
				IScheduler scheduler = FormMain.GetTool("CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler.TaskSchedulerForm") as IScheduler;
				if (scheduler != null)
				{
					scheduler.SelectTask(task.Id);
				}
				RootNode.ExpandTree(task.Id);
			}

			Cursor.Current = oldCursor;
		}

		/// <summary>
		/// Retries only when the first selected node is a TargetNode; any other selection does
		/// nothing.
		/// </summary>
		public void RetrySelectedFailedMachines()
		{
			if (treeListControl.SelectedNodes != null && treeListControl.SelectedNodes.Count > 0)
			{
				TargetNode targetNode = treeListControl.SelectedNodes[0] as TargetNode;
				if (targetNode != null)
				{
					targetNode.RetryTaskForSelectedFailedMachines();
				}
			}
		}

		/// <summary>
		/// Always goes through the properties dialog under the given owner. The tree expands to the
		/// task only when it ends with a positive Id.
		/// </summary>
		public static void CreateNewSWDTask(int ownerID)
		{
			SoftwareDistributionTask task = new SoftwareDistributionTask(Global.ConnectionString, ownerID);
			string uniqueName = string.Format(L10n.GetString("PackageNode.CreateUniqueTaskName"), Task.DefaultName, DateTime.Now.ToString());
			task.Name = uniqueName;

			TaskSummary summary = new TaskSummary(task.Name, ownerID);
			TaskNode taskNode = new TaskNode(summary, task);
			taskNode.Properties();

			if (task.Id > 0)
			{
				RootNode.ExpandTree(task.Id);
			}
		}

		/// <summary>
		/// Files the scan task under the selected group, refreshes and expands to it; a null task
		/// or an Id of 0 leaves the tree untouched.
		/// </summary>
		public static void ScheduleInventoryScan(int iOwnerId)
		{
			Task task = CustomScripts.ScheduleInventoryScan(Global.ConnectionString, iOwnerId);
			if (task != null && task.Id != 0)
			{
				RootNode.AssignToSelectedGroup(task);
				RootNode.RefreshAll(false);
				RootNode.ExpandTree(task.Id);
			}
		}

		/// <summary>
		/// Reads only the first selected node. A TaskNode's owner overrides a FilteredTasksGroup's.
		/// Any result below 1 falls back to the current user, so a group owner of 0 yields
		/// Global.MainForm.User.ID.
		/// </summary>
		private int GetSelectedNodeOwnerId()
		{
			int ownerId = -1;

			FilteredTasksGroup group = treeListControl.SelectedNodes[0] as FilteredTasksGroup;
			if (group != null)
			{
				ownerId = group._eGroup.OwnerID.Value;
			}

			TaskNode taskNode = treeListControl.SelectedNodes[0] as TaskNode;
			if (taskNode != null)
			{
				ownerId = taskNode.ExportableItem.OwnerID.Value;
			}

			if (ownerId < 1)
			{
				ownerId = Global.MainForm.User.ID;
			}
			return ownerId;
		}

		/// <summary>
		/// Dispatches by comparing e.Button with each button field. The outer catch turns every
		/// exception, including the invalid-button one thrown at the end, into an error dialog.
		/// </summary>
		private void scheduledTasksToolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			try
			{
				if (refreshBtn == e.Button)
				{
					// The target cache is checked before the refresh.
					Target.CheckRefreshRTCCache();
					base.Refresh();
				}
				else if (retryTaskBtn == e.Button)
				{
					RetrySelectedFailedMachines();
				}
				else if (scheduleScriptBtn == e.Button)
				{
					ToolForm scriptTool = FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.Scripts.ScriptForm");
					scriptTool.Show();
				}
				else if (_customDataFormsButton == e.Button)
				{
					ToolForm customDataFormsTool = FormMain.GetTool("CyviVia.ManagementSuite.WinConsole.Tools.CustomDataForms");
					customDataFormsTool.Show();
				}
				else if (_clientSetupButton == e.Button)
				{
					ToolForm clientConfigTool = FormMain.GetTool("CyviVia.ManagementSuite.ClientConfigUI.ClientConfigForm");
					clientConfigTool.Show();
				}
				else if (createHandHeldBtn == e.Button)
				{
					ScheduleHandHeldTask();
				}
				else if (_newSoftwareDistributionTaskToolBarButton == e.Button)
				{
					CreateNewSWDTask(GetSelectedNodeOwnerId());
				}
				else if (deleteBtn == e.Button)
				{
					// A read-only task is stopped here with the read-only message; any other node
					// goes to the tree list's own Delete menu item.
					TaskNode taskNode = treeListControl.SelectedNodes[0] as TaskNode;
					if (taskNode != null && taskNode.ExportableItem.ExportableReadOnly)
					{
						CoreSync.MakeReadOnly.ShowReadOnlyError(taskNode.ExportableItem);
						return;
					}
					treeListControl.ExecuteWinContextMenuItem(new string[] { "MenuItem.Delete" });
				}
				else if (exportBtn == e.Button)
				{
					ExportToCsv();
				}
				else if (showLogButton == e.Button)
				{
					// Only a TargetNode selection opens a log file; any other selection does
					// nothing.
					if (treeListControl.SelectedNodes != null && treeListControl.SelectedNodes.Count > 0)
					{
						TargetNode targetNode = treeListControl.SelectedNodes[0] as TargetNode;
						if (targetNode != null)
						{
							targetNode.HandleViewLogFile(null, null);
						}
					}
				}
				else if (_scheduleInventoryScanBtn == e.Button)
				{
					ScheduleInventoryScan(GetSelectedNodeOwnerId());
				}
				else if (helpBtn == e.Button)
				{
					LaunchHelp();
				}
				else if (treeListControl.SelectedNodes != null && treeListControl.SelectedNodes.Count > 0 && treeListControl.SelectedNodes[0] is CustomGroupsGroup)
				{
					((CustomGroupsGroup)treeListControl.SelectedNodes[0]).BeginEdit();
				}
				else if (treeListControl.SelectedNodes != null && treeListControl.SelectedNodes.Count > 0 && treeListControl.SelectedNodes[0] is TaskNode)
				{
					// A TaskNode is reached only after the specific buttons above. Before that, a
					// CustomGroupsGroup selection sends every remaining button, properties
					// included, to its rename editor. A button not handled inside this branch does
					// nothing.
					TaskNode taskNode = treeListControl.SelectedNodes[0] as TaskNode;
					if (propertiesBtn == e.Button)
					{
						taskNode.Properties();
					}
					else if (renameBtn == e.Button)
					{
						// Rename honours the same read-only guard as Delete; properties, paste and
						// cancel do not check it.
						if (taskNode.ExportableItem.ExportableReadOnly)
						{
							CoreSync.MakeReadOnly.ShowReadOnlyError(taskNode.ExportableItem);
							return;
						}
						taskNode.BeginEdit();
					}
					else if (_copyTargetsFromClipboardToolbarButton == e.Button)
					{
						taskNode.Paste();
					}
					else if (_cancelBtn == e.Button)
					{
						taskNode.Cancel();
					}
				}
				else
				{
					// Reached when a selection-dependent button is pressed with neither a task nor
					// a custom group first in the selection; the catch below shows it to the user.
					throw new InvalidToolBarButtonException(e.Button.Text);
				}
			}
			catch (Exception ex)
			{
				ErrorForm.ShowError(ex, ex.Message);
			}
		}

		private void LaunchHelp()
		{
			CyviVia.ManagementSuite.WinConsole.Help.HelpApi.Help.ShowHelp(CyviVia.ManagementSuite.WinConsole.Help.HelpIDs.ScheduledTasks);
		}

		private void treeListControl_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Forces a full refresh, then expands the tree to the task inside one
		/// BeginUpdate/EndUpdate pair. The task's node is scrolled into view only when the
		/// expansion left a node selected.
		/// </summary>
		public void SelectTask(int taskID)
		{
			_rootNode.BeginUpdate();
			try
			{
				RootNode.RefreshAll(true);
				_rootNode.ExpandTreeUsingTask(taskID);
			}
			finally
			{
				_rootNode.EndUpdate();
			}
			if (_rootNode.TreeView.SelectedNode != null)
			{
				_rootNode.TreeView.SelectedNode.EnsureVisible();
			}
		}

		/// <summary>
		/// Replays a Properties click. It opens the task's dialog only if SelectTask left a
		/// TaskNode first in the selection; otherwise the click reaches the invalid-button error
		/// dialog.
		/// </summary>
		public void SelectAndScheduleTask(int taskID)
		{
			SelectTask(taskID);
			ToolBarButtonClickEventArgs args = new ToolBarButtonClickEventArgs(propertiesBtn);
			scheduledTasksToolBar_ButtonClick(null, args);
		}

		/// <summary>
		/// Returns silently when the tool lookup gives no TaskSchedulerForm.
		/// </summary>
		public static void SelectTaskByID(int taskID)
		{
			TaskSchedulerForm form = FormMain.GetTool("TaskSchedulerForm") as TaskSchedulerForm;
			if (form == null)
			{
				return;
			}
			form.SelectTask(taskID);
		}

		/// <summary>
		/// Replaces the designer's 1 ms interval with the configured seconds, so 5 becomes 5000 ms.
		/// The auto-refresh setting has a floor of 600 seconds: 300 becomes 600 and then 600000 ms,
		/// while 900 stays 900000 ms. An unlicensed SWD feature hides the new-task button.
		/// </summary>
		private void TaskSchedulerForm_Load(object sender, System.EventArgs e)
		{
			int interval = Settings.GetTaskRefreshInterval();
			RollingLog.Log("Refresh interval for highlighted active task : {0} seconds", interval);
			_activeSelectionTimer.Interval = interval * 1000;
			_activeSelectionTimer.Start();

			interval = Settings.GetTaskAutoRefreshInterval();
			if (interval < 600)
			{
				interval = 600;
			}
			refreshTimer.Interval = interval * 1000;
			refreshTimer.Start();

			if (!Global.LicenseManager.GetLicense("SWD", Global.LicenseManager.CurrentProductVersion).IsAuthorized)
			{
				_newSoftwareDistributionTaskToolBarButton.Visible = false;
			}
		}

		/// <summary>
		/// Fast refresh for the selected task only, skipped while the tool lacks focus or nothing
		/// is selected. A selected TargetStateGroup is treated as its parent task, and its type is
		/// remembered. Tasks that are neither active nor DoNow are left alone.
		/// </summary>
		private void _activeSelectionTimer_Tick(object sender, System.EventArgs e)
		{
			lock (this)
			{
				if (!Content.Control.ContainsFocus)
				{
					return;
				}

				TreeListNode selectedNode = treeListControl.TreeView.SelectedNode;
				if (selectedNode == null)
				{
					return;
				}

				Type stateGroupType = null;
				if (selectedNode is TargetStateGroup)
				{
					// The group's type is remembered so that, after the parent refreshes, the
					// child of that same type can be selected again.
					stateGroupType = selectedNode.GetType();
					selectedNode = selectedNode.Parent;
				}

				TaskNode taskNode = selectedNode as TaskNode;
				if (taskNode == null || (!taskNode.Task.IsActive() && !taskNode.Task.IsDoNow()))
				{
					return;
				}

				_rootNode.BeginUpdate();
				try
				{
					taskNode.Task.Update();
					// RefreshNoClear is cleared so that the Refresh below runs in its clearing
					// mode.
					taskNode.RefreshNoClear = false;
					taskNode.Refresh();
					// The node icon follows the task's updated state, and the selected icon is
					// kept identical.
					taskNode.ImageIndex = taskNode.Task.ImageIndex;
					taskNode.SelectedImageIndex = taskNode.ImageIndex;

					if (stateGroupType != null)
					{
						// Picks the first child whose runtime type equals the remembered group
						// type; if none matches, the selection is left as the refresh left it.
						for (TreeNode child = selectedNode.FirstNode; child != null; child = child.NextNode)
						{
							if (stateGroupType == child.GetType())
							{
								treeListControl.TreeView.SelectedNode = child as TreeListNode;
								break;
							}
						}
					}
				}
				catch (TaskNotFoundException)
				{
					// The task has gone, so the whole tree is rebuilt with a forced refresh
					// instead of updating one node.
					using (new DisposableTreeRefresh(_rootNode))
					{
						RootNode.RefreshAll(true);
					}
				}
				catch (Exception ex)
				{
					// Other failures are only logged, with no dialog, so a tick that keeps failing
					// does not keep interrupting the user.
					RollingLog.Log("Exception refreshing active task - " + ex.ToString());
				}
				_rootNode.EndUpdate();
				treeListControl.ListView.ReselectLastSelectedListViewItem();
			}
		}
	}
}
