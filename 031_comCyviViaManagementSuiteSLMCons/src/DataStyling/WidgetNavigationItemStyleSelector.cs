/*
 * Chooses a navigation style per item: root navigators get the root navigator style, super groups get the super-group style,
 * groups get the automatic or custom style by group type, and anything else gets no style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;


namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
    public class WidgetNavigationItemStyleSelector : StyleSelector
    {
        public Style RootNavigatorStyle { get; set; }
        public Style SuperGroupNavigatorStyle { get; set; }
        public Style AutomaticEntityStyle { get; set; }
        public Style CustomEntityStyle { get; set; }

        public override Style SelectStyle(Object inItem, System.Windows.DependencyObject container)
        {
            Style returnStyle = null;
            // A null item throws here.
            var type = inItem.GetType();

            // A root navigator goes through SelectStyleForRootNavigator and yields RootNavigatorStyle;
            // the checks below apply only to items that are not root navigators.
            if (typeof(IRootNavigator).IsAssignableFrom(type))
            {
                returnStyle = SelectStyleForRootNavigator(inItem as IRootNavigator);
            }
            else if (typeof(ISuperGroup).IsAssignableFrom(type))
            {
                returnStyle = SelectStyleForSuperGroup(inItem as ISuperGroup);
            }
            else if (typeof(IGroup).IsAssignableFrom(type))
            {
                returnStyle = SelectStyleForGroup(inItem as IGroup);
            }


            return returnStyle;
        }

        private Style SelectStyleForRootNavigator(IRootNavigator inRootNavigator)
        {
            return RootNavigatorStyle;
        }

        private Style SelectStyleForSuperGroup(ISuperGroup inSuperGroup)
        {
            return SuperGroupNavigatorStyle;
        }

        private Style SelectStyleForGroup(IGroup inGroup)
        {
            Style returnStyle = null;

            // A group type other than Automatic or Custom gets no style.
            if (inGroup.GroupType == GroupTypeEnum.Automatic)
            {
                returnStyle = AutomaticEntityStyle;
            }
            else if (GroupTypeEnum.Custom == inGroup.GroupType)
            {
                returnStyle = CustomEntityStyle;
            }

            return returnStyle;
        }
    }
}
