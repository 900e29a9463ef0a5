/*
 * Shows a server-hosted editor page in an embedded browser with navigation, drops, context menu
 * and shortcuts turned off, and lets that page's script call this form's public members.
 */
using System;
using System.Windows.Forms;

namespace Mobile.WinUI.Policies.Athena
{

    [System.Runtime.InteropServices.ComVisible(true)]
    public partial class AthenaContainerForm : System.Windows.Forms.Form
    {
        private Mobile.WinUI.Framework.IMobileServices _services;

        public AthenaContainerForm(Mobile.WinUI.Framework.IMobileServices Services)
        {
            InitializeComponent();
            _services = Services;

            this.AthenaBrowser.AllowNavigation = false;
            this.AthenaBrowser.AllowWebBrowserDrop = false;
            this.AthenaBrowser.IsWebBrowserContextMenuEnabled = false;
            this.AthenaBrowser.WebBrowserShortcutsEnabled = false;
            this.AthenaBrowser.Url = new Uri("http://" + _services.GetCoreName() + "/MasterEditor/MasterEditor.aspx");

            // Script reaches this form via window.external, which requires the class's ComVisible
            // attribute.
            this.AthenaBrowser.ObjectForScripting = this;
        }

        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
