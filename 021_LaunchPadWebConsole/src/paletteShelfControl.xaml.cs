/*
 * Code-behind for the shelf that stacks the library tree above the user search. It only loads its
 * XAML layout.
 */
using System.Json;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;

namespace LaunchPad.WebConsole
{
    public partial class paletteShelfControl
    {
        public paletteShelfControl()
        {
            InitializeComponent();
        }
    }
}
