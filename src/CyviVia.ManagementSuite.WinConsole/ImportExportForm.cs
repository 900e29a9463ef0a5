using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;

namespace CyviVia.ManagementSuite.WinConsole
{
    /// <summary>
    /// Export writes items (an ExportableContainer) to a file the user picks; Import reads such a
    /// file back and saves its items on this core, into the given custom group when one is given:
    /// an item whose record is stored here already is added as a copy under a name of its own.
    /// </summary>
    public static class ImportExportForm
    {
        private const string Filter = "Exported items (*.xml)|*.xml|All files (*.*)|*.*";
        // Mono's file dialogs open on the desktop folder and stop at an error box where it is missing (a
        // Windows account always has one): they open on the user's own folder instead.
        private static readonly string Folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);

        public static bool Export(IWin32Window owner, Exportable items)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { Filter = Filter, DefaultExt = "xml", InitialDirectory = Folder })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return false;
                File.WriteAllBytes(dialog.FileName, items.ExportToByteArray());
                return true;
            }
        }

        public static bool Import(IWin32Window owner, object target)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = Filter, InitialDirectory = Folder })
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                    return false;
                ExportableContainer container = (ExportableContainer)Exportable.ImportFromByteArray(File.ReadAllBytes(dialog.FileName), typeof(ExportableContainer));
                ECustomGroup group = target as ECustomGroup;
                foreach (Exportable item in container.Items)
                {
                    if (Exportable.GetIDFromGuid(item.GetType(), item.Guid) > 0)
                        item.Guid = null;
                    item.MakeNameUnique();
                    item.SaveToDB();
                    if (group != null)
                        group.AddMember(item);
                }
                return true;
            }
        }
    }
}
