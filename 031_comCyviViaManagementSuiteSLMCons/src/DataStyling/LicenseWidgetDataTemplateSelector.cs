/*
 * Chooses the data template for items in a licence navigator. An IRootNavigator item gets the root
 * template, any other IGroup item gets the licence group template, and anything else gets null, so
 * WPF uses its default presentation.
 */
using System;
 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class LicenseWidgetDataTemplateSelector : DataTemplateSelector
	{	
		public DataTemplate RootNavigatorDataTemplate { get; set; }

		public DataTemplate LicenseGroupNavigatorDataTemplate { get; set; }
		
		public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
		{
			DataTemplate dataTemplate = null;

			// The item must not be null, since GetType is called on it.
			Type itemType = inItem.GetType();

			// Root is checked first, so an item that is both root and group gets the root
			// template.
			if(typeof(IRootNavigator).IsAssignableFrom(itemType))
			{
				dataTemplate = RootNavigatorDataTemplate;
			}
			else if (typeof(IGroup).IsAssignableFrom(itemType))
			{
				dataTemplate = LicenseGroupNavigatorDataTemplate;
			}

			return dataTemplate;
		}
	}
}
