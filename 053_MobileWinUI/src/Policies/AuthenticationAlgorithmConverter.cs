/*
 * Converts the Wi-Fi AuthenticationAlgorithm enum (LEAP, Open, Shared) to and from localized
 * display text for a property editor drop-down. ConvertTo, ConvertFrom and GetStandardValues all
 * use the same three resource keys, so a string picked from the list converts back to the value
 * that produced it. Unknown enum values and unrecognized text both throw rather than falling back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

using Mobile.WinUI.Framework;
using static Mobile.Public.Configurations.Wifi.W8021xConfig;

namespace Mobile.WinUI.Policies
{
    class AuthenticationAlgorithmConverter : StringConverter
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
            // Conversion to string is handled here only for AuthenticationAlgorithm values; any
            // other type or destination goes to the base StringConverter.
            if ((destinationType == typeof(string))
                && (value is AuthenticationAlgorithm))
            {
                var authenticationType = (AuthenticationAlgorithm)value;
                var services = MobileServices.GetInstance();

                // Each enum member has its own resource key, and the same keys are compared in
                // ConvertFrom.
                switch (authenticationType)
                {
                    case AuthenticationAlgorithm.LEAP:
                        return services.GetLocalizedString("Value_AuthenticationAlgorithmLEAP");

                    case AuthenticationAlgorithm.Open:
                        return services.GetLocalizedString("Value_AuthenticationAlgorithmOpen");

                    case AuthenticationAlgorithm.Shared:
                        return services.GetLocalizedString("Value_AuthenticationAlgorithmShared");

                    default:
                        // An enum member without a case here throws, so adding an algorithm needs
                        // a case, a ConvertFrom branch and a GetStandardValues entry.
                        throw new Exception(string.Format("Unknown authentication type {0}", authenticationType));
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
            // A null value fails the string test and goes to the base converter instead of
            // throwing below.
            if (value is string)
            {
                var services = MobileServices.GetInstance();

                string authenticationDescription = (string)value;

                // The text is compared ordinally, case-sensitively, against each localized string
                // in turn: "LEAP" first, then "Open", then "Shared". Any text matching none of the
                // three, including an empty string, throws.
                if (authenticationDescription == services.GetLocalizedString("Value_AuthenticationAlgorithmLEAP"))
                {
                    return AuthenticationAlgorithm.LEAP;
                }
                else if (authenticationDescription == services.GetLocalizedString("Value_AuthenticationAlgorithmOpen"))
                {
                    return AuthenticationAlgorithm.Open;
                }
                else if (authenticationDescription == services.GetLocalizedString("Value_AuthenticationAlgorithmShared"))
                {
                    return AuthenticationAlgorithm.Shared;
                }
                else
                {
                    // The thrown message includes the rejected text, so a failure while editing
                    // shows which description was not recognized.
                    throw new Exception(string.Format("Unexpected authentication description {0}", authenticationDescription));
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Returning true makes the property editor offer a drop-down instead of a bare text box.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive values stop the user from typing free text, which ConvertFrom would reject
            // anyway.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var services = MobileServices.GetInstance();

            // The three strings appear in this order in the drop-down, and each must equal the
            // text ConvertTo returns.
            return new StandardValuesCollection(new List<string>
            {
                services.GetLocalizedString("Value_AuthenticationAlgorithmLEAP"),
                services.GetLocalizedString("Value_AuthenticationAlgorithmOpen"),
                services.GetLocalizedString("Value_AuthenticationAlgorithmShared")
            }.ToArray());
        }
    }
}
