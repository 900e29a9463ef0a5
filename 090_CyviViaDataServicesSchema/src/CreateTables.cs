/*
 * Turns an XML schema description into database statements and applies them through OleDbHelper,
 * for SQL Server or Oracle. Push and Pop, chosen by element name, fill in one Table at a time.
 * Each Table holds its create statement, standalone Alter statements for every column, foreign key
 * and unique constraint, its index statements and its seed rows. PopTable files the finished Table
 * in _tables under its upper-cased name. End then empties _tables. Referenced tables are handled
 * first; each table is either created or, if it exists, has its columns, foreign keys and unique
 * constraints brought in line, then gets its indexes and values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Xml = System.Xml;
using System.Globalization;

namespace CyviVia.DataServices.Schema
{
	/// <summary>
	/// Keeps the element currently being built in _table, _foreignKey, _uniqueConstraint and
	/// _tableIndex, so child elements are only valid between their parent's Push and Pop.
	/// </summary>
	internal class CreateTables : CreateBase
	{
		/// <summary>
		/// Maps upper-cased table name to Table; End removes each entry once it is processed, so
		/// the map doubles as the set of tables not yet applied.
		/// </summary>
		private Hashtable _tables = new Hashtable();
		/// <summary>
		/// Non-null only between PushTable and PopTable; while null, Push and Pop take the
		/// top-level branch and ignore column, key and index elements.
		/// </summary>
		protected Table _table;
		private ForeignKey _foreignKey;
		/// <summary>
		/// Upper-cased column names from the current values element's unique attribute; it
		/// accumulates across PushValues calls and is cleared only by PopValues.
		/// </summary>
		private readonly ArrayList _valuesUniqueColumns = new ArrayList();
        /// <summary>
        /// Set when a values element is met outside any table, and cleared when it closes; while
        /// set, table elements are not opened.
        /// </summary>
        private bool valuesDefinition = false;
		/// <summary>
		/// Scratch state for the foreign key being built, filled by PushForeignKey and
		/// PushForeignKeyColumn and consumed by PopForeignKey.
		/// </summary>
		private string _foreignKeyForeignTable = null;
		private string _foreignKeyColumns = null;
		private string _foreignKeyForeignColumns = null;
        private string _foreignKeyDeleteOnCascade = null;
        private string _foreignKeyUpdateOnCascade = null;
        private UniqueConstraint _uniqueConstraint;
		private TableIndex _tableIndex = null;
		/// <summary>
		/// When true, foreign keys are never built and create statements go through ConvertToRollup
		/// before running.
		/// </summary>
		private readonly bool _rollup;
		/// <summary>
		/// Used to translate character defaults in PushColumn and handed to the row writer in
		/// EnsureValues.
		/// </summary>
		private readonly Xml.XmlDocument _translations;

		/// <summary>
		/// Sql grows from "create table Name(" by appended fragments until PopTable closes it.
		/// </summary>
		protected class Table
		{
			public string Name = null;
			public string Sql = null;
			public bool rollupIdentity;
			public ArrayList ForeignTables = new ArrayList();
			public ArrayList Columns = new ArrayList();
			public ArrayList ForeignKeys = new ArrayList();
			public ArrayList UniqueConstraints = new ArrayList();
			public ArrayList Indexes = new ArrayList();
			public ArrayList Values = new ArrayList();
			/// <summary>
			/// Shared by unnamed foreign keys and indexes and incremented on each use, so FK_T_1 is
			/// followed by IX_T_2, never IX_T_1.
			/// </summary>
			public int DefaultNameIndex = 1;
		}

		/// <summary>
		/// Sql first holds the column's definition fragment and is then replaced by an "Alter table
		/// ... add ..." statement, which EnsureColumns runs when the column is missing.
		/// </summary>
		private class Column
		{
			public string Name = null;
			public string Sql = null;
			public string dataType = null;
			/// <summary>
			/// Filled by SplitDatatype; -1 is written as MAX in the definition.
			/// </summary>
			public int length = 0;
			public string defaultValue = null;
			/// <summary>
			/// True only for non-identity columns declared with null set to false.
			/// </summary>
			public bool addNullConstraint = false;
            public bool identity = false;
		}

		private class ForeignKey
		{
			public string Name = null;
			public string Sql = null;
		}

		private class UniqueConstraint
		{
			public string Name = null;
			public string Sql = null;
		}

		private class TableIndex
		{
			public string Name = null;
			public string Sql = null;
		}

		/// <summary>
		/// Builds the translations file name from path, the lower-cased language and
		/// "translations.xml"; for example, path "C:\s\" and language "EN" give
		/// "C:\s\entranslations.xml". XmlDocument.Load throws if the file cannot be read.
		/// </summary>
		public CreateTables( IOleDbHelper oleDbHelper, bool bIsRollup, string path, string xmlFile ) : base(oleDbHelper, xmlFile)
		{
			_rollup = bIsRollup;
			_translations = new Xml.XmlDocument();
			_translations.Load(path + CurrentLanguage.ToLower() + "translations.xml");
		}

		/// <summary>
		/// Takes an already loaded translations document instead of reading one from disk.
		/// </summary>
		public CreateTables( IOleDbHelper oleDbHelper, bool bIsRollup, Xml.XmlDocument translations, string xmlFile ) : base( oleDbHelper, xmlFile )
		{
			_rollup = bIsRollup;
			_translations = translations;
		}

		/// <summary>
		/// Inside a table, dispatches child elements to their builders; outside one, only table and
		/// values elements matter.
		/// </summary>
		protected override void Push(Xml.XmlNode node)
		{
			if ( null != _table )
			{
				switch ( node.Name )
				{
					case "column":			PushColumn( node ); break;
					case "primaryKey":		PushPrimaryKey( node ); break;
					case "primaryKeyColumn":	PushPrimaryKeyColumn( node ); break;
					
					// In rollup mode both foreign-key Push and Pop are skipped, so _foreignKey is
					// never touched.
					case "foreignKey":		if( !_rollup ) PushForeignKey( node ); break;
					case "foreignKeyColumn":	if( !_rollup ) PushForeignKeyColumn( node ); break;

					case "index":				PushIndex ( node ); break;
					case "indexColumn":			PushIndexColumn ( node ); break;
					case "unique":				PushUnique( node ); break;
					case "uniqueColumn":		PushUniqueColumn( node ); break;

					case "values":				PushValues( node ); break;
					case "value":				PushValue( node ); break;
				}
			}
			else
			{
				switch ( node.Name )
				{
					// A table element nested in a top-level values definition leaves _table null,
					// so its children fall to this switch and are ignored.
					case "table":
                        //We only want to create the table now if this is not part of a definition.
					    if(!valuesDefinition)
                            PushTable(node);
                        break;
					case "values":
                        //This is a values definition, it could occur anywhere in the document.
				        valuesDefinition = true;
				        break;
				}
			}
		}

		/// <summary>
		/// Mirrors Push; each Pop finishes the SQL its Push started and resets the matching scratch
		/// field.
		/// </summary>
		protected override void Pop(Xml.XmlNode node)
		{
			if ( null != _table )
			{
				switch ( node.Name )
				{
					case "table":			PopTable( node ); break;
					case "primaryKey":		PopPrimaryKey( node ); break;
					case "foreignKey":		if( !_rollup ) PopForeignKey( node ); break;
					case "index":			PopIndex ( node ); break;
					case "unique":			PopUnique( node ); break;
					case "values":			PopValues( node ); break;
				}
			}
			else if(node.Name.Equals("values"))
				valuesDefinition = false;
			
		}

		/// <summary>
		/// rollupIdentity is compared case-insensitively against YES; any other value, or none,
		/// gives false.
		/// </summary>
		private void PushTable( Xml.XmlNode node )
		{
			string name = Attribute(node, "name");
			string rollupIdentity = Attribute(node, "rollupIdentity", "NO");
			_table = new Table();
			_table.Name = name;
			_table.rollupIdentity = rollupIdentity.ToUpper().Equals("YES") ? true : false;
			_table.Sql = "create table " + name + "(";
		}

		/// <summary>
		/// Removes the trailing comma left by the last column fragment; for example, "create table
		/// T(A int,B int," becomes "create table T(A int,B int)".
		/// </summary>
		private void PopTable( Xml.XmlNode node )
		{
			if ( null != _table )
			{
				if ( _table.Sql.EndsWith(",") )
					_table.Sql = _table.Sql.Substring(0, _table.Sql.LastIndexOf(","));

				_table.Sql += ")";

				// Hashtable.Add throws on a duplicate key, so two table elements whose names
				// differ only in case cannot both be filed.
				_tables.Add( _table.Name.ToUpper(), _table );
				_table = null;
			}
		}

		/// <summary>
		/// Builds one column: the definition fragment joins the create statement and the same text,
		/// wrapped in an Alter statement, is kept for an existing table.
		/// </summary>
		private void PushColumn( Xml.XmlNode node )
		{
			Column column = new Column();
			column.Name = Attribute(node, "name");
			column.Sql = column.Name + " ";
			column.length = SplitDatatype(Attribute(node, "type"), ref column.dataType);
			column.Sql += column.dataType;
			
			switch( column.dataType.ToLower() )
			{
				case "varchar":
				case "nvarchar":
				case "char":
				case "nchar":
				case "binary":
					// A varchar with length 50 becomes "Name varchar(50)"; length -1 becomes "Name
					// varchar(MAX)". Other types get no size.
					column.Sql += "(" + ((-1 == column.length)?"MAX":column.length.ToString()) + ")";
					break;
			}

			// Identity columns get neither a default nor a not-null clause.
			if(Attribute(node, "identity", false)) 
			{
				column.identity = true;
				column.Sql += " identity";
			}
			else
			{

				// The sentinel tells a missing default attribute apart from one that is present
				// but empty.
				if ( Attribute( node, "default", "!!!@@@###") != "!!!@@@###" )
				{
					string defValue;
					column.Sql += " default ";

					defValue = Attribute(node, "default");
					switch( column.dataType.ToLower() )
					{
						case "varchar":
				        case "nvarchar":
				        case "char":
						case "nchar":
							// Character defaults are translated, then wrapped in single quotes in
							// the definition; defaultValue keeps the unquoted translated text.
							CreateTranslations trans = new CreateTranslations(this.OleDbHelper, node.BaseURI);
							defValue = trans.TranslateDefaultValue(defValue, _translations);

							column.Sql += "'" + defValue + "'";
							column.defaultValue = defValue;
							break;

						case "datetime":
							// GETDATE() and SYSDATE are kept as written; any other datetime
							// default becomes a dated literal through FormatDateValue.
							if (defValue.ToUpper().Equals("GETDATE()") || defValue.ToUpper().Equals("SYSDATE"))
							{
								column.Sql += defValue;
								column.defaultValue = defValue;
							}
							else
							{
								column.Sql += FormatDateValue(defValue);
								column.defaultValue = FormatDateValue(defValue);
							}
							break;

						default:
							column.Sql += defValue;
							column.defaultValue = defValue;
							break;
					}
				}

				if ( !Attribute( node, "null", true ) )
				{
					column.addNullConstraint = true;
					column.Sql += " not null";
				}
			}
			// Every fragment ends with a comma; PopTable or a later constraint deals with the last
			// one.
			_table.Sql += string.Format( "{0},", column.Sql);
			column.Sql = string.Format("Alter table {0} add {1}", _table.Name, column.Sql);
			_table.Columns.Add( column );
		}


		/// <summary>
		/// Parses the default with the current input language's short date pattern, so
		/// DateTime.ParseExact throws FormatException when the text does not match it.
		/// </summary>
		private string FormatDateValue( string defaultValue )
		{
			string rVal;
			//the date gets stored differently in the registry and in the schema
			//'odbc_format' means the local sql server date format
			//which is what it is in the default values definition in the schema		
			if(defaultValue.ToUpper().Equals("GETDATE()"))
				rVal = PrepSql(defaultValue);
			else
			{
				InputLanguage currentInputLanguage = InputLanguage.CurrentInputLanguage;
				CultureInfo myCultureInfo = new CultureInfo(currentInputLanguage.Culture.Name, true);
				DateTime dtDefault = DateTime.ParseExact(defaultValue , myCultureInfo.DateTimeFormat.ShortDatePattern, myCultureInfo.DateTimeFormat);

                // With a "M/d/yyyy" pattern, "2/21/2002" gives "TO_DATE('2002-02-21 00:00:00',
                // 'YYYY-MM-DD HH24:MI:SS')" on Oracle and "{ts '2002-02-21 00:00:00'}" otherwise.
                if (IsOracle)
                    rVal = string.Format("TO_DATE('{0}', 'YYYY-MM-DD HH24:MI:SS')", dtDefault.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss"));
                else
			        rVal = string.Format("{{ts '{0}'}}", dtDefault.ToString("yyyy'-'MM'-'dd' 'HH':'mm':'ss"));
			}
			return rVal;
		}

		private void PushPrimaryKey( Xml.XmlNode node )
		{
			// An unnamed key on table Orders is named PK_Orders. The column list is opened here
			// and closed by PopPrimaryKey.
			_table.Sql += string.Format( "\tconstraint {0} primary key (", Attribute( node, "name", "PK_" + _table.Name ) );
		}

		private void PushPrimaryKeyColumn( Xml.XmlNode node )
		{
			_table.Sql += string.Format( "{0},", Attribute( node, "column" ) );
		}

		private void PopPrimaryKey( Xml.XmlNode node )
		{
			// Cuts the comma after the last key column and closes the list; for example, "primary
			// key (A,B," becomes "primary key (A,B)".
			_table.Sql = _table.Sql.Substring(0, _table.Sql.LastIndexOf(','));
			_table.Sql += ")";
		}

		/// <summary>
		/// Also records the referenced table in ForeignTables, so EnsureForeignTables applies it
		/// before this one.
		/// </summary>
		private void PushForeignKey( Xml.XmlNode node )
		{
			_foreignKey = new ForeignKey();
			_foreignKeyForeignTable = Attribute( node, "foreignTable" );
			_foreignKeyColumns = "";
			_foreignKeyForeignColumns = "";
			// The first unnamed key on Orders is FK_Orders_1, and DefaultNameIndex moves on to 2.
			_foreignKey.Name = Attribute( node, "name", string.Format( "FK_{0}_{1}", _table.Name, _table.DefaultNameIndex++ ) );
            // Only an exact, case-sensitive "Cascade" in DeleteAction or UpdateAction adds a
            // cascade clause in PopForeignKey.
            _foreignKeyDeleteOnCascade = Attribute(node, "DeleteAction", "No Action");
            _foreignKeyUpdateOnCascade = Attribute(node, "UpdateAction", "No Action");
            _foreignKey.Sql = string.Format( "constraint {0} foreign key", _foreignKey.Name );

			_table.ForeignTables.Add( _foreignKeyForeignTable );
		}

		/// <summary>
		/// Local and referenced columns are collected in parallel, so their order pairs them.
		/// </summary>
		private void PushForeignKeyColumn( Xml.XmlNode node )
		{
			_foreignKeyColumns += string.Format( "{0},", Attribute( node, "column" ) );
			_foreignKeyForeignColumns += string.Format( "{0},", Attribute( node, "foreignColumn" ) );
		}

		/// <summary>
		/// Needs at least one foreignKeyColumn; with none, LastIndexOf returns -1 and Substring
		/// throws. Columns "CustId," and "Id," give " (CustId) references Customers (Id)".
		/// </summary>
		private void PopForeignKey( Xml.XmlNode node )
		{
			_foreignKey.Sql += string.Format( " ({0}) references {1} ({2})",
				_foreignKeyColumns.Substring(0, _foreignKeyColumns.LastIndexOf(',')),
				_foreignKeyForeignTable,
				_foreignKeyForeignColumns.Substring(0, _foreignKeyForeignColumns.LastIndexOf(',')) );

            if (_foreignKeyDeleteOnCascade.CompareTo("Cascade") == 0)
            {
                _foreignKey.Sql += " ON DELETE CASCADE";
            }

            if (_foreignKeyUpdateOnCascade.CompareTo("Cascade") == 0)
            {
                _foreignKey.Sql += " ON UPDATE CASCADE";
            }

            // The constraint is appended after a separating comma and has no comma after it, so
            // PopTable's trailing-comma trim does not affect it.
            if (!_table.Sql.EndsWith(","))
                _table.Sql += ",";
			
			_table.Sql += string.Format("{0}", _foreignKey.Sql);
			// The Alter form is run by EnsureForeignKeys when the table already exists.
			_foreignKey.Sql = string.Format("Alter Table {0} Add {1}", 
				_table.Name, 
				_foreignKey.Sql);

			_table.ForeignKeys.Add( _foreignKey );
			_foreignKey = null;
		}

		/// <summary>
		/// Name rules: an empty name falls back to the table name, UQ_ is prefixed when absent, and
		/// the result is cut to 30 characters.
		/// </summary>
		private void PushUnique(Xml.XmlNode node)
		{
			_uniqueConstraint = new UniqueConstraint();

			string uniqueName = ( Attribute(node, "name", "") );

			if (uniqueName.Length == 0)
				uniqueName = _table.Name;

			if (!uniqueName.StartsWith("UQ_"))
				uniqueName = string.Format("UQ_{0}", uniqueName);

			//naming convention specifies 30 char max.
			if (uniqueName.Length > 30)
				uniqueName = uniqueName.Substring(0, 30);

			// For table CustomerAddressHistoryArchive with no name, UQ_ plus 29 characters makes
			// 32, which is cut to UQ_CustomerAddressHistoryArchi.
			_uniqueConstraint.Name = uniqueName;

			_uniqueConstraint.Sql = string.Format("constraint {0} unique (", _uniqueConstraint.Name);

		}
		private void PushUniqueColumn(Xml.XmlNode node)
		{
			_uniqueConstraint.Sql += string.Format("{0},", Attribute(node, "column"));
		}
		private void PopUnique(Xml.XmlNode node)
		{
			_uniqueConstraint.Sql = _uniqueConstraint.Sql.Substring(0, _uniqueConstraint.Sql.LastIndexOf(','));
			_uniqueConstraint.Sql += ")";

			// Adds a comma only when the create statement does not already end with one; otherwise
			// a space separates the constraint.
			_table.Sql += string.Format("{0} {1}",
				_table.Sql.EndsWith(",") ? "" : ",",
				_uniqueConstraint.Sql);
			// Kept as an Alter statement for EnsureUniqueConstraint on an existing table.
			_uniqueConstraint.Sql = string.Format("Alter table {0} Add {1}", _table.Name, _uniqueConstraint.Sql);
			_table.UniqueConstraints.Add(_uniqueConstraint);
			_uniqueConstraint = null;
		}
		/// <summary>
		/// Indexes never enter the create statement; EnsureIndexes always runs them after the table
		/// exists.
		/// </summary>
		private void PushIndex( Xml.XmlNode node )
		{
			_tableIndex = new TableIndex();
			_tableIndex.Name = Attribute( node, "name", string.Format( "IX_{0}_{1}", _table.Name, _table.DefaultNameIndex++ ) );
			_tableIndex.Sql = string.Format( "create index {0} on {1}(", _tableIndex.Name, _table.Name );
		}

		private void PushIndexColumn( Xml.XmlNode node )
		{
			_tableIndex.Sql += string.Format( "{0},", Attribute( node, "column" ) );
		}

		private void PopIndex( Xml.XmlNode node )
		{
			_tableIndex.Sql = _tableIndex.Sql.Substring(0, _tableIndex.Sql.LastIndexOf(',') );
			_tableIndex.Sql += ")";
			_table.Indexes.Add( _tableIndex );
			_tableIndex = null;
		}

		/// <summary>
		/// Splits the unique attribute on commas, trimming and upper-casing each part; for example,
		/// "code, name" gives CODE and NAME. An absent or empty attribute yields a single empty
		/// entry and adds nothing.
		/// </summary>
		protected void PushValues( Xml.XmlNode node )
		{
			string[] unique = Attribute(node, "unique", "").ToLower().Split(',');

			for(int i = 0; i < unique.Length; i++)
			{
				unique[i] = unique[i].Trim().ToUpper();
			}
			if((unique.Length != 1)||(!unique[0].Equals("")))
				_valuesUniqueColumns.AddRange(unique); 
		}

		/// <summary>
		/// Turns one value element into a row for the table-value writer; an element with no
		/// attributes is skipped.
		/// </summary>
		protected void PushValue( Xml.XmlNode node )
		{
			if( 0 == node.Attributes.Count )
				return;

			ArrayList uniqueValues = new ArrayList();
            Dictionary<string, string> colValues = new Dictionary<string, string>();
			ArrayList insertColNames = new ArrayList();
			ArrayList insertColValues = new ArrayList();
			bool update = false;

			//loop through attributes as name/value pairs.
			foreach( Xml.XmlAttribute att in node.Attributes )
			{
				// The text "null", in any case, becomes a null value.
				string value = ((string)att.Value).ToLower() == "null" ? null : att.Value;
				if( att.Name.ToLower().CompareTo("update") == 0) 
                    update = Convert.ToBoolean(value);
				else
				{
					if( _valuesUniqueColumns.Contains( att.Name.ToLower() ) && value != null )
						uniqueValues.Add( value );

					// Keys are upper-cased, so two attributes whose names differ only in case make
					// Dictionary.Add throw.
					colValues.Add( att.Name.ToUpper(), value );
					insertColNames.Add( att.Name.ToUpper() );
					insertColValues.Add( value );
				}
                
			}

            // Only columns pushed before this value element are seen, so columns must precede the
            // values in the table.
            string tableIdnName = IdentityColumn();

            ITableValue tblValue = DBProvider.GetTableValueInstance();
			tblValue.tableName        = _table.Name;
			// Without an identity column the first unique column is used; with neither, indexing
			// the empty list throws ArgumentOutOfRangeException.
			tblValue.tableIdnName     = tableIdnName.Length > 0 ? tableIdnName : (string)_valuesUniqueColumns[0];
			tblValue.update           = update;
			tblValue.uniqueColumnNames.AddRange(_valuesUniqueColumns);
			tblValue.columnValues     = colValues;
			tblValue.insertColumns    = insertColNames;
			tblValue.insertValues     = insertColValues;
			_table.Values.Add(tblValue);
		}

        /// <summary>
        /// Scans columns in declaration order and stops at the first identity.
        /// </summary>
        private string IdentityColumn()
        {
            // Returns Column name that has 'identity' attribute equal to 'True', if there is one

            string rVal = "";
            foreach (Column column in this._table.Columns)
            {
                if (column.identity)
                {
                    rVal = column.Name;
                    break;
                }
            }
            return rVal;
        }

	    /// <summary>
	    /// Ends the values block, so unique columns from one block do not carry into the next.
	    /// </summary>
	    private void PopValues( Xml.XmlNode node )
		{
			_valuesUniqueColumns.Clear();
            valuesDefinition = false;
		}

		/// <summary>
		/// Hashtable order is unspecified, so each pass takes any remaining table;
		/// ExecuteCreateTable removes it, along with any referenced tables it applied, so the loop
		/// ends.
		/// </summary>
		protected override void End()
		{
            while (_tables.Count > 0)
            {
                IEnumerator myEnumerator = _tables.GetEnumerator();
                myEnumerator.MoveNext();
                Table currentTable = ((Table)((DictionaryEntry)myEnumerator.Current).Value);

                this.ExecuteCreateTable(currentTable);
            }
		}

        /// <summary>
        /// Removal comes first, before the referenced tables are handled, so a table that is
        /// already being applied is never entered again.
        /// </summary>
        private void ExecuteCreateTable(Table table)
        {
            _tables.Remove(table.Name.ToUpper());

            //we have to make sure our foreign tables are created first and
            //we need this way to make sure the validity of db
            this.EnsureForeignTables(table);

            this.EnsureTable(table);

            this.EnsureIndexes(table);

            this.EnsureValues(table);


        }

        /// <summary>
        /// Only referenced tables defined in this document and still pending are applied here; a
        /// table that references itself is skipped by the name check.
        /// </summary>
        private void EnsureForeignTables(Table table)
        {
            if (table.ForeignTables.Count > 0)
            {
                foreach (string tableName in table.ForeignTables)
                {
                    if ((_tables.ContainsKey(tableName.ToUpper()))
                        && (tableName != table.Name))
                    {
                        ExecuteCreateTable((Table)this._tables[tableName.ToUpper()]);
                    }
                }
            }
        }

        /// <summary>
        /// Looks the table up in the OLE DB Tables rowset, restricted by schema owner and
        /// upper-cased name. No row means create; otherwise the existing table is aligned.
        /// </summary>
        private void EnsureTable(Table table)
        {
            DataTable dataTable = null;

            try
            {
                dataTable = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                    new object[] { null, this.OleDbHelper.SchemaOwner, table.Name.ToUpper() });

                if (dataTable.Rows.Count == 0)
                {
                    this.CreateNewTable(table);
                }
                else
                {
                    this.EnsureColumns(table);

                    this.EnsureForeignKeys(table);

                    this.EnsureUniqueConstraint(table);
                }
            }
            catch (Exception exc)
            {
                this.Log("ERROR", exc.ToString());
                this.Log("ERROR", string.Format("SQL: {0}", table.Name));
            }
        }

        /// <summary>
        /// Stale Oracle sequences and triggers are dropped before the transaction begins. Create
        /// table, sequence and trigger then commit together or are rolled back together.
        /// </summary>
        private void CreateNewTable(Table table)
        {
            CheckOracleIdentityExistence(table);
            OleDbTransaction transaction = this.OleDbHelper.GetTransaction();

            try
            {
                string sql;
                if (_rollup == true)
                {
                    // The IDENTITY check below runs on the converted text, so a rollupIdentity
                    // table, whose identity became NOT NULL, gets no sequence or trigger.
                    sql = this.ConvertToRollup(table.Sql, table.rollupIdentity);
                }
                else
                {
                    sql = table.Sql;
                }

                this.OleDbHelper.ExecuteNonQuery(transaction, CommandType.Text, this.PrepSql(sql), null);


                // Oracle identity column is set to a Sequence and Trigger
                // rather than directly to Identity
                if (IsOracle && sql.ToUpper().IndexOf("IDENTITY") >= 0)
                {
                    // Create Sequence
                    this.OleDbHelper.ExecuteNonQuery(transaction, CommandType.Text,
                        "CREATE SEQUENCE " + table.Name + "SEQ", null);

                    // Create Trigger
                    this.OleDbHelper.ExecuteNonQuery(transaction, CommandType.Text,
                        CreateTrigger(table.Name), null);
                }

                transaction.Commit();
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                // Rethrown to EnsureTable, which logs it.
                throw ex;
            }
        }

        /// <summary>
        /// Existence checks use the upper-cased names TABLESEQ and TABLEBI, while the drop
        /// statements use the table name as written.
        /// </summary>
        private void CheckOracleIdentityExistence(Table table)
        {
            // We have to check if a Sequence or Trigger for this table exists. 
            // If they do, we must delete them in case the database schema has changed, and we are re-creating them.
            if (IsOracle && table.Sql.ToUpper().IndexOf("IDENTITY") >= 0) // Identity keyword = is a Sequence and Trigger table
            {
                // Check for a Sequence and Delete if it does, so it can be recreated
                if (this.OleDbHelper.DoesSequenceExist(table.Name.ToUpper() + "SEQ"))
                    this.OleDbHelper.ExecuteNonQuery("DROP SEQUENCE " + table.Name + "SEQ");

                // Check for a Trigger and Delete if it does, so it can be recreated
                if (this.OleDbHelper.DoesTriggerExist(table.Name.ToUpper() + "BI"))
                    this.OleDbHelper.ExecuteNonQuery("DROP TRIGGER " + table.Name + "BI");
            }

        }
        /// <summary>
        /// Upper-cases the whole statement, names and default literals included; with
        /// rollupIdentity, "Id int identity" becomes "ID INT NOT NULL".
        /// </summary>
        private string ConvertToRollup(string sql, bool rollupIdentity)
        {
            string postSQL = sql.ToUpper();
            if (rollupIdentity)
            {
                postSQL = postSQL.Replace(" IDENTITY", " NOT NULL");
            }

            return postSQL;
        }

        /// <summary>
        /// Fills the column named table name plus _Idn from the table's sequence; for Orders the
        /// trigger is OrdersBI and fills :NEW.Orders_Idn from OrdersSEQ.NEXTVAL.
        /// </summary>
        private string CreateTrigger(string tableName)
        {
            return "CREATE OR REPLACE TRIGGER " + tableName + "BI BEFORE INSERT ON "
                + tableName + " FOR EACH ROW BEGIN SELECT "
                + tableName + "SEQ.NEXTVAL INTO :NEW." + tableName + "_Idn FROM Dual; END; ";
        }

        /// <summary>
        /// Works column by column on an existing table: missing columns are added and back-filled,
        /// then defaults, sizes and not-null rules are adjusted. Identity columns are never
        /// touched.
        /// </summary>
        private void EnsureColumns(Table table)
        {
            string sql = "";

            foreach (Column column in table.Columns)
            {
                try
                {
                    if (-1 == column.Sql.ToUpper().IndexOf("IDENTITY"))
                    {
                        int index = -1;
                        sql = "";

                        DataTable columns = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Columns,
                            new object[] { null, this.OleDbHelper.SchemaOwner, table.Name.ToUpper(), column.Name.ToUpper() });

                        if (columns.Rows.Count > 0)
                        {
                            // The one-based ORDINAL_POSITION becomes a zero-based index; it stays
                            // -1 when the Columns rowset has no such column.
                            index = Convert.ToInt32(columns.Rows[0]["ORDINAL_POSITION"].ToString()) - 1;
                        }

                        //the column doesn't exist at all so we just need to add it, no need to fix it.
                        if (-1 == index)
                        {
                            this.OleDbHelper.ExecuteNonQuery(this.PrepSql(column.Sql));

                            // Fills the rows that existed before the column was added with the XML
                            // default.
                            if (column.defaultValue != null && column.defaultValue != string.Empty)
                            {
                                try
                                {
                                    string defaultValue = column.defaultValue;
                                    if (column.dataType.ToLower().IndexOf("char") >= 0 || column.dataType.ToLower().IndexOf("text") >= 0)
                                    {
                                        // Character and text defaults go through Prep; a datetime
                                        // default already holds its SQL literal and is used as it
                                        // is.
                                        defaultValue = this.OleDbHelper.Prep(column.defaultValue);
                                    }
                                    else if (column.dataType.ToLower().IndexOf("datetime") >= 0)
                                    {
                                        defaultValue = column.defaultValue;
                                    }

                                    sql = this.PrepSql(string.Format("Update {0} set {1} = {2}", table.Name, column.Name, defaultValue));
                                    this.Log("INFO", string.Format("Ensure columns sql: {0}", sql));
                                    this.OleDbHelper.ExecuteNonQuery(sql);
                                }
                                catch (Exception exc)
                                {
                                    this.Log("ERROR", exc.ToString());
                                    this.Log("ERROR", string.Format("SQL: {0}", sql));
                                    throw;
                                }
                            }
                        }

                        // Reduces to index != -1 or addNullConstraint, so a newly added nullable
                        // column skips the alter helpers. A newly added not-null column reaches
                        // them with index -1, which selects their NOT NULL branches.
                        if (-1 != index || (-1 == index && column.addNullConstraint))
                        {
                            sql = "";

                            if (IsOracle)
                                sql = this.AlterOracleColumn(table.Name, column, index);
                            else
                                sql = this.AlterSQLColumn(table.Name, column, index);

                            if (sql.Length > 0)
                            {
                                this.OleDbHelper.ExecuteNonQuery(sql);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Any other error is logged and rethrown to EnsureTable, which ends the work
                    // on this table's remaining columns, foreign keys and unique constraints.
                    if (this.OleDbHelper.IsOracle && exc.Message.StartsWith("ORA-01442"))
                    {
                        // Column already not null error 
                        // Nothing to do here, ignore
                    }
                    else
                    {
                        this.Log("ERROR", exc.ToString());
                        this.Log("ERROR", string.Format("SQL: {0}", sql));
                        throw exc;
                    }
                }
            }
        }

        private string AlterOracleColumn(string tableName, Column column, int index)
        {

            //First of all we need to check whether we just need to change Default value only
            //The structure of the columns are the same. If default is different, we will alter the table
            //to meet the new restriction
            string sql = "";
            string datatype = "";
            bool isDiff = false;
            // The stored default is trimmed of trailing whitespace, then compared
            // case-insensitively; both null counts as equal and exactly one null as different. For
            // example, stored sysdate and XML SYSDATE are equal.
            string defaultValue = GetDefaultValue(tableName, column.Name);
            int columnSize = this.GetColumnSize(tableName, column.Name);

            if (defaultValue != null)
                defaultValue = defaultValue.TrimEnd(null);

            string columnDefaultValue = column.defaultValue;
            
            if (defaultValue != columnDefaultValue)
            {
                if (defaultValue != null && columnDefaultValue != null)
                {
                    if (defaultValue.ToUpper() != columnDefaultValue.ToUpper())
                    {
                        isDiff = true;
                    }                    
                }
                else
                {
                    isDiff = true;
                }
            }

            
            switch (column.dataType.ToUpper())
            {
                case "VARCHAR":
                case "NVARCHAR":
                case "CHAR":
                    datatype = this.PrepSql(column.dataType);

                    // Widens when the stored size is smaller, or rewrites at the same size when
                    // the default differs. VARCHAR(50) against XML length 100 gives "MODIFY Col
                    // VARCHAR(100) DEFAULT ..." with DEFAULT NULL when the XML has none.
                    if ((columnSize < column.length) || (//if lengths are the same but the default value is different (missing) we'll update anyway
                        ((columnSize == column.length) && (isDiff == true))))
                    {
                        sql = string.Format("ALTER TABLE {0} MODIFY {1} {2}({3}) DEFAULT {4}", tableName, column.Name, column.dataType, column.length,
                            column.defaultValue == null ? "NULL" : this.OleDbHelper.Prep(column.defaultValue));
                    }
                    else if ((-1 == index) && (column.addNullConstraint))
                    {
                        sql = string.Format("ALTER TABLE {0} MODIFY {1} {2}({3}) NOT NULL", tableName, column.Name, column.dataType, column.length);
                    }
                    break;
                // datetime columns are altered as Oracle DATE; GETDATE() and SYSDATE both become
                // DEFAULT SYSDATE.
                case "DATETIME":
                    //sysdate is Oracle equivalent to GETDATE in SQL server. We need to replace GETDATE() with sysdate
                    // so we míght need to alter column information in order to match the value in XML file and the definition in DB
                    if (isDiff)
                    {
                        if (column.defaultValue == null)
                        {
                            sql = string.Format("ALTER TABLE {0} MODIFY {1} DATE DEFAULT NULL", tableName, column.Name);
                        }
                        else
                        {
                            if (column.defaultValue.ToUpper() == "GETDATE()" || column.defaultValue.ToUpper().Equals("SYSDATE"))
                            {
                                sql = string.Format("ALTER TABLE {0} MODIFY {1} DATE DEFAULT SYSDATE", tableName, column.Name);
                            }
                            else
                            {
                                // The default already holds the TO_DATE literal built by
                                // FormatDateValue.
                                sql = string.Format("ALTER TABLE {0} MODIFY {1} DATE DEFAULT {2}", tableName, column.Name, column.defaultValue);
                            }
                        }
                    }
                    else if ((-1 == index) && (column.addNullConstraint)) // Save the not null last, this could cause the command to 
                    { // fail if the database contains null values.
                        sql = string.Format("ALTER TABLE {0} MODIFY {1} DATE NOT NULL", tableName, column.Name);
                    }
                    break;
                // Other types, NCHAR included, insert the default unquoted and change it only when
                // it differs.
                default:
                    datatype = this.PrepSql(column.dataType);
                    if (isDiff)
                    {
                        sql = string.Format("ALTER TABLE {0} MODIFY {1} {2} DEFAULT {3}", tableName, column.Name, datatype,
                        column.defaultValue == null ? "NULL" : column.defaultValue);
                    }
                    else if ((-1 == index) && (column.addNullConstraint))
                    {
                        sql = string.Format("ALTER TABLE {0} MODIFY {1} {2} NOT NULL", tableName, column.Name, datatype);
                    }
                    break;
            }
            return sql;
        }

        /// <summary>
        /// Builds one or more statements joined by ';' to run as a single command. A changed
        /// default is dropped by constraint name and added again; character columns can also be
        /// widened or made not null.
        /// </summary>
        private string AlterSQLColumn(string tableName, Column column, int index)
        {
            string sql = "";
            string sql2 = "";
            bool isDiff = false;
            string defaultValue = GetDefaultValue(tableName, column.Name);
            int columnSize = this.GetColumnSize(tableName, column.Name);

            //if default value is different. we need to update the table too
            if (defaultValue != column.defaultValue)
            {
                //first we need to drop the current default since there isn't an alter syntax to do this.
                //we'll find out the default name, then drop it.
                string SQL3 = "SELECT b.name FROM SYSOBJECTS a, SYSOBJECTS b, SYSCOLUMNS c " +
                    "WHERE a.id = b.parent_obj AND " +
                    "a.name = ? AND " +
                    "b.id = c.cdefault AND " +
                    "c.name = ?";

                // Finds the name of the default constraint bound to a column with this name on the
                // table; with no row there is nothing to drop.
                DataRow row = this.OleDbHelper.ExecuteDataRow(SQL3, new object[] { tableName, column.Name });
                if (row != null)
                {
                    string def = row["name"].ToString();
                    sql2 = string.Format("ALTER TABLE {0} DROP CONSTRAINT {1}", tableName, def);
                }
                isDiff = true;
            }


            switch (column.dataType.ToUpper())
            {
                case "VARCHAR":
                case "NVARCHAR":
                case "CHAR":
                    if (isDiff)
                    {
                        sql = sql2;
                        if (column.defaultValue != null)
                        {
                            if (sql.Length > 0)
                                sql += ";";

                            sql += string.Format("ALTER TABLE {0} ADD DEFAULT {1} FOR {2}", tableName, this.OleDbHelper.Prep(column.defaultValue), column.Name);
                        }
                    }
                    // Widens only to a larger known size; -1 means the column was not found or has
                    // a max type.
                    if ((columnSize < column.length) && (columnSize != -1))
                    {
                        if (sql.Length > 0)
                            sql += ";";

                        sql += string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2}({3})", tableName, column.Name, column.dataType, column.length);
                    }
                    if ((-1 == index) && (column.addNullConstraint))
                    {
                        if (sql.Length > 0)
                            sql += ";";

                        sql += string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2}({3}) NOT NULL", tableName, column.Name, column.dataType, column.length);
                    }
                    break;
                case "DATETIME":
                    if (isDiff)
                    {
                        sql = sql2;
                        if (column.defaultValue != null)
                        {
                            if (sql.Length > 0)
                                sql += ";";

                            // GETDATE() and SYSDATE are added unquoted; any other date default is
                            // already a formatted literal.
                            if (column.defaultValue.ToUpper() == "GETDATE()" || column.defaultValue.ToUpper().Equals("SYSDATE"))
                            {
                                sql += string.Format("ALTER TABLE {0} ADD DEFAULT {1} FOR {2}", tableName, column.defaultValue, column.Name);
                            }
                            else
                            {
                                sql += string.Format("ALTER TABLE {0} ADD DEFAULT {1} FOR {2}", tableName, column.defaultValue, column.Name);
                            }
                        }
                    }
                    else if ((-1 == index) && (column.addNullConstraint))
                    {
                        if (sql.Length > 0)
                            sql += ";";

                        sql += string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2} NOT NULL", tableName, column.Name, column.dataType);
                    }
                    break;
                default:
                    if (isDiff)
                    {
                        sql = sql2;
                        if (column.defaultValue != null)
                        {
                            if (sql.Length > 0)
                                sql += ";";

                            sql += string.Format("ALTER TABLE {0} ADD DEFAULT {1} FOR {2}", tableName, column.defaultValue, column.Name);
                        }
                    }
                    else if ((-1 == index) && (column.addNullConstraint))
                    {
                        if (sql.Length > 0)
                            sql += ";";

                        sql += string.Format("ALTER TABLE {0} ALTER COLUMN {1} {2} NOT NULL", tableName, column.Name, column.dataType);
                    }
                    break;
            }
            return sql;
        }


        /// <summary>
        /// Returns "" when the column is not found and null when it has no default. Otherwise the
        /// outer parentheses and one layer of single or double quotes are removed; for example,
        /// "((0))" gives "0" and "('abc')" gives "abc".
        /// </summary>
        private string GetDefaultValue(string tableName, string columnName)
        {
            string defaultValue = "";
            String SQL;

            object[] names = new object[] { tableName.ToUpper(), columnName.ToUpper() };


            if (IsOracle)
                SQL = "SELECT DATA_DEFAULT AS DEFVALUE FROM ALL_TAB_COLUMNS WHERE UPPER(TABLE_NAME) = ? AND UPPER(COLUMN_NAME) = ?";
            else
                SQL = "SELECT COLUMN_DEFAULT AS DEFVALUE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ? AND COLUMN_NAME = ?";

            DataRow row = this.OleDbHelper.ExecuteDataRow(SQL, names);


            if (row != null)
            {

                defaultValue = System.DBNull.Value == row["DEFVALUE"] ? null : row["DEFVALUE"].ToString();

                //sql server keeps this as (convert(datetime,'2002-02-21 00:00:00',101))
                //we just want to keep the single quote item
                while (defaultValue != null && defaultValue.StartsWith("(") && defaultValue.EndsWith(")"))
                    defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);

                //again we have to take the Oracle numbers into consideration. It may have single quote around the numbers in Oracle table
                if (defaultValue != null && defaultValue.StartsWith("'") && defaultValue.EndsWith("'"))
                    defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);

                if (defaultValue != null && defaultValue.StartsWith("\"") && defaultValue.EndsWith("\""))
                    defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns -1 when the column is not found and 0 when no length is recorded, for example
        /// for a SQL Server int whose CHARACTER_MAXIMUM_LENGTH is null.
        /// </summary>
        private int GetColumnSize(string tableName, string columnName)
        {
            int size = -1;
            String SQL;

            object[] names = new object[] { tableName.ToUpper(), columnName.ToUpper() };

            if (IsOracle)
                SQL = "SELECT DATA_LENGTH AS COLLENGTH FROM ALL_TAB_COLUMNS WHERE UPPER(TABLE_NAME) = ? AND UPPER(COLUMN_NAME) = ?";
            else
                SQL = "SELECT CHARACTER_MAXIMUM_LENGTH AS COLLENGTH FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = ? AND COLUMN_NAME = ?";

            DataRow row = this.OleDbHelper.ExecuteDataRow(SQL, names);

            if (row != null)
            {
                size = (System.DBNull.Value == row["COLLENGTH"]) ? 0 : Convert.ToInt32(row["COLLENGTH"]);
            }

            return size; //Size of varbinary(max) is -1.
        }

        /// <summary>
        /// Adds each key only when the Foreign_Keys lookup finds nothing; a failure is logged and
        /// the next key is still tried.
        /// </summary>
        private void EnsureForeignKeys(Table table)
        {
            foreach (ForeignKey fk in table.ForeignKeys)
            {
                try
                {
                    DataTable myTable = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys,
                        new object[] { null, this.OleDbHelper.SchemaOwner, table.Name.ToUpper(), null, null, null, null, null, null, null, null, null, null, null, null, fk.Name.ToUpper() });

                    if (myTable == null || myTable.Rows.Count == 0)
                    {
                        this.OleDbHelper.ExecuteNonQuery(this.PrepSql(fk.Sql));
                    }
                }
                catch (Exception exc)
                {
                    this.Log("ERROR", exc.ToString());
                }
            }
        }
        /// <summary>
        /// Adds each constraint only when no existing object with its name is found; failures are
        /// logged per constraint and do not stop the rest.
        /// </summary>
        private void EnsureUniqueConstraint(Table table)
        {
            foreach (UniqueConstraint uq in table.UniqueConstraints)
            {
                try
                {
                    int count = 0;
                    if (IsOracle)
                    {

                        count = DoesUQConstraintExistOracle(table.Name, uq.Name);
                    }
                    else
                    {
                        count = DoesUQConstraintExistSQL(table.Name, uq.Name);
                    }

                    if (0 == count)
                    {
                        this.OleDbHelper.ExecuteNonQuery(this.PrepSql(uq.Sql));
                    }
                }
                catch (Exception exc)
                {
                    this.Log("ERROR", string.Format("SQL: {0}", uq.Sql));
                    this.Log("ERROR", exc.ToString());
                }
            }
        }

        // SQL Server Key - Ensure unique constraint exists
        private int DoesUQConstraintExistSQL(string tableName, string constraintName)
        {
            // The Table_Constraints restrictions are ordered constraint catalog, schema and name,
            // then table catalog, schema and name; the names are passed as given, not upper-cased.
            DataTable myTable = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Table_Constraints,
                new object[] { null, null, constraintName, null, this.OleDbHelper.SchemaOwner, tableName });
            return myTable.Rows.Count;
        }

        // Oracle Key - Ensure unique constraint exists
        private int DoesUQConstraintExistOracle(string tableName, string constraintName)
        {
            //use UPPER to address upper/lower case issue
            int count = Convert.ToInt32(this.OleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM USER_INDEXES WHERE INDEX_NAME = ?",
                 new object[] { constraintName.ToUpper() }));

            // An index with the name counts as present before USER_CONSTRAINTS is checked, so
            // either one prevents the add.
            if (count == 0)
            {
                count = Convert.ToInt32(this.OleDbHelper.ExecuteScalar("SELECT COUNT(*) FROM USER_CONSTRAINTS WHERE CONSTRAINT_NAME = ?",
                    new object[] { constraintName.ToUpper() }));
            }
            return count;
        }

        /// <summary>
        /// Runs for both new and existing tables; an index is created only when the Indexes rowset
        /// has no match for its name on this table.
        /// </summary>
        private void EnsureIndexes(Table table)
        {
            foreach (TableIndex index in table.Indexes)
            {
                try
                {
                    DataTable myTable = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Indexes,
                        new object[] { null, this.OleDbHelper.SchemaOwner, index.Name.ToUpper(), null, table.Name.ToUpper() });

                    if (myTable.Rows.Count == 0)
                    {
                        this.OleDbHelper.ExecuteNonQuery(this.PrepSql(index.Sql));
                    }
                }
                catch (Exception exc)
                {
                    // Indexes are NOT CRITICAL, so we don't alert if the index can't be created.
                    // Oracle: ORA-01408: such column list already indexed is
                    // addresses this case. Literally skip to next value and do nothing.
                    if (this.OleDbHelper.IsOracle && exc.Message.StartsWith("ORA-01408:"))
                    {
                    }
                    else
                    {
                        this.Log("ERROR", string.Format("Index SQL: {0}", this.PrepSql(index.Sql)));
                        this.Log("ERROR", exc.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// A fresh table-value writer, disposed afterwards, receives the rows collected by
        /// PushValue after the table has been created or aligned.
        /// </summary>
        protected void EnsureValues(Table table)
        {
            using (ITableValue tblValue = DBProvider.GetTableValueInstance())
            {
                tblValue.OleDBHelper = this.OleDbHelper;
                if (null != _translations)
                    tblValue.TranslationFile = _translations;

                tblValue.EnsureValues(table.Values, table.Name);
            }
        }

        private void WriteEvent( string message )
        {
            System.Diagnostics.EventLog.WriteEntry( "CyviVia.ManagementSuite.Database.dll", message );
        }
	}
}
