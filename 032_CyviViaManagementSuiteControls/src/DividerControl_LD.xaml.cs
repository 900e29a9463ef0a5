/*
 * Code-behind for a divider user control; it only loads its XAML layout of two nested empty grids.
 */
using System.Windows.Controls;

namespace CyviVia.ManagementSuite.Controls
{
    public partial class DividerControl_LD : UserControl
    {
        public DividerControl_LD()
        {
            InitializeComponent();
        }
    }
}
