/*
 * Task types by where a task's targets come from, as the schedule tables store them in
 * QUERY_TYPE: a directory-query task carries the directory query type.
 */
namespace CyviVia.ManagementSuite.Database
{
    public enum TaskType
    {
        LDAPQuery = (int)APM_QUERY_TYPE.LDAP_QUERY
    }
}
