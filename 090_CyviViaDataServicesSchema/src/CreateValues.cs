/*
 * Seeds table rows from the values sections of an XML definition file. Push and Pop act as a state
 * machine. Outside a values section they only track whether they are inside a table definition, so
 * values sections nested in one are skipped. Inside a values section, table opens a Table, each
 * value becomes an ITableValue row, and foreignkeyvalue attaches a row to the current value.
 * Closing a table hands its rows to EnsureValues, and End finally calls AddAdminUser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.OleDb;
using System.IO;
using System.Xml;
using CyviVia.DataServices;

namespace CyviVia.DataServices.Schema
{
	internal class CreateValues : CreateMetaData
	{
        //Values
		private XmlDocument _translations;
		/// <summary>
		/// Set when a values element opens and cleared when it closes; it selects which switch Push
		/// and Pop use.
		/// </summary>
		private bool _values;
		private Table _table;					// Current Table
		private ITableValue _tableValue;		// Current Table Value
		private Table _foreignKeyTable;			// Current Foreign Key Table
		/// <summary>
		/// True between the opening and closing of a table element outside values. While it is
		/// true, a values element is ignored.
		/// </summary>
		private bool _tableDefinition;
		/// <summary>
		/// Reset only in Begin. Once any table carries externalFile, file: values are loaded for
		/// every later table in the document too.
		/// </summary>
		private bool _usesExternalFiles;

		
		public CreateValues(IOleDbHelper oleDbHelper, bool isRollup, string path, string server, string xmlFile) : base(oleDbHelper, isRollup, path, server, xmlFile) {}
		/// <summary>
		/// Only this constructor keeps translations, which EnsureValues passes on. The path
		/// constructor leaves _translations null.
		/// </summary>
		public CreateValues(IOleDbHelper oleDbHelper, bool isRollup, XmlDocument translations, string server, string xmlFile) : base(oleDbHelper, isRollup, translations, server, xmlFile) {
			this._translations = translations;
		}

		protected override void Begin() {
			this._usesExternalFiles = false;
		}

		protected override void End() {
			AddAdminUser();
		}

		protected override void Push(XmlNode node) {
			if(this._values) {
				switch(node.Name) {
				case "foreignkeytable": 
					PushForeignKeyTable(node);
					break;
				case "foreignkeyvalue":
					PushForeignKeyValue(node);
					break;
				case "table":
					PushTable(node);
					break;
				case "value":
					PushValue(node);
					break;
				}
			} else {
				switch(node.Name) {
				case "table": 
					this._tableDefinition = true;
					break;
				case "values": 
					if(!this._tableDefinition)
						PushValues(node);
					break;
				}
			}
		}

		protected override void Pop(XmlNode node) {
			if(this._values) {
				switch(node.Name) {
				case "foreignkeyvalue": 
					PopForeignKeyValue(node);
					break;
				case "table":
					PopTable(node);
					break;
				case "value":
					PopValue(node);
					break;
				case "values":
					PopValues(node);
					break;
				}

			}else if(node.Name == "table"){
				this._tableDefinition = false;
			}

		}

		protected void PushForeignKeyTable(XmlNode node) {
			if(this._values) {
				this._foreignKeyTable = CreateTable(node);
			}
		}
		protected void PushTable(XmlNode node) {
			if(this._values) {
				this._table = CreateTable(node);
			}
		}

		/// <summary>
		/// For unique="Name, Type" the list becomes ["name","type"]: lower-cased, split on commas
		/// and trimmed. Without tableIdnName, a table named Device gets Device_Idn.
		/// </summary>
		private Table CreateTable(XmlNode node) {
			Table table = new Table();
			table.name = CreateBase.Attribute(node, "name");
			if(node.Attributes["unique"] != null) {
				string[] names = null;
				if(node.Attributes["unique"].Value.Contains(",")) {
					names = node.Attributes["unique"].Value.ToLower().Split(',');
				} else {
					names = new string[] {node.Attributes["unique"].Value.ToLower()};
				}
				for(int i=0; i<names.Length; i++) {
					names[i] = names[i].Trim();
				}
				table.uniqueColumns.AddRange(names);
			}
			if(node.Attributes["externalFile"] != null) {
				_usesExternalFiles = true;
			}
			if(node.Attributes["tableIdnName"] != null) {
				table.tableIdnName = node.Attributes["tableIdnName"].Value;
			} else {
				table.tableIdnName = table.name + "_Idn";
			}
			return table;
		}

		protected void PopTable(XmlNode node) {
			if(this._table != null) {
				// The table's rows are written only when its element closes, using idn 0.
				EnsureValues(this._table.values, 0);
				this._table = null;
			}
		}

		/// <summary>
		/// Needs a foreignkeytable pushed earlier and a current value row. PopForeignKeyValue
		/// clears the foreign key table, so each foreignkeyvalue must be preceded by its own
		/// foreignkeytable.
		/// </summary>
		protected void PushForeignKeyValue(XmlNode node) {
			if(this._foreignKeyTable != null) {
				ITableValue tableValue = CreateTableValue(node, this._foreignKeyTable);
				if(tableValue != null && this._tableValue != null) {
					this._tableValue.foreignKeyValues.Add(tableValue);
				}
			}
		}

		protected void PopForeignKeyValue(XmlNode node) {
			this._foreignKeyTable = null;
		}

		protected void PushValue(XmlNode node) {
			if(this._table != null) {
				this._tableValue = CreateTableValue(node, this._table);
				if(this._tableValue != null) {
					this._table.values.Add(this._tableValue);
				}
			}
		}

		protected void PopValue(XmlNode node) {
			this._tableValue = null;
		}

		/// <summary>
		/// A node without attributes returns null, so no row is added. Attribute names update and
		/// foreignkey, in any case, set flags. All other attributes become insert columns. For
		/// example, Name="x" update="true" gives insertColumns [Name], insertValues [x] and update
		/// true.
		/// </summary>
		private ITableValue CreateTableValue(XmlNode node, Table table) {
			if(node.Attributes.Count == 0) return null;
			ITableValue tableValue = DBProvider.GetTableValueInstance();
			
			tableValue.tableIdnName = table.tableIdnName;
			tableValue.tableName = table.name;
			foreach(XmlAttribute attribute in node.Attributes) {
				string value =  GetAttributeValue(attribute);
				if(attribute.Name.ToLower().CompareTo("update")==0) {
					tableValue.update = Convert.ToBoolean(value);
				} else if(attribute.Name.ToLower().CompareTo("foreignkey")==0) {
					tableValue.foreignKeyColumn = value;
				} else {
					tableValue.insertColumns.Add(attribute.Name);
					tableValue.insertValues.Add(value);
					tableValue.columnValues.Add(attribute.Name.ToLower(), value);
				}
			}
			// Shares the table's list rather than copying it.
			tableValue.uniqueColumnNames = table.uniqueColumns;
			return tableValue;
		}
		private string GetAttributeValue(XmlAttribute attribute) {
			// The text "null", in any case, becomes a real null. A value such as file:C:\a.sql is
			// replaced by that file's contents after the five-character prefix is cut. An
			// unreadable file yields an empty string.
			string value = attribute.Value.ToLower() == "null" ? null : attribute.Value;
			if(this._usesExternalFiles && value != null && value.StartsWith("file:")) {
				value = LoadFromFile(value.Substring(5));
			}
			return value;
		}
		private static string LoadFromFile(string path) {
			try {
				return File.ReadAllText(path);
			} catch (Exception) {
				return String.Empty;
			}
		}

		protected void PushValues(XmlNode node) {
			this._values = true;
		}

		protected void PopValues(XmlNode node) {
			this._values = false;
		}

		protected void EnsureValues(ArrayList values, int idn) {
			// A fresh instance serves only as the worker that writes the collected rows. It is
			// disposed when done.
			using (ITableValue tableValue = DBProvider.GetTableValueInstance()) {
				tableValue.OleDBHelper = OleDbHelper;
				if(this._translations != null) {
					tableValue.TranslationFile = this._translations;
				}
				tableValue.EnsureValues(values, idn);
			}
		}

		/// <summary>
		/// Returns 0 when the relation ID is not positive, the attribute is empty, or the query
		/// throws; errors are logged. A null scalar also converts to 0.
		/// </summary>
		protected int GetObjAttrRelationsID(int objRelationsID, string attribute) {
			int idn = 0;
			if(objRelationsID>0 && attribute.Length > 0) {
				OleDbParameter[] parameters = new OleDbParameter[2];
				parameters[0] = new OleDbParameter("METAOBJRELATIONS_IDN", objRelationsID);
				parameters[1] = new OleDbParameter("DEF", attribute);
				string sql = "SELECT METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS a, METAATTRIBUTES b WHERE a.METAOBJRELATIONS_IDN = ? AND a.METAATTRIBUTES_IDN = b.METAATTRIBUTES_IDN AND b.DEF = ?";
				try {
					idn = Convert.ToInt32(OleDbHelper.ExecuteScalar(sql, parameters));
				} catch (Exception e) {
					Log("ERROR", e.ToString());
				}
			}
			return idn;
		}

		#region internals

		/// <summary>
		/// Collects one table element's name, key column, unique columns and rows until PopTable
		/// writes them.
		/// </summary>
		private class Table
		{
			public string name;
			public ArrayList values = new ArrayList();
			public string tableIdnName;
			public ArrayList uniqueColumns = new ArrayList();
		}

		#endregion

		public class ColumnValuesCollection : Dictionary<string, string> {}

	}
}
