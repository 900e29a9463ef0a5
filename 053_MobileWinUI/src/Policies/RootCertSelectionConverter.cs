/*
 * Lets a policy property pick a certificate configuration from a drop-down list of names, while
 * the property stores a numeric configuration id. CertSelectionConverter lists the configuration
 * names from the web service, filtered by a type check each subclass supplies. It turns a stored
 * IndexSelection back into its name for display. Each subclass turns a chosen name into its own
 * selection type through GetDeviceConfigIdentity. Every conversion and list request calls the web
 * service, so nothing is cached between calls.
 */
using Mobile.Public;
using Mobile.Public.Configurations;
using Mobile.WinUI.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;

namespace Mobile.WinUI.Policies
{
    internal abstract class CertSelectionConverter : StringConverter
    {
        #region Overrides

        /// <summary>
        /// The filter applied to each configuration's ConfigType string. Only names for which it
        /// returns true are offered.
        /// </summary>
        protected abstract bool ShouldAddConfigType(string configTypeName);

        #endregion

        #region Base Class Implementations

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
            // Any IndexSelection is shown by name. Its ChosenIndex is resolved by
            // GetDeviceConfigName on each display.
            if (destinationType == typeof(string)
                && value is IndexSelection)
            {
                IndexSelection selection = value as IndexSelection;
                IMobileServices mobileServices = MobileServices.GetInstance();
                IMobileWebService webService = mobileServices.GetMobileWSInstance();
                return webService.GetDeviceConfigName(selection.ChosenIndex);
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

        /// <summary>
        /// Returning true makes the grid show a drop-down filled from GetStandardValues.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Exclusive values mean the user can only choose from the list and cannot type a name.
            // This keeps every name passed to ConvertFrom one the web service knows.
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IMobileServices mobileServices = MobileServices.GetInstance();
            IMobileWebService webService = mobileServices.GetMobileWSInstance();
            // Only EvritraConfigList is read. Configurations outside that list never appear as
            // choices.
            DeviceConfigInfo configInfo = webService.GetDeviceConfigInformation();

            List<string> resultsList = new List<string>();
            foreach (EvritraDeviceConfigInfo deviceConfigInfo in configInfo.EvritraConfigList)
            {
                if (ShouldAddConfigType(deviceConfigInfo.ConfigType))
                {
                    resultsList.Add(deviceConfigInfo.Name);
                }
            }

            // The names keep the order in which the web service returned them, and a duplicate
            // name appears more than once.
            return new StandardValuesCollection(resultsList.ToArray());
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Maps a display name back to its id through the web service. Subclasses use it in
        /// ConvertFrom to build the stored selection.
        /// </summary>
        protected int GetDeviceConfigID(string name)
        {
            IMobileServices mobileServices = MobileServices.GetInstance();
            IMobileWebService webService = mobileServices.GetMobileWSInstance();
            return webService.GetDeviceConfigIdentity(name);
        }

        #endregion
    }

    internal class RootCertSelectionConverter : CertSelectionConverter
    {
        protected override bool ShouldAddConfigType(string configTypeName)
        {
            // Offers only configurations whose type string equals "ConfigType_RootCertificate".
            return configTypeName == "ConfigType_RootCertificate";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The chosen name becomes an id, and the id is wrapped in RootCertSelection. A
                // string that is not a name goes to the web service unchanged.
                int chosenValue = GetDeviceConfigID((string)value);
                return new RootCertSelection(chosenValue);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }

    internal class UserCertSelectionConverter : CertSelectionConverter
    {
        protected override bool ShouldAddConfigType(string configTypeName)
        {
            // Offers only configurations whose type string equals "ConfigType_UserCertificate".
            // Apart from this filter and the selection type it builds, it matches the
            // root-certificate converter.
            return configTypeName == "ConfigType_UserCertificate";
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                // The name-to-id lookup is the same as for root certificates. The id is wrapped in
                // UserCertSelection instead.
                int chosenValue = GetDeviceConfigID((string)value);
                return new UserCertSelection(chosenValue);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
