/*
 * Provides a lock shared across machines and processes, kept under a settings key as an owner text
 * and a "_date" timestamp. The constructor acquires the lock and Dispose releases it. The
 * constructor polls once per second, claims the key inside a transaction when it is empty or more
 * than an hour old, and throws after the timeout. Dispose deletes the key only if it still holds
 * the text this instance wrote. A lock taken over after expiry is therefore not released by its
 * former owner.
 */
using System;
using System.Text;
using System.Threading;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;

using System.IO;

namespace CyviVia.ManagementSuite.PatchBiz
{
    /// <summary>
    /// This class provides a lock, kept in the patch settings, for controlling access to a shared resource.
    /// It will throw an exception if the lock cannot be acquired within a specified timeout.
    /// Do this:
    /// using (FileLocker fileLocker = new FileLocker (path, 600))
    /// {
    ///     // do stuff that needs to be locked
    /// }
    /// </summary>
    public class FileLocker : IDisposable
    {
        /// <summary>
        /// The owner marker this instance wrote; Dispose compares the stored value against it.
        /// </summary>
        string _recordText;
        string _filePath;

        /// <summary>
        /// Username might have a domain prefix
        /// </summary>
        /// <returns></returns>
        private string GetUsername()
        {
            // Prefers GlobalBiz.UserName. Otherwise the environment user name goes through
            // GetFileNameWithoutExtension, which turns "DOMAIN\name" into "name". Any exception
            // yields an empty string.
            string ret = "";
            try
            {
                if (GlobalBiz.UserName != null && GlobalBiz.UserName.Length > 0)
                    ret = GlobalBiz.UserName;
                else
                    ret = System.IO.Path.GetFileNameWithoutExtension(System.Environment.UserName);
            }
            catch
            { }
            return ret;
        }

        /// <summary>
        /// Blocks while trying to acquire the lock.  timeoutSeconds is how long we'll block.  Zero timeout means try once
        /// and if the lock is in use then return immediately (and let the caller call us back later maybe)
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="timeoutSeconds"></param>
        public FileLocker(string filePath, int timeoutSeconds)
        {
            _filePath = filePath;
            string existingText = "";
            TimeSpan differenceFromNow = new TimeSpan();
            // Makes timeoutSeconds + 1 attempts and sleeps one second before each retry. A timeout
            // of 0 tries once, and 30 tries 31 times over about 30 seconds.
            for (int i = 0; i <= timeoutSeconds; i++)
            {
                if (i > 0)
                    Thread.Sleep(1 * 1000);

                DB.db.BeginTransaction();
                existingText = PatchSettings.GetStringValue(filePath);
                DateTime existingDate = PatchSettings.GetDateValue(filePath + "_date");
                differenceFromNow = DateTime.Now - existingDate;

                // A holder that never released its lock is taken over once its timestamp is more
                // than an hour old.
                if (string.IsNullOrEmpty(existingText) || differenceFromNow > new TimeSpan(1, 0, 0)) //past one hour
                {
                    // The config key is empty, so we guess nobody else is using it.  
                    _recordText = string.Format(PatchResources.GetString("EventText.WriteUpdateLocked"), System.Environment.MachineName, GetUsername(), DateTime.Now.ToString());
                    PatchSettings.SetStringValue(filePath, _recordText);
                    PatchSettings.SetStringValue(filePath + "_date", DateTime.Now.ToString());
                    DB.db.CommitTransaction();
                    return;
                }

                // Ends the transaction without changes when another holder owns the key.
                DB.db.AbortTransaction();

                // The waiting message is raised only on the first failed attempt.
                if (i == 0)
                {
                    ProgressEvent.TriggerEvent(ProgressEventTypes.NormalEvent, string.Format(PatchResources.GetString("Event.WaitingForLock"), existingText));
                }
            }

            // we're done if we couldn't aquire it.  ComputerVulnerability should never take more than like a few seconds
            // so we timed out
            ProgressEvent.TriggerEvent(ProgressEventTypes.FailureEvent, string.Format(PatchResources.GetString("Event.LockTimeout"), timeoutSeconds, existingText));

            // Reports the minutes component of the time left until the current holder's lock
            // expires; a lock taken 20 minutes ago gives 40.
            TimeSpan difference = new TimeSpan(1, 0, 0) - differenceFromNow;
            ProgressEvent.TriggerEvent(ProgressEventTypes.FailureEvent, string.Format(PatchResources.GetString("Event.DownloadInProgressTryAgainLater"), difference.Minutes));
            throw new Exception(string.Format(PatchResources.GetString("Event.LockTimeout"), timeoutSeconds, existingText));
        }

        public void Dispose()
        {
            // The compare and the delete run in one transaction, so the key is checked and removed
            // together.
            DB.db.BeginTransaction();

            //check to see if current value is what we put in there...if so, delete
            string existingText = PatchSettings.GetStringValue(_filePath);
            if (string.Compare(existingText, _recordText) == 0)
            {
                PatchSettings.DeleteValue(_filePath);
                PatchSettings.DeleteValue(_filePath + "_date");
            }

            DB.db.CommitTransaction();
        }
    }
}
