/*
 * Lists the column names of one table by asking the OLE DB provider for its Columns schema rowset.
 * The query is restricted to the owner reported by the wrapped Database object and to the given
 * table name. Each instance holds only that Database reference and keeps no static state.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;
using CyviVia.DataServices;

namespace CyviVia.ManagementSuite.Database
{
    /// <summary>
    /// Turbo version of database information.  Does not require static state
    /// to run, meaning that this class can be used in either a threaded or
    /// single update application.
    /// </summary>
    public class DatabaseInformationTurbo
    {
        Database _db;

        public DatabaseInformationTurbo(Database db)
        {
            _db = db;
        }

        /// <summary>
        /// The columns for all of the tables will be returned upper trimmed.
        /// </summary>
        public List<string> GetColumnsForTable( string tableName )
        {
            string owner = _db.GetOwner();

            OleDbHelper helper = new OleDbHelper();
            helper.Initialize(_db.Connection);
            
            // Restriction order is catalog, schema, table; the null catalog matches any catalog,
            // and a table that does not exist yields an empty list.
            System.Data.DataTable dataTable = helper.GetOleDbSchemaTable( OleDbSchemaGuid.Columns, new object[] { null, owner, tableName } );
            List<string> cols = new List<string>(dataTable.Rows.Count);

            foreach ( DataRow row in dataTable.Rows )
            {
                object o = row["COLUMN_NAME"];
                // Rows whose name is DBNull are skipped, and names are trimmed and upper-cased, so
                // " MyCol " becomes "MYCOL".
                if ( o != DBNull.Value )
                    cols.Add(o.ToString().Trim().ToUpper());
            }
            
            return cols;
        }
    }
}
