/*
 * Shows an access-point filter collection in a property grid as a localized item count. ConvertTo
 * formats the ItemCount text with the number of filters, or with 0 for a null value. Other values
 * and target types go to StringConverter. CanConvertFrom returns false for strings, so the count
 * text cannot be typed back into the property.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using Mobile.Public.Configurations;

namespace Mobile.WinUI.Policies
{
    class AccessPointFilterCollectionConverter : StringConverter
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
            if (destinationType == typeof(string))
            {
                var services = Framework.MobileServices.GetInstance();

                if (value == null)
                {
                    return string.Format(services.GetLocalizedString(Mobile.WinUI.MessageKeys.ItemCount), 0);
                }

                if (value is AccessPointFilterCollection)
                {
                    var result = value as AccessPointFilterCollection;
                    // For example, a collection with three filters yields the ItemCount text with
                    // 3 in place of {0}.
                    return string.Format(services.GetLocalizedString(Mobile.WinUI.MessageKeys.ItemCount), result.Filters.Count());
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return false;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// No drop-down of standard values is offered, and with GetStandardValuesExclusive also
        /// false, nothing limits the value to such a list.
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
