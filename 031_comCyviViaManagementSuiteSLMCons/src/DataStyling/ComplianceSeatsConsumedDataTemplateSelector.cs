/*
 * Chooses the seats-consumed template for a compliance row. Rows whose TypeOfRow is
 * LicensedProduct get the product template, and every other row type gets the licence template.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Markup;

using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;




namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class ComplianceSeatsConsumedDataTemplateSelector : System.Windows.Controls.DataTemplateSelector
	{
		
		public DataTemplate DataTemplate_ProductSeatsConsumed { get; set; }
		public DataTemplate DataTemplate_LicenseSeatsConsumed { get; set; }

		public override DataTemplate SelectTemplate(object inItem, DependencyObject inContainer)
		{
			DataTemplate dataTemplate = null;

			{
				// Only ProductComplianceDisplayRecord items may be passed, because the cast result
				// is read without a null check.
				ProductComplianceDisplayRecord rowData = inItem as ProductComplianceDisplayRecord;
				// Every row type other than LicensedProduct takes the else branch, so any added
				// row type gets the licence template.
				if (RowType.PRODUCT_ROW == rowData.TypeOfRow)
				{
					dataTemplate = DataTemplate_ProductSeatsConsumed;
				}
				else
				{
					dataTemplate = DataTemplate_LicenseSeatsConsumed;
				}
			}

			return dataTemplate;
		}

	}
}
