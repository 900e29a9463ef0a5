using System;
using System.Collections.Generic;
using System.Linq;
using LaunchPad.Business.Database;
using LaunchPad.Common.DataContracts;
using LaunchPad.Services.Factory;
using Microsoft.Practices.Unity;
using Xunit;
using static Tests.LaunchPadServices.LaunchPadData;
using Db = LaunchPad.Dependencies.Database;
using V = LaunchPad.Common.DataContracts.Version;

namespace Tests.LaunchPadBusiness
{
    /// <summary>072's stores, as the services' container builds them, on the suite's database.</summary>
    [Collection("SuiteDatabase")]
    public class CatalogDataTests
    {
        static object Scalar(string sql, params object[] args)
        {
            using (var db = new Db())
                return db.ExecuteScalar(sql, args);
        }

        [Fact]
        public void KeepsOnePlatformLinkAndOneRowPerPublishedNameAndRemovesAContentWithItsLinks()
        {
            var container = UnityInstanceProvider.GetContainer();
            var contents = container.Resolve<IContentDb>();
            var catalogs = container.Resolve<ICatalogDb>();
            var content = new Content { Name = Unique("Viewer"), GroupType = GroupType.Apps, Icon = "AQID", platform = new Platform(OS.IOS, V.all, Target.iOSPhone) };
            contents.Save(content);
            var catalog = new CatalogInfo { Name = Unique("Docs") };
            catalogs.Save(catalog);
            try
            {
                // A content moved to another platform keeps one link, now to that platform.
                content.platform = new Platform(OS.Android, V.all, Target.AndroidTablet);
                contents.Save(content);
                Assert.Equal(7, Convert.ToInt32(Scalar("select Platform_Idn from LaunchPad_PlatformContents where Content_Idn = ?", content.ID)));
                Assert.Equal(Target.AndroidTablet, contents.GetContentById(content.ID).platform.Target);

                // A name published again updates its row; names match in any case.
                const string dn = "cn=Report Viewers,ou=Groups,dc=suite,dc=test";
                catalog.Users = new List<User> { new User(dn, UserType.User) };
                catalogs.SaveCatalogUsers(catalog);
                catalog.Users = new List<User> { new User(dn, UserType.Group) };
                catalogs.SaveCatalogUsers(catalog);
                Assert.True(catalogs.GetUsers(catalog.ID).Single().IsUserGroup);
                Assert.Contains(catalog.ID, catalogs.GetCatalogIdnForDistinguishedName(new List<string> { dn.ToUpperInvariant() }));

                // Removing the content removes its links and its icon.
                catalog.Contents = new List<Content> { content };
                catalogs.SaveCatalogContents(catalog);
                int image = Convert.ToInt32(Scalar("select Icon from LaunchPad_Content where LP_Content_Idn = ?", content.ID));
                contents.Delete(content.ID);
                Assert.Empty(catalogs.GetContentsByCatalogIdAndContentType(catalog.ID, ""));
                Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from LaunchPad_PlatformContents where Content_Idn = ?", content.ID)));
                Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from LaunchPad_Image where LP_Image_Idn = ?", image)));
            }
            finally
            {
                catalogs.Delete(catalog.ID);
                Sql("delete from LaunchPad_Content where LP_Content_Idn = ?", content.ID);
            }
        }

        [Fact]
        public void ANewCatalogKeepsTheContentsAndUsersItIsCreatedWith()
        {
            var container = UnityInstanceProvider.GetContainer();
            var contents = container.Resolve<IContentDb>();
            var catalogs = container.Resolve<ICatalogDb>();
            var content = new Content { Name = Unique("Guide"), GroupType = GroupType.Docs, platform = new Platform() };
            contents.Save(content);
            var catalog = new CatalogInfo { Name = Unique("Field"), Contents = new List<Content> { content },
                Users = new List<User> { new User("cn=Helpdesk,ou=Groups,dc=suite,dc=test", UserType.Group) } };
            catalogs.CreateCatalogLibraryAndUsers(catalog);
            int id = Convert.ToInt32(Scalar("select LP_Catalog_Idn from LaunchPad_Catalog where Name = ?", catalog.Name));
            try
            {
                Assert.Equal(content.ID, Assert.Single(catalogs.GetContentsByCatalogIdAndContentType(id, "")).ID);
                Assert.True(Assert.Single(catalogs.GetUsers(id)).IsUserGroup);
            }
            finally
            {
                catalogs.Delete(id);
                contents.Delete(content.ID);
            }
        }
    }
}
