/*
 * Resource key for the text of a combo box's none-selected item.
 */
namespace Mobile.WinUI
{
    public class ComboBoxItemDefaults
    {
        public const string CB_NONE_SELECTED_ITEM = "CB_None_Selected_Item";
    }
}
