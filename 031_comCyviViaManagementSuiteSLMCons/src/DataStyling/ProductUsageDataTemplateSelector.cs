/*
 * Picks the row template for each item in the usage list, choosing among seven templates supplied
 * through the properties. For a ComputerUsage item the choice depends on its Level and on whether
 * it has a child list; when it does, Expanded picks between the expanded-button and
 * compressed-button variants. Levels 0 and 1 each have three variants, but level 2 has only one,
 * since it has no button. Any other item, a null container, or a Level outside 0 to 2 falls back
 * to the level 0 template without a button.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Controls;

using com.CyviVia.ManagementSuite.SLM.Console.Model;

#endregion // Using

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
    /// <summary>
    /// Selects the appropriate template for the visual representation of a
    /// particular ProductUsage record.
    /// </summary>
    public class ProductUsageDataTemplateSelector : DataTemplateSelector
    {
        #region Properties

        /// <summary>
        /// Gets or sets the product usage level 0 without button data template.
        /// </summary>
        /// <value>The product usage level 0 without button data template.</value>
        public DataTemplate ProductUsageLevel0WithoutButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 0 with expanded button data template.
        /// </summary>
        /// <value>The product usage level 0 with expanded button data template.</value>
        public DataTemplate ProductUsageLevel0WithExpandedButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 0 with compressed button data template.
        /// </summary>
        /// <value>The product usage level 0 with compressed button data template.</value>
        public DataTemplate ProductUsageLevel0WithCompressedButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 1 without button data template.
        /// </summary>
        /// <value>The product usage level 1 without button data template.</value>
        public DataTemplate ProductUsageLevel1WithoutButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 1 with expanded button data template.
        /// </summary>
        /// <value>The product usage level 1 with expanded button data template.</value>
        public DataTemplate ProductUsageLevel1WithExpandedButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 1 with compressed button data template.
        /// </summary>
        /// <value>The product usage level 1 with compressed button data template.</value>
        public DataTemplate ProductUsageLevel1WithCompressedButtonDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the product usage level 2 without button data template.
        /// </summary>
        /// <value>The product usage level 2 without button data template.</value>
        public DataTemplate ProductUsageLevel2WithoutButtonDataTemplate { get; set; }

        #endregion // Properties

        /// <summary>
        /// Selects the data template.
        /// </summary>
        /// <param name="inItem">The in item.</param>
        /// <param name="inContainer">The in container.</param>
        public override DataTemplate SelectTemplate(Object inItem, DependencyObject inContainer)
        {
            // The default stays in place for a null item, a null container, a non-ComputerUsage
            // item, or a Level outside 0 to 2, such as 3 or -1.
            DataTemplate retVal = ProductUsageLevel0WithoutButtonDataTemplate;

            if ((inItem != null) && (null != inContainer))
            {
                Type type = inItem.GetType();

                // IsAssignableFrom also accepts subclasses of ComputerUsage, so the as cast below
                // cannot produce null here.
                if (typeof(ComputerUsage).IsAssignableFrom(type))
                {
                    ComputerUsage usage = inItem as ComputerUsage;
                    // Only null counts as childless; an empty but non-null list still gets an
                    // expand or compress button.
                    var hasChildren = usage.ChildComputerUsageList != null;

                    // Worked case: Level 1 with a non-null child list and Expanded false gives
                    // ProductUsageLevel1WithCompressedButtonDataTemplate.
                    switch(usage.Level)
                    {
                        case 0:
                            // The outer test decides whether there is a button at all; Expanded
                            // only matters once a child list exists.
                            retVal = 
                                hasChildren ?
                                    usage.Expanded ? ProductUsageLevel0WithExpandedButtonDataTemplate : ProductUsageLevel0WithCompressedButtonDataTemplate :
                                    ProductUsageLevel0WithoutButtonDataTemplate;
                            break;

                        case 1:
                            retVal =
                                hasChildren ?
                                    usage.Expanded ? ProductUsageLevel1WithExpandedButtonDataTemplate : ProductUsageLevel1WithCompressedButtonDataTemplate :
                                    ProductUsageLevel1WithoutButtonDataTemplate;
                            break;

                        // Level 2 ignores both the child list and Expanded, so it never shows a
                        // button.
                        case 2:
                            // Nothing past this point.
                            retVal = ProductUsageLevel2WithoutButtonDataTemplate;
                            break;
                    }
                }
            }

            return retVal;
        }
    }
}
