/*
 * Stores, for each computer, the files it has quarantined, with one row per file in the
 * QuarantinedFiles table. Each row holds a status, the detected virus, the original location, the
 * stored file name and the quarantine date. The static Save replaces a computer's whole set by
 * deleting its rows and inserting each usable entry through the instance Save. The instance Save
 * normalizes the text fields, derives QuarantineDate from DateAsCTime, and then inserts or updates
 * depending on whether ID is -1. Records are read back singly through FindRow and Fill, or as a
 * list through GetQuarantinedFiles. StatusAsString turns the status into localized text.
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
	public class QuarantinedFile 
	{
		public string Filename;

		/// <summary>
		/// Status is stored as a number and Fill casts that number back, so the member order
		/// (Riskware 0 through AdminAdd 6) is part of the stored format. Reordering the members
		/// would change the meaning of existing rows.
		/// </summary>
		public enum QFileStatus{Riskware, Infected, Suspicious, Clean, UserAdd, Unknown, AdminAdd};

		public string StatusAsString
		{
			get { return GetStatusAsString(Status); }
		}
		/// <summary>
		/// Fill casts any stored integer without checking it, so a value outside 0 to 6 becomes an
		/// unnamed status and reaches the default branch.
		/// </summary>
		internal static string GetStatusAsString(QFileStatus status)
		{
			switch(status)
			{
				case QFileStatus.Riskware:
					return PatchResources.GetString("QFileStatus.Riskware");
				case QFileStatus.Infected:
					return PatchResources.GetString("QFileStatus.Infected");
				case QFileStatus.Suspicious:
					return PatchResources.GetString("QFileStatus.Suspicious");
				case QFileStatus.Clean:
					return PatchResources.GetString("QFileStatus.Clean");
				case QFileStatus.UserAdd:
					return PatchResources.GetString("QFileStatus.UserAdd");
				case QFileStatus.AdminAdd:
					return PatchResources.GetString("QFileStatus.AdminAdd");
				case QFileStatus.Unknown: 
					return PatchResources.GetString("QFileStatus.Unknown");
				default:
					return PatchResources.GetString("");
			}
		}

		public string Virus;

		public string OriginalLocation;

		public string GUIDFilename;

		/// <summary>
		/// These three fields are not written to XML; in serialized form the date travels only as
		/// DateAsCTime.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public int ID = -1;
		[System.Xml.Serialization.XmlIgnore]
		public int Computer_Idn = -1;
		[System.Xml.Serialization.XmlIgnore]
		public DateTime QuarantineDate;

		/// <summary>
		/// Seconds since 1970-01-01, converted by CTimeToDate when saving. Zero or a negative
		/// number means no date.
		/// </summary>
		public long DateAsCTime;

		public QFileStatus Status = QFileStatus.Unknown;
		
		public QuarantinedFile()
		{
			ID = -1;
		}

		public QuarantinedFile(int computer_idn, string filename, QFileStatus status, string virus, string originalLocation, string guidFilename, DateTime quarantineDate) : this()
		{
			Computer_Idn = computer_idn;
			Filename = filename;
			Status = status;
			Virus = virus;
			OriginalLocation = originalLocation;
			GUIDFilename = guidFilename;
			QuarantineDate = quarantineDate; 
		}

		public QuarantinedFile(DataRow row) : this()
		{
			if(!Fill(row))
			{
				throw new Exception("QuarantinedFile constructor for DataRow cannot fill record for " + row);
			}	
		}
		
		/// <summary>
		/// If FindRow yields null, Fill returns false and this constructor throws.
		/// </summary>
		public QuarantinedFile(int id) : this()
		{
			DataRow row = FindRow(id);
			if(!Fill(row))
			{
				throw new Exception("QuarantinedFile constructor cannot fill record for id " + id);
			}	
		}

		public virtual bool Fill(DataRow row)
		{
			try
			{
				if (row == null)
					return false;
				// A DBNull key makes Convert.ToInt32 throw, which the catch turns into a false
				// result.
				ID = System.Convert.ToInt32(row["QuarantinedFiles_Idn"]);
				Computer_Idn = System.Convert.ToInt32(row["Computer_Idn"]);
				Filename = GlobalBiz.GetOptionalRowStringValue(row,"Filename");
				// A DBNull Status becomes Unknown and a DBNull date becomes DateTime.MinValue.
				// Save writes MinValue back as DBNull, so an empty column stays empty through a
				// round trip.
				if(row["Status"] == System.DBNull.Value)
					Status = QFileStatus.Unknown;
				else
					Status = (QFileStatus)System.Convert.ToInt32(row["Status"]);
				Virus = GlobalBiz.GetOptionalRowStringValue(row,"Virus");
				OriginalLocation = GlobalBiz.GetOptionalRowStringValue(row,"OriginalLocation");
				GUIDFilename = GlobalBiz.GetOptionalRowStringValue(row,"GUIDFilename");
				if(row["QuarantineDate"] == System.DBNull.Value)
					QuarantineDate = DateTime.MinValue;
				else
					QuarantineDate = System.Convert.ToDateTime(row["QuarantineDate"]);
				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("QuarantinedFile.Fill Exception: "+e.ToString());
				return false;
			}
		}	

		/// <summary>
		/// An entry is kept only when both Virus and OriginalLocation are non-empty; Filename and
		/// GUIDFilename may be empty. The old rows are deleted first, so a false result can leave
		/// the computer with fewer rows than before.
		/// </summary>
		public static bool Save(int computerIdn, QuarantinedFile[] files)
		{
			bool success = true;
			using(CyviViaDatabase database = DB.GetFresh())
			{
				ArrayList parms = new ArrayList();
				OleDbParameter parm = new OleDbParameter("Computer_Idn",OleDbType.Integer);
				parm.Value = computerIdn;
				parms.Add(parm);
				database.ExecuteNonQueryP("delete from QuarantinedFiles where Computer_Idn = ?" , 30, parms.ToArray());	
				foreach(QuarantinedFile file in files)
				{
					if (file.Virus != null && file.Virus.Length>0 && file.OriginalLocation != null && file.OriginalLocation.Length>0)
					{
						file.Computer_Idn = computerIdn;
						// Resetting ID to -1 forces an insert, since the delete above removed any
						// row the old ID referred to.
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
			// Null text becomes an empty string and longer text is cut to 256 characters, changing
			// the object's own fields.
			if (Filename == null) Filename = "";
			if(Filename.Length>256)Filename = Filename.Substring(0,256);
			if (Virus == null) Virus = "";
			if (Virus.Length > 256) Virus = Virus.Substring(0, 256);		
			if (OriginalLocation == null) OriginalLocation = "";
			if (OriginalLocation.Length > 256) OriginalLocation = OriginalLocation.Substring(0, 256);
			if (GUIDFilename == null) GUIDFilename = "";
			if (GUIDFilename.Length > 256) GUIDFilename = GUIDFilename.Substring(0,256);

			// QuarantineDate is always recomputed here, so a date passed only to the constructor
			// is replaced. For example, DateAsCTime 0 gives MinValue, which is stored as DBNull.
			QuarantineDate = (DateAsCTime > 0 ) ? CTimeToDate(DateAsCTime) : DateTime.MinValue;
		
			try
			{	
				if (Computer_Idn <= 0)
				{
					RollingLog.Log("QuarantinedFile.Save: Computer_Idn not set.  Failing.");
					return false;
				}
				// With ID -1, a new row is inserted and ID takes the returned key. Any other ID
				// updates that row and leaves Computer_Idn unchanged.
				if (ID == -1) 
					ID = database.ExecuteInsertP("QuarantinedFiles",new string[]{
																					 "Computer_Idn",
																					 "Filename",
																					 "Status",
																					 "Virus",
																					 "OriginalLocation",
																					 "GUIDFilename",
																					 "QuarantineDate"
																				 }, 
																				new object[]{ 
																					Computer_Idn,
																					Filename,
																					Status,
																					Virus,
																					OriginalLocation,
																					GUIDFilename,
																					(QuarantineDate == DateTime.MinValue) ? System.DBNull.Value:(object)QuarantineDate
																				});
				else database.ExecuteNonQueryP(@"UPDATE QuarantinedFiles set 
											Filename = ?, Status = ?, Virus = ?, OriginalLocation = ?, GUIDFilename = ?, QuarantineDate = ?
											WHERE QuarantinedFiles_Idn = ?",
					
												30,new object[]{
													Filename, 
													Status, 
													Virus, 
													OriginalLocation,
													GUIDFilename,
													(QuarantineDate == DateTime.MinValue) ? System.DBNull.Value:(object)QuarantineDate,
													ID
												});

				return true;
			}
			catch(Exception e)
			{
				RollingLog.Log("QuarantinedFile.Save {0} {1} {2} {3} {4} {5} failed: {6}" , Filename, Status, Virus, OriginalLocation, GUIDFilename, QuarantineDate, e.Message);
				return false;
			}
		}

		private DataRow FindRow(int quarantinedFiles_Idn)
		{
			using(CyviViaDatabase database = DB.GetFresh())
			{
				DataRow row = database.ExecuteRow(String.Format("SELECT * from QuarantinedFiles f WHERE f.QuarantinedFiles_Idn = {0}",quarantinedFiles_Idn));
				return row;
			}
		}

		public static DataTable GetQuarantinedFilesDataTable(int computer_idn)
		{
			
			using(CyviViaDatabase database = DB.GetFresh())
			{
				string sql = String.Format(@"SELECT * from QuarantinedFiles where Computer_Idn = {0}",computer_idn);
				DataTable table = database.ExecuteDataTable(sql);
				return table;
			}
		}

		/// <summary>
		/// A null table gives an empty list. One row that fails to fill throws from the constructor
		/// and fails the whole call.
		/// </summary>
		public static ArrayList GetQuarantinedFiles(int computer_idn)
		{
			ArrayList quarantinedFiles = new ArrayList();
			DataTable table = GetQuarantinedFilesDataTable(computer_idn);
			if (table == null)
				return quarantinedFiles;
			foreach(DataRow row in table.Rows)
			{
				QuarantinedFile quarantinedFile = new QuarantinedFile(row);
				quarantinedFiles.Add(quarantinedFile);
			}
			return quarantinedFiles;
		}

		/// <summary>
		/// A tick is 100 nanoseconds, so seconds are multiplied by 10,000,000. For example, 86400
		/// gives 1970-01-02 00:00. The result has DateTimeKind.Unspecified and no time-zone
		/// conversion is applied.
		/// </summary>
		public static DateTime CTimeToDate(long CTime)
		{
			TimeSpan ts = TimeSpan.FromTicks(CTime*10000000);
			DateTime dt = new DateTime(1970, 1, 1).Add(ts);
			return dt;
		}


	}
		
}
