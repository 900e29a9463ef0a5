using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerOleDb
{
    /// <summary>
    /// A SQL Server command run on PostgreSQL: the text is adapted by <see cref="SqlDialect"/> at
    /// execution, and the parameters bind by position to the ? markers, as OLE DB binds them.
    /// Values go as untyped text literals, so the server converts them to the column's type the
    /// way SQL Server converts implicitly; binary values go as bytea. An empty string given for a
    /// date is SQL Server's 1900-01-01.
    /// </summary>
    public sealed class OleDbCommand : DbCommand, ICloneable
    {
        private readonly OleDbParameterCollection _parameters = new OleDbParameterCollection();
        private OleDbConnection _connection;

        public OleDbCommand() { }
        public OleDbCommand(string cmdText) { CommandText = cmdText; }
        public OleDbCommand(string cmdText, OleDbConnection connection) { CommandText = cmdText; Connection = connection; }
        public OleDbCommand(string cmdText, OleDbConnection connection, OleDbTransaction transaction)
            : this(cmdText, connection) { Transaction = transaction; }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;
        public new OleDbConnection Connection { get { return _connection; } set { _connection = value; } }
        public new OleDbTransaction Transaction { get; set; }
        public new OleDbParameterCollection Parameters { get { return _parameters; } }

        protected override DbConnection DbConnection { get { return Connection; } set { Connection = (OleDbConnection)value; } }
        protected override DbTransaction DbTransaction { get { return Transaction; } set { Transaction = (OleDbTransaction)value; } }
        protected override DbParameterCollection DbParameterCollection { get { return _parameters; } }

        public override void Cancel() { }
        public override void Prepare() { }
        public new OleDbParameter CreateParameter() { return new OleDbParameter(); }
        protected override DbParameter CreateDbParameter() { return CreateParameter(); }

        public object Clone()
        {
            var copy = new OleDbCommand(CommandText, Connection, Transaction) { CommandTimeout = CommandTimeout, CommandType = CommandType };
            foreach (OleDbParameter p in _parameters) copy.Parameters.Add((OleDbParameter)p.Clone());
            return copy;
        }

        public override int ExecuteNonQuery()
        {
            // SQL Server counts the rows of each statement of the batch, the update's or the insert's.
            if (CommandType == CommandType.Text && SqlDialect.IsUpdateElseInsert(CommandText ?? ""))
                return Convert.ToInt32(ExecuteScalar(), CultureInfo.InvariantCulture);
            return Run(c => c.ExecuteNonQuery());
        }

        public override object ExecuteScalar()
        {
            return Run(c =>
            {
                using (var reader = new OleDbDataReader(c.ExecuteReader()))
                    return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
            });
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(c => new OleDbDataReader(c.ExecuteReader(behavior)), false);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>
        /// Runs the adapted command. Where the server cannot tell an untyped value's type
        /// (e.g. "? IS NULL"), it is run again with the values typed from their .NET types.
        /// </summary>
        private T Run<T>(Func<NpgsqlCommand, T> action, bool dispose = true)
        {
            if (_connection == null) throw new InvalidOperationException("Command: Connection property has not been initialized.");
            if (_connection.State != ConnectionState.Open) throw new InvalidOperationException("Command requires an open and available Connection. The connection's current state is closed.");
            // In a transaction a failed statement leaves the transaction usable, as on SQL Server.
            bool guard = _connection.Current != null;
            try
            {
                if (guard) Savepoint("SAVEPOINT");
                T result;
                try { result = Execute(action, dispose, false); }
                catch (PostgresException e) when (e.SqlState == "42P18" || e.SqlState == "42725" || e.SqlState == "42804")
                {
                    if (guard) Savepoint("ROLLBACK TO SAVEPOINT");
                    result = Execute(action, dispose, true);
                }
                catch (PostgresException e) when (e.SqlState == "22007" && HasBlankValue())
                {
                    if (guard) Savepoint("ROLLBACK TO SAVEPOINT");
                    result = Execute(action, dispose, false, true);
                }
                if (guard && dispose) Savepoint("RELEASE SAVEPOINT");
                return result;
            }
            catch (NpgsqlException e)
            {
                if (guard && e is PostgresException) Savepoint("ROLLBACK TO SAVEPOINT");
                throw new OleDbException(e);
            }
        }

        private void Savepoint(string verb)
        {
            using (var command = new NpgsqlCommand(verb + " oledb_statement", _connection.Inner))
                command.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs the command; with blankDates, an empty or blank string given for a date or time
        /// parameter goes as 1900-01-01, the date SQL Server stores for it.
        /// </summary>
        private T Execute<T>(Func<NpgsqlCommand, T> action, bool dispose, bool typed, bool blankDates = false)
        {
            int markers;
            string text = CommandType == CommandType.StoredProcedure
                ? StoredProcedureCall(out markers)
                : SqlDialect.Translate(CommandText ?? "", out markers);
            string[] types = blankDates ? ParameterTypes(text) : new string[0];
            var command = new NpgsqlCommand(text, _connection.Inner) { CommandTimeout = CommandTimeout };
            if (Transaction != null && Transaction.Inner.Connection != null) command.Transaction = Transaction.Inner;
            for (int i = 0; i < markers && i < _parameters.Count; i++)
            {
                OleDbParameter p = _parameters[i];
                if (i < types.Length && (types[i].StartsWith("timestamp") || types[i] == "date") && p.Value is string && ((string)p.Value).Trim().Length == 0)
                    p = new OleDbParameter(p.ParameterName, new DateTime(1900, 1, 1));
                command.Parameters.Add(ToNpgsql(p, typed));
            }
            if (!dispose) return action(command);
            using (command) return action(command);
        }

        private bool HasBlankValue()
        {
            foreach (OleDbParameter p in _parameters)
                if (p.Value is string && ((string)p.Value).Trim().Length == 0) return true;
            return false;
        }

        /// <summary>The type the server gives each $n of the statement (as it prepares it).</summary>
        private string[] ParameterTypes(string text)
        {
            using (var prepare = new NpgsqlCommand("PREPARE oledb_types AS " + text, _connection.Inner))
                prepare.ExecuteNonQuery();
            try
            {
                using (var read = new NpgsqlCommand("SELECT parameter_types::text[] FROM pg_prepared_statements WHERE name = 'oledb_types'", _connection.Inner))
                    return (string[])read.ExecuteScalar();
            }
            finally
            {
                using (var deallocate = new NpgsqlCommand("DEALLOCATE oledb_types", _connection.Inner))
                    deallocate.ExecuteNonQuery();
            }
        }

        private string StoredProcedureCall(out int markers)
        {
            markers = 0;
            var args = new System.Text.StringBuilder();
            foreach (OleDbParameter p in _parameters)
                if (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                    args.Append(markers++ == 0 ? "$" : ", $").Append(markers);
            return "SELECT * FROM " + SqlDialect.Translate(CommandText, out int unused) + "(" + args + ")";
        }

        private static NpgsqlParameter ToNpgsql(OleDbParameter p, bool typed)
        {
            object value = p.Value;
            if (value == null || value is DBNull)
                return new NpgsqlParameter { Value = DBNull.Value, NpgsqlDbType = typed ? NpgsqlDbType.Text : NpgsqlDbType.Unknown };
            if (value is byte[]) return new NpgsqlParameter { Value = value, NpgsqlDbType = NpgsqlDbType.Bytea };
            if (typed)
            {
                if (value is bool) value = (bool)value ? 1 : 0;
                else if (value is Enum) value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
                else if (value is char) value = value.ToString();
                return new NpgsqlParameter { Value = value };
            }
            string literal;
            if (value is DateTime) literal = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            else if (value is bool) literal = (bool)value ? "1" : "0";
            else if (value is Enum) literal = Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture);
            else if (value is double) literal = ((double)value).ToString("R", CultureInfo.InvariantCulture);
            else if (value is float) literal = ((float)value).ToString("R", CultureInfo.InvariantCulture);
            else literal = Convert.ToString(value, CultureInfo.InvariantCulture);
            return new NpgsqlParameter { Value = literal, NpgsqlDbType = NpgsqlDbType.Unknown };
        }
    }

    /// <summary>The rows of a command, under SQL Server's names: unquoted names read back in upper case, and counts as int.</summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        private readonly NpgsqlDataReader _inner;
        private bool[] _narrow;

        internal OleDbDataReader(NpgsqlDataReader inner)
        {
            _inner = inner;
            Shape();
        }

        /// <summary>Computed bigint columns (COUNT) come back as int, as SQL Server gives them.</summary>
        private void Shape()
        {
            var columns = _inner.FieldCount > 0 ? _inner.GetColumnSchema() : null;
            _narrow = new bool[_inner.FieldCount];
            for (int i = 0; i < _narrow.Length; i++)
                _narrow[i] = _inner.GetFieldType(i) == typeof(long) && (columns[i].TableOID == 0);
        }

        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        public override int Depth { get { return _inner.Depth; } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override bool Read() { return _inner.Read(); }
        public override bool NextResult() { bool more = _inner.NextResult(); if (more) Shape(); return more; }
        public override void Close() { _inner.Close(); }
        public override System.Collections.IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override string GetName(int ordinal)
        {
            string name = _inner.GetName(ordinal);
            return name == name.ToLowerInvariant() ? name.ToUpperInvariant() : name;
        }

        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }
        public override Type GetFieldType(int ordinal) { return _narrow[ordinal] ? typeof(int) : _inner.GetFieldType(ordinal); }

        public override object GetValue(int ordinal)
        {
            object value = _inner.GetValue(ordinal);
            return _narrow[ordinal] && !(value is DBNull) ? (object)Convert.ToInt32(value) : value;
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++) values[i] = GetValue(i);
            return n;
        }

        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { object v = GetValue(ordinal); return v is Guid ? (Guid)v : new Guid(v.ToString()); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }

        public override DataTable GetSchemaTable()
        {
            DataTable table = _inner.GetSchemaTable();
            if (table == null) return null;
            foreach (DataRow row in table.Rows)
            {
                int ordinal = Convert.ToInt32(row["ColumnOrdinal"]);
                row["ColumnName"] = GetName(ordinal);
                if (_narrow[ordinal]) row["DataType"] = typeof(int);
            }
            return table;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class OleDbDataAdapter : DbDataAdapter
    {
        public OleDbDataAdapter() { }
        public OleDbDataAdapter(OleDbCommand selectCommand) { SelectCommand = selectCommand; }
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection) { SelectCommand = new OleDbCommand(selectCommandText, selectConnection); }
        public OleDbDataAdapter(string selectCommandText, string selectConnectionString) : this(selectCommandText, new OleDbConnection(selectConnectionString)) { }

        public new OleDbCommand SelectCommand { get { return (OleDbCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
        public new OleDbCommand InsertCommand { get { return (OleDbCommand)base.InsertCommand; } set { base.InsertCommand = value; } }
        public new OleDbCommand UpdateCommand { get { return (OleDbCommand)base.UpdateCommand; } set { base.UpdateCommand = value; } }
        public new OleDbCommand DeleteCommand { get { return (OleDbCommand)base.DeleteCommand; } set { base.DeleteCommand = value; } }
    }
}
