/*
 * Shows the allocations list for one product in a borderless dialog, with help and close buttons.
 * The caller sets ProductId, Provenance and parentForm, which this class stores but never reads.
 * Escape closes the window. F1, the default Help gesture, or the help button opens the product
 * properties help topic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Product_Covering_Details : Window
    {
        public int ProductId { get; set; }
        public Model.ProductProvenanceEnum Provenance { get; set; }
        public SLM_form parentForm { get; set; }

        /**
        * Constructor for setting the Product_Covering_Details window ui settings
        */
        public Product_Covering_Details()
        {
            InitializeComponent();
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { Close(); }));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, delegate(object sender, ExecutedRoutedEventArgs args) { Help(); }));
            PreviewKeyDown += Add_Product_PreviewKeyDown;
            // Binds Alt+C to the Close command, so that chord closes the window like the Close
            // button.
            KeyGesture k = new KeyGesture(Key.C, ModifierKeys.Alt);
            KeyBinding keyBinding = new KeyBinding(ApplicationCommands.Close, k);
            InputBindings.Add(keyBinding);
        }

        /**
        * Method that closes the window on Esc or Alt+C key press
        * @param sender: sender object
        * @param e: press event
        */
        private void Add_Product_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
            if ((e.KeyboardDevice.Modifiers == ModifierKeys.Alt) && e.Key == Key.C)
            {
                e.Handled = true;
                Close();
            }
        }

        /**
        * Method that closes the window
        * @param sender: sender object
        * @param args: press event
        */
        public void CancelButton_Click(object sender, RoutedEventArgs args)
        {
            Close();
        }

        /**
        * Method that handles drag movement
        * @param sender: sender object
        * @param args: mouse button event
        */
        public void DragWindow(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            DragMove();
        }

        /**
        * Method that transfers to the help website
        */
        private void Help()
        {
            // Opens the ProductProperties topic through HelpApi.
            HelpApi.Show(HelpIDs.ProductProperties);
        }

        /**
        * Method that tranfers to the help website
        * @param sender: sender object
        * @param args: click event
        */
        public void HelpButton_Click(object sender, RoutedEventArgs args)
        {
            Help();
        }
    }
}
