using System;
using System.Collections.Generic;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.APMClientRequest;
using CyviVia.ManagementSuite.SoftwareDistribution.Apm;

namespace CyviVia.ManagementSuite.SoftwareDistribution.ApmService
{
	/// <summary>Classifies policies by the LDAP objects they target.</summary>
	public class LDAPObjectSet : IPolicyClassification
	{	
		protected Dictionary<int, USER_APM_DATA> LDAPObjects { get { return _ldapObjects; } }

		/// <summary>
		/// Initialize that hashtable with the proper information.
		/// </summary>
		/// <param name="database">Database object.</param>
		/// <param name="ldapObjects">LDAP objects.</param>
		/// <param name="computerId">A computers id.</param>
		/// <returns>True if there are any LDAP objects.</returns>
		public bool Initialize(CyviViaDatabase database, string[] ldapObjects, int computerId)
		{
			using ( PerformanceLogging logging = PerformanceLogging.GetInstance(computerId + " resolving LDAP objects") )
			{
				_ldapObjects.Clear();
				
				// gather (legacy) LDAP user and machine information.
				LdapObjectLookupHelper ldapObjectLookupHelper = LdapObjectLookupHelper.GetInstance(database, ldapObjects);

				if ( null != ldapObjectLookupHelper )
				{
					foreach( USER_APM_DATA ldapObject in ldapObjectLookupHelper.SelectedObjects)
					{
						_ldapObjects[ldapObject.user_dbid] = ldapObject;
					}
				}

				return ( 0 != _ldapObjects.Count );
			}
		}

		/// <summary>
		/// Gets the limit for ids in sql "in" clause.
		/// </summary>
		private int InClauseIdLimit
		{ get { return 50; } }

		private char InClauseDelimiter
		{ get { return ','; } }

		/// <summary>
		/// Splits the LDAP object ids into delimited sets for sql "in" clauses.
		/// </summary>
		public List<string> GetLdapObjectIdSets()
		{
			if ( 0 == LDAPObjects.Values.Count )
			{
				return null;
			}

			string inClause = "";
			List<string> ldapObjectSets = new List<string>();
			int remainingIdsForInClause = InClauseIdLimit;

			foreach(USER_APM_DATA objectInfo in LDAPObjects.Values)
			{
				--remainingIdsForInClause;
				if ( 0 >= remainingIdsForInClause )
				{
					AddInClauseToList(ref ldapObjectSets, ref inClause);
					remainingIdsForInClause = InClauseIdLimit;
				}
				inClause += objectInfo.user_dbid.ToString() + InClauseDelimiter;
			}

			AddInClauseToList(ref ldapObjectSets, ref inClause);

			return ldapObjectSets;
		}

		private void AddInClauseToList(ref List<string> idList, ref string inClause)
		{
			idList.Add(inClause.TrimEnd(InClauseDelimiter));
			inClause = "";
		}

		public ApmCategory GetCategory(PolicyData policyInfo)
		{
			if ( CyviVia.ManagementSuite.Database.LDAP_OBJECT_TYPE.USER == LDAPObjects[policyInfo.ldapObjectIdn].objectType )
			{
				return ApmCategory.USER;
			}
			return ApmCategory.MACHINE;
		}

		public string GetTarget(PolicyData policyInfo)
		{
			return LDAPObjects[policyInfo.ldapObjectIdn].szUserName;
		}

		private Dictionary<int, USER_APM_DATA> _ldapObjects = new Dictionary<int,USER_APM_DATA>();
	}
}
