/*
 * Command that reloads the category contents tree, clearing the static selection first, and then
 * runs an optional follow-up command passed as its parameter. It can always execute and never
 * raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace LaunchPad.WebConsole.Commands
{
    public class RefreshLibraryItemCommand : ICommand
    {
        private ICommand runAfterCommand;
        private readonly CategoryContentsTreeView contentsTreeView;

        public RefreshLibraryItemCommand(CategoryContentsTreeView view)
        {
            contentsTreeView = view;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a command leaves the previously stored follow-up in place,
            // so that follow-up runs again on later refreshes.
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }
            CategoryContentsTreeView.SelectedContentId = -1; // let the the contents tree view know that the selected content is refreshed.
            CategoryContentsTreeView.SelectedCategoryWithContents = null;
            contentsTreeView.Refresh();

            // Run the post refresh command.
            if (runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
