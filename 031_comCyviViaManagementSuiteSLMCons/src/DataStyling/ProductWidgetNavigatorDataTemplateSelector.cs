/*
 * Chooses the display template for each item in the product navigator list by the interfaces its
 * type implements. Root navigators, product super groups and product groups each get their own
 * template property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;


namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
    public class ProductWidgetNavigatorDataTemplateSelector : DataTemplateSelector
    {
        #region accessors
        #region template_accessors
        /// <summary>
        /// These are assigned by whoever creates the selector; if one is left unassigned, its items
        /// get null.
        /// </summary>
        public DataTemplate RootNavigatorDataTemplate { set; get; }
        public DataTemplate ProductSuperGroupNavigatorDataTemplate { set; get; }
        public DataTemplate ProductGroupNavigatorDataTemplate { set; get; }
        #endregion
        #endregion

        public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
        {
            DataTemplate selectedTemplate = null;
            Type itemType = inItem.GetType();

            // The checks run root, then super group, then group, so a type implementing more than
            // one interface gets the first match; an item matching none gets null, leaving WPF to
            // its default display.
            if (typeof(IRootNavigator).IsAssignableFrom(itemType))
            {
                selectedTemplate = RootNavigatorDataTemplate;
            }
            else if (typeof(ISuperGroup).IsAssignableFrom(itemType))
            {
                selectedTemplate = ProductSuperGroupNavigatorDataTemplate;
            }
            else if (typeof(IGroup).IsAssignableFrom(itemType))
            {
                selectedTemplate = ProductGroupNavigatorDataTemplate;
            }

            return selectedTemplate;
        }
    }
}
