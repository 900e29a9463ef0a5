/*
 * Converts the GroupCipher enum to and from display strings obtained through GetLocalizedString,
 * so a property grid shows and accepts those strings instead of enum names. ConvertTo and
 * ConvertFrom map the same four keys in both directions. GetStandardValues offers exactly those
 * four strings as an exclusive list, so whatever the user picks converts back to an enum value.
 * Both directions throw on anything outside the four cases. EncounteredStartAfter is an exception
 * type with no members of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace Mobile.WinUI.Policies
{
    internal class GroupCipherConverter : StringConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Other values and target types fall through to the base StringConverter.
            if (destinationType == typeof(string) && value is Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher)
            {
                Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher groupCipher =
                    (Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher)value;
                // The strings are looked up on every conversion, so they follow whatever
                // GetLocalizedString returns at that moment.
                Framework.IMobileServices services = Framework.MobileServices.GetInstance();
                {
                    switch (groupCipher)
                    {
                        case Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.CCMP:
                            return services.GetLocalizedString("Value_GroupCipherCCMP");
                        case Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.TKIP:
                            return services.GetLocalizedString("Value_GroupCipherTKIP");
                        case Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.WEP104:
                            return services.GetLocalizedString("Value_GroupCipherWEP104");
                        case Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.WEP40:
                            return services.GetLocalizedString("Value_GroupCipherWEP40");
                        default:
                            // A GroupCipher value outside the four named cases, such as one cast
                            // from an unlisted integer, throws instead of being shown as a number.
                            throw new Exception(string.Format("Unknown group cipher type {0}", groupCipher));
                    }
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings lets the grid turn the chosen list text back into an enum value
            // through ConvertFrom.
            if (sourceType == typeof(string))
                return true;

            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                Framework.IMobileServices services = Framework.MobileServices.GetInstance();
                string description = (string)value;
                {
                    // Matching is exact and case-sensitive against the same strings that ConvertTo
                    // returns, so text that differs from the CCMP string only in case is rejected.
                    if (description == services.GetLocalizedString("Value_GroupCipherCCMP"))
                    {
                        return Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.CCMP;
                    }
                    else if (description == services.GetLocalizedString("Value_GroupCipherTKIP"))
                    {
                        return Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.TKIP;
                    }
                    else if (description == services.GetLocalizedString("Value_GroupCipherWEP104"))
                    {
                        return Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.WEP104;
                    }
                    else if (description == services.GetLocalizedString("Value_GroupCipherWEP40"))
                    {
                        return Mobile.Public.Configurations.Wifi.W8021xConfig.GroupCipher.WEP40;
                    }
                    else
                    {
                        // Because the standard values are exclusive, the grid normally offers only
                        // strings that match one of the branches above.
                        throw new Exception(string.Format("Unexpected group cipher description {0}", description));
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Returning true makes the grid offer the values from GetStandardValues as a list.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Exclusive means the user picks from the list rather than typing free text.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // The order of this list sets the order of the drop-down entries.
            Mobile.WinUI.Framework.IMobileServices services = Mobile.WinUI.Framework.MobileServices.GetInstance();

            // This is a string list, because we are going to show strings instead of enum names to user.
            var options = new List<String>
            {
                services.GetLocalizedString("Value_GroupCipherCCMP"),
                services.GetLocalizedString("Value_GroupCipherTKIP"),
                services.GetLocalizedString("Value_GroupCipherWEP104"),
                services.GetLocalizedString("Value_GroupCipherWEP40")
            };

            return new StandardValuesCollection(options.ToArray());
        }
    }

    internal class EncounteredStartAfter : Exception
	{
		public EncounteredStartAfter()
		{
		}
	}
}
