/*
 * Wraps a branding file held as a binary file record. The file-name constructor points the source
 * at the core's ldlogon share only when that file exists. Saving points the destination at the
 * ldlogon folder under the setup path before the base save runs.
 */
using CyviVia.ManagementSuite.Data;
using System.IO;

namespace ClientConfig
{
    public class EDesktopManagerBranding : EBinaryFile
    {
        public EDesktopManagerBranding()
        {

        }

        public EDesktopManagerBranding(string fileName)
        {
            MyFilename = fileName;

            string sourcePath = string.Format(@"\\{0}\ldlogon\{1}",
                DB.GetFresh().CoreName,
                MyFilename);

            // When the file is missing, SourcePath is left unchanged.
            if (File.Exists(sourcePath))
            {
                SourcePath = sourcePath;
            }
        }

        protected override void OnSaveToDB(bool failIfCoresDontMatch, DBLoadSaveLevel whatToSave)
        {
            string ldlogonDirPath = Path.Combine(DB.SetupPath, "ldlogon");

            DestinationPath = string.Format("{0}\\{1}",
              ldlogonDirPath, MyFilename);

            CyviVia.ManagementSuite.Diagnostics.RollingLog.Log(
                "EDesktopManagerBranding: Setting DestinationPath to " + DestinationPath);

            base.OnSaveToDB(failIfCoresDontMatch, whatToSave);
        }
    }
}
