/*
 * Code-behind for a confirmation child window. OK sets DialogResult to true and Cancel sets it to
 * false; either one closes the window and reports the choice.
 */
using System.Windows;
using System.Windows.Controls;

namespace LaunchPad.WebConsole
{
    public partial class PublishCatalogPopup
    {
        public PublishCatalogPopup()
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
