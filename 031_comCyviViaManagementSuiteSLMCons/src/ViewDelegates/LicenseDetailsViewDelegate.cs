/*
 * Runs the modal license dialog, a license_details window created anew by AddLicense or
 * EditLicense. PrePopulateFormControls first fetches groups, vendors, manufacturers, product
 * groups, consumption modes and license types from SLMController and fills the combo boxes.
 * PreLoadLicense then copies an existing license into those controls, and only after the dialog
 * returns true does scrapeForm read the controls back into a SingleLicense. While filling, the
 * window's IsPrePopulated flag is false so that its selection handlers do nothing. Several combo
 * boxes mix data items with bold "New Group" command items at fixed indexes that the Wants*
 * methods depend on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces;
using System.Windows.Interop;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates
{
	/// <summary>
	/// Holds the lists fetched for the current dialog plus the owner and recalculate choice read
	/// from the last dialog closed with OK, so one instance can serve several dialogs in turn.
	/// </summary>
	public class LicenseDetailsViewDelegate : SLMViewDelegate, ILicenseDetailsViewDelegate
	{
		/// <summary>
		/// Written only by scrapeForm when a real computer group is selected; otherwise it keeps
		/// the value from an earlier dialog, or 0 on first use.
		/// </summary>
		private int _ownerID;
		/// <summary>
		/// Index 0 is always the synthetic "All" group with ID -1, followed by the controller's
		/// groups; WantsNewComputerGroup appends newly created groups at the end.
		/// </summary>
		private ComputerGroup[] _cgSlices;
        public ComputerGroup[] CGSlices
        {
			get { return _cgSlices; }
			set { _cgSlices = value; }
		}
		private string[] _vendorSlices;
		private string _ownerName = "";
		private ProductSlice[] _pSlices;
		private ManufacturerSlice[] _manufacturerSlices;
		private ProductGroup[] _productGroups;
		private string[] _consumptionModeStrings;
		private string[] _licenseTypeStrings;
	
		/// <summary>
		/// Replaced by each AddLicense or EditLicense call; manufacturer_change reads it, so it
		/// must point at the window whose manufacturer box raised the event.
		/// </summary>
		private license_details ThisView;
		/// <summary>
		/// Set only when a dialog closes with OK, so a cancelled dialog leaves the previous choice
		/// in place.
		/// </summary>
		private bool _shouldRecalculate;
		/// <summary>
		/// Prefixed to every selectable compliance type so it shows indented under the disabled
		/// headers; any code matching those entries by name must add the same prefix.
		/// </summary>
		private static string INDENTER = "     "; //5 spaces

	    /// <summary>
	    /// WPF's ComboBoxItem.ToString returns this type-name prefix followed by the content, so
	    /// its length is what SetComboBoxSelectionByName strips off.
	    /// </summary>
	    private static string COMBOBOX_IDENTIFIER_STRING = "System.Windows.Controls.ComboBoxItem: ";

        public int OwnerID
		{
			get { return _ownerID; }

			set
			{
				_ownerID = value;
            }
		}

		public string OwnerName
		{
			get { return _ownerName; }
			
			set
			{
				_ownerName = value;
            }
		}

		public string[] VendorSlices
		{
			get { return _vendorSlices; }
			set { _vendorSlices = value; }
		}

		public ProductSlice[] PSlices
		{
			get { return _pSlices; }
			set { _pSlices = value; }
		}

		public string[] ConsumptionModeStrings
		{
			get { return _consumptionModeStrings; }
			set { _consumptionModeStrings = value; }
		}

		public string[] LicenseTypeStrings
		{
			get { return _licenseTypeStrings; }
			set { _licenseTypeStrings = value; }
		}

		public bool IsComplianceCalculable
		{
			get { return _isComplianceCalculable; }
			set { _isComplianceCalculable = value; }
		}

		/// <summary>
		/// Starts true and is changed only by ComplianceType_SelectionChanged, following the type
		/// the user picks.
		/// </summary>
		private bool _isComplianceCalculable = true;
        public LicenseDetailsViewDelegate( SLM_form SLMForm)
			: base( SLMForm)
		{
		}

	    #region Private Methods

	    /// <summary>
	    /// Must run before any combo box is bound, since PrePopulateFormControls and
	    /// PopulateComputerGroup read these arrays.
	    /// </summary>
	    private void updateSliceData()
        {
			ComputerGroup[] slices = SLMController.getComputerGroupList();
			// One extra slot for the "All" entry: 3 groups from the controller give 4 entries,
			// with "All" at 0 and the groups at 1 to 3.
			_cgSlices = new ComputerGroup[slices.Length + 1];
			_cgSlices[0] = new ComputerGroup(Resources.All, -1, 0, ComputerGroupTypeEnum.Static, new ComputerQuerySlice());
			slices.CopyTo(_cgSlices, 1);
			_vendorSlices = SLMController.getVendorList();
			_manufacturerSlices = SLMController.getManufacturerList(true);
			_productGroups = SLMController.GetCustomProductGroups();
		}

		/// <summary>
		/// A manufacturer ID of 0 leaves _pSlices untouched and returns false, so the caller leaves
		/// the association lists empty.
		/// </summary>
		private bool updateProductSliceData(ManufacturerSlice ms)
		{
	        bool updatePSlicesFromStorage = false;
			if ( ms.ID != 0)
			{
				_pSlices = SLMController.getMonitoredProductListByManufacturer( ms.ID);
				updatePSlicesFromStorage = true;
            }
		    return updatePSlicesFromStorage;
	    }

		public void PopulateProductAssociationComboBoxes( license_details inLicenseDetails)
		{
			bool populateComboBoxes = true;

			// With no manufacturers loaded, populateComboBoxes stays true and the lists are filled
			// from whatever _pSlices already holds.
			if ( inLicenseDetails.cboManufacturer.Items.Count > 0)
			{
				populateComboBoxes = updateProductSliceData((ManufacturerSlice) inLicenseDetails.cboManufacturer.SelectedItem);
			}

			inLicenseDetails.cboPrimaryAssociation.Items.Clear();
			inLicenseDetails.cboSecondaryAssociation.Items.Clear();

			if( populateComboBoxes)
			{
				// The blank ProductSlice at index 0 stands for "no association"; the primary box
				// defaults to it while the secondary box starts with nothing selected.
				inLicenseDetails.cboPrimaryAssociation.Items.Add( new ProductSlice());
				inLicenseDetails.cboSecondaryAssociation.Items.Add( new ProductSlice());

				foreach ( ProductSlice slice in _pSlices)
				{
					inLicenseDetails.cboPrimaryAssociation.Items.Add( slice);
					inLicenseDetails.cboSecondaryAssociation.Items.Add( slice);
				}
			}

			inLicenseDetails.cboPrimaryAssociation.SelectedIndex = 0;
			inLicenseDetails.cboSecondaryAssociation.SelectedIndex = -1;
	    }

		private void PopulateComputerGroup(license_details win, ComputerGroup computerGroup )
		{
			// ItemsSource is detached first because WPF refuses changes to Items while an
			// ItemsSource is bound.
			win.cboComputerGroup.ItemsSource = null;
			win.cboComputerGroup.Items.Clear();

			// Index 0 is the command item that WantsNewComputerGroup checks for; index 1 is the
			// "All" group from _cgSlices.
			ComboBoxItem newGroupCallerItem = new ComboBoxItem();
			newGroupCallerItem.Content = SLMController.ComputerWidgetViewDelegate.getString("SLM.Menu_NewGroup");
			newGroupCallerItem.FontWeight = FontWeights.Bold;
			win.cboComputerGroup.Items.Add( newGroupCallerItem );

			foreach (ComputerGroup cg in _cgSlices)
			{
				win.cboComputerGroup.Items.Add( cg );
				if (computerGroup != null && cg.ID == computerGroup.ID)
				{
					win.cboComputerGroup.SelectedItem = cg;
				}
			}

			// With a null or unmatched group, the box falls back to index 1, the "All" group,
			// never to the command item.
			if (win.cboComputerGroup.SelectedItem == null)
			{
				win.cboComputerGroup.SelectedIndex = 1; //combostring: All
			}
        }

		private void PopulateProductGroup( license_details win, ProductGroup productGroup)
		{
			win.cboProductGroup.ItemsSource = null;
			win.cboProductGroup.Items.Clear();

			// Index 0 is a blank "no group" entry and index 1 the command item that WantsNewGroup
			// checks; if no group matches, nothing is selected.
			win.cboProductGroup.Items.Add( string.Empty );

			ComboBoxItem newGroupCallerItem = new ComboBoxItem();
			newGroupCallerItem.Content = SLMController.ProductWidgetViewDelegate.getString("SLM.Menu_NewGroup");
			newGroupCallerItem.FontWeight = FontWeights.Bold;
			win.cboProductGroup.Items.Add( newGroupCallerItem );

			foreach (ProductGroup pg in _productGroups)
			{
				win.cboProductGroup.Items.Add( pg );
                if (productGroup != null && pg.ID == productGroup.ID)
				{
					win.cboProductGroup.SelectedItem = pg;
				}
			}
		}

		private void PrePopulateFormControls( license_details win, string inDialogTitle, string inProductTypeString)
		{
			// Stays false until the end so the window's selection handlers ignore the programmatic
			// selections made below.
			win.IsPrePopulated = false;

			win.DialogTitleLabel.Content = inDialogTitle;

			updateSliceData();

			win.cboVendor.ItemsSource = null;
			win.cboVendor.Items.Clear();
			win.cboVendor.ItemsSource = _vendorSlices;
			win.cboVendor.SelectedIndex = 0;

			win.cboManufacturer.ItemsSource = null;
			win.cboManufacturer.Items.Clear();
			win.cboManufacturer.ItemsSource = _manufacturerSlices;
			win.cboManufacturer.SelectedIndex = 0;

			PopulateComputerGroup(win, null);
			PopulateProductGroup(win, null);

			_consumptionModeStrings = SLMController.GetConsumptionModeStrings();
			SetConsumptionList( win );
			win.cboConsumptionMode.SelectedIndex = 0;

			// Layout: disabled "Calculated..." header, indented calculable types, disabled "Not
			// Calculated..." header, indented non-calculable types; the headers are disabled so
			// they cannot be picked.
			win.cboComplianceType.Items.Clear();
			List<LicenseLocalizedType> localizedLicenseTypeList = SLMController.GetLocalizedLicenseTypes( );

			ComboBoxItem compliance = new ComboBoxItem();
			compliance.Content = Resources.CalculatedEllipsis; //Calculated...
			compliance.IsEnabled = false;
			win.cboComplianceType.Items.Add( compliance );
			foreach ( LicenseLocalizedType localizedLicenseType in localizedLicenseTypeList)
			{
				if ( localizedLicenseType.ComplianceCalculable == true)
				{
					ComboBoxItem cbi = new ComboBoxItem();
					cbi.Content = INDENTER + localizedLicenseType.Name;
					win.cboComplianceType.Items.Add( cbi );
				}
			}

			ComboBoxItem nonCompliance = new ComboBoxItem();
			nonCompliance.Content = Resources.NotCalculatedEllipsis; //Not Calculated...
			nonCompliance.IsEnabled = false;
			win.cboComplianceType.Items.Add( nonCompliance );
			foreach ( LicenseLocalizedType localizedLicenseType in localizedLicenseTypeList)
			{
				// Reads as ComplianceCalculable == false, the complement of the first loop, so
				// every type appears exactly once.
				if ( !localizedLicenseType.ComplianceCalculable == true)
				{
					ComboBoxItem cbi = new ComboBoxItem();
					cbi.Content = INDENTER + localizedLicenseType.Name;
					win.cboComplianceType.Items.Add( cbi );
				}
			}

			// New licenses default to NewProduct, matched through the same indent prefix the items
			// were given.
			LicenseLocalizedType localizedLicenseTypeNewProduct = this.FindLocalizedLicenseTypeByLicenseType( LicenseType.NewProduct, localizedLicenseTypeList );
			string newProductStringToMatch = INDENTER + localizedLicenseTypeNewProduct.Name;

			this.SetComboBoxSelectionByName( win.cboComplianceType, newProductStringToMatch );

			win.lblUnitPrice.Visibility = Visibility.Visible;
			win.lblTotalPrice.Visibility = Visibility.Hidden;

			win.SetProductGroupEnabling();
			if ( win.cboManufacturer.Items.Count > 0)
				PopulateProductAssociationComboBoxes( win );
			// Subscribed after the manufacturer default is set, so that selection does not fire
			// it; PreLoadLicense's later manufacturer selection does fire it and refills the
			// association lists before their IDs are selected.
			this.ThisView.cboManufacturer.SelectionChanged += manufacturer_change;
			win.IsPrePopulated = true;
		}


		/// <summary>
		/// Linear search returning the first entry with the given type, or null when none matches.
		/// </summary>
		private LicenseLocalizedType FindLocalizedLicenseTypeByLicenseType( LicenseType inLicenseType, List<LicenseLocalizedType> inLicenseLocalizedTypeList)
		{
			LicenseLocalizedType findMe = null;
			foreach( LicenseLocalizedType localizedLicenseType in inLicenseLocalizedTypeList)
			{
				if ( localizedLicenseType.LicenseType == inLicenseType)
				{
					findMe = localizedLicenseType;
					break;
				}
			}
			return findMe;
		}

		private void SetConsumptionList( license_details win)
		{
			win.cboConsumptionMode.ItemsSource = null;
			win.cboConsumptionMode.Items.Clear();
			win.cboConsumptionMode.ItemsSource = _consumptionModeStrings;
		}

		/// <summary>
		/// Must follow PrePopulateFormControls, because it only selects among items that method
		/// added; a value with no matching item leaves that box's default selection.
		/// </summary>
		private void PreLoadLicense(license_details win, ILicense license)
		{
			win.IsPrePopulated = false;
			ALicense realLicense = (ALicense) license;

			win.txtName.Text = realLicense.Name;
			win.ID = realLicense.ID;

			this.SetComboBoxSelectionByName( win.cboVendor, realLicense.Vendor);

			//This needs to be disabled if we are loading a license
			win.cboManufacturer.IsEditable = false;
            // Selecting the manufacturer raises manufacturer_change, which rebuilds the
            // association lists; the ID lookups below depend on that happening first.
            this.SetComboBoxSelectionByName( win.cboManufacturer, realLicense.PrimaryProductAssociationSlice.Manufacturer.Name);

			foreach ( object item in win.cboComputerGroup.Items)
			{
				// The type check skips the "New Group" ComboBoxItem at index 0 and compares only
				// ComputerGroup entries against the license's owner ID.
				if ( item.GetType().IsAssignableFrom( typeof(ComputerGroup)))
				{
					ComputerGroup slice = item as ComputerGroup;
					if ( slice.ID == realLicense.OwnerID)
					{
						win.cboComputerGroup.SelectedItem = slice;
						break;
					}
				}
			}
			win.txtLocation.Text = realLicense.Location;
			win.txtQuantity.Text = realLicense.TotalQuantityPurchased.ToString();
			this.SetComboBoxSelectionById( win.cboPrimaryAssociation, realLicense.PrimaryProductAssociationSlice.ID);
			this.SetComboBoxSelectionById( win.cboSecondaryAssociation, realLicense.SecondaryProductAssociationSlice.ID);
			// Price is stored in hundredths; casting to decimal before dividing keeps the
			// fraction, so 1999 shows as 19.99 instead of 19 from integer division.
			win.txtPrice.Text = ((Decimal)realLicense.Price/100).ToString();
			win.txtLicenseKey.Text = realLicense.LicenseKey;
			win.txtSerialNumber.Text = realLicense.SerialNumber;
			win.txtPurchaseDate.Text = realLicense.PurchaseDate.ToString();
			win.txtExpirationDate.Text = realLicense.ExpirationDate.ToString();
			win.txtVendorInvoiceNumber.Text = realLicense.VendorInvoiceNumber;
			win.txtPurchaseOrderNumber.Text = realLicense.PurchaseOrderNumber;

			win.cboConsumptionMode.ItemsSource = null;
			win.cboConsumptionMode.Items.Clear();
			win.cboConsumptionMode.ItemsSource = _consumptionModeStrings;

		    // Any license that is not a SingleLicense is treated as a SuiteLicense, and each kind
		    // maps its mode to text through its own controller method.
		    if (realLicense is SingleLicense)
		    {
		        SetComboBoxSelectionByName( win.cboConsumptionMode, SLMController.GetConsumptionModeStringFromEnum( ((SingleLicense) realLicense).SingleConsumptionMode));
		    }
		    else
		    {
		        SetComboBoxSelectionByName( win.cboConsumptionMode, SLMController.GetSuiteConsumptionModeStringFromEnum(((SuiteLicense) realLicense).SuiteConsumptionMode));
		    }


            // Compliance items carry the INDENTER prefix, so the type name gets the same prefix
            // before matching.
            string enumToMatch = INDENTER + SLMController.GetLicenseTypeStringFromEnum( realLicense.LicenseType);

			SetComboBoxSelectionByName( win.cboComplianceType, enumToMatch);

			win.txtSupportingDocsLocation.Text = realLicense.SupportingDocsLocation;
			win.txtNotes.Text = realLicense.Note;

			// Only a positive group ID counts as a product-group license; otherwise the
			// single-product option is checked.
			if (realLicense.AssociatedProductGroup != null && realLicense.AssociatedProductGroup.ID > 0)
			{
				foreach ( var slice in win.cboProductGroup.Items)
				{
					if ( slice is ProductGroup)
					{
						ProductGroup group = (ProductGroup)slice;
						if ( group.ID == realLicense.AssociatedProductGroup.ID)
							win.cboProductGroup.SelectedItem = slice;
					}
					
				}

				win.radioProductGroup.IsChecked = true;
			}
			else
			{
				win.radioOneProduct.IsChecked = true;
			}

			win.SetProductGroupEnabling();
			win.IsPrePopulated = true;
		}

		// Allow the comboBox selection to be set by name with or
		// without the added white space
		private void SetComboBoxSelectionByName( ComboBox inComboBox, string inName)
		{
			// ComboBoxItem entries match when inName contains their content, so the indented and
			// bare forms both work and the first hit in list order wins; other items such as
			// strings or slices must equal inName exactly; with no match the selection is
			// unchanged.
			string listItemText = string.Empty;
			foreach( var item in inComboBox.Items)
			{
				Type itemType = item.GetType();
				if ( typeof(ComboBoxItem).IsAssignableFrom( itemType))
				{
					listItemText = item.ToString();
					// get the System.Windows.Controls.ComboBoxItem string off the beginning
					listItemText = listItemText.Remove( 0, COMBOBOX_IDENTIFIER_STRING.Length);
					if ( inName.Contains( listItemText))
					{
						inComboBox.SelectedItem = item;
						return;
					}
				}
				else
				{
					listItemText = item.ToString();
					if ( listItemText == inName)
					{
						inComboBox.SelectedItem = item;
						return;
					}
				}
			}
		}

		private void SetComboBoxSelectionById( ComboBox inComboBox, int inId)
		{
			// Every item is cast to ProductSlice, so this is only for the association boxes; the
			// first item with the ID is selected, otherwise the selection is unchanged.
			foreach ( ProductSlice ps in inComboBox.Items)
			{
				if ( ps.ID == inId)
				{
					inComboBox.SelectedItem = ps;
					return;
				}
			}
		}

		/// <summary>
		/// Always builds a SingleLicense, whatever kind of license was loaded, taking the ID from
		/// the window and trimming every text field.
		/// </summary>
		private ILicense scrapeForm(license_details win)
		{
            DateTime? purchaseDate = win.txtPurchaseDate.SelectedDate;
            DateTime? expirationDate = win.txtExpirationDate.SelectedDate;

			ComputerGroup scrapedComputerGroup = null;
			if ( win.cboComputerGroup.SelectedItem != null)
			{
				// The type test rejects the "New Group" command item; in that case _ownerID and
				// _ownerName keep their earlier values.
				scrapedComputerGroup = win.cboComputerGroup.SelectedItem.GetType() == typeof(ComputerGroup) 
					? (ComputerGroup)win.cboComputerGroup.SelectionBoxItem : null;
			}

			if ( scrapedComputerGroup != null)
			{
				this._ownerID = scrapedComputerGroup.ID;
				this._ownerName = scrapedComputerGroup.Name;
			}

			ProductSlice scrapedPrimaryProductAssociation = null;
			if ( win.cboPrimaryAssociation.SelectedItem != null)
			{
				scrapedPrimaryProductAssociation = win.cboPrimaryAssociation.SelectedItem.GetType() == typeof(ProductSlice) 
					? (ProductSlice)win.cboPrimaryAssociation.SelectedItem : null;
			}

			ProductSlice scrapedSecondaryProductAssociation = null;
			if ( win.cboSecondaryAssociation.SelectedItem != null)
			{
				scrapedSecondaryProductAssociation = win.cboSecondaryAssociation.SelectedItem.GetType() == typeof(ProductSlice)
					? (ProductSlice)win.cboSecondaryAssociation.SelectedItem : null;
			}


			LicenseType scrapedLicenseType = GetLicenseType( win );

			// A blank field, or text that UInt32.Parse rejects such as "12a" or "-5", leaves the
			// quantity at 0.
			uint quantity = 0;
			try
			{
				if (!string.IsNullOrEmpty(win.txtQuantity.Text.Trim()))
                    quantity = UInt32.Parse(win.txtQuantity.Text);
			}
			catch(Exception )
			{
			}

			ProductGroup group = null;
			// The product group is taken only when the group option is checked, and is read from
			// the box's SelectedValue.
			if ( win.radioProductGroup.IsChecked == true)	
				group = win.cboProductGroup.SelectedValue as ProductGroup;

			SingleLicenseConsumptionMode cm = GetSingleConsumptionMode(win);

			ILicense objectToReturn = new SingleLicense( win.txtName.Text.Trim(), expirationDate, win.ID, win.txtLicenseKey.Text.Trim(),
				win.txtNotes.Text.Trim(), this._ownerID, this._ownerName, win.txtLocation.Text.Trim(), purchaseDate,
				win.txtPurchaseOrderNumber.Text.Trim(), 0, null, quantity, scrapedLicenseType, cm, scrapedPrimaryProductAssociation,
				scrapedSecondaryProductAssociation, group, win.txtSerialNumber.Text.Trim(), win.txtSupportingDocsLocation.Text.Trim(),
				win.txtVendorInvoiceNumber.Text.Trim(), win.cboVendor.Text.Trim() );

			try
			{
				// Parsed with the current culture and scaled by 100; "19.99" becomes 1999, and
				// Convert.ToInt32 rounds halves to even, so "0.125" gives 12; unparsable text
				// stores 0.
				if (!string.IsNullOrEmpty(win.txtPrice.Text.Trim()))
				// Need to store prices as integers in the SLM database
				((ALicense) objectToReturn).Price = Convert.ToInt32(Convert.ToDecimal(win.txtPrice.Text)*100);
			}
			catch
			{
				((ALicense) objectToReturn).Price = 0;
			}

			return objectToReturn;
		}

		/// <summary>
		/// Matches resource names as substrings of the selected item's text, which includes the
		/// type prefix and indent; checks run in this fixed order, the first hit wins, and no hit
		/// gives Unknown.
		/// </summary>
		private static LicenseType GetLicenseType(license_details win)
		{
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.CompetitiveUpgrade))
				return LicenseType.CompetitiveUpgrade;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.EnterpriseAgreement))
				return LicenseType.EnterpriseAgreement;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.Floating))
				return LicenseType.Floating;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.Freeware))
				return LicenseType.Freeware;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.NewProduct))
				return LicenseType.NewProduct;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.OEM))
				return LicenseType.OEM;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.ProductUpgrade))
				return LicenseType.ProductUpgrade;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.PublicDomain))
				return LicenseType.PublicDomain;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.Shareware))
				return LicenseType.Shareware;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.Site))
				return LicenseType.Site;
			if (win.cboComplianceType.SelectedItem.ToString().Contains(Resources.Volume))
				return LicenseType.Volume;

			return LicenseType.Unknown;
		}

		/// <summary>
		/// Only the exact "one per computer" text is distinct; any other selection maps to the
		/// custom-product-group mode.
		/// </summary>
		private static SingleLicenseConsumptionMode GetSingleConsumptionMode(license_details win)
		{
			if (win.cboConsumptionMode.SelectionBoxItem.ToString().Equals(Resources.OnePerComputer))
				return SingleLicenseConsumptionMode.ConsumeUnitsPerComputer;

			return SingleLicenseConsumptionMode.ConsumeUnitsPerApplyCustomProductGroup;
		}

		/// <summary>
		/// Compares the displayed text exactly against three resources in order and returns
		/// ConsumeOneUnitOnly when none matches.
		/// </summary>
		private static SuiteLicenseConsumptionMode GetSuiteConsumptionMode(license_details win)
		{
			if (win.cboConsumptionMode.SelectionBoxItem.ToString().Equals(Resources.OnePerComputer))
				return SuiteLicenseConsumptionMode.ConsumeUnitsPerComputer;

			if (win.cboConsumptionMode.SelectionBoxItem.ToString().Equals(Resources.OnePerApplication))
				return SuiteLicenseConsumptionMode.ConsumeUnitsPerApplication;

			if (win.cboConsumptionMode.SelectionBoxItem.ToString().Equals(Resources.OnePerSuite))
				return SuiteLicenseConsumptionMode.ConsumeUnitsPerSuite;

			return SuiteLicenseConsumptionMode.ConsumeOneUnitOnly;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Acts only when the command item at index 0 is chosen; a created group is appended and
		/// the list rebuilt with it selected, while a cancelled request falls back to "All" at
		/// index 1.
		/// </summary>
		public void WantsNewComputerGroup(license_details win)
		{
			if ( win.cboComputerGroup.SelectedIndex == 0)
			{
				ComputerGroup newCG = SLMController.ComputerGroupAddRequested();
				if ( newCG != null)
				{
					List<ComputerGroup> list = new List<ComputerGroup>(_cgSlices);
					list.Add(newCG);
					this._cgSlices = list.ToArray();
					PopulateComputerGroup(win, newCG);
				}
				else
				{
					win.cboComputerGroup.SelectedIndex = 1;
				}
			}
		}
		#endregion

		public void WantsNewGroup(license_details win)
		{
			// Index 1 is the command item; a created group is appended and selected, and a
			// cancelled request returns to the blank entry at index 0.
			if (1 == win.cboProductGroup.SelectedIndex)
			{
				ProductGroup newPG = SLMController.ProductGroupAddRequested();
				if ( newPG != null)
				{
					List<ProductGroup> list = new List<ProductGroup>(_productGroups);
					list.Add(newPG);
					this._productGroups = list.ToArray();
					PopulateProductGroup(win, newPG);
				}
				else
				{
					win.cboProductGroup.SelectedIndex = 0;
				}
			}
		}

		#region ILicenseDetailsViewDelegate Members

		/// <summary>
		/// Order matters: build the window, fill the lists, load the license, then show it; ok is
		/// true on accept and replaces license with the form's values, and any other result sets it
		/// to null.
		/// </summary>
		public bool EditLicense(ref ILicense license)
        {
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			ThisView = new license_details(this);

			PrePopulateFormControls(ThisView, Resources.EditLicense, "Single");
            PreLoadLicense(ThisView, license);
            ThisView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
          
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            WindowInteropHelper helper = new WindowInteropHelper(ThisView);
            // Making the console's WinForms handle the owner keeps this WPF dialog in front of and
            // modal to the host form.
            helper.Owner = this.UIContainer.Handle;

            var ok = ThisView.ShowDialog();
            if (ok == true)
            {
			    license = scrapeForm(ThisView);
				_shouldRecalculate = ThisView.checkBoxRecalculate.IsChecked == true;
		    }
            else
            {
			    license = null;
            }
		    return (bool) ok;
	    }

		/// <summary>
		/// Same flow as EditLicense, except that a non-null license is only a template for
		/// prefilling the form.
		/// </summary>
		public bool AddLicense(ref ILicense license)
        {
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			ThisView = new license_details(this);

			PrePopulateFormControls(ThisView, Resources.AddLicense, "Single");
			if (license != null)
			{
				PreLoadLicense(ThisView, license);
			}
			ThisView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

            WindowInteropHelper helper = new WindowInteropHelper(ThisView);
            helper.Owner = this.UIContainer.Handle;

            var ok = ThisView.ShowDialog();
            if (ok == true)
            {
			    license = scrapeForm(ThisView);
				_shouldRecalculate = ThisView.checkBoxRecalculate.IsChecked == true;
		    }
            else
            {
			    license = null;
            }
		    return (bool)ok;
	    }

	    /// <summary>
	    /// Reflects the recalculate box from the last dialog closed with OK.
	    /// </summary>
	    public bool ShouldRecalculate()
	    {
		    return _shouldRecalculate;
	    }

	    /// <summary>
	    /// Ignored while the form is being filled; the chosen item's text is trimmed of its indent
	    /// and looked up by name; calculable types show the unit-price label, other types show the
	    /// total-price label; header items match no type, so nothing changes.
	    /// </summary>
	    public void ComplianceType_SelectionChanged( license_details inLicenseDetails)
		{
			if ( !inLicenseDetails.IsPrePopulated)
				return;

			List<LicenseLocalizedType> localizedLicenseTypeList = SLMController.GetLocalizedLicenseTypes( );

			ComboBoxItem cb = inLicenseDetails.cboComplianceType.SelectedItem as ComboBoxItem;
			string selectedName = cb.Content.ToString().Trim();

			if (selectedName == "")
				return;

			foreach ( LicenseLocalizedType localizedLicenseType in localizedLicenseTypeList)
			{
				if ( localizedLicenseType.Name == selectedName)
				{
					if (localizedLicenseType.ComplianceCalculable)
					{
						inLicenseDetails.lblUnitPrice.Visibility = Visibility.Visible;
						inLicenseDetails.lblTotalPrice.Visibility = Visibility.Hidden;
						_isComplianceCalculable = true;
						break;
					}
					inLicenseDetails.lblUnitPrice.Visibility = Visibility.Hidden;
					inLicenseDetails.lblTotalPrice.Visibility = Visibility.Visible;
					_isComplianceCalculable = false;
					break;
				}
			}
        }

		#endregion

		#region Event Handlers

		/// <summary>
		/// Rebuilds both association lists from ThisView's newly selected manufacturer.
		/// </summary>
		private void manufacturer_change( object sender, RoutedEventArgs args)
		{
			PopulateProductAssociationComboBoxes( this.ThisView );
		}
		#endregion
	}
}
