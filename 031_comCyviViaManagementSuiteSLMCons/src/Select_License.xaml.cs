/*
 * Shows a borderless dialog that lists licenses filtered by vendor, with a combo box whose first
 * entry is the localized all-vendors text. A caller passes in a VendorLicenseData through
 * SetVendorData. That call fills the combo box, selects the first entry and loads its licenses.
 * Later selection changes reload the list only while the window is active. Each load replaces the
 * list's ItemsSource and sorts it by Name, and the Go button sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.Model;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using System.ComponentModel;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Select_License : Window
    {
        /// <summary>
        /// Source of vendor names and license slices. SetVendorData must run before any path that
        /// loads licenses, because those paths read this field directly.
        /// </summary>
        private VendorLicenseData VendorData;

        /**
        * Constructor for setting the Select License window ui settings
        */
        public Select_License()
        {
            InitializeComponent();
            // Lets any element bound to ApplicationCommands.Close shut this window.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                delegate(object sender, ExecutedRoutedEventArgs args) { Close(); }));
            ((GridView)lstLicenseView.View).Columns[0].Header = Properties.Resources.License;
            ((GridView)lstLicenseView.View).Columns[1].Header = Properties.Resources.Product;
        }

        /**
        * Method for handling drag movement
        */
        public void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            DragMove();
        }

        /**
        * Method for loading the vendor list
        */
        public void LoadVendorList()
        {
            if (VendorData != null)
            {
                List<string> vendors = VendorData.GetVendorList();
                // An empty vendor list leaves the combo box and the license list as they were.
                if (vendors.Count > 0)
                {
                    LoadVendors(vendors);
                }
            }
        }

        /**
        * Method for loading the vendors into the combobox
        * @param vendorList: list of all the vendors
        */
        private void LoadVendors(List<string> vendorList)
        {
            // Rebuilds the combo box from scratch so repeated loads do not duplicate entries.
            // Index 0 always holds the all-vendors entry, which GetLicenseSliceByVendor maps to
            // ALL_VENDORS.
            cbVendor.Items.Clear();
            lstLicenseView.Items.Clear();
            cbVendor.Items.Add(Properties.Resources.AllVendors);
            foreach (string vendorName in vendorList)
            {
                cbVendor.Items.Add(vendorName);
            }
            // Selecting index 0 may raise VenderSelection_Changed, but that handler reloads only
            // when IsActive. The explicit LoadLicensesForVendor call therefore fills the list even
            // before the window is active.
            cbVendor.SelectedItem = cbVendor.Items[0];
            LoadLicensesForVendor();
        }

        /**
        * Method for setting the VendorData
        * @param vendors: object holding the vendor data
        */
        public void SetVendorData(VendorLicenseData vendors)
        {
            VendorData = vendors;
            LoadVendors(VendorData.GetVendorList());
        }

        /**
        * Notify the controller that a change in selection has happened and we need to load the
        * licenses with the appropriate filter
        */
        private void VenderSelection_Changed(object sender, SelectionChangedEventArgs e)
        {
            // This guard stops selection changes made in code before activation from loading
            // twice. LoadVendors already loads explicitly in that case.
            if (IsActive)
            {
                LoadLicensesForVendor();
            }
        }

        /**
        * Method for loading the license grid with data according to the selected vendor
        */
        private void LoadLicensesForVendor()
        {
            string vendor = cbVendor.SelectedItem.ToString();
            List<LicenseSlice> list = GetLicenseSliceByVendor(vendor);
            LoadVendorLicenseList(list);
        }

        /**
        * Method for loading the licenses into the grid
        * @param list: list of licenses to load in the grid
        */
        private void LoadVendorLicenseList(List<LicenseSlice> list)
        {
            lstLicenseView.ItemsSource = list;
            // Sorts the view by each slice's Name property in ascending order.
            lstLicenseView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", ListSortDirection.Ascending));
        }

        /**
        * Method that returns the licenses of the specified vendor
        * @param vendor: vendor we want to get the license for
        * @returns: list of licenses
        */
        private List<LicenseSlice> GetLicenseSliceByVendor(string vendor)
        {
            List<LicenseSlice> list = new List<LicenseSlice>();

            // Compares by upper-casing both sides, so a selected item equal to the all-vendors
            // resource text in any casing matches. It is sent to the data layer as the fixed key
            // ALL_VENDORS rather than as the display text.
            if (vendor.ToUpper().CompareTo(Properties.Resources.AllVendors.ToUpper()) == 0)
            {
                list = VendorData.GetLicenseSliceListsByVendor("ALL_VENDORS");
            }
            else
            {
                list = VendorData.GetLicenseSliceListsByVendor(vendor);
            }
            return list;
        }

        /**
        * Method that confirms the selected license and closes the window
        * @param sender: sender object
        * @param e: press event
        */
        private void GoButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and makes
            // ShowDialog return true.
            DialogResult = true;
        }
    }
}
