/*
 * Drops and recreates SQL functions from the function elements of an XML definition file. Only
 * Push acts, and only on nodes named function; Pop does nothing. Failures are logged instead of
 * thrown, so one bad definition leaves the remaining functions to be processed.
 */
using System;
using System.Xml;

namespace CyviVia.DataServices.Schema {
	internal class CreateFunctions : CreateBase {
		public CreateFunctions(IOleDbHelper oleDbHelper, string xmlFile) : base(oleDbHelper, xmlFile) {}

		protected override void Push(XmlNode node) {
			if (node.Name == "function") {
				PushFunction(node);
			}
		}

		protected override void Pop(XmlNode node) {}

		private void PushFunction(XmlNode node) {
			string name = Attribute(node, "name");
			string parameters = Attribute(node, "parameters", "");
			string returns = Attribute(node, "returns", "");
			bool isDatabaseSpecific = Convert.ToBoolean(Attribute(node, "isDatabaseSpecific", false));
			bool isOracle = Convert.ToBoolean(Attribute(node, "isOracle", false));
			// Only run the statement if its not oracle specific or if its oracle specific and we match the current database type.
			if (!isDatabaseSpecific || (isDatabaseSpecific && isOracle.Equals(IsOracle))) {
				// Check for the existence of the function first	
				int functionCount;
				// The connection's database type chooses the catalog. SQL Server's SYS.SYSOBJECTS is
				// searched for scalar ('FN') or table-valued ('TF') functions, and Oracle's
				// USER_OBJECTS otherwise. Both compare upper-cased names, so the lookup ignores
				// case.
				if (!IsOracle) {
					functionCount = Convert.ToInt32(OleDbHelper.ExecuteScalar("SELECT COUNT(NAME) FROM SYS.SYSOBJECTS WHERE UPPER(NAME) = ? AND TYPE IN('FN','TF')", name.ToUpper()));
				} else {
					functionCount = Convert.ToInt32(OleDbHelper.ExecuteScalar("SELECT COUNT(OBJECT_NAME) FROM USER_OBJECTS WHERE UPPER(OBJECT_NAME) = ? AND OBJECT_TYPE = ?", name.ToUpper(), "FUNCTION"));
				}
				if (functionCount > 0) {
					try {
						OleDbHelper.ExecuteNonQuery("DROP FUNCTION " + name);
					} catch (Exception e) {
						Log("ERROR", e.ToString());
					}
				}

				// Try to create the new function
				try {
					string sqlScript = OleDbHelper.ExpandFunctionMacros(node.InnerText);		
					// For example, name GetX, parameters "@a INT" and returns INT give "CREATE
					// FUNCTION GetX (@a INT) RETURNS INT AS BEGIN ... END". On Oracle the keyword
					// is RETURN. The body is the node's inner text after macro expansion.
					OleDbHelper.ExecuteNonQuery(string.Format("CREATE FUNCTION {0} ({1}) {2} {3} AS BEGIN {4} END", name, parameters, IsOracle ? "RETURN" : "RETURNS", returns, sqlScript));
				} catch (Exception e) {
					Log("ERROR", e.ToString());
				}
			}
		}
	}
}
