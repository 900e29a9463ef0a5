/*
 * Lists the file info ids inventoried on one computer, each id once even when that computer holds
 * several instances of the file.
 */
using System;
using SLM.DAO.Tables;
using System.Data;
using CyviVia.DataServices;

namespace SLM.DAO
{
    public class FileInfoInstanceDAO : BaseDAO
    {
        public DataTable GetFileInfoIdnListForComputer(int computerIdn)
        {
            string sqlCmd = String.Format("select distinct({0}) from {1} where {2} = ?",
                 FileInfoInstanceTable.FileInfo_Idn, FileInfoInstanceTable.TableName, FileInfoInstanceTable.Computer_Idn); 
             return _database.ExecuteDataTable(sqlCmd, new object[] { computerIdn }); 
        }
    }
}
