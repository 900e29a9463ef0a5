/*
 * Static helpers shared by the console views. They push a text box value into its binding source,
 * show one error dialog at a time, and run an action on the UI thread. They also build the drag
 * cue text that decides whether a drop onto a catalog is allowed. The open error dialog lives in a
 * static field that ShowError sets and the dialog's Closed handler clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CyviVia.ManagementSuite.Controls;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using System.Windows.Data;

namespace LaunchPad.WebConsole
{
    public static class Utils
    {
        /// <summary>
        /// The error dialog currently shown, or null once it has closed.
        /// </summary>
        private static CyviVia.ManagementSuite.Controls.MessageDialog _errorDialog;

        public static void UpdateTextBinding(TextBox textBox)
        {
            // Pushes the box's current Text to its bound source without waiting for the binding's
            // normal update; a box with no Text binding is left alone.
            BindingExpression bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                bindingExpression.UpdateSource();
            }
        }

        public static MessageDialog ShowError(string title, string message, Exception err)
        {
            // A dialog without a DialogResult is still open, so later errors reuse it instead of
            // stacking new dialogs; their messages are not shown.
            if (_errorDialog != null && _errorDialog.DialogResult.HasValue == false)
            {
                return _errorDialog;
            }

            _errorDialog = MessageDialog.ShowDialog(
                title,
                null,
                message,
                err,
                MessageDialog.MessageDialogButton.OK,
                MessageDialog.MessageDialogIcon.Error, MessageDialog.MessageDialogDefaultButton.Button1, null);

            _errorDialog.ModalBackground = Constants.DialogBackgroundBrush;
            _errorDialog.Closed += ErrorDialogClosed;

            return _errorDialog;
        }

        private static void ErrorDialogClosed(object sender, EventArgs e)
        {
            _errorDialog = null;
        }

        public static void InvokeOnUiThread(Action action)
        {
            // Runs the action at once when already on the dispatcher thread; otherwise it is
            // queued and this returns before it runs.
            if (Deployment.Current.Dispatcher.CheckAccess())
            {
                action();
                return;
            }
            Deployment.Current.Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Returns false for an empty or unrecognised payload and then leaves the cue text
        /// untouched. Otherwise it sets DragActionContent from the single or plural template. For
        /// example, three items from category Tools onto catalog Sales format 3, Tools and Sales.
        /// </summary>
        public static bool IsDropPossible(Telerik.Windows.Controls.TreeView.TreeViewDragCue cue, Object dropPayload, string destinationCatalogName)
        {
            if (dropPayload is LibraryDragPayload)
            {
                LibraryDragPayload payload = dropPayload as LibraryDragPayload;
                if (payload.SelectedContents.Count() == 0)
                {
                    return false;
                }
                else if (payload.SelectedContents.Count() == 1)
                {
                    cue.DragActionContent =
                        string.Format(MobilityWebConsoleStringResources.AddSingleLibraryItemFromCategoryToCatalogTemplate,
                         payload.SelectedContents.ToList()[0].Name, payload.Category.Name, destinationCatalogName);
                }
                else
                {
                    cue.DragActionContent =
                        string.Format(MobilityWebConsoleStringResources.AddLibraryItemsFromCategoryToCatalogTemplate,
                         payload.SelectedContents.Count(), payload.Category.Name, destinationCatalogName);
                }
            }
            else if (dropPayload is List<User>)
            {
                List<User> payload = dropPayload as List<User>;
                if (payload.Count() == 0)
                {
                    return false;
                }
                else if (payload.Count() == 1)
                {
                    cue.DragActionContent =
                        string.Format(MobilityWebConsoleStringResources.AddSingleUserToCatalogTemplate, payload[0].Name, destinationCatalogName);
                }
                else
                {
                    cue.DragActionContent =
                        string.Format(MobilityWebConsoleStringResources.AddUsersToCatalogTemplate, payload.Count(), destinationCatalogName);
                }
            }
            else
            {
                return false;
            }
            return true;
        }
    }
}
