/*
 * Persists a file replication source path record, keeps its password encrypted in the Credentials
 * column, and maintains the FileReplJob rows that link the path to preferred servers. Loading from
 * the database only flags the password as stale, and the first read of Password then decrypts
 * Credentials. Serialization goes the other way: assigning the serialized password decrypts it and
 * at once re-encrypts it into Credentials through ToCredentials. SaveIfChanged wraps Save with an
 * Exportable guid built from the source path, so that an import does not create duplicates.
 * SavePreferredServerAssociations compares the requested server ids with the existing FileReplJob
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml.Serialization;

using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class FileReplSourcePath : DBSaveable
	{
		[EColumn] public string Name;
		[EColumn] public string SourcePath;
		[EColumn] public string Username;
		[EColumn] public string Credentials;
		[EColumn] public string Description;
		[EColumn] public int? Mirroring;
		[EColumn, XmlIgnore] public int? SourcePathAgentId;

		/// <summary>
		/// Mapped to the t.Address column of the TCP join used by GetAll and
		/// GetAllForPreferredServer, so it is filled by those queries.
		/// </summary>
		[EColumn("t.Address", true)]
		public string SourceAgentIPAddress;
		[EColumn("t.HostName", true)]
		public string SourceAgentHostName;
		#region Encrypted password
		/// <summary>
		/// Set by OnLoadFromDB so that Password decrypts Credentials on its first read. It is
		/// cleared once FromCredentials has run or a serialized password has been assigned.
		/// </summary>
		private bool mustCallFromCredentials;
		private string _password;

		/// <summary>
		/// For serializing the encrypted password.
		/// </summary>
		[XmlElement("Password")]
		public string __PasswordForSerializing
		{
			// Re-encrypts the plain password for XML output. Reading Password here can itself
			// trigger the lazy decryption from Credentials.
			get { return Encrypterizer.EncryptString(this.Password); }
			set
			{
				// Any failure to decrypt or re-secure the value leaves an empty password, so
				// deserialization does not fail.
				try
				{
					this.Password = Encrypterizer.DecryptString(value);
					// Clearing the flag keeps a later Password read from deriving the value again
					// from Credentials.
					this.mustCallFromCredentials = false;
					ToCredentials();
				}
				catch
				{
					this.Password = "";
				}
			}
		}

		[XmlIgnore]
		public string Password
		{
			get
			{
				if (mustCallFromCredentials)
				{
					FromCredentials();
				}

				return _password;
			}
			set { this._password = value; }
		}
		#endregion
		private int _id;

		[XmlIgnore()]
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		[XmlIgnore()]
		public string IDColumnName
		{
			get { return "FileReplSourcePath_Idn"; }
		}

		public void OnLoadFromDB(RowHelper rh, DBLoadSaveLevel whatToLoad)
		{
			// Only marks the password for lazy decryption; Credentials is not touched until
			// Password is first read.
			this.mustCallFromCredentials = true;
		}

		/// <summary>
		/// This method must be used when imorting one file repl source path into
		/// another database to prevent duplicting this record. Checks both the
		/// import id and the source path to see if this record has already
		/// been imported or that this source path already exist withing the database.
		/// May return 0 if the operation fails.
		/// </summary>
		/// <returns></returns>
		public int SaveIfChanged()
		{
			// check the guid
			CyviVia.ManagementSuite.Data.Exportable export = new Exportable();
			// The guid is keyed on the source path, so the same path imported twice maps to one
			// record. For example, both imports of \\srv\share use the guid
			// SourcePath:\\srv\share.
			export.Guid = "SourcePath:" + this.SourcePath;
			if (export.AlreadySavedOrExported(false))
			{
				// Already exported to database
				this.ID = export.ID;
				return this.ID;
			}

			// A record without an id may still match an existing row by SourcePath. Taking over
			// that id makes the following Save target that row.
			if (this.ID <= 0)
			{
				// Need to find out if this source path exists already.
				// might have come from a diff database.
				FileReplSourcePath sp = FileReplSourcePath.Get(this.SourcePath);
				if (sp != null)
				{
					this.ID = sp.ID;
				}
			}

			// Records the saved id against the guid, so later calls take the early return above.
			export.ID = this.Save();
			export.AlreadySavedOrExported(true);

			return this.ID;
		}

		/// <summary>
		/// Returns the id of the newly created file replication source path.
		/// </summary>
		/// <returns></returns>
		public int Save()
		{
			int ret = DB.Save(this);
			return ret;
		}

		/// <summary>
		/// static interface called by the TableHelper base class
		/// </summary>
		/// <returns>the name of the correct table</returns>
		public string TableName
		{
			get { return "FileReplSourcePath"; }
		}

		/// <summary>
		/// returns all of the servers associated with this source path.
		/// </summary>
		/// <returns></returns>
		public Dictionary<int, bool> GetAssociatedPreferredServerIDs()
		{
			// Used as a set: every value is true, and duplicate job rows collapse to one key.
			Dictionary<int, bool> dict = new Dictionary<int, bool>();

			string query = "Select PreferredServer_Idn from FileReplJob where FileReplSourcePath_Idn = ?";
			DataTable dt = DB.db.ExecuteDataTableP(query, false, this.ID);
			foreach (DataRow dr in dt.Rows)
			{
				dict[RowHelper.GetInt(dr, "PreferredServer_Idn", 0)] = true;
			}

			return dict;
		}

		/// <summary>
		/// returns all of the servers associated with this source path.
		/// </summary>
		/// <returns></returns>
		public List<string> GetAssociatedPreferredServerNames()
		{
			List<string> list = new List<string>();

			// DISTINCT and the subquery list a server that is linked by several job rows only
			// once, sorted by name.
			string query = @"Select distinct ServerName from PreferredServer where PreferredServer_Idn in 
							(select PreferredServer_Idn from FileReplJob where FileReplSourcePath_Idn = ?) ORDER BY ServerName";
			DataTable dt = DB.db.ExecuteDataTableP(query, false, this.ID);
			foreach (DataRow dr in dt.Rows)
			{
				list.Add(RowHelper.GetString(dr, "ServerName"));
			}

			return list;
		}

		/// <summary>
		/// This replaces the preferred servers associated with this source path.
		/// <param name="serverIDs">list of the new set of valid server ids to be associated with this source path.</param>
		/// </summary>
		public bool SavePreferredServerAssociations(List<int> serverIDs)
		{
			// A null or empty list removes every association and still reports success.
			if (serverIDs == null || serverIDs.Count == 0)
			{
				DeletePreferredServerAssociations();
				return true;
			}

			string query = "Select PreferredServer_Idn from FileReplJob where FileReplSourcePath_Idn = ?";
			DataTable dt = DB.db.ExecuteDataTableP(query, false, this.ID);
			// Keys are the currently linked server ids. Matches are removed from this set while
			// the new ids are walked.
			Dictionary<int, bool> currRelationships = new Dictionary<int,bool>();
			if (dt.Rows != null)
			{
				foreach (DataRow dr in dt.Rows)
				{
					currRelationships[RowHelper.GetInt(dr, "PreferredServer_Idn", 0)] = true;
				}
			}

			// for each of the new set of idns
			foreach (int newID in serverIDs)
			{
				// determine if we have already saved this preferredServer
				if (!currRelationships.ContainsKey(newID))
				{
					// doesn't exist so insert
					query = "Insert into FileReplJob (FileReplSourcePath_Idn, PreferredServer_Idn) VALUES(?,?)";
					DB.db.ExecuteNonQueryP(query, -1, this.ID, newID);
				}
				else
				{
					// it does already exist so remove it from the list
					// allowing us to determine what wasn't included in the new set
					currRelationships.Remove(newID);
				}
			}

			// now any additional elements remaining need to be removed
			foreach (int oldID in currRelationships.Keys)
			{
				// What is left in currRelationships is exactly the set of servers linked before
				// but not requested now. For example, current {1,2,3} with new [2,4] inserts 4 and
				// deletes 1 and 3.
				query = "Delete FileReplJob Where FileReplSourcePath_Idn = ? AND PreferredServer_Idn = ?";
				DB.db.ExecuteNonQueryP(query, -1, this.ID, oldID);
			}

			// Always true; database errors surface as exceptions, not as a false result.
			return true;
		}

		/// <summary>
		/// returns the Fileserver replication information given the idn.
		/// </summary>
		/// <param name="idn">id of the file replication source path to retrieve.</param>
		/// <returns>
		/// The FileRepl object or null if no object is found with the matching idn.
		/// </returns>
		public static FileReplSourcePath Get(int idn)
		{
			return DB.LoadWithID<FileReplSourcePath>(DBLoadSaveLevel.Properties, idn);
		}

		public static FileReplSourcePath Get(string sourcePath)
		{
			// Looks up by exact SourcePath value. SaveIfChanged relies on this to match paths that
			// come from another database.
			return DB.LoadWithColumnValue<FileReplSourcePath>(DBLoadSaveLevel.Properties, "SourcePath", sourcePath);
		}

		public static List<DBSaveable> GetAll()
		{
			// The LEFT OUTER joins keep paths whose agent has no TCP row, and these get null
			// SourceAgentIPAddress and SourceAgentHostName.
			string query = "SELECT f.*, t.Address, t.HostName FROM FileReplSourcePath f LEFT OUTER JOIN TCP t ON f.SourcePathAgentId = t.Computer_Idn LEFT OUTER JOIN Computer c ON f.SourcePathAgentId = c.Computer_Idn ORDER BY NAME";
			List<DBSaveable> paths = DB.Load(query, DBLoadSaveLevel.Properties, typeof(FileReplSourcePath), new object[] { });
			return paths;
		}

		public static List<FileReplSourcePath> GetAllForPreferredServer(int idn)
		{
			// Same join shape as GetAll, limited to paths linked to the given preferred server
			// through FileReplJob.
			string query = @"SELECT f.*, t.Address, t.HostName FROM FileReplSourcePath f LEFT OUTER JOIN TCP t ON f.SourcePathAgentId = t.Computer_Idn LEFT OUTER JOIN Computer c ON f.SourcePathAgentId = c.Computer_Idn WHERE f.FileReplSourcePath_Idn in (Select FileReplSourcePath_Idn from FileReplJob where PreferredServer_Idn = ?) ORDER BY NAME";

			List<DBSaveable> dbs = DB.Load(query, DBLoadSaveLevel.Properties, typeof(FileReplSourcePath), new object[] { idn });
			List<FileReplSourcePath> paths = new List<FileReplSourcePath>();

			// The cast in foreach relies on DB.Load having created FileReplSourcePath instances
			// from the type passed in.
			foreach (FileReplSourcePath path in dbs)
			{
				paths.Add(path);
			}

			return paths;
		}

		protected void FromCredentials()
		{
			// Clears the flag and the password first, so every early return below leaves an empty
			// password and no further decryption attempt.
			mustCallFromCredentials = false;
			_password = "";
			string[] usernames;
			string[] domains;
			string[] passwords;

			try
			{
				// test for special case where we have nothing,
				// this is going to saftey encrypted but not
				// worth the ICE...
				if (string.IsNullOrEmpty(Credentials))
				{
					return;
				}

				// Credentials decrypts into parallel domain, user and password arrays. A failed
				// decryption keeps the empty password.
				if (!PSCredentials.Decrypt(Credentials, out domains, out usernames, out passwords))
				{
					return;
				}
			}
			catch (Exception e)
			{
				RollingLog.Log(e.ToString());
				return;
			}

			if (domains.Length <= 0)
			{
				return;
			}

			// Only the first password entry is used, which matches the single-entry arrays written
			// by ToCredentials.
			_password = passwords[0];
		}

		public void ToCredentials()
		{
			// Domain and user are stored empty; only the password is kept in Credentials.
			string[] usernames = new string[] { "" };
			string[] domains = new string[] { "" };
			string[] passwords = new string[] { _password };

			// Cleared first, so an empty password leaves Credentials null, and a failed encryption
			// does not keep the previous value.
			Credentials = null;

			if (string.IsNullOrEmpty(_password))
			{
				return;
			}

			string encrypt = PSCredentials.Encrypt(domains, usernames, passwords);
			if (string.IsNullOrEmpty(encrypt))
			{
				throw new Exception("Failed to secure credentials");
			}

			Credentials = encrypt;
		}

		/// <summary>
		/// Removes all associations between this source path and the
		/// preferred servers in system.
		/// </summary>
		public void DeletePreferredServerAssociations()
		{
			string query = "Delete FileReplJob where FileReplSourcePath_Idn = ?";
			DB.db.ExecuteNonQueryP(query, -1, this.ID);
		}

		public void Delete()
		{
			// Link rows are removed before the record itself, so no FileReplJob row is left
			// pointing at the deleted path.
			this.DeletePreferredServerAssociations();

			DB.Delete(this);
		}

		public bool Rename(string text)
		{
			// Refuses unsaved records so that a rename never inserts a new row. Success means Save
			// returned a positive id.
			if (ID <= 0)
				return false;
			Name = text;
			return Save() > 0;
		}
	}
}
