/*
 * Sends the library contents dragged onto a catalog to the console service as a JSON Catalog that
 * carries only the catalog ID and the content IDs. Execute records an optional follow-up command
 * taken from its parameter and starts an asynchronous upload. The completion handler then either
 * shows an error or runs that follow-up and raises DropLibraryItemCompleted. The catalog and
 * payload are fixed at construction, so each instance describes a single drop.
 */
using System;
using System.Windows.Input;
using System.Net;
using LaunchPad.Common.DataContracts;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Text;
using LaunchPad.WebConsole.Resources;
namespace LaunchPad.WebConsole.Commands
{
    public class DropLibraryItemCommand : ICommand
    {
        private readonly Catalog destinationCatalog;
        private readonly LibraryDragPayload dragPayload;
        /// <summary>
        /// Set by Execute and read by the completion handler; a later Execute whose parameter is
        /// not a command leaves the earlier value in place.
        /// </summary>
        private ICommand runAfterCommand;

        public DropLibraryItemCommand(Catalog catalog, LibraryDragPayload payload)
        {
            destinationCatalog = catalog;
            dragPayload = payload;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            SaveCatalog();
        }

        private void SaveCatalog()
        {
            string serviceUrl = Global.ConsoleServiceUrl + "LaunchPad/catalogcontents";
            WebClient webClient = new System.Net.WebClient();
            webClient.UseDefaultCredentials = true;

            List<Content> selectedContents = new List<Content>();
            foreach (Content Content in dragPayload.SelectedContents)
            {
                // Each copy carries only the ID, and every other member keeps its default, so the
                // request holds no other content data.
                selectedContents.Add(new Content
                {
                    ID = Content.ID,
                });
            }

            Catalog saveCatalog = new Catalog
            {
                ID = this.destinationCatalog.ID,
                Contents = selectedContents
            };

            string requestJson = null;

            //strips out extra Categories contained within the Content class.
            DataContractJsonSerializer savecatalogJsonSerializer = new DataContractJsonSerializer(typeof(Catalog));
            MemoryStream saveCatalogStream = new MemoryStream();
            savecatalogJsonSerializer.WriteObject(saveCatalogStream, saveCatalog);
            // The whole buffer is decoded from offset zero to the stream's length, so the string
            // is exactly the serialized JSON.
            requestJson = System.Text.Encoding.UTF8.GetString(saveCatalogStream.ToArray(), 0, (int)saveCatalogStream.Length);
            webClient.Headers["Content-type"] = "application/json";
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(SaveCatalogCompleted);
            // The call returns at once; the outcome arrives later in SaveCatalogCompleted, after
            // Execute has already returned.
            webClient.UploadStringAsync(new Uri(serviceUrl), requestJson);
        }

        private void SaveCatalogCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            // On failure neither the follow-up command nor the completion event runs, so listeners
            // hear only of saves that succeeded.
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToAddLibraryToCatalogError, e.Error);
                return;
            }
            // The follow-up runs before DropLibraryItemCompleted is raised, and only if it reports
            // that it can execute with a null parameter.
            if (runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
            if (DropLibraryItemCompleted != null)
            {
                DropLibraryItemCompleted(this, new EventArgs());
            }

        }

        public event EventHandler DropLibraryItemCompleted;
        public event EventHandler CanExecuteChanged;
    }
}
