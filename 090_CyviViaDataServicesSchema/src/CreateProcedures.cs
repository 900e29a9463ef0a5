/*
 * Creates stored procedures from storedprocedure elements during the CreateBase walk, replacing
 * any existing procedure of the same name under the schema owner.
 */
using System;
using System.Xml;
using System.Data.OleDb;

namespace CyviVia.DataServices.Schema
{
	/// <summary>
	/// Create handler for Storedprocedure.xml
	/// </summary>
	internal class CreateProcedures : CreateBase
	{
		public CreateProcedures(IOleDbHelper oleDbHelper, string xmlFile)
			: base(oleDbHelper, xmlFile) {}

		protected override void	Push(XmlNode node)
		{
			if (node.Name == "storedprocedure")
				PushStoredProc(node);
		}

		protected override void	Pop(XmlNode node)
		{
		}
		
		private void PushStoredProc(XmlNode node)
		{
			string procName = Attribute(node, "name");
			string procParms = Attribute(node, "parameters", "");
			bool databaseSpecific = System.Convert.ToBoolean(Attribute(node, "isDatabaseSpecific", false));
			bool isOracle = System.Convert.ToBoolean(Attribute(node, "isOracle", false));

			// A procedure applies to every database unless marked isDatabaseSpecific. In that case
			// its isOracle flag must equal the connection's.
			if (!databaseSpecific ||
				 (databaseSpecific && isOracle.Equals(IsOracle)))
			{
				// Looks the name up in the provider's procedure schema for SchemaOwner, and drops
				// a match first so that CREATE does not collide. A failed drop is only logged, and
				// creation is still attempted.
				System.Data.DataTable metaTable = this.OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, new object[] { null, this.OleDbHelper.SchemaOwner, procName });
				if (metaTable.Rows.Count > 0) 
				{
					try 
					{ 
						this.OleDbHelper.ExecuteNonQuery("DROP PROCEDURE " + procName); 
					}
					catch(System.Exception e) 
					{ 
						Log("ERROR", e.ToString()); 
					}
				}

				try
				{
					// Builds, for example, "CREATE PROCEDURE P @a INT AS BEGIN body END" from the
					// name, the parameters and the node's InnerText. Failures are logged rather
					// than rethrown, so later procedures are still created.
					this.OleDbHelper.ExecuteNonQuery(string.Format("CREATE PROCEDURE {0} {1} AS BEGIN {2} END", procName, procParms, node.InnerText));
				}
				catch(System.Exception e)
				{
					Log("ERROR", string.Format("CreateProcedure error creating procedure {0}: {1}", procName, e.ToString()));
				}
			}
		}
	}
}
