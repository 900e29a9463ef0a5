/*
 * Describes one file that a product check requires, by name and by a minimum and optional maximum
 * version, and renders that requirement as a localized sentence.
 */
using System.Text;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class PatchProductFile
    {
        public string filename;
        public string minVersion;
        public string maxVersion;


        public PatchProductFile()
        {

        }

        public PatchProductFile(string filenm, string minVer, string maxVer)
        {
            filename = filenm;
            minVersion = minVer;
            maxVersion = maxVer;
        }

        public override string ToString()
        {
            // A null or empty maximum selects the minimum-only format. Otherwise the file name,
            // minimum and maximum fill the three-placeholder format.
            if (maxVersion != null && maxVersion.Length > 0)
            {
                return string.Format(PatchResources.GetString("FileCondition.MinMaxVersionMustExist"), filename,
                                     minVersion, maxVersion);
            }
            else
            {
                return string.Format(PatchResources.GetString("FileCondition.VersionMustExist"), filename, minVersion);
            }
        }

        /// <summary>
        /// Copies the three fields into a new instance. The fields are immutable strings, so
        /// changing one object's fields later does not affect the other.
        /// </summary>
        public object Clone()
        {
            PatchProductFile obj = new PatchProductFile();
            obj.filename = this.filename;
            obj.minVersion = this.minVersion;
            obj.maxVersion = this.maxVersion;
            return obj;
        }
    }
}
