/*
 * Code-behind for the product group dialog: Save sets DialogResult to true and closes the window,
 * Close just closes it, and a left-button press on the border drags the window. Changes to the
 * manufacturer selection and clicks on the only-monitored checkbox are forwarded to ownerDelegate,
 * which refills the product list. A wait cursor is forced while the manufacturer drop-down is open
 * and set back to the arrow when it closes or the pointer moves.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using com.CyviVia.ManagementSuite.SLM.Console.View.ViewDelegates;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for product_group.xaml
    /// </summary>

    public partial class product_group : Window
    {

        public ProductGroupDetailsViewDelegate ownerDelegate { get; set; }

        public product_group()
        {
            // InitializeComponent creates lstProductView, so it must run before the column headers
            // are set below.
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            //Adds a command binding between the ApplicationCommands.Close command and a routed event handler.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close,
                              (sender, args) => this.Close()));

            //Adds a command binding between the ApplicationCommands.Save command and a routed event handler.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save,
                              (sender, args) => this.SaveAndClose()));

            //Set the column headers
            ((GridView)lstProductView.View).Columns[0].Header = Properties.Resources.Product;
            ((GridView)lstProductView.View).Columns[1].Header = Properties.Resources.Version;
        }


        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

        void SaveAndClose()
        {
            // Setting DialogResult works only on a window opened with ShowDialog; WPF throws
            // otherwise.
            this.DialogResult = true;
            Close();
        }

        public void ManufacturerSelection_Changed(object sender, RoutedEventArgs args)
        {
            // Both forwarding handlers do nothing until the owner assigns ownerDelegate.
            if (ownerDelegate != null)
                ownerDelegate.product_group_ManufacturerListBox_SelectionChanged(sender, args);
        }


        //--------------------------------------------------------
        //
        // Forcing the 'wait' cursor even though the back end calls don't block
        //
        //--------------------------------------------------------

        private void cboManufacturer_DropDownOpened(object sender, EventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application until it is set back, which
            // the three handlers below do.
            Mouse.OverrideCursor = Cursors.Wait;
        }


        private void cboManufacturer_DropDownClosed(object sender, EventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }


        private void cboManufacturer_IsMouseDirectlyOverChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }


        private void cboManufacturer_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        /// <summary>
        /// Only Mointored checkbox is clicked
        /// </summary>
        private void OnlyMonitoredClicked(object sender, RoutedEventArgs e)
        {
            if (ownerDelegate != null)
                ownerDelegate.FillProductList();
        }
    }
}
