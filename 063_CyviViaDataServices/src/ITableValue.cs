/*
 * Declares access to a single table whose settable properties hold the table name, identity
 * column, foreign key column and the column lists. The helper and the translation document can
 * only be set, and EnsureValues takes an int identity or a string name to pick insert or update.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;

    #region Interface definition
	/// <summary>
	/// Defines the interface for access to a single table in the database
	/// </summary>
	public interface ITableValue : IDisposable
	{
		bool update { get; set; }
		string tableName	{ get; set; }
		string tableIdnName	{ get; set; }
		string foreignKeyColumn { get; set; }

		ArrayList insertColumns { get; set; }
		ArrayList insertValues { get; set; }
		ArrayList foreignKeyValues { get; set; }
		ArrayList uniqueColumnNames { get; set; }
        /// <summary>
        /// Maps string to string, unlike the untyped ArrayList properties above.
        /// </summary>
        Dictionary<string, string> columnValues { get; set; }

		/// <summary>
		/// Write-only, so the table object receives the helper but exposes no getter for it.
		/// </summary>
		IOleDbHelper OleDBHelper { set; }
		XmlDocument TranslationFile { set; }

        /// <summary>
        /// Now charged with the responsibility of inserting or updating the columns and optionally
        /// the column values (i.e. support for the foreign key).
        /// </summary>
        /// <param name="values">ArrayList containing the values for the fields</param>
        /// <param name="idn">Idn value to insert OR update to, same as foreign key on the calling object
		///						NOTE: If this value is 0 it's an insert</param>
		void EnsureValues (ArrayList values, int idn);

        /// <summary>
        /// Now charged with the responsibility of inserting or updating the columns and optionally
        /// the column values (i.e. support for the foreign key).
        /// </summary>
        /// <param name="values">ArrayList containing the values for the fields</param>
        /// <param name="name">Idn value to insert OR update to, this is for inserts involving
		///						unique strings the calling object cannot update
		///						NOTE: If this value is null/empty it's an insert</param>
        void EnsureValues (ArrayList values, string name);

    }
    #endregion
}
