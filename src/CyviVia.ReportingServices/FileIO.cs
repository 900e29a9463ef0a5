namespace CyviVia.ReportingServices
{
    /// <summary>The file access the report service writes exported files through.</summary>
    public class FileIO
    {
    }
}
