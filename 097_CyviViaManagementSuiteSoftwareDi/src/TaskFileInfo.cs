/*
 * Public-field record of a file's source URI, destination path and hash, shaped for the XML
 * serializer.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    /// <summary>
    /// This class provides storage for the information contained in the xml snippet
    /// the handler adds to the cmdLine in the INSTANCE.
    /// </summary>
    public class TaskFileInfo
    {
		public string sourceUri;
		public string destinationPath;
		public string hash;
    }
}
