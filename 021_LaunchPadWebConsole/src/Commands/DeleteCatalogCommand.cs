/*
 * Deletes the catalog selected in a catalogs view once the user confirms in a yes/no dialog.
 * Execute stores an optional follow-up command and shows the dialog. A yes answer starts an
 * asynchronous web request, and its completion handler removes the catalog from the view's
 * collection, moves the grid selection to a neighbouring catalog and then runs the follow-up
 * command. The command listens to the view's property changes so that bound controls re-query
 * CanExecute whenever the selected catalog changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Net;
using LaunchPad.WebConsole.Resources;
using CyviVia.ManagementSuite.Controls;
using Telerik.Windows.Controls;

namespace LaunchPad.WebConsole.Commands
{
    /// <summary>
    /// Database delete command for the Catalgs Tab
    /// </summary>
    public class DeleteCatalogCommand : ICommand
    {
        #region <<--Private members-->>

        /// <summary>
        /// Comamnd to run after this command (passed in through Execute parameter)
        /// </summary>
        private ICommand runAfterCommand;

        /// <summary>
        /// Reference to the catslogs view
        /// </summary>
        private readonly CatalogsView catalogsView;

        #endregion <<--Private members-->>

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeleteCatalogCommand(CatalogsView view)
        {
            catalogsView = view;
            catalogsView.PropertyChanged += CatalogsViewPropertyChanged;
        }

        /// <summary>
        /// Catalog is different in the catalog window, so we have to update  
        /// the menu function.
        /// </summary>
        private void CatalogsViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selection can alter CanExecute, so other property notifications
            // are ignored.
            if (e.PropertyName != "SelectedCatalog")
            {
                return;
            }

            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }

        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            // Executable only while a catalog is selected, since DeleteCatalog and its completion
            // handler both read SelectedCatalog.
            return catalogsView.SelectedCatalog != null;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a command leaves any earlier stored follow-up command in
            // place.
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            // The dialog does not block; the answer arrives in AskDeleteEventHandler when the
            // window closes.
            MessageDialog md = MessageDialog.ShowDialog(
                MobilityWebConsoleStringResources.DeleteCatalogTitle,
                null,
                MobilityWebConsoleStringResources.AskDeleteCatalog,
                null,
                MessageDialog.MessageDialogButton.YesNo,
                MessageDialog.MessageDialogIcon.Question,
                MessageDialog.MessageDialogDefaultButton.FirstButton,
                AskDeleteEventHandler);
            md.ModalBackground = Constants.DialogBackgroundBrush;
        }

        private void AskDeleteEventHandler(object sender, WindowClosedEventArgs args)
        {
            // DialogResult is nullable, and a window closed without a yes/no answer gives null,
            // which counts as no.
            if (args.DialogResult ?? false)
            {
                DeleteCatalog();
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion ICommand Members

        /// <summary>
        /// Start web call to delete catalog
        /// </summary>
        private void DeleteCatalog()
        {
            // The request is a POST with an empty body to a path ending in the selected catalog's
            // ID. The catch only sees errors raised while starting it, such as an invalid URI;
            // failures of the call itself arrive in DeleteCatalogCompleted.
            try
            {
                // Invoke the web service to delete the catalog
                LaunchPad.Common.DataContracts.Catalog catalog = catalogsView.SelectedCatalog;
                string url = Global.ConsoleServiceUrl + "LaunchPad/catalog/delete/" +
                    catalog.ID;

                WebClient client = new WebClient();
                // Sends the current user's credentials with the request.
                client.UseDefaultCredentials = true;
                client.UploadStringCompleted += DeleteCatalogCompleted;
                client.UploadStringAsync(new Uri(url), "POST", "", catalog);
            }
            catch (Exception ex)
            {
                Utils.ShowError(
                    MobilityWebConsoleStringResources.ErrorTitle,
                    MobilityWebConsoleStringResources.UnableToDeleteCatalogError,
                    ex);
            }
        }

        /// <summary>
        /// The web call is complete.  If OK remove delete and change to appropriate catalog
        /// </summary>
        private void DeleteCatalogCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // On failure the catalog stays in the list and the follow-up command does not run.
            if (e.Error != null)
            {
                Utils.ShowError(
                    MobilityWebConsoleStringResources.ErrorTitle,
                    MobilityWebConsoleStringResources.UnableToDeleteCatalogError,
                    e.Error);
                return;
            }

            // select next item in list or previous item if no next item
            LaunchPad.Common.DataContracts.Catalog deletedCatalog =
                e.UserState as LaunchPad.Common.DataContracts.Catalog;
            int index = 0;
            // The position is looked up before the removal, because afterwards the deleted catalog
            // is no longer in the grid; if no ID matches, index ends equal to the item count.
            for (; index < catalogsView.gridCatalogs.Items.Count; index++)
            {
                if ((catalogsView.gridCatalogs.Items[index] as LaunchPad.Common.DataContracts.Catalog).ID ==
                    deletedCatalog.ID)
                {
                    break;
                }
            }
            catalogsView.Catalogs.Remove(deletedCatalog);
            // Example: with A, B, C and B deleted, index is 1, so Items[0], A, is selected.
            // Deleting A gives index 0, so the new first item, B, is selected. Deleting the only
            // catalog leaves nothing to select.
            if (index == 0)
            {
                if (catalogsView.Catalogs.Count > 0)
                {
                    catalogsView.gridCatalogs.SelectedItem =
                            catalogsView.gridCatalogs.Items[0] as LaunchPad.Common.DataContracts.Catalog;
                }
            }
            else
            {
                catalogsView.gridCatalogs.SelectedItem = 
                        catalogsView.gridCatalogs.Items[index-1] as LaunchPad.Common.DataContracts.Catalog;
            }

            // Do the UI update
            if (runAfterCommand != null)
            {
                // The follow-up command gets a null parameter and runs only if it reports that it
                // can execute.
                if (runAfterCommand.CanExecute(null))
                {
                    runAfterCommand.Execute(null);
                }
            }
        }
    }
}
