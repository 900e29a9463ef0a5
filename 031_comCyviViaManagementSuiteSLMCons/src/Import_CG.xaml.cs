/*
 * Bare dialog window whose only behaviour is closing on the Close command and moving when dragged
 * by its border with the left mouse button.
 */
#region using directives

using System;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Import_CG : Window
    {
        public Import_CG()
        {
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (sender, args) => this.Close()));
        }

        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }
    }
}
