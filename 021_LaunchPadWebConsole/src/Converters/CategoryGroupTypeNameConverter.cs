/*
 * Binding converter that turns a category group type into display text from the string resources.
 * Apps, documents and links use their own strings, and any other value falls back to the apps
 * text. The culture argument is not used, and conversion back throws, so bindings must be one-way.
 */
namespace LaunchPad.WebConsole.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using LaunchPad.WebConsole.Resources;
    using LaunchPad.Common.DataContracts;

    /// <summary>
    /// Converts a category group type to its display name.
    /// </summary>
    public class CategoryGroupTypeNameConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a category group type to its display name.
        /// </summary>
        /// <param name="value">The group type to convert.</param>
        /// <param name="targetType">The type of the target property.</param>
        /// <param name="parameter">Optional parameter for conversion.</param>
        /// <param name="culture">The culture information.</param>
        /// <returns>The display name.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Unboxing cast: a null value or one that is not a GroupType throws before any text is
            // chosen.
            GroupType type = (GroupType)value;

            switch (type)
            {
                case GroupType.Apps:
                    // These are the same strings as the content editor's type choices, so the
                    // names match what users pick there.
                    return MobilityWebConsoleStringResources.AddEditContentAppRadio;
                case GroupType.Docs:
                   return MobilityWebConsoleStringResources.AddEditContentDocRadio;
                case GroupType.Links:
                    return MobilityWebConsoleStringResources.AddEditContentLinkRadio;
                // Any other value shows the apps name, so an unexpected type reads as apps rather
                // than showing nothing.
                default:
                    return MobilityWebConsoleStringResources.AddEditContentAppRadio;
            }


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
            // No text maps back to a group type, so calling this always throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
