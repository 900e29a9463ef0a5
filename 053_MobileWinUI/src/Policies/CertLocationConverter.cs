/*
 * Turns a certificate location into the text shown for a property. A null value or an Active
 * Directory location shows the localized Active Directory label; any other location shows the
 * stored file name. Other values and destination types go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;


namespace Mobile.WinUI.Policies
{
    public class CertLocationConverter : TypeConverter
    {
        private string _activeDirectoryLocationText;

        public CertLocationConverter()
        {
            IMobileServices services = MobileServices.GetInstance();
            // The label is looked up once per converter instance, through the shared services
            // object.
            _activeDirectoryLocationText = services.GetLocalizedString("Value_ActiveDirectoryCertLocation");
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(CertificateLocationData))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // A null value is shown as the Active Directory location, the same text as an
                // explicit Active Directory setting.
                if (value == null)
                {
                    return _activeDirectoryLocationText;
                }
                else if (value is CertificateLocationData)
                {
                    CertificateLocationData data = (CertificateLocationData)value;
                    if (data.CertLocation == CertificateLocationData.CertificateLocation.ActiveDirectoryUserCert)
                    {
                        return _activeDirectoryLocationText;
                    }
                    else
                    {
                        // Any location other than ActiveDirectory shows its FileName.
                        return data.FileName;
                    }
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }

}
