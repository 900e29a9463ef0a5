/*
 * Builds insert and update statements for a table, plus an empty DataTable with that table's
 * schema. Callers fill the DataTable with rows and then send them as one batch. The order is:
 * PrepareBulkInsert or PrepareBulkUpdate stores the SQL and replaces the matching table, rows are
 * added through BulkInsertData or BulkUpdateData, and BulkInsert or BulkUpdate sends them. The
 * single static instance holds one prepared insert and one prepared update, so preparing again
 * discards any pending rows of that kind.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;
using System.Data;
using CyviVia.ManagementSuite.Database;
using System.Collections;
using CyviVia.DataServices;

namespace SLM.DAO {
    /// <summary>
    /// Walkaround for bulking insert for Microsoft SQL Database
    /// Oracle Database has their own mechanism
    /// </summary>
    /// Logically, it should not be public, need to make it public for accessing to it from 
    /// Bulk in the Business Layer.    
    public class BulkExecuteWrapper {
        public BulkExecuteWrapper() {
            try {
                // Because instance is created by a static initializer, a failure here is logged
                // and then surfaces on first use of the class as a TypeInitializationException.
                this.connection = CyviViaDatabase.Get().Connection as OleDbConnection;
            } catch ( Exception e ) {
                SLMLog.ErrLog("BulkExecuteWrapper Exception:{0}", e.Message);
                throw e;
            }
        }
        private static BulkExecuteWrapper instance = new BulkExecuteWrapper();
        private OleDbConnection connection;

        /// <summary>
        /// Each holds a schema and no rows until callers add them, and stays null until the
        /// matching Prepare call runs.
        /// </summary>
        private DataTable dtInsert;
        private DataTable dtUpdate;

        private string insertSQL = string.Empty;
        private string updateSQL = string.Empty;

        public OleDbConnection Connection
        {
            get { return connection; }
        }

        public static BulkExecuteWrapper GetInstance() {
            return instance;
        }

       
        public void PrepareBulkInsert(string tableName, ArrayList columns) {
            // For columns [Name, Size] on table T, the insert becomes "insert into T(Name, Size)
            // values(?, ?)", and the schema select asks for the same two columns in the same
            // order.
            string strColumns = FromatColumns(columns, "{0}");
            string strPlaceHolders = FromatColumns(columns, "?");
            // where 0 = 1 matches no row, so the select yields only column metadata for
            // FillSchema.
            string strSelect = string.Format("select {1} from {0} where 0 = 1", tableName, strColumns);
            insertSQL = string.Format("insert into {0}({1}) values({2})", tableName, strColumns, strPlaceHolders);
            dtInsert = GetDataTable(strSelect);
        }


        public void BulkInsert() {
            BulkExecute(dtInsert, insertSQL);
        }

        private void BuildColumnSQL(ArrayList columns, out string columnSelect, out string columnParams) {
            columnSelect = "";
            columnParams = "";

            foreach ( string columnName in columns ) {
                if ( columnSelect.Length > 0 ) {
                    // Need the space, or else can't see the two columnNames clearly
                    // Our goal is to pass the test case SLMFileDBInsertTest::VerifyInsertIntegerWithASCIINameWithoutSpecialChar
                    columnSelect = columnSelect + ", ";
                    columnParams = columnParams + ", ";
                }

                columnSelect = columnSelect + columnName;
                columnParams = columnParams + "?";
            }
        }

        public DataTable BulkInsertData
        {
            get { return dtInsert; }
            set { dtInsert = value; }
        }

        public void PrepareBulkUpdate(string tableName, ArrayList columns, string conditionColumn) {
            string columnSelect = FromatColumns(columns, "{0}");
            string columnParams = FromatColumns(columns, "{0} = ?");
            // The condition column is selected last, so the schema order (set columns, then
            // condition) follows the placeholder order of updateSQL. For [Name] and Id this gives
            // "update T set Name = ? where Id = ?" with schema Name, Id.
            string strSelect = string.Format("select {1}, {2} from {0} where 0 = 1", tableName, columnSelect, conditionColumn);
            updateSQL = string.Format("update {0} set {1} where {2} = ?", tableName, columnParams, conditionColumn);
            dtUpdate = GetDataTable(strSelect);
        }

        public DataTable BulkUpdateData
        {
            get { return dtUpdate; }
            set { dtUpdate = value; }
        }
        private void BuildColumnUpdateSQL(ArrayList columns, out string columnSelect, out string columnParams) {
            columnSelect = "";
            columnParams = "";

            foreach ( string columnName in columns ) {
                if ( columnSelect.Length > 0 ) {
                    columnSelect = columnSelect + ", ";
                    columnParams = columnParams + ", ";
                }

                columnSelect = columnSelect + columnName;
                columnParams = columnParams + String.Format("{0} = ?", columnName);
            }
        }

        /// <summary>
        /// Applies strFormat to each column name and joins the results with ", "; an empty list
        /// gives an empty string.
        /// </summary>
        private string FromatColumns(ArrayList columns, string strFormat) {
            StringBuilder columnSelect = new StringBuilder(string.Empty);
            foreach ( string columnName in columns ) {
                if ( columnSelect.Length > 0 ) {
                    columnSelect.Append(", ");
                }

                columnSelect.AppendFormat(strFormat, columnName);
            }

            return columnSelect.ToString();
        }

        public void BulkUpdate() {
            BulkExecute(dtUpdate, updateSQL);
        }


        private OleDbParameter[] ConvertTableColumnsToOleDbParams(DataTable t) {

            // Assumes all Strings in the table were mapped to NVARCHAR since
            // we're testing unicode data.
            ArrayList prmPlaceHolders = new ArrayList();
            foreach ( DataColumn col in t.Columns ) {
                OleDbType parameterDataType = OleDbType.VarWChar;
                if ( col.DataType == typeof(String) ) {
                    parameterDataType = OleDbType.VarWChar;
                } else if ( col.DataType == typeof(int) || col.DataType == typeof(bool) || col.DataType == typeof(decimal) ) {
                    parameterDataType = OleDbType.Integer;
                } else if ( col.DataType == typeof(DateTime) ) {
                    parameterDataType = OleDbType.DBTimeStamp;
                } else {
                    throw new Exception(String.Format("Unexpected type {0} converting columns to OLE DB Parameters", col.DataType.ToString()));
                }

                OleDbParameter prm = new OleDbParameter(col.ColumnName, parameterDataType);
                prm.SourceColumn = col.ColumnName;
                prmPlaceHolders.Add(prm);
            }

            OleDbParameter[] outputParams = new OleDbParameter[prmPlaceHolders.Count];
            prmPlaceHolders.CopyTo(outputParams);
            return outputParams;
        }

        private DataTable GetDataTable(string selectSQL) {
            DataTable ret = new DataTable();
            using ( OleDbCommand cmd = new OleDbCommand() ) {
                OleDbDataAdapter da = new OleDbDataAdapter();
                cmd.Connection = this.connection;
                cmd.CommandText = selectSQL;
                cmd.CommandType = CommandType.Text;
                da.SelectCommand = cmd;
                // Loads column names, types and keys without any rows; the adapter opens the
                // connection for this call if it is closed and closes it again afterwards.
                da.FillSchema(ret, SchemaType.Source);
            }
            return ret;
        }

        private void BulkExecute(DataTable dt, string sql) {
            if ( dt == null || dt.Rows == null || dt.Rows.Count == 0 ) {
                return; //do nothing if there is no real data
            }

            try {
                // Runs on its own database instance, disposed after the call, not on connection or
                // SLMDBPool. Updates are sent through ExecuteBulkInsert too, with their own SQL.
                // Errors are logged and rethrown.
                using ( IDatabase database = DBProvider.GetDatabaseInstance() ) {
                    database.ExecuteBulkInsert(dt, sql);
                }
            } catch ( Exception e ) {
                SLMLog.ErrLog("BulkExecuteWrapper.BulkExecute exception:{0}", e.Message);
                throw e;
            }
        }
    }
}
