/*
 * Links directory entry identities to policy IDs, one per identity, and reads the policy
 * assignments for a directory identity string.
 */
using System.Collections.Generic;
using Mobile.Public;

namespace Mobile.Business.Database
{
	public interface IADEntryPoliciesDb
	{
		List<AssignedPolicy> GetPolicyAssignments(string adIdentity);
		int[] GetIdentitiesWithPolicy( ADTypeFilter filter );

		void SetPolicy( int identity, int policyID );

		bool FindPolicy( int identity, ref int policyID );
	
		void DeletePolicy( int identity );

		void DeleteAllWithPolicyID( int policyID );
	}
}
