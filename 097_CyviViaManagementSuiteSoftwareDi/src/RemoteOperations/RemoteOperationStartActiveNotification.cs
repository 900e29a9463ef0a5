/*
 * Counterpart of the stop notification operation. It has no payload and an empty Marshal, is never
 * optional, and uses its type "ActiveNotification.Start" as its identifier, so all instances share
 * one identifier.
 */
using System;
using CyviVia.Policy.Shared.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	public class RemoteOperationStartActiveNotification: RemoteOperationBase
	{
		public static RemoteOperation GetInstance()
		{
			return new RemoteOperationStartActiveNotification();
		}

		protected RemoteOperationStartActiveNotification()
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
				return "ActiveNotification.Start";
			}
		}
	}
}
