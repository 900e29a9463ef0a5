/*
 * Dialog that asks for a required name. The Save button is enabled only while the trimmed text is
 * non-empty, and this is re-checked on every text change. Save sets DialogResult to true and
 * closes; Close or Cancel closes without setting it, so ShowDialog returns false. After a true
 * result the caller reads the trimmed text through GetName. The window has no title bar, so
 * dragging the border is what moves it.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Input;

using com.CyviVia.ManagementSuite.SLM.Console.View;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

#endregion // Using

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for Select_Name.xaml
    /// </summary>
    public partial class Select_Name : Window
    {
        #region Properties

        public SLM_form parentForm { get; set; }

        #endregion // Properties

        /// <summary>
        /// Constructor
        /// </summary>
        public Select_Name()
        {
            InitializeComponent();

            //Add the commandbindings to this dialog
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) =>
            {
                //Cancel our dialog and close
                this.Close();
            }));

            // handle save button command
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, (sender, args) => this.SaveAndClose(), (sender, args) => args.CanExecute = txtName.Text.Trim().Length > 0));

            // Name
            txtName.ToolTip = Properties.Resources.ValueIsRequired;
            // Runs after InitializeComponent because txtName and saveButton exist only from then
            // on; the box starts empty, so Save starts disabled.
            SetButtonState();
        }

        /// <summary>
        /// Sets DialogResult to true and then closes.
        /// </summary>
        private void SaveAndClose()
        {
            // This true result is what tells the caller to read GetName; the Close binding leaves
            // it unset.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Drags the window.
        /// </summary>
        /// <param name="sender">object that is calling the drag.</param>
        /// <param name="args">MouseButtonEventArgs information.</param>
        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            // DragMove needs the left mouse button held down, which the MouseLeftButtonDown wiring
            // on the border ensures.
            this.DragMove();
        }

        /// <summary>
        /// User input changed event.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event argument.</param>
        private void InputChanged( object sender, System.Windows.Controls.TextChangedEventArgs e )
        {
            // Validate
            SetButtonState();
        }

        /// <summary>
        /// Sets the save/ok button state.
        /// </summary>
        private void SetButtonState()
        {
            // Whitespace counts as empty: "   " trims to length 0 and disables Save, while " a "
            // trims to length 1 and enables it.
            if (txtName.Text.Trim().Length > 0)
            {
                saveButton.IsEnabled = true;
            }
            else
            {
                saveButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        internal string GetName()
        {
            // Uses the same trim as SetButtonState, so the name returned is the exact text that
            // enabled Save.
            return txtName.Text.Trim();
        }

        /// <summary>
        /// Focus is reset on every activation, not only the first, so switching back to the dialog
        /// puts the caret in the name box again.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            // Set focus to name.
            txtName.Focus();
        }
    }
}
