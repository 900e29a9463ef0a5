/*
 * Resource keys for file-chooser dialog titles, one per file type.
 */
namespace Mobile.WinUI
{
    public class TitleKeys
    {
        public const string ChoosePKCS12File = "Title_ChoosePKCS12File";
        public const string ChooseXMLFile = "Title_ChooseXMLFile";
    }
}
