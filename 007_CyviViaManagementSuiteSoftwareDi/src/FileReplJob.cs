/*
 * Keeps one database row per copy of a source folder to a preferred server, and moves each row
 * between an idle state, a running state and a recorded last result. Replicators drive the running
 * state by reporting status, which returns the job's Paused action so the console can pause or
 * cancel them. They also send logs, which are stored in a separate column. Each Load by job type
 * first runs a sweep, at most once a minute, that marks as Failed any active job whose replicator
 * has been silent for ten minutes. Bulk pause, continue and cancel can be done in SQL for all or
 * current jobs. For future and not-scheduled jobs, the code works out each job's schedule and
 * updates the jobs by ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class FileReplJob : DBSaveable
    {
		/// <summary>
		/// The aliases here fill the EColumn(true) fields below, such as PreferredServer,
		/// SourcePath and the replicator names.
		/// </summary>
		private const string Columns = 
			" f.*, ps.ServerName as PreferredServer, source.Name as SourceName, source.SourcePath as SourcePath, \r\n" + 
			"			ar.DeviceName as AssignedReplicator, ar.Computer_Idn as AssignedReplicatorIdn, cr.DeviceName as CurrentReplicator, lr.DeviceName as LastReplicator, #CURRENT_DATE# as CurrentDate ";

		/// <summary>
		/// FileReplSourcePath and PreferredServer are joined by comma, so every query must append
		/// Filter to tie them to the job row.
		/// </summary>
		private const string Tables = 
			" FileReplJob f \r\n" + 
			"			Left outer Join Computer lr on f.LastResultReplicatorIdn = lr.Computer_Idn \r\n" + 
			"			Left outer Join Computer cr on f.CurrentReplicatorIdn = cr.Computer_Idn, \r\n" + 
			"			FileReplSourcePath source, PreferredServer ps Left outer Join Computer ar on ps.Replicator_Idn = ar.Computer_Idn ";
			
		private const string Filter = 
			" f.FileReplSourcePath_Idn = source.FileReplSourcePath_Idn AND f.PreferredServer_Idn = ps.PreferredServer_Idn ";

		[EColumn]
		public int FileReplSourcePath_Idn;
		[EColumn]
		public int PreferredServer_Idn;
		[EColumn]
		public DateTime LastResultDate;
		[EColumn]
		public DateTime? CurrentStartTime;
		[EColumn]
		public DateTime? LastStartTime;
		[EColumn]
		public ReplicatorResultEnum LastResultCode;
		[EColumn]
		public int? LastResultReplicatorIdn;
		[EColumn]
		public string LastResultMessage;
		[EColumn]
		public int LastProgressPercent;
		[EColumn]
		public ReplicatorActionEnum Paused;
		[EColumn]
		public DateTime LastContactDate;
		[EColumn]
		public ReplicatorResultEnum CurrentCode;
		[EColumn]
		public int? CurrentReplicatorIdn;
		[EColumn]
		public string CurrentMessage;
		[EColumn]
		public int CurrentProgressPercent;
		[EColumn(true)]
		public string PreferredServer;
		[EColumn(true)]
		public string SourcePath;
		[EColumn(true)]
		public string AssignedReplicator;
		[EColumn(true)]
		public string CurrentReplicator;
		[EColumn(true)]
		public string LastReplicator;
		[EColumn(true)]
		public int AssignedReplicatorIdn;
		[EColumn(true)]
		public DateTime CurrentDate;

		public String JobLog;

		int _id;
		public int ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// Key column that the hand-written update statements below also use.
		/// </summary>
		public string IDColumnName
		{
			get
			{
				return "FileReplJob_Idn";
			}
		}

		/// <summary>
		/// Static, so the once-a-minute throttle in Load is shared by every caller in the process.
		/// </summary>
		static DateTime _lastUpdatedJobStatusForLostContactJobs = DateTime.MinValue;

		/// <summary>
		/// Loads jobs that are active (CurrentCode not None) but whose last contact is older than
		/// ten minutes of database time. It closes each one as a final Failed result and saves it.
		/// At 12:00 the cut-off is 11:50, so a job last heard from at 11:45 fails and one heard
		/// from at 11:55 is left alone.
		/// </summary>
		public static void UpdateJobStatusForLostContactJobs()
		{
			DateTime now = DB.db.GetDate();
			now = now - new TimeSpan(0, 10, 0); //allow 10 minutes of lost contact without marking the jobs failed

			List<FileReplJob> jobs = DB.Load<FileReplJob>(
				"Select " + FileReplJob.Columns +
				" from " + FileReplJob.Tables +
				" WHERE " + FileReplJob.Filter +
				" AND CurrentCode != " + (int)ReplicatorResultEnum.None + " AND LastContactDate < ?",
				DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data,
				now);

            foreach (FileReplJob job in jobs)
            {
                // Passing the job's own replicator and percent keeps them in the Last* fields.
                // LastContactDate is not refreshed, so the recorded result date is the last
                // contact.
                job.UpdateReplicatorStatusWithoutSaving(true, ReplicatorResultEnum.Failed, job.CurrentReplicatorIdn, L10n.GetString("FileReplJob.ReplicatorStoppedReporting"), job.CurrentProgressPercent);
                job.Save();
            }
        }

        #region DBSaveable Members

        public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
        {
        }

        public string TableName
        {
			get { return "FileReplJob";}
        }

        public int Save()
        {
            int ret = DB.Save(this);
            return ret;
        }
        #endregion

		/// <summary>
		/// A source and target pair identifies one job; returns the first matching row, or null
		/// when there is none.
		/// </summary>
		public static FileReplJob Load(int sourceIdn,int targetIdn)
		{
			List<FileReplJob> jobs = DB.Load<FileReplJob>(
				"Select " + FileReplJob.Columns +
				" from " + FileReplJob.Tables +
				" WHERE " + FileReplJob.Filter +
                " AND f.FileReplSourcePath_Idn = ? AND f.PreferredServer_Idn = ?",
				DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data,
				sourceIdn, targetIdn);

			if (jobs.Count > 0)
				return jobs[0];
			else
				return null;
		}

		/// <summary>
		/// The throttle compares local DateTime.Now, while the sweep itself uses database time for
		/// its cut-off.
		/// </summary>
		public static List<FileReplJob> Load(FileReplJobTypeEnum jobType)
		{
			// Update replicator status if any of the replicators appears to have stopped
			// contacting the console without grace.
			if (DateTime.Now - _lastUpdatedJobStatusForLostContactJobs > new TimeSpan(0,1,0))
			{
				UpdateJobStatusForLostContactJobs();
				_lastUpdatedJobStatusForLostContactJobs = DateTime.Now;
			}

			switch (jobType)
			{
				case FileReplJobTypeEnum.All:
					return DB.Load<FileReplJob>(
						"Select " + FileReplJob.Columns +
						" from " + FileReplJob.Tables +
						" WHERE " + FileReplJob.Filter + 
						" ORDER BY source.SourcePath, PreferredServer",
						DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data);

				case FileReplJobTypeEnum.Current:
					return DB.Load<FileReplJob>(
						"Select " + FileReplJob.Columns +
						" from " + FileReplJob.Tables +
						" WHERE " + FileReplJob.Filter + 
						" AND CurrentCode <> " +  (int)ReplicatorResultEnum.None +
						" AND CurrentCode is NOT NULL" + 
						" ORDER BY source.SourcePath, PreferredServer",
						DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data);
					
				case FileReplJobTypeEnum.Future:
				case FileReplJobTypeEnum.NotScheduled:
					// Future and NotScheduled are both idle in the database, so they can only be
					// told apart by replication schedules, which is done in code.
					List<FileReplJob> ret = DB.Load<FileReplJob>(
						"Select " + FileReplJob.Columns +
						" from " + FileReplJob.Tables +
						" WHERE " + FileReplJob.Filter +
						" AND (CurrentCode = " +  (int)ReplicatorResultEnum.None +
						" OR CurrentCode is NULL)" +
						" ORDER BY source.SourcePath, PreferredServer",
						DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data);

					// now we need to weed out the not scheduled and the future scheduled
					return TrimResultsBasedOnWhetherScheduledOrNot(ret, jobType == FileReplJobTypeEnum.Future);

				case FileReplJobTypeEnum.Past:
					// Past lists are ordered by last contact rather than by source path and
					// server.
					return DB.Load<FileReplJob>(
						"Select " + FileReplJob.Columns +
						" from " + FileReplJob.Tables +
						" WHERE " + FileReplJob.Filter + 
						" AND LastResultCode > " +  (int)ReplicatorResultEnum.None +
						" ORDER BY f.LastContactDate",
						DBLoadSaveLevel.LateralsHack | DBLoadSaveLevel.Data);

				default:
					throw new Exception( 
						String.Format("Unexpected FileReplJobTypeEnum value: {0}",jobType));
			}
		}

		/// <summary>
		/// Maps each replication behavior by its ReplicatorIdn; if two share one, the last wins. A
		/// job whose assigned replicator has no behavior, or whose behavior does not schedule this
		/// server, counts as not scheduled. Only a behavior that schedules the job's
		/// PreferredServer_Idn makes it future. The scheduled flag picks which of the two groups is
		/// returned.
		/// </summary>
		private static List<FileReplJob> TrimResultsBasedOnWhetherScheduledOrNot(List<FileReplJob> results, bool scheduled)
		{
			List<FileReplJob> temp = new List<FileReplJob>();

			List<Exportable> behaviors = ReplicationBehavior.EnumerateInDB(typeof(ReplicationBehavior), DBLoadSaveLevel.Tree);

			Dictionary<int,ReplicationBehavior> behaviorDict = new Dictionary<int, ReplicationBehavior>();
			foreach (ReplicationBehavior behavior in behaviors)
			{
				behaviorDict[behavior.ReplicatorIdn] = behavior;
			}

			ReplicationBehavior scheduleBehavior;
			foreach (FileReplJob job in results)
			{
				if (!behaviorDict.TryGetValue(job.AssignedReplicatorIdn, out scheduleBehavior))
				{
					// no schedule info exists for this behavior - as a result it isn't scheduled ever.
					if (!scheduled)
					{
						temp.Add(job); // we want not scheduled jobs
					}
				}
				else if (scheduleBehavior.IsTargetScheduled(job.PreferredServer_Idn))
				{
					if (scheduled)
					{
						temp.Add(job);
					}

				}
				else
				{
					if (!scheduled)
					{
						temp.Add(job);
					}
				}
			}
			return temp;
		}

		// Continue, pause or Cancel all jobs of the given type
		public static void ContinuePauseCancel(FileReplJobTypeEnum jobType, ReplicatorActionEnum action)
		{
			// All and Current can be expressed in SQL and update in one statement; Future and
			// NotScheduled need the schedule check, so they fall through to the ID-based update.
			// Past and any other value return without changing anything.
			switch(jobType)
			{
				case FileReplJobTypeEnum.All:
					DB.db.ExecuteNonQueryP("update FileReplJob set Paused = ?",
						-1,(int)action);
					return;

				case FileReplJobTypeEnum.Current:
					DB.db.ExecuteNonQueryP("update FileReplJob set Paused = ? WHERE CurrentCode <> 0 AND CurrentCode is NOT NULL",
						-1,(int)action);
					return;

				case FileReplJobTypeEnum.Future:
				case FileReplJobTypeEnum.NotScheduled:
					break;

				default:
					return;
			}

			List<FileReplJob> jobs = FileReplJob.Load(jobType);

			if (jobType == FileReplJobTypeEnum.Future || jobType == FileReplJobTypeEnum.NotScheduled)
			{
				// remove jobs that don't match what you are trying to update
				jobs = TrimResultsBasedOnWhetherScheduledOrNot(jobs, jobType == FileReplJobTypeEnum.Future);
			}
			// IDs are sent in batches of 80 per IN list: 170 jobs give three statements, with 80,
			// 80 and 10 IDs. An empty list runs no statement.
			int maxLength = 80; // at most 80
			for (int i = 0;i < jobs.Count;i += maxLength)
			{
				String clause = "";

				for (int j = i; j < jobs.Count && j < i + maxLength; j++)
				{
					clause = clause + jobs[j].ID.ToString() + ",";
				}
				clause = clause.TrimEnd( new char[] {','} );
				DB.db.ExecuteNonQueryP(
					String.Format("update FileReplJob set Paused = ? WHERE FileReplJob_Idn in ({0})",clause),
					-1,(int)action);
			}
		}

		public static void Continue(FileReplJobTypeEnum jobType)
		{
			ContinuePauseCancel(jobType, ReplicatorActionEnum.Continue);
		}

		public static void Pause(FileReplJobTypeEnum jobType)
		{
			ContinuePauseCancel(jobType, ReplicatorActionEnum.Pause);
		}

		public static void Cancel(FileReplJobTypeEnum jobType)
		{
			ContinuePauseCancel(jobType, ReplicatorActionEnum.Cancel);
		}

		/// <summary>
		/// Updates the in-memory field and writes only the Paused column at once, so no Save is
		/// needed and other columns are untouched.
		/// </summary>
		public void ContinuePauseCancel(ReplicatorActionEnum action)
		{
			Paused = action;
			DB.db.ExecuteNonQueryP("update FileReplJob set Paused = ? WHERE FileReplJob_Idn = ?",
			   	-1, (int)action, ID);
		}
		
		public void Continue()
		{
			ContinuePauseCancel(ReplicatorActionEnum.Continue);
		}
		
		public void Pause()
		{
			ContinuePauseCancel(ReplicatorActionEnum.Pause);
		}
		
		public void Cancel()
		{
			ContinuePauseCancel(ReplicatorActionEnum.Cancel);
		}

		/// <summary>
		/// Logs for unknown jobs are dropped.
		/// </summary>
		public static void SendReplicatorStatusLog(int sourceIdn, int targetIdn, String log)
		{
			FileReplJob job = Load(sourceIdn,targetIdn);

			if (job == null)
				return;

			job.JobLog = log;

			// Some of the Windows OSes use \r alone for a newline char, others use \n. 
			// For this info to appear all on one NT, we're replace all \n's for \r\n's if there aren't any \r's
			// comparing windows jobs for an em shows that XP doesn't seem to have this problem (it uses \r\n to begin with), 
			// but is probably more safe to keep to work on XP and windows 2000 until we get more jobs.
			if (job.JobLog.IndexOf("\n") >= 0 &&
				job.JobLog.IndexOf("\r") < 0)
				job.JobLog = job.JobLog.Replace("\n", "\r\n");

			// Writes only the JobLog column, leaving the status fields as they are.
			job.SaveLog();
		}

		public void SaveLog()
		{
			DB.db.ExecuteUpdateP("FileReplJob", "JobLog", this.JobLog, this.ID);
		}

		/// <summary>
		/// Clears JobLog first, so a missing row leaves null rather than an earlier log.
		/// </summary>
		public void LoadLog()
		{
			JobLog = null;

			System.Data.DataRow row = (System.Data.DataRow)
				DB.db.ExecuteRowP("Select JobLog from FileReplJob Where FileReplJob_Idn = ?", ID);

			if (row != null)
				JobLog = RowHelper.GetString(row, "JobLog");
		}

		public static ReplicatorActionEnum ReportReplicatorStatus(
			bool finalStatus,
			ReplicatorResultEnum code,
			int replicatorIdn,
			int sourceIdn,
			int targetIdn,
			String message, 
			int percent)
		{
			// A report for a job that no longer exists answers Cancel, telling the replicator to
			// stop.
			FileReplJob job = Load(sourceIdn,targetIdn);
			if (job == null)
				return ReplicatorActionEnum.Cancel;

			return job.ReportReplicatorStatus(finalStatus, code, replicatorIdn, message, percent);
		}

		/// <summary>
		/// Refreshes contact time on every job this replicator has queued, so jobs waiting behind
		/// the one it reports on are not swept as lost contact.
		/// </summary>
		private static void UpdateQueuedJobsLastContactDate(int replicatorIdn)
		{
			DB.db.ExecuteNonQueryP("Update FileReplJob set LastContactDate = #CURRENT_DATE# where CurrentReplicatorIdn = ? and CurrentCode = "+ (int)ReplicatorResultEnum.Queued,
				-1, replicatorIdn);
		}

		/// <summary>
		/// LastContactDate must be set before the status update, because a final status copies it
		/// into LastResultDate and a Queued report uses it as the start time.
		/// </summary>
		public ReplicatorActionEnum ReportReplicatorStatus(
			bool finalStatus,
			ReplicatorResultEnum code,
			int replicatorIdn,
			String message, 
			int percent)
		{
			// update status in DB and return paused var - updating the last contact date
			LastContactDate = DB.db.GetDate();

			ReplicatorActionEnum ret = UpdateReplicatorStatusWithoutSaving(finalStatus,code,replicatorIdn,message,percent);
			UpdateQueuedJobsLastContactDate(replicatorIdn);

			Save();

			// A job going back to Queued starts a new run, so its old log is cleared in the
			// database as well.
			if (code == ReplicatorResultEnum.Queued) // reset the job log now that we are sending again
			{
				JobLog = null;
				SaveLog();
			}

			return ret;
		}
		/// <summary>
		/// Returns Paused as it was before any change, so a replicator sending its final status
		/// still receives Cancel even though the field is then reset to Continue. A final status
		/// moves the current run into the Last* fields and returns the job to idle. Any other
		/// status overwrites the current fields.
		/// </summary>
		public ReplicatorActionEnum UpdateReplicatorStatusWithoutSaving(
			bool finalStatus,
			ReplicatorResultEnum code,
			int? replicatorIdn,
			String message, 
			int percent)
		{
			ReplicatorActionEnum ret = Paused;

			if (finalStatus)
			{
				LastResultDate = LastContactDate;
				LastResultCode = code;
				LastResultReplicatorIdn = replicatorIdn;
				LastResultMessage = message;
				LastProgressPercent = percent;
				LastStartTime = CurrentStartTime;

				CurrentCode = ReplicatorResultEnum.None;
				CurrentReplicatorIdn = 0;
				CurrentMessage = "";
				CurrentProgressPercent = 0;
				CurrentStartTime = null;

				if (Paused == ReplicatorActionEnum.Cancel) // reset to never paused
					Paused = ReplicatorActionEnum.Continue;
			}
			else
			{
				// The start time follows every Queued report and is fixed by the first report
				// after leaving Queued. For example, Queued then Ok stamps the time of the Ok
				// report, and later Ok reports keep it.
				if (CurrentCode == ReplicatorResultEnum.Queued || code == ReplicatorResultEnum.Queued) //start the time
					CurrentStartTime = LastContactDate;

				CurrentCode = code;
				CurrentReplicatorIdn = replicatorIdn;
				CurrentMessage = message;
				CurrentProgressPercent = percent;
			}
			return ret;

		}


	}
}
