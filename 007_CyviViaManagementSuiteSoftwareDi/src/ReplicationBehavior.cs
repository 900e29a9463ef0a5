/*
 * Stores the settings for one content replicator as an agent behavior row whose Name and Guid are
 * "Replicator_" followed by the replicator's computer id. Callers get an instance through Load,
 * New or LoadOrCreate and edit its name/value pairs through the EAgentBehavior base. Save writes
 * the Guid first, then calls SaveToDB, which runs through OnSaveToDB and InternalSaveToDB into the
 * base class. Loading joins BehaviorInfo, so the replication revision and last contact date arrive
 * with the row. Other helpers build the agent's command line switch, read default behavior ids
 * from the core's defaults file, copy a behavior, and check edit rights and scheduling.
 */
using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;
using CyviVia.ManagementSuite.ResultCodes;
using CyviVia.ManagementSuite.UserManagement.Business;
using dalsalorDatabase=CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    using CyviVia.ManagementSuite.Database;

    public class ReplicationBehavior : EAgentBehavior
    {
        public ReplicationBehavior()
            : base()
        {
            // Tags every instance with the ReplicationBehavior type, which UserHasEditRight
            // switches on.
            BehaviorType = BehaviorTypeEnum.ReplicationBehavior;
        }

        /// <summary>
        /// Filled from the joined BehaviorInfo columns. These fields are nullable because the LEFT
        /// OUTER JOIN in SelectPrefix yields nulls for a behavior that has no BehaviorInfo row.
        /// </summary>
        [EColumn("behaviorInfo.ReplicationBehaviorRevision", true)]
        public Nullable<int> ReplicatorCurrentBehaviorRevision;
        [EColumn("behaviorInfo.LastContactDate", true)]
        public Nullable<DateTime> ReplicatorLastContactDate;

        public Int32 ReplicatorIdn
        {
            get
            {
                // Recovers the id from the Guid that FormatGuid builds: "Replicator_42" splits
                // into "Replicator" and "42" and gives 42. A null or empty Guid, a Guid with no
                // underscore, or a non-numeric second part gives -1.
                if (string.IsNullOrEmpty(Guid))
                {
                    return -1;
                }

                string[] split = Guid.Split('_');

                if (split.Length < 2)
                {
                    return -1;
                }

                Int32 id;

                if (false == Int32.TryParse(split[1], out id))
                {
                    return -1;
                }

                return id;
            }
        }

        #region EFolderedItem Members

        public override string SelectPrefix
        {
            get
            {
                // The outer join keeps behaviors that have no BehaviorInfo row in the result
                // instead of dropping them.
                return base.SelectPrefix + " LEFT OUTER JOIN BehaviorInfo on e.Guid = BehaviorInfo.ReplicationBehaviorID ";
            }
        }

        #endregion

        /// <summary>
        /// Creates a new behavior for specified computer
        /// </summary>
        /// <param name="computerIdn"></param>
        /// <returns></returns>
        public static ReplicationBehavior New(int computerIdn)
        {
            ReplicationBehavior behavior = new ReplicationBehavior();

            // Only Name is set from the id. Guid stays unset until Save assigns it, and the
            // defaults replace any values the constructor produced.
            behavior.Name = FormatGuid(computerIdn);

            GetBehaviorDefaults(behavior);

            return behavior;
        }

        /// <summary>
        /// Generate GUID for given replicator
        /// </summary>
        /// <param name="replicatorIdn"></param>
        /// <returns></returns>
        public static string FormatGuid(int replicatorIdn)
        {
            return string.Format("Replicator_{0}", replicatorIdn);
        }

        /// <summary>
        /// Loads the behavior associated with given model computer
        /// </summary>
        /// <param name="computerIdn"></param>
        /// <returns>null = not found</returns>
        public static ReplicationBehavior Load(int computerIdn)
        {
            string guid = FormatGuid(computerIdn);

            // Looks the row up by its Replicator_<id> Guid; a computer with no saved behavior
            // gives null.
            return (ReplicationBehavior)LoadFromDB(typeof(ReplicationBehavior), DBLoadSaveLevel.StandardDBLoad, guid);
        }

        /// <summary>
        /// Loads behavior for given computer idn or create a new one if not found
        /// </summary>
        /// <param name="computerIdn"></param>
        /// <returns></returns>
        public static ReplicationBehavior LoadOrCreate(Nullable<int> computerIdn)
        {
            ReplicationBehavior behavior = null;

            // A null, zero or negative id skips the lookup. In that case, or when nothing is
            // found, a new default behavior named "Replicator_0" is returned, and Save renames it
            // once the real id is known.
            if (computerIdn != null && computerIdn.Value > 0)
            {
                behavior = Load(computerIdn.Value);
            }

            if (behavior == null)
            {
                behavior = ReplicationBehavior.New(0);
            }

            return behavior;
        }

        public static void GetBehaviorDefaults(ReplicationBehavior b)
        {
            b.OwnerID = 1;
            // Clearing values first means that calling this on a loaded behavior discards all its
            // stored settings. Only these two pairs remain, and OwnerID is set to 1.
            b.values.Clear();
            b.AddPair("showui", "false");
            b.AddPair("AutoCloseTimeout", "60");
        }

        /// <summary>
        /// Filter the settings to be passed in to the agent.
        /// </summary>
        /// <returns></returns>
        public string FormatAgentBehaviorForCommandline()
        {
            return FormatAgentBehaviorForCommandline(false);
        }
        /// <summary>
        /// Format agent behavior for apc
        /// </summary>
        /// <param name="leaveOffAgentBehavior"></param>
        /// <returns></returns>
        public string FormatAgentBehaviorForCommandline(bool leaveOffAgentBehavior)
        {
            string s = "";
            // Passing true yields an empty string. Otherwise the switch carries the Guid, as in
            // "/ReplicationBehavior=Replicator_42", and a behavior with a null Guid gives just
            // "/ReplicationBehavior=".
            if (!leaveOffAgentBehavior)
                s = String.Format("/ReplicationBehavior={0}", this.Guid);
            return s;
        }

        /// <summary>
        /// Reload this item from database
        /// </summary>
        public void Refresh()
        {
            // A behavior that was never saved has no row to reload, so it is left unchanged.
            if (this.ID <= 0)
            {
                return;
            }

            using (DB.GetFresh())
            {
                // Only values are replaced from the freshly loaded copy. Name, owner and the
                // BehaviorInfo fields keep their current values, and a missing row leaves
                // everything unchanged.
                EAgentBehavior other = (EAgentBehavior)LoadFromDB(typeof(ReplicationBehavior), this.ID);

                if (other != null)
                {
                    this.values = other.values;
                }
            }
        }

        #region DB Methods

        private static System.Data.DataRow FindRow(dalsalorDatabase.CyviViaDatabase database, int id)
        {
            System.Data.DataRow existing = database.ExecuteRow("AgentBehavior", id);

            return existing;
        }

        public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
        {
            base.OnLoadFromDB(rh, whatToLoad);
        }

        public static string GetDefaultBehaviorID(BehaviorTypeEnum behaviorType)
        {
            string id = "";

            string name = "undefined";
            // Turns the behavior type into the key searched for in defaults.txt; types with no
            // case, ReplicationBehavior among them, use "undefined".
            switch (behaviorType)
            {
                case BehaviorTypeEnum.Agent:
                    name = "AgentBehavior";
                    break;
                case BehaviorTypeEnum.FullAntiVirusClient:
                    name = "AVBehavior";
                    break;
                case BehaviorTypeEnum.VirusWipe:
                    name = "CVBehavior";
                    break;
                case BehaviorTypeEnum.Compliance:
                    name = "ComplianceBehavior";
                    break;
                case BehaviorTypeEnum.HipsIps:
                    name = "HostIntrusion";
                    break;
                case BehaviorTypeEnum.Firewall:
                    name = "FirewallBehavior";
                    break;
                case BehaviorTypeEnum.HipsPopUpManager:
                    name = "HipsBehavior";
                    break;
                case BehaviorTypeEnum.DesktopManager:
                    name = "DCMBehavior";
                    break;
                case BehaviorTypeEnum.LdfBehavior:
                    name = "LDFBehavior";
                    break;
                default:
                    break;
            }
            string behaviorDefaultsFile;
            // Only the core name comes from the database, and that connection is disposed before
            // the file is read from the core's ldlogon share.
            using (CyviViaDatabase db = DB.GetFresh())
            {
                behaviorDefaultsFile = string.Format("\\\\{0}\\ldlogon\\AgentBehaviors\\{1}",db.CoreName,"defaults.txt");
            }
            if (System.IO.File.Exists(behaviorDefaultsFile))
            {
                try
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(behaviorDefaultsFile))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            line = line.Trim();
                            // The first line whose trimmed text begins with the key wins, and its
                            // value is whatever follows the last '='. So "AVBehavior = 12" gives
                            // "12", and a value of -1 becomes an empty string.
                            if (line.StartsWith(name))
                            {
                                id = line.Substring(line.LastIndexOf("=") + 1).Trim();
                                if (id.Equals("-1"))
                                {
                                    id = "";
                                }
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    RollingLog.Log(ex.ToString());
                }
            }
            // A missing file, no matching line or any read error all return an empty string.
            return id;
        }
        /// <summary>
        /// Delete a behavior row from database
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            // A behavior without a Guid counts as never saved, so nothing is deleted and false is
            // returned.
            if (String.IsNullOrEmpty(this.Guid))
            {
                return false;
            }

            base.DeleteFromDB();
            return true;
        }

        /// <summary>
        /// Gives the next AgentBehavior_idn that will be inserted.
        /// </summary>
        public static int GetNextID()
        {
            try
            {
                using (CyviViaDatabase db = DB.GetFresh())
                {
                    // Computed from the current maximum at call time, so a maximum of 17 gives 18.
                    // Nothing reserves that id, and any failure is logged and reported as 0.
                    return 1 + db.ExecuteScalar("select max(AgentBehavior_Idn) from AgentBehavior");
                }
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
            }
            return 0;
        }

        /// <summary>
        /// checks if name is unqiue
        /// </summary>
        /// <returns></returns>
        public bool IsTitleUnique()
        {
            return true;
        }

        /// <summary>
        /// Save this behavior.
        /// </summary>
        /// <param name="failIfCoresDontMatch">throw an exception if the behavior core we're saving to doesn't match the core we were loaded from.
        /// </param>
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            // Both parameters are ignored, and the save always goes through InternalSaveToDB on
            // DB.db. A false result becomes an exception, so callers of SaveToDB see the failure.
            if (!InternalSaveToDB(DB.db))
            {
                throw new Exception("SaveToDB failed");
            }
        }
        /// <summary>
        /// Save the replication behavior .
        /// </summary>
        /// <returns></returns>
        public bool Save(Nullable<int> replicatorIdn)
        {
            bool result = false;

            try
            {
                // The check throws inside the try, so a null or non-positive id ends, like any
                // other save error, in a logged false rather than an escaping exception.
                if (replicatorIdn == null || replicatorIdn < 1)
                {
                    throw new Exception("Replicator idn cannot be null or less than 1 when saving replication behavior.");
                }

                // Name and Guid are both overwritten with Replicator_<id>, so Save(42) stores the
                // behavior as "Replicator_42" whatever it was called before. Load(42) and
                // ReplicatorIdn depend on this format.
                this.Name = this.Guid = FormatGuid(replicatorIdn.Value);

                this.SaveToDB();

                result = false == String.IsNullOrEmpty(this.Guid);
            }
            catch (Exception ex)
            {
                RollingLog.Log(ex.ToString());
                result = false;
            }

            return result;
        }

        public string FilePathZip(string filepath)
        {
            // Replaces the last three characters with "zip", so "settings.xml" becomes
            // "settings.zip"; a path of three characters or fewer gets ".zip" appended, so "abc"
            // becomes "abc.zip".
            string ret = filepath;
            if (ret.Length > 3)
            {
                ret = ret.Substring(0, ret.Length - 3) + "zip";
            }
            else
            {
                ret = filepath + ".zip";
            }
            return ret;
        }
        public bool UserHasEditRight()
        {
            return UserHasEditRight(false);
        }
        public bool UserHasEditRight(bool ignoreOwner)
        {
            // OwnerID 1 counts as owner unless ignoreOwner is set, and the owner case passes a
            // different pair of rights to CheckRights. The ReplicationBehavior type set in the
            // constructor has no case here, so it returns true.
            bool isOwner = !ignoreOwner && OwnerID == 1;
            switch (this.BehaviorType)
            {
                case BehaviorTypeEnum.Agent:
                case BehaviorTypeEnum.VirusWipe:
                case BehaviorTypeEnum.Compliance:
                case BehaviorTypeEnum.WindowsFirewall:
                    return isOwner ? ResolutionFactory.CheckRights(DALSALORRights.RBA_Admin, DALSALORRights.RBA_LDAgentBehavior_ExecuteGlobalScript) :
                        ResolutionFactory.CheckRights(DALSALORRights.RBA_LDAgentBehavior_Manager, DALSALORRights.RBA_Admin);
                case BehaviorTypeEnum.FullAntiVirusClient:
                case BehaviorTypeEnum.HipsIps:
                case BehaviorTypeEnum.Firewall:
                case BehaviorTypeEnum.HipsPopUpManager:
                case BehaviorTypeEnum.DesktopManager:
                case BehaviorTypeEnum.LdfBehavior:
                    return isOwner ? ResolutionFactory.CheckRights(DALSALORRights.RBA_Admin, DALSALORRights.RBA_TMserverBehavior_ExecuteGlobalScript) :
                        ResolutionFactory.CheckRights(DALSALORRights.RBA_TMserverBehavior_Manager, DALSALORRights.RBA_Admin);
                default:
                    return true;
            }
        }
        public virtual ReplicationBehavior MakeCopy()
        {
            // make a copy of ourself
            ReplicationBehavior nb = (ReplicationBehavior)ImportFromByteArray(this.ExportToByteArray(), this.GetType());
            // A failed import yields null, which is logged with the source ID and returned to the
            // caller.
            if (null == nb)
            {
                RollingLog.Log("ReplicationBehavior.MakeCopy failed to find id {0}", this.ID);
                return null;
            }

            // manually copy over other fields that don't get serialized.
            nb.Owner = this.Owner;
            nb.OwnerID = this.OwnerID;
            // set the necessary fields
            nb.ID = -1;
            nb.Guid = null;
            nb.LastSavedBy = null;
            nb.Revision = 0;
            nb.Name = string.Format(L10n.GetString("Name_CopyOfBehavior"), nb.Name);
            nb.SyncEnabled = SyncEnabledEnum.unspecified;
            nb.Default = false;
            return nb;
        }

        private bool InternalSaveToDB(dalsalorDatabase.CyviViaDatabase db)
        {
            try
            {
                // A null or empty Name is refused before any database work. After that,
                // base.OnSaveToDB runs with failIfCoresDontMatch false, and any exception is kept
                // in _lastErrorMessage, logged, and turned into false.
                if (Name == null || Name.Length == 0)
                {
                    RollingLog.Log("AgentBehavior.Save failure: Name cannot be empty");
                    return false;
                }

                base.OnSaveToDB(false, DBLoadSaveLevel.StandardDBLoad);
                return true;
            }
            catch (Exception e)
            {
                _lastErrorMessage = e.ToString();
                RollingLog.Log("AgentBehavior.Save: " + e.ToString());
                return false;
            }
        }
        #endregion
        
        public override string ToString()
        {
            // The owner's name is appended only when the behavior belongs to another console user
            // and an owner name is known; otherwise the plain Name is returned.
            if ((this.OwnerID != DBConsoleUser.CurrentUser.ID)
                && !string.IsNullOrEmpty(base.Owner))
            {
                return string.Format(L10n.GetString("AppendOwner"), this.Name, base.Owner);
            }
            else
            {
                return this.Name;
            }
        }

        /// <summary>
        /// If the target is scheduled on the specified server return true
        /// </summary>
        /// <param name="preferredServerIdn"></param>
        /// <returns></returns>
        public bool IsTargetScheduled(int preferredServerIdn)
        {
            // The count is read again on every pass, and the lists are stored as targets_0,
            // targets_1 and so on. Each list is wrapped in commas so that ids match whole entries
            // only: "3,12" becomes ",3,12,", which contains ",12," but not ",1,".
            for (int i = 0; i < GetIntValue("ScheduledItemsCount"); i++)
            {
                string targets = "," + GetValue(string.Format("targets_{0}", i)) + ",";

                // The target list always has atleast two commas, if it does not it must
                // be empty.  Fix for BENT29917.
                if (targets.Length == 2)
                {
                    return true;
                }

                if (targets.Contains("," + preferredServerIdn.ToString() + ","))
                {
                    return true;
                }
            }

            // Also returned when ScheduledItemsCount is 0, because the loop never runs.
            return false;
        }
    }
}
