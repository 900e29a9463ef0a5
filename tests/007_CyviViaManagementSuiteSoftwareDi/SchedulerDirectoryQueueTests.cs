using System.IO;
using System.Threading;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Xunit;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class SchedulerDirectoryQueueTests
    {
        [Fact]
        public void AFileArrivingInTheWatchedFolderStartsTheHandlerWithItsParameters()
        {
            // The handler and the watched folder lie under the assembly's folder, as the scheduler's do.
            string relative = Tools.Unique("queue");
            string folder = Path.Combine(Path.GetDirectoryName(typeof(SchedulerDirectoryQueue).Assembly.Location), relative);
            Directory.CreateDirectory(Path.Combine(folder, "in"));
            string started = Path.Combine(folder, "started");
            File.WriteAllText(Path.Combine(folder, "handler.sh"), "#!/bin/sh\necho \"$@\" > '" + started + "'\n");
            Tools.Run(folder, "chmod", "+x handler.sh");
            string name = Tools.Unique("handler");
            SchedulerDirectoryQueue queue = new SchedulerDirectoryQueue();
            try
            {
                Assert.True(queue.SetQueueHandler(DB.ConnectionString, name, relative + "/handler.sh", "--from-queue", relative + "/in", "*.xml"));
                Assert.True(queue.InitializeQueue(DB.ConnectionString));
                queue.CheckQueue();
                File.WriteAllText(Path.Combine(folder, "in", "job.xml"), "<job/>");
                queue.CheckQueue();
                for (int i = 0; i < 100 && !File.Exists(started); i++)
                    Thread.Sleep(100);
                Assert.Equal("--from-queue\n", File.ReadAllText(started));

                File.Delete(started);
                queue.ShutdownQueue();
                queue.CheckQueue();
                Thread.Sleep(500);
                Assert.False(File.Exists(started));
            }
            finally
            {
                queue.RemoveQueueHandler(DB.ConnectionString, name);
                Directory.Delete(folder, true);
            }
        }
    }
}
