/*
 * Shared base for handlers that walk a schema definition XML tree and turn chosen nodes into
 * database work through an IOleDbHelper. Create calls Begin once. It then visits every node
 * depth-first, calling the subclass's Push before a node's children and Pop after them, and
 * finally calls End. The static attribute readers, PrepSql and SplitDatatype let subclasses read
 * node attributes and adapt SQL type names to the connected database. Log sends messages to one
 * logger shared by all instances.
 */
using System;
using System.Xml;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices.Schema
{
	/// <summary>
	/// Base class for create behavior.
	/// </summary>
	internal abstract class CreateBase
	{
		#region Member Variables

		/// <summary>
		/// Shared by every instance. Assigned in the static constructor and again whenever LogPath
		/// is set, so the logger follows the current LogPath.
		/// </summary>
		private static CyviVia.ManagementSuite.Diagnostics.ILog _log = null;

		private readonly IOleDbHelper _oleDbHelper;
		/// <summary>
		/// Starts as "ENU". Subclasses compare CurrentLanguage lower-cased, so the case a caller
		/// sets makes no difference.
		/// </summary>
		private string _language = "ENU";

		private bool _assetXML;
		private bool _patchXML;
        private bool _datamartXML;
        private string _xmlFile;

		private static string _logPath = "";
	
		#endregion

		#region Member Properties

		/// <summary>
		/// Called for each node on the way down, before its children. Pop is called for the same
		/// node after all its children.
		/// </summary>
		protected abstract void Push(XmlNode node);
		protected abstract void Pop(XmlNode node);

		/// <summary>
		/// Static constructor, this code gets executed before any instance of the class is created.
		/// </summary>
		static CreateBase()
		{
			// Runs once before the first use of the type, and a first read or write of LogPath
			// counts as such a use. The logger therefore takes the value _logPath held just before
			// that use, which on a first write is the empty initial value. The LogPath setter
			// then replaces the logger with one for the new path.
			_log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("DataServices", LogPath);
		}
		
		protected IOleDbHelper OleDbHelper
		{
			get { return _oleDbHelper; }
		}

		public bool IsAssetXML
		{
			get { return _assetXML; }
			set { _assetXML = value; }
		}

		public bool IsPatchXML
		{
			get { return _patchXML; }
			set { _patchXML = value; }
		}

		public string CurrentLanguage
		{
			get { return _language; }
			set { _language= value; }
		}

		public bool IsOracle
		{
			get { return _oleDbHelper.IsOracle; }
		}


		public bool IsDatamartXML
		{
			get
			{
				return _datamartXML;
			}

			set
			{
				_datamartXML = value;
			}
		}

		public string XMLFile
		{
			get
			{
				return _xmlFile;
			}

			set
			{
				_xmlFile = value;
			}
		}

		public static string LogPath
		{
			get
			{
				return _logPath;
			}

			set
			{
				_logPath = value;
				_log = CyviVia.ManagementSuite.Diagnostics.LogForNet.GetLogger("DataServices", _logPath);
			}
		}

		#endregion

		#region Member Instantiation

		protected CreateBase(IOleDbHelper oleDbHelper, string xmlFile)
		{
			_oleDbHelper = oleDbHelper;
            // The suffix test ignores case, so a name ending in "DataMart.XML" also sets
            // IsDatamartXML to true.
            IsDatamartXML = xmlFile.ToLower().EndsWith("datamart.xml");
            XMLFile = xmlFile;            
		}

		#endregion

		#region Member Functions	
	
		/// <summary>
		/// Creates the schema using in-order depth-first algorithm.
		/// </summary>
		/// <param name="node">Current node to create for.</param> 
		internal void Create(XmlNode node)
		{
			// Begin and End bracket the whole walk exactly once, so subclasses can set up and
			// finish work around every Push/Pop call.
			this.Begin();
			this.CreateEx(node);
			this.End();
		}

		/// <summary>
		/// Recurses into every child, including text and comment nodes, so Push and Pop must ignore
		/// node kinds they do not handle. The stack grows by one call per tree level.
		/// </summary>
		private void CreateEx(XmlNode node)
		{
			this.Push(node);
			foreach (XmlNode child in node.ChildNodes)
				this.CreateEx(child);

			this.Pop(node);
		}
		
		protected virtual void Begin()
		{
		}
		
		protected virtual void End()
		{
		}
		
		protected static string Attribute(XmlNode node, string name, string defaultValue)
		{
			// Returns defaultValue only when the attribute is absent. A present but empty
			// attribute returns the empty string.
			XmlAttribute att = node.Attributes[name];
			if (att == null)
				return defaultValue;

			return att.Value;
		}
		
		protected static string Attribute(XmlNode node, string name)
		{
			XmlAttribute att = node.Attributes[name];
			if (att == null)
			{
				string outerxml = string.Empty;
				// Building OuterXml is guarded so that a failure there still lets the
				// missing-attribute exception below be thrown.
				try { outerxml = " OuterXml = " + node.OuterXml; } catch {}

				// Throws instead of defaulting, so a node lacking a required attribute stops the
				// walk unless the calling handler catches the exception.
				throw new Exception("Missing required attribute '" + name + "' for a '" + node.Name + "' node whose parent is a '" + node.ParentNode.Name + "' node." + outerxml);
			}
			
			return att.Value;
		}

		protected static bool Attribute(XmlNode node, string name, bool defaultValue)
		{
			XmlAttribute att = node.Attributes[name];
			if (att == null)
				return defaultValue;

			string value = att.Value;
			// YES and NO are accepted in any case. Anything else goes to Convert.ToBoolean, which
			// accepts True or False in any case and throws FormatException otherwise, for example
			// for "1".
			if (value.ToUpper() == "YES")
				value = Boolean.TrueString;
			else if (value.ToUpper() == "NO")
				value = Boolean.FalseString;

			return System.Convert.ToBoolean(value);
		}

		/// <summary>
		/// Returns sql unchanged unless the connection is Oracle. On Oracle, each type or function
		/// name is rewritten in turn, ignoring case.
		/// </summary>
		protected string PrepSql(string sql)
		{
			string returnValue = sql;

			if (IsOracle)
			{
				// Patterns with a leading space only match where a space precedes the name, so "A
				// DATETIME" becomes "A DATE" but "X,DATETIME" is left alone.
				returnValue = ReplaceSubString(returnValue, " IDENTITY", " NOT NULL");
				returnValue = ReplaceSubString(returnValue, " DATETIME", " DATE");
				returnValue = ReplaceSubString(returnValue, " TEXT", " CLOB");
                // NVARCHAR(MAX) must go before VARCHAR(MAX), because the latter is contained in
                // the former. The other order would turn "NVARCHAR(MAX)" into "NCLOB" instead of
                // "CLOB". NVARCHAR is reduced to VARCHAR only after both MAX forms are gone.
                returnValue = ReplaceSubString(returnValue, "NVARCHAR(MAX)", "CLOB");
                returnValue = ReplaceSubString(returnValue, "VARCHAR(MAX)", "CLOB");
				returnValue = ReplaceSubString(returnValue, " IMAGE", " LONG RAW");
				returnValue = ReplaceSubString(returnValue, " BINARY", " RAW");
				returnValue = ReplaceSubString(returnValue, "NVARCHAR", "VARCHAR");
				returnValue = ReplaceSubString(returnValue, "GETDATE()", "SYSDATE");
				returnValue = ReplaceSubString(returnValue, "BIGINT", "INT");
			}

			return returnValue; 
		}

		private string ReplaceSubString(string source, string oldSubstring, string newSubstring)
		{
			string returnValue = source;
			string sub = "";
			int index = -1;

			// Replaces one occurrence per pass, rescanning from the start each time until none
			// remains, with a current-culture, case-insensitive match. For example, "a text b
			// TEXT" with " TEXT" to " CLOB" gives "a CLOB b CLOB" after two passes.
			while ((index = returnValue.IndexOf(oldSubstring, StringComparison.CurrentCultureIgnoreCase)) >= 0)
			{
				sub = returnValue.Substring(0, index);
				sub += newSubstring; 
				sub += returnValue.Substring(index + oldSubstring.Length);
				returnValue = sub;
			}

			return returnValue; 
		}

		/// <summary>
		/// Returns the column size and writes the normalized type name into columnDatatype. For a
		/// type not matched here, columnDatatype keeps the caller's value and 0 is returned.
		/// </summary>
		protected int SplitDatatype(string datatype, ref string columnDatatype)
		{
			int columnSize = 0;
			string upperDatatype = datatype.ToUpper();
			if (upperDatatype.StartsWith("CHAR(") || upperDatatype.StartsWith("VARCHAR(")  || upperDatatype.StartsWith("NVARCHAR("))
			{
				// CHAR, VARCHAR and NVARCHAR all collapse to one string type: NVARCHAR on a
				// Unicode non-Oracle connection, VARCHAR otherwise.
				columnDatatype = _oleDbHelper.IsUnicode && !IsOracle? "NVARCHAR" : "VARCHAR";
				datatype = datatype.Substring(datatype.IndexOf('(') + 1);
				datatype = datatype.Substring(0, datatype.LastIndexOf(')'));
				// The text between the first '(' and the last ')' is the size. MAX gives -1, and
				// non-numeric text makes Convert.ToInt32 throw.
				columnSize = datatype.ToUpper().Equals("MAX") ? -1 : System.Convert.ToInt32(datatype);
				// On Oracle, sizes 1 to 2000 are doubled: VARCHAR(50) gives 100 and VARCHAR(2000)
				// gives 4000, while 3000 and -1 stay unchanged.
				if (IsOracle)
					columnSize = (columnSize > 0 && columnSize <= 2000) ? (columnSize * 2) : columnSize;
			}
			else if (upperDatatype.StartsWith("NUMERIC("))
			{
				// The whole upper-cased text, such as "NUMERIC(10,2)", becomes the type name, and
				// the size is 9 whatever the precision.
				columnDatatype = datatype.ToUpper();
				columnSize = 9;
			}
			else if (upperDatatype.StartsWith("BINARY("))
			{
				columnDatatype = "BINARY";
				datatype = datatype.Substring(datatype.IndexOf('(') + 1);
				datatype = datatype.Substring(0, datatype.LastIndexOf(')'));
				columnSize = System.Convert.ToInt32(datatype);
			}
			else
			{
				switch (upperDatatype)
				{
					case "INT":
						columnDatatype = "INT";
						columnSize = 4;
						break;

					case "DATETIME":
						columnDatatype = "DATETIME";
						columnSize = 8;
						break;

					case "IMAGE":
						columnDatatype = "IMAGE";
						columnSize = 16;
						break;

					case "TEXT":
						columnDatatype = _oleDbHelper.IsUnicode && !IsOracle ? "NTEXT" : "TEXT";
						columnSize = 16;
						break;

					case "FLOAT":
						columnDatatype = "FLOAT";
						columnSize = 4;
						break;

					case "BIT":
						columnDatatype = "BIT";
						columnSize = 1;
						break;

					case "BIGINT":
						columnDatatype = "BIGINT";
						columnSize = 8;
						break;
				}
			}

			return columnSize;
		}

        public void Log(string type, string message)
        {
            // The type is matched ignoring case. INFO and any unrecognized type both log at info
            // level.
            switch (type.ToUpper())
            {
                case "WARNING":
                    _log.Warn(message);
                    break;
                case "ERROR":
                    _log.Error(message);
                    break;
                case "INFO":
                default:
                    _log.Info(message);
                    break;
            }
		}
		
		#endregion
	}
}
