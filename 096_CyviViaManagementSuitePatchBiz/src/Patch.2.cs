/*
 * Holds one vulnerability definition, optionally joined with one computer's scan result, and turns
 * its coded fields into localized display text. A database row goes to Fill, which copies the
 * definition columns, trend counters and superseded-patch counts. When a CVResult is also
 * supplied, Fill copies that computer's detection, patch and install fields. The constructors
 * always run Pre_Initialize, then Fill, then Initialize, which copies Vul_ID into Text. Most
 * AsString members and static helpers map enum or integer codes to PatchResources keys, and the
 * FromString helpers map localized text back by comparing upper-cased strings.
 * RemoveScanStatusForComputers deletes each computer's detected records and scan results and nulls
 * the matching last-scan columns on COMPUTER.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml.Serialization;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Reporting;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public partial class Vulnerability
    {
        // LDDB info fields.
        public int ID = -1;
        /// <summary>
        /// Text doubles as the Name property and is overwritten with Vul_ID by Initialize at the
        /// end of every constructor, so any value assigned before construction finishes is lost.
        /// </summary>
        public string Text;                     // For LD Notifier
        public string Hash;
        public string ApprovedHash;
        /// <summary>
        /// Read with RowHelper.GetBool in Fill and shown through ComplianceAsString as the
        /// localized yes or no text.
        /// </summary>
        public bool Compliance;
        public bool Alert;
        public bool HasCustomVars;

        // //Used to store the actual revision number to avoid confusion when exporting
        //this is actually the last 16 bits of the revision number.
        //the first 16 bits are the revision count.  
        private ushort _exportableRevisionLowWord;

        // Repair info fields.
        public string Vul_ID;
        public string CVE_ID;
        public string CVSS;
        /// <summary>
        /// Kept as text, not a DateTime: Fill stores the CVResult's detection date formatted with
        /// ToString, or an empty string when that date does not pass the cutoff Fill checks.
        /// </summary>
        public string DateDetected;
        protected string _title;
        /// <summary>
        /// When the Type column holds DBNull, Fill sets Custom if Vendor is exactly "custom" and
        /// otherwise casts 0 to this enum.
        /// </summary>
        public VulnerabilityType Type;          //codes are named similar to the Title table.
        public string LastSavedBy;
        public string SourceCore;
        public string Notes;
        public string Vendor;
        /// <summary>
        /// Supplies the high 16 bits of ExportableRevision; Fill reads it before Revision.
        /// </summary>
        public int CyviviaRevision;

        /// <summary>
        /// Stays Unassigned unless the row has a Status column, whose integer is cast straight to
        /// Statuses.
        /// </summary>
        public Statuses Status = Statuses.Unassigned;

		public SyncEnabledEnum SyncEnabled;

        //patch info fields.
        public string AutoFixText { get { return CanRunSilent == CanRunSilentEnum.NoPatchesExist ? PatchResources.GetString("ColumnValue.NotApplicable") : Vulnerability.AutoFixAsString(AutoFix); } }
        /// <summary>
        /// Read from the "AutoFix" column; AutoFixText shows it as enabled or disabled text, except
        /// when CanRunSilent is NoPatchesExist, where it shows not applicable instead.
        /// </summary>
        public bool AutoFix;

        // Runtime info fields.
        public string FileName 
        { 
            // Returns the Path of the first file XML of the first associated patch, or an empty
            // string when there are no patches or that patch has no file XMLs. Every read calls
            // GetAssociatedPatches again, so nothing is cached here.
            get 
            { 
                ArrayList patches = GetAssociatedPatches(); 
                if (patches != null && patches.Count > 0) 
                { 
                    ArrayList fileXMLs = ((Patch)patches[0]).AssociatedFileXMLs;
                    if (fileXMLs.Count > 0)
                    {
                        VA_FileXML fileXML = (VA_FileXML)fileXMLs[0]; 
                        return fileXML.Path;
                    }
                } 
                return string.Empty; 
            } 
        }
        public string PatchFileName;            //filename used to run this patch, including path
        public DateTime PatchInstallDate;		// date patch was installed
        /// <summary>
        /// The code GetActionCodeAsString turns into text; codes 0 to 5 have fixed keys, others get
        /// a key built from the number.
        /// </summary>
        public int PatchInstallSucceeded;		//determines how to report the PatchInstallStatus
        /// <summary>
        /// Set only when Fill receives a CVResult.
        /// </summary>
        public bool bDetected;				//indicates whether previous scan detected this vulnerability
        /// <summary>
        /// Starts as the construction time, but Fill resets it to DateTime.MinValue and replaces it
        /// only when a PublishDate column holds a value that converts.
        /// </summary>
        public DateTime PublishDate = System.DateTime.Now;
        public DateTime LastScanDate = DateTime.MinValue;
        /// <summary>
        /// Fill compares this with PatchRequired by exact string equality and clears bFixable when
        /// they differ.
        /// </summary>
        public string UniqueFilename;           //this the patchrequired field as stored in the db not extended with path information
        public bool Uninstallable;              //denotes whether the patch found can be uninstalled.

        public string Description = "";
        public string Summary = "";
        public string Lang = "ENU";		// Language, such as [ENU, ESN].
        /// <summary>
        /// Severity returns this code's localized text and SeverityCode exposes the raw integer;
        /// Fill may replace it from "Severity" and then from "EcoraSeverity".
        /// </summary>
        private int _severity = (int)SeverityEnum.SeverityUnknown;           //codes are named similar to the Title table.
        public string Severity { get { return SeverityAsString(this._severity); } }
        public int SeverityCode { get { return _severity; } set { _severity = value; } }

        /// <summary>
        /// Its counters come from the Detected, Scanned, NotScannedCount, Repaired and
        /// RepairFailures columns, each defaulting to 0; DetectedAsString tests Detected against
        /// zero.
        /// </summary>
        public PatchTrend PatchTrendInfo = new PatchTrend();
        public string MoreInfoURL = "";
        public string FAQURL = "";
        /// <summary>
        /// While this is null or empty, ActionCodeAsString returns an empty string whatever
        /// PatchInstallSucceeded holds.
        /// </summary>
        public string PatchInstallStatus = "";	// the as serialized status of the scanning and installs of patches for this vulnerability and a particular computer
        public DateTime LastSerialized = DateTime.MinValue;
        /// <summary>
        /// The DataRow constructors set this before Fill runs; the one-argument overload passes -1.
        /// </summary>
        public int Computer_Idn = -1;			//indicates the record that should be retrieved from the Computer table.  If <= 0 then 
														// the computer does not yet exist in the database.

        public List<int> ComputerIDsWithPatchInstalled;           //list of computerIDns with a patch installed
        public List<int> AffectedComputerIDs;           //list of computerIDs effected by this patch or vulnerability
        /// <summary>
        /// Fill defaults this to NoPatchesExist when the column is missing, which also makes
        /// AutoFixText show not applicable.
        /// </summary>
        public CanRunSilentEnum CanRunSilent;
        public FixableStatus Fixable;
        /// <summary>
        /// Fill only ever sets this to false, from Fixable or from a filename mismatch, so once
        /// cleared it stays false if the same instance is filled again.
        /// </summary>
        public bool bFixable = true;
        public string Reason = "";
        /// <summary>
        /// Fill takes this from the CVResult's Patch. A leading "*" marks a patch that needs no
        /// download, which PatchRequiredBlankForNoDownload strips and PatchRequiredIsLocalAsString
        /// reports as not applicable.
        /// </summary>
        public string PatchRequired = "";
        /// <summary>
        /// RequiresRebootAsString builds its resource key from the enum name, for example
        /// "RequiresReboot.RUnknown" for this default.
        /// </summary>
        public RebootEnum Reboot = RebootEnum.RUnknown;
        public string Expected = "";
        public string Found = "";
        /// <summary>
        /// Copied from the CVResult in Fill; PatchDetectedAsString maps any value other than PDNo,
        /// PDUnknown and PDYes to the unknown text.
        /// </summary>
        public PatchDetectedEnum PatchDetected = PatchDetectedEnum.PDUnknown;		// the PatchInstalled.Status value

        //used for superceded patches
        protected string _supercededByVulID;
        /// <summary>
        /// Fill reads the backing field from the row's "SupercededByVulID" column, and only when a
        /// CVResult is passed.
        /// </summary>
        public string SupercededByVulID { get { return _supercededByVulID; } set { _supercededByVulID = value; } }
        /// <summary>
        /// Stays None unless the row has a SupercededState column.
        /// </summary>
        internal SupercededState _supercededState = SupercededState.None;
        /// <summary>
        /// indicates how many patches are the replaced patch for this vulnerability
        /// </summary>
        internal int _numReplaced = 0;
        /// <summary>
        /// indicates how many patches are NOT replaced patches for this vulnerability
        /// </summary>
        internal int _numEnabledPatches = 0;
        /// <summary>
        /// indicates how many patches are replaced patches for this vulnerability
        /// </summary>
        internal int _numDisabledPatches = 0;
        //Used to keep track of whether we have a reboot patch
        //When we load this vulnerability, we will create this variable.  It indicates whether or not we
        //have a reboot patch.  -1 indicates we don't know.
        internal int _numRebootPatches = -1;

        /// <summary>
        /// Fill writes this through Category: it resets it to an empty string, then uses the
        /// trimmed Category column when present and not DBNull.
        /// </summary>
        private string _category;

        /// <summary>
        /// Alias of Text, so writing Name changes Text and the reverse.
        /// </summary>
        public string Name
        {
            get { return Text; }
            set { Text = value; }
        }

        public bool CanDelete
        {
            get
            {
                // Returns true for every instance, and IsCustom returns this same value.
                return true;
            }
        }

        public bool IsCustom
        {
            get
            {
                return CanDelete;
            }
        }

        public string ComplianceAsString 
        {
            get
            {
                return Compliance ? PatchResources.GetString("Patch.Yes") : PatchResources.GetString("Patch.No");  
            }
        }

        public string StatusAsString
        {
            get
            {
                return GetStatusAsString(Status);
            }
        }

        /// <summary>
        /// Disabled maps to the "Excluded" key and Enabled to the "Included" key; any other
        /// Statuses value gives an empty string, not a resource lookup.
        /// </summary>
        public static string GetStatusAsString(Statuses status)
        {
            switch (status)
            {
                case Statuses.Disabled: return PatchResources.GetString("VulnerabilityStatus.Excluded");
                case Statuses.Enabled: return PatchResources.GetString("VulnerabilityStatus.Included");
                case Statuses.Unassigned: return PatchResources.GetString("VulnerabilityStatus.Unassigned");
                default: return "";
            }
        }

        public string PublishDateNoTime
        {
            get
            {
                //don't show the published date for spyware as we decided using it was not accurate enough
                //just happened that the old patch logic filled it in with the lastserializeddate.
                if (this.Type == Vulnerability.VulnerabilityType.Spyware)
                    return "";
                // DateTime.MinValue, which Fill leaves when the column is missing, null or does
                // not convert, shows as blank; any other date shows as the current culture's short
                // date.
                return PublishDate.Date == DateTime.MinValue.Date ? "" : PublishDate.ToShortDateString();
            }
        }
        /// <summary>
        /// Sort key with the time removed; unlike PublishDateNoTime it is not blanked for spyware.
        /// </summary>
        public DateTime PublishDateNoTimeSort { get { return this.PublishDate.Date; } }
        public string Title
        {
            get { return this._title; }
            // CR and LF are each replaced by one space, so "a\r\nb" becomes "a  b" with two
            // spaces; null is kept as null rather than turned into an empty string.
            set
            {
                if (value == null)
                    this._title = null;
                else
                    this._title = value.Replace("\r", " ").Replace("\n", " ");
            }
        }
        public string Guid							// Combination of Lang and Vul_ID.
        {
            // Joined with an underscore, so Lang "ENU" and Vul_ID "MS-1" give "ENU_MS-1". The
            // empty setter discards any assigned value, so Guid always follows these two fields.
            get { return string.Format("{0}_{1}", Lang, Vul_ID); }	// GUID used by repair. 
            set { }
        }

        /// <summary>
        /// This gets the named type string for the vulnerability type passed in
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetTypeAsString(VulnerabilityType type)
        {
            // Builds the key from the enum name, so Spyware gives "VulnerabilityType.Spyware";
            // GetVulnerabilityTypeAsString uses VulnerabilityGroup keys instead.
            return PatchResources.GetString("VulnerabilityType." + type.ToString());
        }

        public string TypeAsString { get { return GetTypeAsString(this.Type); } }



        /// <summary>
        /// Matches fixed English names after upper-casing, so "critical" gives SeverityCritical.
        /// Unmatched text, including "Unknown", gives SeverityNA, never SeverityUnknown. A null
        /// argument throws on ToUpper. Fill uses this for the "EcoraSeverity" column.
        /// </summary>
        public static int SeverityToSeverityCode(string severity)
        {
            switch (severity.ToUpper())
            {
                case "SERVICE PACK":
                    return (int)SeverityEnum.SeverityServicePack;
                case "CRITICAL":
                    return (int)SeverityEnum.SeverityCritical;
                case "HIGH":
                    return (int)SeverityEnum.SeverityHigh;
                case "MEDIUM":
                    return (int)SeverityEnum.SeverityMedium;
                case "LOW":
                    return (int)SeverityEnum.SeverityLow;
                case "NA":
                    return (int)SeverityEnum.SeverityNA;
                default:
                    return (int)SeverityEnum.SeverityNA;
            }
        }

        public static SeverityEnum SeverityEnumFromString(string severity)
        {
            severity = severity.ToUpper();
            // Unlike SeverityToSeverityCode, this compares against the localized PatchResources
            // names, with both sides upper-cased, so the input must be in the current resource
            // language. The "Any" text maps to NumSeverities, and text matching none throws.
            if (severity.Equals(PatchResources.GetString("PatchSeverity.ServicePack").ToUpper()))
                return SeverityEnum.SeverityServicePack;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.Critical").ToUpper()))
                return SeverityEnum.SeverityCritical;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.High").ToUpper()))
                return SeverityEnum.SeverityHigh;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.Medium").ToUpper()))
                return SeverityEnum.SeverityMedium;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.Low").ToUpper()))
                return SeverityEnum.SeverityLow;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.NA").ToUpper()))
                return SeverityEnum.SeverityNA;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.Unknown").ToUpper()))
                return SeverityEnum.SeverityUnknown;
            else if (severity.Equals(PatchResources.GetString("PatchSeverity.Any").ToUpper()))
                return SeverityEnum.NumSeverities;  //the count is greater than any valid severity.
            else
                throw new Exception("Invalid Argument");
        }

        /// <summary>
        /// Casts to int and uses the integer overload, so both overloads return the same text.
        /// </summary>
        public static string SeverityAsString(SeverityEnum severity)
        {
            return SeverityAsString((int)severity);
        }

        /// <summary>
        /// This is used to turn the integer severity into a string.  This function has to
        /// be used in places where we don't have the entire vulnerability instance.
        /// </summary>
        /// <param name="severity"></param>
        /// <returns></returns>
        public static string SeverityAsString(int severity)
        {
            // NumSeverities gives the "Any" text, matching what SeverityEnumFromString accepts;
            // any integer outside the listed enum values gives the unknown text.
            switch (severity)
            {
                case (int)SeverityEnum.SeverityServicePack: return PatchResources.GetString("PatchSeverity.ServicePack");
                case (int)SeverityEnum.SeverityCritical: return PatchResources.GetString("PatchSeverity.Critical");
                case (int)SeverityEnum.SeverityHigh: return PatchResources.GetString("PatchSeverity.High");
                case (int)SeverityEnum.SeverityMedium: return PatchResources.GetString("PatchSeverity.Medium");
                case (int)SeverityEnum.SeverityLow: return PatchResources.GetString("PatchSeverity.Low");
                case (int)SeverityEnum.SeverityNA: return PatchResources.GetString("PatchSeverity.NA");
                case (int)SeverityEnum.SeverityUnknown: return PatchResources.GetString("PatchSeverity.Unknown");
                case (int)SeverityEnum.NumSeverities: return PatchResources.GetString("PatchSeverity.Any");
                default: return PatchResources.GetString("PatchSeverity.Unknown");
            }
        }



        #region StatusInfo

        /// <summary>
        /// Works on raw integers and compares type with Blocker's integer value. For example,
        /// status 1 with the Blocker type gives "Vulnerability.Block", and with any other type
        /// "Vulnerability.Included". Status 4 is the filter's all-items entry, and values above 4
        /// or below 0 give an empty string.
        /// </summary>
        public static string StatusIntAsString(int status, int type)
        {
            int iBlocker;
            string sStatus;
            try
            {
                // Any exception in this block is caught, logged and turned into an empty string.
                iBlocker = Convert.ToInt32(Vulnerability.VulnerabilityType.Blocker);
                switch (status)
                {
                    case 0: sStatus = (type == iBlocker) ? PatchResources.GetString("Vulnerability.DontBlock") : PatchResources.GetString("Vulnerability.Excluded"); break;
                    case 1: sStatus = (type == iBlocker) ? PatchResources.GetString("Vulnerability.Block") : PatchResources.GetString("Vulnerability.Included"); break;
                    case 2: sStatus = PatchResources.GetString("Vulnerability.Unassigned"); break;
                    case 3: sStatus = PatchResources.GetString("Vulnerability.Detected"); break;
                    case 4: sStatus = PatchResources.GetString("Vulnerability.AllItems"); break; // Used for the filter.
                    default: sStatus = String.Empty; break;
                }
                return sStatus;
            }
            catch
            {
                RollingLog.Log("StatusIntAsString Exception: Failed to convert Blocker type");
                return String.Empty;
            }
        }
        #endregion

        public int ExportableRevision
        {
            get
            {
                // CyviviaRevision fills the high 16 bits and the stored low word the rest:
                // CyviviaRevision 3 with low word 5 gives 3 * 65536 + 5 = 196613.
                return ((int)CyviviaRevision << 16) + (int)_exportableRevisionLowWord;
            }
            set
            {
                // Only the low 16 bits are kept; the high half always comes from CyviviaRevision.
                // For example, with CyviviaRevision 3, setting 0x00050007 stores 7 and reads back
                // as 0x00030007.
                _exportableRevisionLowWord = (ushort)((value) & 0xFFFF);
            }
        }
       
        public string SyncEnabledAsString
        {
            get { return CyviVia.ManagementSuite.Data.Exportable.GetSyncEnabledAsString(SyncEnabled); }
        }

        #region patchInstallInfo
        public string DetectedAsString
        {
            get
            {
                // Yes when at least one computer is counted as detected in the trend data.
                return this.PatchTrendInfo.Detected > 0 ? PatchResources.GetString("Patch.Yes") : PatchResources.GetString("Patch.No"); 
            }
        }

        //Patch Install Info
        public string PatchInstallDateAsString
        {
            // DateTime.MinValue is shown as blank; any other value as full date and time in the
            // current culture.
            get { return PatchInstallDate == DateTime.MinValue ? "" : PatchInstallDate.ToString(); }
        }
        public string ActionCodeAsString
        {
            // Checks PatchInstallStatus first, so a code left in PatchInstallSucceeded is not
            // shown when no install status was stored.
            get { return this.PatchInstallStatus == null || this.PatchInstallStatus.Length == 0 ? "" : GetActionCodeAsString(this.PatchInstallSucceeded); }
        }
        /// <summary>
        /// This function is used to retrieve the code and return the meaning of that value
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetActionCodeAsString(int code)
        {
            switch (code)
            {
                case 0: return PatchResources.GetString("PatchAction.InstallDownloadFailed");
                case 1: return PatchResources.GetString("PatchAction.InstallFailed");
                case 2: return PatchResources.GetString("PatchAction.Install");
                case 3: return PatchResources.GetString("PatchAction.UninstallDownloadFailed");
                case 4: return PatchResources.GetString("PatchAction.UninstallFailed");
                case 5: return PatchResources.GetString("PatchAction.Uninstall");
            
                // Codes without a case build the key from the number, so 9 looks up
                // "PatchAction.9".
                default: return PatchResources.GetString("PatchAction." + code.ToString());
            }
        }
        #endregion

        /// <summary>
        /// This function returns the string that corresponds to the Vulnerability.AutoFix bool passed in.
        /// </summary>
        /// <param name="autoFix"></param>
        /// <returns></returns>
        public static string AutoFixAsString(bool autoFix)
        {
            return autoFix ? PatchResources.GetString("Patch.AutoFixEnabled") : PatchResources.GetString("Patch.AutoFixDisabled");
        }

        /// <summary>
        /// This function produces the key that is used for storing and retrieving
        /// the ComputerVulnerability info from the ComputerVulneraibility hashtables
        /// </summary>
        /// <param name="vulid"></param>
        /// <param name="patchRequired"></param>
        /// <returns></returns>
        public static string GetComputerVulnerabilityKey(string vulid, string patchRequired)
        {
            // Only patchRequired is lower-cased: "MS-1" with "Fix.EXE" gives "MS-1.fix.exe", while
            // vulid keeps its case. A null patchRequired throws on ToLower.
            return string.Format("{0}.{1}", vulid, patchRequired.ToLower());
        }
        /// <summary>
        /// Built from Vul_ID and PatchRequired through the static helper, so it throws whenever
        /// PatchRequired is null.
        /// </summary>
        private string computerVulnerabilityKey { get { return Vulnerability.GetComputerVulnerabilityKey(this.Vul_ID, this.PatchRequired); } } //the key used to check if the found vulnerability has a matching computervulnerability record.
        /// <summary>
        /// This function is used to indicate we only have a case difference
        /// between the patch required file and the file name
        /// </summary>
        public bool UniqueFilenameCaseDiffers
        {
            // True only when both names are non-null, not exactly equal, and equal after ToLower.
            // "Fix.exe" against "fix.exe" gives true, while "a.exe" against "b.exe" gives false.
            // This is the case in which Fill clears bFixable even though the names match ignoring
            // case.
            get
            {
                if (this.UniqueFilename == null || this.PatchRequired == null)
                    return false;

                //if they are basically the same we obviously don't have a difference
                if (this.UniqueFilename == this.PatchRequired)
                    return false;

                //if we have differenct in the case only then we must return true
                if (this.UniqueFilename.ToLower() != this.PatchRequired.ToLower())
                    return false;

                //this was not obvious before
                return true;
            }
        }
        public string PatchRequiredBlankForNoDownload
        {
            get 
            {
                if (this.PatchRequired == null)
                    return "";

                // Strips one leading "*", so "*setup.exe" gives "setup.exe"; other values come
                // back unchanged.
                return this.PatchRequired.StartsWith("*") ? this.PatchRequired.Substring(1) : this.PatchRequired;
            } 
        }
        /// <summary>
        /// True only when PatchSources.Sources is set, PatchRequired is non-null, and a file exists
        /// at PatchDir combined with PatchRequired. The name is used as stored, with no "*"
        /// stripping.
        /// </summary>
        public bool PatchRequiredIsLocal
        {
            get
            {
                //if we have not initialized the patchsources then we can't have
                //a local "patch required" file because we don't know where
                //it is.
                if (PatchSources.Sources == null)
                {
                    return false;
                }
                //if no patch is required we still return "false"
                //because it should be treated as local
                if (this.PatchRequired == null)
                {
                    return false;
                }

                //300SP3 removed filename (not uniqueFilename, but actual PatchRequired) parsing because
                //downloaded re-try patches also use unique file names, and should not use the non-unique filenames for validation
                
                //build the full path and see if we have the patch downloaded the the patchsource location
                string localPatch = System.IO.Path.Combine(PatchSources.Sources.PatchDir,this.PatchRequired);
                // File.Exists returns false, rather than throwing, for a missing file, an invalid
                // path or a path the process cannot read.
                return System.IO.File.Exists(localPatch);
            }
        }

        public string PatchRequiredIsLocalAsString
        {
            get
            {
                // Checked before the disk lookup: a "*" prefix or an empty UniqueFilename gives
                // not applicable. StartsWith runs first, so PatchRequired must not be null here.
                if (this.PatchRequired.StartsWith("*")         //this patch doesn't require a download
                    || this.UniqueFilename == null || this.UniqueFilename.Length == 0)  //this isn't a fixable patch
                {
                    return PatchResources.GetString("ColumnValue.NotApplicable");
                }
                return PatchRequiredIsLocal ?
                    PatchResources.GetString("ColumnValue.Yes") :
                    PatchResources.GetString("ColumnValue.No");
            }
        }
        /// <summary>
        /// Resource key taken from the RebootEnum name.
        /// </summary>
        public string RequiresRebootAsString { get { return PatchResources.GetString("RequiresReboot." + Reboot.ToString()); } }
        public string UninstallableAsString { get { return PatchResources.GetString(Uninstallable ? "Patch.Yes": "Patch.No"); } }
        public string PatchDetectedAsString 
        { 
            get 
            { 
                switch (this.PatchDetected)
	            {
                    case PatchDetectedEnum.PDNo: return PatchResources.GetString("PatchDetected.No");
                    case PatchDetectedEnum.PDUnknown: return PatchResources.GetString("PatchDetected.Unknown");
                    case PatchDetectedEnum.PDYes: return PatchResources.GetString("PatchDetected.Yes");
                    default: return PatchResources.GetString("PatchDetected.Unknown");
                }
            }
        }

        /// <summary>
        /// With no Vul_ID set, Initialize leaves Text null.
        /// </summary>
        public Vulnerability() { Pre_Initialize(); Initialize(); }
        public Vulnerability(string vul_id, string lang) { Pre_Initialize(); this.Vul_ID = vul_id; this.Lang = lang; Initialize(); }
        public Vulnerability(DataRow row) : this(row, -1, null) { }
        /// <summary>
        /// Order matters: Pre_Initialize resets ID, Computer_Idn is assigned, Fill copies the row
        /// and optional result, and Initialize then copies the filled Vul_ID into Text. When Fill
        /// returns false, the constructor throws instead of returning a half-filled object.
        /// </summary>
        public Vulnerability(DataRow row, int computerIdn, CVResult result) 
        {
            Pre_Initialize(); 
            Computer_Idn = computerIdn;
            if (!Fill(row, result))
                throw new Exception("Vulnerability constructor for DataRow cannot fill record for " + row);
            Initialize();

        }
        /// <summary>
        /// The row comes from FindRow(id); a null row makes Fill return false, so this constructor
        /// throws with the id in the message.
        /// </summary>
        public Vulnerability(int id)
        {
            Pre_Initialize();
            DataRow row = FindRow(id);
            if (!Fill(row))
                throw new Exception("Vulnerability constructor cannot fill record for id " + id);
            Initialize();
        }

        protected void Pre_Initialize()
        {
            ID = -1;
        }
        protected void Initialize()
        {
            // Runs after Fill in the DataRow constructors, so Text and Name reflect the loaded
            // Vul_ID.
            this.Text = this.Vul_ID;
            
        }

        public static string GetAssemblyPath()
        {
            System.Reflection.Assembly m = System.Reflection.Assembly.GetExecutingAssembly();
            string path = m.CodeBase;
            // Remove "file:///" from the beginning of the string.
            path = path.Substring(8, path.Length - 8);
            // Replace forwardslashes with backslashes.
            path = path.Replace("/", @"\");
            // Remove dll name from codebase string
            int lastIndex = path.LastIndexOf(@"\");
            path = path.Substring(0, lastIndex);
            return path;
        }
        private bool HaveColumnInRow(DataRow row,string name)
        {
            //needed to make column name validation common throughout
            bool haveCol = false;
            // True only when the column exists and its value is neither null nor DBNull; Fill uses
            // it for Severity and EcoraSeverity, so absent or null columns keep the earlier
            // severity.
            if(row.Table.Columns.Contains(name) && row[name]!=null && row[name]!=System.DBNull.Value)
                haveCol = true;
            return haveCol;
        }


        public string RequiresUserInterventionAsString { get { return GetRequiresUserInterventionAsString(this.CanRunSilent); } }
        /// <summary>
        /// Returns an array because the localized "Yes" covers both SomePatchesAreSilent and
        /// NoPatchesAreSilent. Input is compared upper-cased, and text matching none of the four
        /// strings returns null.
        /// </summary>
        public static CanRunSilentEnum[] GetRequiresUserInterventionValuesFromString(string requiresUserIntervention)
        {
            CanRunSilentEnum[] canRunSilentEnums = null;
            requiresUserIntervention = requiresUserIntervention.ToUpper();
            if (requiresUserIntervention == PatchResources.GetString("ColumnValue.Yes").ToUpper())
                canRunSilentEnums = new CanRunSilentEnum[] { CanRunSilentEnum.SomePatchesAreSilent, CanRunSilentEnum.NoPatchesAreSilent };
            else if (requiresUserIntervention == PatchResources.GetString("ColumnValue.No").ToUpper())
                canRunSilentEnums = new CanRunSilentEnum[] { CanRunSilentEnum.AllPatchesAreSilent };
            else if (requiresUserIntervention == PatchResources.GetString("SilentStatus.NoPatches").ToUpper())
                canRunSilentEnums = new CanRunSilentEnum[] { CanRunSilentEnum.NoPatchesExist };
            else if (requiresUserIntervention == PatchResources.GetString("ColumnValue.Unknown").ToUpper())
                canRunSilentEnums = new CanRunSilentEnum[] { CanRunSilentEnum.Custom_Unknown };
            return canRunSilentEnums;
        }

        /// <summary>
        /// Used by RequiresUserInterventionAsString; values without a case fall to the unknown
        /// text.
        /// </summary>
        public static string GetRequiresUserInterventionAsString(CanRunSilentEnum canRunSilent)
        {
            switch (canRunSilent)
            {
                case CanRunSilentEnum.NoPatchesExist:  return PatchResources.GetString("SilentStatus.NoPatches");
                case CanRunSilentEnum.SomePatchesAreSilent: return PatchResources.GetString("ColumnValue.Yes");
                case CanRunSilentEnum.NoPatchesAreSilent: return PatchResources.GetString("ColumnValue.Yes");
                case CanRunSilentEnum.Custom_Unknown: return PatchResources.GetString("ColumnValue.Unknown");
                case CanRunSilentEnum.AllPatchesAreSilent: return PatchResources.GetString("ColumnValue.No");
                default: return PatchResources.GetString("ColumnValue.Unknown");

            }
        }

        /// <summary>
        /// This is used for placing the vulnerability type as a string into windows.
        /// It could be used anywhere in the future
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetVulnerabilityTypeAsString(VulnerabilityType type)
        {
            // Explicit switch over VulnerabilityGroup keys; types without a case give an empty
            // string rather than a resource lookup.
            switch (type)
            {
                case VulnerabilityType.AV: return PatchResources.GetString("VulnerabilityGroup.AV");
                case VulnerabilityType.Blocker: return PatchResources.GetString("VulnerabilityGroup.Blocker");
                case VulnerabilityType.Configuration: return PatchResources.GetString("VulnerabilityGroup.Configuration");
                case VulnerabilityType.Custom: return PatchResources.GetString("VulnerabilityGroup.Custom");
                case VulnerabilityType.Drivers: return PatchResources.GetString("VulnerabilityGroup.Drivers");
                case VulnerabilityType.Software: return PatchResources.GetString("VulnerabilityGroup.Software");
                case VulnerabilityType.Spyware: return PatchResources.GetString("VulnerabilityGroup.Spyware");
                case VulnerabilityType.Update: return PatchResources.GetString("VulnerabilityGroup.Update");
                case VulnerabilityType.Vulnerability: return PatchResources.GetString("VulnerabilityGroup.Vulnerability");
                case VulnerabilityType.AllTypes: return PatchResources.GetString("VulnerabilityGroup.AllTypes");
                default: return "";
            }
        }





        public static FixableStatus FixableStatusFromString(string fixable)
        {
            // Compared upper-cased against localized text. The "SomePatches" text maps to
            // SomeFixable and the "Fixable" text to AllFixable, and text matching none throws.
            fixable = fixable.ToUpper();
            if (fixable.Equals(PatchResources.GetString("FixableStatus.NoPatches").ToUpper()))
                return FixableStatus.NoPatches;
            else if (fixable.Equals(PatchResources.GetString("FixableStatus.NotFixable").ToUpper()))
                return FixableStatus.NotFixable;
            else if (fixable.Equals(PatchResources.GetString("FixableStatus.SomePatches").ToUpper()))
                return FixableStatus.SomeFixable;
            else if (fixable.Equals(PatchResources.GetString("FixableStatus.Fixable").ToUpper()))
                return FixableStatus.AllFixable;
            else
                throw new Exception("Invalid Argument");
        }
        public static string FixableStatusAsString(FixableStatus fixable)
        {
            switch (fixable)
            {
                case FixableStatus.NoPatches: return PatchResources.GetString("FixableStatus.NoPatches");
                case FixableStatus.NotFixable: return PatchResources.GetString("FixableStatus.NotFixable");
                case FixableStatus.SomeFixable: return PatchResources.GetString("FixableStatus.SomePatches");
                case FixableStatus.AllFixable: return PatchResources.GetString("FixableStatus.Fixable");
                // Values without a case show as the no-patches text.
                default: return PatchResources.GetString("FixableStatus.NoPatches");
            }
        }

        public string FixableAsString
        {
            get
            {
                // When PatchRequired holds a value, as Fill sets it from a CVResult, the
                // per-computer bFixable flag is shown as yes or no; otherwise the aggregate
                // Fixable status is shown.
                if (this.PatchRequired != null && this.PatchRequired.Length > 0)
                    return PatchResources.GetString(this.bFixable ? "Patch.Yes" : "Patch.No");
                else
                    return FixableStatusAsString(Fixable);
            }
        }
        /// <summary>
        /// Builds an Vulnerability from a DataRow.  This function is createded to simplify
        /// process of getting from a loaded patch datatable w/o doing a DB query.
        /// </summary>
        /// <param name="row">In, DataRow to fill from..</param>
        /// <returns></returns>
        public virtual bool Fill(DataRow row)
        {
            // Passes no result, so the per-computer fields are left as they were.
            return Fill(row, null);
        }
        public virtual bool Fill(DataRow row, CVResult result)
        {
            RowHelper rowHelper = new RowHelper(row);
            try
            {
                // A null row returns false, and any exception outside the result block is logged
                // by the outer catch and also returns false.
                if (row == null)
                    return false;
                this.Vul_ID = GlobalBiz.GetOptionalRowStringValue(row, "Vul_ID");
                this.CVE_ID = GlobalBiz.GetOptionalRowStringValue(row, "CVE_ID");
                this.CVSS = GlobalBiz.GetOptionalRowStringValue(row, "CVSS");
                try
                {
                    // Reset first, and conversion failures are swallowed, so a bad value leaves
                    // MinValue and PublishDateNoTime shows blank.
                    this.PublishDate = DateTime.MinValue;
                    if (row.Table.Columns.Contains("PublishDate") && row["PublishDate"] != System.DBNull.Value)
                        this.PublishDate = Convert.ToDateTime(GlobalBiz.GetOptionalRowStringValue(row, "PublishDate"));
                }
                catch { }
                this.Description = GlobalBiz.GetOptionalRowStringValue(row, "Description");
                this.Summary = GlobalBiz.GetOptionalRowStringValue(row, "Summary");

                // Read by direct indexing, so a missing Lang column throws and the outer catch
                // makes Fill return false. The value is trimmed and upper-cased, so " enu "
                // becomes "ENU".
                this.Lang = row["Lang"].ToString().Trim().ToUpper();
                if (HaveColumnInRow(row, "Severity"))
                    this._severity = rowHelper.GetInt("Severity");
                // Runs after Severity, so when both columns have values, the text in EcoraSeverity
                // decides the code.
                if (HaveColumnInRow(row, "EcoraSeverity"))
                    this._severity = SeverityToSeverityCode(row["EcoraSeverity"].ToString());

                // Read before Type, because the DBNull branch for Type checks whether Vendor is
                // "custom".
                this.Vendor = GlobalBiz.GetOptionalRowStringValue(row, "Vendor");
                this.Title = GlobalBiz.GetOptionalRowStringValue(row, "Title");
                this.MoreInfoURL = GlobalBiz.GetOptionalRowStringValue(row, "MoreInfoURL");
                this.FAQURL = GlobalBiz.GetOptionalRowStringValue(row, "FAQURL");
                AutoFix = rowHelper.GetBool("AutoFix");
                this.ID = rowHelper.GetInt("Vulnerability_Idn");
                if (row.Table.Columns.Contains("Status"))
                    this.Status = (Statuses)(rowHelper.GetInt("Status"));
                if (row.Table.Columns.Contains("Type"))
                    this.Type = row["Type"] == System.DBNull.Value ? (Vendor == "custom" ? VulnerabilityType.Custom : 0) : (VulnerabilityType)(rowHelper.GetInt("Type", 0));

                // //Revision control of all exportable data
                this.CyviviaRevision = rowHelper.GetInt("CyviviaRevision", 0);
                // Runs after CyviviaRevision is set; only the low 16 bits of Revision are kept,
                // and the high half of ExportableRevision comes from CyviviaRevision.
                this.ExportableRevision = rowHelper.GetInt("Revision", 0);

                this.SyncEnabled = (SyncEnabledEnum)rowHelper.GetInt("SyncEnabled", (int)SyncEnabledEnum.Unknown);
                this.LastSerialized = rowHelper.GetDateTime("LastSerialized", DateTime.MinValue);
                this.LastSavedBy = rowHelper.GetString("LastSavedBy");
                this.SourceCore = rowHelper.GetString("SourceCore");
                this.Notes = rowHelper.GetString("Notes");

                this.PatchTrendInfo.Detected = rowHelper.GetInt("Detected", 0);
                this.PatchTrendInfo.Scanned = rowHelper.GetInt("Scanned", 0);
                this.PatchTrendInfo.NotScannedCount = rowHelper.GetInt("NotScannedCount", 0);
                this.PatchTrendInfo.Repaired = rowHelper.GetInt("Repaired", 0);
                this.PatchTrendInfo.RepairFailures = rowHelper.GetInt("RepairFailures", 0);
                // The defaults NoPatches and NoPatchesExist apply when the columns are missing,
                // which in turn clears bFixable below.
                this.Fixable = (FixableStatus)rowHelper.GetInt("Fixable", (int)FixableStatus.NoPatches);
                this.CanRunSilent = (CanRunSilentEnum)rowHelper.GetInt("CanRunSilent", (int)CanRunSilentEnum.NoPatchesExist);
                this.Compliance = rowHelper.GetBool("Compliance");
                this.Alert = rowHelper.GetBool("Alert");
                this.HasCustomVars = rowHelper.GetBool("HasCustomVars");
                this.Hash = rowHelper.GetString("Hash");
                this.ApprovedHash = rowHelper.GetString("ApprovedHash");
                // Reset so that filling an existing instance does not keep an old category.
                Category = "";
                if (row.Table.Columns.Contains("Category")) // Don't need Patch hive optimizations.
                    if (row["Category"] != System.DBNull.Value)
                        Category = Convert.ToString(row["Category"]).Trim();


                if (row.Table.Columns.Contains("SupercededState"))
                    this._supercededState = (SupercededState)rowHelper.GetInt("SupercededState", (int)SupercededState.None);
                // These counters default to -1 when their columns are missing, not to the 0 the
                // fields start with; for _numRebootPatches, -1 means unknown.
                this._numReplaced = rowHelper.GetInt("numReplaced", -1);
                this._numEnabledPatches = rowHelper.GetInt("numEnabledPatches", -1);
                this._numDisabledPatches = rowHelper.GetInt("numDisabledPatches", -1);
                this._numRebootPatches = rowHelper.GetInt("numRebootPatches", -1);
                // Cleared before the result block, which can clear it again for a filename
                // mismatch but never sets it back to true.
                if (Fixable == FixableStatus.NotFixable || Fixable == FixableStatus.NoPatches) //For backward compatibility with old VA columns or blockers.
                    this.bFixable = false;

                // Any failure in this block is swallowed: the fields assigned so far stay set and
                // Fill still returns true.
                try
                {
                    if (result != null)
                    {
                        this.bDetected = result.Detected;
                        this.PatchDetected = result.PatchDetected;
                        this.Reason = result.Reason;
                        this.Expected = result.Expected;
                        this.Found = result.Found;
                        // Dates on or before the cutoff become an empty string instead of
                        // formatted text.
                        this.DateDetected = result.DateDetected > new DateTime(1900, 1, 1) ? result.DateDetected.ToString() : "";
                        this.LastScanDate = result.LastScanDate;
                        this._supercededByVulID = GlobalBiz.GetOptionalRowStringValue(row, "SupercededByVulID");

                        this.PatchRequired = result.Patch;
                        // The check below is exact and case-sensitive, so a null UniqueFilename or
                        // any difference from PatchRequired, including case only, clears bFixable.
                        // UniqueFilenameCaseDiffers detects the case-only situation.
                        this.UniqueFilename = GlobalBiz.GetOptionalRowStringValue(row, "UniqueFilename");
                        //get out of here quickly if this patch is not fixable due to download problems
                        if (UniqueFilename == null || UniqueFilename != PatchRequired)
                            bFixable = false;

                        this.PatchInstallDate = result.PatchInstallDate;
                        this.PatchInstallStatus = result.PatchInstallStatus;
                        this.PatchInstallSucceeded = result.PatchInstallSucceeded;
                        
                        // Uninstallable info by computer.
                        this.Uninstallable = RowHelper.GetBool(row, "Uninstallable");	// Max.bool.
                        
                        // Reboot info.
                        if (row.Table.Columns.Contains("Reboot"))
                            this.Reboot = (RebootEnum)(rowHelper.GetInt("Reboot", (int)RebootEnum.RUnknown));
                    }
                }
                catch
                {
                    //patch trend info remains unset in this case
                }
                
                return true;
            }
            catch (System.Exception e)
            {
                // Reads Vulnerability_Idn again through the helper so the log names the failing
                // record.
                RollingLog.Log("Vulnerability.Fill failed for vulnerability idn {0}: {1}", rowHelper.GetInt("Vulnerability_Idn"), e.ToString());
                return false;
            }
        }
		public static bool RemoveScanStatusForComputers(ArrayList ids)
		{
            // AllTypes clears every last-scan column as well as all detected records and results.
            return RemoveScanStatusForComputers(ids, VulnerabilityType.AllTypes);
		}
        /// <summary>
        /// For each id, deletes detected records, removes scan results, then nulls the matching
        /// last-scan column on COMPUTER. The first exception stops the loop: computers already
        /// handled stay cleared, and the method returns false.
        /// </summary>
        public static bool RemoveScanStatusForComputers(ArrayList ids, VulnerabilityType typeToRemove)
        {
            try
            {
                CyviViaDatabase db = DB.db;
                // The int loop variable casts each element, so a non-int entry throws and is
                // caught below; an empty list does nothing and returns true.
                foreach (int computerIDn in ids)
                {
					//clean out vulnerable stuff
					CVDetected.DeleteForComputer(computerIDn, typeToRemove);

					//clean out scanned stuff
                    CVResults.RemoveScanResults(computerIDn, typeToRemove);

                    string vulnerabilityTypeSetClause;
                    switch (typeToRemove)
                    {
						case VulnerabilityType.AllTypes:
							vulnerabilityTypeSetClause = "set VALastScanDate = NULL, SpywareLastScanDate = NULL, SecurityLastScanDate = NULL, UpdateLastScanDate = NULL, UserDefinedLastScanDate = NULL, BlockedLastScanDate = NULL";
							break;
						case VulnerabilityType.Blocker:
							vulnerabilityTypeSetClause = "set BlockedLastScanDate = NULL";
							break;
						case VulnerabilityType.Configuration:
							vulnerabilityTypeSetClause = "set SecurityLastScanDate = NULL";
							break;
						case VulnerabilityType.Custom:
							vulnerabilityTypeSetClause = "set UserDefinedLastScanDate = NULL";
							break;
						case VulnerabilityType.Spyware:
							vulnerabilityTypeSetClause = "set SpywareLastScanDate = NULL";
							break;
						case VulnerabilityType.Update:
							vulnerabilityTypeSetClause = "set UpdateLastScanDate = NULL";
							break;
                        case VulnerabilityType.Vulnerability:
                            vulnerabilityTypeSetClause = "set VALastScanDate = NULL";
                            break;
                        // Types without a column here, such as AV, Drivers and Software, give an
                        // empty clause. The COMPUTER row is then left untouched, though its
                        // detected records and results were still removed above.
                        default:
                            vulnerabilityTypeSetClause = "";
                            break;
                    }
                    // Only the fixed clause is formatted into the SQL; the computer id fills the
                    // "?" parameter.
                    if (vulnerabilityTypeSetClause.Length > 0)
                        db.ExecuteNonQueryP(string.Format("update COMPUTER {0} WHERE computer_idn = ? ", vulnerabilityTypeSetClause), -1, new object[] { computerIDn });
                }
                return true;
            }
            catch(Exception e)
            {
                // Logs only the exception message, not the stack, before reporting failure.
                RollingLog.Log("Failed to RemoveScanStatusForComputers: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// This function is used to force a new scan on the computers identified by id
        /// by removing the lastscan date.
        /// </summary>
        /// <param name="bVulnerableComputers"></param>
        /// <returns></returns>
        public bool RemoveScanStatusFromDB(bool bVulnerableComputers) { return RemoveScanStatusFromDB(bVulnerableComputers, null, null); }
	}  // public class Vulnerability
}  // namespace CyviVia.ManagementSuite.PatchBiz
