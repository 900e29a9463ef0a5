/*
 * Declares the contract for saving queries, where every method takes the connection string first
 * instead of relying on an open connection. The four Save variants build on a base of id, name,
 * filter, field list and sort list. They add display names, then a user id and query type, then
 * field qualifiers, and each returns an int.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    #region Interface definition
    public interface IQuery : IDisposable {
        /// <summary>
        /// Query and user ids are long in these methods, while the exportable methods below use an
        /// int ID.
        /// </summary>
        int SaveUserQuery(string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames, long lUserID, long lQueryType);
        int SaveQuery(string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList);
        int SaveUserQualifiedQuery(string conStr, long query_id, string queryName, string bstrFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames, long lUserID, long lQueryType, ArrayList FieldQualifiers);
        int SaveQueryEx(string conStr, long query_id, string queryName, string strFilter, ArrayList FieldNames, ArrayList SortList, ArrayList DispNames);

        /// <summary>
        /// This save query will be currently used for exporting the query to the QEF file
        /// </summary>
        int SaveQueryForExportable(string conStr,string TableName,string[] columnNames,object [] objects, int ID);

        /// <summary>
        /// This is calling save function for saving the query fields properties like IsWhere, QueryFields ID, Flag ,Sort in the Query Table.
        /// </summary>
        /// <param name="conStr">dbconnection string</param>
        /// <param name="ID">idn value of the query object its operating on</param>
        /// <param name="QueryFields">List for retriving IsString, QueryFields Title, Filter String from the Query Fields dictionary</param>
        /// <param name="QuerySort">List for forming condition for delete and then saving the sort value</param>
        void SaveQueryFieldsForExportable(string conStr, int ID, List<Dictionary<string, object>> QueryFields, List<Dictionary<string, object>> QuerySort);
    }
    #endregion
}
