/*
 * Command that opens the catalog pop-up with a null catalog argument over the catalogs view. When
 * the pop-up closes with a true result, it runs the follow-up command passed to Execute with a
 * null parameter. It can always execute and never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace LaunchPad.WebConsole.Commands
{
    public class AddCatalogCommand : ICommand
    {
        private AddEditCatalogPopup dialog;
        private ICommand runAfterCommand;
        private readonly CatalogsView catalogsView;

        public AddCatalogCommand(CatalogsView view)
        {
            catalogsView = view;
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

            dialog = new AddEditCatalogPopup(catalogsView, null);
            dialog.Closed += DialogClosed;
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
            dialog.ShowDialog();
        }

        public void DialogClosed(object sender, EventArgs e)
        {
            // A cancelled close, or one without a result, runs nothing. The follow-up is the
            // command stored by the most recent Execute that passed one.
            if (dialog.DialogResult.GetValueOrDefault() && dialog.DialogResult != null && runAfterCommand != null && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
