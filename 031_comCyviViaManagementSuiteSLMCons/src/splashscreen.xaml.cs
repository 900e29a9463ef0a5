/*
 * Borderless start-up window that shows a welcome title and a loading message. Render builds and
 * shows it without blocking, then hands it back, so the caller keeps running and closes it once
 * loading is done.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class SplashScreen
    {
        public SplashScreen()
        {
            this.InitializeComponent();

            // Routes the Close command, which the XAML close button raises, to closing the window.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate { Close(); }));
            this.PreviewKeyDown += new KeyEventHandler(My_PreviewKeyDown);
        }


        /// <summary>
        /// Escape closes the window even when Render has hidden the close button.
        /// </summary>
        private void My_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
        
        
        /// <summary>
        /// Wired to the border's left mouse press in XAML, so the window can be dragged without a
        /// title bar.
        /// </summary>
        public void DragWindow(object sender, MouseButtonEventArgs args)
        {
            this.DragMove();
        }      
        

        /// <summary>
        /// Shows the text in a modal Message_Alert dialog rather than in a splash screen, and
        /// blocks until that dialog is dismissed.
        /// </summary>
        public static void Show(String message)
        {
            Message_Alert ma = new Message_Alert();
            ma.Message = message;
            ma.ShowDialog();
        }

        public String Message
        {
            get
            {
                return (String)this.txtMessage.Text;
            }
            set
            {
                this.txtMessage.Text = value;
            }
        }


        public static SplashScreen Render()
        {
            SplashScreen ss = new SplashScreen();
            ss.Title = Properties.Resources.WelcomeToSLM;
            ss.SplashScreenLabel.Content = Properties.Resources.WelcomeToSLM;
            ss.Message = Properties.Resources.SLMIsLoading;
            ss.CloseButton.Visibility = Visibility.Hidden;
          
            ss.Show();
            return ss;
        }
    }
}
