/*
 * Runs the sign-in dialog with user name, password, core and authentication fields. When a field
 * gains focus its text is selected, so typing replaces it. Each activation moves focus to the user
 * name, and OK or Enter ends the dialog with a true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        public Login()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // On a window opened with ShowDialog, this closes it and makes ShowDialog return true;
            // on a window opened with Show it throws.
            DialogResult = true;
        }

        private void CoreName_GotFocus(object sender, RoutedEventArgs e)
        {
            CoreName.SelectAll();
        }

        private void Login1_Activated(object sender, EventArgs e)
        {
            // Activated fires on every activation, so returning to the dialog pulls focus back to
            // the user name even if another field had it.
            UserName.Focus();
        }

 

        private void UserName_GotFocus(object sender, RoutedEventArgs e)
        {
            UserName.SelectAll();			
        }

        private void Password_GotFocus(object sender, RoutedEventArgs e)
        {
            Password.SelectAll();
        }

        private void AuthenticationType_GotFocus(object sender, RoutedEventArgs e)
        {
            AuthenticationType.SelectAll();
        }
    }
}
