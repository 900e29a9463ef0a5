/*
 * Removes the library items selected in a CatalogDetailsView from that view's selected catalog.
 * Execute only opens an OK/Cancel dialog. Confirming builds a CatalogInfo holding the IDs of the
 * matching contents and posts it as JSON to the console service. On success the view is refreshed
 * and an optional follow-up command is run; a failure while sending or in the reply shows an error
 * dialog.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Input;
using CyviVia.ManagementSuite.Controls;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows.Controls;

namespace LaunchPad.WebConsole.Commands
{
    public class DeleteCatalogLibraryItemCommand : ICommand
    {

        /// <summary>
        /// Follow-up command taken from Execute's parameter. It is kept until a later Execute
        /// passes another ICommand, and runs only after a successful delete.
        /// </summary>
        private ICommand runAfterCommand;
        private readonly CatalogDetailsView catalogDetailsView;

        /// <summary>
        /// Listens to the view's PropertyChanged so that the command's enabled state follows the
        /// view's selection.
        /// </summary>
        public DeleteCatalogLibraryItemCommand(CatalogDetailsView view)
        {
            catalogDetailsView = view;
            catalogDetailsView.PropertyChanged += CatalogDetailsViewPropertyChanged;
        }

        private void CatalogDetailsViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only selection changes affect CanExecute, so other property names are ignored.
            if (e.PropertyName != "SelectedLibraryItems") return;
            if( CanExecuteChanged != null ) CanExecuteChanged( this, new EventArgs() );
        }

        public bool CanExecute(object parameter)
        {
            // Enabled whenever a selection collection exists, even an empty one.
            return (catalogDetailsView.SelectedLibraryItems != null);
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a command leaves the previously stored follow-up in place.
            if (parameter is ICommand)
                runAfterCommand = parameter as ICommand;

            var dialog = MessageDialog.ShowDialog(MobilityWebConsoleStringResources.DeleteLibraryItemCatalogTitle, null, MobilityWebConsoleStringResources.AskDeleteCatalogLibraryItem, null,
                                      MessageDialog.MessageDialogButton.OKCancel, MessageDialog.MessageDialogIcon.Question, MessageDialog.MessageDialogDefaultButton.OK, AskDeleteEventHandler);
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
        }

        void AskDeleteEventHandler(object sender, WindowClosedEventArgs args)
        {
            var dialogResult = args.DialogResult;
            // DialogResult is a nullable bool. Only an explicit true (OK) starts the removal;
            // Cancel or closing the window does nothing.
            if (dialogResult != null && ((bool) dialogResult))
                RemoveCatalogContents();
        }


        public event EventHandler CanExecuteChanged;
        private void RemoveCatalogContents()
        {
            try
            {
                var url = Global.ConsoleServiceUrl + "LaunchPad/cataloginfo/delete/library";

                // Each content is sent with only its ID. A content is kept when its Name equals
                // the Name of any selected library item. With contents A (ID 1), B (ID 2) and C
                // (ID 3) and B selected, Contents becomes [{ID=2}]. Two contents that share a
                // selected name are both sent.
                var catalogInfo = new CatalogInfo
                                      {
                                          ID = catalogDetailsView.SelectedCatalogInfo.ID,
                                          Name = catalogDetailsView.SelectedCatalogInfo.Name,
                                          Description = catalogDetailsView.SelectedCatalogInfo.Description,
                                          Contents = catalogDetailsView.SelectedCatalogInfo.Contents.Select(content=> new { content, existingContent = content}).Select(c => new { c, bFound = catalogDetailsView.SelectedLibraryItems.Any(contentInDetailView => c.existingContent.Name == contentInDetailView.Name)} ).Where(c => c.bFound).Select(c => c.c.content).Select(c => new Content {ID = c.ID}).ToList()
                                      };

                var serializer = new DataContractJsonSerializer(typeof(CatalogInfo));
                var stream1 = new MemoryStream();
                serializer.WriteObject(stream1, catalogInfo);
                // The serialized bytes are turned back into a UTF-8 string because
                // UploadStringAsync takes text.
                var data = Encoding.UTF8.GetString(stream1.ToArray(), 0, (int)stream1.Length);

                var wc = new WebClient {UseDefaultCredentials = true};
                wc.Headers["Content-type"] = "application/json";
                wc.UploadStringCompleted += RemoveCatalogContentsCompleted;
                wc.UploadStringAsync(new Uri(url), data);
            }
            catch (Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToRemoveLibraryItemCatalogError, ex);
            }
        }

        void RemoveCatalogContentsCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToRemoveLibraryItemCatalogError, e.Error);
            }
            else
            {
                // The view is refreshed first; the follow-up then runs only if its
                // CanExecute(null) allows it.
                catalogDetailsView.Refresh();
                if (runAfterCommand != null)
                {
                    if (runAfterCommand.CanExecute(null)) runAfterCommand.Execute(null);
                }
            }
        }

    }
}
