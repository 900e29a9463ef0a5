/*
 * Removes the users chosen in a catalog details view from that catalog, after asking the user to
 * confirm, by posting JSON to the console web service. Control runs from Execute to a Yes/No
 * dialog, then to its close handler and RemoveCatalogUsers, and finally to the asynchronous
 * upload's completion handler. That handler refreshes the view and runs any follow-up command
 * stored by Execute. Whether the command is available follows the view's SelectedUsers property
 * through CanExecuteChanged.
 */
using System;
using System.IO;
using System.Windows.Input;
using LaunchPad.Common.DataContracts;
using System.Runtime.Serialization.Json;
using System.Net;
using System.Text;
using LaunchPad.WebConsole.Resources;
using System.ComponentModel;
using CyviVia.ManagementSuite.Controls;
using Telerik.Windows.Controls;
using System.Linq;

namespace LaunchPad.WebConsole.Commands
{
    public class DeleteCatalogUsersCommand : ICommand
    {
        private ICommand runAfterCommand;
        private readonly CatalogDetailsView catalogDetailsView;

        public DeleteCatalogUsersCommand(CatalogDetailsView view)
        {
            catalogDetailsView = view;
            // The subscription lets buttons bound to this command query CanExecute again whenever
            // the user selection changes.
            catalogDetailsView.PropertyChanged += CatalogDetailsViewPropertyChanged;
        }

        private void CatalogDetailsViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedUsers") return;
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            // Any non-null selection enables the command, even an empty one.
            return (catalogDetailsView.SelectedUsers != null);
        }

        public void Execute(object parameter)
        {
            // The follow-up command is kept across calls; a parameter that is not a command keeps
            // the earlier one.
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            var dialog =
                MessageDialog.ShowDialog(
                    MobilityWebConsoleStringResources.DeleteUsersCatalogTitle, null,
                    MobilityWebConsoleStringResources.AskDeleteCatalogUser, null, MessageDialog.MessageDialogButton.YesNo,
                    MessageDialog.MessageDialogIcon.Question, MessageDialog.MessageDialogDefaultButton.Button1,
                    AskDeleteEventHandler);
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
        }

        private void AskDeleteEventHandler(object sender, WindowClosedEventArgs args)
        {
            // DialogResult is nullable, and a close without a result counts as No.
            if (args.DialogResult ?? false)
            {
                RemoveCatalogUsers();
            }
        }

        public event EventHandler CanExecuteChanged;

        private void RemoveCatalogUsers()
        {
            try
            {
                string webServiceUrl = Global.ConsoleServiceUrl + "LaunchPad/cataloginfo/delete/users";
                // The body carries the catalog's ID, name and description plus only those current
                // users whose DistinguishedName matches a selected user. For example, users A, B
                // and C with A and C selected send [A, C] to the delete/users address. Selected
                // users who are not in the catalog are dropped.
                var catalog = new CatalogInfo
                    {
                        ID = catalogDetailsView.SelectedCatalogInfo.ID,
                        Name = catalogDetailsView.SelectedCatalogInfo.Name,
                        Description = catalogDetailsView.SelectedCatalogInfo.Description,
                        Users = (from users in catalogDetailsView.SelectedCatalogInfo.Users
                                 let existingUsers = users
                                 let bFound = catalogDetailsView.SelectedUsers.Any(user => existingUsers.DistinguishedName == user.DistinguishedName)
                                 where bFound
                                 select users).ToList()
                    };

                var serializer = new DataContractJsonSerializer(typeof(CatalogInfo));
                var stream = new MemoryStream();
                serializer.WriteObject(stream, catalog);
                // Decoding the stream's full length turns the whole serialized JSON into the
                // request body.
                string body = Encoding.UTF8.GetString(stream.ToArray(), 0, (int)stream.Length);

                //Call the Web Service
                var client = new WebClient();
                // Sends the current user's credentials, and the header marks the body as JSON.
                client.UseDefaultCredentials = true;
                client.Headers["Content-type"] = "application/json";
                client.UploadStringCompleted += RemoveCatalogUsersCompleted;
                // Returns at once. Upload errors arrive in the completion handler, while only
                // errors raised while building the request reach the catch below.
                client.UploadStringAsync(new Uri(webServiceUrl), body);
            }
            catch (Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToRemoveUserCatalogError,
                                ex);
            }
        }

        /// <summary>
        /// On an error it shows a message and stops, so neither the refresh nor the follow-up runs.
        /// On success the view reloads before the follow-up command runs.
        /// </summary>
        private void RemoveCatalogUsersCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToRemoveUserCatalogError, e.Error);
                return;
            }
            catalogDetailsView.Refresh();
            if (runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
        }
    }
}
