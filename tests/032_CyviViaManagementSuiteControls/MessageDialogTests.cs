using System;
using System.Windows;
using CyviVia.ManagementSuite.Controls;
using Xunit;
using Controls = System.Windows.Controls;

namespace Tests.ManagementSuiteControls
{
    /// <summary>
    /// The suite's message box, loaded from its XAML: a question's buttons, its exception details
    /// on request, and the answer handed to the caller's Closed handler.
    /// </summary>
    public class MessageDialogTests
    {
        [Fact]
        public void Question_shows_yes_and_no_and_its_details_and_hands_on_the_answer()
        {
            bool? answer = null;
            MessageDialog dialog = MessageDialog.ShowDialog("Delete catalog", null, "Delete the catalog?", new InvalidOperationException("catalog in use"),
                MessageDialog.MessageDialogButton.YesNo, MessageDialog.MessageDialogIcon.Question, MessageDialog.MessageDialogDefaultButton.Button2,
                (s, e) => answer = e.DialogResult);

            Assert.Equal("Delete catalog", dialog.Header);
            Assert.Equal("Yes", ((Controls.Button)dialog.FindName("btnOK")).Content);
            Assert.Equal("No", ((Controls.Button)dialog.FindName("btnCancel")).Content);
            var details = (Controls.HyperlinkButton)dialog.FindName("btnShowDetails");
            Assert.Equal(Visibility.Visible, details.Visibility);
            details.PerformClick();
            Assert.Equal(Visibility.Visible, ((FrameworkElement)dialog.FindName("pnlExceptionDetails")).Visibility);
            Assert.Equal("Hide Details", details.Content);
            Assert.Contains("catalog in use", ((Controls.TextBox)dialog.FindName("txtBoxExceptionDetails")).Text);

            ((Controls.Button)dialog.FindName("btnCancel")).PerformClick();

            Assert.False(answer);
        }
    }
}
