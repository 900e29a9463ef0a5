/*
 * Wraps one deployment package record (EPackage) and a data-layer table object, exposing the
 * record's fields as properties and adding validation, hashing, dependency ordering, manifest text
 * and persistence on top. A Package is built either empty or by loading a record by id, name or
 * supplied data. All properties read and write the shared _PackageData, while file, relationship
 * and group lookups go through _packageTable. Validate runs every field check and throws once at
 * the end, and Commit always runs it before saving, so any method that calls Commit can raise
 * validation errors. Hashing and size or dependency queries recurse by building a new Package for
 * each related id, and HTTP primary files are downloaded when their GUID or marker has to be read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using CyviVia.SWD.Package.Data;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Information;
using CyviVia.ManagementSuite.SoftwareDistribution.Data;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// Passes itself as the credential provider when ValidatePrimaryFile asks FileList whether an
    /// HTTP primary file returns HTML.
    /// </summary>
    public class Package : IAuthProvider
    {
        /// <summary>
        /// These Win32 imports are used only by IsCyviViaVirtualApp2: load a file as data, read one
        /// string resource, then free the module.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
        private static extern IntPtr LoadLibraryEx(string lpFileName, IntPtr hFile, uint dwFlags);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int LoadString(IntPtr hInstance, uint uID,  StringBuilder lpBuffer, int nBufferMax);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        #region Data Members
        /// <summary>
        /// The record that every property reads and writes; FromPackageDataTurbo and the EPackage
        /// constructor replace it outright.
        /// </summary>
        public  EPackage _PackageData ;
        /// <summary>
        /// Bound to one connection string; it supplies ConnectionString and answers file, hash,
        /// relationship and group queries by package id.
        /// </summary>
        protected CyviVia.SWD.Package.Data.Package _packageTable;
        protected ICredentials _credentials;          // how credentials are passed in
        /// <summary>
        /// Created and initialized on the first authentication attempt, then reused for later ones.
        /// </summary>
        protected UNCAuthentication _authObject = null;             // our class that authenticates

        #endregion

        #region Constructors

        /// <summary>
        /// Puts the record into the new-package state: idn -1, unknown type, empty strings, install
        /// on, healing for new devices, virtual-app shortcuts on, and no dependency or conflict
        /// lists. The constructors use it when nothing loads, and Delete uses it after a removal
        /// succeeds.
        /// </summary>
        protected void ClearPackageData()
        {
            _PackageData.PackageIdn              = -1;
            Type                          = TYPES.UNKNOWN;
            Name                          = "";
            ConsoleUserIdn                = 0;
            Description                   = "";
            PrimaryFile                   = "";
            Guid                          = "";
            Install                       = true;
            CommandLine                   = "";
            HealOptions                   = (int)PackageHealOptionsEnum.HEAL_NEW_DEVICES;
            Background                    = false;
            PackageDependencies           = null;
            PackageConflicts              = null;
            ShortcutStartMenuPath         = "";
            ShortcutName                  = "";
            HasDesktopShortcut            = false;
            IsCyviviaVirtualApp2          = false;
            DisableWow64Redirect          = false;
            EnableVirtualAppShortcuts     = true;
            RunMsiexecDirectly            = false;
        }

        /// <summary>
        /// Only raises the lazy-load flag; EPackage fetches the related data itself when it is
        /// needed.
        /// </summary>
        private void LoadAdditionalData()
        {
            _PackageData.MustLazyLoad = true;
        }

        /// <summary>
        /// Always creates a fresh record and table first. The id is loaded only when it is positive
        /// and Load returns true; a zero or negative id, or a failed load, leaves a cleared new
        /// package instead of an error.
        /// </summary>
        private void CommonConstructor(int packageIdn, string connectionString)
        {
            try
            {
                // Create new package data
                _PackageData = new EPackage();
                // Create a manager
                _packageTable = new CyviVia.SWD.Package.Data.Package(connectionString);
                // Options are: New package, or load an existing package
                if (0 < packageIdn && _packageTable.Load(packageIdn, out _PackageData))
                {
                    LoadAdditionalData();
                }
                else
                {
                    this.ClearPackageData();
                }
            }
            catch (CyviVia.SWD.Package.Data.PackageNotFoundException e)
            {
                // The data layer's not-found exception is rethrown as the business-layer type,
                // wrapping the original.
                throw new CyviVia.ManagementSuite.SoftwareDistribution.Business.PackageNotFoundException(e);
            }
        }

        /// <summary>
        /// Leaves _PackageData and _packageTable null, so the caller must assign both before
        /// touching any property.
        /// </summary>
        public Package()
        {
        }

        public Package(EPackage data)
        {
            // Binds the table to the global DB connection string, because this constructor takes
            // none.
            _packageTable        = new CyviVia.SWD.Package.Data.Package(DB.db.ConnectionString);
            _PackageData         = data;

            LoadAdditionalData();
        }

        public Package(string connectionString)
        {
            CommonConstructor(-1, connectionString);
        }

        public Package(string connectionString, int packageIdn)
        {
            CommonConstructor(packageIdn, connectionString);
        }

        /// <summary>
        /// FindPackage's result goes straight through; a 0 for an unknown name (which
        /// GetPackageByName treats as not found) produces a cleared new package.
        /// </summary>
        public Package(string connectionString, string name)
        {
            int iIdn = CyviVia.SWD.Package.Data.Package.FindPackage(connectionString, name);
            CommonConstructor(iIdn, connectionString);
        }

        /// <summary>
        /// Same lookup as above, limited to one console user's packages.
        /// </summary>
        public Package(string connectionString, string name, int consoleUserIdn)
        {
            int iIdn = CyviVia.SWD.Package.Data.Package.FindPackage(connectionString, name, consoleUserIdn);
            CommonConstructor(iIdn, connectionString);
        }

        /// <summary>
        /// Builds a cleared new package and then swaps in the supplied record without setting the
        /// lazy-load flag; FromPackageData adds that step.
        /// </summary>
        public static Package FromPackageDataTurbo( string connectionString, EPackage data)
        {
            Package pkg = new Package(connectionString);
            pkg._PackageData = data;
            return pkg;
        }

        public static Package FromPackageData(string connectionString, EPackage data)
        {
            Package pkg = FromPackageDataTurbo(connectionString, data);
            pkg.LoadAdditionalData();
            return pkg;
        }

        #endregion



        #region Properties

        /// <summary>
        /// The validators compare these limits with UTF-8 byte counts, not characters: a
        /// 100-character name of three-byte characters is 300 bytes and fails the 250 limit.
        /// </summary>
        public static int MaxDescriptionLength
        {
            get { return 250; }
        }

        public static int MaxPrimaryFileLength
        {
            get { return 1020; }
        }

        /// <summary>
        /// Shortcut names and start-menu paths are compared with this limit as plain character
        /// counts, and Clone truncates names to five below it.
        /// </summary>
        public static int MaxNameLength
        {
            get { return 250; }
        }

        public static int MaxCmdLineLength
        {
            get { return 1024; }
        }

        public string Guid
        {
            get { return _PackageData.Package_Guid; }
            set { _PackageData.Package_Guid = value; }
        }

        /// <summary>
        /// Falls back to an id built from PackageIdn when no legacy GUID is stored; PackageIdn 42
        /// gives "{Package-42}".
        /// </summary>
        public string ApmGuid
        {
            get
            {
                if (string.IsNullOrEmpty(_PackageData.LegacyApmGuid))
                {
                    return "{Package-" + _PackageData.PackageIdn + "}";
                }

                return _PackageData.LegacyApmGuid;
            }
        }

        public string LegacyApmGuid
        {
            get { return _PackageData.LegacyApmGuid; }
            set { _PackageData.LegacyApmGuid = value; }
        }

        /// <summary>
        /// The stored template id counts only when present and positive. Otherwise MSI falls back
        /// to 1, PowerShell to 3 and every other type to 2; a batch package with a stored 0 reports
        /// 2.
        /// </summary>
        public int ReturnCodeTemplateId
        {
            get {
                if (_PackageData.ReturnCodeTemplate_Idn.HasValue
                    && _PackageData.ReturnCodeTemplate_Idn > 0)
                    return _PackageData.ReturnCodeTemplate_Idn.Value;
                if (TYPES.MSI == Type)
                    return 1;
                if (TYPES.POWERSHELL == Type)
                    return 3;
                return 2;
            }

            set {
                _PackageData.ReturnCodeTemplate_Idn = value;
            }
        }

        /// <summary>
        /// Unlike ReturnCodeTemplateId it gives 0 rather than a type default, so it is never
        /// negative.
        /// </summary>
        public int PackageReturnCodeTemplateId
        {
            get
            {
                if (_PackageData.ReturnCodeTemplate_Idn.HasValue
                    && _PackageData.ReturnCodeTemplate_Idn > 0)
                    return _PackageData.ReturnCodeTemplate_Idn.Value;
                return 0;
            }
        }

        public string ConnectionString
        {
            get { return _packageTable.ConnectionString; }
        }

        /// <summary>
        /// Returns the localized base name when no item uses it yet; otherwise tries the
        /// parameterized form with 1, 2, 3 and so on until one is unique. Every attempt is a
        /// database query, and the loop has no upper bound.
        /// </summary>
        public string DefaultName
        {
            get
            {   
                Data.NameHelper nameHelper = new Data.NameHelper(_packageTable.ConnectionString, Data.NameHelper.NameTypes.Package);
                string basename = L10n.GetString("Package.Default.Name");
                if (nameHelper.IsNameUnique(basename)) {
                    return basename;
                } else {
                    string basenameParameterized = L10n.GetString("Package.Default.Name.Parameterized");
                    int i = 1;
                    while (true) {
                        basename = String.Format(basenameParameterized, i);
                        // If the parameterized text has no placeholder, String.Format returns it
                        // unchanged, so the counter is appended with a space to keep each attempt
                        // different.
                        if (basenameParameterized == basename) {
                            basename += " " + i;
                        }
                        if (nameHelper.IsNameUnique(basename)) {
                            return basename;
                        } else {
                            ++i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clamps negative record ids to 0, so a new package with id -1 reports 0.
        /// </summary>
        public int Id
        {
            get { return Math.Max(0, _PackageData.ID); }
        }

        /// <summary>
        /// True for any id of 0 or less; Hash, GetManifestContents and ClearHashes refuse such
        /// packages.
        /// </summary>
        protected bool IsNewPackage
        {
            get
            {
                return 0 >= Id;
            }
        }

        public  virtual TYPES Type
        {
            get { return (TYPES) _PackageData.Type; }
            set { _PackageData.Type = (int) value; }
        }

        public string Name
        {
            get { return _PackageData.Name; }
            set { _PackageData.Name = value; }
        }

        public int ConsoleUserIdn
        {
            get { return _PackageData.OwnerIDAsInt; }
            // The owner is stored as a nullable int and read back through OwnerIDAsInt.
            set { _PackageData.OwnerID = ( int?) value; }
        }

        /// <summary>
        /// Queried from the database on every read.
        /// </summary>
        public int CustomGroupIdn
        {
            get
            {
                return _packageTable.CustomGroup(Id);
            }
        }

        public string Description
        {
            get { return _PackageData.Description; }
            set { _PackageData.Description = value; }
        }

        public string PrimaryFile
        {
            get { return _PackageData.PrimaryFile; }
            set { _PackageData.PrimaryFile = value; }
        }

        /// <summary>
        /// The getter reads the first row of the primary file's hash data, or "" when there is
        /// none; assigned values are discarded.
        /// </summary>
        public virtual string PrimaryFileHash
        {
            get 
            {
                PackageFilesHashData[] files;
                files = _packageTable.GetPrimaryFilePaths(Id);
                if (files != null && files.Length > 0)
                {
                    return files[0].Hash;
                }
                else
                {
                    return ""; 
                }
            }
            set 
            { 
               // nothing for now
            }
        }

        public bool Install
        {
            get { return _PackageData.Install; }
            set { _PackageData.Install = value; }
        }

        public string CommandLine
        {
            // Null is reported as "", which the validators and AdjustClientInstallCommandLine rely
            // on when they take lengths or search the text.
            get { return _PackageData.CommandLine == null ? "" : _PackageData.CommandLine; }
            set { _PackageData.CommandLine = value; }
        }

        public int HealOptions
        {
            get { return _PackageData.HealOptions; }
            set { _PackageData.HealOptions = value; }
        }

        public bool Background
        {
            get { return _PackageData.Background; }
            set { _PackageData.Background = value; }
        }

        public int UninstallPackageID
        {
            get { return _PackageData.uninstallPackageID; }
            set { _PackageData.uninstallPackageID = value; }
        }

        public string[] AdditionalFiles
        {
            get { return _PackageData._additionalFilesCollection.AdditionalFiles; }
            set { _PackageData._additionalFilesCollection.AdditionalFiles = value; }
        }

        public List<int> PackageDependencies
        {
            get => _PackageData.PackageDependencies;
            set => _PackageData.PackageDependencies = value;
        }

        public List<int> PackageConflicts
        {
            get => _PackageData.PackageConflicts;
            set => _PackageData.PackageConflicts = value;
        }

        /// <summary>
        /// Looks only at the first two characters, so any path beginning with two backslashes
        /// counts as UNC; PrimaryFile must be at least two characters long.
        /// </summary>
        public Boolean IsUNCPath
        {
            get
            {
                return (PrimaryFile[0] == '\\' && PrimaryFile[1] == '\\');
            }
        }

        public RUN_AS RunAs
        {
            get { return (RUN_AS) _PackageData.RunAs; }
            set { _PackageData.RunAs = Convert.ToInt32(value); }
        }

        public bool UACElevation   
        {
            get { return _PackageData.UACElevation; }
            set { _PackageData.UACElevation = value; }
        }

        public bool DisableClientQueue
        {
            get { return _PackageData.DisableClientQueue; }
            set { _PackageData.DisableClientQueue = value; }
        }

        public virtual bool HasDesktopShortcut
        {
            get { return 0 != _PackageData.DesktopShortcut; }
            set { _PackageData.DesktopShortcut = value ? 1 : 0; }
        }

        /// <summary>
        /// Derived from the start-menu path: any non-empty path means a start-menu shortcut.
        /// </summary>
        public virtual bool HasStartMenuShortcut
        {
            get { return 0 != ShortcutStartMenuPath.Length; }
        }

        public virtual string ShortcutStartMenuPath
        {
            get { return _PackageData.ShortcutStartMenuPath == null ? "" : _PackageData.ShortcutStartMenuPath; }
            // A null assignment is stored as "", so the getter and HasStartMenuShortcut never see
            // null.
            set { _PackageData.ShortcutStartMenuPath = value; if (null == value) { _PackageData.ShortcutStartMenuPath = ""; } }
        }

        public virtual string ShortcutName
        {
            get { return _PackageData.ShortcutName == null ? "" : _PackageData.ShortcutName; }
            set { _PackageData.ShortcutName = value; if (null == value) { _PackageData.ShortcutName = ""; } }
        }

        public virtual bool EnableVirtualAppShortcuts
        {
            get { return _PackageData.EnableVirtualAppShortcuts; }
            set { _PackageData.EnableVirtualAppShortcuts = value; }
        }

        public virtual bool IsCyviviaVirtualApp2
        {
            get { return _PackageData.IsCyviviaVirtualApp2; }
            set { _PackageData.IsCyviviaVirtualApp2 = value; }
        }

        public virtual bool DisableWow64Redirect
        {
            get { return _PackageData.DisableWow64Redirect; }
            set { _PackageData.DisableWow64Redirect = value; }
        }

        /// <summary>
        /// Adds the stored sizes of this package's files, then recursively adds the total of each
        /// direct dependent, each loaded as a new Package.
        /// </summary>
        public Int64 TotalPackageSize
        {
            get
            {
                Int64 totalSize = 0;
                PackageFilesHashData[] files;
                files = _packageTable.GetPackagePaths(Id);
                foreach (PackageFilesHashData pfhd in files)
                {
                    totalSize += pfhd.FileSize;
                }
                {
                    // A package reached along two paths is counted twice: if A depends on B and C
                    // and both depend on D, D's files are added twice. Sizes are those recorded
                    // when the files were hashed, and 0 after ClearHashes.
                    PackageRelationships dep = new PackageRelationships(_packageTable.ConnectionString);

                    ArrayList rels = dep.GetPackageRelations(Id, (int)Relationships.Dependent);
                    foreach (PackageRelationships.Relationships r in rels)
                    {
                        Package depPackage = new CyviVia.ManagementSuite.SoftwareDistribution.Business.Package(_packageTable.ConnectionString, r.packageId);
                        totalSize += depPackage.TotalPackageSize;
                    }
                }
                return totalSize;
            }
        }

        public bool RunMsiexecDirectly
        {
            get { return _PackageData.RunMsiexecDirectly; }
            set { _PackageData.RunMsiexecDirectly = value; }
        }

        /// <summary>
        /// Write-only; the value is handed straight to the record.
        /// </summary>
        public bool ResetPackageDependencies
        {
            set { _PackageData.ResetPackageDependencies = value; }
        }

        #endregion

        #region Public Methods

        public bool SupportsShortcuts
        {
            // Only THINSTALL packages support shortcuts, matching the THINSTALL-only checks in
            // ValidateShortcutName.
            get { return TYPES.THINSTALL == Type; }
        }

        public bool HasDependencies()
        {
            // A null list and an empty list both mean no dependencies.
            if (null == PackageDependencies || 0 == PackageDependencies.Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Joins entries with commas and no spaces: ["0","5"] gives "0,5", and an empty array gives
        /// "".
        /// </summary>
        private String StringFromMappings(String[] mappings)
        {
            String mappingsStr = String.Empty;
            for (int i = 0; i < mappings.Length; ++i)
            {
                if (i > 0)
                {
                    mappingsStr += ",";
                }
                mappingsStr += mappings[i];
            }
            return mappingsStr;
        }

        /// <summary>
        /// Loads the success or failure mappings of the effective template, which may be the type
        /// default from ReturnCodeTemplateId, and joins them for the manifest.
        /// </summary>
        public String GetRetrunCodeMappingString(Boolean bSucceeded)
        {
            String[] mappings = null;
            if (bSucceeded)
                mappings = DBReturnCodeMapping.LoadSuccessMappingsByTemplateId(this.ReturnCodeTemplateId);
            else
                mappings = DBReturnCodeMapping.LoadFailedMappingsByTemplateId(this.ReturnCodeTemplateId);
            return StringFromMappings(mappings);
        }

        public bool IsADependency()
        {
            // True whenever the table returns an array, even an empty one.
            return null != _packageTable.GetDependencies(Id);
        }

        public string[] GetDependencies()
        {
            string[] depGuids = null;
            depGuids = _packageTable.GetDependencies(Id);

            return depGuids;
        }

        public string[] GetConflicts()
        {
            string[] conGuids = null;
            conGuids = _packageTable.GetConflicts(Id);

            return conGuids;
        }

        public ArrayList GetDependentPackages()
        {
            ArrayList dependentPackages;
            dependentPackages = _packageTable.GetDependentPackages(Id);

            return dependentPackages;
        }

        public bool IsUsedByTask()
        {
            bool retVal = _packageTable.IsUsedByTask(Id);
            return retVal;
        }

        public bool WindowsPackage
        {
            get
            {
                // Seven types count as Windows packages; MACINTOSH and LINUX have their own checks
                // below, and UNKNOWN matches none of them.
                return (
                    TYPES.BATCH_FILE == Type
                    || TYPES.ESWD == Type
                    || TYPES.GENERIC_EXE == Type
                    || TYPES.MSI == Type
                    || TYPES.THINSTALL == Type
                    || TYPES.WINDOWS_SCRIPT == Type
                    || TYPES.POWERSHELL == Type
                    )
                    ? true : false;
            }
        }

        public bool MacintoshPackage
        {
            get
            {
                return ( TYPES.MACINTOSH == Type ) ? true : false;
            }
        }

		public bool LinuxPackage
        {
            get
            {
                return ( TYPES.LINUX == Type ) ? true : false;
            }
        }

        #region Package Vulnerability


        protected void LoadDetectableItems()
        {
            // Both helpers forward to the record, which holds the detectable-items data.
            _PackageData.LoadDetectableItems();
        }

        public Hashtable[] DetectableItems
        {
            get {
                return _PackageData.DetectableItems;    
            }
            set {
                _PackageData.DetectableItems = value;
            }
        }

        protected void SetDetectableItems()
        {
            _PackageData.SetDetectableItems();
        }

        #region Package Vulnerability
        /// <summary>
        /// A package counts as detectable when it has detection items or, failing that, a non-empty
        /// GUID.
        /// </summary>
        public bool IsDetectable()
        {
            if(DetectableItems != null && DetectableItems.Length > 0)
            {
                return true;
            }

            if(Guid != null && Guid.Length > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns "" without a GUID. Otherwise it builds a small XML fragment with the type name,
        /// the GUID and an IsInstalled value that is the inverse of Install: "false" for an install
        /// package, "true" for an uninstall one.
        /// </summary>
        protected string PackageVulnerability()
        {
            if(Guid == null || Guid.Length == 0)
            {
                return "";
            }

            string strInstalled;
            if(this.Install)
            {
                strInstalled = "false";
            }
            else
            {
                strInstalled = "true";
            }

            string packagevuln= "<Packages>"
                                + "<Package>"
                                + "<Type>" + Type + "</Type>"
                                + "<Guid>" + Guid + "</Guid>"
                                + "<IsInstalled>" + strInstalled + "</IsInstalled>"
                                + "</Package>"
                                + "</Packages>";

            return packagevuln;
        }

        /// <summary>
        /// Returns "" for packages that are not detectable, and also when building the definition
        /// throws, after logging the exception.
        /// </summary>
        public String GetPackageVulnerabilityDefinition()
        {
            if(IsDetectable() == false)
            {
                return "";
            }

            string vulnerabilityStr;
            string packagevulnerabilityDef = "";
            try
            {
                PackageDetection packageDetection = new PackageDetection(_packageTable.ConnectionString, Id);
                vulnerabilityStr = PackageVulnerability();
                packagevulnerabilityDef = packageDetection.BuildVulnerabilityDefinition(Name, vulnerabilityStr);
            }
            catch(Exception e)
            {
                RollingLog.Log("exception building vulnerability : " + e.ToString());
            }
            
            return packagevulnerabilityDef;

        }
        #endregion 

        #endregion

        #region Prereq Data - Public

        public string PrereqCommandLine
        {
            get { return _PackageData.PrereqCommandLine; }
            set { _PackageData.PrereqCommandLine = value; }
        }

        public int PrereqQueryId
        {
            // A missing query id reads as 0.
            get { return !_PackageData.PrereqQueryIdn.HasValue ? 0 : _PackageData.PrereqQueryIdn.Value; }
            set
            {
                // A cached query object whose id differs from the new value is dropped, and ids of
                // 0 or less are stored as null, so setting -3 reads back as 0.
                if ( _PackageData.PrereqQuery != null && _PackageData.PrereqQuery.ID != value)
                    _PackageData.PrereqQuery = null;
                if ( value <= 0 )
                     _PackageData.PrereqQueryIdn = null;   
                else
                     _PackageData.PrereqQueryIdn = value;
            }
        }

        public string PrereqPackageFileString
        {
            get { return _PackageData.PrereqPackageFileString; }
            set { _PackageData.PrereqPackageFileString = value; }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Checks in order: empty or whitespace-only, more than 250 UTF-8 bytes, then uniqueness of
        /// the trimmed name among items, excluding this package's own idn. The uniqueness check
        /// uses the global DB connection string rather than the table's.
        /// </summary>
        public string ValidateName()
        {
            if (null == Name || 0 == Name.Length || 0 == Name.Trim().Length)
            {
                return L10n.GetString("Validation.NameNotEmpty");
            }
            int len = System.Text.Encoding.UTF8.GetByteCount(Name);
            if (len > MaxNameLength)
            {
                return L10n.GetString("Error.PackageNameTooLong");
            }
            if (false == NameHelper.IsNameUnique(DB.db.ConnectionString, Name.Trim(), Data.NameHelper.NameTypes.Package, _PackageData.PackageIdn))
            {
                return L10n.GetString("Error.PackageNameNotUnique");
            }

            return "";
        }

        /// <summary>
        /// A whitespace-only description fails; the length limit counts UTF-8 bytes.
        /// </summary>
        public string ValidateDescription()
        {
            if (0 == Description.Trim().Length)
            {
                return L10n.GetString("Validation.DescriptionNotEmpty");
            }
            int len = System.Text.Encoding.UTF8.GetByteCount(Description);
            if (len > MaxDescriptionLength)
            {
                return L10n.GetString("Error.PackageDescriptionTooLong");
            }

            return "";
        }

        public ICredentials Credentials
        {
            // re-transmission of credentials, passed in
            get { return _credentials; }
            set { _credentials = value; }
        }
        /// <summary>
        /// Without passed credentials it asks the remote credential service and continues only if
        /// that lookup succeeds; with credentials it resolves them through RemoteCredentials. Any
        /// failed lookup returns false before authentication is tried.
        /// </summary>
        private bool AuthenticateToNetResource(String directory, String core, ICredentials credentials)
        {
            String username = String.Empty;
            String password = String.Empty;
            // Takes the server name from a UNC path: "\\srv\share\a.msi" drops two characters to
            // "srv\share\a.msi" and keeps "srv". A local path such as "C:\dir\a.msi" yields an
            // empty server name, and a path with no later backslash makes Substring throw, which
            // ValidatePrimaryFile's outer catch reports as an invalid path.
            String strServer = directory.Substring(2);
            strServer = strServer.Substring(0, strServer.IndexOf("\\"));

            // If the user does not pass us credentials back; try Cred utility; If no credentials we are incomplete (cannot auth)
            if (null == credentials)
            {
                bool bIsWebServicesError = false;
                // Exceptions from the remote lookup are swallowed and end up treated as a failed
                // lookup.
                try
                {
                    using (CyviVia.ManagementSuite.Information.UNCAuthentication UNCAuth = new CyviVia.ManagementSuite.Information.UNCAuthentication())
                    {
                        if (UNCAuth.GetCredentialsRemote(core, credentials, strServer, out username, out password))
                        {
                            bIsWebServicesError = true;
                        }
                    }
                }
                catch (Exception)
                {
                }
                if (!bIsWebServicesError)
                {
                    return false;
                }
            }
            else if (false == CyviVia.ManagementSuite.Information.RemoteCredentials.Get(core, credentials, strServer, out username, out password))
            {
                return false;
            }

            //  create the object, at this point, pop authentication
            if (null == _authObject)
            {
                _authObject = new UNCAuthentication();
                _authObject.Initialize();
            }

            return _authObject.Authenticate(directory, username, password);
        }

        /// <summary>
        /// Only the file name part reaches this check; ValidatePrimaryFile strips the folder first.
        /// </summary>
        private bool DoesFilenameContainsUnallowed(string filename)
        {
            // % not allowed for batch files
            // # character is reserved for comment
            // ? character is reserved as wildcard
            return filename.IndexOfAny(new char[] { '%', '#', '?' }) >= 0;
        }

        /// <summary>
        /// Builds one regex per filter entry: "*.exe" becomes ".*\.exe$", matched without regard to
        /// case, so "Setup.EXE" passes.
        /// </summary>
        private bool ValidateFilenameExtension(string filename)
        {
            string filefilter = PackageTypes.PackageFileFilter(Type);
            string[] extensions = filefilter.Split(';');

            // Loop through all extension types (*.ndpd, *.ndp)
            foreach (string extension in extensions)
            {
                if (Regex.IsMatch(filename, "." + extension.Replace(".", @"\.") + "$", RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in order and the first failure is returned: empty, too many UTF-8 bytes, the
        /// type-specific rule, then reachability. HTTP paths must not serve HTML; other paths must
        /// exist, after one attempt to authenticate to the share. Any exception along the way
        /// yields the invalid-path message.
        /// </summary>
        public string ValidatePrimaryFile()
        {
            try
            {
                if (PrimaryFile.Length == 0)
                {
                    return L10n.GetString("Validation.PrimaryFileNotEmpty");
                }
                int len = System.Text.Encoding.UTF8.GetByteCount(PrimaryFile);
                if (len > MaxPrimaryFileLength)
                {
                    return L10n.GetString("Validation.PrimaryFileTooLong");
                }
                string filename = Path.GetFileName(PrimaryFile);
                // MACINTOSH and LINUX need HTTP locations, batch file names may not hold %, # or
                // ?, and THINSTALL names must match the type's file filter; other types have no
                // extra rule here.
                switch (Type)
                {
                    case TYPES.MACINTOSH:
                        if (!PathHelper.IsHTTPPath(PrimaryFile))
                        {
                            return L10n.GetString("Validation.MacMustBeHTTP");
                        }
                        break;

                    case TYPES.LINUX:
                        if (!PathHelper.IsHTTPPath(PrimaryFile))
                        {
                            return L10n.GetString("Validation.LinuxMustBeHTTP");
                        }
                        break;

                    case TYPES.BATCH_FILE:
                        if (DoesFilenameContainsUnallowed(filename))
                        {
                            return L10n.GetString("Validation.BatchFileMustNotHavePercent");
                        }
                        break;

                    case TYPES.THINSTALL:
                        if (false == ValidateFilenameExtension(filename))
                        {
                            return L10n.GetString("Validation.ExtensionNotAllowed");
                        }
                        break;

                    default:
                        break;
                }
                if (PathHelper.IsHTTPPath(PrimaryFile))
                {
                    bool isHTML = true;
                    try
                    {
                        ICredentials Credentials = null;
                        isHTML = FileList.IsHTMLContent(PrimaryFile, ref Credentials, this);
                    } 
                    catch (Exception) {
                        CyviVia.ManagementSuite.Diagnostics.RollingLog.Log("Error: File '{0}' not found when validating primary package file", PrimaryFile);
                        // Just because I can't check it, doesn't mean it isn't right.
                        // In this case, assume it is valid.
                        isHTML = false;
                    }
                    if (isHTML)
                    {
                        return String.Format(L10n.GetString("Validation.InvalidPackagePath"), PrimaryFile);
                    }
                }
                else if (false == File.Exists(PrimaryFile) )
                {
                    // this is a non-http path, we need to try to authenticate and re-check again....
                    this.AuthenticateToNetResource(PrimaryFile, Settings.CoreName(this.ConnectionString), this.Credentials);

                    // The authentication result is not used; this second existence check alone
                    // decides.
                    if ( false == File.Exists(PrimaryFile) )
                    {
                        return String.Format(L10n.GetString("Validation.InvalidPackagePath"), PrimaryFile);
                    }

                }
            }
            catch(Exception e)
            {
                RollingLog.Log("An exception (" + e.Message + ") occurred validating the primary file, assuming it is not valid.");
                RollingLog.Log(e.ToString());
                return String.Format(L10n.GetString("Validation.InvalidPackagePath"), PrimaryFile);
            }

            return "";
        }

        /// <summary>
        /// Maps each type to its allowed endings and checks the lower-cased path: "RUN.CMD" becomes
        /// "run.cmd" and matches ".cmd". Types missing from the table, such as MACINTOSH and
        /// THINSTALL, always pass, and the error text lists the allowed endings, for example
        /// ".bat;.cmd".
        /// </summary>
        protected virtual string ValidateExtension()
        {
            string result = "";

            Hashtable ht = new Hashtable();
            ht[TYPES.ESWD] = ".exe";
            ht[TYPES.BATCH_FILE] = ".bat;.cmd";
            ht[TYPES.GENERIC_EXE] = ".exe";
            ht[TYPES.MSI] = ".msi";
            ht[TYPES.LINUX] = ".rpm";
            ht[TYPES.WINDOWS_SCRIPT] = ".vbs;.js";
            ht[TYPES.POWERSHELL] = ".ps1";

            if (ht.ContainsKey(Type))
            {
                bool found = false;
                foreach (string ext in Regex.Split((string)ht[Type], ";"))
                {
                    if (PrimaryFile.ToLower().EndsWith(ext))
                    {
                        found = true;
                        break;
                    }
                }

                if (false == found)
                {
                    result = string.Format(L10n.GetString("Validation.InvalidExtension"), (string)ht[Type]);
                }
            }

            return result;
        }

        /// <summary>
        /// Only MSI and ESWD packages carry a GUID. Reading it overwrites Guid as a side effect of
        /// validation, and a WebException while fetching an HTTP file is ignored.
        /// </summary>
        virtual protected string ValidateGuid()
        {
            if (TYPES.ESWD != Type && TYPES.MSI != Type)
            {
                return "";
            }

            try
            {
                string pkgGuid = GetGuid();
                if (!String.IsNullOrEmpty(pkgGuid))
                {
                    Guid = pkgGuid;
                }
            }
            catch (System.Net.WebException)
            {
            }

            // A missing GUID fails only for non-HTTP files; for HTTP files HashPrimaryFile
            // downloads the file and reads the GUID later.
            if (String.IsNullOrEmpty(Guid) && PrimaryFile != string.Empty)
            {
                if (PathHelper.IsHTTPPath(PrimaryFile))
                {
                    return "";
                }
                else
                {
                    return String.Format(L10n.GetString("Validation.PackageGuid"), PrimaryFile);
                }
            }
            return "";

        }

        /// <summary>
        /// Searches the lower-cased command line for each option as a substring, so an option
        /// matches anywhere: "INSTALLDIR=c:/apps" contains "/a" and is rejected.
        /// ValidateMSICommandLine uses this only when msiexec is not run directly.
        /// </summary>
        private bool SupportedMSICommandOption()
        {
            string[] UnsupportedOptions = new string[] 
            {
                "/i",
                "/a",
                "/f",
                "/x",
                "/j",
                "/l",
                "/p",
                "/q",
                "/h",
                "/y",
                "/z"
            };
            
            string sCommandLine = this.CommandLine;
            sCommandLine = sCommandLine.ToLower();
            foreach (string option in UnsupportedOptions)
            {
                if (sCommandLine.IndexOf(option) >= 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An empty command line is always valid. Otherwise it checks the byte limit, then the
        /// forbidden characters for every type, then the MSI option rules for MSI packages only.
        /// </summary>
        public string ValidateCmdLine()
        {
            if (0 == CommandLine.Length)
            {
                return "";
            }

            int len = System.Text.Encoding.UTF8.GetByteCount(CommandLine);
            if (len > MaxCmdLineLength)
            {
                return L10n.GetString("Validation.CmdLineTooLong");
            }

            string validateResult;

            validateResult = ValidateInvalidCmdLine();
            if(validateResult.Length != 0)
            {
                return validateResult;
            }

            if(Type == TYPES.MSI)
            {
                return ValidateMSICommandLine();
            }

            return "";
        }

        /// <summary>
        /// Only the byte length is checked; no character rules apply to the prerequisite command
        /// line.
        /// </summary>
        public string ValidatePrereqCommandLine()
        {
            int len = System.Text.Encoding.UTF8.GetByteCount(PrereqCommandLine);
            if (len > MaxCmdLineLength)
            {
                return L10n.GetString("Validation.PrereqCmdLineTooLong");
            }

            return "";
        }

        /// <summary>
        /// Applies only to THINSTALL packages with virtual-app shortcuts enabled; the name must
        /// then be present, at most 250 characters and a valid file name.
        /// </summary>
        public string ValidateShortcutName()
        {
            if (TYPES.THINSTALL != Type)
            {
                return "";
            }
            if (!EnableVirtualAppShortcuts)
            {
                return "";
            }
            
            if (0 == ShortcutName.Length)
            {
                return L10n.GetString("Validation.ShortcutNameMissing");
            }

            if (ShortcutName.Length > MaxNameLength)
            {
                return L10n.GetString("Validation.ShortcutNameTooLong");
            }

            if (!PathHelper.IsValidFilename(ShortcutName))
            {
                return L10n.GetString("Validation.ShortcutNameInvalid");
            }

            return "";
        }

        /// <summary>
        /// Runs for every package type; an empty path passes the length check, and
        /// PathHelper.IsValidPath decides the rest.
        /// </summary>
        public string ValidateShortcutStartMenuPath()
        {
            if (ShortcutStartMenuPath.Length > MaxNameLength)
            {
                return L10n.GetString("Validation.ShortcutStartMenuPathTooLong");
            }

            if (!PathHelper.IsValidPath(ShortcutStartMenuPath))
            {
                return L10n.GetString("Validation.ShortcutStartMenuPathisInvalid");
            }

            return "";
        }

        public string ValidateShortcutSelection()
        {
            if (TYPES.THINSTALL != Type)
            {
                return "";
            }
            if (!EnableVirtualAppShortcuts)
            {
                return "";
            }

            if (HasDesktopShortcut || HasStartMenuShortcut)
            {
                return "";
            }

            return "";
        }

        /// <summary>
        /// This is the method that is responsible for throwing exceptions in response to
        /// invalid data that needs to be corrected by the user.
        /// </summary>
        public void Validate()
        {
            // Every validator runs even after an earlier one fails, so side effects such as
            // reading the GUID or authenticating to a share happen anyway, and ThrowIfNeeded is
            // called once at the end. ValidatePrimaryFile runs before ValidateGuid, which reads
            // the same file.
            InvalidDistributionPackageException validationEx = new InvalidDistributionPackageException();

            validationEx.CheckValidationForError(ValidateName());
            validationEx.CheckValidationForError(ValidateDescription());

            validationEx.CheckValidationForError(ValidatePrimaryFile());
            validationEx.CheckValidationForError(ValidateExtension());
            validationEx.CheckValidationForError(ValidateGuid());

            validationEx.CheckValidationForError(ValidateCmdLine());
            validationEx.CheckValidationForError(ValidatePrereqCommandLine());

            validationEx.CheckValidationForError(ValidateShortcutName());
            validationEx.CheckValidationForError(ValidateShortcutStartMenuPath());
            validationEx.CheckValidationForError(ValidateShortcutSelection());

            validationEx.ThrowIfNeeded();
        }
        #endregion

        /// <summary>
        /// Package types that offer both install and uninstall.
        /// </summary>
        public bool IsInstallUninstallSupported()
        {
            return 
                   TYPES.MSI         == Type 
                || TYPES.ESWD        == Type 
                || TYPES.LINUX       == Type
                || TYPES.THINSTALL   == Type;

        }

        /// <summary>
        /// MACINTOSH and LINUX accept command lines here, while ESWD and THINSTALL do not.
        /// </summary>
        public bool IsCommmandLineSupported()
        {
            return 
                   TYPES.MACINTOSH       == Type 
                || TYPES.MSI             == Type 
                || TYPES.GENERIC_EXE     == Type 
                || TYPES.BATCH_FILE      == Type
                || TYPES.LINUX           == Type
                || TYPES.WINDOWS_SCRIPT  == Type
				|| TYPES.POWERSHELL      == Type
                ;
        }

        public bool IsAdditionalFileAutoDetectSupported()
        {
            return 
                   TYPES.MSI == Type;
        }

        /// <summary>
        /// LINUX, and through the default branch MACINTOSH and UNKNOWN, report no additional files.
        /// </summary>
        public bool AreAdditionalFilesSupported()
        {
            switch (Type)
            {
                case TYPES.MSI:
                case TYPES.ESWD:
                case TYPES.GENERIC_EXE:
                case TYPES.BATCH_FILE:
                case TYPES.THINSTALL:
                case TYPES.WINDOWS_SCRIPT:
                case TYPES.POWERSHELL:
                    return true;

                case TYPES.LINUX:
                default:
                    return false;
            }
        }

        #endregion

        #region Hashing

        /// <summary>
        /// Creates a hasher for this run and disposes it afterwards; the overload below takes a
        /// caller's hasher so dependents reuse the same one.
        /// </summary>
        public void Hash()
        {
            using (Hasherizer hasherizer = new Hasherizer())
            {
                this.Hash(hasherizer);
            }
        }

        /// <summary>
        /// Rejects new packages, then hashes dependents recursively before this package's own
        /// files, all with the same hasher.
        /// </summary>
        public void Hash(Hasherizer hasherizer)
        {
            if (this.IsNewPackage)
            {
                throw new InvalidForNewPackageException();
            }

            HashDependentPackages(hasherizer);
            HashPackageFiles(hasherizer);
        }

        /// <summary>
        /// Splits the file rows by exact string comparison with PrimaryFile: the matching row takes
        /// the primary-file steps, and every other row is hashed as an additional file.
        /// </summary>
        void HashPackageFiles(Hasherizer hasherizer)
        {
            PackageFilesHashData[] packageFiles;

            packageFiles = _packageTable.GetPackagePaths(Id);
            foreach (PackageFilesHashData packageFile in packageFiles)
            {
                if (this.PrimaryFile == packageFile.FullPath)
                {
                    HashPrimaryFile(hasherizer, packageFile);
                }
                else
                {
                    HashAdditionalFile(hasherizer, packageFile);
                }
            }
        }

        /// <summary>
        /// A row that already has a hash and a positive size is skipped with a return of 0.
        /// Otherwise the file is hashed, the bytes read become its size, the row is written, and
        /// the result of UpdateFileHashes is returned. After ClearHashes every file qualifies
        /// again.
        /// </summary>
        int HashAdditionalFile(Hasherizer hasherizer, PackageFilesHashData packageFile)
        {
            // Already hashed?
            if (!String.IsNullOrEmpty(packageFile.Hash) && 0 < packageFile.FileSize)
            {
                return 0;
            }

            RollingLog.Log("Calculating hash for " + packageFile.FullPath);
            packageFile.Hash = hasherizer.Hasherize(packageFile.FullPath);
            packageFile.FileSize = hasherizer.BytesReaded;

            return _packageTable.UpdateFileHashes(new PackageFilesHashData[1] { packageFile });
        }

        /// <summary>
        /// For THINSTALL packages, reads the marker from the file and saves through Commit, which
        /// validates first; any failure, including a validation error from Commit, is swallowed.
        /// </summary>
        private void UpdateIsCyviviaVirtualApp2(String pathToFile)
        {
            try
            {
                if (TYPES.THINSTALL == Type)
                {
                    IsCyviviaVirtualApp2 = IsCyviViaVirtualApp2(pathToFile);
                    Commit();
                }
            }
            catch { ; /* Failures are ignored because we cannot assume the datafile is really on the local drive */ }
        }

        /// <summary>
        /// An HTTP primary file is downloaded only when an MSI or ESWD package still lacks a GUID,
        /// or for THINSTALL; a local file is checked for the marker in place.
        /// </summary>
        void HashPrimaryFile(Hasherizer hasherizer, PackageFilesHashData packageFile)
        {
            if (PathHelper.IsHTTPPath(packageFile.FullPath))
            {
                if (PackageNeedsGuidFromHttpAuthenticationSource() || TYPES.THINSTALL == Type)
                {
                    DownloadHashAndValidatePrimaryFile(hasherizer, packageFile);
                }
            }
            else
            {
                UpdateIsCyviviaVirtualApp2(packageFile.FullPath);
            }
            // The return value is kept as the record's file-hash idn; when the download branch
            // already stored a hash and a positive size, this call returns 0 without writing
            // anything.
            _PackageData.Package_Files_Hash_Idn = HashAdditionalFile(hasherizer, packageFile);
            AdjustClientInstallCommandLine(packageFile.FullPath);
        }

        /// <summary>
        /// Appends the client-install switch once, preceded by a space when the line is not empty,
        /// and leaves a line that already contains it alone. Commit runs for every matching client
        /// executable, so hashing can surface validation errors from here.
        /// </summary>
        void AdjustClientInstallCommandLine(string fullpath)
        {
            // Only need to adjust GENERIC_EXE types
            if (Type != TYPES.GENERIC_EXE)
                return;

            CyviviaClientExe clientExe = new CyviviaClientExe();

            if (!clientExe.IsCyviviaClientExe(fullpath))
            {
                return;
            }

            int i = CommandLine.IndexOf("--CyviviaClientInstall");
            if (i < 0)
            {
                if (CommandLine.Length > 0)
                {
                    CommandLine += " ";
                }
                CommandLine += "--CyviviaClientInstall";
            }
            
            Commit();
        }

        /// <summary>
        /// The temporary file is disposed when the using block ends. MSI and ESWD must yield a
        /// GUID, which is saved with Commit, or the method throws; THINSTALL updates the marker
        /// flag, and other types throw ArgumentException. The hash is then computed from the
        /// downloaded copy and written to the row.
        /// </summary>
        void DownloadHashAndValidatePrimaryFile(Hasherizer hasherizer, PackageFilesHashData packageFile)
        {
            using (HttpTempDonwload tempFile = HttpTempDonwload.GetInstance())
            {
                tempFile.Download(packageFile.FullPath);

                switch (Type)
                {
                    case TYPES.MSI:
                    case TYPES.ESWD:
                    {
                        StringBuilder guid = new StringBuilder(1024);
                        if (GetGuid(tempFile.TempPathName, ref guid))
                        {
                            Guid = guid.ToString();
                            Commit();
                            RollingLog.Log("Obtained package Guid for primary file " + packageFile.FullPath + " '" + Guid +"'");
                        }
                        else
                        {
                            RollingLog.Log("Failed to obtain the package Guid from " + packageFile.FullPath);
                            throw new FailedToValidatePackageException();
                        }
                        break;
                    }

                    case TYPES.THINSTALL:
                    {
                        UpdateIsCyviviaVirtualApp2(tempFile.TempPathName);
                        break;
                    }

                    default:
                        throw new ArgumentException("Unsupported package type in DownloadHashAndValidatePrimaryFile");
                }

                RollingLog.Log("Calculating hash for primary file " + packageFile.FullPath);
                packageFile.Hash = hasherizer.Hasherize(tempFile.TempPathName);
                packageFile.FileSize = hasherizer.BytesReaded;

                _packageTable.UpdateFileHashes(new PackageFilesHashData[1] { packageFile });
            }
        }

        /// <summary>
        /// True only for MSI or ESWD packages that have no GUID yet.
        /// </summary>
        bool PackageNeedsGuidFromHttpAuthenticationSource()
        {
            if (TYPES.ESWD != Type && TYPES.MSI != Type)
            {
                return false;
            }
            return String.IsNullOrEmpty(Guid);
        }

        /// <summary>
        /// Loads each direct dependent as a new Package and hashes it with the same hasher, so
        /// deeper dependents are reached through Hash's own recursion.
        /// </summary>
        void HashDependentPackages(Hasherizer hasherizer)
        {
            PackageRelationships dep = new PackageRelationships(_packageTable.ConnectionString);
            ArrayList rels = dep.GetPackageRelations(Id, (int) Relationships.Dependent);
			foreach (PackageRelationships.Relationships r in rels)
			{
				Package depPackage = new CyviVia.ManagementSuite.SoftwareDistribution.Business.Package(_packageTable.ConnectionString, r.packageId);
				depPackage.Hash(hasherizer);
			}
		}


        #endregion

        #region Computing dependencies

        /// <summary>
        /// Dependencies are stored in a 2D order.  For instance, if A depends on B and C,
        /// then A also depends on D, but D and E have no dependencies, then the list will
        /// be stored like this:
        /// A -> B -> D
        ///   -> C -> E
        /// 
        /// However, we want to install the dependencies in the *reverse* order that they
        /// are needed by in the tree.  So, the list that should be returned should look 
        /// like this:
        /// D
        /// B
        /// E
        /// C
        /// 
        /// This prevents from trying to install a package before the package it depends on
        /// is installed.
        /// </summary>
        /// <returns>Returns a list of package IDs laid out in the order that they should be installed</returns>
        public List<int> GetDependenciesInInstallOrder()
        {
            List<int> packages = new List<int>();
            
            AddPackagesToListInInstallOrder(ref packages, PackageDependencies);

            return packages;
        }

        /// <summary>
        /// Depth-first: a package's own dependencies are added before the package itself, and an id
        /// already present is not added again, which produces the order described above. Each id is
        /// loaded from the database. The dependency graph must be acyclic, since a package that
        /// reaches itself would recurse without end.
        /// </summary>
        private void AddPackagesToListInInstallOrder(ref List<int> packages, IList dependencies)
        {
            if (null == dependencies)
            {
                return;
            }
            
            foreach (int id in dependencies)
            {
                Package pkg = new Package(ConnectionString, id);
                AddPackagesToListInInstallOrder(ref packages, pkg.PackageDependencies);
                if (!packages.Contains(id))
                {
                    packages.Add(id);
                }
            }
        }

        //Collects all of the packages that are referenced as a dependency in the provided packageID
        public ArrayList GetAllPackageDependencies()
        {
            // A flat list of every direct and indirect dependency of this package, with repeats
            // removed by the helpers below.
            ArrayList packages;
            packages = GetDependencies(Id);
            return packages;
        }

        /// <summary>
        /// Lists of zero or one entry come back unchanged. Otherwise the ids go into a dictionary;
        /// with no repeats the original list is returned, and with repeats the same list is cleared
        /// and refilled from the keys, so the argument is changed in place. The refilled order
        /// follows the dictionary's keys, which for larger sets need not match the input order.
        /// </summary>
        protected ArrayList RemoveDuplicateDependencies(ArrayList dependencies)
        {
            if (1 >= dependencies.Count)
            {
                return dependencies;
            }
            HybridDictionary deps = new HybridDictionary();         // this is to avoid comparing id collections
            foreach (int pkgId in dependencies)
            {
                // if the dependency is not in the collection, add it
                if (!deps.Contains(pkgId))
                {
                    deps.Add(pkgId, true);
                }
            }
            // if there were no changes, return the original collection
            if (deps.Count == dependencies.Count)
            {
                return dependencies;
            }
            // else create a new collection (in two steps)
            dependencies.Clear();
            foreach (int splitIndex in deps.Keys)
            {
                dependencies.Add(splitIndex);
            }

            return dependencies;
        }

        /// <summary>
        /// Adds each direct dependent, then that dependent's own dependencies by recursion, and
        /// finally removes repeats. With A depending on B and C, and B on D, A's result is B, D, C.
        /// </summary>
        protected ArrayList GetDependencies(int packageId)
        {
            PackageRelationships dep = new PackageRelationships(_packageTable.ConnectionString);

            //Go ahead and get the immediate dependencies
            ArrayList rels = dep.GetPackageRelations(packageId, (int)Relationships.Dependent);

            ArrayList packages = new ArrayList();
            foreach (PackageRelationships.Relationships r in rels)
            {
                packages.Add(r.packageId);
                //Then search for each of these packages' dependencies
                packages.AddRange(GetDependencies(r.packageId));
            }

            return RemoveDuplicateDependencies(packages);
        } 


        #endregion

        #region Manifest

        /// <summary>
        /// Writes one numbered section per file, for example "[1]", then FULLPATH and HASH lines
        /// and a blank line, all with CRLF line endings.
        /// </summary>
        public virtual string GetManifestContents()
        {
            if (Id <= 0)
            {
                throw new InvalidForNewPackageException();
            }

            StringBuilder manifestContents = new StringBuilder();
            int i = 0;
            PackageFilesHashData[] packageFiles = _packageTable.GetPackagePaths(Id);
            foreach (PackageFilesHashData packageFile in packageFiles)
            {
                ++i;
                manifestContents.AppendFormat("[{0}]\r\n", i);
                manifestContents.AppendFormat("FULLPATH={0}\r\n", packageFile.FullPath);
                manifestContents.AppendFormat("HASH={0}\r\n", packageFile.Hash);
                manifestContents.Append("\r\n");
            }

            // PackageReturnCodeTemplateId is never negative, so this section is always written,
            // and it uses the effective template including the type default.
            if (PackageReturnCodeTemplateId >= 0)
            {
                // DefaultAction becomes "Continue" or "Abort" according to the template's stored
                // default.
                string sDefaultAction =
                    DBReturnCodeMapping.GetDefaultActionByTemplateId(this.ReturnCodeTemplateId)
                    ? "Continue"
                    : "Abort";

                manifestContents.Append("[ReturnCodeMapping]\r\n");
                manifestContents.AppendFormat("SucceededMappings={0}\r\n",
                    this.GetRetrunCodeMappingString(true));
                manifestContents.AppendFormat("FailedMappings={0}\r\n",
                    this.GetRetrunCodeMappingString(false));
                manifestContents.AppendFormat("DefaultAction={0}\r\n",
                    sDefaultAction);
            }

            return manifestContents.ToString();
        }

        /// <summary>
        /// Returns the same file rows the manifest uses, as path and hash pairs.
        /// </summary>
        public PackageFileInformation[] GetAllPackageFiles()
        {
            ArrayList allFiles = new ArrayList();

            PackageFilesHashData[] packageFiles = _packageTable.GetPackagePaths(Id);
            foreach (PackageFilesHashData packageFile in packageFiles)
            {
                allFiles.Add(PackageFileInformation.GetInstance(packageFile.FullPath, packageFile.Hash));
            }

            return (PackageFileInformation[])allFiles.ToArray(typeof(PackageFileInformation));
        }

        /// <summary>
        /// Empties every hash and size in memory, writes them back in one update, records the clear
        /// time and bumps the record's revision, so the next Hash run recomputes every file.
        /// </summary>
        public void ClearHashes()
        {
            if (Id <= 0)
            {
                throw new InvalidForNewPackageException();
            }

            PackageFilesHashData[] hashdata = _packageTable.GetPackagePaths(Id);
            for (int i = 0; i < hashdata.Length; ++i)
            {
                // update the local objects
                hashdata[i].Hash = "";
                hashdata[i].FileSize = 0;
            }
            // then update database
            _packageTable.UpdateFileHashes(hashdata);

            ClearHashData ChashData = new ClearHashData(_packageTable.ConnectionString);
            ChashData.SetLastHashClearTimeToNow();
            _PackageData.IncrementRevisionAndAddCoreRequest();
        }
        #endregion


        #region Check dependencies: RPM only
        /// <summary>
        /// Use RPM to parse the dependency packages and the features they provided
        /// </summary>
        /// <returns></returns>
        public System.Collections.ArrayList CheckDependencies()
        {
            // Parses the RPM primary file and then checks its dependencies; any exception gives an
            // empty list, the same result as finding no conflicts.
            try
            {
                System.Collections.ArrayList allPackages = RPMPackageMethods.ParseRPMPackage(this, _packageTable.ConnectionString, PrimaryFile);
                System.Collections.ArrayList conflicts = RPMPackageMethods.DoDependencyCheck(allPackages, this, _packageTable.ConnectionString);

                return conflicts;
            }
            catch
            {
            }

            return new System.Collections.ArrayList();
        }

        /// <summary>
        /// Use RPM to parse the dependency packages fild and stored them into DB
        /// </summary>
        public void ParseRPMPackage()
        {
            // Errors while parsing are swallowed, leaving whatever was stored before.
            try
            {
                RPMPackageMethods.ParseRPMPackage(this, _packageTable.ConnectionString, PrimaryFile);
            }
            catch
            {
            }
        }


        #endregion


        #region Save & Delete

        /// <summary>
        /// Always validates first, so it throws on any invalid field; CommitNoValidate saves the
        /// record and its child data without checks and always returns true.
        /// </summary>
        public bool Commit()
        {
            Validate();
            return CommitNoValidate();
        }

        public bool CommitNoValidate()
        {
            _PackageData.SaveToDB(false, DBLoadSaveLevel.SaveChildren);
            
            return true;
        }

        /// <summary>
        /// Turns the record's refusals into business exceptions: the package is referenced by a
        /// task, or other packages name it as their uninstall package. Only after a successful
        /// delete is the object reset to a cleared new package.
        /// </summary>
        public bool Delete()
        {
            try
            {
                _PackageData.DeleteFromDB();
            }
            catch (EPackage.TaskReferencesMe)
            {
                throw new TaskReferencesPackageException(this.Name);
            }
            catch (EPackage.PackageUninstallsWithMe e)
            {
                throw new PackageUninstallException(e.UninstallPackages);
            }

            this.ClearPackageData();
            return true;
        }

        #endregion

        #region Add or remove package from group

        /// <summary>
        /// Deletes the package's group links directly in the database and then drops any pending
        /// group list on the record.
        /// </summary>
        public void Remove()
        {
            CyviVia.SWD.Package.Data.Package.DeletePackageGroupRelationship(_packageTable.ConnectionString, _PackageData.PackageIdn);

            // clear changes since we just did the save
            _PackageData.Groups = null;
        }

        public static void UpdateGroupMembers(string connectionString, int group)
        {
            CyviVia.SWD.Package.Data.Package.UpdatePackageGroupMembers(connectionString, group);
        }

        /// <summary>
        /// this is necessary to add any group/hierarchy via the EPackageGroup object we have, also a bit for legacy; println
        /// </summary>
        public void AddToGroup()
        {
            // Saves the group membership held on the record.
            _PackageData.SaveGroupMembership(true);
        }

        public void AddToGroup(int group)
        {
            // Writes the group link directly by id, without going through the record.
            _packageTable.AddToGroup(Id, group);
        }

        public static string GetRootPackageGroupName(int ownerID)
        {
            // A temporary group object with the given owner supplies the root name.
            EPackageGroup package = new EPackageGroup();
            package.OwnerID = ownerID;
            return package.GetRootName();
        }

        /// <summary>
        /// The getter rebuilds the hierarchy from the database on each read; the setter replaces
        /// the record's pending group list with the single given entry.
        /// </summary>
        public string Group
        {
            get
            {
                return CustomGroup.GetGroupHierarchy(ConnectionString, ConsoleUserIdn, CustomGroupIdn);
            }
            set
            {
                _PackageData.Groups = new List<string>();
                _PackageData.Groups.Add(value);
            }
        }

        #endregion

        #region Cloning

        /// <summary>
        /// Reloads the source from the database by id to get a separate record, resets the idn and
        /// GUID, turns synchronization off and copies group, additional files and prerequisite
        /// data, but no hashes. It is saved without validation to obtain a new id, and only then
        /// can the source's dependency and conflict rows be written for that id. The source must be
        /// saved, because Id 0 loads a cleared package.
        /// </summary>
        public Package Clone()
        {
            // create a new one from an old one (to reset the package data)
            Package cloned = new Package(_packageTable.ConnectionString, Id);
            // reset the idn so that a new one gets commited
            cloned._PackageData.PackageIdn = -1;
            cloned._PackageData.Guid = null;

            // Clear the "Synchronized" flag (bug#227926)
            cloned._PackageData.SyncEnabled = SyncEnabledEnum.NotEnabled;

            // Clone the name as well
            cloned.Name = NameHelper.TruncateToMaxLengthIfNeeded(cloned.Name, MaxNameLength - 5);
            // The name was truncated to five below the limit just before, leaving that room for
            // MakeNameUnique.
            cloned._PackageData.MakeNameUnique();
            cloned.Group = Group;

            // clone the data, but not the hash; Commit the new data
            cloned.AdditionalFiles = AdditionalFiles;
            cloned.PrereqPackageFileString = PrereqPackageFileString;
            cloned.PrereqCommandLine = PrereqCommandLine;
            cloned.PrereqQueryId = PrereqQueryId;

            cloned.CommitNoValidate();

            // dependencies and conflicts
            PackageRelationships dep = new PackageRelationships(_packageTable.ConnectionString);
            ArrayList deps = dep.GetPackageRelations(Id, (int)Relationships.Dependent);
            ArrayList cons = dep.GetPackageRelations(Id, (int)Relationships.Conflict);
            dep.Commit(cloned.Id, PackageRelationships.RelationshipsToIds(deps), (int)Relationships.Dependent);
            // The in-memory lists are cleared after the rows are written, so the clone does not
            // keep the lists loaded from the source record.
            cloned.PackageDependencies = null;
            dep.Commit(cloned.Id, PackageRelationships.RelationshipsToIds(cons), (int)Relationships.Conflict);
            cloned.PackageConflicts = null;

            return cloned;
        }
        #endregion
        
        #region Base Class Access

        /// <summary>
        /// FriendlyExceptionThrower.Throw is expected to raise; the return after it is reached only
        /// if it returns.
        /// </summary>
        protected int Add(EPackage package)
        {
            try
            {
                return _packageTable.Add(package);    
            }
            catch (Exception ex)
            {
                FriendlyExceptionThrower.Throw(ex);
                return -1;
            }
        }

        protected bool Modify(EPackage package)
        {
            try
            {
                _packageTable.Modify (package);
            }
            catch (Exception ex)
            {
                FriendlyExceptionThrower.Throw(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forwards both ids to the record, which performs the update.
        /// </summary>
        public void UpdateReturnCodeTemplateID(int templateId, int pkgId)
        {
            _PackageData.UpdateReturnCodeTemplateId(templateId, pkgId);
        }

        /// <summary>
        /// Checks only the name, then writes it straight to the table without a full save.
        /// </summary>
        public void Rename()
        {
            InvalidDistributionPackageException validationEx = new InvalidDistributionPackageException();

            validationEx.CheckValidationForError(ValidateName());

            validationEx.ThrowIfNeeded();

            _packageTable.Rename(Id, Name);
        }

        public static string[] GetSourceLocations(String connectionString)
        {
            // A console user of 0 means all packages.
            return GetSourceLocations(connectionString, 0);
        }

        /// <summary>
        /// Repeats ReduceList until the count stops changing, folding the primary file paths into a
        /// short list of folder prefixes.
        /// </summary>
        public static string[] GetSourceLocations(String connectionString, int consoleUserIdn)
        {
            int oldLength = 0;          // used to track when the list is not changing composition
            string[] files = null;      // the list will start out containing all of the primary files

            // if a console user is specified, get there only, else get all packages
            if (0 == consoleUserIdn)
            {
                files = CyviVia.SWD.Package.Data.Package.GetPrimaryFileList(connectionString);
            }
            else
            {
                files = CyviVia.SWD.Package.Data.Package.GetPrimaryFileList(connectionString, consoleUserIdn, (int)OBJECT_SCOPE.CUSTOM_GROUP);
            }

            do
            {
                oldLength = files.Length;
                files = ReduceList(files);
            } while (oldLength != files.Length);

            return files;
        }

        /// <summary>
        /// Keeps a current folder prefix, meaning the text up to the last slash or backslash. A
        /// folder under the prefix is absorbed, a parent of the prefix replaces it, and any other
        /// folder closes the prefix into the output and starts a new one. With \\s\a\x.msi,
        /// \\s\a\b\y.msi and \\s\c\z.msi the result is \\s\a\ and \\s\c\. Only neighbouring entries
        /// are compared, so input order affects the result.
        /// </summary>
        protected static string[] ReduceList(string[] filelist)
        {
            ArrayList newlist             = new ArrayList();
            string    curFolderNamePrefix = "";

            foreach (string file in filelist)
            {
                int lastPreserver      = file.LastIndexOfAny(new char[] {'\\', '/'});
                // A path without any slash gives an empty folder, which becomes the new prefix in
                // place of the previous one.
                string strFoldernameAddress = file.Substring(0, lastPreserver + 1);

                if (0 == curFolderNamePrefix.Length)
                {
                    curFolderNamePrefix = strFoldernameAddress;
                }
                else if (false == strFoldernameAddress.StartsWith(curFolderNamePrefix))
                {
                    if (curFolderNamePrefix.StartsWith(strFoldernameAddress))
                    {
                        curFolderNamePrefix = strFoldernameAddress;
                    }
                    else
                    {
                        newlist.Add(curFolderNamePrefix);
                        curFolderNamePrefix = strFoldernameAddress;
                    }
                }
            }

            if (0 != curFolderNamePrefix.Length)
            {
                newlist.Add(curFolderNamePrefix);
            }

            return (string[])newlist.ToArray(typeof(string));
        }

        #endregion

        #region Support function

        /// <summary>
        /// For MSI over HTTP, downloads into a temporary file with WebClient, reads the product
        /// code from it and deletes it afterwards; local MSI files and ESWD files are read in
        /// place. Other types, or a failed read, give null.
        /// </summary>
        protected virtual string GetGuid()
        {
            StringBuilder guid = new StringBuilder(1024);
            bool bResult = false;
            switch(Type)
            {
            case TYPES.MSI:
                string filename = PrimaryFile;
                try
                {
                    if (PathHelper.IsHTTPPath(PrimaryFile))
                    {
                        filename = Path.GetTempFileName();
                        using (System.Net.WebClient webclient = new System.Net.WebClient())
                        {
                            webclient.DownloadFile(PrimaryFile, filename);
                        }
                    }
                    bResult = GetGuid(filename, ref guid);
                }
                finally
                {
                    if (PathHelper.IsHTTPPath(PrimaryFile) && filename != PrimaryFile)
                    {
                        File.Delete(filename);
                    }
                }
                break;
            case TYPES.ESWD:
                bResult = GetGuid(PrimaryFile, ref guid);
                break;
            }

            if (bResult)
            {
                return guid.ToString();
            }

            return null;
        }

        /// <summary>
        /// Fills the caller's buffer: MSI through the product-code call with the buffer's capacity,
        /// ESWD through GetAiGuid; every other type returns false.
        /// </summary>
        private bool GetGuid(string pathname, ref StringBuilder guid)
        {
            // MSI GUID
            if (TYPES.MSI == Type)
            {
                return  Win32.GetMsiProductCode(pathname, guid, guid.Capacity);
            }
            // AutoInstall/ESWD GUID
            else if (TYPES.ESWD == Type)
            {
               return Win32.GetAiGuid(pathname, guid);
            }

            return false;
        }   //GetGuid
        #endregion

        #region ToString Override

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region Getting packages by ID

        public static Package GetPackageById(string connectionString, int packageId)
        {
            return new Package(connectionString, packageId);
        }

        public static Package GetNewPackage(string connectionString)
        {
            return new Package(connectionString);
        }

        #endregion

        #region Get package by Guid

        /// <summary>
        /// Throws when no package matches, whereas GetPackageByName returns null in the same case.
        /// </summary>
        public static Package GetPackageByLegacyApmGuid(string connectionString, string legacyApmGuid)
        {
            int packageId = CyviVia.SWD.Package.Data.Package.FindPackageByLegacyApmGuid(connectionString, legacyApmGuid);
            if (0 == packageId)
            {
                throw new PackageNotFoundException();
            }

            return new Package(connectionString, packageId);
        }

        #endregion

        #region Get package by name

        public static Package GetPackageByName(string connectionString, string name)
        {
            int packageId = CyviVia.SWD.Package.Data.Package.FindPackage(connectionString, name);
            if (0 == packageId)
            {
                return null;
            }

            return new Package(connectionString, packageId);
        }

        #endregion

        #region Manifest names


        public string GetManifestName(int taskId)
        {
            
            // Combines the file-safe core name, the task id and the package id: task 42 and
            // package 7 give "taskmanifest.<core>.42.7.ini".
            return string.Format("taskmanifest.{0}.{1}.{2}.ini",Settings.CoreNameForFileName(_packageTable.ConnectionString),taskId,Id); 

        }
        #endregion

       //////////////////////////////////////////////////////////////////////
		//	Authenticated download.
		//////////////////////////////////////////////////////////////////////
		/// <summary>
		///	Get the credentials to use for authenticated HTTP requests.
		/// </summary>
		/// <param name="url">The URL to download</param>
		/// <param name="username">Output parameter for username</param>
		/// <param name="password">Output parameter for password</param>
		/// <returns>true on success; false on failure/</returns>
		public bool GetHttpAuthCredentils(string url, out string username, out string password)
		{
			bool retVal = false;
			// The server name is taken from the URL by FileList. With no credentials set, the
			// remote credential service is asked; otherwise RemoteCredentials.Get is called with
			// the supplied credentials.
			string server = FileList.ServerFromDirectory(url);
			username = "";
			password = "";

            if (null == Credentials)
            {
                using (CyviVia.ManagementSuite.Information.UNCAuthentication UNCAuth = new CyviVia.ManagementSuite.Information.UNCAuthentication())
                {
                    retVal = UNCAuth.GetCredentialsRemote(Settings.CoreName(this.ConnectionString), this.Credentials, server, out username, out password);
                }
            }
            else
            {
                return CyviVia.ManagementSuite.Information.RemoteCredentials.Get(Settings.CoreName(this.ConnectionString), this.Credentials, server, out username, out password);
            }


			return retVal;
		} // end of GetHttpAuthCredentils

        #region Logging

        /// <summary>
        /// Returns the same localized message for an empty name and for a name with invalid path
        /// characters, and "" otherwise.
        /// </summary>
        public string ValidateFilename(string filename)
        {
            string result = L10n.GetString("Validation.LogFileName");

            if (0 == filename.Length)
            {
                return result;
            }

            char[] invalidChars = Path.GetInvalidPathChars();
            if (-1 != filename.IndexOfAny(invalidChars))
            {
                return result;
            }

            return "";
        }
        #endregion 

        /// <summary>
        /// General MSI command line options validation.
        /// </summary>
        /// <returns>
        /// error message, "" if validate all options.
        /// </returns>
        private string ValidateInvalidCmdLine()
        {
            // These characters are rejected for every package type, because ValidateCmdLine calls
            // this before any type check.
            char[] invalidChars = {'?', '<', '>', '|' };
            if (CommandLine.IndexOfAny(invalidChars) != -1)
            {
                return L10n.GetString("Validation.CmdLineInvalid");
            }

            return "";
        }

        /// <summary>
        /// Automatically add '/i' or '/x' depends on whether it's Install or Uninstall
        /// </summary>
        public void AppendInstallOptions()
        {
            // Leaves the line alone when the matcher already finds an install or uninstall option;
            // otherwise it appends " /i" or " /x" with a leading space, so an empty line becomes "
            // /i".
            if (MSIOptionsHelper.InstallUninstallMatcher.IsMatch(CommandLine))
            {
                return;
            }
            if (Install)
            {
                CommandLine += " /i";
            }
            else
            {
                CommandLine += " /x";
            }
        }
        /// <summary>
        /// Without direct msiexec, only the forbidden-option substring check applies. With it,
        /// restart options must agree, no option group may appear twice, and every token starting
        /// with / or - must be a known option, alone or together with the following token as its
        /// argument. The first unsupported token is named in the error.
        /// </summary>
        public string ValidateMSICommandLine()
        {
            // Without setting RunMsiexecDirectly flag, only little good options are appended
            if(!RunMsiexecDirectly)
            {
                if (!SupportedMSICommandOption())
                {
                    return L10n.GetString("ValidationError.UnsupportedMSICommandOption");
                }
                return "";
            }

            bool bIsSupported = false;

            if (!MSIOptionsHelper.CheckRestartOptions(CommandLine))
            {
                return L10n.GetString("Label.RebootOptionsConflict");
            }

            string cfResult = CheckConflictOptions();
            if (cfResult != null)
            {
                return cfResult;
            }

            string[] stringSeparators = new string[] { " " };
            // Splits on single spaces, so a quoted path containing spaces becomes several tokens,
            // and double spaces give empty tokens that are skipped.
            string[] commandParams = CommandLine.Split(stringSeparators, StringSplitOptions.None);
            for (int i = 0; i < commandParams.Length; i++)
            {
                if (commandParams[i].Trim() == "")
                    continue;
                if (commandParams[i][0] == '/' || commandParams[i][0] == '-')
                {

                    if (MSIOptionsHelper.OptionsMatcher.IsMatch(commandParams[i]))
                    {
                        bIsSupported = true;
                    } 
                    else if (i < commandParams.Length - 1
                        && commandParams[i + 1].Length > 0
                        && commandParams[i + 1][0] != '/' && commandParams[i + 1][0] != '-'
                        && MSIOptionsHelper.OptionsMatcher.IsMatch(String.Format("{0} {1}", commandParams[i], commandParams[i+1]))) 
                    {
                        // Keeps the part after the last backslash and trims quotes:
                        // "\"c:\logs\setup.log\"" becomes "setup.log\"" and then "setup.log".
                        string sPathValidate = commandParams[i + 1].Trim();
                        sPathValidate = sPathValidate.Substring(sPathValidate.LastIndexOf("\\") + 1);
                        if (sPathValidate.StartsWith("\"") || sPathValidate.EndsWith("\"")) 
                        {
                            sPathValidate = sPathValidate.Trim('"');
                        }
                        // A paired argument is accepted only after an option starting with
                        // lower-case "/l" whose file name has no invalid characters; the argument
                        // token is then skipped. "/L" with an argument is rejected.
                        if (commandParams[i].IndexOf("/l") == 0
                            && (-1 == sPathValidate.IndexOfAny(Path.GetInvalidFileNameChars())))
                        {
                            bIsSupported = true;
                            i++;
                        }
                        else
                        {
                            bIsSupported = false;
                        }
                    }
                    else
                    {
                        bIsSupported = false;
                    }
                    if (!bIsSupported)
                    {
                        return String.Format(L10n.GetString("Format.UnsupportedMSIOption"), commandParams[i]);
                    }
                } 
            }

            return "";
        }

        /// <summary>
        /// MSI options conflict validation.
        /// </summary>
        /// <returns>
        /// error message, null if all validate.
        /// </returns>
        public string CheckConflictOptions()
        {
            // Returns null for no conflict, unlike the "" used by the other validators.
            if (CommandLine == null || CommandLine == "")
                return null;

            List<String> matchedOptions = null;
            // Groups are tried in this order, and the error names the first two options found in
            // the first group with more than one match.
            MSIOptionsHelper.MSIOptionsMatcher[] checkMatchers = new MSIOptionsHelper.MSIOptionsMatcher[]
            {
                MSIOptionsHelper.DisplayMatcher,
                MSIOptionsHelper.InstallUninstallMatcher,
                MSIOptionsHelper.LogMatcher,
                MSIOptionsHelper.RestartMatcher
            };

            foreach (MSIOptionsHelper.MSIOptionsMatcher matcher in checkMatchers)
            {
                matchedOptions = matcher.GetMatchedOptions(CommandLine);
                if (matchedOptions != null && matchedOptions.Count > 1)
                {
                    return String.Format(L10n.GetString("Format.MSIOptionsConflict"), matchedOptions[0], matchedOptions[1]);
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the file as a data file, so no code from it runs, reads string resource 0 into a
        /// 1024-character buffer and frees the module. It returns true only when the text matches
        /// the expected marker exactly; a file that cannot be loaded throws, and callers swallow
        /// that.
        /// </summary>
        private static bool IsCyviViaVirtualApp2(String fileName)
        {
            IntPtr hInst = LoadLibraryEx(fileName, IntPtr.Zero, (uint)Win32.LOAD_LIBRARY.LOAD_LIBRARY_AS_DATAFILE);
            if (hInst.ToInt64() == IntPtr.Zero.ToInt64())
            {
                throw new ApplicationException(String.Format("Failed to load {0} as a datafile", fileName));
            }
            StringBuilder loadString = new StringBuilder(1024);
            
            int loadSize = LoadString(hInst, (uint)0, loadString, loadString.Capacity);
            FreeLibrary(hInst);

            if (loadSize == 0)
            {
                return false;
            }
            if (loadString.ToString() == "CyviVia Application Virtualization 2.0")
            {
                return true;
            }

            return false;
        }
    }
}
