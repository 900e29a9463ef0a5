/*
 * Dialog that creates a catalog or edits an existing one, its mode chosen by whether the
 * constructor receives a catalog. A Save click passes a repeat-click filter, then name validation
 * against the view's loaded catalogs, then an asynchronous JSON POST to the console service. Only
 * when the server reports success do the completion handlers update the view's list and grid and
 * close with DialogResult true; on any error a message is shown and the dialog stays open for
 * another try.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CyviVia.ManagementSuite.Controls.Extensions;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using Telerik.Windows.Controls;

namespace LaunchPad.WebConsole
{
    public partial class AddEditCatalogPopup : RadWindow
    {
        /// <summary>
        /// Fixed at construction: true only when no catalog was passed in, and it picks both the
        /// title and the create or update path.
        /// </summary>
        private readonly bool newCatalog;
        /// <summary>
        /// Stays -1 for a new catalog, so in CheckInput no loaded catalog is exempt from the
        /// duplicate-name check unless one also has ID -1.
        /// </summary>
        private readonly int catalogId;
        private Catalog selectedCatalog;
        private readonly CatalogsView catalogsView;
        /// <summary>
        /// Starts at construction time, so a Save click within 500 ms of the dialog opening is also
        /// treated as a repeat and ignored.
        /// </summary>
        private DateTime _lastClickedTime;
        private double _doubleClickIntervalTimeInMillisecond;

        public AddEditCatalogPopup(CatalogsView view, Catalog _selectedCatalog)
        {
            catalogId = -1;
            _lastClickedTime = DateTime.Now;
            _doubleClickIntervalTimeInMillisecond = 500;
            InitializeComponent();
            catalogsView = view;
            if (_selectedCatalog == null)
            {
                newCatalog = true;
            }
            else
            {
                selectedCatalog = _selectedCatalog;
                name.Text = selectedCatalog.Name;
                description.Text = selectedCatalog.Description;
                catalogId = selectedCatalog.ID;
            }
            Header = newCatalog ?  MobilityWebConsoleStringResources.NewCatalogTitle : MobilityWebConsoleStringResources.EditCatalogTitle;
            
        }

        private void MouseLeftButtonDownOnSave(object sender, RoutedEventArgs e)
        {
            DateTime currentTime = DateTime.Now;
            double totalMillisecond = currentTime.Subtract(_lastClickedTime).TotalMilliseconds;
            // Example: a click at 0 ms saves, one at 300 ms is dropped because 300 is under 500,
            // and one at 900 ms saves again; a zero or negative gap, such as after a clock change,
            // is never dropped.
            if (!(totalMillisecond < _doubleClickIntervalTimeInMillisecond && totalMillisecond > 0))//within double click interval, should be ignored
            {
                SaveButtonClick(sender, e); 
            }
            // Updated even for ignored clicks, so clicks arriving every 300 ms keep being dropped
            // until a pause of at least 500 ms.
            _lastClickedTime = DateTime.Now;
        }
        private void SaveButtonClick(object sender, RoutedEventArgs e)
        {
            if (!CheckInput()) return;

            if (newCatalog)
            {
                CreateCatalog();
            }
            else
            {
                SaveCatalog();
            }
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private bool CheckInput()
        {
            name.ClearValidationError();
            // Rejects names that are empty or whitespace only; the null check comes first so Trim
            // is never called on null.
            if (string.IsNullOrEmpty(name.Text) || string.IsNullOrEmpty(name.Text.Trim()))
            {
                name.SetValidation(MobilityWebConsoleStringResources.CatalogNameRequiredError);
                name.RaiseValidationError();
                return false;
            }
            // The trimmed name is written back to the box, so the duplicate check, the request and
            // the local copies all use the same trimmed text.
            name.Text = name.Text.Trim();
            foreach (Catalog catalog in catalogsView.Catalogs)
            {
                // Names are compared case-insensitively, and the catalog's own ID is skipped, so
                // an edited catalog may keep its name or change only its letter case.
                if (name.Text.ToLower().Equals(catalog.Name.ToLower()) && catalogId != catalog.ID)
                {
                    name.SetValidation(string.Format(MobilityWebConsoleStringResources.CatalogNameDuplicatedError, name.Text));
                    name.RaiseValidationError();
                    return false;
                }
            }
            return true;
        }

        public void SaveCatalog()
        {
            try
            {
                // Only ID, Name and Description are sent; the ID also appears in the URL below.
                Catalog catalog = new Catalog { ID = catalogId, Name = name.Text, Description = description.Text };
                var srializer = new DataContractJsonSerializer(typeof(Catalog));
                var memStream = new MemoryStream();
                srializer.WriteObject(memStream, catalog);
                // Turns the serialized UTF-8 bytes into the string body that UploadStringAsync
                // needs.
                string data = Encoding.UTF8.GetString(memStream.ToArray(), 0, (int)memStream.Length);

                var url = Global.ConsoleServiceUrl + "LaunchPad/catalog/update/" + catalogId;
                var client = new WebClient { UseDefaultCredentials = true };
                //Adding Header Information With Web Request
                client.Headers["Content-type"] = "application/json";
                client.UploadStringCompleted += SaveCatalogCompleted;
                // The catch only covers failures while the request is set up; network or server
                // errors arrive through e.Error in SaveCatalogCompleted.
                client.UploadStringAsync(new Uri(url), data);

            }
            catch (Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveCatalogError, ex);
            }
        }

        public void SaveCatalogCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveCatalogError, e.Error);
                return;
            }
            // The shown catalog is changed only after the server accepts the update, so a failed
            // save leaves the list unchanged.
            if (!newCatalog)
            {
                selectedCatalog.Name = name.Text;
                selectedCatalog.Description = description.Text;
                // Re-selecting the edited catalog keeps it highlighted in the grid after the
                // dialog closes.
                catalogsView.gridCatalogs.SelectedItem = selectedCatalog;
            }
            DialogResult = true;
            Close();
            
        }

        public void CreateCatalog()
        {
            try
            {
                CatalogInfo catalog = new CatalogInfo { Name = name.Text, Description = description.Text }; 
                var srializer = new DataContractJsonSerializer(typeof(CatalogInfo));
                var memStream = new MemoryStream();
                srializer.WriteObject(memStream, catalog);
                string data = Encoding.UTF8.GetString(memStream.ToArray(), 0, (int)memStream.Length);

                var url = string.Format("{0}{1}", Global.ConsoleServiceUrl, "LaunchPad/catalog");
                var client = new WebClient { UseDefaultCredentials = true };
                //Adding Header Information With Web Request
                client.Headers["Content-type"] = "application/json";
                client.UploadStringCompleted += CreateCatalogCompleted;
                client.UploadStringAsync(new Uri(url), data);
            }
            catch (Exception ex)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveCatalogError, ex);
            }
        }

        public void CreateCatalogCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Utils.ShowError(MobilityWebConsoleStringResources.ErrorTitle, MobilityWebConsoleStringResources.UnableToSaveCatalogError, e.Error);
                return;
            }
            if (newCatalog)
            {
                // The response body is expected to be the new catalog's ID as a plain integer.
                int catalogId = int.Parse(e.Result);
                Catalog catalog = new Catalog();
                catalog.ID = catalogId;
                catalog.Name = name.Text;
                catalog.Description = description.Text;
                catalog.Contents = null;
                // The new catalog is added to the view's list locally instead of reloading,
                // selected in the grid, and the no-results message is hidden because the list now
                // has an entry.
                catalogsView.Catalogs.Add(catalog);
                catalogsView.gridCatalogs.SelectedItem = catalog;
                catalogsView.tbNoResultsFound.Visibility = Visibility.Collapsed;

            }
            DialogResult = true;
            Close();
            
        }
    }
}
