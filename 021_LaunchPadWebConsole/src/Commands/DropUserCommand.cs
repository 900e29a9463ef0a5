/*
 * Assigns dropped users to a catalog by posting a JSON CatalogInfo with the catalog ID and the
 * full user list to the console service. It follows the same flow as a library drop: Execute keeps
 * an optional follow-up command, an asynchronous upload runs, and the completion handler either
 * reports an error or runs the follow-up and raises DropUserCompleted.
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
    public class DropUserCommand : ICommand
    {
        private readonly Catalog destinationCatalog;
        private readonly List<User> droppedUsers;
        private ICommand runAfterCommand;

        public DropUserCommand(Catalog catalog, List<User> users)
        {
            destinationCatalog = catalog;
            droppedUsers = users;
        }

        
        public bool CanExecute(object parameter)
        {
            // This requires a catalog and at least one user; Execute does not repeat the check, so
            // a null catalog or list would fail there.
            return ((null != destinationCatalog) && (null != droppedUsers) && droppedUsers.Count > 0);
        }

        public void Execute(object parameter)
        {
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            SaveCatalogUsers();
        }

        private void SaveCatalogUsers()
        {
            string serviceUrl = Global.ConsoleServiceUrl + "SaveCatalogUsers";

            var updatedCatalog = new CatalogInfo();
            updatedCatalog.ID = this.destinationCatalog.ID;
            // Unlike the library drop, the user objects are passed as they are, so whatever
            // members of User the serializer writes go into the request.
            updatedCatalog.Users = this.droppedUsers;

            var updateCatalogStream = new DataContractJsonSerializer(typeof(CatalogInfo));
            var jsonStream = new MemoryStream();
            updateCatalogStream.WriteObject(jsonStream, updatedCatalog);
            var requestJson = Encoding.UTF8.GetString(jsonStream.ToArray(), 0, (int)jsonStream.Length);

            var webClient = new System.Net.WebClient();
            webClient.UseDefaultCredentials = true;
            webClient.Headers["Content-type"] = "application/json";
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(SaveCatalogUsersCompleted);
            webClient.UploadStringAsync(new Uri(serviceUrl), requestJson);
        }

        private void SaveCatalogUsersCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // On failure the method returns after the error, so neither the follow-up command
                // nor DropUserCompleted runs.
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToAddUserToCatalogError, e.Error);

                return;
            }
            // The follow-up runs only when it reports that it can execute, and always before
            // DropUserCompleted is raised.
            if (runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
            if (DropUserCompleted != null)
            {
                DropUserCompleted(this, new EventArgs());
            }
        }

        public event EventHandler CanExecuteChanged;
        public event EventHandler DropUserCompleted;
    }
}
