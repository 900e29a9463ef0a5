/*
 * Declares read-only connection details and a settable connection string, plus the FillParameters
 * signature that IOleDbHelper also declares.
 */
namespace CyviVia.DataServices {
    using CyviVia.ManagementSuite;
    using System;

    #region Interface definition

    public interface ITemporary {
        string DatabaseName { get; }
        string Password { get; }
        string Provider { get; }
        string User { get; }
        string ConnectionString { get; set; }

        void FillParameters(Object[] parameters, OleDbParameterCollection oleDbParameters);
        bool IsUnicode { get; }
    }
    #endregion
}
