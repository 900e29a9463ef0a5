using System.Collections.Generic;
using System.Collections.ObjectModel;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole;
using Telerik.Windows.Controls.TreeView;
using Xunit;

namespace Tests.LaunchPadWebConsole
{
    /// <summary>
    /// The web console's own rules that run without a browser: the drag cue over a catalog, and the
    /// name check of a library item being saved.
    /// </summary>
    public class WebConsoleTests
    {
        [Fact]
        public void Drag_cue_over_a_catalog_tells_what_the_drop_adds_and_refuses_an_empty_drag()
        {
            var cue = new TreeViewDragCue();
            var tools = new OBCCategoryWithContents { ID = 1, Name = "Tools" };
            var items = new LibraryDragPayload { Category = tools, SelectedContents = new[] { new Content { ID = 5, Name = "Mail" }, new Content { ID = 6, Name = "Maps" } } };

            Assert.True(Utils.IsDropPossible(cue, items, "Sales"));
            Assert.Equal("Add 2 items of Tools to Sales", cue.DragActionContent);
            Assert.True(Utils.IsDropPossible(cue, new List<User> { new User("cn=Ann,dc=suite,dc=test", UserType.User) { Name = "Ann" } }, "Sales"));
            Assert.Equal("Publish Sales to Ann", cue.DragActionContent);

            Assert.False(Utils.IsDropPossible(cue, new List<User>(), "Sales"));
            Assert.False(Utils.IsDropPossible(cue, new LibraryDragPayload { Category = tools, SelectedContents = new Content[0] }, "Sales"));
            Assert.False(Utils.IsDropPossible(cue, "text", "Sales"));
            Assert.Equal("Publish Sales to Ann", cue.DragActionContent);
        }

        [Fact]
        public void Library_item_may_not_take_the_name_of_another_in_any_category_whatever_its_case()
        {
            var apps = new OBCContentsByType { GroupType = GroupType.Apps };
            apps.Contents.Add(new Content { ID = 3, Name = "Mail" });
            var empty = new OBCCategoryWithContents { ID = 1, Name = "Tools", ContentsByType = null };
            var business = new OBCCategoryWithContents { ID = 2, Name = "Business" };
            business.ContentsByType.Add(new OBCContentsByType { GroupType = GroupType.Docs, Contents = null });
            business.ContentsByType.Add(apps);
            var library = new ObservableCollection<OBCCategoryWithContents> { empty, business };

            Assert.True(Helper.CheckNameDuplicated(7, "mail", library));
            Assert.False(Helper.CheckNameDuplicated(3, "MAIL", library));
            Assert.False(Helper.CheckNameDuplicated(-1, "Maps", library));
        }
    }
}
