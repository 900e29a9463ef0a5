/*
 * Applies view elements handed to Push: each one that passes the vendor filter is dropped if a
 * view of that name exists, then recreated from its inner SQL text, with errors logged rather than
 * thrown.
 */
using System;
using System.Data;
using System.Xml;

using System.Data.OleDb;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.DataServices.Schema
{
	internal class CreateViews : CreateBase
	{
		public CreateViews(IOleDbHelper oleDbHelper, string xmlFile) : base(oleDbHelper, xmlFile)
		{
		}

		#region CreateBase overrides
		protected override void Push(XmlNode node)
		{
			if (node.Name == "view")
				PushView(node);
		}
		
		protected override void Pop(XmlNode node)
		{
		}
		#endregion

		private void PushView(XmlNode node)
		{
			string name = Attribute(node, "name");

			string columns = Attribute(node, "columns", "");

			bool isDatabaseSpecific = Convert.ToBoolean(Attribute(node, "isDatabaseSpecific", false));
			bool isOracle = Convert.ToBoolean(Attribute(node, "isOracle", false));

			// A database-specific view runs only when its isOracle flag equals
			// OleDbHelper.IsOracle; unmarked views always run.
			if (!isDatabaseSpecific || (isDatabaseSpecific && isOracle.Equals(OleDbHelper.IsOracle)))
			{
				// The name is upper-cased for the schema lookup, so DROP runs only when a matching
				// view is listed.
				DataTable tables = OleDbHelper.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] {null, OleDbHelper.SchemaOwner, name.ToUpper(), "VIEW"});
				if (tables.Rows.Count > 0)
				{
					try
					{
						OleDbHelper.ExecuteNonQuery("DROP VIEW " + name);
					}
					catch (Exception e)
					{
						Log("ERROR", e.ToString());
					}
				}
				// Create is tried even if the drop failed; the columns text follows the name
				// directly.
				try
				{
					OleDbHelper.ExecuteNonQuery("CREATE VIEW " + name + columns + " AS " + node.InnerText);
				}
				catch (Exception e)
				{
					Log("ERROR", e.ToString());
				}
			}
		}
	}
}
