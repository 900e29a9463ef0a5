/*
 * Shows a bordered server picture and label laid out by its designer code.
 */
using System.Windows.Forms;

namespace Mobile.WinUI.Dialogs
{
    public partial class ExchangeWipeControl : UserControl
    {
        public ExchangeWipeControl()
        {
            InitializeComponent();
        }
    }
}
