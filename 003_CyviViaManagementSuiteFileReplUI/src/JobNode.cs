/*
 * Wraps one replication job as a tree-list row and gives the list its columns, each read from the
 * job. The job type decides which replicator fields the row shows and whether pause, resume,
 * cancel and replicate-now appear in its context menu. Those menu handlers fire once for each
 * selected node, but only the call marked as first acts. It asks for confirmation, changes every
 * selected job, redraws each row and then refreshes the form's buttons. Replicate-now groups the
 * selection so that each replicator gets a single agent command.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.UserManagement.Business;
using L = CyviVia.ManagementSuite.FileReplBiz.Strings;
using CyviVia.ManagementSuite.FileReplUI.PreferredServers;


namespace CyviVia.ManagementSuite.FileReplUI
{
	internal class JobNode : TreeListNode
	{
		public override int ID
		{
			get{return _job.ID;}
			set{_job.ID = value;}
		}

		/// <summary>
		/// History rows take their icon from the last result. Other rows take it from the requested
		/// action, and a job that is running counts as in progress. An unmatched action keeps the
		/// plain job icon.
		/// </summary>
		private void SetImageIndex()
		{
			FRImagesEnum i = FRImagesEnum.job;

			if(_job != null)
			{
				if(this.JobType == FileReplJobTypeEnum.History)
				{
					switch(_job.LastResultCode)
					{
						case ReplicatorResultEnum.Cancelled:
							i = FRImagesEnum.job_cancelled;
							break;
						case ReplicatorResultEnum.Paused:
							i = FRImagesEnum.job_paused;
							break;
						case ReplicatorResultEnum.Failed:
							i = FRImagesEnum.job_failed;
							break;
						case ReplicatorResultEnum.Succeeded:
						default:
							i = FRImagesEnum.job_succeeded;
							break;
					}
				}
				else
				{
					switch(_job.Paused)
					{
						case ReplicatorActionEnum.Continue:
							// Any current code above Unknown means a run is under way; Running and
							// the progress properties use the same test.
							if(_job.CurrentCode > ReplicatorResultEnum.None)
							{
								i = FRImagesEnum.job_in_progress;
							}
							else
							{
								i = FRImagesEnum.job;
							}
							break;
						case ReplicatorActionEnum.Pause:
							i = FRImagesEnum.job_paused;
							break;
						case ReplicatorActionEnum.Cancel:
							i = FRImagesEnum.job_cancelled;
							break;
						default:
							break;
					}
				}
			}

			int x = (int)i;

			ImageIndex = (int)x;
			SelectedImageIndex = (int)x;
		}


		internal FileReplJob _job;
		internal FileReplJobTypeEnum JobType = FileReplJobTypeEnum.History;

		/// <summary>
		/// The chained constructor first sets the agent icon, and SetImageIndex then replaces it
		/// once the job is known.
		/// </summary>
		public JobNode(FileReplJobTypeEnum jobType, FileReplJob job)
			:this()
		{
			this.JobType = jobType;

			_job = job;
			Text = job.ID.ToString();
			SetImageIndex();
		}

		public JobNode()
		{
			SelectedImageIndex = ImageIndex = (int) FRImagesEnum.job;
		}

		public string CurrentCodeAsString
		{
			get
			{
				const string prefix = "ReplicatorResultEnum_";

				// Dots in the enum text are replaced because the resource keys use underscores.
				string ResourceKey = prefix + _job.CurrentCode.ToString().Replace(".", "_");

				return L.ResourceManager.GetString(ResourceKey, L.Culture);
			}
		}

		public string Running
		{
			get
			{
				if(_job.CurrentCode > ReplicatorResultEnum.None)
				{
					return L.ColumnHeader_Running;
				}

				return "";
			}
		}

		public string CurrentMessage
		{
			get
			{
				return _job.CurrentMessage;
			}
		}

		public int CurrentProgressPercent
		{
			get
			{
				// Returns -1 when nothing is running so the column can tell "no progress" apart
				// from 0%, and Math.Max turns a negative stored value into 0.
				if(_job.CurrentCode <= ReplicatorResultEnum.None)
				{
					return -1;
				}

				return Math.Max(0, _job.CurrentProgressPercent);
			}
		}

		public string CurrentProgressPercentAsString
		{
			get
			{
				if(_job.CurrentCode <= ReplicatorResultEnum.None)
				{
					return "";
				}

				return string.Format(L.Percent, CurrentProgressPercent);
			}
		}

		public DateTime LastContactDate
		{
			get
			{
				return _job.LastContactDate;
			}
		}

		public DateTime? LastStartTime
		{
			get
			{
				return _job.LastStartTime;
			}
		}

		public DateTime? CurrentStartTime
		{
			get
			{
				return _job.CurrentStartTime;
			}
		}

		public int LastProgressPercent
		{
			get
			{
				if(_job.LastResultCode <= ReplicatorResultEnum.None)
				{
					return -1;
				}

				return Math.Max(0, _job.LastProgressPercent);
			}
		}

		public string LastProgressPercentAsString
		{
			get
			{
				if(_job.LastResultCode <= ReplicatorResultEnum.None)
				{
					return "";
				}

				int percent = LastProgressPercent;

				// Jobs that ended as Cancel, Pause or Failed have their percent negated, so 40 is
				// formatted as -40.
				switch(this.LastResultCode)
				{
					case ReplicatorResultEnum.Cancelled:
					case ReplicatorResultEnum.Paused:
					case ReplicatorResultEnum.Failed:
						percent *= -1;
						break;
				}

				return string.Format(L.Percent, percent);
			}
		}

		public string LastResultCodeAsString
		{
			get
			{
				const string prefix = "ReplicatorResultEnum_";

				string ResourceKey = prefix + _job.LastResultCode.ToString();

				return L.ResourceManager.GetString(ResourceKey, L.Culture);
			}
		}

		public ReplicatorResultEnum LastResultCode
		{
			get
			{
				return _job.LastResultCode;
			}
		}


		public DateTime LastResultDate
		{
			get
			{
				return _job.LastResultDate;
			}
		}

		public string LastResultMessage
		{
			get
			{
				return _job.LastResultMessage;
			}
		}

		/// <summary>
		/// History rows show the last replicator, Current rows the current one, and Active or any
		/// other type the assigned one; ReplicatorIdn follows the same choice.
		/// </summary>
		public string Replicator
		{
			get
			{
				switch(JobType )
				{
					case FileReplJobTypeEnum.History:
						return _job.LastReplicator;

					case FileReplJobTypeEnum.Current:
						return _job.CurrentReplicator;

					case FileReplJobTypeEnum.Active:
					default:
						return _job.AssignedReplicator;
				}
			}
		}
			
		public int ReplicatorIdn
		{
			get
			{	
				int? idn;

				switch(JobType )
				{
					case FileReplJobTypeEnum.History:
						idn = _job.LastResultReplicatorIdn;
						break;

					case FileReplJobTypeEnum.Current:
						idn = _job.CurrentReplicatorIdn; ;
						break;

					case FileReplJobTypeEnum.Active:
					default:
						idn = _job.AssignedReplicatorIdn;
						break;
				}

				// Returns -1 when there is no replicator, and HandleReplicatorProperties then does
				// nothing.
				if(!idn.HasValue)
				{
					return -1;
				}

				return idn.Value;
			}
		}

		public string Paused
		{
			get
			{
				const string prefix = "ReplicatorActionEnum_";

				string ResourceKey = prefix + _job.Paused.ToString();

				return L.ResourceManager.GetString(ResourceKey, L.Culture);
			}
		}

		public string PreferredServerName
		{
			get
			{
				return _job.PreferredServer;
			}
		}

		public string SourcePath
		{
			get
			{
				return _job.SourcePath;
			}
		}

		public string TargetPath
		{
			get
			{
				// Keeps the path after the first server segment and puts the preferred server in
				// front of it. For example, \\src\share\dir becomes \\pref\share\dir. With no
				// second backslash, or an empty first segment, the result is "".
				string result = SourcePath.TrimStart('\\');
				int i = result.IndexOf('\\');

				if(i <= 0)
				{
					return "";
				}

				result = string.Format("\\\\{0}{1}", this.PreferredServerName, 
					result.Substring(i));

				return result;
			}
		}

		internal void HandleResume(object sender, EventArgs e)
		{
			WinconsoleEventArgs wargs = e as WinconsoleEventArgs;

			// Only the invocation flagged as first goes on; it loops over every node in
			// wargs.Nodes, so the prompt appears once.
			if(wargs == null || !wargs.bFirstHandler)
			{
				return;
			}

			DialogResult dr = 	MessageBox.Show(
				L.Prompt_ResumeJobs, 
				L.Title, 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Exclamation);

			if(dr != DialogResult.Yes)
			{
				return;
			}

			// Nodes in the selection that are not JobNodes are skipped.
			foreach(TreeListNode node in wargs.Nodes)
			{
				if(node is JobNode)
				{
					((JobNode)node).Continue();
				}
			}
			// Runs after every state change so the form's buttons match the new job states.
			FileReplForm.CurrentInstance.EnableButtons();
		}

		internal void HandlePause(object sender, EventArgs e)
		{
			WinconsoleEventArgs wargs = e as WinconsoleEventArgs;

			if(wargs == null || !wargs.bFirstHandler)
			{
				return;
			}

			DialogResult dr = 	MessageBox.Show(
				L.Prompt_PauseJobs, 
				L.Title, 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Exclamation);

			if(dr != DialogResult.Yes)
			{
				return;
			}

			foreach(TreeListNode node in wargs.Nodes)
			{
				if(node is JobNode)
				{
					((JobNode)node).Pause();
				}
			}
			FileReplForm.CurrentInstance.EnableButtons();
		}

		/// <summary>
		/// Does nothing if the job is already paused, so no repeat call reaches the job and the row
		/// is not redrawn.
		/// </summary>
		private void Pause()
		{
			if(_job.Paused == ReplicatorActionEnum.Pause)
			{
				return;
			}

			_job.Pause();
			UpdateItemInList();
		}

		/// <summary>
		/// Picks the icon again before redrawing, because Pause, Cancel and Continue change the
		/// state it depends on.
		/// </summary>
		internal void UpdateItemInList()
		{
			SetImageIndex();

			if(ListView != null)
			{
				ListView.UpdateItem(this, false);
			}
		}

		private void Cancel()
		{
			if(_job.Paused == ReplicatorActionEnum.Cancel)
			{
				return;
			}

			_job.Cancel();
			UpdateItemInList();
		}

		private void Continue()
		{
			if(_job.Paused == ReplicatorActionEnum.Continue)
			{
				return;
			}

			_job.Continue();
			UpdateItemInList();
		}

		public override bool CanProperties
		{
			get
			{
				return false;
			}
		}

		internal void HandleCancel(object sender, EventArgs e)
		{
			WinconsoleEventArgs wargs = e as WinconsoleEventArgs;

			if(wargs == null || !wargs.bFirstHandler)
			{
				return;
			}

			DialogResult dr = 	MessageBox.Show(
				L.Prompt_CancelJobs, 
				L.Title, 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Exclamation);

			if(dr != DialogResult.Yes)
			{
				return;
			}

			foreach(TreeListNode node in wargs.Nodes)
			{
				if(node is JobNode)
				{
					((JobNode)node).Cancel();
				}
			}
			FileReplForm.CurrentInstance.EnableButtons();
		}

		internal void HandleSourcePathProperties(object sender, EventArgs e)
		{
			FileReplSourcePath srcPath = FileReplSourcePath.Get(
				this._job.FileReplSourcePath_Idn);

			if(srcPath != null)
			{
				// The parent is refreshed only when the form returns a result.
				if(SourcePathForm2.Go(srcPath) != null && Parent != null)
				{
					Parent.Refresh();
				}
			}
		}

		internal void HandlePreferredServerProperties(object sender, EventArgs e)
		{
			PreferredServer ps = PreferredServer.Get(this._job.PreferredServer_Idn);

			if(ps != null)
			{
				FileReplForm.LaunchPreferredServerPanel(ps);

				if(Parent != null)
				{
					Parent.Refresh();
				}
			}
		}

		internal void HandleShowJobLog(object sender, EventArgs e)
		{
			JobPropertiesForm form = new JobPropertiesForm(_job);

			form.ShowDialog();
		}

		internal void HandleReplicatorProperties(object sender, EventArgs e)
		{
			int replId = this.ReplicatorIdn;

			if(replId < 0)
			{
				return;
			}

			ComputerWithNoGroupMenuOptions cmptr = 
				ComputerWithNoGroupMenuOptions.Load(replId);

			if(cmptr != null)
			{
				ReplicatorForm frm = new ReplicatorForm(cmptr);

				DialogResult dr = frm.ShowDialog();

				if(dr == DialogResult.OK)
				{
					if(Parent != null)
					{
						Parent.Refresh();
					}
				}
				frm.Dispose();
			}
		}

		override public bool HasRight
		{
			get
			{
				return ResolutionFactory.CheckRights(DALSALORRights.FileReplEdit);
			}
		}

		protected override void OnShowContextMenu(WinConsoleContextMenu menu)
		{	
			menu.Add("@" + L.MenuItem_JobLog,
				new EventHandler(HandleShowJobLog),
				false, true);
			menu.Add("-");
			// History rows are finished jobs, so they get no action or schedule items.
			if(this.JobType != FileReplJobTypeEnum.History)
			{

				menu.Add("@" + L.MenuItem_Resume,
					new EventHandler(HandleResume),
					true, 
					HasRight && (_job.Paused != ReplicatorActionEnum.Continue));

				menu.Add("@" + L.MenuItem_Pause,
					new EventHandler(HandlePause),
					true, 
					HasRight && (_job.Paused != ReplicatorActionEnum.Pause));

				menu.Add("@" + L.MenuItem_Cancel,
					new EventHandler(HandleCancel),
					true, 
					HasRight && (_job.Paused != ReplicatorActionEnum.Cancel));

				menu.Add("-");

				menu.Add("@" + L.MenuItem_ReplicateNow,
					new EventHandler(HandleReplicateNow),
					true, HasRight);

				menu.Add("@" + FileReplForm.CurrentInstance.menuItemScheduleReplicate.Text,
					new EventHandler(
					FileReplForm.CurrentInstance.menuItemScheduleReplicate_Click),
					true, HasRight);

				menu.Add("-");
			}

			menu.Add("@" + L.MenuItem_SourcePathProperties,
				new EventHandler(HandleSourcePathProperties),
				false, HasRight);

			menu.Add("@" + L.MenuItem_PreferredServerProperties,
				new EventHandler(HandlePreferredServerProperties),
				false, HasRight);

			menu.Add("@" + L.MenuItem_ReplicatorProperties,
				new EventHandler(HandleReplicatorProperties),
				false, ReplicatorIdn > 0 && HasRight);

			base.OnShowContextMenu (menu);
			// Set after the base call so the job log stays the default item.
			menu.DefaultItem = "@" + L.MenuItem_JobLog;
		}

		protected void HandleReplicateNow(object sender, EventArgs e)
		{
			WinconsoleEventArgs wargs = e as WinconsoleEventArgs;

			if(wargs == null)
			{
				return;
			}

			if(!wargs.bFirstHandler)
			{
				return;
			}

			// repId--PrefServIdn
			System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, bool>> repPreferred = 
				new System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, bool>>();

			System.Collections.Generic.Dictionary<int, bool> srcPaths = 
				new System.Collections.Generic.Dictionary<int, bool>();


			// Both prompts are asked at most once per run; None means the prompt has not been
			// shown yet.
			DialogResult pauseDr = DialogResult.None;
			DialogResult multipleStartDr = DialogResult.None;

			foreach(JobNode node in wargs.Nodes.OfType<JobNode>())
			{
				System.Collections.Generic.Dictionary<int, bool> targs;

				// The grouping uses the assigned replicator whatever the row's job type.
				if(!repPreferred.TryGetValue(node._job.AssignedReplicatorIdn, out targs))
				{
					targs = new System.Collections.Generic.Dictionary<int, bool>();
					repPreferred[node._job.AssignedReplicatorIdn]  = targs;
				}

				targs[node._job.PreferredServer_Idn] = true;
				srcPaths[node._job.FileReplSourcePath_Idn] = true;



				// For paused or cancelled jobs, Yes resumes each one, No leaves it as it is, and
				// Cancel stops before any command is sent.
				if(node._job.Paused == ReplicatorActionEnum.Pause ||
					node._job.Paused == ReplicatorActionEnum.Cancel)
				{
					if(pauseDr == DialogResult.None)
					{
						pauseDr = 	MessageBox.Show(
							L.Message_AutoResumeJobs, 
							L.Title, 
							MessageBoxButtons.YesNoCancel, 
							MessageBoxIcon.Exclamation);
					}

					if(pauseDr == DialogResult.Cancel)
					{
						return;
					}

					if(pauseDr == DialogResult.Yes)
					{
						node.Continue();
					}
				}

				// Warns once when a selected job is already running; Cancel ends the operation
				// before any command is sent.
				if(node._job.CurrentCode != ReplicatorResultEnum.None)
				{
					if(multipleStartDr == DialogResult.None)
					{
						multipleStartDr = 	MessageBox.Show(
							L.Message_StartMultiple, 
							L.Title, 
							MessageBoxButtons.OKCancel, 
							MessageBoxIcon.Exclamation);
					}

					if(multipleStartDr == DialogResult.Cancel)
					{
						return;
					}
				}
			}

			string sSrcPaths = "";

			foreach(int srcPath in srcPaths.Keys)
			{
				sSrcPaths += srcPath.ToString() + ",";
			}

			// Makes a comma list without a trailing comma, so source IDs 3 and 7 become "3,7".
			sSrcPaths = sSrcPaths.TrimEnd(',');

			foreach(int repId in repPreferred.Keys)
			{
				ComputerWithNoGroupMenuOptions cmptr = 
					ComputerWithNoGroupMenuOptions.Load(repId);

				if(cmptr != null)
				{
					string sTargets = "";

					System.Collections.Generic.Dictionary<int, bool> targs =
						repPreferred[repId];

					foreach(int prefSrvIdn in targs.Keys)
					{
						sTargets += prefSrvIdn.ToString() + ",";
					}

					sTargets = sTargets.TrimEnd(',');

					// Every replicator gets all selected source paths but only its own targets.
					// For example, jobs (replicator 10, server 1), (10, 2) and (11, 1) give 10 the
					// targets "1,2" and 11 the target "1".
					string reback = string.Format(
						"/replicate /replicationbehavior=default /sources=\"{0}\" /targets=\"{1}\"", 
						sSrcPaths, 
						sTargets);

					// A replicator that cannot be loaded is skipped, and the command goes out
					// through the agent-control path.
					ShutdownRebootForm.Go(cmptr, ShutdownReboot.CommandType.AgentControl, 
						null, reback);
				}
			}
		}

	}
}
