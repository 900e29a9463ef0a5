/*
 * Declares the upgrade contract: write-only settings for log path, logger, rollup flag and target
 * language, the legacy-to-unicode upgrade that returns a bool, and a repair step that takes a
 * connection string.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite.Diagnostics;
    using System;

    #region Interface definition
	/// <summary>
	/// Interface for update and upgrade operations
	/// </summary>
	public interface IUpgrade : IDisposable
	{
		/// <summary>
		/// Upgrades a Legacy DB to a Unicode Db
		/// </summary>
        /// <param name="unicodeConnectionString">The connection string to the new unicode database</param>
        /// <param name="legacyConnectionString">The connection handle to the old non unicode database</param>
        /// <param name="legacyDBLinkName">The old legacy database link name</param>
        bool UpgradeLegacyDBToUnicode(string unicodeConnectionString, string legacyConnectionString, string legacyDBLinkName, string legacyLanguage);

        string LogPath { set; }

        /// <summary>
        /// Takes the same ILog type that DbConnection.Log returns.
        /// </summary>
        ILog Log { set; }

        bool IsRollup { set; }

        string TargetLanguage { set; }

        void FixMemoryQueries(string connectionString);
    }
    #endregion
}
