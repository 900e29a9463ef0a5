/*
 * Saves a vulnerability definition to the Vulnerability table, writes single-field changes, and
 * clears the scan, detection and repair results stored for managed computers. Most setters change
 * the in-memory field first and return early when the ID is not positive. Otherwise they write the
 * changed columns together with LastSerialized, LastSavedBy, SourceCore and, unless the global
 * save type is EasilyTransportable, an incremented Revision. Enabled definitions then copy their
 * LastSerialized stamp onto linked PatchProduct rows. Clearing results pairs a direct database
 * change with a PatchTask scheduled for the same Vul_ID, and Detected is recounted from CVDetected
 * after rows are removed.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.OleDb;
    using CyviVia.ManagementSuite.Data;
    using CyviVia.ManagementSuite.Database;
    using CyviVia.ManagementSuite.PatchBiz.XML;

    public partial class Vulnerability
    {
		/// <summary>
		/// Will remove patch scanned status from the database.
		/// </summary>
		/// <param name="uniquename">Title of patch being removed. If empty, rulename is used.</param>
		public bool RemoveScanStatusFromDB(bool bVulnerableComputers, string uniquename, string rulename)
		{
			// When no title is given, the rule name stands in, so the delete is still narrowed to
			// that patch; only when both are empty are all of this vulnerability's CVDetected rows
			// removed.
			if ((uniquename == null) || (uniquename.Length == 0))
			{
				uniquename = rulename;
			}
			
			// The task gets the same name and flag, and it is queued before the local delete,
			// whether or not that delete later succeeds.
			PatchTask.ScheduleRemoveScanStatus(this.Vul_ID, uniquename, bVulnerableComputers);

            var args = new ArrayList();
            var parmTypeId = new OleDbParameter("idn", OleDbType.Integer);
            parmTypeId.Value = ID;
            args.Add(parmTypeId);
            // Each ? is bound in the order its parameter is added to args, so the vulnerability ID
            // must stay first and the patch name second.
            string query = "DELETE from CVDetected where Vulnerability_Idn = ?";

            // With a patch filter, only Detected is recomputed later. Without one, Scanned is
            // adjusted below before the delete runs, because the decrement subquery counts the
            // distinct computers still in CVDetected: Scanned 10 with rows for 3 computers becomes
            // 7, whereas after the delete it would subtract 0.
            if (uniquename != null && uniquename.Length > 0)
            {
                // Scanned is left unchanged on this path, since only the named patch's rows go
                // away.
                query += " AND patch = ?";
                parmTypeId = new OleDbParameter("uniquename", OleDbType.VarWChar);
                parmTypeId.Value = uniquename;
                args.Add(parmTypeId);
            }
            else if (bVulnerableComputers == false)
            {
                // If computers that are not vulnerable are being deleted and we did not specify a patch, that means details in general are being deleted, 
                // including non-vulnerable results.  Make sure we clear the scanned number
                DB.db.ExecuteNonQueryP("UPDATE Vulnerability set Scanned = 0 WHERE Vulnerability_Idn = ?", -1, ID);
            }
            else
            {
                // If patches are being deleted that mean we no longer know that certain computers are vulnerable.  Those should decrement the scanned count
                DB.db.ExecuteNonQueryP("Update Vulnerability set Scanned = Scanned - (Select count(distinct(Computer_Idn)) from CVDetected where Vulnerability_Idn = ?) where Vulnerability_Idn = ?", -1, ID, ID);
            }

            try
            {
                DB.db.ExecuteNonQueryP(query, args.ToArray());
                // Detected is recounted from the rows that remain rather than decremented, so it
                // matches CVDetected after the delete.
                DB.db.ExecuteNonQueryP("Update Vulnerability set Detected = (select count(distinct(Computer_Idn)) from CVDetected Where Vulnerability_Idn = ?) where Vulnerability_Idn = ?", -1, ID, ID);

                // The fresh counters are copied into PatchTrendInfo; if no row comes back, the
                // trend values keep their previous contents.
                DataRow row = DB.db.ExecuteRowP("Select Scanned, Detected from Vulnerability Where Vulnerability_Idn = ?", ID);
                if (row != null)
                {
                    PatchTrendInfo.Scanned = RowHelper.GetInt(row, "Scanned", 0);
                    PatchTrendInfo.Detected = RowHelper.GetInt(row, "Detected", 0);
                }
            }
            catch(Exception e)
            {
                // Only the delete and the recount are inside the try, so on failure false is
                // returned while the earlier Scanned change and the scheduled task remain in
                // place.
                RollingLog.Log(e.ToString());
                return false;
            }

			return true;
		}

		/// <summary>
		/// Gets list of computer idns that have been identified as not scanned.
		/// </summary>
		public static List<int> GetNotScannedIdnsForVulnerability(int vulnerability_idn)
		{
			List<int> ret = new List<int>();
			// No row, or a null column, yields an empty list rather than null.
			DataRow row = DB.db.ExecuteRowP("SELECT NotScannedComputerIdns from Vulnerability2 WHERE Vulnerability_Idn = ?", vulnerability_idn);
			if (row == null)
				return ret;

			byte[] ba = row["NotScannedComputerIdns"] as byte[]; 
			if (ba == null)
				return ret;

			// The column is a packed array of 4-byte integers read by BitConverter in machine byte
			// order, so 8 bytes give two computer idns, taken from offsets 0 and 4.
			for (int i = 0; i < ba.Length; i+= 4)
			{
				ret.Add(BitConverter.ToInt32(ba, i));
			}
			return ret;
		}
		
		/// <summary>
		/// Works computer by computer: the CVDetected repair status is removed, then that
		/// computer's CVResults entries of the requested type are cleared and saved inside a
		/// transaction committed for each computer.
		/// </summary>
		public static bool RemoveRepairStatusForComputers(System.Collections.ArrayList ids, VulnerabilityType typeToRemove)
		{
			bool inTransaction = false;
			try 
			{
                CyviViaDatabase db = DB.db;
				ArrayList changedResultIds = new ArrayList();
				foreach (int computer_idn in ids)
				{
					changedResultIds.Clear();
					// This call runs before the transaction below begins, so it is not part of
					// that commit.
					CVDetected.RemoveRepairStatusForComputer(computer_idn, typeToRemove);
					db.BeginTransaction();
					inTransaction = true;
					CVResults results = CVResults.Find(computer_idn);
					if (results != null)
					{
						bool changed = false;
						foreach (CVResult result in results.EntriesTable.Values)
						{
							// AllTypes skips the type lookup and clears every entry; any other
							// type looks each entry up by Vul_ID and Lang in VulnerabilityCache
							// and clears only exact matches.
							if (typeToRemove != VulnerabilityType.AllTypes)
							{
								VulnerabilityType type = VulnerabilityCache.LookupType(result.Vul_ID, result.Lang);
								if (type != typeToRemove)
									continue;
							}

							// The OR keeps changed true once any entry reports a change, so
							// results are saved once per computer, and not at all when nothing was
							// cleared.
							changed |= result.ClearPatchInstallStatus();
						}
	
						if (changed)
							results.Save();				
					}
					
					db.CommitTransaction();
					inTransaction = false;
				}
				return true;
			}
			catch (Exception e)
			{
				// Any exception ends the loop, so computers after the failing one are not
				// processed and false is returned.
				if (inTransaction)
					DB.db.RollbackTransaction();
				RollingLog.Log("RemoveRepairStatusForComputerIdn failed "+e.ToString());
				return false;
			}
		}

        private bool SerializeLeanXml(CyviViaDatabase database)
        {
            // The flag starts true, so the finally block rolls back on every path except the one
            // where SerializeToDB succeeded and the commit ran, including a false return and an
            // exception.
            bool rollback = true;

            try
            {
                database.BeginTransaction();

                // The stored lean XML for this ID is loaded and only its Status is replaced from
                // this object before it is written back.
                VulnerabilityLeanXML lxmlPatch = VulnerabilityLeanXML.Deserialize(this.ID);
                lxmlPatch.Status = this.Status;

                bool bReturn = lxmlPatch.SerializeToDB();
                if (bReturn)
                {
                    database.CommitTransaction();
                    rollback = false;
                }

                return bReturn;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
            finally
            {
                if (rollback)
                    database.RollbackTransaction();
            }
        }

		public bool UpdateStatus(Statuses status)
		{
            CyviViaDatabase database = DB.db;
            // This overload only supplies DB.db and its GetDate value; the overload below does the
            // work.
            DateTime timestamp = database.GetDate();
			return UpdateStatus(database, timestamp, status);		
		}

	    public bool UpdateStatus(CyviViaDatabase database, DateTime timestamp, Statuses status)
	    {
            // NotCompliance is never stored: it is treated as Enabled, so asking for it on an
            // Enabled definition does nothing.
            if (status == Statuses.NotCompliance)
                status = Statuses.Enabled;
			
            if (status == this.Status)
				return true;

		    // An unsaved definition changes only in memory; none of the counter resets or the
		    // revision bump below happen for it.
		    if (this.ID <= 0)
		    {
			    this.Status = status;
			    return true;
		    }

            try
		    {
                // Status still holds the old value here, so this branch runs only on a change from
                // Enabled to Disabled or Unassigned. It clears scan results and the cache entry
                // keyed by Vul_ID and Lang.
                if (Status == Statuses.Enabled && (status == Statuses.Disabled || status == Statuses.Unassigned))
                {
                    RemoveScanStatusFromDB(false);
                    VulnerabilityCache.cache.Remove(VulnerabilityCacheEntry.GetKey(Vul_ID, Lang));
                }
						
			    Status = status;

			    ArrayList changedata = new ArrayList();
			    ArrayList changeVals = new ArrayList();

			    changedata.Add("Status");
			    changeVals.Add(Convert.ToInt32(Status));

                changedata.Add("LastSavedBy");
                LastSavedBy = Exportable.CurrentUserName;
                changeVals.Add(LastSavedBy);

                changedata.Add("SourceCore");
                if (string.IsNullOrEmpty(SourceCore))
                    SourceCore = DB.db.CoreName;
                changeVals.Add(SourceCore);

                // When the save type is EasilyTransportable, the revision is not bumped and the
                // Revision column is left out of the update.
                if (ExportableSaveState.GlobalSaveType != SaveTypeEnum.EasilyTransportable)
				{
					changedata.Add("Revision");
					ExportableRevision++;
					changeVals.Add(ExportableRevision);
				}

                changedata.Add("LastSerialized");
                LastSerialized = timestamp;
                changeVals.Add(timestamp);

                // Disabling or unassigning also turns off Compliance and Alert if they are set,
                // and zeroes every result counter on this row and in VulCountsScoped. It also
                // deletes the Vulnerability2 row that holds the list of computers not scanned.
                if (status == Statuses.Disabled || status == Statuses.Unassigned) {
                    if (Compliance) {
                        changedata.Add("Compliance");
                        changeVals.Add(0);
                        Compliance = false;
                    }

                    if (Alert) {
                        changedata.Add("Alert");
                        changeVals.Add(0);
                        Alert = false;
                    }

                    changedata.Add("Scanned");
                    changeVals.Add(0);
                    changedata.Add("Detected");
                    changeVals.Add(0);
                    changedata.Add("Repaired");
                    changeVals.Add(0);
                    changedata.Add("RepairFailures");
                    changeVals.Add(0);
                    changedata.Add("NotScannedCount");
                    changeVals.Add(0);
                    database.ExecuteNonQueryP("delete vulnerability2 where Vulnerability_idn = ?", -1, ID);
                    database.ExecuteNonQueryP("Update VulCountsScoped set Scanned = 0, Detected = 0, Repaired = 0, RepairFailures = 0, NotScannedCount = 0 WHERE Vulnerability_Idn = ?", -1, ID);
                }

			    // Names and values are paired by index, so each Add to changedata needs one
			    // matching Add to changeVals in the same order.
			    database.ExecuteUpdateP("Vulnerability", (string[])changedata.ToArray(typeof(string )), (object[])changeVals.ToArray(typeof(object)), ID);

                // Linked products get the new LastSerialized only when the definition ends up
                // Enabled.
                if (Status == Statuses.Enabled)
                {
                    UpdateLastSerializedForAssociatedProducts(database);
                }
                
                return true;
		    }
		    catch(Exception e)
		    {
				// The in-memory fields were already assigned above, so after a failure the object
				// keeps the new values while false is returned.
				if (database != null)
                    database.RollbackTransaction();
                RollingLog.Log("Vulnerability.UpdateStatus failed: " + e.Message);
			    return false;
		    }
	    }

        /// <summary>
        /// Writes one column of this definition's row, keyed by ID, without touching Revision,
        /// LastSerialized or LastSavedBy.
        /// </summary>
        private void UpdateColumn(string columnName, object val)
        {
            DB.db.ExecuteUpdateP("VULNERABILITY", new string[] { columnName }, new object[] { val}, ID);
        }

        public bool Unsaved
        {
            // An ID of zero or below marks a definition that has no database row yet.
            get { return ID <= 0; }
        }

        public bool UpdateCategory(string categoryName)
        {
            // The category is set in memory first, so an unsaved definition keeps it for a later
            // Save.
            Category = categoryName;

            if (Unsaved)
                return true;

            try
            {
                UpdateColumn("Category", categoryName);
                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
        }

	    public bool UpdateCompliance(bool compliance)
        {
            CyviViaDatabase database = DB.db;
            DateTime timestamp = database.GetDate();
            return UpdateCompliance(database, timestamp, compliance);
	    }
	
	    public bool UpdateCompliance(CyviViaDatabase database, DateTime timestamp, bool compliance)
	    {
		    // Unlike UpdateAlert, there is no early return for an unchanged value, so every call
		    // on a saved definition writes the row and, depending on save type, bumps Revision.
		    Compliance = compliance;

		    if (this.ID <= 0)
		    {
			    return true;
		    }

		    try
            {
			    ArrayList changedata = new ArrayList();
			    ArrayList changeVals = new ArrayList();
			
			    changedata.Add("Compliance");
			    changeVals.Add(Convert.ToInt32(Compliance));

                changedata.Add("LastSerialized");
                LastSerialized = timestamp;
                changeVals.Add(timestamp);
                
                // set the lastsavedby to the user name
                changedata.Add("LastSavedBy");
                LastSavedBy = Exportable.CurrentUserName;
                changeVals.Add(LastSavedBy);

                changedata.Add("SourceCore");
                if (string.IsNullOrEmpty(SourceCore))
                    SourceCore = DB.db.CoreName;
                changeVals.Add(SourceCore);

                if (ExportableSaveState.GlobalSaveType != SaveTypeEnum.EasilyTransportable)
			    {
				    changedata.Add("Revision");
				    ExportableRevision++;
				    changeVals.Add(ExportableRevision);
			    }

                // Turning compliance on re-enables a Disabled or Unassigned definition in the same
                // update; turning it off leaves Status alone.
                if (compliance)
                {
                    if (Status == Statuses.Disabled || Status == Statuses.Unassigned)
                    {
                        changedata.Add("Status");
                        changeVals.Add(Convert.ToInt32(Statuses.Enabled));
                        this.Status = Statuses.Enabled;
                    }
                }
                
                database.ExecuteUpdateP("Vulnerability", (string[])changedata.ToArray(typeof(string)), (object[])changeVals.ToArray(typeof(object)), ID);
                UpdateLastSerializedForAssociatedProducts(database);
                return true;
		    }
		    catch(Exception e)
		    {
			    RollingLog.Log("Vulnerability.UpdateCompliance failed : " + e.ToString());
			    return false;
		    }
	    }

	    public bool UpdateAlert(bool alert)
	    {
		    // An unchanged value returns before anything is written, so no revision or timestamp
		    // change occurs.
		    if ( this.Alert == alert )
		    {
			    return true;
		    }

		    this.Alert = alert;

		    if (this.ID <= 0)
		    {
			    return true;
		    }

		    try
            {
                CyviViaDatabase database = DB.db;
			    ArrayList changedata = new ArrayList();
			    ArrayList changeVals = new ArrayList();
			
			    changedata.Add("Alert");
			    changeVals.Add(Convert.ToInt32(this.Alert));

                changedata.Add("LastSerialized");
                // This setter has no timestamp overload and reads the database date itself.
                LastSerialized = database.GetDate();
                changeVals.Add(LastSerialized);
                
                // set the lastsavedby to the user name
                changedata.Add("LastSavedBy");
                LastSavedBy = Exportable.CurrentUserName;
                changeVals.Add(LastSavedBy);

                changedata.Add("SourceCore");
                if (string.IsNullOrEmpty(SourceCore))
                    SourceCore = DB.db.CoreName;
                changeVals.Add(SourceCore);

                if (ExportableSaveState.GlobalSaveType != SaveTypeEnum.EasilyTransportable)
			    {
				    changedata.Add("Revision");
				    ExportableRevision++;
				    changeVals.Add(ExportableRevision);
			    }

                // As with compliance, turning an alert on forces a Disabled or Unassigned
                // definition back to Enabled.
                if (alert)
                {
                    if (Status == Statuses.Disabled || Status == Statuses.Unassigned)
                    {
                        changedata.Add("Status");
                        changeVals.Add(Convert.ToInt32(Statuses.Enabled));
                        this.Status = Statuses.Enabled;
                    }
                }

			    database.ExecuteUpdateP("Vulnerability", (string[])changedata.ToArray(typeof(string)), (object[])changeVals.ToArray(typeof(object)), ID);
                UpdateLastSerializedForAssociatedProducts(database);
                return true;
		    }
		    catch(Exception e)
		    {
			    RollingLog.Log("Vulnerability.UpdateAlert failed : " + e.ToString());
			    return false;
		    }
	    }

	    public bool UpdateAutoFix(bool bAutoFix)
	    {
            CyviViaDatabase database = DB.db;
            DateTime timestamp = database.GetDate();
            return UpdateAutoFix(database, timestamp, bAutoFix);
	    }

        public bool UpdateAutoFix(CyviViaDatabase database, DateTime timestamp, bool bAutoFix)
        {
            // Only an ID of exactly 0 is rejected, and it returns false, where the other setters
            // return true for an unsaved definition.
            if (ID == 0)
            {
                return false;
            }
            // A definition that cannot run silently may have auto-fix turned off but never on;
            // trying to turn it on returns false and leaves AutoFix unchanged.
            if (CanRunSilent == CanRunSilentEnum.No)
            {
                if (bAutoFix)
                {
                    return false;
                }
            }
            AutoFix = bAutoFix;
            
            // Revision is always written below: the incremented value, or the current one when the
            // save type is EasilyTransportable.
            if (ExportableSaveState.GlobalSaveType != SaveTypeEnum.EasilyTransportable)
            {
                ExportableRevision++;
            }
            
            LastSavedBy = Exportable.CurrentUserName;

            if (string.IsNullOrEmpty(SourceCore))
                SourceCore = DB.db.CoreName;

            LastSerialized = timestamp;

            try
            {
                database.ExecuteUpdateP(
                    "Vulnerability",
                    new string[5] { "LastSerialized", "AutoFix", "Revision", "LastSavedBy", "SourceCore" }, new object[5] { timestamp, bAutoFix, ExportableRevision, LastSavedBy, SourceCore }, ID
                    );

                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log("Vulnerability.UpdateAutoFix failed: " + e.Message);
                return false;
            }
        }

        internal bool UpdateLastSerializedForAssociatedProducts(CyviViaDatabase database)
        {
            string query;

            try
            {
                // Products are reached through this vulnerability's Patch rows and the
                // PatchtoPatchProduct link table, and all get this object's LastSerialized, so
                // that value must be set before the call.
                query = @"update PatchProduct set LastSerialized = ? 
                                    WHERE PatchProduct_Idn in (select p2pp.PatchProduct_Idn from Patch p, PatchtoPatchProduct p2pp
                                    WHERE p.Vulnerability_Idn = ? and p2pp.Patch_Idn = p.Patch_Idn)";
                database.ExecuteNonQueryP(query, 10, LastSerialized, ID);

                return true;
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
                return false;
            }
        }


        public bool UpdateLastSerialized()
	    {
            // As in UpdateAutoFix, only an ID of exactly 0 is rejected here.
            if (ID == 0)
            {
                return false;
            }

            try
		    {
                LastSavedBy = Exportable.CurrentUserName;

                if (string.IsNullOrEmpty(SourceCore))
                    SourceCore = DB.db.CoreName;

                var database = DB.db;
                LastSerialized = database.GetDate();
                
                // Unlike the other setters, the revision follows SyncEnabled rather than the
                // global save type, so a DoNotSync definition keeps its revision.
                if (this.SyncEnabled != SyncEnabledEnum.DoNotSync)
                    ExportableRevision++;

                database.ExecuteUpdateP("Vulnerability", new string[] { "LastSerialized", "Revision", "LastSavedBy", "SourceCore" }, new object[] { LastSerialized, ExportableRevision, this.LastSavedBy, this.SourceCore }, ID);
                // Once the Vulnerability row is written, the result is whatever the product
                // timestamp update reports.
                return UpdateLastSerializedForAssociatedProducts(database);
            }
            catch (Exception e) 
            {
				RollingLog.Log(e.ToString());
                return false;
            }
	    }

	    public void RemoveRepairStatusFromDB(bool bVulnerableComputers)
	    {
		    // A null patch clears repair status for every patch of this vulnerability.
		    RemoveRepairStatusFromDB(null, bVulnerableComputers);
	    }
	
	    public void RemoveRepairStatusFromDB(string patch, bool bVulnerableComputers)
	    {
		    // The task is queued even for an unsaved definition; only the direct update below
		    // needs a saved ID.
		    PatchTask.ScheduleClearPatchInstallStatus(this.Vul_ID, patch, bVulnerableComputers);

		    if (this.ID <= 0)
			    return;
			
		    ArrayList parms = new ArrayList();
		    parms.Add(this.ID);
		
		    string andIncorrectVersions = "";
		    // With a patch name, the update is narrowed to that patch, and its value is bound as
		    // the second parameter after the vulnerability ID.
		    if (patch != null && patch.Length > 0)
		    {
			    andIncorrectVersions = string.Format("AND Patch = ?");
			    parms.Add(patch);
		    }

		    try
		    {
                // bVulnerableComputers only reaches the scheduled task. This update resets
                // PatchInstallSucceeded on every matching row, and a failure is logged but not
                // reported to the caller.
                DB.db.ExecuteNonQueryP(string.Format("UPDATE CVDetected set PatchInstallSucceeded = 0 WHERE Vulnerability_Idn = ? {0}", andIncorrectVersions), parms.ToArray());
		    }
		    catch (Exception e)
		    {
                RollingLog.Log("RemoveRepairStatusFromDB failed " + e.Message);
		    }
		}

        public void RemovePatchDetectedStatusFromDB(string patch)
        {
            // Only a task is scheduled; no row is changed here.
            PatchTask.ScheduleRemovePatchDetectedStatus(this.Vul_ID, patch);
        }
	
	    public bool ClearPatchInstallStatus()
	    {
		    // Without a positive Computer_Idn, the clear is only scheduled as a task for this
		    // Vul_ID and PatchRequired, and true is returned at once.
		    if (Computer_Idn <= 0)
		    {
			    PatchTask.ScheduleClearPatchInstallStatus(this.Vul_ID, this.PatchRequired, false);
			    return true;
		    }
		
		    bool ok = CVResults.ClearPatchInstallStatus(Computer_Idn, Vul_ID, PatchRequired);
		    // The in-memory install fields are reset only after the stored results were cleared,
		    // so a failure leaves them as they were.
		    if (ok)
		    {
			    PatchInstallDate = DateTime.MinValue;
			    PatchInstallStatus = "";
			    PatchInstallSucceeded = 0;
		    }
		    return ok;		
	    }

        public bool Save() { return Save(false); }

	    public bool Save(bool clearWorkflow)
	    {
		    try 
		    {
                var database = DB.db;

			    // Update or insert the vulnerability in the db
			    object publishDate = null;
		        // A publish date on the same day as DateTime.MinValue counts as unset and is
		        // written as null.
		        if (PublishDate.Date != DateTime.MinValue.Date)
		        {
		            publishDate = PublishDate;
		        }

                LastSavedBy = Exportable.CurrentUserName;

                if (string.IsNullOrEmpty(SourceCore))
                    SourceCore = DB.db.CoreName;

                // The revision is bumped before choosing between insert and update, so both paths
                // store the incremented value.
                if (ExportableSaveState.GlobalSaveType != SaveTypeEnum.EasilyTransportable)
			    {
				    // Increment the serialized patch
				    this.ExportableRevision++;
			    }
			
                // An ID of -1 triggers a lookup by Vul_ID and Lang first, so an existing row is
                // reused rather than a second one inserted.
                if (this.ID == -1)
			    {
				    Vulnerability cachedPatch = Find(this.Vul_ID, this.Lang);
				    // This means we don't have this patch, otherwise it would have been loaded
				    if (cachedPatch == null)
                    {
                        // A new row is inserted with all 31 columns and the method returns at
                        // once, so clearWorkflow has no effect on an insert. The name and value
                        // arrays here must stay in the same order, which differs from the update
                        // list below.
                        this.ID = database.ExecuteInsertP("Vulnerability",
                            new string[31] { "Vul_ID","CVE_ID","CVSS","Title","Description","Summary","MoreInfoURL","FAQURL","Severity",
                                                             "Vendor","PublishDate","Status","Type","AutoFix","CyviviaRevision","Revision",
                                                             "Guid","SyncEnabled","Lang","Fixable","CanRunSilent", "Compliance", "Category", "SupercededState", "Alert", "HasCustomVars", "LastSavedBy", "SourceCore", "Notes", "Hash", "ApprovedHash" },
                            
						    new object[] { this.Vul_ID,this.CVE_ID,this.CVSS,this.Title,this.Description,this.Summary,this.MoreInfoURL,this.FAQURL,this.SeverityCode,
                                                             this.Vendor,publishDate,Convert.ToInt32(this.Status),Convert.ToInt32(this.Type),this.AutoFix,
						    this.CyviviaRevision,this.ExportableRevision,this.Guid,this.SyncEnabled,this.Lang, Convert.ToInt32(this.Fixable), Convert.ToInt32(this.CanRunSilent), Convert.ToInt32(this.Compliance), this.Category, (int)this._supercededState, Convert.ToInt32(this.Alert), Convert.ToInt32(this.HasCustomVars), this.LastSavedBy, this.SourceCore, this.Notes, this.Hash, this.ApprovedHash });
                        return true;
				    }
				    else // This one already exists in the database
				    {
					    // Adopting the existing row's ID turns this save into a full overwrite of
					    // that row with this object's values.
					    this.ID = cachedPatch.ID;
				    }
			    }

			    ArrayList changedata = new ArrayList( new string[] { "Vul_ID","CVE_ID","CVSS","PublishDate","Title","Description","Summary","MoreInfoURL","FAQURL","Severity",
					    "Vendor","Type","AutoFix","CyviviaRevision","Revision",
					    "Guid","SyncEnabled","Lang","Status","Fixable","CanRunSilent", "Compliance", "Category", "SupercededState", "Alert", "HasCustomVars", "LastSavedBy", "SourceCore", "Notes", "Hash", "ApprovedHash"
			    });
			    ArrayList changeVals = new ArrayList( new object[] { this.Vul_ID,this.CVE_ID,this.CVSS,publishDate,this.Title,this.Description,this.Summary,this.MoreInfoURL,this.FAQURL,this.SeverityCode,
					    this.Vendor,Convert.ToInt32(this.Type),this.AutoFix,this.CyviviaRevision,this.ExportableRevision,
					    this.Guid,this.SyncEnabled,this.Lang,Convert.ToInt32(this.Status),Convert.ToInt32(this.Fixable),Convert.ToInt32(this.CanRunSilent), Convert.ToInt32(this.Compliance), this.Category, (int)this._supercededState, Convert.ToInt32(this.Alert), Convert.ToInt32(this.HasCustomVars), this.LastSavedBy, this.SourceCore, this.Notes, this.Hash, this.ApprovedHash 
			    });

				// Resetting WorkflowStatusId to 0 happens only on the update path.
				if (clearWorkflow)
				{
					changedata.Add("WorkflowStatusId");
					changeVals.Add(0);
				}

				string[] cols = new string[changedata.Count];
				changedata.CopyTo(cols);
				object[] vals = new object[changeVals.Count];
				changeVals.CopyTo(vals);

                database.ExecuteUpdateP("Vulnerability", cols, vals, ID);
			
			    return true;
		    }
		    catch (Exception e)
		    {
                // Only OleDb errors are raised as progress events; every failure is logged and
                // returns false.
                if (e is OleDbException)
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.ErrorEncountered, e.Message);
                }
                RollingLog.Log("Vulernability.Save: " + e.ToString());
			    return false;
		    }
	    }	
	}
}
