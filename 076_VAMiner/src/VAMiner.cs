/*
 * Parses the command line of a console tool, then downloads, imports, upgrades or trends patch
 * data and reports the outcome through the process exit code. Main logs the arguments, runs
 * one-off repair requests, then reads the arguments into a VASyncHandling object, which Execute
 * acts on. Execute loads the patch source settings and starts the chosen job on a ProgressForm. It
 * then pumps Windows messages until the StatusResult callback sets the done flag. The exit codes
 * are 5 for success, 3 for failure, 6 for cancelled and 15 for a fatal error while waiting.
 */
#region Imported Namespaces

using System;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.PatchManagement;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

#endregion

namespace VAMiner
{
	public class VAMinerApp 
	{
		[STAThread]
		[System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Flags=System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
		static void Main(string []original_args)
		{
			bool shouldUI = true;
			try
			{
				// The log file sits in a log folder beside the executable, so logging does not
				// depend on the working directory a scheduler starts the tool in.
				CyviVia.ManagementSuite.Database.RollingLog.LogPath = 
					System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\log\\vaminer.details.log";
				CyviVia.ManagementSuite.Database.RollingLog.Log("-------------------------------------VAMiner Started.  --------------------------------------");
				CyviVia.ManagementSuite.Database.RollingLog.Log("Commandline arguments:");
				foreach (string s in original_args)
					RollingLog.Log("       {0}", s);

				AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

				GlobalBiz.Initialize(true);

				// The arguments are copied into an ArrayList so that task parameters can be
				// appended and parsed by the same loop.
				ArrayList args = new ArrayList(original_args);

				// Intercept special requests
				if (DoSpecialQueryRequest(args))
					return;
				Trace.WriteLine("Args " + args.Count);
				VASyncHandling handling = new VASyncHandling();
				bool verboseOperation = false;
				int groupId = 0;

				for (int i = 0; i < args.Count; i++)
				{
					// Leading dashes and slashes are stripped, so "/noui", "-noui" and "--noui"
					// all match the same option.
					string arg = ((string)args[i]).TrimStart('-', '/');
					Trace.WriteLine(arg);

					// Taskid=x - usually passed in by host environment for settings 
					// and as a multiflag parameter.
					if ((arg.Length >= 6) &&
						(arg.Substring(0, 6).ToLower().CompareTo("taskid") == 0))
					{
						// For "taskid=42", the equal sign is at index 6 and 42 is the id that is
						// looked up; without an equal sign the option is ignored.
						int equalSignPosition = arg.IndexOf('='), taskIdValue;
						if (equalSignPosition > 0)
						{
							// Get the settings from the task

							taskIdValue = Convert.ToInt32(arg.Substring(equalSignPosition + 1));

							TaskApi taskApi = new TaskApi();
							TASK_DATA taskInfo = new TASK_DATA();
							TASK_CFG_DATA taskConfig = new TASK_CFG_DATA();

							if (taskApi.FindTask(taskIdValue, out taskInfo) &&
								taskApi.FindTaskConfiguration(taskInfo.cfgid, out taskConfig))
							{
								string taskParam = Encoding.UTF8.GetString(taskConfig.sParams);
								handling.AutoClose = true;
								handling.PromptForSettings = false;
								
								try
								{
									handling.Settings = PatchSourcesSettings.DeserializeFromString(taskParam);
								}
								catch
								{
									// Go ahead and treat it as a command-line argument
									args.AddRange(taskParam.Split(' '));
								}
							}
						}
					}
					// No UI
					else if (arg.ToLower().CompareTo("noui") == 0)
					{
						shouldUI = false;
					}

					else if (arg.ToLower().CompareTo("forceav") == 0)
					{
						handling.PromptForSettings = false;
						// Options that set WhatToUpdate overwrite one another, so the last such
						// option on the command line wins.
						handling.WhatToUpdate = PatchSourceIO.WhatToUpdate.Everything;
					}
					// Update only detected patches
					else if (arg.ToLower().CompareTo("patchesonly") == 0 ||
						arg.ToLower().CompareTo("patches") == 0 ||
						arg.ToLower().CompareTo("downloadpatches") == 0)
					{
						handling.PromptForSettings = false;
						handling.WhatToUpdate = PatchSourceIO.WhatToUpdate.PatchesOnly;
					}
					// Update only detected patches in detailed mode (not silent)
					else if (arg.ToLower().CompareTo("detectedonly") == 0 ||
						arg.ToLower().CompareTo("detected") == 0)
					{
						verboseOperation = true;
						handling.WhatToUpdate = PatchSourceIO.WhatToUpdate.PatchesOnly;
					}
					// Update only patches for the specific group
					else if (arg.ToLower().StartsWith("group="))
					{
						int equalSignPosition = arg.IndexOf("=");
						if (equalSignPosition > 0)
							groupId = Convert.ToInt32(arg.Substring(equalSignPosition+1));
					}
					// Auto-close options
					else if (arg.ToLower().CompareTo("autoclose") == 0)
					{
						handling.AutoClose = true;
					}
					// Don't prompt at all - this overrides any other options in settings
					else if (arg.ToLower().CompareTo("dontprompt") == 0 ||
						arg.ToLower().CompareTo("noprompt") == 0 ||
						arg.ToLower().CompareTo("prompt=false") == 0)
					{
						handling.PromptForSettings = false;
					}
					// Something to upgrade
					else if (arg.ToLower().CompareTo("upgradeccm") == 0)
					{
						handling.UpgradeCCM = true;
					}
					else if (arg.ToLower().StartsWith("upgrade"))
					{
						int eqPosition = arg.IndexOf("=");
						if (eqPosition > 0)
							Vulnerability.UpgradePreviousVersion = arg.Substring(eqPosition + 1);
						handling.DoUpgrade = true;
					}
					else if (arg.ToLower().CompareTo("trend") == 0)
					{
						handling.CalculateTrendInfo = true;
					}
					else if (arg.ToLower().CompareTo("fixcustomgroups") == 0)
					{
						Vulnerability.FixCustomGroups();
						// Returns at once, so any arguments after this one are never parsed.
						return;	// Don't do anything else
					}
					// Remove old data
					else if (arg.ToLower().StartsWith("trend="))
					{
						handling.CalculateTrendInfo = true;
						try
						{
							// "trend=30" gives 30. A value that is not a number is swallowed and
							// RemoveOldData stays 0, but trend calculation is still turned on.
							handling.RemoveOldData = Convert.ToInt32(arg.Substring(6, arg.Length - 6));
						}
						catch
						{
							// Eat it!
						}
					}
					else if (arg.ToLower().CompareTo("copy") == 0)
					{
						StreamHelper.ShouldCopy = true;
					}
					else if (arg.ToLower().StartsWith("exportstatus"))
					{
						RollingLog.Log("Exporting various status attributes for definitions currently in the database");
						int equalSignPosition = arg.IndexOf("=");

						if (equalSignPosition > 0)
						{
							VulnerabilityStatusesXML xmlStatuses = new VulnerabilityStatusesXML();
							bool success = xmlStatuses.Export(arg.Substring(equalSignPosition + 1));
							// The export runs right here and ends the tool, with the same 5 for
							// success and 3 for failure codes that StatusResult uses.
							Environment.ExitCode = (success) ? 5 : 3;
						}
						else
							RollingLog.Log("No path was specified");
						return;
	
					}
					else if (arg.ToLower().StartsWith("importstatus"))
					{
						RollingLog.Log("Importing various status attributes for definitions currently in the database");
						int equalSignPosition = arg.IndexOf("=");

						if (equalSignPosition > 0)
						{
							// The path after the equal sign is handed to the update job as its
							// parameter.
							handling.ContextSpecificParameters = arg.Substring(equalSignPosition+1);
							handling.PromptForSettings = false;
							handling.WhatToUpdate = PatchSourceIO.WhatToUpdate.ImportStatus;
						}
						else
							RollingLog.Log("No path was specified");
					}
				}
				// Group and verbose choices are only packed when patch binaries are the target.
				// This replaces any import path set earlier, because WhatToUpdate has already been
				// overwritten.
				if (handling.WhatToUpdate == PatchSourceIO.WhatToUpdate.PatchesOnly)
					handling.ContextSpecificParameters = new PatchesOnlyInfo(groupId, verboseOperation);

				handling.Execute(shouldUI);
			}
			catch (Exception ex)
			{
				// Any exception from setup or parsing ends the run as a failure, with its full text
				// logged and, unless no UI was requested, shown in a message box.
				Environment.ExitCode = 3;
				RollingLog.Log(ex.ToString());
				if (shouldUI)
					System.Windows.Forms.MessageBox.Show( ex.ToString() );
			}
		}

		/// <summary>
		/// Only logs the exception; it does not stop the runtime from ending the process.
		/// </summary>
		static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
		{
			Exception e = (Exception)args.ExceptionObject;
			RollingLog.Log("Unhandled exception: {0}", e.ToString());
		}

		/// <summary>
		/// Intercept some special queries that can only be passed
		/// in through the command-line (mostly).
		/// </summary>
		/// <param name="args"></param>
		/// <returns></returns>
		static bool DoSpecialQueryRequest(ArrayList args)
		{
			if (args.Count == 0)
				return false;

			string opt = args[0].ToString().TrimStart('/', '-');
			if (!opt.ToLower().StartsWith("cr"))
				return false;

			// Trims c, r and zero characters from both ends. For example "cr0012" becomes "12",
			// and so does "cr120", because trailing zeros are trimmed too.
			opt = opt.Trim('c', 'C', 'r', 'R', '0');
			switch (opt)
			{
				case "50746":
					RollingLog.Log("Updating metaobjattrrelations to point to the cvdetectedv view for CR00050746");
					// Repoints every metadata relation that names the table to the view, with both
					// names passed as query parameters.
					DB.db.ExecuteNonQueryP("update metaobjattrrelations set tablename = ? where tablename = ?", 
						new object[]{"cvdetectedv", "cvdetected"});
					RollingLog.Log("Query processed.  Terminating.");
					Environment.ExitCode = 0;
					return true;

				default:
					RollingLog.Log("Unknown CR number was specified: {0}", opt);
					Environment.ExitCode = -1;
					return true;
			}
		}
	}

	/// <summary>
	/// Holds the options parsed by Main and runs one job: an upgrade, a CCM upgrade, a trend
	/// calculation or an update. The first one set, in that order, is the one that runs.
	/// </summary>
	public class VASyncHandling 
	{
		public bool PromptForSettings = true;
		public bool AutoClose;
		public PatchSourceIO.WhatToUpdate WhatToUpdate;
		public object ContextSpecificParameters = null;
		public bool DoUpgrade;		// Update old patches with information from the new frame
		public bool UpgradeCCM;		// Do an upgrade of CCM!
		public bool CalculateTrendInfo;		// Figure out a bunch of information based on the cvltrend history table
		// Remove old data from cvl trend history
		public int RemoveOldData;
		
		// All sort of state things
		private bool bDone;
		private PatchSourcesSettings _settings;

		/// <summary>
		/// The setter is write-only; the value is applied only after Execute has loaded the patch
		/// sources.
		/// </summary>
		public PatchSourcesSettings Settings
		{
			set {_settings = value;}
		}

		private string DetailLoggerName
		{
			get
			{
				return "Optional.PatchUpdatesDetailed";
			}
		}

		#region Optional.PatchUpdates Logging Configuration

		private string EventLoggerName
		{
			get
			{
				return "Optional.PatchUpdatesEvents";
			}
		}

		#endregion

		#region Execution / Init

		void ApplySettings()
		{
			if (_settings != null)
				_settings.Apply(PatchSources.Sources);
		}

		public void Execute(bool Verbose)
		{
			bool cancelled = false;
			// Sources must be loaded before ApplySettings, because the saved settings are applied
			// onto them. If loading fails, Execute returns without setting an exit code.
			PatchSources.Sources = PatchSources.Deserialize();

			if (PatchSources.Sources == null)
				return;

			ApplySettings();			
			UNCUtils.ConnectResult uncStatus = UNCUtils.ConnectResult.ConnectionNotRequired;	// Dummy initialization
		
			// A network share connection and the settings dialog are only needed for update jobs;
			// upgrades and trend runs skip both.
			if (!DoUpgrade && !UpgradeCCM && !CalculateTrendInfo )
			{
				// Establish connection with UNC, if it's not local
				if (string.Compare(UNCUtils.GetServerFromUNC(PatchSources.Sources.PatchDir), Environment.MachineName) != 0)
				{
					uncStatus = UNCUtils.Connect(PatchSources.Sources.PatchDir,
						PatchSources.Sources.Username,
						PatchSources.Sources.Password);
				}

				if (PromptForSettings)
				{
					if (Login() == false)
					{
						if (uncStatus == UNCUtils.ConnectResult.Connected)
							UNCUtils.Disconnect(PatchSources.Sources.PatchDir);
						return;
					}

					PatchSourcesForm sourceOptions = new PatchSourcesForm(0);
					if (sourceOptions.ShowDialog() != DialogResult.OK)
						cancelled = true;
				}
			}

			// The default is success. StatusResult later replaces it; when the settings dialog is
			// cancelled and no job runs, the cancelled code 6 is used instead.
			Environment.ExitCode = cancelled ? 6 : 5;

			ProgressForm progress = new ProgressForm(
				PatchResources.GetStringNoMessage("VAMiner.Title"),
				EventLoggerName,
				DetailLoggerName);

			if( !cancelled )
			{
				// With AutoClose the window cannot be closed by hand; otherwise it can be closed
				// only in verbose mode.
				progress.ControlBox = AutoClose ? false : Verbose;
				progress.AutoClose = AutoClose;
				progress.SilentMode = !Verbose;

				if (DoUpgrade)
				{
					// The two upgrade jobs report through the ProgressResult event, while the
					// trend and update jobs take the callback as an argument; all of them end in
					// StatusResult.
					progress.ProgressResult += new ProgressForm.ResultDelegate(StatusResult);
					progress.DoUpgrade();
				}
				else if (UpgradeCCM)
				{
					progress.ProgressResult += new ProgressForm.ResultDelegate(StatusResult);
					progress.UpgradeCCM();
				}
				else if (CalculateTrendInfo)
				{
					progress.CalculateTrendInfo(RemoveOldData, false, new ProgressForm.ResultDelegate(StatusResult));
				}
				else
				{
					// Update patches
					// The subthread will call one of the above delegates when it's done,
					// so in either case, we want to wait until the delegate is called.
					progress.UpdateVulnerabilities(WhatToUpdate, ContextSpecificParameters, new ProgressForm.ResultDelegate(StatusResult));
				}

				// Avoid freezing
				while (!bDone)
				{
					try
					{
						Application.DoEvents();
						Thread.Sleep(55);
					}
					catch (Exception e)
					{
						// quick safeguard in case we have some fatal exception
						RollingLog.Log(e.ToString());
						Environment.ExitCode = 15;
						// A fatal error while waiting ends the process at once, with exit code 15
						// set beforehand.
						Environment.Exit(15);
					}
				}
			}
			
			// Clean up network resources if we used them
			if (uncStatus == UNCUtils.ConnectResult.Connected)
				UNCUtils.Disconnect(PatchSources.Sources.PatchDir);

			// Cancellation in the progress window takes priority over the code set by
			// StatusResult.
			if (progress.Cancelled)
				Environment.ExitCode = 6;
		}

		#endregion

		#region Login

		bool Login()
		{
			FormMain main = FormMain.CreateFormMain();
			// The login form is created only for its login check, so network set-up is turned off.
			main.ShouldInitNetwork = false;

			if (!main.Login(null))
				return false;

			return true;
		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Sets the exit code and writes a non-empty message to the Windows event log, as
		/// information on success or an error on failure. bDone is set last, so the waiting loop in
		/// Execute only ends after the exit code is in place.
		/// </summary>
		public void StatusResult(ArrayList data, bool succeeded, string message)
		{
			Trace.WriteLine("VASyncHandling.PatchLoadingFinished Thread name is " + Thread.CurrentThread.Name);
			Environment.ExitCode = succeeded ? 5 : 3;
			if( message != null && message.Length > 0 )
			{
				EventLog.WriteEntry("VAMiner.exe", message, 
					succeeded? EventLogEntryType.Information : EventLogEntryType.Error);
			}

			bDone = true;
		}
		
		#endregion
	}
}
