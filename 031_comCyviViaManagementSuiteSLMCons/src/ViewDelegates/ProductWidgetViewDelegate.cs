/*
 * Drives a three-column product browser (super groups, then groups, then product slices), with a
 * breadcrumb path of navigators shown in two navigator list boxes. Selection state lives in
 * _currentPanel, the three _current... fields and _currentSelection. The Set...Selection and
 * Sync... helpers keep those fields and the paired list boxes (each column has a twin box ending
 * in 1) in step, and SetEnablings then derives the button states from them. Chevron methods move
 * forward or back one column by appending to or trimming _productNavigators and starting
 * storyboard animations. Re-initialization rebuilds the breadcrumb path against freshly queried
 * provider data by matching names, so Provider and the list delegates must be set before any of it
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

using CyviVia.ManagementSuite.Diagnostics;

using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using SLM.Console.Component;
using Slices;
namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	// This delegate covers the products widget as one unit. It manages the state of 
	// products, product groups, and products up to computers.
	public class ProductWidgetViewDelegate : SLMViewDelegate
	{
		#region private fields

		// delegates that handle promoted actions
		private IProductSuperGroupListViewDelegate _psglvd;
		private IProductGroupListViewDelegate _pglvd;		
		private IProductListViewDelegate _plvd;
		/// <summary>
		/// _puvd always comes from the form's productUsageViewDelegate in both constructors.
		/// Transitions and text search ask it to refresh the usage view after the selection moves.
		/// </summary>
		private IProductUsageViewDelegate _puvd;

		// view provider
		private IProductGroupProvider _provider;

        // the current column of the product widget
		private ProductPanelEnum _currentPanel;

        // current selections within the three product widget columns
		private SuperProductGroup _currentProductSuperGroup;
		/// <summary>
		/// Null while no group is chosen. It is cleared whenever the widget moves up to the super
		/// group column, and also by any Sync call that passes null.
		/// </summary>
		private ProductGroup _currentProductGroup;
        /// <summary>
        /// Null while no product is chosen. Every transition that lands on a group or higher clears
        /// it, so it is only non-null on the products column.
        /// </summary>
        private IProductSlice _currentProductSlice;

        // navigators, always a root navigator and a list of managed navigators into which 
        // super, group, or product names are stored
        private RootNavigator _currentRootNavigator;
        /// <summary>
        /// Ordered breadcrumb path: entry 0 is a root navigator, then at most one super group, then
        /// at most one group. Both navigator list boxes are bound to this same list instance.
        /// Whenever the field is replaced or changed, ItemsSource must be reassigned (see
        /// RefreshNavigators), or the boxes keep showing the old path.
        /// </summary>
        private List<INavigator> _productNavigators;

        // the currently selected navigator or widget item  (shows the green selected state)
		private IChevronWidgetSelectable _currentSelection;
		#endregion

		/// <summary>
		/// Takes the three list view delegates up front.
		/// </summary>
		public ProductWidgetViewDelegate(SLM_form SLMForm,
			IProductSuperGroupListViewDelegate inPSGLVD,
			IProductGroupListViewDelegate inPGLVD,
			IProductListViewDelegate inPLVD) : base(SLMForm)
		{
			_psglvd =		inPSGLVD;
			_pglvd =		inPGLVD;
			_plvd =			inPLVD;
			_puvd =			SLMForm.productUsageViewDelegate;
		}

		/// <summary>
		/// Leaves _psglvd, _pglvd and _plvd null. The caller must assign them through the
		/// properties below before any initializer runs, since the initializers call _psglvd and
		/// the others directly.
		/// </summary>
		public ProductWidgetViewDelegate(SLM_form SLMForm) : base(SLMForm)
		{
			_puvd = SLMForm.productUsageViewDelegate;
		}

        #region public properties

        /// <summary>
        /// Set true by each initializer. SyncNavigatorSelection turns it off only while it changes
        /// the navigator boxes' SelectedItem in code.
        /// </summary>
        public bool ShouldLoadData { get; set; }

        /// <summary>
        /// Unlike assigning _currentSelection directly, this setter also pushes a product slice
        /// into _plvd.SelectedProduct. Only the forward chevron methods go through it; the other
        /// methods write the field.
        /// </summary>
        public IChevronWidgetSelectable CurrentSelection
        {
            get
            {
                return _currentSelection;
            }
            set
            {
                _currentSelection = value;
				// hack for product - without this, the product usage view is on one click behind.
				if (_currentSelection is IProductSlice)
				{
					_plvd.SelectedProduct = _currentSelection as IProductSlice;
				}
            }
        }

		public ProductGroupTypeEnum CurrentGroupType
		{
			get
			{
				// Maps the current column one-to-one to a group type; any other panel value yields
				// None.
				if (ProductPanelEnum.Products == CurrentPanel)
				{
					return ProductGroupTypeEnum.Product;
				}
				else if (ProductPanelEnum.ProductGroups == CurrentPanel)
				{
					return ProductGroupTypeEnum.ProductGroup;
				}
				else if (ProductPanelEnum.ProductSuperGroups == CurrentPanel)
				{
					return ProductGroupTypeEnum.ProductSuperGroup;
				}
				return ProductGroupTypeEnum.None;
			}
		}

		public SuperProductGroup CurrentProductSuperGroup
		{
			get
			{
				return _currentProductSuperGroup;
			}
		}

		public ProductGroup CurrentProductGroup
		{
			get
			{
				return _currentProductGroup;
			}
		}

		// IMPORTANT
		// Do not remove this unless you fix the bugs that arise without it.
		public ProductPanelEnum CurrentPanel
		{
			get
			{
				return _currentPanel;
			}
		}

		/// <summary>
		/// These setters let callers of the one-argument constructor inject the list delegates
		/// after construction.
		/// </summary>
		public IProductSuperGroupListViewDelegate productSuperGroupListViewDelegate
		{
			get
			{
				return _psglvd;
			}
			set
			{
				_psglvd = value;
			}
		}

		public IProductGroupListViewDelegate productGroupListViewDelegate
		{
			get
			{
				return _pglvd;
			}
			set
			{
				_pglvd = value;
			}
		}

		public IProductListViewDelegate productListViewDelegate
		{
			get
			{
				return _plvd;
			}
			set
			{
				_plvd = value;
			}
		}

		public IProductGroupProvider Provider
		{
			get
			{
				return _provider;
			}
			set
			{
				_provider = value;
			}
		}
        #endregion
        #region private bindery methods
		// This method is called when we are getting the provider from a different place, 
		// such as from the prefs page.
		public void InitializeProductWidget_PREVIOUS(IProductGroupProvider inProvider)
		{
			// Loads fresh super groups and resets the breadcrumb to a single root navigator
			// carrying the super group count. The panel is set to the super group column, and then
			// the Ignored super group is selected if the provider returns one. SetEnablings runs
			// last so the buttons match that final selection.
			Provider = inProvider;

			ShouldLoadData = true;
			
			SuperProductGroup[] productSupers = _provider.GetSuperGroups();

			_psglvd.SetProductSuperGroupList(productSupers);

			_productNavigators = new List<INavigator>();
            _currentRootNavigator = new RootNavigator(Resources.AllProductGroups, productSupers.Length);
			_productNavigators.Add(_currentRootNavigator);

			// supply the navigators
			UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
			UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;

			_currentSelection = _currentRootNavigator;
			_currentPanel = ProductPanelEnum.ProductSuperGroups;

			// If no super group has type Ignored, the method returns early and the root navigator
			// stays selected.
			ChangeInitialSelectionToSpecificProductSuperGroup( SuperProductGroupEnum.Ignored, productSupers);

			HideAutoToggleButtons();

			SetEnablings();
		}

		// This method refreshes the state of the node to what it was before
		public void ReinitializeProductWidget()
		{
			// Passes a copy of the current path and the current selection, so the widget is
			// rebuilt with the same provider down to the same depth and item where they still
			// exist.
			List<INavigator> navigators = ExtractCurrentNavigationPath();
			InitializeProductWidget(Provider, navigators, _currentSelection);
		}

		// This method is called when the view provider is changed.  
		public void InitializeProductWidget(IProductGroupProvider inProvider, List<INavigator> inNavigators, IChevronWidgetSelectable inSelection)
		{
			// Errors in this method can be caused by stale cached data not being refreshed when (e.g.) 
			// switching views (possibly even deeper than just this method, possibly to update all data).
			Provider = inProvider;
			ShouldLoadData = true;

			// A null or empty path still yields a root entry. The placeholder only marks the type,
			// because the loop creates a new RootNavigator from provider data whenever it meets
			// any RootNavigator.
			if (inNavigators == null)
			{
				 inNavigators = new List<INavigator>();
			}
			if (0 >= inNavigators.Count)
			{
				RootNavigator r = new RootNavigator("Placeholder", 0);
				inNavigators.Add(r);
			}

			// Captured before the loop overwrites _currentPanel. The switches below compare it
			// with the rebuilt depth to pick the transition animation.
			var previousPanel = _currentPanel;
		/* previous panel should effectively contain the following:
		 * 1. initial panel - panelEnum.ProductSuperGroups
		 * 2. if prior panel was "Product" - re-instantiate using the previous panel
		 * 3. if we promoted from prior panel "Group" re-instantiate the current selection as a group
		 * 4. if we promoted from a prior panel "PSG" re-instantiate the current selection as a SuperGroup
		 */

			_productNavigators = new List<INavigator>();
			// Stays null if the path does not start with a root; then no branch below runs and
			// only SetEnablings is called.
			INavigator currentNavigator = null;

			// This is data that we query from the db, but which exists only in this method
			// instead of in the class fields.  This is intentional, because at this point
			// the current selection displayed is the root navigator, so we don't want to 
			// use the separate _current... fields when creating the logic below.
			SuperProductGroup[] productSupers = null;
			SuperProductGroup narrowedPSG = null;
			ProductGroup[] productGroups = null;
			ProductGroup narrowedPG = null;
			IProductSlice[] productSlices = null;
			
			bool rootDone = false;
			bool superDone = false;

            // Walks the old path in order and re-resolves each entry against fresh data. A super
            // group is only accepted after a root, and a group only after a super group; an
            // out-of-order entry stops the walk. An entry with no match is skipped, so
            // currentNavigator ends at the deepest level found. Example: old path root, S, G with
            // no group named G of G's type under the new S: the widget ends on S with
            // _currentPanel ProductGroups.
            foreach (IChevronWidgetSelectable navigator in inNavigators)
            {
                if (navigator is RootNavigator)
                {
                    productSupers = Provider.GetSuperGroups();
                    _psglvd.SetProductSuperGroupList(productSupers);
                    _currentRootNavigator = new RootNavigator(Resources.AllProductGroups, productSupers.Length);
                    _productNavigators.Add(_currentRootNavigator);
                    currentNavigator = _currentRootNavigator;
					
					// The selection becomes the root navigator here, before any deeper level is
					// handled.
					_currentSelection = _currentRootNavigator;
					_currentPanel = ProductPanelEnum.ProductSuperGroups;

					rootDone = true;
                }
                else if (navigator is SuperProductGroup)
                {
					if (false == rootDone)
						break;

                    SuperProductGroup psg = FindCorrespondingProductSuperGroup(navigator as SuperProductGroup, productSupers);
                    if (null != psg)
                    {
                        _productNavigators.Add(psg);
                        currentNavigator = psg;
						
						_currentPanel = ProductPanelEnum.ProductGroups;

						superDone = true;
						narrowedPSG = psg;
                        productGroups = GetProductGroupsBySuperProductGroup(narrowedPSG);
                    }
                }
                else if (navigator is ProductGroup)
                {
					if (false == superDone)
						break;

                    ProductGroup pg = FindCorrespondingProductGroup(navigator as ProductGroup, productGroups);
                    if (null != pg)
                    {
                        _productNavigators.Add(pg);
                        currentNavigator = pg;
						
						_currentPanel = ProductPanelEnum.Products;

						narrowedPG = pg;
						// _currentSelection is still the root navigator set above, so
						// GetProductSlicesByGroup takes its all-super-groups branch. It returns
						// the union of the group's slices across every super group, not just
						// narrowedPSG's.
						productSlices = GetProductSlicesByGroup(narrowedPG);
                    }
                }
            }
			// Both breadcrumb boxes are rebound to the newly built list.
			UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
			UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;

			/* the state of the widget panels are also a function of the location of the current selection.
			 * Panel         : Navigator
			 * ProductSuper  : RootNavigator
			 * ProductGroup  : SuperGroup
			 * Product       : ProductGroup or Product
			 */
			if (currentNavigator is RootNavigator)
			{	
				// SuperGroups Panel displays unless previous panel was different

				switch (previousPanel)
				{
					// When the rebuilt path ends at the root but the widget was deeper, the
					// matching backward transition runs so the columns slide back to super groups.
					case ProductPanelEnum.ProductGroups:
						ChevronFromGroupToSuperGroup2(_currentRootNavigator);
						break;
					case ProductPanelEnum.Products:
						ChevronFromElementToSuperGroup(_currentRootNavigator);
						break;
				}
				
				// This sets the selection to the previously selected item, if it exists.
				bool delegated = false;
				// A previously selected super group is re-found by name in the fresh array. If it
				// is found, it becomes the selection; otherwise the root breadcrumb itself is
				// selected.
				if (inSelection is SuperProductGroup)
				{
					SuperProductGroup psg = FindCorrespondingProductSuperGroup(inSelection as SuperProductGroup, productSupers);
					delegated = SetInitialSelectionToSpecificProductSuperGroup(psg, previousPanel);
				}
				
				if (false == delegated)
				{
					SetNavigatorSelection(currentNavigator);
				}
			}
			else if (currentNavigator is SuperProductGroup)
			{
				// ProductGroups Panel displays

				switch (previousPanel)
				{
					case ProductPanelEnum.ProductSuperGroups:
						ChevronFromSuperGroupToGroup(currentNavigator as SuperProductGroup);
						break;
					case ProductPanelEnum.Products:
						ChevronFromElementToGroup2(currentNavigator as SuperProductGroup);
						break;
				}

				// This sets the selection to the previously selected item, if it exists.
				bool delegated = false;
				// Same as the root case, one level down: a previously selected group is re-found
				// by name and group type among the super group's fresh groups, else the super
				// group breadcrumb is selected.
				if (inSelection is ProductGroup)
				{
					ProductGroup pg = FindCorrespondingProductGroup(inSelection as ProductGroup, productGroups);
					delegated = SetInitialSelectionToSpecificProductGroup(pg, previousPanel);
				}

				if (false == delegated)
				{
					SetNavigatorSelection(currentNavigator);
				}
			}
			else if (currentNavigator is ProductGroup)
			{
				// Products Panel displays

				switch (previousPanel)
				{
					case ProductPanelEnum.ProductSuperGroups:
						ChevronFromSuperGroupToElement(narrowedPSG, narrowedPG);
						break;
					case ProductPanelEnum.ProductGroups:
						ChevronFromGroupToElement(currentNavigator as ProductGroup);
						break;
				}

				bool delegated = false;
				// Only a concrete ProductSlice selection is restored, matched by name and
				// provenance among the rebuilt slices. Any other selection falls back to selecting
				// the group breadcrumb.
				if (inSelection is ProductSlice)
				{
					IProductSlice spi = FindCorrespondingProductSlice(inSelection as ProductSlice, productSlices);
					delegated = SetInitialSelectionToSpecificProductSlice(spi, previousPanel);
				}

				if (!delegated)
				{
					SetNavigatorSelection(currentNavigator);
				}
			}

			// Runs whichever branch was taken, so the button states follow the restored selection.
			SetEnablings();
		}

		// This can go away after refactor
		private SuperProductGroup FindCorrespondingProductSuperGroup(SuperProductGroup inExamplePSG, SuperProductGroup[] inProductSuperGroupArray)
		{
			// Matches on Name only and returns the first hit. A null example returns null before
			// the array is read; a non-null example still needs a non-null array, because foreach
			// over null throws.
			if (null == inExamplePSG)
			{
				return null;
			}

			SuperProductGroup foundPSG = null;
			foreach (SuperProductGroup psg in inProductSuperGroupArray)
			{
				if (psg.Name == inExamplePSG.Name)
				{
					foundPSG = psg;
					break;
				}
			}
			return foundPSG;
		}

		// This can go away after refactor
		private com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup FindCorrespondingProductGroup(
				com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup inExamplePG,
				com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup[] inProductGroupArray)
		{
			// Group identity here is Name plus GroupType, so groups that share a name but differ
			// in type are told apart.
			if (null == inExamplePG)
			{
				return null;
			}

			ProductGroup foundPG = null;
			foreach (com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup pg in inProductGroupArray)
			{
				if (pg.Name == inExamplePG.Name
					&& pg.GroupType == inExamplePG.GroupType)
				{
					foundPG = pg;
					break;
				}
			}
			return foundPG;
		}

		// This can go away after refactor
		private IProductSlice FindCorrespondingProductSlice(
				IProductSlice inExamplePS,
				IProductSlice[] inProductSliceArray)
		{
			// Slices match on Name and Provenance only; Version is not compared, unlike
			// FindProduct.
			if (null == inExamplePS)
			{
				return null;
			}

			IProductSlice foundPS = null;
			foreach (IProductSlice productSlice in inProductSliceArray)
			{
				if (productSlice.Name == inExamplePS.Name
					&& productSlice.Provenance == inExamplePS.Provenance)
				{
					foundPS = productSlice;
					break;
				}
			}
			return foundPS;
		}

		// Specific to initial selection to product super group
		public void ChangeInitialSelectionToSpecificProductSuperGroup(SuperProductGroupEnum inTargetType, SuperProductGroup[] inProductSuperGroups)
		{
			// Picks the first super group of the given type. The method sets both super group list
			// boxes, runs the selection-changed path, and then records the target as both the
			// current selection and the current super group.
			SuperProductGroup targetGroup = RefindProductSuperGroupByType(inTargetType, inProductSuperGroups);
			if (null == targetGroup)
			{
				return;
			}

			UIbase.ProductSuperGroupListBox.SelectedItem = targetGroup;
			UIbase.ProductSuperGroupListBox1.SelectedItem = targetGroup;
			ProductSuperGroupSelectionChanged(targetGroup);
			_currentSelection = _currentProductSuperGroup = targetGroup;
		}

		// Specific to initial selection to product super group with navstack
		public bool SetInitialSelectionToSpecificProductSuperGroup(SuperProductGroup inTargetProductSuperGroup, ProductPanelEnum inPreviousPanel)
		{
			// Returns false on null so the caller falls back to selecting a breadcrumb. True means
			// the super group is now selected in both boxes and the fields.
			if (null == inTargetProductSuperGroup)
			{
				return false;
			}

			UIbase.ProductSuperGroupListBox.SelectedItem = inTargetProductSuperGroup;
			UIbase.ProductSuperGroupListBox1.SelectedItem = inTargetProductSuperGroup;
			ProductSuperGroupSelectionChanged(inTargetProductSuperGroup);
			_currentSelection = _currentProductSuperGroup = inTargetProductSuperGroup;
			return true;
		}

		/// <summary>
		/// Unlike the super group version, this only sets the two group list boxes and the fields.
		/// It runs no selection-changed path and does not clear deeper columns.
		/// </summary>
		public bool SetInitialSelectionToSpecificProductGroup(ProductGroup inTargetProductGroup, ProductPanelEnum inPreviousPanel)
		{
			if (null == inTargetProductGroup)
			{
				return false;
			}

			UIbase.ProductGroupListBox.SelectedItem = inTargetProductGroup;
			UIbase.ProductGroupListBox1.SelectedItem = inTargetProductGroup;
			_currentSelection = _currentProductGroup = inTargetProductGroup;
			return true;
		}

		/// <summary>
		/// Sets the two product list boxes and records the slice as both the current selection and
		/// the current product; returns false on null.
		/// </summary>
		public bool SetInitialSelectionToSpecificProductSlice(IProductSlice inTargetProductSlice, ProductPanelEnum inPreviousPanel)
		{
			if (null == inTargetProductSlice)
			{
				return false;
			}

			UIbase.ProductListBox.SelectedItem = inTargetProductSlice;
			UIbase.ProductListBox1.SelectedItem = inTargetProductSlice;
			_currentSelection = _currentProductSlice = inTargetProductSlice;
			return true;
		}

		// before switching views, some views need to abandon the current scheme and match something in the new scheme.
		// Product is an example of this.
		// For now, we are assuming that we can use Groups and up in another provider.  This means,
		// we do not have to call Extract when calling ChevronFromProductToSuperGroup... methods.
		List<INavigator> ExtractCurrentNavigationPath()
		{
			// Returns a new list holding the same navigator objects, so later changes to
			// _productNavigators do not alter the returned path.
			List<INavigator> path = new List<INavigator>();

			path.AddRange(_productNavigators);
			return path;
		}

		// update the Products widget to reflect potential changes in what data to show
		public void RefreshProductWidgetAfterProductChange(IProductGroupProvider inProvider)
		{
			// Rebuilds all three lists from the provider while keeping the user's place. The super
			// group is re-found by type, the group by name, and the product by name, version and
			// provenance. The breadcrumb is rebuilt from the existing root and grows only as deep
			// as matches are found. Each early return leaves the breadcrumb selection on the
			// deepest level still present.
			this.Provider = inProvider;

			ShouldLoadData = true;

			_productNavigators = new List<INavigator>();
			// Captured before the lists are replaced, so the product can be re-matched in the new
			// list at the end.
			IProductSlice productSlice = _currentProductSlice;

			// Reuses the existing root navigator object rather than creating one, so its stored
			// count is not recomputed here.
			_productNavigators.Add(_currentRootNavigator);
			SuperProductGroup[] productSupers = _provider.GetSuperGroups();
			_psglvd.SetProductSuperGroupList(productSupers);
			// Re-found by SuperGroupType rather than by name. This reads
			// _currentProductSuperGroup, so a super group must have been selected before this
			// call.
			_currentProductSuperGroup = RefindProductSuperGroupByType(_currentProductSuperGroup.SuperGroupType, productSupers);
			if (null == _currentProductSuperGroup)
			{
				_currentProductGroup = null;

				// update the navigator breadcrumbs
				UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
				UIbase.Product_ProductNavigatorListBox.SelectedItem = _currentRootNavigator;
				UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;
				UIbase.Computer_ProductNavigatorListBox.SelectedItem = _currentRootNavigator;

				FinishRefresh();
				return;
			}
			// On the super group column the super group is the selected list item, not a
			// breadcrumb, so it joins the path only when the panel is deeper.
			if (ProductPanelEnum.ProductSuperGroups != _currentPanel)
			{
				_productNavigators.Add(_currentProductSuperGroup);
			}

			ProductGroup[] productGroups = _provider.GetProductGroups(_currentProductSuperGroup);
			_pglvd.SetProductGroupList(productGroups);
			// The user might not have viewed a group before putting us here
			if (null != _currentProductGroup)
			{
				_currentProductGroup = RefindProductGroupByName(_currentProductGroup.Name, productGroups);
			}
			// When the selection itself was the group, it is replaced with the fresh group object
			// too, so it does not keep pointing at the old instance.
			if (null != _currentProductGroup && null != _currentSelection && _currentSelection.GetType().IsAssignableFrom(typeof(ProductGroup)))
			{
				_currentSelection = RefindProductGroupByName(_currentProductGroup.Name, productGroups);
			}

			// If there was only a super group selected
			if (null == _currentProductGroup)
			{

				// update the navigator breadcrumbs
				UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
				UIbase.Product_ProductNavigatorListBox.SelectedItem = _currentProductSuperGroup;
				UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;
				UIbase.Computer_ProductNavigatorListBox.SelectedItem = _currentProductSuperGroup;

				FinishRefresh();
				return;
			}

			// Same rule one level down: on the groups column the group is a list item, not a
			// breadcrumb entry.
			if (_currentPanel != ProductPanelEnum.ProductGroups)
			{
				_productNavigators.Add(_currentProductGroup);
			}

			IProductSlice[] productSlices = Provider.GetProductSlices(_currentProductSuperGroup, _currentProductGroup);

			_plvd.SetProductList(productSlices);

			// update the navigator breadcrumbs
			UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
			UIbase.Product_ProductNavigatorListBox.SelectedItem = _currentProductGroup;
			UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;
			UIbase.Computer_ProductNavigatorListBox.SelectedItem = _currentProductGroup;

			// This section attempts to reselect the product that was selected, in the 
			// appropriate product list, when possible.
			if (null != productSlice)
			{
				// Searches what the product list box now shows. If the product is gone, null is
				// assigned, which clears the selection in both boxes.
				IProductSlice foundPS = FindProduct(productSlice, UIbase.ProductListBox.ItemsSource);
				UIbase.ProductListBox.SelectedItem = foundPS;
				UIbase.ProductListBox1.SelectedItem = foundPS;
			}

			FinishRefresh();
		}

		// update the Products widget to reflect change of a product group
		public void RefreshProductWidgetAfterProductGroupChange(IProductGroupProvider inProvider, string inProductGroupName)
		{
			// Only swaps the provider and asks _pglvd to refresh the group list for the current
			// super group. Breadcrumbs, selection fields and the product list are left as they
			// are.
			this.Provider = inProvider;
			_pglvd.RefreshProductGroupListView(_currentProductSuperGroup, inProductGroupName, inProvider);
		}

		/// <summary>
		/// Compares name, version and provenance, and scans every item without stopping, so when
		/// several match, the last one is returned. Each element is cast to IProductSlice by the
		/// foreach, so any other item type throws InvalidCastException.
		/// </summary>
		private IProductSlice FindProduct(IProductSlice productSlice, System.Collections.IEnumerable productSlices)
		{
			IProductSlice foundPS = null;
			foreach (IProductSlice psExample in productSlices)
			{
				if (psExample.Name == productSlice.Name
				    && psExample.Version == productSlice.Version
					&& psExample.Provenance == productSlice.Provenance)
				{
					foundPS = psExample;
				}
			}
			return foundPS;
		}

		private void FinishRefresh()
		{
			SetEnablings();
		}

		/// <summary>
		/// Returns the first super group of the given type, or null when none matches or the array
		/// is empty.
		/// </summary>
		private SuperProductGroup RefindProductSuperGroupByType(SuperProductGroupEnum groupEnum, SuperProductGroup[] inSuperProductGroupArray)
		{
			SuperProductGroup foundPSG = null;
			foreach (SuperProductGroup psg in inSuperProductGroupArray)
			{
				if (psg.SuperGroupType == groupEnum)
				{
					foundPSG = psg;
					break;
				}
			}
			return foundPSG;
		}

		/// <summary>
		/// Matches on Name only (group type is ignored here) and returns the first hit or null.
		/// </summary>
		private ProductGroup RefindProductGroupByName(string inName, ProductGroup[] inProductGroupArray)
		{
			ProductGroup foundPG = null;
			foreach (ProductGroup pg in inProductGroupArray)
			{
				if (pg.Name == inName)
				{
					foundPG = pg;
					break;
				}
			}
			return foundPG;
		}

        public void SetProductGroupListBySuperGroup(SuperProductGroup inProductSuperGroup)
        {
            // Loads a super group's groups into the group column without changing the panel, the
            // selection or the breadcrumbs.
            ProductGroup[] productGroupList = _provider.GetProductGroups(inProductSuperGroup); 
			_pglvd.SetProductGroupList(productGroupList);
        }
		
		#endregion

		// This is for when the product super opens, and will never involve staying in product super.
		#region Super Methods

		// This is the checked entry into the super group for transitions, setting selection, as opposed to a (mouse)click
		// Given we know our panel is about to switch, we need to know 
		public void ProductSuperGroupSelectionChanged(object sender, RoutedEventArgs args)
		{
			// Changes that arrive while another column is active are ignored, so only the super
			// group column being visible lets a list click change the current super group.
			if( ProductPanelEnum.ProductSuperGroups == _currentPanel) 
			{
				_currentProductSuperGroup = (SuperProductGroup)((ListBox)sender).SelectedItem;
				ProductSuperGroupSelectionChanged(_currentProductSuperGroup);
			}
		}

		// This is the unchecked way, usually called directly by a chevron-style method of access, not from clicking the panel.
		// Use this to set selection, if you know you'll be transitioning
		public void ProductSuperGroupSelectionChanged(SuperProductGroup superProductGroup)
		{
			// _pglvd receives the current super group even when it is null. Only a non-null super
			// group becomes the selection, clears the deeper columns and recomputes the buttons.
			_pglvd.superGroup = superProductGroup;
			if (null == superProductGroup)
			{
				return;
			}
			SetProductSuperGroupSelection(superProductGroup);
			SetEnablings();
		}
		#endregion

		#region Group Methods
		public void ProductGroupSelectionChanged(object sender, RoutedEventArgs args)
		{
			ProductGroup selectedGroup = (ProductGroup)((ListBox)sender).SelectedItem;
			ProductGroupSelectionChanged(selectedGroup);
		}
		public void ProductGroupSelectionChanged(ProductGroup inProductGroup)
		{
			// A cleared list selection stores null and returns, so _currentSelection and the
			// button states keep their previous values.
			_currentProductGroup = inProductGroup;
			if (null == _currentProductGroup) return;
			SetProductGroupSelection(_currentProductGroup);			
			SetEnablings();
		}
		#endregion
		#region Product Methods

		public void ProductSelectionChanged(object sender, RoutedEventArgs args)
		{
			// Unlike the group handler, a cleared product selection still re-runs SetEnablings,
			// which works from the unchanged _currentSelection.
			_currentProductSlice = (IProductSlice)((ListBox)sender).SelectedItem;
			if( null == _currentProductSlice)
			{
				SetEnablings();
				return;
			}

			SetProductSelection(_currentProductSlice);
			SetEnablings();
		}
		#endregion
		#region Handle By Text Selection

		public void SelectItemByText(string findString)
		{
			// Searches only the column that is showing. The usage view is refreshed afterwards
			// even when nothing matched or the match was already selected.
			switch(CurrentPanel)
			{
				case ProductPanelEnum.ProductSuperGroups:
				{
					SelectItemByTextInProductSuperGroups(findString);
					break;
				}
				case ProductPanelEnum.ProductGroups:
				{
					SelectItemByTextInProductGroups(findString);
					break;
				}
				case ProductPanelEnum.Products:
				{
					SelectItemByTextInProducts(findString);
					break;
				}
			}
			_puvd.updateUsageView(true);
		}
		private void SelectItemByTextInProducts(string findString)
		{
			IProductSlice ps = _plvd.GetProductSliceByNameFragment(findString);
			// No match, or a match that is already selected, leaves the selection and buttons
			// untouched.
			if (null != ps && ps != _currentProductSlice)
			{
				_currentProductSlice = ps;
				SetProductSelection(_currentProductSlice);
				SetEnablings();
			}
		}
		private void SelectItemByTextInProductGroups(string findString)
		{
			ProductGroup pg = _pglvd.GetProductGroupByNameFragment(findString);
			if (null != pg && pg != _currentProductGroup)
			{
				_currentProductGroup = pg;
				SetProductGroupSelection(_currentProductGroup);
				SetEnablings();
			}
		}
		private void SelectItemByTextInProductSuperGroups(string findString)
		{
			SuperProductGroup psg = _psglvd.GetSuperProductGroupByNameFragment(findString);
			if (null != psg && psg != _currentProductSuperGroup)
			{
				_currentProductSuperGroup = psg;
				SetProductSuperGroupSelection(_currentProductSuperGroup);
				SetEnablings();
			}
		}
		#endregion

		#region Panel Transitions
		public void ChevronFromSuperGroupToGroup(com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroup inSuperProductGroup)
		{
			// Acts only from the super group column, so a call made from a deeper column does
			// nothing. A super group with no groups stops the move before any list, breadcrumb or
			// animation change. Otherwise the method loads the groups, sets the auto-group toggle
			// buttons, appends the super group to the breadcrumb and starts the ProductFirstLeft
			// storyboard.
			if (ProductPanelEnum.ProductSuperGroups == _currentPanel)
			{
				SuperProductGroup oldGroup = _currentProductSuperGroup;
				_currentProductSuperGroup = inSuperProductGroup;

				com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup[] productGroups = 
					GetProductGroupsBySuperProductGroup(inSuperProductGroup);
				if( 0 >= productGroups.Count() )
				{
					return;
				}
				_pglvd.SetProductGroupList(productGroups);

				SetAutoEntityButtons(_pglvd.ShowAutoGroups);

				AppendToNavigators(inSuperProductGroup);

				Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductFirstLeft");
				panelTransition.Begin();

				// The usage view is refreshed only when the super group really changed. The
				// CurrentSelection setter is used here rather than the field.
				if (oldGroup != _currentProductSuperGroup)
				{
					CurrentSelection = _currentProductSuperGroup;
					_puvd.updateUsageView( true );
				}
				
				_currentProductSuperGroup = inSuperProductGroup;

				// Arriving on the groups column means no group is chosen yet.
				_currentPanel = ProductPanelEnum.ProductGroups;

				_currentProductGroup = null;

				// Selecting the super group breadcrumb also clears the group and product list
				// selections and their fields through SetNavigatorSelection.
				SetNavigatorSelection(_currentProductSuperGroup);

				SetEnablings();
			}
		}

		public void ChevronFromSuperGroupToElement(com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroup inSuperProductGroup, ProductGroup inProductGroup)
		{
			// Runs the two single steps in order. The second acts only if the first left the panel
			// on ProductGroups, so if the super group has no groups, nothing past the first step
			// happens.
			ChevronFromSuperGroupToGroup(inSuperProductGroup);
			ChevronFromGroupToElement(inProductGroup);
		}

        public void ChevronFromSuperGroupToGroupBySelectedIndex(int inIndex)
        {
            // A null result from _psglvd for the index is ignored and the panel stays put.
            SuperProductGroup productSuperGroup = _psglvd.GetProductSuperGroupBySelectedIndex(inIndex);
            
            if (null != productSuperGroup)
            {
                ChevronFromSuperGroupToGroup(productSuperGroup);
            }
        }

		// This is used in preferences, when it is clicked to jump back to the Device Inventory
		public void ChevronFromSuperGroupToGroupBySuperGroupType(com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroupEnum inType)
		{
			// Same as the index version, but looks the super group up by its type.
			SuperProductGroup productSuperGroup = _psglvd.GetProductSuperGroupByType(inType);

			if (null != productSuperGroup)
			{
				ChevronFromSuperGroupToGroup(productSuperGroup);
			}
		}

		// This version of ChevronFromGroup.. can be called with a NULL param, which will silently abort.
		public void ChevronFromGroupToElement(com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup inProductGroup)
		{
	LogForNet.GetLogger("ProductWidgetViewDelegate").Debug("ChevronFromGroupToElement - Begin");		
			// Acts only from the groups column. An empty product list leaves the panel, the
			// product list, the breadcrumb and the animation as they were. Otherwise the method
			// loads the products, sets the auto-product toggle buttons, appends the group to the
			// breadcrumb and starts the ProductSecondLeft storyboard.
			if (_currentPanel == ProductPanelEnum.ProductGroups)
			{
				ProductGroup oldGroup = _currentProductGroup;
				_currentProductGroup = inProductGroup;

				IProductSlice[] productSlices = 
					GetProductSlicesByGroup(inProductGroup);

				if (0 >= productSlices.Count())
				{
					return;
				}

				_plvd.SetProductList(productSlices);
				SetAutoEntityButtons(_plvd.ShowAutoProducts);

				AppendToNavigators(inProductGroup);
				
				Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductSecondLeft");
				panelTransition.Begin();

				// Only an actual change of group updates CurrentSelection and
				// _pglvd.SelectedProductGroup and refreshes the usage view.
				if (oldGroup != _currentProductGroup)
				{
	                CurrentSelection = _currentProductGroup;
					_pglvd.SelectedProductGroup = _currentProductGroup;
					_puvd.updateUsageView( true );
				}

	            _currentProductGroup = inProductGroup;
	            SetNavigatorSelection(_currentProductGroup);
				_currentPanel = ProductPanelEnum.Products;

				// No product is chosen on arrival, so the group breadcrumb set just above is what
				// SetEnablings sees.
				_currentProductSlice = null;

				SetEnablings();
			}
		LogForNet.GetLogger("ProductWidgetViewDelegate").Debug("ChevronFromGroupToElement - End");
		}
		
		// Move this to ProductProvider, and give the meth a view provider.  At that point, we will not
		// need to reference _currentProductSuperGroup except as a parameter to the provider's method, 
		// and the HashSet construct will be moved out of this method.
		public IProductSlice[] GetProductSlicesByGroup(
			com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup inProductGroup)
		{
            // This empty array is what is returned when the selection is not the root and no super
            // group is current.
            IProductSlice[] productSlices = new ProductSlice[0];

            // IF the current selection is the root navigator.
            /* This section is problematic because it manipulates results that we
             * should immediately rely on a different view provider to generate.
             * Non-strictly, the Union logic and swizzles from IEnumerable should
             * not be in the view.  It is something a provider should do.  This should
             * be moved to the provider at the first opportunity, adding an entirely
             * new method if necessary.
             */
			var previousType = CurrentSelection.GetType();
            // The branch depends on CurrentSelection, not on _currentPanel, and CurrentSelection
            // must be non-null here. With the root breadcrumb selected, the group's slices from
            // every super group are merged, and the HashSet drops entries that are equal by the
            // slices' own Equals and GetHashCode. Example: super groups A and B both return the
            // same slice for the group, so it appears once. Otherwise only the current super group
            // is queried.
            if (typeof(IRootNavigator).IsAssignableFrom(previousType))
            {
				HashSet<IProductSlice> productSliceHash = new HashSet<IProductSlice>();
                var supers = _provider.GetSuperGroups();
				foreach (var super in supers)
				{
					var slices = _provider.GetProductSlices(super, inProductGroup);
					productSliceHash.UnionWith(slices);
				}

				productSlices = productSliceHash.ToArray();
            }
            else
            {
                if (null != _currentProductSuperGroup)
                {
                    productSlices = _provider.GetProductSlices(_currentProductSuperGroup, inProductGroup);
                }
            }

			return productSlices;
		}
        
        public void ChevronFromGroupToElementBySelectedIndex(int inIndex)
        {
            ProductGroup productGroup = _pglvd.GetProductGroupBySelectedIndex(inIndex);

            if (null != productGroup)
            {
                ChevronFromGroupToElement(productGroup);
            }
        }

		/// <summary>
		/// Looks the group up by ID through _pglvd. When nothing is found, the call is ignored like
		/// the index version.
		/// </summary>
		public void ChevronFromGroupToElementByID(int inID)
		{
			ProductGroup productGroup = _pglvd.GetProductGroupByID(inID);

			if (null != productGroup)
			{
				ChevronFromGroupToElement(productGroup);
			}
		}
		
		// inProductGroup is only serving as a location reference, 
		// because when moving across panel types, Product slices  
		// do not serve as a real location reference.
		public void ChevronFromElementToGroup(com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup inProductGroup)
		{
			// Unlike the forward transitions, this backward step does not check the current panel
			// first. It trims the group's breadcrumb, reselects _currentProductGroup in the group
			// list, plays ProductFirstRight and clears the product selection.
			_currentPanel = ProductPanelEnum.ProductGroups;

			RemoveNavigatorsAtAndBelow(inProductGroup);

			_pglvd.SetSelectionToProductGroup(_currentProductGroup);

			Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductFirstRight");
			panelTransition.Begin();

            SetNavigatorSelection(_currentProductGroup);

			_currentProductSlice = null;
			SetEnablings();
		}

		public void ChevronFromElementToGroup2(SuperProductGroup inProductSuperGroup)
		{
			_currentPanel = ProductPanelEnum.ProductGroups;

			// Keeps the path up to and including the super group. RemoveNavigatorsBelow does not
			// rebind the list boxes, which is why the breadcrumb handlers call RefreshNavigators
			// after this method.
			RemoveNavigatorsBelow(inProductSuperGroup);

			Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductFirstRight");
			panelTransition.Begin();

			// Makes the still-current group the selection, clears the product column and clears
			// the navigator boxes' selection.
			SetProductGroupSelection(_currentProductGroup);

			_currentProductSlice = null;
			SetEnablings();
		}

		public void ChevronFromElementToSuperGroup(RootNavigator inRootNavigator)
		{
			// Jumps back two columns at once, so both reverse storyboards play, and the super
			// group and group fields are cleared together.
			_currentPanel = ProductPanelEnum.ProductSuperGroups;

			RemoveNavigatorsBelow(inRootNavigator);

            Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductFirstRight");
            panelTransition.Begin();

            panelTransition = (Storyboard)UIbase.FindResource("ProductSecondRight");
			panelTransition.Begin();

            SetNavigatorSelection(inRootNavigator);

            _currentProductSuperGroup = null;
			_currentProductGroup = null;

            SetEnablings();
		}
        
		public void ChevronFromGroupToSuperGroup(SuperProductGroup inProductSuperGroup)
		{
			// Removes the super group's breadcrumb, plays ProductSecondRight, and reselects the
			// current super group in its list while clearing the deeper columns.
			_currentPanel = ProductPanelEnum.ProductSuperGroups;
			
			RemoveNavigatorsAtAndBelow(inProductSuperGroup);

			_psglvd.SetSelectionToProductSuperGroup(_currentProductSuperGroup);

			Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductSecondRight");
			panelTransition.Begin();

			SetProductSuperGroupSelection(_currentProductSuperGroup);

			_currentProductGroup = null;
			
			SetEnablings();
		}

		public void ChevronFromGroupToSuperGroup2(RootNavigator inRootNavigator)
		{
			// Breadcrumb variant of the step above: the path is cut back to the root, and the
			// current super group stays selected in its list.
			_currentPanel = ProductPanelEnum.ProductSuperGroups;

			RemoveNavigatorsBelow(inRootNavigator);

			Storyboard panelTransition = (Storyboard)UIbase.FindResource("ProductSecondRight");
			panelTransition.Begin();

			SetProductSuperGroupSelection(_currentProductSuperGroup);

			_currentProductGroup = null;

			SetEnablings();
		}
		#endregion

		#region Panel Navigators
		// since PSG will always be root, this won't be repeated
		public void HandleNavigationItemClick(object sender, MouseButtonEventArgs e)
		{
			object item = (sender as ListBox).SelectedItem;
			if (null == item)
			{
				return;
			}
			Type type = item.GetType();

			// Dispatches on the clicked breadcrumb's runtime type, checked in order: root, then
			// super group, then group. A type that implements more than one of these interfaces
			// takes the first matching branch. Unlike the selection-changed handler below, this
			// one leaves the auto toggle buttons and their tips alone.
			if(typeof(IRootNavigator).IsAssignableFrom(type))
			{
				RootNavigator navigator = item as RootNavigator;
				SetSelectionToProductRootNavigator(navigator);
			} 
			else if (typeof(ISuperGroup).IsAssignableFrom(type))
			{
				SuperProductGroup superItem = item as SuperProductGroup;
				SetSelectionToProductSuperGroup(superItem);
			}
			else if (typeof(IGroup).IsAssignableFrom(type))
			{
				ProductGroup groupItem = item as ProductGroup;
				SetSelectionToProductGroup(groupItem);
			}
		}

		public void HandleNavigatorListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			object item = (sender as ListBox).SelectedItem;
			// A null item arises when the box's selection is cleared, for example while
			// RefreshNavigators rebinds ItemsSource, and it is ignored.
			if (null == item)
			{
				return;
			}
			Type type = item.GetType();

			// Besides moving the selection, each branch adjusts the auto toggles. The root hides
			// them; a super group shows the group tips, since the groups column is next; a group
			// shows the product tips.
			if(typeof(IRootNavigator).IsAssignableFrom(type))
			{
				RootNavigator navigator = item as RootNavigator;
				SetSelectionToProductRootNavigator(navigator);
				HideAutoToggleButtons();
			} 
			else if (typeof(ISuperGroup).IsAssignableFrom(type))
			{
				SuperProductGroup superItem = item as SuperProductGroup;
				SetSelectionToProductSuperGroup(superItem);
				SetShowHideButtonTip(false);
			}
			else if (typeof(IGroup).IsAssignableFrom(type))
			{
				ProductGroup groupItem = item as ProductGroup;
				SetSelectionToProductGroup(groupItem);
				SetShowHideButtonTip(true);
			}
		}

		// this registers the desire to show auto product groups
		public void HandleProductShowAutos(bool inShow)
		{
			// Stores the choice only on the delegate of the column that is showing. On the super
			// group column nothing is stored, but the button visibility still flips.
			switch(_currentPanel) 
			{
				case ProductPanelEnum.ProductGroups:
					_pglvd.ShowAutoGroups = inShow;
					break;
				case ProductPanelEnum.Products:
					_plvd.ShowAutoProducts = inShow;
					break;
			}
			SetAutoEntityButtons(inShow);
		}
		#endregion

		#region Summon Selections

		public ProductGroup GetSelectedProductGroup()
		{
			return _currentProductGroup;
		}
		public IProductSlice GetSelectedProductSlice()
		{
			return _currentProductSlice;
		}
		public SuperProductGroup GetSelectedProductSuperGroup()
		{
			return _currentProductSuperGroup;
		}
		public ProductGroup[] GetProductGroupsBySuperProductGroup(SuperProductGroup superGroupId)
		{
			return _provider.GetProductGroups(superGroupId);
		}
		#endregion

		#region Selection Manipulations

		public bool IsSelectedProductGroupEditable()
		{
			bool editable = false;
			// && binds tighter than ||, so the test passes when a group is chosen and either the
			// groups column is showing or no product is chosen. Example: on the products column
			// with group G and no product selected, G counts as selected and is editable if its
			// GroupType is UserDefined.
			if (ProductPanelEnum.ProductGroups == _currentPanel && null != _currentProductGroup ||
				null != _currentProductGroup && null == _currentProductSlice)
			{
				if (GroupTypeEnum.UserDefined == _currentProductGroup.GroupType)
				{
					editable = true;
				}
			}
			return editable;
		}

		private bool IsSelectionAliasedManufacturer()
		{
			bool aliased = false;
			// Only a Manufacturer-type group on the groups column can count, and then the result
			// is its IsAlias flag.
			if (ProductPanelEnum.ProductGroups == _currentPanel && 
				null != _currentProductGroup && GroupTypeEnum.Manufacturer == _currentProductGroup.GroupType)
			{
				aliased = _currentProductGroup.IsAlias;
			}
			return aliased;
		}

		public void EditProductListItem()
		{
			// Priority order: edit a user-defined group, else edit the aliased manufacturer by the
			// group's ID, else request a product edit.
			if (IsSelectedProductGroupEditable())
			{
                  SLMController.ProductGroupEditRequested();
			} 
			else if (IsSelectionAliasedManufacturer())
			{
				ManufacturerMergeDelegate.GetManufacturerMergeDelegate(SLMController).EditMergedManufacturer(_currentProductGroup.ID);
			}
			else 
			{
                SLMController.ProductEditRequested();
			}
		}

		public void DeleteProductListItem()
		{
			// Same priority as editing: delete the user-defined group, else delete the aliased
			// manufacturer, else delete the product through _plvd.
			if (IsSelectedProductGroupEditable())
			{
				_pglvd.DeleteProductGroup();
			} 
			else if (IsSelectionAliasedManufacturer())
			{
				ManufacturerMergeDelegate.GetManufacturerMergeDelegate(SLMController).DeleteMergedManufacturer(_currentProductGroup.ID);
			}
			else 
			{
				_plvd.DeleteProduct();
			}
		}
		
		
		public void MonitorProductListItem()
		{
			// Goes straight to the controller with no dialog and no check of the current
			// selection.
			SLMController.ChangeProductStatus(ProductStatusEnum.Monitored);
		}

		public void IgnoreProductListItem()
		{
			// The scope depends on the selection type and the panel. A super group on the first
			// column ignores every product in all its groups; a group on the groups column ignores
			// its products. Both ask for confirmation first. A single slice goes through
			// ChangeProductStatus without a dialog. Any other combination does nothing.
			Type slicetype = _currentSelection.GetType();

			if (typeof(SuperProductGroup).IsAssignableFrom(slicetype) && ProductPanelEnum.ProductSuperGroups == _currentPanel)
			{
				ProductGroup[] productGroups = _provider.GetProductGroups(_currentProductSuperGroup);

				List<IProductSlice> productSlices = new List<IProductSlice>();
				foreach (ProductGroup group in productGroups)
				{
					IProductSlice[] temp = _provider.GetProductSlices(_currentProductSuperGroup, group);
					productSlices.AddRange(temp);
				}
                ValidateMoveToIgnored f = new ValidateMoveToIgnored(productSlices);

				// ShowDialog returns a nullable bool; only an explicit true proceeds, so closing
				// the dialog counts as a no.
				if (true == f.ShowDialog())
				{
					List<int> expandedProductIDs = ExpandProductIDs(productSlices.ToArray());

					SLMController.SetProductState(expandedProductIDs, ProductStatusEnum.Ignored);
				}
			} 
			else if (typeof(ProductGroup).IsAssignableFrom(slicetype) && ProductPanelEnum.ProductGroups == _currentPanel)
			{
				ProductGroup productGroup = _currentSelection as ProductGroup;
				IProductSlice[] productSlices = _provider.GetProductSlices(_currentProductSuperGroup, productGroup);

                var productsList = productSlices.ToList();
                ValidateMoveToIgnored f = new ValidateMoveToIgnored(productsList);

				if(true == f.ShowDialog())
				{
					List<int> expandedProductIDs = ExpandProductIDs( productSlices );

					SLMController.SetProductState(expandedProductIDs, ProductStatusEnum.Ignored);
				}
			}
			else if (typeof(ProductSlice).IsAssignableFrom(slicetype))
			{
				SLMController.ChangeProductStatus(ProductStatusEnum.Ignored); 
			}
		}

		/// <summary>
		/// Encompassing slices contribute only their children's IDs, not their own; plain
		/// ProductSlice items contribute their own ID; other slice kinds are dropped. Example: an
		/// encompassing slice with children 4 and 7, followed by a plain slice 9, gives [4, 7, 9].
		/// Duplicate IDs are kept.
		/// </summary>
		private List<int> ExpandProductIDs(IProductSlice[] inProductSlices)
		{
			List<int> expandedIDs = new List<int>();
			foreach (IProductSlice ps in inProductSlices)
			{
				if (ps is EncompassingProductSlice)
				{
					foreach (IProductSlice eps in (ps as EncompassingProductSlice).ChildrenProductSliceList)
					{
						expandedIDs.Add(eps.ID);
					}
				}
				else if (ps is ProductSlice)
				{
					expandedIDs.Add(ps.ID);
				}
			}
			return expandedIDs;
		}

		#endregion
		#region Buttons
		public void SetEnablings()
		{
			// With nothing selected, the method returns and the buttons keep their previous
			// states. Otherwise they are first reset to defaults (add buttons on; edit, delete,
			// monitor, ignore and add-manufacturer off) and then enabled according to the
			// selection.
			if (null == _currentSelection)
			{
				return;
			}
			Type selectedType = _currentSelection.GetType();

			if (null == selectedType)
			{
				return;
			}

			// start off with adding group and add product enabled
			UIbase.product_AddElementButton.IsEnabled = true;
			UIbase.product_AddGroupButton.IsEnabled = true;

			UIbase.product_EditButton.IsEnabled = false;
			UIbase.product_DeleteButton.IsEnabled = false;
			UIbase.product_MonitorButton.IsEnabled = false;
			UIbase.product_IgnoreButton.IsEnabled = false;

            UIbase.buttonAddManufacturer.IsEnabled = false;

			// Group rules apply only on the groups column. An aliased group can be edited, and a
			// non-aliased one allows adding a manufacturer. A user-defined group also allows edit
			// and delete. Ignore is offered in the Ignored and Inventoried super groups.
			if (typeof(ProductGroup).IsAssignableFrom(selectedType) && ProductPanelEnum.ProductGroups == _currentPanel)
			{
				ProductGroup selectedGroup = _currentSelection as ProductGroup;
				if (selectedGroup.IsAlias)
				{
					UIbase.product_EditButton.IsEnabled = true;
				} else {
					UIbase.buttonAddManufacturer.IsEnabled = true;
				}

				if (GroupTypeEnum.UserDefined == selectedGroup.GroupType)
				{
					UIbase.product_EditButton.IsEnabled = true;
					UIbase.product_DeleteButton.IsEnabled = true;
				}

				switch (_currentProductSuperGroup.SuperGroupType)
				{
					case SuperProductGroupEnum.Ignored:
						UIbase.product_IgnoreButton.IsEnabled = true;
						break;
					case SuperProductGroupEnum.Inventoried:
						UIbase.product_IgnoreButton.IsEnabled = true;
						break;
				}
			} 
			else if (typeof(ProductSlice).IsAssignableFrom(selectedType))
			{
				// Products are checked by type only, not by panel. User-defined provenance allows
				// edit and delete. Inventoried allows monitor and ignore, Ignored allows only
				// ignore, and Discovered allows only monitor.
				ProductSlice product = _currentSelection as ProductSlice;

				
				if (ProvenanceEnum.UserDefined == product.Provenance)
				{
					UIbase.product_EditButton.IsEnabled = true;
					UIbase.product_DeleteButton.IsEnabled = true;
				}
				switch (_currentProductSuperGroup.SuperGroupType)
				{
					case SuperProductGroupEnum.Inventoried:
						UIbase.product_MonitorButton.IsEnabled = true;
						UIbase.product_IgnoreButton.IsEnabled = true;
						break;
					case SuperProductGroupEnum.Ignored:
						UIbase.product_IgnoreButton.IsEnabled = true;
						break;
					case SuperProductGroupEnum.Discovered:
						UIbase.product_MonitorButton.IsEnabled = true;
						break;
				}
			} 
			else if (typeof(SuperProductGroup).IsAssignableFrom(selectedType) && ProductPanelEnum.ProductSuperGroups == _currentPanel &&
				SuperProductGroupEnum.Inventoried == _currentProductSuperGroup.SuperGroupType)
			{
				// A super group selection enables only Ignore, and only when it is the Inventoried
				// super group on the first column.
				UIbase.product_IgnoreButton.IsEnabled = true;
			}
			// Without edit rights, the add, edit, delete and monitor buttons are forced off
			// afterwards, overriding the rules above. Ignore and add-manufacturer keep whatever
			// state was computed.
			if (false == SLMController.canEdit())
			{
				UIbase.product_AddElementButton.IsEnabled = false;
				UIbase.product_AddGroupButton.IsEnabled = false;
				UIbase.product_EditButton.IsEnabled = false;
				UIbase.product_DeleteButton.IsEnabled = false;
				UIbase.product_MonitorButton.IsEnabled = false;
			}
		}
		#endregion
		#region MultiColumn Selection Updaters
		
		// universal map of our state -or- initializer
		private void SetNavigatorSelection(INavigator inNavigator)
		{
            // Makes a breadcrumb the selection and clears every list column below its level,
            // including the matching fields. Example: selecting a super group breadcrumb clears
            // the group and product lists and fields, but leaves the super group list and
            // _currentProductSuperGroup as they are. The root clears all three columns.
            _currentSelection = inNavigator;
			SyncNavigatorSelection(inNavigator);
			Type t = inNavigator.GetType();
			if (typeof(RootNavigator).IsAssignableFrom(t))
			{
				SyncProductSuperGroupSelection(null);
				SyncProductGroupSelection(null);
				SyncProductSelection(null);
			}
			else if (typeof(SuperProductGroup).IsAssignableFrom(t))
			{
				SyncProductGroupSelection(null);
				SyncProductSelection(null);
			}
			else if (typeof(ProductGroup).IsAssignableFrom(t))
			{
				SyncProductSelection(null);
			}
		}

		private void SetProductSuperGroupSelection(com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroup inPSG)
		{
			// The reverse of SetNavigatorSelection: picking a column item clears the deeper
			// columns and the selection in both navigator boxes.
			_currentSelection = inPSG;
			SyncProductSuperGroupSelection(inPSG);
			SyncProductGroupSelection(null);
			SyncProductSelection(null);
            SyncNavigatorSelection(null);
		}

		private void SetProductGroupSelection(ProductGroup inPG)
		{
			_currentSelection = inPG;
			SyncProductGroupSelection(inPG);
			SyncProductSelection(null);
            SyncNavigatorSelection(null);
		}

		private void SetProductSelection(IProductSlice inPS)
		{
			_currentSelection = inPS;
			SyncProductSelection(inPS);
            SyncNavigatorSelection(null);
		}
		#endregion

		#region Item Selection Guards

		private void SyncNavigatorSelection(INavigator inNavigator)
		{
			// Turned off only around the programmatic selection and set back to true afterwards,
			// whatever it held before.
			ShouldLoadData = false;
			UIbase.Product_ProductNavigatorListBox.SelectedItem = inNavigator;
			UIbase.Product_ProductNavigatorListBox.ScrollIntoView(inNavigator);
			UIbase.Computer_ProductNavigatorListBox.SelectedItem = inNavigator;
			UIbase.Computer_ProductNavigatorListBox.ScrollIntoView(inNavigator);
			ShouldLoadData = true;
		}

		private void SyncProductSuperGroupSelection(SuperProductGroup inPSG)
		{
			// Each Sync method writes its field and both twin list boxes and scrolls the item into
			// view. Passing null clears the field and both selections.
			_currentProductSuperGroup = inPSG;
			UIbase.ProductSuperGroupListBox.SelectedItem = inPSG;
			UIbase.ProductSuperGroupListBox.ScrollIntoView(inPSG);
			UIbase.ProductSuperGroupListBox1.SelectedItem = inPSG;
			UIbase.ProductSuperGroupListBox1.ScrollIntoView(inPSG);
		}

		private void SyncProductGroupSelection(ProductGroup inPG)
		{
			_currentProductGroup = inPG;
			UIbase.ProductGroupListBox.SelectedItem = inPG;
			UIbase.ProductGroupListBox.ScrollIntoView(inPG);
			UIbase.ProductGroupListBox1.SelectedItem = inPG;
			UIbase.ProductGroupListBox1.ScrollIntoView(inPG);
		}

		private void SyncProductSelection(IProductSlice inPS)
		{
			_currentProductSlice = inPS;
			UIbase.ProductListBox.SelectedItem = inPS;
			UIbase.ProductListBox.ScrollIntoView(inPS);
			UIbase.ProductListBox1.SelectedItem = inPS;
			UIbase.ProductListBox1.ScrollIntoView(inPS);
		}

		#endregion

		#region ToggleAutos
		private void HideAutoToggleButtons()
		{
			// Used on the root level, where no column has auto entities to toggle.
			UIbase.ProductAutoEntityShowButton.Visibility = System.Windows.Visibility.Hidden;
			UIbase.ProductAutoEntityShowButton1.Visibility = System.Windows.Visibility.Hidden;
			UIbase.ProductAutoEntityHideButton.Visibility = System.Windows.Visibility.Hidden;
			UIbase.ProductAutoEntityHideButton1.Visibility = System.Windows.Visibility.Hidden;
		}

		private void SetShowHideButtonTip(bool productsShowing)
		{
			// True picks the product tooltips and false the product group tooltips; the strings
			// are looked up through UIContainer.getString.
			string showTip = string.Empty;
			string hideTip = string.Empty;
			if (productsShowing)
			{
				showTip = UIContainer.getString("SLM.ShowProductTip");
				hideTip = UIContainer.getString("SLM.HideProductTip");
			}
			else
			{
				showTip = UIContainer.getString("SLM.ShowProductGroupTip");
				hideTip = UIContainer.getString("SLM.HideProductGroupTip");
			}
			UIbase.ProductAutoEntityShowButton.ToolTip = showTip;
			UIbase.ProductAutoEntityShowButton1.ToolTip = showTip;
			UIbase.ProductAutoEntityHideButton.ToolTip = hideTip;
			UIbase.ProductAutoEntityHideButton1.ToolTip = hideTip;
		}

		private void SetAutoEntityButtons(bool inCurrentlyShowing)
		{
			// Exactly one pair of buttons is visible: while autos are showing, the hide pair is
			// visible; otherwise the show pair is.
			Visibility show = Visibility.Visible;
			Visibility hide = Visibility.Hidden;

			if (inCurrentlyShowing)
			{
				hide = Visibility.Visible;
				show = Visibility.Hidden;
			}
			UIbase.ProductAutoEntityShowButton.Visibility = show;
			UIbase.ProductAutoEntityShowButton1.Visibility = show;
			UIbase.ProductAutoEntityHideButton.Visibility = hide;
			UIbase.ProductAutoEntityHideButton1.Visibility = hide;
		}
		#endregion

		#region Provider Navigator Management Methods

        // Append to the Navigators to be used in the ListBox breadcrumbs at the top of the views
        private void AppendToNavigators(INavigator inNavigator)
        {
            // Appends without any duplicate check, then rebinds both breadcrumb boxes.
            _productNavigators.Add(inNavigator);
            RefreshNavigators();
        }
		
        // Remove the navigation items starting at and below the specified nav item
		private void RemoveNavigatorsAtAndBelow(INavigator inNavigator)
        {
            // Matches by reference. From the match onward, narrow tracks each entry, so the entry
            // removed is the last one in the path at or after the match. Example: with path root,
            // S, G, passing G removes G. No match leaves the path and the boxes unchanged.
            bool clean = false;
			INavigator narrow = null;
            foreach (INavigator nav in _productNavigators)
            {
                if (clean || nav == inNavigator)
                {
                    clean = true;
					narrow = nav;
                }
            }
            if (null != narrow)
            {
				_productNavigators.Remove(narrow);
                RefreshNavigators();
            }
        }

        // Remove the navigation items starting below the specified nav item
        private void RemoveNavigatorsBelow(INavigator inNavigator)
        {
            // Matches by reference and keeps everything up to and including the match. Example:
            // path root, S, G with S matches at index 1, the first removed index is 2, and 3 - 2 =
            // 1 entry (G) goes. No match changes nothing, and the boxes are not rebound here.
            bool clean = false;
            int index = 0;
            foreach (INavigator nav in _productNavigators)
            {
                if (nav == inNavigator)
                {
                    clean = true;
                    break;
                }
                index++;
            }
            if (clean)
            {
                int indexFirstBad = index + 1;
                _productNavigators.RemoveRange(indexFirstBad, _productNavigators.Count - indexFirstBad);
            }
        }

        // Add entries to the Navigator, but only update the ListBox when the transitions end
        // The transitions were looking clumsy.
        private void RefreshNavigators()
        {
			// List<T> raises no change notifications, and reassigning the same reference changes
			// nothing. So ItemsSource is cleared to null first, which forces each box to re-read
			// the path.
			UIbase.Product_ProductNavigatorListBox.ItemsSource = null;
			UIbase.Product_ProductNavigatorListBox.Items.Clear();

            UIbase.Product_ProductNavigatorListBox.ItemsSource = _productNavigators;
				
			UIbase.Computer_ProductNavigatorListBox.ItemsSource = null;
			UIbase.Computer_ProductNavigatorListBox.Items.Clear();

			UIbase.Computer_ProductNavigatorListBox.ItemsSource = _productNavigators;
        }

		// This arises when switching from computers
		// Ultimately, managing our own widget navigation in the provider would solve this issue. 
		public void SetSelectionToProductGroup(com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup inProductGroup)
		{
			// Selects the group breadcrumb without moving panels or rebuilding the path.
			SetNavigatorSelection(inProductGroup);
			_currentProductSlice = null; 
		}

        // handle selecting a product super group breadcrumb
        private void SetSelectionToProductSuperGroup(com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroup inProductSuperGroup)
        {
            // From the products column, the path is first cut back to the super group and the
            // panel moved to groups, before the breadcrumb is selected.
            if (ProductPanelEnum.Products == _currentPanel)
            {
                ChevronFromElementToGroup2(inProductSuperGroup);
                RefreshNavigators();
            }

            SetNavigatorSelection(inProductSuperGroup);
        }

        // handle selecting the 'All Product Groups'
        private void SetSelectionToProductRootNavigator(RootNavigator inRootNavigator)
        {
            // Steps back one column at a time: products to groups, then groups to super groups.
            // The second check sees the panel set by the first, so a start on the products column
            // runs both steps.
            if (ProductPanelEnum.Products == _currentPanel)
            {
                ChevronFromElementToGroup2(_currentProductSuperGroup);
                RefreshNavigators();
            }

            if (ProductPanelEnum.ProductGroups == _currentPanel)
            {
                ChevronFromGroupToSuperGroup2(inRootNavigator);
                RefreshNavigators();
            }

            SetNavigatorSelection(inRootNavigator);
        }
		#endregion

		#region event handlers

		internal void CalculateUsage(PerspectiveEnum perspective)
		{
			try
			{
				// Proceeds only on an explicit yes. The wait cursor is set just before the
				// controller call, and finally restores the default cursor whether the user
				// declined, the call finished or it threw. Any exception is shown as an alert with
				// its message instead of propagating.
				bool? status = Message_Confirmation.Show(Resources.CalculateUsageInformationMessage, Resources.CalculateUsageOptionMessage,
					Message_Confirmation.MessageType.Information);

				if (status != null && status == true)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					SLMController.CalculateUsage(perspective);
				}
			}
			catch (Exception e)
			{
				Message_Alert.Show(e.Message);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		internal void RecalculateUsage(PerspectiveEnum perspective)
		{
			try
			{
				// Same confirmation, cursor and alert flow as CalculateUsage, but calls the
				// controller's RecalculateUsage.
				bool? status = Message_Confirmation.Show(Resources.CalculateUsageInformationMessage, Resources.CalculateUsageOptionMessage,
					Message_Confirmation.MessageType.Information);

				if (status != null && status == true)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					SLMController.RecalculateUsage(perspective);
				}
			}
			catch (Exception e)
			{
				Message_Alert.Show(e.Message);
			}
			finally
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
		}

		#endregion

		public void AddMergeManufacturerRequested()
		{
			// If we have a group, we're going to pass its id to the merge delegate so that the manufacturer is pre-assigned
			int ManufacturerID = 0;
			// The ID is taken only from a Manufacturer-type current group; otherwise 0 is passed
			// to CreateMergedManufacturer.
			com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup preAssignedSelection = CurrentProductGroup;
			if (null != preAssignedSelection)
			{
				if (com.CyviVia.ManagementSuite.SLM.Console.Model.GroupTypeEnum.Manufacturer == preAssignedSelection.GroupType)
				{
					ManufacturerID = preAssignedSelection.ID;
				}
			}
			
			ManufacturerMergeDelegate mmd = new ManufacturerMergeDelegate(this.SLMController, this.UIContainer, _pglvd);
			mmd.CreateMergedManufacturer(ManufacturerID);
		}
	}
}
