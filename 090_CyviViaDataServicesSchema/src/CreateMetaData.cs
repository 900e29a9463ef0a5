/*
 * Turns a schema XML description into rows in the metadata tables. Push handles each element by
 * its name. Table, column, viewcolumn and list elements build Table and Column objects in memory,
 * which Pop collects into _tables. Data elements are inserted at once into the table named by the
 * latest metatable element, and the schema element sets the version. End then writes the
 * METASYSTEMS row and, for every table flagged metaAdd, links a METAOBJECTS row through
 * METAOBJRELATIONS and METAOBJATTRRELATIONS to METAATTRIBUTES rows. It then fills empty relation
 * bitmaps and adds the current Windows user. MetaColumnHelper adds one display-name column for
 * each language column the database actually has.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Text;
using System.Security.Principal;

namespace CyviVia.DataServices.Schema
{
	internal class CreateMetaData : CreateBase
	{
		/// <summary>
		/// Attributes of one column or viewcolumn element. Flags such as pkey stay as text and are
		/// compared later: pkey must equal "Yes" exactly to count as a key. tableType stays a
		/// string until Convert.ToInt32 when relations are written.
		/// </summary>
		private class Column
		{
			public string		name;
			public string		definitionname;
			public string		displayname;
			public string		datatype;
			public string		parent;
			public string		derived;
			public string		userdefined;
			public string		pkey;
			public int			length;
			public string		displaymask;
			public string		image;
			public string		tableType;
			public int			required;
			public int			unique;
			public int			assetSummary;
			public int			displayOrder;
			public int			displayType;
			public int			isKey;
			public string		listRelation;
			public string		foreignKey;
			public string		inputMask;
		}

		/// <summary>
		/// One table element with its columns and view columns in XML order. Only tables whose
		/// isMetaData (metaAdd) is true are written by End.
		/// </summary>
		private class Table
		{
			public string				Name;
			public string				View;
			public string				DefinitionName;
			public string				DisplayName;
			public string				Parent;
			public string				ParentRelation;
			public string				IdentityColumn;
			public bool					isMetaData;
			public bool					isEquiJoin;
			public int					Idn;
			public ArrayList			columns			= new ArrayList();
			public ArrayList			viewcolumns		= new ArrayList();
			public string				UserDefinedType;
			public string				Image;
			public string				rollup;
		}

		// The Meta Column Fields Helper class will abstract the locale specific columns away from the requested columns
		private class MetaColumnHelper
		{
			/// <summary>
			/// Set by GetColumns and read by GetValues, so GetColumns must run first on the same
			/// helper for the language values to line up with the language columns.
			/// </summary>
			private string[] _columns;
			private int _numLangs;
			IOleDbHelper _oleDbHelper;
			string _tableName;

			/// <summary>
			/// Returns the language codes from the fixed list that exist as columns of tableName,
			/// in the list's order. For example, if the table has FRA and ENU columns, the result
			/// is ["ENU","FRA"].
			/// </summary>
			public string[] GetLanguageColumnsForTable(string tableName)
			{
				List<string> columnsForTable = GetColumnsForTable(tableName);

				// Check that there are available translation columns in the database
				string[] langCode = new string[] { "ENU", "DEU", "FRA", "JPN", "CHS", "PTB", "ESP", "CHT", "RUS", "KOR" };
				List<string> availLangs = new List<string>();

				foreach (string s in langCode)
				{
					string upperField = s.ToUpper();
					if (columnsForTable.Contains(upperField)) {
						availLangs.Add(upperField);
					}
				}

				return availLangs.ToArray();
			}

			/// <summary>
			/// The restriction array follows the OLE DB Columns order: catalog (null, so any),
			/// schema owner, then table name. Names are trimmed and upper-cased so they can be
			/// compared directly with the upper-case language codes; DBNull names are skipped.
			/// </summary>
			public List<string> GetColumnsForTable(string tableName)
			{
				string owner = _oleDbHelper.SchemaOwner;
				DataTable metaColumns = _oleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new Object[] { null, owner, tableName });

				List<string> columnList = new List<string>(metaColumns.Rows.Count);

				foreach (DataRow row in metaColumns.Rows)
				{
					object columnName = row["COLUMN_NAME"];

					if (columnName != DBNull.Value)
					{
						columnList.Add(columnName.ToString().Trim().ToUpper());
					}
				}

				return columnList;
			}

			public MetaColumnHelper(IOleDbHelper oleDbHelper, string tableName)
			{
				_oleDbHelper = oleDbHelper;
				_tableName = tableName;
			}

			/// <summary>
			/// Appends displayName once per language column found by the last GetColumns call. For
			/// example, required [name, 1] with two languages gives [name, 1, displayName,
			/// displayName], matching [cols..., ENU, FRA].
			/// </summary>
			public object[] GetValues(object[] requiredValues, string displayName)
			{
				List<object> values = new List<object>(requiredValues);
				for (int i = 0; i < _numLangs; i++)
				{
					values.Add(displayName);
				}

				return values.ToArray();
			}

			// Takes the functional and required columns, and adds the columns for the language pack
			public string[] GetColumns(string[] requiredColumns)
			{
				List<string> combinedColumns = new List<string>();

				combinedColumns.AddRange(requiredColumns);
				string[] tempLangs = GetLanguageColumnsForTable(_tableName);
				_numLangs = tempLangs.Length;
				combinedColumns.AddRange(tempLangs);

				_columns = combinedColumns.ToArray();
				return _columns;
			}
		}

		private DateTime			_timeDate		= DateTime.Now;
		private string				_server;
		private string				_metaTableName;
		private string				_tableName;
		private Table				_table;
		private ArrayList			_tables			= new ArrayList();
		private string				_version;
		private bool				_rollup;
		private readonly XmlDocument	_translations;
		private readonly IOleDbHelper	_oleDbHelper;

		// Meta Column Fields Helper objects
		MetaColumnHelper _metaObjectColumns;
		MetaColumnHelper _metaAttrColumns;

		/// <summary>
		/// Both helpers are bound to their table names here; their language columns are looked up
		/// lazily on each GetColumns call.
		/// </summary>
		public CreateMetaData( IOleDbHelper oleDbHelper, bool bRollup, XmlDocument translations, string server, string xmlFile ) : base( oleDbHelper, xmlFile )
		{	
			_server				= server;
			_rollup				= bRollup;
			_translations		= translations;
			_oleDbHelper		= oleDbHelper;
			_metaObjectColumns	= new MetaColumnHelper(_oleDbHelper, "METAOBJECTS");
			_metaAttrColumns	= new MetaColumnHelper(_oleDbHelper, "METAATTRIBUTES");
		}

		/// <summary>
		/// Old constructor that creates the _translation document from the given path
		/// and language
		/// </summary>
		public CreateMetaData(IOleDbHelper oleDbHelper, bool bRollup, string path, string server, string xmlFile) : base(oleDbHelper, xmlFile)
		{
			_server				= server;
			_rollup				= bRollup;
			_translations		= new XmlDocument();
			_translations.Load(string.Format("{0}{1}translations.xml", path, CurrentLanguage.ToLower()));
			_oleDbHelper		= oleDbHelper;
			_metaObjectColumns	= new MetaColumnHelper(_oleDbHelper, "METAOBJECTS");
			_metaAttrColumns	= new MetaColumnHelper(_oleDbHelper, "METAATTRIBUTES");
		}

	
		/// <summary>
		/// Element names not listed here are ignored. Column, viewcolumn and list handlers write
		/// into _table, so they rely on a table element having been pushed before them.
		/// </summary>
		protected override void Push( XmlNode node )
		{
			switch ( node.Name )
			{
				case "metadata":
					PushMetaData( node );
					break;

				case "metatable":
					PushMetaTable( node );
					break;

				case "data":
					PushData( node );
					break;
                    
                case "table":
                    PushTable( node );
                    break;

                case "column":
                    PushColumn( node );
                    break;

                case "schema":
                    PushSchemaVersion( node );
                    break;

                case "viewcolumn":
                    PushViewColumn( node );
                    break;

                case "list":
                    PushStaticList(node);
                    break;
			}
		}

		/// <summary>
		/// Only a table element is finished here; adding it to _tables is what makes End see it.
		/// </summary>
		protected override void Pop( XmlNode node )
		{
			switch ( node.Name )
			{
				case "table":
					PopTable( node );
					break;
			}
		}

        /// <summary>
        /// Starts a fresh Table that later column elements fill. definitionName falls back to
        /// displayName, and tableType defaults to "0".
        /// </summary>
        private void PushTable( XmlNode node )
        {
            _tableName							= Attribute( node, "name");
            _table								= new Table();
            _table.Name							= _tableName;
            _table.View							= Attribute( node, "view", "");
            _table.DisplayName					= Attribute( node, "displayName", "" );
            _table.DefinitionName				= Attribute( node, "definitionName", _table.DisplayName );
            _table.Parent						= Attribute( node, "parent", ""  );
            _table.ParentRelation				= Attribute( node, "parentRelation", "" );
            _table.isMetaData					= Attribute( node, "metaAdd", false );
            _table.isEquiJoin					= Attribute( node, "equiJoin", false );
            _table.Idn							= 0;
            _table.UserDefinedType				= Attribute( node, "tableType", "0" );
            _table.Image						= Attribute( node, "image", "" );
            _table.rollup						= Attribute( node, "rollupIdentity", "" );
        }
        
        /// <summary>
        /// Defaults come from the current table: image falls back to the table image, and
        /// attributeTableType falls back to the table's tableType. The numeric attributes go
        /// through Convert.ToInt32, so non-numeric text throws FormatException. SplitDatatype
        /// returns the length and writes the base type through the ref field.
        /// </summary>
        private void PushColumn( XmlNode node )
        {
            Column column				= new Column();
            column.name					= Attribute( node, "name" );
            column.displayname			= Attribute( node, "displayName", "" );
            column.definitionname		= Attribute( node, "definitionName", column.displayname );
            column.parent				= Attribute( node, "parent", "" );
            column.derived				= Attribute( node, "derived", "cintNormal" );
            column.userdefined			= Attribute( node, "userDefined", "cintComponent" );
            column.pkey					= Attribute( node, "PK", "No" );
            column.displaymask			= Attribute( node, "displayMask", "" );
            column.image				= Attribute( node, "image", _table.Image );
            column.tableType			= Attribute( node, "attributeTableType", _table.UserDefinedType.ToString() );
            column.required				= Convert.ToInt32(Attribute( node, "required", "0" ));
            column.unique				= Convert.ToInt32(Attribute( node, "unique", "0" ));
            column.assetSummary			= Convert.ToInt32(Attribute( node, "assetSummary", "0" ));
            column.displayOrder			= Convert.ToInt32(Attribute( node, "displayOrder", "0" ));
            column.displayType			= Convert.ToInt32(Attribute( node, "displayType", "0" ));
            column.isKey				= Convert.ToInt32(Attribute( node, "isKey", "0" ));
            column.foreignKey			= Attribute( node, "foreignKey", "" );
            column.inputMask			= Attribute( node, "inputMask", "" );
            string dataType				= Attribute( node, "type" );
            column.length				= SplitDatatype( dataType, ref column.datatype );

            _table.columns.Add( column );

            bool bIdentity				= Attribute( node, "identity", false );
            if (bIdentity)
            {
                _table.IdentityColumn	= Attribute( node, "name" );
            }
            else
            {
                _table.IdentityColumn	= "";
            }
        }

		/// <summary>
		/// Walks the list to its last element. It returns null when the current table has no
		/// columns yet.
		/// </summary>
		private Column GetLastColumn()
		{
			Column	column				= null;
			int i						= 1;

			foreach ( Column col in _table.columns )
			{
				if (i++ == _table.columns.Count)
				{
					column				= col;
					break;
				}
			}

			return column;
		}

		/// <summary>
		/// A list element must follow a column of the current table; it tags that most recent
		/// column.
		/// </summary>
		private void PushStaticList(XmlNode node)
		{
			Column column				= GetLastColumn();
			column.listRelation			= Attribute( node, "parentRelation" );
		}
        
        /// <summary>
        /// View columns get no image, parent or flags. Their displaymask is always empty, which
        /// GetAttributeID compares against the stored mask.
        /// </summary>
        private void PushViewColumn( XmlNode node )
        {
            Column column				= new Column();
            column.name					= Attribute( node, "name" );
            column.displayname			= Attribute( node, "displayName", "" );
            column.definitionname		= Attribute( node, "definitionName", column.displayname );
            column.pkey					= Attribute( node, "PK", "No" );
            column.displaymask			= "";
            column.tableType			= Attribute( node, "attributeTableType", _table.UserDefinedType.ToString() );
            string dataType				= Attribute( node, "type" );
            column.length				= SplitDatatype( dataType, ref column.datatype );

            _table.viewcolumns.Add( column );
        }

        private void PushMetaTable( XmlNode node )
        {
            _metaTableName			= Attribute( node, "name" );
        }

        /// <summary>
        /// Every attribute except DataType_Idn becomes a column of the same name. i advances only
        /// for kept attributes, so values stay aligned with arrayColumns. A CreateDate attribute's
        /// text is replaced by the current time. The target table is whatever the last metatable
        /// element named.
        /// </summary>
        private void PushData( XmlNode node )
        {
            ArrayList arrayColumns		= new ArrayList();
            object[] arrayValues		= new object[node.Attributes.Count];

            int i						= 0;
            foreach ( XmlAttribute attr in node.Attributes )
            {
                if (!attr.Name.Equals("DataType_Idn"))
                {
                    arrayColumns.Add( attr.Name );

                    if (attr.Name.Equals("CreateDate"))
                    {
                        arrayValues[i]	= DateTime.Now;
                    }
                    else
                    {
                        arrayValues[i]	= attr.Value;
                    }
                    i++;
                }
            }
            
            OleDbHelper.InsertRowGetIdentity( _metaTableName, arrayColumns, arrayValues );
        }

        private void PushMetaData( XmlNode node )
        {
        }

        private void PushSchemaVersion( XmlNode node )
        {
            _version		= Attribute( node, "version" );
        }
        
        private void PopForeignKey( XmlNode node )
        {
	
        }

		private void PopTable( XmlNode node )
		{
            _tables.Add( _table );
		}

		/// <summary>
		/// The order matters. METASYSTEMS is written first, then each metaAdd table in XML order.
		/// Bitmap filling waits until every relation exists, and the admin user is added last.
		/// </summary>
		protected override void End()
		{
			try
			{
				LoadMetaSystems();

				int metaObjectsID;

				foreach( Table table in _tables )
				{
					if ( table.isMetaData == true )
					{
						// The returned METAOBJECTS id becomes the object id of the table's own
						// relation path in LoadMetaObjAttrRelations.
						metaObjectsID = LoadMetaObject( table.Name, true, table.isEquiJoin, table.DefinitionName, table.DisplayName );
						LoadMetaObjAttrRelations( table, metaObjectsID );
					}
				}
			}
			catch ( Exception ex )
			{
				throw ex;
			}

			SetBitmapsForAllOtherRelations();
			AddAdminUser();
		}

		/// <summary>
		/// For datamart XML, an empty _server becomes the machine name. A rollup appends " Rollup"
		/// to _version. Row 0 is inserted if missing, or otherwise updated with version, time and
		/// server. For other XML only MDMODIFIED on row 0 is touched.
		/// </summary>
		protected virtual void LoadMetaSystems()
		{
			if ( IsDatamartXML )
			{
				string serverName       = System.Environment.MachineName;
				
				if ( _server == "" )
				{
					_server				= serverName;
				}

				DateTime time			= DateTime.Now;

				if ( _rollup )
				{
					_version			= _version + " Rollup";
				}

				if ( !Exists( "METASYSTEMS", "SYSTEM_IDN = ?", 0 ) )
				{
					OleDbParameter[] parameters		= new OleDbParameter[8];
					parameters[0]					= OleDbHelper.Parameter( "SYSTEM_IDN", 0 );
					parameters[1]					= OleDbHelper.Parameter( "SYSTEMNAME", _server.ToUpper() );
					parameters[2]					= OleDbHelper.Parameter( "SYSTEMGUID", Guid.NewGuid().ToString() );
					// A new GUID is generated only when row 0 is created. The update branch keeps
					// the existing SYSTEMGUID.
					parameters[3]					= OleDbHelper.Parameter( "CONNECTINFO", _oleDbHelper.ConnectionString ); // the connectinfo here is for the comms server, since we can't get it at setup time
					parameters[4]					= OleDbHelper.Parameter( "DB", "" );
					parameters[5]					= OleDbHelper.Parameter( "CORESERVER", _server.ToUpper() );
					parameters[6]					= OleDbHelper.Parameter( "MDVERSION", _version );
					parameters[7]					= OleDbHelper.Parameter( "MDMODIFIED", time );
				
					this.OleDbHelper.InsertRow( "METASYSTEMS", parameters );
				}
				else
				{
					OleDbParameter[] parameters		= new OleDbParameter[3];
					parameters[0]					= OleDbHelper.Parameter( "MDVERSION", _version );
					parameters[1]					= OleDbHelper.Parameter( "MDMODIFIED", time );
					parameters[2]					= OleDbHelper.Parameter( "CORESERVER", _server );

					OleDbHelper.UpdateRowByIdn( "METASYSTEMS", "SYSTEM_IDN", 0, parameters );
				}
			}
			else
			{
				OleDbParameter[] parameters			= new OleDbParameter[1];
				DateTime time						= DateTime.Now;

				parameters[0]						= OleDbHelper.Parameter( "MDMODIFIED", time );

				OleDbHelper.UpdateRowByIdn( "METASYSTEMS", "SYSTEM_IDN", 0, parameters );
			}
		}

		/// <summary>
		/// Uses displayName as both DEF and display name, which is how GetObjectIDsByName creates
		/// placeholder objects.
		/// </summary>
		private int LoadMetaObject( string objectName, bool bIsTable, bool bIsEquiJoin, string displayName )
		{
			return LoadMetaObject(objectName, bIsTable, bIsEquiJoin, displayName, displayName);
		}

		/// <summary>
		/// Table objects are looked up by DEF, or by name when DEF is empty. Non-table objects are
		/// always inserted. Returns the existing or new METAOBJECTS_IDN.
		/// </summary>
		private int LoadMetaObject( string objectName, bool bIsTable, bool bIsEquiJoin, string defName, string displayName )
		{
			int bTable							= (bIsTable) ? 1 : 0;
			int bEquiJoin						= (bIsEquiJoin) ? 1 : 0;
			int metaObjectsID					= 0;
			DataRow objRow						= null;

			if (bIsTable)
			{ 
				// This query also selects the language columns, which the update branch reads from
				// objRow.
				DataSet dataSet					= GetObjectsByDefOrObjectName(defName, displayName);
				// Take the first row that has the same table name or DEF
				// There should be only one match
				foreach (DataRow row in dataSet.Tables[0].Rows)
				{
					int objID		= Convert.ToInt32(row["METAOBJECTS_IDN"]);
					string objName	= row["OBJECTNAME"].ToString();
					int objType		= Convert.ToInt32(row["OBJTYPE"]);
					// OBJTYPE 0 rows match on any hit. OBJTYPE 1 rows also need an exact,
					// case-sensitive name match, although SQL matched names case-insensitively.
					// For example, a table row "Computer" found for objectName "computer" is
					// skipped.
					if (objType == 0 || (objType == 1 && objName.Equals(objectName)))
					{
						metaObjectsID	= objID;
						objRow			= row;
						break;
					}

				}
			}
			
			if (objRow != null)
			{
				#region Update an existing meta object
				List<OleDbParameter> paramList = new List<OleDbParameter>();
                
				paramList.Add(OleDbHelper.Parameter("OBJECTNAME", objectName));
				paramList.Add(OleDbHelper.Parameter("OBJTYPE", bTable));
				paramList.Add(OleDbHelper.Parameter("RELTBL", bEquiJoin));

				// Determine what languages this metaobjects only has values in
				string[] langCols = _metaObjectColumns.GetLanguageColumnsForTable("METAOBJECTS");

				foreach (string langCol in langCols)
				{ 
					// Update multiple languages if they are different
					// From the current values and the database
					if (objRow[langCol].ToString() != displayName)
					{ 
						paramList.Add(OleDbHelper.Parameter(langCol, displayName));
					}
				}

				OleDbHelper.UpdateRowByIdn( "METAOBJECTS", "METAOBJECTS_IDN", metaObjectsID, paramList.ToArray());
				#endregion
			}
			else
			{
				#region Insert a new meta object
				// INVDATA is always 1 for inserted objects. GetColumns must run before GetValues
				// so _numLangs matches the language columns appended here.
				string[] columnOrder		= _metaObjectColumns.GetColumns(new string[] { "OBJECTNAME", "OBJTYPE", "INVDATA", "RELTBL", "DEF" });
				metaObjectsID				= OleDbHelper.InsertRowGetIdentity( "METAOBJECTS", 
					ConvertArrayToArrayList(columnOrder),
					// Columns set here to match the order in columnOrder
					_metaObjectColumns.GetValues(new object[] {objectName, bTable, 1, bEquiJoin, defName}, displayName));
				#endregion
			}

			return metaObjectsID;
		}


		/// <summary>
		/// Creates the relation node linking an object under parentRelationID, where 0 marks a
		/// top-level node, and returns its identity.
		/// </summary>
		private int LoadMetaObjectRelation( int parentRelationID, int objectID )
		{
			OleDbParameter[] parameters			= new OleDbParameter[2];
			parameters[0]						= OleDbHelper.Parameter("PARENTREL_IDN", parentRelationID);
			parameters[1]						= OleDbHelper.Parameter("METAOBJECTS_IDN", objectID );

			return OleDbHelper.InsertRowGetIdentity((OleDbTransaction)null, "METAOBJRELATIONS", parameters );
		}

		private void SetBitmap( int objRelationID, string bitmap)
		{
			OleDbParameter[] parameters			= new OleDbParameter[1];
			parameters[0]						= OleDbHelper.Parameter("BITMAP", bitmap);

			OleDbHelper.UpdateRowByIdn( "METAOBJRELATIONS", "METAOBJRELATIONS_IDN", objRelationID, parameters );
		}

		/// <summary>
		/// If the relation already points at an attribute that no other relation uses, that
		/// attribute is updated in place. Otherwise a new one is inserted, so shared attributes
		/// never change under other relations. Example: relation 42 uses attribute 7 and relation
		/// 50 does too; count is 1, so a new attribute is inserted.
		/// </summary>
		private int LoadMetaAttribute( Column column, int metaObjAttrRelationsID)
		{
			// Update the attribute if no other relation shares it,
			// else insert a new attribute

			int metaAttributesID				= 0;

			bool bInsert						= true;
			string sqlGetMetaAttrIds			= "SELECT COUNT(METAOBJATTRRELATIONS_IDN) FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN != ? AND METAATTRIBUTES_IDN = (SELECT METAATTRIBUTES_IDN FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?)";
			int count							= 0;
			// With no relation id (0 or less), count stays 0 but the update branch is skipped, so
			// an insert follows.
			if (metaObjAttrRelationsID > 0)
				count							= Convert.ToInt32(this.OleDbHelper.ExecuteScalar(sqlGetMetaAttrIds, metaObjAttrRelationsID, metaObjAttrRelationsID));
			
			#region Update the attribute
			if (count == 0 && metaObjAttrRelationsID > 0)
			{
				// Used to make updates to metaattr fields
				string[] columns					= {
					"ATTRNAME", "LENGTH", "DATATYPE", "DEF", "ENU", "DISPLAYMASK"};
                
				object[] parameters					= new object[] {
					column.name, column.length, column.datatype, column.definitionname, column.displayname, column.displaymask};

				metaAttributesID					= Convert.ToInt32(this.OleDbHelper.ExecuteScalar(
					"SELECT METAATTRIBUTES_IDN FROM METAOBJATTRRELATIONS WHERE METAOBJATTRRELATIONS_IDN = ?", 
					metaObjAttrRelationsID));
				this.OleDbHelper.UpdateRowByIdn("METAATTRIBUTES", "METAATTRIBUTES_IDN", 
					metaAttributesID, ConvertArrayToArrayList(columns), parameters);

				bInsert								= false;
			}
			#endregion
			#region Insert a new attribute
			if (bInsert)
			{
				// Insert a new attribute
				// Put together the query
				ArrayList arrayColumns				= new ArrayList();

				// Add the standard columns                
				foreach(string s in _metaAttrColumns.GetColumns(new string[] { "ATTRNAME", "LENGTH", "DATATYPE", "DISPLAYMASK", "DEF"}))
				{
					arrayColumns.Add(s);
				}

				metaAttributesID					= this.OleDbHelper.InsertRowGetIdentity(
					"METAATTRIBUTES", arrayColumns, _metaAttrColumns.GetValues(
					new object[] { column.name, column.length, column.datatype, column.displaymask, column.definitionname }, column.displayname));
			}
			#endregion

			return metaAttributesID;
		}

		/// <summary>
		/// Links each column to a relation path and an attribute, reusing existing rows where
		/// found. The returned id is the last relation handled.
		/// </summary>
		private int LoadMetaObjAttrRelations( Table table, int metaObjectsID )
		{
			int metaObjAttrRelationsID			= 0;
				
			int objRelation						= 0;
			int attrID							= 0;

			string[] arrayColumns				= {
				"METAATTRIBUTES_IDN", "METAOBJRELATIONS_IDN", "PKEY", "TABLENAME", "PARENTTABLE", "RELATIONSHIPTYPE", "ROLLUP" };
			// One array is reused for every insert; all seven slots are overwritten before each
			// use. ROLLUP starts as 1 but is recomputed.
			object[] parameters					= { 0, 0, 0, "", "", 0, 1 };
			string prevObj						= "";
			string relationDelimiter			= ".";

			foreach ( Column column in table.columns )
			{
				// Columns with an empty definition name are skipped entirely.
				if (column.definitionname != "")
				{
					// The path is [ParentRelation.]DefinitionName[.parent]. For example,
					// ParentRelation "" with DefinitionName "Computer" and parent "Network" gives
					// "Computer.Network".
					string curObj				= table.DefinitionName;
					if (table.ParentRelation.Length > 0)
						curObj					= table.ParentRelation + relationDelimiter + curObj;

					if ( column.parent.Length > 0 )
					{
						if (curObj.Length > 0)
							curObj				+= relationDelimiter;

						curObj					+= column.parent;
					}

					// Consecutive columns on the same path reuse objRelation. The bitmap is set
					// from the image of the first column on each new path.
					if ( curObj.Equals(prevObj) == false )
					{
						// For a parent sub-path the last segment gets id 0, so GetParentRelationID
						// picks its object by name. The table's own path uses metaObjectsID.
						objRelation				= GetObjRelationID( curObj, ( column.parent.Length > 0 ) ? 0 : metaObjectsID );
						SetBitmap( objRelation, column.image );
					}

					prevObj						= curObj;
				
					// An existing link is found by relation id plus the column's DEF; 0 means
					// none.
					metaObjAttrRelationsID		= GetObjAttrRelationsID( objRelation, column );

					#region Patch to fix com boundary relationships
					// Existing links are re-pointed to the current attribute and have their table,
					// parent and type rewritten. Fileinfo tables are stored as "AppSoftware" and
					// product tables as "ProductInstance".
					if (!table.Name.ToLower().Equals("unmodeleddata") && metaObjAttrRelationsID > 0)
					{
						attrID					= GetAttributeID(column, metaObjAttrRelationsID);
						string instanceTableName = ((table.Name.ToLower().Equals("fileinfoinstance") || table.Name.ToLower().Equals("fileinfo"))) ? "AppSoftware" : table.Name;
						instanceTableName		= (instanceTableName.ToLower().Equals("product") || instanceTableName.ToLower().Equals("productcomputer")) ? "ProductInstance" : instanceTableName;

						string sqlUpdateRel =
							"UPDATE METAOBJATTRRELATIONS SET METAATTRIBUTES_IDN = ?, TABLENAME = ?, PARENTTABLE = ?, RELATIONSHIPTYPE = ? WHERE METAOBJATTRRELATIONS_IDN = ?";
						this.OleDbHelper.ExecuteNonQuery(sqlUpdateRel, new object[] {
							attrID, instanceTableName, table.Parent, column.tableType, 
							metaObjAttrRelationsID });
					}
					#endregion

					if ( metaObjAttrRelationsID <= 0 )
					{
						attrID					= GetAttributeID( column, metaObjAttrRelationsID );
					
						parameters[0]			= attrID;
						parameters[1]			= objRelation;
						// TABLENAME prefers the view name when one is given.
						parameters[2]			= column.pkey.Equals("Yes") ? 1 : 0;
						parameters[3]			= table.View.Length > 0 ? table.View : table.Name;
						parameters[4]			= table.Parent;
						parameters[5]			= Convert.ToInt32(column.tableType);

						// Rollup is 1 when rollupIdentity is "yes" in any case, or when the table
						// is fileinfo.
						parameters[6]			= ( ((table.rollup).ToLower().Equals("yes")) || 
							(table.Name.ToLower().Equals("fileinfo")) ) ? 1 : 0;

						string sqlExisting =
							@"METAOBJRELATIONS_IDN = ? AND METAATTRIBUTES_IDN = ?";
						object[] objParameters = new object[] {
									 objRelation, attrID };
						// The same relation/attribute pair can already exist under a different
						// DEF. In that case its id is reused instead of inserting a duplicate.
						if (!Exists("METAOBJATTRRELATIONS", 
							sqlExisting, objParameters))
						{
						metaObjAttrRelationsID	= this.OleDbHelper.InsertRowGetIdentity(
							"METAOBJATTRRELATIONS", ConvertArrayToArrayList(arrayColumns), parameters);
					}
						else
						{
							string sqlGetExisting =
								@"SELECT METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS WHERE " + sqlExisting;
							metaObjAttrRelationsID	= Convert.ToInt32(
								this.OleDbHelper.ExecuteScalar(sqlGetExisting, objParameters));
						}
					}
				}
			}

			// View columns use DisplayName rather than DefinitionName in the path, never add a
			// column parent and set no bitmap. prevObj carries over from the column loop, so a
			// matching path reuses that relation.
			foreach ( Column column in table.viewcolumns )
			{
				if (column.definitionname != "")
				{
					string curObj				= table.DisplayName;
					if (table.ParentRelation.Length > 0)
						curObj					= table.ParentRelation + relationDelimiter + curObj;

					if ( curObj.Equals(prevObj) == false )
					{
						objRelation				= GetObjRelationID( curObj, metaObjectsID );
					}

					// Looks up the attribute without a relation id, so a mismatch always inserts a
					// new attribute.
					attrID						= GetAttributeID( column );

					prevObj						= curObj;
					parameters[0]				= attrID;
					parameters[1]				= objRelation;
					parameters[2]				= column.pkey.Equals("Yes") ? 1 : 0;
					parameters[3]				= table.View.Length > 0 ? table.View : table.Name;
					parameters[4]				= table.Parent;
					parameters[5]				= Convert.ToInt32(column.tableType);
					parameters[6]				= ( ((table.rollup).ToLower().Equals("yes")) ? 1 : 0 );

					// First check that we haven't inserted this combination already
					// Needed when an edited XML inserts a column where the metaObjRelation and metaAttribute already exist
					string sqlAttrExists = "METAOBJRELATIONS_IDN = ? AND METAATTRIBUTES_IDN = ?";
					if (Exists("METAOBJATTRRELATIONS", sqlAttrExists, new object[] {
						objRelation, attrID } ))
					{
						continue;
					}
					metaObjAttrRelationsID		= this.OleDbHelper.InsertRowGetIdentity(
						"METAOBJATTRRELATIONS", ConvertArrayToArrayList(arrayColumns), parameters);
				}
			}

            return metaObjAttrRelationsID;				
		}

		/// <summary>
		/// For each relation without a bitmap, it takes the first child and descends through first
		/// children until a bitmap is found. Example: A(null) has child B(null), which has child
		/// C("c"); A gets "c". Relations with no children are left unchanged.
		/// </summary>
		private void SetBitmapsForAllOtherRelations()
		{
			string sql		= "select distinct * from metaobjrelations where bitmap is null";

			DataTable table	= this.OleDbHelper.ExecuteDataTable(sql, null);

			foreach (DataRow row in table.Rows)
			{
				int objRelID	= Convert.ToInt32(row["metaobjrelations_idn"]);

				OleDbParameter[] parameters	= new OleDbParameter[1];
				parameters[0]	= new OleDbParameter("PARENTREL_IDN", objRelID);

				sql			= "select * from metaobjrelations where parentrel_idn = ?";

				DataRow relRow	= this.OleDbHelper.ExecuteDataRow(sql, parameters);

				if (relRow != null)
				{
					string bitmap	= GetChildBitmap(relRow);

					this.OleDbHelper.ExecuteNonQuery("update metaobjrelations set bitmap = ? where metaobjrelations_idn = ?",
						bitmap, objRelID);
				}
			}
		}

		/// <summary>
		/// When it reaches a leaf whose BITMAP is null, DBNull.ToString() returns an empty string,
		/// and that string is written.
		/// </summary>
		private string GetChildBitmap(DataRow row)
		{
			if (row.IsNull("BITMAP"))
			{
				OleDbParameter[] parameters	= new OleDbParameter[1];
				parameters[0]				= new OleDbParameter("PARENTREL_IDN", 
					Convert.ToInt32(row["metaobjrelations_idn"]));

				string	sql	= "select * from metaobjrelations where parentrel_idn = ?";

				DataRow relRow	= this.OleDbHelper.ExecuteDataRow(sql, parameters);

				if (relRow != null)
				{
					return GetChildBitmap(relRow);
				}
			}

			return row["BITMAP"].ToString();
		}

        /// <summary>
        /// The name is compared case-insensitively. The ConsoleUser row is inserted first because
        /// its identity is needed for the scope row. Rights is int.MaxValue, which has every bit
        /// but the sign bit set.
        /// </summary>
        protected void AddAdminUserIfNeeded(string userName)
        {
            if(!Exists("CONSOLEUSER","UPPER(USERNAME) = ?", userName.ToUpper()))
            { 
                    int consoleUserID					= this.OleDbHelper.InsertRowGetIdentity(
                    "ConsoleUser",
                    ConvertArrayToArrayList(new string[] { "UserName", "Rights" }), 
                    new object[] {userName, int.MaxValue });

                    this.OleDbHelper.InsertRow(
                    "ConsoleUserScope", 
                    ConvertArrayToArrayList(new string[] { "ConsoleUser_Idn", "Scope_Idn" }),
                    new object[] { consoleUserID, (int)0x002 } ); //CONSOLE_SCOPE_TYPE_ADMINS
            }
        }
        protected void AddAdminUser()
        {
            try
            {
                WindowsIdentity identity	= WindowsIdentity.GetCurrent();
                string name					= identity.Name;
				if (-1 == name.IndexOf("\\"))
				{
					name					= System.Environment.MachineName + "\\" + name;
				}
                AddAdminUserIfNeeded(name);


            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        /// <summary>
        /// Records XMLFile once; the existence check ignores case.
        /// </summary>
        private void AddXMLFile()
		{
			if(!Exists("METASCHEMAS","UPPER(XMLFILE) = ?", XMLFile.ToUpper()))
			{ 
				this.OleDbHelper.ExecuteNonQuery(
					"INSERT INTO METASCHEMAS(XMLFILE) VALUES(?)",XMLFile);
			}
		}
		/// <summary>
		/// Resolves a dotted path one segment at a time, each under the previous segment's
		/// relation, starting from 0. For "Computer.Network", it finds or creates Computer under 0,
		/// then Network under that relation. Only the last segment may be forced to metaObjectsID.
		/// </summary>
		protected int GetObjRelationID( string fullyQualifiedObject, int metaObjectsID )
		{
			int relationID						= 0;

			string[]parents						= fullyQualifiedObject.Split( '.' );

			for (int i = 0; i < parents.Length; ++i )
			{
				string parent					= parents[i];
				ArrayList objects				= GetObjectIDsByName( parent );

				relationID						= GetParentRelationID( relationID, objects, (i == parents.Length-1) ? metaObjectsID : 0 );
			}

			return relationID;
		}

		/// <summary>
		/// The object ids are written straight into the IN list. For example, ids 3 and 8 give "IN
		/// ( 3,8)". A result of 0 is treated as no relation and triggers an insert. The insert uses
		/// metaObjectsID when it is positive, otherwise the first id.
		/// </summary>
		private int GetParentRelationID( int parentRelationID, ArrayList objectIDs, int metaObjectsID )
		{
			int objRelationID					= 0;

			bool bKomma							= false;
			string sql							= "SELECT METAOBJRELATIONS_IDN FROM METAOBJRELATIONS WHERE PARENTREL_IDN = ? AND METAOBJECTS_IDN IN ( ";
			foreach( int objectID in objectIDs )
			{
				if (bKomma)
				{
					sql							+= ",";
				}
				sql								+= objectID.ToString();
				bKomma							= true;
			}
			sql									+= ")";

			objRelationID						= Convert.ToInt32(this.OleDbHelper.ExecuteScalar( sql, parentRelationID ));

			if ( objRelationID == 0 )
			{
				int insertMetaObjectsID			= ( metaObjectsID > 0 ) ? metaObjectsID : Convert.ToInt32( objectIDs[0] );
				objRelationID					= LoadMetaObjectRelation( parentRelationID, insertMetaObjectsID );
			}

			return objRelationID;
		}

		private DataSet GetObjectIDs( string objectName )
		{ 
			return GetObjectIDs(objectName, objectName);
		}

		/// <summary>
		/// Matches on DEF, or on the name ignoring case when DEF is empty.
		/// </summary>
		private DataSet GetObjectIDs( string defName, string objectName )
		{
			string sql = "SELECT METAOBJECTS_IDN, OBJECTNAME, OBJTYPE FROM METAOBJECTS WHERE DEF = ? OR (DEF = '' AND UPPER(OBJECTNAME) = UPPER(?))";

			return GetObjectsByParam(sql, defName, objectName);
		}

		private DataSet GetObjectsByDefOrObjectName( string defName, string objectName)
		{
            string[] getCols	= _metaObjectColumns.GetColumns(new string[] { "METAOBJECTS_IDN", "OBJECTNAME", "OBJTYPE" });
			StringBuilder sqlColumns	= new StringBuilder();
			foreach (string col in getCols)
			{
				if (sqlColumns.Length > 0)
					sqlColumns.Append(",");
				sqlColumns.Append(col);
			}

			string sql			= string.Format("SELECT {0} FROM METAOBJECTS WHERE DEF = ? OR (DEF = '' AND UPPER(OBJECTNAME) = UPPER(?))", sqlColumns);

			return GetObjectsByParam(sql, defName, objectName);
		}

		private DataSet GetObjectsByParam(string sql, string defName, string objectName)
		{
			OleDbParameter[] parameters	= new OleDbParameter[2];
			parameters[0]= new OleDbParameter("DEF", defName);
			parameters[1]= new OleDbParameter("OBJECTNAME", objectName);
			
			return OleDbHelper.ExecuteDataSet(sql, parameters);
		}

		/// <summary>
		/// OBJTYPE 1 marks a table, matching the value LoadMetaObject stores when bIsTable is true.
		/// </summary>
		private bool IsObjectTable( int objectID )
		{
			bool bGroup							= false;
			const int eMetaTable				= 1;

			if ( eMetaTable == Convert.ToInt32( OleDbHelper.ExecuteScalar( "SELECT OBJTYPE FROM METAOBJECTS WHERE METAOBJECTS_IDN = ?", objectID ) ) )
			{
				bGroup							= true;
			}
			
			return bGroup;
		}

		
		/// <summary>
		/// Never returns an empty list: an unknown name is created as a non-table object so path
		/// resolution can continue.
		/// </summary>
		private ArrayList GetObjectIDsByName( string metaObject )
		{
			DataSet dataSet						= GetObjectIDs( metaObject );
			
			ArrayList objectIDs					= new ArrayList();

			foreach ( DataRow row in dataSet.Tables[0].Rows )
			{
				objectIDs.Add( Convert.ToInt32(row["METAOBJECTS_IDN"]) );
			}
			if ( objectIDs.Count == 0 )
			{
				objectIDs.Add( LoadMetaObject( metaObject, false, false, metaObject ) );
			}

            return objectIDs;
		}

		private int GetAttributeID( Column column )
		{
			return GetAttributeID( column, 0 );
		}

		/// <summary>
		/// The attribute is matched on name, length, type and DEF, and only the first row is used.
		/// A DBNull mask counts as "". A missing match or a different mask sends the column to
		/// LoadMetaAttribute. For example, stored mask "" against column mask "###" reloads it.
		/// </summary>
		private int GetAttributeID( Column column, int metaObjAttrRelationsID )
		{
            string sql							= @"SELECT METAATTRIBUTES_IDN, DISPLAYMASK FROM METAATTRIBUTES WHERE ATTRNAME = ? AND LENGTH = ? AND DATATYPE = ? AND DEF = ?";
			int metaAttributesID				= 0;
			string displayMask					= "";
			DataTable table						= OleDbHelper.ExecuteDataTable( sql, column.name, column.length, column.datatype, column.definitionname);
            if ( (null != table) && (table.Rows.Count > 0) )
			{
				metaAttributesID				= Convert.ToInt32( table.Rows[0]["METAATTRIBUTES_IDN"] );
				displayMask						= (System.DBNull.Value == table.Rows[0]["DISPLAYMASK"]) ? "" : table.Rows[0]["DISPLAYMASK"].ToString();
			}

			if ( metaAttributesID == 0 || displayMask != column.displaymask )
			{
				metaAttributesID				= LoadMetaAttribute( column, metaObjAttrRelationsID );
			}

			return metaAttributesID;
		}

		/// <summary>
		/// Finds the link under the relation whose attribute has the column's DEF, regardless of
		/// name or type.
		/// </summary>
		private int GetObjAttrRelationsID( int metaObjRelationsID, Column column )
		{
			string sql							= @"SELECT a.METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS a, METAATTRIBUTES b WHERE a.METAOBJRELATIONS_IDN = ? AND a.METAATTRIBUTES_IDN = b.METAATTRIBUTES_IDN AND b.DEF = ?";
			return Convert.ToInt32( OleDbHelper.ExecuteScalar( sql, metaObjRelationsID, column.definitionname ) );
		}

		/// <summary>
		/// Any exception, including a bad filter or missing table, leaves count at 0 and reads as
		/// "not present".
		/// </summary>
		protected bool Exists( string table, string filter, params object[] parameters )
		{
			int count							= 0;

			try
			{
				string sql						= string.Format( "SELECT COUNT(*) FROM {0} WHERE {1}", table, filter );
				count							= Convert.ToInt32( OleDbHelper.ExecuteScalar(sql, parameters));
			}
			catch
			{
			}

			return (count == 0) ? false : true;
		}

		/// <summary>
		/// Copies the strings in order, because the insert and update helpers take column names as
		/// an ArrayList.
		/// </summary>
		protected ArrayList ConvertArrayToArrayList( string[] strings )
		{
			ArrayList arrayList					= new ArrayList();

			foreach( string s in strings )
			{
				arrayList.Add(s);
			}

			return arrayList;
		}
	}
}
