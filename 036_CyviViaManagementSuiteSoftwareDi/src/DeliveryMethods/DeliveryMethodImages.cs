/*
 * Positions of the delivery method images in the list DeliveryMethodForm.LoadViewImageList fills
 * (its bitmaps array): the root, the four method types, then the my/public/all views.
 */
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.DeliveryMethods
{
	public class DeliveryMethodImages
	{
		public const int Root = 0;
		public const int Multicast = 1;
		public const int PushAndPull = 2;
		public const int Push = 3;
		public const int Pull = 4;
		public const int MyMethods = 5;
		public const int PublicMethods = 6;
		public const int AllMethods = 7;

		internal static int ImageIndexFromType(DELIVERY_METHODS type)
		{
			switch (type)
			{
				case DELIVERY_METHODS.MULTICAST:
					return Multicast;
				case DELIVERY_METHODS.PUSH_AND_PULL:
					return PushAndPull;
				case DELIVERY_METHODS.PUSH:
					return Push;
				case DELIVERY_METHODS.PULL:
					return Pull;
				default:
					return Root;
			}
		}

		internal static int ImageIndexFromFilter(VIEW_FILTERS filter)
		{
			switch (filter)
			{
				case VIEW_FILTERS.My:
					return MyMethods;
				case VIEW_FILTERS.Public:
					return PublicMethods;
				case VIEW_FILTERS.All:
					return AllMethods;
				default:
					return Root;
			}
		}
	}
}
