/*
 * Report filters the security and patch report queries take: the scope clause and the scope list
 * it applies to, extra name/value pairs, and the chart field list a chart report draws.
 */
using System.Collections;

namespace CyviVia.ManagementSuite.Reporting
{
    public class ReportParameters : Hashtable
    {
        public string ScopeFilter;
        public string ScopeList;
        public string ChartField;
        /// <summary>The name the results of this report are kept under.</summary>
        public string Name;

        public ReportParameters() { }

        public ReportParameters(string name) { Name = name; }
    }

    public enum PatchReportType { Vulnerability, Spyware, SecurityThreats }

    public enum PatchLineGraphReport { Top5Viruses, ComputerInfected, AVRealtimeAndEmail, AVManual, Spyware, AVRepairFailure, BlockedApp }
}
