using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using VistaDB.Diagnostic;

namespace VistaDB.Provider
{
    /// <summary>
    /// A SQL command on an open connection. VistaDB SQL runs as SQLite takes it ([names],
    /// @parameters), except the procedural form IF [NOT] EXISTS (query) statement [ELSE statement],
    /// which is run here: the query first, then the branch it picks.
    /// </summary>
    public sealed class VistaDBCommand : IDisposable
    {
        private static readonly Regex IfExists = new Regex(@"^\s*IF\s+(NOT\s+)?EXISTS\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex Else = new Regex(@"\sELSE\s", RegexOptions.IgnoreCase);

        public VistaDBCommand()
        {
            Parameters = new VistaDBParameterCollection();
        }

        public VistaDBConnection Connection { get; set; }
        public string CommandText { get; set; }
        public VistaDBParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            string statement = Statement();
            return statement == null ? 0 : Run(statement, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalar()
        {
            string statement = Statement();
            return statement == null ? null : Run(statement, c => c.ExecuteScalar());
        }

        public VistaDBDataReader ExecuteReader()
        {
            return new VistaDBDataReader(Run(Statement(), c => c.ExecuteReader()));
        }

        public void Dispose()
        {
        }

        /// <summary>The statement to run: CommandText, or the branch its IF EXISTS picks (null: none).</summary>
        private string Statement()
        {
            string text = CommandText;
            Match m = IfExists.Match(text);
            if (!m.Success)
                return text;
            int depth = 1, i = m.Length;
            for (; i < text.Length && depth > 0; i++)
            {
                if (text[i] == '(') depth++;
                else if (text[i] == ')') depth--;
                else if (text[i] == '\'') i = text.IndexOf('\'', i + 1);
            }
            string query = text.Substring(m.Length, i - m.Length - 1);
            string rest = text.Substring(i);
            Match e = Else.Match(rest);
            string then = e.Success ? rest.Substring(0, e.Index) : rest;
            string otherwise = e.Success ? rest.Substring(e.Index + e.Length) : null;
            bool exists = Run(query, c => { using (DbDataReader r = c.ExecuteReader()) return r.Read(); });
            return exists != m.Groups[1].Success ? then : otherwise;
        }

        private T Run<T>(string sql, Func<DbCommand, T> run)
        {
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command's connection is not open.");
            DbCommand command = Connection.Inner.CreateCommand();
            command.CommandText = sql;
            foreach (VistaDBParameter p in Parameters)
            {
                if (sql.IndexOf(p.ParameterName, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                DbParameter inner = command.CreateParameter();
                inner.ParameterName = p.ParameterName;
                if (p.VistaDBType == VistaDBType.Int) inner.DbType = DbType.Int32;
                else if (p.VistaDBType == VistaDBType.Bit) inner.DbType = DbType.Boolean;
                else if (p.VistaDBType != null) inner.DbType = DbType.String;
                inner.Value = p.Value ?? DBNull.Value;
                command.Parameters.Add(inner);
            }
            try
            {
                return run(command);
            }
            catch (DbException ex)
            {
                if (Regex.IsMatch(ex.Message, "no such (table|column)|constraint|locked|busy|readonly", RegexOptions.IgnoreCase))
                    throw new VistaDBDataTableException(ex.Message, ex);
                throw new VistaDBSQLException(ex.Message, ex);
            }
        }
    }
}
