/*
 * Builds, for one SQL Server or Oracle table, the list of statements that recreate it. The table's
 * structure is read by catalog queries through IOleDbHelper. GetCreateTableSQL is the only entry
 * point, and its order of calls matters. It first loads the primary-key and unique columns into
 * the dictionaries. The column pass reads those dictionaries to size long strings.
 * GenerateUniqueConstraintSQL fills _constraints, which GenerateIndexesSQL later reads to skip
 * Oracle constraint indexes. Every call clears the shared fields first, so one instance must not
 * serve two tables at once.
 */
namespace CyviVia.DataServices.Upgrade
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using CyviVia.DataServices;

    class SchemaGeneration
    {
        /// <summary>
        /// Set only on the Oracle path, when a column is flagged as identity; it tells
        /// GetCreateTableSQL to emit a sequence and a trigger.
        /// </summary>
        private bool _hasIdentity;

        private bool HasIdentity
        {
            get
            {
                return _hasIdentity;
            }
            set
            {
                _hasIdentity = value;
            }
        }

        /// <summary>
        /// Names of the unique constraints, used as a set (the int value is always 1). It is filled
        /// by GenerateUniqueConstraintSQL so that GenerateIndexesSQL can leave their Oracle indexes
        /// out.
        /// </summary>
        private Dictionary<string, int> _constraints = new Dictionary<string, int>();
        /// <summary>
        /// Maps each primary-key column name to the primary-key constraint name; it is filled by
        /// LoadPKColumns.
        /// </summary>
        private Dictionary<string, string> _pkColumns = new Dictionary<string, string>();
        /// <summary>
        /// Maps each unique-constrained column name to its constraint name; it is filled by
        /// LoadUniqueColumns.
        /// </summary>
        private Dictionary<string, string> _uqColumns = new Dictionary<string, string>();

        public SchemaGeneration()
        {
        }
        
        /// <summary>
        /// Returns the statements in run order: CREATE TABLE first, then on Oracle an optional
        /// sequence and trigger, then one CREATE INDEX per index. When the table has no columns,
        /// the list holds one empty string and no indexes.
        /// </summary>
        public ArrayList GetCreateTableSQL(IOleDbHelper oleDbHelper, string tableName)
        {
            ArrayList tableSchemaSQL = new ArrayList();
            // Resets the per-table state so that nothing from an earlier call leaks into this
            // table's statements.
            HasIdentity = false;
            _constraints.Clear();
            _pkColumns.Clear();
            _uqColumns.Clear();

            // get the primary key columns
            LoadPKColumns(oleDbHelper, tableName);
            // load the unique columns
            LoadUniqueColumns(oleDbHelper, tableName);

            // The result still holds the placeholders {0} and {1}, which are left inside the
            // closing parenthesis for the constraint list.
            string createTableSQLFormat = GenerateCreateTable(oleDbHelper, tableName);
            if (createTableSQLFormat.Length > 0)
            {
                string pkSQL = GeneratePrimaryKeySQL(tableName);
                string fkSQL = GenerateForeignKeySQL(oleDbHelper, tableName);
                // Must run before GenerateIndexesSQL, because it is the step that fills
                // _constraints.
                string uqSQL = GenerateUniqueConstraintSQL(oleDbHelper, tableName);
                // Joins the non-empty parts with commas in PK, UQ, FK order. For example, with a
                // PK and an FK but no UQ, the first separator is empty and the second is ", ",
                // giving "CONSTRAINT PK_T PRIMARY KEY (A), CONSTRAINT FK1 ...".
                string constraintSQL = string.Format("{0}{1}{2}{3}{4}", pkSQL, (pkSQL.Length > 0 && uqSQL.Length > 0 ? ", " : ""), uqSQL, ((pkSQL.Length > 0 || uqSQL.Length > 0) && fkSQL.Length > 0 ? ", " : ""), fkSQL);
                // Fills {0} with a leading comma only when there are constraints. For example,
                // "CREATE TABLE T (A INT NOT NULL{0}{1})" becomes "CREATE TABLE T (A INT NOT NULL,
                // CONSTRAINT PK_T PRIMARY KEY (A))".
                createTableSQLFormat = string.Format(createTableSQLFormat, (constraintSQL.Length > 0 ? ", " : ""), constraintSQL);
            }
            tableSchemaSQL.Add(createTableSQLFormat);

            if (oleDbHelper.IsOracle && HasIdentity)
            {
                 // Oracle just provides IDENTITY functionality through a
                 // SEQUENCE, so we have to set up the SEQUENCES AND have
                 // a TRIGGER to actually set the values
                if (tableName.StartsWith("AMP_"))
                {
                    // Reads the existing trigger body, so the recreated trigger keeps whatever
                    // logic the table already had.
                    object scriptSQL = oleDbHelper.ExecuteScalar("SELECT TRIGGER_BODY FROM USER_TRIGGERS WHERE TABLE_NAME = ?", tableName);
                    if (scriptSQL != null)
                    {
                        string trigger = scriptSQL.ToString();
                        // The sequence is named s1 followed by the table name; the copied trigger
                        // body is assumed to refer to that name.
                        tableSchemaSQL.Add(string.Format("CREATE SEQUENCE s1{0}", tableName));
                        tableSchemaSQL.Add(string.Format("CREATE OR REPLACE TRIGGER S1{0} BEFORE INSERT ON {0} FOR EACH ROW {1}", tableName, trigger));
                    }
                }
                else
                {
                    tableSchemaSQL.Add(string.Format("CREATE SEQUENCE {0}SEQ", tableName));
                    // The generated trigger fills a column named as the table name followed by
                    // _Idn from the sequence, so such tables need an identity column named that
                    // way.
                    tableSchemaSQL.Add(string.Format("CREATE OR REPLACE TRIGGER {0}BI BEFORE INSERT ON {0} FOR EACH ROW BEGIN SELECT {0}SEQ.NEXTVAL INTO :NEW.{0}_Idn FROM Dual; END;", tableName));
                }
            }

            // create the indexes if the table was created
            if (createTableSQLFormat.Length > 0)
            {
                // Index statements come last, after the table and any sequence or trigger exist.
                ArrayList indexesSQL = GenerateIndexesSQL(oleDbHelper, tableName);
                foreach (string sql in indexesSQL)
                {
                    tableSchemaSQL.Add(sql);
                }
            }

            return tableSchemaSQL;  
        }

        /// <summary>
        /// Builds one column definition per catalog row and wraps them in CREATE TABLE. It returns
        /// an empty string when the query yields no rows. The result ends with the literal {0}{1},
        /// which GetCreateTableSQL fills.
        /// </summary>
        private string GenerateCreateTable(IOleDbHelper oleDbHelper, string tableName)
        {
            string createTableSQL = "";
            string columnSQL = "";
            string sql = "";
            object[] parameters = null;

            // get the columns information
            if (oleDbHelper.IsOracle)
            {
                // Marks a column as identity when it is the column of a BEFORE EACH ROW INSERT
                // trigger on the table. Nullable is mapped from the Y/N flag to 1/0, so both
                // databases return the same column aliases.
                sql = 
                    "select a.column_id as \"ID\", a.column_name as \"Name\", a.data_type as \"DataType\", a.data_length as \"Length\",  " +
                    "case when a.column_name = (SELECT b.column_name FROM user_trigger_cols b, user_triggers c " +
                    "WHERE b.table_name = ? AND b.table_name = c.table_name AND b.trigger_name = c.trigger_name AND c.trigger_type = ? and c.triggering_event = ?) " +
                    "then 1 else 0 end as \"Identity\", case when a.nullable = ? then 1 else 0 end as \"Nullable\", a.data_default as \"Default\" " +
                    "from user_tab_columns a where UPPER(a.table_name) = ? order by a.column_id";
                // The values bind to the ? marks in order: table, trigger type, triggering event,
                // nullable flag, then table again. The table name is upper-cased because Oracle
                // stores unquoted names that way.
                parameters = new object[] { tableName.ToUpper(), "BEFORE EACH ROW", "INSERT", "Y", tableName.ToUpper() };
            }
            else
            {
                // script to get table columns for sql server
                // includes table column type and length, and other properties
                sql = "SELECT clmns.column_id AS 'ID', clmns.name AS 'Name', usrt.name AS 'DataType', CAST(clmns.max_length AS int) AS 'Length', clmns.is_identity AS 'Identity', clmns.is_nullable AS 'Nullable', (case when clmns.default_object_id = ? then N'' else defconst.definition end) AS 'Default' FROM sys.tables tbl, sys.all_columns clmns LEFT OUTER JOIN sys.types usrt ON usrt.user_type_id = clmns.user_type_id LEFT OUTER JOIN sys.types baset ON baset.user_type_id = clmns.system_type_id and baset.user_type_id = baset.system_type_id LEFT OUTER JOIN sys.objects d ON d.object_id = clmns.default_object_id LEFT OUTER JOIN sys.default_constraints defconst ON defconst.object_id = clmns.default_object_id WHERE clmns.object_id=tbl.object_id and (tbl.name= ? and SCHEMA_NAME(tbl.schema_id)= ?) ORDER BY 'ID' ASC";
                // The first 0 makes the default empty when default_object_id is 0, meaning the
                // column has no default constraint. The next two values are the table name and the
                // schema owner.
                parameters = new object[] { 0, tableName.ToUpper(), oleDbHelper.SchemaOwner };
            }

            DataTable dt = oleDbHelper.ExecuteDataTable(sql, parameters);
            foreach (DataRow row in dt.Rows)
            {
                string columnName = row["Name"].ToString();
                string dataType = row["DataType"].ToString();
                string dataLength = row["Length"].ToString();
                // Convert.ToBoolean accepts both the SQL Server bit and the Oracle 1/0 number,
                // because both queries yield one of these.
                bool isIdentity = Convert.ToBoolean(row["Identity"]);
                bool isNullable = Convert.ToBoolean(row["Nullable"]);
                string defaultValue = row["Default"].ToString();
                // column name + type
                if (!string.IsNullOrEmpty(columnSQL))
                {
                    columnSQL += ", ";
                }
                // we know that Oracle doesn't have a TIMESTAMP data type, because they have it listed as TIMESTAMP(6) instead of just TIMESTAMP
                // so if the data type starts with TIMESTAMP and this is Oracle, convert it to TIMESTAMP
                if (oleDbHelper.IsOracle && dataType.StartsWith("TIMESTAMP("))
                {
                    // For example, TIMESTAMP(6) becomes TIMESTAMP, so that it matches the case
                    // list below.
                    dataType = "TIMESTAMP";
                }
                switch (dataType.ToUpper())
                {
                    // "INT", "NUMBER", "DATETIME", "DATE", "BIT", "IMAGE", "LONG RAW", "CLOB", "BLOB", "UNIQUEIDENTIFIER", "FLOAT", "TIMESTAMP"
                    case "INT":
                    case "NUMBER":
                    case "DATETIME":
                    case "DATE":
                    case "BIT":
                    case "IMAGE":
                    case "LONG RAW":
                    case "CLOB":
                    case "BLOB":
                    case "UNIQUEIDENTIFIER":
                    case "FLOAT":
                    case "TIMESTAMP":
                    case "SMALLINT":
                    case "MONEY":
                    case "DATETIME2":
                    case "NTEXT":
                    // These types are copied as they are, without length or precision.
                    case "BIGINT":
                        // identity is only for numbers
                        if (isIdentity)
                        {
                            // Oracle doesn't support IDENTITY as a TYPE keyword
                            if (oleDbHelper.IsOracle)
                            {
                                HasIdentity = true; // to force the create of the sequence
                            }
                            else
                            {
                                // On SQL Server, for example, INT becomes "INT IDENTITY" with the
                                // default seed and increment.
                                dataType += " IDENTITY";
                            }
                        }

                        columnSQL += string.Format("{0} {1}", columnName, dataType);
                        break;
                    case "TEXT":
                        // SQL Server TEXT columns are recreated as the Unicode NTEXT.
                        columnSQL += string.Format("{0} NTEXT", columnName);
                        break;
                    case "NUMERIC":
                    case "DECIMAL":
                        // Every NUMERIC or DECIMAL column gets precision 17 and scale 2, whatever its source
                        // precision and scale were.
                        dataType += "(17,2)";
                        columnSQL += string.Format("{0} {1}", columnName, dataType);
                        break;
                    case "NVARCHAR":
                    case "NCHAR":
                        {
                            // 2 bytes per character for unicode, so divide by 2 to get the correct length
                            if (dataLength.Equals("-1"))
                            {
                                dataLength = "max";
                            }
                            else
                            {
                                // For example, an NVARCHAR(50) column reports 100 bytes, and 100 /
                                // 2 gives 50.
                                dataLength = (Convert.ToInt32(dataLength) / 2).ToString();
                                if ("0" == dataLength)
                                {
                                    // default to at least once char
                                    dataLength = "1";
                                }

                                // we can just switch to max for a string that larger than 2000 if it is not part of a primary key or unique column
                                if (Convert.ToInt32(dataLength) > 2000)
                                {
                                    // for Oracle we can't just use the max. So use 4000
                                    if (oleDbHelper.IsOracle)
                                    {
                                        // Lengths above 4000 are cut to 4000. For example, 5000
                                        // bytes gives 2500, which stays 2500 on Oracle.
                                        dataLength = Convert.ToInt32(dataLength) > 4000 ? "4000" : dataLength;
                                    }
                                    else
                                    {
                                        // Key and unique columns keep their length because (max)
                                        // columns cannot be index keys. Other columns longer than
                                        // 2000 characters become NVARCHAR(max).
                                        dataLength = (IsPartOfPrimaryKey(columnName) || IsPartOfUniqueKey(columnName)) ? dataLength : "max";
                                    }
                                }
                            }
                            // data type, length
                            columnSQL += string.Format("{0} {1}({2})", columnName, (oleDbHelper.IsOracle ? "VARCHAR2" : "NVARCHAR"), dataLength);
                        }
                        break;
                    // Every type not listed above is treated as a string, for example VARCHAR,
                    // CHAR or NVARCHAR2, and is rebuilt as NVARCHAR or VARCHAR2.
                    default:
                        // string column types
                        if (dataLength.Equals("-1"))
                        {
                            dataLength = "max";
                        }
                        else
                        {
                            // some column types are larger than Oracle supports or larger than the index on the column is supported
                            if (Convert.ToInt32(dataLength) > 2000)
                            {
                                // for Oracle we can't just use the max. So use 4000
                                if (oleDbHelper.IsOracle)
                                {
                                    // Any length above 2000 doubles to more than 4000, so this
                                    // branch always yields 4000.
                                    dataLength = (Convert.ToInt32(dataLength) * 2 <= 4000) ? (Convert.ToInt32(dataLength) * 2).ToString() : "4000"; // cause 2 bytes for each char 
                                }
                                else
                                {
                                    dataLength = (IsPartOfPrimaryKey(columnName) || IsPartOfUniqueKey(columnName)) ? dataLength : "max";
                                }
                            }
                            else
                            {
                                // 2 bytes per character for unicode, so multiply by 2 to get the correct length
                                if (oleDbHelper.IsOracle)
                                {
                                    // For example, on Oracle a length of 100 becomes
                                    // VARCHAR2(200).
                                    dataLength = (Convert.ToInt32(dataLength) * 2).ToString();
                                }
                            }
                        }
                        // data type, length
                        columnSQL += string.Format("{0} {1}({2})", columnName, (oleDbHelper.IsOracle ? "VARCHAR2" : "NVARCHAR"), dataLength);
                        break;
                }
                if (!string.IsNullOrEmpty(defaultValue))
                {
                    // The default is copied verbatim, so the SQL Server definition text keeps its
                    // parentheses, for example DEFAULT ((0)).
                    columnSQL += string.Format(" DEFAULT {0}", defaultValue);
                }
                if (!isNullable)
                {
                    columnSQL += " NOT NULL";
                }

                // Rebuilt on every row, so only the value after the last row counts. The doubled
                // braces leave the literal {0}{1} in place for the later string.Format.
                createTableSQL = string.Format("CREATE TABLE {0} ({1}{{0}}{{1}})", tableName, columnSQL);
            }

            return createTableSQL;
        }

        /// <summary>
        /// Builds the PRIMARY KEY clause from _pkColumns. The constraint name is taken from the
        /// last entry, which relies on every column mapping to the same primary-key name. For
        /// example, {A: PK_T, B: PK_T} gives "CONSTRAINT PK_T PRIMARY KEY (A, B)".
        /// </summary>
        private string GeneratePrimaryKeySQL(string tableName)
        {
            string pkSQL = "";

            if (_pkColumns.Count > 0)
            {
                string pkName = "";
                string colNames = "";
                foreach (KeyValuePair<string, string> pkl in _pkColumns)
                {
                    pkName = pkl.Value;
                    colNames = string.Format("{0}{1}{2}", colNames, (colNames.Length > 0 ? ", " : ""), pkl.Key);
                }
                pkSQL = string.Format("CONSTRAINT {0} PRIMARY KEY ({1})", pkName, colNames);
            }

            return pkSQL;
        }

        /// <summary>
        /// Fills _pkColumns from the catalog. It must run before GenerateCreateTable and
        /// GeneratePrimaryKeySQL, which both read the dictionary.
        /// </summary>
        private void LoadPKColumns(IOleDbHelper oleDbHelper, string tableName)
        {
            string sql = "";
            object[] parameters = null;
            if (oleDbHelper.IsOracle)
            {
                sql = "SELECT a.constraint_name as \"Index_Name\", b.position as \"ID\", b.column_name as \"Name\" FROM user_constraints a, user_cons_columns b WHERE a.CONSTRAINT_TYPE = ? AND a.TABLE_NAME = ? and a.constraint_name = b.constraint_name order by b.position";
                parameters = new object[] { "P", tableName };
            }
            else
            {
                // script to get all index column and column information for the specified table
                // includes index name, index id, key ordinal, column name
                sql = "SELECT i.name AS [Index_Name], (case ic.key_ordinal when 0 then cast(1 as tinyint) else ic.key_ordinal end) AS [ID], clmns.name AS [Name] FROM sys.tables AS tbl INNER JOIN sys.indexes AS i ON (i.index_id > ? and i.is_hypothetical = ? and i.is_primary_key = ?) AND (i.object_id=tbl.object_id) INNER JOIN sys.index_columns AS ic ON (ic.column_id > ? and (ic.key_ordinal > ? or ic.partition_ordinal = ? or ic.is_included_column != ?)) AND (ic.index_id=CAST(i.index_id AS int) AND ic.object_id=i.object_id) INNER JOIN sys.columns AS clmns ON clmns.object_id = ic.object_id and clmns.column_id = ic.column_id WHERE (tbl.name= ? and SCHEMA_NAME(tbl.schema_id)= ?) ORDER BY [Index_Name] ASC, [ID] ASC";
                // The values bind to the ? marks in order. The 1 selects primary-key indexes only,
                // and the 0s exclude heap entries, hypothetical indexes and column id 0. The last
                // two values are the table name and the schema owner.
                parameters = new object[] { 0, 0, 1, 0, 0, 0, 0, tableName, oleDbHelper.SchemaOwner };
            }

            DataTable dtIndexes = oleDbHelper.ExecuteDataTable(sql, parameters);
            if (dtIndexes != null && dtIndexes.Rows.Count > 0)
            {
                foreach (DataRow row in dtIndexes.Rows)
                {
                    // The column name is the key, so a repeated column name makes Dictionary.Add
                    // throw ArgumentException.
                    _pkColumns.Add(row["Name"].ToString(), row["Index_Name"].ToString());
                }
            }
        }

        private bool IsPartOfPrimaryKey(string column)
        {
            return _pkColumns.ContainsKey(column);
        }       

        /// <summary>
        /// Returns one CREATE INDEX per non-constraint index, with its columns in query order.
        /// Every index is written as a plain CREATE INDEX, so uniqueness or clustering of the
        /// source index is not carried over.
        /// </summary>
        private ArrayList GenerateIndexesSQL(IOleDbHelper oleDbHelper, string tableName)
        {
            ArrayList indexSchemaSQL = new ArrayList();

            string sql = "";
            object[] parameters = null;
            if (oleDbHelper.IsOracle)
            {
                // Left-joins the table's primary-key constraint so that the index having the
                // constraint's name is left out. A table without a primary key has a null
                // b.table_name, so all of its indexes pass.
                sql = "select a.index_name as \"Index_Name\", a.column_position as \"ID\", a.column_name AS \"Name\" from user_ind_columns a LEFT outer join user_constraints b on a.table_name = b.table_name AND b.constraint_type = ? where a.table_name = ? and (a.index_name != b.constraint_name or b.table_name is null) order by a.index_name, a.column_position";
                parameters = new object[] { "P", tableName };
            }
            else
            {
                // script to get all index column and column information for the specified table
                // includes index name, index id, key ordinal, column name
                sql = "SELECT i.name AS [Index_Name], (case ic.key_ordinal when 0 then cast(1 as tinyint) else ic.key_ordinal end) AS [ID], clmns.name AS [Name] FROM sys.tables AS tbl INNER JOIN sys.indexes AS i ON (i.index_id > ? and i.is_hypothetical = ? and i.is_primary_key = ? and i.is_unique_constraint = ?) AND (i.object_id=tbl.object_id) INNER JOIN sys.index_columns AS ic ON (ic.column_id > ? and (ic.key_ordinal > ? or ic.partition_ordinal = ? or ic.is_included_column != ?)) AND (ic.index_id=CAST(i.index_id AS int) AND ic.object_id=i.object_id) INNER JOIN sys.columns AS clmns ON clmns.object_id = ic.object_id and clmns.column_id = ic.column_id WHERE (tbl.name= ? and SCHEMA_NAME(tbl.schema_id)= ?) ORDER BY [Index_Name] ASC, [ID] ASC";
                // Here is_primary_key and is_unique_constraint are both bound to 0, so indexes
                // that back those constraints are excluded on SQL Server.
                parameters = new object[] { 0, 0, 0, 0, 0, 0, 0, 0, tableName, oleDbHelper.SchemaOwner };
            }

            DataTable dtIndexes = oleDbHelper.ExecuteDataTable(sql, parameters);
            if (dtIndexes != null && dtIndexes.Rows.Count > 0)
            {
                string curIndex = "";
                string name = "";
                string indexSql = "";
                // Rows of one index must be consecutive; a change of name closes the pending
                // index. For example, rows (IX1,A), (IX1,B), (IX2,C) give "CREATE INDEX IX1 ON
                // T(A, B)" when IX2 appears, and IX2 is written after the loop.
                foreach (DataRow row in dtIndexes.Rows)
                {
                    name = row["Index_Name"].ToString();
                    // a new index
                    if (!string.IsNullOrEmpty(curIndex) && name != curIndex && indexSql.Length > 0)
                    {
                        indexSchemaSQL.Add(string.Format("CREATE INDEX {0} ON {1}({2})", curIndex, tableName, indexSql));
                        indexSql = "";
                    }
                    // on Oracle skip indexes that belong to a unique constraint
                    if (oleDbHelper.IsOracle && _constraints.ContainsKey(name))
                    {
                        // Unique-constraint indexes are dropped here, because the table statement
                        // already creates the UNIQUE constraint; this relies on _constraints being
                        // filled beforehand.
                        name = "";
                    }
                    else
                    {
                        indexSql = string.Format("{0}{1}{2}", indexSql, (indexSql.Length > 0 ? ", " : ""), row["Name"].ToString());
                        curIndex = name;
                    }
                }

                // use the last one since no more indexes
                if (curIndex.Length > 0 && indexSql.Length > 0)
                {
                    indexSchemaSQL.Add(string.Format("CREATE INDEX {0} ON {1}({2})", curIndex, tableName, indexSql));
                }
            }

            return indexSchemaSQL;
        }

        /// <summary>
        /// Returns the table's foreign keys as a comma-separated list of CONSTRAINT clauses. Rows
        /// of one key must be consecutive; each change of constraint name writes out the previous
        /// key. For example, (FK1, A→P.X), (FK1, B→P.Y), (FK2, C→Q.Z) gives "CONSTRAINT FK1 FOREIGN
        /// KEY (A, B) REFERENCES P (X, Y), CONSTRAINT FK2 FOREIGN KEY (C) REFERENCES Q (Z)".
        /// </summary>
        private string GenerateForeignKeySQL(IOleDbHelper oleDbHelper, string tableName)
        {
            string fkSQL = "";
            string sql = "";
            object[] parameters = null;

            if (oleDbHelper.IsOracle)
            {
                // Pairs each local column with the referenced column at the same position. The
                // cascade flags are fixed at 0, so Oracle keys never get cascade clauses.
                sql = "select a.constraint_name as \"constname\", a.column_name as \"colname\", c.table_name as \"tablename\", c.column_name as \"fkcolname\", 0 as \"delcascade\", 0 as \"upcascade\" " + "from user_cons_columns a, user_constraints b, user_cons_columns c where a.table_name = ? and a.constraint_name = b.constraint_name " + "and b.constraint_type = ? and b.r_constraint_name = c.constraint_name and a.position = c.position order by a.constraint_name, a.position";
                parameters = new object[] {tableName, "R"};
            }
            else
            {
                // script to get foreign key column and column information for the specified table
                // includes foreign key name, column name, table name of the FK, column name of the FK, if delete cascade, if update cascade
                sql = "select Fk.name as 'constname', col_name(Fk.parent_object_id, Fk_Cl.parent_column_id) as 'colname', TbR.name as 'tablename', col_name(Fk.referenced_object_id, Fk_Cl.referenced_column_id) as 'fkcolname', Fk.delete_referential_action as 'delcascade', Fk.update_referential_action as 'upcascade' from sys.foreign_keys Fk left outer join sys.tables TbR on TbR.object_id = Fk.referenced_object_id inner join sys.foreign_key_columns Fk_Cl on Fk_Cl.constraint_object_id = Fk.object_id where Fk.parent_object_id = object_id(?) order by Fk.object_id, Fk_Cl.constraint_column_id";
                // object_id() resolves the bare table name, so on SQL Server this query does not
                // filter by SchemaOwner.
                parameters = new object[] {tableName};
            }

            DataTable dtFKs = oleDbHelper.ExecuteDataTable(sql, parameters);
            if (dtFKs != null && dtFKs.Rows.Count > 0)
            {
                string curTable = "";
                string curFKSql = "";
                string columnSql = "";
                string fkColumnSql = "";
                string tableName2 = "";
                string fkName = "";
                int isDeleteCascade = 0; // NO_ACTION = 0, CASCADE = 1,SET_NULL = 2, SET_DEFAULT = 3
                int isUpdateCascade = 0; // NO_ACTION = 0, CASCADE = 1,SET_NULL = 2, SET_DEFAULT = 3
                int prevDelCascade = 0;
                int prevUpCascade = 0;
                foreach (DataRow row in dtFKs.Rows)
                {
                    tableName2 = row["tablename"].ToString();
                    fkName = row["constname"].ToString();
                    isDeleteCascade = Convert.ToInt32(row["delcascade"]); // NO_ACTION = 0, CASCADE = 1,SET_NULL = 2, SET_DEFAULT = 3
                    isUpdateCascade = Convert.ToInt32(row["upcascade"]); // NO_ACTION = 0, CASCADE = 1,SET_NULL = 2, SET_DEFAULT = 3
                    // a new foreign key
                    if (!string.IsNullOrEmpty(curTable) && fkName != curTable)
                    {
                        // The format arguments are out of order: {3} is the leading separator and
                        // {1} is the referenced table. Only action 1 (CASCADE) produces a clause,
                        // so actions 2 and 3 are left out.
                        fkSQL += string.Format("{3}CONSTRAINT {0} FOREIGN KEY ({2}) REFERENCES {1} ({4}){5}{6}", curTable, curFKSql, columnSql, (fkSQL.Length > 0 ? ", " : ""), fkColumnSql, (1 == prevUpCascade ? " ON UPDATE CASCADE" : ""), (1 == prevDelCascade ? " ON DELETE CASCADE" : ""));
                        columnSql = "";
                        fkColumnSql = "";
                    }

                    columnSql = string.Format("{0}{1}{2}", columnSql, (columnSql.Length > 0 ? ", " : ""), row["colname"].ToString());
                    fkColumnSql = string.Format("{0}{1}{2}", fkColumnSql, (fkColumnSql.Length > 0 ? ", " : ""), row["fkcolname"].ToString());

                    // Keeps the referenced table and the cascade flags of this row, to be written
                    // when the next constraint starts.
                    curFKSql = tableName2;
                    curTable = fkName;
                    prevDelCascade = isDeleteCascade;
                    prevUpCascade = isUpdateCascade;
                }

                // use the last one since no more foreign keys
                fkSQL += string.Format("{3}CONSTRAINT {0} FOREIGN KEY ({2}) REFERENCES {1} ({4}){5}{6}", fkName, tableName2, columnSql, (fkSQL.Length > 0 ? ", " : ""), fkColumnSql, (1 == isUpdateCascade ? " ON UPDATE CASCADE" : ""), (1 == isDeleteCascade ? " ON DELETE CASCADE" : ""));
            }

            return fkSQL;
        }

        /// <summary>
        /// Writes one UNIQUE clause per constraint found in _uqColumns and records each constraint
        /// name in _constraints. A change of constraint name between entries closes the current
        /// clause. For example, {A: UQ1, B: UQ1, C: UQ2} gives "CONSTRAINT UQ1 UNIQUE (A, B),
        /// CONSTRAINT UQ2 UNIQUE (C)". The tableName and oleDbHelper arguments are not read here.
        /// </summary>
        private string GenerateUniqueConstraintSQL(IOleDbHelper oleDbHelper, string tableName)
        {
            string sql = "";
            if (_uqColumns.Count > 0)
            {
                // build the unique constraint SQL using information previously loaded
                string curname = "";
                string name = "";
                string colNames = "";
                foreach (KeyValuePair<string, string> ukl in _uqColumns)
                {
                    name = ukl.Value;
                    // add the constraints
                    if (!_constraints.ContainsKey(name))
                    {
                        _constraints.Add(name, 1);
                    }

                    // a new unique
                    if (!string.IsNullOrEmpty(curname) && name != curname)
                    {
                        sql += string.Format("{2}CONSTRAINT {0} UNIQUE ({1})", curname, colNames, (sql.Length > 0 ? ", " : ""));
                        colNames = "";
                    }

                    colNames = string.Format("{0}{1}{2}", colNames, (colNames.Length > 0 ? ", " : ""), ukl.Key);
                    curname = name;
                }

                // add the last unique constraint
                sql += string.Format("{2}CONSTRAINT {0} UNIQUE ({1})", name, colNames, (sql.Length > 0 ? ", " : ""));
            }
            return sql;
        }

        /// <summary>
        /// Fills _uqColumns; this must run before the column pass and before
        /// GenerateUniqueConstraintSQL.
        /// </summary>
        private void LoadUniqueColumns(IOleDbHelper oleDbHelper, string tableName)
        {
            string sql = "";
            object[] parameters = null;
            if (oleDbHelper.IsOracle)
            {
                sql = "select a.constraint_name as \"name\", b.column_name as \"colname\" " + "from user_constraints a, user_cons_columns b where a.constraint_type= ? and a.table_name = ? and a.constraint_name = b.constraint_name";
                parameters = new object[] {"U", tableName};
            }
            else
            {
                // script to get unique constraint and constraint column information for the specified table
                // includes unique constraint name, column name
                sql = "select a.name, col_name(b.id, d.column_id) as colname from sys.sysobjects a, sys.sysobjects b, sys.indexes c, sys.index_columns d " + "where a.xtype = ? AND a.parent_obj = b.id and b.name = ? and a.name = c.name and c.object_id = b.id and c.index_id = d.index_id and c.object_id = d.object_id";
                parameters = new object[] {"UQ", tableName};
            }

            DataTable dtConstraints = oleDbHelper.ExecuteDataTable(sql, parameters);
            if (dtConstraints != null && dtConstraints.Rows.Count > 0)
            {
                foreach (DataRow row in dtConstraints.Rows)
                {
                    // Keyed by column name, so a column that belongs to two unique constraints
                    // makes Dictionary.Add throw ArgumentException.
                    _uqColumns.Add(row["colname"].ToString(), row["name"].ToString());
                }
            }
        }

        private bool IsPartOfUniqueKey(string column)
        {
            return _uqColumns.ContainsKey(column);
        }

        /// <summary>
        /// Returns the view's stored definition text from the first matching row, or an empty
        /// string when no view matches.
        /// </summary>
        private string GenerateCreateView(IOleDbHelper oleDbHelper, string viewName)
        {
            string viewDef = "";
            string sql = "";
            object[] parameters = null;
            if (oleDbHelper.IsOracle)
            {
                sql = "select text as \"Definition\" from user_views where view_name = ?";
                parameters = new object[] { viewName };
            }
            else
            {
                // script to get view definition information for the specified view
                // includes view definition
                sql = "SELECT ISNULL(smv.definition, ssmv.definition) AS [Definition] FROM sys.all_views AS v LEFT OUTER JOIN sys.sql_modules AS smv ON smv.object_id = v.object_id LEFT OUTER JOIN sys.system_sql_modules AS ssmv ON ssmv.object_id = v.object_id WHERE (v.type = ?)and(v.name= ? and SCHEMA_NAME(v.schema_id)= ?)";
                // Here "V" limits the rows to views, and the schema owner limits them to that
                // schema.
                parameters = new object[] { "V", viewName, oleDbHelper.SchemaOwner };
            }

            DataTable dt = oleDbHelper.ExecuteDataTable(sql, parameters);
            if (dt != null && dt.Rows.Count > 0)
            {
                // get the view definition
                viewDef = dt.Rows[0]["Definition"].ToString();
            }

            return viewDef;
        }

        /// <summary>
        /// Strips a default down to the text between its first and last single quote. For example,
        /// "('abc')" becomes abc, a value with no quote is returned unchanged, and doubled inner
        /// quotes such as it''s stay doubled.
        /// </summary>
        private string GetStringDefaultValue(string value)
        {
            string quote = "'";
            // return the text between the first and the last quote
            int index = value.IndexOf(quote);
            if (index >= 0)
            {
                value = value.Substring(index + quote.Length);
                index = value.LastIndexOf(quote);
                if (index >= 0)
                {
                    value = value.Substring(0, index);
                }
            }

            return value;
        }
    }
}
