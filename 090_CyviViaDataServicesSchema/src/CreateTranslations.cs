/*
 * Writes localized display strings from translation XML into the database. During the CreateBase
 * walk, Push sends each recognized i18n element to an update of METAATTRIBUTES, METAOBJECTS,
 * RCAction, or a table and column named on the node; Pop does nothing. FileLanguage names the
 * language of the file and also serves as the column updated in the metadata tables.
 * CurrentLanguage decides which of the other updates run. TranslateDefaultValue is a separate
 * lookup of assetlisti18n entries in a supplied document.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Collections;

namespace CyviVia.DataServices.Schema
{
	/// <summary>
	/// Create handler for translation XML.
	/// </summary>
	internal class CreateTranslations : CreateBase
	{
		/// <summary>
		/// Serves both as a SQL column name in PushAttribute and PushComponent and as the language
		/// compared with CurrentLanguage. Its empty default matches no language.
		/// </summary>
		private string _fileLanguage = "";

		public string FileLanguage
		{
			get { return _fileLanguage; }
			set { _fileLanguage = value; }
		}

		public CreateTranslations(IOleDbHelper oleDbHelper, string xmlFile)
			: base(oleDbHelper, xmlFile) {}
						
		/*
		 * Looks up a translated string for the given attribute in the document (in <assetlisti18n> tags)
		 * and returns it, but if not found, returns the name.
		 */
		public string TranslateDefaultValue(string attribute, XmlDocument document)
		{
			// Strips one pair of surrounding single quotes, so "'Open'" becomes "Open", both for
			// the lookup and as the fallback result.
			if(attribute.StartsWith("'") && attribute.EndsWith("'"))
			{
				attribute = attribute.Substring(1, attribute.Length-2);
			}
				
			string retVal = attribute;

			try
			{			
				string lang = this.CurrentLanguage.ToLower();							
				// The lookup runs only when a document is given and the current language is none
				// of enu, ita or kor. Otherwise the stripped attribute is returned.
				if (document != null && (!lang.Equals("enu")) && (!lang.Equals("ita")) && (!lang.Equals("kor")))
				{
					//EnglishString is the unique identifier						
					XmlNodeList englishStrings = document.SelectNodes("schema/translations/assetlisti18n");
					if (englishStrings != null)
					{
						//if membercount == 0, then just return the attribute itself.  That's the best we can do in this case
						//as it must exist somewhere in our schema...
						string name;
						foreach (XmlNode node in englishStrings)
						{
							name = Attribute(node, "name");
							// Names match ignoring case and the first match wins. An empty or
							// absent value falls back to the stripped attribute.
							if (name.ToLower().Equals(attribute.ToLower()))
							{
								retVal = Attribute(node, "value", "");
								if (retVal.Length == 0)
								{
									retVal = attribute;
								}
								return(retVal);
							}
						}
					}
				}

			}
			catch(Exception e)
			{
				// An entry without a name attribute throws inside the loop; the exception is
				// logged here and the stripped attribute is returned.
				this.Log("ERROR", e.ToString());
			}   			
		
			return retVal;
		}

		/// <summary>
		/// Runs before the node's children. Elements not named here, and all text nodes, are
		/// ignored.
		/// </summary>
		protected override void	Push(XmlNode node)
		{
			//attributei18n, componenti18n, valuei18n, rci18n
			if (node.Name == "attributei18n")
				PushAttribute(node);
			else if (node.Name == "componenti18n")
				PushComponent(node);
			else if (node.Name == "valuei18n")
				PushValue(node);
			else if (node.Name == "rci18n")
				PushRCItem(node);
			else if (node.Name == "alerthandleri18n")
				PushAlertHandler(node);
			else if (node.Name == "patchi18n")
				PushPatchItem(node);
		}

		protected override void	Pop(XmlNode node)
		{
		}
		
		private void PushAttribute(XmlNode node)
		{
			// FileLanguage is the column that gets set. A row matches when DEF, upper-cased,
			// equals the upper-cased name. This runs whatever the current language is.
			string sql = string.Format("UPDATE METAATTRIBUTES SET {0}=? WHERE UPPER(DEF)=?", FileLanguage);
			ArrayList parms = new ArrayList();
			parms.Add(Attribute(node, "value"));
			parms.Add(Attribute(node, "name").ToUpper());
			OleDbHelper.ExecuteNonQuery(sql, parms.ToArray());
		}

		private void PushRCItem(XmlNode node)
		{
			string lang = this.CurrentLanguage.ToLower();
			// RCAction is updated only by a file in the current language, and Name is matched
			// exactly, without upper-casing.
			if (FileLanguage.ToLower() == lang) 
			{
				string sql = "UPDATE RCAction SET Localized=? WHERE Name=?";
				ArrayList parms = new ArrayList();
				parms.Add(Attribute(node, "value"));
				parms.Add(Attribute(node, "name"));
				OleDbHelper.ExecuteNonQuery(sql, parms);
			}
		}
		
		private void PushComponent(XmlNode node)
		{
			// Same shape as PushAttribute, applied to METAOBJECTS.
			string sql = string.Format("UPDATE METAOBJECTS SET {0}=? WHERE UPPER(DEF)=?", FileLanguage);
			ArrayList parms = new ArrayList();
			parms.Add(Attribute(node, "value"));
			parms.Add(Attribute(node, "name").ToUpper());
			OleDbHelper.ExecuteNonQuery(sql, parms);
		}

		private void PushAlertHandler(XmlNode node)
		{
			// Both attributes are still required, so a node lacking one throws even though nothing
			// is written to the database.
			string valueString = Attribute(node, "value");
			string nameString = Attribute(node, "name");

			//ALERTSTRINGS has not been created yet, so we can't touch it.
			Log("INFO", string.Format("Not putting string '{0}' into AlertHandlers table for lang {2}.  It needs to get into AlertStrings.  English string is {1}", valueString, nameString, FileLanguage));
		}

		/// <summary>
		/// patchi18n nodes are ignored unless IsPatchXML was set before Create. They are then
		/// handled exactly like valuei18n.
		/// </summary>
		private void PushPatchItem(XmlNode node)
		{
			// push patch item only if this is a patch XML
			if (this.IsPatchXML)
				PushValue(node);
		}
		
		private void PushValue(XmlNode node)
		{
			// table, column and name are required even when the update below is skipped.
			string table = Attribute(node, "table");
			string column = Attribute(node, "column");
			string name = Attribute(node, "name");
			
			string currentLanguage = this.CurrentLanguage.ToLower();

			// Only the ten listed language codes can ever update. For any other current language,
			// the node is skipped.
			if (!currentLanguage.Equals("enu") && 
				!currentLanguage.Equals("deu") && 
				!currentLanguage.Equals("fra") && 
				!currentLanguage.Equals("jpn") && 
				!currentLanguage.Equals("chs") && 
				!currentLanguage.Equals("cht") && 
				!currentLanguage.Equals("ptb") && 
				!currentLanguage.Equals("esp") &&
				!currentLanguage.Equals("rus") && 
				!currentLanguage.Equals("kor"))
			{
				//do nothing
			}
			else
			{
				ArrayList parms = new ArrayList();
				// value is read before the FileLanguage test, so a missing value throws even when
				// no update would run.
				parms.Add(Attribute(node, "value"));
				parms.Add(name.ToUpper());

				if (FileLanguage.ToLower() == currentLanguage) 
				{
					// The column is rewritten in place wherever its upper-cased text equals the
					// name. With name "Open" and value V, rows whose column reads OPEN in any case
					// get V.
					string sql = string.Format("UPDATE {0} SET {1} = ? WHERE UPPER({1}) = ?", table, column);
					try 
					{  
						OleDbHelper.ExecuteNonQuery(sql, parms); 
					}
					catch(System.Exception e) 
					{ 
						// A failing update is traced and logged but not rethrown, so the walk
						// continues with the next node.
						Trace.WriteLine(e); 
						Log("ERROR", e.ToString()); 
					}
				}
			}				
		}

		/// <summary>
		/// This will update data in a table (assumes two columns) with the values specified in the xml
		/// </summary>
		private void UpdateData(XmlNode node, string tableName, string columnName, bool addBrackets)
		{
			// Proceeds only when the file language equals the current language and is not enu.
			string currentLanguage = this.CurrentLanguage.ToLower();

			//check for locale - do nothing if enu and fileLanguage != enu 
			if (FileLanguage.ToLower() != currentLanguage || FileLanguage.ToLower().Equals("enu"))
			{
				//do nothing
			}
			else
			{
				string name = Attribute(node, "name");
				ArrayList parms = new ArrayList();
				
				string foreignValue = Attribute(node, "value");		

				// With brackets, both sides are wrapped: name "Low" and value V set "[V]" where
				// the upper-cased column equals "[LOW]".
				if (addBrackets) 
				{
					foreignValue = "[" + foreignValue + "]";
					name = "[" + name + "]";
				}
			
				parms.Add(foreignValue);

				parms.Add(name.ToUpper());

				string sql = string.Format("UPDATE {0} SET {1} = ? WHERE UPPER({1}) = ?", tableName, columnName);
				OleDbHelper.ExecuteNonQuery(sql, parms);
			}
		}
	}
}
