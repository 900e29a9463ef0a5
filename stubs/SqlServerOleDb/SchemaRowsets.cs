using System;
using System.Data;
using System.Data.OleDb;
using OleDbSchemaGuid = SqlServerOleDb.OleDbSchemaGuid;
using Npgsql;

namespace SqlServerOleDb
{
    /// <summary>
    /// OLE DB schema rowsets (Tables, Columns, Procedures, Indexes, Table_Constraints) from the
    /// server's catalog, in the current schema, reported as SQL Server's dbo with upper-case names.
    /// Restrictions follow the OLE DB order; names compare without case.
    /// </summary>
    internal static class SchemaRowsets
    {
        public static DataTable Get(OleDbConnection connection, Guid schema, object[] restrictions)
        {
            if (schema == OleDbSchemaGuid.Tables)
                return Query(connection, "Tables",
                    @"SELECT current_database() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, upper(table_name) AS TABLE_NAME,
                             CASE table_type WHEN 'VIEW' THEN 'VIEW' ELSE 'TABLE' END AS TABLE_TYPE,
                             NULL::uuid AS TABLE_GUID, NULL::text AS DESCRIPTION
                      FROM information_schema.tables WHERE table_schema = current_schema()
                        AND ($1::text IS NULL OR lower(table_name) = lower($1))
                        AND ($2::text IS NULL OR upper($2) = CASE table_type WHEN 'VIEW' THEN 'VIEW' ELSE 'TABLE' END)
                      ORDER BY 4, 3", At(restrictions, 2), At(restrictions, 3));
            if (schema == OleDbSchemaGuid.Columns)
            {
                DataTable table = Query(connection, "Columns",
                    @"SELECT current_database() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, upper(table_name) AS TABLE_NAME,
                             upper(column_name) AS COLUMN_NAME, ordinal_position::bigint AS ORDINAL_POSITION,
                             column_default IS NOT NULL AS COLUMN_HASDEFAULT, column_default AS COLUMN_DEFAULT,
                             is_nullable = 'YES' AS IS_NULLABLE, 0 AS DATA_TYPE, data_type AS TYPE_NAME,
                             character_maximum_length::bigint AS CHARACTER_MAXIMUM_LENGTH,
                             numeric_precision::int AS NUMERIC_PRECISION, numeric_scale::smallint AS NUMERIC_SCALE
                      FROM information_schema.columns WHERE table_schema = current_schema()
                        AND ($1::text IS NULL OR lower(table_name) = lower($1))
                        AND ($2::text IS NULL OR lower(column_name) = lower($2))
                      ORDER BY 3, 5", At(restrictions, 2), At(restrictions, 3));
                foreach (DataRow row in table.Rows) row["DATA_TYPE"] = (int)TypeOf(row["TYPE_NAME"].ToString());
                table.Columns.Remove("TYPE_NAME");
                return table;
            }
            if (schema == OleDbSchemaGuid.Procedures)
                return Query(connection, "Procedures",
                    @"SELECT current_database() AS PROCEDURE_CATALOG, 'dbo' AS PROCEDURE_SCHEMA, upper(routine_name) AS PROCEDURE_NAME,
                             CASE routine_type WHEN 'FUNCTION' THEN 3 ELSE 2 END::smallint AS PROCEDURE_TYPE
                      FROM information_schema.routines WHERE routine_schema = current_schema()
                        AND ($1::text IS NULL OR lower(routine_name) = lower($1)) ORDER BY 3",
                    At(restrictions, 2));
            if (schema == OleDbSchemaGuid.Indexes)
                return Query(connection, "Indexes",
                    @"SELECT current_database() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, upper(t.relname) AS TABLE_NAME,
                             upper(i.relname) AS INDEX_NAME, x.indisprimary AS PRIMARY_KEY, x.indisunique AS ""UNIQUE"",
                             k.n::bigint AS ORDINAL_POSITION, upper(a.attname) AS COLUMN_NAME
                      FROM pg_index x JOIN pg_class i ON i.oid = x.indexrelid JOIN pg_class t ON t.oid = x.indrelid
                           JOIN pg_namespace s ON s.oid = t.relnamespace
                           CROSS JOIN LATERAL unnest(x.indkey) WITH ORDINALITY AS k(attnum, n)
                           JOIN pg_attribute a ON a.attrelid = t.oid AND a.attnum = k.attnum
                      WHERE s.nspname = current_schema()
                        AND ($1::text IS NULL OR lower(i.relname) = lower($1))
                        AND ($2::text IS NULL OR lower(t.relname) = lower($2))
                      ORDER BY 3, 4, 7", At(restrictions, 2), At(restrictions, 4));
            if (schema == OleDbSchemaGuid.Table_Constraints)
                return Query(connection, "Table_Constraints",
                    @"SELECT current_database() AS CONSTRAINT_CATALOG, 'dbo' AS CONSTRAINT_SCHEMA, upper(constraint_name) AS CONSTRAINT_NAME,
                             current_database() AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, upper(table_name) AS TABLE_NAME,
                             constraint_type::text AS CONSTRAINT_TYPE, is_deferrable = 'YES' AS IS_DEFERRABLE,
                             initially_deferred = 'YES' AS INITIALLY_DEFERRED, NULL::text AS DESCRIPTION
                      FROM information_schema.table_constraints WHERE table_schema = current_schema()
                        AND constraint_name NOT LIKE '%_not_null'
                        AND ($1::text IS NULL OR lower(constraint_name) = lower($1))
                        AND ($2::text IS NULL OR lower(table_name) = lower($2))
                        AND ($3::text IS NULL OR upper($3) = constraint_type)
                      ORDER BY 6, 3", At(restrictions, 2), At(restrictions, 5), At(restrictions, 6));
            throw new ArgumentException("The " + schema + " OleDbSchemaGuid is not a supported schema by the provider.");
        }

        private static object At(object[] restrictions, int index)
        {
            return index < restrictions.Length && restrictions[index] != null ? restrictions[index].ToString() : (object)DBNull.Value;
        }

        private static DataTable Query(OleDbConnection connection, string name, string sql, params object[] values)
        {
            using (var command = new NpgsqlCommand(sql, connection.Inner))
            {
                foreach (object value in values)
                    command.Parameters.Add(new NpgsqlParameter { Value = value, NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text });
                var table = new DataTable(name);
                using (var reader = new OleDbDataReader(command.ExecuteReader()))
                {
                    for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
                    var row = new object[reader.FieldCount];
                    while (reader.Read()) { reader.GetValues(row); table.Rows.Add(row); }
                }
                return table;
            }
        }

        /// <summary>The OLE DB type SQL Server's provider reports for the column's type.</summary>
        private static OleDbType TypeOf(string pgType)
        {
            switch (pgType)
            {
                case "integer": return OleDbType.Integer;
                case "smallint": return OleDbType.SmallInt;
                case "bigint": return OleDbType.BigInt;
                case "boolean": return OleDbType.Boolean;
                case "real": return OleDbType.Single;
                case "double precision": return OleDbType.Double;
                case "numeric": return OleDbType.Numeric;
                case "bytea": return OleDbType.Binary;
                case "uuid": return OleDbType.Guid;
                case "date": case "timestamp without time zone": case "timestamp with time zone": return OleDbType.DBTimeStamp;
                default: return OleDbType.WChar;
            }
        }
    }
}
