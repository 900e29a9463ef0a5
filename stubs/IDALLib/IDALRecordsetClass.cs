using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SqlServerOleDb;

namespace IDALLib
{
    /// <summary>
    /// The inventory data-access object. A BNF path is a chain of double-quoted names joined by
    /// dots, "Computer"."Memory"."Bytes Total": components (METAOBJECTS) ending in an attribute
    /// (METAATTRIBUTES). Both metadata tables hold each name under DEF (the stored form) and one
    /// column per language (ENU, DEU, ...), which is what the translations here read. Every call
    /// that takes a connection string also makes it this object's ConnectionString.
    /// </summary>
    public partial class IDALRecordsetClass
    {
        private static readonly Regex PathPattern = new Regex("\"[^\"]*\"(?:\\s*\\.\\s*\"[^\"]*\")+");
        private static readonly Regex LanguagePattern = new Regex("^[A-Za-z]{3}$");
        private static readonly Regex MemoryComparison = new Regex(
            "(\"Computer\"\\s*\\.\\s*\"Memory\"(?:\\s*\\.\\s*\"[^\"]*\")+\\s*(?:<=|>=|<>|!=|=|<|>)\\s*\"?)(\\d+(?:\\.\\d+)?)", RegexOptions.IgnoreCase);

        public IDALRecordsetClass()
        {
            ConnectionString = string.Empty;
            language = "ENU";
        }

        public string ConnectionString { get; set; }

        /// <summary>The language the caller's names are written in.</summary>
        public string language { get; set; }

        public void LoadLanguage(string conStr, string lang)
        {
            ConnectionString = conStr;
            language = lang;
        }

        /// <summary>Translates every BNF path in the text from one language's names to another's.</summary>
        public string TranslateBNF(string conStr, string bnf, string fromLanguage, string toLanguage)
        {
            return TranslatePaths(conStr, bnf, fromLanguage, toLanguage);
        }

        /// <summary>Filters keep their operators and values; only the BNF paths in them are translated.</summary>
        public string TranslateQueryFilter(string conStr, string filter, string fromLanguage, string toLanguage)
        {
            return TranslatePaths(conStr, filter, fromLanguage, toLanguage);
        }

        /// <summary>A display name is one attribute's (or component's) name.</summary>
        public string TranslateDisplayName(string conStr, string displayName, string fromLanguage, string toLanguage)
        {
            ConnectionString = conStr;
            if (string.IsNullOrEmpty(displayName)) return displayName ?? string.Empty;
            using (OleDbConnection connection = Open(conStr))
            {
                return TranslateName(connection, "METAATTRIBUTES", "METAOBJECTS", displayName, fromLanguage, toLanguage);
            }
        }

        /// <summary>
        /// Memory figures are stored in MB (the upgrade divides the KB columns by 1024), so the
        /// numbers a filter compares "Computer"."Memory" attributes with are divided likewise.
        /// </summary>
        public string GetModifiedMemoryValue(string conStr, string filter)
        {
            ConnectionString = conStr;
            if (string.IsNullOrEmpty(filter)) return filter ?? string.Empty;
            return MemoryComparison.Replace(filter, m => m.Groups[1].Value
                + (Math.Round(double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) / 1024)).ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The SELECT for a query, whose names are in this object's language: each field's column in
        /// order (the root component's key when no field is asked for), the tables of other
        /// components joined on the root's key, the filter's paths as columns and its double-quoted
        /// values as literals, and the sort fields as the order. A component's "ID" attribute is its key.
        /// </summary>
        public string GetSQL(string conStr, string filter, ref object sortList, ref object columnTypes, ref object fields, int limit)
        {
            ConnectionString = conStr;
            object[] fieldList = fields as object[] ?? FirstRow(fields as Array);
            object[] sorts = sortList as object[] ?? new object[0];
            using (OleDbConnection connection = Open(conStr))
            {
                var tables = new List<string>();
                var columns = new List<string>();
                string root = null;
                Func<string, string> column = path =>
                {
                    string[] names = Split(path);
                    string table = Stored(connection, "METAOBJECTS", "OBJECTNAME", names.Length > 1 ? names[names.Length - 2] : names[0]);
                    if (root == null) root = Stored(connection, "METAOBJECTS", "OBJECTNAME", names[0]);
                    if (!tables.Contains(table)) tables.Add(table);
                    string attribute = names[names.Length - 1];
                    return table + "." + (string.Equals(attribute, "ID", StringComparison.OrdinalIgnoreCase)
                        ? table + "_Idn" : Stored(connection, "METAATTRIBUTES", "ATTRNAME", attribute));
                };
                // Empty entries (callers pass { "" } for none) name nothing.
                foreach (object field in fieldList) if (Convert.ToString(field).Length > 0) columns.Add(column(Convert.ToString(field)));
                var order = new List<string>();
                foreach (object sort in sorts) if (Convert.ToString(sort).Length > 0) order.Add(column(Convert.ToString(sort)));
                string where = string.IsNullOrEmpty(filter) ? string.Empty : PathPattern.Replace(filter, m => column(m.Value));
                where = Regex.Replace(where, "\"([^\"]*)\"", m => "'" + m.Groups[1].Value.Replace("'", "''") + "'");
                if (root == null) throw new ArgumentException("The query names no attribute.");

                var sql = new StringBuilder("SELECT ");
                if (limit > 0) sql.Append("TOP ").Append(limit).Append(' ');
                sql.Append(columns.Count == 0 ? root + "." + root + "_Idn" : string.Join(", ", columns.ToArray()));
                sql.Append(" FROM ").Append(root);
                foreach (string table in tables)
                    if (!string.Equals(table, root, StringComparison.OrdinalIgnoreCase))
                        sql.AppendFormat(" LEFT OUTER JOIN {0} ON {0}.{1}_Idn = {1}.{1}_Idn", table, root);
                if (where.Trim().Length > 0) sql.Append(" WHERE ").Append(where.Trim());
                if (order.Count > 0) sql.Append(" ORDER BY ").Append(string.Join(", ", order.ToArray()));
                return sql.ToString();
            }
        }

        /// <summary>Fields given as a two-row array (each field over its join, as 003 passes them): the first row.</summary>
        private static object[] FirstRow(Array fields)
        {
            if (fields == null || fields.Rank != 2)
                return new object[0];
            object[] row = new object[fields.GetLength(1)];
            for (int i = 0; i < row.Length; i++)
                row[i] = fields.GetValue(0, i);
            return row;
        }

        /// <summary>
        /// Removes the devices (Computer_Idn values): their rows in every table keyed by
        /// Computer_Idn, then the Computer rows, in one transaction.
        /// </summary>
        public void DeleteDevices(string conStr, ref object devices)
        {
            ConnectionString = conStr;
            object[] ids = devices as object[] ?? new object[0];
            if (ids.Length == 0) return;
            using (OleDbConnection connection = Open(conStr))
            {
                var tables = new List<string>();
                using (OleDbCommand command = new OleDbCommand(
                    "SELECT c.TABLE_NAME FROM INFORMATION_SCHEMA.COLUMNS c, INFORMATION_SCHEMA.TABLES t WHERE t.TABLE_NAME = c.TABLE_NAME AND t.TABLE_SCHEMA = c.TABLE_SCHEMA AND t.TABLE_TYPE = 'BASE TABLE' AND UPPER(c.COLUMN_NAME) = 'COMPUTER_IDN' AND UPPER(c.TABLE_NAME) <> 'COMPUTER'", connection))
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read()) tables.Add(reader.GetString(0));
                tables.Add("Computer");
                using (OleDbTransaction transaction = connection.BeginTransaction())
                {
                    foreach (object id in ids)
                        foreach (string table in tables)
                            using (OleDbCommand command = new OleDbCommand("DELETE FROM " + table + " WHERE Computer_Idn = ?", connection, transaction))
                            {
                                command.Parameters.Add(new OleDbParameter("Computer_Idn", Convert.ToInt32(id)));
                                command.ExecuteNonQuery();
                            }
                    transaction.Commit();
                }
            }
        }

        private string TranslatePaths(string conStr, string text, string fromLanguage, string toLanguage)
        {
            ConnectionString = conStr;
            if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
            using (OleDbConnection connection = Open(conStr))
            {
                return PathPattern.Replace(text, m =>
                {
                    string[] names = Split(m.Value);
                    for (int i = 0; i < names.Length; i++)
                        names[i] = i == names.Length - 1
                            ? TranslateName(connection, "METAATTRIBUTES", "METAOBJECTS", names[i], fromLanguage, toLanguage)
                            : TranslateName(connection, "METAOBJECTS", "METAATTRIBUTES", names[i], fromLanguage, toLanguage);
                    return "\"" + string.Join("\".\"", names) + "\"";
                });
            }
        }

        /// <summary>
        /// The name in the target language's column of the row holding it under the source
        /// language (or under DEF), looked for in the first table and then the second; a name
        /// found nowhere, or with no text in the target column, stays as it is.
        /// </summary>
        private static string TranslateName(OleDbConnection connection, string table, string otherTable, string name, string fromLanguage, string toLanguage)
        {
            if (!LanguagePattern.IsMatch(fromLanguage ?? "") || !LanguagePattern.IsMatch(toLanguage ?? "")
                || string.Equals(fromLanguage, toLanguage, StringComparison.OrdinalIgnoreCase))
                return name;
            foreach (string t in new[] { table, otherTable })
                foreach (string source in new[] { fromLanguage, "DEF" })
                {
                    object found = Scalar(connection, string.Format("SELECT {0} FROM {1} WHERE UPPER({2}) = ?", toLanguage, t, source), name.ToUpperInvariant());
                    if (found != null && found != DBNull.Value && found.ToString().Length > 0) return found.ToString();
                }
            return name;
        }

        /// <summary>
        /// The table or column a component or attribute name stands for: the name as this object's
        /// language writes it, else its stored form (DEF).
        /// </summary>
        private string Stored(OleDbConnection connection, string table, string column, string name)
        {
            foreach (string source in LanguagePattern.IsMatch(language ?? "") ? new[] { language, "DEF" } : new[] { "DEF" })
            {
                object found = Scalar(connection, string.Format("SELECT {0} FROM {1} WHERE UPPER({2}) = ?", column, table, source), name.ToUpperInvariant());
                if (found != null && found != DBNull.Value && found.ToString().Length > 0) return found.ToString();
            }
            return name.Replace(" ", "");
        }

        private static object Scalar(OleDbConnection connection, string sql, object value)
        {
            try
            {
                using (OleDbCommand command = new OleDbCommand(sql, connection))
                {
                    command.Parameters.Add(new OleDbParameter("p", value));
                    return command.ExecuteScalar();
                }
            }
            catch (OleDbException)
            {
                // A language with no column in this table has no names to give.
                return null;
            }
        }

        private static string[] Split(string path)
        {
            var names = new List<string>();
            // Names are double-quoted or, without spaces, bare (Computer.Network.TCPIP.Address).
            foreach (Match m in Regex.Matches(path, "\"([^\"]*)\"|([^.\"\\s]+)")) names.Add(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            return names.ToArray();
        }

        private static OleDbConnection Open(string conStr)
        {
            var connection = new OleDbConnection(conStr);
            connection.Open();
            return connection;
        }
    }
}
