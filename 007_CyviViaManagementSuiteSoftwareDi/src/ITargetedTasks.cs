/*
 * Declares the lookup from a stored query to the tasks that use it, with one method per query
 * kind, LDAP or database. Each method returns task ids as strings. It has no COM attributes, so it
 * is a plain .NET contract.
 */
using System;

using CyviVia.ManagementSuite.SoftwareDistribution.Business;


namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
public interface ITargetedTasks
    {
        /// <summary>
        /// Returns task id's for task(s) relative to queryId
        /// </summary>
        /// <param name="ldapQueryId">id for ldap query</param>
        /// <returns>Array of task Ids that used this query</returns>
        string[] GetTasksByLDAPQuery (string connectionString, int ldapQueryId);

        /// <summary>
        /// Returns task id's for task(s) relative to queryId
        /// </summary>
        /// <param name="dbQueryId">Id for database query</param>
        /// <returns>Array of task Ids that used this query</returns>
        string[] GetTasksByDatabaseQuery (string connectionString, int dbQueryId);
    }
}
