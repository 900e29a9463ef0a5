namespace CyviVia.ManagementSuite.PatchBiz.Tasks
{
	/// <summary>
	/// This enum has all the possible values for SD task types relevant to Patch
	/// </summary>
	public enum PatchTaskType
	{
		/// <summary>
		/// unknown type 
		/// </summary>
		UNKNOWN = 0,

		/// <summary>
		/// patch scan task
		/// </summary>
		SCAN = 1,

		/// <summary>
		/// patch repair (install) task
		/// </summary>
		REPAIR = 2,

		/// <summary>
		/// patch uninstall task
		/// </summary>
		UNINSTALL = 3,

		/// <summary>
		/// Reboot Task
		/// </summary>
		REBOOT = 4
	}
}
