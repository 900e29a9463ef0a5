/*
 * Drives the product usage panel by fetching a usage snapshot from the controller and stamping
 * every record with sort and grouping strings. It then works out the product list for the current
 * widget selection and binds the product list, computer list and product panel views. The snapshot
 * and the two observable collections are shared state: each perspective gets its own collection
 * built from the same snapshot array, and expand and collapse edit that collection in place before
 * the list view is rebound to an array copy of it. Record counts, label highlighting, the get-all
 * buttons and the last calculation timestamp are refreshed only after binding, because they read
 * the new snapshot. The remaining public methods pass reset, state, dynamic product and device
 * list requests to the controller, some after a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interop;
using Microsoft.Windows.Controls;
using Microsoft.Win32;
using CyviVia.ManagementSuite.Diagnostics;
using CyviVia.ConsoleIntegration;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Effects;
using CyviVia.Localization;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using System.Windows.Forms;
using System.ComponentModel;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
    /// <summary>
    /// This controls the Product Usage view's user interface.
    /// </summary>
    public class ProductUsageViewDelegate : SLMViewDelegate, IProductUsageViewDelegate
    {
        /// <summary>
        /// Snapshot from the latest updateUsageView; UpdateUILabelsAndButtons and
        /// SetProductUsageListSource read it, so they must run after GetProductUsage has assigned
        /// it.
        /// </summary>
        private ComputerProductUsageSnapshot _computerProductUsageSnapshot;
        /// <summary>
        /// Product slices for the current selection; may contain encompassing slices, which
        /// ExpandProductList flattens into their children before display.
        /// </summary>
        private IProductSlice[] _ProductList;
        /// <summary>
        /// Returns the usage list view that matches the current perspective, or null for any
        /// perspective other than Product or Computer.
        /// </summary>
        public System.Windows.Controls.ListView CurrentUsageListView
        {
            get
            {
                System.Windows.Controls.ListView currentListView = null;
                switch (this.UIContainer.CurrentPerspective)
                {
                    case PerspectiveEnum.Product:
                        currentListView = this.UIbase.ProductUsageProductListView;
                        break;
                    case PerspectiveEnum.Computer:
                        currentListView = this.UIbase.ProductUsageComputerListView;
                        break;
                }
                return currentListView;
            }
        }

        /// <summary>
        /// Rows behind the product perspective; rebuilt from the snapshot on each update, then
        /// grown and shrunk in place by expand and collapse, which insert and remove child rows.
        /// </summary>
        private ObservableCollection<ComputerUsage> _computerUsageProductObservableCollection;
        /// <summary>
        /// Rows behind the computer perspective; a separate collection, so expanding a row in one
        /// perspective does not insert rows into the other, though both hold the same ComputerUsage
        /// objects.
        /// </summary>
        private ObservableCollection<ComputerUsage> _computerUsageComputerObservableCollection;

        /// <summary>
        /// The group descriptions are kept as fields so that the same instances can be tested with
        /// Contains before being added, which keeps repeated expands from stacking duplicate
        /// grouping levels.
        /// </summary>
        private PropertyGroupDescription _group0Description = new PropertyGroupDescription("Group0String");
        private PropertyGroupDescription _group1Description = new PropertyGroupDescription("Group1String");
        private PropertyGroupDescription _group2Description = new PropertyGroupDescription("Group2String");

        public ProductUsageViewDelegate(SLM_form SLMForm)
            : base(SLMForm)
        {
        }

        #region Product Management Delegate Methods

        /// <summary>
        /// Updates the ProductUsage Panels.  
        /// </summary>
        /// <param name="inFiltered">Indicates whether usage should be filtered by the current widget selection.</param>
        public void updateUsageView(bool inFiltered)
        {
            // Defaults to sorting on the "Title" column in ascending order.
            updateUsageView(inFiltered, "Title", "asc");
        }

        /// <summary>
        /// Updates the ProductUsage Panels.  
        /// </summary>
        /// <param name="inFiltered">Indicates whether usage should be filtered by the current widget selection.</param>
        /// <param name="sortColumn">The column on which to sort the results.</param>
        /// <param name="sortDirection">The direction (asc or desc) to sort the results.</param>
        public void updateUsageView(bool inFiltered, string sortColumn, string sortDirection)
        {
            // The try/finally puts the cursor back even if the database query or the binding
            // throws.
            try
            {
                // Shows the wait cursor for the length of the query and rebinding.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // First, get the project selection context, with any necessary criteria...
                IChevronWidgetSelectable selectedItem = this.UIContainer.productWidgetViewDelegate.CurrentSelection;
                // The type of the selected widget item decides where GetProductList takes its
                // products from.
                ProductGroupTypeEnum groupType = this.GetGroupTypeFromSelection(selectedItem);

                // Perform the expensive call to the database to retrieve usage information.
                _computerProductUsageSnapshot = this.GetProductUsage(groupType, inFiltered, sortColumn, sortDirection);

                // Based on the current project selection, set product list...
                _ProductList = this.GetProductList(groupType);

                // Both perspectives are rebuilt from the one snapshot, so switching perspective
                // needs no new query.
                this.SetProductUsageListSource(PerspectiveEnum.Product);
                this.SetProductUsageListSource(PerspectiveEnum.Computer);

                this.SetProductListSource();

                // Must come after the snapshot is assigned, since it reads the record counts from
                // it.
                this.UpdateUILabelsAndButtons();
            }
            finally
            {
                // Restores the normal cursor on both the normal and the failing path.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Writes the same shown and available counts to both panels and highlights them when rows
        /// are hidden. For example, with 1200 available and 500 shown, 700 are hidden, so the
        /// labels turn red and demibold and the get-all buttons are offered.
        /// </summary>
        private void UpdateUILabelsAndButtons()
        {
            // Retrieve the record count values from the data snapshot...
            int recordsAvailable = _computerProductUsageSnapshot.TotalRecordsAvailable;
            // Counts the entries of the snapshot's usage array as the shown rows.
            int recordsShown = _computerProductUsageSnapshot.ComputerUsageArray.Length;
            int recordsHidden = recordsAvailable - recordsShown;

            // Convert record counts to strings...
            string recordsShownString = recordsShown.ToString();
            // The same strings go to both perspective panels, so they agree whichever one is
            // visible.
            this.UIbase.Product_RecordsShown.Text = recordsShownString;
            this.UIbase.Computer_RecordsShown.Text = recordsShownString;
            string recordsAvailableString = recordsAvailable.ToString();
            this.UIbase.Product_RecordsAvailable.Text = recordsAvailableString;
            this.UIbase.Computer_RecordsAvailable.Text = recordsAvailableString;

            // Set color based on whether any records are hidden...
            System.Windows.Media.Brush labelBrush = System.Windows.Media.Brushes.Black;
            bool enableRetrieveAllButton = false;
            FontWeight fontWeight = FontWeights.Normal;
            // When nothing is hidden, the labels stay black and normal weight and the get-all
            // buttons are hidden.
            if (0 < recordsHidden)
            {
                labelBrush = System.Windows.Media.Brushes.Red;
                enableRetrieveAllButton = true;
                fontWeight = FontWeights.DemiBold;
            }
            this.UIbase.Product_RecordsShown.Foreground = labelBrush;
            this.UIbase.Product_RecordsShown.FontWeight = fontWeight;
            this.UIbase.Product_RecordsAvailable.Foreground = labelBrush;
            this.UIbase.Product_RecordsAvailable.FontWeight = fontWeight;
            this.UIbase.Computer_RecordsShown.Foreground = labelBrush;
            this.UIbase.Computer_RecordsShown.FontWeight = fontWeight;
            this.UIbase.Computer_RecordsAvailable.Foreground = labelBrush;
            this.UIbase.Computer_RecordsAvailable.FontWeight = fontWeight;

            // If any records are hidden, allow display of all...
            this.SetGetAllRecordsButtons(enableRetrieveAllButton, recordsAvailable);

            // The timestamp is fetched from the controller on every refresh rather than taken from
            // the snapshot.
            this.RefreshLastUsageCalculationTimeStamp();

        }

        /// <summary>
        /// Shows when usage was last calculated on both panels, or the localized "Never" resource
        /// when the controller returns no date.
        /// </summary>
        private void RefreshLastUsageCalculationTimeStamp()
        {
            DateTime? lastUsageCalculationTimeStampDateTime = SLMController.GetUsageLastUpdateDateTime();
            string lastUsageCalculationTimeStampString = null;
            if (!lastUsageCalculationTimeStampDateTime.HasValue)
            {
                lastUsageCalculationTimeStampString = Properties.Resources.Never;
            }
            else
            {
                // Uses the default DateTime formatting of the current culture.
                lastUsageCalculationTimeStampString = lastUsageCalculationTimeStampDateTime.Value.ToString();
            }
            this.UIbase.Product_UsageCalculationTimeStamp.Text = lastUsageCalculationTimeStampString;
            this.UIbase.Computer_UsageCalculationTimeStamp.Text = lastUsageCalculationTimeStampString;
        }

        /// <summary>
        /// Shows the get-all buttons only when rows are hidden and the total still fits within
        /// MaximumRowsToDisplay. For example, with a limit of 5000, 1200 available rows with some
        /// hidden shows the buttons, while 8000 hides them because retrieving everything would
        /// exceed the limit. The got-all buttons are hidden in both branches.
        /// </summary>
        private void SetGetAllRecordsButtons(bool inEnable, int recordCount)
        {
            this.UIbase.Product_GetAllRecordsButton.IsEnabled = inEnable;
            if ((inEnable == true) && (recordCount <= SLMController.MaximumRowsToDisplay))
            {
                this.UIbase.Product_GetAllRecordsButton.Visibility = Visibility.Visible;
                this.UIbase.Product_GotAllRecordsButton.Visibility = Visibility.Hidden;
                this.UIbase.Computer_GetAllRecordsButton.Visibility = Visibility.Visible;
                this.UIbase.Computer_GotAllRecordsButton.Visibility = Visibility.Hidden;
            }
            else
            {
                this.UIbase.Product_GetAllRecordsButton.Visibility = Visibility.Hidden;
                this.UIbase.Product_GotAllRecordsButton.Visibility = Visibility.Hidden;
                this.UIbase.Computer_GetAllRecordsButton.Visibility = Visibility.Hidden;
                this.UIbase.Computer_GotAllRecordsButton.Visibility = Visibility.Hidden;
            }
        }

        #region Form Refresh Methods

        /// <summary>
        /// Rebinds the product panel to the flattened product list for the current selection.
        /// </summary>
        private void SetProductListSource()
        {
            // Reset the Items source...
            this.UIbase.ProductPanelListView.ItemsSource = null;

            // Unbind the current items collection...
            this.UIbase.ProductPanelListView.Items.Clear();

            // Encompassing slices are replaced by their children, so the panel lists only
            // individual products.
            List<IProductSlice> expandedProductSliceList = this.ExpandProductList(this._ProductList);

            // Set the source of the data to our new product list.
            this.UIbase.ProductPanelListView.ItemsSource = expandedProductSliceList;
            this.ResetScroll(this.UIbase.ProductPanelListView);
        }

        /// <summary>
        /// Flattens one level: an encompassing slice contributes its direct children, a plain
        /// ProductSlice is added as is, and any other slice type is dropped. For example, [A
        /// (encompassing B, C), D] becomes [B, C, D]. The encompassing check comes first, so an
        /// encompassing slice is never added itself.
        /// </summary>
        private List<IProductSlice> ExpandProductList(IProductSlice[] inProductSliceArray)
        {
            List<IProductSlice> result = new List<IProductSlice>();

            foreach (IProductSlice parentSlice in inProductSliceArray)
            {
                if (parentSlice is EncompassingProductSlice)
                {
                    foreach (IProductSlice childSlice in ((EncompassingProductSlice)parentSlice).ChildrenProductSliceList)
                    {
                        result.Add(childSlice);
                    }
                }
                else if (parentSlice is ProductSlice)
                {
                    result.Add(parentSlice);
                }
            }

            return result;
        }

        private IProductSlice[] GetProductList(ProductGroupTypeEnum groupType)
        {
            // Starts as a one-element array that only the single plain product branch fills; the
            // other branches replace it.
            IProductSlice[] productList = new IProductSlice[1];

            // Composite description of group clauses...
            if (groupType == ProductGroupTypeEnum.SuperGroup)
            {
                // Group by the current selected product group Ids...
                com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup selectedGroup = this.SLMController.ProductWidgetViewDelegate.GetSelectedProductGroup();
                // A product group selection lists the slices of that group.
                productList = this.GetProductSlicesFromProductGroup(selectedGroup);
            }
            else if (groupType == ProductGroupTypeEnum.SuperProductGroup)
            {
                // A super product group selection merges the slices of all its groups, without
                // duplicate IDs.
                productList = this.GetProductSlicesFromSelectedSuperProductGroup();
            }
            else if (groupType == ProductGroupTypeEnum.CategoryRoot)
            {
                // The category root lists the slices of every super group.
                productList = this.GetAllProductSlices();
            }
            else
            {
                // A single product selection: an encompassing slice is replaced by its children,
                // and a plain slice fills the one element.
                IProductSlice currentProductSlice = this.SLMController.ProductWidgetViewDelegate.GetSelectedProductSlice();
                if (currentProductSlice != null)
                {
                    if (currentProductSlice is EncompassingProductSlice)
                    {
                        List<IProductSlice> tempList = new List<IProductSlice>();
                        foreach (IProductSlice childSlice in ((EncompassingProductSlice)currentProductSlice).ChildrenProductSliceList)
                        {
                            tempList.Add(childSlice);
                        }
                        productList = tempList.ToArray<IProductSlice>();
                    }
                    else if (currentProductSlice is ProductSlice)
                    {
                        productList[0] = currentProductSlice;
                    }
                }
            }

            return productList;
        }

        /// <summary>
        /// Merges the ID-deduplicated slices of every super group into a HashSet, so a slice
        /// reached through several super groups appears once when the slices compare equal. The
        /// result follows HashSet enumeration order and is not sorted.
        /// </summary>
        private IProductSlice[] GetAllProductSlices()
        {
            IProductSlice[] result = new ProductSlice[0];
            HashSet<IProductSlice> hashSet = new HashSet<IProductSlice>();

            SuperProductGroup[] superGroupArray = SLMController.ProductWidgetViewDelegate.Provider.GetSuperGroups();
            foreach (SuperProductGroup superGroup in superGroupArray)
            {
                ProductGroup[] groupList = SLMController.ProductWidgetViewDelegate.GetProductGroupsBySuperProductGroup(superGroup);
                // Super groups without any product groups are skipped.
                if (groupList != null && 0 < groupList.Length)
                {
                    // The value from each pass is only fed into the set; the set alone becomes the
                    // result.
                    result = this.ProcessSuperProductGroupProductSlices(groupList);
                    hashSet.UnionWith(result);
                }
            } // END:  foreach (SuperProductGroup superGroup in superGroupArray)...

            result = hashSet.ToArray();

            return result;
        }

        /// <summary>
        /// Returns an empty array when no super group is selected or when it yields no group list.
        /// </summary>
        private IProductSlice[] GetProductSlicesFromSelectedSuperProductGroup()
        {
            IProductSlice[] productSliceArray = new ProductSlice[0];

            com.CyviVia.ManagementSuite.SLM.Console.Model.SuperProductGroup selectedSuperProductGroup = SLMController.ProductWidgetViewDelegate.GetSelectedProductSuperGroup();
            if (selectedSuperProductGroup != null)
            {
                // Include all child ProductGroups in the SuperProductGroup...
                ProductGroup[] groupList = SLMController.ProductWidgetViewDelegate.GetProductGroupsBySuperProductGroup(selectedSuperProductGroup);
                if (groupList != null)
                {
                    productSliceArray = this.ProcessSuperProductGroupProductSlices(groupList);
                }
            }

            return productSliceArray;
        }

        /// <summary>
        /// Collects the slices of every group and removes duplicates by ID, keeping the first slice
        /// seen. For example, G1 [3, 7] and G2 [7, 9] give IDs 3, 7 and 9, with 7 taken from G1.
        /// The output order is whatever the Dictionary enumerates.
        /// </summary>
        private IProductSlice[] ProcessSuperProductGroupProductSlices(ProductGroup[] groupList)
        {
            List<IProductSlice> results = new List<IProductSlice>();
            Dictionary<int, IProductSlice> dictionary = new Dictionary<int, IProductSlice>();

            foreach (ProductGroup aGroup in groupList)
            {
                IProductSlice[] rgProductSlices = this.GetProductSlicesFromProductGroup(aGroup);
                foreach (IProductSlice sliceFromProductGroup in rgProductSlices)
                {
                    // The first slice with a given ID wins; later slices with the same ID are
                    // ignored.
                    if (!dictionary.ContainsKey(sliceFromProductGroup.ID))
                    {
                        dictionary.Add(sliceFromProductGroup.ID, sliceFromProductGroup);
                    }
                }
            }

            foreach (KeyValuePair<int, IProductSlice> entry in dictionary)
            {
                results.Add(entry.Value);
            }


            return results.ToArray();
        }

        /// <summary>
        /// Returns an empty array for a null group instead of asking the controller.
        /// </summary>
        private IProductSlice[] GetProductSlicesFromProductGroup(com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroup group)
        {
            IProductSlice[] productSliceArray = new ProductSlice[0];

            if (group != null)
            {
                productSliceArray = SLMController.ProductWidgetViewDelegate.GetProductSlicesByGroup(group);

            } /* if (group != null) */

            return productSliceArray;
        }

        /// <summary>
        /// Sets the ItemSource to a newly created List.  
        /// IMPORTANT: ItemSource's type List and List's type (as a member of the ComputerUsage Type)
        /// are different BENCAUSE databinding to the Grid and ListView columns matters - using the ComputerUsageList object 
        /// cells DataBinding failed.  By using the List < ComputerUsage> type object in our binding all is well.
        /// </summary>
        /// <param name="inPerspective"></param>
        private void SetProductUsageListSource(PerspectiveEnum inPerspective)
        {
            // Each call builds a fresh collection from the snapshot array, which discards any
            // expanded child rows from before.
            switch (inPerspective)
            {
                case PerspectiveEnum.Product:
                    _computerUsageProductObservableCollection = new ObservableCollection<ComputerUsage>(_computerProductUsageSnapshot.ComputerUsageArray);
                    this.RefreshProductUsageListSource(inPerspective);
                    break;
                case PerspectiveEnum.Computer:
                    _computerUsageComputerObservableCollection = new ObservableCollection<ComputerUsage>(_computerProductUsageSnapshot.ComputerUsageArray);
                    this.RefreshProductUsageListSource(inPerspective);
                    break;
            }
        }

        /// <summary>
        /// Rebinds a perspective's list view to an array copy of its collection, selects the first
        /// row and reports statistics for that collection. Because the view gets a copy, later
        /// edits to the collection only appear after the next call to this method.
        /// </summary>
        private void RefreshProductUsageListSource(PerspectiveEnum inPerspective)
        {
            ILog log = LogForNet.GetLogger("ProductUsageViewDelegate");
            log.DebugFormat("RefreshProductUsageListSource({0}) - Begin", inPerspective);

            System.Windows.Controls.ListView usageListView = null;
            ObservableCollection<ComputerUsage> computerUsageList = null;
            bool perspectiveIsSupported = false;
            switch (inPerspective)
            {
                case PerspectiveEnum.Product:
                    usageListView = this.UIbase.ProductUsageProductListView;
                    computerUsageList = _computerUsageProductObservableCollection;
                    perspectiveIsSupported = true;
                    break;
                case PerspectiveEnum.Computer:
                    usageListView = this.UIbase.ProductUsageComputerListView;
                    computerUsageList = _computerUsageComputerObservableCollection;
                    perspectiveIsSupported = true;
                    break;

            }
            // For an unsupported perspective, the list views are left untouched.
            if (perspectiveIsSupported == true)
            {
                // Reset the Items source...
                usageListView.ItemsSource = null;

                // Unbind the current items collection...
                usageListView.Items.Clear();

                // Items.Clear above may only run while ItemsSource is null, because WPF throws
                // when Items is changed while a source is bound; that is why the source is cleared
                // first and set again afterwards.
                usageListView.ItemsSource = computerUsageList.ToArray();
                if (computerUsageList.Count > 0)
                {
                    // Selects the first row after each rebind, so a non-empty list always has a
                    // selection.
                    usageListView.SelectedItem = usageListView.Items[0];
                }
                ResetScroll(usageListView);
            }

            // Update the count in the UI based on the current collection.
            this.SLMController.UpdateProductStatistics(computerUsageList);

            // The statistics above are updated from the collection, which includes any expanded
            // child rows.
            log.DebugFormat("RefreshProductUsageListSource({0}) - End", inPerspective);
        }

        /// <summary>
        /// Queries usage with the given filter and sort, then stamps grouping and sort strings on
        /// the records before anything binds to them.
        /// </summary>
        private ComputerProductUsageSnapshot GetProductUsage(ProductGroupTypeEnum groupType, bool inFiltered, string sortColumn, string sortDirection)
        {
            ComputerProductUsageSnapshot result = SLMController.GetUsage(inFiltered, sortColumn, sortDirection);

            result = this.AssignSortingAndGroupingToProductUsageRecords(result);

            return result;
        }

        #endregion

        #region Product Management Event Handler Methods

        /// <summary>
        /// Reset product usage by product and computer.
        /// </summary>
        /// <param name="productId">The id of the product to reset usage for.</param>
        /// <param name="computerId">The id of the computer to reset usage for.</param>
        public void ResetProductUsageByProductAndComputer(int productId, int computerId)
        {
            // Only this reset shows a success alert; the list-based resets below pass straight
            // through to the controller.
            this.SLMController.ResetProductUsageByProductAndComputer(productId, computerId);

            // Display success message...
            Message_Alert.Show(getString("SLM.ResetProductUsageMessage"), Message_Alert.MessageType.Success);
        }

        /// <summary>
        /// Reset the product usage for the list of computers defined by deviceIds list.
        /// </summary>
        /// <param name="deviceIds">List of computer device ids for which to reset usage.</param>
        public void ResetProductUsageByComputers(List<int> deviceIds)
        {
            // Passes the device IDs straight to the controller, with no confirmation or message.
            SLMController.ResetProductUsageByComputers(deviceIds);
        }

        /// <summary>
        /// Reset the product usage for the list of products defined by productIds list.
        /// </summary>
        /// <param name="productIds">List of product ids for which to reset usage.</param>
        public void ResetProductUsageByProducts(List<int> productIds)
        {
            // Passes the product IDs straight to the controller, with no confirmation or message.
            SLMController.ResetProductUsageByProducts(productIds);
        }

        /// <summary>
        /// Sets the state of the given products, displaying a confirmation dialog when configured.
        /// </summary>
        /// <param name="productIds"></param>
        /// <param name="newState"></param>
        public void SetProductState(List<int> productIds, ProductStatusEnum newState)
        {
            // A null or empty ID list does nothing and shows no dialog.
            if (productIds != null && productIds.Count > 0)
            {
                // Defaults to true, so with confirmation dialogs turned off the state is applied
                // without asking.
                bool? returnVal = true;
                System.Configuration.AppSettingsReader settingsReader = new System.Configuration.AppSettingsReader();
                // The ShowConfirmDialogs setting is read on every call; AppSettingsReader.GetValue
                // throws when the key is absent from the configuration.
                bool displayConfirmationDialog = Convert.ToBoolean(settingsReader.GetValue("ShowConfirmDialogs", typeof(System.Boolean)));
                if (displayConfirmationDialog)
                {
                    // A null result, such as from a closed dialog, counts as No because only true
                    // passes the check below.
                    returnVal = Message_Confirmation.ShowYesOrNo(Properties.Resources.ProductStateDialogConfirm, string.Empty);
                }

                // If the return from the dialog was Yes, proceed with setting the product state...
                if (returnVal == true && returnVal != null)
                {
                    this.SLMController.SetProductState(productIds, newState);
                }
            }
        }

        /// <summary>
        /// Handle creating of dynamic product (either the entire group list).
        /// </summary>
        /// <param name="list"></param>
        /// <param name="productStatusEnum"></param>
        internal void CreateDynamicProduct(List<ProductSlice> list, ProductStatusEnum productStatusEnum)
        {
            // A single product takes the direct path; any other count, an empty list included,
            // goes through the wildcard confirmation dialog.
            if (list.Count == 1)
            {
                // The ID is read through the AElementSlice base type.
                int productID = ((AElementSlice)list[0]).ID;
                
                // If the product is a wildcard, ask about suppression...
                if (list[0].ProductType == ProductTypeEnum.Wildcard)
                {
                    // A single wildcard product is not created as a monitored product; after
                    // confirmation it is set to Suppressed instead.
                    bool? returnVal = Message_Confirmation.ShowYesOrNo(Properties.Resources.ProductStateDialogConfirm, string.Empty);
                    if (returnVal == true && returnVal != null)
                    {
                        List<int> productIds = new List<int>();
                        productIds.Add(productID);
                        this.SLMController.SetProductState(productIds, ProductStatusEnum.Suppressed);
                    }
                }
                else // deal with standard product...
                {
                    // A single standard product is created as a dynamic monitored product without
                    // confirmation.
                    this.SLMController.CreateDynamicMonitoredProduct(productID);
                }
            }
            else
            {
                // The dialog delegate decides which wildcards to build from the list; nothing is
                // saved when it returns none.
                ConfirmWildcardDelegate dialogDelegate = new ConfirmWildcardDelegate(this.SLMController, this.UIContainer);
                WildcardProductDisplayRecord[] wildcards = dialogDelegate.GetWildcardsToBuild(list.ToArray());
                if (wildcards.Count() > 0)
                {
                    this.SLMController.SaveDynamicProducts(wildcards);
                }
            }
        }

        #endregion

        #endregion

        #region Product Management UI Event Handlers

        /// <summary>
        /// Inserts a row's children directly after it, sets their Level to one more than the
        /// parent's and points Parent at it, and then rebinds. For example, a level 0 parent at
        /// index 4 with two children puts them at indexes 5 and 6 at level 1, and later rows move
        /// down by two. A null row does nothing.
        /// </summary>
        public void ExpandProductUsageItem(ComputerUsage inComputerUsage, PerspectiveEnum inPerspective)
        {
            if (inComputerUsage == null || inComputerUsage.ChildComputerUsageList == null)
            {
                return;
            }

            // The row is marked expanded before its children are inserted.
            inComputerUsage.Expanded = true;

            List<ComputerUsage> inComputerUsageList = inComputerUsage.ChildComputerUsageList;
            // These defaults stand for any perspective other than Computer.
            ObservableCollection<ComputerUsage> usageObservableCollection = _computerUsageProductObservableCollection;
            ICollectionView cview = CollectionViewSource.GetDefaultView(this.UIbase.ProductUsageProductListView.ItemsSource);
            switch (inPerspective)
            {
                case PerspectiveEnum.Product:
                    usageObservableCollection = _computerUsageProductObservableCollection;
                    cview = CollectionViewSource.GetDefaultView(this.UIbase.ProductUsageProductListView.ItemsSource);
                    break;
                case PerspectiveEnum.Computer:
                    usageObservableCollection = _computerUsageComputerObservableCollection;
                    cview = CollectionViewSource.GetDefaultView(this.UIbase.ProductUsageComputerListView.ItemsSource);
                    break;
            }


            // Group2 is added first and so becomes the outermost grouping level, followed by
            // Group1 and then Group0.
            if (!cview.GroupDescriptions.Contains(this._group2Description))
            {
                cview.GroupDescriptions.Add(this._group2Description);
            }

            if (!cview.GroupDescriptions.Contains(this._group1Description))
            {
                cview.GroupDescriptions.Add(this._group1Description);
            }

            if (!cview.GroupDescriptions.Contains(this._group0Description))
            {
                cview.GroupDescriptions.Add(this._group0Description);
            }

            int parentLevel = inComputerUsage.Level;
            // If the parent is not in the collection, IndexOf gives -1, so the children are
            // inserted from index 0.
            int usageItemPosition = usageObservableCollection.IndexOf(inComputerUsage);
            int index = usageItemPosition + 1;
            foreach (ComputerUsage usageItem in inComputerUsageList)
            {
                usageItem.Level = parentLevel + 1;
                usageItem.Parent = inComputerUsage;
                // Incrementing the index keeps the children in their original order.
                usageObservableCollection.Insert(index++, usageItem);
            }

            // The change only shows once the view is rebound to a new array copy.
            this.RefreshProductUsageListSource(inPerspective);
        }

        /// <summary>
        /// Removes every descendant of a row from the perspective's collection, deepest first,
        /// while keeping the row itself, then marks it collapsed and rebinds. A null row does
        /// nothing.
        /// </summary>
        public void CompressProductUsageItem(ComputerUsage inComputerUsage, PerspectiveEnum inPerspective)
        {
            if (inComputerUsage == null)
            {
                return;
            }

            List<ComputerUsage> inComputerUsageList = inComputerUsage.ChildComputerUsageList;
            if (inComputerUsageList != null)
            {
                foreach (ComputerUsage usageItem in inComputerUsageList)
                {
                    this.HideChildrenThenSelf(usageItem, inPerspective);
                }
            }

            // Set after the children are removed, so a later expand inserts them again.
            inComputerUsage.Expanded = false;

            this.RefreshProductUsageListSource(inPerspective);
        }

        /// <summary>
        /// Removes the row's descendants first and then the row itself from the perspective's
        /// collection. Removing a row that is not present has no effect, so collapsing children
        /// that were never shown is harmless.
        /// </summary>
        private void HideChildrenThenSelf(ComputerUsage inComputerUsage, PerspectiveEnum inPerspective)
        {
            List<ComputerUsage> inComputerUsageList = inComputerUsage.ChildComputerUsageList;
            if (inComputerUsageList != null)
            {
                foreach (ComputerUsage usageItem in inComputerUsage.ChildComputerUsageList)
                {
                    this.HideChildrenThenSelf(usageItem, inPerspective);
                }
            }

            // Falls back to the product collection, but only a recognized perspective actually
            // removes anything.
            ObservableCollection<ComputerUsage> usageObservableCollection = _computerUsageProductObservableCollection;
            bool perspectiveIsValid = false;
            switch (inPerspective)
            {
                case PerspectiveEnum.Product:
                    usageObservableCollection = _computerUsageProductObservableCollection;
                    perspectiveIsValid = true;
                    break;
                case PerspectiveEnum.Computer:
                    usageObservableCollection = _computerUsageComputerObservableCollection;
                    perspectiveIsValid = true;
                    break;
            }
            if (perspectiveIsValid == true)
            {
                usageObservableCollection.Remove(inComputerUsage);
            }
            // Cleared even on removed rows, so a row that reappears later starts collapsed.
            inComputerUsage.Expanded = false;
        }

        #endregion

        #region Get Item Helpers

        /// <summary>
        /// Given a generic IChevronWidgetSelectable instance as the inSelectedItem argument, determine the correct ProductGroupTypeEnum category
        /// to represent the current selection.
        /// </summary>
        /// <param name="inSelectedItem"></param>
        /// <returns></returns>
        public com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroupTypeEnum GetGroupTypeFromSelection(IChevronWidgetSelectable inSelectedItem)
        {
            // Set default value...
            com.CyviVia.ManagementSuite.SLM.Console.Model.ProductGroupTypeEnum groupType = ProductGroupTypeEnum.SuperProductGroup;

            // The selection must not be null, because GetType is called on it. The checks run from
            // the root down to a single product, and any type that matches none of them falls back
            // to SuperProductGroup.
            Type selectedItemType = inSelectedItem.GetType();
            if (typeof(RootNavigator).IsAssignableFrom(selectedItemType))
            {
                groupType = ProductGroupTypeEnum.CategoryRoot;
            }
            else if (typeof(SuperProductGroup).IsAssignableFrom(selectedItemType))
            {
                groupType = ProductGroupTypeEnum.SuperProductGroup;
            }
            else if (typeof(ProductGroup).IsAssignableFrom(selectedItemType))
            {
                // A ProductGroup selection maps to SuperGroup, which GetProductList treats as a
                // single group.
                groupType = ProductGroupTypeEnum.SuperGroup;
            }
            else if (typeof(IProductSlice).IsAssignableFrom(selectedItemType))
            {
                // Any product slice maps to ProductCategory, which GetProductList handles in its
                // final branch.
                groupType = ProductGroupTypeEnum.ProductCategory;
            }

            return groupType;
        }

        /// <summary>
        /// See if the toggle button for the specified filter is currently checked...
        /// </summary>
        /// <param name="prodRelEnum"></param>
        /// <returns></returns>
        public bool IsProductRelationFilterActive(ProductRelationEnum prodRelEnum)
        {
            // A filter counts as active only when its toggle is checked; an unchecked or
            // indeterminate toggle counts as inactive, as does any enum value without a case.
            bool prodRelFilterActive = false;
            switch(prodRelEnum)
            {
                case ProductRelationEnum.Standalone:
                    bool? prodRelStandAloneBtnChecked = this.UIbase.Product_ProdRelationStandaloneButton.IsChecked;
                    prodRelFilterActive = (prodRelStandAloneBtnChecked == true && prodRelStandAloneBtnChecked != null) ? true : false;
                    break;
                case ProductRelationEnum.Suite:
                    // Suite reads the OneOfASuite button, and Member below reads the Suite button.
                    bool? prodRelSuiteBtnChecked = this.UIbase.Product_ProdRelationOneOfASuiteButton.IsChecked;
                    prodRelFilterActive = (prodRelSuiteBtnChecked == true && prodRelSuiteBtnChecked != null) ? true : false;
                    break;
                case ProductRelationEnum.Member:
                    bool? prodRelMemberBtnChecked = this.UIbase.Product_ProdRelationSuiteButton.IsChecked;
                    prodRelFilterActive = (prodRelMemberBtnChecked == true && prodRelMemberBtnChecked != null) ? true : false;
                    break;
            }
            return prodRelFilterActive;
        }

        #endregion

        #region Helper Methods

        
        /// <summary>
        /// Gets a value indicating whether any devices are selected
        /// </summary>
        public bool DevicesSelected
        {
            get
            {
                // True when either perspective's list has a selection, whatever the current
                // perspective.
                bool devicesSelected = ((this.UIbase.ProductUsageProductListView.SelectedItems.Count > 0) || (this.UIbase.ProductUsageComputerListView.SelectedItems.Count > 0));
                return devicesSelected;
            }
        }

        /// <summary>
        /// Changes the snapshot's records in place and returns the same snapshot object.
        /// </summary>
        private ComputerProductUsageSnapshot AssignSortingAndGroupingToProductUsageRecords(ComputerProductUsageSnapshot inSnapshot)
        {
            ComputerProductUsageSnapshot result = null;

            ComputerUsage[] rg = inSnapshot.ComputerUsageArray;
            foreach (ComputerUsage aRec in rg)
            {
                // Each top-level record starts at level 0 with an empty parent sort string.
                this.AssignSortingAndGroupingToSingleProductUsageRecord(aRec, 0, "");
            }

            result = inSnapshot;

            return result;
        }

        /// <summary>
        /// Modify the input record by adding the Group0String, Group1String, and Group2String values.
        /// These strings are used by the calling WPF code to establish the grouping.  
        /// This routine also adds the SortString value.  
        /// </summary>
        /// <param name="inComputerUsageRecord"></param>
        /// <param name="level"></param>
        /// <param name="parentSortString"></param>
        private void AssignSortingAndGroupingToSingleProductUsageRecord(ComputerUsage inComputerUsageRecord, int level, string parentSortString)
        {
            // Builds each record's sort string from its parent's string and its product name,
            // adding the version only at level 0. For example, a level 0 product "Office" with
            // version "16" gets "Office16" for all three group strings. A level 1 child "Word"
            // gets Group0 "Office16" and sort, Group1 and Group2 "Office16Word", and a level 2
            // grandchild "X" gets Group0 "Office16", Group1 "Office16Word", and sort and Group2
            // "Office16WordX".
            string productNameAndVersion = inComputerUsageRecord.Product.Name;
            string newSortString = parentSortString + productNameAndVersion;
            switch (level)
            {
                case 0:
                    // we are processing an element of the CompUsageArray whose Product is the parent.

                    // Therefore, this record will be our top-level group, plus the groupX 
                    // of the child computers will refer to it as prefix to their sort grouping.

                    // extend sort string with version...
                    newSortString += inComputerUsageRecord.Product.Version;

                    // save off the new grouping criteria on the parent...
                    inComputerUsageRecord.SortString = newSortString;
                    // All three group strings are equal, so a top-level record forms a group of
                    // its own at every level.
                    inComputerUsageRecord.Group0String = newSortString;
                    inComputerUsageRecord.Group1String = newSortString;
                    inComputerUsageRecord.Group2String = newSortString;

                    // additionally, if there is computer children, 
                    // specify the parent sort/group as their Group0.
                    if (inComputerUsageRecord.ChildComputerUsageList != null)
                    {
                        foreach (ComputerUsage childRec in inComputerUsageRecord.ChildComputerUsageList)
                        {
                            // Group0 is set before the recursion, and the level 1 case never
                            // overwrites it, so children keep their parent's key.
                            childRec.Group0String = newSortString;
                            this.AssignSortingAndGroupingToSingleProductUsageRecord(childRec, level + 1, newSortString);
                        }
                    }

                    break;
                case 1:
                    // we are processing an element of the CompUsageArray whose Component is the parent.

                    // Therefore, this record will be our second-level group, plus the groupX of 
                    // the child computers will refer to it.

                    // save newSortString off as sortstring of parent component...
                    inComputerUsageRecord.SortString = newSortString;
                    inComputerUsageRecord.Group1String = newSortString;
                    inComputerUsageRecord.Group2String = newSortString;

                    // additionally, if there is computer children, specify the parent sort/group as their Group0.
                    if (inComputerUsageRecord.ChildComputerUsageList != null)
                    {
                        foreach (ComputerUsage childRec in inComputerUsageRecord.ChildComputerUsageList)
                        {
                            // Grandchildren get the top-level key as Group0 and their level 1
                            // parent's key as Group1.
                            childRec.Group0String = parentSortString;
                            childRec.Group1String = newSortString;
                            this.AssignSortingAndGroupingToSingleProductUsageRecord(childRec, level + 1, newSortString);
                        }
                    }

                    break;
                case 2:
                    // we are processing an element of the CompUsageArray whose Computer is the parent.

                    // Therefore, this record will be our third-level group.

                    // save newSortString off as sortstring of parent computer...
                    inComputerUsageRecord.SortString = newSortString;
                    inComputerUsageRecord.Group2String = newSortString;
                    // Level 2 records set only their own sort string and Group2 and do not
                    // recurse, so deeper descendants receive no strings from this method.
                    break;
            }
        }
        #endregion


        #region Device List Methods

        /// <summary>
        /// Create a Device List
        /// </summary>
        /// <param name="listName"></param>
        /// <param name="deviceIds"></param>
        internal void CreateDeviceList(string listName, List<int> deviceIds)
        {
            // Create the list...
            SLMController.CreateDeviceList(listName, deviceIds);
        }

        #endregion
    }
}
