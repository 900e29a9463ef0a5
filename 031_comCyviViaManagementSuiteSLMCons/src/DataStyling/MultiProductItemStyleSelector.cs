/*
 * Chooses a list item style by record kind: a WildcardProductDisplayRecord with IsWildcard set
 * gets WildCardItemStyle, and every other item gets NormalItemStyle.
 */
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
    public class MultiProductItemStyleSelector : StyleSelector
    {

        public Style NormalItemStyle
        {
            get; set;
        }
        public Style WildCardItemStyle
        {
            get; set;
        }

        public override Style SelectStyle(object inItem, DependencyObject container)
        {
            Style decidedStyle = null;

            // The as cast yields null for other item types and for a null item, so those fall
            // through to the normal style instead of throwing.
            WildcardProductDisplayRecord wildCardItem = inItem as WildcardProductDisplayRecord;
            if (wildCardItem != null && wildCardItem.IsWildcard)
            {
                decidedStyle = WildCardItemStyle;
            }
            else
            {
                decidedStyle = NormalItemStyle;
            }
            return decidedStyle;
        }
    }
}
