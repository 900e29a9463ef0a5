/*
 * The licence-group dialog: a name and the licences of the group, moved in from the list of all
 * licences. LicenseGroupDetailViewDelegate fills it and reads txLicenseGroupName and lstLicenseView
 * after OK.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Add_License_Group : Window
    {
        public SLM_form parentForm { get; set; }
        public int ID { get; set; }

        public Add_License_Group()
        {
            InitializeComponent();
            saveButton.IsEnabled = false;
        }

        /// <summary>Offers the licences not yet in the group.</summary>
        public void SetVendorData(LicenseSlice[] licenses)
        {
            lstAvailableLicenses.Items.Clear();
            foreach (LicenseSlice license in licenses)
            {
                if (!lstLicenseView.Items.Contains(license))
                    lstAvailableLicenses.Items.Add(license);
            }
        }

        private static void Move(ListView from, ListView to)
        {
            foreach (object item in new List<object>(System.Linq.Enumerable.Cast<object>(from.SelectedItems)))
            {
                from.Items.Remove(item);
                to.Items.Add(item);
            }
        }

        private void AddLicenses_Click(object sender, RoutedEventArgs e)
        {
            Move(lstAvailableLicenses, lstLicenseView);
        }

        private void RemoveLicenses_Click(object sender, RoutedEventArgs e)
        {
            Move(lstLicenseView, lstAvailableLicenses);
        }

        private void InputChanged(object sender, TextChangedEventArgs e)
        {
            saveButton.IsEnabled = txLicenseGroupName.Text.Trim().Length > 0;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }
    }
}
