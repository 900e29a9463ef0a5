namespace CyviVia.ReportingServices
{
    /// <summary>
    /// A stored report: its name and description, the name of its query and its layout (the report
    /// definition as UTF-8 text).
    /// </summary>
    public class Report
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string QueryName { get; set; }

        public byte[] Layout { get; set; }
    }
}
