/*
 * Lets a property grid show a PasswordQuality value as localized text and edit it through a fixed
 * drop-down list. ConvertTo maps each enum member to a resource string, and ConvertFrom maps the
 * text back by comparing it with the same strings. GetStandardValues lists those strings in enum
 * order. All three fetch the strings through the MobileServices singleton, so each place must use
 * the same keys for a value to survive a round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;

namespace Mobile.WinUI.Policies
{
    class PasswordQualityConverter: StringConverter
    {
        /// <summary>
        /// Reports string as a supported target; other types are left to StringConverter.
        /// </summary>
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( String ) )
            {
                return true;
            }
            return base.CanConvertTo( context, destinationType );
        }
        /// <summary>
        /// Turns a PasswordQuality into its localized label; any other value or target type goes to
        /// the base converter. A value outside the six named members throws instead of being shown
        /// as a raw number.
        /// </summary>
        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( ( destinationType == typeof( String ) ) && ( value is PasswordQuality ) )
            {
                PasswordQuality pq = (PasswordQuality)value;
                IMobileServices services = MobileServices.GetInstance();
                switch ( pq )
                {
                case PasswordQuality.Unspecified:
                    return services.GetLocalizedString( "Value_PasswordQualityUnspecified" );
                case PasswordQuality.Something:
                    return services.GetLocalizedString( "Value_PasswordQualitySomething" );
                case PasswordQuality.Numeric:
                    return services.GetLocalizedString( "Value_PasswordQualityNumeric" );
                case PasswordQuality.Alphabetic:
                    return services.GetLocalizedString( "Value_PasswordQualityAlphabetic" );
                case PasswordQuality.AlphaNumberic:
                    return services.GetLocalizedString( "Value_PasswordQualityAlphaNumeric" );
                case PasswordQuality.Complex:
                    return services.GetLocalizedString( "Value_PasswordQualityComplex" );
                default:
                    throw new Exception( string.Format( "Unknown password quality type {0}", pq ) );
                }
            }
            return base.ConvertTo( context, culture, value, destinationType );
        }

        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType == typeof( String ) )
            {
                return true;
            }
            return base.CanConvertFrom( context, sourceType );
        }
        /// <summary>
        /// Compares the exact text with each label in turn and returns the first member whose label
        /// is equal, so if two labels had the same text the earlier member would win. Text that
        /// matches no label throws; input that is not a string goes to the base converter.
        /// </summary>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            if ( value is String )
            {
                IMobileServices services = MobileServices.GetInstance();
                string s = (string)value;
                if ( s == services.GetLocalizedString( "Value_PasswordQualityUnspecified" ) )
                    return PasswordQuality.Unspecified;
                if ( s == services.GetLocalizedString( "Value_PasswordQualitySomething" ) )
                    return PasswordQuality.Something;
                if ( s == services.GetLocalizedString( "Value_PasswordQualityNumeric" ) )
                    return PasswordQuality.Numeric;
                if ( s == services.GetLocalizedString( "Value_PasswordQualityAlphabetic" ) )
                    return PasswordQuality.Alphabetic;
                if ( s == services.GetLocalizedString( "Value_PasswordQualityAlphaNumeric" ) )
                    return PasswordQuality.AlphaNumberic;
                if ( s == services.GetLocalizedString( "Value_PasswordQualityComplex" ) )
                    return PasswordQuality.Complex;
                throw new Exception( string.Format( "Unexpected password quality description {0}", s ) );
            }
            return base.ConvertFrom( context, culture, value );
        }

        /// <summary>
        /// Tells the grid to offer a drop-down of standard values.
        /// </summary>
        public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        /// <summary>
        /// Exclusive standard values restrict the grid to the listed labels, so ConvertFrom
        /// normally receives one of them.
        /// </summary>
        public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
        {
            return true;
        }

        /// <summary>
        /// Builds a new list on each call, fetching the labels again every time; the order matches
        /// the enum checks in ConvertTo.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
        {
            IMobileServices services = MobileServices.GetInstance();
            return new TypeConverter.StandardValuesCollection(
                new List<string>
                { 
                    services.GetLocalizedString( "Value_PasswordQualityUnspecified" ),
                    services.GetLocalizedString( "Value_PasswordQualitySomething" ),
                    services.GetLocalizedString( "Value_PasswordQualityNumeric" ),
                    services.GetLocalizedString( "Value_PasswordQualityAlphabetic" ),
                    services.GetLocalizedString( "Value_PasswordQualityAlphaNumeric" ),
                    services.GetLocalizedString( "Value_PasswordQualityComplex" ),
                }.ToArray() );
        }
    }

}
