/*
 * Values a package is stored with: its heal flags (a new package repairs a broken installation:
 * the first flag, as HEAL_OPTIONS.HEAL), and the scope whose packages a user's lists add to the
 * user's own (the shared items, owned by the public console user, 1).
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	public enum PackageHealOptionsEnum
	{
		HEAL_NEW_DEVICES = HEAL_OPTIONS.HEAL
	}

	public enum OBJECT_SCOPE
	{
		CUSTOM_GROUP = 1
	}
}
