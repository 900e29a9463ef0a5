/*
 * Backs a three-tab WPF user control and passes almost every user action to the hosting form held
 * in parentForm. That form must be assigned before any input arrives, because the handlers use it
 * without a null check. The control keeps only a little state of its own. For each sortable list
 * it remembers the sorted column header and its adorner. It keeps two dictionaries of
 * product-relation toggle buttons so the Products and Computers tabs mirror each other, and it
 * caches the localized prompt shown in empty search boxes. Usage lists that hold only part of the
 * data ask the form to reload in the new order before sorting locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CyviVia.Localization;
using System.Windows.Documents;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using Cursor = System.Windows.Forms.Cursor;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for SLM_Base.xaml
    /// </summary>
    public partial class SLM_Base : System.Windows.Controls.UserControl
    {

        const string SLMBaseLogType = "SLM_Base";

        /// <summary>
        /// InitializeComponent must run before InitializeProductRel, because that method stores
        /// references to toggle buttons that only exist once the markup has been loaded.
        /// </summary>
        public SLM_Base()
        {
            InitializeComponent();
            // Routes ApplicationCommands.Close, raised by any element inside this control, to the
            // hosting form. If parentForm has not been assigned by then, the call fails.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => Close()));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (sender, args) => Help()));
            // If this ran before InitializeComponent, both dictionaries would be filled with null
            // entries and the sync handlers would fail on the first click.
            InitializeProductRel();
        }


        /// <summary>
        /// Reached through the ApplicationCommands.Help binding, which includes WPF's default F1
        /// gesture. It shows the same help topic as HelpButton_Click.
        /// </summary>
        private void Help()
        {
            HelpApi.Show(HelpIDs.Software_Licensing);
        }

        /// <summary>
        /// Each ButtonClickedN handler creates a new dialog instance and shows it modally. The
        /// handler blocks until the dialog closes and ignores its result, so no data flows back
        /// into this control.
        /// </summary>
        public void ButtonClicked1 (object sender , RoutedEventArgs args)
        {
            License_Binding test = new License_Binding();
            test.ShowDialog();
        }
        public void ButtonClicked3 (object sender, RoutedEventArgs args)
        {
            Import_CG test2 = new Import_CG();
            test2.ShowDialog();
        }

        public void ButtonClicked4 (object sender, RoutedEventArgs args)
        {
            Export_Report test = new Export_Report();
            test.ShowDialog();
        }

        public void ButtonClicked5 (object sender, RoutedEventArgs args)
        {
            Ignore_Box test = new Ignore_Box();
            test.ShowDialog();
        }

        public void ButtonClicked6 (object sender, RoutedEventArgs args)
        {
            Merge test = new Merge();
            test.ShowDialog();
        }

        public void ButtonClicked8(object sender, RoutedEventArgs args)
        {
            Import_License test = new Import_License();
            test.ShowDialog();
        }

        public void ButtonClicked11(object sender, RoutedEventArgs args)
        {
            Add_License_Group test = new Add_License_Group();
            test.ShowDialog();
        }

        /// <summary>
        /// Asks the form to reload everything. Nothing here refreshes directly; the lists change
        /// only when the form rebinds them.
        /// </summary>
        public void btnUser_Clicked(object sender, RoutedEventArgs args)
        {
            this.parentForm.RefreshAllData();
        }

        
        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            HelpApi.Show(HelpIDs.Software_Licensing);
        }

        /// <summary>
        /// Set by the host after it creates the control. Every forwarding handler, FindText and the
        /// Close command dereference it directly.
        /// </summary>
        public SLM_form parentForm { get; set; }

        

        
        private void Close()
        {
            parentForm.Close();
        }
        /// <summary>
        /// Only Return starts a search; any other key passes through to normal typing.
        /// TextBox_GotFocus empties the prompt on focus, so the text sent here is what the user
        /// typed, which may be empty.
        /// </summary>
        private void ProductFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.ProductFindTextBox.Text.ToString();
                parentForm.HandleProductFindText(searchText);
            }
        }

        /// <summary>
        /// Clicking the button can move focus away from the box first. If the box was empty,
        /// FindTextBox_LostFocus has already put the prompt back, and that prompt becomes the text
        /// passed on.
        /// </summary>
        private void ProductFindButton_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.ProductFindTextBox.Text.ToString();
            parentForm.HandleProductFindText(searchText);
        }

        /// <summary>
        /// Product search box on the Computers tab. It calls the same form method as the Products
        /// tab box, so both boxes drive one product search.
        /// </summary>
        private void ProductFindTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.ProductFindTextBox1.Text.ToString();
                parentForm.HandleProductFindText(searchText);
            }
        }

        private void ProductFindButton1_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.ProductFindTextBox1.Text.ToString();
            parentForm.HandleProductFindText(searchText);
        }


        private void ProductListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            this.parentForm.ProductListBox_SelectionChanged(sender, args);
        }

        /// <summary>
        /// The wait cursor is set before the forwarded call, and the finally block restores the
        /// default cursor however the call ends. In the markup this handler is wired to both
        /// SelectionChanged and MouseUp. That is why it takes RoutedEventArgs, and it means one
        /// click can reach the form twice.
        /// </summary>
        private void ProductGroupListBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                this.parentForm.ProductGroupListBox_SelectionChanged(sender, e);
            }
            catch
            {
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }

        /// <summary>
        /// ProductSuperGroupListBox1 on the Computers tab also wires both MouseUp and
        /// SelectionChanged here, so one click there can forward twice.
        /// </summary>
        private void ProductSuperGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                this.parentForm.ProductSuperGroupListBox_SelectionChanged(sender, args);
            }
            catch
            {
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Both super-group lists forward their double-click through this handler, with the same
        /// cursor handling as the selection handlers.
        /// </summary>
        private void ProductSuperGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                this.parentForm.ProductSuperGroupListBox_DoubleClick(sender, e);
            }
            catch
            {
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

        }

        
        /// <summary>
        /// Forwards only when the preview handler found the pointer on an item's TextBlock or
        /// Border. A double-click on other parts of the list is ignored.
        /// </summary>
        private void ProductGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_doubleClickInListItem)
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                try
                {
                    this.parentForm.ProductGroupListBox_DoubleClick(sender, e);
                }
                catch
                {
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Shared by ProductGroupListBox and ProductGroupListBox1, since both wire the preview and
        /// double-click handlers. It is written on every preview event and read only by
        /// ProductGroupListBox_DoubleClick.
        /// </summary>
        bool _doubleClickInListItem = false;
        /// <summary>
        /// PreviewMouseDoubleClick tunnels and so runs before the bubbling MouseDoubleClick, which
        /// means the flag is ready when the double-click handler reads it. Resetting the flag first
        /// stops an earlier hit from carrying over to a click on empty space.
        /// </summary>
        private void ProductGroupListBox_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this._doubleClickInListItem = false;
            if( e.MouseDevice.DirectlyOver is System.Windows.Controls.TextBlock ||
                e.MouseDevice.DirectlyOver is System.Windows.Controls.Border)
            {
                this._doubleClickInListItem = true;
            }
        }

        /// <summary>
        /// The sender is the chevron Button inside the item template, so its DataContext is the
        /// group that row shows.
        /// </summary>
        public void productSuperGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductSuperGroupChevron_Clicked(sender, e);
        }

        public void productGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductGroupChevron_Clicked(sender, e);
        }

        private void ProductNavigatorListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.parentForm.ProductNavigationItem_Click(sender, e);
        }

        /// <summary>
        /// The product navigator lists on both tabs use this handler, so the sender is the only
        /// thing that identifies the tab.
        /// </summary>
        private void ProductNavigatorListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                this.parentForm.ProductNavigatorListBox_SelectionChanged(sender, e);
            }
            catch
            { }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// The Show and Hide buttons in both product widgets use these two handlers, so the form
        /// receives the same call from either tab.
        /// </summary>
        private void ProductAutoEntityShowButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductAutoEntityShowButton_Click(sender, e);
        }

        private void ProductAutoEntityHideButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductAutoEntityHideButton_Click(sender, e);
        }

        public void AddProductButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.AddProductButton_Click(sender, args);
        }

        public void EditProductButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.EditProductButton_Click(sender, args);
        }

        public void DeleteProductButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.DeleteProductButton_Click(sender, args);
        }

        public void MonitorProductButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.MonitorProductButton_Click(sender, args);
        }

        public void IgnoreProductButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.IgnoreProductButton_Click(sender, args);
        }

        /// <summary>
        /// Goes through the form's productWidgetViewDelegate rather than a form handler, and passes
        /// no sender or event data.
        /// </summary>
        public void MergeManufacturerButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.productWidgetViewDelegate.AddMergeManufacturerRequested();
        }

        public void AddProductGroupButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.AddProductGroupButton_Click(sender, args);
        }

        /// <summary>
        /// The computer search boxes on all three tabs feed the same HandleComputerFindText, just
        /// as the find buttons below do.
        /// </summary>
        private void Product_ComputerFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.Product_ComputerFindTextBox.Text.ToString();
                parentForm.HandleComputerFindText(searchText);
            }
        }

        private void Computer_ComputerFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.Computer_ComputerFindTextBox.Text.ToString();
                parentForm.HandleComputerFindText(searchText);
            }
        }


        private void License_ComputerFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.License_ComputerFindTextBox.Text.ToString();
                parentForm.HandleComputerFindText(searchText);
            }
        }

        private void Computer_ComputerFindButton_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.Computer_ComputerFindTextBox.Text.ToString();
            parentForm.HandleComputerFindText(searchText);
        }

        private void License_ComputerFindButton_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.License_ComputerFindTextBox.Text.ToString();
            parentForm.HandleComputerFindText(searchText);
        }

        private void Product_ComputerFindButton_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.Product_ComputerFindTextBox.Text.ToString();
            parentForm.HandleComputerFindText(searchText);
        }
        
        private void ComputerNavigatorListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.parentForm.ComputerNavigationItem_Click(sender, e);
        }

        /// <summary>
        /// The computer navigator lists on the License, Computer and Product tabs all end in the
        /// same form method, and the sender distinguishes them.
        /// </summary>
        private void License_ComputerNavigatorListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.parentForm.ComputerNavigatorListBox_SelectionChanged(sender, e);
        }

        public void AddComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.AddComputerGroupButton_Click(sender, args);
        }

        public void EditComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.EditComputerGroupButton_Click(sender, args);
        }

        public void DeleteComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.DeleteComputerGroupButton_Click(sender, args);
        }

        private void Computer_ProdRelationshipButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ApplyProductRelationFilters();
        }

        public void Computer_ComputerNavigatorListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            this.parentForm.ComputerNavigatorListBox_SelectionChanged(sender, args);
        }

        private void Product_ComputerNavigatorListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            this.parentForm.ComputerNavigatorListBox_SelectionChanged(sender, args);
        }

        /// <summary>
        /// The markup wires the three computer group lists to MouseUp, not SelectionChanged. The
        /// form is therefore called on every click, including a click on the group that is already
        /// selected.
        /// </summary>
        public void Computer_ComputerGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            this.parentForm.ComputerGroupListBox_SelectionChanged(sender, args);
        }

        public void Product_ComputerGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            this.parentForm.ComputerGroupListBox_SelectionChanged(sender, args);
        }

        public void License_ComputerGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            this.parentForm.ComputerGroupListBox_SelectionChanged(sender, args);
        }

        /// <summary>
        /// The two usage calculations come from different tabs and call separate form methods.
        /// </summary>
        public void Product_CalculateUsage_Click(object sender, RoutedEventArgs args)
        {
			this.parentForm.CalculateUsage_FromProduct(sender, args);
        }

        public void Computer_CalculateUsage_Click(object sender, RoutedEventArgs args)
        {
			this.parentForm.CalculateUsage_FromComputer(sender, args);
        }

        #region Column sort
        /// <summary>
        /// Sort state for LicensePanelListView. Both fields are null until the first sort, and
        /// SortListView then always sets them together.
        /// </summary>
        private GridViewColumnHeader _LicenseDetailSortCol = null;
        private SortAdorner _LicenseDetailAdorner = null;

        private void LicenseDetailSortClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = sender as GridViewColumnHeader;
            SortListView(column, this.LicensePanelListView, ref _LicenseDetailSortCol, ref _LicenseDetailAdorner);
        }

        private GridViewColumnHeader _LicenseAllocationSortCol = null;
        private SortAdorner _LicenseAllocationAdorner = null;

        private void LicenseAllocationSortClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = sender as GridViewColumnHeader;
            SortListView(column, this.LicenseAllocationPanelListView, ref _LicenseAllocationSortCol, ref _LicenseAllocationAdorner);
        }

        /// <summary>
        /// Applies the default ascending sort on column 0 the first time the header's visibility
        /// changes. After SortListView runs the adorner is never null again, so this happens only
        /// once.
        /// </summary>
        private void LicenseGridViewColumnHeader_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_LicenseDetailAdorner == null)
            {
                GridViewColumnHeader column = (GridViewColumnHeader)LicenseDetailGridView.Columns[0].Header;
                SortListView(column, this.LicensePanelListView, ref _LicenseDetailSortCol, ref _LicenseDetailAdorner);
                // LicensePanelListView_SelectionChanged resets SelectedIndex to -1, so this
                // first-item selection does not last.
                if (this.LicensePanelListView.Items.Count > 0)
                    this.LicensePanelListView.SelectedItem = this.LicensePanelListView.Items[0];
            }
        }
        private void LicenseFindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                String searchText = this.LicenseFindTextBox.Text.ToString();
                parentForm.HandleLicenseFindText(searchText);
            }
        }

        private void LicenseFindButton_Click(object sender, RoutedEventArgs e)
        {
            String searchText = this.LicenseFindTextBox.Text.ToString();
            parentForm.HandleLicenseFindText(searchText);
        }

        private void LicenseListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            this.parentForm.LicenseListBox_SelectionChanged(sender, args);
        }

        private void LicenseGroupListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.parentForm.LicenseGroupListBox_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Unlike the product group list, there is no preview filtering here, so a double-click
        /// anywhere in the license group list is forwarded.
        /// </summary>
        private void LicenseGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.parentForm.LicenseGroupListBox_DoubleClick(sender, e);
        }

        public void licenseGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {
            this.parentForm.LicenseGroupChevron_Clicked(sender, e);
        }

        private void LicenseNavigatorListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.parentForm.LicenseNavigationItem_Click(sender, e);
        }

        private void LicenseNavigatorListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.parentForm.LicenseNavigatorListBox_SelectionChanged(sender, e);
        }

        private void LicenseAutoEntityShowButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.LicenseAutoEntityShowButton_Click(sender, e);
        }

        private void LicenseAutoEntityHideButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.LicenseAutoEntityHideButton_Click(sender, e);
        }

        public void AddLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.AddLicenseButton_Click(sender, args);
        }

        public void EditLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.EditLicenseButton_Click(sender, args);
        }

        public void DeleteLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.DeleteLicenseButton_Click(sender, args);
        }

        /// <summary>
        /// Import goes through the form's licenseListViewDelegate and passes no event data.
        /// </summary>
        public void ImportLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.licenseListViewDelegate.ImportLicensesRequested();
        }

        public void AddLicenseGroupButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.AddLicenseGroupButton_Click(sender, args);
        }

        public void MergeLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.MergeLicenseButton_Click(sender,args);
        }

        public void ExportLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.ExportLicenseButton_Click(sender,args);
        }

        public void BindLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            this.parentForm.BindLicenseButton_Click(sender, args);
        }
        #endregion

        #region License Detail

        public void License_CalculateCompliance(object sender, RoutedEventArgs args)
        {
            this.parentForm.CalculateCompliance(sender, args);
        }

        /// <summary>
        /// Passes this control rather than the sender. true selects the compliance view and false
        /// the details view. The compliance cell template's buttons also call this handler.
        /// </summary>
        private void License_SelectLicenseCompliance_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.LicenseComplianceClick(this, true);
        }

        private void License_SelectLicenseDetail_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.LicenseComplianceClick(this, false);
        }
        #endregion

        #region Product Detail
        /// <summary>
        /// After switching to usage, the product-relation toggles are shown. Switching to details
        /// hides them with Hidden rather than Collapsed, so the header row keeps its layout.
        /// </summary>
        private void Product_SelectProductUsage_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductUsageClick(this, true);
            Product_ProdRelationshipSetVisibility(Visibility.Visible); 
        }

        private void Product_SelectProductDetail_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductUsageClick(this, false);
            Product_ProdRelationshipSetVisibility(Visibility.Hidden);
        }

        /// <summary>
        /// Reports the tab's current IsEnabled value each time it changes.
        /// </summary>
        private void ProductTab_Enabled(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.parentForm.ProductTab_Enabled(ProductTab.IsEnabled);
        }

        /// <summary>
        /// SelectionChanged bubbles up from ListBox and ListView controls nested inside the tabs.
        /// Checking e.Source keeps only the events raised by a TabControl, which in the markup is
        /// TopTabControl.
        /// </summary>
        private void TopTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.Source is System.Windows.Controls.TabControl)
            {
                this.parentForm.ProductTab_Enabled(ProductTab.IsSelected);
            }
        }
        #endregion


        #region Product Usage
        /// <summary>
        /// Sort state for ProductUsageProductListView. Both fields are null until first set.
        /// </summary>
        private GridViewColumnHeader _productUsageSortCol = null;
        private SortAdorner _productUsageAdorner = null;

        /// <summary>
        /// When fewer rows are loaded than Product_RecordsAvailable reports, the form reloads first
        /// with a data column and direction, and the loaded rows are then sorted locally as well.
        /// The direction string follows SortListView's toggle. For example, with 50 of 200 rows
        /// loaded, a first click on "Launches" sends LaunchCount and asc, and a second click sends
        /// desc. When all rows are loaded, only the local sort runs.
        /// </summary>
        private void ProductUsageSortClick(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                int recordsAvailable;
                if (int.TryParse(this.Product_RecordsAvailable.Text, out recordsAvailable) && this.ProductUsageProductListView.Items.Count < recordsAvailable)
                {
                    // If the column differs, short-circuiting skips the adorner. If the column is
                    // the same, the adorner is not null, because both fields are always set
                    // together.
                    string newSortDirection = _productUsageSortCol != column || _productUsageAdorner.Direction == ListSortDirection.Descending ? "asc" : "desc";
                    string newSortColumn = this.GetSortColumn(column.Content.ToString());
                    this.parentForm.ReloadUsage(newSortColumn, newSortDirection);
                }
                SortListView(column, this.ProductUsageProductListView, ref _productUsageSortCol, ref _productUsageAdorner);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Maps the header's display text, not its Tag, to a column name. "Executions" and
        /// "Launches" both give LaunchCount. Any other text, such as "Title", falls back to Title.
        /// </summary>
        private string GetSortColumn(string columnName)
        {
            string sqlColumn = columnName;
            switch (sqlColumn)
            {
                case "Product":
                    return "Title";
                case "Manufacturer":
                    return "Name";
                case "Computer":
                    return "DisplayName";
                case "Primary User":
                    return "PrimaryOwner";
                case "Last Used":
                    return "LastUsed";
                case "Executions":
                    return "LaunchCount";
                case "Launches":
                    return "LaunchCount";
                case "Minutes Used":
                    return "MinutesUsed";
                default:
                    return "Title";
            }
        }

        /// <summary>
        /// Loaded can fire again when the list re-enters the visual tree, and the null check keeps
        /// the default sort one-time. The default sorts on Columns[1], Manufacturer, rather than
        /// the first column.
        /// </summary>
        private void ProductUsageListView_Loaded(object sender, EventArgs e)
        {
            if (_productUsageAdorner == null)
            {
                GridViewColumnHeader column = (GridViewColumnHeader)ProductUsageGridView.Columns[1].Header;
                SortListView(column, this.ProductUsageProductListView, ref _productUsageSortCol, ref _productUsageAdorner);
                if (this.ProductUsageProductListView.Items.Count > 0)
                    this.ProductUsageProductListView.SelectedItem = this.ProductUsageProductListView.Items[0];
            }

        }

        /// <summary>
        /// Sort state for ProductPanelListView, with the same rule that both fields stay null until
        /// the first sort.
        /// </summary>
        private GridViewColumnHeader _productDetailSortCol = null;
        private SortAdorner _productDetailAdorner = null;

        private void ProductDetailSortClick(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader column = sender as GridViewColumnHeader;
            SortListView(column, this.ProductPanelListView, ref _productDetailSortCol, ref _productDetailAdorner);
        }

        /// <summary>
        /// A one-time default ascending sort on the Product column, applied when its header first
        /// changes visibility. The first row is then selected if any rows exist.
        /// </summary>
        private void GridViewColumnHeader_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_productDetailAdorner == null)
            {
                GridViewColumnHeader column = (GridViewColumnHeader)ProductDetailGridView.Columns[0].Header;
                SortListView(column, this.ProductPanelListView, ref _productDetailSortCol, ref _productDetailAdorner);
                if (this.ProductPanelListView.Items.Count > 0)
                    this.ProductPanelListView.SelectedItem = this.ProductPanelListView.Items[0];
            }
        }

        /// <summary>
        /// The header's Tag must name a property of the bound items, because it becomes the
        /// SortDescription property. The ref parameters let one method update each list's own pair
        /// of state fields. Clicks toggle the direction. For example, Name gives Ascending, Name
        /// again gives Descending, Name again gives Ascending, and Version then gives Ascending.
        /// </summary>
        private void SortListView(GridViewColumnHeader column, ListView listView, ref GridViewColumnHeader columnHeader, ref SortAdorner adorner)
        {
            string header = column.Tag as string;

            if (columnHeader != null)
            {
                // Removes the arrow from the previous header. Clearing all SortDescriptions keeps
                // exactly one sort key, so earlier columns do not act as tie-breakers.
                AdornerLayer.GetAdornerLayer(columnHeader).Remove(adorner);
                listView.Items.SortDescriptions.Clear();
            }

            ListSortDirection newDir = ListSortDirection.Ascending;
            // Descending is chosen only when the same column is clicked while it is already
            // ascending. Every other case, including the first sort, is ascending.
            if (columnHeader == column && adorner.Direction == newDir)
                newDir = ListSortDirection.Descending;

            columnHeader = column;
            adorner = new SortAdorner(columnHeader, newDir);

            // The adorner layer can be missing while the header is not yet in a decorated visual
            // tree. The adorner is then left unattached, but the direction is still recorded for
            // the next click.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(columnHeader);
            if (layer != null)
            {
                layer.Add(adorner);
            }

            // Adding the description re-sorts the items view at once.
            listView.Items.SortDescriptions.Add(new SortDescription(header, newDir));
        }

        #endregion
        #region Product Usage (via computer)
        /// <summary>
        /// Sort state for ProductUsageComputerListView. It works like the product usage list, but
        /// it compares against Computer_RecordsAvailable and then calls the same ReloadUsage.
        /// </summary>
        private GridViewColumnHeader _productUsageComputerSortCol = null;
        private SortAdorner _productUsageComputerAdorner = null;

        private void ProductUsageComputerView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                GridViewColumnHeader column = sender as GridViewColumnHeader;
                int recordsAvailable;
                if (int.TryParse(this.Computer_RecordsAvailable.Text, out recordsAvailable) && this.ProductUsageComputerListView.Items.Count < recordsAvailable)
                {
                    string newSortDirection = _productUsageComputerSortCol != column || _productUsageComputerAdorner.Direction == ListSortDirection.Descending ? "asc" : "desc";
                    string newSortColumn = this.GetSortColumn(column.Content.ToString());
                    this.parentForm.ReloadUsage(newSortColumn, newSortDirection);
                }

                SortListView(column, this.ProductUsageComputerListView, ref _productUsageComputerSortCol, ref _productUsageComputerAdorner);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// A one-time default sort on Columns[1], Manufacturer, guarded by the null adorner in the
        /// same way as the product usage list.
        /// </summary>
        private void ProductUsageComputerListView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_productUsageComputerAdorner == null)
            {
                GridViewColumnHeader column = (GridViewColumnHeader)ProductUsageComputerGridView.Columns[1].Header;
                SortListView(column, this.ProductUsageComputerListView, ref _productUsageComputerSortCol, ref _productUsageComputerAdorner);
                if (this.ProductUsageComputerListView.Items.Count > 0)
                    this.ProductUsageComputerListView.SelectedItem = this.ProductUsageComputerListView.Items[0];
            }

        }


        #endregion

        /// <summary>
        /// The + and - buttons in both usage cell templates forward here. The sender's DataContext
        /// is the row's item.
        /// </summary>
        public void productUsageItemExpandedButton_Clicked(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductUsageItemExpandedButton_Clicked(sender, e);
        }

        public void productUsageItemCompressedButton_Clicked(object sender, RoutedEventArgs e)
        {
            this.parentForm.ProductUsageItemCompressedButton_Clicked(sender, e);
        }

        #region Product relationship shortcuts
        /// <summary>
        /// Maps each relation value to its toggle on each tab. That lets a click on one tab find
        /// the matching toggle on the other.
        /// </summary>
        void InitializeProductRel()
        {
            _productProdRelationToggleButtons = new Dictionary<ProductRelationEnum, ToggleButton>();
            _productProdRelationToggleButtons.Add(ProductRelationEnum.Standalone, Product_ProdRelationStandaloneButton);
            _productProdRelationToggleButtons.Add(ProductRelationEnum.MemberOfSuite, Product_ProdRelationOneOfASuiteButton);
            _productProdRelationToggleButtons.Add(ProductRelationEnum.Suite, Product_ProdRelationSuiteButton);
            
            _computerProdRelationToggleButtons = new Dictionary<ProductRelationEnum, ToggleButton>();
            _computerProdRelationToggleButtons.Add(ProductRelationEnum.Standalone, Computer_ProdRelationStandaloneButton);
            _computerProdRelationToggleButtons.Add(ProductRelationEnum.MemberOfSuite, Computer_ProdRelationOneOfASuiteButton);
            _computerProdRelationToggleButtons.Add(ProductRelationEnum.Suite, Computer_ProdRelationSuiteButton);
        }

        

        /// <summary>
        /// Keyed by ProductRelationEnum. They are filled once in the constructor and never changed
        /// afterwards.
        /// </summary>
        Dictionary<ProductRelationEnum, ToggleButton> _productProdRelationToggleButtons;
        Dictionary<ProductRelationEnum, ToggleButton> _computerProdRelationToggleButtons;

        /// <summary>
        /// A Product-tab toggle copies its state to the matching Computer-tab toggle, which is why
        /// the other tab's dictionary is passed. The form then reapplies its filters. For example,
        /// checking Suite here also checks Computer_ProdRelationSuiteButton.
        /// </summary>
        private void Product_ProdRelationStandaloneButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_computerProdRelationToggleButtons, ProductRelationEnum.Standalone, sender);
            parentForm.ApplyProductRelationFilters();
        }

        private void Product_ProdRelationOneOfASuiteButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_computerProdRelationToggleButtons, ProductRelationEnum.MemberOfSuite, sender);
            parentForm.ApplyProductRelationFilters();
        }

        private void Product_ProdRelationSuiteButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_computerProdRelationToggleButtons, ProductRelationEnum.Suite, sender);
            parentForm.ApplyProductRelationFilters();
        }

        /// <summary>
        /// This is the mirror direction: a Computer-tab toggle updates the Product-tab toggle, so
        /// the two sets stay equal.
        /// </summary>
        private void Computer_ProdRelationStandaloneButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_productProdRelationToggleButtons, ProductRelationEnum.Standalone, sender);
            parentForm.ApplyProductRelationFilters();
        }

        private void Computer_ProdRelationOneOfASuiteButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_productProdRelationToggleButtons, ProductRelationEnum.MemberOfSuite, sender);
            parentForm.ApplyProductRelationFilters();

        }

        private void Computer_ProdRelationSuiteButton_Click(object sender, RoutedEventArgs e)
        {
            this.ProductRelationSyncButton(_productProdRelationToggleButtons, ProductRelationEnum.Suite, sender);
            parentForm.ApplyProductRelationFilters();
        }


        /// <summary>
        /// Only the Product tab's toggles change visibility. The Computer tab's toggles are not
        /// affected.
        /// </summary>
        private void Product_ProdRelationshipSetVisibility(Visibility visibility)
        {
            foreach (KeyValuePair<ProductRelationEnum, ToggleButton> value in _productProdRelationToggleButtons)
                value.Value.Visibility = visibility;

        }

        /// <summary>
        /// IsChecked is a nullable bool, and it is copied as is, including null. The sender must be
        /// a ToggleButton.
        /// </summary>
        private void ProductRelationSyncButton(Dictionary<ProductRelationEnum, ToggleButton> buttonList, ProductRelationEnum relationEnum, object sender)
        {
            buttonList[relationEnum].IsChecked = (sender as ToggleButton).IsChecked;
        }


        #endregion

        #region License Detail View
        /// <summary>
        /// As with the compliance toggle, this passes the control and a flag. true shows the
        /// license view and false the allocations view.
        /// </summary>
        private void LicenseView_click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ShowLicenseView(this, true);
        }

        private void LicenseAllocationsView_click(object sender, RoutedEventArgs e)
        {
            this.parentForm.ShowLicenseView(this, false);
        }
        #endregion

        /// <summary>
        /// GotFocus is a bubbling event, so these run whenever focus moves to any element inside
        /// the tab, not only when its header is clicked.
        /// </summary>
        private void ProductTab_GotFocus(object sender, RoutedEventArgs e)
        {
            parentForm.ProductTab_GotFocus();
        }

        private void ComputerTab_GotFocus(object sender, RoutedEventArgs e)
        {
            parentForm.ComputerTab_GotFocus();
        }

        private void LicenseTab_GotFocus(object sender, RoutedEventArgs e)
        {
            parentForm.LicenseTab_GotFocus();
        }

        #region ViewAsReport

        /// <summary>
        /// The View as report buttons on all three tabs use this one handler.
        /// </summary>
        private void ViewAsReportSLM_Click(object sender, RoutedEventArgs e)
        {

            parentForm.ViewAsReportClick();
        }

        #endregion

        #region Get All Records
        /// <summary>
        /// Both tabs call the same form method, and the sender shows which Get all records button
        /// was clicked.
        /// </summary>
        private void Product_GetAllRecords_Click(object sender, RoutedEventArgs e)
        {
            parentForm.GetAllRecords_Click(sender, e);
        }

        private void Computer_GetAllRecords_Click(object sender, RoutedEventArgs e)
        {
            parentForm.GetAllRecords_Click(sender, e);
        }

        #endregion


        #region Find Text Complex (finds)

        /// <summary>
        /// The localized prompt is fetched from the form on first use and then cached. A null or
        /// empty result is fetched again next time. It needs parentForm to be set.
        /// </summary>
        private string FindText
        {
            get
            {
                if (String.IsNullOrEmpty(_findText))
                    _findText = this.parentForm.getString("SLM.Find");
                return _findText;
            }
        }
        private string _findText = null;

        /// <summary>
        /// Shared by every find box. A box that shows the prompt is emptied and its text turned
        /// black. SelectAll means a search that is already entered is replaced by typing. Text that
        /// happens to equal the prompt is treated as the prompt.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                TextBox findTextBox = sender as TextBox;
                if (findTextBox.Text == FindText)
                {
                    findTextBox.Text = string.Empty;
                    findTextBox.Foreground = Brushes.Black;
                }
                findTextBox.SelectAll();
            }
        }

        /// <summary>
        /// An empty box gets the prompt back in gray, so it never appears blank.
        /// </summary>
        private void FindTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                TextBox findTextBox = sender as TextBox;
                if (findTextBox.Text.Length == 0)
                {
                    findTextBox.Text = FindText;
                    findTextBox.Foreground = Brushes.Gray;
                }
                findTextBox.SelectAll();
            }
        }
        #endregion

        /// <summary>
        /// The menu is rebuilt by the form each time it opens, so its contents follow the current
        /// state.
        /// </summary>
        private void ProductPanelListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.ProductPanelListView.ContextMenu = parentForm.SetProductPanelListViewContextMenu();
        }

        private void LicenseComplianceListView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.LicensePanelComplianceListView.ContextMenu = parentForm.SetLicensePanelComplianceListViewContextMenu();
        }

        /// <summary>
        /// Any row selection is cleared immediately. Setting -1 raises SelectionChanged once more,
        /// and that second call changes nothing, so the events stop.
        /// </summary>
        private void LicensePanelComplianceListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LicensePanelComplianceListView.SelectedIndex = -1;
        }

        /// <summary>
        /// This also removes the first-item selection made on first display. The list never keeps a
        /// selected row.
        /// </summary>
        private void LicensePanelListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LicensePanelListView.SelectedIndex = -1;
        }
    }
}
