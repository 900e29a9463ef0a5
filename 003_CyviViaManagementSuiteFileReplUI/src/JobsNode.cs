/*
 * Builds the job-category tree for file replication and fills its list with replication jobs. A
 * node created for All shows Current, Future and NotScheduled children, in that order. When a node
 * is shown, its job type picks the list columns, and FileReplJob.Load supplies the rows, each
 * wrapped as a JobNode. The context menu offers resume, pause and cancel; each acts on the node's
 * whole category and then refreshes the node. Loading from a node stops the shared refresh timer
 * on FileReplForm.CurrentInstance until the load is done.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using CyviVia.ManagementSuite.FileReplBiz;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.WinConsole;
using System.Windows.Forms;

namespace CyviVia.ManagementSuite.FileReplUI
{
	class JobsNode : TreeListNode
	{
		/// <summary>
		/// Category whose jobs this node lists and acts on; it also picks the label, the children
		/// and the columns.
		/// </summary>
		public FileReplJobTypeEnum JobType;

		/// <summary>
		/// Returns the node's label, so for these category nodes it is the localized category name
		/// rather than a path.
		/// </summary>
		public string SourcePath { get { return Text;  } }

		public JobsNode(FileReplJobTypeEnum jobType)
		{
			JobType = jobType;
			// Only these five types get a label; any other value leaves Text unset.
			switch (jobType)
			{
				case FileReplJobTypeEnum.All:
					Text = Strings.TreeNode_AllJobs;
					break;
				case FileReplJobTypeEnum.Current:
					Text = Strings.TreeNode_FileReplJobsCurrent;
					break;
				case FileReplJobTypeEnum.Future:
					Text = Strings.TreeNode_FileReplJobsFuture;
					break;
                case FileReplJobTypeEnum.NotScheduled:
                    Text = Strings.TreeNode_FileReplJobsNotScheduled;
                    break;
				case FileReplJobTypeEnum.Past:
					Text = Strings.TreeNode_FileReplJobsPast;
					break;
			}
			// Same image whether the node is selected or not.
			SelectedImageIndex = ImageIndex = 6;
        }

		/// <summary>
		/// Left unsorted so the children keep the Current, Future, NotScheduled order they were
		/// added in.
		/// </summary>
		public override bool SortChildren
		{
			get
			{
				return false;
			}
		}

		protected override void OnShowTreeNodes()
		{
			// Clearing first means each showing rebuilds the children instead of adding
			// duplicates.
			Nodes.Clear();
			// Only the All node has children; every other category is a leaf.
			if (JobType == FileReplJobTypeEnum.All)
			{
				Nodes.Add(new JobsNode(FileReplJobTypeEnum.Current));
				Nodes.Add(new JobsNode(FileReplJobTypeEnum.Future));
                Nodes.Add(new JobsNode(FileReplJobTypeEnum.NotScheduled));
			}
		}

		/// <summary>
		/// The column set depends on the type. Past leads with last start and result dates and has
		/// no requested-state column. Current adds its start time, and Current and All add status,
		/// progress, message and last contact. Every type ends with the three last-result columns.
		/// For example, Future gets 7 columns (source, server, replicator, requested state, last
		/// status, last progress, last description), Past gets 8 and Current gets 12.
		/// </summary>
		public static void AddColumnsToListView(WinConsoleListView listView, FileReplJobTypeEnum jobType)
		{
			if (jobType == FileReplJobTypeEnum.Past)
			{
				listView.Columns.Add("LastStartTime", Strings.ColumnHeader_LastStartTime, 150);
				listView.Columns.Add("LastResultDate", Strings.ColumnHeader_LastDate, 150);				
			}
			listView.Columns.Add("SourcePath", Strings.ColumnHeader_SourcePath, 200);
            listView.Columns.Add("PreferredServerName", Strings.ColumnHeader_PreferredServer, 120);
            listView.Columns.Add("Replicator", Strings.ColumnHeader_Replicator, 120);            
			if (jobType != FileReplJobTypeEnum.Past)
			{
				listView.Columns.Add("Paused", Strings.ColumnHeader_RequestedState, 120);
			}
			if (jobType == FileReplJobTypeEnum.Current)
			{
				listView.Columns.Add("CurrentStartTime", Strings.ColumnHeader_StartTime, 150);
			}
			if (jobType == FileReplJobTypeEnum.Current || jobType == FileReplJobTypeEnum.All)
			{
				listView.Columns.Add("CurrentCodeAsString", Strings.ColumnHeader_Status, 150);
				listView.Columns.Add("CurrentProgressPercentAsString", "CurrentProgressPerecent", Strings.ColumnHeader_CurrentProgress, 120);
				listView.Columns.Add("CurrentMessage", Strings.ColumnHeader_Description, 200);
				listView.Columns.Add("LastContactDate", Strings.ColumnHeader_LastContact, 150);
			}
			listView.Columns.Add("LastResultCodeAsString", Strings.ColumnHeader_LastStatus, 150);
			listView.Columns.Add("LastProgressPercentAsString", "LastProgressPercent", Strings.ColumnHeader_LastProgress, 120);
			listView.Columns.Add("LastResultMessage", Strings.ColumnHeader_LastDescription, 200);					
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			// The list borrows the tree's image list only when the node is attached to a tree.
			if (TreeView != null)
			{
                listView.SmallImageList = TreeView.ImageList;
			}
			AddColumnsToListView(listView, JobType);
		}

		internal List<JobNode> GetJobs()
		{
			// Stops the refresh timer while the jobs load and starts it again afterwards, even if
			// it was stopped before the call.
			FileReplForm.CurrentInstance.timerRefresh.Stop();
			List<JobNode> jobs;
			try
			{
				jobs = GetJobs(JobType);
			}
			finally
			{
				FileReplForm.CurrentInstance.timerRefresh.Start();
			}
			return jobs;
		}

		/// <summary>
		/// Shows the wait cursor during the load and restores the previous one. Each loaded job
		/// becomes one JobNode tagged with the requested type, so a load with no jobs gives an
		/// empty list.
		/// </summary>
		internal static List<JobNode> GetJobs(FileReplJobTypeEnum jobType)
		{
			Cursor cSave = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			List<JobNode> items = new List<JobNode>();

			try
			{
				List<FileReplJob> jobs = FileReplJob.Load(jobType);
				foreach (FileReplJob job in jobs)
				{
					JobNode item = new JobNode(jobType, job);
					items.Add(item);
				}
			}
			finally
			{
				Cursor.Current = cSave;
			}
			return items;
		}

		public override bool CanSearch
		{
			get
			{
				return true;
			}
		}

		protected override void OnShowListItems(ArrayList items)
		{
			items.AddRange(GetJobs());
		}

		#region JOB Management
		internal void HandleResume(object sender, EventArgs e)
		{
			WinconsoleEventArgs wcevent = e as WinconsoleEventArgs;
			// Acts only on WinconsoleEventArgs marked as the first handler; other event args and
			// later handlers return at once.
			if (wcevent == null || wcevent.bFirstHandler == false)
				return;

			// Nothing changes unless the user answers Yes.
			DialogResult result = MessageBox.Show( Strings.Prompt_ResumeJobs, Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if(result != DialogResult.Yes)
				return;

			// Resumes every job of this node's category, not just selected rows, then refreshes to
			// show the new state.
			FileReplJob.Continue(JobType);					
			this.Refresh();
		}

		internal void HandlePause(object sender, EventArgs e)
		{
			WinconsoleEventArgs wcevent = e as WinconsoleEventArgs;
			if (wcevent == null || wcevent.bFirstHandler == false)
				return;

			DialogResult result = MessageBox.Show( Strings.Prompt_PauseJobs, Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if(result != DialogResult.Yes)
				return;

            // Pauses every job of the category, as resume does.
            FileReplJob.Pause(JobType);					
			this.Refresh();
		}

		internal void HandleCancel(object sender, EventArgs e)
		{
			WinconsoleEventArgs wcevent = e as WinconsoleEventArgs;
			if (wcevent == null || wcevent.bFirstHandler == false)
				return;

			DialogResult result = MessageBox.Show( Strings.Prompt_CancelJobs, Strings.Title, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if(result != DialogResult.Yes)
				return;

			// Cancels all jobs of the category after a Yes answer.
			FileReplJob.Cancel(JobType);					
			this.Refresh();
		}

		public override bool HasRight
		{
			get
			{
				// All three job actions depend on the FileReplSchedule right.
				return ResolutionFactory.CheckRights(DALSALORRights.FileReplSchedule);
			}
		}

        protected override void OnShowContextMenu(WinConsoleContextMenu menu)
        {
            // Past jobs get no job actions, only the base menu. For other categories, the actions
            // and a separator come before the base entries.
            if (JobType != FileReplJobTypeEnum.Past)
            {
                menu.Add("@" + Strings.MenuItem_Resume, new EventHandler(HandleResume), false, this.HasRight);
                menu.Add("@" + Strings.MenuItem_Pause, new EventHandler(HandlePause), false, this.HasRight);
                menu.Add("@" + Strings.MenuItem_Cancel, new EventHandler(HandleCancel), false, this.HasRight);
                menu.Add("-");
            }

            base.OnShowContextMenu(menu);
        }
        #endregion

	}
}
