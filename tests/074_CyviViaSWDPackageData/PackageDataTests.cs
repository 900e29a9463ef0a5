using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CyviVia.ManagementSuite.Data;
using CyviVia.SWD.Package.Data;
using Xunit;
using PackageTable = CyviVia.SWD.Package.Data.Package;

namespace Tests.SWDPackageData
{
    /// <summary>Needs the database of db/start-database.sh.</summary>
    [Collection("SuiteDatabase")]
    public class PackageDataTests
    {
        internal static string Unique(string prefix) { return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8); }

        /// <summary>A console user of the test's own, for the packages it owns.</summary>
        internal static int NewOwner()
        {
            return DB.db.ExecuteInsertP("ConsoleUser", new[] { "UserName" }, new object[] { Unique(@"SUITE\pkg") });
        }

        internal static EPackage NewPackage(int owner, string name, string primaryFile)
        {
            return new EPackage { Name = name, OwnerID = owner, Type = 1, PrimaryFile = primaryFile, CommandLine = "/q" };
        }

        [Fact]
        public void APackageKeepsItsFilesDetectionAndDependenciesAndTravelsAsXml()
        {
            int owner = NewOwner();
            string share = @"\\" + DB.db.CoreName + @"\packages\";
            EPackage runtime = NewPackage(owner, Unique("runtime"), share + Unique("runtime") + ".msi");
            runtime.SaveToDB();
            EPackage app = NewPackage(owner, Unique("app"), share + Unique("app") + ".msi");
            app.Hash = "AB12";
            app.FileSize = 4096;
            app._additionalFilesCollection.AdditionalFiles = new[] { share + "setup.ini", share + "data.cab" };
            app.PrereqPackageFileString = share + "setup.ini";
            app.PrereqCommandLine = "-check";
            app.DetectableItems = new[] { new Hashtable { { "File", "app.exe" }, { "Version", "2.0" } }, new Hashtable { { "Registry", @"HKLM\Software\App" } } };
            app.DependentPackages = new List<EPackage> { runtime };
            app.SaveToDB();

            EPackage loaded = (EPackage)Exportable.LoadFromDB(typeof(EPackage), app.ID);
            Assert.Equal(app.PrimaryFile, loaded.PrimaryFile);
            Assert.Equal("AB12", loaded.Hash);
            Assert.Equal(4096, loaded.FileSize);
            Assert.Equal(new[] { share + "data.cab", share + "setup.ini" }, loaded._additionalFilesCollection.AdditionalFiles.OrderBy(f => f));
            Assert.Equal("-check", loaded.PrereqCommandLine);
            Assert.Equal(share + "setup.ini", loaded.PrereqPackageFileString);
            Assert.Equal("2.0", loaded.DetectableItems[0]["Version"]);
            Assert.Equal(@"HKLM\Software\App", loaded.DetectableItems[1]["Registry"]);
            Assert.Equal(runtime.ID, Assert.Single(loaded.DependentPackages).ID);
            Assert.Equal(new[] { app.Name }, new PackageTable(DB.ConnectionString).GetDependencies(runtime.ID));
            Assert.Equal("FromGuid_" + app.Guid, loaded.LegacyApmGuid);
            Assert.Equal(app.ID, PackageTable.FindPackageByLegacyApmGuid(DB.ConnectionString, loaded.LegacyApmGuid));

            string xml = System.Text.Encoding.UTF8.GetString(loaded.ExportToByteArray());
            Assert.Contains(@"\\%corename%\packages\", xml);
            EPackage imported = (EPackage)Exportable.ImportFromByteArray(System.Text.Encoding.UTF8.GetBytes(xml), typeof(EPackage));
            Assert.Equal(app.PrimaryFile, imported.PrimaryFile);
            Assert.Contains(share + "data.cab", imported._additionalFilesCollection.AdditionalFiles);
            Assert.Equal("app.exe", imported.DetectableItems[0]["File"]);
            Assert.Equal(runtime.Guid, Assert.Single(imported.DependentPackages).Guid);

            Assert.Throws<EPackage.TaskReferencesMe>(() =>
            {
                DB.db.ExecuteInsertP("LD_TASK", new[] { "TASK_NAME", "PACKAGE_IDN" }, new object[] { Unique("task"), runtime.ID });
                runtime.DeleteFromDB();
            });
            app.DeleteFromDB();
            Assert.Empty(new DetectableItems(DB.ConnectionString, app.ID).GetHashTables());
            Assert.Null(new PackageTable(DB.ConnectionString).GetDependencies(runtime.ID));
        }

        [Fact]
        public void AnExportedPackageSavedAgainKeepsItsPathsAndHashRow()
        {
            string share = @"\\" + DB.db.CoreName + @"\packages\";
            EPackage package = NewPackage(NewOwner(), Unique("export"), share + Unique("export") + ".msi");
            package._additionalFilesCollection.AdditionalFiles = new[] { share + "setup.ini" };
            package.SaveToDB();
            EPackage loaded = (EPackage)Exportable.LoadFromDB(typeof(EPackage), package.ID);

            loaded.ExportToByteArray();
            loaded.SaveToDB();

            EPackage saved = (EPackage)Exportable.LoadFromDB(typeof(EPackage), package.ID);
            Assert.Equal(package.PrimaryFile, saved.PrimaryFile);
            Assert.Equal(package.Package_Files_Hash_Idn, saved.Package_Files_Hash_Idn);
            Assert.Equal(new[] { share + "setup.ini" }, saved._additionalFilesCollection.AdditionalFiles);
            package.DeleteFromDB();
        }

        [Fact]
        public void DetectionItemsStayAsTheyWereWhenANewItemIsRefused()
        {
            EPackage package = NewPackage(NewOwner(), Unique("detect"), "/srv/packages/" + Unique("detect") + ".msi");
            package.DetectableItems = new[] { new Hashtable { { "File", "app.exe" } } };
            package.SaveToDB();
            DetectableItems items = new DetectableItems(DB.ConnectionString, package.ID);

            Assert.Throws<HashtableEmptyException>(() => items.Set(new[] { new Hashtable { { "File", "new.exe" } }, new Hashtable() }));

            Assert.Equal("app.exe", Assert.Single(items.GetHashTables())["File"]);
            package.DeleteFromDB();
        }

        [Fact]
        public void APackageSavedAgainKeepsItsConflictsAndReturnCodeTemplate()
        {
            int owner = NewOwner();
            EPackage other = NewPackage(owner, Unique("other"), "/srv/packages/" + Unique("other") + ".msi");
            other.SaveToDB();
            EPackage package = NewPackage(owner, Unique("main"), "/srv/packages/" + Unique("main") + ".msi");
            package.ReturnCodeTemplate = new EReturnCodeTemplate { Type = 1, EnuName = Unique("codes") };
            package.SaveToDB();
            int conflict = (int)PackageRelationships.Relationships.Conflict;
            PackageRelationships relations = new PackageRelationships(DB.ConnectionString);
            relations.Commit(package.ID, new List<int> { other.ID }, conflict);

            ((EPackage)Exportable.LoadFromDB(typeof(EPackage), package.ID)).SaveToDB();

            Assert.Equal(new[] { other.ID }, relations.LoadPackageRelationshipTargetPackageIdns(package.ID, conflict));
            Assert.Equal(package.ReturnCodeTemplate.ID, ((EPackage)Exportable.LoadFromDB(typeof(EPackage), package.ID)).ReturnCodeTemplate_Idn);
        }

        [Fact]
        public void FilesWithoutAHashAreListedUntilTheirHashIsStored()
        {
            int owner = NewOwner();
            EPackage package = NewPackage(owner, Unique("unhashed"), "/srv/packages/" + Unique("tool") + ".rpm");
            package._additionalFilesCollection.AdditionalFiles = new[] { "/srv/packages/tool.conf" };
            package.SaveToDB();
            Assert.Contains(package.ID, PackageTable.GetUnhashedPackageIds(DB.ConnectionString));

            PackageTable table = new PackageTable(DB.ConnectionString);
            PackageFilesHashData[] paths = table.GetPackagePaths(package.ID);
            Assert.Equal(new[] { package.PrimaryFile, "/srv/packages/tool.conf" }, paths.Select(p => p.FullPath));
            for (int i = 0; i < paths.Length; i++)
            {
                paths[i].Hash = "H" + i;
                paths[i].FileSize = 10 + i;
            }
            table.UpdateFileHashes(paths);

            Assert.DoesNotContain(package.ID, PackageTable.GetUnhashedPackageIds(DB.ConnectionString));
            EPackage loaded = (EPackage)Exportable.LoadFromDB(typeof(EPackage), package.ID);
            Assert.Equal("H0", loaded.Hash);
            Assert.Equal(10, loaded.FileSize);
            Assert.Equal(PackageFilesHash.Commit(package.PrimaryFile.ToUpper(), "H0", 10, DB.db), loaded.Package_Files_Hash_Idn);
            package.DeleteFromDB();
        }

        [Fact]
        public void AnRpmsLibrariesNameThePackageThatProvidesThem()
        {
            int owner = NewOwner();
            string library = Unique("libtool") + ".so.1";
            EPackage package = NewPackage(owner, Unique("rpm"), "/srv/packages/" + Unique("tool") + "-1.0-1.x86_64.rpm");
            package.SaveToDB();
            RPMPackageMethods rpm = new RPMPackageMethods(DB.ConnectionString);
            string hashCode = Unique("rpmhash");
            int info = rpm.AddRPMInfo(package.PrimaryFile, hashCode);
            string[] columns = { "PACKAGE_RPM_INFO_IDN", "LibraryName", "LibraryType", "LibraryToken", "LibraryVersion" };
            rpm.AddRPMDependency(columns, new object[] { info, library, (int)RPMPackageMethods.LIBRARYTYPES.PROVIDES, 0, "1.0" });
            rpm.AddRPMDependency(columns, new object[] { info, "libc.so.6", (int)RPMPackageMethods.LIBRARYTYPES.REQUIRES, 8, "" });

            Assert.Equal(package.ID, Convert.ToInt32(((DataRow)Assert.Single(rpm.GetRPMLibraryProviders(library).Rows))["PACKAGE_IDN"]));
            Assert.Empty(rpm.GetRPMLibraryProviders("libc.so.6").Rows);
            Assert.Equal(new[] { library, "libc.so.6" }, rpm.GetRPMDependencies(hashCode).Rows.Cast<DataRow>().Select(r => r["LibraryName"].ToString()).OrderByDescending(n => n == library));

            Assert.Empty(rpm.GetExcludedLibrary(library).Rows);
            rpm.AddExcludedLibrary(library);
            Assert.Single(rpm.GetExcludedLibrary(library).Rows);
        }

        [Fact]
        public void SummariesListAUsersPackagesOfTheTypesAskedFor()
        {
            int owner = NewOwner();
            EPackage base1 = NewPackage(owner, Unique("b-base"), "/srv/packages/" + Unique("base") + ".msi");
            base1.SaveToDB();
            EPackage suite = NewPackage(owner, Unique("a-suite"), "/srv/packages/" + Unique("suite") + ".msi");
            suite.DependentPackages = new List<EPackage> { base1 };
            suite.SaveToDB();
            EPackage script = NewPackage(owner, Unique("script"), "/srv/packages/" + Unique("script") + ".bat");
            script.Type = 2;
            script.SaveToDB();

            PackageSummaryTable summaries = PackageSummaryTable.GetInstance(DB.ConnectionString, "1");
            Assert.Equal(new[] { suite.Name, base1.Name }, summaries.LoadUserPackages(new[] { owner }, 0).Rows.Cast<DataRow>().Select(r => r["NAME"].ToString()));

            summaries.AllowDependentPackages = false;
            summaries.DependencyType = (int)PackageRelationships.Relationships.Dependent;
            Assert.Equal(new[] { base1.Name }, summaries.LoadUserPackages(new[] { owner }, 0).Rows.Cast<DataRow>().Select(r => r["NAME"].ToString()));
        }
    }
}
