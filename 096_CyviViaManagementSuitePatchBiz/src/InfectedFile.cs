/*
 * Stores, for each computer, the infected files reported for it, with one row per file in the
 * InfectedFiles table. The static Save replaces a computer's whole set: it deletes the existing
 * rows, then inserts each usable entry through the instance Save, which shares the same open
 * database. Rows are read back either one at a time by key through FindRow and Fill, or as a list
 * through GetInfectedFilesDataTable and GetInfectedFiles. An ID of -1 marks an object not yet
 * stored, and the instance Save uses it to choose between insert and update.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Security.Cryptography;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz.Antivirus;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class InfectedFile 
	{
		public string Path;

		public string Virus;

		public string Failure;

		/// <summary>
		/// ID and Computer_Idn are left out of XML, so an object deserialized from XML starts with
		/// both at -1 and needs Computer_Idn set before it can be saved.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int ID = -1;
		[System.Xml.Serialization.XmlIgnore]
		public int Computer_Idn = -1;

		public InfectedFile()
		{
			ID = -1;
		}

		public InfectedFile(int computer_idn, string path, string virus, string failure) : this()
		{
			Path = path;
			Virus = virus;
			Failure = failure;
			Computer_Idn = computer_idn;
		}

		/// <summary>
		/// Throws when Fill fails, so a row with a missing or non-numeric key aborts construction
		/// instead of yielding an object with ID -1.
		/// </summary>
		public InfectedFile(DataRow row) : this()
		{
			if(!Fill(row))
			{
				throw new Exception("InfectedFile constructor for DataRow cannot fill record for " + row);
			}	
		}
		
		/// <summary>
		/// If FindRow yields null, Fill returns false and this constructor throws.
		/// </summary>
		public InfectedFile(int id) : this()
		{
			DataRow row = FindRow(id);
			if(!Fill(row))
			{
				throw new Exception("InfectedFile constructor cannot fill record for id " + id);
			}	
		}

		public virtual bool Fill(DataRow row)
		{
			try
			{
				if (row == null)
					return false;
				// Convert.ToInt32 throws on DBNull or non-numeric keys; the catch below logs that
				// and returns false.
				ID = System.Convert.ToInt32(row["InfectedFiles_Idn"]);
				Computer_Idn = System.Convert.ToInt32(row["Computer_Idn"]);
				Path = GlobalBiz.GetOptionalRowStringValue(row,"Path");
				Virus = GlobalBiz.GetOptionalRowStringValue(row,"Virus");
				Failure = GlobalBiz.GetOptionalRowStringValue(row,"Failure");
				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("InfectedFile.Fill Exception: "+e.ToString());
				return false;
			}
		}	

		/// <summary>
		/// Entries with an empty or null Virus or Path are dropped silently and do not affect the
		/// result. The result is false only when an instance Save failed, and by then the old rows
		/// are already deleted.
		/// </summary>
		public static bool Save(int computerIdn, InfectedFile[] files)
		{
			bool success = true;
			using(CyviViaDatabase database = DB.GetFresh())
			{
				ArrayList parms = new ArrayList();
				OleDbParameter parm = new OleDbParameter("Computer_Idn",OleDbType.Integer);
				parm.Value = computerIdn;
				parms.Add(parm);
				database.ExecuteNonQueryP("delete from InfectedFiles where Computer_Idn = ?" , 30, parms.ToArray());	
				foreach(InfectedFile file in files)
				{
					if (file.Virus != null && file.Virus.Length>0 && file.Path != null && file.Path.Length>0)
					{
						// ID is reset to -1 to force an insert, because the delete above removed
						// any row the old ID pointed to.
						file.Computer_Idn = computerIdn;
						file.ID = -1;
						if(!file.Save(database))
							success = false;
					}
				}
			}
			return success;
		}
		public bool Save(CyviViaDatabase database)
		{
			// Normalizing changes the object's own fields: null becomes an empty string and text
			// is cut to its first 256 characters, so after a save the object holds what was
			// stored.
			if (Failure == null) Failure = "";
			if(Failure.Length>256)Failure = Failure.Substring(0,256);
			if (Path == null) Path = "";
			if (Path.Length > 256) Path = Path.Substring(0, 256);
			if (Virus == null) Virus = "";
			if (Virus.Length > 256) Virus = Virus.Substring(0, 256);

			try
			{	
				if (Computer_Idn <= 0)
				{
					RollingLog.Log("InfectedFile.Save: Computer_Idn not set.  Failing.");
					return false;
				}
				// With ID -1, the row is inserted and ID takes the key returned by ExecuteInsertP.
				// Any other ID updates that row in place and leaves its Computer_Idn unchanged.
				if (ID == -1) 
					ID = database.ExecuteInsertP("InfectedFiles",new string[]{
																					 "Computer_Idn",
																					 "Failure",
																					 "Path",
																					 "Virus"
																				 }, 
																				new object[]{ 
																					Computer_Idn,
																					Failure,
																					Path,
																					Virus
																				});
				else database.ExecuteNonQueryP(@"UPDATE InfectedFiles set 
											Failure = ?, Path = ?, Virus = ?
											WHERE InfectedFiles_Idn = ?",
					
												30,new object[]{
													Failure, 
													Path,
													Virus,
													ID
												});

				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("InfectedFile.Save {0} {1} failed: {2}" , Virus,Path,e.Message);
				return false;
			}
		}

		private DataRow FindRow(int infectedFiles_Idn)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				DataRow row = database.ExecuteRow(String.Format("SELECT * from InfectedFiles f WHERE f.InfectedFiles_Idn = {0}",infectedFiles_Idn));
				return row;
			}
		}

		public static DataTable GetInfectedFilesDataTable(int computer_idn)
		{
			
			using(CyviViaDatabase database = DB.GetFresh())
			{
				string sql = String.Format(@"SELECT * from InfectedFiles where Computer_Idn = {0}",computer_idn);
				DataTable table = database.ExecuteDataTable(sql);
				return table;
			}
		}

		/// <summary>
		/// A null table gives an empty list. A row that fails to fill makes the InfectedFile
		/// constructor throw, so the whole call fails rather than skipping that row.
		/// </summary>
		public static ArrayList GetInfectedFiles(int computer_idn)
		{
			ArrayList quarantinedFiles = new ArrayList();
			DataTable table = GetInfectedFilesDataTable(computer_idn);
			if (table == null)
				return quarantinedFiles;
			foreach(DataRow row in table.Rows)
			{
				InfectedFile infectedFile = new InfectedFile(row);
				quarantinedFiles.Add(infectedFile);
			}
			return quarantinedFiles;
		}
	}
}
