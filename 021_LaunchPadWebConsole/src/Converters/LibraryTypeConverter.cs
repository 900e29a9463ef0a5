/*
 * Binding converter that turns a library type key into a localized display name when the target
 * type is string, or into the matching packaged icon when the target is an ImageSource. For any
 * other target type the value passes through unchanged. ConvertBack throws, so bindings using this
 * converter must be one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using LaunchPad.WebConsole.Resources;

namespace LaunchPad.WebConsole.Converters
{
    public class LibraryTypeConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, 
                              System.Globalization.CultureInfo culture)
        {
            // The bound value must be a string or null; any other type throws InvalidCastException
            // here.
            string library = (string) value;
            if (targetType == typeof (string))
            {
                switch (library)
                {
                    case Constants.Apps:
                        return MobilityWebConsoleStringResources.ApplicationType;
                    case Constants.Docs:
                        return MobilityWebConsoleStringResources.DocumentType;
                    case Constants.Links:
                        return MobilityWebConsoleStringResources.LinkType;
                    case Constants.Unknown:
                        return MobilityWebConsoleStringResources.UnknownType;
                }
                // Unrecognized keys, including null, are shown as they are.
                return value;
            }
            if (targetType == typeof (System.Windows.Media.ImageSource))
            {
                switch (library)
                {
                    case Constants.Apps:
                        return new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative));
                    case Constants.Docs:
                        return new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative));
                    case Constants.Links:
                        return new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative));
                    case Constants.Unknown:
                        return new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
                }
                // Unrecognized keys get the general icon, the same one used for Unknown.
                return new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative));
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, 
                                  System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
