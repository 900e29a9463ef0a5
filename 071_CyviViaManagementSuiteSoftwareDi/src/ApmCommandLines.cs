/*
 * Stores one install command line per SWDVersions value for a task, using statements from
 * SqlLibrary. Task ids that DelegatedTask recognises are first converted to delegated ids and
 * handled with the matching delegated statements. Commits upsert each version separately. Reads
 * rebuild an XmlCommandLines, which round-trips through XML as cmdLines/item/key/value elements.
 */
using System;
using System.Collections;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;
using System.Data;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class ApmCommandLines : CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines
	{
		/// <summary>
		/// Opens and disposes its own database from the provider, even when the caller already
		/// holds one open. Callers treat a null row as meaning that no line is stored for that
		/// version.
		/// </summary>
		private DataRow DoSelectCommandLineForTask(DatabaseProvider provider, int taskId, SWDVersions version, Sql sqlSelect)
		{
			DataRow dataRow = null;

			using (CyviViaDatabase ldDatabase = provider.Database) 
			{
				string sql = string.Format(SqlLibrary.Get(ldDatabase, sqlSelect));
				dataRow = ldDatabase.ExecuteRowP(sql, taskId, (int) version);
			}

			return dataRow;
		}

		private DataRow SelectCommandLineForTask(DatabaseProvider provider, int taskId, SWDVersions version)
		{
			if (DelegatedTask.IsDelegatedTask(taskId))
			{
				int delegatedTaskId = DelegatedTask.TaskIdToDelegatedTaskId(taskId);
				return DoSelectCommandLineForTask(provider, delegatedTaskId, version, Sql.DelegatedCmdLineSelect);
			}
			return DoSelectCommandLineForTask(provider, taskId, version, Sql.CmdLineSelect);
		}


		/// <summary>
		/// Maps null to an empty string and returns any other string unchanged.
		/// </summary>
		protected string DBSafeString(string param)
		{
			if (param == null)
				return "";
			else
				return param;
		}

		public void CommitCmdLines(string connectionString, int taskId, CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines commands)
		{
			if (DelegatedTask.IsDelegatedTask(taskId))
			{
				int delegatedTaskId = DelegatedTask.TaskIdToDelegatedTaskId(taskId);
				DoCommitCmdLines(connectionString, delegatedTaskId, commands, Sql.DelegatedCmdLineInsert, Sql.DelegatedCmdLineUpdate, Sql.DelegatedCmdLineSelect);
				return;
			}

			DoCommitCmdLines(connectionString, taskId, commands, Sql.CmdLineInsert, Sql.CmdLineUpdate, Sql.CmdLineSelect);
		}

		protected void DoCommitCmdLines(string connectionString, int taskId, CyviVia.ManagementSuite.SoftwareDistribution.Apm.ApmCommandLines commands, Sql sqlInsert, Sql sqlUpdate, Sql sqlSelect)
		{
			// A zero task id or a null or empty collection throws before any connection is opened.
			if (0 == taskId || null == commands || 0 == commands.Count)
				throw new ArgumentException();

			DatabaseProvider provider = new DatabaseProvider(connectionString);
			using (CyviViaDatabase ldDatabase = provider.Database)
			{
				foreach (DictionaryEntry entry in commands)
				{
					// Each version is looked up separately. A missing row is inserted with task
					// id, version number and line; an existing one is updated through its
					// ApmCommandLines_Idn. All values are bound as strings, so a version whose
					// value is 3 is inserted as "3".
					DataRow row = DoSelectCommandLineForTask(provider, taskId, (SWDVersions) entry.Key, sqlSelect);
					string sql = string.Empty;
					object [] parms = null;
					if (null == row)
					{
						sql = SqlLibrary.Get(ldDatabase, sqlInsert);
						parms = new object [3] {taskId.ToString(), ((int) entry.Key).ToString(), entry.Value.ToString()};
					}
					else
					{
						sql = SqlLibrary.Get(ldDatabase, sqlUpdate);
						parms = new object [2] {entry.Value.ToString(), Convert.ToString(row["ApmCommandLines_Idn"])};
					}

					ldDatabase.ExecuteNonQueryP(sql, parms);
				}

			}
		}
		public void DeleteCmdLines(string connectionString, int taskId)
		{
			if (0 == taskId )
				throw new ArgumentException();

			Sql sqlDelete = Sql.CmdLineDeleteAll;

			if (DelegatedTask.IsDelegatedTask(taskId))
			{
				// taskId itself is replaced, so the delegated id is the one bound to the query.
				taskId = DelegatedTask.TaskIdToDelegatedTaskId(taskId);
				sqlDelete = Sql.DelegatedCmdLineDeleteAll;
			}

			DatabaseProvider provider = new DatabaseProvider(connectionString);
			string sql;
			object [] parms = null;
			using (CyviViaDatabase ldDatabase = provider.Database)
			{
				// Removes every stored version for the id.
				sql = string.Format(SqlLibrary.Get(ldDatabase, sqlDelete));
				parms = new object [1] {(int) taskId};
				
				ldDatabase.ExecuteNonQueryP(sql, parms);

			}
		}

		public XmlCommandLines GetCommandLines(string connectionString, int taskId)
		{
			if ( 0 == taskId )
				throw new ArgumentException();

			Sql sqlSelect;

			if (DelegatedTask.IsDelegatedTask(taskId))
			{
				// taskId itself is replaced, so the delegated id is the one bound to the query.
				taskId = DelegatedTask.TaskIdToDelegatedTaskId(taskId);
				sqlSelect = Sql.DelegatedCmdLineSelectAll;
			}
			else
			{
				sqlSelect = Sql.CmdLineSelectAll;
			}

			DatabaseProvider provider = new DatabaseProvider(connectionString);
			string sql;
			object [] parms = null;
			DataTable dt = null;
			using (CyviViaDatabase ldDatabase = provider.Database)
			{
				sql = string.Format(SqlLibrary.Get(ldDatabase, sqlSelect));
				parms = new object [1] {(int) taskId};
				
				dt = ldDatabase.ExecuteDataTableP(sql, parms);
				// With no rows the method returns null. When every row holds a NULL line, it
				// returns an empty collection instead.
				if (null != dt && null != dt.Rows && dt.Rows.Count > 0)
				{
					XmlCommandLines cmdLines = new XmlCommandLines();
					foreach (DataRow dr in dt.Rows)
					{
						if (dr["cmdLine"] != System.DBNull.Value)
						{
							// Versions are stored as numbers, and Enum.Parse accepts numeric text
							// as well as member names, so a stored "3" maps to the member whose
							// value is 3.
							SWDVersions version = (SWDVersions) Enum.Parse(typeof(SWDVersions), Convert.ToString(dr["version"]).Trim());
							cmdLines[version] = Convert.ToString(dr["cmdLine"]).Trim();
						}
					}
					return cmdLines;
				}


			}
			return null;
		}
	}

	/// <summary>
	/// This is identical to ApmCommandLines, except that it can be serialized/deserialized
	/// </summary>
	[Serializable]
	public class XmlCommandLines : ApmCommandLines, IXmlSerializable
	{
		/// <summary>
		/// Each key is written as the enum member's name, with its line as the value, inside a
		/// single cmdLines element.
		/// </summary>
		public virtual void WriteXml(XmlWriter w)
		{
			w.WriteStartElement("cmdLines");
			
			foreach(SWDVersions key in this.Keys)
			{
				string value = this[key];
				w.WriteStartElement("item");
				w.WriteElementString("key", key.ToString());
				w.WriteElementString("value", value);
				w.WriteEndElement();
			}

			w.WriteEndElement();
		}

		public virtual XmlSchema GetSchema() 
		{
			return null;
		}
		
		public virtual void ReadXml(XmlReader r)
		{
			// The first Read steps past the node the reader starts on, before cmdLines is
			// expected. Items are then read until cmdLines closes, and the final ReadEndElement
			// calls consume that closing tag and then the enclosing one. Keys are parsed from the names that WriteXml emits.
			r.Read();
			r.MoveToContent();
			bool emptyList = r.IsEmptyElement;
			r.ReadStartElement("cmdLines");
			
			while (r.NodeType != XmlNodeType.EndElement)
			{
				r.ReadStartElement("item");
				
				string key = r.ReadElementString("key");
				string value = r.ReadElementString("value");

				r.ReadEndElement();

				SWDVersions version = (SWDVersions) Enum.Parse(typeof(SWDVersions), key);
				this.Add(version, value);

				r.MoveToContent();
			}
			r.ReadEndElement();
			if (!emptyList)
				r.ReadEndElement();
		}
	}
}
