using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Xml.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Xunit;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh, msitools and rpm.</summary>
    [Collection("SuiteDatabase")]
    public class PackageTests
    {
        [Fact]
        public void AnMsiPackageTakesItsProductCodeIsHashedAndDetectedByIt()
        {
            string folder = Tools.NewFolder();
            string productCode = "{" + Guid.NewGuid().ToString().ToUpper() + "}";
            string msi = Tools.BuildMsi(folder, productCode.Trim('{', '}'));
            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("msi");
            package.Description = "Probe app";
            package.Type = TYPES.MSI;
            package.PrimaryFile = msi;
            package.ConsoleUserIdn = Tools.NewOwner();
            package.Commit();
            Assert.Equal(productCode, package.Guid);

            package.Hash();
            string md5 = Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(msi)));
            Package stored = new Package(DB.ConnectionString, package.Id);
            Assert.Equal(md5, Assert.Single(stored.GetAllPackageFiles()).hash);
            Assert.True(stored.IsDetectable());
            Assert.Contains("<Guid>" + productCode + "</Guid>", stored.GetPackageVulnerabilityDefinition());

            ParseMsi parse = new ParseMsi();
            Assert.True(parse.ParseMsiInit(msi));
            while (parse.ParseMsiGetStatus() == ParseMsi.ParseMsiState.WORKING)
                Thread.Sleep(20);
            Assert.Equal(ParseMsi.ParseMsiState.COMPLETE, parse.ParseMsiGetStatus());
            Assert.Equal(new ArrayList { Path.Combine(folder, "data1.cab") }, parse.ParseMsiGetResults());
            Directory.Delete(folder, true);
        }
    
        [Fact]
        public void AnMsiThatCannotBeOpenedFailsToParse()
        {
            ParseMsi parse = new ParseMsi();
            Assert.True(parse.ParseMsiInit(Path.Combine(Path.GetTempPath(), Tools.Unique("missing") + ".msi")));
            while (parse.ParseMsiGetStatus() == ParseMsi.ParseMsiState.WORKING)
                Thread.Sleep(20);
            Assert.Equal(ParseMsi.ParseMsiState.FAILED, parse.ParseMsiGetStatus());
        }

        private static Package NewLinuxPackage(string url, int owner)
        {
            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("rpm");
            package.Description = "Probe tool";
            package.Type = TYPES.LINUX;
            package.PrimaryFile = url;
            package.ConsoleUserIdn = owner;
            package.Commit();
            return package;
        }

        [Fact]
        public void AnRpmPackageNeedsTheLibrariesNoDependencyProvidesIsHashedAndDetectedByItsFile()
        {
            string folder = Tools.NewFolder();
            string library = Tools.Unique("libprobe") + ".so.1";
            string tool = Tools.Unique("probetool"), lib = Tools.Unique("probelib");
            string toolRpm = Tools.BuildRpm(folder, tool, library, null);
            Tools.BuildRpm(folder, lib, null, library);
            string url;
            TcpListener server = Tools.Serve(folder, out url);
            try
            {
                int owner = Tools.NewOwner();
                Package provider = NewLinuxPackage(url + lib + "-1.0-1.noarch.rpm", owner);
                provider.ParseRPMPackage();
                Package package = NewLinuxPackage(url + tool + "-1.0-1.noarch.rpm", owner);
                Assert.Contains(library, package.CheckDependencies().ToArray());
                package.PackageDependencies = new List<int> { provider.Id };
                package.ResetPackageDependencies = true;
                package.Commit();
                Assert.DoesNotContain(library, new Package(DB.ConnectionString, package.Id).CheckDependencies().ToArray());

                package.Hash();
                string md5 = Convert.ToBase64String(MD5.Create().ComputeHash(File.ReadAllBytes(toolRpm)));
                Assert.Equal(md5, Assert.Single(new Package(DB.ConnectionString, package.Id).GetAllPackageFiles()).hash);

                Assert.False(package.IsDetectable());
                package.DetectableItems = new[] { PackageDetection.GetFileExistsCheck("/usr/bin/" + tool, false) };
                package.Commit();
                Package stored = new Package(DB.ConnectionString, package.Id);
                Assert.True(stored.IsDetectable());
                Assert.Contains("<Path>/usr/bin/" + tool + "</Path>", stored.GetPackageVulnerabilityDefinition());
            }
            finally
            {
                server.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ADetectionDefinitionKeepsAnAmpersandInThePackageNameAndFilePath()
        {
            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("R&D tools");
            package.Description = "Probe setup";
            package.Type = TYPES.GENERIC_EXE;
            package.PrimaryFile = typeof(PackageTests).Assembly.Location.Replace(".dll", ".exe");
            package.ConsoleUserIdn = Tools.NewOwner();
            package.DetectableItems = new[] { PackageDetection.GetFileExistsCheck("/opt/R&D/tool", false) };
            package.CommitNoValidate();

            XElement definition = XElement.Parse(new Package(DB.ConnectionString, package.Id).GetPackageVulnerabilityDefinition());
            Assert.Equal(package.Name, (string)definition.Attribute("Vul_ID"));
            Assert.Equal("/opt/R&D/tool", (string)definition.Descendants("Path").Single());
        }

        [Fact]
        public void RemovingTheLogOptionKeepsTheOptionsAndPropertiesAfterIt()
        {
            Assert.Equal("/i app.msi /qn INSTALLDIR=\"C:\\Probe App\"",
                MSIOptionsHelper.LogMatcher.RemoveMatchedOptions("/i app.msi /l*v \"C:\\logs\\app.log\" /qn INSTALLDIR=\"C:\\Probe App\""));
            Assert.Equal(new List<string> { "/qn", "/norestart" }, MSIOptionsHelper.OptionsMatcher.GetMatchedOptions("/qn /norestart"));
        }
    }
}
