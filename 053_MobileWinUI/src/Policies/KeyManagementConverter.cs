/*
 * Type converter that lets a property grid show KeyManagement values as localized text and pick
 * them from a closed drop-down. ConvertTo maps each of the four enum values to a resource string,
 * and ConvertFrom maps exactly those strings back. GetStandardValues lists the same four strings,
 * so every drop-down entry converts back to its enum value. All three fetch the services object
 * and look the strings up on every call, so the display follows whatever text the resources return
 * at that moment. Values outside the four cases throw in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Mobile.Public.Configurations.Wifi;
using System.Globalization;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    /// <summary>
    /// Display lookup for KeyManagement enum type
    /// </summary>
    class KeyManagementConverter : StringConverter
    {

        /// <summary>
        /// Tells if the value given can be converted to a string
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Only string is added as a target; every other target type is left to
            // StringConverter.
            if (destinationType == typeof(string))
            {
                return true;
            }
            
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts a KeyManagement object to a string
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Both conditions must hold; a non-KeyManagement value or a non-string target falls
            // through to the base conversion at the end.
            if (destinationType == typeof(string) && value is KeyManagement)
            {
                KeyManagement keyManagement = (KeyManagement)value;

                IMobileServices services = MobileServices.GetInstance();
                // Example: WPA_PSK becomes the text of Value_KeyManagementWPA_PSK; passing that
                // text to ConvertFrom fails the first two comparisons, matches the third and
                // returns WPA_PSK.
                switch (keyManagement)
                {
                    case KeyManagement.None:
                        return services.GetLocalizedString("Value_None");

                    case KeyManagement.WPA_EAP:
                        return services.GetLocalizedString("Value_KeyManagementWPA_EAP");

                    case KeyManagement.WPA_PSK:
                        return services.GetLocalizedString("Value_KeyManagementWPA_PSK");

                    case KeyManagement.IEEE8021X:
                        return services.GetLocalizedString("Value_KeyManagementIEEE8021X");

                    default:
                        // Any enum value without a case here, such as one cast from an undefined
                        // number, throws instead of being shown as a number.
                        throw new Exception(string.Format("Unknown key management type {0}", keyManagement));
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Tells if this converter can convert from a string to other objects.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }


        /// <summary>
        /// converts a string from the combo box UI
        /// into a KeyManagement enum
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                IMobileServices services = MobileServices.GetInstance();
                string valueString = (string)value;
                
                // == is ordinal and case-sensitive and the tests run in order, so the text must
                // equal a resource string exactly; if two resource strings were identical, the
                // earlier enum value would win.
                if (valueString == services.GetLocalizedString("Value_None"))
                {
                    return KeyManagement.None;
                }
                else if (valueString == services.GetLocalizedString("Value_KeyManagementWPA_EAP"))
                {
                    return KeyManagement.WPA_EAP;
                }
                else if (valueString == services.GetLocalizedString("Value_KeyManagementWPA_PSK"))
                {
                    return KeyManagement.WPA_PSK;
                }
                else if (valueString == services.GetLocalizedString("Value_KeyManagementIEEE8021X"))
                {
                    return KeyManagement.IEEE8021X;
                }
                else
                {
                    // Text that matches none of the four strings, including one that differs only
                    // by case, throws.
                    throw new Exception(string.Format("Unexpected key management description {0}", valueString));
                }
            }

            // Non-string input is left to the base converter.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Indicates if this converter provides standard values
        /// that can be used in a drop-down UI
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Sets the standard values of this converter as exclusive
        /// list values.  Won't allow for free form entry.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive means only the listed strings can be chosen, which keeps input within what
            // ConvertFrom accepts.
            return true;
        }

        /// <summary>
        /// Returns the standard values supported by this converter
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IMobileServices services = MobileServices.GetInstance();

            // This order sets the drop-down order and matches the cases above. The entries are
            // display strings, not enum values, so they must stay identical to the strings
            // ConvertFrom compares against.
            var list = new List<string>() { services.GetLocalizedString("Value_None"),
                                            services.GetLocalizedString("Value_KeyManagementWPA_EAP"),
                                            services.GetLocalizedString("Value_KeyManagementWPA_PSK"),
                                           services.GetLocalizedString("Value_KeyManagementIEEE8021X") };

            return new TypeConverter.StandardValuesCollection(list.ToArray());
        }
    }
}
