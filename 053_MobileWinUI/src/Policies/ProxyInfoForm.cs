/*
 * Edits a Wi-Fi proxy setting (address, port, credentials) for UIProxyEditor.
 */
using Mobile.Public.Configurations.Wifi;

namespace Mobile.WinUI.Policies
{
    public class ProxyInfoForm : PropertyDialog
    {
        public ProxyInfoForm()
            : base("Title_ProxyInfo")
        {
            ProxyInfo = new W8021xConfig.Proxy();
            Grid.SelectedObject = ProxyInfo;
        }

        public W8021xConfig.Proxy ProxyInfo { get; private set; }
    }
}
