/*
 * Maps one row of the package table, joined to its file-hash row, onto an object that can be saved
 * to the database and exported as XML, and keeps the package's related records in step with it.
 * Loading at References level or above only sets MustLazyLoad. The first getter that calls
 * LazyLoad then fetches the prerequisite query, return-code template, dependent packages,
 * additional files and detection items in one pass. Saving writes referenced objects first so
 * their IDs can be stored, then the row, then replaces the file, detection and dependency rows.
 * Export turns the core name in file paths into a %corename% macro and flattens detection
 * hashtables into ordered pairs, and import reverses both.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ManagementSuite.Database;

using System.IO;
using System.Xml.Serialization;
using System.Collections;
using System.Xml;

namespace CyviVia.SWD.Package.Data
{
    /// <summary>
    /// The PFH-prefixed columns come from the outer join added in SelectPrefix, so PrimaryFile,
    /// Hash and FileSize read as null when no hash row is linked.
    /// </summary>
    public class EPackage : Exportable
    {
        public EPackage()
        {
        }

        #region Members

        [EColumn]
        public int Type;

        [EColumn]
        public string Description;

		string _primaryFile = null;
        /// <summary>
        /// Assigning a different path zeroes Package_Files_Hash_Idn, so the next OnSaveToDB commits
        /// a fresh hash row for the new path, hash and size. Assigning the same string keeps the
        /// existing link.
        /// </summary>
        [EColumn("PFH.FULL_PATH as PRIMARY_FILE", true)]
        public string PrimaryFile
        {
            get
            {
                return _primaryFile;
            }
            set
            {
                if (_primaryFile != value)
                {
                    // If we change the value, we can no longer be pointing at the same package file
                    Package_Files_Hash_Idn = 0;
                }

                _primaryFile = value;
            }
        }

		/// <summary>
		/// Excluded from XML, so an imported package starts at 0 and gets its hash row from
		/// PackageFilesHash.Commit on first save.
		/// </summary>
		[XmlIgnore, EColumn]
		public int Package_Files_Hash_Idn;

        [EColumn("PFH.HASH", true)]
        public string Hash;

        [EColumn("PFH.FILE_SIZE", true)]
        public long? FileSize;

        [EColumn]
        public bool Install;

        [EColumn("Command_Line")]
        public string CommandLine;

        [EColumn("Heal_Options")]
        public int HealOptions;

        [EColumn]
        public bool Background;

        /// <summary>
        /// Null means no prerequisite, and LazyLoad only loads when the value is positive. At
        /// References level or above, OnSaveToDB overwrites it from _prereqQuery and sets it to
        /// null when that object is null.
        /// </summary>
        [EColumn("PRE_REQ_QUERY_IDN"), XmlIgnore]
        public int? PrereqQueryIdn;

        EQuery _prereqQuery;
        /// <summary>
        /// The getter completes any pending lazy load, which replaces this value whenever
        /// PrereqQueryIdn is positive; that is why the setter warns. OnSaveToDB completes any
        /// pending load at References level and then reads the backing field.
        /// </summary>
        public EQuery PrereqQuery
        {
            get
            {
                LazyLoad();

                return _prereqQuery;
            }
            set
            {
                if (MustLazyLoad && value != null)
                    RollingLog.Log("WARNING: PrereqQuery value is being set but a pending lazy load will likely destroy it");

                _prereqQuery = value;
            }
        }

        [EColumn, XmlIgnore]
        public int? ReturnCodeTemplate_Idn;

        EReturnCodeTemplate _returnCodeTemplate;
        /// <summary>
        /// Follows the same lazy-load pattern as PrereqQuery, keyed on ReturnCodeTemplate_Idn.
        /// </summary>
        public EReturnCodeTemplate ReturnCodeTemplate
        {
            get
            {
                LazyLoad();

                return _returnCodeTemplate;
            }
            set
            {
                if (MustLazyLoad && value != null)
                    RollingLog.Log("WARNING: ReturnCodeTemplate value is being set but a pending lazy load will likely destroy it");

                _returnCodeTemplate = value;
            }
        }

		[EColumn]
		public string Package_Guid;

		/// <summary>
		/// EnsureLegacyApmGuidIsUnique runs before every save and keeps this value distinct across
		/// package rows.
		/// </summary>
		[EColumn]
		public string LegacyApmGuid;

        [EColumn]
        public int RunAs;

        [EColumn]
        public bool UACElevation;

        [EColumn]
        public bool DisableClientQueue;

        [EColumn]
        public int DesktopShortcut;

        [EColumn]
        public string ShortcutName;

        [EColumn("ShortcutPath")]
        public string ShortcutStartMenuPath;

        [EColumn]
        public bool EnableVirtualAppShortcuts;
        [EColumn]
        public bool IsCyviviaVirtualApp2;

        [EColumn]
        public bool DisableWow64Redirect;

        [EColumn]
        public bool RunMsiexecDirectly;
        #endregion

        /// <summary>
        /// The base hook runs first, then the legacy GUID is fixed up, so the row is written with a
        /// unique value.
        /// </summary>
        protected override void BeforeSave(DBLoadSaveLevel whatToSave)
        {
            base.BeforeSave(whatToSave);
            EnsureLegacyApmGuidIsUnique();
        }

        /// <summary>
        /// For example, with Guid "abc" the fallback is "FromGuid_abc". An empty value, or a
        /// FromGuid_ value built from a different Guid (such as one copied from another package),
        /// is replaced without any query. A value that matches the one loaded in
        /// _previousExportable is accepted as is. Anything else is checked against the table.
        /// </summary>
        public void EnsureLegacyApmGuidIsUnique()
        {
            string guidBasedLegacyGuid = "FromGuid_" + Guid;
            if (string.IsNullOrEmpty(LegacyApmGuid) || (LegacyApmGuid.StartsWith("FromGuid_") && LegacyApmGuid != guidBasedLegacyGuid))
            {
                LegacyApmGuid = guidBasedLegacyGuid;
                return;
            }

            // Nothing to check if the value hasn't changed since it was loaded
            if (_previousExportable != null && ((EPackage)_previousExportable).LegacyApmGuid == LegacyApmGuid)
                return;

            // A count above zero means some package row already holds this value, and the package
            // falls back to its Guid-based form.
            if (0 < DB.db.ExecuteScalarP("Select count(package_idn) from package where LegacyApmGuid = ?", -1, LegacyApmGuid))
            {
                RollingLog.Log("Found another package with LegacyApmGuid of '{0}'.  Switching to '{1}'", LegacyApmGuid, guidBasedLegacyGuid);
                LegacyApmGuid = guidBasedLegacyGuid;
            }
        }

        #region uninstall package.
        /// <summary>
        /// Cached uninstall package. It is filled on demand from uninstallPackageID, or set
        /// directly by import.
        /// </summary>
        EPackage _uninstallPackage;
        [EColumn("Uninstall_IDN"), XmlIgnore]
        public int uninstallPackageID;

        /// <summary>
        /// Carries the whole uninstall package in the XML. On export the getter loads it from the
        /// database when the ID is positive. On import the setter stores the object, and OnSaveToDB
        /// saves it and copies its ID into uninstallPackageID.
        /// </summary>
        [XmlElement("UninstallPackage")]
        public EPackage __UninstallPackageForSerializing
        {
            get
            {
                if (_uninstallPackage == null && uninstallPackageID > 0)
                    _uninstallPackage = (EPackage)LoadFromDB(typeof(EPackage), uninstallPackageID);

                return _uninstallPackage;
            }
            set
            {
                _uninstallPackage = value;
            }
        }
        #endregion

        /// <summary>
        /// Holds values only between BeforeExport and AfterExport, or from deserialization until
        /// AfterImport copies it into the collection. Both hooks set it back to null afterwards.
        /// </summary>
        public List<string> AdditionalFiles;

        /// <summary>
        /// Only used when serializing and de-serializing an imported APM package.
        /// File info for each of the AdditionalFiles, in the same order as the AdditionalFiles string list.
        /// </summary>
        public List<PackageFileInfo> AdditionalFilesInfo;

        /// <summary>
        /// Created with package ID -1, so a new package starts with an empty collection.
        /// LoadAdditionalFiles replaces it with one bound to the real ID.
        /// </summary>
        AdditionalFileCollection __additionalFilesCollection = new AdditionalFileCollection(DB.db.ConnectionString, -1);

        /// <summary>
        /// Every access goes through LazyLoad. Save and delete therefore operate on the loaded
        /// files, never on the empty initial collection of a row that was loaded lazily.
        /// </summary>
        [XmlIgnore]
        public AdditionalFileCollection _additionalFilesCollection
        {
            get
            {
                LazyLoad();

                return __additionalFilesCollection;
            }

            set
            {
                if (MustLazyLoad && value != null)
                    RollingLog.Log("WARNING: _additionalFiles value is being set but a pending lazy load will likely destroy it");

                __additionalFilesCollection = value;
            }
        }

        // Stored in the package table
        public string PrereqCommandLine
        {
            // Reads and writes go through _additionalFilesCollection, so any pending lazy load
            // completes first. The value lives only in that collection object.
            get
            {
                return _additionalFilesCollection.PrereqCommandLine;
            }
            set
            {
                _additionalFilesCollection.PrereqCommandLine = value;
            }
        }

        // Stored in the package_file table
        public string PrereqPackageFileString
        {
            get
            {
                return _additionalFilesCollection.PrereqFullPath;
            }
            set
            {
                _additionalFilesCollection.PrereqFullPath = value;
            }
        }

        //  Package Dependencies
        List<int> _packageDependencies = null;
        /// <summary>
        /// Holds the target package IDs of Dependent relationships for this ID. They are queried
        /// once on first read and cached; assigning null forces a new query. Assigning a new list
        /// and setting ResetPackageDependencies makes the next save rewrite the links from it.
        /// </summary>
        [XmlIgnore]
        public List<int> PackageDependencies
        {
            get
            {
                if (_packageDependencies == null)
                {
                    PackageRelationships packRel = new PackageRelationships(DB.db.ConnectionString);
                    _packageDependencies = packRel.LoadPackageRelationshipTargetPackageIdns(ID, Convert.ToInt32(PackageRelationships.Relationships.Dependent));
                }

                return _packageDependencies;
            }
            set
            {
                _packageDependencies = value;
            }
        }

        List<EPackage> _dependentPackages = null;
        /// <summary>
        /// Never returns null. It is filled by LoadDependentPackages during LazyLoad and is not
        /// marked XmlIgnore, so exports embed the full dependent packages.
        /// </summary>
        public List<EPackage> DependentPackages
        {
            get
            {
                LazyLoad();

                if (_dependentPackages == null)
                    _dependentPackages = new List<EPackage>();

                return _dependentPackages;
            }
            set
            {
                if (MustLazyLoad && value != null)
                    RollingLog.Log("WARNING: DependentPackages value is being set but a pending lazy load will likely destroy it");

                _dependentPackages = value;
            }
        }

        /// <summary>
        /// A write-only flag. When set, the next save rebuilds the dependent packages from
        /// PackageDependencies and rewrites the links even below References level, then clears the
        /// flag.
        /// </summary>
        bool _bResetPackageDependencies = false;
        [XmlIgnore]
        public bool ResetPackageDependencies
        {
            set
            {
                _bResetPackageDependencies = value;
            }
        }

        // Helper method for commiting dependencies
        void CommitDependentPackages(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            // Runs at the end of OnSaveToDB, after this package has an ID. Above References each
            // dependent package is saved first so it has an ID. At References level its ID is only
            // looked up with LoadID. Below References nothing happens unless the reset flag is
            // set.
            List<int> depIds = new List<int>();
            PackageRelationships packDep = new PackageRelationships(DB.db.ConnectionString);

            // This replaces _dependentPackages with objects loaded for the IDs currently in
            // PackageDependencies, discarding any in-memory list.
            if (_bResetPackageDependencies)
            {
                // Make sure we load dependencies before we delete them.
                LoadDependentPackages();
            }

            if (whatToSave >= DBLoadSaveLevel.References || _bResetPackageDependencies)
            {

                foreach (EPackage depPack in DependentPackages)
                {
                    // If this is a complete save, we want to save the dependency items.
                    if (whatToSave > DBLoadSaveLevel.References)
                        depPack.SaveToDB(failIfCoresDontMatch, whatToSave);
                    else
                        // If not, we'll at least need to get the id right for the committal.
                        depPack.LoadID();

                    //  record the id for the committal
                    if (depPack.ID > 0)
                        depIds.Add(depPack.ID);
                    else
                        ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format("@@Failed to get package ID for dependent package {0} ({1})", depPack.Name, depPack.Guid));
                }

                // All relationship rows for this ID are deleted, the collected IDs written back
                // as Dependent and the existing conflict IDs written back as Conflict. A dependent package without an ID is reported through
                // ProgressEvent and left out rather than stopping the save.
                List<int> conflictIds = PackageConflicts;
                packDep.DeletePackageRelationships(ID);
                packDep.Commit(ID, depIds, Convert.ToInt32(PackageRelationships.Relationships.Dependent));
                packDep.Commit(ID, conflictIds, Convert.ToInt32(PackageRelationships.Relationships.Conflict));

                // The flag is only cleared when the relationships were actually rewritten.
                _bResetPackageDependencies = false;
            }
        }

        //  Package Conflicts
        List<int> _packageConflicts = null;
        /// <summary>
        /// Uses the same cached query pattern as PackageDependencies, but for the Conflict
        /// relationship.
        /// </summary>
        [XmlIgnore]
        public List<int> PackageConflicts
        {
            get
            {
                if (_packageConflicts == null)
                {
                    PackageRelationships packRel = new PackageRelationships(DB.db.ConnectionString);
                    _packageConflicts = packRel.LoadPackageRelationshipTargetPackageIdns(ID, Convert.ToInt32(PackageRelationships.Relationships.Conflict));
                }

                return _packageConflicts;
            }
            set
            {
                _packageConflicts = value;
            }
        }

        List<EPackage> _conflictedPackages = null;
        /// <summary>
        /// Built once from PackageConflicts without going through LazyLoad. IDs that fail to load
        /// are logged and skipped. Assigning null forces a rebuild on the next read.
        /// </summary>
        public List<EPackage> ConflictedPackages
        {
            get
            {
                if (_conflictedPackages == null)
                {
                    _conflictedPackages = new List<EPackage>();
                    EPackage ePack = null;
                    foreach (int i in PackageConflicts)
                    {
                        ePack = (EPackage)LoadFromDB(typeof(EPackage), i);
                        if (ePack != null)
                            _conflictedPackages.Add(ePack);
                        else
                            RollingLog.Log("Warning, unable to load conflicted package by ID: {0}", i);
                    }
                }

                return _conflictedPackages;
            }
            set
            {
                _conflictedPackages = value;
            }
        }

		// Detectable items
        private Hashtable[] _detectableItems = null;

        /// <summary>
        /// A package without a database ID (ID of 0 or less) gets null instead of a query.
        /// </summary>
        public void LoadDetectableItems()
        {
            if (ID > 0)
            {
                DetectableItems detItems = new DetectableItems(DB.db.ConnectionString, ID);
                _detectableItems = detItems.GetHashTables();
            }
            else
            {
                _detectableItems = null;
            }
        }

        // When serializing, we need to convert the hashtables to to a list of keyvalue pairs
        [XmlArray("DetectableItems")]
        [XmlArrayItem("item")]
        public List<OrderedNameValuePair> __DetectableItemsForSerializing;

        /// <summary>
        /// The hashtable index becomes Order, so grouping survives serialization. For example,
        /// [{a:1, b:2}, {c:3}] becomes (0,a,"1"), (0,b,"2"), (1,c,"3"). Values pass through
        /// ToString, so they come back as strings. Null items give an empty list.
        /// </summary>
        public void DetectableItems_HashtablesToOrderedPairs()
        {
            __DetectableItemsForSerializing = new List<OrderedNameValuePair>();

            if (DetectableItems == null)
                return;

            uint order = 0;
            foreach (var kvp in DetectableItems)
            {
                foreach (string key in kvp.Keys)
                {
                    OrderedNameValuePair newKvp = new OrderedNameValuePair(order, key, kvp[key].ToString());
                    __DetectableItemsForSerializing.Add(newKvp);
                }

                order++;
            }
        }

        /// <summary>
        /// The inverse of the method above, called from AfterImport. An empty list produces an
        /// empty array rather than null.
        /// </summary>
        public void DetectableItems_OrderedPairsToHashTables()
        {
            List<Hashtable> ts = new List<Hashtable>();

            if (__DetectableItemsForSerializing != null)
            foreach (var kvp in __DetectableItemsForSerializing)
            {
                // Pads with empty hashtables up to the pair's Order. A lone pair with Order 2
                // yields three tables, the first two empty.
                while (ts.Count <= kvp.Order)
                {
                    ts.Add(new Hashtable());
                }

                ts[(int)kvp.Order][kvp.Name] = kvp.Value;
            }

            DetectableItems = ts.ToArray();
        }

        // Used when loading the package and returning just the hashtables.
        [XmlIgnore]
        public Hashtable[] DetectableItems
        {
            // Reading completes any pending lazy load, which reloads the items from the database.
            get
            {
                LazyLoad();

                return _detectableItems;
            }
            set
            {
                if (MustLazyLoad && value != null)
                    RollingLog.Log("WARNING: DetectableItems value is being set but a pending lazy load will likely destroy it");

                _detectableItems = value;
            }
        }

        // Used to set the database with indicated package id
        public void SetDetectableItems()
        {
            // Called from OnSaveToDB after the base save has assigned ID. Reading DetectableItems
            // through the property completes a pending lazy load first, so items that were never
            // loaded are written back unchanged rather than lost.
            DetectableItems detectableItems = new DetectableItems(DB.db.ConnectionString, ID);
            detectableItems.Set(DetectableItems);
        }

        public override string TableName
        {
            get
            {
                return "package";
            }
        }

        /// <summary>
        /// An alias for ID, excluded from XML so exports carry no database identity.
        /// </summary>
        [XmlIgnore]
        public int PackageIdn
        {
            get
            {
                return ID;
            }

            set
            {
                ID = value;
            }
        }

        /// <summary>
        /// Adds the outer join that supplies PrimaryFile, Hash and FileSize. It relies on the base
        /// prefix aliasing the package table as e.
        /// </summary>
        public override string SelectPrefix
        {
            get
            {
                return base.SelectPrefix + " LEFT OUTER JOIN PACKAGE_FILES_HASH PFH on e.PACKAGE_FILES_HASH_IDN = PFH.PACKAGE_FILES_HASH_IDN ";
            }
        }

        public override GroupMemberType GroupMemberType
        {
            get
            {
                return GroupMemberType.PACKAGE;
            }
        }

        /// <summary>
        /// These are matched against TASKCONTENT.ContentType in OnDeleteFromDB.
        /// </summary>
        public static string preTaskPackageType = "PreTaskPackage";
        public static string postTaskPackageType = "PostTaskPackage";

        /// <summary>
        /// OnDeleteFromDB throws this before changing anything when a task still refers to this
        /// package.
        /// </summary>
        public class TaskReferencesMe : Exception
        {
            public TaskReferencesMe()
            {
            }
        }

        /// <summary>
        /// Carries the values returned by GetUninstallPackage, so the caller can show what still
        /// uses this package for uninstall.
        /// </summary>
        public class PackageUninstallsWithMe: Exception
        {
            public PackageUninstallsWithMe(string[] uninstallPackages)
            {
                UninstallPackages = uninstallPackages;
            }

            public string[] UninstallPackages;
        }

        /// <summary>
        /// All three usage checks run before any deletion, so a thrown exception leaves every row
        /// intact. After that, group links, additional files, detection items and both relationship
        /// kinds are cleared.
        /// </summary>
        public override void OnDeleteFromDB()
        {
            // First, check if anything else is using us, and throw the exception to alert the caller
            Package db = new Package(DB.db.ConnectionString);
            string[] package_uninstalls = db.GetUninstallPackage(ID);
            if (package_uninstalls != null)
                throw new PackageUninstallsWithMe(package_uninstalls);

            //  check if the task uses it
            if (db.IsUsedByTask(ID))
                throw new TaskReferencesMe();

            // see if this is a generic pre/postScript used by a task
            if (0 < DB.db.ExecuteScalarP("SELECT Count(*) from TASKCONTENT where ContentType in (?, ?) AND ContentIdn = ?", 0, preTaskPackageType, postTaskPackageType, ID))
            {
                // This throws the same exception as the direct task check, so callers handle both
                // cases alike.
                throw new TaskReferencesMe();
            }

            // Otherwise, we're free to delete this baby
            Package.DeletePackageGroupRelationship(DB.db.ConnectionString, this.ID);

            // Hook inside of APM DB to clear out our AdditionalFilesHash, need to do before we clear out our additional files objects
            DeleteAdditionalFiles();

            // Hook inside of APM DB to clear out our DetectableItemsHash
            DetectableItems cDetItems = new DetectableItems(DB.db.ConnectionString, ID);
            cDetItems.Clear();

            //We can't guarantee we're the only package using and/or referencing these relationships, so all we'll do is remove our knowledge of dependencies
            PackageRelationships packDep = new PackageRelationships(db.ConnectionString);
            packDep.RemoveAllPackageRelationships(ID, Convert.ToInt32(PackageRelationships.Relationships.Dependent));
            packDep.RemoveAllPackageRelationships(ID, Convert.ToInt32(PackageRelationships.Relationships.Conflict));
            Package.DeletePackageGroupRelationship(db.ConnectionString, ID);

            // Base deletion runs last, after every related row for this ID has been cleared.
            base.OnDeleteFromDB();
        }

        /// <summary>
        /// The helper lists are cleared, and the %corename% macros that BeforeExport wrote into
        /// PrimaryFile and the file paths are turned back into the core name.
        /// </summary>
        public override void AfterExport()
        {
            base.AfterExport();

            AdditionalFiles = null;
            AdditionalFilesInfo = null;

            foreach (AdditionalFile additionalFile in _additionalFilesCollection.PackageFiles)
            {
                additionalFile.FullPath = additionalFile.FullPath.Replace("%corename%", DB.db.CoreName);
            }

            if (PrimaryFile != null)
                _primaryFile = PrimaryFile.Replace("%corename%", DB.db.CoreName);
        }

        /// <summary>
        /// Outside a database save, the export is first refreshed from the database. During a save
        /// the in-memory edits are kept and exported as they are.
        /// </summary>
        public override void BeforeExport()
        {
            if (!ExportableSaveState.SavingToDB)
            {
                RollingLog.Log("EPackage.BeforeExport for '{0}': reloading package referenced items", Name);
                ReloadLazyLoadItems();
            }
            else
            {
                RollingLog.Log("EPackage.BeforeExport for '{0}': NOT reloading info", Name);
            }

            foreach (AdditionalFile additionalFile in _additionalFilesCollection.PackageFiles)
            {
                additionalFile.FullPath = InsertCorenameMacro(additionalFile.FullPath);
            }

            // The backing field is written, so Package_Files_Hash_Idn keeps its link while the
            // macro is in place.
            if (PrimaryFile != null)
                _primaryFile = InsertCorenameMacro(PrimaryFile);

            // Convert the DetectableItem hashtables to key/value pair helpers so they can be easily serialized
            DetectableItems_HashtablesToOrderedPairs();

            if (_additionalFilesCollection.PackageFiles != null)
            {
                AdditionalFiles = new List<string>();
                AdditionalFilesInfo = new List<PackageFileInfo>();

                foreach (AdditionalFile apmFile in _additionalFilesCollection.PackageFiles)
                {
                    AdditionalFiles.Add(apmFile.FullPath);
                    // The path is left null here. AfterImport fills it from AdditionalFiles by
                    // matching index.
                    AdditionalFilesInfo.Add(new PackageFileInfo(null, apmFile.Hash, apmFile.size));
                }
            }

            base.BeforeExport();
        }

        /// <summary>
        /// Loads every ID in PackageDependencies as a full package. IDs that fail to load are
        /// logged and skipped, so the list can be shorter than the ID list.
        /// </summary>
        void LoadDependentPackages()
        {
            _dependentPackages = new List<EPackage>();
            EPackage ePack;
            foreach (int i in PackageDependencies)
            {
                ePack = (EPackage)LoadFromDB(typeof(EPackage), i);
                if (ePack != null)
                    _dependentPackages.Add(ePack);
                else
                    RollingLog.Log("Warning, unable to load dependent package by ID: {0}", i);
            }
        }

        /// <summary>
        /// Order matters: the file list is copied into the collection, sizes and hashes are matched
        /// to it, %corename% is expanded to the local core name, and detection pairs become
        /// hashtables.
        /// </summary>
        public override void AfterImport()
        {
            base.AfterImport();

            if (AdditionalFiles != null)
            {
                _additionalFilesCollection.AdditionalFiles = AdditionalFiles.ToArray();

                // Attempt to fill the file size for each AdditionalFile
                // This assumes the AdditionalFiles helper property loaded during the de-serialization will be in the same order
                // as the AdditionalFilesInfo helper property.
                if (AdditionalFilesInfo != null && AdditionalFilesInfo.Count == AdditionalFiles.Count)
                {
                    for (int c = 0; c < AdditionalFiles.Count; ++c)
                    {
                        var fileInfo = AdditionalFilesInfo[c];
                        fileInfo.Path = AdditionalFiles[c];

                        // BinarySearch only finds an entry when PackageFiles is sorted for its
                        // comparer. Files that are not found keep whatever size and hash the
                        // collection gave them.
                        int index = _additionalFilesCollection.PackageFiles.BinarySearch(fileInfo.Path);
                        if (index >= 0)
                        {
                            var apmFile = _additionalFilesCollection.PackageFiles[index] as AdditionalFile;
                            apmFile.size = fileInfo.Size;
                            apmFile.Hash = fileInfo.Hash;
                        }
                    }
                }

                AdditionalFiles = null;
                AdditionalFilesInfo = null;
            }

            if (_additionalFilesCollection != null && _additionalFilesCollection.AdditionalFiles != null)
            {
                foreach (AdditionalFile file in _additionalFilesCollection.PackageFiles)
                {
                    // Replace is case-sensitive. InsertCorenameMacro always writes the lowercase
                    // macro, so exported files round-trip.
                    file.FullPath = file.FullPath.Replace("%corename%", DB.db.CoreName);
                }
            }

            if (PrimaryFile != null)
                PrimaryFile = PrimaryFile.Replace("%corename%", DB.db.CoreName);

            // Convert from serialized form to the hashtables
            DetectableItems_OrderedPairsToHashTables();
        }

        /// <summary>
        /// For example, with CoreName "CORE1", the path \\core1\share\a.msi becomes
        /// \\%corename%\share\a.msi (case-insensitive). The name must be bounded on both sides by
        /// \, / or a dot, so a path that starts with it is left unchanged. The greedy first group
        /// means only the last occurrence is replaced.
        /// </summary>
        string InsertCorenameMacro(string input)
        {
            string output;

            string escapedCG = Regex.Escape(DB.db.CoreName);

            string pattern = String.Format(@"(.*[\\/\.]){0}([\\/\.].*)", escapedCG);
            output = Regex.Replace(input, pattern, @"$1%corename%$2", RegexOptions.IgnoreCase);
            return output;
        }
        #region ExportableTable Methods
        /// <summary>
        /// Below References the flag stays false, and the getters return fields as loaded without
        /// any further query.
        /// </summary>
        public override void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
        {
            base.OnLoadFromDB(rh, whatToLoad);

            if (whatToLoad >= DBLoadSaveLevel.References)
            {
                MustLazyLoad = true;
            }
        }

        /// <summary>
        /// Excluded from XML, so deserialized packages start with false and their getters never
        /// query the database.
        /// </summary>
        [XmlIgnore]
        public bool MustLazyLoad = false;

        /// <summary>
        /// This method should be called when you want to ensure that anything previously flagged as
        /// 'needing to be loaded' is actually loaded.  This is generally triggered in getters because we don't 
        /// want to burden the query that loads us from the DB with loading everything when all it wants is
        /// enough to determine if we might merit a more in-depth look.  However, when you do need us
        /// in-depth, we go to the database again, and get ready for a slower ride.
        /// </summary>
        void ReloadLazyLoadItems()
        {
            // Forces a load even if one already ran, replacing unsaved in-memory references with
            // the database state.
            MustLazyLoad = true;
            LazyLoad();
        }

        void LazyLoad()
        {
            if (!MustLazyLoad)
                return;

            // The flag is cleared before loading, so the property setters used below do not log
            // the pending-load warning, and getters reached during the load do not re-enter.
            MustLazyLoad = false;

            if (PrereqQueryIdn > 0)
            {
                // A null ID compares as not greater than 0, so missing references are skipped and
                // the current object is kept.
                PrereqQuery = (EQuery)LoadFromDB(typeof(EQuery), DBLoadSaveLevel.Complete, PrereqQueryIdn.Value);  // Load the entire package query
            }

            if (ReturnCodeTemplate_Idn > 0)
            {
                ReturnCodeTemplate = (EReturnCodeTemplate)LoadFromDB(typeof(EReturnCodeTemplate), DBLoadSaveLevel.Complete, ReturnCodeTemplate_Idn.Value);  // Load the entire return code template
            }

            
            // Load Dependent Packages
            LoadDependentPackages();

            // Load additional files
            LoadAdditionalFiles();

            // Load detectable items
            LoadDetectableItems();
        }
        
        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            // At References level or above, referenced objects are saved before this row so their
            // fresh IDs are written with it. Lower levels only resolve existing IDs by Guid. An
            // unknown query Guid is logged and set to null.
            if (whatToSave >= DBLoadSaveLevel.References)
            {
                // To save our references, we need to invoke the save on them before us
                LazyLoad();
                if (_prereqQuery == null)
                    PrereqQueryIdn = null;
                else
                {
                    _prereqQuery.SaveToDB(failIfCoresDontMatch, whatToSave);
                    PrereqQueryIdn = _prereqQuery.ID;
                }
                if (_returnCodeTemplate == null)
                    ReturnCodeTemplate_Idn = null;
                else
                {
                    _returnCodeTemplate.SaveToDB(failIfCoresDontMatch, whatToSave);
                    ReturnCodeTemplate_Idn = _returnCodeTemplate.ID;
                }
            }
            else
            {
                if (_prereqQuery != null)
                {
                    PrereqQueryIdn = Exportable.GetIDFromGuid(typeof(EQuery), _prereqQuery.Guid);
                    if (PrereqQueryIdn == null || PrereqQueryIdn <= 0)
                    {
                        RollingLog.Log("Unable to find query with guid {0} when saving EPackage.  Setting query to null", _prereqQuery.Guid);
                        PrereqQueryIdn = null;
                    }
                }

                if (_returnCodeTemplate != null)
                {
                    ReturnCodeTemplate_Idn = GetIDFromGuid(typeof(EReturnCodeTemplate), _returnCodeTemplate.Guid);
                }
            }

            // A hash row is committed only when none is linked, for example for a new package or
            // after PrimaryFile changed.
            if (Package_Files_Hash_Idn <= 0)
            {
                Package_Files_Hash_Idn = PackageFilesHash.Commit(PrimaryFile, Hash, FileSize, DB.db);
            }

            // The uninstall package is saved before this row so its ID lands in Uninstall_IDN.
            if (_uninstallPackage != null)
            {
                _uninstallPackage.SaveToDB(failIfCoresDontMatch, whatToSave);
                uninstallPackageID = _uninstallPackage.ID;
            }

            // Call our parent implementation
            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);

            // Below Basic only the row itself is written, and file, detection and dependency rows
            // are left untouched.
            if (whatToSave < DBLoadSaveLevel.Basic)
                return;

            // Handle our table relationships
            _additionalFilesCollection.DeleteAll(ID);
            // The preceding DeleteAll went through the lazy-loading getter, so unloaded files were
            // read before being deleted. Committing them as new makes the stored rows match the
            // in-memory list exactly.
            CommitAdditionalFiles(true);

            // Handle our detection clause
            SetDetectableItems();

            // Handle our dependent package relationships
            CommitDependentPackages(failIfCoresDontMatch, whatToSave);
        }

        /// <summary>
        /// Always creates a fresh collection bound to the current ID, and loads rows only when the
        /// ID is positive.
        /// </summary>
        public void LoadAdditionalFiles()
        {
            _additionalFilesCollection = new AdditionalFileCollection(DB.db.ConnectionString, ID);
            if (0 >= ID)
                return;

            _additionalFilesCollection.Load();
        }

        /// <summary>
        /// Rebinds the collection to the current ID, since it may have been created when the
        /// package had no row yet.
        /// </summary>
        public bool CommitAdditionalFiles(bool isNew)
        {
            _additionalFilesCollection.PackageIdn = ID;
            return _additionalFilesCollection.Commit(isNew);
        }

        /// <summary>
        /// Going through the property completes a pending lazy load before the rows for this ID are
        /// deleted.
        /// </summary>
        public void DeleteAdditionalFiles()
        {
            _additionalFilesCollection.DeleteAll(ID);
        }
        #endregion

        /// <summary>
        /// Updates the row for pkgId directly in the database, then sets this object's field
        /// whether or not pkgId is this ID. The _returnCodeTemplate object is not changed, so a
        /// References-level save recomputes the ID from it.
        /// </summary>
        public void UpdateReturnCodeTemplateId(int templateId, int pkgId)
        {
            DB.db.ExecuteNonQueryP("update package set returncodetemplate_idn = ? where PACKAGE_IDN = ?", templateId, pkgId);
            ReturnCodeTemplate_Idn = templateId;
        }
    }
}
