/*
 * Shows a modal window where the user moves a product between the Monitored and Ignored states
 * using two radio buttons. The caller first calls SetCurrentStatus to reflect the existing state,
 * then shows the dialog. If ShowDialog returns true, the caller reads the choice back with
 * GetNewStatus. Discovered has no radio button of its own: it is shown and reported as neither
 * button checked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Modal window to allow changing a product's state
    /// </summary>
    public partial class ChangeProductState : Window
    {
        ProductSlice theSlice = new ProductSlice();

        /// <summary>
        /// Default constructor to bind the close/save operations.
        /// </summary>
        public ChangeProductState()
        {
            InitializeComponent();
            // Closing without setting DialogResult makes ShowDialog return false, so the caller
            // can ignore the radio state.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { this.Close(); }));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, delegate(object sender, ExecutedRoutedEventArgs args) { this.SaveAndClose(); }));
        }



        /// <summary>
        /// Gets the radio buttons selected state.
        /// </summary>
        /// <returns>The User set state</returns>
        public ProductStatusEnum GetNewStatus()
        {
            // IsChecked is a nullable bool, so comparing with true treats null the same as
            // unchecked.
            if (true == optStatusMonitored.IsChecked)
            {
                return ProductStatusEnum.Monitored;
            }
            else if (true == optStatusIgnored.IsChecked)
            {
                return ProductStatusEnum.Ignored;
            }
            else
            {
                // Both radio buttons sit in the same StackPanel, so WPF groups them and at most
                // one is checked. Neither being checked means the dialog opened as Discovered and
                // the user picked nothing.
                return ProductStatusEnum.Discovered;
            }
        }

        /// <summary>
        /// Set the current state of the button radio set.
        /// Discoved maps to neither being selected.
        /// </summary>
        /// <param name="currentStatus"></param>
        public void SetCurrentStatus(ProductStatusEnum currentStatus)
        {
            // Any value other than Monitored or Ignored maps to the Discovered layout. For
            // example, Monitored checks and disables the Monitored option. If the user then clicks
            // Ignored, grouping unchecks Monitored, and GetNewStatus returns Ignored.
            if (currentStatus == ProductStatusEnum.Monitored)
            {
                SetMonitoredStatus();
            }
            else if (currentStatus == ProductStatusEnum.Ignored)
            {
                SetIgnoredStatus();
            }
            else
            {
                SetDiscoveredStatus();
            }
        }

        /// <summary>
        /// Convienant method to set the Ignored state.
        /// </summary>
        private void SetIgnoredStatus()
        {
            optStatusMonitored.IsChecked = false;
            optStatusIgnored.IsChecked = true;
            // Disabling the already-current option leaves the other option as the only change the
            // user can make.
            optStatusIgnored.IsEnabled = false;
        }

        /// <summary>
        /// Convienant method to set the Monitored state.
        /// </summary>
        private void SetMonitoredStatus()
        { 
            optStatusMonitored.IsChecked = true;
            optStatusIgnored.IsChecked = false;
            optStatusMonitored.IsEnabled = false;
        }

        /// <summary>
        /// Convienant method to set the neither state.
        /// </summary>
        private void SetDiscoveredStatus()
        {
            // Nothing is disabled here, so both states stay selectable from Discovered.
            optStatusMonitored.IsChecked = false;
            optStatusIgnored.IsChecked = false;
        }

        /// <summary>
        /// Drag the Window around.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }

        /// <summary>
        /// Final close
        /// </summary>
        private void SaveAndClose()
        {
            // Save is always enabled, so confirming without a click returns the status the dialog
            // opened with; for a Discovered product it returns Discovered.
            DialogResult = true;
            Close();
        }

        private void optStatusIgnored_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void optStatusMonitored_Checked(object sender, RoutedEventArgs e)
        {

        }

    }
}
