/*
 * The patch console's progress window. Each job (a content update, an upgrade of the patch data or
 * of the agent profiles, a trend calculation) runs on a worker thread. The window lists the job's
 * progress events and writes them to the event and detail loggers named at construction. When the
 * job ends, its result goes to the callback passed with the job and to ProgressResult; the window
 * then closes if AutoClose is set. In silent mode the window is not shown. Cancel aborts the job.
 * A job that raises a failure event while it runs has failed, with that event's text as message.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.AgentBehaviors;

namespace CyviVia.ManagementSuite.PatchManagement
{
	public class ProgressForm : Form
	{
		public delegate void ResultDelegate(ArrayList data, bool succeeded, string message);

		/// <summary>
		/// Raised with the result of every job, after the job's own callback.
		/// </summary>
		public event ResultDelegate ProgressResult;

		public bool AutoClose;
		public bool SilentMode;

		private readonly ILog _eventLog;
		private readonly ILog _detailLog;
		private readonly Label _status = new Label();
		private readonly ProgressBar _bar = new ProgressBar();
		private readonly ListBox _events = new ListBox();
		private readonly Button _button = new Button();
		private Thread _worker;
		private Thread _job;
		private bool _cancelled;
		private bool _done;
		private string _failure;

		private static readonly ProgressEventTypes[] FailureTypes =
		{
			ProgressEventTypes.Error, ProgressEventTypes.ErrorEncountered, ProgressEventTypes.Exception,
			ProgressEventTypes.FAILURE, ProgressEventTypes.FailureEvent, ProgressEventTypes.ProgressError,
			ProgressEventTypes.EvtTypeError, ProgressEventTypes.PETActionFailed, ProgressEventTypes.PE_ERROR
		};

		public ProgressForm(string title, string eventLoggerName, string detailLoggerName)
		{
			_eventLog = LogForNet.GetLogger(eventLoggerName);
			_detailLog = LogForNet.GetLogger(detailLoggerName);
			Text = title;
			ClientSize = new Size(480, 300);
			_status.Dock = DockStyle.Top;
			_bar.Dock = DockStyle.Top;
			_events.Dock = DockStyle.Fill;
			_button.Dock = DockStyle.Bottom;
			_button.Text = "Cancel";
			_button.Click += delegate
			{
				if (_done)
					Close();
				else
					Cancel();
			};
			Controls.Add(_events);
			Controls.Add(_bar);
			Controls.Add(_status);
			Controls.Add(_button);
		}

		public bool Cancelled
		{
			get { return _cancelled; }
		}

		/// <summary>
		/// Updates the vulnerability definitions (or imports statuses) from the patch sources.
		/// </summary>
		public void UpdateVulnerabilities(PatchSourceIO.WhatToUpdate whatToUpdate, object contextSpecificParameters, ResultDelegate result)
		{
			Start("UpdateVulnerabilities", delegate
			{
				PatchSourceIO io = new PatchSourceIO();
				_job = io.UpdateVulnerabilitiesAsync(whatToUpdate, contextSpecificParameters);
				_job.Join();
				return io.Succeeded ? null : io.Message;
			}, result);
		}

		/// <summary>
		/// Brings the patch data of an earlier version (Vulnerability.UpgradePreviousVersion) up to
		/// date: patch definitions, scan results and trend history.
		/// </summary>
		public void DoUpgrade()
		{
			Start("DoUpgrade", delegate
			{
				Patch.UpgradeAllPatchesFrom81Schema();
				CVResults.UpgradeComputerVulnerabilitiesToCVResults();
				PatchTrend.DoUpgrade(Vulnerability.UpgradePreviousVersion ?? "");
				return null;
			}, null);
		}

		/// <summary>
		/// Saves the agent and compliance profiles again in the current form.
		/// </summary>
		public void UpgradeCCM()
		{
			Start("UpgradeCCM", delegate
			{
				AgentBehavior.ReSaveBehaviors();
				return AgentBehavior.ReSaveComplianceBehaviors() ? null : PatchResources.GetString("Event.Failed");
			}, null);
		}

		/// <summary>
		/// Stores the trend counts of the active vulnerabilities, removing history older than
		/// removeOldData days (none when 0). A modal window blocks the caller until it is closed.
		/// </summary>
		public void CalculateTrendInfo(int removeOldData, bool modal, ResultDelegate result)
		{
			Start("CalculateTrendInfo", delegate
			{
				PatchTrend.SaveTrendInfoForVulnerabilities(removeOldData);
				return null;
			}, result);
			if (modal && !SilentMode)
				ShowDialog();
		}

		private void Start(string name, Func<string> job, ResultDelegate result)
		{
			_failure = null;
			ProgressEvent.Progress += OnProgress;
			_eventLog.Info(name);
			_worker = new Thread(delegate()
			{
				bool succeeded = false;
				string message;
				try
				{
					message = job() ?? _failure;
					succeeded = message == null;
				}
				catch (ThreadAbortException)
				{
					Thread.ResetAbort();
					message = PatchResources.GetString("EventText.DownloadUpdatesCancelled");
				}
				catch (Exception e)
				{
					_detailLog.Error(name, e);
					message = e.Message;
				}
				Finish(succeeded, message, result);
			});
			DB.CopyConnectionString(_worker);
			_worker.Name = name;
			_worker.Start();
			if (!SilentMode && !Visible)
				Show();
		}

		private void Cancel()
		{
			_cancelled = true;
			_eventLog.Warn("Cancelled");
			Thread job = (_job != null && _job.IsAlive) ? _job : _worker;
			if (job != null && job.IsAlive)
				job.Abort();
		}

		private void OnProgress(object sender, ProgressEventArgs e)
		{
			_detailLog.Info(e.Type + ": " + e.Text);
			if (Array.IndexOf(FailureTypes, e.Type) >= 0)
				_failure = e.Text;
			if (!IsHandleCreated)
				return;
			BeginInvoke((MethodInvoker)delegate
			{
				int percent;
				if (int.TryParse(e.Text, out percent))
				{
					_bar.Value = Math.Max(0, Math.Min(100, percent));
					return;
				}
				_status.Text = e.Text;
				_events.Items.Add(e.Text);
			});
		}

		private void Finish(bool succeeded, string message, ResultDelegate result)
		{
			ProgressEvent.Progress -= OnProgress;
			if (succeeded)
				_eventLog.Info("Done");
			else
				_eventLog.Error(message);
			if (IsHandleCreated)
			{
				BeginInvoke((MethodInvoker)delegate { Report(succeeded, message, result); });
				return;
			}
			Report(succeeded, message, result);
		}

		private void Report(bool succeeded, string message, ResultDelegate result)
		{
			_done = true;
			_button.Text = "Close";
			if (!string.IsNullOrEmpty(message))
				_status.Text = message;
			if (result != null)
				result(null, succeeded, message);
			if (ProgressResult != null)
				ProgressResult(null, succeeded, message);
			if (AutoClose && Visible)
				Close();
		}
	}
}
