/*
 * Declares a disposable database session: parameterised SQL queries and commands, table-level
 * insert, update and delete keyed by integer identity, bulk insert from a DataTable, and explicit
 * transactions.
 */
using System;
using System.Data;

namespace LaunchPad.Business.Dependencies
{
    public interface IDatabase : IDisposable
    {
        bool IsOracle { get; }
        string CoreName { get; }

        DataTable ExecuteDataTable(string sql, params object[] parameters);
        void ExecuteDelete(string tableName, int identity);
        void ExecuteDelete(string tableName, int[] identities);
        int ExecuteInsert(string tableName, string[] columnNames, object[] columnValues);
        int ExecuteNonQuery(string sql, params object[] parameters);
        int ExecuteNonQuery(CommandType commandType, string sql, params object[] parameters);
        DataRow ExecuteRow(string sql, params object[] parameters);
        object ExecuteScalar(string sql, params object[] parameters);
        void ExecuteUpdate(string table, string column, object val, int identity);
        void ExecuteUpdate(string table, string[] columns, object[] values, int identity);
        /// <summary>
        /// Unlike the other two update overloads, this one takes the name of the key column as an
        /// argument.
        /// </summary>
        void ExecuteUpdate(string tableName, string[] columnNames, object[] columnValues, int identity, string identityColumn);
        void ExecuteBulkInsert(DataTable dt, string insertSQL);

        /// <summary>
        /// Begin, commit and rollback are separate calls, so a caller that begins a transaction
        /// must itself end it with a commit or a rollback.
        /// </summary>
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();

        bool IsLicenseAuthorized(string coreName);
    }
}
