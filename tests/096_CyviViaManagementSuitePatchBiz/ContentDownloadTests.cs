using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Xml.XPath;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.PatchBiz;
using CyviVia.ManagementSuite.PatchBiz.XML;
using Xunit;

namespace Tests.PatchBiz
{
    /// <summary>Needs the database of db/start-database.sh; the content source is a local folder.</summary>
    [Collection("SuiteDatabase")]
    public class ContentDownloadTests
    {
        [Fact]
        public void TheDefinitionsOfALocalSourceInAnEnabledLanguageAreSaved()
        {
            string id = "D096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string source = Path.Combine(Path.GetTempPath(), id) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(source);
            File.WriteAllText(source + "index.xml", "<VulnerabilityTOC><Entries><E>V_INTL_" + id + ".xml</E><E>V_DEU_" + id + ".xml</E></Entries></VulnerabilityTOC>");
            File.WriteAllText(source + "V_INTL_" + id + ".xml", "<Vulnerability Lang=\"INTL\" Vul_ID=\"" + id + "\" T=\"0\" Severity=\"2\"><Title>Downloaded</Title></Vulnerability>");
            File.WriteAllText(source + "V_DEU_" + id + ".xml", "<Vulnerability Lang=\"DEU\" Vul_ID=\"" + id + "\" T=\"0\" Severity=\"2\"><Title>German</Title></Vulnerability>");
            ArrayList saved = new ArrayList();
            VulnerabilityLoader loader = new VulnerabilityLoader("Local source") { AutoInclude = true };

            Assert.True(loader.Load(source, new ArrayList { new PatchLanguage { Prefix = "ENU", Enabled = true } }, saved), loader.Message);

            Assert.Single(saved);
            Vulnerability v = Vulnerability.Find(id, "INTL");
            Assert.Equal(Vulnerability.Statuses.Enabled, v.Status);
            Assert.Equal("Downloaded", v.Title);
            Assert.Null(Vulnerability.Find(id, "DEU"));
            Directory.Delete(source, true);
        }

        [Fact]
        public void APatchOfASavedDefinitionIsLinkedToItsProductUntilTheDefinitionIsRemoved()
        {
            string id = "P096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string source = Path.Combine(Path.GetTempPath(), id) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(source);
            File.WriteAllText(source + "index.xml", "<VulnerabilityTOC><Entries><E>V_INTL_" + id + ".xml</E></Entries></VulnerabilityTOC>");
            File.WriteAllText(source + "V_INTL_" + id + ".xml", "<Vulnerability Lang=\"INTL\" Vul_ID=\"" + id + "\" T=\"0\" Severity=\"2\"><Title>With product</Title>" +
                "<Patches><Patch UniqueFilename=\"" + id + ".exe\"><Products><ID>" + id + "</ID></Products></Patch></Patches></Vulnerability>");
            PatchProduct product = new PatchProduct(id, "Product " + id, "Vendor096", "1.0");
            Assert.True(product.Save());

            Assert.True(new VulnerabilityLoader("Local source").Load(source, new ArrayList(), new ArrayList()));

            PatchProduct linked = (PatchProduct)Assert.Single(Patch.Find(id, id + ".exe", "INTL").GetAssociatedProducts());
            Assert.Equal(new object[] { id, "Vendor096" }, new object[] { linked.Prod_ID, linked.Vendor });
            Assert.True(Vulnerability.Find(id, "INTL").RemoveFromDB());
            Assert.Equal(0, DB.db.ExecuteScalarP("SELECT COUNT(*) FROM PatchToPatchProduct WHERE PatchProduct_Idn = ?", product.ID));
            Directory.Delete(source, true);
        }

        [Fact]
        public void ACopyOfASavedProductHoldsEachDetectionOnce()
        {
            string id = "K096-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PatchProduct product = new PatchProduct(id, "Product " + id, "Vendor096", "1.0");
            product.DetectedByFileXMLs.Add(new PatchProductFileXML { filename = "app096.exe", minVersion = "1.0", maxVersion = "2.0" });
            Assert.True(product.Save());

            PatchProduct copy = (PatchProduct)PatchProduct.Find(id).Clone();

            Assert.Equal("app096.exe", ((PatchProductFileXML)Assert.Single(copy.DetectedByFileXMLs)).filename);
        }

        [Fact]
        public void ASpywareListOrderedOldestCoreFirstNamesTheFilesOfItsNewestCore()
        {
            string list = "<CEAPI><Definitions>" +
                "<File CoreVersion=\"1\" UpdateVersion=\"0\" URI=\"core.1.0.aawdef\"/><File CoreVersion=\"1\" UpdateVersion=\"1\" URI=\"core.1.1.aawdef\"/>" +
                "<File CoreVersion=\"2\" UpdateVersion=\"0\" URI=\"core.2.0.aawdef\"/><File CoreVersion=\"2\" UpdateVersion=\"1\" URI=\"core.2.1.aawdef\"/>" +
                "</Definitions></CEAPI>";
            object version = typeof(CeapiAESpywareImporter).GetMethod("ParseVersion", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new CeapiAESpywareImporter(false, "", "Spyware"), new object[] { new XPathDocument(new StringReader(list)) });

            Assert.Equal("2001", version.ToString());
            Assert.Equal(new[] { "core.2.0.aawdef", "core.2.1.aawdef" }, ((ArrayList)version.GetType().GetProperty("FileNames").GetValue(version)).Cast<string>());
        }

        [Fact]
        public void ANewPatchThatAddsAPlatformAndChangesItsProductIsAScanDifference()
        {
            PatchXML stored = new PatchXML { AssociatedPlatforms = new ArrayList { "winxp" }, AssociatedProducts = new ArrayList { "P096-a" } };
            PatchXML downloaded = new PatchXML { AssociatedPlatforms = new ArrayList { "winxp", "win7" }, AssociatedProducts = new ArrayList { "P096-b" } };

            Assert.Equal(Difference.ScanDifference, downloaded.Compare(stored));
        }

        [Fact]
        public void APatchSourcePasswordWithAccentsIsReadBackUnchanged()
        {
            StringWriter writer = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(PatchSources)).Serialize(writer, new PatchSources { Username = "patcher", Password = "Kennwört€" });

            Assert.Equal("Kennwört€", PatchSources.DeserializeFromString(writer.ToString()).Password);
        }

        [Fact]
        public void OnlyADefinitionWhosePatchesAllRunSilentlyNeedsNoUserIntervention()
        {
            Assert.Equal(PatchResources.GetString("ColumnValue.No"), Vulnerability.GetRequiresUserInterventionAsString(CanRunSilentEnum.AllPatchesAreSilent));
            Assert.Equal(PatchResources.GetString("ColumnValue.Yes"), Vulnerability.GetRequiresUserInterventionAsString(CanRunSilentEnum.SomePatchesAreSilent));
            Assert.Equal(PatchResources.GetString("ColumnValue.No"), new Patch { CanRunSilent = CanRunSilentEnum.CRSYes }.RequiresUserInterventionAsString);
        }

        [Fact]
        public void ASourceThatCannotBeOpenedLeavesNoFileInThePatchFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "C096-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            PatchSources.Sources = new PatchSources { PatchDir = Path.Combine(folder, "patch") };
            StreamHelper.ShouldCopy = true;
            try
            {
                Assert.False(StreamHelper.CopyFile(Path.Combine(folder, "site", "missing.xml")));
                Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
            }
            finally
            {
                StreamHelper.ShouldCopy = false;
                PatchSources.Sources = null;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void DeletingAFileOfAFolderNotYetMadeSucceeds()
        {
            Assert.True(StreamHelper.DeleteFile(Path.Combine(Path.GetTempPath(), "N096-" + Guid.NewGuid().ToString("N"), "fix.exe")));
        }

        [Fact]
        public void SynchronizingRemovesADestinationSubfolderThatTheSourceNoLongerHas()
        {
            string folder = Path.Combine(Path.GetTempPath(), "S096-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "src"));
            Directory.CreateDirectory(Path.Combine(folder, "dest", "old"));
            File.WriteAllText(Path.Combine(folder, "src", "av.key"), "key");
            File.WriteAllText(Path.Combine(folder, "dest", "old", "stale.avc"), "stale");
            try
            {
                Assert.True(new UpdatesList().SynchronizeFolders(Path.Combine(folder, "src"), Path.Combine(folder, "dest")));
                Assert.False(Directory.Exists(Path.Combine(folder, "dest", "old")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AnFtpPatchIsFetchedThroughTheSquidProxyOfTheSettings()
        {
            TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);
            proxy.Start();
            string requested = null;
            var served = System.Threading.Tasks.Task.Run(() =>
            {
                using (TcpClient client = proxy.AcceptTcpClient())
                {
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    requested = reader.ReadLine();
                    for (string line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine()) { }
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\npatch through the proxy");
                    client.GetStream().Write(answer, 0, answer.Length);
                }
            });
            string folder = Path.Combine(Path.GetTempPath(), "F096-" + Guid.NewGuid().ToString("N"));
            PatchSources.Sources = new PatchSources { UseProxyServer = true, HttpSquidProxy = true, ProxyServerAddress = "127.0.0.1",
                ProxyServerPort = ((IPEndPoint)proxy.LocalEndpoint).Port.ToString() };
            try
            {
                Assert.True(new Downloader().DownloadFile("ftp://ftp.example.test/patches/fix.exe", folder, "fix.exe", "fix.exe"));
                Assert.True(served.Wait(10000));
                Assert.Equal("GET ftp://ftp.example.test/patches/fix.exe HTTP/1.0", requested);
                Assert.Equal("patch through the proxy", File.ReadAllText(Path.Combine(folder, "fix.exe")));
            }
            finally
            {
                PatchSources.Sources = null;
                proxy.Stop();
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
