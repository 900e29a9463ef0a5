/*
 * Declares schema maintenance: creating and dropping databases from a template, existence checks
 * and changes on tables, columns, indexes, sequences and constraints, and ownership and permission
 * checks. CreateDatabase starts either from a template file and a connection string or from a
 * helper and an already loaded XmlDocument. Most table-level methods take no connection string, so
 * they work on whatever connection the implementation holds, which InitializeConnection takes a
 * string for; TableExists takes its own.
 */
namespace CyviVia.DataServices {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    #region Interface definition
    /// <summary>
    /// This interface provides all the methods necessary to manipulate the schema in a database
    /// It assumes an inital connection to the database, but it can switch gears to connect to
    /// different databases
    /// </summary>
    public interface ISchema : IDisposable
    {
        /// <summary>
        /// Write-only, like the LogPath properties of IDatabase and IUpgrade.
        /// </summary>
        string LogPath
        {
            set;
        }
        /// <summary>
        /// Creates a database (or multiple databases if there is a queue of databases)
        /// </summary>
        /// <param name="file"> The DatabaseTemplate file to use to get information about the databases to create</param>
        /// <param name="connectionString">The connection string, this is needed to get information like server name, provider etc.</param>
        void CreateDatabase(string file, string connectionString);

        /// <summary>
        /// Takes the template already parsed and a ready helper, so no file path or connection
        /// string is passed.
        /// </summary>
        void CreateDatabase(IOleDbHelper oleDbHelper, XmlDocument document);


        /// <summary>
        /// Drops a datbase (or multiple databases if there is a queue of databases)
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="file"></param>
        void DropDatabase(string connectionString, string file);


        /// <summary>
        /// This is used to set the schema values for a specific dbms type, i.e, datatype = float, defaultsize = 17
        /// </summary>
        /// <param name="dictionary">The dictionary that holds the key value pairs</param>
        void SetSchemaValues(Dictionary<string, string> dictionary);

        /// <summary>
        /// This function checks to see if the table exists in the connection string
        /// </summary>
        /// <param name="connection_string">The connection string</param>
        /// <param name="table_name">The table name</param>
        /// <returns></returns>
        bool TableExists(string connection_string, string table_name);
        void InitializeConnection(string connectionString);
        /// <summary>
        /// Returns an untyped ArrayList, so this contract does not fix the element type.
        /// </summary>
        ArrayList GetTableDependencies();
        string GetIdentityColumn(string tableName);
        void DropColumn(string tableName, string columnName);
        void RemoveMetaData(string bnf);
        /// <summary>
        /// Named ConstraintExists here, while IOleDbHelper declares the same check as
        /// DoesConstraintExist.
        /// </summary>
        bool ConstraintExists(string tableName, string constraintName);
        /// <summary>
        /// The Does checks from here on repeat the IOleDbHelper signatures with the same names and
        /// parameters.
        /// </summary>
        bool DoesSequenceExist(string sequenceName);
        void DropTable(string tableName);
        bool DoesColumnExist(string tableName, string columnName);
        bool DoesIndexExist(string indexName);
        bool DoesTableExist(string tableName);
        /// <summary>
        /// Takes the table first, then the old and the new column name in that order.
        /// </summary>
        void RenameColumn(string tableName, string oldColumnName, string newColumnName);

        /// <summary>
        /// See if the DBO user is schema owner for all tables
        /// </summary>
        bool DoesDBOOwnAllTables();

        /// <summary>
        /// Check to see if a legacy DB link exists.
        /// </summary>
        /// <param name="serverName">The name of the DB link</param>
        /// <returns></returns>
        bool DoesLinkedServerExist(string serverName);

        /// <summary>
        ///     For SQL this checks to see if the passed username has the sysadmin role
        /// </summary>
        /// <param name="userName">The name of the user to look for</param>
        /// <returns>True if the user has the role</returns>
        /// <remarks>
        ///     For Oracle this will always return true because there is not sysadmin role
        /// </remarks>
        bool HasSysAdminRight(string userName);
    }
    #endregion
}
