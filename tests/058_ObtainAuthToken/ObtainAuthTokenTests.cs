using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GoogleClientLogin;
using Xunit;

namespace Tests.ObtainAuthTokenPart
{
    /// <summary>
    /// Runs ObtainAuthToken.exe under mono with its shipped config (sign-in address
    /// http://127.0.0.1:18058/accounts/ClientLogin) against the ClientLogin stand-in, and with
    /// MONO_REGISTRY_PATH pointing at a folder of its own.
    /// </summary>
    public class ObtainAuthTokenTests : IDisposable
    {
        private const string Email = "admin@example.com";
        private const string Password = "s3cret";
        private const int Failed = 255; // -1 as a Unix exit status
        private readonly ClientLoginServer server = new ClientLoginServer(18058, Email, Password);
        private readonly string registry = Path.Combine(Path.GetTempPath(), "obtainauthtoken-" + Guid.NewGuid().ToString("N"));

        public ObtainAuthTokenTests()
        {
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
            if (Directory.Exists(registry))
                Directory.Delete(registry, true);
            File.Delete(registry);
        }

        private int Run(out string output, params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ObtainAuthToken.exe");
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void StoresTheSignInTokenUnderTheHklmKey()
        {
            Assert.Equal(0, Run(out string output, Email, Password, @"HKEY_LOCAL_MACHINE\SOFTWARE\Tests\C2DM"));
            XElement values = XDocument.Load(Path.Combine(registry, "LocalMachine", "software", "tests", "c2dm", "values.xml")).Root;
            Assert.Equal(server.LastAuth, values.Elements("value").Single(v => (string)v.Attribute("name") == Email).Value);
            Assert.Equal(Email, values.Elements("value").Single(v => (string)v.Attribute("name") == "").Value);
        }

        [Fact]
        public void APathWithTheHiveLettersInALaterKeyKeepsAllItsKeys()
        {
            Assert.Equal(0, Run(out string output, Email, Password, @"SOFTWARE\Tests\HKLMTokens"));
            Assert.True(File.Exists(Path.Combine(registry, "LocalMachine", "software", "tests", "hklmtokens", "values.xml")));
        }

        [Fact]
        public void RefusedSignInStoresNothing()
        {
            Assert.Equal(Failed, Run(out string output, Email, "wrong", @"SOFTWARE\Tests\C2DM"));
            Assert.Contains("(403)", output);
            Assert.Contains("Error receiving auth token", output);
            Assert.False(Directory.Exists(registry));
        }

        [Fact]
        public void BadArgumentsStopBeforeSignIn()
        {
            Assert.Equal(Failed, Run(out string usage, Email, Password));
            Assert.Contains("usage", usage);
            Assert.Equal(Failed, Run(out string invalid, "admin.example.com", Password, @"SOFTWARE\Tests\C2DM"));
            Assert.Contains("failed our email validation test", invalid);
            Assert.Null(server.LastAuth);
        }

        [Fact]
        public void RegistryFailureAfterSignInIsReported()
        {
            File.WriteAllText(registry, "");
            Assert.Equal(Failed, Run(out string output, Email, Password, @"SOFTWARE\Tests\C2DM"));
            Assert.NotNull(server.LastAuth);
            Assert.Contains("Registry creation unsuccessfuly", output);
        }
    }
}
