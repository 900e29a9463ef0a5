/*
 * Shows a dialog read only, for a user who may look but not change: the dialog's OK (its accept
 * button, or a property sheet's OK) is turned off, so nothing can be saved. With a Form, the other
 * controls stay, so every page can still be looked at; with an item's property sheet (no right to
 * change it, or synchronized from another core: ExportableReadOnly) its pages are disabled too.
 */
using System.Collections;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.ldPropertySheet;

namespace CyviVia.ManagementSuite.WinConsole.Tools.CoreSync
{
    public static class MakeReadOnly
    {
        /// <param name="keepEnabled">Controls left as they are (none: null).</param>
        public static void ApplyReadOnlyMode(Form form, Control[] keepEnabled, bool readOnly)
        {
            ldPropertySheetDialog sheet = form as ldPropertySheetDialog;
            if (sheet != null)
                sheet.OkButtonEnable = !readOnly;
            Control accept = form.AcceptButton as Control;
            if (accept != null && (keepEnabled == null || System.Array.IndexOf(keepEnabled, accept) < 0))
                accept.Enabled = !readOnly;
        }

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
