using System.Collections.Generic;

namespace CyviVia.ManagementSuite.PatchBiz.AgentBehaviors
{
    public partial class EndpointSecurity
    {
        /// <summary>
        /// The endpoint security settings are the top of the chain: no other behavior names them
        /// by GUID, so none is reported and the list is left as passed in.
        /// </summary>
        public override bool IsInUse(ref List<string> configNames)
        {
            return false;
        }
    }
}
