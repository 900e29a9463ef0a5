/*
 * Delivery kinds read from an agent behavior's BehaviorType (beside the push, pull, push-and-pull
 * and multicast kinds, 100 to 103): a multicast that only puts the package into the targets' caches.
 */
namespace CyviVia.ManagementSuite.Database
{
	public enum Deliverytype
	{
		McacheOnly = 104
	}
}
