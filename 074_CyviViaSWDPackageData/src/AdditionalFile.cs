/*
 * Represents a file attached to a package and writes its link row to PACKAGE_FILES. Commit first
 * stores the path, hash and size through PackageFilesHash.Commit, puts the returned id in the link
 * row, then inserts or updates depending on whether the object already has a PACKAGE_FILES id.
 * Instances sort by FullPath and can be cloned.
 */
#region

using System;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

#endregion

namespace CyviVia.SWD.Package.Data
{
	public class AdditionalFile : IComparable, ICloneable
	{
		#region Constructors

		/// <summary>
		/// Starts with PackageFilesIdn -1, so the first Commit inserts a new row.
		/// </summary>
		public AdditionalFile (string path, int packageIdn)
		{
			_packageFilesIdn = -1;
			_packageIdn = packageIdn;
			_fullPath = path;
		}

		public AdditionalFile (string path, int packageFilesIdn, int packageIdn, int flags, string commandLine)
		{
			_packageFilesIdn = packageFilesIdn;
			_packageIdn = packageIdn;
			_fullPath = path;
			_commandLine = commandLine;
			_flags = flags;
		}

		#endregion

		#region AdditionalFileOptions enum

		/// <summary>
		///   Specifies how a file should be prepared in the filesystem
		/// </summary>
		public enum AdditionalFileOptions
		{
			PrereqExecute = 0x00001
		}

		#endregion

		#region Properties

		public int PackageFilesIdn
		{
			get { return _packageFilesIdn; }
			set { _packageFilesIdn = value; }
		}

		public int PackageIdn
		{
			get { return _packageIdn; }
			set { _packageIdn = value; }
		}

		public string FullPath
		{
			get { return _fullPath; }
			set { _fullPath = value; }
		}

		public string Hash
		{
			get { return _hash; }
			set { _hash = value; }
		}

		public int Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}

		public string CommandLine
		{
			get { return _commandLine; }
			set { _commandLine = value; }
		}

		#endregion

		#region Methods

		#region Commit

		public bool Commit (CyviViaDatabase database)
		{
			// The hash id must exist before the link row is written, since it fills
			// PACKAGE_FILES_HASH_IDN.
			int hashIdn = PackageFilesHash.Commit (this._fullPath, this.Hash, this.size, database);

			string[] keys = new string[] {
											 "PACKAGE_IDN",
											 "PACKAGE_FILES_HASH_IDN",
											 "FLAGS",
											 "COMMAND_LINE"
										 };
			object[] vals = new object[] {
											 _packageIdn,
											 hashIdn,
											 _flags,
											 _commandLine
										 };

			// -1 marks a file not yet stored; the id returned by ExecuteInsert replaces it, so a
			// second Commit updates that same row.
			if (-1 == _packageFilesIdn)
			{
				_packageFilesIdn = database.ExecuteInsert ("PACKAGE_FILES", keys, vals);
			}
			else
			{
				database.ExecuteUpdate ("PACKAGE_FILES", keys, vals, _packageFilesIdn);
			}
			// Always returns true; failures can surface only as exceptions.
			return true;
		}

		#endregion

		#region IComparable Members

		/// <summary>
		/// Uses String.CompareTo on FullPath, which is culture-sensitive; a string argument is
		/// compared directly as a path, and any other type throws.
		/// </summary>
		public int CompareTo (object obj)
		{
			if (obj is string)
				return (this.FullPath.CompareTo ((string) obj));
			else if (obj is AdditionalFile)
				return (this.FullPath.CompareTo (((AdditionalFile) obj).FullPath));

			throw new Exception ("Object type (" + obj.GetType ().ToString () + ") is not a supported type");
		}

		#endregion

		#region ICloneable Members

		public object Clone ()
		{
			return new AdditionalFile (_fullPath, _packageFilesIdn, _packageIdn, _flags, _commandLine);
		}

		#endregion

		#endregion

		#region Fields

		private int _packageFilesIdn = -1;
		private int _packageIdn = -1;
		private string _fullPath = "";
		protected string _hash = "";
		protected string _commandLine;
		protected int _flags;

		/// <summary>
		/// Passed to PackageFilesHash.Commit as it stands; null unless set.
		/// </summary>
		public long? size = null;

		#endregion
	}
}
