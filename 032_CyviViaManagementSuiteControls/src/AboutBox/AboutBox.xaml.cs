/*
 * Hosts an about box whose layout is defined entirely in markup.
 */
using System.Windows;
using System.Windows.Controls;
namespace AboutBox
{
    public partial class AboutBox : UserControl
    {
        public AboutBox()
        {
            InitializeComponent();
        }
    }
}
