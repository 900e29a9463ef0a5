using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.ldPropertySheet;

namespace CyviVia.ManagementSuite.WinConsole.Tools.CoreSync
{
    /// <summary>
    /// Shows an item that may not be changed (no right to, or synchronized from another core:
    /// ExportableReadOnly) with its property sheet's pages and OK button disabled.
    /// </summary>
    public static class MakeReadOnly
    {
        public static void ApplyReadOnlyMode(ldPropertySheetDialog dialog, Exportable item, bool readOnly)
        {
            if (dialog == null || !(readOnly || (item != null && item.ExportableReadOnly)))
                return;
            foreach (DictionaryEntry entry in dialog.Panels)
            {
                Control page = entry.Value as Control;
                if (page != null)
                    page.Enabled = false;
            }
            dialog.OkButtonEnable = false;
        }

        public static void ShowReadOnlyError(Exportable item)
        {
            MessageBox.Show(string.Format("\"{0}\" was synchronized from another core and is read-only here.", item == null ? "" : item.Name),
                Global.ApplicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
