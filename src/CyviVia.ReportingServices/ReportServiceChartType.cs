namespace CyviVia.ReportingServices
{
    /// <summary>The chart a generated report carries above its table.</summary>
    public enum ReportServiceChartType
    {
        None,
        Bar3D,
        Pie3D
    }
}
