/*
 * Show an enum of the configuration grid as localized text (Value_<Enum>_<member>) and read that
 * text back, the way GroupCipherConverter does for GroupCipher.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Mobile.Public.Configurations;
using Mobile.Public.Configurations.Wifi;

namespace Mobile.WinUI.Policies
{
    internal class LocalizedEnumConverter : EnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type)
        {
        }

        private string Text(object value)
        {
            return Framework.MobileServices.GetInstance().GetLocalizedString("Value_" + EnumType.Name + "_" + value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType() == EnumType)
                return Text(value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                foreach (object member in Enum.GetValues(EnumType))
                {
                    if (Text(member) == (string)value)
                        return member;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }

    internal class PairwiseCipherConverter : LocalizedEnumConverter
    {
        public PairwiseCipherConverter()
            : base(typeof(W8021xConfig.PairwiseCipher))
        {
        }
    }

    internal class EmailServerTypeConverter : LocalizedEnumConverter
    {
        public EmailServerTypeConverter()
            : base(typeof(EmailServiceConfig.EmailServerType))
        {
        }
    }
}
