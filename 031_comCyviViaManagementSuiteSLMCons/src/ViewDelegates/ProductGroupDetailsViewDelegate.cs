/*
 * Runs two modal dialogs for product groups: the group editor, opened by AddProductGroup or
 * EditProductGroup, and the product picker, opened by AddProductToGroup. Every method shares
 * _productGroup, the group under edit: removals change its product list while the editor is open,
 * and scrapeGroupForm writes the editor's final values back into it. Each dialog's owner is the
 * form's native window handle. Picker products come from the controller per manufacturer,
 * optionally narrowed to monitored ones.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View;




namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	public class ProductGroupDetailsViewDelegate : SLMViewDelegate, IProductGroupDetailsViewDelegate
	{
		/// <summary>
		/// Picker dialog, created by AddProductToGroup and read by GetSlices, so FillProductList
		/// needs that dialog to exist first.
		/// </summary>
		private product_group productView;

		private Add_Product_Group groupView;
		/// <summary>
		/// Set at the start of each editor session and read by every method that touches the
		/// group's products.
		/// </summary>
		private FullProductGroup _productGroup;
		private SLM_form baseForm;

		public ProductGroupDetailsViewDelegate(SLM_form SLMForm)
			: base(SLMForm)
		{
			this.baseForm = SLMForm;
		}

		#region product group forms private methods


		private void PrePopulateGroupFormControls(Add_Product_Group win)
		{
			win.lstProductView.Items.Clear();
		}

		private void PrePopulateProductFormControls(product_group win)
		{

			// ItemsSource is cleared before Items.Clear because WPF rejects direct Items changes
			// while a source is bound.
			win.cboManufacturer.ItemsSource = null;
			win.cboManufacturer.Items.Clear();

			ManufacturerSlice[] manufacturerSlices = SLMController.getManufacturerList();
			win.cboManufacturer.ItemsSource = manufacturerSlices;
			if (win.cboManufacturer.Items.Count > 0)
				win.cboManufacturer.SelectedIndex = 0;

		}

		private void LoadProductGroup(Add_Product_Group groupView, FullProductGroup productGroup)
		{
			groupView.GroupId = productGroup.ID;
			groupView.GroupType = productGroup.GroupType;
			groupView.txtName.Text = productGroup.Name;


			foreach (ProductSlice slice in productGroup.Products)
			{
				groupView.lstProductView.Items.Add(slice);
			}
		}

		/// <summary>
		/// Copies the editor's id, type, trimmed name and current list items into the shared
		/// _productGroup and returns that same instance.
		/// </summary>
		private FullProductGroup scrapeGroupForm(Add_Product_Group win)
		{
			_productGroup.ID = win.GroupId;
			_productGroup.GroupType = win.GroupType;
			_productGroup.Name = win.txtName.Text.Trim();

			List<ProductSlice> slices = new List<ProductSlice>();
			foreach (ProductSlice slice in win.lstProductView.Items)
			{
				slices.Add(slice);
			}
			_productGroup.Products = slices.ToArray();
			return _productGroup;
		}
		#endregion

		public void RequestAddProductToGroup(Object sender, RoutedEventArgs args)
		{
			SLMController.ProductGroupAddItemRequested(_productGroup);
		}

		/// <summary>
		/// Returns null when no manufacturer is selected; with "only monitored" checked it keeps
		/// just products whose status is Monitored, otherwise it returns the controller's array as
		/// is.
		/// </summary>
		private ProductSlice[] GetSlices()
		{

			ProductSlice[] prodSlices = null;

			ManufacturerSlice selManu = (ManufacturerSlice)productView.cboManufacturer.SelectedItem;
			if (selManu != null)
			{
				ProductSlice[] temp = SLMController.getProductListByManufacturer(selManu.ID);
				if (productView.checkBoxOnlyMonitored.IsChecked == true)
				{
					List<ProductSlice> thisSlice = new List<ProductSlice>();
					foreach (ProductSlice aProd in temp)
					{
						if (aProd.Status == ProductStatusEnum.Monitored)
							thisSlice.Add(aProd);
					}
					prodSlices = thisSlice.ToArray();
				}
				else
					prodSlices = temp;
			}

			return prodSlices;
		}

		public void FillProductList()
		{
			productView.lstProductView.ItemsSource = null;
			productView.lstProductView.Items.Clear();
			productView.lstProductView.ItemsSource = GetSlices();
		}

		#region trigger methods
		public void product_group_ManufacturerListBox_SelectionChanged(Object sender, RoutedEventArgs args)
		{
			FillProductList();
		}
		#endregion


		/// <summary>
		/// On OK the ref argument receives the scraped group, which is the very object passed in,
		/// now updated; on cancel it is set to null.
		/// </summary>
		public bool EditProductGroup(ref FullProductGroup productGroup)
		{
			this._productGroup = productGroup;
			groupView = new Add_Product_Group();
			groupView.parentForm = UIContainer;
			groupView.ProductGroupWindowLabel.Content = Properties.Resources.EditProductGroup;
			PrePopulateGroupFormControls(groupView);
			LoadProductGroup(groupView, productGroup);
			WindowInteropHelper helper = new WindowInteropHelper(groupView);
			helper.Owner = this.baseForm.Handle;

			bool? rval = groupView.ShowDialog();
			if (rval == true)
			{
				productGroup = scrapeGroupForm(groupView);
			}
			else
				productGroup = null;

			return rval.Value;
		}
		/// <summary>
		/// Starts from a new empty custom group with id 0 and an empty name, so nothing is loaded
		/// into the editor; on OK the out value is that object filled from the dialog, otherwise
		/// null.
		/// </summary>
		public bool AddProductGroup(out FullProductGroup productGroup)
		{
			_productGroup = new FullProductGroup("", 0, GroupTypeEnum.Custom, new ProductSlice[0]);
			groupView = new Add_Product_Group();
			groupView.parentForm = UIContainer;
			PrePopulateGroupFormControls(groupView);

			WindowInteropHelper helper = new WindowInteropHelper(groupView);
			helper.Owner = this.baseForm.Handle;

			bool? rval = groupView.ShowDialog();


			if (rval == true)
			{
				productGroup = scrapeGroupForm(groupView);
			}
			else
				productGroup = null;


			return rval.Value;
		}


		/// <summary>
		/// On OK, appends every product selected in the picker to the passed group's array, without
		/// dropping ones already in the group. The wait cursor is shown only while the manufacturer
		/// list loads.
		/// </summary>
		public bool DeleteProductGroup(ProductGroup productGroup)
		{
			return Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.ValidateDeleteProductGroup", productGroup.Name), "") == true;
		}

		public bool AddProductToGroup(ref FullProductGroup productGroup)
		{

			productView = new product_group();
			productView.ownerDelegate = this;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			PrePopulateProductFormControls(productView);
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

			WindowInteropHelper helper = new WindowInteropHelper(productView);
			helper.Owner = this.baseForm.Handle;

			bool? rval = productView.ShowDialog();


			if (rval == true)
			{
				//update product group with new prod info
				List<ProductSlice> slices = new List<ProductSlice>(productGroup.Products);

				foreach (ProductSlice aProduct in productView.lstProductView.SelectedItems)
				{
					slices.Add(aProduct);
				}
				productGroup.Products = slices.ToArray();
			}

			return rval.Value;
		}

		/// <summary>
		/// Rebuilds the group's products without those selected in the editor list, then refreshes
		/// that list; with no selection nothing changes.
		/// </summary>
		public void RemoveProductFromGroup()
		{
			List<ProductSlice> prodList = new List<ProductSlice>();
			System.Collections.IList selectedProds = this.groupView.lstProductView.SelectedItems;
			if ((null != selectedProds) && (0 < selectedProds.Count))
			{
				foreach (ProductSlice slice in this._productGroup.Products)
				{
					if (false == selectedProds.Contains(slice))
						prodList.Add(slice);

				}

				this._productGroup.Products = prodList.ToArray();
				SetProductGroupProductList(this._productGroup.Products);
			}
		}

		public void SetProductGroupProductList(ProductSlice[] slices)
		{
			groupView.lstProductView.Items.Clear();
			foreach (ProductSlice slice in slices)
			{
				groupView.lstProductView.Items.Add(slice);
			}
			_productGroup.Products = slices;
		}

		internal bool IsProductGroupNameValid(int id, string newName)
		{

			return SLMController.IsProductGroupNameValid(id, newName);
		}
	}
}
