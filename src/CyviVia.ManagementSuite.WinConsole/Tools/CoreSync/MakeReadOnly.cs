/*
 * Shows a dialog read only, for a user who may look but not change: the dialog's OK (its accept
 * button, or a property sheet's OK) is turned off, so nothing can be saved; the other controls
 * stay, so every page can still be looked at.
 */
using System.Windows.Forms;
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
    }
}
