/*
 * Binding converter that turns a category group type into an icon image for display. Apps,
 * documents and links each map to their own image in the assembly's resources, and any other value
 * gets a general image. Conversion runs one way only.
 */
namespace LaunchPad.WebConsole.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using LaunchPad.WebConsole.Resources;
    using LaunchPad.Common.DataContracts;

    /// <summary>
    /// Converts a category group type to its icon.
    /// </summary>
    public class CategoryGroupTypeIconConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a category group type to its icon.
        /// </summary>
        /// <param name="value">The group type to convert.</param>
        /// <param name="targetType">The type of the target property.</param>
        /// <param name="parameter">Optional parameter for conversion.</param>
        /// <param name="culture">The culture information.</param>
        /// <returns>The icon image.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Unboxing cast: a null value or one that is not a GroupType throws here, so bindings
            // must supply the enum itself.
            GroupType type = (GroupType)value;
            BitmapImage image;

            switch(type){
                case GroupType.Apps:
                    // The "/Assembly;component/path" form points at an image compiled as a
                    // resource into the named assembly.
                    image = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/AppsNormal.png", UriKind.Relative)); 
                    break;
                case GroupType.Docs:
                    image = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/DocsNormal.png", UriKind.Relative)); 						  
                    break;
                case GroupType.Links:
                    image = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/LinksNormal.png", UriKind.Relative)); 						  
                    break;
                // Covers any GroupType value without its own case, including numbers cast to the
                // enum.
                default:
                    image = new BitmapImage(new Uri("/LaunchPad.WebConsole;component/Images/GeneralNormal.png", UriKind.Relative)); 
                    break;
            }
            

            // Each call creates a new BitmapImage; nothing is cached between calls.
            return image;

        }

        /// <summary>
        /// One-way conversion.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>The formatted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws on purpose, so the binding must be one-way.
            throw new NotSupportedException();
        }

        #endregion
    }
}
