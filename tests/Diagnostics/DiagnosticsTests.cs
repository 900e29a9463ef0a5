using System;
using System.IO;
using CyviVia.ManagementSuite.Diagnostics;
using Xunit;

namespace Tests.SharedDiagnostics
{
    public class DiagnosticsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "diag-" + Guid.NewGuid().ToString("N"));

        public DiagnosticsTests()
        {
            Environment.SetEnvironmentVariable("CYVIVIA_LOG_PATH", root);
        }

        public void Dispose()
        {
            RollingLog.LogPath = null;
            RollingLog.RollOverSize = 102400;
            Environment.SetEnvironmentVariable("CYVIVIA_LOG_PATH", null);
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }

        private string LogFile(string name)
        {
            return Path.Combine(root, "log", name);
        }

        [Fact]
        public void LogLineLandsInTheFileNamedByLogPathUnderTheLogFolder()
        {
            RollingLog.LogPath = @"C:\Program Files\CyviVia\ManagementSuite\log\core.secure.log";
            RollingLog.Log("GetScanType Enter {0}", 42);
            RollingLog.Log("raw {not a placeholder}");
            string text = File.ReadAllText(LogFile("core.secure.log"));
            Assert.Contains("GetScanType Enter 42", text);
            Assert.Contains("raw {not a placeholder}", text);
        }

        [Fact]
        public void ForwardedLinesAreFiledUnderTheRealCallersAssembly()
        {
            CallingAssembly.Assembly = typeof(Uri).Assembly;
            RollingLog.Log("from a forwarder");
            Mobile.Diagnostics.RollingLog.Log("mobile {0}", 1);
            Assert.Contains("from a forwarder", File.ReadAllText(LogFile("System.log")));
            Assert.Contains("mobile 1", File.ReadAllText(LogFile(GetType().Assembly.GetName().Name + ".log")));
        }

        [Fact]
        public void FullLogRollsOverToOldFile()
        {
            RollingLog.LogPath = "roll.log";
            RollingLog.RollOverSize = 100;
            for (int i = 0; i < 5; i++)
                RollingLog.Log("line number {0} with some padding text", i);
            string current = File.ReadAllText(LogFile("roll.log"));
            string old = File.ReadAllText(LogFile("roll.log.old"));
            Assert.Contains("line number 4", current);
            Assert.Contains("line number 2", old);
            Assert.DoesNotContain("line number 0", old + current);
        }

        [Fact]
        public void NamedLoggersWriteLevelMessageAndException()
        {
            string folder = Path.Combine(root, "custom");
            LogForNet.GetLogger("DataServices", folder).Info("ExecuteDataTable", new InvalidOperationException("boom"));
            LogForNet.GetLogger("Service").FatalFormat("Failed to start the service : {0}", "x");
            Mobile.Diagnostics.LogForNet.GetLogger("Exchange2010").WarnFormat("device {0}", 7);
            string text = File.ReadAllText(Path.Combine(folder, "DataServices.log"));
            Assert.Contains("INFO DataServices - ExecuteDataTable", text);
            Assert.Contains("System.InvalidOperationException: boom", text);
            Assert.Contains("FATAL Service - Failed to start the service : x", File.ReadAllText(LogFile("Service.log")));
            Assert.Contains("WARN Exchange2010 - device 7", File.ReadAllText(LogFile("Exchange2010.log")));
        }

        [Fact]
        public void LogPathIsTheOverrideElseTheSetupPath()
        {
            Assert.Equal(root, Utility.GetLogPath());
            Environment.SetEnvironmentVariable("CYVIVIA_LOG_PATH", null);
            Assert.Equal(Utility.SetupPath, Utility.GetLogPath());
            Assert.Equal(Path.GetDirectoryName(typeof(RollingLog).Assembly.Location), Utility.GetAssemblyPath(typeof(RollingLog).Assembly));
        }
    }
}
