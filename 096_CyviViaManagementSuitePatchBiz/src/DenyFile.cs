/*
 * Keeps a list of denied file names in the FileInfo table and marks those rows with a FileSize of
 * -1, which keeps them apart from other file entries. Add inserts or updates an entry by its
 * trimmed, upper-cased name, while Exists and Get look a row up by the name exactly as given. A
 * DenyFile wraps the row it was built from and reads FileName and Title from it.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security;

using CyviVia.ManagementSuite;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>
    /// ID and Text are copied from the row once, at construction, while FileName and Title read the
    /// cached _row each time they are called.
    /// </summary>
    public class DenyFile
    {
        private DataRow _row;
        public int ID;
        public string Text;

        public static void Add(string name, string title, Vulnerability.Statuses status)
        {
            // The name is trimmed and upper-cased so that lookup and storage both use one form;
            // for example " setup.exe " is stored as "SETUP.EXE".
            name = name.Trim().ToUpper();

            CyviViaDatabase db = CyviViaDatabase.Get();
            // first see if we've already entered it.
            DataRow row = db.ExecuteRowP("select * from FileInfo where (upper(FileName) = ?) and (FileSize = -1)", name);
            // Works as an upsert on the normalized name. A new row is inserted with FileSize -1
            // and the status stored as an integer in PatchAction. An existing row keeps its name
            // and gets a new title and action.
            if( row == null )
            {
                db.ExecuteInsertP("FileInfo", 
                    new string[] { "FileName","FileSize","Title","PatchAction" }, 
                    name, -1, title, (int)status);
            }
            else
            {
                db.ExecuteUpdateP("FileInfo", 
                    new string[] { "Title", "PatchAction" }, 
                    new object[]{title, (int)status}, Convert.ToInt32(row["FileInfo_Idn"]));
            }
        }

        // return true if it already exists in the repo
        public static bool Exists(string name)
        {
            DataRow row = GetDataRow(name);
            return row != null;
        }

        public static DenyFile Get(string name)
        {
            DataRow row = GetDataRow(name);

            if (row == null)
                return null;

            return new DenyFile(row);
        }

        public DenyFile(DataRow row)
        {
            ID = Convert.ToInt32(row["FileInfo_Idn"]);
            _row = row;
            Text = Convert.ToString(row["FileName"]);
        }

        public void Update(string name, string title, Vulnerability.Statuses status)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();

            db.ExecuteUpdateP("FileInfo",
                    new string[] { "FileName", "Title", "PatchAction" },
                    new object[] { name.Trim().ToUpper(), title, (int)status }, this.ID);

            // The row is re-read so that FileName and Title show the update. ID and Text keep
            // their values from construction.
            _row = GetDataRow(name.Trim().ToUpper());
        }

        private static DataRow GetDataRow(string name)
        {
            CyviViaDatabase db = CyviViaDatabase.Get();

            // FileName is matched exactly as passed, so callers need the upper-case form to find
            // rows written by Add or Update.
            return db.ExecuteRowP("select * from FileInfo where (FileName = ?) and (FileSize = -1)", name);
        }

        public string FileName
        {
            get
            {
                return Convert.ToString(_row["FileName"]);
            }
        }

        public string Title
        {
            get
            {
                return Convert.ToString(_row["Title"]);
            }
        }
    }
}
