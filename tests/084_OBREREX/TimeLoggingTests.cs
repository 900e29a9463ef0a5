using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace Tests.OBREREXPart
{
    public class TimeLoggingTests
    {
        [Fact]
        public void DisposingLogsTheBlocksElapsedTimeAtDebug()
        {
            MemoryTarget memory = new MemoryTarget { Layout = "${level}|${message}" };
            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, memory);
            Logger logger = new LogFactory(config).GetLogger("timing");

            // TimeLogging is internal to its assembly: made by name, as the IDisposable of a using block.
            Type timeLogging = Type.GetType("OBREREX.TimeLogging, OBREREX", true);
            using ((IDisposable)Activator.CreateInstance(timeLogging, "Load", logger))
                Thread.Sleep(30);

            Match line = Regex.Match(Assert.Single(memory.Logs), @"^Debug\|Load :: \(([0-9.]+) ms\)$");
            Assert.True(line.Success, memory.Logs[0]);
            Assert.InRange(double.Parse(line.Groups[1].Value, CultureInfo.InvariantCulture), 30, 5000);
        }
    }
}
