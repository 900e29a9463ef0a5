/*
 * Parameterless ApplicationException subclass; callers get only its type and default message, with
 * no further details.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Data
{
	/// <summary>
	/// Exception thrown when a required delivery method is not present.
	/// </summary>
	public class DeliveryMethodNotFoundException : ApplicationException
	{
		public DeliveryMethodNotFoundException()
		{
		}
	}
}
