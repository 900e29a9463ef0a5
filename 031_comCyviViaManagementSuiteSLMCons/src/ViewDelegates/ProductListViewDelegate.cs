/*
 * Feeds the product list to two list boxes on the main form and keeps their selection in step. The
 * full list arrives through SetProductList; a CSV-only subset is built on the next refresh and
 * shown when ShowAutoProducts is off. Name search walks whichever list is shown, starting past the
 * current match and wrapping to the top. Add, edit and delete go to the controller, delete only
 * after confirmation.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using Slices;


namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	public class ProductListViewDelegate : SLMViewDelegate, IProductListViewDelegate
	{
		/// <summary>
		/// Full list; null until SetProductList is first called, yet refresh and search dereference
		/// it.
		/// </summary>
		IProductSlice[] _pSlices;
		/// <summary>
		/// CSV-imported subset, reset to null whenever the full list changes.
		/// </summary>
		private IProductSlice[] _filteredProductSlices;
		/// <summary>
		/// Last non-null selection, kept so a refresh can restore it after rebinding clears the
		/// boxes.
		/// </summary>
		private IProductSlice _previouslySelectedProductSlice;
		private bool _showAutoProducts = true;


		public ProductListViewDelegate(SLM_form SLMForm) : base(SLMForm)
		{
		}

		public void RefreshProductListView()
		{
			// Built even while auto products are shown, so it is ready when the flag is switched
			// off.
			if (null == _filteredProductSlices)
			{
				_filteredProductSlices = FilterProductSlices(this._pSlices);
			}
			IProductSlice selectedItem = UIbase.ProductListBox.SelectedItem as IProductSlice;
			if (null != selectedItem)
			{
				_previouslySelectedProductSlice = selectedItem;
			}
			IProductSlice[] prods = this.ShowAutoProducts ? _pSlices : _filteredProductSlices;

			UIbase.ProductListBox.ItemsSource = null;
			UIbase.ProductListBox.Items.Clear();
			UIbase.ProductListBox.ItemsSource = prods;
			this.ResetScroll(UIbase.ProductListBox);

			UIbase.ProductListBox1.ItemsSource = null;
			UIbase.ProductListBox1.Items.Clear();
			UIbase.ProductListBox1.ItemsSource = prods;
			this.ResetScroll(UIbase.ProductListBox1);
			this.SetSelectionToProductSlice(_previouslySelectedProductSlice);

		}

		#region trigger methods
		public void AddProduct(Object sender, RoutedEventArgs args)
		{
			SLMController.ProductAddRequested();
		}


		public void EditProduct(Object sender, RoutedEventArgs args)
		{

			if (null != SelectedProduct)
				SLMController.ProductEditRequested();
			else
				MessageBox.Show(UIContainer.getString("SLM.noProductSelected"), UIContainer.getString("SLM.editProductHeader"), MessageBoxButton.OK);

		}



		/// <summary>
		/// The prompt includes the product's name; only an explicit Yes triggers the controller's
		/// delete.
		/// </summary>
		public void DeleteProduct()
		{
			if (null != SelectedProduct)
			{
				bool? res = Message_Confirmation.ShowYesOrNo(UIContainer.getString("SLM.validateDeleteProduct", SelectedProduct.Name), string.Empty);
				if (res == true)
				{
					SLMController.ProductDeleteRequested();
				}
			}
		}
		#endregion
		/// <summary>
		/// Works on ProductListView, not the two list boxes filled by RefreshProductListView; the
		/// setter compares with == and does not stop, so the last equal item is selected.
		/// </summary>
		public ProductSlice SelectedLicenseListItem
		{
			get
			{
				ProductSlice selectedItem = null;
				if (UIbase.ProductListView.SelectedIndex >= 0)
				{
					selectedItem = (ProductSlice)UIbase.ProductListView.SelectedItem;
				}
				return selectedItem;
			}
			set
			{
				foreach (ProductSlice aProd in UIbase.ProductListView.Items)
				{
					if (aProd == value)
						UIbase.ProductListView.SelectedItem = aProd;
				}
			}
		}

		public IProductSlice SelectedProduct
		{
			get
			{
				ProductSlice selectedItem = null;
				if (UIbase.ProductListBox.SelectedIndex >= 0)
				{
					selectedItem = (ProductSlice)UIbase.ProductListBox.SelectedItem;
				}
				return selectedItem;
			}
			set
			{
				foreach (ProductSlice aProd in UIbase.ProductListBox.Items)
				{
					if (aProd == value)
					{
						UIbase.ProductListBox.SelectedItem = aProd;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Empty string when nothing is selected; the setter matches exact, case-sensitive names.
		/// </summary>
		public String SelectedProductListItemName
		{
			get
			{
				String itemString = "";
				if (UIbase.ProductListView.SelectedIndex >= 0)
				{
					ProductSlice selectedItem = (ProductSlice)UIbase.ProductListView.SelectedItem;
					itemString = selectedItem.Name;
				}
				return itemString;
			}

			set
			{
				foreach (ProductSlice aProd in UIbase.ProductListView.Items)
				{
					if (aProd.Name == value)
						UIbase.ProductListView.SelectedItem = aProd;
				}
			}
		}

		/// <summary>
		/// Case-insensitive substring test, so "pro" matches "Image Processor".
		/// </summary>
		private bool ProductMatchesString(IProductSlice slice, String inName)
		{
			bool rval = false;

			if (slice.Name.ToLowerInvariant().Contains(inName.ToLowerInvariant()))
			{
				rval = true;
			}

			return rval;
		}


		/// <summary>
		/// Starts at the selected index, one past it when that product already matches, so
		/// repeating the same search steps onward: with matches at 2 and 5 and index 2 selected,
		/// the search starts at 3 and finds 5.
		/// </summary>
		private int GetProductSearchStartIndex(String inName)
		{
			int startIndex = 0;
			if (UIbase.ProductListBox.SelectedIndex >= 0)
			{
				startIndex = UIbase.ProductListBox.SelectedIndex;
				IProductSlice[] pslices = this.ShowAutoProducts ? _pSlices : _filteredProductSlices;
				if (ProductMatchesString(pslices[startIndex], inName))
				{
					if (startIndex < pslices.Length)
					{
						startIndex++;
					}
				}
			}
			return startIndex;
		}

		/// <summary>
		/// Returns null for an empty fragment; otherwise the first match from the start index
		/// onward, and failing that the first match from the top, so the search wraps.
		/// </summary>
		public IProductSlice GetProductSliceByNameFragment(String inPrefix)
		{
			if (inPrefix.Length == 0)
			{
				return null;
			}

			IProductSlice productSlice = null;
			IProductSlice[] pSlices = this.ShowAutoProducts ? _pSlices : _filteredProductSlices;

			for (int i = GetProductSearchStartIndex(inPrefix); i < pSlices.Length && productSlice == null; ++i)
			{
				if (ProductMatchesString(pSlices[i], inPrefix))
				{
					productSlice = pSlices[i];
#pragma warning disable 153
					return productSlice;
#pragma warning restore 153
				}
			}
			for (int i = 0; i < pSlices.Length && productSlice == null; ++i)
			{
				if (ProductMatchesString(pSlices[i], inPrefix))
				{
					productSlice = pSlices[i];
#pragma warning disable 164
					return productSlice;
#pragma warning restore 164
				}
			}

			return productSlice;
		}


		public void SetSelectionToProductSlice(IProductSlice inProductSlice)
		{
			UIbase.ProductListBox.SelectedIndex = -1;
			UIbase.ProductListBox1.SelectedIndex = -1;
			UIbase.ProductListBox.SelectedItem = inProductSlice;
			UIbase.ProductListBox1.SelectedItem = inProductSlice;
		}



		public void SetProductList(IProductSlice[] slices)
		{
			this._pSlices = slices;
			this._filteredProductSlices = null;
			this.RefreshProductListView();
		}

		/// <summary>
		/// Maps an index among showable products to the product in _pSlices: with auto products
		/// hidden and CSV items at positions 1 and 4, index 1 returns the item at 4. An index past
		/// the showable count returns null.
		/// </summary>
		public IProductSlice GetProductSliceBySelectedIndex(int inIndex)
		{
			ProductSlice rval = null;

			if (inIndex >= 0 && inIndex < _pSlices.Length)
			{
				int indexOfShowableProduct = 0;
				foreach (ProductSlice aProd in _pSlices)
				{
					if (this.Showable(aProd))
					{
						if (indexOfShowableProduct == inIndex)
						{
							rval = aProd;
							break;
						}
						++indexOfShowableProduct;
					}
				}
			}

			return rval;
		}


		#region ShowAutoProducts
		/// <summary>
		/// Assigning a new value refreshes the view at once; assigning the current value does
		/// nothing.
		/// </summary>
		public bool ShowAutoProducts
		{
			get { return this._showAutoProducts; }
			set
			{
				if (this._showAutoProducts != value)
				{
					this._showAutoProducts = value;
					this.RefreshProductListView();
				}
			}
		}
		#endregion

		#region  FilterProductSlices
		private bool Showable(ProductSlice inProductSlice)
		{
			if (this._showAutoProducts)
			{
				return true;
			}

			if (ProvenanceEnum.ImportFromCsv == inProductSlice.Provenance)
			{
				return true;
			}

			return false;
		}

		private IProductSlice[] FilterProductSlices(IProductSlice[] unfilteredProductSlices)
		{
			List<IProductSlice> filteredList = new List<IProductSlice>();
			foreach (IProductSlice aSlice in unfilteredProductSlices)
			{
				if (ProvenanceEnum.ImportFromCsv == aSlice.Provenance)
				{
					filteredList.Add(aSlice);
				}
			}
			return filteredList.ToArray();
		}
		#endregion


	}
}
