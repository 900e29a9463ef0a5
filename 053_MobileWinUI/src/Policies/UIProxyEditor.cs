/*
 * Lets a property grid edit a Wi-Fi proxy setting through a modal ProxyInfoForm. EditValue copies
 * the current W8021xConfig.Proxy fields into the form and shows it. It returns the form's
 * ProxyInfo when the user clicks OK, or the value it was given otherwise.
 */
using System;
using Mobile.Public.Configurations.Wifi;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace Mobile.WinUI.Policies
{
    public class UIProxyEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context,
        System.IServiceProvider provider,
        object value)
        {
            using (ProxyInfoForm proxyInfoForm = new ProxyInfoForm())
            {
            if (value != null)
            {
                // A non-null value must be a W8021xConfig.Proxy; any other type throws
                // InvalidCastException here.
                W8021xConfig.Proxy proxy = (W8021xConfig.Proxy)value;
                proxyInfoForm.ProxyInfo.Address = proxy.Address;
                proxyInfoForm.ProxyInfo.Port = proxy.Port;
                proxyInfoForm.ProxyInfo.RequiresAuthentication = proxy.RequiresAuthentication;
                proxyInfoForm.ProxyInfo.UserID = proxy.UserID;
                proxyInfoForm.ProxyInfo.Password = proxy.Password;
            }

            if (proxyInfoForm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                return proxyInfoForm.ProxyInfo;
            }
            else
            {
                // Handing back the incoming value means closing the form without OK leaves the
                // property as it was.
                return value;
            }
            }
        }
    }
}
