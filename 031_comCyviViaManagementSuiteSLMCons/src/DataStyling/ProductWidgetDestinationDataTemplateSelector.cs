/*
 * Picks templates for super groups, groups and products in the destination view; empty groups get
 * the template without chevron, and products imported from CSV get the custom product template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using Slices;


namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class ProductWidgetDestinationDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ProductSuperGroupDataTemplate{ get; set; }
		public DataTemplate ProductSuperGroupWithoutChevronDataTemplate { get; set; }
		public DataTemplate ProductGroupDataTemplate { get; set; }
		public DataTemplate ProductGroupWithoutChevronDataTemplate { get; set; }
		public DataTemplate ProductDataTemplate { get; set; }
		public DataTemplate CustomProductDataTemplate { get; set; }
		public override DataTemplate SelectTemplate(Object inItem, DependencyObject inContainer)
		{
			DataTemplate returnTemplate = null;
			var type = inItem.GetType();

			if (typeof(ISuperGroup).IsAssignableFrom(type))
			{
				// Items passing the ISuperGroup check are expected to be SuperProductGroup, since
				// the as-cast result is used without a null check.
				var superGroup = inItem as SuperProductGroup;
				

				if (superGroup.Count == 0)
				{
					returnTemplate = ProductSuperGroupWithoutChevronDataTemplate;
				}
				else
				{
					returnTemplate = ProductSuperGroupDataTemplate;
				}
			}
			else if (typeof(IGroup).IsAssignableFrom(type))
			{
				// Likewise, IGroup items are used as ProductGroup.
				var group = inItem as ProductGroup;
				if (group.Count == 0)
				{
					returnTemplate = ProductGroupWithoutChevronDataTemplate;
				}
				else
				{
					returnTemplate = ProductGroupDataTemplate;
				}
			}
			else if (typeof(IElementSlice).IsAssignableFrom(type))
			{
				// Any other element slice, or a ProductSlice with another provenance, falls
				// through to ProductDataTemplate.
				if ((inItem is ProductSlice))
				{
					var productSlice = inItem as ProductSlice;
					if (ProvenanceEnum.ImportFromCsv == productSlice.Provenance)
					{
						returnTemplate = CustomProductDataTemplate;
					}
				}
				if (returnTemplate == null)
				{
					returnTemplate = ProductDataTemplate;
				}
			}
			// Items of any other type get null.
			return returnTemplate;
		}
	}
}
