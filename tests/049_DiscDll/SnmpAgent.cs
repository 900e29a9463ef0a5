using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.DiscDllPart
{
    /// <summary>Debian's snmpd on 127.0.0.1:16161 for one test, answering a community of its own with the given system name.</summary>
    internal sealed class SnmpAgent : IDisposable
    {
        internal const int Port = 16161;
        internal const string Community = "disc049";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "disc049-snmpd-" + Guid.NewGuid().ToString("N"));
        private readonly Process _snmpd;

        internal SnmpAgent(string systemName)
        {
            Directory.CreateDirectory(_folder);
            string conf = Path.Combine(_folder, "snmpd.conf");
            File.WriteAllText(conf, string.Format("agentAddress udp:127.0.0.1:{0}\nrocommunity {1} 127.0.0.1\nsysName {2}\nsysServices 72\n", Port, Community, systemName));
            ProcessStartInfo start = new ProcessStartInfo("snmpd", string.Format("-f -C -c {0} -Lf {1} --persistentDir={2}", conf, Path.Combine(_folder, "log"), _folder));
            start.UseShellExecute = false;
            _snmpd = Process.Start(start);
            for (int i = 0; i < 50; i++)
            {
                if (Discovery.Run("snmpget", string.Format("-v2c -c {0} -t 0.2 -r 0 127.0.0.1:{1} 1.3.6.1.2.1.1.5.0", Community, Port), null, null) == 0)
                    return;
                Thread.Sleep(200);
            }
            Dispose();
            Assert.True(false, "snmpd did not answer");
        }

        public void Dispose()
        {
            try
            {
                if (!_snmpd.HasExited)
                {
                    _snmpd.Kill();
                    _snmpd.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
            }
            _snmpd.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
