/*
 * Opens the dialog for adding a library item, and is enabled only while the contents tree holds at
 * least one category. It listens to the tree's PropertyChanged so that bound controls re-check
 * CanExecute whenever the category collection is replaced.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using CyviVia.ManagementSuite.Controls;
using LaunchPad.Common;
using LaunchPad.Common.DataContracts;

namespace LaunchPad.WebConsole.Commands
{
    public class AddLibraryItemCommand : ICommand
    {
        private AddEditContentPopup dialog;
        private readonly CategoryContentsTreeView contentsTreeView;
        public AddLibraryItemCommand(CategoryContentsTreeView view)
        {
            contentsTreeView = view;
            contentsTreeView.PropertyChanged += CategoryContentsTreeViewPropertyChanged;
        }

        private void CategoryContentsTreeViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CategoryCollection") return;
            // Other property changes are ignored, so CanExecuteChanged is raised only when the
            // category collection itself changes, prompting bound controls to call CanExecute
            // again.
            if (CanExecuteChanged != null) CanExecuteChanged(this, new EventArgs());
        }

        public bool CanExecute(object parameter)
        {
            return contentsTreeView.CategoryCollection != null && contentsTreeView.CategoryCollection.Count > 0;
        }

        public void Execute(object parameter)
        {
            // Each run builds a new dialog and shows it modally with the shared dialog background
            // brush.
            dialog = new AddEditContentPopup(-1, contentsTreeView, false);
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
            dialog.ShowDialog();
        }

        public event EventHandler CanExecuteChanged;
    }
}
