/*
 * Code-behind for a child window with a catalog combo box and name and description boxes. OK sets
 * DialogResult to true and Cancel sets it to false, which closes the window and reports the choice
 * to the caller.
 */
using System.Windows;
using System.Windows.Controls;
using LaunchPad.WebConsole.Resources;

namespace LaunchPad.WebConsole
{
    public partial class DuplicateCatalogPopup : ChildWindow
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DuplicateCatalogPopup()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
  }
}
