/*
 * Describes a registry check for a patch product, made of a key, a value name and a minimum and
 * optional maximum version, and renders it as a localized sentence.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;

using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.PatchBiz
{
    public class PatchProductRegkey
    {
        public string regkey;
        public string regname;
        public string minVersion;
        public string maxVersion;

        public PatchProductRegkey()
        { }

        public PatchProductRegkey(string regKey, string regName, string minVer, string maxVer)
        {
            regkey = regKey;
            regname = regName;
            minVersion = minVer;
            maxVersion = maxVer;
        }

        /// <summary>
        /// An empty or null value name is shown as the localized default-value name; a non-empty
        /// maxVersion selects the two-version message, and otherwise only minVersion is shown.
        /// </summary>
        public override string ToString()
        {
            string name;
            if (regname == null || regname.Length == 0)
            {
                name = PatchResources.GetString("RegistryValueName.DefaultValue");
            }
            else
            {
                name = regname;
            }
            if (maxVersion != null && maxVersion.Length > 0)
            {
                return String.Format(PatchResources.GetString("Registry.KeyNameValueMustExist2"), regkey, name, minVersion, maxVersion);
            }
            else
            {
                return String.Format(PatchResources.GetString("Registry.KeyNameValueMustExist1"), regkey, name, minVersion);
            }
        }

        /// <summary>
        /// Returns a new instance holding the same four strings, typed as Object.
        /// </summary>
        public Object Clone()
        {
            PatchProductRegkey ret = new PatchProductRegkey();
            ret.regkey = regkey;
            ret.regname = regname;
            ret.minVersion = minVersion;
            ret.maxVersion = maxVersion;
            return ret;
        }
    }
}
