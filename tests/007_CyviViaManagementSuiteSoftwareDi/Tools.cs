using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CyviVia.ManagementSuite.Data;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Test data made with Debian's tools (msitools' wixl, rpm's rpmbuild) and rows of the tests' own.</summary>
    internal static class Tools
    {
        internal static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        internal static int NewOwner()
        {
            return DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\swd") });
        }

        internal static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Unique("swd"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static void Run(string folder, string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments) { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(file + " " + arguments + ": " + output);
            }
        }

        /// <summary>An MSI with one file, its product code given, its files in an external cabinet data1.cab.</summary>
        internal static string BuildMsi(string folder, string productCode)
        {
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "probe");
            File.WriteAllText(Path.Combine(folder, "app.wxs"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Wix xmlns=\"http://schemas.microsoft.com/wix/2006/wi\">" +
                "<Product Id=\"" + productCode + "\" Name=\"Probe App\" Language=\"1033\" Version=\"1.2.3\" Manufacturer=\"Probe\" UpgradeCode=\"87654321-4321-4321-4321-210987654321\">" +
                "<Package InstallerVersion=\"200\" Compressed=\"yes\" /><Media Id=\"1\" Cabinet=\"data1.cab\" EmbedCab=\"no\" />" +
                "<Directory Id=\"TARGETDIR\" Name=\"SourceDir\"><Directory Id=\"ProgramFilesFolder\"><Directory Id=\"INSTALLDIR\" Name=\"ProbeApp\">" +
                "<Component Id=\"C1\" Guid=\"11111111-2222-3333-4444-555555555555\"><File Id=\"F1\" Name=\"readme.txt\" Source=\"readme.txt\" KeyPath=\"yes\" /></Component>" +
                "</Directory></Directory></Directory><Feature Id=\"Main\" Level=\"1\"><ComponentRef Id=\"C1\" /></Feature></Product></Wix>");
            Run(folder, "wixl", "-o app.msi app.wxs");
            return Path.Combine(folder, "app.msi");
        }
    
        /// <summary>An RPM (noarch) with one file, requiring and providing the names given (rpmbuild).</summary>
        internal static string BuildRpm(string folder, string name, string requires, string provides)
        {
            string spec = "Name: " + name + "\nVersion: 1.0\nRelease: 1\nSummary: probe\nLicense: MIT\nBuildArch: noarch\nAutoReqProv: no\n" +
                (requires == null ? "" : "Requires: " + requires + "\n") + (provides == null ? "" : "Provides: " + provides + "\n") +
                "%description\nprobe\n%install\nmkdir -p %{buildroot}/usr/bin\necho " + name + " > %{buildroot}/usr/bin/" + name + "\n%files\n/usr/bin/" + name + "\n";
            File.WriteAllText(Path.Combine(folder, name + ".spec"), spec);
            Run(folder, "rpmbuild", "-bb --define \"_topdir " + Path.Combine(folder, "rpmbuild") + "\" " + name + ".spec");
            string rpm = Path.Combine(folder, name + "-1.0-1.noarch.rpm");
            File.Move(Path.Combine(folder, "rpmbuild", "RPMS", "noarch", name + "-1.0-1.noarch.rpm"), rpm);
            return rpm;
        }

        /// <summary>
        /// Serves the files of a folder over HTTP (GET and HEAD) on 127.0.0.1 from a plain TcpListener, one
        /// connection at a time, until the listener is stopped.
        /// </summary>
        internal static TcpListener Serve(string folder, out string url)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            new Thread(() =>
            {
                try
                {
                    while (true)
                        using (TcpClient client = listener.AcceptTcpClient())
                        {
                            NetworkStream stream = client.GetStream();
                            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                            string[] request = (reader.ReadLine() ?? "GET / HTTP/1.0").Split(' ');
                            for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
                            string path = Path.Combine(folder, Uri.UnescapeDataString(request[1].TrimStart('/')));
                            byte[] body = File.Exists(path) ? File.ReadAllBytes(path) : null;
                            byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") +
                                "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n");
                            stream.Write(head, 0, head.Length);
                            if (body != null && request[0] != "HEAD")
                                stream.Write(body, 0, body.Length);
                        }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
            return listener;
        }
    }
}
