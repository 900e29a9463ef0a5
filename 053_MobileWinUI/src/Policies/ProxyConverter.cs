/*
 * Converts a wifi 802.1x proxy setting into the text a property grid shows for it, and otherwise
 * defers to the standard string converter behaviour.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Globalization;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    public class ProxyConverter : StringConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Public.Configurations.Wifi.W8021xConfig.Proxy)
            {
                var services = MobileServices.GetInstance();
                var proxy = (Public.Configurations.Wifi.W8021xConfig.Proxy) value;
                // A proxy missing either its address or its port shows the localized none text.
                // For example, an address with an empty port still shows none; only a full pair
                // shows the address, and even then without the port.
                if (String.IsNullOrEmpty(proxy.Address) || String.IsNullOrEmpty(proxy.Port))
                {
                    return services.GetLocalizedString("Value_None");
                }
                return proxy.Address;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// No drop-down list of standard values is offered, so the grid leaves the value as plain
        /// text.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }
    }
}
