/*
 * Checks that given credentials can reach a preferred-server share and create, write, read and
 * delete there. Process connects to the derived share under a lock on a shared sync object. It
 * runs the tests only when the connection succeeded or already existed under the same username,
 * then disconnects and reports the final message. The tests run in a fixed order: make the derived
 * directory if it is missing, write a one-line file, read it back, delete it, then remove the
 * directory if this run made it. Status goes to the container's callback along with its item
 * index.
 */
using System;
using CyviVia.ManagementSuite.FileReplBiz;
using System.IO;

namespace CyviVia.ManagementSuite.FileReplUI.PreferredServers
{
    public class UNCPathProcessor
    {
        /// <summary>
        /// Set by CreateTestDirectory and read by RemoveTestDirectory, so cleanup runs only when
        /// the full path did not exist before the test.
        /// </summary>
        private bool _bDirectoryAlreadyExists;
        public bool DirectoryAlreadyExists
        {
            get { return this._bDirectoryAlreadyExists; }
            set { this._bDirectoryAlreadyExists = value; }
        }

        /// <summary>
        /// For example, share \\PS\data and path folder\bin give \\PS\data\folder\bin\dbmTest.txt;
        /// an empty path gives \\PS\data\dbmTest.txt.
        /// </summary>
        private string TestFile
        {
            get
            {
                string fullTestPath = UncDerivedShare;

                if (!String.IsNullOrEmpty(UncDerivedPath))
                    fullTestPath += "\\" + UncDerivedPath;

                fullTestPath += "\\dbmTest.txt";
                return fullTestPath;
            }
        }

        private UNCWriteContainer Container { get; set; }

        /// <summary>
        /// Trims trailing backslashes in place on the container, so later reads of
        /// Container.UNCDerivedShare also see the trimmed value; for example, \\PS\data\ becomes
        /// \\PS\data.
        /// </summary>
        private string UncDerivedShare
        {
            get
            {
                //Clean up the path by removing the last backslash only if it 
                //exists at the end of the input path.
                if (String.IsNullOrEmpty(Container.UNCDerivedShare) == false)
                    if (Container.UNCDerivedShare[Container.UNCDerivedShare.Length - 1] == '\\')
                        Container.UNCDerivedShare = Container.UNCDerivedShare.TrimEnd('\\');
                return Container.UNCDerivedShare;
            }
        }

        private string UncDerivedPath
        {
            get
            {
                //Clean up the path by removing the last backslash only if it 
                //exists at the end of the input path.
                if (String.IsNullOrEmpty(Container.UNCDerivedPath) == false)
                    if (Container.UNCDerivedPath[Container.UNCDerivedPath.Length - 1] == '\\')
                        Container.UNCDerivedPath = Container.UNCDerivedPath.TrimEnd('\\');
                return Container.UNCDerivedPath;
            }
        }

        /// <summary>
        /// Set by CreateTestDirectory to the first folder of the derived path that did not exist,
        /// e.g. \\PS\data\folder\bin when only folder existed, or \\PS\data\folder when neither did.
        /// </summary>
        private string CreatedPath { get; set; }

        private string Message { get; set; }
        /// <summary>
        /// Lock object supplied by the caller; processors that share it run their connect, test and
        /// disconnect one at a time.
        /// </summary>
        private object SyncObject { get; set; }

        /// <summary>
        /// Write, read and delete throw on failure, which skips every later step. Create and remove
        /// report their own errors and let the run go on.
        /// </summary>
        private void RunTests()
        {
            try
            {
                this.CreateTestDirectory();

                this.WriteTestFile();

                this.ReadTestFile();

                this.DeleteTestFile();

                this.RemoveTestDirectory();

                // Reached when write, read and delete all succeeded; Process sends this message
                // after disconnecting.
                this.Message = Strings.TargetPathSuccess;
            }
            catch (Exception e)
            {
                // Sends the failure message right away.
                this.Message = e.Message.ToString().TrimEnd();
                this.SendStatus();
            }
        }

        private void CreateTestDirectory()
        {
            try
            {
                //If there is no path, it is a test for the preferred server path
                //ex: \\preferredserver\shareinfo, where ppath is "".

                if (String.IsNullOrEmpty(Container.UNCDerivedPath))
                    return;

                // By now Process has read UncDerivedShare, which trimmed any trailing backslash
                // from the share.
                string fullPath = this.Container.UNCDerivedShare + "\\" + Container.UNCDerivedPath;
                // CreateDirectory also creates any missing parent folders along the path.
                this.DirectoryAlreadyExists = System.IO.Directory.Exists(fullPath);

                if (!this.DirectoryAlreadyExists)
                {
                    this.CreatedPath = this.Container.UNCDerivedShare;
                    foreach (string directory in Container.UNCDerivedPath.Split('\\'))
                    {
                        this.CreatedPath += "\\" + directory;
                        if (!System.IO.Directory.Exists(this.CreatedPath))
                            break;
                    }
                    System.IO.Directory.CreateDirectory(fullPath);
                }
            }
            catch (Exception e)
            {
                this.Message = e.Message.ToString().TrimEnd();
                this.SendStatus();
            }
        }

        private void RemoveTestDirectory()
        {
            try
            {
                if (String.IsNullOrEmpty(UncDerivedPath))
                    return;

                // Recursively deletes the folders this run created, and only those.
                if (!this.DirectoryAlreadyExists)
                    System.IO.Directory.Delete(this.CreatedPath, true);
            }
            catch (Exception e)
            {
                this.Message = e.Message.ToString().TrimEnd();
                this.SendStatus();
            }
        }

        private void WriteTestFile()
        {
            try
            {
                using (TextWriter writer = new StreamWriter(this.TestFile))
                {
                    // The line written is the current time, so the file is not empty after a
                    // successful write.
                    TextWriter.Synchronized(writer).WriteLine(DateTime.Now);

                    writer.Close();
                    writer.Dispose();
                }
            }
            catch (Exception e)
            {
                // Rethrows with only the trimmed message, dropping the original exception type and
                // stack.
                throw new Exception(e.Message.ToString().TrimEnd());
            }
        }

        private void ReadTestFile()
        {
            try
            {
                String testRecord;
                using (TextReader reader = new StreamReader(this.TestFile))
                {
                    testRecord = TextReader.Synchronized(reader).ReadLine();

                    reader.Close();
                    reader.Dispose();
                }

                // An empty first line counts as a read failure.
                if (String.IsNullOrEmpty(testRecord))
                    throw new Exception(Strings.TargetPathError_ReadFailureNoData);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString().TrimEnd());
            }
        }

        private void DeleteTestFile()
        {
            try
            {
                File.Delete(this.TestFile);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message.ToString().TrimEnd());
            }
        }

        public UNCPathProcessor(UNCWriteContainer container, object osync)
        {
            this.Container = container;
            this.SyncObject = osync;
        }

        private void SendStatus()
        {
            // Without a callback, or with a negative item index, status messages are dropped.
            if (this.Container.Callback == null || this.Container.ItemIndex < 0)
                return;
            this.Container.Callback.StatusMessage(this.Message, this.Container.ItemIndex);
        }

        /// <summary>
        /// Runs the UNC Test Based on the data supplied in the object container.
        /// </summary>
        public void Process()
        {
            try
            {
                // A testing message goes out before the connection attempt.
                this.Message = Strings.TargetPathStatusTesting;
                SendStatus();

                Data.UNCUtils.ConnectResult result;
                lock (this.SyncObject)
                {
                    result = Data.UNCUtils.Connect(UncDerivedShare, 
                        this.Container.ShareInfo.UNCUsername, this.Container.ShareInfo.UNCPassword);

                    // Success and an existing connection under the same username both run the
                    // tests. The other results only set a message naming the share.
                    switch (result)
                    {
                        case Data.UNCUtils.ConnectResult.Success:
                        case Data.UNCUtils.ConnectResult.AlreadyConnectedSameUsername:
                            this.RunTests();
                            break;
                        case Data.UNCUtils.ConnectResult.CoreServer:
                            this.Message = String.Format(Strings.MessageText_PathIsOnCore, UncDerivedShare);
                            break;
                        case Data.UNCUtils.ConnectResult.Failed:
                            this.Message = String.Format(Strings.MessageText_ConnectFailed, UncDerivedShare);
                            break;
                        case Data.UNCUtils.ConnectResult.NotUNCPath:
                            this.Message = String.Format(Strings.MessageText_NotUNCPath, UncDerivedShare);
                            break;
                    }

                    // Disconnects for every result, still inside the lock, before sending the
                    // final message.
                    Data.UNCUtils.Disconnect(UncDerivedShare);
                    this.SendStatus();
                }
            }
            catch (Exception e)
            {
                // Reached when connecting, disconnecting or the callback throws; the lock has been
                // released by then.
                this.Message = e.Message.ToString().TrimEnd();
                this.SendStatus();
            }
        }
    }
}
