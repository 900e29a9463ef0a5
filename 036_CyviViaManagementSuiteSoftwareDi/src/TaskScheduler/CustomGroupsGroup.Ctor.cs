/*
 * The constructor of a task custom group node: the stored group, shown with the custom group image.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public partial class CustomGroupsGroup
	{
		public CustomGroupsGroup(CyviVia.ManagementSuite.Data.ECustomGroup group)
			: base(group, CyviVia.ManagementSuite.SoftwareDistribution.Business.Images.CommonCustomGroupIcon)
		{
		}
	}
}
