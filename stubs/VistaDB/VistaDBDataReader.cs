using System;
using System.Data.Common;

namespace VistaDB.Provider
{
    /// <summary>The rows a query returns, read forward.</summary>
    public sealed class VistaDBDataReader : IDisposable
    {
        private readonly DbDataReader inner;

        internal VistaDBDataReader(DbDataReader inner)
        {
            this.inner = inner;
        }

        public bool HasRows { get { return inner.HasRows; } }
        public bool Read() { return inner.Read(); }
        public string GetString(int i) { return inner.GetString(i); }
        public int GetInt32(int i) { return inner.GetInt32(i); }
        public bool GetBoolean(int i) { return inner.GetBoolean(i); }
        public bool IsDBNull(int i) { return inner.IsDBNull(i); }
        public void Close() { inner.Close(); }
        public void Dispose() { inner.Dispose(); }
    }
}
