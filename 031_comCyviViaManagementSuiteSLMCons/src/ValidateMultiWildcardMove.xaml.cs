/*
 * Shows a borderless confirmation window listing products matched by wildcard versions and reports
 * the user's answer through DialogResult. The constructor binds the Close and Save commands, which
 * the Cancel and OK buttons raise. A caller using ShowDialog gets true only after OK; Cancel or
 * any other close leaves DialogResult unset, so ShowDialog returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.CyviVia.ManagementSuite.SLM.Console.Slices;
using com.CyviVia.ManagementSuite.SLM.Console.View.DataBinding;
namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Displays the multiple products included in the versions with wild cards.
    /// </summary>
    public partial class ValidateMultiWildcardMove : Window
    {
        /// <summary>
        /// Default constructor does the init and binds close/save.
        /// </summary>
        public ValidateMultiWildcardMove()
        {
            InitializeComponent();

            // Closing without setting DialogResult is what makes ShowDialog report false for
            // Cancel.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { this.Close(); }));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, delegate(object sender, ExecutedRoutedEventArgs args) { this.SaveAndClose(); }));
        }

        /// <summary>
        /// Save.
        /// </summary>
        private void SaveAndClose()
        {
            // Setting DialogResult to true before closing is the only path that makes ShowDialog
            // return true.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Drag the window around.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            // The window has no title bar (WindowStyle None), so the border's left-button handler
            // is the only way to move it; DragMove requires the left button to be down.
            DragMove();
        }
   }
}
