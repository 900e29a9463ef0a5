/*
 * Encrypts a usage file by running an external tool through Ldpgp.Run at
 * LicenseSettings.LdMainPath. The key text embedded in this class is first written to temporary
 * files, because the tool receives file paths in its arguments. Both temporary files are deleted
 * in a finally block whether the run succeeds, fails or throws. Exceptions are logged through
 * RollingLog and reported as false, so callers see only a success flag.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.Database
{
	/// <summary>
	/// Summary description for Security.
	/// </summary>
	public class Security
	{
        /// <summary>
        /// Wrapper for calling GenPgp to encrypt the File
        /// </summary>
        /// <param name="sourceFile"></param>
        /// <param name="outputFile"></param>
        /// <returns></returns>
        public static bool EncryptUsageFile(String sourceFile, String outputFile )
        {
            string Ret = String.Empty;

            // The caller owns these temp files, and the finally block below deletes both of them.
            string pubKeyFile = Write(PublicKey);
            string secretKeyFile = Write(PrivateKey);

            try
            {
                // Placeholders {2} and {5} both receive the public key file, {3} receives the
                // secret key file, and {4} is passed after a "pass:" prefix.
                string arguments = string.Format("send -f \"{0}\" -o \"{1}\" -c \"{2}\" -k \"{3}\" -d \"{5}\" -p \"pass:{4}\"", 
                    sourceFile, outputFile, pubKeyFile, secretKeyFile, "PASSPHRASE_PLACEHOLDER", pubKeyFile);

                // The tool's own success value is returned as-is.
                return Ldpgp.Run(LicenseSettings.LdMainPath, arguments, ref Ret);
            }
            catch( Exception ex  )
            {
                RollingLog.Log("Security.EncryptUsageFile: " + ex.ToString()  );
                return false;
            }
            finally
            {
                // pub/pri key must be deleted as soon as possible
                try
                {
                    // Each delete has its own try, so a failure on one file neither skips the
                    // other nor replaces the method's result.
                    File.Delete(pubKeyFile);
                }
                catch
                {
                }
                try
                {
                    File.Delete(secretKeyFile);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Path.GetTempFileName creates a unique empty file. The contents are written over it and
        /// the path is returned, and the caller must delete the file.
        /// </summary>
        public static string Write(string contents)
        {
            // write a temp pub/pri key.
            string file = Path.GetTempFileName();
            RollingLog.Log(string.Format("Write to temp file {0}", file) );
            using (StreamWriter sw = new StreamWriter(file))
            {
                sw.Write(contents);
            }
            return file;
        }


        #region Encryption Keys
        /// <summary>
        /// Key text that EncryptUsageFile writes to temp files.
        /// </summary>
        private static string PrivateKey =
            "PRIVATE_KEY_PLACEHOLDER";

        private static string PublicKey =
            "PUBLIC_CERTIFICATE_PLACEHOLDER";
        #endregion
    }
}
