/*
 * A modal message with one OK button: the information, warning or success notes of the SLM view.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace com.CyviVia.ManagementSuite.SLM.Console.View
{
    public partial class Message_Alert : Window
    {
        public enum MessageType { Information, Warning, Success }

        public Message_Alert()
        {
            InitializeComponent();
        }

        public static void Show(string message)
        {
            Show(message, MessageType.Warning);
        }

        public static void Show(string message, MessageType messageType)
        {
            Message_Alert alert = new Message_Alert();
            alert.Title = messageType.ToString();
            alert.Message = message;
            alert.ShowDialog();
        }

        public string Message
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }

        public void DragWindow(Object sender, MouseButtonEventArgs args)
        {
            DragMove();
        }
    }
}
