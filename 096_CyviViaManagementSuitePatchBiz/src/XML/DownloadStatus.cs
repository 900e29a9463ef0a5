using System.Xml.Serialization;
namespace CyviVia.ManagementSuite.PatchBiz.XML
{
	/// <summary>
	/// Result of download source attempt
	/// </summary>
	public enum DownloadStatus
	{
		/// <summary>
		/// successful
		/// </summary>
		Succeeded,
		/// <summary>
		/// need to try again
		/// </summary>
		Tryagain,
		/// <summary>
		/// failed
		/// </summary>
		Failed
	}
}
