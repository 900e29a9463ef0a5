/*
 * Names the task scheduler tool gives its tree images (positions in TaskSchedulerForm's bitmaps
 * list) and the kinds of a target's source (Target.TypeOfSource).
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{
	public class ImageIndexes
	{
		public const int Tasks = 15;		// taskall.bmp
		public const int PublicTasks = 16;	// taskpublic.bmp
		public const int MyPackages = 17;	// taskuser.bmp
	}

	/// <summary>The task group views; each view's value is its group's image.</summary>
	public enum DisplayFilter
	{
		public_only = ImageIndexes.PublicTasks
	}

	/// <summary>Target.TypeOfSource of a database query, an LDAP query and an LDAP object.</summary>
	public enum TargetTypeOfSource
	{
		SourceQuery = Business.Target.TargetType.DbQuery,
		SourceLDAPGroup = Business.Target.TargetType.LdapQuery,
		SourceLDAPMachine = Business.Target.TargetType.LdapObject
	}
}
