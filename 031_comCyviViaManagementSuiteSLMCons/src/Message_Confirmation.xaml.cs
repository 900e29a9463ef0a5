/*
 * Provides a borderless modal message box with a main line, an optional second line and a type
 * icon. The static Show and ShowYesOrNo helpers build the window, fill it in and return the
 * ShowDialog result. Only the first button's Save command sets DialogResult to true. Escape, the
 * second button and any other close return false. MsgType loads the icon, and OptionMessage hides
 * the second line when given an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using com.CyviVia.ManagementSuite.SLM.Console.View.Properties;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    /// <summary>
    /// Dedicated window to make sure user data is correct.
    /// </summary>
    public partial class Message_Confirmation : Window
    {
        public enum MessageType {Information, Warning, Success}
        /// <summary>
        /// The field starts as Warning, but only the MsgType setter loads an icon. The helpers that
        /// never set MsgType therefore show no icon, even though MsgType reads Warning.
        /// </summary>
        private MessageType msgType = MessageType.Warning;

        /// <summary>
        /// Default constructor that binds operations and sets up event handlers.
        /// </summary>
        public Message_Confirmation()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, delegate(object sender, ExecutedRoutedEventArgs args) { this.Close(); }));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, delegate(object sender, ExecutedRoutedEventArgs args) { this.SaveAndClose(); }));
            this.PreviewKeyDown +=new KeyEventHandler(My_PreviewKeyDown);
        }

        /// <summary>
        /// Handle the Escaped key.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void My_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes without setting DialogResult, so ShowDialog returns false, the same as
            // the second button.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Final close out window with save success.
        /// </summary>
        public void SaveAndClose()
        {
            // Setting DialogResult to true is the only way the helpers return true.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Drag this window around.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            // There is no title bar, so the border's left-button handler moves the window.
            DragMove();
        }

        /// <summary>
        /// Simple direct call to get a modal message box.
        /// </summary>
        /// <param name="informationMessage">first text line</param>
        /// <param name="optionMessage">secondary line or empty</param>
        /// <returns></returns>
        public static bool? Show(string informationMessage, string optionMessage)
        {
            Message_Confirmation screen = new Message_Confirmation();
            screen.InformationMessage = informationMessage;
            screen.OptionMessage = optionMessage;
            // The result is true only if the first button was used; otherwise it is false.
            return screen.ShowDialog();
        }

        /// <summary>
        /// Simple direct call to get a modal message box with type.
        /// </summary>
        /// <param name="informationMessage">first text line</param>
        /// <param name="optionMessage">secondary line or empty</param>
        /// <param name="messageType">MessageType used to give user visual cue of message.</param>
        /// <returns></returns>
        public static bool? Show(string informationMessage, string optionMessage, MessageType messageType)
        {
            Message_Confirmation screen = new Message_Confirmation();
            screen.InformationMessage = informationMessage;
            screen.OptionMessage = optionMessage;
            // Assigning through the property rather than the field is what loads the matching
            // icon.
            screen.MsgType = messageType;
            return screen.ShowDialog();
        }

        /// <summary>
        /// Simple direct call to get a modal message box with yes/no --> OK/Delete.
        /// </summary>
        /// <param name="informationMessage">first text line</param>
        /// <param name="optionMessage">secondary line or empty</param>
        /// <returns></returns>
        public static bool? ShowYesOrNo(string informationMessage, string optionMessage)
        {
            Message_Confirmation screen = new Message_Confirmation();
            // Only the button captions change. The commands stay the same, so Yes returns true and
            // No returns false, as OK and Cancel do.
            screen.txtButton1.Text = Properties.Resources.Yes;
            screen.txtButton2.Text = Properties.Resources.No;
            screen.InformationMessage = informationMessage;
            screen.OptionMessage = optionMessage;
            return screen.ShowDialog();
        }

        /// <summary>
        /// Allows user to set an icon type for use case e.g. Warning on delete purchase.
        /// </summary>
        public MessageType MsgType
        {
            get { return msgType; }
            set { msgType = value;
                BitmapImage msgIcon = new BitmapImage();
                // UriSource must be set between BeginInit and EndInit; the image is created when
                // EndInit runs.
                msgIcon.BeginInit();
                // The switch has no default branch, so it relies on the value being one of the
                // three enum members.
                switch (value)
                { 
                    case MessageType.Information:
                        msgIcon.UriSource = new Uri("\\images\\information64.png", UriKind.Relative);
                         break;
                    case MessageType.Warning:
                        msgIcon.UriSource = new Uri("\\images\\alerting64.png", UriKind.Relative);
                         break;
                    case MessageType.Success:
                        msgIcon.UriSource = new Uri("\\images\\Checkbox64.png", UriKind.Relative);
                     break;
                
                }
                msgIcon.EndInit();

                // Each set replaces the icon, so the last type assigned wins.
                MessageIcon.Source = msgIcon;
            }
        }

        /// <summary>
        /// Primary message line.
        /// </summary>
        public string InformationMessage
        {
            get { return txtInformation.Text; }
            set { txtInformation.Text = value; }
        }

        /// <summary>
        /// Secondary message line.
        /// </summary>
        public string OptionMessage
        {
            get { return txtOption.Text; }
            // Only the empty string collapses the line; null does not equal String.Empty and is
            // assigned as text.
            set { if (value != String.Empty)
                {
                     txtOption.Text = value;
                }
                else
                {
                    // Nothing here restores visibility, so a later non-empty value sets the text
                    // but the line stays collapsed.
                    txtOption.Visibility = Visibility.Collapsed;
                }
            }
        }
    }
}
