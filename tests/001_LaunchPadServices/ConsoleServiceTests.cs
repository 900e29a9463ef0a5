using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LaunchPad.Common.DataContracts;
using Tests.DirectoryServiceBusiness;
using Xunit;
using static Tests.LaunchPadServices.LaunchPadData;

namespace Tests.LaunchPadServices
{
    /// <summary>001's console.svc on the web host, called as 021's web console calls it.</summary>
    [Collection("SuiteDatabase")]
    public class ConsoleServiceTests
    {
        static ContentWithCategoryList Edit(int id, string name, Platform platform, params CategoryForBinding[] ticks)
        {
            return new ContentWithCategoryList
            {
                content = new Content { ID = id, Name = name, GroupType = GroupType.Apps, ResourceType = ResourceType.AppStoreApp, Url = "https://apps.example/" + name, Version = new DateTime(2012, 3, 4), platform = platform },
                categoryForBinding = ticks.ToList()
            };
        }

        static ContentWithCategoryList GetContent(int id)
        {
            return Read<Dictionary<string, ContentWithCategoryList>>(Get("console.svc/LaunchPad/content?contentId=" + id))["GetContentResult"];
        }

        static void PostIcon(int id, byte[] icon)
        {
            var client = new WebClient();
            client.Headers["Content-type"] = "text/raw";
            client.UploadData(Url("console.svc/LaunchPad/content/" + id + "/icon"), icon);
        }

        [Fact]
        public void CreatesEditsAndDeletesACatalogAndContentWithAnIcon()
        {
            string office = Unique("Office"), tools = Unique("Tools");
            int officeId = NewCategory(office), toolsId = NewCategory(tools);
            try
            {
                // Catalog: create, rename.
                int catalogId = int.Parse(Post("console.svc/LaunchPad/catalog", Json(new CatalogInfo { Name = Unique("Sales"), Description = "first" })));
                Assert.True(catalogId > 0);
                Post("console.svc/LaunchPad/catalog/update/" + catalogId, Json(new Catalog { ID = catalogId, Name = "Sales " + catalogId, Description = "renamed" }));
                var all = Read<Dictionary<string, List<Catalog>>>(Get("console.svc/GetAllCatalogs"))["GetAllCatalogsResult"];
                Assert.Equal("renamed", all.Single(c => c.ID == catalogId).Description);

                // Content in one category with an icon, then edited into the other, its icon replaced.
                var iPhone = new Platform(OS.IOS, LaunchPad.Common.DataContracts.Version.all, Target.iOSPhone);
                int contentId = int.Parse(Post("console.svc/LaunchPad/SaveContent", Json(Edit(0, "Mail", iPhone,
                    new CategoryForBinding { ID = officeId, IsChecked = true }, new CategoryForBinding { ID = toolsId }))));
                PostIcon(contentId, new byte[] { 1, 2, 3 });
                ContentWithCategoryList saved = GetContent(contentId);
                Assert.Equal(new[] { "Mail", "AQID" }, new[] { saved.content.Name, saved.content.Icon });
                Assert.Equal(Target.iOSPhone, saved.content.platform.Target);
                Assert.True(saved.categoryForBinding.Single(c => c.ID == officeId).IsChecked);

                Assert.Equal(contentId.ToString(), Post("console.svc/LaunchPad/SaveContent", Json(Edit(contentId, "Mail 2", new Platform(OS.Android, LaunchPad.Common.DataContracts.Version.all, Target.AndroidPhone),
                    new CategoryForBinding { ID = officeId }, new CategoryForBinding { ID = toolsId, IsChecked = true }))));
                PostIcon(contentId, new byte[] { 4, 5, 6 });
                PostIcon(contentId, new byte[] { 7, 8, 9 });
                saved = GetContent(contentId);
                Assert.Equal(new[] { "Mail 2", "BwgJ" }, new[] { saved.content.Name, saved.content.Icon });
                Assert.Equal(Target.AndroidPhone, saved.content.platform.Target);
                Assert.Equal(new[] { false, true }, new[] { officeId, toolsId }.Select(id => saved.categoryForBinding.Single(c => c.ID == id).IsChecked));
                var tree = Read<Dictionary<string, List<CategoryWithContents>>>(Get("console.svc/LaunchPad/AllCategoriesWithContents"))["GetAllCategoriesWithContentsResult"];
                Assert.Equal(contentId, tree.Single(c => c.ID == toolsId).ContentsByType[(int)GroupType.Apps].Contents.Single().ID);
                Assert.Null(tree.Single(c => c.ID == officeId).ContentsByType);

                // The content and a directory group in the catalog, then out of it again.
                const string group = "cn=Helpdesk,ou=Groups," + DirectoryBusinessTests.Base;
                Post("console.svc/LaunchPad/catalogcontents", Json(new Catalog { ID = catalogId, Contents = new List<Content> { new Content { ID = contentId } } }));
                Post("console.svc/SaveCatalogUsers", Json(new CatalogInfo { ID = catalogId, Users = new List<User> { new User(group, UserType.Group) } }));
                var details = Read<Dictionary<string, List<ContentInDetailView>>>(Get("console.svc/GetContentsByCatalogIdAndContentType?catalogId=" + catalogId + "&contentType="))["GetContentsByCatalogIdAndContentTypeResult"];
                Assert.Equal(new[] { "Mail 2", tools }, new[] { details.Single().Name, details.Single().CategoryName });
                CatalogInfo info = Read<CatalogInfo>(Get("console.svc/LaunchPad/catalog/" + catalogId));
                Assert.Equal(contentId, info.Contents.Single().ID);
                Assert.True(info.Users.Single().IsUserGroup);
                Assert.Equal(group, info.Users.Single().DistinguishedName);

                Post("console.svc/LaunchPad/cataloginfo/delete/users", Json(info));
                Post("console.svc/LaunchPad/cataloginfo/delete/library", Json(info));
                info = Read<CatalogInfo>(Get("console.svc/LaunchPad/catalog/" + catalogId));
                Assert.Empty(info.Users);
                Assert.Empty(info.Contents);

                // Deleting: the content, then the catalog (posted with an empty body, as the web console does).
                Get("console.svc/LaunchPad/RemoveContent?contentId=" + contentId);
                Assert.Equal(0, GetContent(contentId).content.ID);
                Post("console.svc/LaunchPad/catalog/delete/" + catalogId, "");
                all = Read<Dictionary<string, List<Catalog>>>(Get("console.svc/GetAllCatalogs"))["GetAllCatalogsResult"] ?? new List<Catalog>();
                Assert.DoesNotContain(all, c => c.ID == catalogId);
            }
            finally
            {
                Sql("delete from LaunchPad_Category where LP_Category_Idn in (?, ?)", officeId, toolsId);
            }
        }

        [Fact]
        public void SearchesTheDirectoryForUsersAndGroups()
        {
            DirectoryBusinessTests.ServerId();
            var users = Read<Dictionary<string, List<User>>>(Get("console.svc/SearchADUser?username=" + Uri.EscapeDataString("help")))["SearchADUserResult"];
            Assert.Contains(users, u => u.DistinguishedName == "cn=Helpdesk,ou=Groups," + DirectoryBusinessTests.Base && u.IsUserGroup);
            Assert.DoesNotContain(users, u => u.DistinguishedName.StartsWith("cn=bob"));
            users = Read<Dictionary<string, List<User>>>(Get("console.svc/SearchADUser?username=car"))["SearchADUserResult"];
            Assert.Contains(users, u => u.DistinguishedName == "cn=carol,ou=People," + DirectoryBusinessTests.Base && !u.IsUserGroup);
        }
    }
}
