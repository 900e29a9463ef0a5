/*
 * Displays a bordered server picture and label set up by InitializeComponent.
 */
using System.Windows.Forms;

namespace Mobile.WinUI.Dialogs
{
    public partial class BESWipeControl : UserControl
    {
        public BESWipeControl()
        {
            InitializeComponent();
        }
    }
}
