using System;
using System.Collections;
using System.IO;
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
    }
}
