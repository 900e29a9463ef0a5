/*
 * Builds and shows a modal message window. Every static ShowDialog overload funnels into the
 * eight-argument one. That overload creates the dialog through the private constructor, fills the
 * title, header, message and exception text, and picks the button captions and the icon. It then
 * stores the default button and attaches the caller's Closed handler before showing the window.
 * After that the instance reacts to its own events: OnOpened may move focus, the two buttons set
 * DialogResult and close, and the details link expands or collapses the exception panel. The
 * fields carry the chosen options from the factory to those handlers, so they must be set before
 * the window is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;

namespace CyviVia.ManagementSuite.Controls
{
    public partial class MessageDialog : RadWindow
    {   
        #region Globals

        /// <summary>
        /// Tracks whether the exception panel is expanded. It starts false to match the panel being
        /// collapsed in XAML, and btnShowDetails_Click flips it on every click.
        /// </summary>
        private bool showDetails = false;

        /// <summary>
        /// These option fields are written by the eight-argument ShowDialog and read later by
        /// SetButtons, SetIcon and OnOpened. Their initial values match the defaults that the short
        /// overloads pass in.
        /// </summary>
        private MessageDialogButton dlgButtons = MessageDialogButton.OK;
        private MessageDialogIcon dlgIcon = MessageDialogIcon.None;
        private MessageDialogDefaultButton dlgDefaultButton = MessageDialogDefaultButton.Button1;

        #endregion

        #region CTOR

        /// <summary>
        /// CTOR secret - hides default constructor.
        /// </summary>
        private MessageDialog()
        {
            // InitializeComponent must run first, because ShowDialog writes to the named elements
            // straight after construction.
            InitializeComponent();
        }
        #endregion

        #region Overloaded ShowDialog

        /// <summary>
        /// Displayed the dialog with title and message. No close event handler. Default buttons will be set to a single OK button.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string message)
        {
            // Each short overload only supplies defaults (empty header, no exception, OK button,
            // no icon, first button as default, no Closed handler) and returns the dialog built by
            // the full overload.
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, String.Empty, message, null, MessageDialogButton.OK, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, null);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title and message and specified closed event handler.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="message">Message to be displayed to the user</param>      
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string message, MessageDialogButton buttons, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, String.Empty, message, null, buttons, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, closedEventHandler);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header and message. No close event handler
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, messageHeader, message, null, MessageDialogButton.OK, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, null);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header and message and specified closed event handler.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>      
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message, MessageDialogButton buttons, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, messageHeader, message, null, buttons, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, closedEventHandler);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header, message and Exception details. No close event handler.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="ex">Exception</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message, Exception ex)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, messageHeader, message, ex, MessageDialogButton.OK, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, null);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header, message, specified closed event handler abd Exception details.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="ex">Exception</param>
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message, Exception ex, MessageDialogButton buttons, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, messageHeader, message, ex, buttons, MessageDialogIcon.None, MessageDialogDefaultButton.Button1, closedEventHandler);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header, message, specified closed event handler, Exception details
        /// and the button which is passed as defaultButton parameter.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>      
        /// <param name="ex">Exception</param>
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="defaultButton">Enum value of MessageDialogDefaultButton</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message, Exception ex, MessageDialogButton buttons, MessageDialogDefaultButton defaultButton, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            MessageDialog dlg = MessageDialog.ShowDialog(dialogTitle, messageHeader, message, ex, buttons, MessageDialogIcon.None, defaultButton, closedEventHandler);
            return dlg;
        }

        /// <summary>
        /// Displaed the dialog with title, message header, message, specified closed event handler, Exception details and Icon to be displayed. No return value.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="ex">Exception</param>
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="icon">Enum value of MessageDialogIcon</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        public static void ShowDialog(string dialogTitle, string messageHeader, string message, Exception ex, MessageDialogButton buttons, MessageDialogIcon icon, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            // This overload discards the dialog it shows, so callers can react to the user only
            // through closedEventHandler.
            MessageDialog.ShowDialog(dialogTitle, messageHeader, message, ex, buttons, icon, MessageDialogDefaultButton.Button1, closedEventHandler);
        }

        /// <summary>
        /// Displaed the dialog with title, message header, message, specified closed event handler, Exception details and Icon to be displayed.
        /// </summary>
        /// <param name="dialogTitle">Dialog Title</param>
        /// <param name="messageHeader">Message header, bold style, normal font size</param>
        /// <param name="message">Message to be displayed to the user</param>
        /// <param name="ex">Exception</param>
        /// <param name="buttons">Enum value of MessageDialogButton</param>
        /// <param name="icon">Enum value of MessageDialogIcon</param>
        /// <param name="defaultButton">Enum value of MessageDialogDefaultButton</param>
        /// <param name="closedEventHandler">Event Handler for MessageDialog.Closed event</param>
        /// <returns>MessageDialog</returns>
        public static MessageDialog ShowDialog(string dialogTitle, string messageHeader, string message, Exception ex, MessageDialogButton buttons, MessageDialogIcon icon, MessageDialogDefaultButton defaultButton, EventHandler<WindowClosedEventArgs> closedEventHandler)
        {
            // The constructor is private, so this is the only place a dialog is created, and every
            // option is applied here before the window appears.
            MessageDialog dlg = new MessageDialog();
            dlg.Header = dialogTitle;
            dlg.txtBlkMessageHdr.Text = messageHeader;
            dlg.txtBlkMessage.Text = message;
            // SetButtons reads dlgButtons, so the field has to be assigned before the call.
            dlg.dlgButtons = buttons;
            dlg.SetButtons();
            // With no exception, the Show Details link stays collapsed as declared in XAML. The
            // details panel then can't be reached and its text box stays empty.
            if (ex != null)
            {
                dlg.btnShowDetails.Visibility = Visibility.Visible;
                // Exception.ToString gives the type, message and stack trace, and a line break is
                // appended after it.
                dlg.txtBoxExceptionDetails.Text = ex.ToString() + "\r\n";
            }
            // SetIcon reads dlgIcon, so the assignment must come first.
            dlg.dlgIcon = icon;
            dlg.SetIcon();
            // The value is only stored here. OnOpened acts on it once the window opens, so it must
            // be set before the ShowDialog call below.
            dlg.dlgDefaultButton = defaultButton;
            if (closedEventHandler != null)
            {
                // The handler is attached before showing so it observes the close, after
                // btnOK_Click or btnCancel_Click has set DialogResult.
                dlg.Closed += closedEventHandler;
            }
            dlg.ShowDialog();
            return dlg;
        }

        #endregion

        #region MessageDialgButton handlers
        /// <summary>
        /// btnOK is always visible and serves as the first button. btnCancel is hidden for OK and
        /// otherwise captioned Cancel or No. Captions come from ObdeNorStrings, so with YesNo, Yes
        /// still runs btnOK_Click (DialogResult true) and No runs btnCancel_Click (false).
        /// </summary>
        private void SetButtons()
        {
            switch(dlgButtons)
            {
                case MessageDialogButton.OK:
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.OK_BTN;
                    btnCancel.Visibility = Visibility.Collapsed;                
                    break;
                case MessageDialogButton.OKCancel:
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.OK_BTN;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.CANCEL_BTN;                    
                    break;
                case MessageDialogButton.YesNo:
                    btnOK.Visibility = Visibility.Visible;
                    btnOK.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.MESSAGE_DLG_YES_BTN;
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.MESSAGE_DLG_NO_BTN;
                    break;

            }
        }
        #endregion

        #region MessageDialogIcon handlers
        /// <summary>
        /// None leaves the image collapsed as declared in XAML. Any other value makes it visible
        /// and loads one of five images from a relative Images path into the 32 by 32 image slot.
        /// </summary>
        private void SetIcon()
        {
            if (dlgIcon != MessageDialogIcon.None)
            {
                imgMsgIcon.Visibility = Visibility.Visible;
                switch (dlgIcon)
                {
                    case MessageDialogIcon.Error:
                        imgMsgIcon.Source = new BitmapImage(new System.Uri("Images/Error32.png", System.UriKind.Relative));
                        break;
                    case MessageDialogIcon.Information:
                        imgMsgIcon.Source = new BitmapImage(new System.Uri("Images/Info32.png", System.UriKind.Relative));
                        break;
                    case MessageDialogIcon.Warning:
                        imgMsgIcon.Source = new BitmapImage(new System.Uri("Images/Warning32.png", System.UriKind.Relative));
                        break;
                    case MessageDialogIcon.Question:
                        imgMsgIcon.Source = new BitmapImage(new System.Uri("Images/Question32.png", System.UriKind.Relative));
                        break;
                    case MessageDialogIcon.Success:
                        imgMsgIcon.Source = new BitmapImage(new System.Uri("Images/Ok32.png", System.UriKind.Relative));
                        break;
                }
            }
        }
        #endregion

        #region Page handlers
        /// <summary>
        /// Button1 needs no action here, so only Button2 changes anything, by moving focus to
        /// btnCancel when the window opens.
        /// </summary>
        private void OnOpened(object sender, RoutedEventArgs e)
        {
            if (dlgDefaultButton == MessageDialogDefaultButton.Button2)
            {
                btnCancel.Focus();
            }
        }

        /// <summary>
        /// DialogResult is set before Close so that Closed handlers see true.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Mirrors btnOK_Click with a false result; with YesNo buttons this is the No answer.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Toggles the details panel and swaps the link caption between the show and hide strings.
        /// For example, the first click shows the panel and sets showDetails to true, and the
        /// second click collapses it again.
        /// </summary>
        private void btnShowDetails_Click(object sender, RoutedEventArgs e)
        {
            if (showDetails == false)
            {
                pnlExceptionDetails.Visibility = Visibility.Visible; ;
                btnShowDetails.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.MESSAGE_DLG_HIDE_DETAILS;
                showDetails = true;
            }
            else
            {
                pnlExceptionDetails.Visibility = Visibility.Collapsed;
                btnShowDetails.Content = CyviVia.ManagementSuite.Controls.Resources.ObdeNorStrings.MESSAGE_DLG_SHOW_DETAILS;
                showDetails = false;
            }
        }

        /// <summary>
        /// Copies header, message and exception text as one string. For example, header "Save
        /// failed", message "Disk full" and details "X\r\n" give "Save failed\r\n\r\nDisk
        /// full\r\n\r\nX\r\n".
        /// </summary>
        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sDetails = string.Empty;
                // The header and its blank line are added only when the header has text, so a
                // dialog without a header copies the message first.
                if (txtBlkMessageHdr.Text.Length > 0)
                {
                    //message has a header along with a bold message
                    sDetails += txtBlkMessageHdr.Text + "\r\n\r\n";
                }
                sDetails += txtBlkMessage.Text + "\r\n\r\n" + txtBoxExceptionDetails.Text;
                // Any exception while building the text or writing to the clipboard is caught and
                // ignored below, so the dialog stays open and shows nothing.
                System.Windows.Clipboard.SetText(sDetails);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Dialog Enums
        /// <summary>
        /// OK shows only btnOK. OKCancel and YesNo show both buttons, with the first one giving a
        /// true DialogResult.
        /// </summary>
        public enum MessageDialogButton
        {
            OK,
            OKCancel,
            YesNo,
        }

        /// <summary>
        /// None is the default and the only value that keeps the icon image hidden.
        /// </summary>
        public enum MessageDialogIcon
        {
            None,
            Warning,
            Caution = Warning,
            Error,
            Information,
            Question,
            Success
        }

        /// <summary>
        /// Button1 stands for btnOK and Button2 for btnCancel, as OnOpened shows.
        /// </summary>
        public enum MessageDialogDefaultButton
        {
            Button1,
            Button2,
            FirstButton = Button1,
            OK = Button1,
        }
        #endregion
    }
}
