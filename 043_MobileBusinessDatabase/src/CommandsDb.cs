/*
 * Keeps a queue of background commands in MobileCommand and a key/value store in
 * MobileSupportingData. A command is inserted as Unprocessed with a new GUID, can be moved to
 * InProgress, and is finally marked Finished with its status data. All the read methods build a
 * WHERE clause and parameter list and pass them to GetCommandsWithWhere, which maps each row to a
 * Command. Each operation opens its own database instance through GetDatabase and disposes it.
 * Supporting data is upserted one key at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Commands.Public;
using CyviVia.DataServices;
using System.Data;


namespace Mobile.Business.Database
{
	public class CommandsDb : ICommandsDb
	{
		public static ICommandsDb GetInstance()
		{
			return new CommandsDb();
		}

		#region Fields
		/// <summary>
		/// The column list used by every command SELECT. LogData is left out and only reported
		/// through the computed HasLogData flag; GetLogDataForCommand reads it separately.
		/// </summary>
		private readonly string[] DefaultColumns = new[] { "Type", "Data", "Guid", "Owner", "CreatedOn", 
			"State", "Failed", "ExceptionString", "ReturnedData", "ResourceStringData", "FinishedOn" };
		#endregion
		#region Constructor
		/// <summary>
		/// Protected, so outside code gets an instance through GetInstance or a subclass.
		/// </summary>
		protected CommandsDb()
		{
		}
		#endregion

		#region ICommandListDB Methods

		/// <summary>
		/// Insert a new row into the Commands table and return the guid of the inserted row.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="data"></param>
		/// <param name="owner"></param>
		/// <returns></returns>
		public string QueueCommand(string type, string data, string owner)
		{
			// Type and owner must be non-empty; data may be null or empty.
			if (String.IsNullOrEmpty(type))
			{
				throw new ArgumentException("Command.Type is a required field for queueing");
			}

			if (String.IsNullOrEmpty(owner))
			{
				throw new ArgumentException("Command.Owner is a required field for queueing");
			}

			using (IDatabase database = GetDatabase())
			{
				// The GUID is generated here and is the handle callers use for every later state
				// change.
				string guid = Guid.NewGuid().ToString();

				// Keys and Values of one Dictionary enumerate in matching order, which keeps
				// column names aligned with values. LogData and ResourceStringData are not set at
				// insert.
				var columns = new Dictionary<string, object>
				{
					{"Type", type},
					{"Data", data},
					{"Guid", guid},
					{"Owner", owner},
					{"CreatedOn", DateTime.UtcNow},
					{"State", CommandState.Unprocessed},
					{"Failed", false},
					{"ExceptionString", null},
					{"ReturnedData", null},
					{"FinishedOn", null}
				};

				database.ExecuteInsert("MobileCommand",
									   columns.Keys.ToArray(),
									   columns.Values.ToArray());

				return guid;
			}

		}

		public void MarkCommandInProgress(string guid)
		{
			using (IDatabase database = GetDatabase())
			{
				// Sets the state without checking the current one, so a finished command can be
				// moved back to InProgress.
				database.ExecuteNonQuery("UPDATE MobileCommand SET State = ? WHERE Guid = ?",
										 new object[] { CommandState.InProgress, guid });
			}
		}

		public void MarkCommandFinished(string guid, bool failed, string exceptionString, string returnedData)
		{
            // The StatusData built here leaves ResourceStringData and LogData at their defaults,
            // so LogData is stored as NULL.
            MarkCommandFinished(guid, failed, new Commands.Public.StatusData
            {
                ExceptionString = exceptionString,
                ReturnedData = returnedData
            });
		}

        public void MarkCommandFinished(string guid, bool failed, Commands.Public.StatusData statusData)
        {
			using (IDatabase database = GetDatabase())
			{
				// Arguments are bound in placeholder order and must stay in step with the SQL
				// text. Empty log data is stored as NULL, so the HasLogData flag computed in
				// GetCommandsWithWhere reads 0 for it.
				database.ExecuteNonQuery("UPDATE MobileCommand SET Failed = ?, State = ?, ExceptionString = ?, ReturnedData = ?, ResourceStringData = ?, LogData = ?, FinishedOn = ? WHERE Guid = ?",
				                         failed, CommandState.Finished, statusData.ExceptionString,
				                         statusData.ReturnedData,
				                         statusData.ResourceStringData,
				                         ((string.IsNullOrEmpty(statusData.LogData))? null : statusData.LogData),
				                         DateTime.UtcNow, guid);
			}
        }

		public Command[] GetCommandsOfTypes(string[] commandTypes)
		{
			// The builder supplies the IN list text and its parameters as a pair, and both go
			// straight into the WHERE clause.
			var builder = InClauseHelper.GetInClause(commandTypes, type => type);

			return GetCommandsWithWhere(string.Format("Type IN {0}", builder.InClauseText), builder.Parameters);
		}

		public string GetLogDataForCommand(string commandGuid)
		{
			using (IDatabase database = GetDatabase())
			{
				DataRow row = database.ExecuteRow("SELECT LogData FROM MobileCommand WHERE Guid = ?",
												  new object[] {commandGuid});
				var dataHelper = new DataRowHelper(row);

				// Returns an empty string when LogData is null.
				return dataHelper.GetString("LogData", "");
			}
		}

		public Command[] GetCommandsInStateOfTypes(CommandState state, string[] commandTypes)
		{
			var builder = InClauseHelper.GetInClause(commandTypes, type => type);
			var parameters = new List<object>();

			// The state parameter must come first, because "State = ?" precedes the IN list
			// placeholders.
			parameters.Add(state);
			parameters.AddRange(builder.Parameters);

			return GetCommandsWithWhere(string.Format("State = ? AND Type IN {0}", builder.InClauseText), parameters.ToArray());
		}

		public Command[] GetSuccessfulCommandsOfTypes(string[] commandTypes)
		{
			var builder = InClauseHelper.GetInClause(commandTypes, type => type);
			var parameters = new List<object>();

			parameters.Add(CommandState.Finished);
			parameters.AddRange(builder.Parameters);

			// Only Finished rows with Failed = 0 qualify; still-running or failed commands are
			// excluded.
			return GetCommandsWithWhere(string.Format("State = ? AND Failed = 0 AND Type IN {0}", builder.InClauseText),
										parameters.ToArray());
		}

		/// <summary>
		/// Retrieve commands that are queued and mark them InProgress in the database
		/// </summary>
		/// <returns></returns>
		public Command[] GetUnprocessedCommandsAndMarkInProgress(string[] typesToGet)
		{
			// Commands are read first and marked one by one afterwards, so the returned objects
			// still report State Unprocessed.
			Command[] commands = GetCommandsInStateOfTypes(CommandState.Unprocessed, typesToGet);
			foreach (var command in commands)
			{
				MarkCommandInProgress(command.GUID);
			}

			return commands;
		}

		public Command[] GetAllCommands()
		{
			// A null clause makes GetCommandsWithWhere omit WHERE and return every command.
			return GetCommandsWithWhere(null);
		}

		public void DeleteCommands(string[] commandGuids)
		{
			using (IDatabase database = GetDatabase())
			{
				// The GUIDs are split into IN clauses with a group-size argument of 20, and each
				// clause becomes its own DELETE.
				var clauses = InClauseHelper.GetInClauses(commandGuids, 20, guid => guid);
				foreach (var clause in clauses)
				{
					database.ExecuteNonQuery(string.Format("DELETE FROM MobileCommand WHERE Guid in {0}", clause.InClauseText),
											 clause.Parameters);
				}
			}
		}

		/// <summary>
		/// Retrieve the commands that match the given where clause.
		/// </summary>
		/// <param name="whereClause"></param>
		/// <param name="queryParameters"></param>
		/// <returns></returns>
		private Command[] GetCommandsWithWhere(string whereClause, params object[] queryParameters)
		{
			using (IDatabase database = GetDatabase())
			{
				string whereClausePart = "";
				if (!string.IsNullOrEmpty(whereClause))
				{
					whereClausePart = "WHERE " + whereClause;
				}

				// HasLogData is 1 when LogData is non-null and 0 otherwise.
				string query = String.Format(@"SELECT {0}, 
	                                         CASE
		                                        WHEN LogData IS NULL THEN 0		
		                                        ELSE 1
	                                         END as HasLogData
                                             FROM MobileCommand mc {1}", String.Join(",", DefaultColumns), whereClausePart);

				List<Command> commands = new List<Command>();

				DataTable results = database.ExecuteDataTable(query, queryParameters);

				foreach (DataRow result in results.Rows)
				{
					// GetCommandFromRow returns null for a row it cannot map, and such a row is
					// skipped, so the array contains no null entries.
					Command command = GetCommandFromRow(result);
					if (command != null)
					{
						commands.Add(command);
					}
				}

				return commands.ToArray();
			}
		}

		public void DeleteSupportingData()
		{
			using (IDatabase database = GetDatabase())
			{
				// Removes every key/value pair.
				database.ExecuteNonQuery("DELETE FROM MobileSupportingData");
			}
		}

		public void DeleteSupportingData(string key)
		{
			using (IDatabase database = GetDatabase())
			{
				database.ExecuteNonQuery("DELETE FROM MobileSupportingData WHERE KeyName = ?", key);
			}
		}

		public string GetSupportingDataForKey(string key, String defaultValueIfNotFound)
		{
			using (IDatabase database = GetDatabase())
			{
				DataRow row = database.ExecuteRow("SELECT Value FROM MobileSupportingData WHERE KeyName = ?", key);
				if (row == null)
				{
					// The caller's default is returned only when no row has the key.
					return defaultValueIfNotFound; // not in the database
				}
				DataRowHelper rowHelper = new DataRowHelper(row);

				return rowHelper.GetString("Value");
			}
		}

		public void InsertSupportingData(Dictionary<string, string> data)
		{
			// Keys and Values of one Dictionary enumerate in matching order, which keeps each key
			// paired with its value.
			InsertSupportingData(data.Keys.ToList(), data.Values.ToList());
		}

		public void InsertSupportingData(string key, string value)
		{
			List<string> keys = new List<string>();
			List<string> values = new List<string>();
			keys.Add(key);
			values.Add(value);
			InsertSupportingData(keys, values);
		}

		/// <summary>
		/// The count check runs after the database is opened; a mismatch throws before anything is
		/// written. Each key is counted, then inserted if absent or updated otherwise. Duplicate
		/// keys in one call resolve to the last value: keys ["a","a"] with values ["1","2"] insert
		/// a=1, then update a to 2.
		/// </summary>
		public void InsertSupportingData(List<string> keys, List<string> values)
		{
			using (IDatabase database = GetDatabase())
			{
				if (keys.Count != values.Count)
				{
					throw new ArgumentException("Keys and values must have the same # of items!");
				}

				for (int i = 0; i < keys.Count; i++)
				{
					object result = database.ExecuteScalar("SELECT COUNT(*) FROM MobileSupportingData WHERE KeyName = ?",
														   keys[i]);

					int numExisting = System.Convert.ToInt32(result);
					if (numExisting == 0)
					{
						database.ExecuteInsert("MobileSupportingData", new[] {"KeyName", "Value"}, new object[] {keys[i], values[i]});
					}
					else
					{
						database.ExecuteNonQuery("UPDATE MobileSupportingData SET Value = ? WHERE KeyName = ?", values[i],
												 keys[i]);
					}
				}
			}
		}

		public Dictionary<string, string> GetSupportingData()
		{
			using (IDatabase database = GetDatabase())
			{
				Dictionary<string, string> supportingData = new Dictionary<string, string>();

				DataTable results = database.ExecuteDataTable("SELECT * FROM MobileSupportingData");
				foreach (DataRow result in results.Rows)
				{
					// Dictionary.Add throws if two rows share a KeyName. A NULL column converts to
					// an empty string.
					supportingData.Add(Convert.ToString(result["KeyName"]), Convert.ToString(result["Value"]));
				}

				return supportingData;
			}
		}

		/// <summary>
		/// Any exception while reading the row is caught and turned into a null result instead of
		/// being thrown.
		/// </summary>
		Command GetCommandFromRow(DataRow row)
		{
			try
			{
				DataRowHelper rowHelper = new DataRowHelper(row);
				return new Command
				{
					Type = rowHelper.GetString("Type", ""),
					Data = rowHelper.GetString("Data", ""),
					GUID = rowHelper.GetString("Guid", ""),
					Owner = rowHelper.GetString("Owner", ""),
					CreatedOn = rowHelper.GetDateTime("CreatedOn"),
					State = rowHelper.GetEnum<CommandState>("State", default(CommandState)),
					Failed = rowHelper.GetBool("Failed"),
					ExceptionString = rowHelper.GetString("ExceptionString", ""),
					ReturnedData = rowHelper.GetString("ReturnedData", ""),
					ResourceStringData = rowHelper.GetString("ResourceStringData", ""),
					FinishedOn = rowHelper.GetDateTime("FinishedOn"),
					HasLogData = rowHelper.GetBool("HasLogData")
				};
			}
			catch (Exception)
			{
				return null;
			}
		}

		#endregion

		/// <summary>
		/// Returns a new instance on every call, and each caller disposes it with using.
		/// </summary>
		private IDatabase GetDatabase()
		{
			return DBProvider.GetDatabaseInstance();
		}
	}
}
