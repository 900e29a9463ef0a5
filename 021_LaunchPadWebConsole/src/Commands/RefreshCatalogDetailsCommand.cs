/*
 * A command that reloads the detail view of the selected catalog, but only when a given content
 * item belongs to that catalog. It reaches the main page through the application's root visual,
 * checks the content IDs of the catalog shown in the detail view, and on a match sets the detail
 * view's catalog again from the catalog list's selection.
 */
namespace LaunchPad.WebConsole.Commands
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Refresh the catalog's details.
    /// </summary>
    public class RefreshCatalogDetailsCommand : System.Windows.Input.ICommand
    {
        int contentId;

        private readonly CategoryContentsTreeView contentsTreeView;

        public RefreshCatalogDetailsCommand(CategoryContentsTreeView view)
        {
            contentsTreeView = view;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // This local hides the field of the same name; with a null parameter it stays -1 and
            // the loop compares against that.
            int contentId = -1;

            if(parameter != null)
            {
                // Unboxing cast: a parameter that is not a boxed int throws here.
                contentId = (int)parameter;
            }

            Boolean refresh = false;


            MainPage Main = System.Windows.Application.Current.RootVisual as MainPage;
            if (Main != null)
            {
                // Nothing to compare or reload unless both the detail view and the catalog list
                // have a selection.
                if (Main.CatalogsDetail.SelectedCatalogInfo == null || Main.Catalogs.SelectedCatalog == null)
                {
                    return;
                }

                LaunchPad.Common.DataContracts.CatalogInfo selected = Main.CatalogsDetail.SelectedCatalogInfo;					  

                foreach (LaunchPad.Common.DataContracts.Content content in selected.Contents)
                {
                    if (content.ID == contentId)
                    {
                        // the content belongs to the selected catalog, so its details need reloading
                        refresh = true;

                        break;
                    }
                }

                // The loop stops at the first match, so the reload runs at most once per call.
                if(refresh == true)
                {
                    Main.CatalogsDetail.SelectedCatalog = Main.Catalogs.SelectedCatalog;
                }
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
