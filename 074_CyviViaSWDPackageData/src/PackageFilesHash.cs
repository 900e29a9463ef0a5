/*
 * Stores and reads one hash-and-size row per file, keyed by full path and matched without regard
 * to case by upper-casing both sides. Commit inserts a path it doesn't have or updates a changed
 * one and returns the row id. UpdateHash overwrites an existing row. The two path readers turn
 * query rows into PackageFilesHashData values, primary file first.
 */
using System;
using System.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.SWD.Package.Data
{
	/// <summary>
	/// Text fields are trimmed, and a DBNull FILE_SIZE becomes 0, so a stored zero and a missing
	/// size look the same here.
	/// </summary>
	public struct PackageFilesHashData
	{		
		public string Hash;
		public string FullPath;
		public long FileSize;
		public PackageFilesHashData( DataRow row )
		{			
			Hash = row["HASH"].ToString().Trim();
			FullPath = row["FULL_PATH"].ToString().Trim();
			FileSize = row["FILE_SIZE"] == System.DBNull.Value? 0 : Convert.ToInt64( row["FILE_SIZE"] );			
		}		
	}

	public class PackageFilesHash
    {
		

        /// <summary>
        /// The path is upper-cased and compared with UPPER(FULL_PATH), so C:\A.msi and c:\a.msi
        /// share one row; the stored FULL_PATH keeps the casing of the first insert, because
        /// updates write only HASH and FILE_SIZE.
        /// </summary>
        public static int Commit(string fullPath, string hash, long? filesize, CyviViaDatabase database)
        {
            System.Data.DataRow hashRow
                = database.ExecuteRowP(
                "SELECT PACKAGE_FILES_HASH_IDN, HASH, FILE_SIZE FROM PACKAGE_FILES_HASH WHERE UPPER(FULL_PATH) = ?",
                fullPath.ToUpper());
            
            if (hashRow == null)
            {
                // attempt an insert
                return database.ExecuteInsertP(
                    "PACKAGE_FILES_HASH", 
                    new string[] {"FULL_PATH", "HASH", "FILE_SIZE"},
                    new object[] {fullPath, hash, filesize}
                );
            }
            else
            {
                int packageFilesHashIdn = RowHelper.GetInt(hashRow, "PACKAGE_FILES_HASH_IDN", -1);
                
                // The write is skipped only when both values match; with nullable comparison a
                // stored NULL size equals a null filesize but not 0, and the hash comparison is
                // case-sensitive.
                if ((RowHelper.GetString(hashRow, "HASH") == hash)
                    && RowHelper.GetLongNullable(hashRow, "FILE_SIZE", null) == filesize)
                {
                    // no changes: Return the Primary Key
                    return packageFilesHashIdn;
                }

                // changes: Update
                database.ExecuteUpdateP(
                    "PACKAGE_FILES_HASH",
                    new string[] {"HASH", "FILE_SIZE"},
                    new object[] { hash, filesize},
                    packageFilesHashIdn);

                return packageFilesHashIdn;
            }
        }


        /// <summary>
        /// Unlike Commit, this always writes both values and never inserts; the path is matched
        /// with the same upper-cased comparison.
        /// </summary>
        public static int UpdateHash(string fullPath, string hash, long fileSize, CyviViaDatabase database)
        {
            System.Data.DataRow hashRow
                = database.ExecuteRowP(
                "SELECT PACKAGE_FILES_HASH_IDN FROM PACKAGE_FILES_HASH WHERE UPPER(FULL_PATH) = ?",
                    fullPath.ToUpper());
            
            int packageFilesHashIdn = Convert.ToInt32(hashRow["PACKAGE_FILES_HASH_IDN"]);

            string sql = "UPDATE PACKAGE_FILES_HASH SET HASH = ?, FILE_SIZE = ? WHERE PACKAGE_FILES_HASH_IDN = ?";
            database.ExecuteNonQueryP(sql, hash, fileSize, packageFilesHashIdn);

            return packageFilesHashIdn;
        }


        /// <summary>
        /// Reads a single row through SelectPackageHashIdn and wraps it in a one-element array.
        /// </summary>
        public static PackageFilesHashData[] GetPrimaryFilePaths(int packageId, CyviViaDatabase database)
        {
            System.Collections.ArrayList datalist = new System.Collections.ArrayList();

            //First Get Primary File
            string sql = SqlLibrary.Get(database, Sql.SelectPackageHashIdn);
            System.Data.DataRow row = database.ExecuteRowP( sql, packageId);
            datalist.Add( new PackageFilesHashData(row) );
            
            return (PackageFilesHashData[]) datalist.ToArray(typeof(PackageFilesHashData));
        }

        /// <summary>
        /// The primary file row is added first and every row from SelectPackageFilesHashIdn follows
        /// in query order, so index 0 is always the primary entry.
        /// </summary>
        public static PackageFilesHashData[] GetPackagePaths(int packageId, CyviViaDatabase database)
        {
            System.Collections.ArrayList datalist = new System.Collections.ArrayList();

            //First Get Primary File
            string sql = SqlLibrary.Get(database, Sql.SelectPackageHashIdn);
            System.Data.DataRow row = database.ExecuteRowP( sql, packageId);
            datalist.Add( new PackageFilesHashData(row) );
  
            //Get Everything else
            sql = SqlLibrary.Get(database, Sql.SelectPackageFilesHashIdn);
            System.Data.DataTable table = database.ExecuteDataTableP( sql, packageId);
            foreach ( System.Data.DataRow row2 in table.Rows )
            {
                datalist.Add( new PackageFilesHashData( row2 ) );
            }
            
            return (PackageFilesHashData[]) datalist.ToArray(typeof(PackageFilesHashData));
        }
	}
}
