/*
 * Runs Debian's nmap over a scan list and reads its XML report as it is written: each finished
 * host becomes an NmapResultNode (its address, MAC, name, port states and the OS that the
 * resolver makes of nmap's OS guesses) and nmap's task progress becomes progress events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.XPath;

namespace _DiscDll.Nmap
{
    public interface INmapOsclassResolver
    {
        NmapOsclass Coalesce(List<NmapOsclass> aList);
    }

    public delegate INmapOsclassResolver ResolverGetInstance();

    public class NmapProgressEventArgs : EventArgs
    {
        /// <summary>The host just finished, or empty.</summary>
        public string ipv4 = string.Empty;
        public int totalHosts;
        public int remainingHosts;
        public int percentComplete;
    }

    public class NmapResultNode
    {
        public enum DeviceClass { unknown, computer, printer, infrastructure }

        public string ipv4 = string.Empty;
        public string mac = string.Empty;
        public string hostname = string.Empty;
        public bool haveOpenTcpPort;
        public bool haveClosedTcpPort;
        /// <summary>nmap's best OS match, e.g. "Linux 5.0 - 5.2".</summary>
        public string runningOs = string.Empty;
        /// <summary>Vendor, family and generation of the resolved OS class, e.g. "Microsoft Windows XP".</summary>
        public string runningOsFamily = string.Empty;
        public DeviceClass deviceClass = DeviceClass.unknown;

        public static NmapResultNode FromXml(XPathNavigator host)
        {
            NmapResultNode node = new NmapResultNode();
            XPathNodeIterator addresses = host.Select("address");
            while (addresses.MoveNext())
            {
                string type = addresses.Current.GetAttribute("addrtype", "");
                if (type == "ipv4")
                    node.ipv4 = addresses.Current.GetAttribute("addr", "");
                else if (type == "mac")
                    node.mac = addresses.Current.GetAttribute("addr", "");
            }
            XPathNavigator name = host.SelectSingleNode("hostnames/hostname/@name");
            if (name != null)
                node.hostname = name.Value;
            node.haveOpenTcpPort = host.SelectSingleNode("ports/port[@protocol='tcp']/state[@state='open']") != null;
            node.haveClosedTcpPort = host.SelectSingleNode("ports/port[@protocol='tcp']/state[@state='closed'] | ports/extraports[@state='closed']") != null;
            XPathNavigator match = host.SelectSingleNode("os/osmatch/@name");
            if (match != null)
                node.runningOs = match.Value;

            List<NmapOsclass> classes = new List<NmapOsclass>();
            XPathNodeIterator osclasses = host.Select("os/osmatch/osclass | os/osclass");
            while (osclasses.MoveNext())
            {
                NmapOsclass osclass = NmapOsclass.getInstance(osclasses.Current);
                if (osclass != null)
                    classes.Add(osclass);
            }
            NmapOsclass resolved = NmapOsclassResolverFactory.getDefaultFactory().getInstance().Coalesce(classes);
            if (resolved != null)
            {
                List<string> parts = new List<string>();
                foreach (string part in new[] { resolved.vendor, resolved.osfamily, resolved.osgen })
                {
                    if (!string.IsNullOrEmpty(part) && part != "UNKNOWN" && !parts.Contains(part))
                        parts.Add(part);
                }
                node.runningOsFamily = string.Join(" ", parts.ToArray());
                node.deviceClass = ClassOf(resolved.type);
            }
            return node;
        }

        private static DeviceClass ClassOf(string type)
        {
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "general purpose":
                    return DeviceClass.computer;
                case "printer":
                case "print server":
                    return DeviceClass.printer;
                case "router":
                case "switch":
                case "broadband router":
                case "firewall":
                case "wap":
                case "bridge":
                case "hub":
                case "load balancer":
                    return DeviceClass.infrastructure;
                default:
                    return DeviceClass.unknown;
            }
        }
    }

    public class NmapRunner
    {
        public const string Arguments = "-O -F -T4 --stats-every 1s -oX - -iL -";

        private readonly NmapScanList _scanList;
        private Process _process;
        private bool _aborted;

        public event EventHandler<NmapProgressEventArgs> Progress;
        public event Action<NmapResultNode> HostScanned;

        public NmapRunner(NmapScanList scanList)
        {
            _scanList = scanList;
        }

        /// <summary>The nmap program on the PATH, or null.</summary>
        public static string FindExecutable()
        {
            foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
            {
                foreach (string name in new[] { "nmap", "nmap.exe" })
                {
                    string file = Path.Combine(dir, name);
                    if (dir.Length > 0 && File.Exists(file))
                        return file;
                }
            }
            return null;
        }

        /// <summary>Scans the whole list; false when nmap could not run or was aborted.</summary>
        public bool Run()
        {
            string nmap = FindExecutable();
            if (nmap == null || _scanList.GetCount() == 0)
                return false;
            ProcessStartInfo start = new ProcessStartInfo(nmap, Arguments);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            lock (this)
            {
                if (_aborted)
                    return false;
                _process = Process.Start(start);
            }
            _process.StandardError.ReadToEndAsync();
            _process.StandardInput.Write(_scanList.ToString());
            _process.StandardInput.Close();

            int total = _scanList.GetCount(), done = 0;
            StringBuilder hostXml = null;
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null)
            {
                if (line.StartsWith("<host ") || line.StartsWith("<host>"))
                    hostXml = new StringBuilder();
                if (hostXml != null)
                    hostXml.AppendLine(line);
                if (line.StartsWith("<taskprogress "))
                    Report(ProgressOf(line, total, done));
                if (line.StartsWith("</host>") && hostXml != null)
                {
                    NmapReader reader = new NmapReader();
                    if (reader.LoadXml("<nmaprun>" + hostXml + "</nmaprun>"))
                    {
                        NmapResultNode node = NmapResultNode.FromXml(reader.GetNext());
                        done++;
                        Action<NmapResultNode> scanned = HostScanned;
                        if (scanned != null)
                            scanned(node);
                        Report(new NmapProgressEventArgs { ipv4 = node.ipv4, totalHosts = total, remainingHosts = total - done });
                    }
                    hostXml = null;
                }
            }
            _process.WaitForExit();
            return !_aborted && _process.ExitCode == 0;
        }

        public void Abort()
        {
            lock (this)
            {
                _aborted = true;
                try
                {
                    if (_process != null && !_process.HasExited)
                        _process.Kill();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        private void Report(NmapProgressEventArgs args)
        {
            EventHandler<NmapProgressEventArgs> progress = Progress;
            if (progress != null)
                progress(this, args);
        }

        private static NmapProgressEventArgs ProgressOf(string line, int total, int done)
        {
            NmapProgressEventArgs args = new NmapProgressEventArgs { totalHosts = total, remainingHosts = total - done };
            int at = line.IndexOf("percent=\"", StringComparison.Ordinal);
            double percent;
            if (at >= 0 && double.TryParse(line.Substring(at + 9, line.IndexOf('"', at + 9) - at - 9), NumberStyles.Float, CultureInfo.InvariantCulture, out percent))
                args.percentComplete = (int)percent;
            return args;
        }
    }
}
