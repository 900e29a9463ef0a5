/*
 * Keeps a local set of content files in step with a remote definition list, then has an external
 * scanner build catalogs from them. UpdateSpywareDatabase first downloads a compatibility file and
 * backs up the current content. It then compares the local and remote list versions read by
 * ParseVersion, downloads or deletes content files to match, and re-fetches any file whose hash
 * disagrees with the list. GenerateXmls runs vulscan.exe and checks its result file; on failure it
 * restores engine and content files from the backup folder, and on success it deletes the backup
 * and refreshes the export folder. BACKUP and DELETE marker files bracket the backup and delete
 * steps, so DealWithLastUpdate can tell on a later start whether to discard a half-made backup or
 * roll back an unfinished update. The _updated flag carries the update outcome from
 * UpdateSpywareDatabase to GenerateXmls.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.XPath;
using System.Diagnostics;
using System.Collections;
using CyviVia.ManagementSuite.Database;


using CyviVia.ManagementSuite.Data;
using ICSharpCode.SharpZipLib.Zip;


namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	public class CeapiAESpywareImporter : SpywareImporter
	{		
		public const string VERSION = "1.0";
        /// <summary>
        /// Definition list: an XML file whose Definitions/File elements give each content file's
        /// URI, CoreVersion, UpdateVersion and Hash. It is fetched and read at the same path as the
        /// local copy.
        /// </summary>
        private const string CEAPI_DAT_FILE = "ceapi.dat";
        /// <summary>
        /// Downloaded together with the definition list, and backed up and restored with it.
        /// </summary>
        private const string CEAPI_KEY_FILE = "pubKey.dat";
        /// <summary>
        /// Must download successfully before any content work starts; if it does not,
        /// UpdateSpywareDatabase rolls the engine files back.
        /// </summary>
        private const string CEAPI_COMPATIBILITY_FILE = "CEAPI_COMP.xml";
		
        /// <summary>
        /// Version of a definition list. The major part comes from CoreVersion and the minor part
        /// from the highest UpdateVersion seen. FileNames lists the URIs collected for the current
        /// major.
        /// </summary>
        private class Version
        {
            public UInt32   _majorVersion;
            public UInt32   _minorVersion;
            
            private ArrayList _filenames;
            /// <summary>
            /// Created lazily, so a Version read from a list with no File elements still returns an
            /// empty list, not null.
            /// </summary>
            public ArrayList FileNames
            {
                get
                {
                    if (null == _filenames)
                    {
                        _filenames = new ArrayList();
                    }
                    return _filenames;
                }
            }

            /// <summary>
            /// Compares types exactly, so an instance of any other type is unequal. A null argument
            /// throws at GetType.
            /// </summary>
            override public bool Equals(object obj)
            {
                if (obj.GetType() != typeof(Version))
                    return false;
                else
                    return this == (obj as Version);
            }

            override public string ToString()
            {
                // Packs both parts into one decimal number, for example major 3 and minor 12 give
                // "3012". GetHashCode relies on this, so equal versions hash alike.
                return string.Format("{0}", _majorVersion * 1000 + _minorVersion);
            }

            override public int GetHashCode()
            {
                return ToString().GetHashCode();
            }
            
            /// <summary>
            /// The casts to object stop the null checks from calling this operator again.
            /// </summary>
            public static bool operator ==(Version v1, Version v2)
            {
                if (null == (object)v1)
                {
                    return null == (object)v2;
                }
                if (null == (object)v2)
                {
                    return false;
                }
                return (v1._majorVersion == v2._majorVersion) && (v1._minorVersion == v2._minorVersion);
            }

            public static bool operator !=(Version v1, Version v2)
            {
                if (null == (object)v1)
                {
                    return !(null == (object)v2);
                }
                if (null == (object)v2)
                {
                    return !(null == (object)v1);
                }
                // Mirrors operator == so that the two operators always give opposite answers for
                // the same pair.
                return (v1._majorVersion != v2._majorVersion) || ! (v1._minorVersion == v2._minorVersion);
            }

            /// <summary>
            /// Orders by major first and uses minor only to break ties, for example 4.9 &lt; 5.0
            /// and 4.2 &lt; 4.5. A null on either side yields false, so neither &lt; nor &gt;
            /// holds.
            /// </summary>
            public static bool operator <(Version v1, Version v2)
            {
                if (null == v1 || null == v2)
                {
                    return false;
                }
                return (v1._majorVersion < v2._majorVersion) || ((v1._majorVersion == v2._majorVersion) && (v1._minorVersion < v2._minorVersion));
            }

            public static bool operator >(Version v1, Version v2)
            {
                if (null == v1 || null == v2)
                {
                    return false;
                }
                return (v1._majorVersion > v2._majorVersion) || ((v1._majorVersion == v2._majorVersion) && (v1._minorVersion > v2._minorVersion));
            }
        }
        
        #region Check File Hash
        
        /// <summary>
        /// Pairs one URI from the definition list with its expected hash, for CheckFileHash.
        /// </summary>
        private class FileHash
        {
            private String _spywarePath = "";
            public String FileName      = "";
            public String HashCode      = "";

            public FileHash(String spywarePath)
            {
                _spywarePath    = spywarePath;
            }

            /// <summary>
            /// Joins the two strings directly, so this forms a valid path only when the spyware
            /// path ends with a separator.
            /// </summary>
            public String FilePathName
            {
                get
                {
                    return _spywarePath + FileName;
                }
            }
        }
        #endregion

        #region Constructor
		/// <summary>
		/// Constructs an CeapiAESpywareImporter instance. 
		/// </summary>
        public CeapiAESpywareImporter(bool autoInclude, string url, string spywareDescription)
            : base(autoInclude, url, spywareDescription)
		{			
		}
        #endregion
		
		/// <summary>
		/// The {0} placeholder receives SpywarePath through String.Format in GenerateXmls.
		/// </summary>
		private string DumpSpywareCommand
		{
			get
			{
                return @"/DumpSpyware /AppDataDir=""{0}"" /noupdate /noxml /showui=false /ceapi=true";
			}
		}

		private string ExtractingMessage
		{
			get
			{
				return PatchResources.GetString("Progress.ExtractingSpywareFromCeapiDatabase");
			}
		}

        /// <summary>
        /// Cleared when no newer list was found or a content step failed. GenerateXmls reads it to
        /// decide whether the export folder must be rebuilt.
        /// </summary>
        bool _updated = true;
        /// <summary>
        /// Fetches _url + fileName into SpywarePath under the same name. It returns false and sets
        /// Message if the download fails. Callers treat false as "stop", except CheckFileHash,
        /// which moves on to the next file.
        /// </summary>
        private bool UpdateFile(String fileName)
        {
            Downloader downloader = new Downloader();

            RollingLog.Log("  Downloading {0}", _url + fileName);

            bool succeed = downloader.DownloadFile(_url + fileName, SpywarePath, fileName, fileName);

            if (!succeed)
            {
                Message = String.Format(PatchResources.GetString("Progress.SpywareFileDownloadFailed"), _url + fileName);
                RollingLog.Log(Message);
                return false;
            }

            StreamHelper.CopyFile(_url + fileName);

            return true;
        }

        /// <summary>
        /// Reads one File element into version and returns false to end the scan. It stops at a
        /// non-File node or at a CoreVersion below the current major. A higher CoreVersion resets
        /// the minor part to 0, and the minor part keeps the largest UpdateVersion seen. For
        /// example, starting at 0.0, an element with CoreVersion 5 and UpdateVersion 2 gives 5.2
        /// and adds its URI.
        /// </summary>
        private bool ReadOneVersion(XPathNavigator nav, Version version)
        {
            if (nav.Name != "File")
            {
                return false;
            }

            // UInt32.Parse throws if the attribute is missing or not a number.
            // GetCurrentSpywareDBRevision and GetRemoteSpywareDBRevision catch this and return
            // null.
            UInt32 myversion = UInt32.Parse(nav.GetAttribute("CoreVersion", ""));
            if (myversion < version._majorVersion)
            {
                return false;
            }
            else
            {
                String uri = nav.GetAttribute("URI", "");
                // A URI that resolves outside SpywarePath aborts parsing of the whole list instead
                // of being skipped.
                if (!IsInSpywarePath(uri))
                {
                    throw new InvalidDataException(String.Format("Invalid content file name: {0}", uri));
                }
                version.FileNames.Add(uri);
            }

            if (myversion > version._majorVersion)
            {
                version._majorVersion = myversion;
                version._minorVersion = 0;
            }

            UInt32 minorversion = UInt32.Parse(nav.GetAttribute("UpdateVersion", ""));
            version._minorVersion = (minorversion > version._minorVersion) ? minorversion : version._minorVersion;

            return true;
        }

        /// <summary>
        /// Resolves the name against SpywarePath with a trailing separator. It accepts only paths
        /// strictly inside that folder, so "..\x" or an empty name fails while "core.1.2.aawdef"
        /// passes. The comparison ignores case. An empty SpywarePath means the current directory.
        /// </summary>
        private bool IsInSpywarePath(String file)
        {
            String basePath = Path.GetFullPath(String.IsNullOrEmpty(SpywarePath) ? "." : SpywarePath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            String fullPath = Path.GetFullPath(Path.Combine(basePath, file));
            return fullPath.Length > basePath.Length
                && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Expects the root element's children, one of which is Definitions holding the File
        /// elements in document order. UpdateSpywareDatabase indexes FileNames by update number, so
        /// it relies on each file's list position matching its UpdateVersion.
        /// </summary>
        private Version ParseVersion(XPathDocument doc)
        {
            XPathNavigator nav = doc.CreateNavigator();
            nav.MoveToRoot();
            nav.MoveToFirstChild();

            nav.MoveToFirstChild();

            Version version = new Version();
            do
            {
                if (nav.Name == "Definitions")
                {
                    // Holds the major value seen before the last read, so the loop can tell when
                    // ReadOneVersion has raised it.
                    UInt32 majorVersion = version._majorVersion;
                    nav.MoveToFirstChild();
                    while (ReadOneVersion(nav, version))
                    {
                        // When the major rises, the names collected under the old major are
                        // dropped and the navigator stays where it is, so the same element is
                        // read again under the new major and its URI is kept once.
                        if (version._majorVersion > majorVersion)
                        {
                            version.FileNames.Clear();
                            majorVersion = version._majorVersion;
                        }
                        else
                        {
                            if (!nav.MoveToNext())
                            {
                                break;
                            }
                        }
                    }
                    nav.MoveToParent();
                }
            }
            while (nav.MoveToNext());

            RollingLog.Log("Current version: [{0}, {1}]", version._majorVersion, version._minorVersion);

            return version;
        }

        /// <summary>
        /// Reads the local definition list. It returns null when the list cannot be read or when
        /// any file it names is missing. In that case it deletes the named content files and the
        /// list itself, so the caller falls back to a full download.
        /// </summary>
        private Version GetCurrentSpywareDBRevision()
        {
            try
            {
                RollingLog.Log("Get local spyware revision...");
                Version v = ParseVersion(new XPathDocument(Path.Combine(SpywarePath, CEAPI_DAT_FILE)));

                foreach (String file in v.FileNames)
                {
                    if (!File.Exists(Path.Combine(SpywarePath, file)))
                    {
                        RollingLog.Log("  File {0} doesn't exist. So we clear the local spyware content files and perform a full dowloading.", Path.Combine(SpywarePath, file));

                        foreach (String deleteFile in v.FileNames)
                        {
                            if (File.Exists(Path.Combine(SpywarePath, deleteFile)))
                            {
                                File.Delete(Path.Combine(SpywarePath, deleteFile));
                            }
                        }
                        RollingLog.Log("Last update seems to be incomplete. So we throw an exception to make sure delete the {0} file.", CEAPI_DAT_FILE);
                        // Sends control to the catch below, which deletes the local list.
                        throw new Exception();
                    }
                }
                return v;
            }
            catch (Exception e)
            {
                RollingLog.Log("{0}", e.Message);
                RollingLog.Log("{0}", e.StackTrace);                
                RollingLog.Log("Get local spyware revision...Failed. Parsing {0} failed or local spyware content incomplete.", CEAPI_DAT_FILE);
                if (File.Exists(Path.Combine(SpywarePath, CEAPI_DAT_FILE)))
                {
                    File.Delete(Path.Combine(SpywarePath, CEAPI_DAT_FILE));
                }
                return null;
            }
        }

        /// <summary>
        /// Downloads the list and key over the local copies and parses the result. It returns null
        /// on any download or parse failure, which UpdateSpywareDatabase treats as "no update". It
        /// reads the same path as GetCurrentSpywareDBRevision, so the local version must be taken
        /// first.
        /// </summary>
        private Version GetRemoteSpywareDBRevision()
        {
            try
            {
                RollingLog.Log("Get remote spyware revision...");

                if (!UpdateFile(CEAPI_DAT_FILE)
                    || !UpdateFile(CEAPI_KEY_FILE))
                {
                    return null;
                }
                String datFile = Path.Combine(SpywarePath, CEAPI_DAT_FILE);
                XPathDocument doc = new XPathDocument(datFile);

                return ParseVersion(doc);
            }
            catch
            {
                RollingLog.Log("Get remote spyware revision...Failed.");
                return null;
            }
        }

        #region Restore And Backup
        /// <summary>
        /// Failures are only logged. Later file operations in the folder then throw and are caught
        /// by their callers.
        /// </summary>
        private void EnsureSpywareDirectoryExists()
        {
            try
            {
                if (!Directory.Exists(SpywarePath))
                {
                    RollingLog.Log("Creating directory " + SpywarePath);
                    Directory.CreateDirectory(SpywarePath);
                }
            }
            catch (Exception e)
            {                
                RollingLog.Log("Failed to create directory.  " + e.ToString());
            }
        }

        private void EnsureBackupDirectoryExists()
        {
            EnsureSpywareDirectoryExists();
            try
            {
                if (!Directory.Exists(BackupPath))
                {
                    RollingLog.Log("Creating directory " + BackupPath);
                    Directory.CreateDirectory(BackupPath);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Failed to create directory. " + e.ToString());
            }
        }
        /// <summary>
        /// Sits inside SpywarePath. The top-directory-only GetFiles calls on SpywarePath therefore
        /// never pick up backup copies.
        /// </summary>
        private String BackupPath
        {
            get
            {
                return Path.Combine(SpywarePath, "backup");
            }
        }

        /// <summary>
        /// Removes only the content backups: core files, list and key. Engine backups made earlier
        /// by BackupEngineFiles stay, so RestoreEngine can still use them.
        /// </summary>
        private void DeleteOldBackupDatabase()
        {
            if (!Directory.Exists(BackupPath))
            {
                return;
            }

            String[] backups = Directory.GetFiles(BackupPath, "core.*.*.aawdef");
            foreach (String file in backups)
            {
                File.Delete(file);
            }

            if (File.Exists(Path.Combine(BackupPath, CEAPI_DAT_FILE)))
            {
                File.Delete(Path.Combine(BackupPath, CEAPI_DAT_FILE));
            }
            if (File.Exists(Path.Combine(BackupPath, CEAPI_KEY_FILE)))
            {
                File.Delete(Path.Combine(BackupPath, CEAPI_KEY_FILE));
            }
        }

        /// <summary>
        /// File.Copy is called without overwrite and throws if the backup already exists. This is
        /// why DeleteOldBackupDatabase must run before BackupOldSpywareDatabase.
        /// </summary>
        private void BackupSingleFile(String file)
        { 
            String originalFile = Path.Combine(SpywarePath, file);
            if (File.Exists(originalFile))
            {
                String backupFile = Path.Combine(BackupPath, file);
                RollingLog.Log("Backup content file: from {0} to {1}", originalFile, backupFile);
                File.Copy(originalFile, backupFile);
            }
        }

        /// <summary>
        /// The BACKUP marker exists only while copies are being made. If the process stops midway,
        /// the marker remains and DealWithLastUpdate discards the partial backup instead of
        /// restoring from it.
        /// </summary>
        private void BackupOldSpywareDatabase()
        {
            EnsureBackupDirectoryExists();

            if (!File.Exists(Path.Combine(BackupPath, BACKUP_LOCK_FILE)))
            {
                using (File.Create(Path.Combine(BackupPath, BACKUP_LOCK_FILE))) { }
            }

            String[] files = Directory.GetFiles(SpywarePath, "core.*.*.aawdef");
            foreach (String file in files)
            {
                BackupSingleFile(Path.GetFileName(file));
            }

            BackupSingleFile(CEAPI_DAT_FILE);
            BackupSingleFile(CEAPI_KEY_FILE);

            if (File.Exists(Path.Combine(BackupPath, BACKUP_LOCK_FILE)))
            {
                File.Delete(Path.Combine(BackupPath, BACKUP_LOCK_FILE));
            }
        }

        private String ExportPath
        {
            get
            {
                return Path.Combine(SpywarePath, "export");
            }
        }
        private void EnsureExportDirectoryExists()
        {
            EnsureSpywareDirectoryExists();
            try
            {
                if (!Directory.Exists(ExportPath))
                {
                    RollingLog.Log("Creating directory " + ExportPath);
                    Directory.CreateDirectory(ExportPath);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log("Failed to create directory. " + e.ToString());
            }
        }
        private void DeleteExportDatabase()
        {
            if (!Directory.Exists(ExportPath))
            {
                return;
            }

            String[] files = Directory.GetFiles(ExportPath, "core.*.*.aawdef");
            foreach (String file in files)
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes any earlier export copy first, because the copy does not overwrite.
        /// </summary>
        private void ExportSingleFile(String file)
        {
            String originalFile = Path.Combine(SpywarePath, file);
            if (File.Exists(originalFile))
            {
                String backupFile = Path.Combine(ExportPath, file);
                RollingLog.Log("Export content file: from {0} to {1}", originalFile, backupFile);

                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }

                File.Copy(originalFile, backupFile);
            }
        }

        /// <summary>
        /// Copies the working core files only. The list and key stay in SpywarePath.
        /// </summary>
        private void ExportSpywareDatabase()
        {
            EnsureExportDirectoryExists();

            String[] files = Directory.GetFiles(SpywarePath, "core.*.*.aawdef");
            foreach (String file in files)
            {
                ExportSingleFile(Path.GetFileName(file));
            }
        }

        /// <summary>
        /// Names compared case-insensitively with downloaded file names in BackupEngineFiles and
        /// restored into LDLogonPath by RestoreEngine. Each call returns a new array.
        /// </summary>
        private static String[] EngineFiles
        {
            get
            {
                return new String[] 
                    { 
                        "CEAPI.dll", 
                        "PSAPI.dll", 
                        "lsdelete.exe", 
                        "unrar.dll",
                        "genotype.ows",
                    };
            }
        }

        /// <summary>
        /// Marker created while DeleteOldBackup empties the backup folder and while GenerateXmls
        /// rebuilds the export folder. Its presence afterwards means that step did not finish.
        /// </summary>
        private static String DELETE_LOCK_FILE
        {
            get
            {
                return "DELETE";
            }
        }

        private static String BACKUP_LOCK_FILE
        {
            get
            {
                return "BACKUP";
            }
        }

        /// <summary>
        /// Recovers from an interrupted run using the markers. A leftover DELETE finishes emptying
        /// the backup. A leftover BACKUP means the backup is incomplete, so it is deleted rather
        /// than restored. Otherwise any files still in the backup folder are moved back. After a
        /// completed update the folder is empty, so nothing is restored.
        /// </summary>
        protected internal static void DealWithLastUpdate()
        {
            try
            {
                CeapiAESpywareImporter importer = new CeapiAESpywareImporter(false, "", "");

                if (File.Exists(Path.Combine(importer.BackupPath, DELETE_LOCK_FILE)))
                {
                    importer.DeleteOldBackup();
                }
                // When only a DELETE marker was present, the first call already emptied the
                // folder, so the else branch that follows finds nothing to restore.
                if (File.Exists(Path.Combine(importer.BackupPath, BACKUP_LOCK_FILE)))
                {
                    importer.DeleteOldBackup();
                }
                else
                {
                    importer.RestoreOldFiles(false);
                }
            }
            catch (Exception e)
            {
                RollingLog.Log(e.ToString());
            }
        }

        /// <summary>
        /// The listing is taken before the DELETE marker is created, and the marker is also skipped
        /// by name. This means it survives until every other file is gone. A missing backup folder
        /// is created and left empty.
        /// </summary>
        private void DeleteOldBackup()
        {
            if (!Directory.Exists(BackupPath))
            {
                EnsureBackupDirectoryExists();
                RollingLog.Log("Nothing to be deleted.");
                return;
            }

            String[] files = Directory.GetFiles(BackupPath);

            if (!File.Exists(Path.Combine(BackupPath, DELETE_LOCK_FILE)))
            {
                using (File.Create(Path.Combine(BackupPath, DELETE_LOCK_FILE))) { }
            }

            foreach (String file in files)
            {
                if (!Path.GetFileName(file).ToLower().Equals(DELETE_LOCK_FILE.ToLower()))
                {
                    RollingLog.Log("Delete old backup: {0}...", file);
                    File.Delete(file);
                }
            }

            if (File.Exists(Path.Combine(BackupPath, DELETE_LOCK_FILE)))
            {
                File.Delete(Path.Combine(BackupPath, DELETE_LOCK_FILE));
            }
        }

        /// <summary>
        /// Copies each downloaded file whose name matches an engine file into the backup folder,
        /// inside a BACKUP marker. On an exception it returns false and leaves the marker in place,
        /// so DealWithLastUpdate later treats this backup as incomplete and deletes it.
        /// </summary>
        protected internal static bool BackupEngineFiles(ArrayList downloadedFiles)
        {
            CeapiAESpywareImporter importer = new CeapiAESpywareImporter(false, "", "");

            importer.EnsureBackupDirectoryExists();

            if (!File.Exists(Path.Combine(importer.BackupPath, BACKUP_LOCK_FILE)))
            {
                using (File.Create(Path.Combine(importer.BackupPath, BACKUP_LOCK_FILE))) { }
            }

            foreach (FileUpdate file in downloadedFiles)
            {
                String fullFileName = file.TargetName;
                if (File.Exists(fullFileName))
                {
                    try
                    {
                        RollingLog.Log("BackupEngineFiles: {0}...", fullFileName);
                        String name = Path.GetFileName(fullFileName);
                        RollingLog.Log("File name: {0}", name);

                        foreach (String engineFile in EngineFiles)
                        {
                            RollingLog.Log("Engine file name: {0}", engineFile);

                            String backupFile = Path.Combine(importer.BackupPath, engineFile);
                            if (name.ToLower() == engineFile.ToLower())
                            {
                                RollingLog.Log("Backup engine file: from {0} to {1}...", fullFileName, backupFile);
                                // Throws if a copy of this engine file already exists in the
                                // backup folder, which ends the method through the catch.
                                File.Copy(fullFileName, backupFile);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        RollingLog.Log(e.ToString());
                        return false;
                    }
                }
            }

            if (File.Exists(Path.Combine(importer.BackupPath, BACKUP_LOCK_FILE)))
            {
                File.Delete(Path.Combine(importer.BackupPath, BACKUP_LOCK_FILE));
            }

            return true;
        }

        /// <summary>
        /// Moves each backed-up engine file over its counterpart in LDLogonPath, which uses up the
        /// backup copy. Engine files with no backup are left alone.
        /// </summary>
        private void RestoreEngine()
        {
            foreach (String engineFile in EngineFiles)
            {
                String backupFile = Path.Combine(BackupPath, engineFile);
                if (File.Exists(backupFile))
                {
                    String originalFile = Path.Combine(LDLogonPath, engineFile);

                    RollingLog.Log("Restore engine file: from {0} to {1}...", backupFile, originalFile);

                    if (File.Exists(originalFile))
                    {
                        File.Delete(originalFile);
                    }

                    int counter = 100;
                    // Polls once per second for up to 100 tries, about 100 seconds, for the
                    // deleted file to disappear before moving the backup into its place.
                    while (File.Exists(originalFile) && counter-- > 0) { System.Threading.Thread.Sleep(1000); }

                    File.Move(backupFile, originalFile);
                }
            }
        }

        /// <summary>
        /// Moves rather than copies, so each backup file is restored at most once.
        /// </summary>
        private void RestoreSingleFile(String file)
        {
            String backupFile = Path.Combine(BackupPath, file);
            if (File.Exists(Path.Combine(BackupPath, file)))
            {               
                String originalFile = Path.Combine(SpywarePath, file);
                RollingLog.Log("Restore content file: from {0} to {1}...", backupFile, originalFile);

                if (File.Exists(originalFile))
                {
                    File.Delete(originalFile);
                }
                File.Move(backupFile, originalFile);
            }
        }

        /// <summary>
        /// Leaves the key file in place; RestoreSingleFile replaces it if a backup of it exists.
        /// </summary>
        private void DeleteSpywareDatabase()
        {
            String[] workingFiles = Directory.GetFiles(SpywarePath, "core.*.*.aawdef");
            foreach (String file in workingFiles)
            {
                RollingLog.Log("Delete file: {0}...", file);
                File.Delete(file);
            }

            String ceapiFile = Path.Combine(SpywarePath, CEAPI_DAT_FILE);
            RollingLog.Log("Delete file: {0}...", ceapiFile);
            if (File.Exists(ceapiFile))
            {
                File.Delete(ceapiFile);
            }
        }

        /// <summary>
        /// Does nothing when there is no backup folder. Without forceDelete it also does nothing
        /// when the backup holds neither core files nor a list, so working content is kept. With
        /// forceDelete, the working core files and list are deleted even if nothing can be
        /// restored.
        /// </summary>
        private void RestoreSpywareDatabase(bool forceDelete)
        {
            if (!Directory.Exists(BackupPath))
            {
                return;
            }

            String[] backups = Directory.GetFiles(BackupPath, "core.*.*.aawdef");
            if (forceDelete == false && backups.Length == 0 && !File.Exists(Path.Combine(BackupPath, CEAPI_DAT_FILE)))
            {
                return;
            }

            DeleteSpywareDatabase();

            foreach (String file in backups)
            {
                string fileName = Path.GetFileName(file);
                RollingLog.Log("Roll back: {0}", fileName);
                RestoreSingleFile(fileName);
            }
            RollingLog.Log("Roll back: {0}", CEAPI_DAT_FILE);
            RestoreSingleFile(CEAPI_DAT_FILE);
            RollingLog.Log("Roll back: {0}", CEAPI_KEY_FILE);
            RestoreSingleFile(CEAPI_KEY_FILE);
        }

        /// <summary>
        /// Engine files are restored before content files, each from whatever the backup folder
        /// still holds.
        /// </summary>
        private void RestoreOldFiles(bool forceDelete)
        {
            RollingLog.Log("Restoring the previous engine files...");
            RestoreEngine();
            RollingLog.Log("Restoring the previous content files...");
            RestoreSpywareDatabase(forceDelete);
        }
        #endregion

        #region Check File Hash

        /// <summary>
        /// Collects a FileHash for every child of Definitions that has both a non-empty Hash and a
        /// non-empty URI. Elements missing either are skipped. A non-empty URI outside SpywarePath
        /// throws and ends the whole update through UpdateSpywareDatabase's catch.
        /// </summary>
        private void ParseFileHash(XPathDocument doc, ArrayList list)
        {
            XPathNavigator nav = doc.CreateNavigator();
            nav.MoveToRoot();
            nav.MoveToFirstChild();

            nav.MoveToFirstChild();

            do
            {
                if (nav.Name == "Definitions")
                {
                    nav.MoveToFirstChild();

                    do
                    {
                        FileHash fileHash = new FileHash(SpywarePath);

                        fileHash.HashCode = nav.GetAttribute("Hash", "").Trim();
                        fileHash.FileName = nav.GetAttribute("URI", "").Trim();

                        if (fileHash.FileName.Length > 0 && !IsInSpywarePath(fileHash.FileName))
                        {
                            throw new InvalidDataException(String.Format("Invalid content file name: {0}", fileHash.FileName));
                        }
                        
                        if( fileHash.HashCode.Length > 0 
                            && fileHash.FileName.Length > 0 )
                        {
                            list.Add( fileHash );
                        }
                    }
                    while (nav.MoveToNext());

                    nav.MoveToParent();
                }
            }
            while (nav.MoveToNext());
        }

        /// <summary>
        /// Runs after every update path, including "no update", so damaged or missing content files
        /// are fetched again even when the versions match.
        /// </summary>
        private void CheckFileHash()
        {
            RollingLog.Log("CheckFileHash...");

            ArrayList fileHashList = new ArrayList();
            ParseFileHash(new XPathDocument(Path.Combine(SpywarePath, CEAPI_DAT_FILE)), fileHashList);

            foreach (FileHash fileHash in fileHashList)
            {
                RollingLog.Log("Checking file {0}...", fileHash.FileName);

                // Hashes through a path built from the "spyware\" prefix, not SpywarePath. Both
                // hashes are lower-cased so that letter case does not cause a mismatch.
                if (HashCalculator.GetHashForSingleFile("spyware\\" + fileHash.FileName).ToLower() != fileHash.HashCode.ToLower())
                {
                    RollingLog.Log("Updating file {0}...", fileHash.FileName);
                    RollingLog.Log("Local Hash: [{0}]", HashCalculator.GetHashForSingleFile("spyware\\" + fileHash.FileName).ToLower());
                    RollingLog.Log("Global Hash: [{0}]", fileHash.HashCode.ToLower());

                    File.Delete(Path.Combine(SpywarePath, fileHash.FileName));
                    // The export copy is refreshed only when the export folder already exists.
                    // When it does not, GenerateXmls later builds it in full.
                    if (UpdateFile(fileHash.FileName) && Directory.Exists(ExportPath))
                    {
                        ExportSingleFile(fileHash.FileName);
                    }
                }
            }

            RollingLog.Log("CheckFileHash...Done.");
        }

        #endregion

        /// <summary>
        /// Returns false if the compatibility file cannot be fetched, a content file cannot be
        /// deleted or downloaded, or an exception occurs. Message holds the reason. Content is
        /// backed up before any change, so GenerateXmls or DealWithLastUpdate can roll back.
        /// </summary>
        protected override bool UpdateSpywareDatabase()
        {           
            try
            {
                if (!UpdateFile(CEAPI_COMPATIBILITY_FILE))
                {
                    RollingLog.Log("Failed to update {0}. Terminating spyware content update.", CEAPI_COMPATIBILITY_FILE);
                    RollingLog.Log("Restoring the previous version of the engine files...");
                    RestoreEngine();
                    return false;
                }

                RollingLog.Log("Updating spyware content files...");
                EnsureBackupDirectoryExists();

                // Clearing old content backups must come before taking new ones, because backup
                // copies do not overwrite.
                DeleteOldBackupDatabase();
                BackupOldSpywareDatabase();

                // Must run before the remote call, which downloads the new list onto the same
                // path.
                Version currentVersion      = GetCurrentSpywareDBRevision();
                Version remoteVersion       = GetRemoteSpywareDBRevision();

                _updated = true;
                // A failed remote read counts as "no update", as do equal versions. CheckFileHash
                // still runs below.
                if (
                    null == remoteVersion ||
                    ( 
                        null != currentVersion
                        && null != remoteVersion
                        && currentVersion == remoteVersion
                    )
                    )
                {
                    // No update needed.
                    _updated = false;
                    ProgressEvent.TriggerEvent(ProgressEventTypes.Informational, PatchResources.GetString("Progress.NoSpywareUpdatesFound"));
                    RollingLog.Log("No spyware updates found.");
                }
                else if (null == currentVersion || (null != currentVersion && null != remoteVersion && currentVersion._majorVersion != remoteVersion._majorVersion))
                {
                    // We do full dowload when majorversion changes.
                    if (null != currentVersion)
                    {
                        foreach (String file in currentVersion.FileNames)
                        {
                            try
                            {
                                if (File.Exists(SpywarePath + file))
                                {
                                    File.Delete(SpywarePath + file);
                                }
                            }
                            catch (Exception e)
                            {
                                Message = e.Message;
                                RollingLog.Log("Exception in removing old files:");
                                RollingLog.Log(e.ToString());
                                _updated = false;
                                return false;
                            }
                        }
                    }

                    foreach (String file in remoteVersion.FileNames)
                    {
                        Downloader downloader = new Downloader();

                        RollingLog.Log("  Downloading {0}...", _url + file);

                        bool succeed = downloader.DownloadFile(_url + file, SpywarePath, file, file);

                        if (!succeed)
                        {
                            Message = String.Format(PatchResources.GetString("Progress.SpywareFileDownloadFailed"), _url + file);
                            RollingLog.Log(Message);
                            _updated = false;
                            return false;
                        }

                        StreamHelper.CopyFile(_url + file);
                    }
                }
                else if (null != currentVersion && null != remoteVersion && currentVersion < remoteVersion)
                {
                    // Fetches only the newer updates. For example, local 4.2 and remote 4.5 give i
                    // = 3, 4, 5, so FileNames[3] to FileNames[5] of the remote list are
                    // downloaded.
                    for (int i = (int)currentVersion._minorVersion + 1; i <= remoteVersion._minorVersion; i++)
                    {
                        String file = remoteVersion.FileNames[i] as String;

                        Downloader downloader = new Downloader();

                        RollingLog.Log("  Downloading {0}...", _url + file);

                        bool succeed = downloader.DownloadFile(_url + file, SpywarePath, file, file);

                        if (!succeed)
                        {
                            Message = String.Format(PatchResources.GetString("Progress.SpywareFileDownloadFailed"), _url + file);
                            RollingLog.Log(Message);
                            _updated = false;
                            return false;
                        }

                        StreamHelper.CopyFile(_url + file);
                    }				
                }
                else if (null != currentVersion && null != remoteVersion && currentVersion > remoteVersion)
                {
                    // Removes local updates beyond the remote minor. For example, local 4.5 and
                    // remote 4.3 delete FileNames[4] and FileNames[5] of the local list.
                    for (int i = (int)remoteVersion._minorVersion + 1; i <= currentVersion._minorVersion; i++)
                    {
                        String file = currentVersion.FileNames[i] as String;
                        try
                        {
                            if (File.Exists(SpywarePath + file))
                            {
                                File.Delete(SpywarePath + file);
                            }
                        }
                        catch (Exception e)
                        {
                            Message = e.Message;
                            RollingLog.Log("Exception in removing old files:");
                            RollingLog.Log(e.ToString());
                            _updated = false;
                            return false;
                        }
                    }
                }
            
                CheckFileHash();

                RollingLog.Log("Updating spyware content files...Done.");
                return true;
            }
            catch (Exception e)
            {
                Message = e.Message;
                RollingLog.Log(e.ToString());
                RollingLog.Log("Updating spyware content files...Failed.");
                return false;
            }
        }

        /// <summary>
        /// Result file written by vulscan.exe in SpywarePath. CheckVersion reads it after each run.
        /// </summary>
        private String CCPFile
        {
            get
            {
                return Path.Combine(SpywarePath, "vulscan.CCP");
            }
        }

        /// <summary>
        /// Passes only when the whole file is exactly "CP_OK", ignoring case. Any surrounding text
        /// or line break fails. A missing file throws, which GenerateXmls catches as a failure.
        /// </summary>
        private bool CheckVersion()
        {
            String log = File.ReadAllText(CCPFile);

            return ("CP_OK" == log.ToUpper());
        }

        /// <summary>
        /// Generates spyware.xml and signatures.xml from downloaded spyware engine files.
        /// </summary>
        /// <returns>true if successful, false otherwise</returns>
        protected override bool GenerateXmls()
        {
			try
			{
                // Removes the previous result so that CheckVersion cannot read a stale file.
                if (File.Exists(CCPFile))
                {
                    File.Delete(CCPFile);
                }

                if (File.Exists(CCPFile))
                {
                    File.Move(CCPFile, CCPFile + ".old");
                }

				RollingLog.Log("Using vulscan.exe to generate spyware.xml and signatures.xml...");
				ProgressEvent.TriggerEvent(ProgressEventTypes.Informational, ExtractingMessage);
				// vulscan.exe is started from LDLogonPath with SpywarePath filled into the
				// command, without its trailing backslash, which would escape the closing quote.
				// WaitForExit blocks until it ends, since both its exit code and the CCP
				// file are needed next.
				using (Process ceapiProcess = Process.Start(Path.Combine(LDLogonPath, "vulscan.exe"), String.Format(DumpSpywareCommand, SpywarePath.TrimEnd('\\'))))
				{
					ceapiProcess.WaitForExit();

					if (ceapiProcess.ExitCode != 0)
					{
						Message = PatchResources.GetString("Progress.ExtractSpywareFailed");
						ProgressEvent.TriggerEvent(ProgressEventTypes.Error, Message);
						// forceDelete is true here, so the new content is removed even when the
						// backup holds no content to bring back.
						RestoreOldFiles(true);
						return false;
					}
				}

                if (!CheckVersion())
                {
                    Message = PatchResources.GetString("Progress.SpywareEngineCompatibilityProblem");
                    ProgressEvent.TriggerEvent(ProgressEventTypes.Error, Message);
                    RollingLog.Log("Check version failed. Current engine is not compatible with the vulscan.exe or the content file. Check vulscan.CCP for detailed information.");
                    RestoreOldFiles(true);
                    return false;
                }

                /*
                 * We've confirmed that we generate xml properly now
                 */
                RollingLog.Log("Everything is OK. I will go on to delete the backup files...");
                // From here the update counts as accepted. Emptying the backup means a later
                // DealWithLastUpdate has nothing to roll back.
                DeleteOldBackup();


                // The export is rebuilt when content changed, when a DELETE marker shows an
                // earlier rebuild was cut short, or when no export folder exists yet. The marker
                // stays in place from before the old files are removed until every new copy is
                // made.
                if (_updated ||
                    File.Exists(Path.Combine(ExportPath, DELETE_LOCK_FILE)) ||
                    !Directory.Exists(ExportPath))
                {
                    EnsureExportDirectoryExists();

                    if (!File.Exists(Path.Combine(ExportPath, DELETE_LOCK_FILE)))
                    {
                        using (File.Create(Path.Combine(ExportPath, DELETE_LOCK_FILE))) { }
                    }

                    DeleteExportDatabase();
                    ExportSpywareDatabase();

                    if (File.Exists(Path.Combine(ExportPath, DELETE_LOCK_FILE)))
                    {
                        File.Delete(Path.Combine(ExportPath, DELETE_LOCK_FILE));
                    }
                }

                RollingLog.Log("Using vulscan.exe to generate spyware.xml and signatures.xml...Done.");
                return true;
			}
			catch (Exception e)
			{
                Message = PatchResources.GetString("Progress.ExtractSpywareFailed");
                ProgressEvent.TriggerEvent(ProgressEventTypes.Error, Message); 
                RollingLog.Log(e.ToString());
                RollingLog.Log("Using vulscan.exe to generate spyware.xml and signatures.xml...Failed.");
				return false;
			}
		}
    }
}
