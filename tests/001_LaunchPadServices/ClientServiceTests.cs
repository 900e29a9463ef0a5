using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Threading;
using LaunchPad.Business.Database;
using LaunchPad.Common.DataContracts;
using LaunchPad.Services;
using LaunchPad.Services.Factory;
using Tests.SelmelinCommandWS;
using Microsoft.Practices.Unity;
using Xunit;
using static Tests.LaunchPadServices.LaunchPadData;
using V = LaunchPad.Common.DataContracts.Version;

namespace Tests.LaunchPadServices
{
    /// <summary>
    /// 001's client service as its host builds it (UnityInstanceProvider), for a device user signed in as
    /// SUITE\bob, who is in Helpdesk, a member of Console Admins (ldap/directory.ldif); and on the web host,
    /// for SUITE\alice signed in with NTLM.
    /// </summary>
    [Collection("SuiteDatabase")]
    public class ClientServiceTests
    {
        static int Save(IContentDb contents, string name, GroupType type, Platform platform, int category)
        {
            var content = new Content { Name = Unique(name), GroupType = type, Version = DateTime.Today, platform = platform };
            contents.Save(content);
            contents.InsertCategoryContents(category, content.ID);
            return content.ID;
        }

        [Fact]
        public void AUserInAGroupGetsTheContentsOfItsCatalogsForHisDevice()
        {
            var container = UnityInstanceProvider.GetContainer();
            var contents = container.Resolve<IContentDb>();
            var catalogs = container.Resolve<ICatalogDb>();
            int apps = NewCategory(Unique("Apps")), docs = NewCategory(Unique("Docs"));
            int iPhoneApp = Save(contents, "Notes", GroupType.Apps, new Platform(OS.IOS, V.all, Target.iOSPhone), apps);
            int iPadApp = Save(contents, "Sketch", GroupType.Apps, new Platform(OS.IOS, V.all, Target.iOSTablet), apps);
            int androidApp = Save(contents, "Maps", GroupType.Apps, new Platform(OS.Android, V.all, Target.AndroidPhone), apps);
            int handbook = Save(contents, "Handbook", GroupType.Docs, new Platform(), docs);
            int unpublished = Save(contents, "Secret", GroupType.Docs, new Platform(), docs);
            var catalog = new Catalog { Name = Unique("Field") };
            catalogs.Save(catalog);
            catalog.Contents = new[] { iPhoneApp, iPadApp, androidApp, handbook }.Select(id => new Content { ID = id }).ToList();
            catalogs.SaveCatalogContents(catalog);
            catalogs.SaveCatalogUsers(new CatalogInfo { ID = catalog.ID, Users = new List<User> { new User("CN=Console Admins,OU=Groups,DC=suite,DC=test", UserType.Group) } });

            IPrincipal before = Thread.CurrentPrincipal;
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(@"SUITE\bob"), new string[0]);
            try
            {
                var service = (IClientService)new UnityInstanceProvider(typeof(ClientService)).GetInstance(null);
                Package iPhone = service.GetContentForiOSiPhone("5.0");
                Package android = service.GetContentForAndroidPhone("2.3");

                var ids = new[] { iPhoneApp, iPadApp, androidApp, handbook, unpublished };
                Assert.Equal(new[] { iPhoneApp, handbook }, iPhone.Contents.Select(c => c.ID).Where(ids.Contains).OrderBy(i => i));
                Assert.Equal(new[] { androidApp, handbook }, android.Contents.Select(c => c.ID).Where(ids.Contains).OrderBy(i => i));
                Assert.Equal("en-us", iPhone.Lang);
                Assert.Contains(iPhone.Categories, c => c.ID == docs);
                Assert.Equal(new[] { handbook }, iPhone.CategoryContents.Single(c => c.CategoryID == docs).ContentIDs.OrderBy(i => i));

                Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(@"SUITE\nobody"), new string[0]);
                Package stranger = service.GetContentForiOSiPhone("5.0");
                Assert.Null(stranger.Contents);
            }
            finally
            {
                Thread.CurrentPrincipal = before;
                catalogs.Delete(catalog.ID);
                foreach (int id in new[] { iPhoneApp, iPadApp, androidApp, handbook, unpublished }) contents.Delete(id);
                Sql("delete from LaunchPad_Category where LP_Category_Idn in (?, ?)", apps, docs);
            }
        }

        static HttpStatusCode Refusal(Func<string> call)
        {
            try { call(); }
            catch (WebException e) when (e.Response != null) { return ((HttpWebResponse)e.Response).StatusCode; }
            return HttpStatusCode.OK;
        }

        /// <summary>A device asking 065's relay, which hands its user's account (headers) on to the core's client.svc.</summary>
        static string Relay(string path, string password)
        {
            var device = new WebClient();
            device.Headers["username"] = "alice";
            device.Headers["domain"] = "SUITE";
            device.Headers["password"] = password;
            return device.DownloadString(MdmWeb.BaseUrl + "/LaunchPad/ClientProxy.svc/" + path);
        }

        [Fact]
        public void ADirectoryUserSignedInOnTheWebHostGetsHerCatalogDirectlyAndThroughTheRelay()
        {
            var container = UnityInstanceProvider.GetContainer();
            var contents = container.Resolve<IContentDb>();
            var catalogs = container.Resolve<ICatalogDb>();
            int apps = NewCategory(Unique("Apps"));
            int iPhoneApp = Save(contents, "Notes", GroupType.Apps, new Platform(OS.IOS, V.all, Target.iOSPhone), apps);
            int androidApp = Save(contents, "Maps", GroupType.Apps, new Platform(OS.Android, V.all, Target.AndroidPhone), apps);
            var ids = new[] { iPhoneApp, androidApp };
            var catalog = new Catalog { Name = Unique("Field") };
            catalogs.Save(catalog);
            catalog.Contents = ids.Select(id => new Content { ID = id }).ToList();
            catalogs.SaveCatalogContents(catalog);
            catalogs.SaveCatalogUsers(new CatalogInfo { ID = catalog.ID, Users = new List<User> { new User("cn=alice,ou=People,dc=suite,dc=test", UserType.User) } });
            try
            {
                var direct = new WebClient { Credentials = new NetworkCredential("alice", "Passw0rd", "SUITE") };
                Package iPhone = Read<Package>(direct.DownloadString(Url("client.svc/platform/ios/5.0/iphone")));
                Assert.Equal(new[] { iPhoneApp }, iPhone.Contents.Select(c => c.ID).Where(ids.Contains));
                Package android = Read<Package>(Relay("platform/android/2.3/phone", "Passw0rd"));
                Assert.Equal(new[] { androidApp }, android.Contents.Select(c => c.ID).Where(ids.Contains));

                Assert.Equal(HttpStatusCode.Unauthorized, Refusal(() => new WebClient().DownloadString(Url("client.svc/platform/ios/5.0/iphone"))));
                Assert.Equal(HttpStatusCode.Unauthorized, Refusal(() => Relay("platform/android/2.3/phone", "wrong")));
            }
            finally
            {
                catalogs.Delete(catalog.ID);
                foreach (int id in ids) contents.Delete(id);
                Sql("delete from LaunchPad_Category where LP_Category_Idn = ?", apps);
            }
        }
    }
}
