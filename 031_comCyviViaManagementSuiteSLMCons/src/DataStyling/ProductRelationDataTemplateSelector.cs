/*
 * Picks a display template for a computer usage record from its product relationship, falling back
 * to the "none" template for anything else.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
	public class ProductRelationDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ProdRelationNoneDataTemplate { get; set; }
		public DataTemplate ProdRelationStandaloneDataTemplate { get; set; }
		public DataTemplate ProdRelationOneOfASuiteDataTemplate { get; set; }
		public DataTemplate ProdRelationSuiteDataTemplate { get; set; }

		public override DataTemplate SelectTemplate(Object inItem, DependencyObject inContainer)
		{
			// The none template also covers a null item or container, items that are not
			// ComputerUsage, and any relationship value outside the three cases below.
			var returnTemplate = ProdRelationNoneDataTemplate;
			if (inItem != null && inContainer != null)
			{
				var type = inItem.GetType();
				// IsAssignableFrom also accepts subclasses of ComputerUsage.
				if (typeof(Model.ComputerUsage).IsAssignableFrom(type))
				{
					var cu = inItem as Model.ComputerUsage;
					switch (cu.ProductRelationship)
					{
						case Model.ProductRelationEnum.Standalone:
							returnTemplate = ProdRelationStandaloneDataTemplate;
							break;
						case Model.ProductRelationEnum.SuiteComponent:
							returnTemplate = ProdRelationOneOfASuiteDataTemplate;
							break;
						case Model.ProductRelationEnum.Suite:
							returnTemplate = ProdRelationSuiteDataTemplate;
							break;
					}
				}
			}

			return returnTemplate;
		}
	}
}
