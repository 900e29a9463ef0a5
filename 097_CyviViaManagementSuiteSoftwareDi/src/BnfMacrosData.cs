/*
 * Holds a single public string field, bnfMacros, for serialization.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    public class BnfMacrosData
    {
        public string bnfMacros;
    }
}
