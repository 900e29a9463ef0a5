/*
 * Shows a bool in a property grid as the localized Yes or No text and turns the chosen text back
 * into a bool, offering only those two strings in a drop-down. Each conversion fetches the strings
 * from the MobileServices singleton when it is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    class BoolConverter : StringConverter
    {
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( string ) )
            {
                return true;
            }
            return base.CanConvertTo( context, destinationType );
        }
        /// <summary>
        /// Values that are not bools, or other target types, fall through to StringConverter.
        /// </summary>
        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( ( destinationType == typeof( string ) ) && ( value is bool ) )
            {
                bool val = (bool)value;
                IMobileServices services = MobileServices.GetInstance();
                return services.GetLocalizedString( val ? "Value_Yes" : "Value_No" );
            }
            return base.ConvertTo( context, culture, value, destinationType );
        }

        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType == typeof( string ) )
            {
                return true;
            }
            return base.CanConvertFrom( context, sourceType );
        }
        /// <summary>
        /// Any string equal to the localized Yes text becomes true. Every other string, including
        /// the No text, becomes false, so unknown text never throws.
        /// </summary>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            if ( value is string )
            {
                IMobileServices services = MobileServices.GetInstance();
                string s = (string)value;
                return s == services.GetLocalizedString( "Value_Yes" );
            }
            return base.ConvertFrom( context, culture, value );
        }

        public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        /// <summary>
        /// Restricts the grid to the two listed values, so ConvertFrom normally receives one of
        /// them.
        /// </summary>
        public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
        {
            IMobileServices services = MobileServices.GetInstance();
            return new TypeConverter.StandardValuesCollection(
                new List<string>
                { 
                    services.GetLocalizedString( "Value_Yes" ),
                    services.GetLocalizedString( "Value_No" ),
                }.ToArray() );
        }
    }
}
