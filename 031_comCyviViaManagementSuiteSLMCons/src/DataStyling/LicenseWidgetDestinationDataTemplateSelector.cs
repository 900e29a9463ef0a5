/*
 * Picks the template for drop destinations in a licence view. A LicenseGroup with a Count of zero
 * or less gets the plain group template, a non-empty group gets the chevron template, and a
 * LicenseSlice gets the licence template. Anything else, including null, falls back to the chevron
 * group template.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class LicenseWidgetDestinationDataTemplateSelector : DataTemplateSelector
	{	
		public DataTemplate LicenseDataTemplate { get; set; }

		public DataTemplate LicenseGroupDestinationTemplate { get; set; }

		public DataTemplate LicenseGroupChevronDestinationTemplate { get; set; }
		
		public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
		{
			DataTemplate dataTemplate = null;

			if(inItem is LicenseGroup)
			{
                LicenseGroup device = inItem as LicenseGroup;
				// Example: an empty group with Count 0 gets LicenseGroupDestinationTemplate, while
				// a group with Count 3 gets the chevron template.
				if(0 >= device.Count)
				{
                    dataTemplate = LicenseGroupDestinationTemplate;
				}
				else
				{
                    dataTemplate = LicenseGroupChevronDestinationTemplate;
				}
			}
            else if (inItem is LicenseSlice)
			{
				dataTemplate = LicenseDataTemplate;
			}

			// The fallback also applies when the chosen template property was never set, so an
			// unset LicenseDataTemplate yields the chevron template instead of null.
			if(null == dataTemplate)
			{
                dataTemplate = LicenseGroupChevronDestinationTemplate;
			}

			return dataTemplate;
		}
	}
}
