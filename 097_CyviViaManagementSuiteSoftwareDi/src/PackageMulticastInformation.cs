/*
 * Public-field record of whether a package has additional files and the name of its task manifest
 * file.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler
{
    /// <summary>
    /// A class to hold multicast specific information about a package.
    /// </summary>
    public class PackageMulticastInformation
    {
        public bool     bHasAdditionalFiles;
        public string   taskManifestFilename;
    }
}
