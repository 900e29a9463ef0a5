/*
 * Converts the Wi-Fi Protocol enum to and from localized display text so a property editor can
 * show it as a fixed drop-down. ConvertTo and ConvertFrom look up the same resource keys, and
 * GetStandardValues lists those same strings, so the three must stay in step for a chosen entry to
 * convert back into its enum value. Any value outside the two known protocols throws instead of
 * being passed through.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

using Mobile.WinUI.Framework;
using static Mobile.Public.Configurations.Wifi.W8021xConfig;

namespace Mobile.WinUI.Policies
{
    class ProtocolConverter : StringConverter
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
            // Only Protocol values going to string are handled here; every other request falls
            // through to the base StringConverter.
            if ((destinationType == typeof(string))
                && (value is Protocol))
            {
                var protocolType = (Protocol)value;
                var services = MobileServices.GetInstance();

                switch (protocolType)
                {
                    // WPA2 is shown with the resource key named for RSN, and ConvertFrom maps that
                    // same text back to WPA2.
                    case Protocol.RSN:
                        return services.GetLocalizedString("Value_ProtocolRSN");

                    case Protocol.WPA:
                        return services.GetLocalizedString("Value_ProtocolWPA");

                    default:
                        // A Protocol member without a case here throws a plain Exception, so
                        // adding a protocol needs a case, a ConvertFrom branch and a
                        // standard-value entry.
                        throw new Exception(string.Format("Unknown protocol type {0}", protocolType));
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value is not a string, so it skips this branch and goes to the base
            // converter.
            if (value is string)
            {
                var services = MobileServices.GetInstance();

                string protocolDescription = (string)value;

                // The match is an exact, case-sensitive string comparison against the current
                // localized text, so any other text, including an empty string, reaches the throw
                // below.
                if (protocolDescription == services.GetLocalizedString("Value_ProtocolRSN"))
                {
                    return Protocol.RSN;
                }
                else if (protocolDescription == services.GetLocalizedString("Value_ProtocolWPA"))
                {
                    return Protocol.WPA;
                }
                else
                {
                    throw new Exception(string.Format("Unexpected protocol description {0}", protocolDescription));
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive standard values restrict the editor to the listed strings, which are the
            // only inputs ConvertFrom accepts.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var services = MobileServices.GetInstance();

            // The list order sets the drop-down order, and each entry must equal what ConvertTo
            // returns for its enum value.
            return new StandardValuesCollection(new List<string>
            {
                services.GetLocalizedString("Value_ProtocolRSN"),
                services.GetLocalizedString("Value_ProtocolWPA")
            }.ToArray());
        }
    }
}
