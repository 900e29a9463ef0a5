/*
 * The kinds of query a task can target, as the scheduler stores them (QUERY_TYPE): a database
 * query, a directory (LDAP) query, a device group.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public class GlobalQueryTypes
	{
		public const int QUERY_DATABASE = 1;
		public const int QUERY_LDAP = 2;
		public const int QUERY_STATIC_GROUP = 3;
	}
}
