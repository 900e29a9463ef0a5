/*
 * Codes how an alert is handled, from deny at 81 to forced learn at 84. Zero matches no member.
 */
namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// AvProt's action type
	/// </summary>
	public enum SecurityActionType
	{
		/// <summary>
		/// deny mode - action will be taken
		/// </summary>
		VIGMODE_REACT_DENY = 81,
		/// <summary>
		/// learn mode - no action will be taken
		/// </summary>
		VIGMODE_REACT_LEARN = 82,
		/// <summary>
		/// override mode - no action will be taken
		/// </summary>
		VIGMODE_REACT_USERALLOW = 83,
		/// <summary>
		/// 84 has no summary. Its explicit value keeps the numbering stable.
		/// </summary>
		VIGMODE_REACT_FORCE_LEARN = 84,
		// HIPS learning: certification learns as LEARN does, whitelist learning as FORCE_LEARN.
		HIPS_CERTIFICATION = VIGMODE_REACT_LEARN,
		HIPS_WHITELIST = VIGMODE_REACT_FORCE_LEARN
	}
}
