using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using SqlServerOleDb;

namespace IDALLib
{
    /// <summary>
    /// The members the management suite's database library calls: the console user whose scopes
    /// bound the data (Scope, ScopeComputer, ConsoleUserScope, ConsoleUserGroup), the inventory
    /// schema as the metadata tables hold it (a component is a METAOBJRELATIONS row under its
    /// parent's, 0 at the top; an attribute a METAOBJATTRRELATIONS row of it; names under DEF or
    /// ENU), values of user-defined attributes (UNMODELEDDATA) and stored queries.
    /// </summary>
    public partial class IDALRecordsetClass
    {
        private const int AllDevicesScope = 1;

        public string CoreServer { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// The ids of the scopes the console user holds, itself or through its groups, joined by
        /// commas; empty when the user sees every device: no user set, no scope held, or a scope
        /// of every device among them.
        /// </summary>
        public string UserScopeIDs
        {
            get
            {
                if (UserID <= 0) return string.Empty;
                using (OleDbConnection connection = Open(ConnectionString))
                {
                    DataTable scopes = QueryTable(connection,
                        "SELECT DISTINCT s.SCOPE_IDN, s.SCOPETYPE FROM SCOPE s, CONSOLEUSERSCOPE u WHERE s.SCOPE_IDN = u.SCOPE_IDN " +
                        "AND (u.CONSOLEUSER_IDN = ? OR u.CONSOLEUSER_IDN IN (SELECT GROUP_IDN FROM CONSOLEUSERGROUP WHERE USER_IDN = ?)) ORDER BY s.SCOPE_IDN",
                        UserID, UserID);
                    var ids = new List<string>();
                    foreach (DataRow row in scopes.Rows)
                    {
                        if (!row.IsNull(1) && Convert.ToInt32(row[1]) == AllDevicesScope) return string.Empty;
                        ids.Add(Convert.ToString(row[0]));
                    }
                    return string.Join(",", ids.ToArray());
                }
            }
        }

        /// <summary>
        /// Lists again the devices of a scope (ScopeComputer) from its BNF query; a scope of every
        /// device lists none, as it needs no list.
        /// </summary>
        public void ResolveScope(string conStr, int scopeId)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                DataTable scope = QueryTable(connection, "SELECT SCOPETYPE, BNF FROM SCOPE WHERE SCOPE_IDN = ?", scopeId);
                if (scope.Rows.Count == 0) return;
                var devices = new List<int>();
                string bnf = Convert.ToString(scope.Rows[0][1]).Trim();
                if (Convert.ToInt32(scope.Rows[0].IsNull(0) ? 0 : scope.Rows[0][0]) != AllDevicesScope && bnf.Length > 0)
                {
                    object sorts = new object[0], types = new object[0], fields = new object[0];
                    foreach (DataRow row in QueryTable(connection, GetSQL(conStr, bnf, ref sorts, ref types, ref fields, 0)).Rows)
                        if (!devices.Contains(Convert.ToInt32(row[0]))) devices.Add(Convert.ToInt32(row[0]));
                }
                using (OleDbTransaction transaction = connection.BeginTransaction())
                {
                    RunStatement(connection, transaction, "DELETE FROM SCOPECOMPUTER WHERE SCOPE_IDN = ?", scopeId);
                    foreach (int device in devices)
                        RunStatement(connection, transaction, "INSERT INTO SCOPECOMPUTER (SCOPE_IDN, COMPUTER_IDN) VALUES (?, ?)", scopeId, device);
                    RunStatement(connection, transaction, "UPDATE SCOPE SET LASTRESOLUTION = ? WHERE SCOPE_IDN = ?", DateTime.Now, scopeId);
                    transaction.Commit();
                }
            }
        }

        /// <summary>The components directly under a component, names in row 0.</summary>
        public Array OpenComponentSet(string conStr, string componentBnf)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                int relation = Relation(connection, componentBnf);
                if (relation < 0) return null;
                return Row(QueryTable(connection,
                    "SELECT COALESCE(o.ENU, o.DEF) FROM METAOBJRELATIONS r, METAOBJECTS o WHERE r.METAOBJECTS_IDN = o.METAOBJECTS_IDN AND r.PARENTREL_IDN = ? ORDER BY 1", relation));
            }
        }

        /// <summary>The attributes of a component, names in row 0.</summary>
        public Array OpenAttributeSet(string conStr, string componentBnf)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                int relation = Relation(connection, componentBnf);
                if (relation <= 0) return null;
                return Row(QueryTable(connection,
                    "SELECT COALESCE(a.ENU, a.DEF) FROM METAOBJATTRRELATIONS r, METAATTRIBUTES a WHERE r.METAATTRIBUTES_IDN = a.METAATTRIBUTES_IDN AND r.METAOBJRELATIONS_IDN = ? ORDER BY 1", relation));
            }
        }

        /// <summary>The id (METAOBJATTRRELATIONS_IDN) of a component's attribute, 0 when there is none.</summary>
        public int GetBnfIDFromBnf(string conStr, string componentBnf, string attributeName)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
                return AttributeOf(connection, Relation(connection, componentBnf), Unquote(attributeName));
        }

        /// <summary>Sets whether changes of an attribute are kept in history: 0 when set, 1 when there is no such attribute.</summary>
        public int SetAttributeHistoryOption(string conStr, string componentBnf, string attributeBnf, int option)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                string[] names = PathNames(attributeBnf);
                int attribute = AttributeOf(connection, Relation(connection, componentBnf), names.Length == 0 ? "" : names[names.Length - 1]);
                if (attribute <= 0) return 1;
                RunStatement(connection, null, "UPDATE METAOBJATTRRELATIONS SET HISTORYOPTION = ? WHERE METAOBJATTRRELATIONS_IDN = ?", option, attribute);
                return 0;
            }
        }

        /// <summary>
        /// Stores a device's value of an attribute of its own (UNMODELEDDATA), first adding the
        /// component path under Computer ("A - B" or a BNF path) and the attribute where missing.
        /// </summary>
        public void CreateUserDefinedAttribute(string conStr, int computerIdn, string component, string attribute,
            string dataType, string description, string uaHidden, string value)
        {
            ConnectionString = conStr;
            var names = new List<string>(component.IndexOf('"') >= 0 ? PathNames(component) : component.Split('-'));
            if (names.Count == 0 || !string.Equals(names[0].Trim(), "Computer", StringComparison.OrdinalIgnoreCase)) names.Insert(0, "Computer");
            using (OleDbConnection connection = Open(conStr))
            using (OleDbTransaction transaction = connection.BeginTransaction())
            {
                int relation = 0;
                foreach (string part in names)
                {
                    string name = part.Trim();
                    if (name.Length == 0) continue;
                    int child = Child(connection, transaction, relation, name);
                    if (child <= 0)
                    {
                        int obj = Identity(connection, transaction, "INSERT INTO METAOBJECTS (OBJECTNAME, OBJTYPE, INVDATA, RELTBL, DEF, ENU) VALUES (?, 0, 1, 0, ?, ?)", name, name, name);
                        child = Identity(connection, transaction, "INSERT INTO METAOBJRELATIONS (PARENTREL_IDN, METAOBJECTS_IDN) VALUES (?, ?)", relation, obj);
                    }
                    relation = child;
                }
                int link = AttributeOf(connection, relation, attribute, transaction);
                if (link <= 0)
                {
                    int attr = Identity(connection, transaction, "INSERT INTO METAATTRIBUTES (ATTRNAME, LENGTH, DATATYPE, DISPLAYMASK, DEF, ENU) VALUES (?, 255, ?, '', ?, ?)", attribute, dataType, attribute, attribute);
                    link = Identity(connection, transaction, "INSERT INTO METAOBJATTRRELATIONS (METAATTRIBUTES_IDN, METAOBJRELATIONS_IDN, PKEY, TABLENAME, PARENTTABLE, RELATIONSHIPTYPE, ROLLUP) VALUES (?, ?, 0, 'UNMODELEDDATA', 'Computer', 0, 0)", attr, relation);
                }
                RunStatement(connection, transaction, "DELETE FROM UNMODELEDDATA WHERE COMPUTER_IDN = ? AND METAOBJATTRRELATIONS_IDN = ?", computerIdn, link);
                RunStatement(connection, transaction, "INSERT INTO UNMODELEDDATA (COMPUTER_IDN, METAOBJATTRRELATIONS_IDN, DATASTRING) VALUES (?, ?, ?)", computerIdn, link, value);
                transaction.Commit();
            }
        }

        /// <summary>The Computer component's name in the caller's language.</summary>
        public string GetComputerI18NName(string conStr)
        {
            return TranslateBNF(conStr, "\"Computer\".\"ID\"", "ENU", language).Split('.')[0].Trim('"');
        }

        /// <summary>
        /// One column per component that has a bitmap: its path of names joined by dots in row 0
        /// and the bitmap file in row 1.
        /// </summary>
        public Array GetObjectBitmapArray(string conStr)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                DataTable relations = QueryTable(connection,
                    "SELECT r.METAOBJRELATIONS_IDN, r.PARENTREL_IDN, COALESCE(o.ENU, o.DEF), r.BITMAP FROM METAOBJRELATIONS r, METAOBJECTS o WHERE r.METAOBJECTS_IDN = o.METAOBJECTS_IDN ORDER BY 1");
                var byId = new Dictionary<int, DataRow>();
                foreach (DataRow row in relations.Rows) byId[Convert.ToInt32(row[0])] = row;
                var pairs = new List<string[]>();
                foreach (DataRow row in relations.Rows)
                {
                    if (row.IsNull(3) || Convert.ToString(row[3]).Trim().Length == 0) continue;
                    string path = Convert.ToString(row[2]).Trim();
                    DataRow parent;
                    for (int id = row.IsNull(1) ? 0 : Convert.ToInt32(row[1]); byId.TryGetValue(id, out parent); id = parent.IsNull(1) ? 0 : Convert.ToInt32(parent[1]))
                        path = Convert.ToString(parent[2]).Trim() + "." + path;
                    pairs.Add(new[] { path, Convert.ToString(row[3]).Trim() });
                }
                object[,] result = new object[2, pairs.Count];
                for (int i = 0; i < pairs.Count; i++)
                {
                    result[0, i] = pairs[i][0];
                    result[1, i] = pairs[i][1];
                }
                return result;
            }
        }

        /// <summary>
        /// Lists again the devices of every scope the console user holds, itself or through its groups.
        /// </summary>
        public void ResolveUserScopes(string conStr, int userId)
        {
            ConnectionString = conStr;
            var scopes = new List<int>();
            using (OleDbConnection connection = Open(conStr))
                foreach (DataRow row in QueryTable(connection,
                    "SELECT DISTINCT SCOPE_IDN FROM CONSOLEUSERSCOPE WHERE CONSOLEUSER_IDN = ? OR CONSOLEUSER_IDN IN (SELECT GROUP_IDN FROM CONSOLEUSERGROUP WHERE USER_IDN = ?)",
                    userId, userId).Rows)
                    scopes.Add(Convert.ToInt32(row[0]));
            foreach (int scope in scopes)
                ResolveScope(conStr, scope);
        }

        /// <summary>
        /// True when no query bears the name; else the id of one that does (the console user's own
        /// first), 0 when none.
        /// </summary>
        public bool IsQueryNameUniqueEx(string conStr, string name, out int queryId)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                DataTable found = QueryTable(connection,
                    "SELECT QUERY_IDN, CONSOLEUSER_IDN FROM QUERY WHERE NAME = ? ORDER BY QUERY_IDN", name);
                queryId = 0;
                foreach (DataRow row in found.Rows)
                    if (queryId == 0 || (!row.IsNull(1) && Convert.ToInt32(row[1]) == UserID))
                        queryId = Convert.ToInt32(row[0]);
                return found.Rows.Count == 0;
            }
        }

        /// <summary>
        /// The key column of an attribute's component when it holds many rows a device (RELTBL 1),
        /// empty for a component of one row a device.
        /// </summary>
        public string GetOneToManyKey(string conStr, string bnf)
        {
            ConnectionString = conStr;
            string[] names = PathNames(bnf);
            if (names.Length < 3) return string.Empty;
            using (OleDbConnection connection = Open(conStr))
            {
                DataTable component = QueryTable(connection,
                    "SELECT OBJECTNAME, RELTBL FROM METAOBJECTS WHERE UPPER(DEF) = ? OR UPPER(ENU) = ? OR UPPER(OBJECTNAME) = ?",
                    names[names.Length - 2].ToUpperInvariant(), names[names.Length - 2].ToUpperInvariant(), names[names.Length - 2].ToUpperInvariant());
                if (component.Rows.Count == 0 || component.Rows[0].IsNull(1) || Convert.ToInt32(component.Rows[0][1]) != 1)
                    return string.Empty;
                return Convert.ToString(component.Rows[0][0]) + "_Idn";
            }
        }

        /// <summary>
        /// A stored query: names in row 0 and values in row 1 of Name, Filter, QueryType, the
        /// fields (BNF in row 0, display name in row 1) and the sort fields (row 0).
        /// </summary>
        public Array OpenQuery(string conStr, int queryId)
        {
            ConnectionString = conStr;
            using (OleDbConnection connection = Open(conStr))
            {
                DataTable query = QueryTable(connection, "SELECT NAME, FILTER, QUERYTYPE FROM QUERY WHERE QUERY_IDN = ?", queryId);
                if (query.Rows.Count == 0) return null;
                DataTable fields = QueryTable(connection, "SELECT BNFFIELDS, DISPNAME FROM QUERYFIELDS WHERE QUERY_IDN = ? ORDER BY QUERYFIELDS_IDN", queryId);
                DataTable sorts = QueryTable(connection, "SELECT BNFSORT FROM QUERYSORT WHERE QUERY_IDN = ? ORDER BY QUERYSORT_IDN", queryId);
                object[,] fieldArray = new object[2, fields.Rows.Count];
                for (int i = 0; i < fields.Rows.Count; i++)
                {
                    fieldArray[0, i] = fields.Rows[i][0];
                    fieldArray[1, i] = fields.Rows[i][1];
                }
                object[,] result = new object[2, 5];
                string[] names = { "Name", "Filter", "QueryType", "Fields", "Sort" };
                object[] values = { query.Rows[0][0], query.Rows[0][1], query.Rows[0][2], fieldArray, Row(sorts) };
                for (int i = 0; i < names.Length; i++)
                {
                    result[0, i] = names[i];
                    result[1, i] = values[i];
                }
                return result;
            }
        }

        /// <summary>
        /// The METAOBJRELATIONS_IDN of a component path (names quoted or not, joined by dots),
        /// 0 for an empty path, -1 when a name is not found.
        /// </summary>
        private static int Relation(OleDbConnection connection, string bnf)
        {
            int relation = 0;
            foreach (string name in PathNames(bnf))
            {
                relation = Child(connection, null, relation, name);
                if (relation <= 0) return -1;
            }
            return relation;
        }

        private static int Child(OleDbConnection connection, OleDbTransaction transaction, int parent, string name)
        {
            DataTable found = QueryTable(connection, transaction,
                "SELECT r.METAOBJRELATIONS_IDN FROM METAOBJRELATIONS r, METAOBJECTS o WHERE r.METAOBJECTS_IDN = o.METAOBJECTS_IDN AND r.PARENTREL_IDN = ? AND (UPPER(o.DEF) = ? OR UPPER(o.ENU) = ?)",
                parent, name.ToUpperInvariant(), name.ToUpperInvariant());
            return found.Rows.Count == 0 ? 0 : Convert.ToInt32(found.Rows[0][0]);
        }

        private static int AttributeOf(OleDbConnection connection, int relation, string name, OleDbTransaction transaction = null)
        {
            if (relation <= 0) return 0;
            DataTable found = QueryTable(connection, transaction,
                "SELECT r.METAOBJATTRRELATIONS_IDN FROM METAOBJATTRRELATIONS r, METAATTRIBUTES a WHERE r.METAATTRIBUTES_IDN = a.METAATTRIBUTES_IDN AND r.METAOBJRELATIONS_IDN = ? AND (UPPER(a.DEF) = ? OR UPPER(a.ENU) = ?)",
                relation, name.ToUpperInvariant(), name.ToUpperInvariant());
            return found.Rows.Count == 0 ? 0 : Convert.ToInt32(found.Rows[0][0]);
        }

        private static string[] PathNames(string bnf)
        {
            var names = new List<string>();
            var name = new StringBuilder();
            bool quoted = false;
            foreach (char c in bnf ?? "")
            {
                if (c == '"') quoted = !quoted;
                else if (c == '.' && !quoted) { if (name.ToString().Trim().Length > 0) names.Add(name.ToString().Trim()); name.Length = 0; }
                else name.Append(c);
            }
            if (name.ToString().Trim().Length > 0) names.Add(name.ToString().Trim());
            return names.ToArray();
        }

        private static string Unquote(string name)
        {
            return (name ?? "").Trim().Trim('"');
        }

        private static object[,] Row(DataTable table)
        {
            object[,] result = new object[1, table.Rows.Count];
            for (int i = 0; i < table.Rows.Count; i++) result[0, i] = table.Rows[i][0];
            return result;
        }

        private static DataTable QueryTable(OleDbConnection connection, string sql, params object[] values)
        {
            return QueryTable(connection, null, sql, values);
        }

        private static DataTable QueryTable(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            using (OleDbCommand command = Command(connection, transaction, sql, values))
            using (IDataReader reader = command.ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }

        private static void RunStatement(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            using (OleDbCommand command = Command(connection, transaction, sql, values))
                command.ExecuteNonQuery();
        }

        private static int Identity(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            RunStatement(connection, transaction, sql, values);
            using (OleDbCommand command = Command(connection, transaction, "SELECT @@IDENTITY"))
                return Convert.ToInt32(command.ExecuteScalar());
        }

        private static OleDbCommand Command(OleDbConnection connection, OleDbTransaction transaction, string sql, params object[] values)
        {
            OleDbCommand command = new OleDbCommand(sql, connection, transaction);
            foreach (object value in values)
                command.Parameters.Add(new OleDbParameter("p", value ?? DBNull.Value));
            return command;
        }
    }
}
