/*
 * Opens AddEditCatalogPopup for the view's selected catalog. If the dialog closes with a true
 * result, it runs the follow-up command that was passed as the Execute parameter. The command
 * listens to the view's PropertyChanged and raises CanExecuteChanged only for SelectedCatalog, so
 * bound buttons become enabled when a catalog is selected.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;

namespace LaunchPad.WebConsole.Commands
{
    public class EditCatalogCommand : ICommand
    {
        private AddEditCatalogPopup dialog;
        private ICommand runAfterCommand;
        private readonly CatalogsView catalogsView;

        public EditCatalogCommand(CatalogsView view)
        {
            catalogsView = view;
            catalogsView.PropertyChanged += CatalogsViewPropertyChanged;
        }

        private void CatalogsViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != CatalogsView.SelectedCatalogPropertyName)
            {
                return;
            }
            if (null != CanExecuteChanged)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        public bool CanExecute(object parameter)
        {
            var item = catalogsView.SelectedCatalog;
            return item != null;
        }

        public void Execute(object parameter)
        {
            // A parameter that is not a command leaves any follow-up stored by an earlier call in
            // place.
            if(parameter is ICommand)
            {
                runAfterCommand = parameter as ICommand;
            }

            dialog = new AddEditCatalogPopup(catalogsView, catalogsView.SelectedCatalog);
            dialog.ModalBackground = Constants.DialogBackgroundBrush;
            dialog.Closed += DialogClosed;
            dialog.ShowDialog();
        }

        private void DialogClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            // DialogResult is nullable; only an explicit true runs the follow-up, and only if it
            // can execute.
            if (dialog.DialogResult == true
                && runAfterCommand != null
                && runAfterCommand.CanExecute(null))
            {
                runAfterCommand.Execute(null);
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
