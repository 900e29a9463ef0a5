/*
 * Picks the template for drop destinations in a computer view. A ComputerGroup with a Count of
 * zero or less gets the plain group template and a non-empty one gets the chevron template. A
 * ComputerSlice gets the computer template, and anything else, including null, falls back to the
 * chevron group template.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class ComputerWidgetDestinationDataTemplateSelector : DataTemplateSelector
	{	
		public DataTemplate ComputerDataTemplate { get; set; }

		public DataTemplate ComputerGroupDestinationTemplate { get; set; }

		public DataTemplate ComputerGroupChevronDestinationTemplate { get; set; }
		
		public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
		{
			DataTemplate dataTemplate = null;

			if(inItem is ComputerGroup)
			{
                ComputerGroup device = inItem as ComputerGroup;
				// Example: a group with Count 0 gets ComputerGroupDestinationTemplate, and a group
				// with Count 5 gets the chevron template.
				if(0 >= device.Count)
				{
                    dataTemplate = ComputerGroupDestinationTemplate;
				}
				else
				{
                    dataTemplate = ComputerGroupChevronDestinationTemplate;
				}
			}
            // This is a separate if rather than an else, so an item that is both a group and a
            // slice ends with the computer template.
            if (inItem is ComputerSlice)
			{
				dataTemplate = ComputerDataTemplate;
			}

			// It also covers an unset template property, which is replaced by the chevron template
			// instead of returning null.
			if(null == dataTemplate)
			{
                dataTemplate = ComputerGroupChevronDestinationTemplate;
			}

			return dataTemplate;
		}
	}
}
