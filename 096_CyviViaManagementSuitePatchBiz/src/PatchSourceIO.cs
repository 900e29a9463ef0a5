/*
 * Runs content-update jobs on background threads: loading vulnerability definitions from the
 * preferred source site, downloading patch files, copying pilot antivirus bases into the main
 * bases, and restoring antivirus definitions from a folder. Each public Async method stores its
 * arguments in instance fields, copies the database connection string onto a new named thread,
 * starts that thread on a private worker method and returns it. The worker then reads those
 * fields, so two jobs started on one instance would share them. Workers report through
 * ProgressEvent and leave their outcome in Succeeded and Message. Patch downloading sorts the
 * list, skips entries that need no download, fetches each file (through the temp folder when the
 * target is a UNC path), checks its hash and counts the results.
 */
using System;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Security.Cryptography;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

using CyviVia.ManagementSuite.PatchBiz.Antivirus;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Passed as the context parameter for WhatToUpdate.PatchesOnly, where UpdateVulnerabilities
	/// casts it and uses both fields to pick which patches to download.
	/// </summary>
	public class PatchesOnlyInfo
	{
		/// <summary>
		/// Copied into PatchSources.Sources.AutoDownloadDetectedOnly for the duration of a
		/// PatchesOnly run.
		/// </summary>
		public bool detectedPatchesOnly;
		/// <summary>
		/// UpdateVulnerabilities tests groupIdn &gt; 0, so 0 is handled the same way as -1.
		/// </summary>
		public int groupIdn = -1; //-1 or less for Everything
		public PatchesOnlyInfo(int groupidn, bool detectedOnly)
		{
			groupIdn = groupidn;
			detectedPatchesOnly = detectedOnly;
		}
	}
	
	public class PatchSourceIO
	{
		/// <summary>
		/// ImportStatus and ImportHashes treat the context parameter as a file path and return
		/// early. AvOnly processes only sources with the AV license name. PatchesOnly skips
		/// definition loading and only downloads patches.
		/// </summary>
		public enum WhatToUpdate 
		{ 
			Everything,
			AvOnly,
			PatchesOnly,
			ImportStatus,
			ImportHashes,
		};

		/// <summary>
		/// These four fields carry the arguments of the last Async call to the worker thread that
		/// reads them.
		/// </summary>
		private bool       _removePilotWhenDone = false;
		private bool       _toEveryone          = false;
		private bool       _toPilot             = false;
		private WhatToUpdate _whatToUpdate      = WhatToUpdate.Everything;
		/// <summary>
		/// Its type depends on _whatToUpdate: a string path for the two imports, PatchesOnlyInfo
		/// for PatchesOnly. Otherwise it is passed on unchanged to UpdatesList.GetUpdates.
		/// </summary>
		private Object     _contextSpecificParameters;  //for user filterinfo or anything else we may need to pass
		
		private string     _folder;
		
		/// <summary>
		/// If true then we succeeded
		/// </summary>
		public bool Succeeded = true;
		/// <summary>
		/// If we failed then this is the reason we failed
		/// </summary>
		public string Message = "";

		/// <summary>
		/// Set by the parameterless DownloadPatches from PatchesSrcDir(null).
		/// </summary>
		private string _tpSrcDir = "";
		/// <summary>
		/// Set by DownloadPatchesAsync and read by the worker thread it starts.
		/// </summary>
		private ArrayList _tpPatchList;
		
		public PatchSourceIO()
		{			
		}

		#region Update two Bases

		/// <summary>
		///   Pulls latest patch definitions from all the channels
		/// </summary>
		public Thread UpdateVulnerabilitiesAsync(WhatToUpdate whatToUpdate, Object contextSpecificParameters)
		{
			// These are assigned before the thread starts, so UpdateVulnerabilities sees them. The
			// caller can join or abort the returned thread.
			_whatToUpdate = whatToUpdate;
			_contextSpecificParameters = contextSpecificParameters;
			
			ThreadStart tpUpdateVuls = new ThreadStart(this.UpdateVulnerabilities);
			Thread      threadObj    = new Thread(tpUpdateVuls);
			// Applied to the thread object before Start, the same pattern as every Async method
			// here.
			DB.CopyConnectionString(threadObj);
			threadObj.Name           = "LoadingPatchSources";
			threadObj.Start();

			return threadObj;
		}

        // Returns true if the user has confirmed the license for virus updates recently enough
        public static bool VerifyRecentVirusLicenseConfirmation(int limitDays)
        {
            // The current time comes from the database server's clock rather than the local
            // machine's.
            using (CyviViaDatabase lddb = DB.GetFresh())
            {
                System.DateTime now = lddb.GetDate();
                // MinValue stays when the setting is missing, empty or fails to parse (the catch
                // swallows the error), which makes the elapsed days huge and forces false.
                System.DateTime lastLicenseConfirmDate = System.DateTime.MinValue;
                try
                {
                    string v = PatchSettings.GetStringValue("LastVirusLicenseConfirm");
                    if (v != null && v.Length > 0)
                        lastLicenseConfirmDate = System.DateTime.Parse(v);
                }
                catch { }
                // Example with limitDays 365: a confirmation 400 days ago gives 400 > 365 and
                // returns false, while one 200 days ago returns true.
                if ((now - lastLicenseConfirmDate).TotalDays > limitDays)
                    // Need to reconfirm
                    return false;

                return true;
            }
        }

		private void UpdateVulnerabilities()
		{
			// Declared outside the try so the finally block can write the end audit entry with the
			// same name.
			String    userName   = "";
			try
			{
				// Returning here still runs the finally block, which writes a ContentDownloadEnded
				// entry with an empty user name and the unchanged Succeeded value. An import
				// failure shows up only as process exit code 3.
				if (_whatToUpdate == WhatToUpdate.ImportStatus)
				{
					if (((VulnerabilityStatusesXML.Import((string)_contextSpecificParameters)) == false))
					{
						Environment.ExitCode = 3;
					}
					return;
				}

				if (_whatToUpdate == WhatToUpdate.ImportHashes)
				{
					// A hash import count of zero is treated as failure.
					if (DefinitionHash.ImportHashes((string)_contextSpecificParameters) == 0)
					{
						Environment.ExitCode = 3;
					}
					return;
				}

				try
				{
					// When no user is logged in, the executable's file name without extension is
					// used as the audit user.
					if ((GlobalBiz.UserName != null) && (GlobalBiz.UserName.Length > 0))
						userName = GlobalBiz.UserName;
					else
						userName = System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);
				}
				catch { }
				PatchAuditTrail.Add(PatchAuditTrail.EventTypeEnum.ContentDownloadStarted, true, 0, 0, DateTime.MinValue, userName);

				PatchResources.SetCurrentLanguage();
				Trace.WriteLine("PatchSourceIO.UpdateVulnerabilities Thread name is " + Thread.CurrentThread.Name);

				// Succeeded is an instance field, so it is reset here to keep an earlier run's
				// failure from carrying over.
				Succeeded = true;

				// Runs before any definitions are loaded; its own errors are only logged.
				EnsureBlobSizeIsBigEnough();

				Vulnerability.DeleteVulnerabilitiesWithNoLeanXml();   // clean-up problems from before (can remove after 9.0.0)

				// A UNC folder on the core server that holds the per-source lock files.
				string log_path = "\\\\" + PatchSources.Sources.CoreName + "\\LDMain\\log\\";
				VulnerabilityLoader loader = null;
				int error_cnt = 0;

				// The preferred site supplies the base URL, and each source's relative path is
				// appended to it.
				PatchSource channel = PatchSources.Sources.GetPreferredSourceSite();
				if (channel == null)
				{
					throw new Exception(PatchResources.GetString("EventText.NoSiteSpecified"));
				}
				ArrayList vulnerabilityIdnsToSave = new ArrayList(); // list of vulnerability idns to save - saving all of them uses a lot of memory!

				if (_whatToUpdate != WhatToUpdate.PatchesOnly)
				{
					vulnerabilityIdnsToSave.Add(-1);  // special vulnerability idn -1 means to save all with whatever hasn't been saved yet
					DefinitionFilter.LoadAllFilters();
					int path_cnt = 0;
					// path_cnt counts every source, including skipped ones, so each source keeps
					// its position-based lock name, for example UpdVulnLock.3.log for the third.
					foreach (PatchSource path in PatchSources.Sources.VulnerabilityInfoRelativePaths) // Relative paths
					{
						path_cnt++;
						// Disabled sources are still considered in AvOnly mode, but then only
						// those with the AV subscription license pass the next test.
						if (path.Enabled || (_whatToUpdate == WhatToUpdate.AvOnly))
						{
							if ((_whatToUpdate != WhatToUpdate.AvOnly) || (path.License == "CyviViaAVSubscription"))  // only AV in AvOnly
							{
								string full_path = StreamHelper.AddSlash(channel.URL + path.URL);
								ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, String.Format(PatchResources.GetString("EventText.Processing"), path.Description));
								// Each source is processed under its own lock file. Disposing the
								// lock releases it even when a continue leaves the block.
								using (FileLocker lck = new FileLocker(log_path + "UpdVulnLock." + path_cnt.ToString() + ".log", 30))
								{
									try
									{
										// Skip IsSLM content if not core   (ASSUMPTION - can only run USU on core)
										if (path.IsSLM && !DB.db.IsCore)
										{
											// This continue and the others inside the lock also
											// skip the two hash and signature alerts raised after
											// the block for that source.
											continue;
										}
										else
										{
											// this is for legacy sources only
											if (!DB.db.IsRollup)
											{
												// In AvOnly mode the source ends after GetUpdates,
												// so no vulnerability loader runs for it.
												UpdatesList.GetUpdates(full_path, _whatToUpdate == WhatToUpdate.AvOnly, channel.URL + PatchSources.Sources.LDAVRelativePath, path.Description, _contextSpecificParameters);
												if (_whatToUpdate == WhatToUpdate.AvOnly)
												{
													continue;
												}
											}
											// A source with this license needs a confirmation
											// within the last 365 days. Otherwise it counts as an
											// error and is skipped while the remaining sources
											// continue.
											if ((path.License == "VirusSubscription") && !VerifyRecentVirusLicenseConfirmation(365))
											{
												error_cnt++;
												Message = String.Format(PatchResources.GetString("Error.VirusLicenseMustBeReconfirmed"), path.Description);
												ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, Message);
												Succeeded = false;
												continue;
											}
											else
											{
												// A fresh loader per source. In this branch
												// vulnerabilityIdnsToSave holds only -1.
												loader = new VulnerabilityLoader(path.Description);
												loader.AutoInclude = PatchSources.Sources.AutoInclude;
												if (loader.Load(full_path, PatchSources.Sources.PatchLanguages, vulnerabilityIdnsToSave) == false)
												{
													error_cnt++;
													Message = loader.Message;
													Succeeded = false;
												}
											}
										}
									}
									catch (Exception x)
									{
										error_cnt++;
										// A cancel is rethrown so the outer catch can handle it;
										// any other error only marks this source as failed and the
										// loop continues.
										if (x is System.Threading.ThreadAbortException)
											throw x;
										Message = x.Message;
										Succeeded = false;
										Trace.WriteLine(x.Message);
									}
								}
								// Reached only for sources that were processed without a continue.
								HashesDidntMatchAlert.RaiseAlert();
								SignaturesDidntMatchAlert.RaiseAlert();
							}
						}
					}
				}
				else
				{
					// A group above zero limits downloads to that group's vulnerability idns;
					// otherwise the list is emptied.
					if (((PatchesOnlyInfo)_contextSpecificParameters).groupIdn > 0)  //not "Everything"
					{
						vulnerabilityIdnsToSave.AddRange(Vulnerability.GetVulnerabilityIdnsInGroup(((PatchesOnlyInfo)_contextSpecificParameters).groupIdn).Keys);
					}
					else
					{
						vulnerabilityIdnsToSave.Clear();  //clear this list; so we only download patches for unsecured systems
					}
					PatchSources.Sources.AutoDownloadDetectedOnly = ((PatchesOnlyInfo)_contextSpecificParameters).detectedPatchesOnly; //force this for this download
					// Both forced values are set on the current Sources object. The reassignment
					// of PatchSources.Sources after the download replaces that object.
					PatchSources.Sources.AutoDownload             = true;  //just for the extent of this operation
				}

				// Every mode except AvOnly cleans up, downloads and reloads settings. The download
				// filter is [-1] after a definition load, or the group idns or an empty list for
				// PatchesOnly.
				if (_whatToUpdate != WhatToUpdate.AvOnly)
				{
					// After we do all the updates, do it again for whatever patches might be part of custom vuls.
					if (PatchSources.Sources.DeleteOrphanPatches)
					{
						// Runs before the download, so files marked for cleanup are removed first.
						CleanupPatches();
					}
					if (PatchSources.Sources.AutoDownload || PatchSources.Sources.AutoDownloadDetectedOnly)
					{
						// Runs only when one of the auto-download settings is on; a PatchesOnly
						// run forces AutoDownload on.
						DownloadPatches(PatchSources.Sources.PatchesSrcDir(channel), vulnerabilityIdnsToSave);
					}

					// Need to reload PatchSources (for current data update)
					PatchSources.Sources = PatchSources.Deserialize();
					// Don't overwrite current PatchSources settings.
					PatchSources.Sources.MergeNewPatchSourcesContent(channel, false);

					// Reported only in modes other than AvOnly, after the settings reload.
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, PatchResources.GetString("Event.RemovingUnlicensedContent"));
				}
				// Sent even when some sources failed; those failures are visible only through
				// Succeeded and Message.
				ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ITEM_COMPLETE, PatchResources.GetString("EventText.UpdateComplete"));

				FailedPatchAlert.GetInstance().RaiseAlert();
			}
			catch (Exception e)
			{
				// A cancel gets a localized message and no progress events. ResetAbort keeps the
				// abort from being rethrown at the end of the catch, so the thread ends normally.
				if (e is ThreadAbortException)
				{
					Message = PatchResources.GetString("EventText.DownloadUpdatesCancelled");
				}
				else
				{
					Message = e.Message;
				}
				Succeeded = false;
				if (!(e is ThreadAbortException))
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, e.Message);
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString("EventText.UpdateFailed"));
				}
				if (e is ThreadAbortException)
					Thread.ResetAbort();
			}
			finally
			{
				// Always written, including after a cancel or an early import return.
				PatchAuditTrail.Add(PatchAuditTrail.EventTypeEnum.ContentDownloadEnded, Succeeded, 0, 0, DateTime.MinValue, userName);
			}
		}

		/// <summary>
		/// On any database except Oracle, reads the "max text repl size" server option and raises
		/// it to 500000 if it is lower. For example, a value of 65536 is raised, while 600000 is
		/// left alone. Any error is logged and does not stop the update.
		/// </summary>
		private void EnsureBlobSizeIsBigEnough()
		{
			// Ensure that the blob size is big enough (only Sql Server needs)
			try
			{
				if (!DB.db.IsOracle)
				{
					// The LIKE pattern with a trailing % matches the option name even when the
					// stored name has a suffix.
					DataTable dt = DB.db.ExecuteDataTableP("select value From sys.configurations where name like ?", "max text repl size%");
					if (dt.Rows.Count > 0)
					{
						if (RowHelper.GetInt(dt.Rows[0], "value", 0) < 500000)
						{
							ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, PatchResources.GetString("Event.IncreasingBlobSize"));
							DB.db.ExecuteNonQueryP("sp_configure ?, 500000", "max text repl size");
							// reconfigure makes the new sp_configure value take effect.
							DB.db.ExecuteNonQuery("reconfigure");
						}
					}
				}
			}
			catch (Exception x)
			{
				RollingLog.Log(x.ToString());
			}
		}

		/// <summary>
		/// Returns the list handed to the last DownloadPatchesAsync call, or null before any call.
		/// </summary>
		public ArrayList PatchList
		{
			get { return _tpPatchList; }
		}
		public Thread DownloadPatchesAsync(ArrayList patchList, bool bDisplayResult)
		{
			// No thread is started, and null is returned, when patch source settings are not
			// loaded.
			if (PatchSources.Sources == null)
				return null;

			_tpPatchList      = patchList;
			ThreadStart tpDLP = new ThreadStart(this.DownloadPatches);
			Thread      tObj  = new Thread(tpDLP);
			DB.CopyConnectionString(tObj);
			tObj.Name         = "DownloadingPatches";
			tObj.Start();

			return tObj;
		}

		public Thread CopyPilotToBasesAsync(bool removePilotWhenDone)
		{
			// Read by the worker after each bases type is copied successfully.
			_removePilotWhenDone = removePilotWhenDone;
			Thread tObj = new Thread(new ThreadStart(this.CopyPilotToBases));
			DB.CopyConnectionString(tObj);
			tObj.Name = "CopyPilotToBases";
			tObj.Start();

			return tObj;
		}

		public Thread RestoreAVDefinitionsAsync(string folder, bool toEveryone, bool toPilot)
		{
			_folder = folder;
			_toEveryone = toEveryone;
			_toPilot = toPilot;
			Thread tObj = new Thread(new ThreadStart(this.RestoreAVDefinitions));
			DB.CopyConnectionString(tObj);
			tObj.Name = "RestoreAVDefinitions";
			tObj.Start();

			return tObj;
		}

		private void CopyPilotToBases()
		{
			PatchResources.SetCurrentLanguage();
			// The loop stops at the first bases type whose copy throws. A copy that only reports
			// failure still returns true, so the loop goes on.
			ArrayList basesTypes = AVBases.GetAllExistingBasesTypes();
			foreach (AVBases basesType in basesTypes)
			{
				if (!CopyPilotToBases(basesType.BasesType))
					break;
			}
		}

		private bool CopyPilotToBases(BasesType basesType)
		{
			// The same sub-folder name fills both {0} places in the log message.
			RollingLog.Log("Copying {0} pilot -> {0} bases", AVBases.GetBasesTypeSubFolderName(basesType));
			try
			{
				UpdatesList updatesList = new UpdatesList(basesType);
				if (!updatesList.CopyPilotToBases())
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString("Event.Failed"));
				}
				else
				{
					if (_removePilotWhenDone)
					{
						updatesList.RemovePilotData();
					}
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ITEM_COMPLETE, PatchResources.GetString("Event.Done"));
				}
				return true;
			}
			catch (Exception x)
			{
				RollingLog.Log("ERROR: {0}", x.ToString());
				RollingLog.Log("Stopping termination due to a cancel.");
				// Resetting the abort lets the thread end normally; the method then returns false
				// so the loop stops.
				if (x is System.Threading.ThreadAbortException)
				{
					System.Threading.Thread.ResetAbort();
				}
			}
			return false;
		}

		/// <summary>
		/// Copy the AV definition files from the given folder to the bases and/or pilot directories.
		/// </summary>
		private void RestoreAVDefinitions()
		{
			PatchResources.SetCurrentLanguage();
			try
			{
				UpdatesList updatesList = new UpdatesList();
				// Both flags start true, so a target that was not requested counts as a success.
				bool bSuccess1 = true;
				bool bSuccess2 = true;

				if (_toEveryone)
				{
					bSuccess1 = updatesList.SynchronizeFolders(_folder, updatesList.BasesFolder);
				}
				if (_toPilot)
				{
					bSuccess2 = updatesList.SynchronizeFolders(_folder, updatesList.PilotFolder);
				}

				if((!bSuccess1) || (!bSuccess2))
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString("Event.Failed"));
				}
				else
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ITEM_COMPLETE, PatchResources.GetString("Event.Done"));
				}
			}
			catch (System.Exception x)
			{
				if (x is System.Threading.ThreadAbortException)
					System.Threading.Thread.ResetAbort();
				else
				{
					RollingLog.Log("ERROR: {0}", x.ToString());
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString("Event.Failed"));
				}
			}
		}

		#endregion  // update two Bases
		#region Patch Downloading

		/// <summary>
		/// Pull latest patches.
		/// </summary>
		/// 
		private void DownloadPatches()
		{
			PatchResources.SetCurrentLanguage();
			try
			{
				// _tpSrcDir keeps the source directory used for this download.
				_tpSrcDir = PatchSources.Sources.PatchesSrcDir(null);
				ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, string.Format(PatchResources.GetString("EventText.DownloadingPatches"), _tpPatchList.Count));
				// A disconnect happens only when this call made the connection itself, so a
				// connection that already existed stays open.
				UNCUtils.ConnectResult connectResult = UNCUtils.Connect(PatchSources.Sources.PatchDir, PatchSources.Sources.Username, PatchSources.Sources.Password);
				// bOverwrite is false, so only patches whose files are out of date are fetched.
				bool succeeded = DownloadPatches(_tpPatchList, _tpSrcDir, false);
				if (connectResult == UNCUtils.ConnectResult.Connected)
				{
					UNCUtils.Disconnect(PatchSources.Sources.PatchDir);
				}
				ProgressEvent.TriggerEvent(succeeded ? ProgressEventTypes.PROGRESS_ITEM_COMPLETE : ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString(succeeded ? "EventText.DownloadPatchesDone" : "EventText.DownloadPatchesFailed"));
			}
			catch (System.Exception x)
			{
				if (x is System.Threading.ThreadAbortException)
					System.Threading.Thread.ResetAbort();
				else
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, x.Message);
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_ALL_DONE, PatchResources.GetString("EventText.DownloadPatchesFailed"));
				}
			}
		}

		// Recursive function to delete patches with unique_filenames that are defined as ones to delete
		private void CleanupPatchesRecursive(bool languageDirsOnly, string dir)
		{
			// Each file is tested by its bare file name, and a match deletes the file together
			// with its hash information.
			string[] files = Directory.GetFiles(dir);
			foreach (string file in files)
			{
				if (Patch.ShouldBeCleanedUp(Path.GetFileName(file)))
				{
					HashCalculator.DeleteFileAndHashInfo(file);
				}
			}

			// call recursively for sub-folders, skipping LDHashDir (and non-language folders at the top level)
			string[] folders = Directory.GetDirectories(dir);
			foreach (string folder in folders)
			{
				string folderName = Path.GetFileName(folder);
				// Hash folders are skipped in a case-insensitive comparison.
				if (string.Compare(folderName, "LDHashDir", true) != 0)
				{
					// At the top level only folders with names of three characters or fewer are
					// entered; below that every folder is. For example, "en" is entered at the
					// top, and inside it an "archive" folder is entered too.
					if (!languageDirsOnly || (folderName.Length <= 3))
					{
						CleanupPatchesRecursive(false, folder);
					}
				}
			}
		}

		// Delete patches with unique_filenames that are defined as ones to delete
		private void CleanupPatches()
		{
			ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, PatchResources.GetString("EventText.CleaningUpPatches"));
			// The finally block disconnects even if the recursive cleanup throws.
			UNCUtils.ConnectResult connectResult = UNCUtils.Connect(PatchSources.Sources.PatchDir, PatchSources.Sources.Username, PatchSources.Sources.Password);
			try
			{
				CleanupPatchesRecursive(true, PatchSources.Sources.PatchDir);
			}
			finally
			{
				if (connectResult == UNCUtils.ConnectResult.Connected)
				{
					UNCUtils.Disconnect(PatchSources.Sources.PatchDir);
				}
			}
		}

		private void DownloadPatches(string srcDir, ArrayList filterByVulnerabilityIdns)
		{
			UNCUtils.ConnectResult connectResult = UNCUtils.Connect(PatchSources.Sources.PatchDir, PatchSources.Sources.Username, PatchSources.Sources.Password);
			ArrayList incPatches = new ArrayList();
			ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, PatchResources.GetString("EventText.DownloadingPatch"));

			// Filters by the detected-only setting and by the idn list built in
			// UpdateVulnerabilities.
			ArrayList patches_incl = Patch.GetIncludedPatches(PatchSources.Sources.AutoDownloadDetectedOnly, filterByVulnerabilityIdns);
			patches_incl = Patch.GetDownloadablePatches(patches_incl);
			if (patches_incl != null && patches_incl.Count > 0)
			{
				long i = 0;

				ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, string.Format(PatchResources.GetString("EventText.Checking_n_patches"), patches_incl.Count));
				foreach (Patch p in patches_incl)
				{
					// The counter is a long, so i * 100 cannot overflow. With 4 patches this
					// reports 0, 25, 50 and 75, then 100 after the loop.
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PERCENT, Convert.ToString(i++ * 100 / patches_incl.Count));

					// Virus is actually spyware
					if (p.Type == Vulnerability.VulnerabilityType.Spyware)
						continue;

					// It really should by now be okay to include missing (actually just duplicates)
					incPatches.Add(p);
				}
			}
			ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PERCENT, "100");
			ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, string.Format(PatchResources.GetString("EventText.DownloadingPatches"), incPatches.Count));
			// Called even with an empty list; in that case no statistics message is sent.
			bool succeeded = DownloadPatches(incPatches, srcDir, false);
			if (connectResult == UNCUtils.ConnectResult.Connected)
			{
				UNCUtils.Disconnect(PatchSources.Sources.PatchDir);
			}
			ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_SECONDARY, PatchResources.GetString(succeeded ? "EventText.DownloadPatchesDone" : "EventText.DownloadPatchesFailed"));
		}

		/// <summary>
		/// Downloads the given patches into their local folders.
		/// </summary>
		/// <param name="patchesToDownload"></param>
		/// <param name="srcDir"></param>
		/// <param name="bOverwrite"></param>
		/// <returns>true if no download failed</returns>
		private bool DownloadPatches(ArrayList patchesToDownload, string srcDir, bool bOverwrite)
		{
			// The duplicate check below compares only against the last downloaded file name, so
			// only duplicates that end up next to each other are counted.
			IComparer pSort = new PatchSortClass();
			patchesToDownload.Sort(pSort);
			// prev changes only when a download is attempted, so a patch skipped as up to date
			// does not reset the duplicate check.
			String prev = "", dest;
			int nDownload = 0;
			int nFailed = 0;
			int nDownloaded = 0;
			int nDups = 0;
			int nSkipped = 0;

			// The hash cache is cleared so hash comparisons during this run start from an empty
			// cache.
			HashCalculator.ClearInMemoryCache();

			try
			{
				foreach (Patch p in patchesToDownload)
				{
					dest = Path.GetDirectoryName(p.LocalPath);
					if (!Directory.Exists(dest))
					{
						try
						{
							Directory.CreateDirectory(dest);
						}
						catch
						{
							ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, string.Format(PatchResources.GetString("ProgressEvent.CantAccessTargetDir"), dest));
							Debug.WriteLine("DownloadPatches wasn't able to create " + dest);
							// A folder that cannot be created ends the whole run as failed,
							// without the statistics message.
							return false;
						}
					}
					// Patches without a unique file name are detect-only rules and have nothing to
					// download.
					if (p.UniqueFilename == null || p.UniqueFilename.Length == 0)
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, string.Format(PatchResources.GetString("ProgressEvent.SkippingDownloadPatchForDetectOnlyRule"), p.Name));
						nSkipped++;
						continue;
					}
					if (!p.HasAutoDownloadableFile)  // manual download only or not able to ever download
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, string.Format(PatchResources.GetString("ProgressEvent.SkippingManualDownloadFile"), p.UniqueFilename));
						nSkipped++;
						continue;
					}
					else if (Patch.ShouldBeCleanedUp(p.UniqueFilename))
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, string.Format(PatchResources.GetString("ProgressEvent.SkippingPatchToCleanup"), p.UniqueFilename));
						nSkipped++;
						continue;
					}

					if (p.Type == Vulnerability.VulnerabilityType.Spyware)
						continue; //virus is actually spyware skip it.

					// Runs before the duplicate and freshness checks, so both look at the patch's
					// current location.
					p.EnsurePatchIsInCorrectFolder();

					// File names are compared case-insensitively.
					if (String.Compare(prev, p.UniqueFilename, true) == 0) 
					{
						nDups++;
						continue;
					}
					if (bOverwrite || p.FileOutOfDate)
					{
						prev = p.UniqueFilename;
						nDownload++;
						// Captured before the download, so nDownloaded counts only successful
						// downloads of files that already existed locally.
						bool isLocalAlready = p.IsLocal;
						if (!DownloadPatchFile(p, srcDir, dest))
						{
							FailedPatchAlert.GetInstance().AddFailedPatch(p);
							nFailed++;
						}
						else
						{
							if (isLocalAlready)
								nDownloaded++;
						}
					} 
					else
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, PatchResources.GetString("Progress.SkippingPatchAlreadyDownloaded"));
						nSkipped++;
					}
				}
			}
			catch (System.Exception thrown)
			{
				// An exception ends the loop and counts as one failure on top of those already
				// counted.
				if (!(thrown is ThreadAbortException))
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, thrown.Message);
				}
				FailedPatchAlert.GetInstance().AddPatchException(thrown.Message);
				nFailed++;
			}

			if (patchesToDownload.Count > 0)
			{
				// Successes are the attempts minus the failures; for example, 5 attempted with 1
				// failed reports 4.
				ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, String.Format(PatchResources.GetString("MessageText.DownloadStatistics"), nDownload - nFailed, nFailed, nDownloaded, nDups, nSkipped));
			}

			// A skipped or duplicate patch does not count as a failure.
			return (nFailed == 0);
		}

		private bool DownloadPatchFile(Patch p, string srcDir, string targetDir)
		{
			// return true if all is well
			bool bDownload = false;

			Downloader d = new Downloader();

			// destDir keeps the real target. For a UNC target the file goes to the temp folder
			// first and is moved into place at the end.
			string destDir = targetDir;  // in case we copy to temp directory because of UNCs
			if (UNCUtils.IsUNCPath(targetDir))
			{
				targetDir = System.IO.Path.GetTempPath();
				if (!System.IO.Directory.Exists(targetDir))
				{
					try { System.IO.Directory.CreateDirectory(targetDir); }
					catch { targetDir = destDir; }
				}
			}

			// Default to source first try
			if (srcDir.ToLower().Contains("cyvivia.com/"))
			{
				if (StreamHelper.IsURL(p.URL))
				{
					bDownload = d.DownloadFile(p.URL, targetDir, StreamHelper.GetFilename(p.URL), p.UniqueFilename);
				}
				else
				{
					//If it was a custom vul, it would have already said this was a bad URL
					if (p.AssociatedVulnerabilityXML.Type == Vulnerability.VulnerabilityType.Custom)
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, String.Format(PatchResources.GetString("Exception.BadPatchURL"), p.Name, p.URL));
						return false;
					}
				}

				if (!bDownload && p.AssociatedVulnerabilityXML.Type == Vulnerability.VulnerabilityType.Custom)
					return false;
			}

			// The fallback, and the only attempt for any other source directory, downloads
			// UniqueFilename from the channel directory.
			if (!bDownload)  // default to using channel
			{
				string sUrl = StreamHelper.AddSlash(srcDir) + p.UniqueFilename;
				ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_NONE, PatchResources.GetString("EventText.TryingAlternativeSource"));
				bDownload = d.DownloadFile(sUrl, targetDir, p.UniqueFilename, p.UniqueFilename);
			}

			string dlFilePath = System.IO.Path.Combine(targetDir, p.UniqueFilename);
			// An exact string comparison with the expected hash. On a mismatch the file and its
			// hash information are deleted and the download counts as failed.
			if (bDownload && p.Hash != null && p.Hash.Length > 0) 
			{
				if(HashCalculator.GetHashForSingleFile(dlFilePath) != p.Hash)
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PROGRESS_PRIMARY, String.Format(PatchResources.GetString("EventText.InvalidHashMatch"), p.Name));
					HashCalculator.DeleteFileAndHashInfo(dlFilePath);
					bDownload = false;
				}
			}

			// Runs only when a temp folder was used. A failed move deletes the temp copy and
			// reports failure.
			if (bDownload && destDir != targetDir)
			{
				try
				{
					string destImagePath = System.IO.Path.Combine(destDir, p.UniqueFilename);
					HashCalculator.MoveFileAndHashInfo(dlFilePath, destImagePath);
				}
				catch (Exception x)
				{
					RollingLog.Log(x.ToString());
					HashCalculator.DeleteFileAndHashInfo(dlFilePath);
					bDownload = false;
				}
			}

			return bDownload;
		}

		#endregion // Patch Downloading

	}
}
