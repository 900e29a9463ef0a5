using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport;
using Xunit;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class ReturnCodeTemplateTests
    {
        private static ReturnCodeMappingItem Mapping(string code, MACSTATUS status, string description)
        {
            return ReturnCodeMappingItem.GetInstance(new DBReturnCodeMapping { ReturnCode = code, MapToCode = (int)status, EnuDescription = description });
        }

        [Fact]
        public void ATemplateExportedAsXmlIsImportedWithoutItsDuplicateAndOverlappingCodes()
        {
            ReturnCodeTemplateItem template = ReturnCodeTemplateItem.GetInstance();
            template.Name = Tools.Unique("rct");
            template.Description = "Installer codes";
            template.Type = TYPES.MSI;
            template.ReturnCodeMappings = new List<ReturnCodeMappingItem>
            {
                Mapping("0", MACSTATUS.DONE, "Installed"), Mapping("3010", MACSTATUS.DONE, "Reboot needed"), Mapping("1600:1699", MACSTATUS.FAILED, "Installer error")
            };
            template.DefaultAction = MACSTATUS.Success;
            template.DefaultActionMessage = "Other codes succeed";
            template.Save();

            string file = Path.Combine(Path.GetTempPath(), template.Name + ".xml");
            ReturnCodeImportExport export = ReturnCodeImportExport.GetInstance();
            export.FileName = file;
            ReturnCodeTemplateItem stored = ReturnCodeTemplateItem.GetInstance(template.ID);
            export.RCTSerializer.Name = stored.Name;
            export.RCTSerializer.Description = stored.Description;
            export.RCTSerializer.Type = RCHelpers.PackageTypeToFilterType(stored.Type);
            export.RCTSerializer.DefaultAction = ((int)stored.DefaultAction).ToString();
            export.RCTSerializer.DefaultActionMessage = stored.DefaultActionMessage;
            foreach (ReturnCodeMappingItem mapping in stored.ReturnCodeMappings)
                export.RCTSerializer.AddReturnCode(ReturnCodeSerializer.GetInstance(RCHelpers.IsRangeSelection(mapping.ReturnCode) ? "" : mapping.ReturnCode,
                    RCHelpers.IsRangeSelection(mapping.ReturnCode) ? mapping.ReturnCode : "", mapping.Description, mapping.MapToCode.ToString()));
            export.RCTSerializer.AddReturnCode(ReturnCodeSerializer.GetInstance("3010", "", "Again", ((int)MACSTATUS.FAILED).ToString()));
            export.RCTSerializer.AddReturnCode(ReturnCodeSerializer.GetInstance("1650", "", "Inside the range", ((int)MACSTATUS.DONE).ToString()));
            export.Export();
            Assert.Contains("<ReturnCode Single=\"3010\" Range=\"\" Message=\"Reboot needed\" Type=\"2\" />", File.ReadAllText(file));
            stored.Delete();

            ReturnCodeImportExport import = ReturnCodeImportExport.GetInstance();
            import.FileName = file;
            import.Import();
            ReturnCodeTemplateItem imported = import.MapImportedTemplate();
            imported.Save();
            File.Delete(file);

            ReturnCodeTemplateItem reloaded = ReturnCodeTemplateItem.GetInstance(template.Name);
            Assert.NotEqual(template.ID, reloaded.ID);
            Assert.Equal(TYPES.MSI, reloaded.Type);
            Assert.Equal("Installer codes", reloaded.Description);
            Assert.Equal(new[] { "0=2 Installed", "3010=2 Reboot needed", "1600:1699=3 Installer error" },
                reloaded.ReturnCodeMappings.Select(m => m.ReturnCode + "=" + m.MapToCode + " " + m.Description));
            Assert.Equal(MACSTATUS.Success, reloaded.DefaultAction);
            Assert.Equal("Other codes succeed", reloaded.DefaultActionMessage);
            reloaded.Delete();
        }
    }
}
