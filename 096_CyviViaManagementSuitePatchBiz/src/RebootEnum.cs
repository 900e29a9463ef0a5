/*
 * Codes whether a reboot is needed: 0 no, 1 yes, 2 maybe, 3 unknown.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// The default value is RNo, not RUnknown.
	/// </summary>
	public enum RebootEnum
	{
		/// <summary>
		/// Does not require a reboot
		/// </summary>
		RNo = 0, /// <summary>
			/// Does require a reboot
			/// </summary>
		RYes = 1, /// <summary>
			/// Maybe requires a reboot
			/// </summary>
		RMaybe = 2, /// <summary>
			/// Reboot value is unknown
			/// </summary>
		RUnknown = 3
	}
}
