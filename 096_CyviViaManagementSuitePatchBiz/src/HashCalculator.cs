/*
 * Returns content hashes for single files and for wildcard folder listings under the
 * GlobalBiz.LDLogon root. GetHashForWildcard and GetHashForWildcardRecursive call
 * GetHashForSingleFile for each file. That method checks three layers in order: the in-memory
 * m_FileHashCache keyed by path, then a serialized DateAndHash in an LDHashDir folder beside the
 * file, then a fresh StreamHelper.CalculateHash. A stored hash in any layer counts only while its
 * recorded last-write time equals the file's current one. Whole wildcard result lists are also
 * cached in _results for two minutes, and the delete and move helpers keep hash files and cache
 * entries in step with their target files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using CyviVia.ManagementSuite.PatchBiz.XML;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class HashCalculator
	{
        /// <summary>
        /// Static map from a wildcard string to the HashCalculator holding that wildcard's last
        /// result list; the constructor is the only writer and replaces any earlier entry for the
        /// same key.
        /// </summary>
        private static Hashtable _results = new Hashtable();
		public List<NameAndHash> nameAndHashArray;
		public DateTime lastUpdated;

		/// <summary>
		/// Constructing an instance registers it in _results under the wildcard, so creating one is
		/// how a result list enters the two-minute cache; lastUpdated marks the start of that
		/// window.
		/// </summary>
		protected HashCalculator( string wildcard, List<NameAndHash> results )
		{
			this.nameAndHashArray = results;
			this.lastUpdated = System.DateTime.Now;
				
			lock(_results.SyncRoot)
			{
				_results[wildcard] = this;
			}
		}

        /// <summary>
        /// Per-file cache keyed by the exact path string GetHashForSingleFile works with; every
        /// read or change locks the dictionary itself.
        /// </summary>
        protected static Dictionary<string, DateAndHash> m_FileHashCache = new Dictionary<string, DateAndHash>();

        /// <summary>
        /// Maps a file path to its hash file by inserting an LDHashDir folder before the file name
        /// and appending .hash.xml, e.g. \\srv\share\a\x.exe gives
        /// \\srv\share\a\LDHashDir\x.exe.hash.xml. The slice from the last backslash or slash keeps
        /// that separator, so folder and name join with exactly one. LDHashDir is created if absent,
        /// even when the path is only being looked up.
        /// </summary>
        protected static string GetPathForHashFileFromFilePath(string strUNCPath)
        {
            string strHashFile = "";
            int lastSlash = strUNCPath.LastIndexOfAny(new char[] { '\\', '/' });
            strHashFile = strUNCPath.Substring(0, lastSlash + 1) + "LDHashDir" + strUNCPath.Substring(lastSlash) + ".hash.xml";

            //Make sure we have the correct directories for the location
            string strDir = Path.GetDirectoryName(strHashFile);
            if (!Directory.Exists(strDir))
                Directory.CreateDirectory(strDir);

            return strHashFile;
        }

        //Deletes the hash file and cachec info associated. Doesn't touch the target file.
        private static void DeleteHashInfoForFile(string file)
        {
            string hashFile = GetPathForHashFileFromFilePath(file);
            if (File.Exists(hashFile))
                File.Delete(hashFile);

            lock (m_FileHashCache)//Clear cache for this file
            {
                if (m_FileHashCache.ContainsKey(file))
                    m_FileHashCache.Remove(file);
            }
        }

        /// <summary>
        /// The target is deleted first and its hash data afterwards, and hash data is removed only
        /// when the target existed. Any exception from the check, the delete or the hash cleanup is
        /// reported as a progress error rather than thrown.
        /// </summary>
        public static void DeleteFileAndHashInfo(string file)
        {
            try
            {
                if (File.Exists(file))
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.PrgressBar, String.Format(PatchResources.GetString("EventText.DeletingPatch"), file));
                    File.Delete(file);
                    DeleteHashInfoForFile(file);
                }
            }
            catch
            {
                ProgressEvent.TriggerEvent(ProgressEventTypes.Error, String.Format(PatchResources.GetString("Progress.FailedToDelete"), file));
            }
        }

		/// <summary>
		/// This calculates the check for a specific file.  The file may be located on a remote machine and full UNC path needed to perform the calcualation. Do NOT pregix past "PatchData\"
		/// </summary>
		public static string GetHashForSingleFile( string strFileName )
		{
            // A path that neither starts with a backslash or slash nor has a character at index 1
            // that is a colon is treated as relative and prefixed with GlobalBiz.LDLogon by plain
            // concatenation, so the cache key and the hash-file location both use the prefixed
            // form.
            string strUNCPath = strFileName;
            //If UNC path has been specified.  This usually means that it's on another core.
            if (!strUNCPath.StartsWith(@"\") && !strUNCPath.StartsWith("/") && strUNCPath[1] != ':')
                strUNCPath = GlobalBiz.LDLogon + strFileName;

            string strFileCheckSum = "";
            string strHashFile = GetPathForHashFileFromFilePath(strUNCPath);

            //double-check jic.
            if (!File.Exists(strUNCPath))
            {
                // For a missing file whose lower-cased name ends with vulscan.dll and is longer
                // than those 11 characters, enuvulscan.dll from the same folder is copied into the
                // missing path and the copy is then hashed; if the copy fails, an empty string is
                // returned.
                string strTestFile = Path.GetFileName(strUNCPath).ToLower();
                if (strTestFile.EndsWith("vulscan.dll") && (strTestFile.Length > 11))
                {
                    //Missing vulscan.dll, we'll rename already existing enuvulscan.dll back into existence.
                    try
                    {
                        string strPath = Path.GetDirectoryName(strUNCPath);
                        File.Copy(Path.Combine(strPath, "enuvulscan.dll"), strUNCPath);
                    }
                    catch (Exception ex)
                    {
                        RollingLog.Log(ex.ToString());
                        return "";
                    }
                }
                else
                {
                    // An empty return is how callers learn the file is absent; GetHashForWildcard
                    // skips such entries.
                    RollingLog.Log("Client requested hash for nonexistent file: {0}", strUNCPath);
                    return "";
                }
            }

            bool bNeedRecalculateHash = false;
            bool bNeedUpdateCache = false;
            // The last-write time is the freshness key for both the memory cache and the hash
            // file: a stored hash is reused only when its LastChanged equals this value exactly.
            DateTime dtLastChanged = File.GetLastWriteTime(strUNCPath);
            // A stale entry is removed here and re-added once the hash is known. The lock is not
            // held while the file is read and hashed, so two threads can compute the same hash and
            // the last one to store it wins.
            lock (m_FileHashCache)
            {
                if (m_FileHashCache.ContainsKey(strUNCPath))
                {
                    if (((DateAndHash)m_FileHashCache[strUNCPath]).LastChanged.CompareTo(dtLastChanged) == 0)
                        return ((DateAndHash)m_FileHashCache[strUNCPath]).Hash; //If we find it in the cache, we're all set.
                    else
                    {
                        bNeedUpdateCache = true;
                        m_FileHashCache.Remove(strUNCPath);
                    }
                }
                else
                    bNeedUpdateCache = true;                
            }

            bool bNeedWriteHashFile = false;
            DateAndHash retObj = new DateAndHash();
            // Recalculation is assumed until a hash file with a matching timestamp proves
            // otherwise; a hash file that fails to deserialize is logged and treated as missing.
            bNeedRecalculateHash = true;
            if (File.Exists(strHashFile))
            {
                //If file exists, then it's either a dll or executeable with a '.hash.dat' now... Instead '.hash.xml'
                try
                {
                    retObj = (DateAndHash)GlobalBiz.DeserializeObjectFromFile(strHashFile, typeof(DateAndHash));
                    if (retObj.LastChanged.CompareTo(dtLastChanged) == 0)
                    {
                        strFileCheckSum = retObj.Hash;
                        bNeedRecalculateHash = false;
                    }
                }
                catch (Exception ex)//Invalid .hash.dat file.
                {
                    RollingLog.Log(ex.ToString());
                }
            }

            //Need to calculate now
            if (bNeedRecalculateHash)
            {
                strFileCheckSum = StreamHelper.CalculateHash(strUNCPath);
                RollingLog.Log("Recalculating hash for file: {0}, hash: {1}", strUNCPath, strFileCheckSum);
                bNeedWriteHashFile = true;
            }
            
            // The hash file is rewritten only after a fresh calculation, and it stores the
            // timestamp read before hashing.
            if (bNeedWriteHashFile)
                GlobalBiz.SerializeObjectToFile(new DateAndHash(){Hash = strFileCheckSum, LastChanged = dtLastChanged}, strHashFile);

            // Every path that reaches this point has set bNeedUpdateCache, because a cache hit
            // returned early.
            if (bNeedUpdateCache)
            {
                DateAndHash dah = new DateAndHash();
                lock (m_FileHashCache)
                {
                    dah.Hash = strFileCheckSum;
                    dah.LastChanged = dtLastChanged;
                    m_FileHashCache[strUNCPath] = dah;
                }
            }

            return strFileCheckSum;
		}

        /// <summary>
        /// Splits the wildcard into a folder and a pattern, e.g. defs\*.* gives defs and *.*. It
        /// then hashes the pattern in that folder under GlobalBiz.LDLogon and in every subfolder
        /// GetDirectories returns. Each filename is prefixed with its subfolder's path relative to
        /// the root, so root files keep bare names and a file in the subfolder sub comes back as
        /// \sub\x.dat.
        /// </summary>
        public static List<NameAndHash> GetHashForWildcardRecursive(string wildcard)
        {
            string dir = Path.GetDirectoryName(wildcard);
            string srvpath = Path.Combine(GlobalBiz.LDLogon, dir);
            string dirWild = Path.GetFileName(wildcard);

            List<string> dirs = GetDirectories(srvpath);//Recursively find all subdirectories off the root.
            dirs.Insert(0, srvpath);

            List<NameAndHash> results = new List<NameAndHash>();
            foreach (string strDir in dirs)
            {
                string strRelativePath = "";
                if (strDir.Length > srvpath.Length)
                    strRelativePath = strDir.Substring(srvpath.Length);

                // Each level goes through GetHashForWildcard with a full path, so every folder
                // gets its own two-minute cache entry and its own old-hash cleanup.
                List<NameAndHash> retArr = GetHashForWildcard(Path.Combine(strDir, dirWild));//Get only the wildcard ones for this level.
                for (int x = 0; x < retArr.Count; x++)
                {
                    NameAndHash nh = (NameAndHash)retArr[x];
                    nh.filename = Path.Combine(strRelativePath, nh.filename);
                    results.Add(nh);
                }
            }

            return results;
        }

        //Get a list of directories off the root.
        private static List<string> GetDirectories(string rootPath)
        {
            List<string> results = new List<string>();
            string[] dirs = Directory.GetDirectories(rootPath);
            foreach (string strDir in dirs)
            {
                string strFileName = Path.GetFileName(strDir).ToLower();
                if (strFileName != "cab" && strFileName != "backups" && strFileName != "ldhashdir")
                {
                    results.Add(strDir);
                    results.AddRange(GetDirectories(strDir));
                }
            }

            return results;
        }

        /// <summary>
        /// Deletes hash files in fullpath\LDHashDir whose names match none of the given file names
        /// plus .hash.xml. Matching uses file names only, so the files are expected to come from
        /// fullpath. A failed delete is logged and the loop goes on.
        /// </summary>
        public static void RemoveOldHashfiles(string[] files, string fullpath)
        {
            //Blank out info of any hash files that we don't have files for
            string hashDir = fullpath + "\\LDHashDir";
            if (!Directory.Exists(hashDir))
            {
                return;
            }

            string[] hashFiles = Directory.GetFiles(hashDir, "*.hash.xml");
            // Only the keys matter: they start as every existing hash file name and are whittled
            // down to those with no matching file.
            Dictionary<string, int> oldHashFiles = new Dictionary<string, int>();
            foreach (string hashPath in hashFiles)
            {
                oldHashFiles[Path.GetFileName(hashPath)] = 0;
            }

            foreach (string file in files)
            {
                string hashFile = Path.GetFileName(file) + ".hash.xml";
                int test;
                if (oldHashFiles.TryGetValue(hashFile, out test))
                {
                    oldHashFiles.Remove(hashFile);
                }
            }

            foreach (KeyValuePair<string, int> hashFileInfo in oldHashFiles)
            {
                string curHashPath = fullpath + "\\LDHashDir\\" + hashFileInfo.Key;
                try
                {
                    File.Delete(curHashPath);
                }
                catch (Exception e)
                {
                    RollingLog.Log("RemoveOldHashfiles Error: Failed to delete file {0}: {1}", curHashPath, e.Message);
                }
            }
        }
		/// <summary>
		/// Get the checksums for a public folder. 
		/// </summary>
		/// <param name="wildcard">Any wildcard; *.* is common. Do NOT prefix with "PatchData\". It's added automatically</param>
		public static List<NameAndHash> GetHashForWildcard(string wildcard)
		{	
			//Lookup in cache
			lock(_results.SyncRoot)
			{
				// A cached list younger than two minutes is returned as it is, without checking
				// the files; an older entry falls through and is replaced by the constructor
				// below.
				HashCalculator cs = (HashCalculator)_results[wildcard];
				if (cs != null)
				{
					if (System.DateTime.Now - cs.lastUpdated < new System.TimeSpan(0, 2,0))
					{
						return(cs.nameAndHashArray);
					}
				}
			}

            string strWildcard = Path.GetFileName(wildcard);
			string path = Path.GetDirectoryName(wildcard);

            // Unlike GetHashForSingleFile, the relative-path test here uses IndexOf(':') != 1, and
            // the root is joined with Path.Combine.
            string strUNCPath = path;
            //If UNC path has been specified.  This usually means that it's on another core.
            if (!strUNCPath.StartsWith(@"\") && strUNCPath.IndexOf(':') != 1)
                strUNCPath = Path.Combine(GlobalBiz.LDLogon, path);

            //If we have cab in the folder, then first deflate the cab so the files reside in there.
            string strCabFile = CAB.CabifyFolderContents.GetCabFileName(strUNCPath);
            // The comparison with the folder's cab file name is exact and case-sensitive, and Go
            // receives the parent of strUNCPath rather than strUNCPath itself.
            if (strWildcard.CompareTo(strCabFile) == 0)
            {
                CAB.CabifyFolderContents cfc = new CAB.CabifyFolderContents();
                cfc.Go(Path.GetDirectoryName(strUNCPath));
            }

            string[] files = Directory.GetFiles(strUNCPath, strWildcard);
			if (files == null)
				return null;

            // Old hash files are cleaned up only for the literal *.* pattern.
            if (strWildcard.CompareTo("*.*") == 0)//These are essentially the full list of files in the directory.
                RemoveOldHashfiles(files, strUNCPath);

            //Grab all the hashes for this path.
			List<NameAndHash> results = new List<NameAndHash>();
			foreach(string file in files)
			{
				string extension = Path.GetExtension(file).ToLower();
				bool bSkipExtension = false;
				foreach(string skipMe in Antivirus.ZipBuilder.extensionsToSkip)
				{
					if (extension == skipMe)
						bSkipExtension = true;
				}
				if (bSkipExtension)
					continue;

				// File names are compared lower-cased, so these skips ignore case.
				string filename = Path.GetFileName(file).ToLower();
				if (filename == "sfdb.dat")//Digital fingerprint database sync file.  This gets updated as we latent download new fingerprints.
					continue;

                if (filename.EndsWith("percentcomplete.txt"))//Local subscription status file
                    continue;

				NameAndHash nh = new NameAndHash();
				nh.filename = Path.GetFileName(file);//"filename" is used in RespStatus.cs for sorting in pcpass2 for the satellite.
				// Passes path rather than strUNCPath, so GetHashForSingleFile applies its own
				// relative-path rule to decide the root prefix and the cache key.
				nh.hash = GetHashForSingleFile(Path.Combine(path, Path.GetFileName(file)));
				if (string.IsNullOrEmpty(nh.hash))
				{
					RollingLog.Log("File <{0}> is no longer present when calculating hashes.  Skipping", nh.filename);
					continue;
				}

				results.Add( nh );
			}
			
			//Create a new entry in the cache
			HashCalculator cs2 = new HashCalculator( wildcard, results );
			return(cs2.nameAndHashArray);
		}

		/// <summary>
		/// Moves the file over any existing dest, then moves the source's hash file over dest's
		/// hash file so the stored hash and timestamp follow the file. Last, it drops the source's
		/// cache entry; the source hash file has already moved by then if it existed. dest's own
		/// cache entry is left in place and is rechecked by timestamp on its next lookup.
		/// </summary>
		internal static void MoveFileAndHashInfo(string fullPath, string dest)
		{
			if (File.Exists(dest))
				File.Delete(dest);
			File.Move(fullPath, dest);

			string destHash = GetPathForHashFileFromFilePath(dest);
            string fromHash = GetPathForHashFileFromFilePath(fullPath);
            if (File.Exists(destHash))
				File.Delete(destHash);
            if (File.Exists(fromHash))
                File.Move(fromHash, destHash);

			DeleteHashInfoForFile(fullPath);
		}

		/// <summary>
		/// Empties only the per-file cache; wildcard lists held in _results stay until their two
		/// minutes run out.
		/// </summary>
		internal static void ClearInMemoryCache()
		{
			lock(m_FileHashCache)
			{
				m_FileHashCache.Clear();
			}
		}
	}
}
