/*
 * Adds no SQL text of its own, so this class offers only what GenericSql defines.
 */
using CyviVia.ManagementSuite.Data;
using System.Data.OleDb;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	public class MySql : GenericSql
	{
		public MySql()
        {
		}
	}
}
