/*
 * Drives the license edit dialog: it tracks whether anything changed, enables Save only when the
 * required entries are present, and validates the whole form before closing with a true
 * DialogResult. Edits count as changes only once IsPrePopulated is true, so values filled in
 * before that flag is set never mark the form dirty. Compliance type, product group and computer
 * group changes go to LicenseDetailsViewDelegate, which can change IsComplianceCalculable and with
 * it whether a quantity is required. The radio buttons choose between a product group and a
 * manufacturer with primary and secondary products, and only the rows for the chosen mode are
 * shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyviVia.ManagementSuite.Diagnostics;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
	/// <summary>
	/// license_details.xaml.
	/// </summary>
	public partial class license_details : Window
	{
		public int ID;

		/// <summary>
		/// Gate for dirty tracking: while it is false, text and selection events leave isDirty
		/// alone.
		/// </summary>
		private bool isPrePopulated;
		/// <summary>
		/// Set by the first edit after pre-population and never cleared here. Save stays disabled
		/// while it is false.
		/// </summary>
		private bool isDirty;

		private LicenseDetailsViewDelegate _licenseDetailsViewDelegate;

		public license_details(LicenseDetailsViewDelegate licenseDetailsViewDelegate)
		{
			// Must run first, so the named controls used below and by the event handlers exist.
			this.InitializeComponent();

			CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
			delegate(Object sender, ExecutedRoutedEventArgs args)
			{
				Close();
			}));

			// Save goes through validation, and a form that fails stays open with its alerts
			// shown.
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
			delegate(Object sender, ExecutedRoutedEventArgs args)
			{
				if (saveButton.IsEnabled)
				{
					SaveAndClose();
				}
			}));

			CommandBindings.Add ( new CommandBinding ( ApplicationCommands.Help,
			                                           delegate ( Object sender, ExecutedRoutedEventArgs args )
					                                           {
						                                           Help ();
					                                           } ) );

			this._licenseDetailsViewDelegate = licenseDetailsViewDelegate;
			// isDirty is still false here, so this only disables Save and returns before the
			// delegate is read.
			SetButtonState();

			txtLocation.MaxLength = 255;
			txtLicenseKey.MaxLength = 255;
			txtName.MaxLength = 255;

			txtName.Focus();
		    txtName.ToolTip = Properties.Resources.ValueIsRequired;


		    // The preview event runs before the focused control sees the key, so Escape closes the
		    // window from any field and leaves DialogResult unset.
		    this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(MyPreviewKeyDown);
            //some of these controls should allow other languages to be entered such as unicode characters. However numeric should be
            //allowed to enter only English values.
            InputMethod.SetIsInputMethodEnabled(txtPrice, false);
            InputMethod.SetIsInputMethodEnabled(txtQuantity, false);
		}

		
		private void Help()
		{
			HelpApi.Show( HelpIDs.LicenseProperties ); //Launch help	
		}

        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            Help();
        }
        private void MyPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                Close();
            }
        }

        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

        /// <summary>
        /// First asks the delegate to react to the new compliance type, then refreshes Save and the
        /// quantity style. That order matters because the delegate may change
        /// IsComplianceCalculable, which decides whether quantity is required.
        /// </summary>
        public void ComplianceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isPrePopulated)
            {
                isDirty = true;
            }
            if (this._licenseDetailsViewDelegate != null)
            {
                this._licenseDetailsViewDelegate.ComplianceType_SelectionChanged(this);
                SetButtonState();
                if(_licenseDetailsViewDelegate.IsComplianceCalculable)
                {
                    // TryFindResource returns null when the style is not found, which leaves the
                    // quantity box unstyled.
                    txtQuantity.Style = txtQuantity.TryFindResource("requiredFieldValidationStyle") as System.Windows.Style;
                }
                else
                {
                    txtQuantity.Style = null;
                }
            }

        }
        private void SaveAndClose()
        {
            // Invalid input leaves the dialog open with DialogResult unset.
            if (!Valid())
            {
                return;
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns the selected ProductSlice, or a new ProductSlice when the box or its selection
        /// is null, so Valid can read ID without its own null checks.
        /// </summary>
        private ProductSlice SliceFromSelection(ComboBox box)
        {
            var slice = new ProductSlice();
            if (box != null && box.SelectedValue != null)
            {
                slice = box.SelectedValue as ProductSlice;
            }
            return slice;
        }

        /// <summary>
        /// Runs every check instead of stopping at the first one, shows an alert for each failed
        /// rule, and returns whether all of them passed.
        /// </summary>
        private bool Valid()
        {
            var valid = true;

            var quantity = txtQuantity.Text.Trim();
            // An empty quantity passes here, because SetButtonState already keeps Save disabled
            // when quantity is empty and compliance is calculable. For example, "abc" always
            // fails, while "0" or "-3" fails only when compliance is calculable.
            if (!string.IsNullOrEmpty(quantity))
            {
                int quantityAsInt;
                if (!Int32.TryParse(quantity, out quantityAsInt))
                {
                    Message_Alert.Show(Properties.Resources.LicenseQuantityInvalid);
                    valid = false;
                }
                else if (quantityAsInt <= 0)
                {
                    if (_licenseDetailsViewDelegate.IsComplianceCalculable)
                    {
                        Message_Alert.Show(Properties.Resources.LicenseQuantityInvalid);
                        valid = false;
                    }
                }
            }

            if (radioProductGroup.IsChecked == true)
            {
                // Indices 0 and 1 are not accepted as a chosen group, so the selection must be at
                // index 2 or later.
                if (cboProductGroup.SelectedIndex <= 1)
                {
                    valid = false;
                    Message_Alert.Show(_licenseDetailsViewDelegate.SLMController.ProductWidgetViewDelegate.getString("SLM.AlertNoProductGroup"));

                }
            }
            else
            {
                // A primary and a secondary with the same positive ID are rejected, and so is a
                // secondary without a primary. For example, primary 5 with secondary 5 fails,
                // primary 0 with secondary 7 fails, and primary 5 with secondary 0 passes.
                if (SliceFromSelection ( cboPrimaryAssociation ).ID == SliceFromSelection ( cboSecondaryAssociation ).ID &&
                    SliceFromSelection ( cboPrimaryAssociation ).ID > 0)
                {
                    valid = false;
                }

                if ( SliceFromSelection ( cboPrimaryAssociation ).ID <= 0 && SliceFromSelection ( cboSecondaryAssociation ).ID > 0 )
                {
                    valid = false;
                }

                if (!valid)
                {
                    Message_Alert.Show(Properties.Resources.PrimaryMatchesSecondary);
                    cboPrimaryAssociation.Focus();
                }
            }

            // Both dates are nullable, and the lifted > comparison is false when either is
            // missing. So only two set dates with the purchase after the expiration fail.
            var puchaseDate = this.txtPurchaseDate.SelectedDate;
            var expirationDate = this.txtExpirationDate.SelectedDate;
            if (puchaseDate > expirationDate)
            {
                Message_Alert.Show(Properties.Resources.ExpirationBeforePurchaseInformationMessage);
                valid = false;
            }

            return valid;
        }
        /// <summary>
        /// Name and quantity changes refresh Save on every edit, not only the first one, because
        /// whether they are blank is part of the enabling rules.
        /// </summary>
        private void NameChanged(Object sender, TextChangedEventArgs e)
        {
            if (isPrePopulated)
            {
                isDirty = true;
            }
            SetButtonState();
        }

        private void QuantityChanged(Object sender, TextChangedEventArgs e)
        {
            if (isPrePopulated)
            {
                isDirty = true;
            }
            SetButtonState();
        }
        private void ItemSelectionChanged(Object sender, SelectionChangedEventArgs e)
        {
            this.SetDirtyFlag();
        }
        private void ItemTextChanged(Object sender, TextChangedEventArgs e)
        {
            this.SetDirtyFlag();
        }

        /// <summary>
        /// Button state is refreshed only on the first change. The remaining fields play no part in
        /// the enabling rules, so later edits cannot change the result.
        /// </summary>
        private void SetDirtyFlag()
        {
            if (isPrePopulated && !isDirty)
            {
                isDirty = true;
                SetButtonState();
            }
        }

        /// <summary>
        /// Save requires, in order: a change since pre-population, a non-blank name, and a
        /// non-blank quantity when compliance is calculable. For example, a dirty form with name
        /// "Office", an empty quantity and calculable compliance leaves Save disabled.
        /// </summary>
        private void SetButtonState()
        {
            if (!isDirty)
            {
                saveButton.IsEnabled = false;
                return;
            }
            if (txtName.Text.Trim().Length == 0)
            {
                saveButton.IsEnabled = false;
                return;
            }
            if(_licenseDetailsViewDelegate.IsComplianceCalculable && txtQuantity.Text.Trim().Length == 0)
            {
                saveButton.IsEnabled = false;
                return;
            }
            saveButton.IsEnabled = true;
        }

        private void cboManufacturer_DropDownOpened(object sender, EventArgs e)
        {
            // OverrideCursor applies to the whole application. The three handlers below set it
            // back to the arrow when items are brought into view, the list closes or the pointer
            // moves.
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void cboManufacturer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow; 
        }

        private void cboManufacturer_DropDownClosed(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow; 
        }

        private void cboManufacturer_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }


        /// <summary>
        /// The delegate reacts to the chosen group before the form is marked changed. Selections
        /// made while IsPrePopulated is false still reach the delegate but do not mark the form
        /// dirty.
        /// </summary>
        private void cboProductGroup_SelectionChanged(object sender, RoutedEventArgs args)
        {
            if (this._licenseDetailsViewDelegate != null)
            {
                _licenseDetailsViewDelegate.WantsNewGroup(this);
                SetDirtyFlag();
            }

        }

        private void cboComputerGroup_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (this._licenseDetailsViewDelegate != null)
            {
                _licenseDetailsViewDelegate.WantsNewComputerGroup(this);
                SetDirtyFlag();
            }
        }

        private void cboVendor_GotFocus(object sender, RoutedEventArgs e)
        {
            base.OnGotFocus ( e );
            //limit vendor name's char length
            System.Windows.Automation.Peers.ComboBoxAutomationPeer lobjPeer = new System.Windows.Automation.Peers.ComboBoxAutomationPeer(cboVendor);
            System.Collections.Generic.List<System.Windows.Automation.Peers.AutomationPeer> llobjPeers = lobjPeer.GetChildren();
            if (llobjPeers != null)
            {
               if ((llobjPeers.Count >= 1) && (llobjPeers[0] is System.Windows.Automation.Peers.TextBoxAutomationPeer))
               {

                  ( ( TextBox ) ( ( System.Windows.Automation.Peers.TextBoxAutomationPeer ) ( llobjPeers[0] ) ).Owner ).MaxLength = 200;
               }
            }




        }

        /// <summary>
        /// Shows the product group row when radioProductGroup is checked, and otherwise the
        /// manufacturer, primary and secondary rows. Collapsed rows take no space, and
        /// SizeToContent resizes the window to fit what is visible.
        /// </summary>
        public void SetProductGroupEnabling()
        { 
            if (radioProductGroup.IsChecked == true)
            {
                gridProductGroup.Visibility = Visibility.Visible;
                gridManufacturer.Visibility = Visibility.Collapsed;
                gridPrimary.Visibility = Visibility.Collapsed;
                gridSecondary.Visibility = Visibility.Collapsed;
            }
            else
            {
                gridProductGroup.Visibility = Visibility.Collapsed;
                gridManufacturer.Visibility = Visibility.Visible;
                gridPrimary.Visibility = Visibility.Visible;
                gridSecondary.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Both radio buttons run this handler, so switching association type counts as a change
        /// and lays out the rows again.
        /// </summary>
        private void ProductGroupClicked(object sender, RoutedEventArgs e)
        {
            SetDirtyFlag();
            SetProductGroupEnabling();
        }

        /// <summary>
        /// Setting this does not itself mark the form dirty or refresh Save. It only changes how
        /// later edits are counted.
        /// </summary>
        public bool IsPrePopulated
        {
            get
            {
                return isPrePopulated;
            }
            set
            {
                isPrePopulated = value;
            }
        }
    }
}
