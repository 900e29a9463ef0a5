/*
 * Deletes the content item selected in a category contents tree once the user confirms in a yes/no
 * dialog. Execute caches the item's ID and an optional follow-up command, then shows the dialog. A
 * yes answer sends a web request. On success the completion handler moves the tree selection off
 * the item if the item was selected in the tree, removes every occurrence of the item from the
 * category collection, and runs the follow-up command with the cached ID. Property changes of the
 * view re-raise CanExecuteChanged, so bound controls follow the selected content.
 */
using System;
using System.Net;
using System.Windows.Input;
using System.Collections.Generic;
using System.ComponentModel;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;
using CyviVia.ManagementSuite.Controls;
using Telerik.Windows.Controls;

namespace LaunchPad.WebConsole.Commands
{
    /// <summary>
    /// Delete item from the source library
    /// </summary>
    public class DeleteLibraryItemCommand : ICommand
    {
        #region <<--Private members-->>

        /// <summary>
        /// Command to run after this command (passed in through Execute parameter)
        /// </summary>
        private ICommand runAfterCommand;

        /// <summary>
        /// Reference to the Category Contents view
        /// </summary>
        private readonly CategoryContentsTreeView contentsTreeView;

        /// <summary>
        /// Id of the content we want to delete (cache for after post back)
        /// </summary>
        private int contentID;

        #endregion <<--Private members-->>

        /// <summary>
        /// Constructor.
        /// </summary>
        public DeleteLibraryItemCommand(CategoryContentsTreeView view)
        {
            contentsTreeView = view;
            contentsTreeView.PropertyChanged += CategoryContentsTreeViewPropertyChanged;
        }

        /// <summary>
        /// Content is different in the contents tree, so we have to update  
        /// the menu function.
        /// </summary>
        private void CategoryContentsTreeViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the selected content can alter CanExecute.
            if (e.PropertyName != "SelectedContent")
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
            return contentsTreeView.SelectedContent != null;
        }

        public void Execute(object parameter)
        {
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

			// The ID is cached when the command runs and is later passed as the parameter of the
			// follow-up command.
			contentID = contentsTreeView.SelectedContent.ID;

            // ask if the user is serious

            MessageDialog md = MessageDialog.ShowDialog(
                MobilityWebConsoleStringResources.DeleteLibraryItemTitle,
                null,
                string.Format(MobilityWebConsoleStringResources.RemoveContentPrompt, contentsTreeView.SelectedContent.Name),
                null,
                MessageDialog.MessageDialogButton.YesNo,
                MessageDialog.MessageDialogIcon.Question,
                MessageDialog.MessageDialogDefaultButton.FirstButton,
                AskDeleteEventHandler);
            md.ModalBackground = Constants.DialogBackgroundBrush;
        }

        private void AskDeleteEventHandler(object sender, WindowClosedEventArgs args)
        {
            // A null DialogResult, from closing the window without answering, counts as no.
            if (args.DialogResult ?? false)
            {
                DeleteLibraryItem();
            }
        }

        public event EventHandler CanExecuteChanged;

        #endregion ICommand Members

        /// <summary>
        /// Delete the content item
        /// </summary>
        private void DeleteLibraryItem()
        {
            try
            {
                // This call is a GET with the content ID in the query string. Exceptions caught
                // here come only from setting up the request; failures of the call arrive in
                // e.Error.
                string url = Global.ConsoleServiceUrl + "LaunchPad/RemoveContent?contentId=" + contentsTreeView.SelectedContent.ID;

                WebClient client = new WebClient();
                client.UseDefaultCredentials = true;
                client.DownloadStringCompleted += DeleteLibraryItemCompleted;
                client.DownloadStringAsync(new Uri(url));
            }
            catch (Exception ex)
            {
                Utils.ShowError(
                    MobilityWebConsoleStringResources.ErrorTitle,
                    MobilityWebConsoleStringResources.UnableToDeleteLibraryItemError,
                    ex);
            }
        }

        /// <summary>
        /// The web call is complete.  If OK update the tree and run command
        /// </summary>
        private void DeleteLibraryItemCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On failure the tree is left unchanged and the follow-up command is skipped.
            if (e.Error != null)
            {
                Utils.ShowError(
                    MobilityWebConsoleStringResources.ErrorTitle,
                    MobilityWebConsoleStringResources.UnableToDeleteLibraryItemError,
                    e.Error);
                return;
            }

            // Update category view: If selected source is only display, reselect to the upper content
			UpdateTreeView();

            // Do the UI update
            if (runAfterCommand != null)
            {
                if (runAfterCommand.CanExecute(null))
                {
                    // The follow-up command receives the cached content ID as its parameter.
                    runAfterCommand.Execute(contentID);
                }
            }
        }

		private void UpdateTreeView()
		{
			bool currentSelected = false;
			// The selection moves only when the tree's selected container is bound to the content
			// being deleted; a container bound to a category or a group leaves currentSelected
			// false.
			RadTreeViewItem currentItem = contentsTreeView.TreeCategories.SelectedContainer;

			if (currentItem != null)
			{
				if(currentItem.DataContext is Content && (currentItem.DataContext as Content).ID == contentID)
				{
					currentSelected = true;
                }
			}

            if (currentSelected)
            {
                // The replacement is chosen before the deletion removes the container. It is the
                // previous item, unless that item is the parent, which happens when the deleted
                // item is the first child. In that case it is the next sibling, and if there is
                // none, the parent. Example: deleting the first of two children selects the
                // second, and deleting an only child selects its parent.
                RadTreeViewItem parentItem = currentItem.PreviousItem;
                if (parentItem == currentItem.ParentItem)
                {
                    parentItem = currentItem.NextSiblingItem;
                }
                if (parentItem == null)
                {
                    parentItem = currentItem.ParentItem;
                }

                DeleteAllContents(contentID);

                parentItem.IsSelected = true;
            }
            else
            {
                DeleteAllContents(contentID);
            }
		}

        /// <summary>
        /// The same content can appear in several categories, so every occurrence is found first,
        /// paired with its category's position, and removed afterwards. This keeps the removals out
        /// of the loops that enumerate those collections.
        /// </summary>
        private void DeleteAllContents(int contentId)
        {
            List<DelelteItem> deleteList = new List<DelelteItem>();
            // Starts at -1 and is incremented before any check, so the first category gets 0 even
            // when it has no groups.
            int index = -1;
            foreach (OBCCategoryWithContents category in contentsTreeView.CategoryCollection)
            {
                index += 1;
                if (category.ContentsByType != null)
                {
                    foreach (OBCContentsByType contentType in category.ContentsByType)
                    {
                        if (contentType.Contents != null)
                        {
                            foreach (Content deletedContent in contentType.Contents)
                            {
                                if (deletedContent.ID == contentId)
                                {
                                    deleteList.Add(new DelelteItem(index, deletedContent));
                                }
                            }
                        }
                    }
                }
            }
            // delete all duplicate items
            foreach (DelelteItem delItem in deleteList)
            {
                // The group is found by using the content's GroupType as a position in
                // ContentsByType, so each category's groups must be ordered by that value.
                contentsTreeView.CategoryCollection[delItem.index].ContentsByType[(int)delItem.content.GroupType].Contents.Remove(delItem.content);
            }

            // If all conetnts of contentType had been removed, remove the contentType too
            foreach (OBCCategoryWithContents category in contentsTreeView.CategoryCollection)
            {
                // A category whose ContentsByType list is empty has it set to null, matching
                // categories that have no groups. The tree layout is refreshed after each such
                // change.
                if (category.ContentsByType != null && category.ContentsByType.Count == 0)
                {
                    category.ContentsByType = null;
                    contentsTreeView.TreeCategories.UpdateLayout();
                }
            }
        }
    }

    /// <summary>
    /// Pairs a content item with the position of its category in CategoryCollection, recording one
    /// removal for DeleteAllContents.
    /// </summary>
    class DelelteItem
    {
        public DelelteItem(int _index, Content _content)
        {
            index = _index;
            content = _content;
        }
        public int index { get; set; }
        public Content content { get; set; }
    }

}
