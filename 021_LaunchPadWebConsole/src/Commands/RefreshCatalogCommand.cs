/*
 * Reloads the catalogs view on demand and can then chain a follow-up command passed as the
 * parameter, running it only when that command's CanExecute(null) returns true.
 */
using System;
using System.Windows.Input;
using LaunchPad.Common.DataContracts;
using LaunchPad.WebConsole.Resources;

namespace LaunchPad.WebConsole.Commands
{
    public class RefreshCatalogCommand : ICommand
    {
        private ICommand runAfterCommand;
        private readonly CatalogsView catalogsView;
        public RefreshCatalogCommand(CatalogsView view)
        {
            catalogsView = view;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            // The command is kept in a field, so a later Execute whose parameter is not a command
            // still runs the last stored one after the refresh.
            if (parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }
            catalogsView.Refresh();
            if (runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
