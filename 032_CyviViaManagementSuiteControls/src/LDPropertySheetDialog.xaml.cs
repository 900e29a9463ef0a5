/*
 * A Telerik window that wraps the property-sheet control ldPropertySheetCtrl with a title row, a
 * footer slot and Help, Cancel and OK buttons. Its public members pass panel loading, panel
 * selection and the panel manager through to that inner control. The button handlers call the
 * inner control's onOk, onCancel and onHelp hooks and turn the results into DialogResult.
 * SaveInProcess stops OK from running again while a save is under way, and the window's Closed
 * event is passed on to onClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace CyviVia.ManagementSuite.Controls
{
    public partial class LDPropertySheetDialog : RadWindow
    {
        /// <summary>
        /// btnOK_Click sets this flag for the length of its save, and a click that arrives while it
        /// is set returns at once.
        /// </summary>
        private bool _bSaveInProcess;

        protected bool SaveInProcess
        {
            get
            {
                return _bSaveInProcess;
            }
            set
            {
                _bSaveInProcess = value;
            }
        }

        /*
         *  LdPropertySheetDialog
         **/
        public LDPropertySheetDialog()
        {
            InitializeComponent();
        }

        /*
         *  PanelManager
         **/
        public PanelManager PanelManager
        {
            get
            {
                // The manager is held on the inner sheet control, and this property only forwards
                // to it, so the dialog and the sheet always share one object.
                return ldPropertySheetCtrl.panelManager;
            }
            set
            {
                ldPropertySheetCtrl.panelManager = value;
            }
        }

        /*
         *  LoadPanels
         **/
        public void LoadPanels( RadTreeViewItem parent, List<PanelObject> panelList )
        {
            ldPropertySheetCtrl.LoadPanels(parent, panelList);
        }

        /*
         *  SelectPanel
         **/
        public void SelectPanel(PanelObject panel)
        {
            ldPropertySheetCtrl.SelectPanel(panel);
        }

        /*
         *  SelectPanelByName
         **/
        public void SelectPanelByName( string name )
        {
            ldPropertySheetCtrl.SelectPanelByName( name );
        }

        /*
         *  CloseDialog
         **/
        public void CloseDialog()
        {

        }

        /*
         *  SheetTitle
         **/
        public string SheetTitle
        {
            get
            {
                return txtBlkSheetTitle.Text;
            }
            set
            {
                txtBlkSheetTitle.Text = value;
            }
        }

        /*
         *  DialogTitle
         **/
        public string DialogTitle
        {
            get
            {
                // Header is typed as object, so this cast throws if anything other than a string
                // or null has been put there.
                return (string)Header;
            }
            set
            {
                Header = value;
            }
        }

        /*
         *  OkButtonEnable
         */
        public bool OkButtonEnable
        {
            get
            {
                return btnOK.IsEnabled;
            }
            set
            {
                btnOK.IsEnabled = value;
            }
        }

        /*
         *  OkButton
         **/
        public Button OKButton
        {
            get
            {
                return btnOK;
            }
        }


        /*
         *  CancelButton
         **/
        public Button CancelButton
        {
            get
            {
                return btnCancel;
            }
        }

        /*
         *  HelpButton
         **/
        public Button HelpButton
        {
            get
            {
                return btnHelp;
            }
        }

        /*
         * SetSheetTitleImage
         * Returns true on success
         **/
        public bool SetSheetTitleImage(string imageUri)
        {
            try
            {
                // RelativeOrAbsolute accepts both relative paths and full URIs. Only errors raised
                // while building the Uri and the image source are caught here, such as a null
                // string. A true result means the source was assigned, not that the image loaded.
                imgSheetTitle.Source = new BitmapImage( new Uri(imageUri, UriKind.RelativeOrAbsolute));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /*
         * SetSheetTitleControl
         **/
        public void SetSheetTitleControl(UserControl control)
        {
            // Clearing first leaves at most one title control in place. The new control then gets
            // tab index 0 and focus, so keyboard input starts there.
            titlePanel.Children.Clear();
            titlePanel.Children.Add(control);
            control.TabIndex = 0;
            control.Focus();
        }

        /*
         * SetSheetFooterControl
         **/
        public void SetSheetFooterControl(UserControl control)
        {
            // Replaces any earlier footer control; unlike the title control, this one is not given
            // focus.
            footerPanel.Children.Clear();
            footerPanel.Children.Add(control);
        }

        /*
         *  btnOK_Click
         **/
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (SaveInProcess)
                return;
            SaveInProcess = true;

            // The inner sheet decides whether the save succeeded. Only a true result sets
            // DialogResult to true; on false, DialogResult is not touched here.
            if (ldPropertySheetCtrl.onOk())
            {
                DialogResult = true;
            }

            // Cleared after the save attempt so that OK can be pressed again.
            SaveInProcess = false;
        }

        /*
         *  btnCancel_Click
         **/
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (ldPropertySheetCtrl.onCancel())
            {
                DialogResult = false;
            }
            else
            {
                DialogResult = null;
                return;
            }

            DialogResult = false;
        }

        /*
         * btnHelp_Click
         **/
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            // Runs the inner sheet's help hook and leaves DialogResult null, so neither an OK nor
            // a Cancel outcome is recorded.
            ldPropertySheetCtrl.onHelp();
            DialogResult = null;
        }

        /*
         * OnClosed
         **/
        private void OnClosed(object sender, WindowClosedEventArgs e)
        {
            // The XAML wires this handler to the window's Closed event, so the inner sheet hears
            // about every close, whatever caused it.
            ldPropertySheetCtrl.onClosed();
        }

        private void helpButton_Click( object sender, EventArgs e)
        {

        }
    }
}
