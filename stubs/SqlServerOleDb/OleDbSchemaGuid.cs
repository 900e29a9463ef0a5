using System;

namespace SqlServerOleDb
{
    /// <summary>
    /// The OLE DB schema rowset identifiers (DBSCHEMA_*). Mono's System.Data.OleDb.OleDbSchemaGuid
    /// leaves every field as Guid.Empty, so callers' comparisons of them cannot tell them apart.
    /// </summary>
    public sealed class OleDbSchemaGuid
    {
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Indexes = new Guid("c8b5221e-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Procedures = new Guid("c8b52224-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Table_Constraints = new Guid("c8b5221a-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Foreign_Keys = new Guid("c8b522c4-5cf3-11ce-ade5-00aa0044773d");
        public static readonly Guid Primary_Keys = new Guid("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
    }
}
