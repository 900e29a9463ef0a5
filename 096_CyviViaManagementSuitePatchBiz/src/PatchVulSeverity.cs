/*
 * Severities run from Critical at 1 down to Low at 4, so sorting by value puts the most severe
 * first.
 */
namespace CyviVia.ManagementSuite.PatchBiz {
    /// <summary>
    /// This enum is based on the exact values required by CyviViaPatchSecurityServices
    /// </summary>
    public enum PatchVulSeverity {
        /// <summary>
        /// ServicePack holds zero, so default(PatchVulSeverity) is ServicePack, not Unknown.
        /// </summary>
        ServicePack = 0,
        Critical = 1,
        High = 2,
        Medium = 3,
        Low = 4,
        NotApplicable = 5,
        Unknown = 6
    };
}
