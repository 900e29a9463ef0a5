/*
 * Reads and writes rows of the file information table through the inherited _database, passing
 * values as positional ? parameters. Besides real file records it manages fake files: rows
 * inserted with only a name, a version and FakeFileSize as their size. GetAllFakeFiles finds these
 * rows again by that size, and GetFiles leaves them out by requiring a size above 1. The
 * name-and-version lookups treat an empty version and a null version as the same value.
 */
using System;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using SLM.DAO.Tables;

namespace SLM.DAO {
    public class FileDAO: BaseDAO {

        // We need to set the fake file with a non-zero filesize because our current FileDataGridView use it to filter the name
        // out from the search autocompletion result.
        private const int FakeFileSize = 1;

        public int AddFile(string[] columns, object[] values) {
            return _database.ExecuteInsert(FileInfoTable.TableName, columns, values);
        }

        /// <summary>
        /// Writes only name, version, size and action, binding the four values to the four
        /// placeholders in that order, with size fixed to FakeFileSize and action to 1.
        /// </summary>
        public int AddFakeFile(String fileName, String fileVersion) {
            //The fake file's version could be '', but not null            
            String strInsertFakeFileSql = String.Format("insert into {0}({1}, {2}, {3}, {4}) values( ?, ?, ?, ? )",
                                FileInfoTable.TableName, FileInfoTable.FileName, FileInfoTable.Version, FileInfoTable.FileSize, FileInfoTable.Action);
            return _database.ExecuteNonQuery(strInsertFakeFileSql, new Object[] { fileName, fileVersion, FakeFileSize, 1 });
        }

        /// <summary>
        /// As there is a trigger to update the trackdate, so do not need to update it in this procedure
        /// </summary>
        /// <param name="fileIdn"></param>
        /// <param name="columns"></param>
        /// <param name="values"></param>
        public void UpdateFile(int fileIdn, string[] columns, object[] values) {
            _database.ExecuteUpdate(FileInfoTable.TableName, columns, values, fileIdn);
        }

        public bool DeleteFile(int fileID) {
            // Returns true whatever the number of rows removed, including when no row has this id.
            string strUpdate = String.Format("delete from {0} where {1} = ?", FileInfoTable.TableName, FileInfoTable.FileInfo_Idn);
            _database.ExecuteNonQuery(strUpdate, new Object[] { fileID });
            return true;
        }

        public DataRow GetFile(int fileIdn) {
            string strSelect = String.Format("select * from {0} where {1} = ?", FileInfoTable.TableName, FileInfoTable.FileInfo_Idn);
            return _database.ExecuteRow(strSelect, new Object[] { fileIdn });
        }

        public DataTable GetFile(string fileName) {
            string strSelect = String.Format("select * from {0} where upper({1}) = ?", FileInfoTable.TableName, FileInfoTable.FileName);
            return _database.ExecuteDataTable(strSelect, new Object[] { fileName.ToUpper() });
        }

        public DataTable GetFiles(String partialName, int maxRows) {
            // maxRows is formatted into the text as TOP on SQL Server and as a ROWNUM limit on
            // Oracle. The filesize > 1 test drops fake files, and rows whose version is 'X' are
            // dropped as well; a NULL version (an empty one on Oracle) is kept.
            string strSelect = String.Format("select top {2} * from {0} where upper({1}) like ? and filesize > 1 and (version is null or version != 'X') order by {1} asc, Version asc, FileSize asc",
                            FileInfoTable.TableName, FileInfoTable.FileName, maxRows);
            if ( _database.IsOracle ) {
                strSelect = String.Format("select * from {0} where ROWNUM <= {2} and upper({1}) like ? and filesize > 1 and (version is null or version != 'X') order by {1} asc, Version asc, FileSize asc",
                            FileInfoTable.TableName, FileInfoTable.FileName, maxRows);
            }
            //This one will not extract the fake files, which is used by the file selector in date computer
            return _database.ExecuteDataTable(strSelect, new Object[] { partialName.ToUpper() + "%" });
        }

        public DataTable GetFile(string fileName, String version) {
            String strSelectFakeFile = String.Format("select * from {0} where upper({1}) = ? ",
                    FileInfoTable.TableName, FileInfoTable.FileName);

            ArrayList paraArray = new ArrayList();
            paraArray.Add(fileName.ToUpper());

            string strAdditional = string.Empty;
            // SQL equality never matches NULL, so an empty or null version gets its own test
            // accepting both '' and NULL; Oracle also stores '' as NULL. Example: ("app.exe",
            // null) binds only "APP.EXE", while ("app.exe", "1.0a") appends the version test and
            // binds "APP.EXE", then "1.0A".
            if ( string.IsNullOrEmpty(version) ) {
                strAdditional = String.Format(" and ({0} = '' or {0} is null)", FileInfoTable.Version);
            } else {
                strAdditional = String.Format(" and upper({0}) = ?", FileInfoTable.Version);
                paraArray.Add(version.ToUpper());
            }
            strSelectFakeFile = strSelectFakeFile + strAdditional;

            return _database.ExecuteDataTable(strSelectFakeFile, paraArray.ToArray());
        }
        public DataTable GetFile(string fileName, string version, int size) {
            String strSelectFakeFile = String.Format("select * from {0} where upper({1}) = ? and {2} = ? ",
                             FileInfoTable.TableName, FileInfoTable.FileName, FileInfoTable.FileSize);

            ArrayList paraArray = new ArrayList();
            paraArray.Add(fileName.ToUpper());
            // Parameters are added in placeholder order: name, then size, then the version when
            // the appended condition uses one.
            paraArray.Add(size);

            string strAdditional = string.Empty;
            if ( string.IsNullOrEmpty(version) ) {
                strAdditional = String.Format(" and ({0} = '' or {0} is null)", FileInfoTable.Version);
            } else {
                strAdditional = String.Format(" and upper({0}) = ?", FileInfoTable.Version);
                paraArray.Add(version.ToUpper());
            }
            strSelectFakeFile = strSelectFakeFile + strAdditional;

            return _database.ExecuteDataTable(strSelectFakeFile, paraArray.ToArray());
        }

        public int GetFileIdn(string fileName, int fileSize) {
            String strSql = String.Format("select {0} from {1} where upper({2}) = ? and {3} = ?",
                                FileInfoTable.FileInfo_Idn, FileInfoTable.TableName, FileInfoTable.FileName, FileInfoTable.FileSize);

            // Matches on name and size only, ignoring version, and hands the scalar result to
            // OptionalInt.
            return OptionalInt(_database.ExecuteScalar(strSql, new Object[] { fileName.ToUpper(), fileSize }));
        }

        public DataTable GetAllFileNameSize() {
            string strSql = "select {1}, {2}, {3}, {4} from {0}";
            string strSelect = String.Format(strSql, FileInfoTable.TableName, FileInfoTable.FileInfo_Idn
                , FileInfoTable.FileName, FileInfoTable.FileSize, FileInfoTable.Version);
            return _database.ExecuteDataTable(strSelect);
        }

        public DataTable GetAllFilesOriginalID() {
            string strSelectFile = string.Format("select {1}, {2} from {0}", FileInfoTable.TableName, FileInfoTable.FileInfo_Idn, FileInfoTable.OriginalID); ;
            return _database.ExecuteDataTable(strSelectFile);
        }
        //Get the main exe in the Product map from the File
        public DataTable GetAllMainExeFiles() {
            // Inner join: a file appears once for each product whose MainExe holds its id,
            // together with that product id. Files that are no product's main executable are left
            // out.
            string strSql = "select f.{2}, f.{3}, f.{4}, f.{5}, p.{7} from {0} f, {1} p where f.{2} = p.{6}";
            string strSelect = String.Format(strSql
                , FileInfoTable.TableName, ProductTable.TableName
                , FileInfoTable.FileInfo_Idn, FileInfoTable.FileName, FileInfoTable.Version, FileInfoTable.FileSize
                , ProductTable.MainExe, ProductTable.Product_Idn);
            return _database.ExecuteDataTable(strSelect);
        }

        public DataTable GetAllFakeFiles() {
            string strSelectFakeFile = String.Format("select {1}, {2} from {0} where {3} = ?",
                                FileInfoTable.TableName, FileInfoTable.FileName, FileInfoTable.Version, FileInfoTable.FileSize);
            return _database.ExecuteDataTable(strSelectFakeFile, new Object[] { FakeFileSize });
        }

        public DataTable GetMutiMainExeFiles() {
            // Reads the product-file link table, not the file table. It returns the file id of
            // every link flagged 1 in IsMainExe, once per link, so a file flagged in several links
            // appears several times.
            String strSql = String.Format("select {1} from {0} where {2} = ?"
                            , ProductFileTable.TableName
                            , ProductFileTable.FileInfo_Idn
                            , ProductFileTable.IsMainExe);

            return _database.ExecuteDataTable(strSql, new Object[] { 1 });
        }
    }
}
