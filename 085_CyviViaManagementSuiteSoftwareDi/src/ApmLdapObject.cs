/*
 * Static wrappers for directory objects that pass a database handle through to APMAPI or
 * ApmPolicyUsers. They look up a directory object by name, save it or rename it, and add machines,
 * users and groups. Each Add call returns the row id and differs only in the object type it
 * passes.
 */
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Apm
{
	public class ApmLdapObject
	{
		// Determines whether username is a known ldap object
		public static bool GetUser( CyviViaDatabase database, string username, out USER_APM_DATA apmUserData)
		{
			// Callers such as LdapInfoToApmPolicyUsersIdns read apmUserData only when this returns
			// true.
			return APMAPI.ApmLdapObjectGetUser(database,username, out apmUserData);
		}

		// Keeps the record up to date
		public static void UpdateLdapObject( CyviViaDatabase database, USER_APM_DATA apmLdapData)
		{
			APMAPI.UpdateLdapObject(database, apmLdapData);
		}

		public static void SetLdapObjectCanonicalName(CyviViaDatabase database, int ldapObjectId, string canonicalName)
		{
			APMAPI.SetLdapObjectCanonicalName(database, ldapObjectId, canonicalName);
		}
		/// <summary>
		/// Upserts a machine into the database (with its domain attached).
		/// </summary>
		/// <param name="database">database on which to perform this operation</param>
		/// <param name="fqMachineName">fully qualified machine name (machineName.domainName.org)</param>
		/// <returns>returns the database id on the affected record</returns>
		public static int AddMachine( CyviViaDatabase database, string fqMachineName)
		{
			// The machine, user and group adders share one ApmPolicyUsers.Add call and differ only
			// in the LDAP_OBJECT_TYPE they pass.
			return ApmPolicyUsers.Add( database, fqMachineName, LDAP_OBJECT_TYPE.LDAPOBJTYPE_MACHINE);
		}

		/// <summary>
		/// Upserts a user into the database (with its domain attached).
		/// </summary>
		/// <param name="database">database on which to perform this operation</param>
		/// <param name="fqdnUsername">fully qualified user name (domainUSERNAME\\username)</param>
		/// <returns>returns the database id on the affected record</returns>
		public static int AddUser( CyviViaDatabase database, string fqdnUsername)
		{
			return ApmPolicyUsers.Add( database, fqdnUsername, LDAP_OBJECT_TYPE.LDAPOBJTYPE_USER);
		}

		/// <summary>
		/// Upserts a group into the database (with its domain attached).
		/// </summary>
		/// <param name="database">database on which to perform this operation</param>
		/// <param name="fqdnGroupName">fully qualified group name (domainUSERNAME\\groupname)</param>
		/// <returns>returns the database id on the affected record</returns>
		public static int AddGroup( CyviViaDatabase database, string fqdnGroupName)
		{
			return ApmPolicyUsers.Add( database, fqdnGroupName, LDAP_OBJECT_TYPE.LDAPOBJTYPE_GROUP);
		}
	}
}
