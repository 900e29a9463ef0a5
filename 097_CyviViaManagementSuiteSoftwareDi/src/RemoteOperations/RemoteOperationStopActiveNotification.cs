/*
 * Policy operation with no payload that signals an active notification should stop. Marshal
 * returns an empty string, it is never optional, and its identifier is its type string, so every
 * instance shares one identifier.
 */
using System;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	public class RemoteOperationStopActiveNotification: RemoteOperationBase
	{
		public static RemoteOperation GetInstance()
		{
			return new RemoteOperationStopActiveNotification();
		}

		protected RemoteOperationStopActiveNotification()
		{
		}

		public override string Identifier
		{
			get
			{
				return Type;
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
				return "ActiveNotification.Stop";
			}
		}
	}
}
