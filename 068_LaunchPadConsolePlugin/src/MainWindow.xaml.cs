/*
 * The plug-in's window: a browser that App.OpenCatalogManager points at the catalogue manager page.
 */
using System.Windows;

namespace LaunchPad.Console.Plugin
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
