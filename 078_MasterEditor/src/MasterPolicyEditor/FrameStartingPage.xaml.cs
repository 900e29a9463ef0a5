/*
 * Fills the start page shown in the editor frame. When the session holds a node context, the
 * constructor shows that node's page description and an icon based on its name in a bordered box,
 * and hides both platform panels. Without a context, OnNavigatedTo shows the Android logo and
 * panel if the Android nav bar item is selected, otherwise the Apple logo and panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ComponentArt.Silverlight.UI.Navigation;
using System.Windows.Media.Effects;
using MasterEditor;
using MasterEditor.TreeViewObjects;

namespace MasterPolicyEditor
{
	public partial class FrameStartingPage : Page
	{
		public FrameStartingPage()
		{
            
			this.InitializeComponent();

                Border BD = (Border)this.FindName("bdrStartFrameBorder");
                TextBlock tb = (TextBlock)this.FindName("txtblkStartFrameTextBlock");
                Image im = (Image)this.FindName("imgStartFrameImage");
                // With a context, the node box replaces the platform panels, so both panels are
                // hidden.
                if (SessionManager.SessionObj.ContainsKey("context"))
                {
                    TreeViewNodeContext context = (TreeViewNodeContext)SessionManager.SessionObj["context"];
                    if ((tb != null) && (BD != null))
                    {
                        tb.Width = 250;
                        tb.Text = context.PageDescriptor;
                        BD.BorderThickness = new Thickness(1.0, 1.0, 1.0, 1.0);
                        if (im != null)
                        {
                            // Drops the first three characters of the node name, so a node named
                            // "abcWifi" loads "Icons/Wifi_orig.png"; a name shorter than three
                            // characters makes Substring throw.
                            string importedPath = "Icons/" + (context.AssociatedNode as TreeViewNode).Name.Substring(3) + "_orig.png";
                            BitmapImage bi = new BitmapImage(new Uri(importedPath, UriKind.Relative));
                            im.Source = bi;
                        }
                    }

                    sp1.Visibility = Visibility.Collapsed;
                    sp2.Visibility = Visibility.Collapsed;
                }
		}

		// When navigated to
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
            Image platformLogo = (Image)FindName("imgPlatformLogo");

            NavBar navBar = (NavBar)((Frame)Parent).FindName("navBar1");

			if (!SessionManager.SessionObj.ContainsKey("context"))
			{
                // Any state other than the Android item being selected shows the Apple logo and
                // panel.
                if (((NavBarItem)((Frame)Parent).FindName("navBarAndroid")).IsSelected)
                {
                    platformLogo.Source = new BitmapImage(new Uri("Icons/Android/android_logo.png", UriKind.Relative));
                    sp1.Visibility = Visibility.Visible;
                    sp2.Visibility = Visibility.Collapsed;
                }
                else
                {
                    platformLogo.Source = new BitmapImage(new Uri("Icons/Apple/apple_logo.png", UriKind.Relative));
                    sp2.Visibility = Visibility.Visible;
                    sp1.Visibility = Visibility.Collapsed;
                }
			}
            else 
            {
                // With a context, the logo is cleared so only the node box from the constructor is
                // shown.
                platformLogo.Source = null;
            }
		}
	}
}
