using System;
using System.Collections.Generic;
using System.Linq;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using SLM.Common;
using SLM.DAO;
using SLM.DAO.Tables;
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
            public void Initialize() { }
            public void SetConsoleUser(string userName) { }
            public void WarnDuplicateManufacturer() { }
            public void WarnNotEnoughScope() { }
            public void WarnProductNotDeleted() { }
            public void WarnProductGroupNotDeleted() { }
            public void HandleUnexpectedException(Exception e) { Errors.Add(e); }
            public void WarnActionUnsuccesfull(Exception e, string operationKey) { Errors.Add(e); }
            public void SetCanEditDeviceGroups(bool canEdit) { }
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
    }
}
