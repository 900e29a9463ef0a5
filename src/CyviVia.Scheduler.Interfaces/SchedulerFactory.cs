/*
 * Creates the scheduler's implementations of these interfaces, from the software distribution
 * library that holds them (CyviVia.ManagementSuite.SoftwareDistribution.Business), found by name as
 * it is loaded beside the caller.
 */
using System;

namespace CyviVia.Scheduler.Interfaces
{
	public static class SchedulerFactory
	{
		public static IUNCAuthentication UNCAuthentication()
		{
			Type type = Type.GetType("CyviVia.ManagementSuite.SoftwareDistribution.Business.UNCAuthentication, CyviVia.ManagementSuite.SoftwareDistribution.Business");
			return type == null ? null : (IUNCAuthentication)Activator.CreateInstance(type);
		}
	}
}
