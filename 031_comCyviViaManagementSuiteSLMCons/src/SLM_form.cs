/*
 * Hosts a WPF surface (SLM_Base) inside a Windows Forms window and acts as the hub between that
 * surface's controls and a set of view delegates that hold the product, computer, license, usage
 * and report logic. The hosted controls call the public handlers here, and most handlers forward
 * to a delegate field and then refresh the usage or license views in a fixed order. Delegates are
 * created lazily by their properties and passed this form, so they call back into it for strings,
 * rights, the current selection and warnings. Perspective and tab flags shared through public
 * fields record which list is showing; context menus are rebuilt from them on each opening,
 * according to the selection and the user's rights. The constructor must run before init, and init
 * must run before any hosted control raises events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Text;
using System.Reflection;

using CyviVia.ConsoleIntegration;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using Slices;
using System.ServiceModel;
using System.Windows.Interop;
using CyviVia.ManagementSuite.Diagnostics;
using SLM.Console.Component;
using CyviVia.ManagementSuite.SLM.Silo.Service.WebServiceInterfaces;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Windows Forms window whose only child is an ElementHost carrying SLM_Base; it owns the view
    /// delegates and translates hosted WPF events into delegate calls.
    /// </summary>
    public class SLM_form : Form
    {
        // Logging support
        private const string SLMFormLogType = "SLM_form";

        // Bounce ticks threshold constant
        //
        // This constant is used for special handling of the link set and selected group changes
        private const long BOUNCE_TICKS_THRESHOLD = 2000000L;
  
        /// <summary>
        /// Designer container disposed in Dispose; InitializeComponent never fills it, so it stays
        /// null unless assigned elsewhere.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Calling view passed to init; a null argument keeps whatever value was already here or
        /// was set through parentView.
        /// </summary>
        private IView _parentView;

        private ResourceManager SLM_resources;
        private CultureInfo ci;

        // View delegates
        private LicenseDetailsViewDelegate _ldvd;
        private LicenseListViewDelegate _llvd;
        private LicenseManufacturerListViewDelegate _lmlvd;
        private LicensePropertyViewDelegate _lpvd;
        private LicenseWidgetViewDelegate _lwvd;
        private LicenseGroupDetailViewDelegate _licenseGroupViewDelegate;
        private LicenseGroupListViewDelegate _lglvd;

        private ProductListViewDelegate _plvd;
        private ProductDetailsViewDelegate _pdvd;
        private ProductGroupListViewDelegate _pglvd;
        private ProductGroupDetailsViewDelegate _pgdvd;
        private ProductSuperGroupListViewDelegate _psglvd;
        private ProductWidgetViewDelegate _pwvd;
        private ComputerGroupListViewDelegate _cglvd;
        private ComputerGroupDetailsViewDelegate _cgdvd;
        private ComputerWidgetViewDelegate _cwvd;
        private ProductUsageViewDelegate _puvd;

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private SLM_Base slmBase;

        /// <summary>
        /// Perspective flags read by the report and usage code; ProductUsageClick,
        /// LicenseComplianceClick and the tab focus methods keep them mutually exclusive, but each
        /// of those methods writes only some of them.
        /// </summary>
        public bool IsProductPerspectiveSelected = false;
        public bool IsComputerPerspectiveSelected = false;
        public bool IsLicensePerspectiveSelected = false;
        /// <summary>
        /// Sub-tab flags for the product and license perspectives, set in pairs by the private
        /// *_GotFocus helpers so exactly one of each pair is true after a toggle.
        /// </summary>
        public bool IsProductUsageTabSelected = false;
        public bool IsProductDetailTabSelected = false;
        public bool IsLicenseComplianceTabSelected = false;
        public bool IsLicenseDetailTabSelected = false;

        /// <summary>
        /// Time of the last double click in the product group list; null until the first double
        /// click and never cleared, so the bounce test compares against the latest one.
        /// </summary>
        private Nullable<DateTime> _lastDoubleClick = null;
        /// <summary>
        /// XAML dictionary that getString reads; loaded once from ResourceDictionary.xaml in the
        /// constructor.
        /// </summary>
        private ResourceDictionary _resources = new ResourceDictionary();

        private ViewAsReportViewDelegate _viewAsReportVD;

        /// <summary>
        /// Gates the create-device-list menu items in both usage lists; starts false in the
        /// constructor.
        /// </summary>
        private bool _canEditDeviceGroup;

        /// <summary>
        /// Re-entrancy guard for ComputerNavigatorListBox_SelectionChanged; it is static, so it is
        /// shared by every instance of this form.
        /// </summary>
        private static bool _updatingComputerNavListBox;

        /// <summary>
        /// Standard designer disposal: components is disposed only on an explicit Dispose, and the
        /// base class then disposes the hosted controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        public PerspectiveEnum CurrentPerspective { get; set; }
        /// <summary>
        /// Static and therefore shared across instances; init resets it to false each time a form
        /// is initialised.
        /// </summary>
        public static bool SuppressLicenseViewUpdate { get; set; }

        private void tabsterDialogEventHandler(object caller, string eventType, EventArgs e)
        {
        }

        /// <summary>
        /// Picks the usage list by perspective: with IsProductPerspectiveSelected true the product
        /// usage list is read, otherwise the computer usage list, even when the license perspective
        /// is active.
        /// </summary>
        private ComputerUsage[] GetSelectedProductUsageRecords()
        {
            ComputerUsage[] slmResult = new ComputerUsage[0];
            if (this.IsProductPerspectiveSelected)
            {
                slmResult = GetSelectedProductViewProductUsageRecords();
            }
            else
            {
                slmResult = GetSelectedComputerViewProductUsageRecords();
            }

            return slmResult;
        }

        /// <summary>
        /// Copies the selected rows in selection order; each selected item must be a ComputerUsage
        /// or the foreach cast throws, and an empty selection yields an empty array.
        /// </summary>
        private ComputerUsage[] GetSelectedProductViewProductUsageRecords()
        {
            List<ComputerUsage> slmResult = new List<ComputerUsage>();

            if (this.slmBase.ProductUsageProductListView.SelectedItems != null)
            {
                foreach (ComputerUsage selectedRecord in this.slmBase.ProductUsageProductListView.SelectedItems)
                {
                    slmResult.Add(selectedRecord);
                }
            }

            return slmResult.ToArray<ComputerUsage>();
        }

        /// <summary>
        /// Same copy as the product variant but from the computer usage list; the result is a new
        /// array, so later selection changes do not alter it.
        /// </summary>
        private ComputerUsage[] GetSelectedComputerViewProductUsageRecords()
        {
            List<ComputerUsage> slmResult = new List<ComputerUsage>();

            if (this.slmBase.ProductUsageComputerListView.SelectedItems != null)
            {
                foreach (ComputerUsage selectedRecord in this.slmBase.ProductUsageComputerListView.SelectedItems)
                {
                    slmResult.Add(selectedRecord);
                }
            }

            return slmResult.ToArray<ComputerUsage>();
        }

        /// <summary>
        /// Only Visible counts; both Collapsed and Hidden return false.
        /// </summary>
        private bool IsProductViewVisible()
        {
            return this.slmBase.ProductUsageProductListView.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Returns the distinct computer IDs behind the selected usage rows, in first-seen order.
        /// </summary>
        private List<int> GetSelectedProductUsageListViewComputerDeviceIds(System.Windows.Controls.ListView computerUsageListView)
        {
            List<int> slmResult = new List<int>();

            if (computerUsageListView.SelectedItems.Count > 0)
            {
                // Generate id list
                foreach (ComputerUsage item in computerUsageListView.SelectedItems)
                {
                    // Several usage rows can refer to one computer, so IDs are de-duplicated: rows
                    // whose computers have IDs 7, 7 and 9 give [7, 9]. Each Computer must be an
                    // AElementSlice for the cast to succeed.
                    if (!slmResult.Contains(((AElementSlice)item.Computer).ID))
                    {
                        slmResult.Add(((AElementSlice)item.Computer).ID);
                    }
                }
            }

            return slmResult;
        }

        /// <summary>
        /// Builds the hosted controls first, because init and every handler reach slmBase, which
        /// only exists after InitializeComponent.
        /// </summary>
        public SLM_form()
        {
            InitializeComponent();

            // A relative URI, resolved against the application; getString finds nothing until this
            // dictionary has loaded.
            _resources.Source = new Uri("ResourceDictionary.xaml", UriKind.Relative);
            CanEditDeviceGroup = false;
        }
        
        /// <summary>
        /// Wires the hosted surface to this form; it must be called once after construction and
        /// before the user interacts with the lists.
        /// </summary>
        public void init(IView view)
        {
            // Store the parent view, if available.
            if (view != null)
                _parentView = view;

            SuppressLicenseViewUpdate = false;
            // SLM_Base reaches back to this form through parentForm; ViewAsReportClick reads the
            // perspective flags by that same route.
            slmBase.parentForm = this;
            // The licenseListMenu getter returns the list's existing menu or builds one holding a
            // single delete item, so this assignment installs the delete menu only once.
            slmBase.LicenseListView.ContextMenu = licenseListMenu;

            // The menus for these three lists are rebuilt on every opening rather than once, so
            // they always match the current selection and the user's rights.
            slmBase.ProductPanelListView.ContextMenuOpening += ProductPanelListView_ContextMenuOpening;
            slmBase.ProductUsageProductListView.ContextMenuOpening += ProductUsageProductListView_ContextMenuOpening;
            slmBase.ProductUsageComputerListView.ContextMenuOpening += ProductUsageComputerListView_ContextMenuOpening;

            slmBase.Computer_GetAllRecordsButton.ToolTip = Properties.Resources.GetAllRecordsToolTip;
            slmBase.Product_GetAllRecordsButton.ToolTip = Properties.Resources.GetAllRecordsToolTip;

            // Order matters: each of these three calls overwrites CurrentPerspective and some
            // perspective flags, so the values left afterwards come from LicenseComplianceClick,
            // the last call.
            SetProductsTab(slmBase);
            ProductUsageClick(slmBase, true);
            LicenseComplianceClick(slmBase, true);

            // Window caption; it is a literal and is not taken from the localised resources.
            this.Text = "CyviVia Software License Monitoring";
        }

        /// <summary>
        /// Replaces the menu right before it opens; a null result from the builder leaves the list
        /// with no menu.
        /// </summary>
        private void ProductPanelListView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            slmBase.ProductPanelListView.ContextMenu = this.SetProductPanelListViewContextMenu();
        }

        private void ProductUsageComputerListView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            slmBase.ProductUsageComputerListView.ContextMenu = this.SetProductUsageComputerViewContextMenu();
        }
        
        private void ProductUsageProductListView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            slmBase.ProductUsageProductListView.ContextMenu = this.SetProductUsagePanelListViewContextMenu();
        }

        /// <summary>
        /// Plain flag with no side effects; setting it changes only what the next context menu
        /// build offers.
        /// </summary>
        public bool CanEditDeviceGroup
        {
            set { this._canEditDeviceGroup = value; }
            get { return this._canEditDeviceGroup; }
        }

        /// <summary>
        /// Asks the authentication component on every read, so a context menu build that needs the
        /// value twice caches it in a local.
        /// </summary>
        public bool HasEditRight
        {
            get { return AuthenticationComponent.GetAuthenticationComponent().SlmCanEdit(); }
        }

        public bool HasViewRight
        {
            get { return AuthenticationComponent.GetAuthenticationComponent().SlmCanView(); }
        }
      
        /// <summary>
        /// True when either usage list has a selection; it does not look at which list is visible.
        /// </summary>
        public bool DevicesSelected
        {
            get
            {
                bool returnValue = false;

                if (slmBase.ProductUsageProductListView.SelectedItems.Count > 0 ||
                    slmBase.ProductUsageComputerListView.SelectedItems.Count > 0)
                {
                    returnValue = true;
                }

                return returnValue;
            }
        }
        
        /// <summary>
        /// Expects a non-null list, unlike IsOneItemSelected, which treats null as no selection.
        /// </summary>
        public bool AreItemsSelected(System.Windows.Controls.ListView listView)
        {
            return listView.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Exactly one item: zero or two or more selected both give false.
        /// </summary>
        public bool IsOneItemSelected(System.Windows.Controls.ListView listView)
        {
            if (listView == null) 
            {
                return false;
            }

            return listView.SelectedItems.Count == 1;
        }
        
        /// <summary>
        /// Reads the product panel list, not either usage list, and is true only for exactly one
        /// selected item.
        /// </summary>
        public bool OneDeviceSelected
        {
            get
            {
                bool returnValue = false;

                if (slmBase.ProductPanelListView.SelectedItems.Count == 1)
                {
                    returnValue = true;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Warnings through Message_Alert: the first two take their text from the XAML dictionary,
        /// the product ones from Properties.Resources.
        /// </summary>
        public void WarnDuplicateManufacturer()
        {
            Message_Alert.Show(getString("SLM.DuplicateManufacturerWarning"));
        }

        public void WarnNotEnoughScope()
        {
            Message_Alert.Show(getString("SLM.LimitedScopeWarning"));
        }

        public void WarnProductNotDeleted()
        {
            Message_Alert.Show(Properties.Resources.ProductDeleteWarning);
        }

        public void WarnProductGroupNotDeleted()
        {
            Message_Alert.Show(Properties.Resources.ProductGroupDeleteWarning);
        }

        /// <summary>
        /// Logs the failure, shows a blocking WPF message box and then closes the form, so callers
        /// must not use the form after this returns.
        /// </summary>
        public void HandleUnexpectedException(Exception e)
        {
            LogForNet.GetLogger(SLMFormLogType).Error("Unexpected error, attempting to close. "+e.Message);
            LogForNet.GetLogger(SLMFormLogType).Error(e.StackTrace);
            // The generic message is the fallback whenever no more specific branch below matches.
            string messageString = getString("SLM.UnexpectedError");

            // Special case for service communication exceptions.
            if ( e is CommunicationException ) 
            {
                // FaultException<T> derives from CommunicationException, so authentication faults
                // are checked inside this branch; an authentication fault of any type other than
                // CredentialFault keeps the generic message.
                if (e is FaultException<AuthenticationFault>) {
                    AuthenticationFault authenticationFault = ((FaultException<AuthenticationFault>)(e)).Detail;
            
                    if (authenticationFault.FaultType == AuthenticationFaultType.CredentialFault)
                    {
                        messageString = getString("SLM.CredentialsError");
                    }
                }
                else
                {
                    messageString = getString("SLM.ConnectionError");
                }
            }
            else if (e is EndpointNotFoundException ||
                e is TimeoutException)
            {
                // TimeoutException is not a CommunicationException, so a timeout reaches this
                // branch and is reported as a connection error.
                messageString = getString("SLM.ConnectionError");
            }

            // The dialog blocks until dismissed, so Close runs only after the user has seen the
            // message.
            System.Windows.MessageBox.Show(messageString, getString("SLM.GenericDialogHeading"), MessageBoxButton.OK, MessageBoxImage.Error);
            Close();
        }

        /// <summary>
        /// Builds the alert by inserting the localised name of operationKey into the
        /// SLM.WarnOperation format; e may be null, in which case only the formatted message is
        /// logged.
        /// </summary>
        public void WarnActionUnsuccesfull(Exception e, string operationKey)
        {
            // Both keys go through getString, so a missing key shows up as its "@@ key @@" marker
            // inside the message rather than throwing.
            string errorString = string.Format(getString("SLM.WarnOperation"), getString(operationKey));
            LogForNet.GetLogger(SLMFormLogType).Error("Operation failed: " + errorString);
            
            if (e != null)
            {
                LogForNet.GetLogger(SLMFormLogType).Error(e.Message);
                LogForNet.GetLogger(SLMFormLogType).Error(e.StackTrace);
            }

            Message_Alert.Show(errorString);
        }

        /// <summary>
        /// Selects the product tab and sets the product flag without clearing the computer and
        /// license flags.
        /// </summary>
        private void SetProductsTab(SLM_Base win)
        {
            win.ProductTab.IsSelected = true;
            IsProductPerspectiveSelected = true;
            CurrentPerspective = PerspectiveEnum.Product;
        }

        /// <summary>
        /// No menu appears unless rows are selected and the user has edit rights; the device-list
        /// item is added only when CanEditDeviceGroup is true, while the reset item is always
        /// present.
        /// </summary>
        private System.Windows.Controls.ContextMenu SetProductUsageComputerViewContextMenu()
        {
            if (!AreItemsSelected(this.slmBase.ProductUsageComputerListView) || 
                !HasEditRight)
            {
                return null;
            }

            System.Windows.Controls.ContextMenu newMenu = new System.Windows.Controls.ContextMenu();

            if (CanEditDeviceGroup)
            {
                System.Windows.Controls.MenuItem createDeviceListMenuItem = 
                GetCreateDeviceListMenuItemForProductUsageComputerListView();
              
              newMenu.Items.Add(createDeviceListMenuItem);
            }

            // Allow reset of selected products
            System.Windows.Controls.MenuItem resetProductUsageByDeviceMenuItem = GetResetProductUsageByDeviceMenuItem();
            newMenu.Items.Add(resetProductUsageByDeviceMenuItem);

            return newMenu;
        }
        
        /// <summary>
        /// Offers only the coverings item, and only with a selection and view rights; otherwise it
        /// returns null and no menu is shown.
        /// </summary>
        public System.Windows.Controls.ContextMenu SetLicensePanelComplianceListViewContextMenu()
        {
            bool noSelection = !AreItemsSelected(this.slmBase.LicensePanelComplianceListView);
            bool noLicenseViewRights = !HasViewRight;
            if (noSelection || noLicenseViewRights)
            {
                return null;
            }

            System.Windows.Controls.ContextMenu newMenu = new System.Windows.Controls.ContextMenu();

            System.Windows.Controls.MenuItem viewMoreDetailsProductCoveringsMenuItem = 
                GetViewMoreDetailsProductCoveringsMenuItem();
            newMenu.Items.Add(viewMoreDetailsProductCoveringsMenuItem);

            return newMenu;
        }

        /// <summary>
        /// Builds the product list menu from the selection, the rights and the current super group;
        /// it returns null when the menu would be empty.
        /// </summary>
        public System.Windows.Controls.ContextMenu SetProductPanelListViewContextMenu()
        {
            bool addSeparator = false;
            // Each right is read once here because each property call queries the authentication
            // component.
            bool hasViewRight = HasViewRight;
            bool hasEditRight = HasEditRight;

            System.Windows.Controls.ContextMenu newMenu = new System.Windows.Controls.ContextMenu();

            // The menu object created above is discarded on this early return.
            if (!AreItemsSelected(this.slmBase.ProductPanelListView))
            {
                return null;
            }
            
            // View properties
            if (hasViewRight && IsOneItemSelected(this.slmBase.ProductPanelListView))
            {
                System.Windows.Controls.MenuItem viewProductDetailsItem = GetViewMoreDetailsMenuItem();
                newMenu.Items.Add(viewProductDetailsItem);
                addSeparator = true;
            }

            // addSeparator is true only when the details item was added, so the separator appears
            // only between that item and the reset item.
            if (hasEditRight)
            {
                if (addSeparator)
                {
                    Separator separatorMenu = new Separator();
                    newMenu.Items.Add(separatorMenu);
                }

                // Allow reset of selected products
                System.Windows.Controls.MenuItem resetProductUsageMenuItem = GetResetProductUsageMenuItem();
                newMenu.Items.Add(resetProductUsageMenuItem);
                
                // DR1391548 - Add "Set Product State" menu items
                bool insertMonitoredDynamicState = true;
                bool insertIgnoredState = true;
                // State items depend on the super group being browsed: with no widget delegate, no
                // super group or the root navigator selected, only reset is offered.
                if ((null == _pwvd) ||
                    (null == _pwvd.CurrentProductSuperGroup) ||
                    (_pwvd.CurrentSelection is SLM.Console.View.WidgetNavigators.RootNavigator))
                {
                    insertMonitoredDynamicState = false;
                    insertIgnoredState = false;
                }
                else if (_pwvd.CurrentProductSuperGroup.SuperGroupType == SuperProductGroupEnum.Dynamic)
                {
                    // Inside a Dynamic super group the monitored items are left out and only the
                    // ignored item remains.
                    insertMonitoredDynamicState = false;
                }
                else if (_pwvd.CurrentProductSuperGroup.SuperGroupType == SuperProductGroupEnum.Ignored)
                {
                    // Inside an Ignored super group only the two monitored items remain. In any
                    // other super group all three state items appear after one separator.
                    insertIgnoredState = false;
                }

                // One separator precedes whichever state items follow, so a Dynamic group yields
                // reset, separator, ignored.
                if (insertMonitoredDynamicState || insertIgnoredState)
                {
                    Separator separatorMenu = new Separator();
                    newMenu.Items.Add(separatorMenu);
                }

                if (insertMonitoredDynamicState)
                {
                    // &Dynamic monitored state
                    System.Windows.Controls.MenuItem productMonitoredDynamicItem = GetMonitoredStateDynamicMenu();
                    newMenu.Items.Add(productMonitoredDynamicItem);
                
                    // Monitored state
                    System.Windows.Controls.MenuItem productMonitoredItem = GetMonitoredStateMenu();
                    newMenu.Items.Add(productMonitoredItem);
                }

                if (insertIgnoredState)
                {
                    // Ignored state
                    System.Windows.Controls.MenuItem productIgnoredItem = GetIgnoredStateMenu();
                    newMenu.Items.Add(productIgnoredItem);
                }
            }

            // Without edit rights, the menu exists only if the view-details item was added; a
            // view-only user with two rows selected therefore gets null.
            return (addSeparator || hasEditRight) ? newMenu : null;

        }

        /// <summary>
        /// Offers only the create-device-list item, so with edit rights but CanEditDeviceGroup
        /// false this returns an empty menu rather than null.
        /// </summary>
        private System.Windows.Controls.ContextMenu SetProductUsagePanelListViewContextMenu()
        {
            if (!AreItemsSelected(this.slmBase.ProductUsageProductListView) || !HasEditRight)
            {
                return null;
            }

            System.Windows.Controls.ContextMenu newMenu = new System.Windows.Controls.ContextMenu();

            if (CanEditDeviceGroup)
            {
                System.Windows.Controls.MenuItem createDeviceListMenuItem
                    = GetCreateDeviceListMenuItemForProductUsageListView();
              
                newMenu.Items.Add(createDeviceListMenuItem);
            }

            return newMenu;
        }

        public SLM_Base SLMBase
        {
            get { return this.slmBase; }
        }

        /// <summary>
        /// Delegate properties create their delegate on first read and pass this form to it; a
        /// setter may replace or clear it, and the next read then builds a fresh one.
        /// </summary>
        public LicenseDetailsViewDelegate licenseDetailsViewDelegate
        {
            get
            {
                if (this._ldvd == null)
                    this._ldvd = new LicenseDetailsViewDelegate(this);
                return this._ldvd;
            }
            set { this._ldvd = value; }
        }

        public LicenseListViewDelegate licenseListViewDelegate
        {
            get
            {
                if (this._llvd == null)
                    this._llvd = new LicenseListViewDelegate(this);
                return this._llvd;
            }
            set { this._llvd = value; }
        }

        /// <summary>
        /// Unlike the neighbouring properties, these two are not created lazily and stay null until
        /// a caller sets them.
        /// </summary>
        public LicenseManufacturerListViewDelegate LicenseManufacturerListViewDelegate
        {
            get { return _lmlvd; }
            set { _lmlvd = value; }
        }

        public LicensePropertyViewDelegate LicensePropertyViewDelegate
        {
            get { return _lpvd; }
            set { _lpvd = value; }
        }

        public LicenseGroupDetailViewDelegate LicenseGroupViewDelegate
        {
            get
            {
                if (this._licenseGroupViewDelegate == null)
                    this._licenseGroupViewDelegate = new LicenseGroupDetailViewDelegate(this);
                return this._licenseGroupViewDelegate;
            }
            set { this._licenseGroupViewDelegate = value; }
        }

        public LicenseWidgetViewDelegate LicenseWidgetViewDelegate
        {
            get 
            {
                if (_lwvd == null)
                    _lwvd = new LicenseWidgetViewDelegate(this);
                  return _lwvd;
            }
            set { _lwvd = value; }
        }

        public LicenseGroupListViewDelegate LicenseGroupListViewDelegate
        {
            get
            {
                if (_lglvd == null)
                    _lglvd = new LicenseGroupListViewDelegate(this);
                return _lglvd;
            }
            set { _lglvd = value; }
        }

        public ProductListViewDelegate productListViewDelegate
        {
            get
            {
                if (this._plvd == null)
                    this._plvd = new ProductListViewDelegate(this);
                return this._plvd;
            }
            set { this._plvd = value; }
        }

        public ProductSuperGroupListViewDelegate productSuperGroupListViewDelegate
        {
            get
            {
                if (this._psglvd == null)
                    this._psglvd = new ProductSuperGroupListViewDelegate(this);
                return this._psglvd;
            }
            set { this._psglvd = value; }
        }

        public ProductWidgetViewDelegate productWidgetViewDelegate
        {
            get
            {
                if (this._pwvd == null)
                    this._pwvd = new ProductWidgetViewDelegate(this);
                return this._pwvd;
            }
            set { this._pwvd = value; }
        }

        public ProductDetailsViewDelegate productDetailsViewDelegate
        {
            get
            {
                if (this._pdvd == null)
                    this._pdvd = new ProductDetailsViewDelegate(this);
                return this._pdvd;
            }
            set { this._pdvd = value; }
        }

        /// <summary>
        /// Each read also copies the selected super group from the list box into the delegate, so
        /// callers always see the super group that is currently selected.
        /// </summary>
        public ProductGroupListViewDelegate productGroupListViewDelegate
        {
            get
            {
                if (this._pglvd == null)
                    this._pglvd = new ProductGroupListViewDelegate(this);
                // A direct cast: it yields null when nothing is selected and throws if the
                // selected item is not a SuperProductGroup.
                this._pglvd.superGroup = (SuperProductGroup)this.slmBase.ProductSuperGroupListBox.SelectedItem;
                return this._pglvd;
            }
            set { this._pglvd = value; }
        }

        public ProductGroupDetailsViewDelegate productGroupDetailsViewDelegate
        {
            get
            {
                if (this._pgdvd == null)
                    this._pgdvd = new ProductGroupDetailsViewDelegate(this);
                return this._pgdvd;
            }
            set { this._pgdvd = value; }
        }

        public ComputerWidgetViewDelegate computerWidgetViewDelegate
        {
            get
            {
                if (this._cwvd == null)
                    this._cwvd = new ComputerWidgetViewDelegate(this);
                return this._cwvd;
            }
            set { this._cwvd = value; }
        }

        public ComputerGroupListViewDelegate computerGroupListViewDelegate
        {
            get
            {
                if (this._cglvd == null)
                    this._cglvd = new ComputerGroupListViewDelegate(this);
                return this._cglvd;
            }
            set { this._cglvd = value; }
        }

        public ComputerGroupDetailsViewDelegate computerGroupDetailsViewDelegate
        {
            get
            {
                if (this._cgdvd == null)
                    this._cgdvd = new ComputerGroupDetailsViewDelegate(this);
                return this._cgdvd;
            }
            set { this._cgdvd = value; }
        }

        public ProductUsageViewDelegate productUsageViewDelegate
        {
            get
            {
                if (this._puvd == null)
                    this._puvd = new ProductUsageViewDelegate(this);
                return this._puvd;
            }
            set { this._puvd = value; }
        }

        public ViewAsReportViewDelegate ViewAsReportViewDelegate
        {
            get
            {
                if (this._viewAsReportVD == null)
                    this._viewAsReportVD = new ViewAsReportViewDelegate(this);
                return this._viewAsReportVD;
            }
            set { this._viewAsReportVD = value; }
        }
        
        public IView parentView
        {
            get { return this._parentView; }
            set { this._parentView = value; }
        }

        /// <summary>
        /// Returns the license list's current menu; only when there is none does it build a menu
        /// whose single delete item calls DeleteLicenseButton_Click.
        /// </summary>
        private System.Windows.Controls.ContextMenu licenseListMenu
        {
            get
            {
                System.Windows.Controls.ContextMenu slmResult = this.slmBase.LicenseListView.ContextMenu;
                if (null == slmResult)
                {
                    // Create it if we don't have one yet.
                    slmResult = new System.Windows.Controls.ContextMenu();
                    System.Windows.Controls.MenuItem newItem = new System.Windows.Controls.MenuItem();
                    newItem.Header = getString("SLM.delete");
                    newItem.Click += DeleteLicenseButton_Click;
                    slmResult.Items.Add(newItem);
                }
                return slmResult;
            }
            // The setter writes straight to the list, so setting null lets the getter build a
            // fresh delete menu next time.
            set { this.slmBase.LicenseListView.ContextMenu = value; }
        }
        
        /// <summary>
        /// Wraps one insert into an array and uses the array overload below.
        /// </summary>
        public string getString(string key, string insertString)
        {
            string[] insert = new string[] { insertString };
            return getString(key, insert);
        }

        public string getString(string key, string[] insertString)
        {
            string format = getString(key);
            // A string[] converts to the params object[] of String.Format, so each element fills
            // its own placeholder: format "Delete {0}?" with ["Office"] gives "Delete Office?".
            return String.Format(format, insertString);
        }

        /// <summary>
        /// Reads the CurrentLanguage value from a subkey under HKEY_LOCAL_MACHINE; a missing subkey
        /// or value yields an empty string, which GetCurrentCulture maps to en-us.
        /// </summary>
        public string GetCurrentLanguageSetting()
        {
            Microsoft.Win32.RegistryKey myKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Cyvivia\ManagementSuite");
            if (myKey == null)
                return "";

            object result = myKey.GetValue("CurrentLanguage");
            // The key is closed right after the single read; the value is converted with ToString,
            // so non-string registry data still produces text.
            myKey.Close();

            if( result == null )
                return "";

            return result.ToString();
        }

        /// <summary>
        /// Find handlers forward to delegate fields directly, so the matching delegate property
        /// must already have been read to create the field.
        /// </summary>
        public void HandleProductFindText(string findString)
        {
            _pwvd.SelectItemByText(findString);
        }

        public void HandleComputerFindText(string findString)
        {
            _cglvd.SelectItemByText(findString);
        }

        public void HandleLicenseFindText(string findString)
        {
            _lwvd.SelectItemByText(findString);
        }

        /// <summary>
        /// Maps the three-letter code case-insensitively, because it is upper-cased first: "deu"
        /// becomes "DEU" and gives de-DE.
        /// </summary>
        public CultureInfo GetCurrentCulture()
        {
            string currentLanguageSetting = GetCurrentLanguageSetting();

            switch (currentLanguageSetting.ToUpper())
            {
                case "ENU":
                    return new CultureInfo("en-us");
                case "CHS":
                    return new CultureInfo("zh-CN");
                case "CHT":
                    return new CultureInfo("zh-TW");
                case "FRA":
                    return new CultureInfo("fr-FR");
                case "DEU":
                    return new CultureInfo("de-DE");
                case "ITA":
                    return new CultureInfo("it-IT");
                case "JPN":
                    return new CultureInfo("ja-JP");
                case "PTB":
                    return new CultureInfo("pt-BR");
                case "ESP":
                    return new CultureInfo("es-ES");
                case "RUS":
                    return new CultureInfo("ru-RU");
                case "KOR":
                    return new CultureInfo("ko-KR");
                // Empty, missing and unrecognised codes all fall back to en-us, so this method
                // always returns a culture.
                default:
                    return new CultureInfo("en-us");
            }
        }
        
        /// <summary>
        /// Looks a key up in the XAML dictionary; a missing key, or a non-string value, does not
        /// throw.
        /// </summary>
        public string getString(string key)
        {
            // Fallback that makes a missing key visible on screen: key "SLM.delete" would show as
            // "@@ SLM.delete @@".
            string slmResult = String.Format("@@ {0} @@", key);
            if (_resources.Contains(key))
                slmResult = _resources[key] as string;
            return slmResult;
        }
        
        // LicenseFinder control2 callbacks

        public void LicenseListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            // All license callbacks forward to the _lwvd field, which is set only through the
            // LicenseWidgetViewDelegate property, so that property must have been read before
            // these events fire.
            _lwvd.LicenseSelectionChanged2(sender, args);
        }

        public void LicenseGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            _lwvd.LicenseGroupSelectionChanged2(sender, args);
        }

        public void LicenseGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Drills into whatever group is selected; with no selection a null item is passed on.
            _lwvd.DrillDownOnSelectedItem(slmBase.LicenseGroupListBox.SelectedItem);
        }

        public void LicenseGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {
            // The chevron button lives in a data template: its TemplatedParent is the
            // ContentPresenter, whose Content is the bound license group.
            System.Windows.Controls.Button b = (System.Windows.Controls.Button)sender;
            _lwvd.DrillDownOnSelectedItem(((ContentPresenter)b.TemplatedParent).Content);
        }

        public void LicenseNavigationItem_Click(object sender, MouseButtonEventArgs e)
        {
            _lwvd.HandleClickOnNavigator(sender);
        }

        public void LicenseNavigatorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _lwvd.HandleClickOnNavigator(sender);
        }

        public void LicenseAutoEntityShowButton_Click(object sender, RoutedEventArgs e)
        {
            _lwvd.HandleLicenseShowAutos(true);
        }

        public void LicenseAutoEntityHideButton_Click(object sender, RoutedEventArgs e)
        {
            _lwvd.HandleLicenseShowAutos(false);
        }

        public void AddLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.AddLicense(sender, args);
        }

        public void EditLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.EditLicense(sender, args);
        }

        public void DeleteLicenseButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.DeleteLicense(sender, args);
        }

        public void AddLicenseGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.AddLicenseGroup(sender, args);
        }

        public void AddLicenseToGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.RequestAddLicenseToGroup(sender, args);
        }

        public void RemoveLicenseFromGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _lwvd.RemoveLicenseFromGroup(sender, args);
        }

        public void MergeLicenseButton_Click(object sender, RoutedEventArgs args)
        {
        }

        public void ExportLicenseButton_Click(object sender, RoutedEventArgs args)
        {
        }

        public void BindLicenseButton_Click(object sender, RoutedEventArgs args)
        {
        }

        /// <summary>
        /// Internal forwarders used by the hosted surface for compliance calculation and name
        /// checks.
        /// </summary>
        internal void CalculateCompliance(object sender, RoutedEventArgs args)
        {
            _lwvd.CalculateCompliance(sender, args);
        }

        internal bool IsLicenseGroupNameValid(int Id, string newName)
        {
            return _lwvd.IsLicenseGroupNameValid(Id, newName);
        }
        
        // ProductFinder control2 callbacks

        public void ProductListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            // A non-product selection, such as a group row, gives null here rather than throwing.
            IProductSlice selectedProduct = ((System.Windows.Controls.ListBox)sender).SelectedItem as IProductSlice;      
            // The current chevron selection is read through the usage delegate's UIContainer; with
            // none, nothing is refreshed.
            IChevronWidgetSelectable currentSelection = _puvd.UIContainer.productWidgetViewDelegate.CurrentSelection;
            if (currentSelection != null)
            {               
                Type currentSelectionType = currentSelection.GetType();

                // The update runs when the chevron currently shows a group, or when it shows a
                // product and a different product was picked: with product 12 current, clicking 12
                // does nothing while clicking 15 updates.
                if(typeof(IGroup).IsAssignableFrom(currentSelectionType) || 
                    (typeof(IProductSlice).IsAssignableFrom(currentSelectionType) && selectedProduct != null && selectedProduct.ID != (currentSelection as IProductSlice).ID)) // We don't want to rerun on an already selected instance.
                {
                    _pwvd.ProductSelectionChanged(sender, args);

                    // The widget delegate may have cleared the chevron selection while handling
                    // the change, so this is checked again before the usage view is reloaded.
                    if (selectedProduct == null || _puvd.UIContainer.productWidgetViewDelegate.CurrentSelection == null)
                        return;

                    _puvd.updateUsageView(true);  // Product view is in UI container        
                }            
            }
        }

        /// <summary>
        /// Public so the group list handler and other callers can refresh a group; it does nothing
        /// without a group or a current chevron selection.
        /// </summary>
        public void RefreshProductGroupListBox(AElementSlice inSelectedGroup)
        {      
            if (inSelectedGroup == null || _puvd.UIContainer.productWidgetViewDelegate.CurrentSelection == null) return;
      
            // The as-cast passes null for any slice that is not a ProductGroup; usage is still
            // reloaded afterwards.
            _pwvd.ProductGroupSelectionChanged(inSelectedGroup as ProductGroup);

            _puvd.updateUsageView(true);  // Product view is in UI container
        }

        // The selection represents either a group or an element - it is contained in the chevron bar
        public void ProductGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            // The double click on this list drills down and can raise a selection change straight
            // after; such a change is dropped so it does not undo the drill-down.
            if (SelectionChangeIsBounceAfterDoubleClick())
            {
                LogForNet.GetLogger(SLMFormLogType).Info("ProductGroupListBox_SelectionChanged -   Early exit - this event was an unwanted bounce");
                return;
            }

            // The selected item must be an AElementSlice; null passes through and
            // RefreshProductGroupListBox then ignores it.
            AElementSlice inSelectedGroup = (AElementSlice)((System.Windows.Controls.ListBox)sender).SelectedItem;

            RefreshProductGroupListBox(inSelectedGroup);             
        }

        /// <summary>
        /// True when this call comes soon after the last product group double click; with no double
        /// click yet it is always false.
        /// </summary>
        private bool SelectionChangeIsBounceAfterDoubleClick()
        {
            bool returnValue = false;

            LogForNet.GetLogger(SLMFormLogType).DebugFormat("SelectionChangeIsBounceAfterDoubleClick - begin");
            // DateTime.Now is used on both sides, so the gap is measured in wall-clock time.
            DateTime currentTime = DateTime.Now;
            if (this._lastDoubleClick.HasValue)
            {
                // Ticks are 100-nanosecond units, so the threshold of 2,000,000 ticks is 0.2
                // seconds.
                long diffTicks = currentTime.Ticks - this._lastDoubleClick.Value.Ticks;
                // A change 150 ms after the double click gives 1,500,000 ticks and is treated as a
                // bounce; one 300 ms later gives 3,000,000 and is processed.
                if (BOUNCE_TICKS_THRESHOLD > diffTicks)
                {
                    LogForNet.GetLogger(SLMFormLogType).DebugFormat("SelectionChangeIsBounceAfterDoubleClick -   Bounce detected, diff ticks = {0}", diffTicks);
                    returnValue = true;
                }
            }
            LogForNet.GetLogger(SLMFormLogType).DebugFormat("SelectionChangeIsBounceAfterDoubleClick - end");
            return returnValue;
        }

        /// <summary>
        /// Loads usage for a newly selected super group, skipping the work when the name matches
        /// what the chevron already shows.
        /// </summary>
        public void ProductSuperGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            try
            {
                // Avoid refreshing the same data when data is identical.
                AElementSlice inSelectedSuperGroup = (AElementSlice)((System.Windows.Controls.ListBox)sender).SelectedItem;
                // The sender must be a ListBox whose selected item is an AElementSlice; no
                // selection or no chevron selection ends the handler.
                if (inSelectedSuperGroup == null || _puvd.UIContainer.productWidgetViewDelegate.CurrentSelection == null) return;
            
                bool selectionHasChanged = true;
                // The chevron holds either the root navigator or an element slice, so the name is
                // read from whichever type is present.
                if (_puvd.UIContainer.productWidgetViewDelegate.CurrentSelection is SLM.Console.View.WidgetNavigators.RootNavigator)
                {
                    selectionHasChanged = inSelectedSuperGroup.Name != ((SLM.Console.View.WidgetNavigators.RootNavigator)_puvd.UIContainer.productWidgetViewDelegate.CurrentSelection).Name;
                }
                else
                {
                    selectionHasChanged = inSelectedSuperGroup.Name != ((AElementSlice)_puvd.UIContainer.productWidgetViewDelegate.CurrentSelection).Name;                  
                }

                if (selectionHasChanged)
                {
                    // While ShouldLoadData is false, ProductNavigatorListBox_SelectionChanged does
                    // nothing, so navigator changes raised during the switch do not load usage;
                    // usage is loaded once, below.
                    _pwvd.ShouldLoadData = false;
                    _pwvd.ProductSuperGroupSelectionChanged(sender, args);
                    _pwvd.ShouldLoadData = true;
                    // The wait cursor is set only after the switch itself; the finally block
                    // restores the default cursor whether or not anything threw.
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    _puvd.updateUsageView(true);
                }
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
        /// Drills from the super group list into its groups by index; with no selection the index
        /// is -1.
        /// </summary>
        public void ProductSuperGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            _pwvd.ChevronFromSuperGroupToGroupBySelectedIndex(slmBase.ProductSuperGroupListBox.SelectedIndex);
        }

        public void ProductGroupListBox_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            LogForNet.GetLogger(SLMFormLogType).Debug("ProductGroupListBox_DoubleClick - Begin");
            // Stamps the time before drilling down so the selection change this may trigger is
            // recognised as a bounce.
            this._lastDoubleClick = DateTime.Now;
            _pwvd.ChevronFromGroupToElementBySelectedIndex(slmBase.ProductGroupListBox.SelectedIndex);
            LogForNet.GetLogger(SLMFormLogType).Debug("ProductGroupListBox_DoubleClick - End");
        }

        /// <summary>
        /// Chevron buttons for super groups carry their SuperProductGroupEnum in Tag; the unboxing
        /// cast requires that exact enum type.
        /// </summary>
        public void ProductSuperGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {	
            System.Windows.Controls.Button b = (System.Windows.Controls.Button)sender;
            SuperProductGroupEnum grpEnum = (SuperProductGroupEnum)b.Tag;
            _pwvd.ChevronFromSuperGroupToGroupBySuperGroupType(grpEnum);

            // Keeps the group list delegate pointing at the super group just drilled into; this
            // uses the _pglvd field, not the property that would copy the list box selection.
            _pglvd.superGroup = _pwvd.productSuperGroupListViewDelegate.GetProductSuperGroupByType(grpEnum);
        }

        public void ProductGroupChevron_Clicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button b = (System.Windows.Controls.Button)sender;
            // As with license groups, the bound ProductGroup is the Content of the button's
            // templated ContentPresenter; any other content type makes the cast throw.
            ProductGroup group = (ProductGroup)((ContentPresenter)b.TemplatedParent).Content;
            _pwvd.ChevronFromGroupToElement(group);
        }

        public void ProductNavigationItem_Click(object sender, MouseButtonEventArgs e)
        {
            _pwvd.HandleNavigationItemClick(sender, e);
        }

        public void ProductNavigatorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Navigator changes are ignored while a super group switch has paused loading, and
            // also while the root navigator is current.
            if (_pwvd.ShouldLoadData && !(_pwvd.CurrentSelection is SLM.Console.View.WidgetNavigators.RootNavigator))
            {
                _pwvd.HandleNavigatorListBoxSelectionChanged(sender, e);
                _puvd.updateUsageView(true);
            }
        }

        public void ProductAutoEntityShowButton_Click(object sender, RoutedEventArgs e)
        {
            _pwvd.HandleProductShowAutos(true);
        }

        public void ProductAutoEntityHideButton_Click(object sender, RoutedEventArgs e)
        {
            _pwvd.HandleProductShowAutos(false);
        }

        /// <summary>
        /// Button handlers forward to delegate fields, which must already have been created through
        /// their properties.
        /// </summary>
        public void AddProductButton_Click(object sender, RoutedEventArgs args)
        {
            _plvd.AddProduct(sender, args);
        }

        public void EditProductButton_Click(object sender, RoutedEventArgs args)
        {
            _pwvd.EditProductListItem();
        }

        public void DeleteProductButton_Click(object sender, RoutedEventArgs args)
        {
            _pwvd.DeleteProductListItem();
        }

        /// <summary>
        /// Uses the same call as SetStateMonitoredDynamicMenu_Click, so the button and that menu
        /// item behave the same way.
        /// </summary>
        public void MonitorProductButton_Click(object sender, RoutedEventArgs args)
        {
            _puvd.CreateDynamicProduct(GetSelectedProductPanelProductSlices(), ProductStatusEnum.State_Monitored);
        }

        public void IgnoreProductButton_Click(object sender, RoutedEventArgs args)
        {
            _pwvd.IgnoreProductListItem();
        }

        public void AddProductGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _pglvd.AddProductGroup(sender, args);
        }

        public void AddProductToGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _pgdvd.RequestAddProductToGroup(sender, args);
        }

        public void RemoveProductFromGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _pgdvd.RemoveProductFromGroup();
        }

        internal bool IsProductGroupNameValid(int id, string newName)
        {
            return _pgdvd.IsProductGroupNameValid(id, newName);
        }

        internal void CalculateUsage_FromProduct(object sender, RoutedEventArgs args)
        {
            _pwvd.RecalculateUsage(PerspectiveEnum.Product);
        }

        public void ApplyProductRelationFilters()
        {
            _puvd.updateUsageView(true);
        }

        // ComputerFinder control2 callbacks

        public void ComputerNavigationItem_Click(object sender, MouseButtonEventArgs e)
        {
            // Computer callbacks follow the same pattern as the product ones, forwarding to the
            // _cwvd, _cglvd and _cgdvd fields.
            _cwvd.HandleNavigationItemClick(sender, e);
        }

        public void ComputerNavigatorListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A selection change raised while this handler is still running is ignored, so the
                // usage and license reloads below run only once per user change.
                if (!_updatingComputerNavListBox)
                {
                    // The order is fixed: the navigator change is applied first, then usage and
                    // then license views are reloaded for the new computer scope.
                    _updatingComputerNavListBox = true;
                    _cwvd.HandleNavigatorListBoxSelectionChanged(sender, e);
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    _puvd.updateUsageView(true);
                    _lwvd.UpdateLicenseViews();
                    _updatingComputerNavListBox = false;
                }
            }
            catch
            {
                // The guard is cleared on failure too; otherwise every later navigator change
                // would be ignored.
                _updatingComputerNavListBox = false;
            }
            finally { System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default; }
        }

        public void AddComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _cglvd.AddComputerGroup(sender, args);
        }

        public void EditComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _cglvd.EditComputerGroup(sender, args);
        }

        public void DeleteComputerGroupButton_Click(object sender, RoutedEventArgs args)
        {
            _cglvd.DeleteComputerGroup(sender, args);
        }

        public void ComputerGroupDefinitionButton_Click(object sender, RoutedEventArgs args)
        {
            _cgdvd.RequestSelectGroupDefinition(sender, args);
        }

        internal bool IsComputerGroupNameValid(int Id, string newName)
        {
            return _cgdvd.IsComputerGroupNameValid(Id, newName);
        }

        internal void CalculateUsage_FromComputer(object sender, RoutedEventArgs args)
        {
            _pwvd.RecalculateUsage(PerspectiveEnum.Computer);
        }

        /// <summary>
        /// Same reload order as the navigator handler, without the re-entrancy guard.
        /// </summary>
        public void ComputerGroupListBox_SelectionChanged(object sender, RoutedEventArgs args)
        {
            try
            {
                _cwvd.ComputerGroupSelectionChanged(sender, args);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                _puvd.updateUsageView(true);
                _lwvd.UpdateLicenseViews();
            }
            catch { }
            finally { System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default; }
        }

        /// <summary>
        /// Collects the IDs of the selected products and resets their usage; it does nothing when
        /// no rows are selected.
        /// </summary>
        public void ResetProductMenu_Click(object sender, RoutedEventArgs args)
        {
            if (slmBase.ProductPanelListView.SelectedItems.Count > 0)
            {
                List<int> productIds = new List<int>();
                foreach (ProductSlice slice in slmBase.ProductPanelListView.SelectedItems)
                {
                    // Null entries are skipped, so the ID list can be shorter than the selection.
                    if (slice != null)
                    {
                        productIds.Add(slice.ID);
                    }
                }

                _puvd.ResetProductUsageByProducts(productIds);
            }
        }
        
        /// <summary>
        /// Asks for a list name, then creates a device list from the distinct computers behind the
        /// selected product usage rows.
        /// </summary>
        public void CreateDeviceListMenuItem_ProductUsageListView_Click(object sender, RoutedEventArgs args)
        {
            Select_Name createDeviceListDialog = new Select_Name();

            // Makes this Windows Forms window the owner of the WPF dialog, so the dialog belongs
            // to this window rather than standing alone.
            System.Windows.Interop.WindowInteropHelper helper = new WindowInteropHelper(createDeviceListDialog);
            helper.Owner = this.Handle;
            
            // Blocks until the dialog closes; a null or false DialogResult means the user
            // cancelled, and nothing is created.
            createDeviceListDialog.ShowDialog();

            if (createDeviceListDialog.DialogResult != null)
            {
                if (createDeviceListDialog.DialogResult.Value)
                {
                    string deviceList = createDeviceListDialog.GetName();
                    // The IDs are gathered after the dialog closes, from whatever is selected at
                    // that moment.
                    List<int> deviceIdList = GetSelectedProductUsageListViewComputerDeviceIds(slmBase.ProductUsageProductListView);

                    try
                    {
                        this.productUsageViewDelegate.CreateDeviceList(deviceList, deviceIdList);
                        Message_Alert.Show(string.Format(getString("SLM.createDeviceListSuccess"),deviceList), Message_Alert.MessageType.Success);
                    }
                    catch (Exception e)
                    {
                        // Duplicates are recognised only by the exception text, compared
                        // case-insensitively: "Duplicate name: X" becomes "duplicate name: x" and
                        // gets the duplicate message, while any other failure gets the generic
                        // one.
                        if (e.Message.ToLower().StartsWith("duplicate name"))
                        {
                            Message_Alert.Show(string.Format(getString("SLM.createDeviceListFail_DuplicateName"), deviceList));
                        }
                        else
                        {
                            Message_Alert.Show(string.Format(getString("SLM.createDeviceListFail"), deviceList));
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// Same flow as the product usage variant, but the computers come from the computer usage
        /// list.
        /// </summary>
        public void CreateDeviceListMenuItem_ProductUsageComputerListView_Click(object sender, RoutedEventArgs args)
        {
            Select_Name createDeviceListDialog = new Select_Name();

            System.Windows.Interop.WindowInteropHelper helper = new WindowInteropHelper(createDeviceListDialog);
            helper.Owner = this.Handle;
            
            createDeviceListDialog.ShowDialog();

            if (createDeviceListDialog.DialogResult != null)
            {
                if (createDeviceListDialog.DialogResult.Value)
                {
                    string deviceList = createDeviceListDialog.GetName();
                    List<int> deviceIdList = GetSelectedProductUsageListViewComputerDeviceIds(slmBase.ProductUsageComputerListView);
                    try
                    {
                        this.productUsageViewDelegate.CreateDeviceList(deviceList, deviceIdList);
                        Message_Alert.Show(string.Format(getString("SLM.createDeviceListSuccess"), deviceList), Message_Alert.MessageType.Success);
                    }
                    catch (Exception e)
                    {
                        if (e.Message.ToLower().StartsWith("duplicate name"))
                        {
                          Message_Alert.Show(string.Format(getString("SLM.createDeviceListFail_DuplicateName"), deviceList));
                        }
                        else 
                        {
                            Message_Alert.Show(string.Format(getString("SLM.createDeviceListFail"), deviceList));
                        }
                    }
                }
            }         
        }

        /// <summary>
        /// Resets usage for the distinct computers behind the selected computer usage rows; an
        /// empty selection makes no call.
        /// </summary>
        public void ResetProductByDeviceMenu_Click(object sender, RoutedEventArgs args)
        {
            List<int> deviceIds = GetSelectedProductUsageListViewComputerDeviceIds(slmBase.ProductUsageComputerListView);

            if (deviceIds.Count() > 0)
            {
                this._puvd.ResetProductUsageByComputers(deviceIds);
            }
        }

        public void ViewMoreDetailsProductCoveringsMenu_Click(object sender, RoutedEventArgs args)
        {
            // null means "show all available coverings, or show requested coverings if passed"
            ProductSlice productSlice =  null;

            _lwvd.ViewProductCoverings(productSlice);
        }

        /// <summary>
        /// Each usage row's button carries its ComputerUsage in Tag; the row is expanded for the
        /// current perspective only when both the computer and product IDs are 0 or more.
        /// </summary>
        public void ProductUsageItemCompressedButton_Clicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button b = (System.Windows.Controls.Button)sender;

            ComputerUsage usageItem = (ComputerUsage)b.Tag;
            if ((usageItem.Computer != null) || (usageItem.Product != null))
            {
                if (((AElementSlice)usageItem.Computer).ID > -1 && 
                   ((AElementSlice)usageItem.Product).ID > -1)
                {
                    _puvd.ExpandProductUsageItem(usageItem, CurrentPerspective);
                }
            }
        }

        /// <summary>
        /// Mirror of the expand handler: the same ID test guards the collapse call.
        /// </summary>
        public void ProductUsageItemExpandedButton_Clicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button b = (System.Windows.Controls.Button)sender;

            ComputerUsage usageItem = (ComputerUsage)b.Tag;
            if ((usageItem.Computer != null) || (usageItem.Product != null))
            {
                if (((AElementSlice)usageItem.Computer).ID > -1 &&
                    ((AElementSlice)usageItem.Product).ID > -1)
                {
                    _puvd.CompressProductUsageItem(usageItem, CurrentPerspective);
                }
            }
        }

        /// <summary>
        /// Reloads usage with an explicit sort column and direction, unlike the other reloads,
        /// which pass only the flag.
        /// </summary>
        public void ReloadUsage(string column, string sortDirection)
        {
            _puvd.updateUsageView(true, column, sortDirection);
        }

        /// <summary>
        /// Designer layout: a docked panel holds a docked ElementHost whose child is SLM_Base, so
        /// the WPF surface fills the client area. The size limits fix the width at 1024 and let the
        /// height vary from 768 to 2560.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SLM_form));
            this.panel1 = new System.Windows.Forms.Panel();
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.slmBase = new SLM_Base();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.elementHost1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1016, 741);
            this.panel1.TabIndex = 0;
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(1016, 741);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = this.slmBase;
            // 
            // SLM_form
            // 
            this.ClientSize = new System.Drawing.Size(1016, 741);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(1024, 2560);
            this.MinimumSize = new System.Drawing.Size(1024, 768);
            this.Name = SLMFormLogType;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Menu item factories: each call returns a new item with its click handler attached.
        /// Headers come either from the XAML dictionary through getString or from
        /// Properties.Resources.
        /// </summary>
        private System.Windows.Controls.MenuItem GetResetProductUsageMenuItem()
        {
            System.Windows.Controls.MenuItem resetProductUsageMenuItem = new System.Windows.Controls.MenuItem();
            resetProductUsageMenuItem.Header = this.getString("SLM.ResetProductUsage");
            resetProductUsageMenuItem.Click += this.ResetProductMenu_Click;
            
            return resetProductUsageMenuItem;
        }

        private System.Windows.Controls.MenuItem GetResetProductUsageByDeviceMenuItem()
        {
            System.Windows.Controls.MenuItem resetProductUsageByDeviceMenuItem = new System.Windows.Controls.MenuItem();
            resetProductUsageByDeviceMenuItem.Header = this.getString("SLM.ResetProductUsageByDevice");
            resetProductUsageByDeviceMenuItem.Click += this.ResetProductByDeviceMenu_Click;

            return resetProductUsageByDeviceMenuItem;
        }

        private System.Windows.Controls.MenuItem GetViewMoreDetailsProductCoveringsMenuItem()
        {
            System.Windows.Controls.MenuItem viewMoreDetailsProductCoveringsMenuItem = new System.Windows.Controls.MenuItem();
            viewMoreDetailsProductCoveringsMenuItem.Header = this.getString("SLM.GetProductCoveringDetails");
            viewMoreDetailsProductCoveringsMenuItem.Click += this.ViewMoreDetailsProductCoveringsMenu_Click;

            return viewMoreDetailsProductCoveringsMenuItem;
        }
        
        private System.Windows.Controls.MenuItem GetCreateDeviceListMenuItemForProductUsageListView()
        {
            System.Windows.Controls.MenuItem createDeviceListMenuItem = new System.Windows.Controls.MenuItem();
            createDeviceListMenuItem.Header = this.getString("SLM.CreateDeviceListMenuItem");
            createDeviceListMenuItem.Click += this.CreateDeviceListMenuItem_ProductUsageListView_Click;
            return createDeviceListMenuItem;
        }

        private System.Windows.Controls.MenuItem GetCreateDeviceListMenuItemForProductUsageComputerListView()
        {
            System.Windows.Controls.MenuItem createDeviceListMenuItem = new System.Windows.Controls.MenuItem();
            createDeviceListMenuItem.Header = this.getString("SLM.CreateDeviceListMenuItem");
            createDeviceListMenuItem.Click += this.CreateDeviceListMenuItem_ProductUsageComputerListView_Click;
            return createDeviceListMenuItem;
        }
        
        /// <summary>
        /// IDs of the selected product panel rows, with nulls skipped; the list is empty, never
        /// null, when nothing is selected.
        /// </summary>
        private List<int> GetSelectedProductPanelIds()
        {
            List<int> productIds = new List<int>();
            if (slmBase.ProductPanelListView.SelectedItems.Count > 0)
            {
                foreach (ProductSlice slice in slmBase.ProductPanelListView.SelectedItems)
                {
                    if (slice != null)
                    {
                        productIds.Add(slice.ID);
                    }
                }
            }
            return productIds;
        }

        /// <summary>
        /// Same walk as GetSelectedProductPanelIds, but keeps the slices themselves, which is what
        /// CreateDynamicProduct and the details view need.
        /// </summary>
        private List<ProductSlice> GetSelectedProductPanelProductSlices()
        {
            List<ProductSlice> productSlices = new List<ProductSlice>();
            if (slmBase.ProductPanelListView.SelectedItems.Count > 0)
            {
                foreach (ProductSlice slice in slmBase.ProductPanelListView.SelectedItems)
                {
                    if (slice != null)
                    {
                        productSlices.Add(slice);
                    }
                }
            }
            return productSlices;
        }

        // DR1391548
        public void SetStateMonitoredDynamicMenu_Click(object sender, RoutedEventArgs args)
        {
            // Monitoring as a dynamic product takes the slices, whereas the plain state setters
            // below take only IDs.
            _puvd.CreateDynamicProduct(GetSelectedProductPanelProductSlices(), ProductStatusEnum.State_Monitored);
        }

        /// <summary>
        /// Both state setters send the selected product IDs with the target state; an empty
        /// selection sends an empty list.
        /// </summary>
        public void SetStateMonitoredMenu_Click(object sender, RoutedEventArgs args)
        {
            _puvd.SetProductState(GetSelectedProductPanelIds(), ProductStatusEnum.State_Monitored);
        }

        public void SetStateIgnoredMenu_Click(object sender, RoutedEventArgs args)
        {
            _puvd.SetProductState(GetSelectedProductPanelIds(), ProductStatusEnum.State_Ignored);
        }

        /// <summary>
        /// Reached only from the menu item that SetProductPanelListViewContextMenu adds when
        /// exactly one row is selected, so the first slice is the selected product.
        /// </summary>
        public void ViewMoreDetailsMenu_Click(object sender, RoutedEventArgs args)
        {
           List<ProductSlice> slices = GetSelectedProductPanelProductSlices();
           ProductSlice selectedProduct = slices[0];
           _pdvd.ViewProduct(selectedProduct);
        }

        /// <summary>
        /// The state item headers come from Properties.Resources rather than the XAML dictionary.
        /// </summary>
        private System.Windows.Controls.MenuItem GetMonitoredStateDynamicMenu()
        {
            System.Windows.Controls.MenuItem productMonitoredDynamicMenuItem = new System.Windows.Controls.MenuItem();
            productMonitoredDynamicMenuItem.Header = Properties.Resources.MenuSetMonitoredDynamicState;
            productMonitoredDynamicMenuItem.Click += this.SetStateMonitoredDynamicMenu_Click;

            return productMonitoredDynamicMenuItem;
        }

        private System.Windows.Controls.MenuItem GetMonitoredStateMenu()
        {
            System.Windows.Controls.MenuItem productMonitoredMenuItem = new System.Windows.Controls.MenuItem();
            productMonitoredMenuItem.Header = Properties.Resources.MenuSetMonitoredState;
            productMonitoredMenuItem.Click += this.SetStateMonitoredMenu_Click;

            return productMonitoredMenuItem;
        }

        private System.Windows.Controls.MenuItem GetIgnoredStateMenu()
        {
            System.Windows.Controls.MenuItem productIgnoredStateMenuItem = new System.Windows.Controls.MenuItem();
            productIgnoredStateMenuItem.Header = Properties.Resources.MenuSetIgnoredState;
            productIgnoredStateMenuItem.Click += this.SetStateIgnoredMenu_Click;

            return productIgnoredStateMenuItem;
        }

        private System.Windows.Controls.MenuItem GetViewMoreDetailsMenuItem()
        {
            System.Windows.Controls.MenuItem viewProductDetailsMenuItem = new System.Windows.Controls.MenuItem();
            viewProductDetailsMenuItem.Header = Properties.Resources.ViewMoreDetails;
            viewProductDetailsMenuItem.Click += this.ViewMoreDetailsMenu_Click;

            return viewProductDetailsMenuItem;
        }

        /// <summary>
        /// Switches the product perspective between the usage list (true) and the plain product
        /// list (false), also toggling titles, counters and calculation controls.
        /// </summary>
        public void ProductUsageClick(SLM_Base win, bool productUsage)
        {
            if (productUsage)
            {
                // Collapsed lists give up their layout space so the visible list can fill it; the
                // clusters and titles are Hidden and keep their space.
                win.ProductPanelListView.Visibility = Visibility.Collapsed;
                win.ProductUsageProductListView.Visibility = Visibility.Visible;
                win.Product_CountCluster.Visibility = Visibility.Visible;

                win.Products_ComputersPanel_StackPanel.IsEnabled = true;

                win.ProductUsageTitle.Visibility = Visibility.Visible;
                win.ProductDetailsTitle.Visibility = Visibility.Hidden;
                win.Product_CalculationCluster.Visibility = Visibility.Visible;
                win.Product_CalculateUsage.Visibility = Visibility.Visible;
                ProductUsageTab_GotFocus();
            }
            else
            {
                win.ProductPanelListView.Visibility = Visibility.Visible;
                win.ProductUsageProductListView.Visibility = Visibility.Collapsed;
                win.Product_CountCluster.Visibility = Visibility.Hidden;

                win.Products_ComputersPanel_StackPanel.IsEnabled = false;

                win.ProductUsageTitle.Visibility = Visibility.Hidden;
                win.ProductDetailsTitle.Visibility = Visibility.Visible;
                win.Product_CalculationCluster.Visibility = Visibility.Hidden;
                win.Product_CalculateUsage.Visibility = Visibility.Hidden;
                ProductDetailTab_GotFocus();
            }

            // Clears the computer and license flags but leaves IsProductPerspectiveSelected
            // unchanged.
            IsComputerPerspectiveSelected = false;
            IsLicensePerspectiveSelected = false;

            CurrentPerspective = PerspectiveEnum.Product;

            SetProductUsageDetailToggleButtons(win, productUsage);
        }

        /// <summary>
        /// Each view has a pair of buttons; the pair for the active view shows its unselect state,
        /// so one of each pair is visible.
        /// </summary>
        private void SetProductUsageDetailToggleButtons(SLM_Base win, bool productUsage)
        {
            if (productUsage)
            {
                win.Product_SelectProductUsageButton.Visibility = Visibility.Hidden;
                win.Product_UnselectProductUsageButton.Visibility = Visibility.Visible;
                win.Product_SelectProductDetailButton.Visibility = Visibility.Visible;
                win.Product_UnselectProductDetailButton.Visibility = Visibility.Hidden;
            }
            else
            {
                win.Product_SelectProductUsageButton.Visibility = Visibility.Visible;
                win.Product_UnselectProductUsageButton.Visibility = Visibility.Hidden;
                win.Product_SelectProductDetailButton.Visibility = Visibility.Hidden;
                win.Product_UnselectProductDetailButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// License counterpart of ProductUsageClick: true shows the compliance list, false the
        /// license detail list.
        /// </summary>
        public void LicenseComplianceClick(SLM_Base win, bool licenseCompliance)
        {
            if (licenseCompliance)
            {
                win.LicensePanelListView.Visibility = Visibility.Hidden;
                win.LicensePanelComplianceListView.Visibility = Visibility.Visible;

                win.LicenseComplianceTitle.Visibility = Visibility.Visible;
                win.LicenseDetailsTitle.Visibility = Visibility.Hidden;

                LicenseComplianceTab_GotFocus();
            }
            else
            {
                win.LicensePanelListView.Visibility = Visibility.Visible;
                win.LicensePanelComplianceListView.Visibility = Visibility.Hidden;

                win.LicenseComplianceTitle.Visibility = Visibility.Hidden;
                win.LicenseDetailsTitle.Visibility = Visibility.Visible;

                LicenseDetailTab_GotFocus();
            }

            // Clears the computer and product flags but leaves IsLicensePerspectiveSelected
            // unchanged.
            IsComputerPerspectiveSelected = false;
            IsProductPerspectiveSelected = false;

            CurrentPerspective = PerspectiveEnum.License;

            SetLicenseComplianceDetailToggleButtons(win, licenseCompliance);
        }

        /// <summary>
        /// Same button-pair scheme as the product toggle, applied to the compliance and detail
        /// buttons.
        /// </summary>
        private void SetLicenseComplianceDetailToggleButtons(SLM_Base win, bool licenseCompliance)
        {
            if (licenseCompliance)
            {
                win.License_SelectComplianceButton.Visibility = Visibility.Hidden;
                win.License_UnselectComplianceButton.Visibility = Visibility.Visible;
                win.License_SelectDetailButton.Visibility = Visibility.Visible;
                win.License_UnselectDetailButton.Visibility = Visibility.Hidden;
            }
            else
            {
                win.License_SelectComplianceButton.Visibility = Visibility.Visible;
                win.License_UnselectComplianceButton.Visibility = Visibility.Hidden;
                win.License_SelectDetailButton.Visibility = Visibility.Hidden;
                win.License_UnselectDetailButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Keep the two license sub-tab flags exclusive; they are called only from
        /// LicenseComplianceClick.
        /// </summary>
        private void LicenseComplianceTab_GotFocus()
        {
            IsLicenseComplianceTabSelected = true;
            IsLicenseDetailTabSelected = false;
        }

        private void LicenseDetailTab_GotFocus()
        {
            IsLicenseComplianceTabSelected = false;
            IsLicenseDetailTabSelected = true;
        }

        /// <summary>
        /// Swaps the license list and the allocation list; the hidden one is also disabled, so it
        /// cannot take focus or input while collapsed.
        /// </summary>
        public void ShowLicenseView(SLM_Base win, bool showLicense)
        {
            if (showLicense)
            {
                win.LicenseAllocationPanelListView.Visibility = Visibility.Collapsed;
                win.LicenseAllocationPanelListView.IsEnabled = false;
                win.LicensePanelListView.Visibility = Visibility.Visible;
                win.LicensePanelListView.IsEnabled = true;
            }
            else
            {
                win.LicenseAllocationPanelListView.Visibility = Visibility.Visible;
                win.LicenseAllocationPanelListView.IsEnabled = true;
                win.LicensePanelListView.Visibility = Visibility.Collapsed;
                win.LicensePanelListView.IsEnabled = false;
            }
        }

        /// <summary>
        /// Sets only the flags; CurrentPerspective keeps its previous value here, unlike the
        /// computer and license tab methods.
        /// </summary>
        public void ProductTab_GotFocus()
        {
            IsProductPerspectiveSelected = true;
            IsComputerPerspectiveSelected = false;
            IsLicensePerspectiveSelected = false;
        }

        /// <summary>
        /// Computer and license tab methods set their flag, clear the other two and move
        /// CurrentPerspective to match.
        /// </summary>
        public void ComputerTab_GotFocus()
        {
            IsComputerPerspectiveSelected = true;
            IsProductPerspectiveSelected = false;
            IsLicensePerspectiveSelected = false;

            CurrentPerspective = PerspectiveEnum.Computer;
        }

        /// <summary>
        /// Passing false clears only the product flag and leaves CurrentPerspective as it was.
        /// </summary>
        public void ProductTab_Enabled(bool enabled)
        {
            IsProductPerspectiveSelected = enabled;
            if (enabled)
            {
                CurrentPerspective = PerspectiveEnum.Product;
            }
        }

        public void LicenseTab_GotFocus()
        {
            IsLicensePerspectiveSelected = true;
            IsProductPerspectiveSelected = false;
            IsComputerPerspectiveSelected = false;

            CurrentPerspective = PerspectiveEnum.License;
        }

        /// <summary>
        /// Product sub-tab flags, written as a pair by ProductUsageClick.
        /// </summary>
        private void ProductUsageTab_GotFocus()
        {
            IsProductUsageTabSelected = true;
            IsProductDetailTabSelected = false;
        }

        private void ProductDetailTab_GotFocus()
        {
            IsProductDetailTabSelected = true;
            IsProductUsageTabSelected = false;
        }

        /// <summary>
        /// Public entry for other code to reload the license views through the widget delegate
        /// field.
        /// </summary>
        public void UpdateLicenseViews()
        {
            _lwvd.UpdateLicenseViews();
        }

        /// <summary>
        /// Reloads usage with false where every other reload passes true; the wait cursor covers
        /// the call and is restored in the finally block.
        /// </summary>
        public void GetAllRecords_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                _puvd.updateUsageView(false);
            }
            catch { }
            finally { System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default; }
        }

        /// <summary>
        /// Shows the report for the current list, or an alert when the list the active perspective
        /// displays is empty.
        /// </summary>
        public void ViewAsReportClick()
        {
            if (((SLMBase.parentForm.IsProductPerspectiveSelected && SLMBase.parentForm.IsProductUsageTabSelected && SLMBase.ProductUsageProductListView.Items.Count <= 0)) ||
                   ((SLMBase.parentForm.IsProductPerspectiveSelected && SLMBase.parentForm.IsProductDetailTabSelected && SLMBase.ProductPanelListView.Items.Count <= 0)) ||
                   ((SLMBase.parentForm.IsComputerPerspectiveSelected && SLMBase.ProductUsageComputerListView.Items.Count <= 0)) ||
                   ((SLMBase.parentForm.IsLicensePerspectiveSelected && SLMBase.LicensePanelListView.Items.Count <= 0)))
            {
                // With the license perspective active and LicensePanelListView empty, this alert
                // appears and the report delegate is never called.
                string noRecordsInReportString = getString("SLM.viewAsReport.NoRecord");
                Message_Alert.Show(noRecordsInReportString);
            }
            else
            {
                // The report uses the _viewAsReportVD field, so the ViewAsReportViewDelegate
                // property must already have created it; report failures are shown to the user as
                // alerts.
                try
                {
                    // Call the delegate to display the report for the current selection.
                    _viewAsReportVD.GetViewAsReport();
                }
                catch (Exception ex)
                {
                    Message_Alert.Show(ex.Message);
                }
            }
        }

        // Refresh display from database
        internal void RefreshAllData()
        {
            // Reinitialises the controller that the product widget delegate exposes, which reloads
            // the data the views are built from.
            _pwvd.SLMController.Initialize();
        }
    }
}
