using System.Windows.Forms;
using Tests.WinConsoleHost;
using Xunit;
using static Tests.DirectoryServiceBusiness.DirectoryBusinessTests;
using DirectoryListDialog = CyviVia.DirectoryService.UI.DirectoryManager;

namespace Tests.DirectoryServiceBusiness
{
    /// <summary>The directory-server list the console's tools open; needs the database and an X display.</summary>
    [Collection("SuiteDatabase")]
    public class DirectoryListDialogTests
    {
        [Fact]
        public void AServerAlreadyListedIsRefusedWithTheBusinessLayersMessageAndTheDialogStays()
        {
            using (DirectoryListDialog dialog = new DirectoryListDialog())
            {
                dialog.Show();
                int listed = dialog.Servers.Items.Count;
                string shown = null;
                ConsoleSession.WhenShown("MessageBoxForm", box =>
                {
                    shown = ConsoleSession.MessageText(box);
                    box.Close();
                });
                dialog.AddServer(Domain, Admin, AdminPassword);

                Assert.Contains("A directory with this name already exists.", shown);
                Assert.True(dialog.Visible);
                Assert.Equal(listed, dialog.Servers.Items.Count);
            }
        }
    }
}
