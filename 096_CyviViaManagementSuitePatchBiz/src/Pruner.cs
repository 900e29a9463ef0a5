/*
 * Filters a list of vulnerabilities. It keeps those with no superseding ID and those whose
 * superseding vulnerability is absent from VulnerabilityCache.
 */
using System.Collections;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.PatchBiz
{
	public class Pruner
	{
		// Prunes the vulns collection: Removes vulns whose superceding vuln is found
		// in the vulnerability cache.
		// Any object in the collection that is not of type Vulnerability will cause the method to throw.
		public ArrayList Prune( ArrayList vulns )
		{
			ArrayList result = new ArrayList();

			foreach( Vulnerability v in vulns )
			{
				if( v.SupercededByVulID == null || v.SupercededByVulID == "" )
				{
					result.Add( v );
				}
				else
				{
					// See if we can find a vuln that matches the ReplacedBy criterion
					Vulnerability superceded = VulnerabilityCache.LookupEntry( v.SupercededByVulID, "INTL", false );
					// The superseding entry is looked up first under INTL and then under the
					// vulnerability's own language; finding it under either drops v from the
					// result.
					if( superceded == null )
					{
						superceded = VulnerabilityCache.LookupEntry( v.SupercededByVulID, v.Lang, false );
					}
					if( superceded == null )
					{
						result.Add( v );
					}				
				}

			}

			return result;
		}
	}
}
