/*
 * Keeps each computer's scan result for one vulnerability and patch, and stores those results as
 * rows of the ComputerVulnerability table. CVResult is the in-memory form: Update merges a new
 * VulScanResult into it, and ToComputerVulnerability and MatchesComputerVulnerability copy it to a
 * ComputerVulnerability and compare it with one. VulScanResult is the row form: Fill reads a
 * DataRow, and Save validates the fields, then inserts or updates. A ComputerVulnerability_Idn of
 * -1 sends Save down the insert path, which stores the new identity so that later saves update
 * that row. Top15Vulids counts scanned, detected and patched computers per core server for the
 * most-detected vulnerabilities. Its CreateResultTable must run before IncrementCount, because it
 * fills the row index that IncrementCount reads.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>
    /// Instances sort by Key (Vul_ID plus the lowercased patch), so one vulnerability's patches
    /// sort next to each other when their vulnerability ids share no prefix.
    /// </summary>
    public class CVResult : IComparable
    {
        /// <summary>
        /// Chooses which timestamp MeetsCriteria compares against its cutoff.
        /// </summary>
        internal enum WhichDateEnum { ScanDate = 0, RepairDate = 1 };

        public string Vul_ID;
        /// <summary>
        /// "ENU" stays the language unless the three-argument constructor or deserialization sets
        /// another.
        /// </summary>
        public string Lang = "ENU";
        private string _reason;
        private string _expected;
        private string _found;
        private string _patch;
        public bool Detected;
        public Vulnerability.PatchDetectedEnum PatchDetected = Vulnerability.PatchDetectedEnum.PDUnknown;
        /// <summary>
        /// DateTime.MinValue means "no date" for every date field here; VulScanResult.Save writes
        /// it as NULL and Fill turns NULL back into MinValue.
        /// </summary>
        public DateTime PatchInstallDate  = DateTime.MinValue;
        public int  PatchInstallSucceeded;
        public string PatchInstallStatus;
        public DateTime DateDetected = DateTime.MinValue;
        public DateTime LastScanDate = DateTime.MinValue;
        /// <summary>
        /// Not serialized; Update sets it to true, so it only shows that this instance took a scan
        /// result while in memory.
        /// </summary>
        [XmlIgnore]
        public bool Updated;

        public CVResult()
        { }

        /// <summary>
        /// The patch goes through the Patch property, so it is trimmed on both ends here as well.
        /// </summary>
        public CVResult(string vulid, string lang, string patch)
        {
            this.Vul_ID = vulid;
            this.Lang  = lang;
            this.Patch = patch;
        }

        /// <summary>
        /// Reason, Expected and Found trim only trailing whitespace, while Patch trims both ends;
        /// null is kept as null rather than turned into an empty string.
        /// </summary>
        public string Reason
        {
            get { return _reason; } 
            set
            {
                if (value == null)
                    _reason = null;
                else
                    _reason = value.TrimEnd();
            }
        }

        public string Expected
        {
            get { return _expected; } 
            set
            {
                if (value == null)
                    _expected = null;
                else
                    _expected = value.TrimEnd();
            }
        }

        public string Found
        {
            get { return _found; }
            set
            {
                if (value == null)
                    _found = null;
                else
                    _found = value.TrimEnd();
            }
        }

        public string Patch
        {
            get { return _patch; }
            set
            {
                if (value == null)
                    _patch = null;
                else
                    _patch = value.Trim();
            }
        }

        /// <summary>
        /// With Vul_ID "V1" and Lang "ENU" this gives "V1_ENU"; it is not serialized because it is
        /// derived.
        /// </summary>
        [XmlIgnore]
        public string VulID_Lang
        {
            get { return String.Format("{0}_{1}", Vul_ID, Lang); }
        }        
        [XmlIgnore]
        public string Key
        {
            get { return GetKey(Vul_ID, Patch); }
        }

        /// <summary>
        /// Only the patch is lowercased, so ("V1", "Fix.EXE") gives "V1.fix.exe" while the
        /// vulnerability id keeps its case; a null patch throws a NullReferenceException.
        /// </summary>
        public static string GetKey(string vulid, string patch)
        {
            return vulid + "." + patch.ToLower();
        }

        /// <summary>
        /// The cast throws an InvalidCastException for an argument that is not a CVResult, and a
        /// null argument throws a NullReferenceException; keys are compared with culture-sensitive
        /// string ordering.
        /// </summary>
        public Int32 CompareTo(object obj)
        {
            return this.Key.CompareTo(((CVResult)obj).Key);
        }

        /// <summary>
        /// Runs on every scan of this vulnerability: it always overwrites the text fields and
        /// LastScanDate, but it changes DateDetected only when detection turns on.
        /// </summary>
        internal void Update(DateTime scanDate, VulScanResult r)
        {
            this.Updated   = true;
            this.Reason    = r.Reason;
            this.Expected  = r.Expected;
            this.Found     = r.Found;
            this.LastScanDate = scanDate;

            // Only overwrite DateDetected if it's changing
            if (this.Detected != r.Detected)
            {
                this.Detected     = r.Detected;
                // When a result goes from detected to not detected, DateDetected keeps its old
                // value; MatchesComputerVulnerability compares dates only when both sides are
                // detected. A fresh detection also wipes the earlier patch-install data.
                if (this.Detected)
                {
                    this.DateDetected = scanDate;
                    ClearPatchInstallStatus();
                }
            }
            this.PatchDetected         = r.PatchDetected;
            // Install data is replaced only when the scan carries an install date, so a scan
            // without one keeps the earlier record. This runs after the clear above, so an install
            // reported in the same scan that newly detects is still stored.
            if (r.PatchInstallDate != DateTime.MinValue)
            {
                this.PatchInstallDate      = r.PatchInstallDate;
                this.PatchInstallStatus    = r.PatchInstallStatus;
                this.PatchInstallSucceeded = r.PatchInstallSucceeded;
            }
        }

        /// <summary>
        /// Passes when the chosen date is no later than the cutoff plus five minutes, and the item
        /// is detected if that was asked for. Example: with a cutoff of 10:00, a LastScanDate of
        /// 10:04 passes and 10:06 fails. An unset MinValue date always passes the date test.
        /// </summary>
        internal bool MeetsCriteria(DateTime cutoff, WhichDateEnum whichDate, bool onlyIfDetected)
        {
            if (whichDate == WhichDateEnum.ScanDate)
            {
                if ((LastScanDate > cutoff + new TimeSpan(0, 5, 0)))
                    return false;
            }
            else
            {
                if ((PatchInstallDate > cutoff + new TimeSpan(0, 5, 0)))
                    return false;
            }

            if (onlyIfDetected  &&  ! Detected)
                return false;
            return true;
        }

        /// <summary>
        /// Selects results by detection state or patch state; any enum value without a case falls
        /// to default and matches, like All.
        /// </summary>
        internal bool MatchesComputerVulnerabilityType(Vulnerability.ComputerVulnerabilityType type)
        {
            switch (type)
            {
                case Vulnerability.ComputerVulnerabilityType.All:
                    return true;
                case Vulnerability.ComputerVulnerabilityType.Detected:
                    return Detected;
                case Vulnerability.ComputerVulnerabilityType.NotDetected:
                    return ! Detected;
                case Vulnerability.ComputerVulnerabilityType.PatchInstalled:
                    return PatchDetected == Vulnerability.PatchDetectedEnum.PDYes;
                case Vulnerability.ComputerVulnerabilityType.PatchNotInstalled:
                    return PatchDetected == Vulnerability.PatchDetectedEnum.PDNo;
                case Vulnerability.ComputerVulnerabilityType.PatchInstalledUnknown:
                    return PatchDetected == Vulnerability.PatchDetectedEnum.PDUnknown;
                default:
                    return true;
            }
        }

        // Returns whether values changed or not.
        internal bool ClearPatchInstallStatus()
        {
            // When all three fields already hold their empty values, nothing is written and false
            // is returned, so a caller can tell whether a save is needed.
            if (this.PatchInstallStatus == null  
                &&  this.PatchInstallSucceeded == 0 
                &&  this.PatchInstallDate == DateTime.MinValue)
                return false;

            this.PatchInstallSucceeded = 0;
            this.PatchInstallDate = DateTime.MinValue;
            this.PatchInstallStatus = null;
            return true;
        }

        /// <summary>
        /// Copies every stored field and adds the given computer id; the in-memory Updated flag is
        /// not carried over.
        /// </summary>
        internal ComputerVulnerability ToComputerVulnerability(int Computer_Idn)
        {
            ComputerVulnerability cv = new ComputerVulnerability();
            cv.Computer_Idn = Computer_Idn;
            cv.DateDetected = DateDetected; 
            cv.Detected = Detected; 
            cv.Expected = Expected; 
            cv.Found = Found; 
            cv.Lang = Lang; 
            cv.LastScanDate = LastScanDate; 
            cv.Patch = Patch;
            cv.PatchDetected = PatchDetected; 
            cv.PatchInstallDate = PatchInstallDate;
            cv.PatchInstallStatus = PatchInstallStatus;
            cv.PatchInstallSucceeded = PatchInstallSucceeded;
            cv.Reason = Reason;
            cv.Vul_ID = Vul_ID;

            return cv;
        }

        /// <summary>
        /// Field-by-field equality used to decide whether the stored record differs from this
        /// result; dates are compared exactly and Reason ignores case, while the other strings must
        /// match exactly.
        /// </summary>
        internal bool MatchesComputerVulnerability(ComputerVulnerability cv)
        {
            if (cv.Detected != Detected)
                return false;
            // Detected was already found equal, so DateDetected only matters when both are
            // detected; an undetected result may still hold an old detection date.
            if (cv.Detected  &&  Detected  &&  cv.DateDetected != DateDetected)
                return false;
            if (cv.Expected != Expected)
                return false;
            if (cv.Found != Found)
                return false;
            if (cv.Lang != Lang)
                return false;
            if (cv.Patch != Patch)
                return false;
            // Patch was already found equal, so this skips PatchDetected only when both are
            // wildcard "*" records like those made by Coalesce.
            if (cv.Patch != "*"  &&  cv.PatchDetected != PatchDetected)
                return false;
            if (cv.PatchInstallDate != PatchInstallDate)
                return false;
            if (cv.PatchInstallStatus != PatchInstallStatus)
                return false;
            if (cv.PatchInstallSucceeded != PatchInstallSucceeded)
                return false;
            if (String.Compare(cv.Reason, Reason, true) != 0)
                return false;
            if (cv.Vul_ID != Vul_ID)
                return false;
            return true;
        }

        /// <summary>
        /// Collapses this result into one wildcard record for its vulnerability: patch "*", empty
        /// texts and language, no install data, and PatchDetected set to PDNo. Vul_ID, Detected,
        /// DateDetected and LastScanDate are kept.
        /// </summary>
        internal void Coalesce()
        {
            this.Patch = "*";
            this.Reason = "";
            this.Expected = "";
            this.Found = "";
            this.Lang = "";
            this.PatchInstallDate = DateTime.MinValue;
            this.PatchInstallStatus = null;
            this.PatchInstallSucceeded = 0;
            this.PatchDetected = Vulnerability.PatchDetectedEnum.PDNo;
        }
    }

    /// <summary>
    /// One row of ComputerVulnerability. The XmlIgnore members are never read or written by
    /// XmlSerializer, so an instance built from XML keeps their defaults until a constructor or
    /// Fill sets them.
    /// </summary>
    public class VulScanResult
    {
        public string   Vul_ID;
        public string   Lang = "ENU";
        public string   Reason;
        public string   Expected;
        public string   Found;
        private string   _patch;
        public bool     Detected;
        public Vulnerability.PatchDetectedEnum   PatchDetected = Vulnerability.PatchDetectedEnum.PDUnknown;

        [XmlIgnore]
        public DateTime PatchInstallDate  = DateTime.MinValue;
        [XmlIgnore]
        public DateTime DateDetected = DateTime.MinValue;

        /// <summary>
        /// -1 marks an unset computer id; ValidateFields refuses to save while it is zero or less.
        /// A ComputerVulnerability_Idn of -1 means the row has not been inserted yet.
        /// </summary>
        private Int32 _Computer_Idn = -1;
        [XmlIgnore]
        public Int32 ComputerVulnerability_Idn = -1;

        [XmlIgnore]
        public DateTime LastScanDate = DateTime.MinValue;

        [XmlIgnore]
        public int  PatchInstallSucceeded;
        [XmlIgnore]
        public string PatchInstallStatus;

        [XmlIgnore]
        public bool Alert;

        public VulScanResult()
        {
        }

        /// <summary>
        /// Takes the local DateTime.Now as the scan date.
        /// </summary>
        public VulScanResult(Int32 ComputerIdn, 
                             string vulID, 
                             string lang,
                             bool bDetected, 
                             string patch, 
                             Vulnerability.PatchDetectedEnum patchDetected )
            : this ( ComputerIdn, vulID, lang, bDetected, patch, patchDetected, DateTime.Now ) {}

        /// <summary>
        /// Patch goes through its trimming property.
        /// </summary>
        public VulScanResult(Int32 ComputerIdn, 
                             string vulID, 
                             string lang,
                             bool bDetected, 
                             string patch, 
                             Vulnerability.PatchDetectedEnum patchDetected,
                             DateTime lastScanDate)
        {
            Computer_Idn = ComputerIdn;
            Vul_ID       = vulID;
            Detected     = bDetected;
            Patch        = patch;
            PatchDetected = patchDetected;
            Lang         = lang;
            LastScanDate = lastScanDate;
        }

        public string Patch
        {
            get { return _patch; }
            set
            {
                if (value == null)
                    _patch = null;
                else
                    _patch = value.Trim();
            }
        }

        [XmlIgnore]
        public Int32 Computer_Idn
        {
            get { return _Computer_Idn; }
            set { _Computer_Idn = value; }
        }

        /// <summary>
        /// Joins the identifying fields with no separators, for example for logging.
        /// </summary>
        public override string ToString()
        {
            return Vul_ID + Reason + Expected + Found + Patch + Detected.ToString() + Computer_Idn.ToString() + ComputerVulnerability_Idn.ToString();
        }

        /// <summary>
        /// Maps the enum to the nullable integer column: PDUnknown and any unlisted value become
        /// NULL, PDNo becomes 0 and PDYes becomes 1. The setter turns NULL into PDUnknown and casts
        /// any other stored number straight to the enum.
        /// </summary>
        private Object PatchDetectedForDB
        {
            get
            {
                switch (PatchDetected)
                {
                    case Vulnerability.PatchDetectedEnum.PDUnknown:
                        return DBNull.Value;
                    case Vulnerability.PatchDetectedEnum.PDNo:
                        return 0;
                    case Vulnerability.PatchDetectedEnum.PDYes:
                        return 1;
                    default:
                        return DBNull.Value;
                }
            }
            set
            {
                if (value == DBNull.Value)
                    PatchDetected = Vulnerability.PatchDetectedEnum.PDUnknown;
                else
                    PatchDetected = (Vulnerability.PatchDetectedEnum)Convert.ToInt32(value);
            }
        }
        
        /// <summary>
        /// ArrayList.CopyTo into an int array throws unless every element is a boxed int, and that
        /// happens before the try in the overload below, so such an exception reaches the caller.
        /// </summary>
        public static bool Delete(ArrayList ids)
        {
            int[] intids = new int[ids.Count];
            ids.CopyTo(intids);
            return Delete(intids);
        }

        /// <summary>
        /// Deletes the given ComputerVulnerability rows on a fresh connection that the using block
        /// disposes; any exception is logged and reported as false.
        /// </summary>
        public static bool Delete(int[] ids)
        {
            try
            {
                using(CyviViaDatabase database = DB.GetFresh())
                {
                    database.ExecuteDelete("ComputerVulnerability", ids);
                }
            }
            catch(Exception e)
            {
                RollingLog.Log("VulScanResult.Delete failed: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With Vul_ID "V1", Lang "ENU" and Patch "Fix.exe" this gives "V1.ENU.Fix.exe"; unlike
        /// CVResult.Key it includes the language and keeps the patch's case.
        /// </summary>
        public string UniqueHashTableKey
        {
            get
            {
                return String.Format("{0}.{1}.{2}", Vul_ID, Lang, Patch);
            }
        }

        public string UniqueHashTableVulIDKey
        {
            get
            {
                return String.Format("{0}.{1}", Vul_ID, Lang);
            }
        }

        /// <summary>
        /// Treats null as equal to an empty string: (null, "") gives 0, (null, "a") gives -1 and
        /// ("a", null) gives 1. Two non-null strings use culture-sensitive CompareTo.
        /// </summary>
        public static int CompareStrings(string s1, string s2)
        {
            if (s1 == null)
            {
                if (s2 == null  ||  s2.Length == 0)
                    return 0;
                else
                    return -1;
            }
            else if (s2 == null)
            {
                if (s1 == null  ||  s1.Length == 0)
                    return 0;
                else
                    return 1;
            }
            else
                return s1.CompareTo(s2);
        }

        /// <summary>
        /// Acts as an equality test, not an ordering: a mismatch in Detected or PatchDetected
        /// returns -1 whichever side is which. Two undetected results count as equal even when
        /// their Reason, Expected or Found text differs.
        /// </summary>
        public int Compare(VulScanResult vsr)
        {
            if (vsr.Detected != this.Detected)
                return -1;
            if (vsr.PatchDetected != this.PatchDetected)
                return -1;

            if (! this.Detected)
                return 0;

            int c;
            c = CompareStrings(this.Reason, vsr.Reason);
            if (c != 0)
                return c;
            
            c = CompareStrings(this.Expected, vsr.Expected);
            if (c != 0)
                return c;

            c = CompareStrings(this.Found, vsr.Found);
            if (c != 0)
                return c;

            return 0;
        }

        /// <summary>
        /// Normalizes the instance in place before saving: null texts become "", texts are cut to
        /// 1000 characters, and a detected result without a date takes LastScanDate. These changes
        /// stay even when the id checks then fail and false is returned.
        /// </summary>
        private bool ValidateFields()
        {
            if (Reason == null)
            {
                Reason = "";
            }
            if (Reason.Length > 1000)
            {
                Reason = Reason.Substring(0, 1000);
            }

            if (Expected == null)
            {
                Expected = "";
            }
            if (Expected.Length > 1000)
            {
                Expected = Expected.Substring(0, 1000);
            }

            if (Found == null)
            {
                Found = "";
            }
            if (Found.Length > 1000)
            {
                Found = Found.Substring(0, 1000);
            }

            if (Detected && DateDetected == DateTime.MinValue)
                DateDetected = LastScanDate;

            if (Computer_Idn <= 0)
            {
                RollingLog.Log("VulScanResult.Save: Computer_Idn not set.  Failing.");
                return false;
            }

            if (Vul_ID == null || Vul_ID.Length == 0)
            {
                RollingLog.Log("VulScanResult.Save: Vul_ID not set.  Failing.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Saves this result and returns false on failed validation or any database error, which is
        /// logged. OLE DB parameters are positional, so they are added in the order of the ?
        /// placeholders. The three key columns come first only on insert, and the row id goes last
        /// only on update, to fit its WHERE.
        /// </summary>
        public bool Save(CyviViaDatabase database)
        {
            if (!ValidateFields())
                return false;

            try
            {
                ArrayList parms = new ArrayList();
                if( ComputerVulnerability_Idn == -1 )
                {
                    OleDbParameter parm = new OleDbParameter("Computer_Idn", OleDbType.Integer);
                    parm.Value = Computer_Idn;
                    parms.Add(parm);

                    parm = new OleDbParameter("Vul_ID", OleDbType.VarWChar);
                    parm.Value = Vul_ID;
                    parms.Add(parm);

                    parm = new OleDbParameter("Lang", OleDbType.Char);
                    parm.Value = Lang;
                    parms.Add(parm);
                }

                OleDbParameter parmDetected = new OleDbParameter("Detected", OleDbType.Integer);
                parmDetected.Value = Detected;
                parms.Add(parmDetected);

                OleDbParameter parmReason = new OleDbParameter("Reason", OleDbType.VarWChar);
                parmReason.Value = Reason;
                parms.Add(parmReason);

                OleDbParameter parmExpected = new OleDbParameter("Expected", OleDbType.VarWChar);
                parmExpected.Value = Expected;
                parms.Add(parmExpected);

                OleDbParameter parmFound = new OleDbParameter("Found", OleDbType.VarWChar);
                parmFound.Value = Found;
                parms.Add(parmFound);

                OleDbParameter parmPatch = new OleDbParameter("Patch", OleDbType.VarWChar);
                parmPatch.Value = Patch;
                parms.Add(parmPatch);

                OleDbParameter parmDateDetected = new OleDbParameter("DateDetected", OleDbType.DBTimeStamp);
                // Unset dates go to the database as NULL rather than as DateTime.MinValue.
                parmDateDetected.Value = DateDetected == DateTime.MinValue ? DBNull.Value : (Object)DateDetected;
                parms.Add(parmDateDetected);

                OleDbParameter parmPatchInstallSucceeded = new OleDbParameter("PatchInstallSucceeded", OleDbType.Integer);
                parmPatchInstallSucceeded.Value = PatchInstallSucceeded;
                parms.Add(parmPatchInstallSucceeded);

                OleDbParameter parmPatchDetected = new OleDbParameter("PatchDetected", OleDbType.Integer);
                parmPatchDetected.Value = PatchDetectedForDB;
                parms.Add(parmPatchDetected);

                OleDbParameter parmLastScanDate = new OleDbParameter("LastScanDate", OleDbType.DBTimeStamp);
                parmLastScanDate.Value = LastScanDate == DateTime.MinValue ? DBNull.Value : (Object)LastScanDate;;
                parms.Add(parmLastScanDate);

                OleDbParameter parmPatchInstallStatus = new OleDbParameter("PatchInstallStatus", OleDbType.VarWChar);
                parmPatchInstallStatus.Value = PatchInstallStatus;
                parms.Add(parmPatchInstallStatus);

                OleDbParameter parmPatchInstallDate = new OleDbParameter("PatchInstallDate", OleDbType.DBTimeStamp);
                parmPatchInstallDate.Value = PatchInstallDate == DateTime.MinValue ? DBNull.Value : (Object)PatchInstallDate;
                parms.Add(parmPatchInstallDate);

                if( ComputerVulnerability_Idn == -1 )
                {
                    // Fourteen columns and fourteen placeholders, listed in the same order the
                    // parameters were added above.
                    database.ExecuteNonQuery("INSERT into ComputerVulnerability (Computer_Idn, Vul_ID, Lang, Detected, Reason, Expected, Found, Patch, DateDetected, PatchInstallSucceeded, PatchDetected, LastScanDate, PatchInstallStatus,PatchInstallDate) values (?, ?, ?, ?, ?, ?, ?, ?,?, ?, ?,?, ?,?)", 30, parms);

                    // Storing the new identity makes the next Save on this instance take the
                    // UPDATE path instead of inserting again.
                    ComputerVulnerability_Idn = database.GetIdentity("ComputerVulnerability");
                }
                else
                {
                    // Added after the eleven SET values to fill the final WHERE placeholder.
                    OleDbParameter parvulnDetected = new OleDbParameter("ComputerVulnerability_Idn", OleDbType.Integer);
                    parvulnDetected.Value = ComputerVulnerability_Idn;
                    parms.Add(parvulnDetected);
                    
                    database.ExecuteNonQuery(@"UPDATE ComputerVulnerability set 
                                                                Detected = ?, Reason = ?, Expected = ?, Found = ?, Patch = ?, DateDetected = ?,
                                                                PatchInstallSucceeded = ?, PatchDetected = ?, LastScanDate = ?, PatchInstallStatus = ?, PatchInstallDate = ?
                                                                WHERE ComputerVulnerability_Idn = ?",30, parms);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("VulScanResult.Save {0} {1} failed: {2}", Vul_ID, Lang, e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the " (nolock)" table hint for non-Oracle databases and an empty string for
        /// Oracle, which has no such hint.
        /// </summary>
        private static string NoLockString(CyviViaDatabase db)
        {
            if (db.IsOracle)
                return "";
            else
                return " (nolock)";
        }

        /// <summary>
        /// Stamps currentTime into the Computer column for one scan category, chosen by type. Types
        /// of 9 or more, except 98, write nothing. Exceptions are logged in full and never rethrown
        /// to the caller.
        /// </summary>
        public static void UpdateLastScanDateForComputer(CyviViaDatabase database,
                                                    Int32 computer_idn,
                                                    int type,
                                                    DateTime currentTime)
        {
            try
            {
                string columnName = "";

                ArrayList parms = new ArrayList();
                if (type < 9 || type == 98)
                {
                    switch (type)
                    {
                        case (int)Vulnerability.VulnerabilityType.Vulnerability:
                            columnName = "VALastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Configuration:
                            columnName = "SecurityLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Custom:
                            columnName = "UserDefinedLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Spyware:
                            columnName = "SpywareLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Update:
                            columnName = "UpdateLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Blocker:
                            columnName = "BlockedLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Software:
                            columnName = "PatchSWLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Drivers:
                            columnName = "PatchDriversLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.AV:
                            columnName = "PatchAVLastScanDate";
                            break;
                        case (int)Vulnerability.VulnerabilityType.Compliance:
                            columnName = "ComplianceLastScanDate";
                            break;
                    }
                    // Writes one column of the Computer row whose id is computer_idn.
                    database.ExecuteUpdateP("Computer",
                                            new string[] { columnName },
                                            new object[] { currentTime },
                                            computer_idn);
                }
                
            }
            catch (Exception e)
            {
                RollingLog.Log("UpdateLastScanDate failed: " + e.ToString());
            }
            
        }

        /// <summary>
        /// Loads every row for one computer on a fresh connection; rows that Fill cannot read are
        /// left out without any log entry.
        /// </summary>
        public static List<VulScanResult> Find(Int32 computerIdn)
        {
            using(CyviViaDatabase database = DB.GetFresh())
            {
                DataTable dt = database.ExecuteDataTableP("Select * from ComputerVulnerability WHERE Computer_Idn = ?", new object[] { computerIdn });
                List<VulScanResult> results = new List<VulScanResult>();
                foreach (DataRow dr in dt.Rows)
                {
                    VulScanResult res = new VulScanResult();
                    if (res.Fill(dr))
                    {
                        results.Add(res);
                    }
                }
                return results;
            }
        }
        
        /// <summary>
        /// The arguments are passed in the order of the placeholders (Vul_ID, computer, language,
        /// patch); if Fill cannot read the returned row, null is returned instead of a half-filled
        /// object.
        /// </summary>
        public static VulScanResult Find(Int32 nComputer_Idn, string vul_id, string patch, string lang)
        {
            VulScanResult vsr = new VulScanResult();

            using(CyviViaDatabase database = DB.GetFresh())
            {
                DataRow row = database.ExecuteRowP("Select * from ComputerVulnerability WHERE Vul_ID = ? AND Computer_Idn = ? AND Lang = ? AND Patch = ?", new object[] { vul_id, nComputer_Idn, lang, patch });
                if( ! vsr.Fill(row) )
                    return null;
            }

            return vsr;
        }

        /// <summary>
        /// Reads one ComputerVulnerability row into this instance and returns false on any
        /// conversion or missing-column exception. Fields set before the failure keep their new
        /// values. NULL dates become DateTime.MinValue, the reverse of Save.
        /// </summary>
        public bool Fill(DataRow row)
        {
            try
            {
                Computer_Idn = Convert.ToInt32(row["Computer_Idn"]);
                ComputerVulnerability_Idn = Convert.ToInt32(row["ComputerVulnerability_Idn"]);
                Vul_ID = GlobalBiz.GetOptionalRowStringValue(row, "Vul_ID");

                Reason = GlobalBiz.GetOptionalRowStringValue(row, "Reason");
                Expected = GlobalBiz.GetOptionalRowStringValue(row, "Expected");
                Found = GlobalBiz.GetOptionalRowStringValue(row, "Found");
                this.Patch = GlobalBiz.GetOptionalRowStringValue(row, "Patch");
                // Lang is trimmed because Save writes it as a fixed-width Char column, which can
                // come back padded with spaces.
                Lang = row["Lang"].ToString().Trim();
                Detected = Convert.ToBoolean(row["Detected"]);
                PatchDetectedForDB = row["PatchDetected"];
                if (row["DateDetected"] != DBNull.Value)
                {
                    DateDetected = Convert.ToDateTime(row["DateDetected"]);
                }
                else
                {
                    DateDetected = DateTime.MinValue;
                }

                if (row["LastScanDate"] != DBNull.Value)
                {
                    LastScanDate = Convert.ToDateTime(row["LastScanDate"]);
                }
                else
                {
                    LastScanDate = DateTime.MinValue;
                }

                PatchInstallSucceeded = Convert.ToInt32(row["PatchInstallSucceeded"]);
                PatchInstallStatus = GlobalBiz.GetOptionalRowStringValue(row, "PatchInstallStatus");
                if (row["PatchInstallDate"] != DBNull.Value)
                {
                    PatchInstallDate = Convert.ToDateTime(row["PatchInstallDate"]);
                }
                else
                {
                    PatchInstallDate = DateTime.MinValue;
                }

            }
            catch (Exception)
            {
                return false ;
            }
            return true;

        }

        /// <summary>
        /// Returns a localized "no data" text when the computer has no CVResults, the last scan
        /// date in current-culture format when it has some, and an empty string after logging if
        /// the lookup throws.
        /// </summary>
        public static string GetLastScanDate(Int32 computer_idn)
        {
            string sNoDataPresent = PatchResources.GetString("VulScanResult.LastScan.NoDataPresent");
            try
            {
                CVResults cvres = CVResults.Find(computer_idn);
                if (cvres == null)
                    return sNoDataPresent;

                return cvres.LastScanDate.ToString();
            }
            catch (Exception e)
            {
                RollingLog.Log("GetLastScanDate failed " + e.Message);
            }

            return "";
        }

        /// <summary>
        /// Builds a comma-separated list for an SQL IN clause: [1, 2, 3] gives "1,2,3" and an empty
        /// list gives "". An element that is not a boxed int throws InvalidCastException.
        /// </summary>
        private static string MakeInClauseWithInts(ArrayList ints)
        {
            string str = "";
            foreach (int i in ints)
            {
                str += String.Format("{0},", i);
            }

            return str.Trim(',');
        }
    } 

    /// <summary>
    /// Builds a report with one row per pair of core server and top vulnerability. Each row holds
    /// how many computers were scanned for it, found vulnerable and found patched.
    /// </summary>
    internal class Top15Vulids
    {
        private DataTable _result;
        /// <summary>
        /// Maps "corename.vulid" to its DataRow so that counts are updated in place without
        /// searching the table.
        /// </summary>
        private Hashtable _rowFinder = new Hashtable();
        private CyviViaDatabase _db;
        private MetaSystemsHelper _helper;
        
        private ArrayList _top15VulIds;
        /// <summary>
        /// The default of 15 is replaced by every constructor, so the list length is whatever the
        /// caller passes.
        /// </summary>
        private int _totalcount = 15;

public Top15Vulids(CyviViaDatabase database, int totalcount)
            : this (database, totalcount, new MetaSystemsHelper(database)) {}

        public Top15Vulids(CyviViaDatabase database, int totalcount, MetaSystemsHelper helper)
        {
            _db = database;
            _helper = helper;
            _totalcount = totalcount;
        }

        /// <summary>
        /// Computed once and cached: vulnerabilities with Severity below 3 are ranked by total
        /// Detected, highest first, with ties ordered by vul_id, and the first _totalcount are
        /// kept. The count check comes after each Add, so a _totalcount of zero or less still keeps
        /// one id.
        /// </summary>
        public ArrayList Top15VulIds
        {
            get
            {
                if (_top15VulIds == null)
                {
                    _top15VulIds = new ArrayList();
                    string sql = "select sum(v.Detected) as c , v.vul_id from vulnerability v WHERE v.Severity < 3 group by v.Vul_ID order by c desc, v.vul_id";
                    DataTable dt = _db.ExecuteDataTable(sql);
                    int i = 0;
                    foreach (DataRow row in dt.Rows)
                    {
                        _top15VulIds.Add(row["vul_id"].ToString().Trim());

                        i++;
                        if (i >= _totalcount)
                        {
                            break;
                        }
                    }
                }
                return _top15VulIds;
            }
        }


        /// <summary>
        /// Creates a zero-filled row for every core name crossed with every top vulnerability, for
        /// example 2 cores and 15 ids give 30 rows. Each call builds a new table and overwrites the
        /// _rowFinder entries for the pairs it creates.
        /// </summary>
        internal DataTable CreateResultTable()
        {
            _result = new DataTable();
            _result.Columns.Add(new DataColumn("coreserver", typeof(string)));
            _result.Columns.Add(new DataColumn("vul_id", typeof(string)));
            _result.Columns.Add(new DataColumn("ScannedCount", typeof(int)));
            _result.Columns.Add(new DataColumn("DetectedCount", typeof(int)));
            _result.Columns.Add(new DataColumn("PatchedCount", typeof(int)));

            foreach (string corename in _helper.GetCoreNames())
            {
                foreach (string vulid in Top15VulIds)
                {
                    _result.Rows.Add(CreateRow(_result, corename, vulid));
                }
            }
            return _result;
        }


        private DataRow CreateRow(DataTable t, string corename, string vulid)
        {
            DataRow row = t.NewRow();
            row["coreserver"] = corename;
            row["vul_id"] = vulid;
            row["ScannedCount"] = 0;
            row["DetectedCount"] = 0;
            row["PatchedCount"] = 0;
            // The key format must match the one IncrementCount builds, or every lookup there
            // fails.
            _rowFinder[corename + "." + vulid] = row;
            return row; 
        }

        /// <summary>
        /// Throws when the pair has no row, for example for a computer whose core name is not among
        /// GetCoreNames. ScannedCount always rises, and the other two counts rise only for their
        /// flag.
        /// </summary>
        private void IncrementCount(string corename, string vulid, bool detected, bool patchDetected)
        {
            DataRow row = (DataRow)_rowFinder[corename + "." + vulid];
            if (row == null)
            {
                throw new Exception(String.Format("Unable to find row for core {0}, vulid {1}", corename, vulid));
            }

            if (detected)
            {
                row["DetectedCount"] = Convert.ToInt32(row["DetectedCount"]) + 1;
            }
            if (patchDetected)
            {
                row["PatchedCount"] = Convert.ToInt32(row["PatchedCount"]) + 1;
            }
            
            row["ScannedCount"] = Convert.ToInt32(row["ScannedCount"]) + 1;
        }

        /// <summary>
        /// Builds the empty table first so that every pair has a row, then adds one count per
        /// computer and top vulnerability for which GetScanInfo reports scan data. Pairs with no
        /// data keep their zeros.
        /// </summary>
        public DataTable GetResultsAsTable()
        {
            DataTable dt = CreateResultTable();
            List<int> ids = CVResults.GetAllComputerIdnsFromCVResults();

            foreach (int idn in ids)
            {
                // Computers that have no CVResults add nothing to any count.
                CVResults cvresults = CVResults.Find(idn);
                if (cvresults == null)
                    continue;

                // look for core server
                string corename = _helper.GetCorenameFromComputerIdn((uint)idn);

                foreach (string vulid in Top15VulIds)
                {
                    bool detected = false;
                    bool patchDetected = false;
                    if (cvresults.GetScanInfo(vulid, out detected, out patchDetected))
                    {
                        IncrementCount(corename, vulid, detected, patchDetected);
                    }
                }
            }

            return dt;
        }
    }

}
