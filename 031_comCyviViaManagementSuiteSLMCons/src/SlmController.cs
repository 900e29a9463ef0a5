/*
 * Acts as the controller between the licence-tracking views and the SLM component that reads and
 * writes server data. Each view talks to it through a delegate property, and those delegates must
 * be assigned before Initialize runs. Initialize authenticates the console user, stores the
 * session in SLMProvider.ClientConnection and fills the product, licence and device widgets. After
 * that, user actions come in as the *Requested methods. Each one opens a dialog through a
 * delegate, saves through Component and then reloads the affected widget. Most calls catch their
 * own exceptions and return empty arrays, so views can bind the result without null checks.
 * Compliance calculation runs on a background delegate and reports back to the UI thread through
 * the licence widget's Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows.Threading;

using CyviVia.ManagementSuite.Diagnostics;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using com.CyviVia.ManagementSuite.SLM.Console.View.WidgetNavigators;
using System.Windows.Controls;

using CyviVia.ConsoleIntegration;
using CyviVia.ReportingServices;
using CyviVia.ManagementSuite.Console.Component;
using CyviVia.ManagementSuite.Console.Database;
using CyviVia.ManagementSuite.Console.Database.Authentication;
using com.CyviVia.ManagementSuite.SLM.DigestAuthentication;

using SLM.Console.Component;
using System.Data;
using System.Configuration;
using System.Windows.Forms;
using Slices;
namespace com.CyviVia.ManagementSuite.SLM.Console.View {
	/// <summary>
	/// The parameterless constructor calls Initialize itself. The constructor that takes a view
	/// does not, so its caller must call Initialize after assigning the delegate properties.
	/// </summary>
	public class SlmController : IController {

		#region Constants
		// for logging
		private const string LOG_NAME = "Slm.View";
		/// <summary>
		/// App setting whose value decides between the real and the demo component; read lazily by
		/// the Component getter.
		/// </summary>
		private const string ComponentTypeAppSetting = "ComponentUseDb";
		/// <summary>
		/// Compared after ToLower, so "True" and "TRUE" also select the real component.
		/// </summary>
		private const string ComponentTrue = "true";
		/// <summary>
		/// App setting keys for the stored credentials. The same strings are used as the keys
		/// passed to AppSettingsReader.
		/// </summary>
		private const string UserName = "UserName";
		private const string Password = "Password";
		private const string CoreName = "CoreName";
		/// <summary>
		/// Logger name used only for the authentication failure logged in Initialize; other log
		/// lines use LOG_NAME.
		/// </summary>
		private const string SLMControllerLogType = "SlmController";
        /// <summary>
        /// -1 means not yet read from configuration. The field is static, so once it is parsed
        /// every controller instance shares the value for the life of the process.
        /// </summary>
        private static int _maxRows = -1;
		#endregion

		#region Fields
		
		private SLMComponent _component;
		/// <summary>
		/// Cache for GetLocalizedLicenseTypes. It stays null until the first call and is then kept
		/// for this controller instance.
		/// </summary>
		private List<LicenseLocalizedType> _localizedTypedLicenseList;
		#endregion

		#region Properties
		/// <summary>
		/// Built on first access. If the ComponentUseDb setting cannot be read (for example the key
		/// is absent), the catch falls back to the real component, not the demo one. The setter
		/// lets a caller inject a component before the first get, which bypasses configuration
		/// entirely.
		/// </summary>
		public SLMComponent Component {
			get {
				if (_component == null) {
					try {
						AppSettingsReader reader = new AppSettingsReader();
						string componentType = reader.GetValue(ComponentTypeAppSetting, typeof(string)).ToString();

						if (componentType.ToLower().Equals(ComponentTrue)) {
							_component = SLMComponent.GetComponent();
						} else {
							_component = SLMComponent.GetDemoComponent();
						}
					} catch (Exception) {
						_component = SLMComponent.GetComponent();
					}
				}
				return _component;
			}
			set {
				_component = value;
			}
		}
		public ISlmViewDelegate SlmViewDelegate { get; set; }

		/// <summary>
		/// Read from the "Usage.MaximumNumRows" app setting on first access. If the value is
		/// missing or not an integer, int.Parse throws and _maxRows stays -1, so the next access
		/// tries again.
		/// </summary>
		public int MaximumRowsToDisplay
		{
			get
			{
				if (_maxRows < 0)
				{
					_maxRows = int.Parse(ConfigurationManager.AppSettings["Usage.MaximumNumRows"]);
				}

				return _maxRows;
			}
		}

        public IProductUsageViewDelegate ProductUsageViewDelegate { get; set; }

		public IProductListViewDelegate ProductListViewDelegate { get; set; }

		public IProductSuperGroupListViewDelegate ProductSuperGroupListViewDelegate { get; set; }

        public ProductWidgetViewDelegate ProductWidgetViewDelegate { get; set; }
        
        public IProductDetailsViewDelegate ProductDetailsViewDelegate { get; set; }

        public IProductGroupDetailsViewDelegate ProductGroupDetailsViewDelegate { get; set; }

        public IProductGroupListViewDelegate ProductGroupListViewDelegate { get; set; }

        public ILicenseDetailsViewDelegate LicenseDetailsViewDelegate { get; set; }

        public ILicenseListViewDelegate LicenseListViewDelegate { get; set; }

        public ILicenseGroupViewDelegate LicenseGroupViewDelegate { get; set; }

        public LicenseWidgetViewDelegate LicenseWidgetViewDelegate { get; set; }

        public IComputerGroupListViewDelegate ComputerGroupListViewDelegate { get; set; }

        public IComputerGroupDetailsViewDelegate ComputerGroupDetailsViewDelegate { get; set; }

        public ComputerWidgetViewDelegate ComputerWidgetViewDelegate { get; set; }


        /// <summary>
        /// Every delegate property above is dereferenced without a null check by the methods that
        /// use it. The matching view must therefore be assigned before any of those methods runs.
        /// </summary>
        public IViewAsReportViewDelegate ViewAsReportViewDelegate { get; set; }

        #endregion

        #region Constructor
        private SiloCredentials GetStandAloneCredentials()
        {
			SiloCredentials credentials = new SiloCredentials(string.Empty, string.Empty, "localhost", "Windows Local");

			AppSettingsReader reader;
			try {
				reader = new AppSettingsReader();
				credentials.UserName = reader.GetValue(UserName, typeof(string)).ToString();
				credentials.Password = reader.GetValue(Password, typeof(string)).ToString();
				credentials.CoreName = reader.GetValue(CoreName, typeof(string)).ToString();
			} catch (Exception ) {
				//it's ok
			}

			Login loginBox = new Login();
			loginBox.ShowDialog();
			if (loginBox.DialogResult.HasValue) {
				if (loginBox.DialogResult.GetValueOrDefault() && loginBox.DialogResult.HasValue) {
					credentials.UserName = loginBox.UserName.Text;
					credentials.Password = loginBox.Password.Password;
					credentials.CoreName = loginBox.CoreName.Text;
				}
			}
			return credentials;
		}

        /// <summary>
        /// Logs the credentials already held by BoilerPlate, installs the default View and
        /// initializes immediately; nothing here prompts for or loads credentials.
        /// </summary>
        public SlmController() {
			LogForNet.GetLogger(LOG_NAME).Debug("Starting SLM tool standalone");

            LogForNet.GetLogger(LOG_NAME).Debug("Got username of " + BoilerPlate.GetBoilerPlate().Credentials.UserName + " and core of " + BoilerPlate.GetBoilerPlate().Credentials.CoreName);
			SlmViewDelegate = new View(this);
			Initialize();
		}

        /// <summary>
        /// Used when the tool is hosted by another console. The supplied view replaces the default
        /// one, and Initialize is left to the host.
        /// </summary>
        public SlmController(ISlmViewDelegate v) {

            // If any one of user name, password or core name is empty, all three are replaced
            // together. The authentication type is set to an empty string in that case.
            if (BoilerPlate.GetBoilerPlate().Credentials.UserName == string.Empty ||
                BoilerPlate.GetBoilerPlate().Credentials.Password == string.Empty ||
                BoilerPlate.GetBoilerPlate().Credentials.CoreName == string.Empty)
            {
                // Try to pull it from the WinConsole logic
                WinConsoleCredentials winConsoleCredentials = new WinConsoleCredentials();                
                Credentials creds = winConsoleCredentials.GetCredentials();
                BoilerPlate.GetBoilerPlate().Credentials = new SiloCredentials(creds.UserName, creds.Password, creds.CoreName, string.Empty);
            }
            

            LogForNet.GetLogger(LOG_NAME).Debug("Starting SLM tool as part of WinConsole");

            LogForNet.GetLogger(LOG_NAME).Debug("Got username of " + BoilerPlate.GetBoilerPlate().Credentials.UserName + " and core of " + BoilerPlate.GetBoilerPlate().Credentials.CoreName);
            
			SlmViewDelegate = v;
		}
        #endregion
        /// <summary>
        /// Order matters here. The view is initialized and told the user name before
        /// authentication; the scope check and widget filling need the component and the delegates.
        /// Any exception outside the inner try is passed to HandleUnexpectedException, so
        /// construction through the parameterless constructor does not throw.
        /// </summary>
        public void Initialize() {
            SlmViewDelegate.Initialize();
            try {
                SlmViewDelegate.SetConsoleUser(BoilerPlate.GetBoilerPlate().Credentials.UserName);

                //Do the Digest Authentication
                try {
                    // The client nonce is four random bytes read as an Int32 with the sign bit
                    // masked off, so it is always 0 to 2147483647. For example, bytes that read as
                    // -5 become 2147483643 after the mask.
                    byte[] nonceBytes = new byte[4];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
                        rng.GetBytes(nonceBytes);
                    }
                    string clientNonce = (BitConverter.ToInt32(nonceBytes, 0) & int.MaxValue).ToString();
                    SiloCredentials creds = BoilerPlate.GetBoilerPlate().Credentials;
                    // The server session ID and the same client nonce are kept together in
                    // SLMProvider.ClientConnection. Later provider calls made through that static
                    // connection use these values.
                    UserConnection connection = AuthenticationComponent.GetAuthenticationComponent().Authenticate(creds.UserName, creds.Password, clientNonce, creds.AuthenticationType);
                    
                    SLMProvider.ClientConnection = new ClientConnection(creds.UserName, creds.Password, connection.SessionId, clientNonce);

                    SlmViewDelegate.SetCanEditDeviceGroups(AuthenticationComponent.GetAuthenticationComponent().PublicDeviceGroupsCanEdit());
                } catch (Exception ex) {
                    // A failed logon is logged and passed on to the outer handler, so the scope
                    // check and widget filling do not run without a client connection.
                    LogForNet.GetLogger(SLMControllerLogType).Debug("Could not log on durring initialization: " + ex.Message);
                    throw;
                }

                // Users without all-machines scope still get the full console; they only see a
                // warning.
                if (!AuthenticationComponent.GetAuthenticationComponent().UserHasAllMachinesScope()) {
                    SlmViewDelegate.WarnNotEnoughScope();
                }

                FillChevroningWidgets();
                
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
        }

        /// <summary>
        /// Linear scan with no early exit, so if several groups share the type the last one wins;
        /// returns null when none match.
        /// </summary>
        private SuperProductGroup FindSuperGroupByType(SuperProductGroupEnum superProductGroupEnum, SuperProductGroup[] superProductGroups)
        {
            SuperProductGroup found = null;
            foreach (SuperProductGroup spg in superProductGroups)
            {
                if (spg.SuperGroupType == superProductGroupEnum)
                {
                    found = spg;
                }
            }
            return found;
        }

		/// <summary>
		/// Loads all product, licence and device groups in three separate component calls and hands
		/// each provider to its widget. The product widget must already exist because it receives
		/// the software super group found in the same provider.
		/// </summary>
		private void FillChevroningWidgets() {
			global::SLM.Console.Component.IProductGroupProvider provider = Component.GetAllProductGroups();

			// Add a placeholder navigator 
			List<INavigator> navigators = new List<INavigator>();
			// Placeholder root with ID 0, always the first navigator in the list.
			// GetSuperGroupFilter later treats a RootNavigator selection as "no super group
			// filter".
			RootNavigator rootNavigator = new RootNavigator("Placeholder", 0);
			navigators.Add(rootNavigator);

			// Find the software super group
			SuperProductGroup[] superProductGroups = provider.GetSuperGroups();
            // May be null when the provider has no software super group; it is passed on
            // unchecked.
            SuperProductGroup softwareSuperProductGroup = FindSuperGroupByType(SuperProductGroupEnum.Software, superProductGroups);
            
			// Initialize the product super group view
			ProductWidgetViewDelegate.InitializeProductWidget(provider, navigators, softwareSuperProductGroup);

			// initialize license widget
			global::SLM.Console.Component.ILicenseGroupProvider licenseProvider = Component.GetAllLicenseGroups();
			LicenseWidgetViewDelegate.InitializeLicenseWidget(licenseProvider);

			// initialize computer widget
			global::SLM.Console.Component.IComputerGroupProvider computerGroupProvider = Component.GetAllComputerGroups();

			ComputerWidgetViewDelegate.InitializeComputerWidget(computerGroupProvider);
		}

		/// <summary>
		/// Same as getManufacturerList(false): all manufacturers, not only monitored ones.
		/// </summary>
		public ManufacturerSlice[] getManufacturerList() {
			return getManufacturerList(false);
		}

		/// <summary>
		/// On failure the error is shown and an empty array is returned, so callers can iterate the
		/// result without a null check.
		/// </summary>
		public ManufacturerSlice[] getManufacturerList(bool filterMonitoredOnly) {
			try {
				if (filterMonitoredOnly) {
					return Component.GetMonitoredManufactuerViews();
				} else {
					return Component.GetManufactuerViews();
				}
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new ManufacturerSlice[0];
			}
		}

		/// <summary>
		/// Reads from the provider the product widget already holds, not from the component, so the
		/// result reflects the last widget refresh.
		/// </summary>
		public ProductGroup[] GetCustomProductGroups() {
			try {
				return ProductWidgetViewDelegate.Provider.GetAllCustomGroups();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new ProductGroup[0];
			}
		}

		public ProductSlice[] getProductList() {
			try {
				return Component.GetProductListViews();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new ProductSlice[0];
			}
		}

        /// <summary>
        /// Returns only monitored products of the manufacturer with the given ID; an empty array on
        /// failure.
        /// </summary>
        public ProductSlice[] getMonitoredProductListByManufacturer(int id)
        {
			try {
				return Component.GetMonitoredProductListViews(id);
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new ProductSlice[0];
			}
        }

        /// <summary>
        /// Unlike getMonitoredProductListByManufacturer, this returns every product of the
        /// manufacturer; also empty on failure.
        /// </summary>
        public ProductSlice[] getProductListByManufacturer(int id)
        {
            try
            {
                return Component.GetProductListViews(id);
            }
            catch (Exception ex)
            {
                SlmViewDelegate.HandleUnexpectedException(ex);
                return new ProductSlice[0];
            }
        }

        private int GetMaxRowsToFetch(bool filtered)
        {
			if (!filtered) {
                return MaximumRowsToDisplay;
			} else {
				return 1000;
			}
        }
		
		private List<IProductSlice> GetAllConstituentProductSlices(IProductSlice inProductSlice) {
			List<IProductSlice> returnList = null;
			if (inProductSlice == null) {
				return returnList;
			}

			if (inProductSlice is EncompassingProductSlice) {
				returnList = (inProductSlice as EncompassingProductSlice).ChildrenProductSliceList;
			} else if (inProductSlice is ProductSlice) {
				returnList = new List<IProductSlice>();
				returnList.Add(inProductSlice);
			}
			return returnList;
		}

		private ComputerProductUsageSnapshot UnionComputerProductUsageSnapshotList(List<ComputerProductUsageSnapshot> inComputerProductUsageSnapshotList) {
			List<ComputerUsage> list = new List<ComputerUsage>();
			int totalRecordsAvailable = 0;

			foreach (ComputerProductUsageSnapshot csLicenseList in inComputerProductUsageSnapshotList) {
				list.AddRange(csLicenseList.ComputerUsageArray);
				totalRecordsAvailable += csLicenseList.TotalRecordsAvailable;
			}

			ComputerProductUsageSnapshot returnSnap = new ComputerProductUsageSnapshot(list.ToArray(), totalRecordsAvailable);

			return returnSnap;
		}
		
        #region Product Actions
		/// <summary>
		/// Opens the create dialog with no product and cloning off; the returned product is not
		/// used here.
		/// </summary>
		public void ProductAddRequested() {
			Product product = null;
			product = ShowCreateProductDialog(product, false);
		}
		
        /// <summary>
        /// Loads the product to clone from the component, so a bad ID fails there. The method has
        /// no catch, so that exception reaches the caller.
        /// </summary>
        internal void CreateDynamicMonitoredProduct(int productIdToCloneFrom) {
			Product product = Component.GetProductDetail(productIdToCloneFrom);
			// Turns the exact version into a wildcard; see CreateDynamicVersion for the rule.
			product.Version = CreateDynamicVersion(product.Version);
			product.ProductType = ProductTypeEnum.MonitoredDynamic;
			product.InstallationFiles.Clear();
			product.UsageFiles.Clear();
			product.Provenance = ProductProvenanceEnum.Custom;
			product.Status = ProductStatusEnum.Unlicensed;
			// ID 0 matches the ID given to the products built in SaveDynamicProducts, which are
			// then passed to SaveProduct.
			product.ID = 0;

			product = ShowCreateProductDialog(product, true);

            // The usage view is refreshed even when the dialog was cancelled.
            ProductUsageViewDelegate.updateUsageView(true);
		}

        /// <summary>
        /// Saves one MonitoredDynamic custom product per record, taking only name, version and
        /// manufacturer from it. A save that throws stops the loop, and because there is no catch
        /// the earlier saves stay in place while the refresh below is skipped.
        /// </summary>
        internal void SaveDynamicProducts(WildcardProductDisplayRecord[] wildcards)
        {
            foreach (WildcardProductDisplayRecord wpdr in wildcards)
            {
                Product product = new Product();

                product.Name = wpdr.Name;
                product.Version = wpdr.Version;
                product.Manufacturer = wpdr.Manufacturer;
                product.ProductType = ProductTypeEnum.MonitoredDynamic;
                product.InstallationFiles.Clear();
                product.UsageFiles.Clear();
                product.Provenance = ProductProvenanceEnum.Custom;
                product.Status = ProductStatusEnum.Unlicensed;
                product.ID = 0;
                
                Component.SaveProduct(product);
            }
			
            // The widgets are refreshed once after all saves rather than per product.
            FillProductGroupList();
            ProductUsageViewDelegate.updateUsageView(true);
        }

		/// <summary>
		/// Keeps the version up to and including its second dot, then appends "*". For example,
		/// "12.3.4567" gives "12.3.*", "12.3" gives "12.*" and "12" gives "12*". An empty string
		/// gives "*", and a null version throws at the first IndexOf.
		/// </summary>
		public string CreateDynamicVersion(string exactVersion) {
			string wildcard = "*";

			if (exactVersion.IndexOf(".") > -1)
            {
                if (exactVersion.IndexOf(".", exactVersion.IndexOf(".") + 1) > -1)
                {
                    // Inner IndexOf starts one past the first dot so it finds the second; the +1
                    // on the substring length keeps that dot.
                    return exactVersion.Substring(0, exactVersion.IndexOf(".", exactVersion.IndexOf(".") + 1) + 1) + wildcard;
                }
                return exactVersion.Substring(0, exactVersion.IndexOf(".") + 1) + wildcard;
                
            }
            else
            {
                return exactVersion + wildcard;
            }
		}

		/// <summary>
		/// Loops until the dialog is cancelled, a save succeeds or a non-duplicate error occurs.
		/// Because product is passed by ref, a retry reopens the dialog with the values the user
		/// already entered.
		/// </summary>
		private Product ShowCreateProductDialog(Product product, bool cloningDynamic) {
			bool tryAgain = true;
			while (tryAgain) {
				try {
					if (ProductDetailsViewDelegate.AddProduct(ref product, cloningDynamic)) {
						Cursor.Current = Cursors.WaitCursor;
						Component.SaveProduct(product);
						// The new slice is built from the saved product's fields so the widget can
						// select it before the group list is reloaded.
						IProductSlice selectSlice = new ProductSlice(product.Name, product.ID, product.Manufacturer, product.ProductProvenance, product.Version, product.ProductType);
						ProductWidgetViewDelegate.SetInitialSelectionToSpecificProductSlice(selectSlice, ProductPanelEnum.Products);
						FillProductGroupList();
					}
					tryAgain = false;
				} catch (Exception ex) {
					Cursor.Current = Cursors.Default;
					// Duplicate detection relies on the server message containing "same product
					// name", matched case-insensitively; only that case reopens the dialog.
					if (ex.Message.ToUpper().IndexOf("same product name".ToUpper()) > -1) {
						Message_Alert.Show(Properties.Resources.SameProductNameAndVersion);
						tryAgain = true;
					} else {
						tryAgain = false;
						SlmViewDelegate.HandleUnexpectedException(ex);
					}
				} finally {
					Cursor.Current = Cursors.Default;
				}
			}
			return product;
		}

		/// <summary>
		/// Returns silently when nothing is selected. If loading the details fails, tryAgain is
		/// cleared so the dialog never opens.
		/// </summary>
		public void ProductEditRequested() {
			if (ProductListViewDelegate.SelectedProduct == null) {
				return;
			}
			Product product = null;
			bool tryAgain = true;
			try {
				product = Component.GetProductDetail(ProductListViewDelegate.SelectedProduct.ID);
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditProduct");
				tryAgain = false;
			}

			while (tryAgain) {
				try {
					if (ProductDetailsViewDelegate.EditProduct(ref product)) {
						Cursor.Current = Cursors.WaitCursor;
						Component.SaveProduct(product);
						FillProductGroupList();
					}
					tryAgain = false;
				} catch (Exception ex) {
					Cursor.Current = Cursors.Default;
					// The retry text differs from the add path: here the server message must
					// contain "another product existed".
					if (ex.Message.ToUpper().IndexOf("another product existed".ToUpper()) > -1) {
						Message_Alert.Show(Properties.Resources.SameProductNameAndVersion);
						tryAgain = true;
					} else {
						tryAgain = false;
						SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditProduct");
					}
				} finally {
					Cursor.Current = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Returns an empty Product rather than null on failure, so callers can read its
		/// properties.
		/// </summary>
		public Product GetProductDetails(int productId) {
			try {
				return Component.GetProductDetail(productId);
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new Product();
			}
		}

		/// <summary>
		/// Only positive IDs are deleted. Any failure, including a missing selection, is reported
		/// as "not deleted" rather than as an unexpected error.
		/// </summary>
		public void ProductDeleteRequested() {
			try {
				int productId = ProductListViewDelegate.SelectedProduct.ID;
				if (productId > 0) {
					Cursor.Current = Cursors.WaitCursor;
					Component.DeleteProduct(productId);
					RefillProductList();
				}
			} catch (Exception) {
				Cursor.Current = Cursors.Default;
				SlmViewDelegate.WarnProductNotDeleted();
			} finally {
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// An encompassing slice sets the state of all its child products at once; see
		/// GetSelectedProductIDs.
		/// </summary>
		public void ChangeProductStatus(ProductStatusEnum status) {
			try {
				IProductSlice selectedProduct = ProductListViewDelegate.SelectedProduct;

				List<int> idsToSet = GetSelectedProductIDs(selectedProduct);

				SetProductState(idsToSet, status);
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
			}
		}

		/// <summary>
		/// The product widget is reloaded only after a successful state change; the cursor is reset
		/// in every case.
		/// </summary>
		public void SetProductState(List<int> ids, ProductStatusEnum status) {
			try {
				Cursor.Current = Cursors.WaitCursor;
				Component.SetProductState(ids, status);
				RefillProductList();
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditProduct");
			} finally {
				Cursor.Current = Cursors.Default;
			}
		}

		/// <summary>
		/// An encompassing slice gives the IDs of all its children and a plain ProductSlice gives
		/// its own ID. Any other slice type, or null, gives an empty list.
		/// </summary>
		private List<int> GetSelectedProductIDs(IProductSlice inProductSlice) {
			List<int> selectedProducts = new List<int>();
			if (inProductSlice is EncompassingProductSlice) {
				foreach (IProductSlice productSlice in (inProductSlice as EncompassingProductSlice).ChildrenProductSliceList) {
					selectedProducts.Add(productSlice.ID);
				}
			} else if (inProductSlice is ProductSlice) {
				selectedProducts.Add(inProductSlice.ID);
			}
			return selectedProducts;
		}

        #endregion

        #region Product Usage

        /// <summary>
        /// Statistics are bound to the UI element of the licence list view.
        /// </summary>
        internal void UpdateProductStatistics(ObservableCollection<ComputerUsage> usageSlices) {
            StatisticsBinder statisticsBinding = new StatisticsBinder(LicenseListViewDelegate.UIbase);
            statisticsBinding.BindProductStatistics(usageSlices);
        }

        /// <summary>
        /// Errors go to HandleUnexpectedException; no confirmation is shown on success.
        /// </summary>
        public void ResetProductUsageByProductAndComputer(int productId, int computerId) {
            try {
                Component.ResetProductUsageByProductAndComputer(productId, computerId);
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
        }

        /// <summary>
        /// At most 10 devices per reset; exactly 10 is allowed and 11 shows the limit message. The
        /// success message text is looked up through the product widget.
        /// </summary>
        public void ResetProductUsageByComputers(List<int> deviceIds) {
            try {
                if (deviceIds.Count > 10) {
                    Message_Alert.Show(Properties.Resources.ResetDevicesLimit);
                    return;
                }
                Component.ResetProductUsageByComputers(deviceIds);
                Message_Alert.Show(ProductWidgetViewDelegate.getString("SLM.ResetProductUsageMessage"), Message_Alert.MessageType.Information);
            } catch (Exception ex) {
                SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.ResetUsageByComputer");
            }
        }

        /// <summary>
        /// Same limit of 10 as the device reset. Failures show only the raw exception message
        /// instead of the standard warning.
        /// </summary>
        public void ResetProductUsageByProducts(List<int> productIds) {
            try
            {    
                if(productIds.Count > 10) {
                    Message_Alert.Show(Properties.Resources.ResetProductsLimit);
                    return;
                }
                
                Component.ResetProductUsageByProducts(productIds);
                Message_Alert.Show(ProductWidgetViewDelegate.getString("SLM.ResetProductUsageMessage"), Message_Alert.MessageType.Information);
            } catch (Exception ex) {
                Message_Alert.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs the usage calculation synchronously on the calling thread, then reloads only the
        /// widget for the current perspective: device groups for Computer, product groups
        /// otherwise.
        /// </summary>
        internal void CalculateUsage(PerspectiveEnum perspective) {
            try {
                Component.CalculateUsage();
                if (perspective == PerspectiveEnum.Computer) {
                    FillComputerGroupList();
                } else {
                    FillProductGroupList();
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
        }

		/// <summary>
		/// Static, so pausing affects every controller in the process. While it is true, GetUsage
		/// returns an empty snapshot without contacting the component.
		/// </summary>
		public static bool PauseUsageFetch { get; set; }

		internal DateTime? GetUsageLastUpdateDateTime() {
			return Component.GetUsageLastUpdateDateTime();
		}

		/// <summary>
		/// Unlike CalculateUsage, this always reinitializes the product widget whatever the
		/// perspective is.
		/// </summary>
		internal void RecalculateUsage(PerspectiveEnum perspective) {
			try {
				Component.CalculateUsage();
				ProductWidgetViewDelegate.ReinitializeProductWidget();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
			}
		}

        /// <summary>
        /// Failures show the exception message and fall through to an empty snapshot, so callers
        /// never receive null.
        /// </summary>
        public ComputerProductUsageSnapshot GetUsage(bool onlyTopRows, string sortColumn, string sortDirection) {
            try {
				if (PauseUsageFetch) {
					return new ComputerProductUsageSnapshot();
				}

				UsageFilter usageFilter = GetUsageFilter(onlyTopRows, sortColumn, sortDirection);

				ComputerProductUsageSnapshot snapshot = Component.GetUsage(usageFilter);

				return snapshot;
            } catch (Exception ex) {
				Message_Alert.Show(ex.Message);
            }
            return new ComputerProductUsageSnapshot();
        }

	    /// <summary>
	    /// The steps build one filter from the current widget selections. ShowAutoData must be set
	    /// before GetPagingFilter, because the page size depends on it.
	    /// </summary>
	    private UsageFilter GetUsageFilter(bool onlyTopRows, string sortColumn, string sortDirection) {

		    UsageFilter usageFilter = new UsageFilter();
		    usageFilter.ShowAutoData = onlyTopRows;

		    GetSuperGroupFilter(usageFilter);

		    GetDeviceGroupFilter(usageFilter);

		    GetManufacturerFilter(usageFilter);

		    GetProductGroupFilter(usageFilter);

		    GetProductFilter(usageFilter);

		    GetPagingFilter(usageFilter, sortColumn, sortDirection);

		    GetProductRelationshipFilter(usageFilter);

		    return usageFilter;
	    }

	    private void GetManufacturerFilter(UsageFilter usageFilter) {

		    // The manufacturer filter and the custom-group filter below read the same selection;
		    // GroupType decides which of the two, if either, is applied.
		    IChevronWidgetSelectable chevronElement = ProductWidgetViewDelegate.CurrentSelection;


		    if (!(chevronElement is ProductGroup))
			    return;

		    ProductGroup productGroup = chevronElement as ProductGroup;
		    if (productGroup != null && productGroup.GroupType == GroupTypeEnum.Manufacturer)
			    usageFilter.ManufacturerId = productGroup.ID;
	    }

	    /// <summary>
	    /// A root selection clears the super group filter. Otherwise the filter is set only when
	    /// the view maps the current super group to a group type other than none; if it does not,
	    /// the filter keeps whatever value the new UsageFilter was created with.
	    /// </summary>
	    private void GetSuperGroupFilter(UsageFilter usageFilter) {

		    IChevronWidgetSelectable chevronElement = ProductWidgetViewDelegate.CurrentProductSuperGroup;

		    if (ProductWidgetViewDelegate.CurrentSelection is RootNavigator) {
				usageFilter.SuperProductGroupFilter = null;
				return;
		    }

		    ProductGroupTypeEnum selectedChevronElementType = ProductUsageViewDelegate.GetGroupTypeFromSelection(chevronElement);
		    if (selectedChevronElementType != ProductGroupTypeEnum.none)
			    usageFilter.SuperProductGroupFilter = ProductWidgetViewDelegate.CurrentProductSuperGroup.SuperGroupType;
	    }

	    private void GetDeviceGroupFilter(UsageFilter usageFilter) {

		    // Copied as-is from the device group list selection; no check is made here for a
		    // missing selection.
		    usageFilter.DeviceFilterId = ComputerGroupListViewDelegate.SelectedComputerGroupListItemId;
	    }

	    private void GetProductGroupFilter(UsageFilter usageFilter) {

		    IChevronWidgetSelectable chevronElement = ProductWidgetViewDelegate.CurrentSelection;

		    if (!(chevronElement is ProductGroup))
			    return;

		    ProductGroup productGroup = chevronElement as ProductGroup;

		    if (productGroup != null && productGroup.GroupType == GroupTypeEnum.Custom)
			    usageFilter.ProductGroupId = productGroup.ID;
	    }

	    /// <summary>
	    /// An encompassing slice is filtered by name and provenance so that all of its versions
	    /// match. A plain slice is filtered by its single ID. With no selection, no product filter
	    /// is set.
	    /// </summary>
	    private void GetProductFilter(UsageFilter usageFilter) {
		    IProductSlice productSlice = ProductWidgetViewDelegate.GetSelectedProductSlice();
		    
			if (productSlice != null) {
			    if (productSlice is EncompassingProductSlice) {
				    usageFilter.ProductName = productSlice.Name;
				    // Only Custom provenance maps to Custom; every other provenance value is sent
				    // as System.
				    usageFilter.ProductProvenance = productSlice.Provenance == ProvenanceEnum.Custom ? ProductProvenanceEnum.Custom : ProductProvenanceEnum.System;
				    return;
			    }

			    usageFilter.ProductId = productSlice.ID;
		    }
	    }

	    /// <summary>
	    /// Always requests the first page. Auto data asks for 100 records, otherwise
	    /// MaximumRowsToDisplay; sort column and direction are passed through unchecked.
	    /// </summary>
	    private void GetPagingFilter(UsageFilter usageFilter, string sortColumn, string sortDirection) {
		    usageFilter.PagingCriteria = new PagingCriteria();
		    usageFilter.PagingCriteria.PageNumber = 0;
			usageFilter.PagingCriteria.RecordsPerPage = usageFilter.ShowAutoData ? 100 : MaximumRowsToDisplay;
		    usageFilter.PagingCriteria.SortColumn = sortColumn;
		    usageFilter.PagingCriteria.SortDirection = sortDirection;
	    }

	    /// <summary>
	    /// Each relation type is included only when its toggle is active in the usage view.
	    /// </summary>
	    private void GetProductRelationshipFilter(UsageFilter usageFilter) {
		    usageFilter.ShowStandaloneProducts = ProductUsageViewDelegate.IsProductRelationFilterActive(ProductRelationEnum.Standalone);
		    usageFilter.ShowChildProducts = ProductUsageViewDelegate.IsProductRelationFilterActive(ProductRelationEnum.Child);
		    usageFilter.ShowParentProducts = ProductUsageViewDelegate.IsProductRelationFilterActive(ProductRelationEnum.Parent);
	    }

	    #endregion Product Usage

        #region Product Groups
        /// <summary>
        /// Reloads all product groups from the component so the widget reflects the latest product
        /// save or delete.
        /// </summary>
        public void FillProductGroupList() {
            global::SLM.Console.Component.IProductGroupProvider provider = Component.GetAllProductGroups();
            ProductWidgetViewDelegate.RefreshProductWidgetAfterProductChange(provider);
        }

        private void RefillProductGroupList() {
            ProductUsageViewDelegate.updateUsageView(true);
        }

        /// <summary>
        /// Reloads the groups and passes the name so the widget can handle the group that was just
        /// changed.
        /// </summary>
        public void RefillProductGroupList(string inProductGroupName) {
            global::SLM.Console.Component.IProductGroupProvider provider = Component.GetAllProductGroups();
            ProductWidgetViewDelegate.RefreshProductWidgetAfterProductGroupChange(provider, inProductGroupName);
        }

        public void RefreshProductUsageList() {
            ProductUsageViewDelegate.updateUsageView(true);
        }

        public void DirectlyHandleProductGroupListSelectionChangedEvent_Exp() {
            ProductGroupListViewDelegate.DirectlyHandleSelectionChanged_Exp();
        }

        /// <summary>
        /// Same reload as FillProductGroupList, used after product deletes and state changes.
        /// </summary>
        private void RefillProductList() {
            global::SLM.Console.Component.IProductGroupProvider provider = Component.GetAllProductGroups();
            ProductWidgetViewDelegate.RefreshProductWidgetAfterProductChange(provider);
        }

        private void FillProductGroupProductList(ProductSlice[] products) {
            ProductGroupDetailsViewDelegate.SetProductGroupProductList(products);
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or the save fails; in the latter case a
        /// warning is shown first.
        /// </summary>
        public ProductGroup ProductGroupAddRequested() {
            ProductGroup productGroup = null;
            try {
                productGroup = NewProductGroupView();
            } catch (Exception ex) {
                SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.CreateProductGroup");
            }
            return productGroup;
        }

        /// <summary>
        /// Returns 0 when no custom group has the name. If several share it, the last match wins.
        /// </summary>
        private int GetCustomProductGroupIDByName(string productGroupName) {
            int id = 0;
            ProductGroup[] customGroupElements = ProductWidgetViewDelegate.Provider.GetAllCustomGroups();
            foreach (ProductGroup customGroup in customGroupElements) {
                if (customGroup.Name == productGroupName) {
                    id = customGroup.ID;
                }
            }
            return id;
        }

        /// <summary>
        /// The ID is looked up by name after FillProductGroupList. This call comes after the
        /// refresh so that the provider it reads from includes the new group.
        /// </summary>
        private ProductGroup NewProductGroupView() {
            ProductGroup productGroup = null;
            try {
                FullProductGroup inProductGroup;
                if (ProductGroupDetailsViewDelegate.AddProductGroup(out inProductGroup)) {
                    SlmViewDelegate.StartWait();
                    Component.SaveProductGroup(inProductGroup);

                    // The new group is pre-selected only when the product groups panel is showing.
                    if (ProductWidgetViewDelegate.CurrentPanel == ProductPanelEnum.ProductGroups) {
                        ProductWidgetViewDelegate.SetInitialSelectionToSpecificProductGroup(inProductGroup, ProductPanelEnum.ProductGroups);
                    }
                    
                    FillProductGroupList();

                    productGroup = new ProductGroup(inProductGroup.Name, GetCustomProductGroupIDByName(inProductGroup.Name), inProductGroup.GroupType, inProductGroup.Count);
                }
            } finally {
                SlmViewDelegate.EndWait();
            }
            return productGroup;
        }

        /// <summary>
        /// Names are compared case-insensitively. The group's own ID is skipped so it can keep its
        /// current name. If reading the groups throws, the error is shown and the name is accepted.
        /// </summary>
        public bool IsProductGroupNameValid(int id, string newName) {
            try {
                foreach (ProductGroup g in this.ProductWidgetViewDelegate.Provider.GetAllProductGroups()) {
                    if(newName.ToLower() == g.Name.ToLower() && id!= g.ID) {
                        Message_Alert.Show(Properties.Resources.NameInUse);
                        return false;
                    }
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
            return true;
        }

        private void EditProductGroupView() {
            try {
                FullProductGroup inProductGroup;
                ProductGroup selectedElement = ProductWidgetViewDelegate.GetSelectedProductGroup();
                if (selectedElement.GroupType == GroupTypeEnum.Custom) {
                    inProductGroup = Component.GetProductGroup(selectedElement.ID);
                    if (ProductGroupDetailsViewDelegate.EditProductGroup(ref inProductGroup)) {
                        SlmViewDelegate.StartWait();
                        Component.SaveProductGroup(inProductGroup);
                        FillProductGroupList();
                    }
                }
            } finally {
                SlmViewDelegate.EndWait();
            }
        }

        /// <summary>
        /// On confirmation, the details view's product list is replaced with the group's products;
        /// nothing is saved here.
        /// </summary>
        public void ProductGroupAddItemRequested(FullProductGroup productGroup) {
            try {
                if (ProductGroupDetailsViewDelegate.AddProductToGroup(ref productGroup)) {
                    ProductSlice[] productSlices = productGroup.Products;
                    FillProductGroupProductList(productSlices);
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
        }
        /// <summary>
        /// Only positive IDs are edited. EndWait in finally balances the StartWait that runs once
        /// the edit is confirmed.
        /// </summary>
        public void ProductGroupEditRequested() {
            try {
                if (ProductGroupListViewDelegate.SelectedProductGroup == null) {
                    return;
                }

                int productGroupId = ProductGroupListViewDelegate.SelectedProductGroup.ID;
                if (productGroupId > 0) {
	                FullProductGroup inProductGroup = Component.GetProductGroup(productGroupId);
                    if (ProductGroupDetailsViewDelegate.EditProductGroup(ref inProductGroup)) {
                        SlmViewDelegate.StartWait();
                        Component.SaveProductGroup(inProductGroup);
                        FillProductGroupList();
                    }
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            } finally {
                SlmViewDelegate.EndWait();
            }
        }

        /// <summary>
        /// A missing selection throws inside the try and is reported as "not deleted", like a
        /// failed delete.
        /// </summary>
        public void ProductGroupDeleteRequested() {
            try {
                int productGroupId = ProductGroupListViewDelegate.SelectedProductGroup.ID;
                if (productGroupId > 0) {
                    SlmViewDelegate.StartWait();
                    Component.DeleteProductGroup(productGroupId);
                    FillProductGroupList();
                }
            } catch (Exception) {
                SlmViewDelegate.WarnProductGroupNotDeleted();
            } finally {
                SlmViewDelegate.EndWait();
            }
        }
        #endregion

        #region Device Groups

        /// <summary>
        /// Unlike the other list getters, this returns null, not an empty array, when loading
        /// fails.
        /// </summary>
        public ComputerGroup[] getComputerGroupList() {
            ComputerGroup[] computerGroupList = null;
            try {
				computerGroupList = Component.GetAllComputerGroups().GetComputerGroups();
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
            return computerGroupList;
        }

        /// <summary>
        /// On failure an empty TreeViewList with an empty name and 0 is returned so the tree still
        /// binds.
        /// </summary>
        public TreeViewList getLDAPQueryList() {
            try {
                return Component.getLDAPQueryList();
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
                return new TreeViewList(string.Empty, 0);
            }
        }

        public TreeViewList getDALSALORQueryList() {
            try {
                return Component.getDALSALORQueryList();
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
                return new TreeViewList(string.Empty, 0);
            }
        }

        public TreeViewList getDeviceList() {
            try {
                return Component.getDeviceList();
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
                return new TreeViewList(string.Empty, 0);
            }
        }

        /// <summary>
        /// Reloads all device groups from the component and rebuilds the device widget.
        /// </summary>
        private void FillComputerGroupList() {
			global::SLM.Console.Component.IComputerGroupProvider provider = Component.GetAllComputerGroups();
            ComputerWidgetViewDelegate.ReInitializeComputerWidget(provider);
        }
        
        private void RefillComputerGroupList() {
			global::SLM.Console.Component.IComputerGroupProvider provider = Component.GetAllComputerGroups();
			ComputerWidgetViewDelegate.ReInitializeComputerWidget(provider);
        }

        /// <summary>
        /// Returns null on cancel or failure. The ID comes from a name lookup after the widget
        /// reload, as with product groups.
        /// </summary>
        public ComputerGroup ComputerGroupAddRequested() {
            ComputerGroup productGroup = null;
            try {
                FullComputerGroup inComputerGroup;

                if (ComputerGroupDetailsViewDelegate.AddComputerGroup(out inComputerGroup)) {
                    SlmViewDelegate.StartWait();
                    Component.SaveComputerGroup(inComputerGroup);
                    FillComputerGroupList();
                    productGroup = new ComputerGroup(inComputerGroup.Name, GetCustomComputerGroupIDByName(inComputerGroup.Name), inComputerGroup.Count, inComputerGroup.ComputerGroupType, inComputerGroup.QuerySlice);
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            } finally {
                SlmViewDelegate.EndWait();
            }
            return productGroup;
        }

        /// <summary>
        /// Returns 0 when no group has the name. If several share it, the last match wins.
        /// </summary>
        private int GetCustomComputerGroupIDByName(string computerGroupName) {
            int id = 0;
            Model.ComputerGroup[] customGroupElements = ComputerWidgetViewDelegate.Provider.GetComputerGroups();
            foreach (Model.ComputerGroup customGroup in customGroupElements) {
                if (customGroup.Name == computerGroupName) {
                    id = customGroup.ID;
                }
            }
            return id;
        }

        /// <summary>
        /// StartWait runs before the group is loaded, so the wait state covers the fetch as well as
        /// the dialog.
        /// </summary>
        public void ComputerGroupEditRequested() {
            try {
                int productGroupId = ComputerGroupListViewDelegate.SelectedComputerGroupListItemId;
                if (productGroupId > 0) {
                    SlmViewDelegate.StartWait();
	                FullComputerGroup inComputerGroup = Component.GetComputerGroup(productGroupId);
                    if (ComputerGroupDetailsViewDelegate.EditComputerGroup(ref inComputerGroup)) {
                        Component.SaveComputerGroup(inComputerGroup);
                        FillComputerGroupList();
                    }
                }
            } catch (Exception ex) {
                SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditComputerGroup");
            } finally {
                SlmViewDelegate.EndWait();
            }
        }

        /// <summary>
        /// Only positive IDs are deleted; the cursor is reset both in catch and in finally.
        /// </summary>
        public void ComputerGroupDeleteRequested() {
            try {
                int inComputerGroup = ComputerGroupListViewDelegate.SelectedComputerGroupListItemId;
                if (inComputerGroup > 0) {
                    Cursor.Current = Cursors.WaitCursor;
                    Component.DeleteComputerGroup(inComputerGroup);
                    FillComputerGroupList();
                }
            } catch (Exception ex) {
                Cursor.Current = Cursors.Default;
                SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.DeleteComputerGroup");
            } finally {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// The group is passed by ref, so the chosen definition is written back into the caller's
        /// reference.
        /// </summary>
        public void SelectGroupDefinitionRequested(FullComputerGroup computerGroup) {
            try {
                ComputerGroupDetailsViewDelegate.SelectGroupDefinition(ref computerGroup);
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
            }
        }

        /// <summary>
        /// Same case-insensitive, self-excluding rule as IsProductGroupNameValid. There is no catch
        /// here, so a provider failure reaches the caller.
        /// </summary>
        internal bool IsComputerGroupNameValid(int id, string newName) {
            foreach (ComputerGroup computerGroup in this.ComputerWidgetViewDelegate.Provider.GetComputerGroups()) {
                if (newName.ToLower() == computerGroup.Name.ToLower() && id != computerGroup.ID) {
                    Message_Alert.Show(Properties.Resources.NameInUse);
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region licensing
        /// <summary>
        /// Reloads all licence groups and reinitializes the widget. This runs after every licence
        /// save or delete and when compliance finishes.
        /// </summary>
        private void RefreshLicenseWidgetView()
		{
			global::SLM.Console.Component.ILicenseGroupProvider licenseProvider = Component.GetAllLicenseGroups();
			LicenseWidgetViewDelegate.InitializeLicenseWidget(licenseProvider);
		}

		private void ShowLicenseComplianceCalculationInProgress() {
			LicenseWidgetViewDelegate.ShowComplianceCalculationInProgress();
		}
		
		
		public LicenseSlice[] GetLicenseList() {
			try {
				return Component.GetLicenseListViews();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new LicenseSlice[0];
			}
		}

		/// <summary>
		/// No selection or a root selection keeps every licence. Otherwise licences are kept if
		/// their group name equals the selected group's name, or if their ComputerGroupId is -1,
		/// which keeps them under every group.
		/// </summary>
		private LicenseSlice[] FilterLicensesForCurrentComputerGroup(LicenseSlice[] licenseSlices) {
			List<LicenseSlice> licenseSliceList = new List<LicenseSlice>();
			if (ComputerWidgetViewDelegate.CurrentSelection == null || ComputerWidgetViewDelegate.CurrentSelection is RootNavigator) {
				licenseSliceList.AddRange(licenseSlices);
			} else {
				ComputerGroup currentSlice = ComputerWidgetViewDelegate.CurrentSelection as ComputerGroup;
				foreach(LicenseSlice ls in licenseSlices) {
					if (currentSlice.Name.Equals(ls.ComputerGroupName) || ls.ComputerGroupId == -1) {
						licenseSliceList.Add(ls);
					}
				}
			}
			return licenseSliceList.ToArray();
		}

		/// <summary>
		/// Compliance data is fetched first because the licence list is derived from it. The
		/// statistics are bound from the filtered list, so they follow the current device group.
		/// </summary>
		public void LicenseViewWantsUpdating() {
			ProductCompliance[] productComplianceList = LicenseWidgetViewDelegate.GetProductComplianceList();
			LicenseSlice[] licenseSlices = LicenseWidgetViewDelegate.GetLicenseList2(productComplianceList);
			licenseSlices = FilterLicensesForCurrentComputerGroup(licenseSlices);
			LicenseWidgetViewDelegate.SetLicenseListSource(licenseSlices, productComplianceList);
			UpdateLicenseStatistics(licenseSlices);
		}

		/// <summary>
		/// The success message appears as soon as the compliance calculation has been started, not
		/// when it finishes, because CalculateCompliance returns immediately.
		/// </summary>
		public void LicenseImportRequested(string fileName) {
			try {

				SlmViewDelegate.StartWait();

				Component.ImportLicense(fileName);

				CalculateCompliance();

				SlmViewDelegate.EndWait();

				Message_Alert.Show(Properties.Resources.LicensesImportedSuccessfully, Message_Alert.MessageType.Success);
			} catch (Exception ex) {
				SlmViewDelegate.EndWait();

				Message_Alert.Show(string.Format(Properties.Resources.LicensesImportFailed, ex.Message));
				
			} finally {
				SlmViewDelegate.EndWait();
			}
		}

		/// <summary>
		/// Loops the add dialog while the server reports one of three primary/secondary product
		/// mapping conflicts, each with its own message. Since license is passed by ref, a retry
		/// keeps the user's entries.
		/// </summary>
		public void LicenseAddRequested() {
			ILicense license = null;
			bool tryAgain = true;
			while (tryAgain) {
				try {

					if (LicenseDetailsViewDelegate.AddLicense(ref license)) {
						Component.SaveLicense(license);

						// The dialog decides whether compliance is recalculated now. If not, the
						// widget is refreshed and marked as needing a calculation.
						if (LicenseDetailsViewDelegate.ShouldRecalculate()) {
							CalculateCompliance();
						} else {

							RefreshLicenseWidgetView();
							LicenseWidgetViewDelegate.ShowComplianceCalculationNeeded();

						}
					}

					tryAgain = false;

				} catch (Exception ex) {

					// Conflicts are recognised by exact, case-sensitive substrings of the server
					// message.
					if (ex.Message.IndexOf("product has been mapped with another secondary") > -1) {
						Message_Alert.Show(Properties.Resources.SamePrimaryDifferentSecondaryException);
						tryAgain = true;
					} else if (ex.Message.IndexOf("product has been mapped with another primary") > -1) {
						Message_Alert.Show(Properties.Resources.SameSecondaryDifferentPrimaryException);
						tryAgain = true;
					} else if (ex.Message.IndexOf("Product A has already been set as the Product B in other license") > -1) {
						Message_Alert.Show(Properties.Resources.SecondaryAndPrimaryNotMatchingAnotherLicense);
						tryAgain = true;
					} else {
						tryAgain = false;
						SlmViewDelegate.HandleUnexpectedException(ex);
					}
				}
			}
		}

		/// <summary>
		/// A selected ID of 0 means nothing is selected. If loading the licence fails, the dialog
		/// is skipped.
		/// </summary>
		public void LicenseEditRequested() {
			ILicense licenseToEdit = null;
			int licenseId = LicenseListViewDelegate.SelectedLicenseListItemId;
			if (licenseId == 0) {
				return;
			}

			bool tryAgain = true;

			try {
				licenseToEdit = Component.GetLicenseDetail(licenseId);
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditLicense");
				tryAgain = false;
			}

			while (tryAgain) {
				try {

					if (LicenseDetailsViewDelegate.EditLicense(ref licenseToEdit) == true) {
						Component.SaveLicense(licenseToEdit);

						if (LicenseDetailsViewDelegate.ShouldRecalculate()) {
							CalculateCompliance();
						} else {
							RefreshLicenseWidgetView();
							LicenseWidgetViewDelegate.ShowComplianceCalculationNeeded();
						}
					}
					tryAgain = false;
				} catch (Exception ex) {

					// Same conflict handling as LicenseAddRequested.
					if (ex.Message.IndexOf("product has been mapped with another secondary") > -1) {
						Message_Alert.Show(Properties.Resources.SamePrimaryDifferentSecondaryException);
						tryAgain = true;
					} else if (ex.Message.IndexOf("product has been mapped with another primary") > -1) {
						Message_Alert.Show(Properties.Resources.SameSecondaryDifferentPrimaryException);
						tryAgain = true;
					} else if (ex.Message.IndexOf("Product A has already been set as the Product B in other license") > -1) {
						Message_Alert.Show(Properties.Resources.SecondaryAndPrimaryNotMatchingAnotherLicense);
						tryAgain = true;
					} else {
						tryAgain = false;
						SlmViewDelegate.HandleUnexpectedException(ex);
					}
				}
			}
		}

		/// <summary>
		/// Deleting never recalculates; the widget is refreshed and only flagged as needing a
		/// compliance calculation.
		/// </summary>
		public void LicenseDeleteRequested() {
			try {
				int licenseId = LicenseListViewDelegate.SelectedLicenseListItemId;
				if (licenseId > 0) {
					Component.DeleteLicense(licenseId);
					RefreshLicenseWidgetView();
					LicenseWidgetViewDelegate.ShowComplianceCalculationNeeded();
				}
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.DeleteLicense");
			}
		}

		/// <summary>
		/// The view returns null when the user cancels, in which case nothing is saved.
		/// </summary>
		public void LicenseGroupAddRequested(int licenseGroupId) {

			try {
                LicenseGroupFull licenseGroupToSave = LicenseGroupViewDelegate.AddLicenseGroup(licenseGroupId);
				if (licenseGroupToSave != null) {
					Component.SaveLicenseGroup(licenseGroupToSave);
					RefreshLicenseWidgetView();
				}
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.AddLicenseGroup");
			}
		}

		public void LicenseGroupRemoveRequested(int groupId) {
			try {
				if (groupId > 0) {
					Component.DeleteLicenseGroup(groupId);
					RefreshLicenseWidgetView();
				}
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.DeleteLicenseGroup");
			}
		}

		/// <summary>
		/// The group is loaded and passed straight to the edit view; a null result means cancel.
		/// </summary>
		public void LicenseGroupDetailRequested(int groupId) {
			try {
				if (groupId > 0) {
					LicenseGroupFull groupToEdit = LicenseGroupViewDelegate.EditLicenseGroup(Component.GetLicenseGroup(groupId));
					if (groupToEdit == null)
						return;
					
					Component.SaveLicenseGroup(groupToEdit);

					RefreshLicenseWidgetView();
				}
			} catch (Exception ex) {
				SlmViewDelegate.WarnActionUnsuccesfull(ex, "SLM.EditLicenseGroup");
			}
		}

		/// <summary>
		/// Maps each device group to a compliance slice holding its name and ID, in provider order;
		/// an empty array on failure.
		/// </summary>
		public ComplianceGroupSlice[] getComplianceGroups() {

			ComputerGroup[] computerGroups = null;
			List<ComplianceGroupSlice> complianceGroupSlices = new List<ComplianceGroupSlice>();
			ComplianceGroupSlice complianceGroupSlice = null;

			try {
				computerGroups = Component.GetAllComputerGroups().GetComputerGroups();

				foreach(ComputerGroup model in computerGroups) {
					complianceGroupSlice = new ComplianceGroupSlice(model.Name, model.ID);
					complianceGroupSlices.Add(complianceGroupSlice);
				}
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new ComplianceGroupSlice[0];
			}

			return complianceGroupSlices.ToArray();
		}

		public string[] getVendorList() {
			try {
				return Component.GetVendorViews();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new string[0];
			}
		}

		#region license enum to string conversions

		/// <summary>
		/// Only two modes are offered here, while GetConsumptionModeStringFromEnum also knows
		/// OnePerVersion.
		/// </summary>
		public string[] GetConsumptionModeStrings() {
			try {
				return new string[] { Properties.Resources.OnePerApplication, Properties.Resources.OnePerComputer };
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new string[0];
			}
		}

		/// <summary>
		/// Any unmatched mode falls back to the OnePerApplication text.
		/// </summary>
		public string GetConsumptionModeStringFromEnum(SingleLicenseConsumptionMode mode) {
			try {
				switch (mode) {
				case SingleLicenseConsumptionMode.OnePerVersion:
					return Properties.Resources.OnePerVersion;
				case SingleLicenseConsumptionMode.OnePerComputer:
					return Properties.Resources.OnePerComputer;
				case SingleLicenseConsumptionMode.OnePerApplication:
					return Properties.Resources.OnePerApplication;
				default:
					return Properties.Resources.OnePerApplication;
				}
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return string.Empty;
			}
		}

        /// <summary>
        /// Suite licences have no per-version mode; unmatched values also give OnePerApplication.
        /// </summary>
        public string GetSuiteConsumptionModeStringFromEnum(SuiteLicenseConsumptionMode mode) {
            try {
                switch (mode) {
                    case SuiteLicenseConsumptionMode.OnePerComputer:
                        return Properties.Resources.OnePerComputer;
                    case SuiteLicenseConsumptionMode.OnePerApplication:
                        return Properties.Resources.OnePerApplication;
                    default:
                        return Properties.Resources.OnePerApplication;
                }
            } catch (Exception ex) {
                SlmViewDelegate.HandleUnexpectedException(ex);
                return string.Empty;
            }
        }

		/// <summary>
		/// Plain display strings in resource order, with no link to the enum values; use
		/// GetLocalizedLicenseTypes when the enum is needed.
		/// </summary>
		public string[] GetLicenseTypes() {
			try {
				return new string[] { Properties.Resources.CompetitiveUpgrade, Properties.Resources.EnterpriseAgreement, Properties.Resources.Floating, Properties.Resources.Freeware, Properties.Resources.NewProduct, Properties.Resources.OEM, Properties.Resources.ProductUpgrade, Properties.Resources.PublicDomain, Properties.Resources.Shareware, Properties.Resources.Site, Properties.Resources.Unknown, Properties.Resources.Volume };
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return new string[0];
			}
		}

		/// <summary>
		/// Built once per controller and then shared. The same list instance is returned each time,
		/// so changes a caller makes to it are seen by later callers.
		/// </summary>
		public List<LicenseLocalizedType> GetLocalizedLicenseTypes() {
			if (_localizedTypedLicenseList == null) {
				_localizedTypedLicenseList = MakeLocalizedTypedLicenseList();
			}
			return _localizedTypedLicenseList;
		}

		/// <summary>
		/// Pairs each licence type with its resource text and a flag whose meaning is not visible
		/// here; six entries are true and six false.
		/// </summary>
		private static List<LicenseLocalizedType> MakeLocalizedTypedLicenseList() {
            return new List<LicenseLocalizedType>() {
                    new LicenseLocalizedType(LicenseType.NewProduct, Properties.Resources.NewProduct, true),
                    new LicenseLocalizedType(LicenseType.CompetitiveUpgrade, Properties.Resources.CompetitiveUpgrade, true),
                    new LicenseLocalizedType(LicenseType.OEM, Properties.Resources.OEM, true),
                    new LicenseLocalizedType(LicenseType.ProductUpgrade, Properties.Resources.ProductUpgrade, true),
                    new LicenseLocalizedType(LicenseType.Volume, Properties.Resources.Volume, true),
                    new LicenseLocalizedType(LicenseType.Unknown, Properties.Resources.Unknown, true),
                    new LicenseLocalizedType(LicenseType.Freeware, Properties.Resources.Freeware, false),
                    new LicenseLocalizedType(LicenseType.PublicDomain, Properties.Resources.PublicDomain, false),
                    new LicenseLocalizedType(LicenseType.Shareware, Properties.Resources.Shareware, false),
                    new LicenseLocalizedType(LicenseType.Floating, Properties.Resources.Floating, false),
                    new LicenseLocalizedType(LicenseType.Site, Properties.Resources.Site, false),
                    new LicenseLocalizedType(LicenseType.EnterpriseAgreement, Properties.Resources.EnterpriseAgreement, false)
                };
        }

		/// <summary>
		/// Any value not listed, including Unknown itself, gives the Unknown text.
		/// </summary>
		public string GetLicenseTypeStringFromEnum(LicenseType mode) {
			try {
				switch (mode) {
				case LicenseType.CompetitiveUpgrade:
					return Properties.Resources.CompetitiveUpgrade;
				case LicenseType.EnterpriseAgreement:
					return Properties.Resources.EnterpriseAgreement;
				case LicenseType.Floating:
					return Properties.Resources.Floating;
				case LicenseType.Freeware:
					return Properties.Resources.Freeware;
				case LicenseType.NewProduct:
					return Properties.Resources.NewProduct;
				case LicenseType.OEM:
					return Properties.Resources.OEM;
				case LicenseType.ProductUpgrade:
					return Properties.Resources.ProductUpgrade;
				case LicenseType.PublicDomain:
					return Properties.Resources.PublicDomain;
				case LicenseType.Shareware:
					return Properties.Resources.Shareware;
				case LicenseType.Site:
					return Properties.Resources.Site;
				case LicenseType.Volume:
					return Properties.Resources.Volume;
				default:
					return Properties.Resources.Unknown;
				}
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return string.Empty;
			}
		}



		#endregion license enum to string conversions

		/// <summary>
		/// Uses the licence list view's UI element as the binding target.
		/// </summary>
		internal void UpdateLicenseStatistics(LicenseSlice[] slices) {
			StatisticsBinder statisticsBinding = new StatisticsBinder(LicenseListViewDelegate.UIbase);
			statisticsBinding.BindLicenseStatistics(slices);
		}

		/// <summary>
		/// Shows the in-progress state on the UI thread, then runs the calculation on a thread-pool
		/// thread through the delegate's BeginInvoke and returns at once.
		/// </summary>
		internal void CalculateCompliance() {
			ShowLicenseComplianceCalculationInProgress();
			NoArgDelegate complianceCalculator = new NoArgDelegate(StartCalculateComplianceAsync);
			complianceCalculator.BeginInvoke(null, null);
		}

		/// <summary>
		/// Runs off the UI thread. A failure is passed to the widget's compliance handler, and the
		/// completion callback is still queued on the UI Dispatcher afterwards, so the widget
		/// refreshes whether or not the calculation succeeded.
		/// </summary>
		internal void StartCalculateComplianceAsync() {
			try {
				Component.CalculateCompliance();
			} catch (Exception ex) {
				LicenseWidgetViewDelegate.HandleComplianceException(ex);
			}

			LicenseWidgetViewDelegate.UIbase.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new NoArgDelegate(CalculateComplianceCompleted));
		}

		/// <summary>
		/// Parameterless delegate shared by the background start and the Dispatcher callback.
		/// </summary>
		private delegate void NoArgDelegate();

		/// <summary>
		/// Runs on the UI thread via the Dispatcher, so it can rebuild the licence widget.
		/// </summary>
		internal void CalculateComplianceCompleted() {
			RefreshLicenseWidgetView();
		}

		internal DateTime? GetComplianceLastUpdateDateTime() {
			return Component.GetComplianceLastUpdateDateTime();
		}

        /// <summary>
        /// Same case-insensitive, self-excluding comparison as the other name checks, but no
        /// message is shown; the caller handles a false result.
        /// </summary>
        internal bool IsLicenseGroupNameValid(int id, string newName) {
            foreach (LicenseGroup g in LicenseWidgetViewDelegate.Provider.GetLicenseGroups()) {
                if (newName.ToLower() == g.Name.ToLower() && id != g.ID) {
                    return false;
                }
            }
            return true;
        }
        #endregion 

        #region Standard IController interfaces

		/// <summary>
		/// The report service is chosen by the core name in the current credentials.
		/// </summary>
		public IReportService GetReportService() {
            return ReportServiceProvider.GetReportServiceInstance(BoilerPlate.GetBoilerPlate().Credentials.CoreName);
        }

		/// <summary>
		/// Always returns null; no method name is dispatched.
		/// </summary>
		public object methodCallDelegate(string method, object[] param) {
			return null;
		}

        public object getView() {
            return SlmViewDelegate;
        }
        
		/// <summary>
		/// SlmViewDelegate must also implement IView; otherwise both accessors throw
		/// InvalidCastException.
		/// </summary>
		public consoleEventManager eventManager {
			get { return ((IView) SlmViewDelegate).eventManager; }
			set { ((IView) SlmViewDelegate).eventManager = value; }
		}

		/// <summary>
		/// Returns false when the component call fails, so a failure is treated as no edit rights.
		/// </summary>
		public bool canEdit() {
			try {
                return Component.canEdit();
			} catch (Exception ex) {
				SlmViewDelegate.HandleUnexpectedException(ex);
				return false;
			}
		}

        public bool devicesSelected {
            get {
                return ProductUsageViewDelegate.DevicesSelected; 
            }
        }

        /// <summary>
        /// Passed straight to the component with no catch, so failures reach the caller.
        /// </summary>
        internal void CreateDeviceList(string listName, List<int> deviceIds) {
            Component.CreateDeviceList(listName, deviceIds);
        }
		#endregion //standard IController interfaces
	}
}
