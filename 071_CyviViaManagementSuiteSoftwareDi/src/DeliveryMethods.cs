using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Data.DelegatedTasks;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
}
