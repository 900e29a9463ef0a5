namespace VistaDB
{
    /// <summary>The column types the callers give their parameters.</summary>
    public enum VistaDBType
    {
        NChar,
        NVarChar,
        Text,
        Int,
        Bit
    }
}
