/*
 * Holds a file path and its hash as two public string fields. Instances come from the static
 * GetInstance, because the constructor is protected.
 */
using System;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business
{
    public class PackageFileInformation
    {
        public static PackageFileInformation GetInstance(string filepath, string hash)
        {
            return new PackageFileInformation(filepath, hash);
        }
        public String filepath = "";
        public String hash = "";
        protected PackageFileInformation(String filepath, String hash)
        {
            this.filepath = filepath;
            this.hash = hash;
        }
    }
}
