/*
 * Chooses the data template for items in a computer navigator. An item implementing IRootNavigator
 * gets the root template, any other IGroup item gets the computer group template, and anything
 * else gets null, which leaves WPF to use its default presentation.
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
	public class ComputerWidgetDataTemplateSelector : DataTemplateSelector
	{	
		public DataTemplate RootNavigatorDataTemplate { get; set; }

		public DataTemplate ComputerGroupNavigatorDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
		{
			DataTemplate dataTemplate = null;

			// GetType is called directly, so the item must not be null.
			Type itemType = inItem.GetType();

			// The root test comes first, so an item implementing both interfaces gets the root
			// template.
			if(typeof(IRootNavigator).IsAssignableFrom(itemType))
			{
				dataTemplate = RootNavigatorDataTemplate;
			}
			else if (typeof(IGroup).IsAssignableFrom(itemType))
			{
				dataTemplate = ComputerGroupNavigatorDataTemplate;
			}

			return dataTemplate;
		}
	}
}
