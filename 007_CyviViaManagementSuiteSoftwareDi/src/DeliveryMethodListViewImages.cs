/*
 * Index positions of the four delivery method images, which must match the order of the images in
 * their list.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for DeliveryMethodListViewImages.
	/// </summary>
	public class DeliveryMethodListViewImages
	{
		public const int MulticastMethod = 0;
		public const int PushPullMethod = 1;
		public const int PushMethod = 2;
		public const int PullMethod = 3;
	}
}
