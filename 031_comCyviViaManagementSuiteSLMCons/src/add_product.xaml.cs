/*
 * Code-behind for the product properties dialog. It wires keyboard commands, sets localized column
 * headers, validates the name and version fields to enable Save, and toggles which right-side
 * panels are visible as the product type changes. Manufacturer changes, manufacturer focus loss
 * and file additions are forwarded to the owning form's productDetailsViewDelegate, which receives
 * this window so it can fill its lists. File deletions are handled here by removing the selected
 * items straight from the list views. A save is reported to the caller only through DialogResult =
 * true, set just before closing.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;
    using System.Windows.Input;
    using com.CyviVia.ManagementSuite.SLM.Console.Model;
    using Microsoft.Windows.Controls;
    using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
    using System.Windows.Media;
    using System;
       
    /// <summary>
    ///   Interaction logic for Add_Product.xaml
    /// </summary>
    public partial class Add_Product : System.Windows.Window
    {
        /// <summary>
        /// Id of the product being edited; passed unchanged to the delegate when installation or
        /// usage files are added.
        /// </summary>
        public int ProductId { get; set; }
        public ProductProvenanceEnum Provenance { get; set; }
        /// <summary>
        /// Owning form whose productDetailsViewDelegate receives manufacturer and file events; the
        /// handlers use it without a null check, so it must be assigned before those events can
        /// fire.
        /// </summary>
        public SLM_form parentForm { get; set; }

        #region Constructor


        public Add_Product()
        {
            // Required to initialize variables
            this.InitializeComponent();

            // Command bindings route Close, Save and Help to the same methods the buttons call, so
            // the key bindings below and any command source behave like the buttons.
            this.CommandBindings.Add(new CommandBinding(
            ApplicationCommands.Close,
            delegate(object sender, ExecutedRoutedEventArgs args)
            {
                this.Close();
            }));

            this.CommandBindings.Add(new CommandBinding(
            ApplicationCommands.Save,
            delegate(object sender, ExecutedRoutedEventArgs args)
            {
                this.SaveAndClose();
            }));

            this.CommandBindings.Add(new CommandBinding(
            ApplicationCommands.Help,
            delegate(object sender, ExecutedRoutedEventArgs args)
            {
                this.Help();
            }));

            this.PreviewKeyDown += Add_Product_PreviewKeyDown;
  
            // Alt+C and Alt+S are also caught in Add_Product_PreviewKeyDown, which sees the key
            // first because preview events tunnel before the bubbling key handling.
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Close, new KeyGesture(Key.C, ModifierKeys.Alt))); // Alt + C
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Save, new KeyGesture(Key.S, ModifierKeys.Alt))); // Alt + S


            // Column 0 of the suite list is the narrow unlabeled column, so its headers start at
            // index 1, while the file lists use indexes 0 to 2; these indexes must match the
            // GridView column order in the XAML.
            this.txtProductName.ToolTip = Properties.Resources.ValueIsRequired;            
            ((GridView)this.SuiteProductListView.View).Columns[1].Header = Properties.Resources.Name;
            ((GridView)this.SuiteProductListView.View).Columns[2].Header = Properties.Resources.Version;

            ((GridView)this.lstInstallationFiles.View).Columns[0].Header = Properties.Resources.FileName;
            ((GridView)this.lstInstallationFiles.View).Columns[1].Header = Properties.Resources.Version;
            ((GridView)this.lstInstallationFiles.View).Columns[2].Header = Properties.Resources.Size;

            ((GridView)this.lstUsageFiles.View).Columns[0].Header = Properties.Resources.FileName;
            ((GridView)this.lstUsageFiles.View).Columns[1].Header = Properties.Resources.Version;
            ((GridView)this.lstUsageFiles.View).Columns[2].Header = Properties.Resources.Size;

            SetButtonState();
            // With the name box empty here, SetButtonState short-circuits before reaching
            // ValidateVersion, so this explicit call is what gives the empty version box its red
            // border and tooltip at startup.
            ValidateVersion();
        }

        // Key down handler
        void Add_Product_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape closes without setting DialogResult, so a ShowDialog caller gets false; the
            // event is not marked handled.
            if (e.Key == Key.Escape)
            {
                // Close with no changes
                this.Close();
            }

            // Modifiers must equal Alt exactly, so Ctrl+Alt+S or Shift+Alt+C fall through; marking
            // the event handled keeps the keystroke from reaching the focused control.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
            {
                if (e.Key == Key.C)
                {
                    e.Handled = true;
                    this.Close();
                }
                else if (e.Key == Key.S)
                {
                    e.Handled = true;
                    this.SaveAndClose();
                }
            }
        }
        #endregion

        #region Event Handling
        public void SaveButton_Click(object sender, RoutedEventArgs ars)
        {
            this.SaveAndClose();
        }

        public void CancelButton_Click(object sender, RoutedEventArgs args)
        {
            // Close the window.
            this.Close();
        }
        
        // Drag the popup anywhere on the new window
        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            // The window has no title bar (WindowStyle None), so this is how it gets moved;
            // DragMove requires the left button to be down, which this MouseLeftButtonDown handler
            // guarantees.
            this.DragMove();
        }

        // Save and close the popup
        private void SaveAndClose()
        {
            // Setting DialogResult throws unless the window was opened with ShowDialog; when it
            // was, ShowDialog returns true.
            if (!this.saveButton.IsEnabled)
                return;
            this.DialogResult = true;
            this.Close();
        }

        private void Help()
        {
            HelpApi.Show(HelpIDs.ProductProperties);
        }

        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            this.Help();
        }

        // Manufacturer has been selected.  Update the Suite products with only those 
        // that match the selected manufacturer if we aren't just loading the ListView
        private void ManufacturerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsActive is true only while this window is the active foreground window, so
            // selection changes made while it is not, such as filling the combo box before it is
            // shown, do not reload the suite products.
            if (IsActive)
            {
                this.parentForm.productDetailsViewDelegate.LoadSuiteProductsByManufacturer(this);
            }
        }

        private void SuiteProducts_Loaded(object sender, RoutedEventArgs e)
        {
           
        }

        // The single pproduct was selected.  Show single product installation editing fields.  
        // Hide Suite installaion editing fields.  Update the page validation.
        private void SingleProductChecked(object sender, RoutedEventArgs e)
        {
            
            if (IsActive)
            {
                // This event is also fired when the suite product is checked. No thanks
                if (optProductTypeSingle.IsChecked == true)
                {
                    // Single shows the right side with the installation and usage grid and hides
                    // the suite grid.
                    this.ShowRightSidePanel(true);
                    this.ShowSuiteDetection(false);
                    this.ShowProductDetection(true);
                }
                // Validation reruns because the wildcard rule depends on whether Dynamic is
                // checked; this restyles the version box and recomputes the Save button's state.
                this.ValidateVersion();
                this.SetButtonState();
            }
            
        }

        // The dynamic product was selected.  Show single product installation editing fields.  
        // Hide Suite installaion editing fields.  Update the page validation.
        private void DynamicProductChecked(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                if (optProductTypeDynamic.IsChecked == true)
                {
                    // Dynamic hides the whole right side; the inner suite and single grids keep
                    // their current visibility, which the Single and Suite handlers reset when
                    // chosen.
                    this.ShowRightSidePanel(false);
                }
                this.ValidateVersion();
                this.SetButtonState();
            }
        }

        // The Suite product was selected.  Show Suite installation editing fields.
        // Hide single product installation editing fields.  Update the page validation.
        private void SuiteProductChecked(object sender, RoutedEventArgs e)
        {
            if (IsActive)
            {
                // This event is also fired when the single product is checked. No thanks
                if (optProductTypeSuite.IsChecked == true)
                {
                    this.ShowRightSidePanel(true);
                    this.ShowSuiteDetection(true);
                    this.ShowProductDetection(false);
                }
                this.ValidateVersion();
                this.SetButtonState();
            }
        }

        public void ShowRightSidePanel(bool inShow)
        {
            if (inShow)
                this.RightSide_Panel.Visibility = System.Windows.Visibility.Visible;
            else
                this.RightSide_Panel.Visibility = System.Windows.Visibility.Collapsed;
        }

        // Collapse/Uncollapse Add/Edit Product install(s), usage and whitelist designations
        public void ShowProductDetection(bool inShow)
        {
            if (inShow)
                this.SingleTrackingStack.Visibility = System.Windows.Visibility.Visible;
            else
                this.SingleTrackingStack.Visibility = System.Windows.Visibility.Collapsed;            
        }

        // Collapse/Uncollapse Add/Edit Suite component install(s), usage and whitelist designations
        public void ShowSuiteDetection(bool inShow)
        {
            if (inShow)
                this.SuiteTrackingStack.Visibility = System.Windows.Visibility.Visible;
            else
                this.SuiteTrackingStack.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// The sense is inverted: true collapses the usage files section, false shows it.
        /// </summary>
        public void SetUsageView(bool hide)
        {
            this.usageStack.Visibility = (hide == true) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        // Called by delegate to set whether or not suite product list is enabled.  The Suite product list is disabled 
        // if a manufacturer wasn't selected
        public void ShowSuiteProductList(bool showList)
        {
            // Only enables or disables the list; whether it is visible is set by
            // ShowSuiteDetection.
            this.SuiteProductListView.IsEnabled = showList;
        }


        // If the Editable Product details window. If the manufactuerer was changed to a different one, remove all suite products 
        // from the suite product list view.
        private void ManufacturerList_LostFocus(object sender, RoutedEventArgs e)
        {
            this.parentForm.productDetailsViewDelegate.ManufacuterList_LostFocus(this);
        }


        // The Remove File button has been selected.
        private void RemoveInstallationFile(object sender, RoutedEventArgs e)
        {
            
            // These buttons come from the Remove DataTemplates, whose CommandParameter binds to
            // the enclosing ListViewItem, so the delegate receives that container rather than the
            // data item.
            Button removeButton = sender as Button;
            ListViewItem selectedInstallFile = removeButton.CommandParameter as ListViewItem;

            this.parentForm.productDetailsViewDelegate.RemoveInstallationFile(this, selectedInstallFile);
        }

        // The Remove Usage File button has been selected.
        private void RemoveUsageFile(object sender, RoutedEventArgs e)
        {
            Button removeButton = sender as Button;
            ListViewItem selectedUsageFile = removeButton.CommandParameter as ListViewItem;

            this.parentForm.productDetailsViewDelegate.RemoveUsageFile(this, selectedUsageFile);
        }

        // The Add File to Installalation button has been selected.        
        private void AddInstallationFile(object sender, RoutedEventArgs e)
        {
            this.parentForm.productDetailsViewDelegate.AddInstallationFile(this, this.ProductId);
        }

        // The Add File to Usage button has been selected.        
        private void AddUsageFile(object sender, RoutedEventArgs e)
        {
            this.parentForm.productDetailsViewDelegate.AddUsageFile(this, this.ProductId);
        }

        #endregion

        #region UI Validation 
        // Validates only the version box
        private bool ValidateVersion()
        {
            bool returnVal = false; // Defaults to false

            // Checks run in order: empty text first, then the wildcard rule for Dynamic. Example:
            // any type with "" fails with the no-value tooltip; Dynamic with "2.1" fails with the
            // no-wildcard tooltip; Dynamic with "2.*" passes, as does a lone "*" since Contains
            // accepts a star anywhere.
            if (txtVersion.Text.Length <= 0)
            {            
                this.txtVersion.BorderBrush = this.Resources["FaultyBorderBrush"] as LinearGradientBrush;
                this.txtVersion.ToolTip = Properties.Resources.ToolTipNoValue;
            }
            else if (optProductTypeDynamic.IsChecked == true && !txtVersion.Text.Contains("*"))
            {
                this.txtVersion.BorderBrush = this.Resources["FaultyBorderBrush"] as LinearGradientBrush;
                this.txtVersion.ToolTip = Properties.Resources.ToolTipNoWildcard;
            }
            else
            {
                this.txtVersion.BorderBrush = null;
                this.txtVersion.ToolTip = null;
                returnVal = true;
            }

            return returnVal;
        }

        // Validates the entire form
        private void TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shared by the name and version boxes; ValidateVersion is called directly so the
            // version box is restyled even when the name is empty, because SetButtonState skips it
            // then.
            this.ValidateVersion();
            this.SetButtonState();
        }

        // Set the state of the save button disabled.
        private void SetButtonState()
        {
            // Save is enabled only for a trimmed non-empty name and a passing version, so a name
            // of only spaces counts as empty; the && means the version check runs only after the
            // name passes.
            if (txtProductName.Text.Trim().Length > 0 && ValidateVersion())
                this.saveButton.IsEnabled = true;
            else
                this.saveButton.IsEnabled = false;
        }

        #endregion UI Validation


        #region OS 11344 file detection UI

        #region Events

        private void cboManufacturer_DropDownOpened(object sender, System.EventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so the handlers below set it
            // back to Arrow when the drop-down closes, scrolls an item into view or the mouse
            // moves over the box; otherwise the wait cursor would stay.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void cboManufacturer_RequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void cboManufacturer_DropDownClosed(object sender, System.EventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void cboManufacturer_IsMouseDirectlyOverChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        // The Add File to Installalation button has been selected.        
        private void AddFileToInstallationButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.productDetailsViewDelegate.AddInstallationFile(this, this.ProductId);
        }

        // Event handler for Deleting a Frim installation file
        private void DeleteFileFromInstallationButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedItemsFromListView(this.lstInstallationFiles);
        }

        private static void RemoveSelectedItemsFromListView(ListView inListView)
        {
            // The selection is copied first because removing from Items also removes from
            // SelectedItems, and changing a collection while enumerating it throws; Items.Remove
            // works only when the list was filled through Items, not ItemsSource.
            ArrayList list = new ArrayList(inListView.SelectedItems);
            object[] items = list.ToArray();

            
            foreach (object x in items)
            {
                inListView.Items.Remove(x);
            }            
        }

        // Event handler for Adding a File Use File
        private void AddFileToUsageButton_Click(object sender, RoutedEventArgs e)
        {
            this.parentForm.productDetailsViewDelegate.AddUsageFile(this, this.ProductId);
        }

        // Event handler for Deleting a File Use File
        private void DeleteFileFromUsageButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedItemsFromListView(this.lstUsageFiles);
        }

        // Event handler for Adding a Product to Suite
        private void AddProductToSuiteButton_Click(object sender, RoutedEventArgs e)
        {
        }

        // Event handler for Deleting a Product From Suite
        private void DeleteProductFromSuiteButton_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion Events
        #endregion OS 11344 file detection UI

        
    }
	
}
