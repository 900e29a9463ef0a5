/*
 * Resource key, with no prefix, for the discovery task's name text.
 */
namespace Mobile.WinUI
{
	public class DiscoveryKeys
	{
		public const string DiscoveryTaskName = "DiscoveryTaskName";
	}
}
