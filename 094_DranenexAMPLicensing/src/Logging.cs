using System;
using System.IO;

namespace Dranenex.AMP.Licensing
{
    /// <summary>Appends the proxy's messages, time-stamped, to a log file in the temp folder.</summary>
    public static class Logging
    {
        public static readonly string LogFileName = Path.Combine(Path.GetTempPath(), "Dranenex.AMP.Licensing.log");
        private static readonly object fileLock = new object();

        public static void logMessageToFile(string message)
        {
            try
            {
                lock (fileLock)
                {
                    File.AppendAllText(LogFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
                // logging must not break a licensing call
            }
        }
    }
}
