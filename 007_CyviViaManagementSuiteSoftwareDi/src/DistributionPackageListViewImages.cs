/*
 * Index positions in a package list image list, one per package kind; each must match the order of
 * the images in that list.
 */
namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    /// <summary>
    /// Summary description for DistributionPackageListViewImages.
    /// </summary>
    public class DistributionPackageListViewImages
    {
        public const int ApplePackage = 0;
        public const int BatchFilePackage = 1;
        public const int EswdPackage = 2;
        public const int ExePackage = 3;
        public const int MsiPackage = 4;
        public const int LinuxPackage = 5;
    }
}
