namespace CyviVia.ManagementSuite.PatchBiz
{
	/// <summary>
	/// Types of patch status removal tasks
	/// </summary>
	public enum PatchTaskTypeEnum
	{
		/// <summary>
		/// Task type not specified
		/// </summary>
		Unknown, /// <summary>
			/// Remove patches detected status
			/// </summary>
		RemovePatchDetectedStatus, /// <summary>
			/// Remove all device scan status
			/// </summary>
		RemoveScanStatus, /// <summary>
			/// Remove all device repair status
			/// </summary>
		RemoveRepairStatus
	};
}
