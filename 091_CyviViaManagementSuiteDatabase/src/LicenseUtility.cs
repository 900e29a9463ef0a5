/*
 * Helpers shared by the licence managers: the version of this database DLL that licences are
 * looked up at, the culture that the authorization record's dates are written in, and writing
 * the stored record to a temp file for the validating tool.
 */
using System;
using System.Globalization;
using System.IO;

namespace CyviVia.ManagementSuite.Database
{
    public class LicenseUtility
    {
        /// <summary>
        /// Major.minor file version of CyviVia.ManagementSuite.Database.dll, as LicenseSettings
        /// finds it; empty when neither copy can be read.
        /// </summary>
        public static string CurrentDatabaseDLLVersionStatic
        {
            get { return LicenseSettings.GetVersionString(); }
        }

        public static IFormatProvider EnglishDateFormat
        {
            get { return new CultureInfo("en-US", false).DateTimeFormat; }
        }

        /// <summary>
        /// Writes the bytes to a new temp file and returns its path; the caller deletes the file.
        /// </summary>
        public static string Write(byte[] contents)
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, contents);
            return file;
        }
    }
}
