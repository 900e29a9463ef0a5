using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.SWD.Package.Business;
using CyviVia.SWD.Package.Data;
using Xunit;

namespace Tests.SWDPackageBusiness
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class PackageSummariesTests
    {
        static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        static int NewUser()
        {
            return DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\sum") });
        }

        static EPackage NewPackage(int owner, string name, TYPES type, params EPackage[] dependencies)
        {
            EPackage package = new EPackage { Name = name, OwnerID = owner, Type = (int)type, PrimaryFile = "/srv/packages/" + Unique("file") };
            package.DependentPackages = dependencies.ToList();
            package.SaveToDB();
            return package;
        }

        [Fact]
        public void AUsersSummariesHoldTheirPackagesOfTheTypesAskedForInNameOrder()
        {
            int owner = NewUser();
            EPackage runtime = NewPackage(owner, Unique("b-runtime"), TYPES.MSI);
            EPackage app = NewPackage(owner, Unique("a-app"), TYPES.MSI, runtime);
            EPackage script = NewPackage(owner, Unique("c-script"), TYPES.POWERSHELL);

            PackageSummary[] msi = PackageSummaries.GetSummaries(DB.ConnectionString, new List<TYPES> { TYPES.MSI }, VIEW_FILTERS.VIEW_MY_PACKAGES, owner, 0, true);
            Assert.Equal(new[] { app.Name, runtime.Name }, msi.Select(s => s.Name));
            Assert.Equal(TYPES.MSI, msi[0].Type);
            Assert.Equal(app.ID, msi[0].Id);

            PackageSummary[] all = PackageSummaries.GetSummaries(DB.ConnectionString, new List<TYPES> { TYPES.NEIGHBORHOOD_TYPES }, VIEW_FILTERS.VIEW_MY_PACKAGES, owner, 0, false);
            Assert.Equal(new[] { runtime.Name, script.Name }, all.Select(s => s.Name));
        }

        [Fact]
        public void MyAndPublicSummariesAddThePublicPackages()
        {
            int owner = NewUser();
            EPackage own = NewPackage(owner, Unique("own"), TYPES.MSI);
            EPackage shared = NewPackage(1, Unique("public"), TYPES.MSI);
            EPackage foreign = NewPackage(NewUser(), Unique("foreign"), TYPES.MSI);

            int[] ids = PackageSummaries.GetSummaries(DB.ConnectionString, new List<TYPES> { TYPES.MSI }, VIEW_FILTERS.VIEW_MY_PACKAGES_AND_PUBLIC_PACKAGES, owner, 0, true).Select(s => s.Id).ToArray();
            Assert.Contains(own.ID, ids);
            Assert.Contains(shared.ID, ids);
            Assert.DoesNotContain(foreign.ID, ids);
        }

        [Fact]
        public void AnotherUsersAvailableSummariesAddTheirTeamsPackages()
        {
            int user = NewUser(), team = NewUser();
            DB.db.ExecuteInsertP("ConsoleUserGroup", new[] { "User_Idn", "Group_Idn" }, new object[] { user, team });
            EPackage own = NewPackage(user, Unique("own"), TYPES.BATCH_FILE);
            EPackage shared = NewPackage(team, Unique("shared"), TYPES.LINUX);
            EPackage foreign = NewPackage(NewUser(), Unique("foreign"), TYPES.MSI);

            int[] ids = PackageSummaries.GetAvailableSummaries(DB.ConnectionString, user, false).Select(s => s.Id).ToArray();
            Assert.Contains(own.ID, ids);
            Assert.Contains(shared.ID, ids);
            Assert.DoesNotContain(foreign.ID, ids);
            Assert.Contains(foreign.ID, PackageSummaries.GetAvailableSummaries(DB.ConnectionString, user, true).Select(s => s.Id));
        }
    }
}
