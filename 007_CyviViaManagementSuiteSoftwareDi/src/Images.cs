/*
 * Fixed index positions into an image list, used for the images of task groups, tasks, targets and
 * queries. The target classes return DbQueryIcon and LdapQueryIcon from their ImageIndex. Each
 * value must match the position of its image in the list it is used with.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
	/// <summary>
	/// Summary description for Images.
	/// </summary>
	public class Images
	{
		public const int AllTasksNode = 0;
		public const int CompletedJobGroup = 1;
		public const int RefreshButton = 2;
		public const int DeliveryMethods = 3;
		public const int FailedJobGroup = 4;
		public const int IndividualJob = 5;
		public const int NewPackage = 6;
		public const int NewScheduledJob = 7;
		public const int PendingJobGroup = 10;
		/// <summary>
		/// ActiveTask and ActiveJobGroup share index 8, and PendingTask and PendingJobGroup share
		/// 10, so each pair shows the same image.
		/// </summary>
		public const int ActiveTask = 8;
		public const int UnScheduledJobGroup = 9;
		public const int ActiveJobGroup = 8;
		public const int PendingTask = 10;

		public const int ApmJobGroup = 11;
		public const int ComputerIcon = 12;
		public const int AllDevices = 13;
		public const int AppleIcon = 14;

        public const int AllTasks = 15;
        public const int PublicTasks = 16;
		public const int UserTasks = 17;

		// Image list indecies
		public const int RecurringTask = 18;
        public const int CompletedTask = 19;
        public const int FailedTask = 20;
        public const int LdapObjectIcon = 21;
        public const int LdapQueryIcon = 22;
        public const int DbQueryIcon = 23;
        public const int DeviceGroupIcon = 24;
        public const int AllPoliciesGroup = 25;
        public const int User = 26;
        public const int completedRecurringTask = 27;
        public const int failedRecurringTask = 28;
        
        /// <summary>
        /// Both custom group constants point at image 29.
        /// </summary>
        public const int CommonCustomGroupIcon = 29;
        public const int MyTaskCustomGroupIcon = 29;
        public const int ApmTask = 31;
        public const int LdapGroupIcon = 32;
        
        // LDAP Image list
        public const int UnmanagedSystem = 33;

		/// <summary>
		/// Positions in the package manager's image list (PackageImages): the package manager
		/// itself shows the all-packages image.
		/// </summary>
		public enum ImageIndex
		{
			PkgManager = 0
		}
	}
}
