/*
 * Loads, caches and saves one patch definition. The Patch row's columns fill plain fields.
 * Commands, detection files and registry keys, uninstall data, scripting, custom variables,
 * additional files and a query filter live in one XML blob in the Commands column, which
 * GetBlobData loads the first time a blob-backed property is read. Path properties combine
 * PatchSources.Sources settings with UniqueFilename to locate the downloaded file and to compare
 * its hash and size with the stored values. Static helpers query lists of patches, record install
 * results per computer into CVDetected, CVResults and PatchInstallRecord, and move legacy VA_File
 * and VA_Registry rows into the blob; an ID at or below zero marks an unsaved patch and skips
 * database reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.PatchBiz.XML;

namespace CyviVia.ManagementSuite.PatchBiz {
	/// <summary>
	/// Each instance mirrors one Patch row plus joined Vulnerability columns; ID stays -1 until
	/// Fill or SaveNew sets it, and most lookups check ID &gt; 0 before querying.
	/// </summary>
	public partial class Patch {
		/// <summary>
		/// The root name matches the element XmlSerializer writes for CommandsContainer, so a blob
		/// holding only a Commands array also deserializes here, with the other members left null.
		/// </summary>
		[XmlRoot("CommandsContainer")]
		public struct BlobDataContainer {
			/// <summary>
			/// These element and item names are the stored format of every blob in the database;
			/// renaming them or changing the item types makes existing rows read back with empty
			/// lists.
			/// </summary>
			[XmlArray("Commands")]
			[XmlArrayItem("Command", typeof(PatchCommand))] 
			public System.Collections.ArrayList Commands;

			[XmlArray("Files")]
			[XmlArrayItem("File", typeof(VA_FileXML))]
			public System.Collections.ArrayList AssociatedFileXMLs;

			[XmlArray("RegKeys")]
			[XmlArrayItem("Key", typeof(VA_RegistryXML))]
			public System.Collections.ArrayList AssociatedRegistryKeys;

			public ScriptXML Advanced;

			public PatchUninstallXML UninstallInfo;

			[XmlArray("CustVars")]
			[XmlArrayItem("CV", typeof(CustomVariableXML))]
			public System.Collections.ArrayList CustomVariables;

			public List<AdditionalFile> AdditionalFiles;

			public string QueryFilter;

			// seem to need these for various reasons (xmlserializer needs all variables...)
			public long Size;
		};

		/// <summary>
		/// GetCommandsAsBytes uses this to write a commands-only document with the same root and
		/// Commands layout as the full blob.
		/// </summary>
		public struct CommandsContainer {
			[XmlArray("Commands")]
			[XmlArrayItem("Command", typeof(PatchCommand))] 
			public System.Collections.ArrayList Commands;
		}

		/// <summary>
		/// -1 marks an object not yet in the database; RemoveFromDB resets it to -1 after deleting
		/// the row.
		/// </summary>
		public int ID; 	// maps to PATCH_IDN

		public string Text; // needed as workaround so sort order happens correctly.  string must = Name.

		/// <summary>
		/// Starts non-null so UninstallInfo has a value before any blob is loaded;
		/// GetBlobDataFromRow swaps a null from the blob back to a new empty object.
		/// </summary>
		private PatchUninstallXML _uninstallInfo = new PatchUninstallXML();

		/// <summary>
		/// Set as soon as a load is attempted, not when it succeeds, so an absent or unreadable
		/// blob is never queried again for this instance; Clone copies it.
		/// </summary>
		private bool _gotBlobData;
		private ArrayList _associatedFileXMLs;
		private ArrayList _associatedRegistryKeyXMLs;
		/// <summary>
		/// Filled lazily by the AssociatedProductIDs and AssociatedPlatformPrefixes getters; once
		/// set, even to an empty list after a failed query, the database is not asked again.
		/// </summary>
		private ArrayList _associatedProductIDs;
		private ArrayList _associatedPlatformPrefixes;
		// several variables are only populated when the Patch is read from the DB
		protected string _comments;
		private string _name;
		private string _uniqueFilename;
		/// <summary>
		/// Starts empty so SaveNew can read Hash.Length on a new patch; Fill replaces it with the
		/// trimmed Hash column.
		/// </summary>
		private string _hash = "";
		private List<AdditionalFile> _additionalFiles;
		private string _queryFilter;
		/// <summary>
		/// The UniqueFilename setter sets this to true whenever a non-empty name is assigned;
		/// nothing here sets it back to false.
		/// </summary>
		public bool CanRepair; // if true, this patch can repair the detectable items
		public DownloadEnum Download = DownloadEnum.DAuto;
		public RebootEnum Reboot = RebootEnum.RUnknown;
		// only populated when gotten from the DB:
		internal long _size;  // use Size function to get this value... it'll re-acquire from file if file is present
		// more properties related to searching
		public string URL;
		public string Vul_ID;
		public string Lang;
		public int Vulnerability_Idn; // Parent Vulnerability Idn
		/// <summary>
		/// Cached result of the last IsLocal check, so IsLocalAsStringBackground can show local
		/// status without touching the disk; stays Unknown until IsLocal runs.
		/// </summary>
		public IsLocalBackgroundEnum IsLocalBackground;
		public string Vendor;
		public CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType Type;
		public string Severity;
		public DateTime PublishDate;
		/// <summary>
		/// This and the status and autofix fields below come from optional columns in Fill and keep
		/// their defaults when a query does not select them.
		/// </summary>
		public CyviVia.ManagementSuite.PatchBiz.Vulnerability.FixableStatus fixable; // Fixable
		public String AutoFix; // Autofix
		public String SupercedingVulAutoFix; // Autofix of the superceding vul
		public Vulnerability.Statuses VulnerabilityStatus = Vulnerability.Statuses.Unknown; // status of the patch's vulnerability.
		public Vulnerability.Statuses SupercedingVulStatus = Vulnerability.Statuses.Unknown;

		/// <summary>
		/// Enabled is stored as Ignore = 0 in the Patch row and Disabled as Ignore = 1.
		/// </summary>
		private States _state = States.Enabled;
		public CanRunSilentEnum CanRunSilent = CanRunSilentEnum.CRSUnknown;
		private ScriptXML _advanced = new ScriptXML();
		private ArrayList _customVariables;
		public int repairModeIndex;
		private CyviVia.ManagementSuite.PatchBiz.XML.SupercededByXML _supercededBy;
		/// <summary>
		/// Guards ReadPatchSettingsValues so the AvAlertMask setting is read once, until
		/// ClearStaticValues resets it.
		/// </summary>
		private static bool _alreadyReadInPatchSettings;
		private static PatchSources.AVAlertMask _avMask;
		private VulnerabilityXML _associatedVulnerabilityXML;
		/// <summary>
		/// Install commands from the blob; read them through Commands so the blob is loaded first.
		/// </summary>
		protected ArrayList _commands;
#region Properties

		/// <summary>
		/// Blob-backed getters call GetBlobData, which may query the database on first use. Setters
		/// only replace the field and do not mark the blob loaded, so on a saved patch a later
		/// getter can overwrite a value set earlier; read a blob-backed property before assigning.
		/// </summary>
		public PatchUninstallXML UninstallInfo {
			get {
				GetBlobData();
				return _uninstallInfo;
			}
			set {
				_uninstallInfo = value;
			}
		}

		/// <summary>
		/// Never returns null: after the blob loads, an absent list is replaced with a new empty
		/// one and kept, so adding to the returned list changes this patch.
		/// </summary>
		public ArrayList AssociatedFileXMLs {
			get {
				GetBlobData();
				if (_associatedFileXMLs == null) {
					_associatedFileXMLs = new System.Collections.ArrayList();
				}
				return _associatedFileXMLs;
			}
			set {
				_associatedFileXMLs = value;
			}
		}

		/// <summary>
		/// Same lazy load and empty-list rule as AssociatedFileXMLs, for registry keys.
		/// </summary>
		public ArrayList AssociatedRegistryKeyXMLs {
			get {
				GetBlobData();
				if (_associatedRegistryKeyXMLs == null) {
					_associatedRegistryKeyXMLs = new System.Collections.ArrayList();
				}
				return _associatedRegistryKeyXMLs;
			}
			set {
				_associatedRegistryKeyXMLs = value;
			}
		}

		/// <summary>
		/// On first read keeps only each PatchProduct's Prod_ID from GetAssociatedProducts; a null
		/// result, from an unsaved patch or a failed query, yields an empty list that stays cached.
		/// </summary>
		public ArrayList AssociatedProductIDs 
		{
			get 
			{
				if(_associatedProductIDs == null)
				{
					ArrayList associatedProducts = GetAssociatedProducts();
					_associatedProductIDs = new System.Collections.ArrayList();
					if(associatedProducts != null)
					{
						foreach(PatchProduct p in associatedProducts)
						{
							_associatedProductIDs.Add(p.Prod_ID);
						}
					}
				}
				return _associatedProductIDs;
			}
			set 
			{
				_associatedProductIDs = value;
			}
		}

		/// <summary>
		/// Same caching as AssociatedProductIDs, taking each Platform's FilePrefix from
		/// GetAssociatedPlatforms.
		/// </summary>
		public ArrayList AssociatedPlatformPrefixes 
		{
			get 
			{
				if(_associatedPlatformPrefixes == null)
				{
					ArrayList associatedPlatforms = GetAssociatedPlatforms();
					_associatedPlatformPrefixes = new ArrayList();
					if (associatedPlatforms != null)
					{
						foreach (Platform p in associatedPlatforms)
						{
							_associatedPlatformPrefixes.Add(p.FilePrefix);
						}
					}
				}
				return _associatedPlatformPrefixes;
			}
			set 
			{
				_associatedPlatformPrefixes = value;
			}
		}

		/// <summary>
		/// Reads Comments from the Patch row only once: _comments is set to an empty string before
		/// the query, so an exception, a missing row or an unsaved patch all leave that value and
		/// stop later lookups.
		/// </summary>
		public virtual string Comments {
			get {
				if (_comments == null) 
				{
					_comments = "";
					if (ID > 0)
					{
						try {
							CyviViaDatabase db = Data.DB.db;
							DataRow row = db.ExecuteRow("SELECT Comments from Patch where Patch_Idn = " + ID);
							if (row != null) 
							{
								_comments = row["Comments"].ToString();
							}
						}
						catch {
							return "";
						}
					}
				}

				return _comments;
			}
			set {
				_comments = value;
			}
		}

		/// <summary>
		/// Also copies the value into Text so both stay equal.
		/// </summary>
		public string Name 
		{
			get 
			{
				return _name; 
			}
			set 
			{
				_name = Text = value;
			}
		}

		/// <summary>
		/// Assigning a non-empty name turns CanRepair on; null or empty leaves CanRepair unchanged.
		/// A leading '*' marks a patch with no file to download, as the properties below show.
		/// </summary>
		public string UniqueFilename 
		{
			get 
			{
				return _uniqueFilename; 
			}
			set 
			{
				_uniqueFilename = value;
				if (null != _uniqueFilename && _uniqueFilename.Length > 0)
				{
					CanRepair = true;
				}
			}

		}

		/// <summary>
		/// Strips one leading '*'; for example "*patch.reg" gives "patch.reg", and a null name
		/// gives an empty string.
		/// </summary>
		public string UniqueFilenameBlankForNoDownload 
		{
			get 
			{
				if (null == _uniqueFilename)
				{
					return "";
				}

				if (_uniqueFilename.StartsWith("*"))
				{
					return _uniqueFilename.Substring(1);
				}

				return _uniqueFilename; 
			}

		}

		/// <summary>
		/// Unlike the file and registry lists, this can return null when the stored blob has no
		/// AdditionalFiles element.
		/// </summary>
		public List <AdditionalFile> AdditionalFiles {
			get {
				GetBlobData();
				return _additionalFiles;
			}
			set {
				_additionalFiles = value;
			}
		}

		public string QueryFilter {
			get {
				GetBlobData();
				return _queryFilter;
			}
			set {
				_queryFilter = value;
			}
		}

		public string Hash 
		{
			get { return _hash; }
			set { _hash = value;}
		}

		/// <summary>
		/// Reads the on-disk length only while _size is 0 and the file exists, then caches it. A
		/// patch with a stored FileSize never touches the disk here, and a missing file keeps
		/// returning 0 and checking again.
		/// </summary>
		public long Size 
		{
			get 
			{
				if(_size == 0 && IsLocal)
				{
					_size = LocalSize;
				}
				return _size; 
			}
			set { _size = value; }
		}

		public States State {
			get {
				return _state;
			}
			set {
				_state = value;
			}

		}

		public string StateAsString 
		{
			get 
			{
				if (State == States.Disabled) 
				{
					return PatchResources.GetString ("Patch.Disabled");
				}
				return PatchResources.GetString ("Patch.Enabled");		
			}
		}

		/// <summary>
		/// Checks run in order: no file or a '*' name gives NotApplicable, an empty URL gives
		/// NotDownloadable, then the Download mode picks the text; any other Download value yields
		/// an empty string.
		/// </summary>
		public string DownloadableAsString {
			get {
				if((null == UniqueFilename) || (UniqueFilename.Length == 0) || UniqueFilename.StartsWith("*"))
				{
					return PatchResources.GetString("ColumnValue.NotApplicable");
				}

				if(null == URL || URL.Length == 0)
				{
					return PatchResources.GetString("ColumnValue.NotDownloadable");
				}

				switch(Download)
				{
					case DownloadEnum.DAuto:
						return PatchResources.GetString("ColumnValue.AutoDownloadable");
					case DownloadEnum.DManual:
						return PatchResources.GetString("ColumnValue.ManuallyDownloadable");
				}
				return "";
			}
		}

		/// <summary>
		/// The resource key is built from the enum name, for example RUnknown becomes
		/// "RequiresReboot.RUnknown", so renaming a RebootEnum member needs a matching resource.
		/// </summary>
		public string RequiresRebootAsString 
		{
			get 
			{
				return PatchResources.GetString("RequiresReboot." + Reboot);
			}
		}

		/// <summary>
		/// True only for a non-empty UniqueFilename without the '*' prefix; the path, hash and size
		/// checks below all start from this.
		/// </summary>
		public bool HasDownloadableFile {
			get {
				return (null != UniqueFilename && (UniqueFilename.Length > 0) &&
					(UniqueFilename.StartsWith("*") == false));
			}
		}

		public bool HasAutoDownloadableFile {
			get {
				return (HasDownloadableFile && Download == DownloadEnum.DAuto);;
			}
		}

		/// <summary>
		/// True when at least one custom variable has ReadOnly false; reading CustomVariables may
		/// load the blob.
		/// </summary>
		public bool HasEditableCustomVariables {
			get {
				if (CustomVariables != null && CustomVariables.Count > 0) {
					foreach (CustomVariableXML cv in CustomVariables) {
						if (false == cv.ReadOnly)
							return true;
					}
				}
				return false;
			}
		}


		/// <summary>
		/// Follows the current GroupPatchesByLangVendor setting, so the same patch maps to a
		/// different path when that setting changes; gives an empty string when there is no
		/// downloadable file.
		/// </summary>
		public string LocalPath {
			get {
				if (HasDownloadableFile) {
					return BuildFullPath (Lang, Vendor, UniqueFilename, PatchSources.Sources.GroupPatchesByLangVendor);
				}
				return "";
			}
		}

		/// <summary>
		/// This and the next property use one fixed layout each, so EnsurePatchIsInCorrectFolder
		/// can look in both layouts whatever the current setting is.
		/// </summary>
		public string LocalPathGroupedByLangVendor {
			get {
				if (HasDownloadableFile) {
					return BuildFullPath (Lang, Vendor, UniqueFilename, true);
				}
				return "";
			}
		}
		public string LocalPathNotGroupedByLangVendor {
			get {
				if (HasDownloadableFile) {
					return Path.Combine (PatchSources.Sources.PatchDir, UniqueFilename);
				}
				return "";
			}
		}

		/// <summary>
		/// Lang and vendor each become a folder level only when grouping is on and the value is
		/// non-empty, so a missing one is skipped rather than leaving an empty level. For lang
		/// "EN", an empty vendor and "a.exe", the result is AddSlash(root) plus "EN", passed
		/// through AddSlash again, then "a.exe".
		/// </summary>
		public static string BuildFullPath(string root, string lang, string vendor, string filename, bool groupPatchesByLangVendor) 
		{
			string fullPath = CyviVia.ManagementSuite.PatchBiz.XML.StreamHelper.AddSlash(root);

			if ( true == groupPatchesByLangVendor )
			{
				if (!string.IsNullOrEmpty(lang))
				{
					fullPath += lang;
					fullPath = StreamHelper.AddSlash(fullPath);
				}
				if (!string.IsNullOrEmpty(vendor))
				{
					fullPath += vendor;
					fullPath = StreamHelper.AddSlash(fullPath);
				}
			}
			fullPath += filename;

			return fullPath;
		}

		/// <summary>
		/// Takes PatchSources.Sources.PatchDir as the root, so PatchSources.Sources must be set
		/// before calling.
		/// </summary>
		public static string BuildFullPath(string lang, string vendor, string filename, bool groupPatchesByLangVendor) 
		{
			string root = PatchSources.Sources.PatchDir; 
			return BuildFullPath(root, lang, vendor, filename, groupPatchesByLangVendor);
		}

		/// <summary>
		/// Needs the file present and its computed hash equal to Hash; LocalHash hashes the whole
		/// file on every read.
		/// </summary>
		public bool FileUpToDate {
			get {
				return (HasDownloadableFile && IsLocal && LocalHash == Hash);
			}
		}

		/// <summary>
		/// Not the inverse of FileUpToDate: a missing file counts as out of date, but an existing
		/// file with no stored Hash counts as not out of date because there is nothing to compare.
		/// </summary>
		public bool FileOutOfDate {
			get {
				if (!HasDownloadableFile)
					return false;

				if (false == IsLocal)
					return true;

				if (null == Hash || Hash.Length == 0)
					return false;
				return (LocalHash != Hash);
			}
		}

		/// <summary>
		/// Not cached: every read raises a progress event and hashes the file at LocalPath again.
		/// </summary>
		public string LocalHash {
			get {
				// calculate the local hash:
				ProgressEvent.TriggerEvent(ProgressEventTypes.PETNormal, 
					String.Format(PatchResources.GetString ("ProgressMessage.CalculatingLocalHash"), UniqueFilename));
				return HashCalculator.GetHashForSingleFile(LocalPath);
			}
		}

		/// <summary>
		/// Returns 0 when there is no downloadable file (LocalPath is empty and FileInfo throws),
		/// when the file is missing, or on any other exception.
		/// </summary>
		public long LocalSize {
			get {
				try {
					FileInfo fi = new FileInfo (LocalPath);
					if (fi.Exists) {
						return fi.Length;
					}
				}
				catch {
				}
				return 0;
			}
		}

		/// <summary>
		/// Besides returning the answer, stores it in IsLocalBackground. Returns false when
		/// PatchSources.Sources is null or there is no downloadable file, so after
		/// ClearStaticValues every patch reports not local until sources are set again.
		/// </summary>
		public bool IsLocal {
			get {
				if (null == PatchSources.Sources || false == HasDownloadableFile) {
					IsLocalBackground = IsLocalBackgroundEnum.No;
					return false;
				}

				System.String path = BuildFullPath(Lang, Vendor, UniqueFilename, PatchSources.Sources.GroupPatchesByLangVendor);
				System.Boolean b = File.Exists(path);
				// update the IsLocalBackground variable for sorting purposes:
				IsLocalBackground = b ? IsLocalBackgroundEnum.Yes : IsLocalBackgroundEnum.No;
				return b;
			}
		}

		/// <summary>
		/// No-file and spyware patches show NotApplicable before any disk check is made.
		/// </summary>
		public string IsLocalAsString {
			get {
				if((null == UniqueFilename) || (UniqueFilename.Length == 0) || UniqueFilename.StartsWith("*"))
				{
					return PatchResources.GetString("ColumnValue.NotApplicable");
				}

				if (CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.Spyware == Type)
				{
					return PatchResources.GetString("ColumnValue.NotApplicable");
				}

				if (IsLocal) 
				{
					return PatchResources.GetString("ColumnValue.Yes");
				}
				return PatchResources.GetString("ColumnValue.No");
			}
		}

		/// <summary>
		/// Reads only the cached IsLocalBackground and never checks the disk, so it shows an empty
		/// string until IsLocal has run for this patch.
		/// </summary>
		public string IsLocalAsStringBackground {
			get {
				if (CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.Spyware == Type)
				{
					return PatchResources.GetString("ColumnValue.NotApplicable");
				}

				if((null == UniqueFilename) || (UniqueFilename.Length == 0) || UniqueFilename.StartsWith("*"))
				{
					return PatchResources.GetString("ColumnValue.NotApplicable");
				}

				if (null == PatchSources.Sources) {
					return PatchResources.GetString("ColumnValue.No");
				}

				switch (IsLocalBackground) {
					default:
					case IsLocalBackgroundEnum.Unknown: 
						return "";
					case IsLocalBackgroundEnum.Yes: 
						return PatchResources.GetString("ColumnValue.Yes");
					case IsLocalBackgroundEnum.No: 
						return PatchResources.GetString("ColumnValue.No");
				}
			}
		}

		/// <summary>
		/// CRSYes (runs silently) shows No and CRSUnknown shows Unknown; every other CanRunSilent
		/// value shows Yes.
		/// </summary>
		public string RequiresUserInterventionAsString {
			get {
				switch (CanRunSilent) 
				{
					case CanRunSilentEnum.CRSYes:
						return PatchResources.GetString("ColumnValue.No");
					case CanRunSilentEnum.CRSUnknown:
						return PatchResources.GetString("ColumnValue.Unknown");
					default:
						return PatchResources.GetString("ColumnValue.Yes");
				}
			}
		}

		public ScriptXML Advanced {
			get {
				GetBlobData();
				return _advanced;
			}
			set {
				_advanced = value;
			}
		}

		public string TypeAsString {
			get {
				return PatchResources.GetString ("VulnerabilityType." + Type);
			}
		}

		/// <summary>
		/// DateTime.MinValue, which Fill assigns when PublishDate is absent or null, shows as an
		/// empty string; other dates use the current culture's short date pattern.
		/// </summary>
		public string PublishDateNoTime
		{
			get 
			{
				if (PublishDate.Date == DateTime.MinValue.Date)
				{
					return "";
				}
				return PublishDate.ToShortDateString();
			}
		}

		public string FixableAsString
		{
			get {
				return Vulnerability.FixableStatusAsString(fixable);
			}
		}

		public ArrayList CustomVariables {
			get {
				GetBlobData();
				return _customVariables;
			}
			set {
				_customVariables = value;
			}
		}

		/// <summary>
		/// Because the UniqueFilename setter turns CanRepair on for any non-empty name, a '*' name
		/// is normally enough to make this true.
		/// </summary>
		public bool CanRepairWithoutPatch {
			get {
				return UniqueFilename != null && UniqueFilename.StartsWith("*") && CanRepair;
			}
		}
#endregion 
		
		/// <summary>
		/// ID -1 marks the object as unsaved, so blob, comment, product and platform lookups return
		/// without querying.
		/// </summary>
		public Patch() {
			ID = -1;
		}

		/// <summary>
		/// The unique filename is derived from URL and Name, so both are assigned before
		/// CalculateUniqueFilename runs.
		/// </summary>
		public Patch(string name, string url, int vulnerability_idn) {
			ID = -1;
			Name	   = name;
			URL		   = url;
			Vul_ID	   = "";
			Vulnerability_Idn = vulnerability_idn;
			State	   = States.Enabled;
			
			CalculateUniqueFilename();
		}

		/// <summary>
		/// Reads the row on a fresh connection that is disposed afterwards; a missing row or any
		/// Fill failure throws, unlike Find, which returns null.
		/// </summary>
		public Patch(int id) {
			using (CyviViaDatabase db = DB.GetFresh()) {
				DataRow row = db.ExecuteRow("Patch", id);
				if (false == Fill (row)) {
				    throw new Exception ("Patch constructor cannot find record for id " + id);
				}
			}
		}

		public Patch(DataRow row) {
			if (false == Fill (row)) {
			    throw new Exception ("Patch constructor cannot find record for row " + row);
			}
		}

		/// <summary>
		/// Catches every exception and returns false after logging, so a missing required column
		/// (Name, URL, Ignore, Patch_Idn, Vulnerability_Idn, Hash, CanRunSilent) rejects the row,
		/// while optional columns are guarded with Columns.Contains. Fields assigned before the
		/// failure keep their new values.
		/// </summary>
		public virtual bool Fill(DataRow row) 
		{
			try 
			{
				// A DBNull value is not null, so a null column passes this check and becomes an
				// empty string through ToString, which leaves CanRepair untouched.
				if (null != row["UniqueFilename"])
				{
					UniqueFilename = row["UniqueFilename"].ToString().Trim();
				}
				Name = row["Name"].ToString().Trim();
				URL = row["URL"].ToString().Trim();
				// A null Ignore counts as enabled; otherwise true means Disabled.
				if (row["Ignore"] == System.DBNull.Value) 
				{
					State = States.Enabled;
				} 
				else 
				{
					State = Convert.ToBoolean(row["Ignore"]) ? States.Disabled : States.Enabled;
				}
				if (row.Table.Columns.Contains("Lang") && row["Lang"] != System.DBNull.Value) 
				{
					Lang = row["Lang"].ToString().Trim();
				} 
				else
				{
					Lang = "";
				}
				Vendor = GlobalBiz.GetOptionalRowStringValue(row, "Vendor");
				// When Type is null, a vendor of exactly "custom" picks Customrule and anything
				// else None; when the column is absent, Type keeps its previous value.
				if (row.Table.Columns.Contains ("Type")) {
					if (row["Type"] == System.DBNull.Value) {
						Type = Vendor == "custom"
							? CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.Customrule
							: CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.None;
					} else {
						Type = (CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType)Convert.ToInt32 (row["Type"]);
					}
				}
				// Severity has no DBNull check, so a null Severity throws and Fill returns false.
				if (row.Table.Columns.Contains ("Severity")) {
					Severity = CyviVia.ManagementSuite.PatchBiz.Vulnerability.SeverityAsString(Convert.ToInt32 (row["Severity"]));
				}
				// Reset first so rows without a date end at MinValue, which PublishDateNoTime
				// shows as blank.
				PublishDate = DateTime.MinValue;
				if (row.Table.Columns.Contains ("PublishDate") && row["PublishDate"] != System.DBNull.Value) {
					PublishDate = Convert.ToDateTime (row["PublishDate"]);
				}
				if (row.Table.Columns.Contains ("Fixable") && row["Fixable"] != System.DBNull.Value) {
					fixable = (CyviVia.ManagementSuite.PatchBiz.Vulnerability.FixableStatus)Convert.ToInt32 (row["Fixable"]);
				}
				if (row.Table.Columns.Contains ("AutoFix") && row["AutoFix"] != System.DBNull.Value) {
					AutoFix = CyviVia.ManagementSuite.PatchBiz.Vulnerability.AutoFixAsString(Convert.ToBoolean( row["AutoFix"]));
				}
				if (row.Table.Columns.Contains ("SupercedingVulAutoFix") && row["SupercedingVulAutoFix"] != System.DBNull.Value) {
					SupercedingVulAutoFix = CyviVia.ManagementSuite.PatchBiz.Vulnerability.AutoFixAsString(Convert.ToBoolean( row["SupercedingVulAutoFix"]));
				}
				// Unknown is passed as the default for rows without the status columns.
				VulnerabilityStatus = (Vulnerability.Statuses)CyviVia.ManagementSuite.Data.RowHelper.GetInt (row, "VulnerabilityStatus", (int)Vulnerability.Statuses.Unknown);
                SupercedingVulStatus = (Vulnerability.Statuses)CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "SupercedingVulStatus", (int)Vulnerability.Statuses.Unknown);
				// Cleared first so refilling from a row without SupercededByVulID drops any
				// earlier value.
				SupercededBy = null;
				try {
					if (row.Table.Columns.Contains("SupercededByVulID")
							&& row["SupercededByVulID"] != System.DBNull.Value) {
						SupercededBy = new CyviVia.ManagementSuite.PatchBiz.XML.SupercededByXML();
						SupercededBy.VulId = row["SupercededByVulID"].ToString().Trim();
					}
				} catch (System.ArgumentException) {
					// there's no column, so no superceded by.
				}

				ID = Convert.ToInt32(row["Patch_Idn"]);
				Vulnerability_Idn = Convert.ToInt32(row["Vulnerability_Idn"]);
				Vul_ID = GlobalBiz.GetOptionalRowStringValue(row, "Vul_ID");
		
				// Download and Reboot fall back to DAuto and RUnknown when the column is missing
				// or null, since both cases throw inside these inner try blocks.
				try
				{
					Download = (DownloadEnum)Convert.ToInt32(row["Download"]);
				} 
				catch
				{
					Download = DownloadEnum.DAuto;
				}
				try 
				{
					Reboot = (RebootEnum)Convert.ToInt32(row["Reboot"]);
				} 
				catch 
				{
					Reboot = RebootEnum.RUnknown;
				}

				Hash = row["Hash"].ToString().Trim();
				if (row.Table.Columns.Contains ("FileSize") && Convert.IsDBNull (row["FileSize"]) == false) {
                    Size = Convert.ToInt32 (row["FileSize"]);
				}
				// CanRunSilent has no fallback: a missing or null value throws and fails the whole
				// Fill.
				CanRunSilent = (CanRunSilentEnum)Convert.ToInt32(row["CanRunSilent"]);

				return true;

			}
			catch(Exception exc) 
			{
				RollingLog.Log("Patch.Fill failed: " + exc.Message);
				return false;
			}
		}

		public override string ToString() {
			return Name;
		}

		public string SupercededByAsString {
			get {
				if (SupercededBy != null) {
					return SupercededBy.VulId;
				}
				return "";
			}
		}

		public CyviVia.ManagementSuite.PatchBiz.XML.SupercededByXML SupercededBy {
			get {
				return _supercededBy;
			}
			set {
				_supercededBy = value;
			}
		}

		/// <summary>
		/// True for Vulnerability, Update and AllTypes only.
		/// </summary>
		private static bool ShowSupercededColumn(Vulnerability.VulnerabilityType type) 
		{
			switch (type) {
				case Vulnerability.VulnerabilityType.Vulnerability:
				case Vulnerability.VulnerabilityType.Update:
				case Vulnerability.VulnerabilityType.AllTypes:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Deletes the PatchToPatchProduct and PatchToPlatform link rows before the Patch row. The
		/// three deletes are separate statements, so a failure part-way leaves the earlier deletes
		/// done and ID unchanged.
		/// </summary>
		public bool RemoveFromDB() 
		{
			try
			{
				CyviViaDatabase db = DB.db;
				ArrayList parms = new ArrayList();
				parms.Add(ID);
				// delete the associated PatchToPatchProduct records or they'll blow foreign
				// key constraints...
				db.ExecuteNonQueryP("DELETE from PatchToPatchProduct where Patch_Idn = ?", parms.ToArray());
				db.ExecuteNonQueryP("DELETE from PatchToPlatform WHERE Patch_Idn = ?", parms.ToArray());
				db.ExecuteNonQueryP("DELETE from Patch where Patch_Idn = ?", parms.ToArray());
				// Marks the object unsaved so later lazy reads do not query the deleted row.
				ID = -1;
				return true;
			}
			catch (Exception exc) 
			{
				RollingLog.Log ("Patch.Remove FAILED with exception: "  + exc.Message);
				return false;
			}
		}

		/// <summary>
		/// An empty list is written as null, so the Commands element is left out of the XML.
		/// </summary>
		public static byte[] GetCommandsAsBytes (ArrayList commands) {
			using (MemoryStream ms = new MemoryStream()) {
				CommandsContainer container = new CommandsContainer();
				container.Commands = commands;
				if (null != container.Commands && container.Commands.Count == 0) {
					container.Commands = null;
				}

				XmlSerializer ser = new XmlSerializer (typeof(CommandsContainer));
				ser.Serialize(ms, container);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Commands, file XMLs and registry keys are read from the backing fields, while the other
		/// members go through properties that call GetBlobData; on a saved patch, read a
		/// blob-backed getter first, or lists that were never loaded are written as absent.
		/// </summary>
		public byte[] GetBlobDataAsBytes() {
			using (MemoryStream ms = new MemoryStream()) {
				BlobDataContainer container = new BlobDataContainer();
				container.Commands = _commands;
				if (null != container.Commands && container.Commands.Count == 0) {
					container.Commands = null;
				}
				container.AssociatedFileXMLs = _associatedFileXMLs;
				container.AssociatedRegistryKeys = _associatedRegistryKeyXMLs;
				container.UninstallInfo = UninstallInfo;
				container.Advanced = Advanced;
				container.CustomVariables = CustomVariables;
				container.AdditionalFiles = AdditionalFiles;
				container.QueryFilter = QueryFilter;
				XmlSerializer ser = new XmlSerializer (typeof(BlobDataContainer));
				ser.Serialize(ms, container);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Does nothing when the Commands column is missing or null. Otherwise marks the blob
		/// loaded before parsing, so a parse failure logs the exception and the bytes decoded as
		/// UTF-8, leaves the current values in place and is not retried.
		/// </summary>
		public void GetBlobDataFromRow (DataRow row) {
			try {
				if (false == row.Table.Columns.Contains ("Commands")) {
					return;
				}
				if (row["Commands"] == System.DBNull.Value || row["Commands"] == null) {
					return;
				}

				_gotBlobData = true;
				byte[] commandBytes = row["Commands"] as byte[];
				using (MemoryStream ms = new MemoryStream (commandBytes)) {
					XmlSerializer ser = new XmlSerializer (typeof(BlobDataContainer));
					try {
						BlobDataContainer container = (BlobDataContainer) (ser.Deserialize(ms));
						// Commands goes through its setter and the other members are set on fields
						// or plain setters, so none of these assignments starts another load.
						Commands = container.Commands;
						_associatedRegistryKeyXMLs = container.AssociatedRegistryKeys;
						_associatedFileXMLs = container.AssociatedFileXMLs;
						UninstallInfo = container.UninstallInfo;
						Advanced = container.Advanced;
						_customVariables = container.CustomVariables;
						_additionalFiles = container.AdditionalFiles;
						_queryFilter = container.QueryFilter;
						// A blob without these elements, such as one written by
						// GetCommandsAsBytes, leaves them null; empty objects keep Clone, which
						// calls Clone on both, from failing.
						if (null == UninstallInfo) {
							UninstallInfo = new PatchUninstallXML();
						}
						if (null == Advanced) {
							Advanced = new ScriptXML();
						}
					}
					catch (Exception exc) {
						RollingLog.Log (exc.ToString());
						string s = System.Text.Encoding.UTF8.GetString (commandBytes);
						RollingLog.Log ("{0}", s);
						return;
					}
				}				
			}
			catch (Exception exc) {
				RollingLog.Log ("GetCommandsFromRow failed: " + exc.ToString());
			}
			return;
		}

		// this function is called on version 8.2 SP1 first start-up to bulk-upgrade the patches
		// from the old (8.2 schema) to the new format (8.2 SP1 format, with consolidated blob data and scripting)
		public static void UpgradeAllPatchesFrom81Schema() 
		{
			// Fetches patches of every state and type, then upgrades each in turn; a patch that
			// fails returns false and the loop goes on with the next.
			ProgressEvent.TriggerEvent(ProgressEventTypes.PETHot,
				PatchResources.GetString ("ProgressEvent.UpgradingPatchDefinitions"));
			
			// save the selected filter name, set the selectedFilterName filter to "", getting
			// all Patches from the DB, then reset the filter to its right value.
			string saveFilter = GlobalBiz.filters.selectedFilterName;
			// Restored right after the query, so the global filter is blank only while GetPatches
			// runs.
			GlobalBiz.filters.selectedFilterName = "";
			ArrayList patches = GetPatches (States.All, Vulnerability.VulnerabilityType.AllTypes, "");
			GlobalBiz.filters.selectedFilterName = saveFilter;
			
			foreach (Patch patch in patches) {
				patch.UpgradeFrom81Schema();
			}

			ProgressEvent.TriggerEvent(ProgressEventTypes.PETNormal,
				PatchResources.GetString ("ProgressEvent.CompletedUpgradingPatchDefinitions"));			
		}

		/// <summary>
		/// Fixed order: load the blob, stop early if it already has files or registry keys, read
		/// legacy VA_Registry then VA_File rows into the lists, save the blob, and only then delete
		/// the legacy rows. Any failure before the save returns false with the legacy rows intact,
		/// so a later run can try again.
		/// </summary>
		public bool UpgradeFrom81Schema() 
		{
			ProgressEvent.TriggerEvent (ProgressEventTypes.PETNormal,
				string.Format (PatchResources.GetString ("ProgressEvent.UpgradingRule"), Name));
			if (ID <= 0) {
				return false;
			}

			// Must run before the check below so a blob saved by an earlier upgrade is seen and
			// the patch is not upgraded twice.
			GetBlobData();

			// if this patch has already been updated, we upgraded before. let's just return true (assume success)
			if ((null != _associatedFileXMLs && _associatedFileXMLs.Count > 0) ||
				(null != _associatedRegistryKeyXMLs && _associatedRegistryKeyXMLs.Count > 0)) {
				ProgressEvent.TriggerEvent (ProgressEventTypes.PETNormal,
					PatchResources.GetString ("ProgressEvent.RuleAlreadyUpgraded"));
				return true;
			}

			if (false == UpdateAssociatedRegKeysFromOldDatabaseSchema()) {
				return false;
			}

			if (false == UpdateAssociatedFilesFromOldDatabaseSchema()) {
				return false;
			}

			if (false == SaveBlobData()) {
				return false;
			}

			// The delete result is ignored; the upgrade counts as successful once the blob is
			// saved.
			RemoveAssociatedRegKeysAndFilesFromDatabase();
			
			return true;
		}

		/// <summary>
		/// Uses its own connection and removes every VA_FILE and VA_Registry row for this ID;
		/// returns false after logging if either delete throws.
		/// </summary>
		public bool RemoveAssociatedRegKeysAndFilesFromDatabase()
		{
			try
			{
				// kill any residual VA_File and VA_Registry records (these would cause the source tree display to stall).
				using (CyviViaDatabase db = DB.GetFresh()) {
					ArrayList parms = new ArrayList();
					parms.Add(ID);
					// delete the associated VA_File records
					db.ExecuteNonQueryP("DELETE from VA_FILE where Patch_Idn = ?", parms.ToArray());
					// delete the associated VA_Registry records
					db.ExecuteNonQueryP("DELETE from VA_Registry where Patch_Idn = ?", parms.ToArray());
					return true;
				}
			}
			catch (Exception exc) 
			{
				RollingLog.Log ("Patch.Remove FAILED with exception: "  + exc.Message);
				return false;
			}


		}

		/// <summary>
		/// Overwrites only the commands column of the row for ID with a new serialization and
		/// reports failures as a warning event instead of throwing.
		/// </summary>
		public bool SaveBlobData() {
			try {
				using (CyviViaDatabase db = DB.GetFresh()) {
					byte[] blob = GetBlobDataAsBytes();
					db.ExecuteUpdateP("Patch", new string[] {"commands"}, new object[] {blob}, ID);
					return true;
				}
			}
			catch (Exception exc) {
				ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm,
					String.Format(PatchResources.GetString ("ProgressEvent.FailedToSaveBlobData"), exc.Message));
				return false;
			}
		}

		/// <summary>
		/// Always inserts a new row and takes the returned key as ID, even if this object already
		/// has one. Comments, Size and the blob-backed properties are read first, which may touch
		/// the database or disk.
		/// </summary>
		public bool SaveNew() {
			try {
				CyviViaDatabase db = DB.db;
				bool ignoreFlag = false;
				if ( State == PatchBiz.Patch.States.Enabled )
				{
					ignoreFlag = false;
				} 
				else
				{
					ignoreFlag = true;
				}
				byte[] blob = GetBlobDataAsBytes();
				// A Hash longer than 32 characters is replaced by an empty string with a warning,
				// which also makes FileOutOfDate treat the file as having nothing to compare.
				if (Hash.Length > 32)
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm, 
						String.Format(PatchResources.GetString ("EventText.InvalidHash"), this.Name));
					this.Hash = "";
				}
				// SupercededByVulID is stored as null when there is no superseding vulnerability.
				string superseded = null;
				if (null != SupercededBy) {
					superseded = SupercededBy.VulId;
				}

				int numCommentBytes = System.Text.Encoding.UTF8.GetByteCount(this.Comments);
				// On Oracle, when the blob bytes plus the UTF-8 byte count of Comments reach 4000,
				// the row is inserted without commands and the blob is written by a following
				// update keyed on PATCH_IDN; a 3,900-byte blob with 150 comment bytes takes this
				// path. Other databases always use one insert.
				if (blob.Length + numCommentBytes >= 4000 && db.IsOracle)
				{
					string [] remainingFields = new string[] {"UniqueFilename", "Vulnerability_Idn", "Name", "URL", "Ignore", "Hash", "FileSize", "comments", "CanRunSilent", "Uninstallable", "Download", "Reboot", "SupercededByVulID"};

					// The values must stay in the same order as remainingFields, and the next
					// branch's values in the order of fields.
					ID = db.ExecuteInsertP("Patch", remainingFields, UniqueFilename, Vulnerability_Idn, Name, URL, ignoreFlag, Hash, Size, Comments, CanRunSilent, UninstallInfo.canBeUninstalled, (int)Download, (int)Reboot, superseded);
				
					db.ExecuteUpdateP("Patch", new string[]{"commands"}, new object[]{blob}, ID, "PATCH_IDN");
				}
				else
				{
					string [] fields = new string[] {"UniqueFilename", "Vulnerability_Idn", "Name", "URL", "Ignore", "Hash", "FileSize", "comments", "commands", "CanRunSilent", "Uninstallable", "Download", "Reboot", "SupercededByVulID"};
					
					ID = db.ExecuteInsertP("Patch", fields, UniqueFilename, Vulnerability_Idn, Name, URL, ignoreFlag, Hash, Size, Comments, blob, CanRunSilent, UninstallInfo.canBeUninstalled, (int)Download, (int)Reboot, superseded);					
				}

				return true;
			}
			catch (Exception exc) {
				ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm, 
					String.Format(PatchResources.GetString ("EventText.FailedToSavePatch"), this.Name, exc.Message));
				RollingLog.Log ("Patch.Save: " + exc.ToString());
				return false;
			}
		}

		/// <summary>
		/// Returns enabled patches whose superseding vulnerability exists and is enabled or itself
		/// superseded, as built in the EnabledAndSuperceded case of GetPatches.
		/// </summary>
		public static ArrayList GetSupercededPatches() {
			return GetPatches (States.EnabledAndSuperceded, Vulnerability.VulnerabilityType.AllTypes, "");
		}

		/// <summary>
		/// Returns at once when the state is unchanged. State changes in memory before the database
		/// write, so after a logged failure the object can differ from the row; unsaved patches
		/// change only in memory.
		/// </summary>
		public void UpdateState(States newState) {
			if (State == newState) {
				return;
			}

			try {
				using (CyviViaDatabase db = DB.GetFresh()) {
					// this is to keep the Vulnerability's LastModified and LastModifiedByID values correct.
					bool ignoreFlag = (newState == States.Disabled);
					State = newState;
					if (ID > 0) {
						db.ExecuteUpdateP ("Patch", new string[] {"Ignore"}, new object[] {ignoreFlag}, ID);
						// A missing vulnerability skips the re-serialization.
						Vulnerability v = Vulnerability.Find (Vulnerability_Idn);
						if (null != v) {
							VulnerabilityLeanXML xml = new VulnerabilityLeanXML (v);
							xml.SerializeToDB();
						}
					}
				}
			}
			catch (Exception exc) {
				RollingLog.Log ("Patch.UpdateIgnore failed: " + exc.Message);
			}
		}

		/// <summary>
		/// Runs at most once per instance: the flag is set before the ID check and the query, so
		/// unsaved patches and failed queries are never retried. Only the Commands column is
		/// selected and handed to GetBlobDataFromRow.
		/// </summary>
		public void GetBlobData() {
			if (_gotBlobData == true) {
				return;
			}
			_gotBlobData = true;
			if (ID <= 0) {
				return;
			}
			try {
				CyviViaDatabase db = DB.db;
				DataRow row = db.ExecuteRow(string.Format("SELECT p.Commands FROM Patch p WHERE p.Patch_Idn = ({0})", ID));
				if(row != null ) {
					GetBlobDataFromRow (row);
				}
			}
			catch (Exception exc) {
				RollingLog.Log ("GetCommands failed " + exc.ToString());
			}
		}

		/// <summary>
		/// Resets the once-only settings read, sets the mask to AvQuarantineFailed and clears
		/// PatchSources.Sources, which makes IsLocal return false and the path properties fail
		/// until sources are assigned again.
		/// </summary>
		public static void ClearStaticValues() 
		{
			_alreadyReadInPatchSettings = false;
			_avMask = PatchSources.AVAlertMask.AvQuarantineFailed;	
			PatchSources.Sources = null;
		}

		/// <summary>
		/// Reads AvAlertMask from PatchSettings on the first call only and passes it to
		/// OutbreakChecker.
		/// </summary>
		private static void ReadPatchSettingsValues()
		{
			if (false == _alreadyReadInPatchSettings) {
				_alreadyReadInPatchSettings = true;
				_avMask = (PatchSources.AVAlertMask) PatchSettings.GetIntValue ("AvAlertMask");
				OutbreakChecker.SetAVAlertMask (_avMask);
			}
		}

		/// <summary>
		/// Security-type actions are collected and written in one RecordActions call after the
		/// loop; all others go one at a time to SetPatchInstallStatus, and those of type 80 are
		/// also counted in numAVEvents. An exception stops the loop and skips RecordActions, but
		/// numAVEvents keeps the count reached so far.
		/// </summary>
		public static void UpdateActionHistory ( int computer_idn, out int numAVEvents, CyviVia.ManagementSuite.PatchBiz.XML.Action [] actions ) {
			numAVEvents = 0;
			List <CyviVia.ManagementSuite.PatchBiz.XML.Action> securityActions = new List <CyviVia.ManagementSuite.PatchBiz.XML.Action>();
			try {
				CyviViaDatabase db = DB.db;
				foreach (CyviVia.ManagementSuite.PatchBiz.XML.Action action in actions) {
					if (SecurityAction.IsSecurityActionType (action.type)) {
						securityActions.Add (action);
					} else {
						if (action.type == 80) {
							numAVEvents++;
						}
						SetPatchInstallStatus (computer_idn, action.name, action.status, action.code, action.date, action.user, action.type);
					}
				}
				SecurityAction.RecordActions (db, computer_idn, securityActions);
			} catch ( Exception exc ) {
				RollingLog.Log ( exc.ToString() );
			}
		}

		// This called from the console to send patch information to the right tables.
		// The int argument 'type' was previously a bool existingVul, and since all AV events
		// are Spyware and all patch events are not, we can use that same param as is.
		public static void SetPatchInstallStatus(int Computer_Idn, string patch,
			string status, int iStatus, int time, int type) 
		{
			try {
				SetPatchInstallStatus (Computer_Idn, patch, status, iStatus, time, null, type);
			} 
			catch (Exception exc) {
				RollingLog.Log ("SetPatchInstallStatus failed: " + exc.Message);
			}
		}

		/// <summary>
		/// A time of 0 or less means now by the database clock; a positive value goes through
		/// TimeTToDateTime. Type 80 only makes sure the alert settings are loaded, while any other
		/// type updates CVDetected and the matching CVResults entries. A negative type is replaced
		/// by the lowest vulnerability type among patches with this unique filename before the
		/// PatchInstallRecord is saved.
		/// </summary>
		public static void SetPatchInstallStatus(int Computer_Idn, string patch,
			string status, int iStatus, int time, string currentUser, int type) 
		{
			try {
				DateTime dtDate;
				if (time > 0) {
					dtDate = CyviVia.ManagementSuite.Database.Database.TimeTToDateTime(time);
				} else {
					CyviViaDatabase db = Data.DB.db;
					dtDate = db.GetDate();
				}
				// The order iStatus, Computer_Idn, patch matches the placeholders of the
				// CVDetected update; the list is cleared and reused for the type lookup below.
				ArrayList parms = new ArrayList();
				parms.Add(iStatus);
				parms.Add(Computer_Idn);
				parms.Add(patch);
				if (80 == type) {
					// record AV events in a separate place (not CVDetected/CVResults)
					ReadPatchSettingsValues();
				} else {
					CyviVia.ManagementSuite.Data.DB.db.ExecuteNonQueryP("Update CVDetected SET PatchInstallSucceeded = ? WHERE Computer_Idn = ? AND Patch = ?", parms.ToArray());
					// Only the CVResults changes are inside this transaction; the CVDetected
					// update above has already run. A failure here is rolled back and logged, and
					// the install record is still saved below.
					CyviVia.ManagementSuite.Data.DB.db.BeginTransaction();
					try {
						CVResults cvr = CVResults.Find(Computer_Idn);
						bool changed = false;
						foreach (CVResult r in cvr.EntriesTable.Values) {
							// Every entry whose Patch equals the name gets the new status, and
							// Save runs only if at least one matched.
							if (r.Patch.CompareTo(patch) == 0) {
								r.PatchInstallSucceeded = iStatus;
								r.PatchInstallStatus = status;
								r.PatchInstallDate = dtDate;
								changed = true;
							}
						}
						if (changed == true) {
							cvr.Save();
						}
						CyviVia.ManagementSuite.Data.DB.db.CommitTransaction();
					} catch (Exception e1) {
						ManagementSuite.Data.DB.db.RollbackTransaction();
                        RollingLog.Log(e1.ToString());
                    }
				}
				if (type < 0) {
					parms.Clear();
					parms.Add(patch);
					string vul_type = String.Format("SELECT min(type) FROM vulnerability WHERE vulnerability_idn in (SELECT vulnerability_idn FROM Patch where UniqueFileName = ?)", Computer_Idn);
					type = CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarStringParameters(vul_type, 0, parms);
				}
				PatchInstallRecord pir = new PatchInstallRecord(Computer_Idn, patch, iStatus,
					dtDate, status, currentUser,type);
				pir.Save(CyviVia.ManagementSuite.Data.DB.db);
			} catch (Exception exc) {
			    RollingLog.Log("SetPatchInstallStatus failed: " + exc.Message);
			}
			return;
		}
		

		/// <summary>
		/// Builds one SELECT that joins Vulnerability, Patch and a superseding Vulnerability v2.
		/// The state adds WHERE text, a type other than AllTypes adds v.Type, and currentFilterSQL
		/// is appended as given, so a non-empty filter must begin with AND. Rows come back ordered
		/// by p.Name; a null table, a row that Fill rejects or any other exception makes the call
		/// return null.
		/// </summary>
		public static ArrayList GetPatches(States state, Vulnerability.VulnerabilityType type, string currentFilterSQL)  
		{
			string stateSQL = "";
			// The default join is outer, so patches with no superseding vulnerability still appear
			// with null v2 columns; v2 must share the patch vulnerability's language or be INTL.
			string supercedingTable = "left outer join Vulnerability v2 on v2.Vul_ID = p.SupercededByVulID And (v2.Lang in (Select Lang from vulnerability where vulnerability_idn = p.Vulnerability_Idn) OR v2.Lang = 'INTL') ";
			string selectAdditions = "";

			switch (state) 
			{
				case States.Enabled:
					stateSQL = "AND p.Ignore = 0 AND v.Status = 1 ";
					break;
				case States.Disabled:
					stateSQL = "AND (p.Ignore = 1 OR v.Status != 1) ";
					break;
				// Replaces the outer join with a plain join constrained below, so only patches
				// whose superseding vulnerability exists in a matching language and is enabled or
				// itself superseded are returned.
				case States.EnabledAndSuperceded:
					supercedingTable = ", Vulnerability v2 ";
					stateSQL = "AND p.Ignore = 0 AND v.Status = 1 ";
					stateSQL += "AND p.SupercededByVulID = v2.Vul_ID and (v2.Status = 1 OR v2.SupercededState > 0) AND (v2.Lang = v.Lang or v2.Lang = 'INTL') ";
					break;

				// Selects enabled, superseded patches whose named replacement has no enabled or
				// superseded row in a matching language.
				case States.EnabledAndReplacementNotFound:
					stateSQL = "AND p.Ignore = 0 AND v.Status = 1 ";
					stateSQL += "AND v.SupercededState > 0 AND p.SupercededByVulID is not NULL and p.SupercededByVulID != '' and p.SupercededByVulID NOT in (select Vul_ID from Vulnerability v2 where (v2.Status = 1 OR v2.SupercededState > 0) and (v2.Lang = v.Lang OR v2.Lang = 'INTL')) ";
					break;

				case States.All:
					break;
				default:
					break;
			}
			if (type != CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.AllTypes) 
			{
				// No leading space is added; it follows stateSQL, which ends with a space when
				// set.
				stateSQL += string.Format("AND v.Type = {0}", Convert.ToInt32(type));
			}
			try {
				ArrayList patchList = new ArrayList();
				CyviViaDatabase db = DB.db;
				// don't need the join for all platforms
				if (!string.IsNullOrEmpty(currentFilterSQL) && currentFilterSQL.ToLower().Contains(" platform."))
					supercedingTable += ", platform, PatchToPlatform p2p ";
				string sql = string.Format("SELECT DISTINCT v.Type, v.Status as VulnerabilityStatus, v.Severity, v.Lang, v.PublishDate, v.Fixable, v.Vendor, v.AutoFix, v.vulnerability_idn, v.Vul_ID, p.Patch_Idn, p.Vulnerability_Idn, p.UniqueFilename, p.URL, p.Name, p.Ignore, p.Hash, p.FileSize, p.CanRunSilent, p.Download, p.Reboot, p.SupercededByVulID " + selectAdditions + ", v2.Autofix as SupercedingVulAutoFix, v2.Status as SupercedingVulStatus " +
						"From Vulnerability v, Patch p " + supercedingTable +  
						" WHERE v.vulnerability_idn = p.vulnerability_idn {0} {1} ORDER by p.Name",
						stateSQL, currentFilterSQL);				
				DataTable dt = db.ExecuteDataTable(sql);
				if (dt == null)
					return null;
				foreach (DataRow row in dt.Rows) {
					Patch p = new Patch(row);
					patchList.Add(p);
				}
				return patchList;
			}
			catch {
				return null;
			}
		}

		public static ArrayList GetIncludedPatches() {
			return GetIncludedPatches(false);
		}

		public static ArrayList GetIncludedPatches(bool bDetectedOnly) {
			return GetIncludedPatches(bDetectedOnly, "");
		}

		/// <summary>
		/// Entries may be Vulnerability objects or boxed ints. IDs go into IN lists of up to 101,
		/// because a batch is sent once the counter passes 100 or the last entry is reached: 250
		/// IDs run three queries of 101, 101 and 48 IDs. A null or empty filter returns all
		/// included patches.
		/// </summary>
		public static ArrayList GetIncludedPatches(bool bDetectedOnly, ArrayList vulnerabilityIdnsFilter) {
			ArrayList all = new ArrayList();
			if (null == vulnerabilityIdnsFilter || 0 == vulnerabilityIdnsFilter.Count) {
				return GetIncludedPatches(bDetectedOnly, "");
			}

			string vulnerabilityIdnList = "";
			int commaSeparatedCount = 0;
			for (int vulnerabilityIdnsIndex = 0; vulnerabilityIdnsIndex < vulnerabilityIdnsFilter.Count; vulnerabilityIdnsIndex++) {
				int theVulnerabilityIdn;

				if (vulnerabilityIdnsFilter[vulnerabilityIdnsIndex] is Vulnerability) {
					theVulnerabilityIdn = ((Vulnerability)vulnerabilityIdnsFilter[vulnerabilityIdnsIndex]).ID;
				} else {
					theVulnerabilityIdn = (int)(vulnerabilityIdnsFilter[vulnerabilityIdnsIndex]);
				}

				if (vulnerabilityIdnList.Length > 0) {
					vulnerabilityIdnList += ",";
				}
				vulnerabilityIdnList += theVulnerabilityIdn;
				commaSeparatedCount++;
				if (commaSeparatedCount > 100 || vulnerabilityIdnsIndex == (vulnerabilityIdnsFilter.Count - 1)) {
					string singleQueryFilter = "p.Vulnerability_Idn in (" + vulnerabilityIdnList + ")";
					ArrayList patchesMatchingthisQueryFilter = GetIncludedPatches(bDetectedOnly, singleQueryFilter);
					all.AddRange(patchesMatchingthisQueryFilter);
					commaSeparatedCount = 0;
					vulnerabilityIdnList = "";
				}
			}
			return all;
		}

		
		/// <summary>
		/// Returns enabled patches of enabled vulnerabilities. Without bDetectedOnly one query
		/// runs; with it, the first pass takes patches whose unique filename appears in CVDetected
		/// for a vulnerability whose type is not 8, the second adds every patch whose vulnerability
		/// type is 8, and the result joins both. additionalFilter is ANDed onto each pass, and a
		/// null table or an exception returns null.
		/// </summary>
		public static ArrayList GetIncludedPatches(bool bDetectedOnly, string additionalFilter) 
		{
			try {
				ArrayList all = new ArrayList();
				CyviViaDatabase db = DB.db;

				for (int q = 0; q < 2; q++) {
					string str_filter = ""; 
					if (bDetectedOnly) {
						if (q == 0) {
							str_filter = @"AND (v.vulnerability_idn in (select v.vulnerability_idn from vulnerability v (nolock), CVDetected cv (nolock)
											WHERE cv.Vulnerability_Idn = v.Vulnerability_Idn AND v.Type <> 8 AND cv.Patch = p.UniqueFilename))";
						} else {
							str_filter = "AND v.Type = 8";
						}
					}

					if (null != additionalFilter && additionalFilter.Length > 0) {
						str_filter = str_filter + " AND " + additionalFilter;
					}
					
					string patch_query = String.Format(@"SELECT DISTINCT
															p.Patch_Idn, p.Vulnerability_Idn, p.UniqueFilename, p.URL, p.Name, p.Ignore, p.Hash, p.FileSize, p.CanRunSilent, p.Download, p.Reboot,
															v.Vul_ID, v.Vendor, v.Lang, v.Type FROM Patch p (nolock), Vulnerability v (nolock)
															WHERE v.vulnerability_idn = p.vulnerability_idn {0} AND v.Status = 1
															AND p.Ignore = 0", str_filter);
                    // Removing the hints lets the same query text run on Oracle.
                    if (db.IsOracle)
                        patch_query = patch_query.Replace("(nolock)", "");
					DataTable t = db.ExecuteDataTable(patch_query);
					if (t == null) {
						return null;
					}
					foreach (DataRow patch_row in t.Rows) {
						Patch np1 = new Patch(patch_row);
						all.Add(np1);
					}
					if (! bDetectedOnly) {
						break;
					}
				}

				return all;
			}
			catch (Exception exc) {
				RollingLog.Log ("Patch.GetIncludedPatches failed: " + exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Rebuilds the registry list from legacy VA_Registry rows in key order, replacing what the
		/// list held; an unsaved patch, a null table or an exception returns false, the last two
		/// with a warning event.
		/// </summary>
		public bool UpdateAssociatedRegKeysFromOldDatabaseSchema() {
			if (ID <= 0) {
				return false;
			}
			// this function is retained for upgrading from pre 8.2sp1
			try {
				using(CyviViaDatabase db = DB.GetFresh()) {
					DataTable t = db.ExecuteDataTable(string.Format("Select * from VA_Registry r WHERE r.Patch_idn = {0} ORDER BY r.VA_Registry_Idn", ID));
					if(t == null ) {
						ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm, PatchResources.GetString ("ProgressEvent.FailedToUpdateRegistry1"));
						return false;
					}
					_associatedRegistryKeyXMLs = new ArrayList();
					foreach(DataRow row in t.Rows) {
						VA_RegistryXML r = new VA_RegistryXML (new VA_Registry(row));
						_associatedRegistryKeyXMLs.Add(r);
					}
					return true;
				}
			} catch (Exception exc) {
				ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm,
					String.Format (PatchResources.GetString ("ProgressEvent.FailedToUpdateRegistry2"), exc.Message));
				return false;
			}
		}

		/// <summary>
		/// Same as the registry version, reading VA_File rows into the file list.
		/// </summary>
		public bool UpdateAssociatedFilesFromOldDatabaseSchema() {
			if (ID <= 0) {
                return false;
			}
			// this function is retained for upgrading from pre 8.2sp1
			try {
				using(CyviViaDatabase db = DB.GetFresh()) {
					DataTable t = db.ExecuteDataTable(string.Format("Select * from VA_File f WHERE f.Patch_idn = {0} ORDER BY f.VA_File_Idn", ID));
					if(t == null ) {
						ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm, PatchResources.GetString ("ProgressEvent.FailedToUpdateFile1"));
						return false;
					}
					_associatedFileXMLs = new ArrayList();
					foreach(DataRow row in t.Rows) {
						VA_FileXML r = new VA_FileXML (new VA_File(row));
						_associatedFileXMLs.Add(r);
					}
                    return true;
				}
			} catch (Exception exc) {
                ProgressEvent.TriggerEvent(ProgressEventTypes.PETWarm,
					String.Format (PatchResources.GetString ("ProgressEvent.FailedToUpdateFile2"), exc.Message));
				return false;
			}
		}

		/// <summary>
		/// Unwraps each VA_FileXML to its _f object; the getter loads the blob first.
		/// </summary>
		public virtual ArrayList GetAssociatedFiles() {
			if( AssociatedFileXMLs == null ) {
				return null;
			}
			ArrayList FileList = new ArrayList();
			foreach(VA_FileXML vfx in AssociatedFileXMLs) {
				FileList.Add(vfx._f);
			}
			return FileList;
		}

		/// <summary>
		/// Unwraps each VA_RegistryXML to its _r object in the same way.
		/// </summary>
		public virtual ArrayList GetAssociatedRegKeys() {
			if( AssociatedRegistryKeyXMLs == null ) {
				return null;
			}
			ArrayList RegList = new ArrayList();
			foreach( VA_RegistryXML vfx in AssociatedRegistryKeyXMLs ) {
				RegList.Add(vfx._r);
			}
			return RegList;
		}

		/// <summary>
		/// Joins PatchToPatchProduct with PatchProduct for this ID; returns null for an unsaved
		/// patch, a null table or any exception, which AssociatedProductIDs treats as no products.
		/// </summary>
		public virtual ArrayList GetAssociatedProducts() {
			if (ID <= 0) {
				return null;
			}
			try {
				ArrayList RetList = new ArrayList();
				CyviViaDatabase db = DB.db;
				DataTable t = db.ExecuteDataTable(string.Format("Select p.*, " + PatchProduct.ColumnsToGet + " from PatchToPatchProduct p, PatchProduct pp WHERE p.Patch_idn = {0} AND p.PatchProduct_Idn = pp.PatchProduct_Idn", ID));
				if(t == null ) {
					return null;
				}
				foreach(DataRow row in t.Rows) {
					PatchProduct pp = new PatchProduct(row);
					RetList.Add(pp);
				}
				return RetList;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Same query as GetAssociatedProducts, but returns trimmed Prod_ID strings read from the
		/// rows without building PatchProduct objects.
		/// </summary>
		public virtual ArrayList GetAssociatedProductIDs() {
			if (ID <= 0) {
				return null;
			}
			try {
				ArrayList RetList = new ArrayList();
				CyviViaDatabase db = DB.db;
				DataTable t = db.ExecuteDataTable(string.Format("Select p.*, " + PatchProduct.ColumnsToGet + " from PatchToPatchProduct p, PatchProduct pp WHERE p.Patch_idn = {0} AND p.PatchProduct_Idn = pp.PatchProduct_Idn", ID));
				if(t == null ) {
					return null;
				}
				foreach(DataRow row in t.Rows) {
					RetList.Add(row["Prod_ID"].ToString().Trim());
				}
				return RetList;
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Creates and saves a Platform named by the prefix when none exists, passing the prefix
		/// for both constructor arguments; a failed save returns false before any link is made.
		/// </summary>
		public bool AssociateWithPlatform(string prefixName) {
			Platform p = Platform.Find(prefixName);
			if (p == null) {
				p = new Platform(prefixName, prefixName);
				if (! p.Save()) {
					RollingLog.Log("Patch.AssociateWithPlatform failed to find platform " + prefixName);
					return false;
				}
			}
			return AssociateWithPlatform(p.ID);
		}
		/// <summary>
		/// Inserts the PatchToPlatform link only when no row for this pair exists, so calling it
		/// twice leaves one link.
		/// </summary>
		public bool AssociateWithPlatform(int platformID) {
			try {
				CyviViaDatabase db = DB.db;
				// do nothing if we're already associated with the Platform:
				DataRow row = db.ExecuteRow(String.Format("SELECT Patch_Idn from PatchToPlatform WHERE Patch_Idn = {0} AND Platform_Idn = {1}", ID, platformID));
				if (row == null) {
					db.ExecuteInsertP("PatchToPlatform",
						new string[] {"Patch_Idn", "Platform_Idn"},
						ID, platformID);
				}
				return true;
			}
			catch (Exception exc) {
				RollingLog.Log(string.Format(
					"Patch.AssociateWithPlatform failed for produc t {0}: {1}",
					Name, exc.Message));
				return false;
			}
		}

		/// <summary>
		/// Returns Platform objects joined through PatchToPlatform, or null for an unsaved patch or
		/// a failure, which AssociatedPlatformPrefixes turns into an empty cached list.
		/// </summary>
		public virtual ArrayList GetAssociatedPlatforms() {
			if (ID <= 0) {
				return null;
			}
			try {
				ArrayList RetList = new ArrayList();
				CyviViaDatabase db = DB.db;
				DataTable t = db.ExecuteDataTable(string.Format("Select * from PatchToPlatform p, Platform f WHERE p.Patch_idn = {0} AND p.Platform_Idn = f.Platform_Idn", ID));
				if(t == null ) {
					return null;
				}
				foreach(DataRow row in t.Rows) {
					Platform pp = new Platform(row);
					RetList.Add(pp);
				}
				return RetList;
			} catch (Exception exc) {
				RollingLog.Log ("Patch.GetAssociatedPlatforms failed: " + exc.Message);
				return null;
			}
		}

		/// <summary>
		/// Built once from GetAssociatedVulnerability when Vulnerability_Idn is positive; stays
		/// null otherwise unless assigned.
		/// </summary>
		public VulnerabilityXML AssociatedVulnerabilityXML {
			get {
				if (_associatedVulnerabilityXML == null && Vulnerability_Idn > 0) {
					_associatedVulnerabilityXML =
						new VulnerabilityXML(GetAssociatedVulnerability());
				}
				return _associatedVulnerabilityXML;
			}
			set {
				_associatedVulnerabilityXML = value;
			}
		}

		public Vulnerability GetAssociatedVulnerability() {
			return (Vulnerability.Find(Vulnerability_Idn));
		}

		/// <summary>
		/// Keeps patches that have a unique filename, are not '*' repair-only patches and are not
		/// spyware; a '*' name with CanRepair false still passes.
		/// </summary>
		public static ArrayList GetDownloadablePatches(ArrayList patchList) {
			ArrayList downloadablePatches = new ArrayList();
			foreach (Patch aPatch in patchList) {
				if (aPatch.UniqueFilename == null || aPatch.UniqueFilename.Length == 0)
					continue;
				if (aPatch.CanRepairWithoutPatch)
					continue;
				if (aPatch.Type == CyviVia.ManagementSuite.PatchBiz.Vulnerability.VulnerabilityType.Spyware) {
					continue;
				}
				downloadablePatches.Add(aPatch);
			}

			return downloadablePatches;
		}

		/// <summary>
		/// True when this computer's CVResults has an entry with PatchDetected PDYes whose Patch
		/// equals UniqueFilename; no CVResults means false.
		/// </summary>
		public bool DoesComputerHavePatchInstalled(int idn) {
			CVResults r = CVResults.Find(idn);
			if (r == null) {
				return false;
			}

			foreach (CVResult cvr in r.EntriesTable.Values) {
				if (cvr.PatchDetected == Vulnerability.PatchDetectedEnum.PDYes &&
						cvr.Patch.CompareTo(UniqueFilename) == 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Throws on a null or empty set, and loads CVResults once per computer in the set, keeping
		/// input order.
		/// </summary>
		public List <int> GetComputerIDsWithPatchInstalled(List <int> fromSet) {
			List <int> computerIDs = new List <int>();
			if (null == fromSet || 0 == fromSet.Count) {
				throw new Exception ("GetComputerIDsWithPatchInstalled does not support searching the entire computer list");
			}
			foreach (int computerID in fromSet) {
				if (DoesComputerHavePatchInstalled (computerID))
					computerIDs.Add (computerID);
			}
			return computerIDs;
		}

		/// <summary>
		/// Parameterized query; uniqueName is matched against both UniqueFilename and Name, and the
		/// language must match exactly. Only the first row is used when several match, and no row,
		/// a failed Fill or any other error returns null.
		/// </summary>
		public static Patch Find(string Vul_ID, string uniqueName, string lang) {
			string patchQuery = null;
			try {
				using (CyviViaDatabase db = DB.GetFresh()) {
					patchQuery = "SELECT distinct p.Patch_Idn, p.Vulnerability_Idn, p.UniqueFilename, p.URL, p.Name, p.Ignore, p.Hash, p.FileSize, p.CanRunSilent, p.Download, p.Reboot, v.Vendor, v.Lang" +
						" FROM Patch p, Vulnerability v WHERE p.Vulnerability_Idn = v.Vulnerability_Idn AND v.VUL_ID = ?" +
						" AND (p.UniqueFilename = ? OR p.Name = ?) AND v.Lang = ?";
					DataTable t = db.ExecuteDataTableP(patchQuery, Vul_ID, uniqueName, uniqueName, lang);
					if(t == null ||
							t.Rows.Count < 1 ) {
						return null;
					}
					Patch p = new Patch(t.Rows[0]);
					return p;
				}
			}
			catch (Exception exc) {
				RollingLog.Log("Patch.Find failed: " + exc.ToString());
				return null;
			}
		}

		/// <summary>
		/// Builds a field-by-field copy in which list members are rebuilt from each element's
		/// Clone; reading them on this patch loads the blob and runs the product and platform
		/// queries. Any exception, including a null UninstallInfo or Advanced, returns null rather
		/// than a partial copy.
		/// </summary>
		public object Clone() {
			Patch p = new Patch();
			p.ID = this.ID;
			p._gotBlobData = this._gotBlobData;
			try {
				if (null != this.AssociatedFileXMLs) {
					p.AssociatedFileXMLs = new System.Collections.ArrayList();
					foreach (VA_FileXML f in this.AssociatedFileXMLs) {
						p.AssociatedFileXMLs.Add (f.Clone());
					}
				}
				if (null != this.AssociatedRegistryKeyXMLs) {
					p.AssociatedRegistryKeyXMLs = new System.Collections.ArrayList();
					foreach (VA_RegistryXML r in this.AssociatedRegistryKeyXMLs) {
						p.AssociatedRegistryKeyXMLs.Add (r.Clone());
					}
				}
				if (null != this.AssociatedProductIDs) {
					p.AssociatedProductIDs = new System.Collections.ArrayList();
					foreach (string prodID in this.AssociatedProductIDs) {
						p.AssociatedProductIDs.Add (prodID.Clone());
					}
				}
				if (null != this.AssociatedPlatformPrefixes) {
					p.AssociatedPlatformPrefixes = new System.Collections.ArrayList();
					foreach (string platPrefix in this.AssociatedPlatformPrefixes) {
						p.AssociatedPlatformPrefixes.Add (platPrefix.Clone());
					}
				}
				if (null != this.Commands) {
					p.Commands = new System.Collections.ArrayList();
					foreach (PatchCommand pc in this.Commands) {
						p.Commands.Add (pc.Clone());
					}
				}
				if (null != this.CustomVariables) {
					p.CustomVariables = new System.Collections.ArrayList();
					foreach (CustomVariableXML cvx in this.CustomVariables) {
						p.CustomVariables.Add (cvx.Clone());
					}
				}
				if (null != this.AdditionalFiles) {
					p.AdditionalFiles = new List<AdditionalFile>();
					foreach (AdditionalFile vf in this.AdditionalFiles) {
						p.AdditionalFiles.Add(vf.Clone());
					}
				}
				if (null != this.QueryFilter) {
					p.QueryFilter = (string)this.QueryFilter.Clone();
				}
				p.UninstallInfo = (PatchUninstallXML)this.UninstallInfo.Clone();
				p.Advanced = (ScriptXML)this.Advanced.Clone();
				p.Comments = this.Comments;
				p.Name = this.Name;
				p.UniqueFilename = this.UniqueFilename;
				p.Hash = this.Hash;
				p.Size = this.Size;
				p.Name = this.Name;
				p.URL = this.URL;
				p.Vul_ID = this.Vul_ID;
				p.Lang = this.Lang;
				p.Vulnerability_Idn = this.Vulnerability_Idn;
				p.State = this.State;
				p.CanRunSilent = this.CanRunSilent;
				p.Download = this.Download;
				p.Reboot = this.Reboot;
				p._associatedVulnerabilityXML = this._associatedVulnerabilityXML;
				p.CanRepair = this.CanRepair;
				p.SupercededBy = this.SupercededBy;
				p.VulnerabilityStatus = this.VulnerabilityStatus;
                p.SupercedingVulStatus = this.SupercedingVulStatus;
				p.AutoFix = this.AutoFix;
				p.SupercedingVulAutoFix = this.SupercedingVulAutoFix;
			}
			catch (Exception) {
				return null;
			}
			return p;
		}

		/// <summary>
		/// Inserts a six-character tag derived from url plus filename before the extension: the
		/// four hash bytes give eight Base64 characters ending in "==", which are trimmed, and '/'
		/// and '+' become '_' and '-'. "setup.exe" becomes "setup.&lt;tag&gt;.exe". A name with no
		/// dot, or a dot only at index 0, keeps its full text and ends with an empty extension, as
		/// in "readme.&lt;tag&gt;.".
		/// </summary>
		public static string MakeUniqueFilename(string url, string filename) 
		{
			string longID = url + filename;

			// get 4 byte hash, and compute its Base64 representation.
			CRC32 hasher = new CRC32();
			// ASCII encoding turns non-ASCII characters into '?', so names that differ only in
			// such characters get the same tag.
			byte[] hash = hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes (longID));
			longID = Convert.ToBase64String (hash);

			// replace / and +, which might adversely effect a URL-like string,
			// and get rid of any trailing =
			longID = longID.Replace ("/", "_");
			longID = longID.Replace ("+", "-");
			longID = longID.TrimEnd(new Char[] {'='});

			// "file" part of name:            
			int last_location_of_dot = filename.LastIndexOf (".");
			string extension = "";
			if (last_location_of_dot > 0) {
				extension = filename.Substring (last_location_of_dot+1);
				filename = filename.Substring (0, last_location_of_dot);
			}
			// add our ID
			return filename + "." + longID + "." + extension;
		}

		/// <summary>
		/// Uses the current URL and Name, and through the UniqueFilename setter also turns
		/// CanRepair on.
		/// </summary>
		public void CalculateUniqueFilename() {
			UniqueFilename = MakeUniqueFilename (URL, Name);
		}

		public ArrayList Commands {
			get {
				GetBlobData();
				return this._commands;
			}
			set {
				this._commands = value;
			}
		}

		/// <summary>
		/// Ignores commands whose Type is "NO_OP" and appends to the backing list directly, without
		/// loading the stored blob first.
		/// </summary>
		public void AddCommand(CyviVia.ManagementSuite.PatchBiz.PatchCommand command) 
		{
			if(command.Type == "NO_OP") 
			{
				return;
			}

			if(this._commands == null) 
			{
				this._commands = new ArrayList();
			}

			this._commands.Add(command);
		}

		/// <summary>
		/// Goes through UninstallInfo, so unlike AddCommand it loads the stored blob before adding;
		/// NO_OP commands are skipped here too.
		/// </summary>
		public void AddUninstallCommand(CyviVia.ManagementSuite.PatchBiz.PatchCommand command) 
		{
			if(command.Type == "NO_OP") 
			{
				return;
			}

			if(null == UninstallInfo) 
			{
				UninstallInfo = new PatchUninstallXML();
			}
			if (null == UninstallInfo.Commands) 
			{
				UninstallInfo.Commands = new ArrayList();
			}
			UninstallInfo.Commands.Add(command);
		}

		/// <summary>
		/// Treats the path of the layout not in use as the source and moves the file only when it
		/// exists there and nothing exists at the current-layout path, so an existing file is never
		/// overwritten. A failed move becomes a warning event. With no downloadable file both paths
		/// are empty and nothing happens.
		/// </summary>
		internal void EnsurePatchIsInCorrectFolder() {
			string overTheWirePath;
			string correctPath;

			if (PatchSources.Sources.GroupPatchesByLangVendor) {
				overTheWirePath = LocalPathNotGroupedByLangVendor;
				correctPath = LocalPathGroupedByLangVendor;
			} else {
				overTheWirePath = LocalPathGroupedByLangVendor;
				correctPath = LocalPathNotGroupedByLangVendor;
			}

			// overTheWire file exists, and correct file doesn't:
			if (true == System.IO.File.Exists (overTheWirePath) &&
					false == System.IO.File.Exists (correctPath)) {
				// this guy is probably just over-the-wire, and has the wrong filename (old)
				try {
					ProgressEvent.TriggerEvent(ProgressEventTypes.PETNormal,
						string.Format (PatchResources.GetString ("Event.MovingFile"),
							overTheWirePath, correctPath));
					System.IO.File.Move (overTheWirePath, correctPath);
				} catch (Exception e) {
					ProgressEvent.TriggerEvent (ProgressEventTypes.PETWarm,
						string.Format (PatchResources.GetString ("Event.CantMoveFile"),
							overTheWirePath, correctPath, e.Message));
				}
			}
		}

		/// <summary>
		/// Returns false whenever DeleteOrphanPatches is off. A file is kept if an enabled patch of
		/// an enabled vulnerability names it, compared case-insensitively; when MaxPatchAgeToKeep
		/// is above 0, that match also needs a PublishDate within that many days, and any
		/// CVDetected row naming the file keeps it too. With a 30-day limit, a file used only by a
		/// 40-day-old patch but still detected on a computer is kept.
		/// </summary>
		internal static bool ShouldBeCleanedUp(string filename)
		{
			if (false == PatchSources.Sources.DeleteOrphanPatches) {
				return false;
			}

			string sql = "Select count (p.patch_idn) from Patch p, vulnerability v where p.Vulnerability_Idn = v.Vulnerability_Idn AND LOWER(?) = LOWER(p.UniqueFilename) AND p.Ignore = 0 AND v.Status = 1";
			if (PatchSources.Sources.MaxPatchAgeToKeep > 0) {
				sql += string.Format (" AND v.PublishDate >= {0}", CyviVia.ManagementSuite.Data.DB.db.PrepToString (DateTime.Now - new TimeSpan (PatchSources.Sources.MaxPatchAgeToKeep, 0, 0, 0)));
			}

			if (0 < CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarP(sql, -1, filename)) {
				return false;
			}
			if (PatchSources.Sources.MaxPatchAgeToKeep > 0) {
				if (CyviVia.ManagementSuite.Data.DB.db.ExecuteScalarP("Select count(CVDetected_Idn) from CVDetected where LOWER(Patch) = LOWER(?)", -1, filename) > 0) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Unknown is the starting value before any IsLocal check.
		/// </summary>
		public enum IsLocalBackgroundEnum { Unknown, Yes, No};
		/// <summary>
		/// Disabled and Enabled are the stored values 0 and 1; All is 2, and the negative members
		/// only pick queries in GetPatches.
		/// </summary>
		public enum States { Disabled = 0, Enabled, All, EnabledAndSuperceded = -1, EnabledAndReplacementNotFound = -2};

	}
}
