/*
 * Resource keys for the Close and Cancel dialog texts.
 */
namespace Mobile.WinUI
{
    public class DialogKeys
    {
        public const string DIALOG_CLOSE = "Dialog_Close";
        public const string DIALOG_CANCEL = "Dialog_Cancel";
    }
}
