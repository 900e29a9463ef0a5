/*
 * Queues and deletes iOS commands in the command store that the iOS command web service serves
 * to the devices: the SQLite table iOSCommand, named by the appSettings key
 * iOSCommand-SQLite-ConnectionString, the key the web service reads. New commands go in as
 * QUEUED; deletes touch only commands still QUEUED, except the delete of all a device's commands.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Reflection;
using NLog;

namespace CommandQueueAccess
{
    public class CommandQueueAccessClass
    {
        private const string SqliteAssembly = "Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        private static readonly CommandQueueAccessClass instance = new CommandQueueAccessClass();

        public static CommandQueueAccessClass Instance { get { return instance; } }

        public Logger logger { get; set; }

        /// <summary>
        /// Taken from the application settings when the instance is made.
        /// </summary>
        public string ConnectionString { get; set; }

        private CommandQueueAccessClass()
        {
            ConnectionString = ConfigurationManager.AppSettings["iOSCommand-SQLite-ConnectionString"];
        }

        private DbProviderFactory factory;

        /// <summary>
        /// Opens the store, creating the table (as the web service creates it) when it is missing.
        /// </summary>
        private DbConnection Open()
        {
            if (factory == null)
                factory = (DbProviderFactory)Assembly.Load(SqliteAssembly).GetType("Mono.Data.Sqlite.SqliteFactory").GetField("Instance").GetValue(null);
            DbConnection conn = factory.CreateConnection();
            // No enlisting in an ambient transaction: the store's writes commit on their own.
            conn.ConnectionString = ConnectionString + ";Enlist=N";
            conn.Open();
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "CREATE TABLE IF NOT EXISTS [iOSCommand] ([CommandId] nvarchar(100) PRIMARY KEY NOT NULL, [UDID] nvarchar(100) NOT NULL, [CommandType] nvarchar(50) NOT NULL, [CommandSubType] nvarchar(50) NOT NULL, [Command] ntext NOT NULL, [Priority] int NOT NULL, [CreatedDateTime] datetime NOT NULL, [Status] nvarchar(50) NOT NULL, [StatusDateTime] datetime NOT NULL)";
                cmd.ExecuteNonQuery();
            }
            return conn;
        }

        private static void AddParameter(DbCommand cmd, string name, object value)
        {
            DbParameter p = cmd.CreateParameter();
            p.ParameterName = name;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
        }

        /// <summary>
        /// Writes all commands in one transaction; a command with the same id replaces the old one.
        /// Returns the number of rows written, or -1 on a store error.
        /// </summary>
        public int Queue_Commands(List<iOSCommand> commands)
        {
            int rows = 0;
            try
            {
                using (DbConnection conn = Open())
                using (DbTransaction trans = conn.BeginTransaction())
                {
                    foreach (iOSCommand c in commands)
                    {
                        using (DbCommand cmd = conn.CreateCommand())
                        {
                            cmd.Transaction = trans;
                            cmd.CommandText = "INSERT OR REPLACE INTO iOSCommand (UDID, CommandId, CommandType, CommandSubType, Command, Priority, Status, StatusDateTime, CreatedDateTime) VALUES (@udid, @commandid, @commandtype, @commandsubtype, @command, @priority, 'QUEUED', @now, @now)";
                            AddParameter(cmd, "@udid", c.DeviceId);
                            AddParameter(cmd, "@commandid", c.CommandId);
                            AddParameter(cmd, "@commandtype", c.CommandType);
                            AddParameter(cmd, "@commandsubtype", c.CommandSubType ?? string.Empty);
                            AddParameter(cmd, "@command", c.Command);
                            AddParameter(cmd, "@priority", c.Priority);
                            AddParameter(cmd, "@now", DateTime.UtcNow);
                            rows += cmd.ExecuteNonQuery();
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, "Queue_Commands() : Exception.", e);
                return -1;
            }
            Log(LogLevel.Trace, "Queue_Commands(): {0} rows.", rows);
            return rows;
        }

        public int DeleteQueuedInventoryCommands(List<string> udidList)
        {
            List<string> names = new List<string>();
            return Execute("DeleteQueuedInventoryCommands", cmd =>
            {
                for (int i = 0; i < udidList.Count; i++)
                {
                    names.Add("@udid" + i);
                    AddParameter(cmd, "@udid" + i, udidList[i]);
                }
                return string.Format("DELETE FROM iOSCommand WHERE UDID in ({0}) AND Status = 'QUEUED' AND CommandType='INVENTORY'", string.Join(",", names.ToArray()));
            });
        }

        /// <summary>
        /// An empty subtype deletes every queued command of the type.
        /// </summary>
        public int DeleteQueuedCommands(string udid, string commandType, string commandSubType)
        {
            return Execute("DeleteQueuedCommands", cmd =>
            {
                AddParameter(cmd, "@udid", udid);
                AddParameter(cmd, "@commandtype", commandType.ToUpper());
                if (string.IsNullOrEmpty(commandSubType))
                    return "DELETE FROM iOSCommand WHERE UDID=@udid AND Status = 'QUEUED' AND CommandType=@commandtype";
                AddParameter(cmd, "@commandsubtype", commandSubType.ToUpper());
                return "DELETE FROM iOSCommand WHERE UDID=@udid AND Status = 'QUEUED' AND CommandType=@commandtype AND CommandSubType=@commandsubtype";
            });
        }

        public int DeleteAllCommandsForDevice(string udid)
        {
            return Execute("DeleteAllCommandsForDevice", cmd =>
            {
                AddParameter(cmd, "@udid", udid);
                return "DELETE FROM iOSCommand WHERE UDID=@udid";
            });
        }

        /// <summary>
        /// Runs one statement built by prepare; returns the rows changed, or -1 on a store error.
        /// </summary>
        private int Execute(string name, Func<DbCommand, string> prepare)
        {
            try
            {
                using (DbConnection conn = Open())
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = prepare(cmd);
                    int rows = cmd.ExecuteNonQuery();
                    Log(LogLevel.Trace, "{0}(): Rows Deleted: {1}.", name, rows);
                    return rows;
                }
            }
            catch (Exception e)
            {
                LogException(LogLevel.Error, name + "() : Exception.", e);
                return -1;
            }
        }

        private void Log(LogLevel level, string message, params object[] args)
        {
            if (logger != null)
                logger.Log(level, message, args);
        }

        private void LogException(LogLevel level, string message, Exception exception)
        {
            if (logger != null)
                logger.LogException(level, message, exception);
        }
    }
}
