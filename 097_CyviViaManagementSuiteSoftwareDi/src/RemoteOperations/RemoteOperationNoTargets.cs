/*
 * Payload-free policy operation whose identifier and type are both "SWD.NoTargets.Proxy". Marshal
 * returns an empty string, and the operation is never optional.
 */
using System;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	class RemoteOperationNoTargets : RemoteOperationBase
	{
		public static RemoteOperation GetInstance()
		{
			return new RemoteOperationNoTargets();
		}

		protected RemoteOperationNoTargets()
		{
		}

		public override string Identifier
		{
			get
			{
				return "SWD.NoTargets.Proxy";
			}
		}

		public override string Marshal()
		{
			return "";
		}

		public override bool	Optional
		{
			get
			{
				return false;
			}
		}

		public override string Type
		{
			get
			{
				return "SWD.NoTargets.Proxy";
			}
		}
	}
}
