/*
 * Lists the log files written for one scheduled task as report rows in a modal report window.
 * ShowReportForTask opens a ReportListForm rooted at a node of this class. The list view then asks
 * OnInitializeColumns for its columns and OnShowListItems for its rows. OnShowListItems gets the
 * task's script name, matches four file-name patterns in the current core's log share, and adds
 * one ReportNode per readable file.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;
using System.IO;
using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.WinConsole.Tools.Reports;
using CyviVia.ManagementSuite.WinConsole.Tools;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class ScehduledTaskReports : CyviVia.ManagementSuite.WinConsole.TreeListNode
	{
		private int _taskId;

		/// <summary>
		/// Blocks until the window closes; the node keeps taskId for building the file patterns.
		/// </summary>
		public static void ShowReportForTask(int taskId)
		{
			ReportListForm form = new ReportListForm();
			form.RootNode = new ScehduledTaskReports(taskId);
			form.DisplayNode = L10n.GetString("ReportType.CustJob");
			form.ShowDialog();
		}

		public ScehduledTaskReports(int taskId)
		{
			_taskId = taskId;

			this.Text = WinConsole.Resources.GetString("TreeNode.DALSALORReportType.CJ");

			this.ImageIndex = 3;
			this.SelectedImageIndex = this.ImageIndex;

			OnShowTreeNodes();
		}

		protected override void OnInitializeColumns(WinConsoleListView listView)
		{
			listView.Columns.Add(new string[] {"Name"}, WinConsole.Resources.GetString("ColumnHeader.TaskLog"), 200);
			listView.Columns.Add(new string[] {"TaskType"}, WinConsole.Resources.GetString("ColumnHeader.Type"), 210);
			listView.Columns.Add(new string[] {"TaskName"}, WinConsole.Resources.GetString("ColumnHeader.Name"), 280);
		}

		protected override void OnShowListItems(ArrayList items)
		{
			this.Nodes.Clear();

			// UNC path of the ldlog share on the core currently selected in the main window.
			string taskFolder = @"\\" + WinConsole.Global.MainForm.CurrentCore + @"\ldlog";

			ArrayList taskLogs = new ArrayList();
			Hashtable reportFiles = new Hashtable();

			TaskTable taskTable = new TaskTable("", WinConsole.Global.MainForm.User.ID);

			string taskName = "";

			try 
			{
				taskName = taskTable.GetTaskScriptName(_taskId);
			}
			catch(Exception err) 
			{
				ErrorForm.ShowError(err, err.Message);
				return;
			}

			// CJ and CJ-OSD logs match on script name and task id, MCS and MCC logs on task id
			// alone.
			reportFiles.Add(ReportType.TaskCustomJobLog, Directory.GetFiles(taskFolder, string.Format(@"CJ-{0}-{1}-*.log", taskName, _taskId)));
			reportFiles.Add(ReportType.TaskCustomJobOSD, Directory.GetFiles(taskFolder, string.Format(@"CJ-OSD-{0}-{1}-*.log", taskName, _taskId)));
			reportFiles.Add(ReportType.TaskSubscribeScriptLog, Directory.GetFiles(taskFolder, string.Format(@"MCS-*-{0}-*.log", _taskId)));
			reportFiles.Add(ReportType.TaskManageClientLog, Directory.GetFiles(taskFolder, string.Format(@"MCC-*-{0}-*.log", _taskId)));

			// Hashtable order is not insertion order, so report types come out in no fixed
			// sequence.
			foreach(DictionaryEntry entry in reportFiles)
			{
				string[] logs = (string[])entry.Value;
				ReportType type = (ReportType)entry.Key;

				foreach(string filename in logs)
				{
					// A name too short, non-numeric or holding an impossible time throws, and that
					// file is silently left out.
					try
					{
						// The last 19 characters read MMDDYYYY-HHMMSS.log: month 0-1, day 2-3,
						// year 4-7, hour 9-10, minute 11-12, second 13-14.
						string timeStr = filename.Substring(filename.Length-19);

						DateTime time = new DateTime(Convert.ToInt32(timeStr.Substring(4, 4)), 
										Convert.ToInt32(timeStr.Substring(0, 2)),
										Convert.ToInt32(timeStr.Substring(2, 2)),
										Convert.ToInt32(timeStr.Substring(9, 2)),
										Convert.ToInt32(timeStr.Substring(11, 2)),
										Convert.ToInt32(timeStr.Substring(13, 2)));

						if (taskLogs.Contains(time.ToString("G", System.Globalization.CultureInfo.CurrentCulture)) == false)
						{
							TaskLog taskLog = new TaskLog();

							taskLog.Name = time.ToString("G", System.Globalization.CultureInfo.CurrentCulture);
							taskLog.Filename = filename;
							taskLog.Type = type;

							taskLogs.Add(taskLog);
						}
					}
					catch{}
				}
			}

			foreach(TaskLog taskLog in taskLogs)
				items.Add(new ReportNode(taskLog.Type, taskLog.Name, taskLog.Filename));
		}

		public string Name
		{
			get
			{
				return this.Text;
			}
		}

		/// <summary>
		/// Carries one matched file from the scan to its ReportNode.
		/// </summary>
		private class TaskLog
		{
			public string Name;
			public ReportType Type;
			public string Filename;
		}
	}
}
