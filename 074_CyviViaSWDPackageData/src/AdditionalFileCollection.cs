/*
 * Holds the extra files of one package in a sorted list, loads them from the database and writes
 * changes back. Assigning a new path array keeps existing file objects for paths that are still
 * present and queues the stored ids of dropped files, which Commit deletes after saving the
 * remaining files. The prerequisite is kept as a path and command line on the collection; Load
 * fills them from the row whose flag bit 1 is set, and Commit moves that bit onto the matching
 * file before saving.
 */
using System;
using System.Collections;
using System.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.SWD.Package.Data
{
    /// <summary>
    /// this class serves two purposes:
    /// 1) update to a form that easily returns an array
    /// 2) backcompat for old tools such as the old pkgTree
    /// </summary>
    public class AdditionalFileCollection
    {
        /// <summary>
        /// Each Load, DeleteAll and Commit call takes a fresh database object from this provider
        /// and disposes it when done.
        /// </summary>
        private CyviVia.ManagementSuite.Data.DatabaseProvider _provider;

        public string ConnectionString
        {
            get
            {
                return _provider.ConnectionString;
            }
        }

        ArrayList _files = new ArrayList();
        // store this in the list so we can properly delete old idns for new revisions
        ArrayList _deletedPackageFileIdns = new ArrayList();

        public ArrayList PackageFiles
        {
            get
            {
                return _files;
            }
            set
            {
                _files = value;
            }
        }

        internal ArrayList DeletedFiles
        {
            get
            {
                return _deletedPackageFileIdns;
            }
        }
        
        private int _packageIdn = -1;
        public int PackageIdn
        {
            get
            {
                return _packageIdn;
            }
            set
            {
                _packageIdn = value;
            }
        }

        public string[] AdditionalFiles
        {
            get
            {
                // Returns an empty array rather than null, so callers can always iterate the
                // result.
                if (_files.Count == 0)
                {
                    return new string[0];
                }

                string[] files = new string[_files.Count];

                for (int i = 0; i < _files.Count; i++)
                {
                    files[i] = ((AdditionalFile)_files[i]).FullPath;
                }

                return files;
            }
            set
            {
                // make sure property has been set correctly
                if (value == null)
                {
                    // A null assignment is treated as an empty array, which drops every current
                    // file and queues its stored id for deletion.
                    value = new string[0];
                }

                // BinarySearch below needs the old list sorted, so it is sorted first.
                _files.Sort();
                
                // reconstruct arraylist
                ArrayList newFiles = new ArrayList(value.Length);

                foreach (string newFile in value)
                {
                    // Each path is looked up in the old list; a match moves the existing object,
                    // with its stored id, into the new list and removes it from the old one. If a
                    // path appears twice, the second lookup misses and a new file object is
                    // created for it.
                    int i = _files.BinarySearch(newFile);
                    if (i < 0)
                    {
                        newFiles.Add(new AdditionalFile(newFile, this.PackageIdn));
                    }
                    else
                    {
                        newFiles.Add(_files[i]);
                        _files.RemoveAt(i);
                    }
                }
                // delete all the files not caught in the the new array
                foreach (AdditionalFile file in _files)
                {
                    // An id of -1 is the value Commit gives every file of a new package, and such
                    // entries are not queued for deletion.
                    if (-1 != file.PackageFilesIdn)
                    {
                        this._deletedPackageFileIdns.Add(file.PackageFilesIdn);
                    }
                }

                // re assign new files
                _files = newFiles;

                // Sorted again so later assignments and Load keep working with an ordered list.
                _files.Sort();
            }
        }

        public AdditionalFileCollection(string connectionString, int packageIdn)
        {
            _provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(connectionString);
            this.PackageIdn = packageIdn;
        }

        /// <summary>
        /// Deep copy: each file and the deleted-id list are cloned, so changes to the copy do not
        /// touch the source collection.
        /// </summary>
        public AdditionalFileCollection(AdditionalFileCollection source)
        {
            _provider = new CyviVia.ManagementSuite.Data.DatabaseProvider(source.ConnectionString);
            foreach (AdditionalFile file in source.PackageFiles)
            {
                _files.Add(file.Clone());
            }

            this._deletedPackageFileIdns = source.DeletedFiles.Clone() as ArrayList;
            this.PrereqFullPath = source.PrereqFullPath;
            this.PrereqCommandLine = source.PrereqCommandLine;
        }

        /// <summary>
        /// Returns false on a null table or an exception; in the exception case the list is also
        /// left empty.
        /// </summary>
        public bool Load()
        {
            // load data from the database
            _files.Clear();
            try
            {
                using (CyviVia.ManagementSuite.Database.CyviViaDatabase db = this._provider.Database)
                {
                    DataTable dt = db.ExecuteDataTableP(SqlLibrary.Get(db, Sql.LoadAdditionalFiles),
                        _packageIdn);
                    if (dt == null)
                    {
                        return false;
                    }
                    // No rows is still a successful load, leaving an empty list.
                    if (dt.Rows.Count == 0)
                    {
                        return true;
                    }
                    _files.Capacity = dt.Rows.Count;
                    foreach (DataRow row in dt.Rows)
                    {
                        AdditionalFile file = new AdditionalFile(
                            CyviVia.ManagementSuite.Data.RowHelper.GetString(row, "FULL_PATH"),
                            CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "PACKAGE_FILES_IDN", 0),
                            CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "PACKAGE_IDN", 0),
                            CyviVia.ManagementSuite.Data.RowHelper.GetInt(row, "FLAGS", 0),
                            CyviVia.ManagementSuite.Data.RowHelper.GetString(row, "COMMAND_LINE"));
                        string hash = CyviVia.ManagementSuite.Data.RowHelper.GetString(row, "HASH");
                        int? fileSize = CyviVia.ManagementSuite.Data.RowHelper.GetIntNullable(row, "FILE_SIZE", null);
                        file.Hash = hash;
                        // The stored size is read as a nullable int and widened to a nullable
                        // long.
                        file.size = fileSize == null ? (long?)null : fileSize.Value;
                        _files.Add(file);

                        // Bit 1 of FLAGS marks the prerequisite; if several rows carry it, the
                        // last one read sets PrereqFullPath and PrereqCommandLine.
                        if (0 != (file.Flags & 1))
                        {
                            PrereqFullPath = file.FullPath;
                            PrereqCommandLine = file.CommandLine;
                        }
                    }
                    _files.Sort();
                    return true;
                }
            }
            catch (Exception e)
            {
                _files.Clear();
                RollingLog.Log("Exception: {0}\n", e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Removes every extra file of the given package directly in the database, without touching
        /// the in-memory list or the deletion queue.
        /// </summary>
        public void DeleteAll(int packageIdn)
        {
            using (CyviVia.ManagementSuite.Database.CyviViaDatabase db = this._provider.Database)
            {
                db.ExecuteNonQueryP(SqlLibrary.Get(db, Sql.DeleteAdditionalFiles), packageIdn);
            }
        }

        protected string _prereqFullPath = "";
        public string PrereqFullPath
        {
            get
            {
                return _prereqFullPath;
            }
            set
            {
                _prereqFullPath = value;
            }
        }

        protected string _commandLine = "";
        public string PrereqCommandLine
        {
            get
            {
                return this._commandLine;
            }
            set
            {
                _commandLine = value;
            }
        }

        /// <summary>
        /// Clears bit 1 and the command line from every flagged file, then sets both on each file
        /// whose path equals PrereqFullPath, ignoring case. For example, a file with flags 3
        /// becomes 2 and returns to 3 only if its path matches.
        /// </summary>
        protected void SetNewFileAsPreReq()
        {
            foreach (AdditionalFile file in _files)
            {
                // Clearing first ensures that changing the prerequisite path removes the mark from
                // the previous file.
                if (0 != (file.Flags & 1))
                {
                    file.Flags = file.Flags & (~1);
                    file.CommandLine = String.Empty;
                }
                if (String.Compare(file.FullPath, PrereqFullPath, true) == 0)
                {
                    file.CommandLine = PrereqCommandLine;
                    file.Flags |= 1;
                }
            }
        }

        /// <summary>
        /// Commit to the database
        /// </summary>
        /// <remarks>
        /// To finish a complete package change this needs
        /// to be called after the package has been updated 
        /// </remarks>
        public bool Commit(bool isNew)
        {
            using (CyviVia.ManagementSuite.Database.CyviViaDatabase db = this._provider.Database)
            {
                // commit new/changed
                if (_files != null)
                {
                    try
                    {
                        // Must run before the files are saved so that the flags and command lines
                        // written reflect the current prerequisite.
                        SetNewFileAsPreReq();
                        foreach (AdditionalFile file in _files)
                        {
                            file.PackageIdn = this.PackageIdn;
                            if (isNew)
                            {
                                // With isNew set, every file is given id -1 before its own Commit
                                // call, so existing ids are not carried over to the new package.
                                file.PackageFilesIdn = -1;
                            }
                            file.Commit(db);
                        }
                    }
                    catch (Exception e)
                    {
                        RollingLog.Log("Exception: {0}\n", e.ToString());
                        // A failure while saving files returns before any queued deletions run.
                        return false;
                    }
                }

                // commit deleted files
                try
                {
                    // Each queued id deletes one PACKAGE_FILES row through the same database
                    // object used for the saves.
                    foreach (int packageFilesIdn in this._deletedPackageFileIdns)
                    {
                        db.ExecuteDelete("PACKAGE_FILES", packageFilesIdn);
                    }
                    // The queue is emptied only after every delete succeeds; if one throws, the
                    // remaining ids stay queued for a later Commit.
                    _deletedPackageFileIdns.Clear();
                }
                catch (Exception e)
                {
                    RollingLog.Log("Exception: {0}\n", e.ToString());
                    return false;
                }
            }
            return true;
        }
    }
}
