/*
 * Placeholder operation with no payload. Marshal returns an empty string, and the type simply
 * repeats the fixed identifier. It is the only operation here that reports itself as optional.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
    using CyviVia.Policy.Shared.Business;

    internal class RemoteOperationNullObject : RemoteOperationBase
    {
		public static RemoteOperation GetInstance()
		{
			return new RemoteOperationNullObject();
		}

		protected RemoteOperationNullObject()
		{
		}
 
		#region IRemoteOperation interface Methods, Properties, Etc.

        /// <summary>
        /// Returns the type of this remote opertion.
        /// </summary>
        public override string Identifier
        {
            get { return "PlaceHolderObject"; }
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
			get { return true; }
		}
		public override string Type
		{
			get { return Identifier; }
		}

		#endregion
	}
}
