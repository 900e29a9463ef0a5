namespace IDALLib
{
    /// <summary>The data-access object's COM interface, as callers that cast to it use it.</summary>
    public interface IDal
    {
        int UserID { get; set; }
    }

    public partial class IDALRecordsetClass : IDal
    {
    }
}
