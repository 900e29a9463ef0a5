/*
 * How a device came to be a task's target, as its task rows store it: a single target is one
 * added by itself, not through a query or group.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public enum MACMETHOD
	{
		MACMETHOD_SINGLETARGET = 4
	}
}
