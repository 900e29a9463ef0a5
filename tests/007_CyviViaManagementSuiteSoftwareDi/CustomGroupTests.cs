using System.Collections;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using Xunit;
using CustomGroup = CyviVia.ManagementSuite.SoftwareDistribution.Business.CustomGroup;

namespace Tests.SoftwareDistributionBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class CustomGroupTests
    {
        private const int PackageGroup = 10;

        [Fact]
        public void APackageFolderPathIsMadeOnceKeepsItsNamesUniqueAndIsCopiedWithItsPackages()
        {
            int owner = Tools.NewOwner();
            int net = CustomGroup.AddCustomGroupData(DB.ConnectionString, @"root\Tools\Net", PackageGroup, owner, "My packages");
            int web = CustomGroup.AddCustomGroupData(DB.ConnectionString, @"root\Tools\Web", PackageGroup, owner, "My packages");
            int tools;
            CustomGroup.GetCustomGroupParent(DB.ConnectionString, net, out tools);
            int webParent;
            CustomGroup.GetCustomGroupParent(DB.ConnectionString, web, out webParent);
            Assert.Equal(tools, webParent);
            Assert.Equal("My packages\u0005Tools\u0005Net", CustomGroup.GetGroupHierarchy(DB.ConnectionString, owner, net));
            Assert.Equal(web, CustomGroup.GetGroupIdnFromNames(DB.ConnectionString, "My packages\u0005Tools\u0005Web", owner, PackageGroup, 0));
            Assert.Throws<CustomGroupDuplicateException>(() => CustomGroup.RenameGroup(DB.ConnectionString, web, "Net"));
            Assert.False(CustomGroup.CanPackageGroupMove(DB.ConnectionString, tools, net, owner, false));

            Package package = new Package(DB.ConnectionString);
            package.Name = Tools.Unique("grouped");
            package.Description = "In a folder";
            package.Type = TYPES.GENERIC_EXE;
            string folder = Tools.NewFolder();
            package.PrimaryFile = System.IO.Path.Combine(folder, "setup.exe");
            System.IO.File.WriteAllText(package.PrimaryFile, "MZ");
            package.ConsoleUserIdn = owner;
            package.CommitNoValidate();
            package.AddToGroup(net);

            CustomGroup.CopyPackageGroup(DB.ConnectionString, net, web);
            ArrayList copies = CustomGroup.GetCustomGroups(DB.ConnectionString, web, owner, PackageGroup);
            int copy = Assert.IsType<int>(Assert.Single(copies));
            Assert.Equal("My packages\u0005Tools\u0005Web\u0005Net", CustomGroup.GetGroupHierarchy(DB.ConnectionString, owner, copy));
            PackageTypes packages = new PackageTypes(DB.ConnectionString, TYPES.ALL) { ConsoleUserIdn = owner, Filter = VIEW_FILTERS.All, CustomGroupIdn = copy };
            Assert.Equal(1, packages.GetPackageCount());
            Package cloned = packages.GetPackageTurbo(0);
            Assert.NotEqual(package.Id, cloned.Id);
            Assert.Equal(package.PrimaryFile, cloned.PrimaryFile);
            System.IO.Directory.Delete(folder, true);
        }
    }
}
