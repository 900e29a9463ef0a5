/*
 * Carries the required-policy portal removal with an empty payload. Identifier and type are one
 * fixed string, so every instance shares the identifier. Unlike the placeholder, it is not
 * optional.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    internal class RemoteOperationRequiredPolicyPortal : RemoteOperationBase
    {
		public static RemoteOperation GetInstance()
		{
			return new RemoteOperationRequiredPolicyPortal();
		}

		protected RemoteOperationRequiredPolicyPortal()
		{
		}
 
		#region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Identifier
        {
            get { return "Policy.Required.PortalRemoval"; }
        }
		
		public override string Marshal()
		{
			return "";
		}

		/// <summary>
		/// Returns whether or not this is an optional remote operation
		/// </summary>
		public override bool Optional
		{
			get { return false; }
		}
		public override string Type
		{
			get { return Identifier; }
		}

		#endregion
    }
}
