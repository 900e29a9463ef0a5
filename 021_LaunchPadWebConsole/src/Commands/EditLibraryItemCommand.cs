/*
 * Command that opens the content pop-up for the content selected in the category contents tree.
 * After the pop-up closes with a true result, it runs a follow-up command and passes it that
 * content's ID. Whether the command is available follows the tree's SelectedContent property
 * through CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace LaunchPad.WebConsole.Commands
{
    public class EditLibraryItemCommand : ICommand
    {
        private AddEditContentPopup dialog;
        private readonly CategoryContentsTreeView contentsTreeView;
        private ICommand runAfterCommand;
        private int contentId;

        public EditLibraryItemCommand(CategoryContentsTreeView view)
        {
            contentsTreeView = view;
            contentsTreeView.PropertyChanged += CategoryContentsTreeViewPropertyChanged;
        }

        private void CategoryContentsTreeViewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only SelectedContent changes affect CanExecute, so other property changes raise
            // nothing.
            if (e.PropertyName != "SelectedContent") return;
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, new EventArgs());
        }

        /// <summary>
        /// Bind to the content selection change, if no content is selected, dimmed out the command button.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return (contentsTreeView.SelectedContent != null);
        }

        public void Execute(object parameter)
        {
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            // The ID is captured when the pop-up opens, so the follow-up receives the edited
            // item's ID whatever the selection is at close.
            contentId = contentsTreeView.SelectedContent.ID;
            dialog = new AddEditContentPopup(contentsTreeView.SelectedContent.ID, contentsTreeView, true);
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
            dialog.Closed += dialog_Closed;
            dialog.ShowDialog();
        }

        private void dialog_Closed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // A cancelled close, or one without a result, skips the follow-up.
            if (dialog.DialogResult.GetValueOrDefault() && dialog.DialogResult != null && runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                // Unlike the add and refresh commands, this command passes the content ID as the
                // follow-up's parameter.
                runAfterCommand.Execute(contentId);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
