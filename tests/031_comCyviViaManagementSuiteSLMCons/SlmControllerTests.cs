using System;
using System.Collections.Generic;
using System.Linq;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using CyviVia.DataServices;
using CyviVia.ManagementSuite.UserManagement.Business;
using CyviVia.ManagementSuite.UserManagement.Common;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using SLM.Common;
using SLM.Console.Component;
using SLM.DAO;
using SLM.DAO.Tables;
using Tests.UserManagementBusiness;
using Xunit;

namespace Tests.SLMConsoleView
{
    /// <summary>
    /// 031's controller as a hosting console builds it (with its view), running its product-list job
    /// over 027's data: a manufacturer's products with their version and state.
    /// </summary>
    public class SlmControllerTests : IDisposable
    {
        private readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            SLMDBPool.GetPoolInstance().ReleaseDatabase();
        }

        /// <summary>The view's part the controller calls: the exceptions it reports.</summary>
        private class View : ISlmViewDelegate
        {
            public readonly List<Exception> Errors = new List<Exception>();
            public bool? CanEditDeviceGroups;
            public void Initialize() { }
            public void SetConsoleUser(string userName) { }
            public void WarnDuplicateManufacturer() { }
            public void WarnNotEnoughScope() { }
            public void WarnProductNotDeleted() { }
            public void WarnProductGroupNotDeleted() { }
            public void HandleUnexpectedException(Exception e) { Errors.Add(e); }
            public void WarnActionUnsuccesfull(Exception e, string operationKey) { Errors.Add(e); }
            public void SetCanEditDeviceGroups(bool canEdit) { CanEditDeviceGroups = canEdit; }
            public void StartWait() { }
            public void EndWait() { }
        }

        [Fact]
        public void ControllerListsTheManufacturersProductsFrom027()
        {
            int maker = new ManufacturerDAO().AddCustomManufacturer("Console maker " + run);
            string[] columns = { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn, ProductTable.Action, ProductTable.DataSourceType, ProductTable.FileMatching };
            int monitored = new ProductDAO().AddProduct(columns, new object[] { "Viewer " + run, "3.1", maker, (int)ProductAction.Monitor, (int)ProductSourceType.CyviVia, (int)ProductMatching.Any });
            int ignored = new ProductDAO().AddProduct(columns, new object[] { "Player " + run, "1.0", maker, (int)ProductAction.Ignore, (int)ProductSourceType.CyviVia, (int)ProductMatching.Any });
            View view = new View();

            ProductSlice[] products = new SlmController(view).getProductListByManufacturer(maker);

            Assert.Empty(view.Errors);
            Assert.Equal(new[] { "Player " + run + " 1.0", "Viewer " + run + " 3.1" }, products.Select(p => p.Name + " " + p.Version).ToArray());
            Assert.Equal(new[] { ProductStatusEnum.Ignored, ProductStatusEnum.Monitored }, products.Select(p => p.Status).ToArray());
            Assert.All(products, p => Assert.Equal("Console maker " + run, p.Manufacturer.Name));
            Assert.Equal(new[] { ignored, monitored }, products.Select(p => p.ID).ToArray());
        }

        /// <summary>
        /// The console's sign-in answers from the rights of the user's roles (088), whatever its
        /// ConsoleUser.Rights column holds: an administrator edits, an SLM viewer only views.
        /// </summary>
        [Fact]
        public void SignInGivesTheRightsOfTheUsersRoles()
        {
            var admin = UmData.NewUser("slmadmin");
            var viewer = UmData.NewUser("slmviewer");
            LDRole.AddMember(UmData.NewRole("SLM administrators", UmData.Definition(CannedPermissions.Administrator, CannedRights.Administrator)), admin.Idn);
            LDRole.AddMember(UmData.NewRole("SLM viewers", UmData.Definition(CannedPermissions.SoftwareLicenseMonitoring, CannedRights.View)), viewer.Idn);
            Func<string, object[]> signIn = name =>
            {
                BoilerPlate.GetBoilerPlate().Credentials = new SiloCredentials(name, "secret", "core", "");
                View view = new View();
                new SlmController(view).Initialize();
                AuthenticationComponent signedIn = AuthenticationComponent.GetAuthenticationComponent();
                return new object[] { view.CanEditDeviceGroups, signedIn.SlmCanView(), signedIn.SlmCanEdit() };
            };

            Assert.Equal(new object[] { true, true, true }, signIn(admin.Username));
            Assert.Equal(new object[] { false, true, false }, signIn(viewer.Username));
        }

        /// <summary>A sign-in the core refuses is reported as such, and the console is not filled as if signed in.</summary>
        [Fact]
        public void ARefusedSignInIsReportedAndStopsTheStart()
        {
            BoilerPlate.GetBoilerPlate().Credentials = new SiloCredentials("nobody" + run, "secret", "core", "");
            View view = new View();

            new SlmController(view).Initialize();

            Assert.IsType<UnauthorizedAccessException>(Assert.Single(view.Errors));
        }

        /// <summary>Usage worked out from the main file's counters lists each computer by its name.</summary>
        [Fact]
        public void CalculatedUsageNamesTheComputers()
        {
            IDatabase db = BaseDAO.Database;
            int maker = new ManufacturerDAO().AddCustomManufacturer("Usage maker " + run);
            int product = new ProductDAO().AddProduct(new[] { ProductTable.Title, ProductTable.Version, ProductTable.Manufacturer_Idn, ProductTable.Action, ProductTable.DataSourceType, ProductTable.FileMatching },
                new object[] { "Tracker " + run, "2.0", maker, (int)ProductAction.Monitor, (int)ProductSourceType.CyviVia, (int)ProductMatching.Any });
            int file = new FileDAO().AddFile(new[] { FileInfoTable.FileName, FileInfoTable.FileSize }, new object[] { "tracker" + run + ".exe", 100 });
            new ProductFileDAO().BulkInsertMultiMainExeFile(new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(product, file) });
            int pc = db.ExecuteInsert("Computer", new[] { "DeviceName", "DisplayName" }, new object[] { "PC-" + run, "PC-" + run });
            db.ExecuteInsert("FileInfoInstance", new[] { "Computer_Idn", "FileInfo_Idn", "SCM_SessionCount", "SCM_TotalSessionTime" }, new object[] { pc, file, 3, 30 });
            SLMComponent component = new SlmController(new View()).Component;

            component.CalculateUsage();

            ComputerUsage usage = component.GetUsage(new UsageFilter { ProductId = product }).ComputerUsageArray.Single();
            Assert.Equal(new object[] { pc, "PC-" + run, 3 }, new object[] { usage.Computer.ID, usage.Computer.Name, usage.Executions });
        }
    }
}
