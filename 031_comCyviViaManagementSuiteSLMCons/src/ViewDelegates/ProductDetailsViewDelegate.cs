/*
 * Builds, shows and reads back the WPF Add_Product dialog for one product, owned by the Windows
 * Forms console window. The public entry points ViewProduct, EditProduct and AddProduct each
 * follow the same path: create a fresh dialog, pre-populate its controls (the manufacturer list
 * and either the editable or the read-only layout), load a product into it, then show it modally.
 * After an OK, scrapeForm reads the controls back into a new Product that replaces the caller's
 * reference. The remaining public methods are called while the dialog is open, to reload suite
 * candidates and to add, remove or search detection files. Lists are appended to rather than
 * replaced, so the pre-populate step must always run before a product is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using System.Windows.Interop;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	/// <summary>
	/// Works as the view-side helper for the product dialog, calling SLMController for
	/// manufacturers, products and file searches.
	/// </summary>
	public class ProductDetailsViewDelegate : SLMViewDelegate, IProductDetailsViewDelegate
	{
		/// <summary>
		/// The console form that owns every dialog opened here; its handle becomes the owner of
		/// each WPF window.
		/// </summary>
		private SLM_form baseForm;
		
		/// <summary>
		/// The max number of matches to retrieve from the file search.
		/// </summary>
		public static int MAX_RETRIEVED_MATCHES = 1000;
		
		/// <summary>
		/// ProductDetailsViewDelegate ctor
		/// </summary>
		/// <param name="SLMForm"></param>
		public ProductDetailsViewDelegate(SLM_form SLMForm)
			: base(SLMForm)
		{
			// Kept separately from the base class so that dialogs can be parented to it and given
			// to the form as parentForm.
			baseForm = SLMForm;
		}
		
		/// <summary>
		/// Pre-populates the form
		/// </summary>
		/// <param name="win">an instance of the Add_Product form</param>		
		private void PrePopulateFormControls(Add_Product win)
		{
			// Sets the dialog's back reference, then clears the combo and both file lists so that
			// later loaders, which only append, start from an empty state.
			win.parentForm = baseForm;

			win.cboManufacturer.Items.Clear();
			win.lstInstallationFiles.Items.Clear();
			win.lstUsageFiles.Items.Clear();
			
			// The manufacturer combo is filled with ManufacturerSlice objects; later code casts
			// SelectedItem back to ManufacturerSlice and matches suite products by the selected
			// manufacturer's ID.
			ManufacturerSlice[] manufacturerList = SLMController.getManufacturerList();
			foreach (ManufacturerSlice aManufacturer in manufacturerList)
			{
				win.cboManufacturer.Items.Add(aManufacturer);
			}
		}

		/// <summary>
		/// Prepopulates the read-only form
		/// </summary>
		/// <param name="win"></param>
		private void PrePopulateFormControls_ReadOnly(Add_Product win)
		{
			// Fills the same manufacturer combo as the editable path, because the read-only
			// loaders still set its text and read its selection; the remaining steps swap each
			// editable control for its read-only twin.
			win.parentForm = baseForm;

			win.cboManufacturer.Items.Clear();
			
			ManufacturerSlice[] manufacturerList = SLMController.getManufacturerList();
			foreach (ManufacturerSlice aManufacturer in manufacturerList)
			{
				win.cboManufacturer.Items.Add(aManufacturer);
			}

			win.txtProductName.Visibility = Visibility.Hidden;
			win.txtProductName_ReadOnly.Visibility = Visibility.Visible;

			win.cboManufacturer.Visibility = Visibility.Hidden;
			win.cboManufacturer_ReadOnly.Visibility = Visibility.Visible;

			win.ProductTypeRadioGroupPanel.Visibility = Visibility.Hidden;
			win.ProductTypeRadioGroupPanel_ReadOnly.Visibility = Visibility.Visible;

			win.txtVersion.Visibility = Visibility.Hidden;
			win.txtVersion_ReadOnly.Visibility = Visibility.Visible;

			win.ProductStatusRagioGroupPanel.Visibility = Visibility.Hidden;
			win.ProductStatusRagioGroupPanel_ReadOnly.Visibility = Visibility.Visible;

			win.MatchingMode_StackPanel.Visibility = Visibility.Hidden;
			win.MatchingMode_StackPanel_ReadOnly.Visibility = Visibility.Visible;

			win.SuiteProductListView.Visibility = Visibility.Hidden;
			win.SuiteProductListView_ReadOnly.Visibility = Visibility.Visible;

			// The file add/remove panels are collapsed, so they take no layout space; the suite
			// panel is only hidden.
			win.InstallationAddRemove_StackPanel.Visibility = Visibility.Collapsed;
			win.UsageFiles_AddRemove_StackPanel.Visibility = Visibility.Collapsed;
			win.SuiteInstallationAddRemove_StackPanel.Visibility = Visibility.Hidden;

			win.EditableExitButtonsPanel.Visibility = Visibility.Hidden;
			win.ReadOnlyExitButtonsPanel.Visibility = Visibility.Visible;
		}
		
		/// <summary>
		/// Loads the given product into the form, or a new product if none is given
		/// </summary>
		/// <param name="win">an instance of the Add_Product form</param>		
		/// <param name="product">the product</param>
		private void PreLoadProduct(Add_Product win, Product product)
		{
			// A null product falls through to the new-product defaults; otherwise where the
			// product came from decides how much of it may be edited.
			if (null == product || null == win)
			{
				LoadNewProduct(win);
			}    			
			else
			{
				if (ProductProvenanceEnum.ScanData == product.Provenance)
				{
					// This product comes from scan data.  Load the product
					// details, but disable editing of all fields other than Status.
					LoadNonCustomProductDetail(product, win);
				}
				else
				{
					// This product is custom.  Load the product
					// details and allow full editing.
					LoadProductDetail(product, win);
				}
			}
		}

		/// <summary>
		/// Preloads a product with read-only access
		/// </summary>
		/// <param name="win">form with which to load product</param>
		/// <param name="product"></param>
		private void PreLoadProduct_ReadOnly(Add_Product win, Product product)
		{
			// The read-only path makes no provenance check, because every field is shown as a
			// label anyway.
			LoadProductDetail_ReadOnly(product, win);
		}
		
		private void LoadNonCustomProductDetail(Product product, Add_Product win)
		{
			// Runs the full editable load first so that every field holds the product's values,
			// and only then disables controls; the status radio buttons are left enabled, so
			// status is the one value a scan-data product can change.
			LoadProductDetail(product, win);
			
			// Disable all fields except Status
			win.txtProductName.IsEnabled = false;
			win.txtVersion.IsEnabled = false;
			win.cboManufacturer.IsEnabled = false;
			win.optProductTypeSingle.IsEnabled = false;
			win.optProductTypeSuite.IsEnabled = false;
			win.optProductTypeDynamic.IsEnabled = false;
			win.installationStack.IsEnabled = false;
			win.MatchingMode_StackPanel.IsEnabled = false;
		}

		/// <summary>
		/// Loads a new product
		/// </summary>
		/// <param name="win"></param>
		private void LoadNewProduct(Add_Product win)
		{
			// An ID of zero marks the product as new; scrapeForm passes win.ProductId straight
			// into the Product it builds.
			win.ProductId = 0;
			SetProductTypeField(win, ProductTypeEnum.Single);
			SetProductStatusField(win, ProductStatusEnum.Monitored);
			SetProductProvenance(win, ProductProvenanceEnum.UserApplication);
		}

		private void SetProductProvenance(Add_Product win, ProductProvenanceEnum productProvenanceEnum)
		{
			// Kept on the dialog so that AddInstallationFile, AddUsageFile and scrapeForm can read
			// it later.
			win.Provenance = productProvenanceEnum;
		}
		
		private void LoadProductDetail(Product product, Add_Product win)
		{
			// Order matters: text fields set the manufacturer combo, which the suite step reads,
			// and the type field decides which detection panels are shown before the files are
			// filled in.
			win.ProductId = product.ID;
			SetProductProvenance(win, product.Provenance);

			// wire up
			SetTextFields(win, product);
			SetProductTypeField(win, product.ProductType);
			
			if (ProductTypeEnum.Suite == product.ProductType)
			{
				SelectSuiteProducts(win, product);
			}
			
			SetProductStatusField(win, product.Status);
			SetInstallationFiles(win, product);
			SetUsageFiles(win, product);
		}

		/// <summary>
		/// Loads the product details with read-only access
		/// </summary>
		/// <param name="product"></param>
		/// <param name="win"></param>
		private void LoadProductDetail_ReadOnly(Product product, Add_Product win)
		{
			// Mirrors LoadProductDetail but writes label contents; usage files go into the same
			// list view in both modes.
			win.ProductId = product.ID;
			SetProductProvenance(win, product.Provenance);

			SetTextFields_ReadOnly(win, product);
			SetProductTypeField_ReadOnly(win, product.ProductType);
			
			if (ProductTypeEnum.Suite == product.ProductType)
			{
				SelectSuiteProducts_ReadOnly(win, product);
			}

			SetProductStatusField_ReadOnly(win, product.Status);
			SetInstallationFiles_ReadOnly(win, product);
			SetUsageFiles(win, product);
		}
		
		private void SelectSuiteProducts(Add_Product win, Product product)
		{
			/* Re-load the items according to what manufacturer is selected */
			LoadSuiteProductsByManufacturer(win);

			foreach (ProductSlice child in product.SuiteProductList)
			{
				SuiteProductSlice item = GetSuiteProductSlice(win, child);

				// A member with no matching item (for example, one from another manufacturer)
				// gives null, which Contains rejects, so it is skipped.
				if (win.SuiteProductListView.Items.Contains(item))
				{
					win.SuiteProductListView.SelectedItems.Add(item);
				}
			}

			win.ShowRightSidePanel(true);
			win.ShowSuiteDetection(true);
		}

		/// <summary>
		/// Selects a suite product with read-only access
		/// </summary>
		/// <param name="win"></param>
		/// <param name="product"></param>
		private void SelectSuiteProducts_ReadOnly(Add_Product win, Product product)
		{
			// Needs a manufacturer selection, which the text step sets first; with none, the
			// method returns before showing the suite panels.
			if (null == win.cboManufacturer.SelectedItem)
			{
				return;
			}

			if (0 < product.SuiteProductList.Count)
			{
				ManufacturerSlice manSlice = (ManufacturerSlice)win.cboManufacturer.SelectedItem;
				int manID = manSlice.ID;

				win.SuiteProductListView_ReadOnly.ItemsSource = null;
				ObservableCollection<SuiteProductSlice> suiteProductSlices = new ObservableCollection<SuiteProductSlice>();

				// Unlike the editable path, the read-only list is built from the product's own
				// stored members, not from the manufacturer's catalogue; the product itself and
				// any Dynamic or Suite members are left out, the same rule used when loading
				// candidates.
				foreach (ProductSlice prodSlice in product.SuiteProductList)
				{
					if (prodSlice.ID != win.ProductId && 
						((ProductTypeEnum.Dynamic != prodSlice.ProductType) && (ProductTypeEnum.Suite != prodSlice.ProductType)))
					{
						SuiteProductSlice suiteSlice = new SuiteProductSlice();
						suiteSlice.Name = prodSlice.Name;
						suiteSlice.ID = prodSlice.ID;
						suiteSlice.IsSelected = false;
						suiteSlice.Version = prodSlice.Version;

						suiteProductSlices.Add(suiteSlice);
					}
				}

				// Assigning a fresh collection after clearing ItemsSource replaces the whole list
				// in one step.
				win.SuiteProductListView_ReadOnly.ItemsSource = suiteProductSlices;
			}

			win.ShowRightSidePanel(true);
			win.ShowSuiteDetection(true);
		}

		/// <summary>
		/// Gets the suite product slice
		/// </summary>
		/// <param name="win"></param>
		/// <param name="slice"></param>
		/// <returns></returns>
		private SuiteProductSlice GetSuiteProductSlice(Add_Product win, ProductSlice slice)
		{
			// Matches by ID rather than by reference, because the list holds new SuiteProductSlice
			// objects and not the product's ProductSlice members.
			foreach (SuiteProductSlice aSlice in win.SuiteProductListView.Items)
			{
				if (aSlice.ID == slice.ID)
				{
					return aSlice;
				}
			}
			
			return null;
		}
		
		private void SetTextFields(Add_Product win, Product product)
		{
			win.txtProductName.Text = product.Name;
			// Setting the combo's Text rather than SelectedItem also works for a manufacturer name
			// that is not among the loaded items.
			win.cboManufacturer.Text = product.Manufacturer.Name;
			win.txtVersion.Text = product.Version.ToString();
		}

		/// <summary>
		/// Fills the text fields with read-only data
		/// </summary>
		/// <param name="win"></param>
		/// <param name="product"></param>
		private void SetTextFields_ReadOnly(Add_Product win, Product product)
		{
			win.txtProductName_ReadOnly.Content = product.Name;
			// The hidden editable combo is also set, because SelectSuiteProducts_ReadOnly checks
			// its selection.
			win.cboManufacturer.Text = product.Manufacturer.Name;
			win.cboManufacturer_ReadOnly.Content = product.Manufacturer.Name;
			win.txtVersion_ReadOnly.Content = product.Version.ToString();
		}

		private void SetUsageFiles(Add_Product win, Product product)
		{
			// Appends to the list, relying on the pre-populate step having cleared it; usage files
			// are shown whatever the product type.
			if (product.UsageFiles.Count > 0)
			{
				foreach (FileSlice aFile in product.UsageFiles)
				{
					win.lstUsageFiles.Items.Add(aFile);
				}
			}
		}
		
		private void SetInstallationFiles(Add_Product win, Product product)
		{
			// Each radio button is set from its own comparison, so a MatchingType that is neither
			// Any nor All leaves both unchecked.
			win.Product_MatchAny_Radio.IsChecked = (product.MatchingType == MatchingTypeEnum.Any);
			win.Product_MatchAll_Radio.IsChecked = (product.MatchingType == MatchingTypeEnum.All);
						
			if (product.InstallationFiles.Count > 0)
			{
				foreach (FileSlice aFile in product.InstallationFiles)
				{
					win.lstInstallationFiles.Items.Add(aFile);
				}
			}
		}

		private void SetInstallationFiles_ReadOnly(Add_Product win, Product product)
		{
			if (product.MatchingType == MatchingTypeEnum.Any)
			{
				// The label text comes from the resource strings; any other matching type leaves
				// the label unchanged.
				win.MatchingMode_StackPanel_ReadOnly.Content = Resources.InstallationFileMatchingAny;
			}
			else if (product.MatchingType == MatchingTypeEnum.All)
			{
				win.MatchingMode_StackPanel_ReadOnly.Content = Resources.InstallationFileMatchingAll;
			}

			if (product.InstallationFiles.Count > 0)
			{
				foreach (FileSlice aFile in product.InstallationFiles)
				{
					win.lstInstallationFiles.Items.Add(aFile);
				}
			}
		}
		
		private void SetProductStatusField(Add_Product win, ProductStatusEnum productStatus)
		{
			// The "newly discovered" button is shown only when that is the current status, so it
			// cannot be chosen for a product that has another status; unknown statuses fall back
			// to Monitored.
			if (productStatus == ProductStatusEnum.NewlyDiscovered)
			{
				win.optStatusNew.IsChecked = true;
				win.optStatusNew.Visibility = Visibility.Visible;
			}
			else if (productStatus == ProductStatusEnum.Monitored)
			{
				win.optStatusMonitored.IsChecked = true;
				win.optStatusNew.Visibility = Visibility.Hidden;
			}
			else if (productStatus == ProductStatusEnum.Ignored)
			{
				win.optStatusIgnored.IsChecked = true;
				win.optStatusNew.Visibility = Visibility.Hidden;
			}
			else
			{
				win.optStatusMonitored.IsChecked = true;
				win.optStatusNew.Visibility = Visibility.Hidden;
			}
		}

		private void SetProductStatusField_ReadOnly(Add_Product win, ProductStatusEnum productStatus)
		{
			// Still checks the hidden radio buttons, so the editable controls agree with the label
			// shown.
			if (productStatus == ProductStatusEnum.NewlyDiscovered)
			{
				win.optStatusNew.IsChecked = true;
				win.ProductStatusRagioGroupPanel_ReadOnly.Content = Resources.ProductStatusNewlyDiscovered;
			}
			else if (productStatus == ProductStatusEnum.Monitored)
			{
				win.optStatusMonitored.IsChecked = true;
				win.ProductStatusRagioGroupPanel_ReadOnly.Content = Resources.ProductStatusMonitored;
			}
			else if (productStatus == ProductStatusEnum.Ignored)
			{
				win.optStatusIgnored.IsChecked = true;
				win.ProductStatusRagioGroupPanel_ReadOnly.Content = Resources.ProductStatusIgnored;
			}
			else
			{
				win.optStatusMonitored.IsChecked = true;
				win.ProductStatusRagioGroupPanel_ReadOnly.Content = Resources.ProductStatusMonitored;
			}
		}

		private void SetProductTypeField(Add_Product win, ProductTypeEnum productType)
		{
			// Single shows file detection, Suite shows member selection instead, and Dynamic hides
			// the right-hand panel entirely; any other value changes nothing.
			if (productType == ProductTypeEnum.Single)
			{
				win.optProductTypeSingle.IsChecked = true;
				win.ShowRightSidePanel(true);
				win.ShowProductDetection(true);
				win.ShowSuiteDetection(false);
			}
			else if (productType == ProductTypeEnum.Suite)
			{
				win.optProductTypeSuite.IsChecked = true;
				win.ShowRightSidePanel(true);
				win.ShowProductDetection(false);
				win.ShowSuiteDetection(true);
			}
			else if (productType == ProductTypeEnum.Dynamic)
			{
				win.optProductTypeDynamic.IsChecked = true;
				win.ShowRightSidePanel(false);
				win.ShowProductDetection(false);
				win.ShowSuiteDetection(false);
			}
		}

		/// <summary>
		/// Sets the product type field in a read-only context
		/// </summary>
		/// <param name="win"></param>
		/// <param name="productType"></param>
		private void SetProductTypeField_ReadOnly(Add_Product win, ProductTypeEnum productType)
		{
			// Same panel rules as the editable version, plus the resource label text for the type.
			if (productType == ProductTypeEnum.Single)
			{
				win.optProductTypeSingle.IsChecked = true;
				win.ProductTypeRadioGroupPanel_ReadOnly.Content = Resources.ProductTypeSingle;
				win.ShowRightSidePanel(true);
				win.ShowProductDetection(true);
				win.ShowSuiteDetection(false);
			}
			else if (productType == ProductTypeEnum.Suite)
			{
				win.optProductTypeSuite.IsChecked = true;
				win.ProductTypeRadioGroupPanel_ReadOnly.Content = Resources.ProductTypeSuite;
				win.ShowRightSidePanel(true);
				win.ShowProductDetection(false);
				win.ShowSuiteDetection(true);
			}
			else if (productType == ProductTypeEnum.Dynamic)
			{
				win.optProductTypeDynamic.IsChecked = true;
				win.ProductTypeRadioGroupPanel_ReadOnly.Content = Resources.ProductTypeDynamic;
				win.ShowRightSidePanel(false);
				win.ShowProductDetection(false);
				win.ShowSuiteDetection(false);
			}
		}

		/// <summary>
		/// Returns null only for a missing dialog; otherwise it builds a Product from the controls,
		/// with the category always Unknown, an empty discovery list, and the ID and provenance
		/// kept on the dialog.
		/// </summary>
		private Product scrapeForm(Add_Product win)
		{
			if (null == win)
			{
				return null;
			}

			SoftwareTypeEnum productCategory = SoftwareTypeEnum.Unknown;
			ProductTypeEnum productType = ProductTypeEnum.Single;
			productType = GetProductType(win);
			
			ProductStatusEnum productStatus = ProductStatusEnum.Monitored;
			productStatus = GetStatus(win);

			MatchingTypeEnum matchingType;
			// IsChecked is a nullable bool, so only an explicit true selects All; false or null
			// gives Any.
			matchingType = (win.Product_MatchAll_Radio.IsChecked == true) ? MatchingTypeEnum.All : MatchingTypeEnum.Any;

			List<FileSlice> installationFilesList = new List<FileSlice>();
			installationFilesList = GetFileList(win.lstInstallationFiles.Items);

			List<FileSlice> usageFilesList = new List<FileSlice>();
			usageFilesList = GetFileList(win.lstUsageFiles.Items);

			List<FileSlice> discoveryFilesList = new List<FileSlice>();

			ManufacturerSlice manufacturer = GetManufacturer(win);
            Product product = new Product(win.ProductId, win.txtProductName.Text.Trim(), manufacturer, 
				                          productCategory, productType, matchingType,  
				                          win.txtVersion.Text.Trim(), productStatus,
				                          installationFilesList, usageFilesList, discoveryFilesList, string.Empty, win.Provenance);
			
			// Suite members are attached only for suites, so a product switched away from Suite
			// carries none of its old selection.
			if (ProductTypeEnum.Suite == productType)
			{
				List<ProductSlice> suiteProductList = GetSelectedSuiteProductList(win);
				product.SuiteProductList = suiteProductList;
			}

			return product;
		}

		private ManufacturerSlice GetManufacturer(Add_Product win)
		{
			ManufacturerSlice manufacturer = null;

			// A selected manufacturer with an ID of zero or less is treated as unsaved and
			// dropped. For example, if the user types a name such as "NewMaker" that is not in the
			// list, nothing is selected and a new slice ("NewMaker", 0) is returned; if the text
			// is blank, the unknown manufacturer is used.
			if (null != win.cboManufacturer.SelectedItem)
			{
				manufacturer = win.cboManufacturer.SelectedItem as ManufacturerSlice;

				if(0 >= manufacturer.ID)
				{
                    manufacturer = null;
				}
			}
			if (null == manufacturer)
			{
				if (null != win.cboManufacturer.Text && string.Empty != win.cboManufacturer.Text.Trim())
				{
					manufacturer = new ManufacturerSlice(win.cboManufacturer.Text, 0);
				}
				else
				{
					manufacturer = FindUnknownManufacturer();
				}
			}

			return manufacturer;
		}

		private ManufacturerSlice FindUnknownManufacturer()
		{
			// Looks for an exact, case-sensitive name match in the controller's list; with no
			// match, a new slice with ID 0 is returned instead.
			ManufacturerSlice[] manufacturerList = SLMController.getManufacturerList();
			foreach (ManufacturerSlice aManufacturer in manufacturerList)
			{
				if ("unknown manufacturer" == aManufacturer.Name)
				{
					return aManufacturer;
				}
			}
			return new ManufacturerSlice("", 0);
		}
		
		private List<FileSlice> GetFileList(ItemCollection collection)
		{
			// Every item in the collection must be a FileSlice, because the foreach casts each
			// one; the list is presized to the item count.
			List<FileSlice> fileList = new List<FileSlice>(collection.Count);

			foreach (FileSlice item in collection)
			{
				fileList.Add(item);
			}

			return fileList;
		}

		private ProductStatusEnum GetStatus(Add_Product win)
		{
			ProductStatusEnum productStatus = ProductStatusEnum.Monitored;
			
			// Checked in a fixed order (Monitored, Ignored, New) with Monitored as the default, so
			// if more than one button is somehow checked, the earlier one wins.
			if (win.optStatusMonitored.IsChecked.Value)
			{
				productStatus = ProductStatusEnum.Monitored;
			}
			else if (win.optStatusIgnored.IsChecked.Value)
			{
				productStatus = ProductStatusEnum.Ignored;
			}
			else if (win.optStatusNew.IsChecked.Value)
			{
				productStatus = ProductStatusEnum.NewlyDiscovered;
			}

			return productStatus;
		}

		private ProductTypeEnum GetProductType(Add_Product win)
		{
			ProductTypeEnum productType = ProductTypeEnum.Single;
			
			// Same precedence pattern as GetStatus, with Single as the default when no type button
			// is checked.
			if (win.optProductTypeSingle.IsChecked.Value)
			{
				productType = ProductTypeEnum.Single;
			}
			else if (win.optProductTypeSuite.IsChecked.Value)
			{
				productType = ProductTypeEnum.Suite;
			}
			else if (win.optProductTypeDynamic.IsChecked.Value)
			{
				productType = ProductTypeEnum.Dynamic;
			}

			return productType;
		}
		
		private List<ProductSlice> GetSelectedSuiteProductList(Add_Product win)
		{
			List<ProductSlice> suiteProducts = new List<ProductSlice>(); 
			
			// Only the rows currently selected in the list view become suite members, copied into
			// new ProductSlice objects carrying the ID, name and version.
			foreach (SuiteProductSlice item in win.SuiteProductListView.SelectedItems)
			{
				ProductSlice prodSlice = new ProductSlice();
				prodSlice.ID = item.ID;
				prodSlice.Name = item.Name;
				prodSlice.Version = item.Version;
				suiteProducts.Add(prodSlice);
			}
			
			return suiteProducts;
		}

		private static int CompareProductsFromManufacturer(ProductSlice x, ProductSlice y)
		{
			// Sorts by name, then by version for equal names; for example, two entries both named
			// "Alpha" are ordered by their Version comparison alone.
			int nameSort = x.Name.CompareTo(y.Name);
			
			if (0 == nameSort)
			{
				nameSort = x.Version.CompareTo(y.Version);
			}
			return nameSort;
		}

		public void LoadSuiteProductsByManufacturer(Add_Product win)
		{
			if (null == win.cboManufacturer.SelectedItem)
			{
				return;
			}

			if (null != win.cboManufacturer.SelectedItem)
			{
				ManufacturerSlice manSlice = (ManufacturerSlice)win.cboManufacturer.SelectedItem;
				int manID = manSlice.ID;

				// WPF does not allow Items to be changed while ItemsSource is set, so the source
				// is detached before the clear.
				win.SuiteProductListView.ItemsSource = null;
				win.SuiteProductListView.Items.Clear();

				// Manufacturers with an ID of zero or less (typed or unsaved) get an empty list,
				// because there is nothing in the catalogue to look up.
				if (0 < manID)
				{
					List<ProductSlice> suiteProductList = new List<ProductSlice>(SLMController.getProductListByManufacturer(manID));

					suiteProductList.Sort(CompareProductsFromManufacturer);

					ObservableCollection<SuiteProductSlice> suiteProductSlices = new ObservableCollection<SuiteProductSlice>();
					// The collection is bound before it is filled, so each Add reaches the list
					// view through change notification.
					win.SuiteProductListView.ItemsSource = suiteProductSlices;
					
					foreach (ProductSlice prodSlice in suiteProductList)
					{
						// Excludes the product being edited and any Dynamic or Suite product, so a
						// suite can only contain single products and never itself.
						if (prodSlice.ID != win.ProductId && 
						   ((ProductTypeEnum.Dynamic != prodSlice.ProductType) && (ProductTypeEnum.Suite != prodSlice.ProductType)))
						{
							SuiteProductSlice suiteSlice = new SuiteProductSlice();
							suiteSlice.Name = prodSlice.Name;
							suiteSlice.ID = prodSlice.ID;
							suiteSlice.IsSelected = false;
							suiteSlice.Version = prodSlice.Version;

							suiteProductSlices.Add(suiteSlice);
						}
					}
				}
			}
			else
			{
				win.SuiteProductListView.ItemsSource = null;
				win.SuiteProductListView.Items.Clear();
				SetProductTypeField(win, ProductTypeEnum.Single);
			}
		}

		public void ManufacuterList_LostFocus(Add_Product win)
		{
			// When the user leaves the combo without choosing a listed manufacturer, the candidate
			// list is emptied and the type is reset to Single, since a suite needs a known
			// manufacturer.
			if (null == win.cboManufacturer.SelectedItem)
			{
				ObservableCollection<SuiteProductSlice> suiteProductSlices = new ObservableCollection<SuiteProductSlice>();
				win.SuiteProductListView.ItemsSource = null;
				win.SuiteProductListView.Items.Clear();
				win.SuiteProductListView.ItemsSource = suiteProductSlices;
				SetProductTypeField(win, ProductTypeEnum.Single);
			}
		}
		
		public void ViewProduct(ProductSlice inProductSlice)
		{
			// Fetches the full product by ID, so the slice only has to carry the ID.
			Product product = SLMController.GetProductDetails(inProductSlice.ID);

			// The wait cursor covers building and loading the form and is reset before the modal
			// dialog opens.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			Add_Product win = new Add_Product();
			this.PrePopulateFormControls_ReadOnly(win);
			this.PreLoadProduct_ReadOnly(win, product);

			win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            // Sets the Windows Forms console as the owner of the WPF window, so the dialog stays
            // in front of it; the dialog result is not used in view mode.
            WindowInteropHelper ParentHandle = new WindowInteropHelper(win);
            ParentHandle.Owner = baseForm.Handle;
            win.ShowDialog();
		}
		
		public bool EditProduct(ref Product product)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			Add_Product win = new Add_Product();
			this.PrePopulateFormControls(win);
			this.PreLoadProduct(win, product);
			// The type buttons are disabled after loading, so an existing product's type cannot
			// change during an edit, whatever its provenance.
			win.optProductTypeDynamic.IsEnabled = false;
			win.optProductTypeSingle.IsEnabled = false;
			win.optProductTypeSuite.IsEnabled = false;
			win.txtProductName.Focus();

			win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            WindowInteropHelper ParentHandle = new WindowInteropHelper(win);
            ParentHandle.Owner = baseForm.Handle;

            // On OK the caller's product is replaced by a newly built object read from the form,
            // and on cancel it is set to null; the dialog result is returned.
            bool? result = win.ShowDialog();

			if (result.HasValue && result.Value)
			{
				product = scrapeForm(win);
			}
			else
			{
				product = null;
			}
			return (bool)result;
		}
		
		public bool AddProduct(ref Product product, bool cloningDynamic)
		{
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			Add_Product win = new Add_Product();
			// For a clone of a dynamic product, the name, manufacturer, type and the Monitored and
			// Ignored buttons are disabled before loading; the loaders only set IsEnabled to
			// false, so these stay disabled.
			if (cloningDynamic)
			{
				win.txtProductName.IsEnabled = false;
				win.cboManufacturer.IsEnabled = false;
				win.optProductTypeDynamic.IsEnabled = false;
				win.optProductTypeSingle.IsEnabled = false;
				win.optProductTypeSuite.IsEnabled = false;
				win.optStatusIgnored.IsEnabled = false;
				win.optStatusMonitored.IsEnabled = false;
			}

			this.PrePopulateFormControls(win);
			// A null product gives new-product defaults; a supplied product acts as a template,
			// and scan-data provenance adds the non-custom restrictions.
			this.PreLoadProduct(win, product);
			win.txtProductName.Focus();
			win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            WindowInteropHelper ParentHandle = new WindowInteropHelper(win);
            ParentHandle.Owner = baseForm.Handle;

			bool? result = win.ShowDialog();

			if (result.HasValue && (bool)result)
			{
				product = scrapeForm(win);
			}
			else
			{
				product = null;
			}
			return (bool)result;
		}

		public void AddInstallationFile(Add_Product win, int productId)
		{
			// Installation files can be added to any product that does not come from scan data.
			if (win.Provenance != ProductProvenanceEnum.ScanData)
			{
				AddCustomFile(win, win.lstInstallationFiles);
			}
		}

		public void AddUsageFile(Add_Product win, int productId)
		{
			// User applications get free-form files; any other provenance can only pick from the
			// usage files already stored for that product.
			if (win.Provenance == ProductProvenanceEnum.UserApplication)
			{
				AddCustomFile(win, win.lstUsageFiles);
			}
			else
			{
				AddScanFiles(win, productId);
			}
		}
		
		private void AddScanFiles(Add_Product win, int productId)
		{
			Select_File SF = new Select_File();
			// Loads the stored product by ID and passes its usage files, along with the current
			// list view, to the picker; files chosen on OK are appended.
			Product product = SLMController.GetProductDetails(productId);
			SF.LoadFiles(product.UsageFiles, win.lstUsageFiles);
			SF.Owner = win;
			bool? result = SF.ShowDialog();

			if (result.HasValue && result.Value)
			{
				foreach (FileSlice aFile in SF.GetSelectedFiles())
				{
					win.lstUsageFiles.Items.Add(aFile);
				}
			}
		}
		
		private void AddCustomFile(Add_Product win, ListView listView)
		{
			// The file dialog receives this delegate and the target list, and on OK every file it
			// returns is appended to that list.
			Add_File AF = new Add_File(this, listView);
			AF.Owner = win;

			bool? result = AF.ShowDialog();

			if (result.HasValue && result.Value)
			{
				FileSlice[] theFiles = AF.GetFiles();
				foreach (FileSlice aFile in theFiles)
				{
					listView.Items.Add(aFile);
				}
			}
		}
		
		public void RemoveInstallationFile(Add_Product add_Product, ListViewItem listViewItem)
		{
			// The row's DataContext is the bound FileSlice, which is the object held in Items, so
			// that is what gets removed.
			add_Product.lstInstallationFiles.Items.Remove(listViewItem.DataContext);
		}

		public void RemoveInstallationFiles(Add_Product add_Product, System.Collections.IList listViewItems)
		{
			// Each item is cast to FileSlice and removed from the installation list by reference.
			foreach (FileSlice aFile in listViewItems)
			{
				add_Product.lstInstallationFiles.Items.Remove(aFile);
			}
		}

		public void RemoveUsageFile(Add_Product add_Product, ListViewItem listViewItem)
		{
			// Same DataContext-based removal as for installation files, on the usage list.
			add_Product.lstUsageFiles.Items.Remove(listViewItem.DataContext);
		}

		public void RemoveUsageFiles(Add_Product add_Product, System.Collections.IList listViewItems)
		{
			foreach (FileSlice aFile in listViewItems)
			{
				add_Product.lstUsageFiles.Items.Remove(aFile);
			}
		}
		
		/// <summary>
		/// Searches the file list for files matching the given string.
		/// 
		/// The max items returned is limited by MAX_RETRIEVED_MATCHES.
		/// </summary>
		/// <param name="inString">string to match</param>
		/// <returns>a list of file slices that match the given input string</returns>
		public FileSlice[] GetFilesStartingWithString( string inString )
		{
			// The controller component does the search; MAX_RETRIEVED_MATCHES caps how many
			// results it is asked for.
			FileSlice[] retSlice = SLMController.Component.SearchFileList(inString, MAX_RETRIEVED_MATCHES);
			return retSlice;
		}
	}
}
