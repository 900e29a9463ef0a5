using System;

namespace VistaDB.Diagnostic
{
    /// <summary>An error of the database engine.</summary>
    public class VistaDBException : Exception
    {
        public VistaDBException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>An error in the SQL text or in running it.</summary>
    public class VistaDBSQLException : VistaDBException
    {
        public VistaDBSQLException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>An error in a table: a missing table or column, a constraint, a locked or unreadable file.</summary>
    public class VistaDBDataTableException : VistaDBException
    {
        public VistaDBDataTableException(string message, Exception inner) : base(message, inner) { }
    }
}
