using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerOleDb
{
    /// <summary>
    /// Adapts SQL Server's dialect to PostgreSQL's, outside string literals and comments:
    /// ? markers become $1..$n; [name] and "name" become plain names (folded like the schema's);
    /// table hints such as WITH (NOLOCK) and dbo. prefixes go; TOP n becomes LIMIT n at the end of
    /// its SELECT; N'..' loses the N; {ts '..'} becomes TIMESTAMP '..'; GETDATE(), GETUTCDATE(),
    /// ISNULL, LEN, DATALENGTH, @@IDENTITY and SCOPE_IDENTITY() become their PostgreSQL forms;
    /// DELETE without FROM gets it;
    /// LIKE compares without case, as SQL Server's default collation does. String + string is
    /// an operator of the schema (db/schema.sql).
    /// </summary>
    internal static class SqlDialect
    {
        private const string HintWords = "NOLOCK|ROWLOCK|UPDLOCK|READPAST|HOLDLOCK|TABLOCK|TABLOCKX|READUNCOMMITTED|PAGLOCK|XLOCK";
        private static readonly Regex Hint = new Regex(@"\G(?:WITH\s*)?\(\s*(?:" + HintWords + @")(?:\s*,\s*(?:" + HintWords + @"))*\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Escape = new Regex(@"\G\{\s*(ts|d|t)\s*('(?:[^']|'')*')\s*\}", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"\GTOP\s*(?:\(\s*(\d+)\s*\)|(\d+))\s*", RegexOptions.IgnoreCase);
        private static readonly Regex EmptyCall = new Regex(@"\G\s*\(\s*\)");
        private static readonly Regex Call = new Regex(@"\G\s*\(");
        private static readonly Regex DeleteWithoutFrom = new Regex(@"\G\s+(?!(?:FROM|CASCADE|NO|SET|RESTRICT)\b)[A-Za-z_\[""#]", RegexOptions.IgnoreCase);
        private static readonly Regex SimpleName = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        // UPDATE ... IF @@ROWCOUNT = 0 INSERT INTO t (cols) VALUES (...): update, else insert.
        private static readonly Regex UpdateElseInsert = new Regex(@"^\s*(UPDATE\s.*?)\s+IF\s+@@ROWCOUNT\s*=\s*0\s+(INSERT\s+INTO\s+[^(]+\([^)]*\))\s*VALUES\s*\((.*)\)\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string Translate(string sql, out int markers)
        {
            Match upsert = UpdateElseInsert.Match(sql);
            if (upsert.Success)
                sql = "WITH updated AS (" + upsert.Groups[1].Value + " RETURNING 1) " + upsert.Groups[2].Value
                    + " SELECT " + upsert.Groups[3].Value + " WHERE NOT EXISTS (SELECT 1 FROM updated)";
            var sb = new StringBuilder(sql.Length + 16);
            var limits = new Dictionary<int, string>();
            int depth = 0, i = 0;
            markers = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                Match m;
                int end;
                if (c == '\'')
                {
                    end = EndOfQuoted(sql, i, '\'');
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '-' && next == '-' || c == '/' && next == '*')
                {
                    end = c == '-' ? sql.IndexOf('\n', i) : sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + (c == '-' ? 0 : 2);
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '"' || c == '[')
                {
                    end = c == '"' ? EndOfQuoted(sql, i, '"') : sql.IndexOf(']', i) + 1;
                    if (end <= i) end = sql.Length;
                    string name = sql.Substring(i + 1, Math.Max(0, end - i - 2)).Replace("\"\"", "\"");
                    sb.Append(SimpleName.IsMatch(name) ? name : "\"" + name.Replace("\"", "\"\"") + "\"");
                    i = end;
                }
                else if (c == '?')
                {
                    sb.Append('$').Append(++markers);
                    i++;
                }
                else if (c == '{' && (m = Escape.Match(sql, i)).Success)
                {
                    string kind = m.Groups[1].Value.ToLowerInvariant();
                    sb.Append(kind == "ts" ? "TIMESTAMP " : kind == "d" ? "DATE " : "TIME ").Append(m.Groups[2].Value);
                    i += m.Length;
                }
                else if ((c == '(' || c == 'W' || c == 'w') && (m = Hint.Match(sql, i)).Success)
                {
                    i += m.Length;
                }
                else if (c == '(' || c == ')' || c == ';')
                {
                    if (c != '(') CloseLimit(sb, limits, depth);
                    depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                    sb.Append(c);
                    i++;
                }
                else if (c == '@' && string.Compare(sql, i, "@@IDENTITY", 0, 10, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    sb.Append("lastval()");
                    i += 10;
                }
                else if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    end = i;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || "_@#$".IndexOf(sql[end]) >= 0)) end++;
                    string word = sql.Substring(i, end - i);
                    i = end;
                    switch (word.ToUpperInvariant())
                    {
                        case "N":
                            if (end < sql.Length && sql[end] == '\'') word = "";
                            break;
                        case "DBO":
                            if (end < sql.Length && sql[end] == '.') { word = ""; i++; }
                            break;
                        case "TOP":
                            if ((m = Top.Match(sql, end - 3)).Success) { limits[depth] = m.Groups[1].Value + m.Groups[2].Value; word = ""; i = end - 3 + m.Length; }
                            break;
                        case "GETDATE":
                        case "GETUTCDATE":
                        case "SCOPE_IDENTITY":
                            if ((m = EmptyCall.Match(sql, end)).Success)
                            {
                                word = word.ToUpperInvariant() == "GETDATE" ? "LOCALTIMESTAMP"
                                    : word.ToUpperInvariant() == "GETUTCDATE" ? "(now() AT TIME ZONE 'utc')" : "lastval()";
                                i += m.Length;
                            }
                            break;
                        case "ISNULL":
                            if (Call.Match(sql, end).Success) word = "COALESCE";
                            break;
                        case "LEN":
                            if (Call.Match(sql, end).Success) word = "LENGTH";
                            break;
                        case "DATALENGTH":
                            if (Call.Match(sql, end).Success) word = "OCTET_LENGTH";
                            break;
                        case "LIKE":
                            word = "ILIKE";
                            break;
                        case "DELETE":
                            if (DeleteWithoutFrom.Match(sql, end).Success) word += " FROM";
                            break;
                    }
                    sb.Append(word);
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            CloseLimit(sb, limits, depth);
            return sb.ToString();
        }

        private static int EndOfQuoted(string sql, int start, char quote)
        {
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == quote)
                {
                    if (i + 1 < sql.Length && sql[i + 1] == quote) { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
            return sql.Length;
        }

        private static void CloseLimit(StringBuilder sb, Dictionary<int, string> limits, int depth)
        {
            string limit;
            if (!limits.TryGetValue(depth, out limit)) return;
            limits.Remove(depth);
            while (sb.Length > 0 && char.IsWhiteSpace(sb[sb.Length - 1])) sb.Length--;
            sb.Append(" LIMIT ").Append(limit);
        }
    }
}
