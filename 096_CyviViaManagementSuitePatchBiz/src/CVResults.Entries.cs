/*
 * Keeps one computer's scan entries in an in-memory dictionary keyed by CVResult.GetKey(vulid,
 * patch). The entries are saved as a serialized, compressed blob in a CVResults row, and the
 * per-type last-scan dates go to Computer columns. The static ProcessScanResults opens a
 * transaction and loads the record through FindAndUpdate, which applies pending PatchTasks first.
 * It then merges each VulScanResult, and PostProcessScanResults prunes entries, fills in platform
 * and language, saves, and syncs CVDetected rows. ReferencedVulIdns snapshots taken before and
 * after a change give +1/-1 adjustments to the Scanned and Detected counters. EntriesTable is
 * XmlIgnored, so serialization must be bracketed by BeforeSerialize and AfterDeserialize.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Data;
using DictStrCVRes = System.Collections.Generic.Dictionary<string, CyviVia.ManagementSuite.PatchBiz.CVResult>;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public partial class CVResults
	{
		/// <summary>
		/// Maps each vulnerability type to a Computer date column and a quoted display name. Each
		/// instance builds its own Dates from these with the copying constructor, and Fill does the
		/// same. ColumnsToGetForComputer and Save build SQL from DBColumnName, so every entry needs
		/// a matching column in the Computer table.
		/// </summary>
		public static readonly DateDictionaryEntry[] dateEntryMappings = 
			new DateDictionaryEntry[]
			{
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Vulnerability, "VALastScanDate", "\"Computer\".\"Last Vulnerability Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Spyware, "SpywareLastScanDate", "\"Computer\".\"Last Spyware Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Configuration, "SecurityLastScanDate", "\"Computer\".\"Last Security Check Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Update, "UpdateLastScanDate", "\"Computer\".\"Last Update Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Custom, "UserDefinedLastScanDate", "\"Computer\".\"Last Custom Definition Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Blocker, "BlockedLastScanDate", "\"Computer\".\"Last Blocked Application Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Software, "PatchSWLastScanDate", "\"Computer\".\"Last Software Updates Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Drivers, "PatchDriversLastScanDate", "\"Computer\".\"Last Driver Updates Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.AV, "PatchAVLastScanDate", "\"Computer\".\"Last Antivirus Updates Scan Date\""),
				new DateDictionaryEntry(Vulnerability.VulnerabilityType.Compliance, "ComplianceLastScanDate", "\"Computer\".\"Last Compliance Scan Date\"")
			};

		/// <summary>
		/// One entry per vulnerability/patch pair, keyed by CVResult.GetKey(Vul_ID, Patch); this
		/// table, not _entries, is what the rest of the class reads and changes.
		/// </summary>
		private Dictionary<string, CVResult> _entriesTable = new Dictionary<string, CVResult>();

		[XmlIgnore]
		public Dictionary<string, CVResult> EntriesTable
		{
			get { return _entriesTable; }
			// Replacing the table drops the per-vulid index so GetEntriesByVulID rebuilds it from
			// the new table; RemoveObsoleteEntries, RemoveResultsForNonExistantVuls and
			// RemoveScanResults rely on this by assigning a fresh dictionary.
			set { _entriesTable = value; _entriesByVulID = null; }
		}

		/// <summary>
		/// Per-instance last-scan date for each mapped type; datesChanged is OR-ed with each Update
		/// result and gates the Computer column update in Save.
		/// </summary>
		[XmlIgnore]
		public Dictionary<Vulnerability.VulnerabilityType, DateDictionaryEntry> Dates;
		[XmlIgnore]
		private bool datesChanged;

		[XmlIgnore]
		public int Computer_Idn = -1;

		[XmlIgnore]
		public int CVResults_Idn = -1;

		/// <summary>
		/// Set in local time by ProcessScanResults and written to CVResults.LastScanDate;
		/// UpdateLastScanDates pushes it into the per-type dates.
		/// </summary>
		[XmlIgnore]
		public DateTime LastScanDate  = DateTime.MinValue;

		/// <summary>
		/// Not XmlIgnored, so it is stored in the blob together with Lang, _entries and
		/// __lastProcessedRequestDate; Fill copies these four back from the deserialized copy.
		/// </summary>
		public string Platform;

		// LANG of platform last successfully scanned
		private string _lang;
		public string Lang
		{
			get { return _lang; }
			set 
			{ 
				_lang = value;
				if (!string.IsNullOrEmpty(_lang))
				{
					// Normalizes the stored value, e.g. "esp" becomes "ESN"; Replace changes every
					// occurrence of the substring, and ContainsResultsOrNotRelevant compares this
					// value case-sensitively against cache entries.
					_lang = _lang.ToUpper().Replace("ESP", "ESN");
				}
			}
		}

		//added for extracting display name in CVResult
		[XmlIgnore]
		public string DisplayName = "";

		/// <summary>
		/// Filled by BeforeSerialize just before the object is serialized and consumed by
		/// AfterDeserialize, which sets it back to null.
		/// </summary>
		public List<CVResult> _entries;

		[XmlIgnore]
		private int? Platform_Idn  = null;

		// Set by Find when the stored results could not be read; Save then refuses to overwrite them.
		private bool storedResultsUnreadable = false;
		
		/// <summary>
		/// RequestDate of the newest PatchTask already applied; ExecuteTasks skips tasks at or
		/// before it, so each task acts once per computer. Stored in the blob.
		/// </summary>
		public DateTime __lastProcessedRequestDate = DateTime.MinValue;

		private List<int> _scopeIdns;
		private List<int> ScopeIdns
		{
			// Loaded once and cached; while Computer_Idn is not positive it stays null and null is
			// what the Increment calls receive.
			get
			{
				if (_scopeIdns == null && Computer_Idn > 0)
				{
					_scopeIdns = new List<int>();
					_scopeIdns = CyviVia.ManagementSuite.Data.Scope2.GetMachineScopes(Computer_Idn);
				}

				return _scopeIdns;
			}
		}

		/// <summary>
		/// scanTypes is a comma-separated list of integer type codes; each token is parsed and
		/// cast, and a failed date update for one type is logged without stopping the others.
		/// </summary>
		private void UpdateLastScanDates(string scanTypes)
		{
			if (string.IsNullOrEmpty(scanTypes)) return;

			foreach (string t in scanTypes.Split(','))
			{
				Vulnerability.VulnerabilityType type = (Vulnerability.VulnerabilityType) Convert.ToInt32(t);
				try
				{
					// Only types ordered below AllTypes, plus Compliance, get their date moved to
					// LastScanDate; any other code is passed over silently.
					if (type < Vulnerability.VulnerabilityType.AllTypes || type == Vulnerability.VulnerabilityType.Compliance)
						datesChanged |= Dates[type].Update(LastScanDate);
				}
				catch (Exception ex)
				{
					RollingLog.Log("Error updating Last scan date for type {0}.  {1}", type, ex.ToString());
				}
			}
		}

		/// <summary>
		/// Gives every mapped type its own Dates entry so the Dates[type] lookups in
		/// AddOrUpdateEntry and UpdateLastScanDates find a key for each of them.
		/// </summary>
		public CVResults()
		{
			Dates = new Dictionary<Vulnerability.VulnerabilityType,DateDictionaryEntry>();
			foreach (DateDictionaryEntry origEntry in dateEntryMappings)
			{
				Dates[origEntry.Type] = new DateDictionaryEntry(origEntry);
			}
		}

		protected CVResults(DataRow row)
			: this()
		{
			// A row that cannot be filled makes construction fail instead of returning a
			// half-filled object.
			if (!Fill(row))
				throw new Exception("VulScanResult constructor for DataRow cannot fill record for " + row);
		}

		protected CVResults(int ComputerIdn)
			: this()
		{
			Computer_Idn = ComputerIdn;
		}

		/// <summary>
		/// Rebuilds the keyed table from the serialized list; if two list items share a key, the
		/// later one wins. _entries must be non-null here.
		/// </summary>
		public void AfterDeserialize()
		{
			EntriesTable.Clear();
			foreach (CVResult entry in _entries)
				EntriesTable[entry.Key] = entry;
			_entries = null;
		}

		/// <summary>
		/// Sorting makes the list order, and so the stored blob, independent of the dictionary's
		/// enumeration order.
		/// </summary>
		public void BeforeSerialize()
		{
			_entries = new List<CVResult>();
			_entries.AddRange(EntriesTable.Values);
			_entries.Sort();
		}

		/// <summary>
		/// Always returns true, and an empty Vul_ID counts as handled. A specific result replaces
		/// placeholders: adding (V1, P) first removes (V1, "Dependency") and (V1, "*").
		/// </summary>
		private bool AddEntry(CVResult e)
		{
			if (e.Vul_ID == null || e.Vul_ID.Length == 0)
				return true;

			// If we are adding a patch result, we should remove dependency scan result for the same vulnerability if any
			EntriesTable.Remove(CVResult.GetKey(e.Vul_ID, "Dependency"));

			// If we are adding a specific result, remove any * entry
			EntriesTable.Remove(CVResult.GetKey(e.Vul_ID, "*"));

			EntriesTable[e.Key] = e;

			return true;
		}

		/// <summary>
		/// Builds a new entry from the scan result, stamps it with scanDate through Update, and
		/// then applies the placeholder removal of the other overload.
		/// </summary>
		private bool AddEntry(DateTime scanDate, VulScanResult r)
		{
			CVResult e = new CVResult(r.Vul_ID, r.Lang, r.Patch);

			// Update it with the last scan and add it.
			e.Update(scanDate, r);

			return AddEntry(e);
		}

		public void RemoveEntry(CVResult e)
		{
			if (EntriesTable.ContainsKey(e.Key))
			{
				EntriesTable.Remove(e.Key);
			}
		}

		public List<CVResult> GetEntries(string vulid)
		{
			return GetEntries(vulid, null);
		}

		/// <summary>
		/// With a patch this returns zero or one entry from an exact key lookup; with a null or
		/// empty patch it returns every entry of the vulid through the index.
		/// </summary>
		public List<CVResult> GetEntries(string vulid, string patch)
		{
			if (!string.IsNullOrEmpty(patch))
			{
				List<CVResult> list = new List<CVResult>();
				CVResult result = GetEntry(vulid, patch);
				if (result != null)
					list.Add(result);
				return list;
			}

			return GetEntriesByVulID(vulid);
		}

		/// <summary>
		/// Each indexed entry is checked again against EntriesTable, so entries removed since the
		/// index was built are left out. An unknown vulid gives an empty list.
		/// </summary>
		private List<CVResult> GetEntriesByVulID(string vulid)
		{
			if (_entriesByVulID == null)
				LoadEntriesByVulID();

			List<CVResult> list;
			List<CVResult> resultList = new List<CVResult>();

			if (_entriesByVulID.TryGetValue(vulid, out list))
			{
				foreach (CVResult entry in list)
					if (GetEntry(entry.Vul_ID, entry.Patch) != null)
						resultList.Add(entry);
			}
			
			return resultList;
		}

		Dictionary<string, List<CVResult>> _entriesByVulID;
		/// <summary>
		/// Groups entries by Vul_ID with ordinal, case-sensitive keys; rebuilt only when the setter
		/// has cleared _entriesByVulID.
		/// </summary>
		private void LoadEntriesByVulID()
		{
			_entriesByVulID = new Dictionary<string, List<CVResult>>();
			foreach (CVResult entry in EntriesTable.Values)
			{
				List<CVResult> list;
				if (!_entriesByVulID.TryGetValue(entry.Vul_ID, out list))
				{
					list = new List<CVResult>();
					_entriesByVulID[entry.Vul_ID] = list;
				}

				list.Add(entry);
			}
		}

		public CVResult GetEntry(string vulid, string patch)
		{
			return GetEntry(CVResult.GetKey(vulid, patch));
		}

		/// <summary>
		/// Returns null for an absent key instead of throwing.
		/// </summary>
		public CVResult GetEntry(string key)
		{
			if (!EntriesTable.ContainsKey(key))
				return null;
			else
				return EntriesTable[key];
		}

		public static bool Delete(ArrayList ids)
		{
			// ids must hold ints for the copy into the int array to succeed.
			int[] intIDs = new int[ids.Count];
			ids.CopyTo(intIDs);
			return Delete(intIDs);
		}

		public bool Delete()
		{
			// Deletes by this instance's CVResults_Idn, which is still -1 if the instance was
			// never saved.
			return Delete(new int[] { CVResults_Idn });
		}

		public static bool Delete(int[] ids)
		{
			try
			{
				// Uses a database object from DB.GetFresh that the using block disposes; any
				// failure is logged and reported as false.
				using (CyviViaDatabase db = DB.GetFresh())
				{
					db.ExecuteDelete("CVResults", ids);
					return true;
				}
			}
			catch (Exception ex)
			{
				RollingLog.Log("CVResults.Delete failed: " + ex.Message);
				return false;
			}
		}

		public static CVResults Get(int computerIdn)
		{
			// Find returns null when the computer has no stored row, so New supplies an empty
			// record with CVResults_Idn -1, and its first Save inserts. Get never returns null.
			CVResults results = Find(computerIdn);

			if (results == null)
				return New(computerIdn);
			else
				return results;
		}

		public static CVResults New(int computerIdn)
		{
			return new CVResults(computerIdn);
		}

		private static string ColumnsToGetForComputer
		{
			get
			{
				// Builds "c.DisplayName,c.VALastScanDate,...,c.ComplianceLastScanDate": each
				// mapped column gets a trailing comma, and the last one is trimmed.
				string result = "c.DisplayName,";
				foreach (DateDictionaryEntry entry in dateEntryMappings)
				{
					result += String.Format("c.{0},", entry.DBColumnName);
				}
				return result.TrimEnd(',');
			}
		}
		public  static CVResults Find(int computerIdn)
		{
			// The inner join needs both a CVResults row and a Computer row for the computer; only
			// the first returned row is used.
			CyviViaDatabase db = DB.db;
			
			// Query the database for the basic information and dates even if the results don't exist
			DataTable results = 
				db.ExecuteDataTableP("select cv.*, " + ColumnsToGetForComputer + 
					" FROM CVResults cv, Computer c where cv.Computer_Idn = ? AND cv.Computer_Idn = c.Computer_Idn ORDER BY c.DisplayName", computerIdn);

			// If the one where clause retrieved nothing, stop.
			if (1 > results.Rows.Count)
				return null;

			// Get the CVResults.
			CVResults cvResults = new CVResults(computerIdn);

			// Because Oracle doesn't handle the "results" blobs great; do a separate lookup and just add it here.
			if (DB.db.IsOracle)
			{
				// The blob read separately replaces the results column of the first row before
				// Fill decompresses it.
				DataTable tbl = db.ExecuteDataTableP("select cv.results from CVResults cv WHERE cv.Computer_Idn = ?", computerIdn);
				if (tbl != null && tbl.Rows.Count >= 1)
					results.Rows[0]["results"] = tbl.Rows[0]["results"];
			}
		
			if (!cvResults.Fill(results.Rows[0]) && results.Rows[0]["results"] != DBNull.Value)
				cvResults.storedResultsUnreadable = true;

			return cvResults;
		}

		public static CVResults FindAndUpdate(int computerIdn)
		{
			// Uses the task list returned by PatchTask.GetTasks(false).
			return FindAndUpdate(computerIdn, PatchTask.GetTasks(false));
		}

		public static CVResults FindAndUpdate(int computerIdn, List<PatchTask> tasks)
		{
			// With no tasks there is nothing to apply, so this is a plain read with no
			// transaction.
			if (tasks == null || tasks.Count == 0)
			{
				CVResults results = Find(computerIdn);
				if (results != null)
					ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.ProcessingComputer"), results.DisplayName));
				return results;
			}

            CyviVia.ManagementSuite.Database.CyviViaDatabase db = DB.db;
			db.BeginTransaction();
			try
			{
				CVResults cvResults = Find(computerIdn);

				if (cvResults == null)
				{
					db.AbortTransaction();
					return null;
				}

				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.ProcessingComputer"), cvResults.DisplayName));

				// Save and commit happen only when ExecuteTasks reports a change; otherwise the
				// transaction is rolled back and the loaded object is still returned.
				if (cvResults.ExecuteTasks(tasks))
				{
					if (!cvResults.Save())
					{
						db.RollbackTransaction();
						return null;
					}

					db.CommitTransaction();

					// Runs after the commit, so a failure here returns null even though the
					// CVResults row is already stored.
					if (!cvResults.UpdateCVDetected())
						return null;
				}
				else
					db.RollbackTransaction();

				return cvResults;
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				db.RollbackTransaction();
				return null;
			}
		}

		/// <summary>
		/// Reconciles ComputerVulnerability rows with the entries. Pass 0 handles entries that are
		/// detected, have an install date from 1900 on, or have PatchDetected PDYes, and it marks
		/// their VulID_Lang. Pass 1 handles the remaining entries whose VulID_Lang was never
		/// marked, after Coalesce. Each handled entry is inserted, or rewritten with the same ID
		/// when it no longer matches, and its row is kept. Rows that no handled entry matched are
		/// deleted afterwards.
		/// </summary>
		internal void UpdateComputerVulnerabilityTable(DateTime cutoff)
		{
			// Get the current list of ComputerVulnerabilities
			Dictionary<string, ComputerVulnerability> compVuls = new Dictionary<string, ComputerVulnerability>();

			// related to bug: PAT0005571. This can negatively impact performance.
			Dictionary<int, ComputerVulnerability> oldCVs = ComputerVulnerability.GetAllForComputer(Computer_Idn);

			// VulID_Lang values that had at least one detected, installed or PDYes entry in pass
			// 0; pass 1 ignores their other entries.
			Dictionary<string, bool> overriddenVulnerabilities = new Dictionary<string, bool>();
			foreach (ComputerVulnerability cv in oldCVs.Values)
			{
				compVuls[cv.Key] = cv;
			}

			ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.BuildingReportData"), this.DisplayName));
			int added = 0, modified = 0, deleted = 0;
			VulnerabilityCacheEntry e = null;
			foreach (int pass in new int[] { 0, 1 })
			{
				foreach (CVResult cv in EntriesTable.Values)
				{
					// Use a cache entry to modify the severity so we won't have to rescan
					e = VulnerabilityCache.LookupEntry(cv.Vul_ID, cv.Lang, false);
					
					// not sure why vulnerabilityCacheEntry would not be found, but let's not assume there was reason to scan for it
					if (e == null)
						continue;

					// Blocker and Spyware entries never get ComputerVulnerability rows, so any
					// existing rows for them stay in oldCVs and are deleted at the end.
					if (e.Type == Vulnerability.VulnerabilityType.Blocker || e.Type == Vulnerability.VulnerabilityType.Spyware)
						continue;

					//Not storing the entry if the vulnerability was published before the cutoff date (more than MaxPublishDaysOldToKeep days ago).
					//This means an old agent may detect something that was supposedly fixed by a patch in the previous scan.
					if (e.PublishDate < cutoff)
					{
						e.LogSkippingMessage(cutoff);
						continue;
					}

					// Example: V/lang has patch A detected and patch B clean. Pass 0 writes A and
					// marks V/lang, so pass 1 skips B. If both were clean, pass 0 skips both and
					// pass 1 writes both.
					if (!cv.Detected && cv.PatchInstallDate < new DateTime(1900, 1, 1) && cv.PatchDetected != Vulnerability.PatchDetectedEnum.PDYes)
					{
						if (pass == 0 || overriddenVulnerabilities.ContainsKey(cv.VulID_Lang))
							continue;
						cv.Coalesce();
					}
					else
					{
						if (pass == 1)
							continue;
						overriddenVulnerabilities[cv.VulID_Lang] = true;
					}

					// if we find one in db - we remove it from oldCVs - which has all current cvs for the computer - here we are updating... 
					ComputerVulnerability computerVul;
					// New rows are recorded in compVuls so that a later entry with the same key
					// updates them instead of inserting a duplicate.
					if (!compVuls.TryGetValue(cv.Key, out computerVul))
					{
						computerVul = cv.ToComputerVulnerability(Computer_Idn);
						computerVul.Save();
						compVuls[computerVul.Key] = computerVul;
						added++;
					}
					else
					{
						if (!cv.MatchesComputerVulnerability(computerVul))
						{
							//modify the existing one
							//copy the dates to the new one
							ComputerVulnerability computerVul2 = cv.ToComputerVulnerability(Computer_Idn);
							// Reusing the existing ID makes the rewrite target the same row.
							computerVul2.ID = computerVul.ID;
							computerVul2.Save();
							compVuls[computerVul2.Key] = computerVul2;
							modified++;
						}
						// Removing the row from oldCVs keeps it out of the final delete loop.
						oldCVs.Remove(computerVul.ID);
					}
				}
			}

			// If there's still anything left in the oldCVs remove them; they have never been detected
			foreach (ComputerVulnerability computerVulnerability in oldCVs.Values)
			{
				// A failed delete is logged and the loop goes on, so the counts in the final
				// message include only successful deletes.
				try
				{
					computerVulnerability.Delete();
					deleted++;
				}
				catch (Exception ex)
				{
					RollingLog.Log(ex.ToString());
				}
			}
			ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.RecordsChangedCounts"), added, modified, deleted));
		}

		///<summary>
		/// Increments the scanned by, detected by counts - if computerVulnerability does not exist in DB - it adds it to be detected
		///</summary>
		internal void IncrementVulnerabilityCacheCounts()
		{
			// Create some dictionaries of vulnerability cache entries and update the counts
			Dictionary<string, VulnerabilityCacheEntry> allScannedKeys = new Dictionary<string, VulnerabilityCacheEntry>();
			Dictionary<string, VulnerabilityCacheEntry> detectedKeys = new Dictionary<string, VulnerabilityCacheEntry>();
			Dictionary<string, VulnerabilityCacheEntry> repairedKeys = new Dictionary<string, VulnerabilityCacheEntry>();
			Dictionary<string, VulnerabilityCacheEntry> repairFailureKeys = new Dictionary<string, VulnerabilityCacheEntry>();

			ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.AddingScanCounts"), this.DisplayName));

			VulnerabilityCacheEntry entry;
			foreach (CVResult cv in EntriesTable.Values)
			{
				entry = VulnerabilityCache.LookupEntry(cv.Vul_ID, cv.Lang, false);
				if (entry != null)
				{
					allScannedKeys[entry.Key] = entry;
					if (cv.Detected)
						detectedKeys[entry.Key] = entry;

					if (cv.PatchInstallDate > DateTime.MinValue)
					{
						if (cv.PatchInstallSucceeded == PatchInstallSucceededType.Success && !repairFailureKeys.ContainsKey(entry.Key))
							repairedKeys[entry.Key] = entry;
						else
						{
							repairFailureKeys[entry.Key] = entry;
							repairedKeys.Remove(entry.Key);
						}
					}
				}
			}
			// Now do counts by scope on each of them
			foreach(VulnerabilityCacheEntry vulEntry in allScannedKeys.Values)
			{
				// Scoped increments use this computer's scope list, loaded lazily on first use.
				vulEntry.IncrementScannedCount(ScopeIdns);
			}
			foreach (VulnerabilityCacheEntry vulEntry in detectedKeys.Values)
			{
				vulEntry.IncrementDetectedCount(ScopeIdns);
			}
			foreach (VulnerabilityCacheEntry vulEntry in repairedKeys.Values)
			{
				vulEntry.IncrementRepairedCount(ScopeIdns);
			}
			foreach (VulnerabilityCacheEntry vulEntry in repairFailureKeys.Values)
			{
				vulEntry.IncrementRepairFailureCount(ScopeIdns);
			}

			foreach(VulnerabilityCacheEntry vulEntry in VulnerabilityCache.cache.Values)	
			{
				// ContainsResultsOrNotRelevant being false means the vulnerability applies to this
				// computer but no entry exists for any of its patches.
				if (!ContainsResultsOrNotRelevant(vulEntry))
					vulEntry.AddComputerIdnToNotScannedList(ScopeIdns, Computer_Idn);
			}
		}

		/// <summary>
		/// AllTypes and NumSeverities act as wildcards. For example, passing AllTypes with one real
		/// severity returns every applicable, unscanned vulnerability of that severity.
		/// </summary>
		public List<int> GetNotScannedVulnerabilityIdns(Vulnerability.VulnerabilityType vulType, Vulnerability.SeverityEnum severity)
		{
			List<int> list = new List<int>();

			VulnerabilityCache.LoadCacheIfNecessary();
			foreach (VulnerabilityCacheEntry vulEntry in VulnerabilityCache.cache.Values)
			{
				if (vulType == Vulnerability.VulnerabilityType.AllTypes ||
					vulEntry.Type == vulType)
				{
					if (severity == Vulnerability.SeverityEnum.NumSeverities ||
						vulEntry.Severity == severity)
					{
						if (!ContainsResultsOrNotRelevant(vulEntry))
							list.Add(vulEntry.Vulnerability_Idn);
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Returns true when the vulnerability does not apply (platform not listed, or a language
		/// other than this computer's or "INTL") or when an entry exists under any of its listed
		/// patches. Entries stored under keys missing from ve.patches, such as "*", do not count.
		/// </summary>
		public bool ContainsResultsOrNotRelevant(VulnerabilityCacheEntry ve)
		{
			if (!ve.ContainsPlatform(Platform))
				return true;

			if (ve.Lang != Lang && ve.Lang != "INTL")
				return true;

			// Check for a row with a specific patch 
			foreach (string patch in ve.patches)
			{
				string key = CVResult.GetKey(ve.Vul_ID, patch);
				if (EntriesTable.ContainsKey(key))
				{
					return true;
				}
			}

			return false;
		}

		public bool Save()
		{
			// A positive Computer_Idn is required because both the CVResults row and the Computer
			// update are keyed by it.
			if (Computer_Idn <= 0)
			{
				RollingLog.Log("CVResults.Save failed because Computer_Idn is not set");
				return false;
			}
			if (storedResultsUnreadable)
			{
				RollingLog.Log("CVResults.Save failed because the stored results of computer idn {0} could not be read", Computer_Idn);
				return false;
			}

			try
			{
				// Copies the table into _entries so the serializer, which skips EntriesTable,
				// writes the entries.
				BeforeSerialize();
				byte[] compressedResults = GlobalBiz.CompressBytes(GlobalBiz.SerializeObjectToMemory(this));

				// A lifted comparison with a null nullable is false, so both checks are needed to
				// catch null as well as non-positive values.
				if (Platform_Idn <= 0 || Platform_Idn == null)
				{
					if (!string.IsNullOrEmpty(Platform))
					{
						Platform p = PatchBiz.Platform.Find(Platform);
						if (p == null)
						{
							// An unknown platform name is registered using that name for both
							// constructor arguments; a non-positive ID after saving leaves
							// Platform_Idn null.
							p = new Platform(Platform, Platform);
							p.Save();
						}

						this.Platform_Idn = (p.ID > 0) ? (int?)p.ID : null;
					}
				}

				// Only the -1 sentinel inserts; the returned identity is kept so later saves take
				// the update branch.
				if (-1 == CVResults_Idn)
				{
					CVResults_Idn = DB.db.ExecuteInsertP("CVResults", new string[] { "Computer_Idn", "LastScanDate", "Platform_Idn", "results" },
						Computer_Idn, LastScanDate, Platform_Idn, compressedResults);
				}
				else
				{
					string query = "update CVResults set LastScanDate = ?, Platform_Idn = ?, results = ? WHERE CVResults_Idn = ?";
					DB.db.ExecuteNonQueryP(query, 30, LastScanDate, Platform_Idn, compressedResults, CVResults_Idn);
				}

				// The Computer date columns are rewritten only when some Dates update reported a
				// change. The flag is cleared after a successful write, so a failure leaves it set
				// for the next Save.
				if (datesChanged)
				{
					ArrayList data = new ArrayList();
					string updateString = "Update computer set ";
					// Builds "Update computer set A=?,B=?,... WHERE Computer_Idn = ?". The
					// parameters are positional, so they are added in the same order as the
					// columns, with Computer_Idn last. DateTime.MinValue is written as NULL.
					foreach (DateDictionaryEntry entry in Dates.Values)
					{
						updateString += String.Format("{0}=?,", entry.DBColumnName);
						if (entry.ScanDate == DateTime.MinValue)
							data.Add(new OleDbParameter(entry.DBColumnName, DBNull.Value));
						else
							data.Add(new OleDbParameter(entry.DBColumnName, entry.ScanDate));
					}

					updateString = updateString.TrimEnd(',');
					updateString += " WHERE Computer_Idn = ?";
					data.Add(new OleDbParameter("computer_Idn", Computer_Idn));

					DB.db.ExecuteNonQueryP(updateString, data.ToArray());

					datesChanged = false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				return false;
			}
		}

		public static void ClearStaticValues()
		{
		}

		private static string NoLockString(CyviViaDatabase db)
		{
			if (db.IsOracle)
				return "";
			else
				return " (nolock)";
		}

		/// <summary>
		/// Identity columns come first. Each date column is read on its own, so a bad column is
		/// logged and keeps its constructor default. The blob is then decompressed and deserialized
		/// into a temporary CVResults, whose entries, Platform, Lang and request date are copied
		/// over. Any exception returns false with whatever fields were already set.
		/// </summary>
		public bool Fill(DataRow row)
		{
			try
			{
				Computer_Idn = Convert.ToInt32(row["Computer_Idn"]);
				DisplayName = row["DisplayName"].ToString().Trim();
				CVResults_Idn = Convert.ToInt32(row["CVResults_Idn"]);
				LastScanDate = Convert.ToDateTime(row["LastScanDate"]);
				Platform_Idn = RowHelper.GetIntNullable(row, "Platform_Idn", null);

				foreach (DateDictionaryEntry entry in dateEntryMappings)
				{
					try
					{
						DateDictionaryEntry newEntry = new DateDictionaryEntry(entry);
						newEntry.Set(GlobalBiz.GetOptionalRowDateValue(row, entry.DBColumnName));
						Dates[entry.Type] = newEntry;
					}
					catch (Exception ex)
					{
						RollingLog.Log("CVResults.Fill failure processing date entry" + 
							entry.Type + ", columnname: " + entry.DBColumnName + ". Message: " + ex.Message);
					}
				}

				byte[] bytes = GlobalBiz.DecompressBytes(row["results"] as byte[]);
				CVResults storedDetails = (CVResults) GlobalBiz.DeserializeObjectFromMemory(bytes, typeof(CVResults));
				if (storedDetails == null)
				{
					RollingLog.Log("CVResults for computer idn {0} deserialized to null", Computer_Idn);
					return false;
				}
				storedDetails.AfterDeserialize();
				// Assigning through the setter also clears the per-vulid index.
				EntriesTable = storedDetails.EntriesTable;
				Platform = storedDetails.Platform;
				// Passing through the setter normalizes Lang again.
				Lang = storedDetails.Lang;
				__lastProcessedRequestDate = storedDetails.__lastProcessedRequestDate;
				return true;
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				return false;
			}
		}

		public static bool ProcessScanResult(VulScanResult vsr)
		{
			// A null platform, language or type list leaves Platform and Lang unchanged and skips
			// the type-based pruning and date updates.
			return ProcessScanResults(vsr.Computer_Idn, null, null, vsr.LastScanDate, null, new VulScanResult[] { vsr });
		}

		public static bool ProcessScanResult(string platform, string language, VulScanResult vsr)
		{
			return ProcessScanResults(vsr.Computer_Idn, platform, language, vsr.LastScanDate, null, new VulScanResult[] { vsr });
		}

		public static bool ProcessScanResult(string platform, string language, string types, VulScanResult vsr)
		{
			return ProcessScanResults(vsr.Computer_Idn, platform, language, vsr.LastScanDate, types, new VulScanResult[] { vsr });
		}

		public static bool ProcessScanResults(int computerIdn, DateTime scanDate, ICollection<VulScanResult> results)
		{
			return ProcessScanResults(computerIdn, null, null, scanDate, null, results);
		}

		public static bool ProcessScanResults(int computerIdn, DateTime scanDate, string scanTypes, ICollection<VulScanResult> results)
		{
			return ProcessScanResults(computerIdn, null, null, scanDate, scanTypes, results);
		}

		/// <summary>
		/// FindAndUpdate applies pending tasks first. If it yields nothing, Get supplies a stored
		/// or brand-new record. The outer transaction is committed even when the instance call
		/// returns false; the return value reports whether counters were adjusted, not whether the
		/// commit happened.
		/// </summary>
		public static bool ProcessScanResults(int computerIdn, string platform, string lang, DateTime scanDate, string scanTypes, ICollection<VulScanResult> results)
		{
			DB.db.BeginTransaction();
			try
			{
				CVResults cvResults = FindAndUpdate(computerIdn, PatchTask.GetTasks(false));

				if (cvResults == null)
				{
					cvResults = CVResults.Get(computerIdn);
					if (cvResults == null)
					{
						DB.db.AbortTransaction();
						return false;
					}
				}

				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.ComputerScanResults"), cvResults.DisplayName, results.Count));

				bool didIt = cvResults.ProcessScanResults(platform, lang, scanDate, scanTypes, results);

				DB.db.CommitTransaction();
				return didIt;
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				DB.db.RollbackTransaction();
				return false;
			}
		}

		public bool ProcessScanResults(DateTime scanDate, string scanTypes, ICollection<VulScanResult> results)
		{
			return ProcessScanResults(null, null, scanDate, scanTypes, results);
		}

		/// <summary>
		/// Syncs CVDetected rows with the detected entries. A row is written only when missing or
		/// when Compare reports a difference. A replacement keeps the old DateDetected and
		/// CVDetected_Idn, so the first detection date survives rescans. The first failed save
		/// stops the method and returns false, and rows saved before it stay in place.
		/// </summary>
		public bool UpdateCVDetected()
		{
			if (Computer_Idn <= 0)
			{
				RollingLog.Log("UpdateCVDetected failed:  computer_idn is not specified");
				return false;
			}

			Dictionary<String, CVDetected> detectedInDB = CVDetected.GetDetectedForComputer(Computer_Idn);
			foreach (CVResult result in EntriesTable.Values)
			{
				if (!result.Detected)
					continue;

				CVDetected detectedInDBOldVul = null;
				detectedInDB.TryGetValue(result.Key, out detectedInDBOldVul);

				if (detectedInDBOldVul == null || detectedInDBOldVul.Compare(result) != 0)
				{
					CVDetected d = new CVDetected(Computer_Idn, result.Vul_ID, result.Lang, result.Patch, result.DateDetected, result.Reason, result.Expected, result.Found, result.PatchDetected, result.PatchInstallSucceeded);
					if (detectedInDBOldVul != null)
					{
						d.DateDetected = detectedInDBOldVul.DateDetected;
						d.CVDetected_Idn = detectedInDBOldVul.CVDetected_Idn;
					}
					detectedInDB[result.Key] = d;

					if (!d.Save(DB.db))
					{
						RollingLog.Log("ERROR: Failed to save the data for computer_idn: {0}, vulnerability_idn: {1}", d.Computer_Idn, d.Vulnerability_Idn);
						return false;
					}
				}
			}

			//Delete anything left over in CVDetected; it's now stale.
			foreach (CVDetected d in detectedInDB.Values)
			{
				if (!d.Validated)
					d.Delete();
			}

			return true;
		}

		/// <summary>
		/// Keeps only entries whose vulnerability is still cached and whose patch is still listed.
		/// Unlike RemoveResultsForNonExistantVuls, it drops unlisted "Dependency" entries too.
		/// </summary>
		private void RemoveObsoleteEntries()
		{
			Dictionary<string, CVResult> entries = new Dictionary<string, CVResult>();

			foreach (CVResult r in EntriesTable.Values)
			{
				VulnerabilityCacheEntry ve = VulnerabilityCache.LookupEntry(r.Vul_ID, r.Lang, false);

				if (ve != null && ve.ContainsPatch(r.Patch))
				{
					entries[r.Key] = r;
				}
			}

			EntriesTable = entries;
		}

		/// <summary>
		/// The order matters. Obsolete and stale entries are removed before platform and language
		/// are guessed, so the guess uses current entries. The dates are updated before Save so the
		/// Computer columns are written in the same call.
		/// </summary>
		public bool PostProcessScanResults(string scanTypes)
		{
			// Remove unknown vulnerability data
			RemoveObsoleteEntries();
			RemoveNonUpdatedEntriesOfType(scanTypes);
			DerivePlatformAndLanguageIfMissing();
			UpdateLastScanDates(scanTypes);

			if (!Save())
				return false;

			if (!UpdateCVDetected())
				return false;

			return true;
		}

		/// <summary>
		/// Sets detected to the number of distinct computers with CVDetected rows per
		/// vulnerability, e.g. rows (7,1),(7,1),(7,2) give 2. Vulnerabilities with no rows are then
		/// set to 0. The first statement uses a common table expression with UPDATE ... FROM.
		/// </summary>
		public static void RecalculateAllDetectedCounts()
		{
			DB.db.ExecuteNonQuery(@"with detectedCounts(idn, cnt) as
				(select vulnerability_idn as idn, count(distinct computer_idn) as cnt from CVDetected group by vulnerability_idn)
				update vulnerability set detected = detectedCounts.cnt from detectedCounts where vulnerability_idn = detectedCounts.idn");
			DB.db.ExecuteNonQuery(@"update vulnerability set detected = 0 where vulnerability_idn not in (select vulnerability_idn from CVDetected)");
		}

		public bool ProcessScanResults(string platform, string lang, DateTime scanDate, string scanTypes, ICollection<VulScanResult> results)
		{
			bool dataChanged = false;

			// Platforms are stored lower-cased, and Lang is normalized by its setter.
			if (platform != null && platform.Length > 0)
				this.Platform = platform.ToLower();

			if (lang != null && lang.Length > 0)
				Lang = lang;

			//make sure the lastScandate has a Kind property
			if ((scanDate).Kind == DateTimeKind.Unspecified)
				scanDate = DateTime.SpecifyKind(scanDate, DateTimeKind.Local);
            this.LastScanDate = scanDate.ToLocalTime();

			// A scan that returned no results still counts as a change.
			if (results.Count == 0)
				dataChanged = true;

			// The snapshot is taken before merging so the counters can be adjusted by the
			// difference afterwards.
			CVResults.ReferencedVulIdns oldIdns = ReferencedVulIdns.Get(this);

			foreach (VulScanResult r in results)
			{
				if (AddOrUpdateEntry(scanDate, r))
					dataChanged = true;
			}

			// Post-processing and Save run even when nothing changed. Only the counter adjustment
			// and the return value depend on dataChanged.
			bool processed = PostProcessScanResults(scanTypes) && dataChanged;
			if (processed)
			{
				ReferencedVulIdns newIdns = ReferencedVulIdns.Get(this);
				newIdns.SaveScanAndDetectedCounts(Computer_Idn, oldIdns);
			}

			return processed;
		}

		/// <summary>
		/// For each listed type other than AllTypes, entries of that type whose Updated flag is
		/// false are removed. Entries whose type lookup throws KeyNotFoundException are kept. Keys
		/// are collected first because the dictionary cannot change while it is enumerated. A bad
		/// token is logged and the remaining types are still processed.
		/// </summary>
		private void RemoveNonUpdatedEntriesOfType(string scanTypes)
		{
			if (string.IsNullOrEmpty(scanTypes))
				return;

			string[] types = scanTypes.Split(',');
			for (int i = 0; i < types.Length; i++)
			{
				try
				{
					Vulnerability.VulnerabilityType type = (Vulnerability.VulnerabilityType)Convert.ToInt32(types[i]);

					List<String> removeKeys = new List<string>();
					foreach (CVResult entry in EntriesTable.Values)
					{
						if (type == Vulnerability.VulnerabilityType.AllTypes)
							continue;

						try
						{
							if (type != VulnerabilityCache.LookupType(entry.Vul_ID, entry.Lang))
								continue;

							if (!entry.Updated)
								removeKeys.Add(entry.Key);
						}
						catch (KeyNotFoundException) { }
					}

					foreach (string key in removeKeys)
					{
						EntriesTable.Remove(key);
					}
				}
				catch (Exception ex)
				{
					RollingLog.Log(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Returns false only for a vulnerability or patch the cache does not know, and such
		/// results are dropped. The per-type date is updated before the entry is added or merged,
		/// so a known result always refreshes its type's last-scan date.
		/// </summary>
		private bool AddOrUpdateEntry(DateTime scanDate, VulScanResult r)
		{
			if (r.Vul_ID == null || r.Vul_ID.Length == 0)
				return true;

			VulnerabilityCacheEntry ve = VulnerabilityCache.LookupEntry(r.Vul_ID, r.Lang, false);
			if (ve == null)
				return false;

			if (!ve.ContainsPatch(r.Patch))
				return false;

			CVResult entry = GetEntry(r.Vul_ID, r.Patch);

			datesChanged |= Dates[ve.Type].Update(scanDate);

			if (entry == null)
				return AddEntry(scanDate, r);

			// If this result has a partially filled structure, don't let false flushout valid data
			// If we are coalescing (a * entry versus a specific entry), we can have valid information
			// that needs to be preserved.
			if (entry.LastScanDate == scanDate)
			{
				if (entry.Detected && !r.Detected)
					return true;

				if (entry.PatchDetected == Vulnerability.PatchDetectedEnum.PDYes && r.PatchDetected != Vulnerability.PatchDetectedEnum.PDYes)
					return true;
			}

			entry.Update(scanDate, r);
			return true;
		}

		/// <summary>
		/// For AllTypes, the old snapshot is compared against an empty set, which decrements every
		/// Scanned and Detected counter this computer contributed, and then the CVResults row is
		/// deleted. This path runs without a transaction. For a single type, the entries of other
		/// types are kept, saved and the counters adjusted inside a transaction that is rolled back
		/// and rethrown on failure.
		/// </summary>
		internal static void RemoveScanResults(int id, Vulnerability.VulnerabilityType typeToRemove)
		{
			ArrayList list = new ArrayList();
			if (Vulnerability.VulnerabilityType.AllTypes == typeToRemove)
			{
				CVResults results = CVResults.Find(id);
				if (results != null)
				{
					ReferencedVulIdns oldIdns = ReferencedVulIdns.Get(results);
					ReferencedVulIdns newIdns = new ReferencedVulIdns();
					newIdns.SaveScanAndDetectedCounts(results.Computer_Idn, oldIdns);
				}
				
				list.Clear();
				list.Add(id);
                DB.db.ExecuteNonQueryP("DELETE from CVResults WHERE Computer_Idn = ?", list.ToArray());
				return;
			}

			try
			{
                DB.db.BeginTransaction();
				CVResults computerResults = CVResults.Find(id);
				if (computerResults != null)
				{
					ReferencedVulIdns oldIdns = ReferencedVulIdns.Get(computerResults);
					
					Dictionary<string, CVResult> newEntries = new Dictionary<string, CVResult>();
					foreach (CVResult result in computerResults.EntriesTable.Values)
					{
						Vulnerability.VulnerabilityType type = VulnerabilityCache.LookupType(result.Vul_ID, result.Lang);
						if (type != typeToRemove)
						{ 
							newEntries[result.Key] = result;
						}
					}
					computerResults.EntriesTable = newEntries;
					if (!computerResults.Save())
						throw new Exception("CVResults.RemoveScanResults cannot save results for computer idn " + id);

					ReferencedVulIdns newIdns = ReferencedVulIdns.Get(computerResults);
					newIdns.SaveScanAndDetectedCounts(computerResults.Computer_Idn, oldIdns);
				}
				DB.db.CommitTransaction();
			}
			catch (Exception ex)
			{
                DB.db.RollbackTransaction();
				throw ex;
			}
		}

		/// <summary>
		/// Dictionaries used as sets of Vulnerability_Idn values, scanned and detected. Comparing
		/// two snapshots lets each computer contribute at most one to each counter per
		/// vulnerability, however many patch entries it has.
		/// </summary>
		public class ReferencedVulIdns
		{
			public Dictionary<int, bool> ScannedIdns = new Dictionary<int, bool>();
			public Dictionary<int, bool> DetectedIdns = new Dictionary<int, bool>();

			public static ReferencedVulIdns Get(CVResults results)
			{
				ReferencedVulIdns idns = new ReferencedVulIdns();
				foreach (CVResult result in results.EntriesTable.Values)
				{
					VulnerabilityCacheEntry ve = VulnerabilityCache.LookupEntry(result.Vul_ID, result.Lang, false);
					if (ve != null)
					{
						idns.ScannedIdns[ve.Vulnerability_Idn] = true;
						if (result.Detected)
							idns.DetectedIdns[ve.Vulnerability_Idn] = true;
					}
				}

				return idns;
			}

			/// <summary>
			/// Example: old scanned {1,2} and new scanned {2,3} give Scanned +1 for 3 and -1 for 1,
			/// both in vulnerability and in the vulCountsScoped rows of this computer's scopes. The
			/// &gt; 0 guard keeps decrements from going below zero.
			/// </summary>
			public void SaveScanAndDetectedCounts(int computer_Idn, ReferencedVulIdns oldIdns)
			{
				string addSql = "UPDATE vulnerability set {0} = {0} + 1 WHERE Vulnerability_Idn in ({1})";
				string decrementSql = "UPDATE vulnerability set {0} = {0} - 1 WHERE {0} > 0 AND Vulnerability_Idn in ({1})";
				string addScopedSql = "UPDATE vulCountsScoped set {0} = {0} + 1 WHERE Vulnerability_Idn in ({1}) AND Scope_Idn in (Select Scope_Idn From ScopeComputer Where Computer_Idn = " + computer_Idn.ToString() + ")";
				string decrementScopedSql = "UPDATE vulCountsScoped set {0} = {0} - 1 WHERE {0} > 0 AND Vulnerability_Idn in ({1}) AND Scope_Idn in (Select Scope_Idn From ScopeComputer Where Computer_Idn = " + computer_Idn.ToString() + ")";
				
				List<int> addedIdns = GetAddedIdns(oldIdns.ScannedIdns, ScannedIdns);
				SaveCounts(addSql, "Scanned", addedIdns);
				SaveCounts(addScopedSql, "Scanned", addedIdns);
				
				addedIdns = GetAddedIdns(oldIdns.DetectedIdns, DetectedIdns);
				SaveCounts(addSql, "Detected", addedIdns);
				SaveCounts(addScopedSql, "Detected", addedIdns);
								
				List<int> droppedIdns = GetDroppedIdns(oldIdns.ScannedIdns, ScannedIdns);
				SaveCounts(decrementSql, "Scanned", droppedIdns);
				SaveCounts(decrementScopedSql, "Scanned", droppedIdns);

				droppedIdns = GetDroppedIdns(oldIdns.DetectedIdns, DetectedIdns);
				SaveCounts(decrementSql, "Detected", droppedIdns);
				SaveCounts(decrementScopedSql, "Detected", droppedIdns);
			}

			/// <summary>
			/// Returns the keys in newIdns that are absent from oldIdns; GetDroppedIdns swaps the
			/// arguments to get the reverse.
			/// </summary>
			private List<int> GetAddedIdns(Dictionary<int, bool> oldIdns, Dictionary<int, bool> newIdns)
			{
				List<int> result = new List<int>();

				foreach (int idn in newIdns.Keys)
				{
					if (!oldIdns.ContainsKey(idn))
						result.Add(idn);
				}

				return result;
			}

			private List<int> GetDroppedIdns(Dictionary<int, bool> oldIdns, Dictionary<int, bool> newIdns)
			{
				return GetAddedIdns(newIdns, oldIdns);
			}       

			private void SaveCounts(string sqlFormatString, string columnName, List<int> vulnerabilityIdns)
			{
				if (vulnerabilityIdns != null && vulnerabilityIdns.Count > 0)
				{
					// Set NULL counts to 0 before adjusting them.
					DB.db.ExecuteNonQuery(String.Format("Update vulnerability set {0} = 0 WHERE {0} is NULL", columnName));
					// Placeholders are sent in batches of at most 100, e.g. 250 ids run as 100,
					// 100 and 50.
					for (int i = 0; i < vulnerabilityIdns.Count; i += 100)
					{
						int numberInBatch = Math.Min(100, vulnerabilityIdns.Count - i);
						string questionMarks = GetQuestionMarks(numberInBatch);
						string interpolatedSql = String.Format(sqlFormatString, columnName, questionMarks);

						ArrayList insertParams = new ArrayList();
						insertParams.AddRange(vulnerabilityIdns.GetRange(i, numberInBatch).ToArray());

						DB.db.ExecuteNonQueryP(interpolatedSql, insertParams.ToArray());
					}
				}
			}

			/// <summary>
			/// Builds a comma-separated list of placeholders, e.g. 3 gives "?,?,?".
			/// </summary>
			private string GetQuestionMarks(int count)
			{
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < count; i++)
				{
					if (i > 0)
					{
						builder.Append(",");
					}
					builder.Append("?");
				}

				return builder.ToString();
			}
		}

		/// <summary>
		/// Clears the install status of a single vulid/patch key; it saves only when that changed,
		/// and returns whether it changed.
		/// </summary>
		internal static bool ClearPatchInstallStatus(int computerIdn, string vulid, string patch)
		{
			bool changed = false;
            CyviVia.ManagementSuite.Database.CyviViaDatabase db = DB.db;
			try
			{
				db.BeginTransaction();
				CVResults computerResults = CVResults.Find(computerIdn);
				if (computerResults != null)
				{
					CVResult result = computerResults.GetEntry(vulid, patch);
					if (result != null)
					{
						changed = result.ClearPatchInstallStatus();
						if (changed)
						{
							computerResults.Save();
						}
					}
				}
				db.CommitTransaction();
				return changed;
			}
			catch (Exception ex)
			{
				db.RollbackTransaction();
				RollingLog.Log("CVResults.ClearPatchInstallStatus failed: " + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Keeps entries whose vulnerability is cached and whose patch is listed, plus "Dependency"
		/// entries (case-insensitive) of cached vulnerabilities. ExecuteTasks uses a removal count
		/// above 0 to force a save.
		/// </summary>
		internal int RemoveResultsForNonExistantVuls()
		{
			int removeCount = 0;
			Dictionary<string, CVResult> newEntries = new Dictionary<string, CVResult>();
			foreach (CVResult result in EntriesTable.Values)
			{
				VulnerabilityCacheEntry vulEntry = VulnerabilityCache.LookupEntry(result.Vul_ID, result.Lang, false);
				if (vulEntry != null && (vulEntry.ContainsPatch(result.Patch) || ( string.Compare(result.Patch, "Dependency" ,true) == 0 ))) //covers dependency cases when includedependancies is false
				{
					newEntries[result.Key] = result;
				}
				else
				{
					removeCount++;
				}
			}
			if (removeCount > 0)
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.RemovedOldScanResults"), removeCount));
			EntriesTable = newEntries;

			return removeCount;
		}

		/// <summary>
		/// "true" in any case or exactly "1" gives true; null, " 1", "yes" and everything else give
		/// false.
		/// </summary>
		private static bool ConvertToBoolean(string p)
		{
			try
			{
				if (p == null)
					return false;
				if (String.Compare(p, "true", true) == 0)
					return true;
				if (String.Compare(p, "1") == 0)
					return true;
				return false;		
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// An empty Lang becomes "INTL" unless some entry has another language; the first such
		/// entry in dictionary order wins, and only that case counts as a change. For an empty
		/// Platform, the first cached entry listing exactly one platform decides at once. Otherwise
		/// the platforms of Vulnerability-type entries are tallied and the top one is taken.
		/// </summary>
		private bool DerivePlatformAndLanguageIfMissing()
		{
			bool retval = false;
			Dictionary<String, int> tabulation = new Dictionary<string, int>();

			if (Lang == null || Lang.Length == 0)
			{
				Lang = "INTL";
				foreach(CVResult vulnerability in EntriesTable.Values)
				{
					if (vulnerability.Lang.ToUpper() != "INTL")
					{
						Lang = vulnerability.Lang.ToUpper();
						ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.AssumingLang"), DisplayName, Lang));
						retval = true;
						break;
					}
				}
			}

			if (this.Platform == null || this.Platform.Length == 0)
			{
				foreach(CVResult vulnerability in EntriesTable.Values)
				{
					VulnerabilityCacheEntry vulCacheEntry = VulnerabilityCache.LookupEntry(vulnerability.Vul_ID, vulnerability.Lang, false);
					if (vulCacheEntry.platforms.Count == 1)
					{
						this.Platform = vulCacheEntry.platforms[0];
						ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.AssumingPlatform"), DisplayName, this.Platform));
						return true;
					}
					else if (vulCacheEntry.Type == Vulnerability.VulnerabilityType.Vulnerability)
					{
						foreach(string platform in vulCacheEntry.platforms)
						{
							if (!tabulation.ContainsKey(platform)) tabulation[platform] = 0;
							tabulation[platform] = tabulation[platform] + 1;
						}
					}
				}
				
				// If the platform isn't set, the computer has results, and there is exactly one platform with the highest number of vulnerabilities,
				// assume that platform.
				string platformWithMostVuls = null;
				int highestVulCount = 0;
				int platformsWithThatCount = 0;
				// Example: tallies a:3, b:5, c:5 visited in that order. Then b becomes the top
				// platform, c ties it, the ambiguity is logged and b is kept. With nothing
				// tallied, Platform is set to null and a change is still reported.
				foreach(string platform in tabulation.Keys)
				{
					int vulCount = tabulation[platform];
					if (vulCount == highestVulCount)
						platformsWithThatCount++;
					else if (vulCount > highestVulCount)
					{
						platformWithMostVuls = platform;
						highestVulCount = vulCount;
						platformsWithThatCount = 1;
					}
				}
				if (platformsWithThatCount > 1)
				{
					RollingLog.Log("Platform for {0} is ambiguous.  Selecting platform {1} until new scanner reports correct one.", DisplayName, platformWithMostVuls);
				}
				this.Platform = platformWithMostVuls;
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.AssumingPlatform"), DisplayName, this.Platform));                
				retval = true;
			}

			return retval;
		}

		/// <summary>
		/// Applies the PatchTasks newer than __lastProcessedRequestDate. Param1 is the vulid,
		/// Param2 the patch, and Param3 a boolean in text form. Example: with the last processed
		/// time at 09:00 and tasks at 08:00, 09:00 and 10:00, only the 10:00 task runs and the
		/// stored time becomes 10:00. Unrecognized task types do nothing but still advance the
		/// date. count grows for each task seen while needToSave is set and is used only in the
		/// progress message.
		/// </summary>
		internal bool ExecuteTasks(List<PatchTask> tasks)
		{
			// This scope assumes that someone won't quickly add a task while a CVResults is being updated.
			DateTime taskRequestDate = __lastProcessedRequestDate;

			bool needToSave = (RemoveResultsForNonExistantVuls() > 0);

			// For prior agents, there is no CVResults entry in the CVResults table.  Force a save here.
			if (CVResults_Idn <= 0) needToSave = true;
			if (Platform_Idn == null) needToSave = true;

			int count = 0;
			foreach (PatchTask task in tasks)
			{
				if (task.RequestDate <= __lastProcessedRequestDate)
					continue;

				if (task.RequestDate > taskRequestDate)
					taskRequestDate = task.RequestDate;

				switch (task.TaskType)
				{
					case PatchTaskTypeEnum.RemovePatchDetectedStatus:
						needToSave |= ClearPatchDetectedBefore(task.Param1, task.Param2, task.RequestDate);
						break;

					case PatchTaskTypeEnum.RemoveRepairStatus:
						needToSave |= ClearPatchInstallStatusBefore(task.Param1, task.Param2, task.RequestDate, ConvertToBoolean(task.Param3));
						break;

					case PatchTaskTypeEnum.RemoveScanStatus:
						needToSave |= RemoveScanStatusBefore(task.Param1, task.Param2, task.RequestDate, ConvertToBoolean(task.Param3));
						break;
				}

				if (needToSave)
					count++;
			}

			// In old agents, platform is not included in the scan results, so derive from vuls.
			needToSave |= DerivePlatformAndLanguageIfMissing();

			if (taskRequestDate > __lastProcessedRequestDate)
			{
				__lastProcessedRequestDate = taskRequestDate;
				needToSave = true;
			}

			if (needToSave)
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, String.Format(PatchResources.GetString("Event.UpdatedCVResults"), count));

			return needToSave;
		}

		/// <summary>
		/// A null or empty patch applies the cutoff to every entry of the vulid; MeetsCriteria on
		/// the repair date decides which entries are cleared.
		/// </summary>
		internal bool ClearPatchInstallStatusBefore(string vulid, string patch, DateTime cutoff, bool onlyIfDetected)
		{
			bool changed = false;

			List<CVResult> results = GetEntries(vulid, patch);
			foreach(CVResult result in results)
			{
				if (result.MeetsCriteria(cutoff, CVResult.WhichDateEnum.RepairDate, onlyIfDetected))
					changed |= result.ClearPatchInstallStatus();
			}

			return changed;
		}

		/// <summary>
		/// Entries scanned at or after the cutoff are newer than the request and are left alone.
		/// Entries already at PDUnknown do not count as changes.
		/// </summary>
		internal bool ClearPatchDetectedBefore(string vulid, string patch, DateTime cutoff)
		{
			List<CVResult> results = GetEntries(vulid, patch);

			bool changed = false;
			foreach (CVResult result in results)
			{
				if (result.LastScanDate >= cutoff || result.PatchDetected == Vulnerability.PatchDetectedEnum.PDUnknown)
					continue;

				result.PatchDetected = Vulnerability.PatchDetectedEnum.PDUnknown;
				changed = true;
			}

			return changed;
		}

		/// <summary>
		/// Matches are collected first so the method can return false when nothing qualified; the
		/// index may still list removed entries, which GetEntriesByVulID filters out.
		/// </summary>
		protected bool RemoveScanStatusBefore(string vulid, string patch, DateTime cutoff, bool onlyIfDetected)
		{
			List<CVResult> removed = new List<CVResult>();

			List<CVResult> results = GetEntries(vulid, patch);
			foreach (CVResult result in results)
			{
				if (result.Vul_ID.CompareTo(vulid) == 0 && result.MeetsCriteria(cutoff, CVResult.WhichDateEnum.ScanDate, onlyIfDetected))
				{
					removed.Add(result);
				}
			}
			if (removed.Count == 0)
				return false;

			foreach (CVResult result in removed)
				RemoveEntry(result);

			return true;
		}

		internal bool RemoveScanStatusBefore(string vulid, DateTime cutoff, bool onlyIfDetected)
		{
			return RemoveScanStatusBefore(vulid, null, cutoff, onlyIfDetected);
		}

		/// <summary>
		/// Every computer is returned, ordered by DisplayName, whether or not it has stored
		/// results.
		/// </summary>
		internal static List<int> GetAllComputerIdnsFromComputer()
		{
			List<int> computerIdns = new List<int>();

			string query = "select c.Computer_Idn from Computer c order by DisplayName";
            DataTable table = DB.db.ExecuteDataTable(query);

			foreach (DataRow row in table.Rows)
			{
				computerIdns.Add(Convert.ToInt32(row["Computer_Idn"]));
			}

			return computerIdns;
		}

		/// <summary>
		/// Replays each computer's legacy VulScanResult rows through the full ProcessScanResults
		/// with their newest scan date. ComputerVulnerability is truncated once at the end,
		/// whatever the per-computer outcomes. Progress uses integer division, e.g. the 3rd of 8
		/// computers reports 37.
		/// </summary>
		public static void UpgradeComputerVulnerabilitiesToCVResults()
		{
			RollingLog.Log("Moving computer vulnerabilities to CVDetected and CVResults");
			List<int> computerIdns = GetAllComputerIdnsFromComputer();

			ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypePushMax, String.Format(PatchResources.GetString("Event.UpgradingToCVResults"), computerIdns.Count));
			int computerCount = 0;
			foreach (int computerIdn in computerIdns)
			{
				int percentDone = ((++computerCount) * 100) / computerIdns.Count;
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeBump, percentDone.ToString());

				List<VulScanResult> compVuls = VulScanResult.Find(computerIdn);
				if (compVuls.Count > 0)
				{
					ProcessScanResults(computerIdn, null, null, GetMaxLastScanDate(compVuls), null, compVuls);
				}
			}

			ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypePushMax, PatchResources.GetString("Event.DeletingComputerVulnerabilities"));
			try
			{
                DB.db.ExecuteNonQuery("truncate table ComputerVulnerability");
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeMessage, PatchResources.GetString("Event.FinishedDeletingComputerVulnerabilities"));
			}
			catch (Exception ex)
			{
				RollingLog.Log(ex.ToString());
				ProgressEvent.TriggerEvent(ProgressEventTypes.EvtTypeError, String.Format(PatchResources.GetString("Event.FailedDeletingComputerVulnerabilities"), ex.Message));
			}
		}

		private static DateTime GetMaxLastScanDate(ICollection<VulScanResult> results)
		{
			DateTime max = DateTime.MinValue;

			foreach (VulScanResult r in results)
			{
				if (r.LastScanDate > max) max = r.LastScanDate;
			}

			// An empty collection, or one holding only MinValue dates, falls back to the current
			// time.
			if (max == DateTime.MinValue)
				max = DateTime.Now;

			return max;
		}

		/// <summary>
		/// Only computers that have both a CVResults row and a Computer row are returned.
		/// </summary>
		public static List<int> GetAllComputerIdnsFromCVResults()
		{
			List<int> computerIdns = new List<int>();

			string query = "select cv.Computer_Idn from CVResults cv, Computer c where cv.Computer_Idn = c.Computer_Idn order by c.DisplayName";
            DataTable table = DB.db.ExecuteDataTable(query);

			foreach (DataRow row in table.Rows)
			{
				computerIdns.Add(Convert.ToInt32(row["Computer_Idn"]));
			}

			return computerIdns;
		}

		/// <summary>
		/// Matches the vulid case-insensitively across all patch entries with a linear scan. Each
		/// out flag is true if any matching entry has it, and both stay false when found is false.
		/// </summary>
		internal bool GetScanInfo(string vulid, out bool detected, out bool patchDetected)
		{
			bool found = false;
			detected = false;
			patchDetected = false;
			foreach (CVResult result in EntriesTable.Values)
			{
				if (String.Compare(vulid, result.Vul_ID, true) != 0)
					continue;

				found = true;
				if (result.Detected)
					detected = true;
				if (result.PatchDetected == Vulnerability.PatchDetectedEnum.PDYes)
					patchDetected = true;
			}

			return found;
		}

		/// <summary>
		/// Returns true at the first entry under a listed patch that is detected, has ever been
		/// installed, or has PatchDetected PDYes or PDUnknown. Entries stored under keys not in the
		/// patch list are never consulted.
		/// </summary>
		public bool EverHadVulnerability(List<VulnerabilityCacheEntry> vulsToCheck)
		{
			foreach (VulnerabilityCacheEntry vulCacheEntry in vulsToCheck)
			{
				foreach(string patch in vulCacheEntry.patches)
				{
					CVResult result = GetEntry(vulCacheEntry.Vul_ID, patch);
					if (result != null)
					{
						if (result.Detected)
							return true;
						if (result.PatchInstallDate > DateTime.MinValue)
							return true;
						if (result.PatchDetected == Vulnerability.PatchDetectedEnum.PDYes)
							return true;
						if (result.PatchDetected == Vulnerability.PatchDetectedEnum.PDUnknown)
							return true;
					}
				}
			}
			return false;
		}
	}
}
