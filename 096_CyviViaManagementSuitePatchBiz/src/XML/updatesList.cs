/*
 * Loads an update manifest from XML, brings the files it lists up to date, and then runs external
 * definition-updater programs for the SDK8 bases or pilot folder and, optionally, for SDK5.
 * GetUpdates is the entry point. Deserialize builds the list, and DownloadFilesInUpdatesXml then
 * runs ReplaceCorenameVariable, DownloadUpdatedFiles, GetOldFilesOutOfWay and RenameNewFiles in
 * that order. Only if the first entry targets a bases8 or pilot folder do ApplyUpdatesForSDK8 and
 * then ApplyUpdatesForSDK5 follow. The steps share Files, DownloadedFiles, _updatesSrcURL and
 * _basesType, which selects the folder paths. Options are read from PatchSettings on each property
 * access, and progress is reported through ProgressEvent and RollingLog.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using System.Web;
using CyviVia.ManagementSuite.PatchBiz.Antivirus;

namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// Only Files takes part in XML serialization; the other public members are either XmlIgnore or
	/// get-only properties, which XmlSerializer does not write.
	/// </summary>
	[XmlRoot("UpdateList")]
	public class UpdatesList
	{
		/// <summary>
		/// Base address set by DownloadFilesInUpdatesXml; each file's download address is this
		/// value plus a slash and the URL-encoded entry name.
		/// </summary>
		private string _updatesSrcURL;
		/// <summary>
		/// Makes the test-period error appear at most once per instance, since
		/// MinimumPilotTestIntervalPassed is read several times during one update.
		/// </summary>
		private bool _bPilotIntervalWarningDisplayed;
		/// <summary>
		/// Keeps its default value after the parameterless constructor or deserialization until
		/// ApplyUpdatesForSDK8 assigns it; it picks the subfolder in PilotFolder and BasesFolder
		/// and becomes the numeric /type switch.
		/// </summary>
		private BasesType _basesType;

		[XmlIgnore]
		public BasesType BaseType{ get { return _basesType; } }

		[XmlIgnore]
		public string BaseTypeStr{ get { return AVBases.GetBasesTypeSubFolderName(_basesType); } }

		/// <summary>
		/// The order of entries matters: UpdatingBases and UpdatingPilot inspect only the first
		/// one.
		/// </summary>
		[XmlArray("Files")]
		[XmlArrayItem("F",typeof(FileUpdate))]
		public ArrayList Files = new ArrayList();

		/// <summary>
		/// The entries actually downloaded and verified in the current run; the .tmp, .old and
		/// rename steps act only on these, not on all of Files.
		/// </summary>
		[XmlIgnore]
		public ArrayList DownloadedFiles = new ArrayList();

		string _coreName;
		[XmlIgnore]
		public string CoreName
		{
			get 
			{
				// Cached on first use; a null or empty cache is read again from the database
				// object.
				if (_coreName == null || _coreName.Length == 0)
				{
					_coreName = ((CyviVia.ManagementSuite.Database.Database)CyviVia.ManagementSuite.Data.DB.db).CoreName; 
				}
				return _coreName;
			}
		}

        [XmlIgnore]
        public bool ForceAVUpdates = false;
        [XmlIgnore]
        public string LDAVRelativePath = null;
        [XmlIgnore]
        public string updateDescription = "Unknown"; //some identifier, used in reporting an alert, for error logging
        /// <summary>
        /// Copied from contextSpecificParameters in GetUpdates; ApproveNow allows pilot data to be
        /// copied into bases before the test period ends, and any value other than None suppresses
        /// the test-period warning.
        /// </summary>
        [XmlIgnore]
        public PilotDownloadType PilotDownloadTypeSelected = PilotDownloadType.None;

        public bool IsPilot
		{
			// A setting of 0 means pilot mode; the default of 1 updates all computers directly.
			get { return PatchSettings.GetIntValue("AVUpdateAllComputers", 1) == 0; }
		}

		// Only applies to Pilot
		public bool IsAutomaticallyApprovePilotAfterTestPeriod
		{
			// With the default of 1, pilot data is copied into bases once the test period has
			// passed.
			get { return PatchSettings.GetIntValue("AVPilotToAll", 1) == 1; }
		}

		public bool UpdateSDK5
		{
			// Off by default; when off, targets under \antivirus\ are skipped during download and
			// the SDK5 updater is not run.
			get { return PatchSettings.GetIntValue("AVUpdateSDK5Files", 0) == 1; }
		}

		/// <summary>
		/// Parameterless constructor needed by XmlSerializer.
		/// </summary>
		public UpdatesList()
		{
		}

		public UpdatesList(BasesType basesType)
		{
			_basesType = basesType;
		}

		// For Debugging looking at XML
		public bool Serialize(string path)
		{
			try
			{
				// Writes the whole object to the path; any exception, including one raised while
				// creating the file, gives false.
				XmlSerializer serializer = new XmlSerializer(typeof(UpdatesList));
				using (StreamWriter writer = new StreamWriter(path))
				{
					serializer.Serialize(writer, this);
					writer.Close();
				}
				return true;
			}
			catch( System.Exception )
			{
				return false;
			}
		}


		/// <summary>
		/// Returns null without an event when no stream is found for the path; on any exception it
		/// raises an error event naming the file and the message, and also returns null.
		/// </summary>
		static public UpdatesList Deserialize( string path )
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(typeof(UpdatesList));

				using (Stream sourceStream = StreamHelper.GetStreamForPath(path))
				{
					if (null != sourceStream)
					{
						// The source is buffered into a seekable memory stream so it can be
						// rewound before deserializing.
						using (MemoryStream destinationStream = StreamHelper.SuckIntoSeekableMemoryStream(sourceStream))
						{
							StreamHelper.CopyFile(path, destinationStream);
							// Rewinding ensures the serializer starts at the first byte, wherever
							// the earlier calls left the position.
							destinationStream.Seek(0, SeekOrigin.Begin);
							return serializer.Deserialize(destinationStream) as UpdatesList;
						}
					}
				}
			}
			catch (System.Exception e)
			{
				ProgressEvent.TriggerEvent(ProgressEventTypes.Error, string.Format(PatchResources.GetString("Patch.InvalidXML"), StreamHelper.GetFilename(path), e.Message));
			}
			return null;
		}

        /// <summary>
        /// A non-null contextSpecificParameters must be a boxed PilotDownloadType, or the cast
        /// throws; ldavRelativePath must not be null when bases are updated, because IndexOf is
        /// called on it.
        /// </summary>
        static public void GetUpdates(string url, bool forceAVUpdates, string ldavRelativePath, string updateDesc, object contextSpecificParameters)
        {
            ProgressEvent.TriggerEvent(ProgressEventTypes.Status, PatchResources.GetString("EventText.DownloadAgentInfo"));

            UpdatesList list;
            // The manifest name is appended directly, so url must already end with a separator,
            // e.g. a url ending in "/updates/" gives ".../updates/90_updates.xml".
            list = Deserialize(url + "90_updates.xml");
            if (list == null)
            {
                ProgressEvent.TriggerEvent(ProgressEventTypes.Status, PatchResources.GetString("EventText.NoAgentUpdatesFound"));
                return;
            }

            list.updateDescription = updateDesc;
            // Listed files are downloaded even when no bases update follows; the count returned is
            // not used here.
            list.DownloadFilesInUpdatesXml(url);

            // Decided only by the first entry's target path.
            if (!list.UpdatingBases)
                return;

            RollingLog.Log("Updating bases...");

            list.ForceAVUpdates = forceAVUpdates;
            list.LDAVRelativePath = ldavRelativePath;

            // For example "x/kvirus/y" becomes "x/kvirus-8.0/y"; UpdateDefinitionsForSDK5 later
            // maps "kvirus-8.0" back to "kvirus" for its /url switch.
            if (list.LDAVRelativePath.IndexOf("/kvirus/") > 0)
            {
                RollingLog.Log("LDAVRelativePath: {0}", list.LDAVRelativePath);
                RollingLog.Log("Replacing LDAVRelativePath kvirus with kvirus-8.0");
                list.LDAVRelativePath = list.LDAVRelativePath.Replace("/kvirus/", "/kvirus-8.0/");
            }
            RollingLog.Log("LDAVRelativePath: {0}", list.LDAVRelativePath);

            if (contextSpecificParameters != null)
            {
                list.PilotDownloadTypeSelected = (PilotDownloadType)contextSpecificParameters;
            }

            // SDK8 Win bases go first; if they fail, SDK5 is not attempted and no up-to-date
            // message is sent.
            if (!list.ApplyUpdatesForSDK8(BasesType.Win))
            {
                return;
            }

            if (!list.ApplyUpdatesForSDK5())
            {
                return;
            }

            ProgressEvent.TriggerEvent(ProgressEventTypes.Status, PatchResources.GetString("Event.VirusDefsUpToDate"));
        }


		/// <summary>
		/// Goes over all of Files, not only DownloadedFiles, so a .tmp left beside any listed
		/// target is removed; each failure is logged and the loop carries on.
		/// </summary>
		void RemoveTempFiles()
		{
			foreach( FileUpdate fup in Files )
			{
				string tmpPath = fup.TargetName + ".tmp";
				try
				{
					if( File.Exists( tmpPath ) )
						File.Delete( tmpPath );
				}
				catch( System.Exception e )
				{
					RollingLog.Log("RemoveTempFiles failed on {0}.  {1}", tmpPath, e.ToString() );
				}
			}
		}

		/// <summary>
		/// With true (before the swap), it runs the importer's last-update handling and engine
		/// backup, then replaces any stale .old with the current target; with false (after a
		/// successful swap), it only deletes .old files. It stops at the first failure, leaving
		/// files already moved as they are.
		/// </summary>
		bool GetOldFilesOutOfWay( bool renameExistingToOld /* VS. deleting existing*/ )
		{
			if( renameExistingToOld )
				CeapiAESpywareImporter.DealWithLastUpdate();

			// A failed engine backup aborts before any target file is touched.
			if( renameExistingToOld && !CeapiAESpywareImporter.BackupEngineFiles( DownloadedFiles ) )
				return false;

			System.Collections.IEnumerator errEn = DownloadedFiles.GetEnumerator();
			while( errEn.MoveNext() )
			{
				FileUpdate fup = (FileUpdate)errEn.Current;
				string target = fup.TargetName;
				string oldLoc = target + ".old";

				// A stale .old is deleted first because File.Move fails when the destination
				// already exists.
				if( File.Exists( oldLoc ) )
				{
					try
					{
						File.Delete( oldLoc );
					}
					catch
					{
						ProgressEvent.TriggerEvent( ProgressEventTypes.Error, string.Format( PatchResources.GetString( "AgentUpdate.FailedToRemoveOldFile" ), oldLoc ) );
						return false;
					}
				}

				if( renameExistingToOld && File.Exists( target ) )
				{
					try
					{
						File.Move( target, oldLoc );
					}
					catch
					{
						ProgressEvent.TriggerEvent( ProgressEventTypes.Error, string.Format( PatchResources.GetString( "AgentUpdate.FailedToRenameFile" ), target, oldLoc ) );
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Moves each downloaded .tmp over its target and returns the count, e.g. 3 when all three
		/// downloads are renamed. On the first failure it tries to restore every file and returns
		/// 0, which tells the caller to keep the .old copies.
		/// </summary>
		int RenameNewFiles()
		{
			int filesRenamed = 0;

			foreach( FileUpdate fup in DownloadedFiles )
			{
				string target = fup.TargetName;
				string tmpPath = target + ".tmp";

				try
				{
					File.Move( tmpPath, target );
				}
				catch
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.Error, string.Format( PatchResources.GetString( "AgentUpdate.FailedToRenameFile" ), tmpPath, target ) );

					// try to put back the old files and get out of here
					foreach( FileUpdate f in DownloadedFiles )
					{
						try
						{
							// A target already renamed from .tmp is pushed back to .tmp so that
							// its .old can move back into place.
							if( File.Exists( f.TargetName ) )
								File.Move( f.TargetName, f.TargetName + ".tmp" );

							// When no .old exists, for example because the target is new, the move
							// throws and is ignored, like every failure in this rollback.
							File.Move( f.TargetName + ".old", f.TargetName );
						}
						catch{}
					}

					return 0;
				}

				filesRenamed++;
			}

			return filesRenamed;
		}

		/// <summary>
		/// Keeps whichever entries come first in the list and deletes the rest with their contents,
		/// e.g. 6 backups with maxToKeep 4 deletes the entries at indices 4 and 5. Failed deletions
		/// are reported, and the result is always true.
		/// </summary>
		public bool RemoveExtraBackups( ArrayList backups, int maxToKeep )
		{
			if( backups.Count <= maxToKeep )
				return true;

			RollingLog.Log("Removing old backups. The currently {0} backups exist and the maximum is set to {1}", backups.Count, maxToKeep );
			ProgressEvent.TriggerEvent( ProgressEventTypes.Step, PatchResources.GetString( "Event.RemovingOldBackups" ) );

			for( int i = maxToKeep; i < backups.Count; i++ )
			{
				AVBackup backup = backups[i] as AVBackup;
				try
				{
					RollingLog.Log("Deleting {0}...", backup.Folder );
					Directory.Delete( backup.Folder, true );
				}
				catch( System.Exception e )
				{
					ProgressEvent.TriggerEvent( ProgressEventTypes.Error, string.Format( PatchResources.GetString("Message.FailedToDeleteFolder"), backup.Folder,e.Message) );
				}
			}
			return true;
		}

		/// <summary>
		/// Skips the backup when an existing one has the same KavUpdateDate as the current bases
		/// folder. Otherwise it trims old backups, creates a new folder, and copies the top-level
		/// files and then each subfolder. Exceptions are logged and give false.
		/// </summary>
		public bool BackupBases()
		{
			RollingLog.Log("Checking for backup...");
			try
			{
				ArrayList existingBackupList = AVBackup.GetAVBackups(_basesType);
				AVBackup newBackup = new AVBackup(BasesFolder);

				foreach (AVBackup existingBackup in existingBackupList)
				{
					if (newBackup.KavUpdateDate == existingBackup.KavUpdateDate)
					{
						RollingLog.Log("A copy already exists: {0}, KavUpdateDate: {1}/{2}/{3} {4}:{5}",
							existingBackup.Folder, newBackup.KavUpdateDate.Month, newBackup.KavUpdateDate.Day, newBackup.KavUpdateDate.Year, newBackup.KavUpdateDate.Hour, newBackup.KavUpdateDate.Minute);
						return true;
					}
				}

				// One below the setting leaves room for the backup about to be made; with the
				// default of 5, four are kept plus the new one.
				RemoveExtraBackups(existingBackupList, PatchSettings.GetIntValue("AVBackupsToKeep", 5)-1);

				string newBackupFolder = AVBackup.MakeNewBackupFolder(_basesType);
				ProgressEvent.TriggerEvent(ProgressEventTypes.Step, PatchResources.GetString("Event.BackingUp"));
				ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepStart, null);
				RollingLog.Log("Backing up {0}...", BasesFolder);

				if (!CopyFiles(BasesFolder, newBackupFolder))
				{
					RollingLog.Log("ERROR: Failed to copy {0} -> {1}", BasesFolder, newBackupFolder);
					ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepEnd, null);
					return false;
				}
				RollingLog.Log("Backing up subfolders...");
				return BackupSubFolders(BasesFolder, newBackupFolder);
			}
			catch (System.Exception e)
			{
				RollingLog.Log(e.ToString());
			}
			return false;
		}

		/// <summary>
		/// Copies each subdirectory tree of srcPath into destPath by recursion, creating missing
		/// folders; SynchronizeFolders also uses it for subfolders.
		/// </summary>
		bool BackupSubFolders(string srcPath, string destPath)
		{
			string[] subDirs = Directory.GetDirectories(srcPath);
			foreach( string dir in subDirs )
			{
				string topFolder = Path.GetFileName( dir );
				string newToPath = Path.Combine( destPath, topFolder );

				if( !Directory.Exists( newToPath ) )
				{
					try
					{
						Directory.CreateDirectory( newToPath );
					}
					catch( System.Exception e )
					{
						RollingLog.Log("ERROR: Failed to create a directory {0}: {1}", newToPath, e.ToString());
						ProgressEvent.TriggerEvent( ProgressEventTypes.Error, string.Format( PatchResources.GetString("MessageBox.FailedToCreateFolder"), newToPath, e.Message) );
						return false;
					}
				}

				if( !CopyFiles( dir, newToPath ) )
				{
					RollingLog.Log("ERROR: Failed to copy {0} -> {1}", dir, newToPath );
					ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null );
					return false;
				}

				BackupSubFolders( dir, newToPath );
			}
			// Each recursion level sends its own SubStepEnd.
			ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null );
			return true;
		}

		/// <summary>
		/// Prunes destination subfolders recursively. A subfolder with no counterpart in srcPath is
		/// deleted whole; inside matching ones, files missing from the source are deleted. Files
		/// directly in destPath are not checked here, and deletion failures are ignored.
		/// </summary>
		void RemoveFilesFromDestSubFolders(string srcPath, string destPath)
		{
			string[] subDirs = Directory.GetDirectories(destPath);
			foreach( string dir in subDirs )
			{
				string topFolder = Path.GetFileName( dir );
				string newFromPath = Path.Combine( srcPath, topFolder );
				if( !Directory.Exists( newFromPath ) )
				{
					ProgressEvent.TriggerEvent( ProgressEventTypes.Status, String.Format( PatchResources.GetString("Event.RemovingFile"),dir) );

					try
					{
						Directory.Delete( dir, true );
					}
					catch{}
				}
				else
				{//compare files
					string[] files = Directory.GetFiles(dir, "*.*");
					foreach( string subFile in files )
					{
						if( !File.Exists( Path.Combine( newFromPath, Path.GetFileName(subFile) ) ) )
						{
							ProgressEvent.TriggerEvent( ProgressEventTypes.Status, String.Format( PatchResources.GetString("Event.RemovingFile"),Path.GetFileName(subFile)) );

							try
							{
								File.Delete( subFile );
							}
							catch{}
						}
					}
					RemoveFilesFromDestSubFolders( newFromPath, dir );
				}
			}
		}

		int CompareFileToVersion( string path, string version )
		{
			if( !File.Exists( path ) )
				return -1;

			if( version.Length == 0 )
				return 0;

			uint[] vers;
			if( !FileVersion.GetFileVersion( path, out vers ) )
				return -1;

			string[] parts = version.Split( new char[]{ '.', ',' } );

			if( parts.Length > 4 )
				return -1;

			for( int i = 0; i < parts.Length; i++ )
			{
				// A manifest version with more parts than the file version reports the file as
				// older.
				if( i == vers.Length )
					return -1;
				try
				{
					uint fileVer = System.Convert.ToUInt32(parts[i]);
					if( vers[i] < fileVer )
						return -1;
					else if( vers[i] > fileVer )
						return 1;
					// else keep checking parts
				}
				catch
				{
					return -1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns -1 for a missing file, 0 for an empty or equal hash, and 1 for a differing hash;
		/// the comparison is exact string equality with StreamHelper.CalculateHash.
		/// </summary>
		int CompareFileToHash(string path, string hash)
		{
			if (!File.Exists(path))
				return -1;

			if (hash.Length == 0 )
				return 0;

			string fileHash = StreamHelper.CalculateHash(path);
			if (fileHash != hash)
				return 1;

			return 0;
		}

		/// <summary>
		/// For each entry, it may skip or redirect the target, decides from the version or the hash
		/// whether the file is out of date, downloads it as name.tmp beside the target, and checks
		/// the hash if one is given. The first failure records a failed-update alert and returns
		/// false, leaving earlier .tmp files for RemoveTempFiles.
		/// </summary>
		bool DownloadUpdatedFiles()
		{
			DownloadedFiles.Clear();

			if( Files.Count > 0 )
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.Step, PatchResources.GetString("Event.DownloadFilesInUpdatesXml") );

				foreach( FileUpdate fup in Files )
				{
					RollingLog.Log("TargetName: {0}", fup.TargetName );

					if( !UpdateSDK5 && fup.TargetName.Contains( @"\antivirus\") )
						continue;

					if (IsPilot && fup.TargetName.Contains(@"\bases8\"))
					{
						// The entry itself is changed, so later steps and UpdatingBases see the
						// \pilot\ path.
						fup.TargetName = fup.TargetName.Replace(@"\bases8\", @"\pilot\");
						RollingLog.Log("Pilot option selected. Changing the target name to {0}", fup.TargetName);
					}

					// With both Version and Hash empty, only a missing target is downloaded.
					if( fup.Version.Length == 0 )
					{
						if( CompareFileToHash( fup.TargetName, fup.Hash ) == 0 )
							continue;
					}
					else
					{
						// A file at or above the manifest version is kept.
						if( 0 <= CompareFileToVersion( fup.TargetName, fup.Version ) )
							continue;
					}

					ProgressEvent.TriggerEvent( ProgressEventTypes.Status, 
						string.Format( PatchResources.GetString("AgentUpdate.FoundOutOfDateFile"), fup.TargetName) );

					Downloader downloader = new Downloader();
					// The entry name is URL-encoded with HttpUtility.UrlEncode, so a space, for
					// example, is sent as '+'.
					if( !downloader.DownloadFile( StreamHelper.AddSlash( _updatesSrcURL ) + HttpUtility.UrlEncode( fup.Name ),
						Path.GetDirectoryName( fup.TargetName ),
						Path.GetFileName( fup.TargetName ),
						Path.GetFileName( fup.TargetName) + ".tmp" ) )
					{
						FailedPatchAlert.GetInstance().AddFailedUpdate(fup, updateDescription);
						return false;
					}

					// An empty hash means the download is accepted without checking.
					if( fup.Hash.Length > 0 )
					{
						string newHash = StreamHelper.CalculateHash( fup.TargetName + ".tmp" );
						if( newHash != fup.Hash )
						{
							ProgressEvent.TriggerEvent( ProgressEventTypes.Error, 
								string.Format( PatchResources.GetString("AgentUpdate.HashDoesntMatch"), fup.TargetName ) );

							FailedPatchAlert.GetInstance().AddFailedUpdate(fup, updateDescription);
							return false;
						}
					}

                    StreamHelper.CopyFile(StreamHelper.AddSlash(_updatesSrcURL) + fup.Name);
					DownloadedFiles.Add( fup );
				}
			}
			return true;
		}

		/*
		 * Any target path that contains %corename% gets replaced with the appropriate value.
		 */
		void ReplaceCorenameVariable()
		{
			// Must run before DownloadUpdatedFiles, which uses TargetName as a file path; the
			// replacement is case-sensitive, so other spellings of the token stay unchanged.
			foreach( FileUpdate fup in Files )
			{
				fup.TargetName = fup.TargetName.Replace( "%corename%", CoreName );
			}
		}

		public string PilotFolder
		{
			// Built on every read as \\core\ldlogon\antivirus8\subfolder\pilot, so it follows any
			// later change to _basesType.
			get { return string.Format( @"\\{0}\ldlogon\antivirus8\{1}\pilot", CoreName, BaseTypeStr ); }
		}

		public string BasesFolder
		{
			get { return string.Format( @"\\{0}\ldlogon\antivirus8\{1}\bases8", CoreName, BaseTypeStr ); }
		}

		/// <summary>
		/// The av.key file marks pilot data as complete; SynchronizeFolders requires the same file
		/// in its source folder.
		/// </summary>
		public bool PilotDataExists
		{
			get 
			{
				return File.Exists(Path.Combine(PilotFolder, "av.key"));
			}
		}

		/// <summary>
		/// Returns true when there is nothing to remove; otherwise it deletes the key and then the
		/// whole pilot folder, and reports false on the first exception.
		/// </summary>
		public bool RemovePilotData()
		{
			if( PilotDataExists )
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.Step, PatchResources.GetString("Event.RemovingAllPilotData") );
				try
				{
					if(File.Exists(Path.Combine(PilotFolder, "av.key")))
						File.Delete(Path.Combine(PilotFolder, "av.key"));

					Directory.Delete( PilotFolder, true );
				}
				catch( System.Exception e)
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.Error, 
						string.Format( PatchResources.GetString("Event.FailedToRemoveFolder"),
						PilotFolder, e.Message));

					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Creating and deleting a file updates the folder's last-write time, which
		/// MinimumPilotTestIntervalPassed reads as the time pilot updates were applied. Errors are
		/// only logged.
		/// </summary>
		public void TouchDirectory(string destDir)
		{
			try
			{
				string tempFile = Path.Combine(destDir, "dummy_file_to_update_dir_time.txt");
				using (File.Create(tempFile)){}
				File.Delete(tempFile);
			}
			catch (System.Exception e)
			{
				RollingLog.Log(e.ToString());
			}
		}

		/// <summary>
		/// Non-recursive: only .tmp files directly in dir are removed. A failed delete is reported
		/// per file, and a missing folder is only logged.
		/// </summary>
		void DeleteTmpFiles(string dir)
		{
			RollingLog.Log("Deleting .tmp files in {0}", dir);

			try
			{
				string[] tmpFiles = Directory.GetFiles(dir, "*.tmp");
				foreach (string file in tmpFiles)
				{
					try
					{
						File.Delete(file);
					}
					catch
					{
						ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.FailedToDelete"), file ) );
					}
				}
			}
			catch (System.Exception e)
			{
				RollingLog.Log(e.ToString());
			}
		}

		/// <summary>
		/// Copies only the top-level files, in two phases: each changed file is first written as
		/// name.tmp, then the old file is deleted and the .tmp renamed. A single failure makes the
		/// result false but does not stop the other files.
		/// </summary>
		public bool CopyFiles(string sourceDir, string destDir)
		{
			bool bRet = true;
			if (!Directory.Exists(sourceDir))
			{
				RollingLog.Log("CopyFiles.  Source directory {0} does not exist", sourceDir);
				return false;
			}

			// Clears leftovers from an earlier interrupted copy before new .tmp files are written.
			DeleteTmpFiles(destDir);
			RollingLog.Log("Copying {0} -> {1}", sourceDir, destDir);
			ProgressEvent.TriggerEvent(ProgressEventTypes.Step, string.Format(PatchResources.GetString("Event.CopyingFiles"), sourceDir, destDir));

			int numCopied = 0;
			int numIdentical = 0;
			ArrayList filenamesToRename = new ArrayList();
			string[] filenames = Directory.GetFiles(sourceDir);
			foreach (string file in filenames)
			{
				try
				{
					string dest = Path.Combine(destDir, Path.GetFileName(file));
					// Files whose contents hash the same are counted as identical and not copied.
					if (File.Exists(dest) && StreamHelper.CalculateHash(file).CompareTo(StreamHelper.CalculateHash(dest)) == 0)
					{
						numIdentical++;	
						continue;
					}
					ProgressEvent.TriggerEvent(ProgressEventTypes.Status, Path.GetFileName(file));
					File.Copy(file, dest + ".tmp", true);
					filenamesToRename.Add(dest);
					numCopied++;
				}
				catch (System.Exception e)
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.Error, string.Format(PatchResources.GetString("Event.CantCopyFile"), file, destDir, e.Message));
					bRet = false;
				}
			}
			// Renaming file.tmp to file takes care of not getting locked files.
			ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepStart, null);

			foreach (string file in filenamesToRename)
			{
				try
				{
					if (File.Exists(file))
						File.Delete(file);

					File.Move(file + ".tmp", file);
				}
				catch (System.Exception e)
				{
					// Removes every .tmp in the destination, including those not yet renamed.
					DeleteTmpFiles(destDir);
					ProgressEvent.TriggerEvent(ProgressEventTypes.Error, string.Format(PatchResources.GetString("Event.CantCopyFile"), file + ".tmp", file, e.Message));
					bRet = false;
				}
			}

			// The folder time changes only when something was copied, which keeps the pilot test
			// period from restarting without a change.
			if (numCopied > 0)
				TouchDirectory(destDir);

			ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepEnd, null); 
			ProgressEvent.TriggerEvent(ProgressEventTypes.Status, string.Format(PatchResources.GetString("Event.FilesCopied"), numCopied, numIdentical));
			return bRet;
		}

		/// <summary>
		/// A failure of the first backup does not stop the copy; the returned result is the outcome
		/// of the sync and, if that succeeds, of the second backup.
		/// </summary>
		public bool CopyPilotToBases()
		{
			// Make a backup, if there is serious discrepency between bases and pilot, this is needed.
			BackupBases();
			if (!SynchronizeFolders( PilotFolder, BasesFolder ))
				return false;
			// Backup the new mix of files as a whole
			return BackupBases();
		}

		/// <summary>
		/// Requires av.key in the source folder and creates the destination if needed. It then
		/// prunes destination subfolders, copies the top-level files, and copies the subfolders
		/// through BackupSubFolders. Any exception becomes an error event and false.
		/// </summary>
		public bool SynchronizeFolders(string sourceDir,string destDir)
		{
			RollingLog.Log("Synchronizing folders: {0} -> {1}", sourceDir, destDir );
			try
			{
				if (!File.Exists(Path.Combine(sourceDir, "av.key")))
				{
					RollingLog.Log("{0} does not exist. {1} is incomplete. Not synchronizing folders", Path.Combine(sourceDir, "av.key"), sourceDir);
					return false;
				}

				if (!Directory.Exists(sourceDir))
				{
					RollingLog.Log("{0} does not exist. Not synchronizing folders.", sourceDir);
					return false;
				}

				if( !Directory.Exists( destDir ) )
					Directory.CreateDirectory( destDir );

				ProgressEvent.TriggerEvent( ProgressEventTypes.Step, String.Format( PatchResources.GetString("Event.RemovingUnusedDefinitions"), destDir ) );

				ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepStart, null ); 

				RemoveFilesFromDestSubFolders( sourceDir, destDir );

				ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepStart, null ); 

				if( !CopyFiles(sourceDir, destDir) )
				{
					RollingLog.Log("ERROR: Failed to copy {0} -> {1}", sourceDir, destDir);
					ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null ); 
					return false;
				}

				RollingLog.Log("Copying subfolders...");
				return BackupSubFolders( sourceDir, destDir );
			}
			catch (System.Exception e)
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.Error, e.Message );
				RollingLog.Log(e.ToString());
				return false;
			}
		}

		public bool NeedToBackupBases
		{
			// On by default; it controls the backups made before and after the SDK8 update.
			get { return PatchSettings.GetIntValue("AVBackupPrevious", 1) == 1; }
		}

		/// <summary>
		/// True when the first entry's target contains \bases8\ or \pilot\; for example, a first
		/// target under \antivirus\ gives false, and the rest of the list is ignored.
		/// </summary>
		public bool UpdatingBases
		{
			get 
			{
				if( Files.Count < 1 )
					return false;

				string basesOrPilot = ((FileUpdate)Files[0]).TargetName;
				if( basesOrPilot.IndexOf( @"\bases8\" ) < 0 && basesOrPilot.IndexOf( @"\pilot\" ) < 0 )
					return false;

				return true;
			}
		}

		/// <summary>
		/// True only when the first entry's target contains \pilot\, for example after
		/// DownloadUpdatedFiles redirected a \bases8\ target in pilot mode.
		/// </summary>
		public bool UpdatingPilot
		{
			get 
			{
				if( Files.Count < 1 )
					return false;

				string basesOrPilot = ((FileUpdate)Files[0]).TargetName;
				if( basesOrPilot.IndexOf( @"\pilot\" ) < 0 )
					return false;

				return true;
			}
		}

		/// <summary>
		/// True when auto-approve is off, when the interval is 0 or less, when the pilot folder has
		/// no av.key, when the interval has elapsed, or when an exception occurs. For example, with
		/// 60 minutes and a pilot folder last written at 10:00, it is false at 10:30 and true at
		/// 11:00.
		/// </summary>
		public bool MinimumPilotTestIntervalPassed
		{
			get
			{
				if( IsAutomaticallyApprovePilotAfterTestPeriod )
				{
					try
					{
						// The default of 0 turns the wait off.
						int intervalInMinutes = PatchSettings.GetIntValue("AVPilotTestPeriodInMinutes", 0);
						DateTime updatesLastApplied = Directory.GetLastWriteTime( PilotFolder );

						bool bIntervalHasntPassed = 
							(intervalInMinutes > 0 &&
							File.Exists(Path.Combine(PilotFolder, "av.key")) &&
							DateTime.Now < updatesLastApplied+new TimeSpan( 0,intervalInMinutes,0) );


						if( bIntervalHasntPassed )
						{
							if( !_bPilotIntervalWarningDisplayed && PilotDownloadTypeSelected == PilotDownloadType.None)
							{
								ProgressEvent.TriggerEvent( ProgressEventTypes.Error, PatchResources.GetString("Event.MinimumTestPeriodNotPassed") ); 
								_bPilotIntervalWarningDisplayed = true;
							}
							return false;
						}
					}
					catch{}
				}

				return true;
			}
		}

		/// <summary>
		/// Returns proxy switches only when the proxy is enabled with a non-empty address; each
		/// switch ends in a space that callers trim. For example, address p1, port 8080 and user u
		/// give "/proxy=p1:8080 /user=u ".
		/// </summary>
		private string GetUpdateDefinitionsCommonArgs()
		{
			string args = string.Empty;

			if( PatchSources.Sources.UseProxyServer && PatchSources.Sources.ProxyServerAddress != null &&  PatchSources.Sources.ProxyServerAddress.Length > 0 )
			{
				args += string.Format( "/proxy={0}:{1} ", PatchSources.Sources.ProxyServerAddress, PatchSources.Sources.ProxyServerPort );

				if( PatchSources.Sources.ProxyServerUserName != null && PatchSources.Sources.ProxyServerUserName.Length > 0 )
					args += string.Format( "/user={0} ", PatchSources.Sources.ProxyServerUserName );

				if( PatchSources.Sources.ProxyServerPassword != null && PatchSources.Sources.ProxyServerPassword.Length > 0 )
					args += string.Format( "/password={0} ", PatchSources.Sources.ProxyServerPassword );

				if( PatchSources.Sources.HttpSquidProxy )
					args += "/squid ";
			}

			return args;
		}

		/// <summary>
		/// Tryagain comes only from the SDK8 updater's exit code 37, and callers retry just once.
		/// </summary>
		enum DownloadStatus
		{
			Succeeded,
			Tryagain,
			Failed
		};

		/// <summary>
		/// Runs the updater with no window and polls its progress file every second, turning the
		/// percentages into progress events until the process exits. It then turns the exit code
		/// into Succeeded, Tryagain or Failed, and sends a matching SubStepEnd on each return path.
		/// </summary>
		DownloadStatus RunDefinitionUpdater( string filepath, string args )
		{
			// The updater kind is taken from the executable name, compared case-insensitively.
			bool isSDK8 = filepath.ToLower().IndexOf("getbases.exe")>0;

			using (System.Diagnostics.Process p = new System.Diagnostics.Process())
			{
			p.StartInfo.FileName = filepath;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.Arguments = args;

			string ldlogonPath = Path.Combine(DB.LDLogonPath, "Antivirus8");
			// The stale progress file is deleted so that a "100" left by an earlier run is not
			// read as this run's result.
			string[] percentCompleteFiles = new string[1];
			percentCompleteFiles[0] = "UpdateVirusDefinitions.PercentComplete.txt";

			foreach (string percentFilename in percentCompleteFiles)
			{
				string percentPath = Path.Combine(ldlogonPath, percentFilename);
				if (File.Exists(percentPath))
				{
					RollingLog.Log("Deleting {0}", percentPath);
					try
					{
						File.Delete(percentPath);
					}
					catch
					{
					}
				}
			}
			
			string percentCompletePath = Path.Combine(ldlogonPath, "UpdateVirusDefinitions.PercentComplete.txt");
			RollingLog.Log("percentCompletePath: {0}", percentCompletePath);
			try
			{
				ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepStart, null); 
				RollingLog.Log("Launching {0}...", p.StartInfo.FileName);
				// A launch failure raises an alert and returns Failed before any polling.
				p.Start();
			}
			catch
			{
				ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Event.FailedToLaunchApp"), filepath));
				FailedPatchAlert.GetInstance().AVUpdateFailed(updateDescription);
				RollingLog.Log("ERROR: Failed to launch {0}", p.StartInfo.FileName );
				ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null ); 
				return DownloadStatus.Failed;
			}

			bool bDefinitionsHaveDownloaded = false;
			bool bNotified = false;
			try
			{
				while( true )
				{
					System.Threading.Thread.Sleep( 1000 );
					try
					{
						// SDK8 stops reading the file after it first sees 100 and only waits for
						// the process to exit.
						if( isSDK8 )
						{
							if( !bDefinitionsHaveDownloaded )
							{
								using (StreamReader sr = new StreamReader(percentCompletePath))
								{
									string percent = sr.ReadToEnd();
									ProgressEvent.TriggerEvent(ProgressEventTypes.DownloadingUpdates, percent);
									if (percent.Trim() == "100")
									{
										ProgressEvent.TriggerEvent(ProgressEventTypes.Step, PatchResources.GetString("EventText.CreatingLdBasesInfo"));
										bDefinitionsHaveDownloaded = true;
									}
								}
							}
						}
						else
						{
							using( StreamReader sr = new StreamReader( percentCompletePath ) )
							{
								string percent = sr.ReadToEnd();
								ProgressEvent.TriggerEvent(ProgressEventTypes.DownloadingUpdates, percent);
								// For SDK5, the first poll that reads 100 announces the move phase
								// and resets the displayed percentage to 0; any later poll that
								// reads 100 announces the removal phase once.
								if (percent.Trim() == "100") 
								{
									if (!bDefinitionsHaveDownloaded)
									{
										ProgressEvent.TriggerEvent(ProgressEventTypes.Step, PatchResources.GetString("EventText.MoveFilesForSDK5"));
										ProgressEvent.TriggerEvent(ProgressEventTypes.DownloadingUpdates, "0");
										bDefinitionsHaveDownloaded = true;
									}
									else if (!bNotified)
									{
										ProgressEvent.TriggerEvent(ProgressEventTypes.Step, PatchResources.GetString("EventText.RemoveFilesForSDK5"));
										bNotified = true;
									}
								}
							}
						}
					}
					catch (System.Exception e)
					{
						// A thread abort goes to the outer handler, which kills the updater.
						if (e is System.Threading.ThreadAbortException)
							throw e;
						
						// A missing or locked progress file is an IOException
						// (FileNotFoundException derives from it), so polling carries on unless
						// the process has already exited.
						if (e is System.IO.IOException)
						{
							if( p.HasExited )
								break;
							continue; // sometimes we get locking problems, we'll just keep trying
						}

						// Other read errors are logged and alerted, but polling continues.
						RollingLog.Log(e.ToString());
						FailedPatchAlert.GetInstance().AVUpdateFailed(updateDescription);
					}

					if( p.HasExited )
						break;
				}
			}
			catch( System.Exception e )	
			{
				if( e is System.Threading.ThreadAbortException )
				{
					try{	p.Kill();	}catch{}
					FailedPatchAlert.GetInstance().AVUpdateFailed(updateDescription);
					throw e;
				}
			}

			// Any non-zero exit code fails, except that exit codes 10 and 20 from the SDK8 updater
			// count as success.
			bool bFailed = p.ExitCode != 0;
			if (isSDK8)
			{
				if( p.ExitCode == 10 || p.ExitCode == 20 )
					bFailed = false;
			}

			if(bFailed)
			{

				// For example, SDK8 exit code 5 looks up "ExitCode.GetBases.5"; if the lookup
				// returns the key unchanged, the plain number is shown. The message also carries
				// the code in hex, so 37 appears as 25.
				string keyName = (isSDK8 ? "ExitCode.GetBases." : "ExitCode.UpdateVirusDefinitions.") + p.ExitCode.ToString();
				string exitCodeString = PatchResources.GetStringNoMessage( keyName );
				if( exitCodeString == keyName )
					exitCodeString = p.ExitCode.ToString();

				string messageString = isSDK8 ? PatchResources.GetString("Event.GetBasesReturnedErr") : PatchResources.GetString("Event.UpdateVirusDefinitionsReturnedErr");
				ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(messageString, exitCodeString, p.ExitCode.ToString("X")));

				// This branch returns before the failure alert, so a retryable code raises no
				// alert.
				if (isSDK8 && p.ExitCode == 37)
				{
					RollingLog.Log("The patch server may have be in the middle of updating files. We will try downloading again.");
					ProgressEvent.TriggerEvent(ProgressEventTypes.Status, PatchResources.GetString("AVDownload.TryDownloadAgain"));
					ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null ); 
					return DownloadStatus.Tryagain;
				}

				RollingLog.Log("Download failed with {0}. Returning failure...", p.ExitCode);
				FailedPatchAlert.GetInstance().AVUpdateFailed(updateDescription);
				ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null ); 
				return DownloadStatus.Failed;
			}

			ProgressEvent.TriggerEvent( ProgressEventTypes.SubStepEnd, null ); 
			return DownloadStatus.Succeeded;
			}
		}

		/// <summary>
		/// Builds the GetBases command line: a quoted /log path, /pilot when toPilot, the fixed
		/// /url switch, /type with the enum's integer value, and then the proxy switches.
		/// </summary>
		private DownloadStatus UpdateDefinitionsForSDK8(bool toPilot)
		{
			RollingLog.Log("Updating virus definitions for SDK8...");
			string strEvent = string.Format("{0}: {1}", PatchResources.GetString("Event.UpdatingVirusDefinitions.SDK8"), BaseTypeStr);

			ProgressEvent.TriggerEvent( ProgressEventTypes.Step, strEvent );
			RollingLog.Log(strEvent);

			string filepath = Path.Combine(DB.LDLogonPath, "Antivirus8\\GetBases.exe");
			
			string args = string.Format("\"/log={0}\" ", Path.Combine(DB.LDMainPath, "log\\GetBases.exe.log"));
			if (toPilot)
			{
				args += "/pilot ";
			}

			args += "/url=kaspersky ";
			args += string.Format("/type={0} ", Convert.ToInt32(_basesType));
			args += GetUpdateDefinitionsCommonArgs();
			// Trim removes the trailing space that each appended switch leaves.
			args = args.Trim();

			return RunDefinitionUpdater(filepath, args);
		}

		/// <summary>
		/// DB.LDMainPath is joined to the log name without a separator, so it must end in one.
		/// Tryagain is treated as success here, and only Failed stops before the two premade cab
		/// files are built; cab failures do not change the result.
		/// </summary>
		private bool UpdateDefinitionsForSDK5()
		{
			RollingLog.Log("Updating virus definitions for SDK5...");

			string strEvent = PatchResources.GetString("Event.UpdatingVirusDefinitions.SDK5");

			ProgressEvent.TriggerEvent( ProgressEventTypes.Step, strEvent );
			RollingLog.Log(strEvent);

			string filepath = Path.Combine(DB.LDLogonPath, "Antivirus8\\UpdateVirusDefinitions.exe");
		
			string args = string.Format("\"/log={0}{1}\" ", DB.LDMainPath, @"log\UpdateVirusDefinitions.exe.log");

			// The /url switch is sent only when a relative path was supplied.
			if (LDAVRelativePath != null && LDAVRelativePath.Length > 0)
			{
				string rpath = LDAVRelativePath;
				rpath = rpath.Replace("kvirus-8.0", "kvirus");
				args += string.Format("/url={0} ", rpath);
			}

			args += GetUpdateDefinitionsCommonArgs();
			args = args.Trim();

			if (DownloadStatus.Failed == RunDefinitionUpdater(filepath, args))
			{
				return false;
			}

			PremakeCabFile(Path.Combine(DB.LDLogonPath, @"Antivirus\bases"));
			PremakeCabFile(Path.Combine(DB.LDLogonPath, @"Antivirus"));
			
			return true;
		}

		//Do what we gotta gotta do take making for eventual creation of a cabfile
		private void PremakeCabFile(string fullpath) 
		{
			// Builds a cab from the folder's contents; a failure is reported but not returned to
			// the caller.
			string strEvent = string.Format(PatchResources.GetString("EventText.CreatingCabFile"), CyviVia.ManagementSuite.PatchBiz.CAB.CabifyFolderContents.GetCabFileName(fullpath));

			ProgressEvent.TriggerEvent(ProgressEventTypes.Step, strEvent);
			RollingLog.Log(strEvent);

			CAB.CabifyFolderContents makePremadeCab = new CyviVia.ManagementSuite.PatchBiz.CAB.CabifyFolderContents();
			bool bCreated = makePremadeCab.Go(fullpath);

			if (!bCreated)
			{
				ProgressEvent.TriggerEvent(ProgressEventTypes.Error, PatchResources.GetString("Event.Failed"));
			}
		}

		/// <summary>
		/// Returns true with nothing to do unless the first entry targets bases or pilot. Outside
		/// pilot mode, it updates bases with one retry on Tryagain. In pilot mode, it requires the
		/// test period unless ForceAVUpdates is set, may copy pilot into bases, and then updates
		/// pilot with one retry.
		/// </summary>
		private bool UpdateBasesForSDK8()
		{
			if (!UpdatingBases && !UpdatingPilot)
			{
				return true;
			}

			DownloadStatus status = DownloadStatus.Failed;
			if (!IsPilot)
			{
				status = UpdateDefinitionsForSDK8(false);
				if (DownloadStatus.Tryagain == status)
				{
					return DownloadStatus.Succeeded == UpdateDefinitionsForSDK8(false);
				}
				return DownloadStatus.Succeeded == status;
			}

			// MinimumPilotTestIntervalPassed is evaluated again on every read here, and each read
			// can check the folder time anew.
			if (!ForceAVUpdates && !MinimumPilotTestIntervalPassed)
			{
				return false;
			}

			// Example: with ForceAVUpdates set, a period not yet passed and ApproveNow selected,
			// pilot is copied into bases; with None selected instead, nothing is copied but pilot
			// is still updated.
			if ((MinimumPilotTestIntervalPassed && IsAutomaticallyApprovePilotAfterTestPeriod) ||
				(!MinimumPilotTestIntervalPassed && PilotDownloadTypeSelected == PilotDownloadType.ApproveNow))
			{
				CopyPilotToBases();
			}
			else
			{
				ProgressEvent.TriggerEvent( ProgressEventTypes.Step, PatchResources.GetString("Event.NotCopyingBasesToPilot") );
			}
			status = UpdateDefinitionsForSDK8(true);
			if (DownloadStatus.Tryagain == status)
			{
				return DownloadStatus.Succeeded == UpdateDefinitionsForSDK8(true);
			}
			return DownloadStatus.Succeeded == status;
		}

		private bool UpdateBasesForSDK5()
		{
			// When SDK5 updates are off, this returns true without running anything.
			if (UpdateSDK5)
			{
				RollingLog.Log("Updating virus definitions for SDK5...");
				if (!UpdateDefinitionsForSDK5())
				{
					return false;
				}
			}
			else
			{
				RollingLog.Log("Not updating virus definitions for SDK5.");
			}
			return true;
		}

		public bool ApplyUpdatesForSDK8(BasesType basesType)
		{
			// Must be set first, because BasesFolder, PilotFolder and the /type switch all derive
			// from it.
			_basesType = basesType;
			RollingLog.Log("------- Getting AV updates for SDK8: {0} -----------", BaseTypeStr);

			// Backup old bases
			if (NeedToBackupBases)
			{
				// The backup before the update keeps the current bases; the backup after it keeps
				// the new ones and is skipped when KavUpdateDate has not changed. The backup
				// results do not affect the return value.
				BackupBases();
			}

			if (!UpdateBasesForSDK8())
			{
				RollingLog.Log("ERROR: Failed to updates AV files for {0}", BaseTypeStr );
				return false;
			}

			// Backup old bases
			if (NeedToBackupBases)
			{
				BackupBases();
			}
			return true;
		}

		public bool ApplyUpdatesForSDK5()
		{
			// The result is that of UpdateBasesForSDK5.
			RollingLog.Log("------- Getting AV updates for SDK5 -----------");
			
			// Don't back up for sdk5	
			if (!UpdateBasesForSDK5())
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns the number of files swapped in, and 0 when nothing was out of date or a step
		/// failed. Temporary files are removed after a failed download or move-aside, and also
		/// before any exception is rethrown.
		/// </summary>
		public int DownloadFilesInUpdatesXml(string url)
		{
			RollingLog.Log("Downloading files in updates.xml");
			int filesRenamed = 0;
			try
			{
				// Must be set before DownloadUpdatedFiles, which reads it.
				_updatesSrcURL = url;

				ReplaceCorenameVariable();
				if (!DownloadUpdatedFiles())
				{
					RemoveTempFiles();
				}
				else
				{
					ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepStart, null);
					if (!GetOldFilesOutOfWay( true ))
					{
						RemoveTempFiles();
					}
					else
					{
						filesRenamed = RenameNewFiles();

						if (filesRenamed > 0)
						{
							// After a complete swap, the .old copies are no longer needed and are
							// deleted.
							GetOldFilesOutOfWay(false);
						}
					}
					ProgressEvent.TriggerEvent(ProgressEventTypes.SubStepEnd, null);
				}
			}
			catch (System.Exception e)
			{
				RemoveTempFiles();
				throw e;
			}


			// A count above zero sends the final summary step; otherwise the no-updates status is
			// sent.
			if (filesRenamed > 0)
				ProgressEvent.TriggerEvent( ProgressEventTypes.Step, String.Format( PatchResources.GetString("AgentUpdate.FinalStatusMsg"), filesRenamed ) );
			else
				ProgressEvent.TriggerEvent( ProgressEventTypes.Status, PatchResources.GetString("EventText.NoAgentUpdatesFound") );

			return filesRenamed;
		}
	}
}
