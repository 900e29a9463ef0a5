/*
 * Converters for XAML bindings: one maps a boolean to Visibility, where any non-null converter
 * parameter inverts the mapping, and the other joins the names of checked categories into one
 * comma-separated string. Both are one-way, and converting back always yields null.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Collections.Generic;
using LaunchPad.Common.DataContracts;
using System.Globalization;

namespace LaunchPad.WebConsole
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only whether a parameter is present matters, not its value, so even a parameter of
            // "false" inverts the result; value must be a boxed bool for the cast to succeed.
            if (parameter == null)
            {
                if ((bool)value)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
            {
                if ((bool)value)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    public class BindingCategoriesToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            // The separator starts empty and becomes ", " after the first checked name, so checked
            // A and B with C unchecked give "A, B", with no leading or trailing separator.
            string separator = "";

            List<CategoryForBinding> categories = (List<CategoryForBinding>)value;

            // A null list gives an empty string, as does a list with no checked categories.
            if (null != categories)
            {
                foreach (CategoryForBinding category in categories)
                {
                    if (category.IsChecked)
                    {
                        result += string.Format("{0}{1}", separator, category.Name);
                        separator = ", ";
                    }
                }
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
